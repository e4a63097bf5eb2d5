/*
 * Hosts a dockable oscilloscope window where the user picks drive parameters for four channels and
 * sets a sampling period. It runs or stops capture, zooms, saves, loads and prints traces, and
 * opens FFT, Bode and sine-error compensation views. The constructor wires everything in a fixed
 * order: controls, toolbar buttons, file dialogs, a ScopeController filled from the drive's
 * parameter table, channel panels fed from that controller, and change handlers on the
 * controller's parameter rows. Capture state lives in the drive's scope enable parameter: its
 * change notifications switch the Run/Stop button, and a timer redraws in real time only while it
 * is set. Channel configuration is restored from application settings before the controller
 * initializes and copied back on dispose. File, print and zoom toolbar buttons are connected on
 * Enter and disconnected on Leave.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using WeifenLuo.WinFormsUI.Docking;
using ZedGraph;

using ExtCtrl.Data;
using ExtCtrl.Component;
using ScopeLib;
using OpenGuide.Properties;

namespace OpenGuide
{
    /// <summary>
    /// Derives from the docking library's DockContent so it can be shown in a DockPanel;
    /// HideOnClose is set in InitializeComponent, so closing the window hides it instead of
    /// disposing it.
    /// </summary>
    public class FormScope : DockContent
    {
        #region Designer Members
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TextBox textBoxPeriod;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.ImageList imageListRun;
        private System.Windows.Forms.CheckBox checkBoxICoord;
        private System.Windows.Forms.NumericUpDown numericUpDownDT;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.CheckBox checkBoxShowGrid;
        private System.Windows.Forms.NumericUpDown numericUpDownDP;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBoxCursorTime;
        private System.Windows.Forms.CheckBox checkBoxZoomY;
        private System.Windows.Forms.CheckBox checkBoxZoomX;
        /// <summary>
        /// Plot surface for the four channels; its ChannelSource is replaced by the controller's
        /// ChSource in InitializeScopeUIComponent, and the tab page 2 controls are bound to its
        /// properties.
        /// </summary>
        private ScopeLib.ScopeScreen Screen1;
        private ScopeLib.ScopeChPanel scopeChPanel4;
        private ScopeLib.ScopeChPanel scopeChPanel3;
        private ScopeLib.ScopeChPanel scopeChPanel2;
        private ScopeLib.ScopeChPanel scopeChPanel1;
        private System.Windows.Forms.GroupBox groupBox1;
        private ScopeLib.ScopeYAxesRange scopeYAxesRange1;
        private ScopeLib.ScopeStopCondition scopeStopCondition1;
        /// <summary>
        /// Receives the four channel panels as RefChannelPanel in InitializeScopeUIComponent.
        /// </summary>
        private ScopeLib.ScopeFavoriteConfiguration scopeChConfiguration1;
        #endregion

        // Class Member
        private GUIResource GUIRes;
        /// <summary>
        /// Holds the drive-side scope parameter rows (channel enable, data type and index lists,
        /// enable, watchdog, divide, PWM frequency, version, DSP period) and exposes ChSource; it
        /// is built in InitializeScopeContoller before any control reads from it.
        /// </summary>
        private ScopeController ScopeCtrl;
        /// <summary>
        /// The four channel panels in channel order, so ChPanel[i] has ChannelID i as set in
        /// InitializeComponent.
        /// </summary>
        private ScopeChPanel[] ChPanel;
        /// <summary>
        /// Assigned near the end of the constructor; the constructor's own initializers take the
        /// drive resources as a parameter instead, and the Bode and sine-error handlers read this
        /// field.
        /// </summary>
        private DrvResource drvRes;

        #region Online Help Members
        /// <summary>
        /// The FFT and Bode windows are created on first use and reused; the sine-error window is
        /// instead replaced on every click.
        /// </summary>
        FormScopeFFT FormFFT = null;
        FormScopeBode FormBode = null;
        FormScopeSinErr FormSinErr = null;
        // The compensation window's start and stop are sent at most this many times.
        const int ScopeSwitchTries = 10;
        #endregion

        // Dispose Variable
        protected override void Dispose(bool disposing)
        {
            // Runs before the disposing check, so the channel configuration is copied out whatever
            // the disposing flag is, while ScopeCtrl's rows are still reachable.
            BackupSetting();
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both dialogs live as long as the form; after each OK the folder of the chosen file
        /// becomes their next InitialDirectory.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog SaveFile = new System.Windows.Forms.SaveFileDialog();
        private System.Windows.Forms.OpenFileDialog OpenFile = new System.Windows.Forms.OpenFileDialog();
        /// <summary>
        /// Lays out a split with the plot on one side and a settings tab control on the other, with
        /// the four channel panels and the read-only cursor-time box in the lower pane; it also
        /// hooks mouse move, period key press, timer tick and the Load, Enter and Leave events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScope));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.Screen1 = new ScopeLib.ScopeScreen();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.scopeChConfiguration1 = new ScopeLib.ScopeFavoriteConfiguration();
            this.scopeStopCondition1 = new ScopeLib.ScopeStopCondition();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxPeriod = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.scopeYAxesRange1 = new ScopeLib.ScopeYAxesRange();
            this.checkBoxZoomY = new System.Windows.Forms.CheckBox();
            this.checkBoxZoomX = new System.Windows.Forms.CheckBox();
            this.numericUpDownDP = new System.Windows.Forms.NumericUpDown();
            this.label11 = new System.Windows.Forms.Label();
            this.numericUpDownDT = new System.Windows.Forms.NumericUpDown();
            this.label10 = new System.Windows.Forms.Label();
            this.checkBoxShowGrid = new System.Windows.Forms.CheckBox();
            this.checkBoxICoord = new System.Windows.Forms.CheckBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.scopeChPanel4 = new ScopeLib.ScopeChPanel();
            this.scopeChPanel3 = new ScopeLib.ScopeChPanel();
            this.scopeChPanel2 = new ScopeLib.ScopeChPanel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.textBoxCursorTime = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.scopeChPanel1 = new ScopeLib.ScopeChPanel();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.imageListRun = new System.Windows.Forms.ImageList(this.components);
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDP)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDT)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.Screen1);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.tabControl1);
            // 
            // Screen1
            // 
            this.Screen1.ChannelSource = null;
            this.Screen1.DisplayPoints = 10000;
            this.Screen1.DisplayTime = 10000F;
            resources.ApplyResources(this.Screen1, "Screen1");
            this.Screen1.IsAutoScrollRange = true;
            this.Screen1.IsIndividualCoordinate = false;
            this.Screen1.IsScrollY2 = true;
            this.Screen1.IsShowHScrollBar = true;
            this.Screen1.IsShowMajorGrid = true;
            this.Screen1.IsShowVScrollBar = true;
            this.Screen1.Name = "Screen1";
            this.Screen1.ScrollGrace = 0;
            this.Screen1.ScrollMaxX = 0;
            this.Screen1.ScrollMaxY = 0;
            this.Screen1.ScrollMaxY2 = 0;
            this.Screen1.ScrollMinX = 0;
            this.Screen1.ScrollMinY = 0;
            this.Screen1.ScrollMinY2 = 0;
            this.Screen1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Screen1_MouseMove);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            resources.ApplyResources(this.tabControl1, "tabControl1");
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage1.Controls.Add(this.scopeChConfiguration1);
            this.tabPage1.Controls.Add(this.scopeStopCondition1);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.textBoxPeriod);
            resources.ApplyResources(this.tabPage1, "tabPage1");
            this.tabPage1.Name = "tabPage1";
            // 
            // scopeChConfiguration1
            // 
            resources.ApplyResources(this.scopeChConfiguration1, "scopeChConfiguration1");
            this.scopeChConfiguration1.Name = "scopeChConfiguration1";
            this.scopeChConfiguration1.RefChannelPanel = null;
            // 
            // scopeStopCondition1
            // 
            resources.ApplyResources(this.scopeStopCondition1, "scopeStopCondition1");
            this.scopeStopCondition1.ChannelSource = null;
            this.scopeStopCondition1.Name = "scopeStopCondition1";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // textBoxPeriod
            // 
            resources.ApplyResources(this.textBoxPeriod, "textBoxPeriod");
            this.textBoxPeriod.Name = "textBoxPeriod";
            this.textBoxPeriod.ShortcutsEnabled = false;
            this.textBoxPeriod.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxPeriod_KeyPress);
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.SystemColors.Control;
            this.tabPage2.Controls.Add(this.groupBox1);
            this.tabPage2.Controls.Add(this.checkBoxZoomY);
            this.tabPage2.Controls.Add(this.checkBoxZoomX);
            this.tabPage2.Controls.Add(this.numericUpDownDP);
            this.tabPage2.Controls.Add(this.label11);
            this.tabPage2.Controls.Add(this.numericUpDownDT);
            this.tabPage2.Controls.Add(this.label10);
            this.tabPage2.Controls.Add(this.checkBoxShowGrid);
            this.tabPage2.Controls.Add(this.checkBoxICoord);
            resources.ApplyResources(this.tabPage2, "tabPage2");
            this.tabPage2.Name = "tabPage2";
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.scopeYAxesRange1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // scopeYAxesRange1
            // 
            this.scopeYAxesRange1.ChannelNum = 4;
            resources.ApplyResources(this.scopeYAxesRange1, "scopeYAxesRange1");
            this.scopeYAxesRange1.Name = "scopeYAxesRange1";
            this.scopeYAxesRange1.ScopeScreen = null;
            // 
            // checkBoxZoomY
            // 
            resources.ApplyResources(this.checkBoxZoomY, "checkBoxZoomY");
            this.checkBoxZoomY.Name = "checkBoxZoomY";
            this.checkBoxZoomY.UseVisualStyleBackColor = true;
            // 
            // checkBoxZoomX
            // 
            resources.ApplyResources(this.checkBoxZoomX, "checkBoxZoomX");
            this.checkBoxZoomX.Name = "checkBoxZoomX";
            this.checkBoxZoomX.UseVisualStyleBackColor = true;
            // 
            // numericUpDownDP
            // 
            this.numericUpDownDP.Increment = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            resources.ApplyResources(this.numericUpDownDP, "numericUpDownDP");
            this.numericUpDownDP.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownDP.Minimum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numericUpDownDP.Name = "numericUpDownDP";
            this.numericUpDownDP.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // numericUpDownDT
            // 
            this.numericUpDownDT.Increment = new decimal(new int[] {
            100,
            0,
            0,
            0});
            resources.ApplyResources(this.numericUpDownDT, "numericUpDownDT");
            this.numericUpDownDT.Maximum = new decimal(new int[] {
            100000,
            0,
            0,
            0});
            this.numericUpDownDT.Minimum = new decimal(new int[] {
            100,
            0,
            0,
            0});
            this.numericUpDownDT.Name = "numericUpDownDT";
            this.numericUpDownDT.Value = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // checkBoxShowGrid
            // 
            resources.ApplyResources(this.checkBoxShowGrid, "checkBoxShowGrid");
            this.checkBoxShowGrid.Name = "checkBoxShowGrid";
            this.checkBoxShowGrid.UseVisualStyleBackColor = true;
            // 
            // checkBoxICoord
            // 
            resources.ApplyResources(this.checkBoxICoord, "checkBoxICoord");
            this.checkBoxICoord.Name = "checkBoxICoord";
            this.checkBoxICoord.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel4, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel1, 0, 0);
            this.tableLayoutPanel1.MaximumSize = new System.Drawing.Size(1200, 0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(600, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // scopeChPanel4
            // 
            this.scopeChPanel4.ChannelDataType = null;
            this.scopeChPanel4.ChannelEnable = null;
            this.scopeChPanel4.ChannelID = 3;
            this.scopeChPanel4.ChannelIndex = null;
            this.scopeChPanel4.IsShowLostNum = true;
            this.scopeChPanel4.MappingParam = null;
            resources.ApplyResources(this.scopeChPanel4, "scopeChPanel4");
            this.scopeChPanel4.Name = "scopeChPanel4";
            this.scopeChPanel4.ScopeScreen = null;
            // 
            // scopeChPanel3
            // 
            this.scopeChPanel3.ChannelDataType = null;
            this.scopeChPanel3.ChannelEnable = null;
            this.scopeChPanel3.ChannelID = 2;
            this.scopeChPanel3.ChannelIndex = null;
            this.scopeChPanel3.IsShowLostNum = true;
            this.scopeChPanel3.MappingParam = null;
            resources.ApplyResources(this.scopeChPanel3, "scopeChPanel3");
            this.scopeChPanel3.Name = "scopeChPanel3";
            this.scopeChPanel3.ScopeScreen = null;
            // 
            // scopeChPanel2
            // 
            this.scopeChPanel2.ChannelDataType = null;
            this.scopeChPanel2.ChannelEnable = null;
            this.scopeChPanel2.ChannelID = 1;
            this.scopeChPanel2.ChannelIndex = null;
            this.scopeChPanel2.IsShowLostNum = true;
            this.scopeChPanel2.MappingParam = null;
            resources.ApplyResources(this.scopeChPanel2, "scopeChPanel2");
            this.scopeChPanel2.Name = "scopeChPanel2";
            this.scopeChPanel2.ScopeScreen = null;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.textBoxCursorTime);
            this.groupBox4.Controls.Add(this.label12);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // textBoxCursorTime
            // 
            resources.ApplyResources(this.textBoxCursorTime, "textBoxCursorTime");
            this.textBoxCursorTime.Name = "textBoxCursorTime";
            this.textBoxCursorTime.ReadOnly = true;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // scopeChPanel1
            // 
            this.scopeChPanel1.ChannelDataType = null;
            this.scopeChPanel1.ChannelEnable = null;
            this.scopeChPanel1.ChannelID = 0;
            this.scopeChPanel1.ChannelIndex = null;
            this.scopeChPanel1.IsShowLostNum = true;
            this.scopeChPanel1.MappingParam = null;
            resources.ApplyResources(this.scopeChPanel1, "scopeChPanel1");
            this.scopeChPanel1.Name = "scopeChPanel1";
            this.scopeChPanel1.ScopeScreen = null;
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // imageListRun
            // 
            this.imageListRun.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListRun.ImageStream")));
            this.imageListRun.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListRun.Images.SetKeyName(0, "Play.png");
            this.imageListRun.Images.SetKeyName(1, "Stop.png");
            // 
            // FormScope
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.HideOnClose = true;
            this.Name = "FormScope";
            this.Load += new System.EventHandler(this.FormScope_Load);
            this.Enter += new System.EventHandler(this.FormScope_Enter);
            this.Leave += new System.EventHandler(this.FormScope_Leave);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDP)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDT)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);

        }

        #region Constructor
        /// <summary>
        /// The order of these calls matters. The controller's parameter lists must be filled before
        /// InitializeScopeUIComponent copies them into each panel and before InitializeScopeEvent
        /// attaches handlers to every ChEnable row.
        /// </summary>
        public FormScope(DrvResource drvRes, GUIResource guiRes)
        {
            InitializeComponent();
            InitializeGUIResource(guiRes);
            InitializeFileDialog();
            InitializeScopeContoller(drvRes);
            InitializeScopeUIComponent();
            InitializeScopeEvent();
            // Authority changes make each channel panel call ReloadItem, and UI-culture changes
            // make each call RefreshList.
            drvRes.UserAuthority_Changed += new EventHandler(UserAuthority_Changed);
            ExtCtrl.Data.LanguageRes.CurrentCultureUIChanged += new EventHandler(CultureUIChangedEvent);
            // Each binding reads the screen's current property when it is added, so the controls
            // start with the values Screen1 received in InitializeComponent.
            this.BindingSource();
            this.drvRes = drvRes;
            // Turning off the cross-thread check lets events raised off the UI thread update
            // controls without an exception.
            CheckForIllegalCrossThreadCalls = false;
        }
        #endregion

        #region Initialzie
        /// <summary>
        /// Two-way bindings between the tab page 2 controls and ScopeScreen properties;
        /// OnPropertyChanged pushes each edit to the screen at once. The numeric boxes limit
        /// DisplayTime to 100 through 100000 in steps of 100, and DisplayPoints to 1000 through
        /// 100000 in steps of 1000.
        /// </summary>
        private void BindingSource()
        {
            this.checkBoxICoord.DataBindings.Add("Checked", this.Screen1, "IsIndividualCoordinate", false, DataSourceUpdateMode.OnPropertyChanged);
            this.checkBoxShowGrid.DataBindings.Add("Checked", this.Screen1, "IsShowMajorGrid", false, DataSourceUpdateMode.OnPropertyChanged);
            this.checkBoxZoomX.DataBindings.Add("Checked", this.Screen1, "IsEnableHZoom", false, DataSourceUpdateMode.OnPropertyChanged);
            this.checkBoxZoomY.DataBindings.Add("Checked", this.Screen1, "IsEnableVZoom", false, DataSourceUpdateMode.OnPropertyChanged);
            this.numericUpDownDT.DataBindings.Add("Value", this.Screen1, "DisplayTime", false, DataSourceUpdateMode.OnPropertyChanged);
            this.numericUpDownDP.DataBindings.Add("Value", this.Screen1, "DisplayPoints", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Open accepts only CSV but allows several files, one per channel. The Save filter order
        /// fixes FilterIndex 1 to 5 as CSV, PNG, EMF, JPG, BMP, which saveToolStripButton_Click
        /// depends on.
        /// </summary>
        private void InitializeFileDialog()
        {
            OpenFile.Filter = "Text Files(*.csv)|*.csv";
            SaveFile.Filter = "Text Files(*.csv)|*.csv|Png Format(*.png)|*.png|Emf Format(*.emf)|*.emf|Jpg Format(*.jpg)|*.jpg|Bmp Format(*.bmp)|*.bmp";
            OpenFile.InitialDirectory = Application.StartupPath;
            SaveFile.InitialDirectory = Application.StartupPath;
            OpenFile.SupportMultiDottedExtensions = true;
            OpenFile.Multiselect = true;
        }
        /// <summary>
        /// The Run/Stop, FFT, Bode and sine-error buttons stay connected for the form's whole
        /// lifetime, unlike the file and zoom buttons that follow focus.
        /// </summary>
        private void InitializeGUIResource(GUIResource gui)
        {
            this.GUIRes = gui;

            GUIRes.ScopeBtn_Switch.Click += new EventHandler(toolStripButtonSwitch_Click);
            this.GUIRes.ScopeBtn_FFT.Click += new EventHandler(toolStripFFT_Click);
            this.GUIRes.ScopeBtn_Bode.Click += new EventHandler(toolStripBode_Click);
            this.GUIRes.ScopeBtn_SinErr.Click += new EventHandler(toolStripSinErr_Click);
        }
        /// <summary>
        /// Builds the controller and fills its three channel parameter lists from the Pn-C group,
        /// then attaches the fixed parameters it needs.
        /// </summary>
        private void InitializeScopeContoller(DrvResource drv)
        {
            this.ScopeCtrl = new ScopeController(drv.Servo);
            // Only Pn-D and Pn-E parameters with Index above 3359 that are not invisible are
            // offered as channel sources, sorted by Index; RecoverSetting uses row 0 of this view
            // as the default channel index, so the view must not be empty when no settings were
            // saved.
            this.ScopeCtrl.StatusDataView = new DataView(drv.ParamTable, "Parent.Name in ('Pn-D', 'Pn-E') AND Index > 3359 AND Permission <> 'Invisible'", "Index", DataViewRowState.CurrentRows);
            // Pn-C rows sorted by Name, which is the key DataView.Find searches, so names such as
            // "10" can be looked up as strings.
            DataView dataView = new DataView(drv.ParamTable, "Parent.Name='Pn-C'", "Name", DataViewRowState.CurrentRows);
            int index = 10, rowIndex = 0;
            // Find returns the row index in the Name-sorted view; the loop stops on -1 (name
            // absent) and also on 0, so a match in the first row ends the scan. Consecutive names
            // from 10 upward are collected until the first gap, so the list length equals the
            // number of channel enable parameters found.
            while ((rowIndex = dataView.Find(index.ToString())) > 0)
            {
                // The row's Index column is the key into ParamDict, and the resulting row view is
                // added to the controller's list, so the controller and panels then edit the same
                // row.
                UInt16 paramIndex = Convert.ToUInt16(dataView[rowIndex]["Index"]);
                this.ScopeCtrl.ChEnable.Add(drv.ParamDict[paramIndex]);
                index++;
            }
            // Same scan for names 20, 21, ... into the data type list; the three lists are filled
            // independently, so their lengths can differ if the parameter table has gaps.
            index = 20; rowIndex = 0;
            while ((rowIndex = dataView.Find(index.ToString())) > 0)
            {
                UInt16 paramIndex = Convert.ToUInt16(dataView[rowIndex]["Index"]);
                this.ScopeCtrl.ChDataType.Add(drv.ParamDict[paramIndex]);
                index++;
            }
            // Names 30, 31 and upward fill ChIndex, whose Value holds a status parameter's Index,
            // as RecoverSetting's default from StatusDataView shows.
            index = 30; rowIndex = 0;
            while ((rowIndex = dataView.Find(index.ToString())) > 0)
            {
                UInt16 paramIndex = Convert.ToUInt16(dataView[rowIndex]["Index"]);
                this.ScopeCtrl.ChIndex.Add(drv.ParamDict[paramIndex]);
                index++;
            }
            // Enable, WatchDog, PWMFreq, DSPDataPeriod and DrvVer receive change handlers in
            // InitializeScopeEvent.
            this.ScopeCtrl.PWMFreq = drv.ParamDict[ParamIdx.PWMFreq];
            this.ScopeCtrl.Divide = drv.ParamDict[ParamIdx.SC_Divide];
            this.ScopeCtrl.Enable = drv.ParamDict[ParamIdx.SC_Enable];
            this.ScopeCtrl.WatchDog = drv.ParamDict[ParamIdx.SC_WatchDog];
            this.ScopeCtrl.DrvVer = drv.ParamDict[ParamIdx.DrvVer];
            this.ScopeCtrl.DSPDataPeriod = drv.ParamDict[ParamIdx.DSPDataPeriod];
            // Saved settings are written into the channel parameters before the controller
            // initializes, so the controller starts from the restored channel configuration.
            this.RecoverSetting();
            this.ScopeCtrl.Initialize();
        }
        /// <summary>
        /// The screen and stop-condition control share one ChSource. Each panel gets fresh arrays
        /// holding the same row views as the controller's lists, so values edited through a panel
        /// land in the controller's rows.
        /// </summary>
        private void InitializeScopeUIComponent()
        {
            this.Screen1.ChannelSource = this.ScopeCtrl.ChSource;
            this.scopeStopCondition1.ChannelSource = this.ScopeCtrl.ChSource;
            this.ChPanel = new ScopeChPanel[] { this.scopeChPanel1, this.scopeChPanel2, this.scopeChPanel3, this.scopeChPanel4 };
            for (int i = 0; i < this.ChPanel.Length; i++)
            {
                this.ChPanel[i].ScopeScreen = this.Screen1;
                this.ChPanel[i].MappingParam = this.ScopeCtrl.StatusDataView;
                this.ChPanel[i].ChannelEnable = this.ScopeCtrl.ChEnable.ToArray();
                this.ChPanel[i].ChannelIndex = this.ScopeCtrl.ChIndex.ToArray();
                this.ChPanel[i].ChannelDataType = this.ScopeCtrl.ChDataType.ToArray();
            }
            // The Y-axis range control and every panel draw on the same Screen1.
            this.scopeYAxesRange1.ScopeScreen = this.Screen1;
            this.scopeChConfiguration1.RefChannelPanel = this.ChPanel;
        }
        /// <summary>
        /// Changes to any channel enable, the PWM frequency, the DSP data period or the drive
        /// version recompute the bandwidth and period text. The enable row drives the Run/Stop
        /// button, and the watchdog row triggers a timeout check.
        /// </summary>
        private void InitializeScopeEvent()
        {
            foreach (DataRowView dataRow in this.ScopeCtrl.ChEnable)
                dataRow.PropertyChanged += new PropertyChangedEventHandler(BandWidth_PropertyChanged);
            this.ScopeCtrl.PWMFreq.PropertyChanged += new PropertyChangedEventHandler(BandWidth_PropertyChanged);
            this.ScopeCtrl.DSPDataPeriod.PropertyChanged += new PropertyChangedEventHandler(BandWidth_PropertyChanged);
            this.ScopeCtrl.DrvVer.PropertyChanged += new PropertyChangedEventHandler(BandWidth_PropertyChanged);
            this.ScopeCtrl.Enable.PropertyChanged += new PropertyChangedEventHandler(ScopeEnable_PropertyChanged);
            this.ScopeCtrl.WatchDog.PropertyChanged += new PropertyChangedEventHandler(WatchDog_PropertyChanged);
        }
        #endregion
        #region Control Event

        /// <summary>
        /// The designer sets no Interval, so the timer ticks at the Forms default of 100 ms for as
        /// long as the form lives. CheckBaseFreq runs after the controller was initialized in the
        /// constructor.
        /// </summary>
        private void FormScope_Load(object sender, EventArgs e)
        {
            this.timer1.Start();
            this.ScopeCtrl.CheckBaseFreq();
        }

        /// <summary>
        /// Writes saved values into the controller's list rows; it runs after the lists are filled
        /// and before ScopeCtrl.Initialize. Example: with a saved enable array {1,0,1,1} and four
        /// enable parameters, the second enable row gets 0 and the others 1.
        /// </summary>
        private void RecoverSetting()
        {
            // Online Plot Default Seting
            int[] indexes = Settings.Default.Scope_ChIndex;
            // When a saved array exists it is indexed by the current list length, so a saved array
            // shorter than the parameter list throws; a null array falls back to the first status
            // row for every channel.
            for (int i = 0; i < this.ScopeCtrl.ChIndex.Count; i++)
            {
                this.ScopeCtrl.ChIndex[i]["Value"] = indexes == null ? this.ScopeCtrl.StatusDataView[0]["Index"] : indexes[i];
                // EndEdit commits each assignment so the row raises its change notification and
                // the value is not left pending.
                this.ScopeCtrl.ChIndex[i].EndEdit();
            }
            int[] enables = Settings.Default.Scope_ChEnable;
            for (int i = 0; i < this.ScopeCtrl.ChEnable.Count; i++)
            {
                // A null saved array enables every channel (value 1); otherwise the saved value is
                // used.
                this.ScopeCtrl.ChEnable[i]["Value"] = enables == null ? 1 : enables[i];
                this.ScopeCtrl.ChEnable[i].EndEdit();
            }
            int[] datatypes = Settings.Default.Scope_ChDataType;
            for (int i = 0; i < this.ScopeCtrl.ChDataType.Count; i++)
            {
                // A null saved array sets every data type to 0.
                this.ScopeCtrl.ChDataType[i]["Value"] = datatypes == null ? 0 : datatypes[i];
                this.ScopeCtrl.ChDataType[i].EndEdit();
            }
        }
        /// <summary>
        /// Called from Dispose, so the channel configuration is copied into the settings object
        /// whenever the form is disposed; Settings.Default.Save is not called here.
        /// </summary>
        private void BackupSetting()
        {
            // Array lengths follow the current list counts, matching how RecoverSetting indexes
            // the arrays on the next start; Convert.ToInt32 turns each stored Value into an int.
            int[] indexes = new int[this.ScopeCtrl.ChIndex.Count];
            for (int i = 0; i < indexes.Length; i++)
                indexes[i] = Convert.ToInt32(this.ScopeCtrl.ChIndex[i]["Value"]);
            Settings.Default.Scope_ChIndex = indexes;
            int[] enables = new int[this.ScopeCtrl.ChEnable.Count];
            for (int i = 0; i < enables.Length; i++)
                enables[i] = Convert.ToInt32(this.ScopeCtrl.ChEnable[i]["Value"]);
            Settings.Default.Scope_ChEnable = enables;
            int[] datatypes = new int[this.ScopeCtrl.ChDataType.Count];
            for (int i = 0; i < datatypes.Length; i++)
                datatypes[i] = Convert.ToInt32(this.ScopeCtrl.ChDataType[i]["Value"]);
            Settings.Default.Scope_ChDataType = datatypes;
        }

        /// <summary>
        /// Handlers added here are removed in FormScope_Leave using equal delegates (same method
        /// and target), so a matching Enter and Leave leave nothing connected.
        /// </summary>
        private void FormScope_Enter(object sender, EventArgs e)
        {
            // Bandwidth is recalculated each time the window gains focus, so the sampling period
            // reflects parameters that changed while it was inactive.
            this.ScopeCtrl.CalcBandwidth();
            // Connect Toolstrip button event
            GUIRes.FileBtn_Save.Click += new EventHandler(saveToolStripButton_Click);
            GUIRes.FileBtn_Open.Click += new EventHandler(openToolStripButton_Click);
            GUIRes.FileBtn_Print.Click += new EventHandler(printToolStripButton_Click);
            GUIRes.ScopeBtn_ZoomIn.Click += new EventHandler(toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_ZoomOut.Click += new EventHandler(toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Previous.Click += new EventHandler(toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Reset.Click += new EventHandler(toolStripButtonZoomView_Click);
            // Enable Toolstrip
            GUIRes.FileToolStrip.Enabled = true;
            GUIRes.ScopeToolStrip.Enabled = true;
        }
        /// <summary>
        /// Delegate removal matches on method and target, so these new delegate instances remove
        /// the ones added in FormScope_Enter.
        /// </summary>
        private void FormScope_Leave(object sender, EventArgs e)
        {
            // Disconnect Toolstrip button event
            GUIRes.FileBtn_Save.Click -= new EventHandler(saveToolStripButton_Click);
            GUIRes.FileBtn_Open.Click -= new EventHandler(openToolStripButton_Click);
            GUIRes.FileBtn_Print.Click -= new EventHandler(printToolStripButton_Click);
            GUIRes.ScopeBtn_ZoomIn.Click -= new EventHandler(toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_ZoomOut.Click -= new EventHandler(toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Previous.Click -= new EventHandler(toolStripButtonZoomView_Click);
            GUIRes.ScopeBtn_Reset.Click -= new EventHandler(toolStripButtonZoomView_Click);
            // Disable Toolstrip
            GUIRes.FileToolStrip.Enabled = false;
            GUIRes.ScopeToolStrip.Enabled = false;
        }
        private void textBoxPeriod_KeyPress(object sender, KeyPressEventArgs e)
        {
            // The filter runs first and may mark the key as handled; the Enter key then commits
            // the typed period.
            TextBoxFilter.TextBox_UnsignedFloatFilter(sender, e);
            // The Enter key arrives here as the carriage-return character.
            if (e.KeyChar == '\r')
            {
                // Empty or malformed text, such as a lone dot, keeps the current period.
                float period;
                if (float.TryParse(this.textBoxPeriod.Text, out period))
                    this.ScopeCtrl.SamplingTime = period;
                // The text is rewritten from the controller's value, so it shows the period the
                // controller accepted, to at most three decimals.
                this.textBoxPeriod.Text = this.ScopeCtrl.SamplingTime.ToString("0.###");
            }
        }

        /// <summary>
        /// The cursor's X position is read from the screen on every move and shown to two decimals.
        /// </summary>
        private void Screen1_MouseMove(object sender, MouseEventArgs e)
        {
            this.textBoxCursorTime.Text = this.Screen1.ChCursorX.ToString("0.##");
        }

        /// <summary>
        /// Shared handler for the channel enable, PWM frequency, DSP period and drive version rows;
        /// it rewrites the period box from the recomputed value, replacing any text typed but not
        /// yet confirmed.
        /// </summary>
        private void BandWidth_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to the Value column matter; other property notifications are ignored.
            if (e.PropertyName != "Value")
                return;
            this.ScopeCtrl.CalcBandwidth();
            this.textBoxPeriod.Text = this.ScopeCtrl.SamplingTime.ToString("0.###");
        }
        private void ScopeEnable_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            // The Run/Stop button follows the drive's scope enable parameter rather than the local
            // click, and image index 1 is Stop, 0 is Play.
            if (Convert.ToBoolean(((DataRowView)sender)["Value"]))
            {
                // StartScope and StopScope below poll for this exact "Stop" text, and the "Run"
                // text set below, to learn that the drive changed state.
                this.GUIRes.ScopeBtn_Switch.Text = "Stop";
                this.GUIRes.ScopeBtn_Switch.Image = this.imageListRun.Images[1];
            }
            else
            {
                this.GUIRes.ScopeBtn_Switch.Text = "Run";
                this.GUIRes.ScopeBtn_Switch.Image = this.imageListRun.Images[0];
                // When sampling stops, the whole buffer is redrawn in place of the real-time view.
                this.Screen1.DrawScreen_AllPoints();
            }
        }
        /// <summary>
        /// Each change of the watchdog row's Value asks the controller to check for a communication
        /// timeout.
        /// </summary>
        private void WatchDog_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
                return;
            this.ScopeCtrl.CheckCommunicationTimeOut();
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The timer redraws only while the scope is enabled; when it is disabled the screen
            // stays as last drawn.
            if (Convert.ToBoolean(this.ScopeCtrl.Enable["Value"]))
                this.Screen1.DrawScreen_RealTime();
        }

        /// <summary>
        /// Each channel panel's RefreshList is called when the UI culture changes.
        /// </summary>
        private void CultureUIChangedEvent(object sender, EventArgs e)
        {
            for (int i = 0; i < this.ChPanel.Length; i++)
                this.ChPanel[i].RefreshList();
        }

        /// <summary>
        /// Each channel panel's ReloadItem is called when the drive raises its user authority
        /// event.
        /// </summary>
        private void UserAuthority_Changed(object sender, EventArgs e)
        {
            for (int i = 0; i < this.ChPanel.Length; i++)
                this.ChPanel[i].ReloadItem();
        }

        #endregion

        #region Commond Menu

        /// <summary>
        /// The toggle direction comes from the drive's enable value, not from the button text; the
        /// button's look is updated later by ScopeEnable_PropertyChanged.
        /// </summary>
        private void toolStripButtonSwitch_Click(object sender, EventArgs e)
        {
            if (Convert.ToBoolean(this.ScopeCtrl.Enable["Value"]))
                this.ScopeCtrl.StopScope();
            else
            {
                // Channel buffers are cleared before starting, so a new run never mixes with old
                // samples.
                this.Screen1.ResetChannel();
                // An empty period box, or one that does not parse (a lone dot), falls back to 0.2.
                double period;
                this.ScopeCtrl.SamplingTime = double.TryParse(this.textBoxPeriod.Text, out period) ? period : 0.2;
                this.ScopeCtrl.StartScope();
            }
        }

        private void toolStripButtonZoomView_Click(object sender, EventArgs e)
        {
            ToolStripButton toolButton = sender as ToolStripButton;
            GraphPane GPane = this.Screen1.GraphPane;

            // Dispatch is by the button's Name, so renaming a toolbar button in GUIResource
            // silently disables its action here.
            switch (toolButton.Name)
            {
                case "TSBtnScope_ZoomIn":
                    {
                        // The current state is pushed before zooming, so Previous (ZoomOut) can
                        // restore it; a factor of 0.5 zooms in and 1.5 zooms out.
                        GPane.ZoomStack.Push(GPane, ZoomState.StateType.Zoom);
                        this.Screen1.ZoomPane(GPane, 0.5, new PointF(), false);
                    }
                    break;
                case "TSBtnScope_ZoomOut":
                    {
                        GPane.ZoomStack.Push(GPane, ZoomState.StateType.Zoom);
                        this.Screen1.ZoomPane(GPane, 1.5, new PointF(), false);
                    }
                    break;
                case "TSBtnScope_Previous":
                    {
                        this.Screen1.ZoomOut(GPane);
                    }
                    break;
                case "TSBtnScope_Reset":
                    {
                        this.Screen1.ResetAllAxis();
                    }
                    break;
            }
        }

        /// <summary>
        /// Saves the plot as CSV data or as an image, chosen by the dialog's filter index.
        /// </summary>
        private void saveToolStripButton_Click(object sender, EventArgs e)
        {
            if (SaveFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                SaveFile.InitialDirectory = System.IO.Path.GetDirectoryName(SaveFile.FileName);
                // FilterIndex is 1-based in the order set in InitializeFileDialog. For CSV the
                // last four characters are cut before the name is passed, so "run.csv" becomes
                // "run".
                int index = SaveFile.FilterIndex;
                // Save in plain text
                if (index == 1)
                    this.Screen1.SaveAsTextFile(SaveFile.FileName.Substring(0, SaveFile.FileName.Length - 4));
                // Save to other image format: JPG and BMP in their own, the rest as PNG
                else
                    using (System.Drawing.Image image = this.Screen1.GraphPane.GetImage())
                        image.Save(SaveFile.FileName, index == 4 ? System.Drawing.Imaging.ImageFormat.Jpeg : index == 5 ? System.Drawing.Imaging.ImageFormat.Bmp : System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        /// <summary>
        /// Loads one or more CSV traces into channel buffers by the channel digit in each file
        /// name. An exception from any file ends the loop, skips the final redraw, and shows its
        /// message.
        /// </summary>
        private void openToolStripButton_Click(object sender, EventArgs e)
        {
            if (OpenFile.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // Marks which of the four channels already received a file from this selection.
                bool[] channelLoaded = new bool[4];
                try
                {
                    OpenFile.InitialDirectory = System.IO.Path.GetDirectoryName(OpenFile.FileName);
                    foreach (string file in OpenFile.FileNames)
                    {
                        // The channel is taken from the segment before the final extension, e.g.
                        // "trace.ch2.csv" gives "ch2" and loads into channel 2.
                        string[] fileInfo = file.Split('.');
                        // A name without any dot splits into fewer than two parts and is skipped.
                        if (fileInfo.Length < 2)
                            continue;
                        string chInfo = fileInfo[fileInfo.Length - 2];
                        int chIndex = chInfo.IndexOf("ch");
                        // Only the single character after "ch" is read; a segment that ends with
                        // "ch" is skipped. A digit above 3 overflows channelLoaded and the catch
                        // below shows the message.
                        if (chIndex >= 0 && chIndex + 2 < chInfo.Length)
                        {
                            // A non-digit character after "ch", as in "chx", makes Convert.ToInt32
                            // throw a FormatException, which the catch reports.
                            int ch = Convert.ToInt32(chInfo.Substring(chIndex + 2, 1));
                            // Only the first selected file per channel is loaded; later files for
                            // the same channel are skipped.
                            if (channelLoaded[ch])
                                continue;
                            channelLoaded[ch] = true;
                            this.Screen1.ReadTextFileToBuffer(file, ch);
                        }
                    }
                    // Redraws once after all files are read, even if none matched.
                    this.Screen1.DrawScreen_AllPoints();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Loading file error");
                }
            }
        }

        #endregion
        #region Online Help

        /// <summary>
        /// Opens the FFT view over the scope's current X span and then applies the span it returns
        /// to the scope.
        /// </summary>
        private void toolStripFFT_Click(object sender, EventArgs e)
        {
            // The FFT view is created once and reused on later clicks.
            if (this.FormFFT == null)
                this.FormFFT = new FormScopeFFT(this.ScopeCtrl.ChSource, this.GUIRes);
            double Xmax = this.Screen1.GraphPane.XAxis.Scale.Max;
            double Xmin = this.Screen1.GraphPane.XAxis.Scale.Min;
            // CreateFFT may adjust the range through the ref arguments, and the adjusted range is
            // then written back to the scope's X axis so both views show the same span.
            this.FormFFT.CreateFFT(ref Xmin, ref Xmax);
            this.FormFFT.Show(this.DockPanel);
            this.Screen1.GraphPane.XAxis.Scale.Min = Xmin;
            this.Screen1.GraphPane.XAxis.Scale.Max = Xmax;
            // AxisChange recomputes the axes for the new scale before Refresh repaints the
            // control.
            this.Screen1.AxisChange();
            this.Screen1.Refresh();
        }

        /// <summary>
        /// Uses the same range exchange as the FFT view; the Bode view also receives the drive
        /// resources.
        /// </summary>
        private void toolStripBode_Click(object sender, EventArgs e)
        {
            if (this.FormBode == null)
                this.FormBode = new FormScopeBode(this.ScopeCtrl.ChSource, this.GUIRes, this.drvRes);
            double Xmax = this.Screen1.GraphPane.XAxis.Scale.Max;
            double Xmin = this.Screen1.GraphPane.XAxis.Scale.Min;
            this.FormBode.CreateBode(ref Xmin, ref Xmax);
            this.FormBode.Show(this.DockPanel);
            this.Screen1.GraphPane.XAxis.Scale.Min = Xmin;
            this.Screen1.GraphPane.XAxis.Scale.Max = Xmax;
            this.Screen1.AxisChange();
            this.Screen1.Refresh();

            // Only channels 0 and 1 are checked for lost samples before this warning.
            if (this.Screen1.GetLostNum(0) > 0 || this.Screen1.GetLostNum(1) > 0)
                switch (Settings.Default.Main_Language)
                {
                    // The message language follows the saved main language setting, and any other
                    // value gets the English text.
                    case "zh-TW":
                        MessageBox.Show("遺失計數不為零，建議重新抓取資料");
                        break;
                    case "zh-CN":
                        MessageBox.Show("遗失计数不为零，建议重新抓取数据");
                        break;
                    default:
                        MessageBox.Show("Recommand to regenerate date due to lost count");
                        break;
                }
        }

        private void toolStripSinErr_Click(object sender, EventArgs e)
        {
            if (this.drvRes == null)
                return;

            // Sine-error compensation is refused while parameter 0x022A is non-zero.
            if (Convert.ToInt16(drvRes.ParamDict[ParamIdx.DoubleFeedback]["Value"]) != 0)
            {
                // Same language choice as the Bode warning; the handler returns without opening a
                // window.
                switch (Settings.Default.Main_Language)
                {
                    case "zh-TW":
                        MessageBox.Show("請關閉雙迴授");
                        break;
                    case "zh-CN":
                        MessageBox.Show("请关闭双回授");
                        break;
                    default:
                        MessageBox.Show("Please turn off double feedback");
                        break;
                }
                return;
            }


            // Any earlier compensation window is closed and replaced, so only one exists and its
            // scope callbacks point at the newest instance.
            if (this.FormSinErr != null)
            {
                this.FormSinErr.Close();
                // The old instance is closed, flagged through m_isAlarmFlag, and dropped before a
                // new one is created.
                FormSinErr.m_isAlarmFlag = true;
                this.FormSinErr = null;
            }
            // The new window gets four callbacks bound to this form: channel selection, data
            // hand-off, start and stop.
            this.FormSinErr = new FormScopeSinErr(drvRes);
            FormSinErr.SelectScopeChannel += new OpenGuide.FormScopeSinErr.SelectScopeChannelDelegate(this.SelectScopeChannel);
            FormSinErr.GetDataFromScope += new FormScopeSinErr.GetDataFromScopeDelegate(this.PassScopeChanneltoSinErr);
            FormSinErr.StartScope += new FormScopeSinErr.StartScopeDelegate(this.StartScope);
            FormSinErr.StopScope += new FormScopeSinErr.StopScopeDelegate(this.StopScope);
            // Shown as a free window with Show(), not in the DockPanel as the FFT and Bode views
            // are.
            this.FormSinErr.Show();
        }
        /// <summary>
        /// Example: with nAccStableTime 500, m_nJogTimeBuffer 100 and m_nJogTime 2000, the window
        /// gets m_ScreenXmin 600 and m_ScreenXmax 2600.
        /// </summary>
        private void PassScopeChanneltoSinErr(int nAccStableTime)
        {
            // The compensation window reads the live channel buffers; the X range starts after the
            // stable time plus the jog buffer and spans one jog time.
            this.FormSinErr.ChTimeDomainSource = this.ScopeCtrl.ChSource;
            this.FormSinErr.m_ScreenXmin = nAccStableTime + this.FormSinErr.m_nJogTimeBuffer;
            this.FormSinErr.m_ScreenXmax = this.FormSinErr.m_ScreenXmin + this.FormSinErr.m_nJogTime;
        }

        #endregion

        #region Print
        /// <summary>
        /// Opens the screen's print preview; the print button reaches this handler only while the
        /// window has focus.
        /// </summary>
        private void printToolStripButton_Click(object sender, EventArgs e)
        {
            this.Screen1.DoPrintPreview();
        }
        #endregion

        #region SinErr Menu
        /// <summary>
        /// Sets up channels 1 and 2 for the compensation capture, disables 3 and 4, and fixes the
        /// sampling time at 0.125.
        /// </summary>
        private void SelectScopeChannel()
        {
            this.scopeChPanel1.checkBox1.Checked = true;
            this.scopeChPanel2.checkBox1.Checked = true;
            this.scopeChPanel3.checkBox1.Checked = false;
            this.scopeChPanel4.checkBox1.Checked = false;
            // The period is stored on the compensation window first and then copied to the period
            // box and the controller, so all three hold 0.125.
            this.FormSinErr.m_SamplingTime = 0.125;
            double SamplingTime = this.FormSinErr.m_SamplingTime;
            this.textBoxPeriod.Text = SamplingTime.ToString();
            ScopeCtrl.SamplingTime = SamplingTime;

            // Each compensation case loads its own pair of source parameters into channels 1 and
            // 2; cases not listed leave the channel sources unchanged.
            switch (this.FormSinErr.m_SinErrCompastionCase)
            {
                // FirstControlFirstTune and SecondControlSecondTune load the same pair of sources.
                case CompasationCase.FirstControlFirstTune:
                    this.scopeChPanel1.LoadFavoriteCh(0x0D27);
                    this.scopeChPanel2.LoadFavoriteCh(0x0D24);
                    break;
                case CompasationCase.FirstControlSecondTune:
                    this.scopeChPanel1.LoadFavoriteCh(0x0D3F);
                    this.scopeChPanel2.LoadFavoriteCh(0x0D3D);
                    break;
                case CompasationCase.SecondControlSecondTune:
                     this.scopeChPanel1.LoadFavoriteCh(0x0D27);
                     this.scopeChPanel2.LoadFavoriteCh(0x0D24);
                     break;
            }
        }

        /// <summary>
        /// Sends the start every 100 ms until the switch text shows "Stop", at most
        /// ScopeSwitchTries times; the calling thread blocks during each sleep.
        /// </summary>
        private void StartScope()
        {
            // With ScopeSwitchTries at 10 and a 100 ms sleep per try, the loop waits about one
            // second at most before giving up.
            for (int i = 0; i < ScopeSwitchTries; i++)
            {
                this.ScopeCtrl.StartScope();
                System.Threading.Thread.Sleep(100);
                // The text changes only when ScopeEnable_PropertyChanged sees the enable row
                // become true, so the loop ends once the drive reports it is running.
                if (this.GUIRes.ScopeBtn_Switch.Text == "Stop")
                    break;
            }
        }

        /// <summary>
        /// Sends the stop every 100 ms until the switch text shows "Run", at most
        /// ScopeSwitchTries times.
        /// </summary>
        private void StopScope()
        {
            // Mirrors StartScope, with the same limit of about one second.
            for (int i = 0; i < ScopeSwitchTries; i++)
            {
                this.ScopeCtrl.StopScope();
                System.Threading.Thread.Sleep(100);
                // "Run" is set by ScopeEnable_PropertyChanged when the enable row becomes false.
                if (this.GUIRes.ScopeBtn_Switch.Text == "Run")
                    break;
            }
        }
        #endregion

    }
}
