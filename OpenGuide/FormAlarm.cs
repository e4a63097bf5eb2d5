/*
 * Lists the alarm slots held in the shared parameter table and asks the drive for them each time
 * the window becomes visible. The grid is bound to a view of those rows. CellFormatting turns each
 * stored code into hex text and a type, so the table keeps the raw number. The Reset button clears
 * alarms on the drive when there are any and then reads the slots again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SerialDriverLib;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    /// <summary>
    /// The drive's alarm slots 0x0A00 to 0x0A09, read when the window is shown; each code in hex,
    /// classed as FormMain's status bar does.
    /// </summary>
    public class FormAlarm : DockContent
    {
        private DrvResource DrvRes;
        private DataView AlarmView;

        public FormAlarm(DrvResource drvRes)
        {
            this.DrvRes = drvRes;
            InitializeComponent();
            // 2560 to 2569 are 0x0A00 to 0x0A09; sorting by Index puts slot 0 first.
            this.AlarmView = new DataView(drvRes.ParamTable, "Index >= 2560 AND Index <= 2569", "Index", DataViewRowState.CurrentRows);
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = this.AlarmView;
        }

        private void ReadAlarms()
        {
            if (this.DrvRes.DrvIsConnected)
                this.DrvRes.Servo.ReadParam(this.AlarmView.Cast<DataRowView>().Select(row => Convert.ToUInt16(row["Index"])).ToArray());
        }

        private void FormAlarm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible)
                ReadAlarms();
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex < 0 || e.RowIndex >= this.AlarmView.Count)
                return;
            // The code is read from the view row rather than from e.Value because the type column
            // has no bound property to supply it.
            int code = Convert.ToInt32(this.AlarmView[e.RowIndex]["Value"]);
            if (e.ColumnIndex == this.ColCode.Index)
                e.Value = code.ToString("X");
            else if (e.ColumnIndex == this.ColType.Index)
                e.Value = code == 0 ? string.Empty : ((code & 0xf00) == 0x900 ? "Warning" : "Alarm");
            // The slot column keeps the grid's default handling of its bound description text.
            e.FormattingApplied = e.ColumnIndex != this.ColSlot.Index;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            if (this.DrvRes.DrvIsConnected && this.DrvRes.DrvHasAlarm)
            {
                // Sends both values in one call, AuxMode 0 first and then ALReset 1.
                this.DrvRes.Servo.WriteParam(new UARTData32[] { new UARTData32(ParamIdx.AuxMode, 0), new UARTData32(ParamIdx.ALReset, 1) });
            }
            // Reads the slots again even when no reset was sent; ReadAlarms does its own
            // connection check.
            ReadAlarms();
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColSlot;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColType;
        private System.Windows.Forms.Button btnReset;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormAlarm));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColSlot = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnReset = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColSlot,
            this.ColCode,
            this.ColType});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.dataGridView1_CellFormatting);
            // 
            // ColSlot
            // 
            this.ColSlot.DataPropertyName = "DescriptionDisplay";
            this.ColSlot.FillWeight = 200F;
            resources.ApplyResources(this.ColSlot, "ColSlot");
            this.ColSlot.Name = "ColSlot";
            // 
            // ColCode
            // 
            this.ColCode.DataPropertyName = "Value";
            resources.ApplyResources(this.ColCode, "ColCode");
            this.ColCode.Name = "ColCode";
            // 
            // ColType
            // 
            resources.ApplyResources(this.ColType, "ColType");
            this.ColType.Name = "ColType";
            // 
            // btnReset
            // 
            this.btnReset.Dock = System.Windows.Forms.DockStyle.Bottom;
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.Name = "btnReset";
            this.btnReset.Click += new System.EventHandler(this.btnReset_Click);
            // 
            // FormAlarm
            // 
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(420, 320);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnReset);
            this.HideOnClose = true;
            this.Name = "FormAlarm";
            this.VisibleChanged += new System.EventHandler(this.FormAlarm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
