using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExtCtrl.Component;
using OpenGuide;
using Xunit;

namespace Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void StartsOffLineAndConnectsThroughDeviceSetup()
        {
            // The link is created before the window, so /dev/ttyUSB0 already exists when Device
            // Setup lists its ports.
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                Assert.Equal("Off-Line", main.State.Text);
                var tree = main.Windows["Function List"];
                Assert.False(tree.IsHidden);
                // The Function List window's third ancestor carries the dock, and it is expected
                // on the left.
                Assert.Equal(DockStyle.Left, tree.Parent.Parent.Parent.Dock);
                var setup = main.Windows["Device Setup"];
                Assert.True(setup.Visible);
                Assert.Contains("/dev/ttyUSB0", Station.Find<ComboBox>(setup, "comboBoxCOM").Items.Cast<string>());

                main.Connect();
                // Waits on the version label, which is filled from the drive's answer, rather than
                // on the state text alone.
                Assert.True(DriveLink.WaitFor(() => main.Get<ToolStripStatusLabel>("statusStripVersion").Text == "Ver 1.02.03rc005"));
                Assert.Equal("On-Line", main.State.Text);
                Assert.Equal(Color.Green, main.State.BackColor);
                // The field name statusStripBuadrate is used as it stands.
                Assert.Equal("Baudrate: 921600bps", main.Get<ToolStripStatusLabel>("statusStripBuadrate").Text);

                Station.Find<Button>(setup, "btnDisconnect").PerformClick();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "Off-Line"));
            }
        }

        [Fact]
        public void ConnectingToNoDriveWarnsAndTheChoicesAreKept()
        {
            string setupFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceSetup.xml");
            // The test keeps its own copy of the file because both windows use keepSetup. The
            // second window must see what the first one saved.
            string saved = File.ReadAllText(setupFile);
            try
            {
                // With drive: false the far end is a bare pty that nobody answers, so the
                // connection attempt fails.
                using (var link = new DriveLink(drive: false, port: "/dev/ttyUSB0"))
                using (var main = new MainWindow(keepSetup: true))
                {
                    main.Connect(baud: "57600");
                    TaskBarNotifier note = null;
                    // The assignment inside the condition captures the notifier form once it
                    // appears.
                    Assert.True(DriveLink.WaitFor(() => (note = Application.OpenForms.OfType<TaskBarNotifier>().FirstOrDefault()) != null));
                    Assert.Equal("Failed to Connect Device", note.Controls[0].Text);
                    Assert.Equal("Off-Line", main.State.Text);
                }
                // A fresh window is expected to show 57600 again, the rate chosen before the
                // failed connect.
                using (var main = new MainWindow(keepSetup: true))
                    Assert.Equal("57600", Station.Find<ComboBox>(main.Windows["Device Setup"], "comboBoxBaudrate").Text);
            }
            finally
            {
                // Restores the setup file even when an assertion above fails.
                File.WriteAllText(setupFile, saved);
            }
        }

        [Fact]
        public void TreeLeavesAndMenusOpenTheirWindows()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                var tree = Station.Find<TreeView>(main.Windows["Function List"], "treeView1");
                // Only leaves two levels under the first root are selected. Selecting a leaf is
                // what opens its window.
                foreach (TreeNode leaf in tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(group => group.Nodes.Cast<TreeNode>()))
                {
                    tree.SelectedNode = leaf;
                    Application.DoEvents();
                }
                // After all leaves, FormDict holds exactly these eight windows, Device Setup and
                // Function List included.
                Assert.Equal(new[] { "Alarm", "Auto Tuning", "Device Setup", "Function List", "Jog", "Parameter", "Scope", "Status" }, main.Windows.Keys.OrderBy(k => k));
                Assert.All(main.Windows.Values, w => Assert.False(w.IsHidden));

                // Closing a docked window hides it. Its FormDict entry remains, and the menu shows
                // that same window again.
                main.Windows["Parameter"].Close();
                Assert.True(main.Windows["Parameter"].IsHidden);
                main.Click("menuStripParameter");
                Assert.False(main.Windows["Parameter"].IsHidden);

                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));
                foreach (var item in new[] { "menuStripUpdateFW", "menuStripUpdateEnc", "menuStripAbout" })
                {
                    string opened = null;
                    // The handler is registered before the click, because the click opens the
                    // dialog modally and blocks until the dialog is closed.
                    Station.OnDialog(d =>
                    {
                        opened = d.GetType().Name;
                        // Leaving an unfinished update asks first.
                        if (d is FormUpdateFirmware || d is FormEncoderUpdate)
                            Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                        d.Close();
                    });
                    main.Click(item);
                    // Maps each menu item to the dialog type it is expected to open.
                    Assert.Equal(item == "menuStripAbout" ? "FormAbout" : item == "menuStripUpdateFW" ? "FormUpdateFirmware" : "FormEncoderUpdate", opened);
                }

                // The toolbar and status-bar items hide their strips. Function List toggles
                // between hidden and shown.
                main.Click("menuStripToolBar");
                Assert.False(main.Get<ToolStrip>("toolStrip1").Visible);
                main.Click("menuStripStatusBar");
                Assert.False(main.Get<StatusStrip>("statusStrip1").Visible);
                main.Click("menuStripFunctionList");
                Assert.True(main.Windows["Function List"].IsHidden);
                main.Click("menuStripFunctionList");
                Assert.False(main.Windows["Function List"].IsHidden);
            }
        }

        [Fact]
        public void LanguageRelabelsAndIsKeptForTheNextStart()
        {
            try
            {
                using (var main = new MainWindow())
                {
                    // The item name menuStripTranditionalChinese is used as it stands.
                    main.Click("menuStripTranditionalChinese");
                    Assert.Equal("參數", main.Get<ToolStripMenuItem>("menuStripParameter").Text);
                    Assert.Equal("參數", Station.Find<TreeView>(main.Windows["Function List"], "treeView1").Nodes.Find("Parameter", true)[0].Text);
                    // Parameter texts follow the menu choice, not only the window's labels.
                    Assert.Equal("馬達轉速", main.Drv.ParamDict[0x0D27]["DescriptionDisplay"]);
                    // Close saves the settings, so the restarted window reads zh-TW and shows that
                    // menu item checked.
                    main.Close();
                    main.Start();
                    Assert.True(main.Get<ToolStripMenuItem>("menuStripTranditionalChinese").Checked);
                    Assert.Equal("參數", main.Get<ToolStripMenuItem>("menuStripParameter").Text);
                    main.Click("menuStripEnglish");
                    Assert.Equal("Parameter", main.Get<ToolStripMenuItem>("menuStripParameter").Text);
                    Assert.Equal("Motor speed", main.Drv.ParamDict[0x0D27]["DescriptionDisplay"]);
                }
            }
            finally
            {
                // Resets the saved language and the thread culture so that later tests start in
                // English.
                MainWindow.Language = "en";
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
            }
        }

        [Fact]
        public void AlarmColoursTheStatusAndResetClearsIt()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));
                // RaiseAlarm sends the code in hex, and the state text shows the same hex digits:
                // 0x210 gives "Alarm-210".
                link.RaiseAlarm(0x210);
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "Alarm-210", 4000));
                Assert.Equal(Color.Red, main.State.BackColor);
                // Resetting the alarm from the toolbar is expected to bring the state back to
                // On-Line.
                main.Click("TSBtnDev_ResetAL");
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));
                // Code 0x950 shows as a warning in yellow, not as an alarm in red.
                link.RaiseAlarm(0x950);
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "Warning-950", 4000));
                Assert.Equal(Color.Yellow, main.State.BackColor);
            }
        }

        [Fact]
        public void StatusPollsTheMonitorAndSavesTheBackup()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));
                // Opening the Status window is what starts the monitor reads. The test waits for
                // 0x0E00 to read 310.
                main.Click("toolStripStatus");
                // Value is a boxed object, so Equals compares the numbers where == would compare
                // references.
                Assert.True(DriveLink.WaitFor(() => Equals(main.Drv.ParamDict[0x0E00]["Value"], 310)));

                string path = Path.Combine(Path.GetTempPath(), "og-status-" + Guid.NewGuid() + ".txt");
                // ChooseFile answers the save dialog with a unique temporary path.
                Station.OnDialog(d => Station.ChooseFile(d, path));
                main.Click("TSBtnFile_Save");
                // Waits up to 10 s for the file to exist and to contain the monitor text, because
                // it is written after the click returns.
                Assert.True(DriveLink.WaitFor(() => File.Exists(path) && File.ReadAllText(path).Contains("DC bus voltage"), 10000));
                string text = File.ReadAllText(path);
                // The drive's value 10203005 is expected to be written ahead of the monitor rows.
                Assert.True(text.IndexOf("10203005") < text.IndexOf("DC bus voltage"));
                File.Delete(path);
            }
        }

        [Fact]
        public void PasswordAndAboutOpenFromToolbarAndHelp()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));
                string opened = null;
                Station.OnDialog(d => { opened = d.GetType().Name; d.Close(); });
                main.Click("TSBtnDev_PermPW");
                Assert.Equal("FormPassword", opened);

                string version = null;
                // The About dialog shows "--" until the drive's version arrives, so the handler
                // waits for the label to change before closing it.
                Station.OnDialog(d => { DriveLink.WaitFor(() => (version = Station.Find<Label>(d, "labelDrive").Text) != "--"); d.Close(); });
                main.Click("menuStripAbout");
                Assert.Equal("Ver 1.02.03rc005", version);
            }
        }
    }
}
