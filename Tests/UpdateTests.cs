using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ExtCtrl.Component;
using OpenGuide;
using Xunit;

namespace Tests
{
    public class UpdateTests
    {
        static int StepNo(Form form)
        {
            return (int)form.GetType().GetField("StepNo", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        [Fact]
        public void EncoderUpdateUploadsEveryWordAndChecksTheImage()
        {
            using (var link = new DriveLink(port: "/dev/ttyUSB0"))
            using (var main = new MainWindow())
            {
                string image = Path.Combine(Path.GetTempPath(), "og-enc-" + Guid.NewGuid() + ".out");
                File.WriteAllBytes(image, Enumerable.Range(0, 40).Select(i => (byte)(i * 7)).ToArray());
                main.Connect();
                Assert.True(DriveLink.WaitFor(() => main.State.Text == "On-Line"));

                Func<string> update = () =>
                {
                    string messages = null;
                    Station.OnDialog(d =>
                    {
                        if (StepNo(d) == 11)
                        {
                            Station.OnDialog(file => Station.ChooseFile(file, image));
                            Station.Find<Button>(d, "btnOpen").PerformClick();
                        }
                        Station.Find<Button>(d, "btnNext").PerformClick();
                        DriveLink.WaitFor(() => StepNo(d) == 14 || Station.Find<RichLable>(d, "PAlabel3").Count > 0, 10000);
                        messages = StepNo(d) + ":" + Station.Find<RichLable>(d, "PAlabel3").Text;
                        if (StepNo(d) != 14)
                            Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                        d.Close();
                    });
                    main.Click("menuStripUpdateEnc");
                    return messages;
                };

                Assert.Equal("14:", update());
                var writes = link.Requests().Where(r => r.StartsWith("W 0C3")).ToList();
                Assert.Equal("W 0C3C 29", writes.First());
                Assert.Equal(new[] { "W 0C3C 30", "W 0C3C 31" }, writes.Skip(writes.Count - 2));
                // Each of the 20 words goes twice, as (word << 16) | index.
                var words = writes.Where(w => w.StartsWith("W 0C3E")).Select(w => int.Parse(w.Substring(7))).ToList();
                Assert.Equal(40, words.Count);
                Assert.Equal(Enumerable.Range(0, 20).SelectMany(i => new[] { i, i }), words.Select(w => w & 0xFFFF));
                Assert.Equal(0x0700, words[0] >> 16 & 0xFFFF);

                link.Command("imagefail");
                Assert.Contains("Image check failed - 0x8000", update());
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
                Action<bool> run = backup =>
                {
                    Station.OnDialog(d =>
                    {
                        Station.Find<RadioButton>(d, backup ? "rdbBackup" : "rdbOverride").Checked = true;
                        Station.Find<RadioButton>(d, "rdbEncoder1").Checked = true;
                        Station.Find<ComboBox>(d, "cbxExecute").SelectedIndex = 2;
                        Station.OnDialog(file =>
                        {
                            // An override asks to be confirmed.
                            if (!backup)
                                Station.OnDialog(box => box.DialogResult = DialogResult.OK);
                            Station.ChooseFile(file, path);
                        });
                        Station.Find<Button>(d, "btn_BStart").PerformClick();
                        DriveLink.WaitFor(() => Station.Find<Button>(d, "btn_BStart").Enabled, 240000);
                        d.Close();
                    });
                    main.Click("TSBtn_EncBackup");
                };

                run(true);
                string[] csv = File.ReadAllLines(path + ".csv");
                Assert.Equal("10,10", csv[10]);
                Assert.Contains("Index=\"3310\" Value=\"10\"", File.ReadAllText(path));

                int before = link.Requests().Count(r => r == "W 0F69 2");
                run(false);
                Assert.Equal(252, link.Requests().Count(r => r == "W 0F69 2") - before);
                File.Delete(path + ".csv");
                File.Delete(path);
            }
        }
    }
}
