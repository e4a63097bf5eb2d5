/*
 * Lists the parameter groups whose names start with "Pn-". For the chosen group, the grid shows
 * its visible items, bound to the shared parameter table. Edited values are recorded in
 * EditedIndex and sent to the drive by the shared Write button, while Read requests every item in
 * the current view. Enter hooks the shared toolbar buttons and enables the file and encoder
 * toolstrips, and Leave unhooks and disables them, so those buttons act only on this window while
 * it has the focus. Parameter files are XML tables of name, index and value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using SerialDriverLib;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    /// <summary>
    /// The parameter groups and, for the chosen group, its items with the values last read from
    /// the drive. The shared Read, Write, Save, file and encoder backup buttons act on this window
    /// while it has the focus.
    /// </summary>
    public class FormParameter : DockContent
    {
        private DrvResource DrvRes;
        private GUIResource GUIRes;
        private DataView GroupView;
        private DataView ItemView;
        // Indices whose value the user edited since the last write.
        private List<ushort> EditedIndex = new List<ushort>();
        private OpenFileDialog OpenFile = new OpenFileDialog();
        private SaveFileDialog SaveFile = new SaveFileDialog();

        public FormParameter(DrvResource drvRes, GUIResource guiRes)
        {
            this.DrvRes = drvRes;
            this.GUIRes = guiRes;
            InitializeComponent();
            // The Like pattern keeps only categories whose Name begins with "Pn-".
            this.GroupView = new DataView(drvRes.ParamSet.Tables["Category"], "Name like 'Pn-*'", null, DataViewRowState.CurrentRows);
            // Until a group is chosen, every visible item is shown, sorted by index.
            this.ItemView = new DataView(drvRes.ParamTable, "Permission <> 'Invisible'", "Index", DataViewRowState.CurrentRows);
            this.dataGridView1.AutoGenerateColumns = false;
            this.dataGridView1.DataSource = this.ItemView;
            this.listBoxGroup.DataSource = this.GroupView;
            this.OpenFile.Filter = this.SaveFile.Filter = "Parameter Files(*.xml)|*.xml";
            this.OpenFile.InitialDirectory = this.SaveFile.InitialDirectory = Application.StartupPath;
            ExtCtrl.Data.LanguageRes.CurrentCultureUIChanged += new EventHandler(CultureUIChangedEvent);
        }

        private void CultureUIChangedEvent(object sender, EventArgs e)
        {
            // The group names are drawn again in the new language.
            this.listBoxGroup.Refresh();
        }

        private void listBoxGroup_Format(object sender, ListControlConvertEventArgs e)
        {
            DataRowView group = (DataRowView)e.ListItem;
            // Shows the group name and its translated description, separated by two spaces.
            e.Value = group["Name"] + "  " + group["DescriptionDisplay"];
        }

        private void listBoxGroup_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataRowView group = this.listBoxGroup.SelectedItem as DataRowView;
            if (group != null)
                this.ItemView.RowFilter = "Parent.Name = '" + group["Name"] + "' AND Permission <> 'Invisible'";
        }

        private void dataGridView1_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            // Only "Read Only" rows refuse editing; every other permission value may be edited.
            e.Cancel = Convert.ToString(this.ItemView[e.RowIndex]["Permission"]) == "Read Only";
        }

        private void dataGridView1_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            ushort index = Convert.ToUInt16(this.ItemView[e.RowIndex]["Index"]);
            // Each index is kept once, so a parameter edited several times is written only once.
            if (!this.EditedIndex.Contains(index))
                this.EditedIndex.Add(index);
        }

        private void FormParameter_Enter(object sender, EventArgs e)
        {
            // Enter and Leave must stay paired. The removals in Leave work because new delegates
            // to the same method on the same instance compare equal.
            this.GUIRes.DevBtn_ReadParam.Click += new EventHandler(ReadParam_Click);
            this.GUIRes.DevBtn_WriteParam.Click += new EventHandler(WriteParam_Click);
            this.GUIRes.DevBtn_SaveParam.Click += new EventHandler(SaveParam_Click);
            this.GUIRes.FileBtn_Save.Click += new EventHandler(SaveFile_Click);
            this.GUIRes.FileBtn_Open.Click += new EventHandler(OpenFile_Click);
            this.GUIRes.EncBtn_EncBackup.Click += new EventHandler(EncBackup_Click);
            this.GUIRes.FileToolStrip.Enabled = this.GUIRes.EncToolStrip.Enabled = true;
        }

        private void FormParameter_Leave(object sender, EventArgs e)
        {
            this.GUIRes.DevBtn_ReadParam.Click -= new EventHandler(ReadParam_Click);
            this.GUIRes.DevBtn_WriteParam.Click -= new EventHandler(WriteParam_Click);
            this.GUIRes.DevBtn_SaveParam.Click -= new EventHandler(SaveParam_Click);
            this.GUIRes.FileBtn_Save.Click -= new EventHandler(SaveFile_Click);
            this.GUIRes.FileBtn_Open.Click -= new EventHandler(OpenFile_Click);
            this.GUIRes.EncBtn_EncBackup.Click -= new EventHandler(EncBackup_Click);
            this.GUIRes.FileToolStrip.Enabled = this.GUIRes.EncToolStrip.Enabled = false;
        }

        private void ReadParam_Click(object sender, EventArgs e)
        {
            // Reads only the items in the current view, which is the selected group, not the whole
            // table.
            this.DrvRes.Servo.ReadParam(this.ItemView.Cast<DataRowView>().Select(row => Convert.ToUInt16(row["Index"])).ToArray());
        }

        private void WriteParam_Click(object sender, EventArgs e)
        {
            // Commits any cell still being edited, so its value reaches the table and CellEndEdit
            // records its index before the list is used.
            this.dataGridView1.EndEdit();
            // Values come from the table rows, which the grid edits write into.
            UARTData32[] data = this.EditedIndex.Select(index => new UARTData32(index, Convert.ToInt32(this.DrvRes.ParamDict[index]["Value"]))).ToArray();
            // With no edits nothing is sent. The list is cleared only when WriteParam returns
            // true, so the same indices are sent again on the next click otherwise.
            if (data.Length > 0 && this.DrvRes.Servo.WriteParam(data))
                this.EditedIndex.Clear();
        }

        private void SaveParam_Click(object sender, EventArgs e)
        {
            this.DrvRes.Servo.WriteParam(ParamIdx.SaveParam, 1);
        }

        /// <summary>
        /// Saves every writable parameter as a table of Name (its IndexDescription), Index and
        /// Value.
        /// </summary>
        private void SaveFile_Click(object sender, EventArgs e)
        {
            if (this.SaveFile.ShowDialog() != DialogResult.OK)
                return;
            // Only Read/Write rows are saved; read-only and invisible parameters are left out.
            DataView writable = new DataView(this.DrvRes.ParamTable, "Permission = 'Read/Write'", "Index", DataViewRowState.CurrentRows);
            DataTable table = writable.ToTable("Parameter", false, "IndexDescription", "Index", "Value");
            // The renamed column matches the "Name" column that OpenFile_Click filters on.
            table.Columns["IndexDescription"].ColumnName = "Name";
            // Writes the schema with the data, so ReadXml rebuilds the columns when the file is
            // opened.
            table.WriteXml(this.SaveFile.FileName, XmlWriteMode.WriteSchema);
        }

        /// <summary>
        /// Takes the parameters the user keeps in FormLoadParams from a saved file, and writes
        /// them to the drive when it is connected.
        /// </summary>
        private void OpenFile_Click(object sender, EventArgs e)
        {
            if (this.OpenFile.ShowDialog() != DialogResult.OK)
                return;
            DataTable table = new DataTable();
            table.ReadXml(this.OpenFile.FileName);
            // Pairs each parameter's name with its display description for FormLoadParams to show.
            DataTable lookup = this.DrvRes.ParamTable.DefaultView.ToTable("Lookup", false, "IndexDescription", "DescriptionDisplay");
            lookup.Columns["IndexDescription"].ColumnName = "Name";
            using (FormLoadParams load = new FormLoadParams(lookup))
            {
                // When ShowForm returns false, nothing in the table or on the drive changes.
                if (!load.ShowForm(table, this))
                    return;
                List<UARTData32> data = new List<UARTData32>();
                // Keeps only the rows whose Name is in the list that FormLoadParams built from the
                // user's choice.
                foreach (DataRow row in table.Select("Name in " + load.RowFilter))
                {
                    ushort index = Convert.ToUInt16(row["Index"]);
                    // The table is updated even when the drive is disconnected; the drive is
                    // written only if it is connected.
                    this.DrvRes.ParamDict[index]["Value"] = row["Value"];
                    // EndEdit commits the change so bound views and the row's PropertyChanged
                    // listeners see it.
                    this.DrvRes.ParamDict[index].EndEdit();
                    data.Add(new UARTData32(index, Convert.ToInt32(row["Value"])));
                }
                if (this.DrvRes.DrvIsConnected)
                    this.DrvRes.Servo.WriteParam(data.ToArray());
            }
        }

        private void EncBackup_Click(object sender, EventArgs e)
        {
            // Encoder types come from the values last stored in the table; they are not read again
            // here.
            ushort enc1 = Convert.ToUInt16(this.DrvRes.ParamDict[ParamIdx.Enc1Type]["Value"]);
            ushort enc2 = Convert.ToUInt16(this.DrvRes.ParamDict[ParamIdx.Enc2Type]["Value"]);
            using (FormEncoderBackup backup = new FormEncoderBackup(this.DrvRes, enc1, enc2))
                backup.ShowDialog(this);
        }

        private System.Windows.Forms.ListBox listBoxGroup;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColDescription;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColUnit;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColRange;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormParameter));
            this.listBoxGroup = new System.Windows.Forms.ListBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.ColIndex = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColDescription = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColValue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColUnit = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColRange = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // listBoxGroup
            // 
            this.listBoxGroup.Dock = System.Windows.Forms.DockStyle.Left;
            this.listBoxGroup.FormattingEnabled = true;
            this.listBoxGroup.Name = "listBoxGroup";
            this.listBoxGroup.Width = 160;
            this.listBoxGroup.Format += new System.Windows.Forms.ListControlConvertEventHandler(this.listBoxGroup_Format);
            this.listBoxGroup.SelectedIndexChanged += new System.EventHandler(this.listBoxGroup_SelectedIndexChanged);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
            this.splitter1.Name = "splitter1";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColIndex,
            this.ColDescription,
            this.ColValue,
            this.ColUnit,
            this.ColRange});
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_CellBeginEdit);
            this.dataGridView1.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellEndEdit);
            // 
            // ColIndex
            // 
            this.ColIndex.DataPropertyName = "IndexDescription";
            this.ColIndex.FillWeight = 60F;
            resources.ApplyResources(this.ColIndex, "ColIndex");
            this.ColIndex.Name = "ColIndex";
            this.ColIndex.ReadOnly = true;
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
            this.ColValue.FillWeight = 80F;
            resources.ApplyResources(this.ColValue, "ColValue");
            this.ColValue.Name = "ColValue";
            // 
            // ColUnit
            // 
            this.ColUnit.DataPropertyName = "Unit";
            this.ColUnit.FillWeight = 60F;
            resources.ApplyResources(this.ColUnit, "ColUnit");
            this.ColUnit.Name = "ColUnit";
            this.ColUnit.ReadOnly = true;
            // 
            // ColRange
            // 
            this.ColRange.DataPropertyName = "Range";
            this.ColRange.FillWeight = 100F;
            resources.ApplyResources(this.ColRange, "ColRange");
            this.ColRange.Name = "ColRange";
            this.ColRange.ReadOnly = true;
            // 
            // FormParameter
            // 
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(720, 480);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this.listBoxGroup);
            this.HideOnClose = true;
            this.Name = "FormParameter";
            this.Enter += new System.EventHandler(this.FormParameter_Enter);
            this.Leave += new System.EventHandler(this.FormParameter_Leave);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
