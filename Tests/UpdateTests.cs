/*
 * Drives the firmware, bootloader and encoder update windows and the encoder backup window of a
 * MainWindow connected to DriveLink's port, then checks the requests DriveLink recorded. Each
 * window is modal and opened by main.Click, so the steps inside it are queued beforehand with
 * Station.OnDialog. Nested handlers are queued just before the action that opens the next box.
 * Progress is read from the window's private StepNo field: 20 and 14 mark a finished firmware and
 * encoder update, and 90 marks the firmware window's error.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using ExtCtrl.Component;
using ICSharpCode.SharpZipLib.Zip;
using OpenGuide;
using Xunit;

namespace Tests
{
    public class UpdateTests
    {
        static int StepNo(Form form)
        {
            // Reads the private int StepNo through reflection; this fails if the form has no such
            // field.
            return (int)form.GetType().GetField("StepNo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// Fixed images for the two units, so the hex in the recorded burn requests can be compared
        /// byte for byte. Cpu1's bytes wrap modulo 256 from i = 86 on, since 86 × 3 = 258.
        /// </summary>
        static readonly byte[] Cpu1 = Enumerable.Range(0, 200).Select(i => (byte)(i * 3)).ToArray();
        static readonly byte[] Cpu2 = Enumerable.Range(0, 100).Select(i => (byte)(255 - i)).ToArray();

        /// <summary>
        /// Runs Help > Firmware Update on the drive's port for the target (null: the first, the
        /// drive), with an update package named after the drive + suffix, version 1.1.0, whose two
        /// units hold Cpu1 and Cpu2 under the keys; corrupt changes one byte of the zip; the loader
        /// is looked for on loaderPort. Returns the window's last step, title and messages.
        /// </summary>
        static string UpdateFirmware(MainWindow main, string target, string suffix, string key1, string key2, bool corrupt = false, string loaderPort = "/dev/ttyUSB0")
        {
            // result is set inside the dialog handler and read after main.Click returns, so the
            // handler must have run by then.
            string package = Path.Combine(Path.GetTempPath(), "og-fw-" + Guid.NewGuid() + ".zip"), result = null;
            Station.OnDialog(d =>
            {
                // The drive's mode is shown once it has been checked.
                DriveLink.WaitFor(() => Station.Find<RichTextBox>(d, "InfoTextBox").Text.Contains(" Mode"), 20000);
                Station.Find<ComboBox>(d, "comboBox1").SelectedItem = loaderPort;
                var targets = Station.Find<ComboBox>(d, "comboBox2");
                if (target != null)
                {
                    // The bootloader target warns first.
                    Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                    targets.SelectedItem = target;
                }
                // The Install name is the first listed target's text plus suffix. The module and
                // both units carry 1.1.0, which the burn requests show as 11001100.
                string xml = "<Root><Install name=\"" + targets.Items[0] + suffix + "\" version=\"1.1.0\"/><Module version=\"1.1.0\">" +
                    "<Unit key=\"" + key1 + "\" filename=\"cpu01.out\" version=\"1.1.0\"/><Unit key=\"" + key2 + "\" filename=\"cpu02.out\" version=\"1.1.0\"/></Module></Root>";
                using (var zip = new ZipOutputStream(File.Create(package)))
                    foreach (var entry in new[] { Tuple.Create("OpenInstallerConfigurationFile.xml", System.Text.Encoding.UTF8.GetBytes(xml)), Tuple.Create("cpu01.out", Cpu1), Tuple.Create("cpu02.out", Cpu2) })
                    {
                        zip.PutNextEntry(new ZipEntry(entry.Item1));
                        zip.Write(entry.Item2, 0, entry.Item2.Length);
                    }
                if (corrupt)
                {
                    // A byte of the first entry's data, after its 64-byte header.
                    byte[] bytes = File.ReadAllBytes(package);
                    // Flipping bit 4 of one byte keeps the zip's structure intact but must make
                    // the update's CRC check fail.
                    bytes[80] ^= 0x10;
                    File.WriteAllBytes(package, bytes);
                }

                // The file dialog handler is queued before btnOpen is clicked, since the click
                // opens that dialog modally.
                Station.OnDialog(file => Station.ChooseFile(file, package));
                Station.Find<Button>(d, "btnOpen").PerformClick();
                Station.Find<Button>(d, "btnNext").PerformClick();
                // Confirms the package (step 4) or wakes the boot ROM (step 3).
                if (StepNo(d) == 4 || StepNo(d) == 3)
                {
                    Station.Find<Button>(d, "btnNext").PerformClick();
                    // The test then waits up to 60 s for step 20 (done) or step 90 (error).
                    DriveLink.WaitFor(() => StepNo(d) == 20 || StepNo(d) == 90, 60000);
                }
                // The result is the step, a colon, the progress label's text, a newline and the
                // info log; the tests match on parts of it.
                result = StepNo(d) + ":" + Station.Find<RichLable>(d, "PBlabel1").Text + "\n" + Station.Find<RichTextBox>(d, "InfoTextBox").Text;
                // At any step but 20, another box is expected when the window closes, so an OK
                // answer is queued first.
                if (StepNo(d) != 20)
                    Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                d.Close();
            });
            // The menu item opens the update window, and the handler queued above runs inside it.
            main.Click("menuStripUpdateFW");
            File.Delete(package);
            return result;
        }

        static string Hex(byte[] bytes)
        {
            // BitConverter gives dash-separated upper-case pairs, and dropping the dashes yields
            // the plain hex seen in the recorded requests.
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        [Fact]
        public void FirmwareUpdateBurnsEveryUnitOfThePackage()
        {
            // The port matches UpdateFirmware's default loaderPort, so the same DriveLink answers
            // both the connection and the loader.
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));

                Assert.Contains("Finish updating firmware", UpdateFirmware(main, null, "_4in1", "KEY_CPU01", "KEY_CPU02"));
                Assert.Contains("W 0C60 5550", link.Requests());
                // Target: slot 0, CPU1 or CPU2, drive board; version: module and unit 1.1.0.
                Assert.Equal(new[] { "B 01010001 11001100 " + Hex(Cpu1), "B 01020001 11001100 " + Hex(Cpu2) }, link.Requests().Where(r => r.StartsWith("B ")));

                Assert.Contains("Failed to check file CRC", UpdateFirmware(main, null, "_4in1", "KEY_CPU01", "KEY_CPU02", true));
                // The corrupt package sent no burn request, so the count stays at the two from the
                // first run.
                Assert.Equal(2, link.Requests().Count(r => r.StartsWith("B ")));

                // A loader that does not answer: the mode check fails and the window ends at its error.
                using (new DriveLink(drive: false, port: "/dev/ttyUSB1"))
                    Assert.StartsWith("90:Error!!!", UpdateFirmware(main, null, "_4in1", "KEY_CPU01", "KEY_CPU02", loaderPort: "/dev/ttyUSB1"));
                // The third run, with no answering loader, added no such write, so the count stays
                // at the two from the earlier runs.
                Assert.Equal(2, link.Requests().Count(r => r == "W 0C60 5550"));
                // The main window must still be shown after the failed run's boxes are dismissed.
                Assert.True(main.Form.Visible);
            }
        }

        [Fact]
        public void BootloaderUpdateLoadsBothCpusThroughTheBootRom()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));

                // Choosing Bootloader adds a warning box, and each CPU's loader goes through the
                // boot ROM before its image is burnt.
                Assert.Contains("Finish updating firmware", UpdateFirmware(main, "Bootloader", "_4in1 Bootloader", "MD4_SERVO_LOADER_01_CPU01", "MD4_SERVO_LOADER_01_CPU02"));
                // Each CPU's boot ROM took its whole loader before the loader burnt the image.
                string tool = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tool", "OpenDriveLoader_cpu0");
                // Each L entry records how many bytes the boot ROM took, which must equal the size
                // of that CPU's loader file in the Tool folder; the two loads interleave with the
                // two burns.
                Assert.Equal(new[] { "L " + new FileInfo(tool + "1.b00").Length, "B 01010001 11001100 " + Hex(Cpu1), "L " + new FileInfo(tool + "2.b00").Length, "B 01020001 11001100 " + Hex(Cpu2) },
                    link.Requests().Where(r => r.StartsWith("B ") || r.StartsWith("L ")));
            }
        }

        [Fact]
        public void BurnInTargetKeepsAHighSlotLocation()
        {
            var unit = new TARGET_INFO { ModHwLoc = 0xA1, CmpntType = 2, ModType = 1, FwKeyVal = "KEY_CPU02" };
            // The expected value keeps 0xA1, with its high bit set, as the top byte of the 32
            // bits, followed by 02 and 0001.
            Assert.Equal(0xA1020001UL, FuncTool.getBurnInTarget(unit, null, 0));
        }

        [Fact]
        public void EncoderUpdateUploadsEveryWordAndChecksTheImage()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                string image = Path.Combine(Path.GetTempPath(), "og-enc-" + Guid.NewGuid() + ".out");
                // The 40 bytes make 20 16-bit words, where byte i is i × 7 modulo 256.
                File.WriteAllBytes(image, Enumerable.Range(0, 40).Select(i => (byte)(i * 7)).ToArray());
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));

                Func<string> update = () =>
                {
                    string messages = null;
                    Station.OnDialog(d =>
                    {
                        // The image is chosen only when the window stands at step 11; otherwise
                        // Next is pressed at once.
                        if (StepNo(d) == 11)
                        {
                            Station.OnDialog(file => Station.ChooseFile(file, image));
                            Station.Find<Button>(d, "btnOpen").PerformClick();
                        }
                        Station.Find<Button>(d, "btnNext").PerformClick();
                        // Waits up to 10 s for step 14 or for any text in PAlabel3, whichever
                        // comes first.
                        DriveLink.WaitFor(() => StepNo(d) == 14 || Station.Find<RichLable>(d, "PAlabel3").Count > 0, 10000);
                        messages = StepNo(d) + ":" + Station.Find<RichLable>(d, "PAlabel3").Text;
                        if (StepNo(d) != 14)
                            Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                        d.Close();
                    });
                    main.Click("menuStripUpdateEnc");
                    return messages;
                };

                // A clean run ends at step 14 with PAlabel3 empty, so the result is just the step
                // number and a colon.
                Assert.Equal("14:", update());
                var writes = link.Requests().Where(r => r.StartsWith("W 0C3")).ToList();
                Assert.Equal("W 0C3C 29", writes.First());
                Assert.Equal(new[] { "W 0C3C 30", "W 0C3C 31" }, writes.Skip(writes.Count - 2));
                // Each of the 20 words goes twice, as (word << 16) | index.
                var words = writes.Where(w => w.StartsWith("W 0C3E")).Select(w => int.Parse(w.Substring(7))).ToList();
                Assert.Equal(40, words.Count);
                Assert.Equal(Enumerable.Range(0, 20).SelectMany(i => new[] { i, i }), words.Select(w => w & 0xFFFF));
                // The first word is bytes 0 and 7 in little-endian order, 0x0700, and it is
                // carried in the upper 16 bits.
                Assert.Equal(0x0700, words[0] >> 16 & 0xFFFF);

                // imagefail makes DriveLink report a failed image check, and the window shows it
                // together with its code.
                link.Command("imagefail");
                Assert.Contains("Image check failed - 0x8000", update());

                // The software ids cover axes 1 to 4 only.
                main.Drv.Servo.WriteParam(53, 5);
                Assert.Contains("Axis Number is illegal", update());
                File.Delete(image);
            }
        }

        [Fact]
        public void EncoderBackupSavesTheParametersAndOverridesFromTheFile()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));
                main.Click("menuStripParameter");
                var parameter = main.Windows["Parameter"];
                Station.Find<ListBox>(parameter, "listBoxGroup").SelectedIndex = 9;
                main.Click("TSBtnDev_ReadParam");
                Assert.True(DriveLink.WaitFor(() => Equals(main.Drv.ParamDict[0x0900]["Value"], 13)));

                // The backup is saved as <name>.enc (XML) and <name>.enc.csv.
                string path = Path.Combine(Path.GetTempPath(), "og-encbak-" + Guid.NewGuid() + ".enc");
                // Backup or override of encoder 1's parameters.
                Func<string, Action<Form>> choose = execute => d =>
                {
                    // The handler ticks the given operation's radio button, encoder 1 and execute
                    // choice 2, so the runs below differ only in the operation.
                    Station.Find<RadioButton>(d, execute).Checked = true;
                    Station.Find<RadioButton>(d, "rdbEncoder1").Checked = true;
                    Station.Find<ComboBox>(d, "cbxExecute").SelectedIndex = 2;
                };
                Action<bool> run = backup =>
                {
                    // The file dialog handler queues the override's confirm box before choosing
                    // the file, since choosing it opens that box.
                    Station.OnDialog(d =>
                    {
                        choose(backup ? "rdbBackup" : "rdbOverride")(d);
                        Station.OnDialog(file =>
                        {
                            // An override asks to be confirmed.
                            if (!backup)
                                Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                            Station.ChooseFile(file, path);
                        });
                        Station.Find<Button>(d, "btn_BStart").PerformClick();
                        // The Start button is enabled again when the operation ends, and up to 240
                        // s is allowed for that.
                        DriveLink.WaitFor(() => Station.Find<Button>(d, "btn_BStart").Enabled, 240000);
                        d.Close();
                    });
                    main.Click("TSBtn_EncBackup");
                };

                run(true);
                string[] csv = File.ReadAllLines(path + ".csv");
                // The backup's CSV and XML are both checked: the CSV's eleventh line and the XML
                // entry for index 3310.
                Assert.Equal("10,10", csv[10]);
                Assert.Contains("Index=\"3310\" Value=\"10\"", File.ReadAllText(path));

                int before = link.Requests().Count(r => r == "W 0F69 2");
                run(false);
                // An override from the file just saved must send W 0F69 2 exactly 252 more times.
                Assert.Equal(252, link.Requests().Count(r => r == "W 0F69 2") - before);

                // A backup in the numeric category format has no channel: it is the channel picked.
                string older = path + ".old";
                // The older format is built from the saved file by removing the EncBackupInfo
                // block and rewriting names that start with E to start with 11.
                File.WriteAllText(older, Regex.Replace(File.ReadAllText(path), "<EncBackupInfo>.*</EncBackupInfo>", "", RegexOptions.Singleline).Replace("<Name>E", "<Name>11"));
                string confirm = null;
                Exception error = null;
                Station.OnDialog(d =>
                {
                    choose("rdbOverride")(d);
                    Station.OnDialog(file =>
                    {
                        // The confirm box's text is kept and the box is answered Cancel, and any
                        // exception from the Start click is caught into error.
                        Station.OnDialog(box => { confirm = Station.MessageText(box); box.DialogResult = DialogResult.Cancel; });
                        Station.ChooseFile(file, older);
                    });
                    try { Station.Find<Button>(d, "btn_BStart").PerformClick(); }
                    catch (Exception e) { error = e; }
                    d.Close();
                });
                main.Click("TSBtn_EncBackup");
                Assert.Null(error);
                Assert.Equal("Are you sure to override encoder data?", confirm);

                // An encoder that never answers ends in the timeout warning.
                link.Command("encoderoff");
                string warning = null;
                Station.OnDialog(d =>
                {
                    choose("rdbBackup")(d);
                    Station.OnDialog(box => { warning = Station.MessageText(box); box.Close(); });
                    Station.Find<Button>(d, "btn_BStart").PerformClick();
                    DriveLink.WaitFor(() => warning != null, 20000);
                    Station.Find<Button>(d, "btn_BStop").PerformClick();
                    d.Close();
                });
                main.Click("TSBtn_EncBackup");
                Assert.StartsWith("Timeout", warning);

                // An encoder alarm in the drive's records (hex 130) stops an operation at once.
                link.RaiseAlarm(0x130);
                // The alarm must first reach index 0x0A00 of the parameter table before the window
                // is opened.
                Assert.True(DriveLink.WaitFor(() => Equals(main.Drv.ParamDict[0x0A00]["Value"], 0x130), 4000));
                // Requests recorded before Start are skipped below, so only traffic after this
                // start is searched for 0F6A writes.
                int sent = link.Requests().Length;
                bool stopped = false;
                Station.OnDialog(d =>
                {
                    choose("rdbBackup")(d);
                    Station.Find<Button>(d, "btn_BStart").PerformClick();
                    // The private tmrEncoder timer is read through reflection, and it must be
                    // disabled within 2 s of Start.
                    var timer = (Timer)d.GetType().GetField("tmrEncoder", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(d);
                    stopped = DriveLink.WaitFor(() => !timer.Enabled, 2000);
                    d.Close();
                });
                main.Click("TSBtn_EncBackup");
                Assert.True(stopped);
                Assert.DoesNotContain(link.Requests().Skip(sent), r => r.StartsWith("W 0F6A"));
                File.Delete(older);
                File.Delete(path + ".csv");
                File.Delete(path);
            }
        }
    }
}
