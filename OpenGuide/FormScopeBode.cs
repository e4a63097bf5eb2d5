/*
 * Turns the time samples of two scope channels into a Bode plot. CreateBode reads a power-of-two
 * block from both channels and runs an FFT on each. It fills two frequency queues with gain and
 * phase per bin, which Screen1 draws on a log frequency axis. ShowCurve picks the visible queue
 * from the radio buttons. While the window has focus, it takes over the main window's shared zoom
 * buttons and gives them back on Leave.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ScopeLib;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    /// <summary>
    /// The frequency response from channel 0 (input) to channel 1 (output) of the scope's time
    /// data: magnitude in dB and phase in degrees against frequency, one at a time.
    /// </summary>
    public class FormScopeBode : DockContent
    {
        private GUIResource GUIRes;
        /// <summary>
        /// One reading cursor per source channel; CreateBode rewinds both to Min before each run.
        /// </summary>
        private ChPop[] ChTimeBuffer;
        // Channel 0 holds the magnitude, channel 1 the phase.
        private ChQuene[] ChFreqSource = new ChQuene[] { new ChQuene(), new ChQuene() };

        public FormScopeBode(ChQuene[] chSource, GUIResource guiRes, DrvResource drvRes)
        {
            InitializeComponent();
            this.GUIRes = guiRes;
            this.ChTimeBuffer = new ChPop[] { new ChPop(chSource[0]), new ChPop(chSource[1]) };
            this.Screen1.ChannelSource = this.ChFreqSource;
            this.Screen1.GraphPane.XAxis.Type = ZedGraph.AxisType.Log;
        }

        /// <summary>
        /// Takes the samples of both channels from Min on, as many as a power of two allows up to
        /// Max, and widens Max to the last sample used.
        /// </summary>
        public void CreateBode(ref double Min, ref double Max)
        {
            for (int c = 0; c < 2; c++)
            {
                this.ChFreqSource[c].Clear();
                this.Screen1.ResetDataBuffer(c);
            }
            ChPop input = this.ChTimeBuffer[0], output = this.ChTimeBuffer[1];
            input.ResetPop(Min, 1);
            output.ResetPop(Min, 1);
            // Whatever power NearestPowerOfTwo returns for the span up to Max, halving keeps it a
            // power of two and brings it within the samples both channels still hold: 1024 with
            // 700 left becomes 512.
            int n = ExtMathLib.ExtMath.NearestPowerOfTwo(input.FindNearestIndex(Max) - input.CurrIndex);
            while (n > Math.Min(input.RemainPopCount, output.RemainPopCount))
                n >>= 1;
            // Fewer than two samples, or no sampling time, leaves both curves empty, since the
            // queues were cleared above, and Max unchanged.
            if (n < 2 || input.SamplingTime <= 0)
                return;

            double[] inRe = new double[n], inIm = new double[n], outRe = new double[n], outIm = new double[n];
            for (int i = 0; i < n; i++)
            {
                inRe[i] = input.PopXY.Y;
                outRe[i] = output.PopXY.Y;
            }
            if (Max < input.LastPoint.X)
                Max = input.LastPoint.X;
            ExtMathLib.LomontFFT.FFT(inRe, inIm, n);
            ExtMathLib.LomontFFT.FFT(outRe, outIm, n);

            // Bins where the input carries nothing give no response and are left out.
            double floor = 0;
            // Bins 1 to n/2−1 skip DC and Nyquist. The floor is a millionth of the largest input
            // bin in that range, so a peak of 2000 gives 0.002.
            for (int k = 1; k < n / 2; k++)
                floor = Math.Max(floor, Math.Sqrt(inRe[k] * inRe[k] + inIm[k] * inIm[k]) * 1e-6);
            // Bin spacing in Hz with SamplingTime in ms: 0.2 ms and n = 1024 give 5000 Hz / 1024 ≈
            // 4.88 Hz per bin.
            double binFreq = 1000 / input.SamplingTime / n;
            for (int k = 1; k < n / 2; k++)
            {
                double inMag = Math.Sqrt(inRe[k] * inRe[k] + inIm[k] * inIm[k]);
                if (inMag <= floor)
                    continue;
                double outMag = Math.Sqrt(outRe[k] * outRe[k] + outIm[k] * outIm[k]);
                double phase = (Math.Atan2(outIm[k], outRe[k]) - Math.Atan2(inIm[k], inRe[k])) * 180 / Math.PI;
                // Wraps the phase difference into −180…180: 270 becomes −90 and −200 becomes 160.
                phase -= 360 * Math.Round(phase / 360);
                // Gain in dB from the magnitude ratio: an output ten times the input gives 20 dB.
                this.ChFreqSource[0].Add(k * binFreq, 20 * Math.Log10(outMag / inMag));
                this.ChFreqSource[1].Add(k * binFreq, phase);
            }
            // The X axis is rescaled from the frequencies, not kept at the time range.
            this.Screen1.GraphPane.XAxis.Scale.MinAuto = true;
            this.Screen1.GraphPane.XAxis.Scale.MaxAuto = true;
            ShowCurve();
        }

        private void ShowCurve()
        {
            bool magnitude = this.radioButtonMagnitude.Checked;
            this.Screen1.SetShowChannel(0, magnitude);
            this.Screen1.SetShowChannel(1, !magnitude);
            if (magnitude)
                this.Screen1.DrawScreen_BodeMgn();
            else
                this.Screen1.DrawScreen_BodePhase();
        }

        /// <summary>
        /// This also fires when the phase button is picked, because the magnitude button then
        /// unchecks, so the phase button needs no handler of its own.
        /// </summary>
        private void radioButtonMagnitude_CheckedChanged(object sender, EventArgs e)
        {
            ShowCurve();
        }

        private void toolStripButtonZoomView_Click(object sender, EventArgs e)
        {
            ToolStripButton ToolBtn = sender as ToolStripButton;
            ZedGraph.GraphPane GraphPane = this.Screen1.GraphPane;
            switch (ToolBtn.Name)
            {
                case "TSBtnScope_ZoomIn":
                    // Each zoom pushes the current view first so Previous can pop back to it; 0.5
                    // narrows the axis ranges and 1.5 widens them.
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
            }
        }

        private void FormScopeBode_Enter(object sender, EventArgs e)
        {
            // The shared buttons carry this handler only while the window has focus, and Leave
            // removes the same handlers. An Enter without a matching Leave would make one click
            // act twice.
            GUIRes.ScopeBtn_ZoomIn.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_ZoomOut.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Previous.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Reset.Click += new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeToolStrip.Enabled = true;
            // Switch and Bode stay off while this window has focus and come back on in Leave.
            GUIRes.ScopeBtn_Switch.Enabled = false;
            GUIRes.ScopeBtn_Bode.Enabled = false;
        }

        private void FormScopeBode_Leave(object sender, EventArgs e)
        {
            GUIRes.ScopeBtn_ZoomIn.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_ZoomOut.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Previous.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Reset.Click -= new EventHandler(this.toolStripButtonZoomView_Click);
            GUIRes.ScopeToolStrip.Enabled = false;
            GUIRes.ScopeBtn_Switch.Enabled = true;
            GUIRes.ScopeBtn_Bode.Enabled = true;
        }

        private ScopeScreen Screen1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton radioButtonMagnitude;
        private System.Windows.Forms.RadioButton radioButtonPhase;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormScopeBode));
            this.Screen1 = new ScopeLib.ScopeScreen();
            this.panel1 = new System.Windows.Forms.Panel();
            this.radioButtonMagnitude = new System.Windows.Forms.RadioButton();
            this.radioButtonPhase = new System.Windows.Forms.RadioButton();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // Screen1
            // 
            this.Screen1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Screen1.Name = "Screen1";
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButtonMagnitude);
            this.panel1.Controls.Add(this.radioButtonPhase);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Height = 30;
            this.panel1.Name = "panel1";
            // 
            // radioButtonMagnitude
            // 
            this.radioButtonMagnitude.Checked = true;
            this.radioButtonMagnitude.Location = new System.Drawing.Point(8, 5);
            resources.ApplyResources(this.radioButtonMagnitude, "radioButtonMagnitude");
            this.radioButtonMagnitude.Name = "radioButtonMagnitude";
            this.radioButtonMagnitude.Size = new System.Drawing.Size(120, 20);
            this.radioButtonMagnitude.CheckedChanged += new System.EventHandler(this.radioButtonMagnitude_CheckedChanged);
            // 
            // radioButtonPhase
            // 
            this.radioButtonPhase.Location = new System.Drawing.Point(135, 5);
            resources.ApplyResources(this.radioButtonPhase, "radioButtonPhase");
            this.radioButtonPhase.Name = "radioButtonPhase";
            this.radioButtonPhase.Size = new System.Drawing.Size(120, 20);
            // 
            // FormScopeBode
            // 
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(720, 480);
            this.Controls.Add(this.Screen1);
            this.Controls.Add(this.panel1);
            this.HideOnClose = true;
            this.Name = "FormScopeBode";
            this.Enter += new System.EventHandler(this.FormScopeBode_Enter);
            this.Leave += new System.EventHandler(this.FormScopeBode_Leave);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
