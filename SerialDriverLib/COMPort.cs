/*
 * Implements SerialDriver over a serial port. Connect lazily creates a SerialPort, applies the
 * stored settings, opens it and then lets the base class send the first read. SendPacket writes
 * the unsent part of TxBuffer to the port. The DataReceived handler appends incoming bytes to the
 * circular RxBuffer and runs a two-state parser: it finds a header byte carrying this driver's
 * station, derives the packet length, waits for that many bytes, and hands CRC-valid packets to
 * the base class. An exception on open or write ends in a disconnect reported as Error.
 */
using System;
using System.IO.Ports;

namespace SerialDriverLib
{
    public class COMPort : SerialDriver//基于串口通讯的驱动器
    {
        public static string DevName = "COMPort";

        /// <summary>
        /// Parser state used by HandleNormalPacket. RecvHeader means the front byte is examined as
        /// a possible packet start. RecvData means a header has already been parsed and
        /// RxPackageSize bytes are awaited.
        /// </summary>
        private enum RECVMODE : byte
        {
            RecvBytesBlock = 0,
            RecvBytesUnBlock = 1,
            RecvHeader = 2,
            RecvData = 3
        }

        private SerialPort SerialPort1;
        private RECVMODE RecvMode = RECVMODE.RecvHeader;
        /// <summary>
        /// These fields are only stored by the properties below. SetCOMPort copies them to the
        /// port, so a change takes effect on the next Connect.
        /// </summary>
        private string mPortName = "";
        private int mBaudRate;
        private int mDataBits = 8;
        private System.IO.Ports.Parity mParity;
        private System.IO.Ports.StopBits mStopBits = System.IO.Ports.StopBits.One;

        #region PropertyChanged

        public string PortName
        {
            get { return mPortName; }
            set { mPortName = value; }
        }

        public int BaudRate
        {
            get { return mBaudRate; }
            set { mBaudRate = value; }
        }

        public int DataBits
        {
            get { return mDataBits; }
            set { mDataBits = value; }
        }

        public System.IO.Ports.Parity Parity
        {
            get { return mParity; }
            set { mParity = value; }
        }

        public System.IO.Ports.StopBits StopBits
        {
            get { return mStopBits; }
            set { mStopBits = value; }
        }

        #endregion

        private void InitializeSerialPort()
        {
            SerialPort1 = new SerialPort();
            SerialPort1.DataReceived += new SerialDataReceivedEventHandler(DataReceived);
            SerialPort1.ErrorReceived += new SerialErrorReceivedEventHandler(ErrorReceived);
            SerialPort1.ReadBufferSize = RxBuffer.BufferSize;
        }

        private void SetCOMPort()
        {
            SerialPort1.PortName = mPortName;
            SerialPort1.BaudRate = mBaudRate;
            SerialPort1.DataBits = mDataBits;
            SerialPort1.Parity = mParity;
            SerialPort1.StopBits = mStopBits;
        }

        public override string GetDeviceName()
        {
            return DevName;
        }


        public override void Connect()
        {
            // The port is created lazily because Disconnect disposes it and sets it to null, so
            // each reconnect builds a fresh SerialPort.
            if (SerialPort1 == null)
            {
                InitializeSerialPort();
            }

            RecvMode = RECVMODE.RecvHeader;
            try
            {
                SerialPort1.Close();
                SetCOMPort();
                SerialPort1.Open();
                // base.Connect must run after Open, because it sends the first read and SendPacket
                // returns false on a closed port.
                SerialPort1.DiscardInBuffer();
                SerialPort1.DiscardOutBuffer();
                base.Connect();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                EventType = ConnectEeventType.Error;
                Disconnect();
            }
        }

        public override void Disconnect()
        {
            // Unless an error brought the link down, the disconnection is reported as Close.
            if (EventType != ConnectEeventType.Error)
                EventType = ConnectEeventType.Close;

            if (SerialPort1 != null)
            {
                try
                {
                    SerialPort1.Close();
                }
                catch (Exception Ex)
                {
                    ErrorMessage = Ex.Message;
                }

                SerialPort1.Dispose();
                SerialPort1 = null;
                base.Disconnect();
            }
        }

        public override int GetBandwidth()
        {
            return mBaudRate;
        }

        /// <summary>
        /// Writes the span from TxBuffer.Start to End. When End has wrapped below Start, the tail
        /// up to the array end goes first, then the head from 0. For example, with a 1024-byte
        /// buffer, Start 1020 and End 6, four bytes are written from 1020 and six from 0.
        /// </summary>
        protected override bool SendPacket()
        {
            if (SerialPort1 == null || !SerialPort1.IsOpen)
                return false;

            try
            {
                int start = TxBuffer.Start;
                int end = TxBuffer.End;

                if (end < start)
                {
                    SerialPort1.Write(TxBuffer.Buf, start, TxBuffer.BufferSize - start);
                    start = 0;
                }

                SerialPort1.Write(TxBuffer.Buf, start, end - start);
                TxBuffer.Start = end;
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                EventType = ConnectEeventType.Error;
                Disconnect();
                return false;
            }
        }

        #region RecvPackage

        /// <summary>
        /// Runs on the port's event thread and splits the read where RxBuffer's array ends. With
        /// End 32760 and 20 bytes waiting, wrapLength is 12, so 8 bytes go to 32760..32767 and 12
        /// to 0..11, and End becomes 12.
        /// </summary>
        private void DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            int UnRecvCount = SerialPort1.BytesToRead;
            int wrapLength = UnRecvCount + RxBuffer.End - RxBuffer.BufferSize;
            int readLength = wrapLength > 0 ? UnRecvCount - wrapLength : UnRecvCount;

            SerialPort1.Read(RxBuffer.Buf, RxBuffer.End, readLength);

            if (wrapLength > 0)
                SerialPort1.Read(RxBuffer.Buf, 0, wrapLength);

            RxBuffer.End = (RxBuffer.End + UnRecvCount) % RxBuffer.BufferSize;

            HandleNormalPacket();
        }

        private void HandleNormalPacket()
        {
            // Parsing runs only while at least 8 bytes are buffered, so even a shorter packet is
            // handled once 8 bytes are present. Each pass skips one byte, returns to wait for more
            // data, or consumes one packet.
            while (RxBuffer.Count >= 8)
            {
                if (RecvMode == RECVMODE.RecvHeader)
                {
                    Header.Station = (byte)(RxBuffer[0] & UART_HEAD_MASK.Station);

                    if (Header.Station != DrvStation) //如果接收的节点地址不对则移动一位检查下一个字节是否匹配节点地址
                    {
                        RxBuffer.RemoveStart();
                        continue;
                    }

                    Header.Mode = (UARTHeader.MODECHANNEL)(RxBuffer[0] & UART_HEAD_MASK.Mode);
                    Header.DataNum = (byte)(RxBuffer[1] & UART_HEAD_MASK.DataNum);
                    Header.DataType = (byte)(RxBuffer[1] & UART_HEAD_MASK.DataType);
                    Header.Alarm = (RxBuffer[1] & UART_HEAD_MASK.Alarm) > 0;

                    //包接收完成大小为：两个头字节 + 数据个数 * (16位索引 + 16/32位数据) + 2个CRC字节
                    RxPackageSize = Header.Mode < UARTHeader.MODECHANNEL.CH0 ?
                        (2 * (Header.DataNum * ((Header.DataType >> UART_HEAD_SHIFT.DataType) + 2) + 2)) :
                        (2 * (Header.DataNum * ((Header.DataType >> UART_HEAD_SHIFT.DataType) + 1) + 3)); //通道数据包为：模式/长度/时间戳(2byte)/数据/CRC
                    // For example, a 32-bit parameter reply with DataNum 3 is 2*(3*3+2) = 22
                    // bytes, and a 16-bit channel packet with DataNum 4 is 2*(4*1+3) = 14 bytes.
                    // Staying in RecvData keeps the parsed header across DataReceived calls, so a
                    // packet split over several reads isn't parsed again.
                    RecvMode = RECVMODE.RecvData;
                }
                //判断一下缓冲区是否够不够一个包的长度
                if (RxBuffer.Count < RxPackageSize)
                    return;

                // A packet that fails CRC16.Check is dropped whole rather than byte by byte, and
                // it neither raises a callback nor resets the watchdog.
                if (CRC16.Check(RxBuffer, RxPackageSize))
                    HandleRecvPacket();  //可能没处理完下一个包就收了，此时Parameter数据会被冲掉

                RxBuffer.RemoveStart(RxPackageSize);
                RecvMode = RECVMODE.RecvHeader;
            }
        }

        /// <summary>
        /// Reports Error through base.Disconnect, which raises DevConnected. The SerialPort object
        /// is only closed here, whereas Disconnect also disposes it.
        /// </summary>
        private void ErrorReceived(object sender, System.IO.Ports.SerialErrorReceivedEventArgs e)
        {
            ErrorMessage = "Received the error event of a SerialPort object\r\n";
            EventType = ConnectEeventType.Error;
            base.Disconnect();
            if (SerialPort1.IsOpen)
                SerialPort1.Close();
        }
        #endregion

        public override void Dispose()
        {
            Disconnect();
            if (SerialPort1 != null)
                SerialPort1.Dispose();
            base.Dispose();
        }
    }
}
