/*
 * Shows five gain parameters from the drive's parameter table in a grid. It reads them from the
 * drive whenever the window becomes visible while connected, and writes all of them back in one
 * call when Write is pressed.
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
    /// The loop gains, read from the drive when the window is shown, edited and written back.
    /// </summary>
    public class FormTuning : DockContent
    {
        private DrvResource DrvRes;
        private DataView GainView;

        public FormTuning(DrvResource drvRes)
        {
            this.DrvRes = drvRes;
            InitializeComponent();
            // The row filter keeps only the five listed indices and sorts them by Index, so the
            // grid and GainIndex share that order.
            this.GainView = new DataView(drvRes.ParamTable, "Index in (" + string.Join(",", new ushort[] {
                ParamIdx.Pos_KP, ParamIdx.SPD_KP, ParamIdx.SpeedLoopIntTimeConst, ParamIdx.TorqueIntTimeConst, ParamIdx.SpeedFilterTimeConst }) + ")",
                "Index", DataViewRowState.CurrentRows);
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = this.GainView;
        }

        private ushort[] GainIndex()
        {
            // Indices come from the view's rows, so a listed index with no table row is neither
            // read nor written.
            return this.GainView.Cast<DataRowView>().Select(row => Convert.ToUInt16(row["Index"])).ToArray();
        }

        private void FormTuning_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible && this.DrvRes.DrvIsConnected)
                this.DrvRes.Servo.ReadParam(GainIndex());
        }

        private void btnWrite_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited, so the value just typed is in the table before it
            // is read for writing.
            this.dataGridView1.EndEdit();
            this.DrvRes.Servo.WriteParam(GainIndex().Select(index => new UARTData32(index, Convert.ToInt32(this.DrvRes.ParamDict[index]["Value"]))).ToArray());
        }

        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColUnit;
        private System.Windows.Forms.Button btnWrite;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormTuning));
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.btnWrite = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColDescription,
            this.ColValue,
            this.ColUnit});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            // 
            // ColDescription
            // 
            this.ColDescription.DataPropertyName = "DescriptionDisplay";
            this.ColDescription.FillWeight = 250F;
            resources.ApplyResources(this.ColDescription, "ColDescription");
            this.ColDescription.Name = "ColDescription";
            this.ColDescription.ReadOnly = true;
            // 
            // ColValue
            // 
            this.ColValue.DataPropertyName = "Value";
            resources.ApplyResources(this.ColValue, "ColValue");
            this.ColValue.Name = "ColValue";
            // 
            // ColUnit
            // 
            this.ColUnit.DataPropertyName = "Unit";
            resources.ApplyResources(this.ColUnit, "ColUnit");
            this.ColUnit.Name = "ColUnit";
            this.ColUnit.ReadOnly = true;
            // 
            // btnWrite
            // 
            this.btnWrite.Dock = System.Windows.Forms.DockStyle.Bottom;
            resources.ApplyResources(this.btnWrite, "btnWrite");
            this.btnWrite.Name = "btnWrite";
            this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
            // 
            // FormTuning
            // 
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(480, 240);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.btnWrite);
            this.HideOnClose = true;
            this.Name = "FormTuning";
            this.VisibleChanged += new System.EventHandler(this.FormTuning_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
