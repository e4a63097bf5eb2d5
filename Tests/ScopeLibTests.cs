/*
 * Tests ScopeLib without a drive: ChPop stepping through a ChQuene and finding the nearest sample,
 * CSV save and read-back, Y-axis assignment, the cursor, ScopeChPanel writing its rows, and
 * ScopeStopCondition stopping its sources. The data are built in the test, mostly with Ramp, so
 * every expected number can be traced from the sample times and values.
 */
using System;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ScopeLib;
using ZedGraph;
using Xunit;

namespace Tests
{
    public class ScopeLibTests
    {
        /// <summary>
        /// Builds n samples at x = i*dt with y = i*10. For example, Ramp(10, 0.5) runs from (0, 0)
        /// to (4.5, 90).
        /// </summary>
        static ChQuene Ramp(int n, double dt)
        {
            var q = new ChQuene { ChName = "Speed", ChIndex = 0x0D27, SamplingTime = dt };
            for (int i = 0; i < n; i++)
                q.Add(i * dt, i * 10);
            return q;
        }

        [Fact]
        public void PopsEveryStepAndFindsTheNearestSample()
        {
            var pop = new ChPop(Ramp(10, 0.5));
            // With a step of 3, samples 0, 3, 6 and 9 are popped: four pops giving y 0, 30, 60 and
            // 90.
            pop.ResetPop(3);
            Assert.Equal(4, pop.RemainPopCount);
            var ys = Enumerable.Range(0, 4).Select(i => pop.PopXY.Y).ToArray();
            Assert.Equal(new double[] { 0, 30, 60, 90 }, ys);
            Assert.Equal(0, pop.RemainPopCount);
            // LastPoint is the queue's last sample, x = 9*0.5.
            Assert.Equal(4.5, pop.LastPoint.X);

            // 1.6 is nearest x = 1.5 (index 3) and 1.8 is nearest x = 2.0 (index 4). A time past
            // the end clamps to the last index, 9.
            Assert.Equal(3, pop.FindNearestIndex(1.6));
            Assert.Equal(4, pop.FindNearestIndex(1.8));
            Assert.Equal(9, pop.FindNearestIndex(100));
            // Starting at x = 2.0 gives index 4. A step of 2 then leaves indices 4, 6 and 8, three
            // pops.
            pop.ResetPop(2.0, 2);
            Assert.Equal(4, pop.CurrIndex);
            Assert.Equal(3, pop.RemainPopCount);
        }

        [Fact]
        public void SavedChannelReadsBackTheSamePoints()
        {
            var source = new[] { Ramp(50, 0.25), new ChQuene() };
            source[0].LostNum = 3;
            var screen = new ScopeScreen { ChannelSource = source };
            string path = Path.Combine(Path.GetTempPath(), "og-scope-" + Guid.NewGuid());
            // Also where the decimal separator is a comma.
            var culture = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the decimal separator is a comma, so 0.25 must still read back as 0.25.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // One file is written per channel, named path plus ".chN.csv".
                screen.SaveAsTextFile(path);
                Assert.False(File.Exists(path + ".ch1.csv"));

                var loaded = new[] { new ChQuene(), new ChQuene() };
                var screen2 = new ScopeScreen { ChannelSource = loaded };
                Assert.True(screen2.ReadTextFileToBuffer(path + ".ch0.csv", 0));
                Assert.Equal(source[0].YData.Take(50), loaded[0].YData.Take(loaded[0].Length));
                // Name, index, lost count and sampling time are read back along with the points.
                Assert.Equal(new object[] { "Speed", 0x0D27, 3, 0.25 }, new object[] { loaded[0].ChName, loaded[0].ChIndex, loaded[0].LostNum, loaded[0].SamplingTime });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            File.Delete(path + ".ch0.csv");
        }

        [Fact]
        public void MoreChannelsGetAxesOfTheirOwn()
        {
            var screen = new ScopeScreen { ChannelSource = Enumerable.Range(0, 4).Select(i => Ramp(20, 1)).ToArray() };
            // Going from 4 to 6 channels re-lays the axes. Even channels sit on the left Y axes
            // and odd ones on Y2, and only the current six are listed.
            screen.ChannelSource = Enumerable.Range(0, 6).Select(i => Ramp(20, 1)).ToArray();
            Assert.Equal(new[] { 0, 2, 4 }.Select(i => screen.ChYAxes[i]), screen.GraphPane.YAxisList);
            Assert.Equal(new[] { 1, 3, 5 }.Select(i => screen.ChYAxes[i]), screen.GraphPane.Y2AxisList);
        }

        [Fact]
        public void CursorSkipsAChannelWithoutAnInterval()
        {
            var flat = new ChQuene();
            // Channel 0 has x = 0 for its first nine samples, so no sampling interval can be taken
            // from its start.
            for (int i = 0; i < 20; i++)
                flat.Add(i < 9 ? 0 : i, i);
            var screen = new ScopeScreen { ChannelSource = new[] { flat, Ramp(20, 1) }, DrawScreenEvent = (s, e) => { } };
            screen.DrawScreen_AllPoints();
            // The X range is fixed before AxisChange so that the pixel transform below uses a
            // known scale.
            screen.GraphPane.XAxis.Scale.Max = 20;
            screen.AxisChange();
            // Turns the axis point (5, 50) into pixel coordinates for a mouse event at that spot.
            var at = screen.GraphPane.GeneralTransform(new PointF(5, 50), CoordType.AxisXYScale);
            // OnMouseMove is protected and is called by reflection.
            typeof(Control).GetMethod("OnMouseMove", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(screen, new object[] { new MouseEventArgs(MouseButtons.None, 0, (int)at.X, (int)at.Y, 0) });
            // The ramp channel (y = 10x) still gets its cursor value at x = 5, namely 50, although
            // channel 0 has no interval.
            Assert.Equal(50, screen.ChCursorY[1], 0);
        }

        [Fact]
        public void ChannelPanelWritesItsRowsAndShowsItsChannel()
        {
            var table = new DataTable();
            table.Columns.Add("Index", typeof(int));
            table.Columns.Add("DescriptionDisplay");
            table.Columns.Add("Value", typeof(int));
            foreach (int index in new[] { 0x0D24, 0x0D27, 0x0C10, 0x0C20, 0x0C30 })
                table.Rows.Add(index, "P" + index.ToString("X4"), 0);
            // The filter keeps 0x0D24 and 0x0D27, both above 3359, and drops the 0x0Cxx rows.
            var view = new DataView(table, "Index > 3359", "Index", DataViewRowState.CurrentRows);
            // This unsorted view keeps insertion order, so rows[2] is 0x0C10 and rows[4] is
            // 0x0C30.
            var rows = new DataView(table);
            var screen = new ScopeScreen { ChannelSource = new[] { new ChQuene() } };
            var panel = new ScopeChPanel { ChannelID = 0 };
            using (var form = new Form())
            {
                form.Controls.Add(panel);
                form.Controls.Add(screen);
                // The screen is set before MappingParam and the rows the panel writes to.
                panel.ScopeScreen = screen;
                panel.MappingParam = view;
                panel.ChannelEnable = new[] { rows[2] };
                panel.ChannelIndex = new[] { rows[4] };

                // Loading a favourite writes its index into the ChannelIndex row.
                panel.LoadFavoriteCh(0x0D27);
                Assert.Equal(0x0D27, rows[4]["Value"]);
                panel.checkBox1.Checked = true;
                // Turning the channel on and then off writes 0 to the ChannelEnable row and hides
                // channel 0 on the screen.
                panel.checkBox1.Checked = false;
                Assert.Equal(0, rows[2]["Value"]);
                Assert.False(screen.GetShowChannel(0));
            }
        }

        [Fact]
        public void StopConditionStopsTheSources()
        {
            var sources = new[] { new ChQuene(), new ChQuene() };
            var stop = new ScopeStopCondition { ChannelSource = sources };
            using (var form = new Form())
            {
                // The control is added to a form and shown, and its settings are made before
                // samples arrive.
                form.Controls.Add(stop);
                ((CheckBox)stop.Controls["checkBoxEnable"]).Checked = true;
                ((NumericUpDown)stop.Controls["numericUpDownValue"]).Value = 50;
                form.Show();
                // DoEvents and a short sleep between samples give the control's handling time to
                // run.
                for (int i = 0; i < 100; i++)
                {
                    sources[0].Add(i, i);
                    sources[1].Add(i, -i);
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(2);
                }
                Application.DoEvents();
                Assert.True(sources[0].IsStopped);
                // Both sources stop at the sample where channel 0 reaches 50, so each holds
                // samples 0 through 50, 51 in all. Channel 1 stops too, although its values are
                // negative.
                Assert.Equal(51, sources[1].Length);
                sources[0].Add(200, 0);
                // A stopped source ignores further Adds.
                Assert.Equal(51, sources[0].Length);
            }
        }
    }
}
