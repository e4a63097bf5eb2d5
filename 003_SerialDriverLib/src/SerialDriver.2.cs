namespace SerialDriverLib
{
    public delegate void DevConnectedEventHandler(SerialDriver sender, ConnectDevEventArgs e);
    public delegate void AlarmDetectedHandler(SerialDriver sender, bool hasAlarm);
    public delegate void UARTChannelHandler(int[] senders, UARTEventArgs e);
    public delegate void UARTRecvHandler(UARTData[] senders, UARTEventArgs e);

    public enum ConnectEeventType : int
    {
        Sucess,
        Close,
        Fail,
        TimeOut,
        Error,
    }

    public struct UARTHeader
    {
        public int Station;
        public int Mode;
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

    /// <summary>
    /// Bit masks for the two header bytes: station and mode share one byte, data count, data type
    /// and alarm share the other.
    /// </summary>
    struct UART_HEAD_MASK
    {
        public const byte Station = 0x1F; //0x1F << {Station};
        public const byte Mode = 0xE0; //0x07 << {Mode};
        public const byte DataNum = 0x1F; //0x1F << {DataNum};
        public const byte DataType = 0x20; //0x01 << {DataType};
        public const byte Alarm = 0x80; //0x01 << {Alarm};
    }

    /// <summary>
    /// Shift amounts that go with UART_HEAD_MASK; mask after shifting, e.g. mode = (b &amp; 0xE0)
    /// &gt;&gt; 5.
    /// </summary>
    struct UART_HEAD_SHIFT 
    {
        public const byte Station = 0; //{Station:5-bit}
        public const byte Mode = 5; //{Mode:3-bit}
        public const byte DataNum = 0; //{DataNum:5-bit}
        public const byte DataType = 5; //{DataType:1-bit}
        public const byte Alarm = 7; //{Alarm:1-bit}
    }
    /// <summary>
    /// Mode values are already shifted into the top three bits, so they can be OR-ed straight with
    /// a station number.
    /// </summary>
    struct UART_MODE
    {
        public const byte NormalRead = 0x00;//byte 字長度(byte length)
        public const byte NormalWrite = 0x20;//byte 字長度(byte length)
        public const byte ChannelData0 = 0x80;
        public const byte ChannelData1 = 0xA0;
        public const byte ChannelData2 = 0xC0;
        public const byte ChannelData3 = 0xE0;
    }

}
