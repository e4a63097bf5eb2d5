// Stand-in for the servo drive (a device that is not here). It speaks the drive's side of
// ../shared/protocol.md on its standard input and output, which socat joins to a pseudo-terminal
// (drive.sh). A test raises an alarm by writing "alarm <hex code>" to the file named by --control
// (the alarm records 0x0A00-0x0A09 keep the history, newest first; Reset Alarm clears only the
// alarm), "imagefail" (the encoder's image check fails from then on) or "encoderoff" (the encoders
// no longer carry out register commands: 0x0F69 keeps the command);
// --log FILE records every parameter request as "R index" or "W index value" (hex index).
// While the scope is enabled it streams the sources of its enabled channels: motor speed and
// angle follow the jog, motor current is a 50 Hz sine. The encoders' word memories answer the
// register dialogue.
// The firmware loader side: writing 0x15AE to 0x0C60 starts the flash loader (FUL commands and
// data packets; RebootSys goes back to the application); a lone 'A' starts the boot ROM, which
// echoes the boot table that follows and then runs it, the flash loader. A finished burn-in is
// logged as "B target version image-bytes" (hex), a loaded boot table as "L bytes".
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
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
            { 0x0C3C, 0 }, { 0x0D20, 0 }, { 0x0D00, 10203005 },
            { 0x0642, 8 }, { 0x0D43, 125 }, { 0x0C01, 1 }, { 0x0E00, 310 },
        };
        // Word memory of encoder 1 and 2; an unwritten word reads its own address.
        static readonly Dictionary<int, int>[] Encoder = { new Dictionary<int, int>(), new Dictionary<int, int>() };
        static readonly List<int> KeyWrites = new List<int>();
        static bool Alarm;
        static byte Station = 1;
        static bool ImageFails, EncoderOff;
        static StreamWriter Log;

        // The code that runs: the application (parameter protocol), the boot ROM or the flash loader.
        enum Mode { App, BootRom, Loader }
        static Mode Running = Mode.App;
        static readonly List<byte> BootTable = new List<byte>();
        static readonly Dictionary<int, byte[]> Packets = new Dictionary<int, byte[]>();
        static int Target, CodeSize;
        // Device-info block (parameters 0x2000 on): one drive board in slot 0 with CPU1 and CPU2.
        static readonly ushort[] DevInfo = MakeDevInfo();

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
            if (Running == Mode.BootRom)
                return Boot(rx);
            if (rx.Count > 0 && rx[0] == 'A')
            {
                // The boot ROM's autobaud character, echoed.
                rx.RemoveAt(0);
                Running = Mode.BootRom;
                BootTable.Clear();
                Transmit(new[] { (byte)'A' });
                return true;
            }
            if (rx.Count > 0 && rx[0] == 0x55)
                return Loader(rx);
            if (Running == Mode.Loader && rx.Count > 0)
            {
                rx.RemoveAt(0);
                return true;
            }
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
                    if (index >= 0x2000 && index < 0x2000 + DevInfo.Length)
                        answer = DevInfo[index - 0x2000];
                    reply.AddRange(new[] { (byte)index, (byte)(index >> 8), (byte)answer, (byte)(answer >> 8), (byte)(answer >> 16), (byte)(answer >> 24) });
                }
                reply[1] = (byte)(count | 0x20 | (Alarm ? 0x80 : 0));
            }
            rx.RemoveRange(0, len);
            if (count > 0)
                Send(reply);
            return true;
        }

        /// <summary>
        /// A loader frame: a command (55 25 cmd 0 0 arg crc8, 13 bytes) or data packet n (55 words n
        /// payload crc8). Only the flash loader answers them.
        /// </summary>
        static bool Loader(List<byte> rx)
        {
            if (rx.Count < 2)
                return false;
            int len = rx[1] == 0x25 ? 13 : 5 + 2 * rx[1];
            if (rx.Count < len)
                return false;
            if (Crc8(rx, len - 1) != rx[len - 1])
            {
                rx.RemoveAt(0);
                return true;
            }
            byte[] frame = rx.GetRange(0, len).ToArray();
            rx.RemoveRange(0, len);
            if (Running != Mode.Loader)
                return true;

            int n = frame[2] | frame[3] << 8;
            if (frame[1] != 0x25)
            {
                Packets[n] = frame.Skip(4).Take(len - 5).ToArray();
                WriteLoader(0x55, 0, frame[2], frame[3], 0, 0, 0, 0);
                return true;
            }
            int arg = BitConverter.ToInt32(frame, 8), answer = 0, error = 0;
            switch (n)
            {
                case 0x0100: // CheckMode: the loader runs
                case 0x0101: // CheckFinish: erasing and programming are done at once
                    answer = 1;
                    break;
                case 0xF100:
                    answer = DevInfo[arg & 0x3FF];
                    break;
                case 0x0020: // InitBurnIn
                    Target = arg;
                    Packets.Clear();
                    break;
                case 0x0022: // SetCodeSize
                    CodeSize = arg;
                    break;
                case 0x0021: // FinishBurnIn with the new version
                    byte[] image = Packets.OrderBy(p => p.Key).SelectMany(p => p.Value).ToArray();
                    if (image.Length != CodeSize)
                        error = 131; // code size error
                    else if (Log != null)
                        Log.WriteLine("B {0:X8} {1:X8} {2}", Target, arg, BitConverter.ToString(image).Replace("-", ""));
                    break;
                case 0x0001: // RebootSys
                    Running = Mode.App;
                    break;
                default:
                    error = 113; // command error
                    break;
            }
            WriteLoader(0x55, 0, frame[2], frame[3], (byte)error, (byte)(error >> 8), 0, 0, (byte)answer, (byte)(answer >> 8), (byte)(answer >> 16), (byte)(answer >> 24));
            return true;
        }

        /// <summary>
        /// The boot ROM echoes each byte of the boot table and runs the loaded code once the table
        /// ends: key, 8 reserved words and entry point (22 bytes), then blocks of size (words),
        /// address (2 words) and data, closed by a block of size 0.
        /// </summary>
        static bool Boot(List<byte> rx)
        {
            int n = 0;
            while (n < rx.Count && Running == Mode.BootRom)
            {
                BootTable.Add(rx[n++]);
                for (int p = 22; p + 2 <= BootTable.Count; p += 6 + 2 * (BootTable[p] | BootTable[p + 1] << 8))
                {
                    if (p + 2 == BootTable.Count && BootTable[p] == 0 && BootTable[p + 1] == 0)
                    {
                        Running = Mode.Loader;
                        if (Log != null)
                            Log.WriteLine("L {0}", BootTable.Count);
                    }
                }
            }
            Transmit(rx.GetRange(0, n).ToArray());
            rx.RemoveRange(0, n);
            return rx.Count > 0;
        }

        static ushort[] MakeDevInfo()
        {
            var info = new ushort[0x400];
            new ushort[] { 0x1000, 0, 0x10, 0x60, 1, 1, 0x20, 0, 2, 0x12, 0, 0x1000 }.CopyTo(info, 0);
            new ushort[] { 1, 1, 0x1000, 2 }.CopyTo(info, 0x10);
            for (int c = 0; c < 2; c++)
            {
                int at = 0x30 + c * 0x12;
                info[at] = (ushort)(c + 1);
                info[at + 1] = 0x1000;
                string key = "KEY_CPU0" + (c + 1);
                for (int i = 0; i < key.Length; i++)
                    info[at + 2 + i / 2] |= (ushort)(key[i] << i % 2 * 8);
            }
            return info;
        }

        static void Write(int index, int value)
        {
            if (index == 0x0C60 && value == 0x15AE)
                Running = Mode.Loader;
            // The permission password reads back 1 once the right number is written.
            Param[index] = index == 0x0F00 ? (value == 5566 ? 1 : 0) : value;
            if (index == 0x0F42 && value == 1)
                Alarm = false;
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
            else if (index == 0x0F69 && !EncoderOff)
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
                if (words[0] == "encoderoff")
                    EncoderOff = true;
                if (words[0] == "alarm")
                    lock (Param)
                    {
                        // The alarm records 0x0A00-0x0A09 keep the history, newest first.
                        for (int i = 0x0A09; i > 0x0A00; i--)
                            Param[i] = Get(i - 1);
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
            Transmit(packet.ToArray());
        }

        static void WriteLoader(params byte[] frame)
        {
            Transmit(frame.Concat(new[] { Crc8(frame, frame.Length) }).ToArray());
        }

        static void Transmit(byte[] bytes)
        {
            lock (Output)
            {
                try
                {
                    Output.Write(bytes, 0, bytes.Length);
                    Output.Flush();
                }
                catch (IOException)
                {
                    // The link is gone: the drive is unplugged.
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>CRC-8, polynomial 0x83, start 0, most significant bit first.</summary>
        static byte Crc8(IList<byte> data, int len)
        {
            int crc = 0;
            for (int i = 0; i < len; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                    crc = ((crc & 0x80) != 0 ? crc << 1 ^ 0x83 : crc << 1) & 0xFF;
            }
            return (byte)crc;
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
