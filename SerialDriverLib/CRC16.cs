namespace SerialDriverLib
{
    /// <summary>
    /// CRC-16/MODBUS (reflected polynomial 0xA001, start 0xFFFF) over a UARTBuffer, read through
    /// the buffer's wrapping indexer; the result goes low byte first.
    /// </summary>
    class CRC16
    {
        static ushort Compute(UARTBuffer Data, int len)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= Data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
            }

            return crc;
        }

        /// <summary>
        /// Treats the last 2 of the first len bytes as the checksum of the len - 2 bytes before it.
        /// </summary>
        static public bool Check(UARTBuffer Data, int len)
        {
            ushort crc = Compute(Data, len - 2);
            return Data[len - 2] == (byte)crc && Data[len - 1] == (byte)(crc >> 8);
        }

        /// <summary>
        /// Folds every byte currently queued, then appends the 2-byte result.
        /// </summary>
        static public void Fill(ref UARTBuffer Data)
        {
            Data.Add(Compute(Data, Data.Count));
        }
    }
}
