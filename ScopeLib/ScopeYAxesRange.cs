/*
 * Sets one Y axis at a time. The channel list holds ChannelNum entries when the screen uses
 * individual coordinates and a single entry otherwise. It is rebuilt whenever the channel count,
 * the screen or the screen's coordinate mode changes. Apply writes auto or fixed limits to the
 * chosen entry of the screen's ChYAxes, then recalculates the axes and redraws. The Min and Max
 * inputs are enabled only while Auto is cleared.
 */
using System;
using System.Windows.Forms;

namespace ScopeLib
{
    /// <summary>
    /// A fixed or automatic Y range for each channel's axis; with one shared axis, only the first.
    /// </summary>
    public class ScopeYAxesRange : UserControl
    {
        private ScopeScreen screen;
        private int channelNum;

        public int ChannelNum
        {
            get { return channelNum; }
            set { channelNum = value; FillChannels(); }
        }

        public ScopeScreen ScopeScreen
        {
            get { return screen; }
            set
            {
                if (screen != null)
                    screen.IndividualCoordinateChangedEvent -= Screen_IndividualCoordinateChanged;
                // Subscribing to the new screen keeps the list in step when its coordinate mode
                // switches.
                if ((screen = value) != null)
                    screen.IndividualCoordinateChangedEvent += Screen_IndividualCoordinateChanged;
                FillChannels();
            }
        }

        public ScopeYAxesRange()
        {
            InitializeComponent();
        }

        private void FillChannels()
        {
            int n = (screen != null && screen.IsIndividualCoordinate) ? channelNum : 1;
            comboBoxChannel.Items.Clear();
            for (int i = 0; i < n; i++)
                comboBoxChannel.Items.Add("CH" + (i + 1));
            // The first entry is selected; when the list is empty, as with ChannelNum 0 in
            // individual mode, nothing is.
            comboBoxChannel.SelectedIndex = n > 0 ? 0 : -1;
        }

        private void Screen_IndividualCoordinateChanged(object sender, EventArgs e)
        {
            FillChannels();
        }

        private void checkBoxAuto_CheckedChanged(object sender, EventArgs e)
        {
            numericUpDownMin.Enabled = numericUpDownMax.Enabled = !checkBoxAuto.Checked;
        }

        private void buttonApply_Click(object sender, EventArgs e)
        {
            int id = comboBoxChannel.SelectedIndex;
            // An entry beyond the screen's axes, or no selection, is ignored.
            if (screen == null || id < 0 || id >= screen.ChYAxes.Count)
                return;
            ZedGraph.Scale scale = screen.ChYAxes[id].Scale;
            // Both ends switch together; the fixed limits are read from the inputs only when Auto
            // is cleared.
            scale.MinAuto = scale.MaxAuto = checkBoxAuto.Checked;
            if (!checkBoxAuto.Checked)
            {
                scale.Min = (double)numericUpDownMin.Value;
                scale.Max = (double)numericUpDownMax.Value;
            }
            // AxisChange recomputes the scales before Refresh redraws with them.
            screen.AxisChange();
            screen.Refresh();
        }

        private ComboBox comboBoxChannel;
        private CheckBox checkBoxAuto;
        private NumericUpDown numericUpDownMin;
        private NumericUpDown numericUpDownMax;
        private Button buttonApply;

        private void InitializeComponent()
        {
            this.comboBoxChannel = new System.Windows.Forms.ComboBox();
            this.checkBoxAuto = new System.Windows.Forms.CheckBox();
            this.numericUpDownMin = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownMax = new System.Windows.Forms.NumericUpDown();
            this.buttonApply = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxChannel
            // 
            this.comboBoxChannel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxChannel.Location = new System.Drawing.Point(3, 3);
            this.comboBoxChannel.Name = "comboBoxChannel";
            this.comboBoxChannel.Size = new System.Drawing.Size(70, 20);
            // 
            // checkBoxAuto
            // 
            this.checkBoxAuto.Checked = true;
            this.checkBoxAuto.Location = new System.Drawing.Point(80, 3);
            this.checkBoxAuto.Name = "checkBoxAuto";
            this.checkBoxAuto.Size = new System.Drawing.Size(60, 20);
            this.checkBoxAuto.Text = "Auto";
            this.checkBoxAuto.CheckedChanged += new System.EventHandler(this.checkBoxAuto_CheckedChanged);
            // 
            // numericUpDownMin
            // 
            this.numericUpDownMin.Enabled = false;
            this.numericUpDownMin.Location = new System.Drawing.Point(3, 28);
            this.numericUpDownMin.Maximum = new decimal(int.MaxValue);
            this.numericUpDownMin.Minimum = new decimal(int.MinValue);
            this.numericUpDownMin.Name = "numericUpDownMin";
            this.numericUpDownMin.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownMin.Value = -1000;
            // 
            // numericUpDownMax
            // 
            this.numericUpDownMax.Enabled = false;
            this.numericUpDownMax.Location = new System.Drawing.Point(80, 28);
            this.numericUpDownMax.Maximum = new decimal(int.MaxValue);
            this.numericUpDownMax.Minimum = new decimal(int.MinValue);
            this.numericUpDownMax.Name = "numericUpDownMax";
            this.numericUpDownMax.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownMax.Value = 1000;
            // 
            // buttonApply
            // 
            this.buttonApply.Location = new System.Drawing.Point(3, 53);
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.Size = new System.Drawing.Size(70, 23);
            this.buttonApply.Text = "Apply";
            this.buttonApply.Click += new System.EventHandler(this.buttonApply_Click);
            // 
            // ScopeYAxesRange
            // 
            this.Controls.Add(this.comboBoxChannel);
            this.Controls.Add(this.checkBoxAuto);
            this.Controls.Add(this.numericUpDownMin);
            this.Controls.Add(this.numericUpDownMax);
            this.Controls.Add(this.buttonApply);
            this.Name = "ScopeYAxesRange";
            this.Size = new System.Drawing.Size(156, 80);
            this.ResumeLayout(false);
        }
    }
}
