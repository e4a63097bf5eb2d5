// Stand-in for the servo drive (a device that is not here). It speaks the drive's side of
// ../shared/protocol.md on its standard input and output, which socat joins to a pseudo-terminal
// (drive.sh). A test raises an alarm by writing "alarm <hex code>" to the file named by --control
// ("imagefail": the encoder's image check fails from then on);
// --log FILE records every parameter request as "R index" or "W index value" (hex index).
// While the scope is enabled it streams the sources of its enabled channels: motor speed and
// angle follow the jog, motor current is a 50 Hz sine. The encoders' word memories answer the
// register dialogue.
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
            { 0x0642, 8 }, { 0x0D43, 125 }, { 0x0C01, 1 }, { 0x0E00, 310 },
        };
        // Word memory of encoder 1 and 2; an unwritten word reads its own address.
        static readonly Dictionary<int, int>[] Encoder = { new Dictionary<int, int>(), new Dictionary<int, int>() };
        static readonly List<int> KeyWrites = new List<int>();
        static bool Alarm;
        static byte Station = 1;
        static bool ImageFails;
        static StreamWriter Log;

        static void Main(string[] args)
        {
            int c = Array.IndexOf(args, "--control");
            if (c >= 0)
                new Thread(() => WatchControl(args[c + 1])) { IsBackground = true }.Start();

            int l = Array.IndexOf(args, "--log");
            if (l >= 0)
                Log = new StreamWriter(args[l + 1], true) { AutoFlush = true };

            new Thread(Scope) { IsBackground = true }.Start();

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

            Station = (byte)(rx[0] & 0x1F);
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
            else if (index == 0x0F68)
            {
                // The encoder key opens after 520, 550 and 5566 in a row, and then reads 3.
                KeyWrites.Add(value);
                if (value == 5566 && KeyWrites.Count >= 3 && KeyWrites[KeyWrites.Count - 3] == 520 && KeyWrites[KeyWrites.Count - 2] == 550)
                    Param[index] = 3;
            }
            else if (index == 0x0C3C)
            {
                // Encoder update: 30 ends the upload and the image is checked at once (0x1000 good,
                // 0x8000 failed); 31 starts the update, which is done at once (0).
                if (value == 30)
                    Param[index] = ImageFails ? 0x8000 : 0x1000;
                else if (value == 31)
                    Param[index] = 0;
            }
            else if (index == 0x0F69)
            {
                // Encoder commands run at once: 1/11 read a word into 0x0F6B, 2/12 write it; the
                // save commands have nothing to do.
                int address, word;
                Param.TryGetValue(0x0F6A, out address);
                Dictionary<int, int> memory = Encoder[value > 10 ? 1 : 0];
                if (value % 10 == 1)
                    Param[0x0F6B] = memory.TryGetValue(address, out word) ? word : address;
                else if (value % 10 == 2)
                    memory[address] = Get(0x0F6B);
                Param[index] = 0;
            }
        }

        static int Get(int index)
        {
            int value;
            Param.TryGetValue(index, out value);
            return value;
        }

        /// <summary>
        /// Streams channel packets while 0x0C02 is set: every base period (0x0D43 us) times the
        /// divide (0x0C01), one sample of each enabled channel's source (0x0C30 + k), 16-bit
        /// unless 0x0C20 + k is set; the time stamp is the counter of the first sample.
        /// </summary>
        static void Scope()
        {
            var clock = Stopwatch.StartNew();
            long counter = 0;
            double start = 0, position = 0;
            bool running = false;
            while (true)
            {
                Thread.Sleep(4);
                var packets = new List<List<byte>>();
                lock (Param)
                {
                    if (Get(0x0C02) == 0)
                    {
                        running = false;
                        continue;
                    }
                    double period = Math.Max(1, Get(0x0D43)) * Math.Max(1, Get(0x0C01)) / 1e6;
                    if (!running)
                    {
                        running = true;
                        counter = 0;
                        start = clock.Elapsed.TotalSeconds;
                    }
                    long due = (long)((clock.Elapsed.TotalSeconds - start) / period);
                    while (counter < due)
                    {
                        int n = (int)Math.Min(31, due - counter);
                        var samples = new int[4, n];
                        for (int i = 0; i < n; i++)
                        {
                            double t = (counter + i) * period;
                            int speed = Get(0x0F10) == 1 ? Get(0x0F11) * Get(0x0304) : 0;
                            position += speed / 60.0 * period;
                            for (int k = 0; k < 4; k++)
                                samples[k, i] = Source(Get(0x0C30 + k), t, speed, position);
                        }
                        for (int k = 0; k < 4; k++)
                        {
                            if (Get(0x0C10 + k) == 0)
                                continue;
                            bool wide = Get(0x0C20 + k) != 0;
                            var packet = new List<byte> { (byte)(0x80 + 0x20 * k | Station), (byte)(n | (wide ? 0x20 : 0) | (Alarm ? 0x80 : 0)), (byte)counter, (byte)(counter >> 8) };
                            for (int i = 0; i < n; i++)
                            {
                                packet.Add((byte)samples[k, i]);
                                packet.Add((byte)(samples[k, i] >> 8));
                                if (wide)
                                {
                                    packet.Add((byte)(samples[k, i] >> 16));
                                    packet.Add((byte)(samples[k, i] >> 24));
                                }
                            }
                            packets.Add(packet);
                        }
                        counter += n;
                    }
                }
                foreach (var packet in packets)
                    Send(packet);
            }
        }

        static int Source(int index, double t, int speed, double position)
        {
            switch (index)
            {
                case 0x0D27:
                case 0x0D3F:
                    return speed;
                case 0x0D24:
                case 0x0D3D:
                    return (int)((position - Math.Floor(position)) * 10000);
                case 0x0E01:
                    return (int)Math.Round(1000 * Math.Sin(2 * Math.PI * 50 * t));
                default:
                    return Get(index);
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
                if (words[0] == "imagefail")
                    ImageFails = true;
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
                try
                {
                    Output.Write(packet.ToArray(), 0, packet.Count);
                    Output.Flush();
                }
                catch (IOException)
                {
                    // The link is gone: the drive is unplugged.
                    Environment.Exit(0);
                }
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
