using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using OpenGuide;
using ScopeLib;
using SerialDriverLib;
using Xunit;

namespace Tests
{
    public class ScopeTests
    {
        /// <summary>
        /// Looks the field up on the object's runtime type, so it works for any of the scope forms.
        /// </summary>
        static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }

        /// <summary>
        /// A new ChPop over the queue gives sample i's point, and only its time is used.
        /// </summary>
        static double X(ChQuene q, int i)
        {
            return new ChPop(q)[i].X;
        }

        /// <summary>A docked FormScope with channels 1 and 2 on the given sources, 3 and 4 off.</summary>
        static FormScope OpenScope(Station st, GUIResource gui, ushort source1, ushort source2)
        {
            var scope = st.Dock(new FormScope(st.Drv, gui));
            for (int i = 0; i < 4; i++)
            {
                var panel = Station.Find<ScopeChPanel>(scope, "scopeChPanel" + (i + 1));
                // Each panel is switched on or off before a source is loaded into it.
                panel.checkBox1.Checked = i < 2;
                if (i < 2)
                    panel.LoadFavoriteCh(i == 0 ? source1 : source2);
            }
            return scope;
        }

        /// <summary>Runs the scope until channel 1 holds the given number of samples, then stops it.</summary>
        static ChQuene[] Capture(FormScope scope, GUIResource gui, int samples)
        {
            ChQuene[] source = Station.Find<ScopeScreen>(scope, "Screen1").ChannelSource;
            gui.ScopeBtn_Switch.PerformClick();
            // The button reads "Stop" while running. The test waits for that before counting
            // samples, and waits for "Run" after the second click.
            Assert.True(DriveLink.WaitFor(() => gui.ScopeBtn_Switch.Text == "Stop"));
            // Up to 10 s is allowed for the sample count. The buffer may overshoot the requested
            // count.
            Assert.True(DriveLink.WaitFor(() => source[0].Length >= samples, 10000));
            gui.ScopeBtn_Switch.PerformClick();
            Assert.True(DriveLink.WaitFor(() => gui.ScopeBtn_Switch.Text == "Run"));
            return source;
        }

        /// <summary>Closes the next message box, shown on any thread, and returns its text.</summary>
        static string CloseMessage(int ms)
        {
            Form message = null;
            // OpenForms is copied with ToList because message boxes on other threads can change it
            // during the scan. A form counts as a message when Station.MessageText gives text for
            // it.
            if (!DriveLink.WaitFor(() => (message = Application.OpenForms.Cast<Form>().ToList().FirstOrDefault(f => Station.MessageText(f) != null)) != null, ms))
                return null;
            // BeginInvoke closes the box on whichever thread owns it. The text is still read from
            // the form object afterwards.
            message.BeginInvoke(new Action(message.Close));
            return Station.MessageText(message);
        }

        [Fact]
        public void RunFillsTheEnabledChannelsAndStopEndsIt()
        {
            using (var st = new Station())
            {
                var gui = Station.Gui();
                var scope = OpenScope(st, gui, 0x0E01, 0x0E00);
                // Enter on an emptied period box keeps the period.
                var period = Station.Find<TextBox>(scope, "textBoxPeriod");
                string shown = period.Text;
                period.Text = "";
                // OnKeyPress is protected. The '\r' acts as Enter on the emptied box.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(period, new object[] { new KeyPressEventArgs('\r') });
                Assert.Equal(shown, period.Text);

                var source = Capture(scope, gui, 2000);
                int length = source[0].Length;
                // Waits 300 ms and then allows at most 200 more samples, so the stop is expected
                // to end collection apart from data already under way.
                DriveLink.WaitFor(() => false, 300);
                Assert.InRange(source[0].Length - length, 0, 200);
                Assert.Equal(0, source[0].LostNum);
                // Consecutive samples are expected 0.25 apart to six decimals.
                Assert.Equal(0.25, X(source[0], 1) - X(source[0], 0), 6);
                Assert.Contains(source[0].YData.Take(length), y => y > 900);
                Assert.All(source[1].YData.Take(source[1].Length), y => Assert.Equal(310, y));
                // Channel 3 was switched off and receives nothing.
                Assert.Equal(0, source[2].Length);

                // Saved to CSV and opened again, channel 1 holds the same points.
                string path = Path.Combine(Path.GetTempPath(), "og-scope-" + Guid.NewGuid() + ".csv");
                double[] saved = source[0].YData.Take(source[0].Length).ToArray();
                Station.OnDialog(d => Station.ChooseFile(d, path));
                gui.FileBtn_Save.PerformClick();
                // Saving names each channel's file by inserting ".ch0" before the extension of the
                // chosen path.
                string file = path.Replace(".csv", ".ch0.csv");
                Assert.True(File.Exists(file));
                // The buffer is cleared first, so only the opened file can bring the points back.
                source[0].Clear();
                Station.OnDialog(d => Station.ChooseFile(d, file));
                gui.FileBtn_Open.PerformClick();
                Assert.Equal(saved, source[0].YData.Take(source[0].Length));
            }
        }

        [Fact]
        public void FftOfTheCapturedSineShowsItsFrequency()
        {
            using (var st = new Station())
            {
                var gui = Station.Gui();
                var scope = OpenScope(st, gui, 0x0E01, 0x0E00);
                // 8000 samples are captured for a finer frequency resolution than the 2000 the run
                // test uses.
                Capture(scope, gui, 8000);
                gui.ScopeBtn_FFT.PerformClick();
                ChQuene spectrum = Station.Find<ScopeScreen>(Field<FormScopeFFT>(scope, "FormFFT"), "Screen1").ChannelSource[0];
                double[] y = spectrum.YData.Take(spectrum.Length).ToArray();
                int peak = Array.IndexOf(y, y.Max());
                // The spectrum's largest value is expected between 49 and 51 on the X axis, with a
                // magnitude of 900 to 1000.
                Assert.InRange(X(spectrum, peak), 49.0, 51.0);
                Assert.InRange(y[peak], 900, 1000);

                // The shared zoom acts on the window in front only.
                var fftScale = Station.Find<ScopeScreen>(Field<FormScopeFFT>(scope, "FormFFT"), "Screen1").GraphPane.XAxis.Scale;
                var scopeScale = Station.Find<ScopeScreen>(scope, "Screen1").GraphPane.XAxis.Scale;
                double fftMax = fftScale.Max, scopeMax = scopeScale.Max;
                // Only the FFT window's scale is expected to change, since it is in front after
                // ScopeBtn_FFT. The scope's scale stays put.
                gui.ScopeBtn_ZoomIn.Name = "TSBtnScope_ZoomIn";
                gui.ScopeBtn_ZoomIn.PerformClick();
                Assert.NotEqual(fftMax, fftScale.Max);
                Assert.Equal(scopeMax, scopeScale.Max);
            }
        }

        [Fact]
        public void BodeOfEqualChannelsIsFlat()
        {
            using (var st = new Station())
            {
                var gui = Station.Gui();
                // Both channels read the same index, so gain is expected as 0 dB and phase as 0
                // degrees at every drawn frequency.
                var scope = OpenScope(st, gui, 0x0E01, 0x0E01);
                Capture(scope, gui, 4000);
                gui.ScopeBtn_Bode.PerformClick();
                var screen = Station.Find<ScopeScreen>(Field<FormScopeBode>(scope, "FormBode"), "Screen1");
                ChQuene[] bode = screen.ChannelSource;
                Assert.True(bode[0].Length > 0);
                Assert.All(bode[0].YData.Take(bode[0].Length), db => Assert.Equal(0, db, 6));
                Assert.All(bode[1].YData.Take(bode[1].Length), deg => Assert.Equal(0, deg, 6));
                // The X axis spans the drawn frequencies, not the scope's time range.
                var drawn = screen.ChSeries[0];
                // The X scale must start at or before the first drawn frequency and end at or
                // after the last.
                Assert.InRange(drawn[0].X, screen.GraphPane.XAxis.Scale.Min, drawn[drawn.Count - 1].X);
                Assert.InRange(drawn[drawn.Count - 1].X, drawn[0].X, screen.GraphPane.XAxis.Scale.Max);
            }
        }

        /// <summary>Reads the given parameters (the last one last), then opens the compensation window of a docked FormScope.</summary>
        static FormScopeSinErr OpenSinErr(Station st, params ushort[] read)
        {
            var gui = Station.Gui();
            // Only the last index's State is awaited, so the earlier answers are taken to have
            // arrived by then.
            st.Drv.Servo.ReadParam(read);
            Assert.True(DriveLink.WaitFor(() => (int)st.Drv.ParamDict[read[read.Length - 1]]["State"] == 0));
            var scope = st.Dock(new FormScope(st.Drv, gui));
            // The compensation window is created by this button and kept in the scope's private
            // FormSinErr field.
            gui.ScopeBtn_SinErr.PerformClick();
            return Field<FormScopeSinErr>(scope, "FormSinErr");
        }

        [Fact]
        public void SineErrorCompensationSucceeds()
        {
            using (var st = new Station())
            {
                // Every parameter the compensation reads is fetched first, ending with 0x0902.
                var sinErr = OpenSinErr(st, 0x0020, 0x0021, 0x0022, 0x0100, 0x0101, 0x0102, 0x020A, 0x020C, 0x022A, 0x0306, 0x0308, 0x0401, 0x070E, 0x0900, 0x0902);
                Station.Find<Button>(sinErr, "btn_SelfTune_FisrtContol").PerformClick();

                // The whole run is allowed up to 90 s before its result message is expected.
                Assert.Equal("Compensation is successful", CloseMessage(90000));
                Assert.Contains("0F10 0", st.Writes());
                var flow = Field<System.Threading.Thread>(sinErr, "m_BigwaveCompensationThread");
                // The run's worker thread is expected to be gone or finished; the field may be
                // null.
                Assert.True(DriveLink.WaitFor(() => flow == null || !flow.IsAlive));

                // A later start that fails its feedback check writes back none of the run's gains.
                int sent = st.Writes().Length;
                string refused = null;
                Station.OnDialog(box => { refused = Station.MessageText(box); box.Close(); });
                Station.Find<Button>(sinErr, "btn_SelfTune_SecondContol").PerformClick();
                Assert.Equal("Please turn off the first feedback", refused);
                // None of the new writes may be to index 0100.
                Assert.DoesNotContain(st.Writes().Skip(sent), w => w.StartsWith("0100 "));
                sinErr.Close();
            }
        }

        [Fact]
        public void FailedCompensationLeavesNothingRunning()
        {
            using (var st = new Station())
            {
                // Only 0x0900 is read, so the gains the run needs are still unread.
                var sinErr = OpenSinErr(st, 0x0900);

                // Unread gains end the run; a later alarm finds no handler of it.
                Station.Find<Button>(sinErr, "btn_SelfTune_FisrtContol").PerformClick();
                Assert.Equal("The drive parameters are not read", CloseMessage(10000));
                int sent = st.Writes().Length;
                // An alarm after the failed run must cause no writes, checked over a 500 ms
                // window.
                st.Link.RaiseAlarm(0x210);
                Assert.True(DriveLink.WaitFor(() => st.Drv.DrvHasAlarm, 4000));
                DriveLink.WaitFor(() => false, 500);
                Assert.Empty(st.Writes().Skip(sent));

                // Without the drive's answer the compensation's scope start and stop give up.
                st.Drv.Servo.Disconnect();
                foreach (string name in new[] { "StartScope", "StopScope" })
                {
                    var call = Field<Delegate>(sinErr, name);
                    Assert.True(System.Threading.Tasks.Task.Run(() => call.DynamicInvoke()).Wait(5000));
                }
                sinErr.Close();
            }
        }

        [Fact]
        public void GapsInTheTimeStampsCountAsLostSamples()
        {
            var drv = new DrvResource();
            // The controller is built on an unconnected Servo. Data is pushed in by calling
            // RecvChannelData directly.
            var controller = new ScopeController(drv.Servo);
            foreach (ushort index in new ushort[] { 0x0C10, 0x0C11 })
                controller.ChIndex.Add(drv.ParamDict[(ushort)(index + 0x20)]);
            // Initialize runs after the channel rows are added and before any data arrives.
            controller.Initialize();
            // ChID 1 routes the blocks to ChSource[1]. Channel 0 gets nothing.
            var header = new UARTHeader { ChID = 1 };
            // The second argument is the first sample's time stamp. Samples 1, 2 and 3 get stamps
            // 0, 1 and 2.
            drv.Servo.RecvChannelData(new[] { 1, 2, 3 }, new UARTEventArgs(header, 0));
            // Stamp 5 follows 2, so stamps 3 and 4 are missing: 2 samples lost.
            drv.Servo.RecvChannelData(new[] { 4, 5 }, new UARTEventArgs(header, 5));
            // The next expected stamp is 7, so jumping to 65535 loses 65528 samples.
            drv.Servo.RecvChannelData(new[] { 6 }, new UARTEventArgs(header, 65535));
            // 0 follows 65535 through the 16-bit wrap, so nothing is lost. The total is 65528 + 2.
            drv.Servo.RecvChannelData(new[] { 7 }, new UARTEventArgs(header, 0));
            ChQuene ch = controller.ChSource[1];
            Assert.Equal(65535 - 7 + 2, ch.LostNum);
            // Lost samples are counted, not inserted, so only the 7 received values are stored.
            Assert.Equal(7, ch.Length);
            // The wrapped stamp continues as 65536, so the seventh sample's time is 65536 sampling
            // periods.
            Assert.Equal(65536 * controller.SamplingTime, X(ch, 6), 6);
            Assert.Equal(0, controller.ChSource[0].Length);
        }
    }
}
