using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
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
            var rs232 = (COMPort)servo.SelectDev(COMPort.DevName);
            rs232.PortName = port;
            rs232.BaudRate = 115200;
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
                servo.RecvParameters += (data, e) => { lock (values) foreach (var d in data) values[d.Index] = d.Data; };

                servo.Connect();
                Assert.True(DriveLink.WaitFor(() => servo.IsConnected));
                Assert.Equal(ConnectEeventType.Close, events.Single());

                servo.ReadParam(0x0D00);
                Assert.True(DriveLink.WaitFor(() => { lock (values) return values.ContainsKey(0x0D00); }));
                Assert.Equal(10203005, values[0x0D00]);

                servo.WriteParam(0x0304, -1234);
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
                servo.WriteParam(new[] { new UARTData32(0x0f10, 0), new UARTData32(0x0f42, 1) });
                Assert.True(DriveLink.WaitFor(() => !servo.HasAlarm));
                Assert.Equal(new[] { true, false }, alarms);
                servo.Disconnect();
            }
        }

        [Fact]
        public void NobodyAnsweringFailsToConnect()
        {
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
                servo.Disconnect();
            }
        }

        [Fact]
        public void PacketRules()
        {
            using (var link = new DriveLink(drive: false))
            using (var peer = link.OpenPeer())
            {
                var servo = Servo(link.Port);
                var got = new List<int>();
                servo.RecvParameters += (data, e) => { lock (got) got.AddRange(data.Select(d => (int)d.Data)); };
                servo.Connect();
                var request = new byte[20];
                for (int n = 0; n < 20; n += peer.Read(request, n, 20 - n)) { }
                Assert.Equal(new byte[] { 0x01, 0x21, 0xE8, 0x03, 0, 0, 0, 0 }, request.Take(8));

                // Bytes before a packet are skipped; a packet with one byte changed fails its CRC16.
                var reply = new byte[] { 0x01, 0x21, 0xE8, 0x03, 0x2A, 0x00, 0x00, 0x00, 0xEB, 0xF5 };
                var bad = (byte[])reply.Clone();
                bad[4] = 0x2B;
                peer.Write(new byte[] { 0x07, 0x55 }, 0, 2);
                peer.Write(bad, 0, bad.Length);
                peer.Write(reply, 0, reply.Length);
                Assert.True(DriveLink.WaitFor(() => servo.IsConnected));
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
    }
}
