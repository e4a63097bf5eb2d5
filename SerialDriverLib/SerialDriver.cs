/*
 * Defines the packet header layout and a circular byte buffer, and implements the
 * transport-independent part of a serial driver. A subclass fills RxBuffer, parses the header into
 * Header and RxPackageSize, then calls HandleRecvPacket to decode the payload and raise the
 * callbacks. ReadParam and WriteParam build request packets in TxBuffer under a lock and ask the
 * subclass to transmit them through SendPacket. A 100 ms timer uses WatchDogCount and
 * FeedBackCount to send a keepalive read about once a second and to report a timeout or failure
 * when replies stop.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.IO.Ports;
using System.Timers;
using MCP2200Lib;

namespace SerialDriverLib
{
    /// <summary>
    /// Close also serves as the event type for a successful connection, which HandleRecvPacket
    /// reports with a null message.
    /// </summary>
    public enum ConnectEeventType
    {
        Close = 0, Fail, TimeOut, Error
    }

    public struct UARTHeader
    {
        /// <summary>
        /// The values equal the masked mode bits of header byte 0. Normal read (0x00) and write
        /// (0x20) replies therefore compare below CH0, and channel packets compare at or above it.
        /// </summary>
        public enum MODECHANNEL
        {
            CH0 = UART_MODE.ChannelData0, CH1 = UART_MODE.ChannelData1,
            CH2 = UART_MODE.ChannelData2, CH3 = UART_MODE.ChannelData3
        }

        public int Station;
        public MODECHANNEL Mode;
        /// <summary>
        /// Set only for channel packets, as (Mode - CH0) &gt;&gt; 5; for example, CH2 (0xC0) gives
        /// 2.
        /// </summary>
        public int ChID;
        public int DataNum;
        public int DataType;
        public bool Alarm;
    }
    public struct UARTData
    {
        public ushort Index;
        public object Data;
    }

    struct UART_HEAD_MASK
    {
        public const byte Station = 0x1F; //0x1F << {Station};
        public const byte Mode = 0xE0; //0x07 << {Mode};
        public const byte DataNum = 0x1F; //0x1F << {DataNum};
        public const byte DataType = 0x20; //0x01 << {DataType};
        public const byte Alarm = 0x80; //0x01 << {Alarm};
    }

    struct UART_HEAD_SHIFT 
    {
        public const byte Station = 0; //{Station:5-bit}
        public const byte Mode = 5; //{Mode:3-bit}
        public const byte DataNum = 0; //{DataNum:5-bit}
        public const byte DataType = 5; //{DataType:1-bit}
        public const byte Alarm = 7; //{Alarm:1-bit}
    }
    struct UART_MODE
    {
        public const byte NormalRead = 0x00;//byte 字長度(byte length)
        public const byte NormalWrite = 0x20;//byte 字長度(byte length)
        public const byte ChannelData0 = 0x80;
        public const byte ChannelData1 = 0xA0;
        public const byte ChannelData2 = 0xC0;
        public const byte ChannelData3 = 0xE0;
    }

    public class ConnectDevEventArgs : EventArgs
    {
        string _errorMessage;
        ConnectEeventType _eventType;

        public ConnectEeventType EventType
        {
            get { return _eventType; }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }

        public ConnectDevEventArgs(string Error, ConnectEeventType Type)
        {
            _errorMessage = Error;
            _eventType = Type;
        }
    }

    public class UARTEventArgs : EventArgs
    {
        private UARTHeader _header;
        private UInt16 _count;

        public UARTHeader Header
        {
            get { return _header; }
        }

        public UInt16 Count
        {
            get { return _count; }
        }

        public UARTEventArgs(UARTHeader header, UInt16 count)
        {
            _header = header;
            _count = count;
        }
    }

    /// <summary>
    /// Circular byte buffer: Start is the read position, End the write position, and Count the
    /// bytes between them. The indexer is relative to Start and wraps, so this[0] is the oldest
    /// unread byte.
    /// </summary>
    public class UARTBuffer
    {
        public byte[] Buf;
        public int Start;
        public int End;

        public byte this[int idx]
        {
            get
            {
                return Buf[(Start + idx) % BufferSize];
            }
            set
            {
                Buf[(Start + idx) % BufferSize] = value;
            }
        }

        public int Count
        {
            get
            {
                // Example with BufferSize 1024: Start 1000 and End 24 give 24 + 1024 - 1000 = 48
                // bytes.
                if (End >= Start)
                    return End - Start;
                else
                    return (End + BufferSize) - Start;
            }
        }

        public int RemainSpace
        {
            get
            {
                if (End >= Start)
                    return (Start + BufferSize) - End - 1;
                else
                    return Start - End - 1;
            }
        }

        public void RemoveStart()
        {
            Start = (Start + 1) % BufferSize;
        }

        public void RemoveStart(int len)
        {
            Start = (Start + len) % BufferSize;
        }

        public void RemoveEnd()
        {
            End = (End - 1) % BufferSize;
        }

        public void RemoveEnd(int len)
        {
            End = (End - len) % BufferSize;
        }

        public int BufferSize = 1024;

        public UARTBuffer()
        {
            Buf = new byte[BufferSize];
        }

        public UARTBuffer(int Size)
        {
            Buf = new byte[BufferSize = Size];
        }

        /// <summary>
        /// Values are stored little-endian. End is wrapped before each byte rather than after, so
        /// after the last slot is written it can sit at BufferSize until the next write.
        /// </summary>
        public void Add(byte data)
        {
            End %= BufferSize;
            Buf[End++] = data;
        }

        public void Add(Int16 data)
        {
            End %= BufferSize;
            Buf[End++] = (byte)(data);
            End %= BufferSize;
            Buf[End++] = (byte)(data >> 8);
        }

        public void Add(UInt16 data)
        {
            End %= BufferSize;
            Buf[End++] = (byte)(data);
            End %= BufferSize;
            Buf[End++] = (byte)(data >> 8);
        }

        public void Add(Int32 data)
        {
            End %= BufferSize;
            Buf[End++] = (byte)(data);
            End %= BufferSize;
            Buf[End++] = (byte)(data >> 8);
            End %= BufferSize;
            Buf[End++] = (byte)(data >> 16);
            End %= BufferSize;
            Buf[End++] = (byte)(data >> 24);
        }

        /// <summary>
        /// Copies up to the array end, then continues from index 0. With End 1020, BufferSize 1024
        /// and 10 bytes, wl is 6, so 4 bytes land at 1020..1023 and 6 at 0..5, leaving End at 6.
        /// </summary>
        public void AddRange(byte[] data)
        {
            int wl = End + data.Length - BufferSize;
            int l = (wl > 0) ? (data.Length - wl) : data.Length;
            for (var i = 0; i < l; i++)
                Buf[End++] = data[i];

            if (wl > 0)
            {
                End = 0;
                for (var i = 0; i < wl; i++)
                    Buf[End++] = data[i + l];
            }
        }

        public void AddRange(byte[] data, int start, int size)
        {
            int wl = End + size - BufferSize;
            int l = (wl > 0) ? (size - wl) : size;

            while (l-- > 0)
                Buf[End++] = data[start++];

            if (wl > 0)
            {
                End = 0;
                while (wl-- > 0)
                    Buf[End++] = data[start++];
            }
        }

        public void AddRange(List<byte> data, int start, int size)
        {
            int wl = End + size - BufferSize;
            int l = (wl > 0) ? (size - wl) : size;

            while (l-- > 0)
                Buf[End++] = data[start++];

            if (wl > 0)
            {
                End = 0;
                while (wl-- > 0)
                    Buf[End++] = data[start++];
            }
        }

        public void Clear()
        {
            Start = End = 0;
        }
    }

    public abstract class SerialDriver : IDisposable
    {
        /// <summary>
        /// Outgoing packets carry this station, and the receive parser drops bytes whose station
        /// field differs. Being static, it is shared by all drivers.
        /// </summary>
        public static byte DrvStation = 1;   //驱动端节点地址
        /// <summary>
        /// With a limit of 1, ReadParam and WriteParam send one entry per packet.
        /// </summary>
        protected const int MaxTxLength32 = 1;  //最大单包连续读取 32位 索引的长度
        protected const int MaxTxLength16 = 15; //最大单包连续读取 16位 索引的长度

        public static UInt16[] FirstReadIndices = new UInt16[] { 1000, 2031 };  //第一次收发数据后，下个读取包要读的index
        public static UInt16 WatchDogIndex = 1100; //用于喂狗的index

        /// <summary>
        /// Header and RxPackageSize are written by the subclass's parser and read by
        /// HandleRecvPacket and the decoders, so they describe only the packet at the front of
        /// RxBuffer.
        /// </summary>
        protected UARTHeader Header = new UARTHeader();
        public string ErrorMessage = string.Empty;
        public UARTRecvHandler RecvParameters = null;    //收到参数数据传回的回调函数
        public UARTChannelHandler RecvChannelData = null;//收到通道数据的回调函数
        public DevConnectedEventHandler DevConnected = null;//连接上了驱动端回馈的设备信息后执行的回调函数
        public AlarmDetectedHandler AlarmDetected = null;                         //驱动端警告状态改变的回调函数

        protected UARTBuffer TxBuffer = new UARTBuffer();
        protected UARTBuffer RxBuffer = new UARTBuffer(32768);
        public bool HasAlarm;                   //驱动端有无警告状态
        public bool IsConnected = false;         //是否已连接
        protected ConnectEeventType EventType;
        protected int RxPackageSize;

        private System.Timers.Timer timer1 = new System.Timers.Timer(100);
        /// <summary>
        /// WatchDogCount is -1 until a reply arrives, then counts 100 ms ticks since the last
        /// reply. FeedBackCount is -1 when no reply is awaited, otherwise it counts ticks since a
        /// read was sent. Both are changed on the timer thread and the receive thread.
        /// </summary>
        protected volatile int WatchDogCount = -1;
        protected volatile int FeedBackCount = -1;

        public SerialDriver()
        {
            timer1.Elapsed += timer1_Elapsed;
            timer1.Start();
        }

        /// <summary>
        /// Setting FeedBackCount to 0 arms the reply timeout, and WatchDogCount -1 marks that no
        /// reply has arrived yet; then the first read is sent.
        /// </summary>
        public virtual void Connect()
        {
            ErrorMessage = string.Empty;
            RxBuffer.Clear();
            TxBuffer.Clear();
            WatchDogCount = -1;
            FeedBackCount = 0;
            ReadParam(FirstReadIndices);
        }

        public virtual void Disconnect()
        {
            WatchDogCount = FeedBackCount = -1;
            IsConnected = false;
            DevConnected(this, new ConnectDevEventArgs(ErrorMessage, EventType));
        }

        protected virtual bool SendPacket() { return false; }

        public virtual string GetDeviceName()
        {
            return string.Empty;
        }

        public virtual int GetBandwidth()
        {
            return 0;
        }

        public virtual void Dispose()
        {
            timer1.Dispose();
        }

        /// <summary>
        /// Builds a read request. Byte 0 is the station with mode bits 0, and byte 1 is the entry
        /// count with the 32-bit flag 0x20. Add(0) binds to the Int32 overload and writes four zero
        /// bytes, so reading index 1000 at station 1 gives 01 21 E8 03 00 00 00 00 before
        /// CRC16.Fill.
        /// </summary>
        private bool TxPackage(ushort[] Index, int Start, int Size)
        {
            // The lock serializes packet building and sending between callers and the timer
            // thread, which both reach ReadParam.
            lock (this)
            {
                TxBuffer.Add(SerialDriver.DrvStation);
                TxBuffer.Add((byte)(Size | UART_HEAD_MASK.DataType));

                for (int i = Start; i < Start + Size; i++)
                {
                    TxBuffer.Add(Index[i]);
                    TxBuffer.Add(0);
                }

                CRC16.Fill(ref TxBuffer);
                return SendPacket();
            }
        }

        private bool TxPackage(UARTData32[] Data, int Start, int Size)
        {
            lock (this)
            {
                // Same layout, with the NormalWrite bit (0x20) in byte 0 and the 32-bit value in
                // place of the zero placeholder.
                TxBuffer.Add((byte)(SerialDriver.DrvStation | UART_MODE.NormalWrite));
                TxBuffer.Add((byte)(Size | UART_HEAD_MASK.DataType));

                for (int i = Start; i < Start + Size; i++)
                {
                    TxBuffer.Add(Data[i].Index);
                    TxBuffer.Add(Data[i].Data);
                }

                CRC16.Fill(ref TxBuffer);
                return SendPacket();
            }
        }

        /// <summary>
        /// Splits Index into packets of MaxTxLength32 entries and stops at the first failed send,
        /// so FirstReadIndices {1000, 2031} goes out as two packets. An empty array still sends a
        /// header-only packet with a count of 0.
        /// </summary>
        public virtual bool ReadParam(UInt16[] Index)
        {
            if (Index.Length > MaxTxLength32)
            {
                bool sended = true;
                int packetCount = Index.Length / MaxTxLength32;
                int remainCount = Index.Length % MaxTxLength32;

                for (int i = 0; i < packetCount && sended != false; ++i)
                    sended = TxPackage(Index, i * MaxTxLength32, MaxTxLength32);

                if (remainCount > 0)
                {
                    if (sended)
                        sended = TxPackage(Index, packetCount * MaxTxLength32, remainCount);
                }

                return sended;
            }

            return TxPackage(Index, 0, Index.Length);
        }

        public virtual bool WriteParam(UARTData32[] Data)
        {
            if (Data.Length > MaxTxLength32)
            {
                bool sended = true;
                int packetCount = Data.Length / MaxTxLength32;
                int remainCount = Data.Length % MaxTxLength32;

                for (int i = 0; i < packetCount && sended != false; ++i)
                    sended = TxPackage(Data, i * MaxTxLength32, MaxTxLength32);

                if (remainCount > 0)
                {
                    if (sended)
                        sended = TxPackage(Data, packetCount * MaxTxLength32, remainCount);
                }

                return sended;
            }
            else
                return TxPackage(Data, 0, Data.Length);
        }

        /// <summary>
        /// Called for each packet that passes the CRC. FeedBackCount -1 cancels the pending reply
        /// timeout, and WatchDogCount 0 restarts the keepalive interval. The callbacks are invoked
        /// without null checks, so they must be assigned before packets arrive, as
        /// DevCollection.SelectDev does.
        /// </summary>
        protected void HandleRecvPacket()
        {
            FeedBackCount = -1;
            WatchDogCount = 0; //喂狗
            if (Header.Mode < UARTHeader.MODECHANNEL.CH0)
            {
                RecvParameters(ByteToUARTData(), new UARTEventArgs(Header, 0));
            }
            else //接收到通道数据
            {
                Header.ChID = (Header.Mode - UARTHeader.MODECHANNEL.CH0) >> 5;
                // Channel packets carry a little-endian timestamp in bytes 2 and 3, which is
                // passed on as the event's Count.
                UInt16 timeStamp = (UInt16)(RxBuffer[2] | (RxBuffer[3] << 8));
                RecvChannelData(ByteToCHData(), new UARTEventArgs(Header, timeStamp));
            }

            if (Header.Alarm != HasAlarm)
                AlarmDetected(this, HasAlarm = Header.Alarm);

            if (IsConnected == false) //收到报文后初始化
            {
                IsConnected = true;
                DevConnected(this, new ConnectDevEventArgs(null, EventType = ConnectEeventType.Close));
            }
        }

        /// <summary>
        /// Values start at offset 4, after the two header bytes and the timestamp. DataType is
        /// compared with the unshifted mask 0x20. 16-bit values pass through an Int16 cast, so
        /// bytes FF FF become -1.
        /// </summary>
        private Int32[] ByteToCHData()
        {
            Int32[] data = new Int32[Header.DataNum];
            int i, rxidx;
            if (Header.DataType == UART_HEAD_MASK.DataType) //32位传一个数
            {
                for (i = 0, rxidx = 0 + 4; i < Header.DataNum; i++, rxidx += 4)
                    data[i] = RxBuffer[rxidx] | (RxBuffer[rxidx + 1] << 8) | (RxBuffer[rxidx + 2] << 16) | (RxBuffer[rxidx + 3] << 24);
            }
            else
            {
                for (i = 0, rxidx = 0 + 4; i < Header.DataNum; i++, rxidx += 2)
                    data[i] = (Int16)(RxBuffer[rxidx] | (RxBuffer[rxidx + 1] << 8));
            }

            return data;
        }

        /// <summary>
        /// Entries start at offset 2, each a 16-bit index followed by 4 or 2 data bytes. Unlike
        /// ByteToCHData, 16-bit data isn't sign-extended, so FF FF becomes 65535.
        /// </summary>
        private UARTData[] ByteToUARTData()
        {
            var Data = new UARTData[Header.DataNum];

            int i, rxidx;
            if (Header.DataType == UART_HEAD_MASK.DataType) //32位传一个数
            {
                for (i = 0, rxidx = 2; i < Header.DataNum; i++, rxidx += 2 + 4)
                {
                    Data[i].Index = (UInt16)(RxBuffer[rxidx] | (RxBuffer[rxidx + 1] << 8));
                    Data[i].Data = RxBuffer[rxidx + 2] | (RxBuffer[rxidx + 3] << 8) | (RxBuffer[rxidx + 4] << 16) | (RxBuffer[rxidx + 5] << 24);
                }
            }
            else
            {
                for (i = 0, rxidx = 2; i < Header.DataNum; i++, rxidx += 2 + 2)
                {
                    Data[i].Index = (UInt16)(RxBuffer[rxidx] | (RxBuffer[rxidx + 1] << 8));
                    Data[i].Data = RxBuffer[rxidx + 2] | (RxBuffer[rxidx + 3] << 8);
                }
            }

            return Data;
        }

        /// <summary>
        /// While a reply is awaited, the first three ticks without one resend the keepalive read,
        /// and the fourth triggers the timeout. The cause is chosen in order: no device present
        /// gives Error, an established link gives TimeOut, and no reply since Connect gives Fail.
        /// </summary>
        void timer1_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (FeedBackCount != -1)
            {
                if (FeedBackCount++ >= 3)
                {
                    FeedBackCount = -1;
                    MCP2200.CheckDevicePresent();

                    if (!MCP2200.IsConnected)
                    {
                        ErrorMessage = "Device wasn't found";
                        EventType = ConnectEeventType.Error;
                    }
                    else if (IsConnected)
                    {
                        ErrorMessage = "Connection timed out";
                        EventType = ConnectEeventType.TimeOut;
                    }
                    else if (WatchDogCount == -1)
                    {
                        ErrorMessage = "Failed to Connect Device";
                        EventType = ConnectEeventType.Fail;
                    }
                    else
                        return;


                    // After a TimeOut, WatchDogCount is still counting, so the block below keeps
                    // sending keepalive reads. A later miss, with the link already down, takes the
                    // silent return branch.
                    IsConnected = false;
                    DevConnected(this, new ConnectDevEventArgs(ErrorMessage, EventType));
                }
                else
                    ReadParam(new UInt16[] { WatchDogIndex }); //如果没有收到feedback就通过喂狗确认设备存在
            }

            // Once a reply has arrived and none is pending, the keepalive read goes out on the
            // 11th tick, when the pre-increment value reaches 10. Both counters are reset to 0 so
            // that this read starts its own reply timeout.
            if (WatchDogCount != -1 && FeedBackCount == -1 && WatchDogCount++ >= 10)//约每隔1s发送一次喂狗的Package
            {
                WatchDogCount = FeedBackCount = 0;
                ReadParam(new UInt16[] { WatchDogIndex });
            }
        }
    }
}
