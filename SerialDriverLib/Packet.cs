/*
 * Index/value pairs for parameter writes: UARTData32 is what WriteParam sends, pairing a 16-bit
 * index with a 32-bit value, and UARTData16 pairs it with a 16-bit value.
 */
using System;

namespace SerialDriverLib
{
    public struct UARTData32 //UART寄存器对
    {
        public UInt16 Index;
        public int Data;

        public UARTData32(UInt16 index, int data)
        {
            Index = index;
            Data = data;
        }
    }

    public struct UARTData16 //UART寄存器对
    {
        public UInt16 Index;
        public Int16 Data;

        public UARTData16(UInt16 index, Int16 data)
        {
            Index = index;
            Data = data;
        }
    }
}
