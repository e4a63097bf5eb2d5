// Stand-in for the servo drive (a device that is not here). It speaks the drive's side of
// ../shared/protocol.md on its standard input and output, which socat joins to a pseudo-terminal
// (drive.sh). A test raises an alarm by writing "alarm <hex code>" to the file named by --control;
// --log FILE records every parameter request as "R index" or "W index value" (hex index).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Drive
{
    static class Program
    {
        static readonly Stream Output = Console.OpenStandardOutput();
        static readonly Dictionary<int, int> Param = new Dictionary<int, int>
        {
            { 0x0020, 0 }, { 0x0021, 0 }, { 0x0022, 0 }, { 0x0035, 1 }, { 0x0100, 100 }, { 0x0101, 15915 },
            { 0x0102, 100 }, { 0x0308, 1 }, { 0x0401, 1 }, { 0x020A, 1 }, { 0x020C, 1 }, { 0x0306, 10 },
            { 0x070E, 8 }, { 0x022A, 0 }, { 0x0900, 13 }, { 0x0902, 131072 }, { 0x0922, 131072 },
            { 0x0C3C, 0 }, { 0x0D20, 0 }, { 0x0D00, 10203005 }, { 0x200B, 0x1000 },
        };
        static bool Alarm;
        static StreamWriter Log;

        static void Main(string[] args)
        {
            int c = Array.IndexOf(args, "--control");
            if (c >= 0)
                new Thread(() => WatchControl(args[c + 1])) { IsBackground = true }.Start();

            int l = Array.IndexOf(args, "--log");
            if (l >= 0)
                Log = new StreamWriter(args[l + 1], true) { AutoFlush = true };

            var input = Console.OpenStandardInput();
            var rx = new List<byte>();
            var buf = new byte[4096];
            int n;
            while ((n = input.Read(buf, 0, buf.Length)) > 0)
            {
                for (int i = 0; i < n; i++)
                    rx.Add(buf[i]);
                while (Parse(rx)) { }
            }
        }

        /// <summary>Takes one request off the front of rx; false when more bytes are needed.</summary>
        static bool Parse(List<byte> rx)
        {
            if (rx.Count < 4)
                return false;
            int mode = rx[0] & 0xE0, count = rx[1] & 0x1F;
            bool wide = (rx[1] & 0x20) != 0;
            if (mode != 0x00 && mode != 0x20)
            {
                rx.RemoveAt(0);
                return true;
            }
            int len = count * (wide ? 6 : 4) + 4;
            if (rx.Count < len)
                return false;
            if (Crc16(rx, len - 2) != (rx[len - 2] | rx[len - 1] << 8))
            {
                rx.RemoveAt(0);
                return true;
            }

            var reply = new List<byte> { rx[0], 0 };
            lock (Param)
            {
                for (int i = 0, p = 2; i < count; i++, p += wide ? 6 : 4)
                {
                    int index = rx[p] | rx[p + 1] << 8;
                    int value = wide ? rx[p + 2] | rx[p + 3] << 8 | rx[p + 4] << 16 | rx[p + 5] << 24 : (short)(rx[p + 2] | rx[p + 3] << 8);
                    if (mode == 0x20)
                        Write(index, value);
                    if (Log != null)
                        Log.WriteLine(mode == 0x20 ? "W {0:X4} {1}" : "R {0:X4}", index, value);
                    int answer;
                    Param.TryGetValue(index, out answer);
                    reply.AddRange(new[] { (byte)index, (byte)(index >> 8), (byte)answer, (byte)(answer >> 8), (byte)(answer >> 16), (byte)(answer >> 24) });
                }
                reply[1] = (byte)(count | 0x20 | (Alarm ? 0x80 : 0));
            }
            rx.RemoveRange(0, len);
            if (count > 0)
                Send(reply);
            return true;
        }

        static void Write(int index, int value)
        {
            // The permission password reads back 1 once the right number is written.
            Param[index] = index == 0x0F00 ? (value == 5566 ? 1 : 0) : value;
            if (index == 0x0F42 && value == 1)
            {
                Alarm = false;
                Param[0x0A00] = 0;
            }
        }

        static void WatchControl(string path)
        {
            while (true)
            {
                Thread.Sleep(50);
                if (!File.Exists(path))
                    continue;
                string[] words = File.ReadAllText(path).Split();
                File.Delete(path);
                if (words[0] == "alarm")
                    lock (Param)
                    {
                        Param[0x0A00] = Convert.ToInt32(words[1], 16);
                        Alarm = true;
                    }
            }
        }

        static void Send(List<byte> packet)
        {
            int crc = Crc16(packet, packet.Count);
            packet.Add((byte)crc);
            packet.Add((byte)(crc >> 8));
            lock (Output)
            {
                Output.Write(packet.ToArray(), 0, packet.Count);
                Output.Flush();
            }
        }

        /// <summary>CRC-16/MODBUS: reflected polynomial 0xA001, start 0xFFFF.</summary>
        static int Crc16(List<byte> data, int len)
        {
            int crc = 0xFFFF;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return crc;
        }
    }
}
