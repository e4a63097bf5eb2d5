/*
 * Binds one channel's controls to three row arrays, for enable, source index and data type, each
 * picked by ChannelID, and to a ScopeScreen for visibility, colour and the lost-sample label.
 * LoadRows copies the row values into the controls while the loading flag is set, so the change
 * handlers that fire during that copy don't write the same values back. Only later changes reach
 * the rows, through WriteRow. The source list comes from MappingParam, and its selection is set
 * only once a list is bound. The checkbox's visibility state goes to the screen even while
 * loading.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace ScopeLib
{
    /// <summary>
    /// One channel's settings: on/off, the parameter it shows, its data type and colour. What is
    /// chosen is written to the channel's rows of the drive's channel parameters.
    /// </summary>
    public class ScopeChPanel : UserControl
    {
        /// <summary>
        /// Picks this panel's row in each of the three row arrays and its channel on the screen.
        /// </summary>
        private int channelID;
        private ScopeScreen screen;
        private DataView mappingParam;
        private DataRowView[] channelEnable, channelIndex, channelDataType;
        /// <summary>
        /// True while row values are pushed into the controls, so the handlers don't store them
        /// again.
        /// </summary>
        private bool loading;

        public int ChannelID
        {
            get { return channelID; }
            // Shown 1-based: ChannelID 0 reads CH1.
            set { channelID = value; checkBox1.Text = "CH" + (value + 1); }
        }

        public bool IsShowLostNum
        {
            get { return labelLost.Visible; }
            set { labelLost.Visible = value; }
        }

        public ScopeScreen ScopeScreen
        {
            get { return screen; }
            set
            {
                // Unhooks the old screen first, so it no longer updates this panel's lost label.
                if (screen != null)
                    screen.DrawScreenEvent -= Screen_DrawScreenEvent;
                if ((screen = value) == null)
                    return;
                screen.DrawScreenEvent += Screen_DrawScreenEvent;
                // A null colour from the screen shows as black, and the current checkbox state is
                // sent so the screen matches the panel at once.
                labelColor.BackColor = screen.GetChannelColor(channelID) ?? Color.Black;
                screen.SetShowChannel(channelID, checkBox1.Checked);
            }
        }

        public DataView MappingParam
        {
            get { return mappingParam; }
            set { mappingParam = value; ReloadItem(); }
        }

        public DataRowView[] ChannelEnable
        {
            get { return channelEnable; }
            set { channelEnable = value; LoadRows(); }
        }

        public DataRowView[] ChannelIndex
        {
            get { return channelIndex; }
            set { channelIndex = value; LoadRows(); }
        }

        public DataRowView[] ChannelDataType
        {
            get { return channelDataType; }
            set { channelDataType = value; LoadRows(); }
        }

        public ScopeChPanel()
        {
            InitializeComponent();
            // The panels share one MappingParam; their own binding context keeps each selection
            // apart.
            comboBoxSource.BindingContext = new BindingContext();
        }

        /// <summary>
        /// The parameter texts again, after a language change.
        /// </summary>
        public void RefreshList()
        {
            ReloadItem();
        }

        /// <summary>
        /// The list again from MappingParam, keeping the channel's source.
        /// </summary>
        public void ReloadItem()
        {
            loading = true;
            // Clearing DataSource before setting DisplayMember and ValueMember rebuilds the list
            // from scratch; with MappingParam null the list stays empty.
            comboBoxSource.DataSource = null;
            if (mappingParam != null)
            {
                comboBoxSource.DisplayMember = "DescriptionDisplay";
                comboBoxSource.ValueMember = "Index";
                comboBoxSource.DataSource = mappingParam;
            }
            loading = false;
            // The rebuilt list has lost its selection, so the channel's source is put back from
            // its row.
            LoadRows();
        }

        public void LoadFavoriteCh(ushort index)
        {
            // Raises SelectedIndexChanged outside loading, so the new source is also written to
            // the channel's row when the bound value is an int.
            comboBoxSource.SelectedValue = (int)index;
        }

        private void LoadRows()
        {
            loading = true;
            // Each row is applied only when its array is set and long enough for this channel; a
            // nonzero Value checks the box.
            if (channelEnable != null && channelID < channelEnable.Length)
                checkBox1.Checked = Convert.ToInt32(channelEnable[channelID]["Value"]) != 0;
            if (channelIndex != null && channelID < channelIndex.Length && comboBoxSource.DataSource != null)
                comboBoxSource.SelectedValue = Convert.ToInt32(channelIndex[channelID]["Value"]);
            // Any nonzero type maps to the second item, 32-bit; zero maps to 16-bit.
            if (channelDataType != null && channelID < channelDataType.Length)
                comboBoxType.SelectedIndex = Convert.ToInt32(channelDataType[channelID]["Value"]) != 0 ? 1 : 0;
            loading = false;
        }

        private static void WriteRow(DataRowView[] rows, int id, object value)
        {
            // A missing array or a channel beyond its end is ignored; EndEdit then commits the
            // change to the row at once.
            if (rows == null || id >= rows.Length)
                return;
            rows[id]["Value"] = value;
            rows[id].EndEdit();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            if (screen != null)
                screen.SetShowChannel(channelID, checkBox1.Checked);
            if (!loading)
                WriteRow(channelEnable, channelID, checkBox1.Checked ? 1 : 0);
        }

        private void comboBoxSource_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!loading && comboBoxSource.SelectedValue is int)
                WriteRow(channelIndex, channelID, comboBoxSource.SelectedValue);
        }

        private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!loading)
                WriteRow(channelDataType, channelID, comboBoxType.SelectedIndex);
        }

        private void labelColor_Click(object sender, EventArgs e)
        {
            // The dialog opens on the current colour; with no screen it isn't shown.
            using (var dialog = new ColorDialog { Color = labelColor.BackColor })
                if (screen != null && dialog.ShowDialog() == DialogResult.OK)
                {
                    // The chosen colour goes to both the label and the screen, then the screen
                    // redraws.
                    screen.SetChannelColor(channelID, labelColor.BackColor = dialog.Color);
                    screen.Refresh();
                }
        }

        private void Screen_DrawScreenEvent(object sender, EventArgs e)
        {
            // Updated on each screen draw, but only while the label is visible.
            if (labelLost.Visible)
                labelLost.Text = "Lost: " + screen.GetLostNum(channelID);
        }

        public CheckBox checkBox1;
        private Label labelColor;
        private ComboBox comboBoxSource;
        private ComboBox comboBoxType;
        private Label labelLost;

        private void InitializeComponent()
        {
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.labelColor = new System.Windows.Forms.Label();
            this.comboBoxSource = new System.Windows.Forms.ComboBox();
            this.comboBoxType = new System.Windows.Forms.ComboBox();
            this.labelLost = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // checkBox1
            // 
            this.checkBox1.Location = new System.Drawing.Point(3, 3);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(60, 20);
            this.checkBox1.Text = "CH1";
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // labelColor
            // 
            this.labelColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.labelColor.Cursor = System.Windows.Forms.Cursors.Hand;
            this.labelColor.Location = new System.Drawing.Point(66, 6);
            this.labelColor.Name = "labelColor";
            this.labelColor.Size = new System.Drawing.Size(24, 14);
            this.labelColor.Click += new System.EventHandler(this.labelColor_Click);
            // 
            // comboBoxSource
            // 
            this.comboBoxSource.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.comboBoxSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSource.Location = new System.Drawing.Point(3, 27);
            this.comboBoxSource.Name = "comboBoxSource";
            this.comboBoxSource.Size = new System.Drawing.Size(174, 20);
            this.comboBoxSource.SelectedIndexChanged += new System.EventHandler(this.comboBoxSource_SelectedIndexChanged);
            // 
            // comboBoxType
            // 
            this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxType.Items.AddRange(new object[] { "16-bit", "32-bit" });
            this.comboBoxType.Location = new System.Drawing.Point(3, 51);
            this.comboBoxType.Name = "comboBoxType";
            this.comboBoxType.Size = new System.Drawing.Size(70, 20);
            this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
            // 
            // labelLost
            // 
            this.labelLost.Location = new System.Drawing.Point(80, 54);
            this.labelLost.Name = "labelLost";
            this.labelLost.Size = new System.Drawing.Size(97, 16);
            this.labelLost.Text = "Lost: 0";
            // 
            // ScopeChPanel
            // 
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.labelColor);
            this.Controls.Add(this.comboBoxSource);
            this.Controls.Add(this.comboBoxType);
            this.Controls.Add(this.labelLost);
            this.Name = "ScopeChPanel";
            this.Size = new System.Drawing.Size(180, 76);
            this.ResumeLayout(false);
        }
    }
}
