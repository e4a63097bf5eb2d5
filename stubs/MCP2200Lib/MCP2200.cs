// Stand-in for the MCP2200 USB-UART bridge's GPIO library (a device that is not here).
// The bridge counts as present while the system lists a serial port; pin calls are recorded
// in Pins and succeed.
using System.Collections.Generic;
using System.IO.Ports;

namespace MCP2200Lib
{
    public static class MCP2200
    {
        public static bool IsConnected;
        public static readonly List<string> Pins = new List<string>();

        public static void InitMCP2200()
        {
            CheckDevicePresent();
        }

        public static void CheckDevicePresent()
        {
            IsConnected = SerialPort.GetPortNames().Length > 0;
        }

        public static bool ConfigureIO_SetOutputPin(int pin) { return Record("output " + pin); }
        public static bool ClearPin(int pin) { return Record("clear " + pin); }
        public static bool SetPin(int pin) { return Record("set " + pin); }
        public static bool ConfigureIO(byte mask) { return Record("io " + mask.ToString("X2")); }

        static bool Record(string call)
        {
            lock (Pins)
                Pins.Add(call);
            return true;
        }
    }
}
