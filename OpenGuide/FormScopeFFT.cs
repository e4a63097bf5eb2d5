/*
 * Shows a frequency-domain view of time-domain channel data in a docked scope window. Assigning
 * ChTimeDomainSource builds an empty frequency queue and a ChPop reader for each channel, then
 * points Screen1 and the channel panels at them. CreateFFT reads each channel's samples from Min
 * onward, fills gaps by linear interpolation, runs an in-place FFT on the queued Y values and
 * redraws. While the form has focus it attaches its zoom, save and print handlers to the shared
 * toolbar buttons in GUIRes and detaches them on Leave, so GUIRes must be set before the form is
 * entered.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;
using ScopeLib;

namespace OpenGuide
{
    public partial class FormScopeFFT : DockContent
    {
        private GUIResource GUIRes;
        private int chNum;
        /// <summary>
        /// Per-channel frequency results, indexed like the source array; Screen1 draws from these.
        /// </summary>
        private ChQuene[] ChFreqSource;
        /// <summary>
        /// Per-channel readers over the time-domain source; CreateFFT takes its samples through
        /// them.
        /// </summary>
        private ChPop[] ChTimeBuffer;
        /// <summary>
        /// Panels in channel order: entry c serves channel c, and there are four entries.
        /// </summary>
        private ScopeChPanel[] ChPanel;

        /// <summary>
        /// Write-only. A null value is ignored and keeps the previous state; any other value
        /// replaces both arrays, dropping earlier frequency data.
        /// </summary>
        public ChQuene[] ChTimeDomainSource
        {
            set
            {
                if (value == null) return;
                this.chNum = value.Length;

                this.ChFreqSource = new ChQuene[chNum];
                this.ChTimeBuffer = new ChPop[chNum];
                for (int c = 0; c < chNum; c++)
                {
                    this.ChFreqSource[c] = new ChQuene();
                    this.ChTimeBuffer[c] = new ChPop(value[c]);
                }
                this.InitializeScopeComponent();
            }
        }

        /// <summary>
        /// ChPanel must exist before the source setter runs, which the chained constructor ensures.
        /// Setting both boxes to true raises CheckedChanged, so both axes start logarithmic.
        /// </summary>
        public FormScopeFFT()
        {
            this.InitializeComponent();
            this.BindingSource();
            this.ChPanel = new ScopeChPanel[] { scopeChPanel1, scopeChPanel2, scopeChPanel3, scopeChPanel4 };
            this.checkBox1.Checked = this.checkBox2.Checked = true;
        }

        public FormScopeFFT(ChQuene[] chSource, GUIResource guiRes)
            : this()
        {
            // Assigned before the source, since the Enter and Leave handlers dereference GUIRes.
            InitializeGUIResource(guiRes);
            ChTimeDomainSource = chSource;
        }

        private void InitializeGUIResource(GUIResource gui)
        {
            this.GUIRes = gui;
        }

        /// <summary>
        /// Channel c is paired with panel c, so this expects at most four channels.
        /// </summary>
        private void InitializeScopeComponent()
        {
            this.Screen1.ChannelSource = this.ChFreqSource;
            for (int c = 0; c < chNum; c++)
            {
                ChPanel[c].ScopeScreen = this.Screen1;
            }
        }

        /// <summary>
        /// OnPropertyChanged writes each toggle straight back to Screen1 instead of waiting for
        /// validation.
        /// </summary>
        private void BindingSource()
        {
            this.checkBox3.DataBindings.Add("Checked", this.Screen1, "IsShowMajorGrid", false, DataSourceUpdateMode.OnPropertyChanged);
            this.checkBox4.DataBindings.Add("Checked", this.Screen1, "IsEnableHZoom", false, DataSourceUpdateMode.OnPropertyChanged);
            this.checkBox5.DataBindings.Add("Checked", this.Screen1, "IsEnableVZoom", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        public void CreateFFT(ref double Min, ref double Max)
        {
            for (int c = 0; c < this.ChTimeBuffer.Length; c++)
            {
                ChTimeBuffer[c].ResetPop(Min, 1);
                // A channel with nothing left to read is hidden and its panel disabled, and its
                // earlier spectrum is not cleared.
                if (ChTimeBuffer[c].RemainPopCount == 0)
                {
                    Screen1.SetShowChannel(c, ChPanel[c].Enabled = false);
                    continue;
                }
                else Screen1.SetShowChannel(c, ChPanel[c].Enabled = true);
                ResetChannel(c);

                int MaxIndex = ChTimeBuffer[c].FindNearestIndex(Max);
                // The sample count up to Max is rounded to a power of two for the FFT; if that
                // exceeds what remains it is halved, e.g. 2048 with 1500 remaining becomes 1024.
                int fftLength = ExtMathLib.ExtMath.NearestPowerOfTwo(MaxIndex - ChTimeBuffer[c].CurrIndex);
                if (fftLength > ChTimeBuffer[c].RemainPopCount) fftLength >>= 1;

                double SamplingTime = ChTimeBuffer[c].SamplingTime;
                // A spacing over 1.5 sampling periods counts as a gap.
                double LargePeriod = SamplingTime * 1.5;
                // Bin spacing is sampling rate over length: SamplingTime 2 gives 500, and with
                // fftLength 1024 each bin is about 0.488 apart.
                double SamplingFreq = (1000 / SamplingTime);
                double fftSpaceFreq = SamplingFreq / fftLength;

                ZedGraph.PointD iPoint = new ZedGraph.PointD();
                ZedGraph.PointD fPoint = new ZedGraph.PointD();
                for (int i = 0; i < fftLength; i++)
                {
                    // Detecting an anomalous period: fill the gap with an interpolated line
                    iPoint = ChTimeBuffer[c].PopXY;
                    if (i > 0 && (iPoint.X - fPoint.X) > LargePeriod)
                    {
                        // Counts how many periods the gap spans and inserts izero-1 linear points.
                        // Each inserted point takes an FFT slot through i++, and the last slot is
                        // kept for the sample, so the total stays at fftLength. Example:
                        // SamplingTime 1, gap 3, Y from 0 to 6 gives izero 3 and step 2, inserting
                        // 2 and 4 before the 6.
                        int izero = Convert.ToInt32((iPoint.X - fPoint.X) / SamplingTime);
                        double step = (iPoint.Y - fPoint.Y) / izero;
                        while (--izero > 0 && i < fftLength - 1)
                        {
                            this.ChFreqSource[c].Add(fftSpaceFreq * i++, fPoint.Y += step);
                        }
                    }

                    // X is already the bin frequency while Y is still the time sample; the FFT
                    // below rewrites only YData, so the X values stay valid.
                    this.ChFreqSource[c].Add(fftSpaceFreq * i, iPoint.Y);
                    fPoint = iPoint;
                }
                // Max goes back to the caller widened to the last sample read, and later channels
                // in this loop also use the widened value in FindNearestIndex.
                if (Max < iPoint.X) Max = iPoint.X;

                // Do FFT
                ExtMathLib.LomontFFT.FFT(this.ChFreqSource[c].YData, fftLength);
                this.ChFreqSource[c].Remove(fftLength / 2 - 1);
                // Divides by N/2 so a sine's peak reads near its amplitude; a single sample keeps a
                // finite value.
                for (int i = 0; i < this.ChFreqSource[c].Length; i++) this.ChFreqSource[c].YData[i] /= fftLength / 2.0;
            }
            // Autoscale is switched back on because the frequency range is unrelated to the time
            // range the screen had before.
            this.Screen1.GraphPane.XAxis.Scale.MinAuto = true;
            this.Screen1.GraphPane.XAxis.Scale.MaxAuto = true;

            Screen1.DrawScreen_AllPoints();

        }

        /// <summary>
        /// Empties the channel's frequency queue, copies the source's channel info into it and
        /// clears the screen's buffer for that channel, so the new points replace old ones instead
        /// of appending.
        /// </summary>
        private void ResetChannel(int id)
        {
            this.ChFreqSource[id].Clear();
            this.ChTimeBuffer[id].Source.CopyInfo(this.ChFreqSource[id]);
            Screen1.ResetDataBuffer(id);
        }

        /// <summary>
        /// Also wired to splitContainer1, so the box updates when the pointer moves over either
        /// control.
        /// </summary>
        private void Screen1_MouseMove(object sender, MouseEventArgs e)
        {
            double pos = this.Screen1.ChCursorX;
            this.textBoxCursorTime.Text = pos.ToString("F2");
        }

        private void toolStripButtonZoomView_Click(object sender, EventArgs e)
        {
            ToolStripButton ToolBtn = sender as ToolStripButton;
            ZedGraph.GraphPane GraphPane = this.Screen1.GraphPane;

            // Dispatches on the toolbar button's Name; names not listed are ignored.
            switch (ToolBtn.Name)
            {
                case "TSBtnScope_ZoomIn":
                    // The state is pushed before zooming so that Previous can restore it; 0.5
                    // narrows the view and 1.5 widens it.
                    GraphPane.ZoomStack.Push(GraphPane, ZedGraph.ZoomState.StateType.Zoom);
                    this.Screen1.ZoomPane(GraphPane, 0.5, new System.Drawing.PointF(), false);
                    break;
                case "TSBtnScope_ZoomOut":
                    GraphPane.ZoomStack.Push(GraphPane, ZedGraph.ZoomState.StateType.Zoom);
                    this.Screen1.ZoomPane(GraphPane, 1.5, new System.Drawing.PointF(), false);
                    break;
                case "TSBtnScope_Previous":
                    this.Screen1.ZoomOut(GraphPane);
                    break;
                case "TSBtnScope_Reset":
                    this.Screen1.ResetAllAxis();
                    break;
                default:
                    break;
            }
        }

        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            this.Screen1.SaveAs();
        }

        /// <summary>
        /// Handlers are attached on every Enter, so they must be removed on every Leave or each
        /// click would run once per earlier entry.
        /// </summary>
        private void FormScopeFFT_Enter(object sender, EventArgs e)
        {
            GUIRes.ScopeBtn_ZoomIn.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_ZoomOut.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Previous.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Reset.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.FileBtn_Save.Click += new EventHandler(this.saveToolStripButton_Click);
            GUIRes.FileBtn_Print.Click += new EventHandler(this.printToolStripButton_Click);
            GUIRes.FileToolStrip.Enabled = true;
            GUIRes.FileBtn_Open.Enabled = false;
            GUIRes.ScopeToolStrip.Enabled = true;
            GUIRes.ScopeBtn_Switch.Enabled = false;
            GUIRes.ScopeBtn_FFT.Enabled = false;
        }

        private void FormScopeFFT_Leave(object sender, EventArgs e)
        {
            // Removal works because a new delegate for the same target and method compares equal
            // to the one added.
            GUIRes.ScopeBtn_ZoomIn.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_ZoomOut.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Previous.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Reset.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.FileBtn_Save.Click -= new EventHandler(this.saveToolStripButton_Click);
            GUIRes.FileBtn_Print.Click -= new EventHandler(this.printToolStripButton_Click);
            // Restores the toolbar states that Enter changed, turning each one the other way.
            GUIRes.FileToolStrip.Enabled = false;
            GUIRes.FileBtn_Open.Enabled = true;
            GUIRes.ScopeToolStrip.Enabled = false;
            GUIRes.ScopeBtn_Switch.Enabled = true;
            GUIRes.ScopeBtn_FFT.Enabled = true;
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // AxisChange recomputes the scale for the new axis type before Refresh repaints;
            // checkBox2 does the same for the Y axis.
            this.Screen1.GraphPane.XAxis.Type = checkBox1.Checked ? ZedGraph.AxisType.Log : ZedGraph.AxisType.Linear;
            this.Screen1.AxisChange();
            this.Screen1.Refresh();
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            this.Screen1.GraphPane.YAxis.Type = checkBox2.Checked ? ZedGraph.AxisType.Log : ZedGraph.AxisType.Linear;
            this.Screen1.AxisChange();
            this.Screen1.Refresh();
        }

        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            this.Screen1.DoPrintPreview();
        }
    }
}
