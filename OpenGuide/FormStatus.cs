/*
 * A dockable panel shows drive monitor values and status items from a shared parameter table,
 * polls the drive for them, and writes a text backup of version and status data. Three DataViews
 * filter the same "Item" table, and the status tab's checkboxes write SubIndex, which decides both
 * the rows the monitor tab shows and the status rows the backup file lists. timer1 reads up to
 * five monitor items per tick while the monitor tab is visible. A backup starts from the shared
 * Save button, which is wired only while the panel has focus. timer2 then runs BackUpProcess one
 * step per tick: it reads pending rows, tracks progress, and writes two aligned tables through
 * WriteTable2Txt.
 */
using ExtCtrl.Component;
using SerialDriverLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    public class FormStatus : DockContent
    {
        private enum PROCESS
        {
            NONE,
            BACKUP
        }

        /// <summary>
        /// The servo device, used here for IsConnected checks and ReadParam requests from both
        /// timers.
        /// </summary>
        private DevCollection Driver;
        /// <summary>
        /// Shared toolbar and status strip, whose Save and Open buttons this form rewires on Enter
        /// and Leave.
        /// </summary>
        private GUIResource GUIRes;
        /// <summary>
        /// Its FileName is the backup target that step 3 writes, and its InitialDirectory follows
        /// the last chosen folder.
        /// </summary>
        private SaveFileDialog SaveFile;

        private DataView StatusDataView;    //状态与信息数据
        private DataView MonitorDataView;   //监控参数数据
        private DataView ReadWrite;         //制作Backup串口访问组使用

        private int Process;                //Form内部串口发送所用的流程状态变量
        private PROCESS Flag;               //指示当前Form正在处理的事件
        ToolStripProgressBar progressBar1;  //状态栏上的进度条

        /// <summary>
        /// The version block covers indexes 3328 to 3359. StatusDataView starts right after this
        /// range, at Index &gt; 3359.
        /// </summary>
        private const string BackupVerInfoGroup = "Index > 3327 AND Index < 3360";
        /// <summary>
        /// AND binds tighter than OR, so this keeps Pn-D/Pn-E rows with SubIndex = 1, which are the
        /// rows ticked on the status tab, plus the five listed indexes whatever their SubIndex.
        /// </summary>
        private const string BackupStatusGroup = "Parent.Name in ('Pn-D', 'Pn-E') AND SubIndex = 1 OR Index in (53, 2304, 2336, 1796, 1798)";

        /// <summary>
        /// Header checkbox for the status grid's first column, ticking or clearing every row at
        /// once.
        /// </summary>
        private ExtCtrl.Component.DataGridViewCheckBoxHeaderCell Grid2Col1HeaderCell = new ExtCtrl.Component.DataGridViewCheckBoxHeaderCell();

        private Dictionary<ushort, DataRow> StatusDict;
        /// <summary>
        /// Kept between timer1 ticks so each tick resumes where the previous batch stopped.
        /// </summary>
        private int TxIndex;    //读取设备状态信息索引

        /// <summary>
        /// All three views sit on the same table, so a SubIndex edit made through StatusDataView
        /// adds or removes rows in MonitorDataView without further code.
        /// </summary>
        public FormStatus(DrvResource drvRes, GUIResource guiRes)
        {
            this.Driver = drvRes.Servo;
            this.GUIRes = guiRes;
            drvRes.UserAuthority_Changed += UserAuthority_Changed;

            // This view is shared by the backup steps, which change its RowFilter at each step.
            ReadWrite = new DataView(drvRes.ParamSet.Tables["Item"],
                                "Parent.Name in ('Pn-D', 'Pn-E') AND Permission <> 'Invisible' OR Index in (53, 2304, 2336, 1796, 1798)",
                                "Index", DataViewRowState.CurrentRows);

            StatusDataView = new DataView(drvRes.ParamSet.Tables["Item"],
                                "Parent.Name in ('Pn-D', 'Pn-E') AND Permission <> 'Invisible' AND Index > 3359",
                                "Index", DataViewRowState.CurrentRows);

            // Status items are keyed by Index. Add throws if the view holds the same Index twice.
            StatusDict = new Dictionary<ushort,DataRow>();
            foreach (DataRowView drv in StatusDataView)
            {
                StatusDict.Add(Convert.ToUInt16(drv["Index"]), drv.Row);
            }

            MonitorDataView = new DataView(drvRes.ParamSet.Tables["Item"],
                                "Parent.Name in ('Pn-D', 'Pn-E') AND Permission <> 'Invisible' AND SubIndex = 1",
                                "Index", DataViewRowState.CurrentRows);

            // Looked up by item name on the shared status strip, so this form and others drive the
            // same bar.
            this.progressBar1 = guiRes.StatusBarStrip.Items["statusStripProgress"] as ToolStripProgressBar;

            // InitializeComponent must run first because it creates the grids, Grid2Col1 and the
            // RowsAdded handlers that InitializeDataGridView relies on.
            InitializeComponent();
            InitializeDataGridView();
        }

        private void InitializeDataGridView()
        {
            // Columns come only from the designer, each bound by DataPropertyName, so extra table
            // columns stay hidden.
            this.dataGridView1.AutoGenerateColumns = false;
            // Binding after the RowsAdded handler is attached means the initial rows also raise
            // RowsAdded and get their "Pn-" row headers.
            this.dataGridView1.DataSource = this.MonitorDataView;

            this.dataGridView2.AutoGenerateColumns = false;
            this.dataGridView2.DataSource = this.StatusDataView;

            Grid2Col1HeaderCell.OnCheckBoxClicked += new ExtCtrl.Component.CheckBoxClickedHandler(Grid2Col1Header_OnCheckBoxClicked);
            this.Grid2Col1.HeaderCell = Grid2Col1HeaderCell;
            this.Grid2Col1.HeaderText = string.Empty;
            // Setting Check after the handler is attached ticks the header checkbox from the
            // start.
            Grid2Col1HeaderCell.Check = true;

            this.SaveFile = new SaveFileDialog();
            this.SaveFile.Filter = "(*.txt)|*.txt|All files (*.*)|*.*";
            this.SaveFile.InitialDirectory = Application.StartupPath;
        }

        /// <summary>
        /// This writes the header checkbox state into SubIndex on every status row. Grid2Col1 binds
        /// to SubIndex with TrueValue "1" and FalseValue "0". EndEdit commits each row so the view
        /// picks up the change.
        /// </summary>
        private void Grid2Col1Header_OnCheckBoxClicked(bool Status)
        {
            // StatusDataView's filter does not use SubIndex, so its Count and order stay fixed
            // while this loop edits rows, even though the same edits move rows in or out of
            // MonitorDataView.
            for (int i = 0; i < this.StatusDataView.Count; ++i)
            {
                this.StatusDataView[i]["SubIndex"] = Status;
                this.StatusDataView[i].EndEdit();
            }
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            if (this.Driver.IsConnected)
            {
                // Each tick reads at most 5 monitor items, round robin over the view. TxIndex
                // wraps to 0 mid-batch. For example, with 12 rows the ticks read 0-4, then 5-9,
                // then 10, 11, 0, 1, 2.
                ushort[] indices = new ushort[Math.Min(this.MonitorDataView.Count, 5)];

                for (int i = 0; i < indices.Length; ++i)
                {
                    // The wrap test runs before every read, so a view that shrank since the last
                    // tick (rows unticked on the status tab) never leaves TxIndex past the end.
                    if (this.TxIndex >= MonitorDataView.Count) this.TxIndex = 0;
                    indices[i] = Convert.ToUInt16(MonitorDataView[this.TxIndex++]["Index"]);
                }

                // With no monitor rows the array is empty and is still passed on.
                Driver.ReadParam(indices);
            }
        }

        /// <summary>
        /// This and tabControl1_Selected apply the same rule, so hiding the panel or switching tabs
        /// both stop the polling.
        /// </summary>
        private void FormStatus_VisibleChanged(object sender, EventArgs e)
        {
            // Polling runs only while the monitor tab (index 0) is selected and the form is
            // visible.
            timer1.Enabled = tabControl1.SelectedIndex == 0 && this.Visible;
        }

        private void tabControl1_Selected(object sender, TabControlEventArgs e)
        {
            timer1.Enabled = tabControl1.SelectedIndex == 0 && this.Visible;

        }

        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // The grid is bound to the view, so grid row i and view row i refer to the same item
            // across the added range.
            for (int i = e.RowIndex; i < e.RowCount + e.RowIndex; i++)
            {
                int index = Convert.ToUInt16(MonitorDataView[i]["Index"]);
                string DescriptionIndex;

                // Indexes from 0xD20 to 0xEFF get a "Pn-" label in hex, so 0xD25 becomes "Pn-D25".
                // Any other index gets an empty row header.
                if (index >= 0xD20 && index < 0xE00) DescriptionIndex = "Pn-" + index.ToString("X");
                else if (index >= 0xE00 && index < 0xF00) DescriptionIndex = "Pn-" + index.ToString("X");
                else DescriptionIndex = "";

                dataGridView1.Rows[i].HeaderCell.Value = DescriptionIndex;

                dataGridView1.Rows[i].Visible = true;
            }
        }

        /// <summary>
        /// Same labelling as dataGridView1_RowsAdded, applied to the status grid and its view.
        /// </summary>
        private void dataGridView2_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            for (int i = e.RowIndex; i < e.RowCount + e.RowIndex; i++)
            {
                int index = Convert.ToUInt16(StatusDataView[i]["Index"]);
                string DescriptionIndex;

                if (index >= 0xD20 && index < 0xE00) DescriptionIndex = "Pn-" + index.ToString("X");
                else if (index >= 0xE00 && index < 0xF00) DescriptionIndex = "Pn-" + index.ToString("X");
                else DescriptionIndex = "";

                dataGridView2.Rows[i].HeaderCell.Value = DescriptionIndex;

                dataGridView2.Rows[i].Visible = true;
            }

        }

        //备份流程函数//
        private void BackUpProcess()
        {
            // Each timer2 tick runs one step. 1 sends the read request, 2 waits for progress, 3
            // writes the file, and 4 cleans up. 0 means idle, and btnBackup_Click only starts a
            // new backup while Process is 0.
            switch (this.Process)
            {
                // Idle, and any Process value outside 1 to 4, does nothing on the tick.
                case 0:
                default:
                    {
                        break;
                    }
                case 1:
                    {
                        // At this point the view holds only rows with State <> 0, so only items
                        // still pending are requested, and a repeat from step 2 asks only for
                        // those that remain.
                        ushort[] indices = new ushort[this.ReadWrite.Count];

                        for (int i = 0; i < indices.Length; ++i)
                        {
                            indices[i] = Convert.ToUInt16(this.ReadWrite[i]["Index"]);
                        }

                        this.Driver.ReadParam(indices);

                        this.Process++;
                        break;
                    }
                case 2:
                    {
                        // The view is filtered on State <> 0, so its Count falls as rows leave
                        // that filter. If no row has left since the last tick, Process-- goes back
                        // to step 1, which sends the read request again.
                        if (this.ReadWrite.Count == 0)
                        {
                            this.Process++;     //无参数，继续
                        }
                        else if (this.ReadWrite.Count == this.progressBar1.Maximum - this.progressBar1.Value - 10)
                        {
                            this.Process--;     //还没有新的参数被读取，返回等待
                        }

                        // The 10 extra slots reserved in btnBackup_Click stay unfilled until the
                        // file is written. For example, with 40 rows Maximum is 50. When 15 rows
                        // have left, Count is 25 and Value is 50 - 25 - 10 = 15.
                        this.progressBar1.Value = this.progressBar1.Maximum - this.ReadWrite.Count - 10;
                        break;
                    }
                case 3:
                    {
                        // Setting RowFilter here replaces the State <> 0 filter, so the tables
                        // below take every matching row, not only the pending ones.
                        this.ReadWrite.RowFilter = BackupVerInfoGroup;
                        // ToTable copies just three columns. Version is computed from Value and
                        // Unit, which are then dropped, so the file shows DescriptionDisplay and
                        // Version.
                        DataTable VerInfo = this.ReadWrite.ToTable("VerInfo", false, new string[] { "DescriptionDisplay", "Value", "Unit" });
                        VerInfo.Columns.Add("Version", typeof(String));
                        for (int i = 0; i < VerInfo.Rows.Count; i++)
                        {
                            // A value of 0 or less is written as "N/A". Otherwise Unit is used as
                            // a numeric format string, except "--", which gives plain decimal. For
                            // example, a Unit of "X4" with 300 gives "012C".
                            int ver = Convert.ToInt32(VerInfo.Rows[i]["Value"]);
                            if (ver > 0)
                            {
                                string HexFormat = VerInfo.Rows[i]["Unit"].ToString();
                                VerInfo.Rows[i]["Version"] = HexFormat == "--" ? ver.ToString() : ver.ToString(HexFormat);
                            }
                            else VerInfo.Rows[i]["Version"] = "N/A";
                        }
                        VerInfo.Columns.Remove("Value");
                        VerInfo.Columns.Remove("Unit");

                        this.ReadWrite.RowFilter = BackupStatusGroup;
                        // The columns are renamed so that the header line written below reads
                        // Index and Description.
                        DataTable Status = this.ReadWrite.ToTable("Status", false, new string[] { "IndexDescription", "DescriptionDisplay", "Value", "Unit" });
                        Status.Columns["IndexDescription"].ColumnName = "Index";
                        Status.Columns["DescriptionDisplay"].ColumnName = "Description";

                        // The first write overwrites the file and has no header. The second
                        // appends two blank lines, a header and a dash rule. This order keeps the
                        // version block at the top.
                        WriteTable2Txt(VerInfo, this.SaveFile.FileName, false, false);
                        WriteTable2Txt(Status, this.SaveFile.FileName, true, true);

                        // This fills the 10 reserved slots once both tables are on disk.
                        this.progressBar1.Value = this.progressBar1.Maximum;
                        this.Process++;
                        break;
                    }
                case 4:
                    {
                        // The grid is refreshed only when a progress bar was shown, which happens
                        // only after a connected read.
                        if (this.progressBar1.Visible) this.dataGridView1.Refresh();
                        // Steps 1 to 3 can run again only after this reset returns Process to 0.
                        this.progressBar1.Visible = false;
                        this.timer2.Stop();
                        this.Process = 0;
                        break;
                    }
            }
        }

        private void btnBackup_Click(object sender, EventArgs e)
        {
            // This ignores the click while a backup is still running.
            if (this.Process > 0) return;

            // Cancelling the dialog leaves Process at 0 and starts nothing.
            if (this.SaveFile.ShowDialog() == DialogResult.OK)
            {
                // The next dialog opens in the folder the user last chose.
                this.SaveFile.InitialDirectory = Path.GetDirectoryName(this.SaveFile.FileName);

                if (this.Driver.IsConnected)
                {
                    // Only rows with State <> 0 are read. The shrinking Count of this view drives
                    // step 2.
                    this.ReadWrite.RowFilter = "(Parent.Name in ('Pn-D', 'Pn-E') OR Index in (53, 2304, 2336, 1796, 1798)) AND State <> 0";

                    if (this.ReadWrite.Count > 0)
                    {
                        // For example, 40 pending rows give a Maximum of 50. Step 2 moves Value
                        // toward 40 and step 3 sets it to 50.
                        this.progressBar1.Maximum = this.ReadWrite.Count + 10;
                        this.progressBar1.Visible = true;
                    }
                }

                this.Flag = PROCESS.BACKUP;
                // timer2 ticks on the UI thread, so its first tick cannot run before Process is
                // set on the next line.
                this.timer2.Start();
                // When the drive is not connected, or nothing is pending, the backup skips the
                // read and writes the file straight from the current table values.
                this.Process = this.Driver.IsConnected && this.ReadWrite.Count > 0 ? 1 : 3;
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            // Flag is only ever set to BACKUP here. Any other value stops timer2 and resets
            // Process so a stray tick ends the run.
            switch (this.Flag)
            {
                case PROCESS.BACKUP: BackUpProcess(); break;
                default:
                    {
                        this.timer2.Stop();
                        this.Process = 0;
                        break;
                    }
            }
        }

        /// <summary>
        /// 按 gb2312 字节宽度右填充字符串，使全角字符也能对齐
        /// </summary>
        private static string PadRightEx(string str, int totalLength, char c)
        {
            // Padding counts gb2312 bytes, so a two-byte character uses two columns. For example,
            // a two-character Chinese string is 4 bytes, and with totalLength 7 it gets 3 pad
            // characters. PadRight throws on a negative count, but WriteTable2Txt always passes at
            // least the byte count plus 3.
            return str + string.Empty.PadRight(totalLength - Encoding.GetEncoding("gb2312").GetByteCount(str), c);
        }

        /// <summary>
        /// DataTable 导出为自定义 txt 文件
        /// </summary>
        /// <param name="dt">指定的 DataTable</param>
        /// <param name="outputFilePath">输出文件名</param>
        /// <param name="usingColumnName">是否输出列标</param>
        /// <param name="Append">是否继续添加新表格</param>
        private static void WriteTable2Txt(DataTable dt, string outputFilePath, bool usingColumnName, bool Append)
        {
            // Column widths are measured in gb2312 bytes over the header and all non-null cells.
            // Each column then gets PadAdjus = 3 extra spaces.
            int[] MaxLen = new int[dt.Columns.Count];
            int TotalLen = 0;
            int PadAdjus = 3;

            //计算表的最大列宽
            for (int i = 0; i < dt.Columns.Count; ++i)
            {
                // The header name seeds the width, so a column is never narrower than its title
                // even when every cell is null or shorter.
                MaxLen[i] = Encoding.GetEncoding("gb2312").GetByteCount(dt.Columns[i].ColumnName);

                foreach (DataRow dr in dt.Rows)
                {
                    if (!dr.IsNull(i))
                    {
                        int len = Encoding.GetEncoding("gb2312").GetByteCount(dr[i].ToString());
                        if (len > MaxLen[i]) MaxLen[i] = len;
                    }
                }

                TotalLen += MaxLen[i];  //计算总宽度
            }

            // With Append false the file is created or truncated, and with true the new table
            // follows the existing text.
            using (StreamWriter Writer = new StreamWriter(outputFilePath, Append))
            {
                if (Append)
                {
                    Writer.WriteLine();
                    Writer.WriteLine();
                }

                if (usingColumnName)
                {
                    for (int i = 0; i < dt.Columns.Count; ++i)
                    {
                        Writer.Write(PadRightEx(dt.Columns[i].ColumnName, MaxLen[i] + PadAdjus, ' '));
                    }

                    Writer.WriteLine();
                    // The dash rule spans the sum of the column widths plus 3 per column. For
                    // example, widths of 10 and 6 give 16 + 2 × 3 = 22 dashes.
                    Writer.WriteLine(string.Empty.PadRight(TotalLen + dt.Columns.Count * PadAdjus, '-'));
                }

                foreach (DataRow dr in dt.Rows)
                {
                    for (int i = 0; i < dt.Columns.Count; ++i)
                    {
                        // A null cell is written as blanks of the full column width, so later
                        // columns stay aligned.
                        if (!dr.IsNull(i))
                        {
                            Writer.Write(PadRightEx(dr[i].ToString(), MaxLen[i] + PadAdjus, ' '));
                        }
                        else Writer.Write(new string(' ', MaxLen[i] + PadAdjus));
                    }

                    // One line per row, with every cell including the last followed by padding.
                    Writer.WriteLine();
                }

                Writer.Close();
            }
        }


        /// <summary>
        /// The Open button is disabled while this panel is active, because the only file action
        /// here is the backup.
        /// </summary>
        private void FormStatus_Enter(object sender, EventArgs e)
        {
            // The shared Save button triggers the backup only while this form has focus. Leave
            // removes the handler so a second subscription is not added on re-entry.
            this.GUIRes.FileBtn_Save.Click += new EventHandler(btnBackup_Click);
            this.GUIRes.FileBtn_Open.Enabled = false;
            this.GUIRes.FileToolStrip.Enabled = true;
        }

        /// <summary>
        /// This undoes Enter exactly. The -= finds the handler by target and method, so it removes
        /// the one that Enter added.
        /// </summary>
        private void FormStatus_Leave(object sender, EventArgs e)
        {
            this.GUIRes.FileBtn_Save.Click -= new EventHandler(btnBackup_Click);
            this.GUIRes.FileToolStrip.Enabled = false;
            this.GUIRes.FileBtn_Open.Enabled = true;
        }

        private void UserAuthority_Changed(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The designer container owns timer1 and timer2, so disposing it stops both timers.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormStatus));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Grid1Col1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Grid1Col2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Grid1Col3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Grid1Col4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.dataGridView2 = new System.Windows.Forms.DataGridView();
            this.Grid2Col1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Grid2Col2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewCheckBoxColumn1 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.dataGridViewTextBoxColumn5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);

            resources.ApplyResources(this.tabControl1, "tabControl1");

            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // tabPage1
            //
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.dataGridView1);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Grid1Col1,
            this.Grid1Col2,
            this.Grid1Col3,
            this.Grid1Col4});
            resources.ApplyResources(this.dataGridView1, "dataGridView1");
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView1.RowTemplate.Height = 24;
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            // 
            // Grid1Col1
            // 
            this.Grid1Col1.DataPropertyName = "DescriptionDisplay";
            this.Grid1Col1.FillWeight = 300F;
            resources.ApplyResources(this.Grid1Col1, "Grid1Col1");
            this.Grid1Col1.Name = "Grid1Col1";
            this.Grid1Col1.ReadOnly = true;
            this.Grid1Col1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Grid1Col2
            // 
            this.Grid1Col2.DataPropertyName = "Value";
            this.Grid1Col2.FillWeight = 80F;
            resources.ApplyResources(this.Grid1Col2, "Grid1Col2");
            this.Grid1Col2.Name = "Grid1Col2";
            this.Grid1Col2.ReadOnly = true;
            this.Grid1Col2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Grid1Col3
            // 
            this.Grid1Col3.DataPropertyName = "Unit";
            this.Grid1Col3.FillWeight = 80F;
            resources.ApplyResources(this.Grid1Col3, "Grid1Col3");
            this.Grid1Col3.Name = "Grid1Col3";
            this.Grid1Col3.ReadOnly = true;
            this.Grid1Col3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Grid1Col4
            // 
            this.Grid1Col4.DataPropertyName = "State";
            resources.ApplyResources(this.Grid1Col4, "Grid1Col4");
            this.Grid1Col4.Name = "Grid1Col4";
            this.Grid1Col4.ReadOnly = true;
            this.Grid1Col4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // tabPage2
            //
            this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage2.Controls.Add(this.dataGridView2);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.AllowUserToOrderColumns = true;
            this.dataGridView2.AllowUserToResizeRows = false;
            this.dataGridView2.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView2.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.dataGridView2.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Grid2Col1,
            this.Grid2Col2});
            resources.ApplyResources(this.dataGridView2, "dataGridView2");
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dataGridView2.RowTemplate.Height = 24;
            this.dataGridView2.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView2_RowsAdded);
            // 
            // Grid2Col1
            // 
            this.Grid2Col1.DataPropertyName = "SubIndex";
            this.Grid2Col1.FalseValue = "0";
            this.Grid2Col1.FillWeight = 40F;
            resources.ApplyResources(this.Grid2Col1, "Grid2Col1");
            this.Grid2Col1.Name = "Grid2Col1";
            this.Grid2Col1.TrueValue = "1";
            // 
            // Grid2Col2
            // 
            this.Grid2Col2.DataPropertyName = "DescriptionDisplay";
            this.Grid2Col2.FillWeight = 500F;
            resources.ApplyResources(this.Grid2Col2, "Grid2Col2");
            this.Grid2Col2.Name = "Grid2Col2";
            this.Grid2Col2.ReadOnly = true;
            this.Grid2Col2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Description";
            this.dataGridViewTextBoxColumn1.FillWeight = 300F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn1, "dataGridViewTextBoxColumn1");
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn2
            // 
            this.dataGridViewTextBoxColumn2.DataPropertyName = "Value";
            this.dataGridViewTextBoxColumn2.FillWeight = 80F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn2, "dataGridViewTextBoxColumn2");
            this.dataGridViewTextBoxColumn2.Name = "dataGridViewTextBoxColumn2";
            this.dataGridViewTextBoxColumn2.ReadOnly = true;
            this.dataGridViewTextBoxColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "Unit";
            this.dataGridViewTextBoxColumn3.FillWeight = 80F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn3, "dataGridViewTextBoxColumn3");
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.DataPropertyName = "Description";
            this.dataGridViewTextBoxColumn4.FillWeight = 500F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn4, "dataGridViewTextBoxColumn4");
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn4.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // dataGridViewCheckBoxColumn1
            // 
            this.dataGridViewCheckBoxColumn1.DataPropertyName = "Status";
            this.dataGridViewCheckBoxColumn1.DividerWidth = 200;
            this.dataGridViewCheckBoxColumn1.FalseValue = "0";
            this.dataGridViewCheckBoxColumn1.FillWeight = 40F;
            resources.ApplyResources(this.dataGridViewCheckBoxColumn1, "dataGridViewCheckBoxColumn1");
            this.dataGridViewCheckBoxColumn1.Name = "dataGridViewCheckBoxColumn1";
            this.dataGridViewCheckBoxColumn1.ReadOnly = true;
            this.dataGridViewCheckBoxColumn1.TrueValue = "1";
            // 
            // dataGridViewTextBoxColumn5
            // 
            this.dataGridViewTextBoxColumn5.DataPropertyName = "ItemDescription";
            this.dataGridViewTextBoxColumn5.FillWeight = 500F;
            resources.ApplyResources(this.dataGridViewTextBoxColumn5, "dataGridViewTextBoxColumn5");
            this.dataGridViewTextBoxColumn5.Name = "dataGridViewTextBoxColumn5";
            this.dataGridViewTextBoxColumn5.ReadOnly = true;
            this.dataGridViewTextBoxColumn5.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // FormStatus
            //            
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tabControl1);            
            this.HideOnClose = true;
            this.Name = "FormStatus";
            this.Enter += new System.EventHandler(this.FormStatus_Enter);
            this.VisibleChanged += new System.EventHandler(this.FormStatus_VisibleChanged);
            this.Leave += new System.EventHandler(this.FormStatus_Leave);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.tabPage2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridView dataGridView2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        /// <summary>
        /// timer1 drives the round-robin monitor reads in timer1_Tick and runs only while the
        /// monitor tab is visible.
        /// </summary>
        private System.Windows.Forms.Timer timer1;

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.DataGridViewTextBoxColumn Grid1Col1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Grid1Col2;
        private System.Windows.Forms.DataGridViewTextBoxColumn Grid1Col3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Grid1Col4;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Grid2Col1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Grid2Col2;
        /// <summary>
        /// timer2 steps BackUpProcess and runs from btnBackup_Click until step 4 stops it.
        /// </summary>
        private System.Windows.Forms.Timer timer2;

    }
}
