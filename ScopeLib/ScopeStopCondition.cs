/*
 * A 50 ms timer tests the chosen channel's source while the condition is enabled. checkedTo
 * records how far that source has already been scanned, so each tick looks only at new samples,
 * and it drops back to 0 when the source has become shorter. Once the condition is met, every
 * source is marked stopped and loses its samples later than the stopping sample's time.
 */
using System;
using System.Windows.Forms;

namespace ScopeLib
{
    /// <summary>
    /// A condition on one channel's incoming samples: a level crossed with the chosen slope, or a
    /// sample count. Once it is met, every channel source takes no more samples until it is
    /// cleared for the next start.
    /// </summary>
    public class ScopeStopCondition : UserControl
    {
        private ChQuene[] sources;
        /// <summary>
        /// Number of samples of the watched source already scanned.
        /// </summary>
        private int checkedTo;

        public ChQuene[] ChannelSource
        {
            get { return sources; }
            set
            {
                sources = value;
                comboBoxChannel.Items.Clear();
                for (int i = 0; sources != null && i < sources.Length; i++)
                    comboBoxChannel.Items.Add("CH" + (i + 1));
                if (comboBoxChannel.Items.Count > 0)
                    comboBoxChannel.SelectedIndex = 0;
            }
        }

        public ScopeStopCondition()
        {
            InitializeComponent();
            comboBoxMode.SelectedIndex = 0;
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (!checkBoxEnable.Checked || sources == null || comboBoxChannel.SelectedIndex < 0)
                return;
            ChQuene src = sources[comboBoxChannel.SelectedIndex];
            // A source shorter than what was checked has been cleared: a new start.
            if (src.Length < checkedTo)
                checkedTo = 0;
            if (src.IsStopped)
                return;

            double value = (double)numericUpDownValue.Value;
            int stopAt = -1;
            if (comboBoxMode.SelectedIndex == 2)
            {
                // Sample count: met once Length reaches the value, stopping at the last sample
                // within the count; a value of 1000 stops at index 999.
                if (src.Length >= value)
                    stopAt = (int)value - 1;
            }
            else
            {
                bool rising = comboBoxMode.SelectedIndex == 0;
                // Starts at 1 so each sample has a predecessor, and resumes at checkedTo so the
                // pair straddling the last tick's end is still tested. Rising with value 5: Y 4
                // then 6 stops at the 6.
                for (int i = Math.Max(1, checkedTo); i < src.Length && stopAt < 0; i++)
                {
                    double a = src.YData[i - 1], b = src.YData[i];
                    if (rising ? (a < value && b >= value) : (a > value && b <= value))
                        stopAt = i;
                }
            }
            // Recorded even when not met, so the next tick starts after these samples.
            checkedTo = src.Length;
            if (stopAt < 0)
                return;

            double t = src.XData[Math.Max(0, stopAt)];
            foreach (ChQuene q in sources)
            {
                q.IsStopped = true;
                int k = q.Length;
                // Keeps each channel's samples at or before the stopping time: times 0, 1, 2, 3
                // with t = 1.5 keep two.
                while (k > 0 && q.XData[k - 1] > t)
                    k--;
                q.Remove(k);
            }
        }

        private CheckBox checkBoxEnable;
        private ComboBox comboBoxChannel;
        private ComboBox comboBoxMode;
        private NumericUpDown numericUpDownValue;
        private Timer timer1;

        private void InitializeComponent()
        {
            this.checkBoxEnable = new System.Windows.Forms.CheckBox();
            this.comboBoxChannel = new System.Windows.Forms.ComboBox();
            this.comboBoxMode = new System.Windows.Forms.ComboBox();
            this.numericUpDownValue = new System.Windows.Forms.NumericUpDown();
            this.timer1 = new System.Windows.Forms.Timer();
            this.SuspendLayout();
            // 
            // checkBoxEnable
            // 
            this.checkBoxEnable.Location = new System.Drawing.Point(3, 3);
            this.checkBoxEnable.Name = "checkBoxEnable";
            this.checkBoxEnable.Size = new System.Drawing.Size(80, 20);
            this.checkBoxEnable.Text = "Stop on";
            // 
            // comboBoxChannel
            // 
            this.comboBoxChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxChannel.Location = new System.Drawing.Point(86, 3);
            this.comboBoxChannel.Name = "comboBoxChannel";
            this.comboBoxChannel.Size = new System.Drawing.Size(60, 20);
            // 
            // comboBoxMode
            // 
            this.comboBoxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxMode.Items.AddRange(new object[] { "Rising level", "Falling level", "Sample count" });
            this.comboBoxMode.Location = new System.Drawing.Point(3, 28);
            this.comboBoxMode.Name = "comboBoxMode";
            this.comboBoxMode.Size = new System.Drawing.Size(100, 20);
            // 
            // numericUpDownValue
            // 
            this.numericUpDownValue.Location = new System.Drawing.Point(106, 28);
            this.numericUpDownValue.Maximum = new decimal(int.MaxValue);
            this.numericUpDownValue.Minimum = new decimal(int.MinValue);
            this.numericUpDownValue.Name = "numericUpDownValue";
            this.numericUpDownValue.Size = new System.Drawing.Size(80, 20);
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Interval = 50;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // ScopeStopCondition
            // 
            this.Controls.Add(this.checkBoxEnable);
            this.Controls.Add(this.comboBoxChannel);
            this.Controls.Add(this.comboBoxMode);
            this.Controls.Add(this.numericUpDownValue);
            this.Name = "ScopeStopCondition";
            this.Size = new System.Drawing.Size(190, 52);
            this.ResumeLayout(false);
        }
    }
}
