/*
 * Checks the support libraries the program relies on: zip CRC checking and extraction, the FFT
 * with its power-of-two helper, switching a form's texts by culture, and hiding and reshowing
 * docked content. Each test builds its own inputs, such as a temporary zip, a generated sine, a
 * LangForm or a bare Form with a DockPanel. Afterwards it puts shared state back, deleting the
 * temporary directory or restoring the thread's UI culture.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using ExtCtrl.Data;
using ExtCtrlLib;
using ExtMathLib;
using ICSharpCode.SharpZipLib.Zip;
using WeifenLuo.WinFormsUI.Docking;
using Xunit;

namespace Tests
{
    public class SupportLibTests
    {
        [Fact]
        public void ZipCrcCheckAndExtract()
        {
            string dir = Path.Combine(Path.GetTempPath(), "og-zip-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            string zipPath = Path.Combine(dir, "package.zip");
            using (var zip = new ZipOutputStream(File.Create(zipPath)))
            {
                // The entry is stored rather than compressed, so the text's bytes appear unchanged
                // in the file and can be found and altered below.
                zip.PutNextEntry(new ZipEntry("a.txt") { CompressionMethod = CompressionMethod.Stored });
                byte[] text = System.Text.Encoding.ASCII.GetBytes("firmware image");
                zip.Write(text, 0, text.Length);
            }
            Assert.True(ZipFunc.CheckCrc32Signature(zipPath));
            ZipFunc.ExtractZip(zipPath, Path.Combine(dir, "out"));
            Assert.Equal("firmware image", File.ReadAllText(Path.Combine(dir, "out", "a.txt")));

            byte[] bytes = File.ReadAllBytes(zipPath);
            // The first 'f' followed by 'i' is taken as the start of the stored text. Flipping its
            // low bit leaves the zip readable, but its CRC32 no longer matches.
            int at = Enumerable.Range(0, bytes.Length).First(i => bytes[i] == (byte)'f' && bytes[i + 1] == (byte)'i');
            bytes[at] ^= 1;
            File.WriteAllBytes(zipPath, bytes);
            Assert.False(ZipFunc.CheckCrc32Signature(zipPath));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void FftOfASinePeaksAtItsBin()
        {
            int n = ExtMath.NearestPowerOfTwo(1000);
            Assert.Equal(1024, n);
            // The sine runs exactly 50 whole periods over the 1024 samples, so its energy falls in
            // frequency bin 50.
            var data = Enumerable.Range(0, n).Select(i => 3 * Math.Sin(2 * Math.PI * 50 * i / n)).ToArray();
            LomontFFT.FFT(data, n);
            int peak = Array.IndexOf(data, data.Take(n / 2).Max());
            Assert.Equal(50, peak);
            // A sine of amplitude 3 gives a bin value of 3 × 512 = 1536, so dividing by n/2 must
            // give 3 to six decimal places.
            Assert.Equal(3.0, data[peak] / (n / 2), 6);
        }

        [Fact]
        public void LanguageResTakesTheCulturesTexts()
        {
            CultureInfo saved = Thread.CurrentThread.CurrentUICulture;
            using (var form = new LangForm())
            {
                int raised = 0;
                EventHandler count = (s, e) => raised++;
                LanguageRes.CurrentCultureUIChanged += count;
                // Apply must raise CurrentCultureUIChanged once per call, which gives the count of
                // 2 checked after the handler is removed.
                LanguageRes.Apply(form, "zh-TW");
                Assert.Equal("視窗", form.Text);
                Assert.Equal("速度", form.label1.Text);
                LanguageRes.Apply(form, "en");
                Assert.Equal("Speed", form.label1.Text);
                LanguageRes.CurrentCultureUIChanged -= count;
                Assert.Equal(2, raised);
            }
            // The culture read at the start is put back so that later tests do not run under the
            // last applied one.
            Thread.CurrentThread.CurrentUICulture = saved;
        }

        [Fact]
        public void DockedContentHidesAndShowsAgain()
        {
            using (var main = new Form())
            {
                var panel = new DockPanel { Dock = DockStyle.Fill };
                main.Controls.Add(panel);
                main.Show();
                // HideOnClose makes Close hide the content instead of disposing it, as the asserts
                // after Close check.
                var content = new DockContent { Text = "Function List", HideOnClose = true };
                Assert.True(content.IsHidden);
                content.Show(panel, DockState.DockLeft);
                Assert.False(content.IsHidden);
                Assert.Same(panel, content.DockPanel);
                Assert.NotNull(content.Parent.Parent);

                content.Close();
                Assert.True(content.IsHidden);
                // Hiding takes the content out of its container, so Parent.Parent is null while
                // the content itself stays undisposed.
                Assert.Null(content.Parent.Parent);
                Assert.False(content.IsDisposed);

                content.Show(panel, DockState.DockLeft);
                Assert.False(content.IsHidden);
                Assert.True(content.Visible);
            }
        }
    }
}
