/*
 * Drives a device loader over a serial port, using MCP2200Lib pins to select the boot mode before
 * any traffic. Outgoing bytes are staged in TxBuffer, get a checksum and are written by
 * SendPacket. Incoming bytes are copied into the ring buffer RxBuffer by the DataReceived handler,
 * which then acts according to RecvMode. FUL_SendCommand and SBR_Write_Block block and poll
 * RxBuffer in 10 ms steps. The unblocked writes return at once and leave DataReceived and a 50 ms
 * timer to move UnBlockState and raise UnBlockStateChanged. Open must succeed before any send, and
 * ErrorMessage holds the reason for the last failure.
 */
namespace SerialDriverLib
{
    using System;
    using System.Collections.Generic;
    using System.IO.Ports;
    using System.Threading;
    using System.Timers;

    /// <summary>
    /// SetBootModePin handles the two modes differently: UART clears the given pin, while FLASH
    /// sets mux pins 4 and 5.
    /// </summary>
    public enum FUL_BOOTMODE : int
    {
        BOOTMODE_UART,
        BOOTMODE_FLASH
    }

    /// <summary>
    /// The ordering of these values matters because the code compares them with &lt; and &lt;=.
    /// timer1_Elapsed ignores any state at or below End, and FUL_HandleUnBlockPacket treats any
    /// state below Progress as not transferring. The enum default 0 is End.
    /// </summary>
    public enum UnBlockState : int
    {
        Fail = -1,
        TimeOut = -2,
        End = 0,
        Progress = 1,
        Loss = 2
    };

    /// <summary>
    /// Invoked from the serial port's event thread or from the timer's thread pool thread, never
    /// from the thread that started the write.
    /// </summary>
    public delegate void UnBlockStateHandler(UnBlockState state);

    // ==========DSP uart protocol==========
    struct FUL_HEAD_SHIFT // packet head format {Busy:1-bit,Mode:3-bit,DataSize:4-bit}
    {
        public const byte Busy = 7;
        public const byte Mode = 4;
        public const byte DataSize = 0;
    }
    struct FUL_Head_Mask
    {
        /// <summary>
        /// FUL_SendCommand and FUL_HandleUnBlockPacket test byte 1 of each reply against this mask
        /// to set FUL_DSPbusy.
        /// </summary>
        public const byte Busy = 0x80; // (0x01 << Busy);
        public const byte Reserve = 0x40; // {Reserve:1-bit}
    }
    public struct FUL_DRIVE_MODE
    {
        public const ushort App = 0x0000;
        public const ushort Boot = 0x0001;
    }
    /// <summary>
    /// 16-bit command codes. FUL_SendCommand writes them low byte first into bytes 2 and 3 of a
    /// request.
    /// </summary>
    public struct FUL_CMD
    {
        //Protocol Test
        public const ushort RebootSys = 0x0001;
        //Burn In
        public const ushort InitBurnIn = 0x0020;
        public const ushort FinishBurnIn = 0x0021;
        public const ushort SetCodeSize = 0x0022;
        public const ushort SetUARTBoudrate = 0x00F0;
        //Query
        public const ushort CheckMode = 0x0100;
        public const ushort CheckFinish = 0x0101;
        // Get information
        public const ushort GetDevInfo = 0xF110;
    }
    public struct FUL_CHECK_FINISH
    {
        public const ushort Init = 0x0000;
        public const ushort BurnIn = 0x0001;
    }






    public class LoaderComm
    {


        SerialPort SerialPort1;


        /// <summary>
        /// DataReceived resets this to 0 whenever data arrives, and timer1_Elapsed increments it
        /// every 50 ms. It is volatile because the serial thread, the timer thread and the caller
        /// all write it.
        /// </summary>
        private volatile int UnBlockCount = -1; //多執行緒變數

        /// <summary>
        /// After storing received bytes, DataReceived checks this mode. Block leaves the bytes for
        /// a polling caller, and the two unblock modes parse them at once.
        /// </summary>
        private enum PacketMode : byte
        {
            Block,
            SBR_UnBlock,
            FUL_UnBlock,
        }
        private PacketMode RecvMode;

        /// <summary>
        /// RxBuffer works as a ring. DataReceived writes at End and wraps modulo BufferSize, while
        /// the parsers index from 0 and drop consumed bytes with RemoveStart.
        /// </summary>
        private UARTBuffer TxBuffer = new UARTBuffer(256);
        private UARTBuffer RxBuffer = new UARTBuffer(2048);
        private string mPortName = "";

        /// <summary>
        /// Returns false with messages in three languages when the MCP2200 is not connected.
        /// Otherwise it puts the pin into UART boot mode and returns true, without checking
        /// SetBootModePin's result.
        /// </summary>
        public bool Initialize(int PinNo)
        {
            MCP2200Lib.MCP2200.InitMCP2200();
            if (!MCP2200Lib.MCP2200.IsConnected)
            {
                this.ErrorMessage = "The drive is not connected";
                this.ErrorMessage_TW = "裝置未連接";
                this.ErrorMessage_CN = "装置未连接";
                return false;
            }
            this.SetBootModePin(FUL_BOOTMODE.BOOTMODE_UART, PinNo);
            return true;
        }

        /// <summary>
        /// When unset, picks the last name returned by SerialPort.GetPortNames and caches it. With
        /// no ports present it stays empty, and Open then reports the exception raised when the
        /// port is configured.
        /// </summary>
        public string PortName
        {
            get
            {
                if (mPortName == string.Empty)
                {
                    string[] PortNames = SerialPort.GetPortNames();
                    if (PortNames.Length > 0)
                        mPortName = PortNames[PortNames.Length - 1];
                }
                return mPortName;
            }
            set
            {
                mPortName = value;
            }
        }

        /// <summary>
        /// Handlers are hooked only here. Open calls this only when SerialPort1 is null, and Close
        /// disposes and nulls the port, so the next Open builds and hooks a fresh one.
        /// </summary>
        void InitializeSerialPort()
        {
            SerialPort1 = new SerialPort();
            SerialPort1.DataReceived += new SerialDataReceivedEventHandler(this.DataReceived);
            SerialPort1.ErrorReceived += new SerialErrorReceivedEventHandler(this.ErrorReceived);
        }
        private void SetCOMPort(int baudrate)
        {
            // Reads the PortName property, not the field, so an unset name is auto-picked at this
            // point.
            this.SerialPort1.PortName = this.PortName;
            this.SerialPort1.BaudRate = baudrate;
            this.SerialPort1.DataBits = 8;

            this.SerialPort1.Parity = Parity.None;
            this.SerialPort1.StopBits = StopBits.Two;
        }
        /// <summary>
        /// Resets UnBlockState to End and empties both buffers, so a new session sees no bytes from
        /// an earlier one. The port is closed first so it can be reopened at a different baud rate.
        /// Returns false with the exception text in ErrorMessage.
        /// </summary>
        public bool Open(int baudrate)
        {
            this.UnBlockState = SerialDriverLib.UnBlockState.End;
            this.RxBuffer.Clear();
            this.TxBuffer.Clear();

            if (this.SerialPort1 == null)
                this.InitializeSerialPort();

            try
            {
                this.SerialPort1.Close();
                this.SetCOMPort(baudrate);
                this.SerialPort1.Open();

                // Drops any bytes the driver held from before this open.
                this.SerialPort1.DiscardInBuffer();
                this.SerialPort1.DiscardOutBuffer();
            }
            catch (System.Exception e)
            {
                this.ErrorMessage = e.Message;
                return false;
            }

            return true;
        }
        /// <summary>
        /// Every step runs even after an earlier one fails, and hasError records whether any
        /// failed. PinNo is always configured as an output, but only UART mode drives it low; FLASH
        /// mode sets pins 4 and 5 instead.
        /// </summary>
        public bool SetBootModePin(FUL_BOOTMODE BootMode, int PinNo)
        {
            bool hasError = false;
            if (!MCP2200Lib.MCP2200.ConfigureIO_SetOutputPin(PinNo))
                hasError = true;

            if (BootMode == FUL_BOOTMODE.BOOTMODE_UART)
            {
                if (!MCP2200Lib.MCP2200.ClearPin(PinNo))
                    hasError = true;
            }
            else
            { //BOOTMODE_FLASH
                const int RXTX_Mux_Pin0 = 4;
                const int RXTX_Mux_Pin1 = 5;
                // The || short-circuits, so pin 5 is not attempted when setting pin 4 fails.
                if ((!MCP2200Lib.MCP2200.SetPin(RXTX_Mux_Pin0)) || (!MCP2200Lib.MCP2200.SetPin(RXTX_Mux_Pin1))) hasError = true;
            }

            if (hasError)
            {
                this.ErrorMessage = "Failed to set the configuration of boot ROM";
                this.ErrorMessage_TW = "開機模式設定失敗";
                this.ErrorMessage_CN = "开机模式设定失败";
            }
            return !hasError;
        }
        /// <summary>
        /// FLASH mode sends RebootSys with a 5000 ms wait, so the port must already be open. UART
        /// mode reopens the port at 921600 baud and writes a fixed 8-byte frame sealed with CRC16,
        /// without waiting for any reply.
        /// </summary>
        public bool RebootControlBoard(FUL_BOOTMODE BootMode, int PinNo)
        {
            ulong resp = 0;

            ////STASTE1:If pin =1 before set baudrate, must send RebootSys to switch to FLASH boot mode
            if (!SetBootModePin(BootMode, PinNo)) return false;
            {
                if ((BootMode == FUL_BOOTMODE.BOOTMODE_FLASH)
                 && (!this.FUL_SendCommand(FUL_CMD.RebootSys, 0u, 5000, out resp))) return false;


                if (BootMode == FUL_BOOTMODE.BOOTMODE_UART)
                {
                    bool bReady = this.Open(921600);
                    if (bReady)
                    {
                        TxBuffer.Add((byte)0x26);
                        TxBuffer.Add((byte)0x21);
                        TxBuffer.Add((byte)0x33);
                        TxBuffer.Add((byte)0x08);
                        TxBuffer.Add((byte)0x06);
                        TxBuffer.Add((byte)0x23);
                        TxBuffer.Add((byte)0x00);
                        TxBuffer.Add((byte)0x00);
                        // CRC16.Fill completes the staged frame in TxBuffer before SendPacket
                        // writes it.
                        CRC16.Fill(ref TxBuffer);
                        if (!this.SendPacket())
                            return false;
                    }
                    else
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Clears ErrorMessage before closing, so afterwards it holds only a close failure. The
        /// port is disposed and set to null, so later sends return false until Open runs again.
        /// SendPacket and ErrorReceived also call this.
        /// </summary>
        public void Close()
        {
            MCP2200Lib.MCP2200.ConfigureIO(0xFF);

            ErrorMessage = string.Empty;
            if (SerialPort1 == null)
                return;

            try
            {
                this.SerialPort1.Close();
            }
            catch (System.Exception e)
            {
                this.ErrorMessage = e.Message;
            }
            SerialPort1.Dispose();
            SerialPort1 = null;
        }


        /// <summary>
        /// Writes the whole staged TxBuffer, from Start for Count bytes, and clears it only after a
        /// successful write. Returns false at once when the port is null or not open.
        /// </summary>
        protected bool SendPacket()
        {
            if ((this.SerialPort1 == null) || (!this.SerialPort1.IsOpen))
                return false;
            try
            {
                this.SerialPort1.Write(TxBuffer.Buf, TxBuffer.Start, TxBuffer.Count);
                this.TxBuffer.Clear();
            }
            catch (System.Exception e)
            {
                // TxBuffer is not cleared on this path; Open clears it before the next session.
                // Close empties ErrorMessage, so the write's error is kept after it.
                this.Close();
                this.ErrorMessage = e.Message;
                return false;
            }
            return true;
        }

        public void InitUARTPinMux()
        {
            MCP2200Lib.MCP2200.InitMCP2200();
            // Pin 5 is one of the two mux pins that FLASH mode sets in SetBootModePin.
            MCP2200Lib.MCP2200.ConfigureIO(0xDF);
            MCP2200Lib.MCP2200.SetPin(5);
        }

        //#########################################################
        #region "FUL_SendCommand"
        public bool FUL_SendCommand(ushort cmd, ulong argu, int timeout, out ulong resp)
        {
            resp = 0;
            this.ErrorMessage = string.Empty;
            this.RecvMode = PacketMode.Block;

            this.TxBuffer.Add((byte)0x55);
            this.TxBuffer.Add((byte)0x25);
            //header	Busy:1-bit, Mode:3-bit, DataSize:4-bit
            this.TxBuffer.Add((byte)cmd);//8-bits
            this.TxBuffer.Add((byte)(cmd >> 8));//8-bits
            this.TxBuffer.Add((byte)0);//8-bits
            this.TxBuffer.Add((byte)0);//8-bits
            this.TxBuffer.Add((byte)0);//8-bits
            this.TxBuffer.Add((byte)0);//8-bits
            this.TxBuffer.Add((byte)argu);//8-bits
            this.TxBuffer.Add((byte)(argu >> 8));//8-bits
            this.TxBuffer.Add((byte)(argu >> 16));//8-bits
            this.TxBuffer.Add((byte)(argu >> 24));//8-bits

            CRC8.Fill(ref TxBuffer);
            if (!SendPacket())
            {
                this.ErrorMessage = "Package send error!!";
                return false;
            }

            int t = 0;
            // Converts milliseconds into 10 ms polls, with at least one poll; for example 5000
            // gives 500 polls and anything under 20 gives 1.
            timeout = Math.Max(1, timeout / 10);            //10mS
            while ((RxBuffer.Count < 13) && (t++ < timeout)) Thread.Sleep(10);

            if (t > timeout)
            {
                this.ErrorMessage = "Receive package time out !!";
            }
            else if (this.RxBuffer[0] != (byte)0x55)                //byte0
            {
                this.ErrorMessage = "Package start pattern error !!";
            }
            else if (!CRC8.Check(this.RxBuffer, 13))       //byte12
            {
                this.ErrorMessage = "Package CRC error !!";
            }


            // ErrorMessage was emptied on entry, so a message here comes from this call.
            if (this.ErrorMessage != string.Empty)
            {
                this.RxBuffer.Clear();
                return false;
            }

            // Reply layout: byte 1 holds the header with the Busy bit, bytes 4-5 the error id and
            // bytes 8-11 the response, both low byte first.
            FUL_DSPbusy = (RxBuffer[1] & FUL_Head_Mask.Busy) != 0;
            // Byte 11 of 0x80 or more makes the int negative, and the uint cast keeps the same
            // bits. For example, bytes 8..11 = 01 02 03 04 give 0x04030201.
            resp = (uint)((RxBuffer[11] << 24) | (RxBuffer[10] << 16) | (RxBuffer[9] << 8) | RxBuffer[8]);

            // Only ids listed in FUL_HasError fail the call, and those also set ErrorMessage. Any
            // other id, including zero, counts as success.
            bool hasError = this.FUL_HasError((ushort)((RxBuffer[5] << 8) | RxBuffer[4]));
            // Clearing RxBuffer puts the next reply at index 0.
            this.RxBuffer.Clear();
            return !hasError;
        }
        #endregion
        //#########################################################


        //#########################################################
        #region "FUL_Write_Unblock"
        private int FUL_TxPacketCount;
        private int FUL_RxPacketCount;
        public bool FUL_DSPbusy;
        public List<int> FUL_LossTable = new List<int>();
        public int FUL_LossCount = 0;

        public int FUL_PacketSize = 0x10;
        /// <summary>
        /// Sends packet number packetCount of data and returns without waiting. Index 0 resets all
        /// counters and the loss table, so each transfer must begin with it. Resending a lost index
        /// is done by calling this again, and it never lowers FUL_TxPacketCount.
        /// </summary>
        public bool FUL_Write_Unblock(int packetCount, List<byte> data)
        {
            this.RecvMode = PacketMode.FUL_UnBlock;

            if (packetCount == 0)
            {
                this.RxBuffer.Clear();
                this.FUL_TxPacketCount = 0;
                this.FUL_RxPacketCount = 0;
                this.FUL_LossTable.Clear();
                this.FUL_LossCount = 0;
            }

            // Only an idle transfer is promoted to Progress. Loss or Progress carries over, and
            // Fail or TimeOut stays until Open resets the state.
            if (this.UnBlockState == SerialDriverLib.UnBlockState.End)
            {
                this.UnBlockCount = 0;
                this.UnBlockState = SerialDriverLib.UnBlockState.Progress;
            }
            if (this.FUL_TxPacketCount < packetCount)
                this.FUL_TxPacketCount = packetCount;

            // Example: with a packet size of 16 and 40 data bytes, packet 2 starts at 32 and sends
            // min(16, 8) = 8 bytes.
            int startIdx = packetCount * FUL_PacketSize;
            int msgSize = Math.Min(FUL_PacketSize, (data.Count - startIdx));

            TxBuffer.Add((byte)0x55);
            //!! Byte size = n x 2 !!
            TxBuffer.Add((byte)(msgSize / 2));
            // The index goes out low byte first in two bytes, matching bytes 2-3 that
            // FUL_HandleUnBlockPacket reads from acknowledgements.
            TxBuffer.Add((byte)(packetCount));
            TxBuffer.Add((byte)(packetCount >> 8));
            this.TxBuffer.AddRange(data, startIdx, msgSize);

            CRC8.Fill(ref TxBuffer);
            return this.SendPacket();
        }

        /// <summary>
        /// Runs on the serial thread after each read in FUL_UnBlock mode. It parses 9-byte
        /// acknowledgements: 0x55, header, index at bytes 2-3, error id at bytes 4-5, and CRC8 over
        /// all 9 bytes. A bad start byte shifts one byte to resynchronise, and a bad CRC drops the
        /// whole 9 bytes.
        /// </summary>
        private void FUL_HandleUnBlockPacket()
        {
            this.UnBlockCount = 0;

            // End is also below Progress, so bytes arriving while nothing is running and nothing
            // is outstanding are discarded.
            if ((this.UnBlockState < SerialDriverLib.UnBlockState.Progress) && (FUL_GetNonReturnLength() == 0))
            {
                this.RxBuffer.Clear();
                return;
            }

            while (RxBuffer.Count >= 9)
            {
                if (RxBuffer[0] != 0x55)
                {
                    RxBuffer.RemoveStart();
                    continue;
                }

                if (!CRC8.Check(RxBuffer, 9))
                {
                    RxBuffer.RemoveStart(9);
                    continue;
                }

                if (!this.FUL_HasError((ushort)((RxBuffer[5] << 8) | RxBuffer[4])))
                {
                    this.FUL_DSPbusy = (RxBuffer[1] & FUL_Head_Mask.Busy) != 0;
                    int RecvPacketCount = RxBuffer[3] << 8 | RxBuffer[2];
                    // An index at or below the in-order mark is a retransmission or duplicate; it
                    // only clears that index from the loss table.
                    if (RecvPacketCount <= this.FUL_RxPacketCount)
                    {
                        if (this.FUL_LossTable.Contains(RecvPacketCount))
                            this.FUL_LossTable.Remove(RecvPacketCount);
                    }
                    else if (RecvPacketCount <= this.FUL_TxPacketCount)
                    {
                        // Example: with Rx = 3 and Tx = 10, an acknowledgement for 7 gives d = 3,
                        // adds 4, 5 and 6 to the loss table, sets Rx to 7 and raises FUL_LossCount
                        // by 3.
                        int d = RecvPacketCount - this.FUL_RxPacketCount - 1;
                        for (int i = 0; i < d; i++)
                            this.FUL_LossTable.Add(++this.FUL_RxPacketCount);
                        this.FUL_RxPacketCount = RecvPacketCount;
                        this.FUL_LossCount += d;
                    }
                    else
                    {
                        // An acknowledgement for an index never sent fails the transfer.
                        this.ErrorMessage = "Packet count is wrong";
                        this.UnBlockState = SerialDriverLib.UnBlockState.Fail;
                    }
                }
                else
                    this.UnBlockState = SerialDriverLib.UnBlockState.Fail;

                RxBuffer.RemoveStart(9);

                if (UnBlockState == SerialDriverLib.UnBlockState.Fail)
                {
                    RxBuffer.Clear();
                    if (UnBlockStateChanged != null)
                        UnBlockStateChanged(this.UnBlockState);
                    return;
                }

                // Once every sent packet is acknowledged and no losses remain, the state goes to
                // End. The loop still parses any remaining bytes.
                if (FUL_GetNonReturnLength() == 0)
                {
                    this.UnBlockState = SerialDriverLib.UnBlockState.End;
                    if (UnBlockStateChanged != null)
                        UnBlockStateChanged(this.UnBlockState);
                }
            }
        }
        /// <summary>
        /// Counts packets from the oldest unresolved one up to the last sent. Example: with Tx =
        /// 10, Rx = 7 and losses [4, 5, 6] it returns 6; with no losses it returns 3.
        /// </summary>
        public int FUL_GetNonReturnLength()
        {
            if (this.FUL_LossTable.Count == 0)
                return this.FUL_TxPacketCount - this.FUL_RxPacketCount;
            else
                return this.FUL_TxPacketCount - this.FUL_LossTable[0];
        }

        /// <summary>
        /// Only the listed ids count as errors. Zero and ids 65 to 69 return false and leave
        /// ErrorMessage unchanged.
        /// </summary>
        private bool FUL_HasError(ushort error_id)
        {
            switch (error_id)
            {
                case FUL_ErrorTable.ERRID_DV_NEED_POWER_OFF:
                case FUL_ErrorTable.ERRID_PB_WRONG_COUNT:
                case FUL_ErrorTable.ERRID_PB_LOOKUP_FAIL:
                case FUL_ErrorTable.ERRID_DT_ADD_ERROR:
                case FUL_ErrorTable.ERRID_CMD_COMMAND_ERROR:
                case FUL_ErrorTable.ERRID_CMD_NOT_INIT:
                case FUL_ErrorTable.ERRID_CMD_NOT_FINISH:
                case FUL_ErrorTable.ERRID_BI_NOT_SUPPORT:
                case FUL_ErrorTable.ERRID_BI_ERASE_ERROR:
                case FUL_ErrorTable.ERRID_BI_CODE_SIZE_ERROR:
                case FUL_ErrorTable.ERRID_BI_ADDR_ERROR:
                case FUL_ErrorTable.ERRID_BI_WRITE_ERROR:
                case FUL_ErrorTable.ERRID_BI_END_ERROR:
                case FUL_ErrorTable.ERRID_BI_FILE_ERROR:
                    this.ErrorMessage = FUL_ErrorTable.Lookup(error_id);
                    return true;
            }
            return false;
        }
        #endregion
        //#########################################################



        public bool SBR_Write_Block(byte[] data, int start, int size, int timeout)
        {
            this.RecvMode = PacketMode.Block;

            TxBuffer.AddRange(data, start, size);
            SendPacket();

            int t = 0;
            timeout = Math.Max(1, timeout / 10);
            while ((RxBuffer.Count < size) && (t++ < timeout)) Thread.Sleep(10);
            if (t > timeout)
            {
                this.RxBuffer.Clear();
                return false;
            }

            bool equal = true;
            // size-- makes the comparison run over indices size-1 down to 0 and stop at the first
            // mismatch.
            while (equal && (size-- > 0))
                if (RxBuffer[size] != data[start + size]) equal = false;

            this.RxBuffer.Clear();
            return equal;
        }
        /// <summary>
        /// Sends the whole array with a 100 ms wait, which is 10 polls.
        /// </summary>
        public bool SBR_Write_Block(byte[] data)
        {
            return SBR_Write_Block(data, 0, data.Length, 100);
        }


        /// <summary>
        /// SBR_TxUnBlockStart is the cursor into TxBuffer.Buf for the next byte expected back.
        /// SBR_TxUnBlockEnd is the cursor value at which the echo is complete.
        /// </summary>
        int SBR_TxUnBlockStart;
        int SBR_TxUnBlockEnd;
        /// <summary>
        /// Writes raw bytes and returns without waiting. SBR_HandleUnBlockPacket then matches the
        /// echo one byte at a time. A Fail or TimeOut state is not reset here, so that handler
        /// discards the echo until Open resets the state.
        /// </summary>
        public void SBR_Write_UnBlock(List<byte> data, int start, int size)
        {
            this.RecvMode = PacketMode.SBR_UnBlock;

            if (this.UnBlockState == SerialDriverLib.UnBlockState.End)
            {
                this.UnBlockCount = 0;
                this.UnBlockState = SerialDriverLib.UnBlockState.Progress;
            }

            this.SBR_TxUnBlockStart = 0;
            this.SBR_TxUnBlockEnd = size;
            this.TxBuffer.AddRange(data, start, size);
            SendPacket();
        }

        /// <summary>
        /// Compares each received byte with the next sent byte. A match consumes it and ends the
        /// transfer once the cursor reaches the end. A mismatch sets Fail and clears RxBuffer,
        /// which ends the loop.
        /// </summary>
        private void SBR_HandleUnBlockPacket()
        {
            this.UnBlockCount = 0;

            if (this.UnBlockState != SerialDriverLib.UnBlockState.Progress)
            {
                this.RxBuffer.Clear();
                return;
            }

            byte next_data = 0;
            while (RxBuffer.Count > 0)
            {
                next_data = this.TxBuffer.Buf[this.SBR_TxUnBlockStart++];
                if (RxBuffer[0] == next_data)
                {
                    RxBuffer.RemoveStart();
                    if (this.SBR_TxUnBlockStart == this.SBR_TxUnBlockEnd)
                    {
                        this.UnBlockState = SerialDriverLib.UnBlockState.End;
                        if (UnBlockStateChanged != null)
                            UnBlockStateChanged(this.UnBlockState);
                    }
                }
                else
                {
                    this.UnBlockState = SerialDriverLib.UnBlockState.Fail;
                    if (UnBlockStateChanged != null)
                        UnBlockStateChanged(this.UnBlockState);
                    RxBuffer.Clear();
                }
            }
        }


        //==== Event Handler ====
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Capped by RemainSpace, so bytes that do not fit stay in the port until the next
            // event. Example: with 2048 slots, End at 2040 and 20 bytes to take, overflow is 12.
            // Eight bytes go to 2040-2047, twelve to 0-11, and End becomes 12.
            int nextSize = Math.Min(this.SerialPort1.BytesToRead, this.RxBuffer.RemainSpace);
            int overflow = nextSize + this.RxBuffer.End - this.RxBuffer.BufferSize;
            int tailSize = (overflow > 0) ? (nextSize - overflow) : nextSize;
            this.SerialPort1.Read(this.RxBuffer.Buf, this.RxBuffer.End, tailSize);
            if (overflow > 0)
                this.SerialPort1.Read(this.RxBuffer.Buf, 0, overflow);
            this.RxBuffer.End = (this.RxBuffer.End + nextSize) % this.RxBuffer.BufferSize;

            switch (this.RecvMode)
            {
                case PacketMode.Block:
                    break;
                case PacketMode.SBR_UnBlock:
                    this.SBR_HandleUnBlockPacket();
                    break;
                case PacketMode.FUL_UnBlock:
                    this.FUL_HandleUnBlockPacket();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Any serial error event closes the port. SerialPort1 becomes null, so sends fail until
        /// Open runs again.
        /// </summary>
        private void ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            this.ErrorMessage = "Received the error event of a SerialPort object";
            this.ErrorMessage_TW = "接收SerialPort錯誤事件";
            this.ErrorMessage_CN = "接收SerialPort错误事件";
            Close();
        }
        /// <summary>
        /// Runs every 50 ms on a thread pool thread and ignores any state at or below End. A
        /// timeout fires on the first tick that finds UnBlockCount already at 10, about 550 ms
        /// after the last data arrived.
        /// </summary>
        private void timer1_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (this.UnBlockState <= SerialDriverLib.UnBlockState.End) return;

            if (this.UnBlockCount++ >= 10)
            {
                this.ErrorMessage = "Transmission time out";
                this.ErrorMessage_TW = "傳輸逾時";
                this.ErrorMessage_CN = "传输逾时";
                this.UnBlockState = SerialDriverLib.UnBlockState.TimeOut;
                if (UnBlockStateChanged != null)
                    UnBlockStateChanged(this.UnBlockState);
                RxBuffer.Clear();
                return;
            }

            // In FUL mode each tick reports Loss while any packet is missing. It reports Progress
            // again while fewer than 32 packets remain unacknowledged, giving the handler a
            // repeated chance to send more.
            if (this.RecvMode == PacketMode.FUL_UnBlock)
            {
                if (this.FUL_LossTable.Count > 0)
                {
                    this.UnBlockState = SerialDriverLib.UnBlockState.Loss;
                    if (UnBlockStateChanged != null)
                        UnBlockStateChanged(this.UnBlockState);
                }
                else if (this.FUL_GetNonReturnLength() < 32)
                {
                    this.UnBlockState = SerialDriverLib.UnBlockState.Progress;
                    if (UnBlockStateChanged != null)
                        UnBlockStateChanged(this.UnBlockState);
                }
            }

        }


        /// <summary>
        /// Runs for the object's whole life, since the constructor starts it and nothing shown
        /// stops it.
        /// </summary>
        System.Timers.Timer timer1 = new System.Timers.Timer(50);

        public string ErrorMessage = string.Empty;
        public string ErrorMessage_TW = string.Empty;
        public string ErrorMessage_CN = string.Empty;
        /// <summary>
        /// Written by the caller, the serial thread and the timer thread.
        /// </summary>
        public UnBlockState UnBlockState;
        /// <summary>
        /// Holds a single delegate, which is checked for null before every call.
        /// </summary>
        public UnBlockStateHandler UnBlockStateChanged;
        public LoaderComm()
        {
            this.timer1.Elapsed += new ElapsedEventHandler(this.timer1_Elapsed);
            this.timer1.Start();
        }
    }
}
