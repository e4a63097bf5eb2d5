/*
 * Runs the serial driver library end to end against DriveLink's port. A DevCollection with one
 * COMPort selected is handed to SerialPump and connected, then parameter reads and writes, alarms,
 * a failed connect and the raw packet bytes are checked. A LoaderComm is also run through packet
 * loads, commands and a block echo. Answers arrive on other threads, so each test gathers events
 * into lists or dictionaries under a lock and polls with DriveLink.WaitFor rather than asserting
 * at once.
 */
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Threading.Tasks;
using SerialDriverLib;
using Xunit;

namespace Tests
{
    public class SerialDriverTests
    {
        /// <summary>A DevCollection with a COMPort added and selected, as FormDeviceSetup joins them.</summary>
        static DevCollection Servo(string port)
        {
            var servo = new DevCollection();
            servo.AddDevice(COMPort.DevName, new COMPort());
            // SelectDev returns the device through its base type, so the cast is needed to set the
            // port name and baud rate before the collection is started.
            var rs232 = (COMPort)servo.SelectDev(COMPort.DevName);
            rs232.PortName = port;
            rs232.BaudRate = 115200;
            // The collection is handed to the shared pump here, and the tests call Connect only
            // after this helper has returned.
            SerialPump.Pump.Start(servo);
            return servo;
        }

        [Fact]
        public void ConnectsReadsAndWritesThroughTheDrive()
        {
            using (var link = new DriveLink())
            {
                var servo = Servo(link.Port);
                var events = new List<ConnectEeventType>();
                var values = new Dictionary<ushort, object>();
                servo.DevConnected += (s, e) => events.Add(e.EventType);
                // RecvParameters is raised off the test thread, so the dictionary is touched only
                // under its lock, both here and in the WaitFor checks. A later answer for the same
                // index overwrites the earlier one.
                servo.RecvParameters += (data, e) => { lock (values) foreach (var d in data) values[d.Index] = d.Data; };

                servo.Connect();
                Assert.True(DriveLink.WaitFor(() => servo.IsConnected));
                // Connecting must raise exactly one DevConnected event, and its type must be
                // Close; Single throws if none or several arrived.
                Assert.Equal(ConnectEeventType.Close, events.Single());

                servo.ReadParam(0x0D00);
                Assert.True(DriveLink.WaitFor(() => { lock (values) return values.ContainsKey(0x0D00); }));
                // The boxed answer is compared with an int, so it only matches if the driver
                // delivers this index as a 32-bit signed value.
                Assert.Equal(10203005, values[0x0D00]);

                servo.WriteParam(0x0304, -1234);
                // The old entry is dropped after the write so that the wait below can only pass on
                // the answer to the new read. The value -1234 must come back signed.
                lock (values) values.Remove(0x0304);
                servo.ReadParam(0x0304);
                Assert.True(DriveLink.WaitFor(() => { lock (values) return values.ContainsKey(0x0304) && (int)values[0x0304] == -1234; }));
                servo.Disconnect();
            }
        }

        [Fact]
        public void AlarmIsReportedAndResetClearsIt()
        {
            using (var link = new DriveLink())
            {
                var servo = Servo(link.Port);
                var alarms = new List<bool>();
                servo.AlarmDetected += (s, has) => { lock (alarms) alarms.Add(has); };
                servo.Connect();
                Assert.True(DriveLink.WaitFor(() => servo.IsConnected));

                link.RaiseAlarm(0x910);
                Assert.True(DriveLink.WaitFor(() => servo.HasAlarm, 4000));
                // Both writes go in one call as index and value pairs, and the test expects this
                // write to clear the alarm.
                servo.WriteParam(new[] { new UARTData32(0x0f10, 0), new UARTData32(0x0f42, 1) });
                Assert.True(DriveLink.WaitFor(() => !servo.HasAlarm));
                // AlarmDetected must fire exactly twice: first with true when the alarm appears,
                // then with false when it clears.
                Assert.Equal(new[] { true, false }, alarms);
                servo.Disconnect();
            }
        }

        [Fact]
        public void NobodyAnsweringFailsToConnect()
        {
            // With drive: false nothing answers on the port, so the connect attempt must end in
            // failure by itself.
            using (var link = new DriveLink(drive: false))
            {
                var servo = Servo(link.Port);
                ConnectDevEventArgs failed = null;
                servo.DevConnected += (s, e) => failed = e;
                servo.Connect();
                Assert.True(DriveLink.WaitFor(() => failed != null));
                Assert.Equal(ConnectEeventType.Fail, failed.EventType);
                Assert.Equal("Failed to Connect Device", failed.ErrorMessage);
                Assert.False(servo.IsConnected);
                // Disconnecting afterwards reports a close, not the failure again.
                servo.Disconnect();
                // The handler replaces failed on each DevConnected event, so after Disconnect it
                // holds the new arguments.
                Assert.Equal(ConnectEeventType.Close, failed.EventType);
            }
        }

        [Fact]
        public void PacketRules()
        {
            // The peer is the far end of DriveLink's port, so the test reads the driver's raw
            // requests and writes raw replies itself.
            using (var link = new DriveLink(drive: false))
            using (var peer = link.OpenPeer())
            {
                var servo = Servo(link.Port);
                var got = new List<int>();
                servo.RecvParameters += (data, e) => { lock (got) got.AddRange(data.Select(d => (int)d.Data)); };
                servo.Connect();
                var request = new byte[20];
                // Read can return fewer bytes than asked for, so the loop adds each count to n
                // until all 20 bytes are in.
                for (int n = 0; n < 20; n += peer.Read(request, n, 20 - n)) { }
                // The first packet reads index 1000: E8 03 is 0x03E8 in little-endian order,
                // followed by four zero data bytes. Its CRC16 bytes are not compared.
                Assert.Equal(new byte[] { 0x01, 0x21, 0xE8, 0x03, 0, 0, 0, 0 }, request.Take(8));

                // Bytes before a packet are skipped; a packet with one byte changed fails its CRC16.
                var reply = new byte[] { 0x01, 0x21, 0xE8, 0x03, 0x2A, 0x00, 0x00, 0x00, 0xEB, 0xF5 };
                var bad = (byte[])reply.Clone();
                bad[4] = 0x2B;
                // Two stray bytes go out first, then the packet with one changed data byte, then
                // the good one; only the last may produce a value.
                peer.Write(new byte[] { 0x07, 0x55 }, 0, 2);
                peer.Write(bad, 0, bad.Length);
                peer.Write(reply, 0, reply.Length);
                Assert.True(DriveLink.WaitFor(() => servo.IsConnected));
                // got must hold exactly 42, the 0x2A data byte of the good reply, so neither the
                // stray bytes nor the bad packet added anything.
                lock (got) Assert.Equal(new[] { 42 }, got);

                // One packet per index, each `01 21 idx 00000000 crc`.
                peer.DiscardInBuffer();
                servo.ReadParam(1, 2, 3);
                var sent = new byte[30];
                for (int n = 0; n < 30; n += peer.Read(sent, n, 30 - n)) { }
                for (int i = 0; i < 3; i++)
                    Assert.Equal(new byte[] { 0x01, 0x21, (byte)(i + 1), 0 }, sent.Skip(10 * i).Take(4));
                servo.Disconnect();
            }
        }

        /// <summary>A loader frame with its CRC-8 (polynomial 0x83, start 0) appended.</summary>
        static byte[] Frame(params byte[] bytes)
        {
            // The CRC works most significant bit first. Each byte is XORed in, and then for each
            // of its 8 bits the value shifts left; if bit 7 was set, the result is XORed with
            // 0x83, and it is masked to 8 bits. For the single byte 01, the set bit reaches bit 7
            // after seven shifts, and the eighth shift gives 0x100 ^ 0x83, masked to 0x83. So
            // Frame(1) is 01 83.
            int crc = 0;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                    crc = ((crc & 0x80) != 0 ? crc << 1 ^ 0x83 : crc << 1) & 0xFF;
            }
            return bytes.Concat(new[] { (byte)crc }).ToArray();
        }

        [Fact]
        public void LoaderResendsLostPacketsAndReportsDriveErrors()
        {
            using (var link = new DriveLink(drive: false))
            using (var peer = link.OpenPeer())
            {
                // A packet size of 4 bytes cuts the 16-byte image into four packets of 2 words
                // each, numbered 0 to 3.
                var loader = new LoaderComm { PortName = link.Port, FUL_PacketSize = 4 };
                SerialPump.Pump.Start(loader);
                var states = new List<UnBlockState>();
                loader.UnBlockStateChanged += s => { lock (states) states.Add(s); };
                Assert.True(loader.Open(921600));
                var image = Enumerable.Range(0, 16).Select(i => (byte)i).ToList();
                // Each call sends packet n of the image, and the four 9-byte frames make up the 36
                // bytes read next.
                for (int n = 0; n < 4; n++)
                    loader.FUL_Write_Unblock(n, image);
                // Packet n: 55, 2 words, n, its 4 bytes, CRC-8.
                var sent = new byte[36];
                for (int n = 0; n < 36; n += peer.Read(sent, n, 36 - n)) { }
                // Skipping the first 9 bytes lands on packet 1: header 55, word count 2, number 1
                // as 01 00, image bytes 4 to 7, and then its CRC-8.
                Assert.Equal(Frame(0x55, 2, 1, 0, 4, 5, 6, 7), sent.Skip(9).Take(9));

                // Packet 1 is not acknowledged: it is reported lost until its acknowledgement comes.
                foreach (byte n in new byte[] { 0, 2, 3 })
                    peer.Write(Frame(0x55, 0, n, 0, 0, 0, 0, 0), 0, 9);
                // An acknowledgement is a 9-byte frame of 55, word count 0, the packet number as
                // two bytes, four zero bytes and the CRC-8.
                Assert.True(DriveLink.WaitFor(() => { lock (states) return states.Contains(UnBlockState.Loss); }));
                Assert.Equal(new[] { 1 }, loader.FUL_LossTable);
                peer.Write(Frame(0x55, 0, 1, 0, 0, 0, 0, 0), 0, 9);
                // Once the late acknowledgement for packet 1 arrives, the last state must be End
                // and no packet may remain unanswered.
                Assert.True(DriveLink.WaitFor(() => { lock (states) return states.Last() == UnBlockState.End; }));
                Assert.Equal(0, loader.FUL_GetNonReturnLength());

                // A command answered with an error id fails with the error's text.
                peer.DiscardInBuffer();
                // FUL_SendCommand returns only with its result, so the answering side runs on a
                // task that reads the 13-byte command and replies while the call waits.
                var drive = Task.Run(() =>
                {
                    var command = new byte[13];
                    for (int n = 0; n < 13; n += peer.Read(command, n, 13 - n)) { }
                    // The reply echoes bytes 2 and 3 of the command and puts 131 in the first data
                    // byte; the loader must map that id to the text checked below.
                    peer.Write(Frame(0x55, 0, command[2], command[3], 131, 0, 0, 0, 0, 0, 0, 0), 0, 13);
                });
                ulong answer;
                Assert.False(loader.FUL_SendCommand(0x0021, 0x11001100, 2000, out answer));
                // Wait rethrows any exception from the answering task, so a failed read or write
                // on the peer surfaces here.
                drive.Wait();
                Assert.Equal("Code size error", loader.ErrorMessage);

                // The next command's good answer counts, and its busy bit is read from the header.
                drive = Task.Run(() =>
                {
                    var command = new byte[13];
                    for (int n = 0; n < 13; n += peer.Read(command, n, 13 - n)) { }
                    // The error id bytes are zero, and the four bytes after them hold 1, which
                    // comes back as answer. Header byte 0x81 is where FUL_DSPbusy is read from.
                    peer.Write(Frame(0x55, 0x81, command[2], command[3], 0, 0, 0, 0, 1, 0, 0, 0), 0, 13);
                });
                Assert.True(loader.FUL_SendCommand(0x0100, 0, 2000, out answer));
                drive.Wait();
                Assert.Equal(1UL, answer);
                Assert.True(loader.FUL_DSPbusy);

                // The boot ROM's echo of a block sent from an offset matches it.
                var echo = Task.Run(() =>
                {
                    var block = new byte[2];
                    // SBR_Write_Block sends two bytes from offset 2, that is 3 and 4, and the peer
                    // returns them unchanged for the comparison.
                    for (int n = 0; n < 2; n += peer.Read(block, n, 2 - n)) { }
                    peer.Write(block, 0, 2);
                });
                Assert.True(loader.SBR_Write_Block(new byte[] { 1, 2, 3, 4 }, 2, 2, 2000));
                echo.Wait();
                loader.Close();

                // A reboot into the boot ROM fails when its port cannot be opened.
                loader.PortName = link.Port + "-missing";
                Assert.False(loader.RebootControlBoard(FUL_BOOTMODE.BOOTMODE_UART, 3));
            }
        }
    }
}
