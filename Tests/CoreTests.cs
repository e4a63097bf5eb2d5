using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OpenGuide;
using SerialDriverLib;
using Xunit;

namespace Tests
{
    public class CoreTests
    {
        [Fact]
        public void SyncUpdateParamStoresAnswersAndResetMarksRowsUnread()
        {
            // An answer for a known index stores its Data as the row's Value and sets State to 0,
            // which is the answered state. An unknown index such as 0x7777 adds no row.
            var drv = new DrvResource();
            int raised = 0;
            // Counts UserAuthority_Changed. The event is subscribed before any answer so that no
            // raise is missed.
            drv.UserAuthority_Changed += (s, e) => raised++;
            drv.SyncUpdateParam(new UARTData { Index = 0x0D00, Data = 10203005 });
            drv.SyncUpdateParam(new UARTData { Index = 0x7777, Data = 5 });
            Assert.Equal(10203005, drv.ParamDict[0x0D00]["Value"]);
            Assert.Equal(0, drv.ParamDict[0x0D00]["State"]);
            Assert.False(drv.ParamDict.ContainsKey(0x7777));

            drv.SyncUpdateParam(new UARTData { Index = ParamIdx.PermPW, Data = 1 });
            drv.SyncUpdateParam(new UARTData { Index = ParamIdx.PermPW, Data = 1 });
            // The same PermPW value arrives twice, but the event is expected only once, so a
            // repeated equal answer does not raise it again.
            Assert.Equal(1, raised);

            // After the reset, every row of ParamTable is expected to have State 1, so rows
            // answered above count as unread again.
            drv.ResetParamBuffer();
            Assert.All(drv.ParamTable.Rows.Cast<DataRow>(), row => Assert.Equal(1, row["State"]));
        }

        [Fact]
        public void ParameterTextsFollowTheLanguage()
        {
            var drv = new DrvResource();
            // The same row's DescriptionDisplay text changes with the loaded language. Category
            // row 13 is expected to change as well.
            drv.LoadParamLanguage("zh-TW");
            Assert.Equal("馬達轉速", drv.ParamDict[0x0D27]["DescriptionDisplay"]);
            Assert.Equal("監控", drv.ParamSet.Tables["Category"].Rows[13]["DescriptionDisplay"]);
            drv.LoadParamLanguage("en");
            Assert.Equal("Motor speed", drv.ParamDict[0x0D27]["DescriptionDisplay"]);
        }

        [Fact]
        public void ConnectedServoFillsTheParameterTable()
        {
            using (var link = new DriveLink())
            {
                var drv = new DrvResource();
                drv.Servo.AddDevice(COMPort.DevName, new COMPort());
                var rs232 = (COMPort)drv.Servo.SelectDev(COMPort.DevName);
                rs232.PortName = link.Port;
                rs232.BaudRate = 115200;
                // Subscribed before Connect so that the answers to ReadParam reach ParamDict.
                drv.Servo.RecvParameters += (data, e) => { foreach (var d in data) drv.SyncUpdateParam(d); };
                SerialPump.Pump.Start(drv.Servo);
                drv.Servo.Connect();
                Assert.True(DriveLink.WaitFor(() => drv.DrvIsConnected));
                drv.Servo.ReadParam(0x0900, 0x0902);
                // Waits only for the last index read (0x0902) to turn State 0, then checks both
                // values.
                Assert.True(DriveLink.WaitFor(() => (int)drv.ParamDict[0x0902]["State"] == 0));
                Assert.Equal(13, drv.ParamDict[0x0900]["Value"]);
                Assert.Equal(131072, drv.ParamDict[0x0902]["Value"]);
                drv.Servo.Disconnect();
            }
        }

        [Fact]
        public void StatusViewsHoldMonitorAndStatusRows()
        {
            var drv = new DrvResource();
            var strip = new StatusStrip();
            strip.Items.Add(new ToolStripProgressBar { Name = "statusStripProgress" });
            using (var form = new FormStatus(drv, new GUIResource { StatusBarStrip = strip }))
            {
                // The views are private fields of FormStatus and are read by reflection.
                Func<string, DataView> view = name => (DataView)typeof(FormStatus).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                // The ticked header puts every status row on the monitor.
                var status = view("StatusDataView").Cast<DataRowView>().Select(r => (int)r["Index"]).ToArray();
                Assert.Equal(status, view("MonitorDataView").Cast<DataRowView>().Select(r => (int)r["Index"]));
                Assert.Contains(0x0D27, status);
                Assert.Contains(0x0E00, status);
                // Every status index is above 3359, that is at least 0x0D20, a range that holds
                // 0x0D27 and 0x0E00.
                Assert.All(status, index => Assert.True(index > 3359));
            }
        }
    }
}
