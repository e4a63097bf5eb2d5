using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A pty pair made with socat: its near end is Port; the far end runs the drive stand-in, or is
    /// a second pty (PeerPort) that the test itself answers from.
    /// </summary>
    public sealed class DriveLink : IDisposable
    {
        static int count;
        readonly Process socat;
        public readonly string Port, PeerPort, Control, Log;

        public DriveLink(bool drive = true, string port = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "og-test-" + Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(dir);
            int n = Interlocked.Increment(ref count);
            Port = port ?? Path.Combine(dir, "ttyUSB" + n);
            PeerPort = Path.Combine(dir, "peer" + n);
            Control = Path.Combine(dir, "control" + n);
            Log = Path.Combine(dir, "log" + n);
            string far = drive
                ? "EXEC:\"mono " + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drive.exe") + " --control " + Control + " --log " + Log + "\""
                : "pty,raw,echo=0,link=" + PeerPort;
            socat = Process.Start(new ProcessStartInfo("socat", "pty,raw,echo=0,link=" + Port + " " + far) { UseShellExecute = false });
            // The stand-in is ready once it has opened its log.
            for (int i = 0; i < 250 && !(File.Exists(Port) && File.Exists(drive ? Log : PeerPort)); i++)
                Thread.Sleep(20);
        }

        /// <summary>Asks the stand-in to raise an alarm with the given code.</summary>
        public void RaiseAlarm(int code)
        {
            Command("alarm " + code.ToString("X"));
        }

        /// <summary>Gives the stand-in a command through its control file.</summary>
        public void Command(string command)
        {
            File.WriteAllText(Control + ".tmp", command);
            File.Move(Control + ".tmp", Control);
            WaitFor(() => !File.Exists(Control));
        }

        /// <summary>The requests the stand-in has taken, as "R index" or "W index value".</summary>
        public string[] Requests()
        {
            return File.Exists(Log) ? File.ReadAllLines(Log) : new string[0];
        }

        public SerialPort OpenPeer()
        {
            var peer = new SerialPort(PeerPort) { ReadTimeout = 2000 };
            peer.Open();
            return peer;
        }

        /// <summary>Waits for the condition, keeping this thread's windows running.</summary>
        public static bool WaitFor(Func<bool> condition, int ms = 3000)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > ms)
                    return false;
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        public void Dispose()
        {
            try { socat.Kill(); } catch (InvalidOperationException) { }
            socat.WaitForExit();
        }
    }
}
