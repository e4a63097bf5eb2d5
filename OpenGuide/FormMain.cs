/*
 * Main window of a servo drive tool: it hosts dockable tool windows and keeps the status bar in
 * step with the drive connection. Menu and toolbar items carry a Tag name that DeviceItem_Click
 * passes to DeviceForm_Initialize, which builds each window once, caches it in FormDict and shows
 * it. Driver events for connect, alarm and parameter packets are queued to the UI thread, where
 * they refresh the state, version and baud rate labels. ChangeLanguage relabels the main form and
 * every cached window and stores the choice in Settings, which Dispose saves. The constructor
 * order matters: designer controls, then GUIRes, then FormDict and DrvRes, then the first two
 * windows, then the bindings.
 */
namespace OpenGuide
{
    using ExtCtrl.Data;
    using OpenGuide.Properties;
    using SerialDriverLib;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using WeifenLuo.WinFormsUI.Docking;

    /// <summary>
    /// Owns the only DrvRes and GUIRes instances and hands them to every child window it creates,
    /// so all windows share one drive state and one set of toolbar buttons.
    /// </summary>
    public class FormMain : Form
    {
        /// <summary>
        /// Shared drive state passed to every child window's constructor. It holds the connection
        /// and alarm flags, the parameter buffer and the Servo driver whose events this form
        /// handles.
        /// </summary>
        private DrvResource DrvRes;
        /// <summary>
        /// Filled once by InitializeStripResource. Child windows get the same strip and button
        /// objects that sit on this form, so enabling or disabling a strip here also affects what
        /// those windows use.
        /// </summary>
        private GUIResource GUIRes;
        /// <summary>
        /// Only assigned in FormMain_Closed.
        /// </summary>
        private LoaderComm LCDriver;
        /// <summary>
        /// Keyed by the Tag strings used in DeviceForm_Initialize. Each key maps to at most one
        /// window, and entries are never removed, so a closed window's instance stays here and
        /// later language changes still reach it.
        /// </summary>
        private Dictionary<string, DockContent> FormDict;
        private IContainer components;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem menuStripSetting;
        private ToolStripMenuItem menuStripView;
        private ToolStripMenuItem menuStripWindow;
        private ToolStripMenuItem menuStripHelp;
        private ToolStripMenuItem menuStripDeviceSetup;
        private ToolStripMenuItem menuStripParameter;
        private ToolStripMenuItem menuStripAlarm;
        private ToolStripMenuItem menuStripTool;
        private ToolStripMenuItem menuStripMonitor;
        private ToolStripMenuItem menuStripControl;
        private ToolStripMenuItem menuStripTest;
        private ToolStripMenuItem menuStripStatusBar;
        private ToolStripMenuItem menuStripFunctionList;
        private ToolStripMenuItem menuStripStatus;
        private ToolStripMenuItem menuStripDigitalIO;
        private ToolStripMenuItem menuStripTuning;
        private ToolStripMenuItem menuStripScope;
        private ToolStripMenuItem menuStripJog;
        private ToolStripMenuItem menuStripPosition;
        private ToolStripMenuItem menuStripForce;
        private ToolStripMenuItem menuStripToolBar;
        private ToolStripSeparator toolStripSeparator2;
        /// <summary>
        /// ChangeLanguage walks this item's DropDownItems with a ToolStripMenuItem loop variable.
        /// Adding a separator or any other item type to this submenu would make that loop throw an
        /// InvalidCastException.
        /// </summary>
        private ToolStripMenuItem menuStripLanguge;
        private ToolStripMenuItem menuStripEnglish;
        private ToolStripMenuItem menuStripTranditionalChinese;
        private ToolStripSeparator toolStripSeparator1;
        private StatusStrip statusStrip1;
        private ToolStrip toolStrip1;
        private DockPanel dockPanel1;
        private ToolStripContainer toolStripContainer1;
        private ToolStripButton toolStripDeviceSetup;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripButton toolScripParameter;
        private ToolStripButton toolStripAlarm;
        private ToolStripButton toolStripTuning;
        private ToolStripButton toolStripScope;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripButton toolStripStatus;
        private ToolStripButton toolStripIO;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripButton toolStripJog;
        private ToolStripButton toolStripPosition;
        private ToolStripButton toolStripForce;
        /// <summary>
        /// Written by UpdateAlarmStatus and UpdateConnectedStatus. Its text and back colour
        /// together show Off-Line, On-Line, Warning or Alarm.
        /// </summary>
        private ToolStripStatusLabel statusStripState;
        private ToolStripMenuItem menuStripSimpleChinese;
        private ToolStripStatusLabel statusStripMsg;
        private ToolStripProgressBar statusStripProgress;
        private ToolStripStatusLabel statusStripBuadrate;
        private ToolStripStatusLabel statusStripVersion;
        private ToolStripMenuItem menuStripUpdateFW;
        /// <summary>
        /// Enabled only while a drive is connected; UpdateConnectedStatus toggles it.
        /// </summary>
        private ToolStripMenuItem menuStripUpdateEnc;
        private ToolStripMenuItem menuStripAbout;
        private ToolStrip toolStrip2;
        private ToolStrip toolStrip4;
        private ToolStripButton TSBtnScope_Switch;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripButton TSBtnScope_ZoomIn;
        private ToolStripButton TSBtnScope_ZoomOut;
        private ToolStripButton TSBtnScope_Previous;
        private ToolStripButton TSBtnScope_Reset;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripButton TSBtnScope_FFT;
        private ToolStripButton TSBtnFile_Open;
        private ToolStripButton TSBtnFile_Save;
        private ToolStripButton TSBtnFile_Print;
        private ToolStripSeparator toolStripSeparator;
        private ToolStripButton TSBtnFile_Help;
        private ToolStrip toolStrip3;
        private ToolStripButton TSBtnDev_SaveParam;
        private ToolStripButton TSBtnDev_WriteParam;
        private ToolStripButton TSBtnDev_ResetAL;
        private ToolStripButton TSBtnDev_ReadParam;
        private ToolStripPanel BottomToolStripPanel;
        private ToolStripPanel TopToolStripPanel;
        private ToolStripPanel RightToolStripPanel;
        private ToolStripPanel LeftToolStripPanel;
        private ToolStripContentPanel ContentPanel;
        private ToolStripButton TSBtnDev_PermPW;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem menuStripSave;
        private ToolStripMenuItem MenuStripStdMotor;
        private ToolStripButton TSBtnScope_Bode;
        private ToolStrip toolStrip5;
        private ToolStripButton TSBtn_EncBackup;
        private ToolStripButton TSBtnScope_SinErr;
    
        public FormMain()
        {
            // Designer controls must exist before the resource wrapper captures them, so
            // InitializeStripResource has to follow InitializeComponent.
            this.InitializeComponent();
            this.InitializeStripResource();
            base.IsMdiContainer = true;
            // The dictionary holds one window per function name; DeviceForm_Initialize reuses the
            // stored instance instead of creating a second one.
            this.FormDict = new Dictionary<string, DockContent>();
            // DrvRes has to exist before DeviceForm_Initialize runs, because every window except
            // the Function List takes it in its constructor.
            this.DrvRes = new DrvResource();
            // Servo events may arrive off the UI thread; each handler marshals to the UI thread
            // with BeginInvoke before touching controls.
            this.DrvRes.Servo.DevConnected += new DevConnectedEventHandler(this.DevConnectedEvent);
            this.DrvRes.Servo.AlarmDetected += new AlarmDetectedHandler(this.AlarmDetectedEvent);
            this.DrvRes.Servo.RecvParameters += new UARTRecvHandler(this.ReceiveParamPacket);
            // The Function List must be created here because DataBinding indexes
            // FormDict["Function List"] and would throw a KeyNotFoundException if it were missing.
            this.DeviceForm_Initialize("Function List");
            // Device Setup is shown at startup with the dock panel's default placement, because no
            // DockState is given for it.
            this.DeviceForm_Initialize("Device Setup");
            this.DataBinding();
        }
    
        /// <summary>
        /// Hands the shared tool strips and buttons to child windows through GUIResource, so forms
        /// such as Parameter, Status and Scope can use them without a reference to FormMain.
        /// </summary>
        private void InitializeStripResource()
        {
            // A new GUIResource is created on every call. The constructor calls this only once, so
            // windows that already hold the old instance never need to be updated.
            this.GUIRes = new GUIResource();
            this.GUIRes.FileStdMotorSave = this.MenuStripStdMotor;
            this.GUIRes.FileToolStrip = this.toolStrip2;
            this.GUIRes.FileBtn_Open = this.TSBtnFile_Open;
            this.GUIRes.FileBtn_Save = this.TSBtnFile_Save;
            this.GUIRes.FileBtn_Print = this.TSBtnFile_Print;
            this.GUIRes.FileBtn_Help = this.TSBtnFile_Help;
            // This is the same object as toolStrip3. UpdateConnectedStatus enables and disables
            // the whole device strip through this reference, and that strip includes the
            // reset-alarm and password buttons.
            this.GUIRes.DeviceToolStrip = this.toolStrip3;
            this.GUIRes.DevBtn_SaveParam = this.TSBtnDev_SaveParam;
            this.GUIRes.DevBtn_WriteParam = this.TSBtnDev_WriteParam;
            this.GUIRes.DevBtn_ReadParam = this.TSBtnDev_ReadParam;
            this.GUIRes.DevBtn_ResetAlarm = this.TSBtnDev_ResetAL;
            this.GUIRes.ScopeToolStrip = this.toolStrip4;
            this.GUIRes.ScopeBtn_Switch = this.TSBtnScope_Switch;
            this.GUIRes.ScopeBtn_ZoomIn = this.TSBtnScope_ZoomIn;
            this.GUIRes.ScopeBtn_ZoomOut = this.TSBtnScope_ZoomOut;
            this.GUIRes.ScopeBtn_Previous = this.TSBtnScope_Previous;
            this.GUIRes.ScopeBtn_Reset = this.TSBtnScope_Reset;
            this.GUIRes.ScopeBtn_FFT = this.TSBtnScope_FFT;
            this.GUIRes.ScopeBtn_Bode = this.TSBtnScope_Bode;
            this.GUIRes.ScopeBtn_SinErr = this.TSBtnScope_SinErr;
            this.GUIRes.EncToolStrip = this.toolStrip5;
            this.GUIRes.EncBtn_EncBackup = this.TSBtn_EncBackup;
            // Child windows reach the status bar through GUIRes, so they can write to the same
            // strip whose labels this form updates.
            this.GUIRes.StatusBarStrip = this.statusStrip1;
        }
    
        /// <summary>
        /// Two-way bindings: checking or unchecking a View menu item shows or hides the matching
        /// bar or docked window, and a change on the control side updates the check mark.
        /// </summary>
        private void DataBinding()
        {
            // The menu item starts checked (see InitializeComponent), so the status bar starts
            // visible. OnPropertyChanged makes each CheckOnClick toggle hide or show the bar at
            // once, without waiting for validation.
            this.statusStrip1.DataBindings.Add("Visible", this.menuStripStatusBar, "Checked", false, DataSourceUpdateMode.OnPropertyChanged);
            this.toolStrip1.DataBindings.Add("Visible", this.menuStripToolBar, "Checked", false, DataSourceUpdateMode.OnPropertyChanged);
            // This binds to the window's own IsShow property. Because the Function List case in
            // DeviceForm_Initialize never shows an existing window again, this menu check is the
            // way to bring it back after it is hidden.
            this.FormDict["Function List"].DataBindings.Add("IsShow", this.menuStripFunctionList, "Checked", false, DataSourceUpdateMode.OnPropertyChanged);
        }
    
        /// <summary>
        /// Tag strings from menu and toolbar items choose the window. Names with no case, such as
        /// "Digital IO", "Position", "Force Output" and "Forced Output", fall through and open
        /// nothing.
        /// </summary>
        private void DeviceForm_Initialize(string str)
        {
            switch (str)
            {
                case "Function List":
                {
                    // Unlike the other cases, a second request for the Function List does nothing:
                    // it neither shows nor activates the existing window.
                    if (this.FormDict.ContainsKey(str))
                    {
                        break;
                    }
                    FormFuncTree tree = new FormFuncTree();
                    // The window is stored before it is shown, so DataBinding can find it even if
                    // Show raises events.
                    this.FormDict.Add(str, tree);
                    // The function tree reports selections through FuncTreeSelect and routes them
                    // back into this same method through DeviceItem_Click.
                    tree.Show(this.dockPanel1, DockState.DockLeft);
                    // The subscription is made once, when the tree is created, so selections never
                    // call DeviceItem_Click twice.
                    tree.FuncTreeSelect += new EventHandler(this.DeviceItem_Click);
                    break;
                }
                case "Device Setup":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormDeviceSetup(this.DrvRes));
                    }
                    // Show with no DockState lets the docking library choose the placement, which
                    // for an existing window normally just activates it where it already is.
                    this.FormDict[str].Show(this.dockPanel1);
                    break;
                }
                case "Parameter":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormParameter(this.DrvRes, this.GUIRes));
                    }
                    this.FormDict[str].Show(this.dockPanel1);
                    break;
                }
                case "Alarm":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormAlarm(this.DrvRes));
                    }
                    this.FormDict[str].Show(this.dockPanel1);
                    break;
                }
                case "Status":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormStatus(this.DrvRes, this.GUIRes));
                    }
                    this.FormDict[str].Show(this.dockPanel1);
                    break;
                }
                case "Auto Tuning":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormTuning(this.DrvRes));
                    }
                    this.FormDict[str].Show(this.dockPanel1);
                    break;
                }
                case "Scope":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormScope(this.DrvRes, this.GUIRes));
                    }
                    this.FormDict[str].Show(this.dockPanel1);
                    break;
                }
                case "Jog":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormJOG(this.DrvRes));
                    }
                    // Like the Function List, Jog is docked on the left instead of taking the
                    // default placement.
                    this.FormDict[str].Show(this.dockPanel1, DockState.DockLeft);
                    break;
                }
                case "Firmware Update":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormUpdateFirmware(this.DrvRes));
                    }
                    // Update and About windows open modally and are kept in FormDict after
                    // closing, so the next request reuses the same instance.
                    this.FormDict[str].ShowDialog();
                    break;
                }
                case "Encoder Update":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormEncoderUpdate(this.DrvRes));
                    }
                    this.FormDict[str].ShowDialog();
                    break;
                }
                case "About":
                {
                    if (!this.FormDict.ContainsKey(str))
                    {
                        this.FormDict.Add(str, new FormAbout(this.DrvRes));
                    }
                    this.FormDict[str].ShowDialog();
                    break;
                }
            }
        }
    
        private void FormMain_Load(object sender, EventArgs e)
        {
            // This runs after the constructor has already put the Function List and Device Setup
            // into FormDict, so both are relabelled. A stored value other than the three known
            // codes falls back to English.
            this.ChangeLanguage(Settings.Default.Main_Language);
        }
    
        /// <summary>
        /// Toolbar and menu items pass their Tag as the window name; any other sender, such as the
        /// function tree, uses its ToString() instead.
        /// </summary>
        private void DeviceItem_Click(object sender, EventArgs e)
        {
            ToolStripItem itm = sender as ToolStripItem;
            // Every ToolStripItem wired to this handler must have a non-null Tag, or
            // Tag.ToString() throws. A non-ToolStripItem sender must produce a ToString() that
            // matches a key in DeviceForm_Initialize; otherwise nothing opens.
            this.DeviceForm_Initialize((itm == null) ? sender.ToString() : itm.Tag.ToString());
        }
    
        private void LangItem_Click(object sender, EventArgs e)
        {
            ToolStripItem itm = sender as ToolStripItem;
            // Language items have CheckOnClick set, so clicking the item that is already checked
            // first unchecks it. ChangeLanguage then checks it again, so the menu never ends up
            // with no language selected.
            if (itm != null)
            {
                // The Tags are "en", "zh-TW" and "zh-CN", set in InitializeComponent.
                this.ChangeLanguage(itm.Tag.ToString());
            }
        }
    
        /// <summary>
        /// The reset is sent only while a drive is connected and reports an alarm. It writes 0 to
        /// 0x0f10 and then 1 to 0x0f42 in a single WriteParam call, and the array order sets the
        /// order of the writes.
        /// </summary>
        private void BtnResetAlarm_Click(object sender, EventArgs e)
        {
            if (this.DrvRes.DrvIsConnected && this.DrvRes.DrvHasAlarm)
            {
                // Each UARTData32 pairs a parameter index with the value to write. Both writes go
                // in one call, and nothing is sent when the drive is offline or has no alarm.
                this.DrvRes.Servo.WriteParam(new UARTData32[] { new UARTData32(ParamIdx.AuxMode, 0), new UARTData32(ParamIdx.ALReset, 1) });
            }
        }
    
        private void BtnPermPW_Click(object sender, EventArgs e)
        {
            // The password dialog is modal and is disposed right after it closes, so each click
            // creates a new one.
            FormPassword pw = new FormPassword(this.DrvRes);
            pw.ShowDialog();
            pw.Dispose();
        }
    
        private void MenuStripStdMotor_Click(object sender, EventArgs e)
        {
        }
    
        /// <summary>
        /// Any code other than "zh-TW" or "zh-CN" is normalised to "en". The normalised code is
        /// what gets passed to the parameter tables, the forms and the saved setting.
        /// </summary>
        private void ChangeLanguage(string language)
        {
            ToolStripMenuItem itm = null;
            switch (language)
            {
                case "zh-TW":
                    itm = this.menuStripTranditionalChinese;
                    break;
    
                case "zh-CN":
                    itm = this.menuStripSimpleChinese;
                    break;
    
                default:
                    language = "en";
                    itm = this.menuStripEnglish;
                    break;
            }
            // Parameter text is loaded for the chosen language before any forms are relabelled.
            this.DrvRes.LoadParamLanguage(language);
            // Setting Checked here also covers the startup call from FormMain_Load, where no menu
            // click has checked anything yet.
            itm.Checked = true;
            // The menu behaves like a radio group: every language item except the chosen one
            // is unchecked.
            foreach (ToolStripMenuItem item in this.menuStripLanguge.DropDownItems)
            {
                if (item != itm)
                {
                    item.Checked = false;
                }
            }
            // The language is applied to the main form and to every window already created.
            // Windows created later are not relabelled by this call.
            LanguageRes.Apply(this, language);
            foreach (DockContent content in this.FormDict.Values)
            {
                // This includes modal windows such as About or the update dialogs, once they have
                // been created, because they stay in FormDict.
                LanguageRes.Apply(content, language);
            }
            // This updates the in-memory setting only; Dispose writes it to disk.
            Settings.Default.Main_Language = language;
        }
    
        /// <summary>
        /// Each received value goes into the parameter buffer first, so UpdateAlarmStatus sees the
        /// new alarm code when index 0x0a00 arrives.
        /// </summary>
        private void UpdateParameters(UARTData[] list)
        {
            foreach (UARTData data in list)
            {
                // The value is buffered for every index, including the two handled below, so other
                // windows reading DrvRes see it too.
                this.DrvRes.SyncUpdateParam(data);
                if (data.Index == ParamIdx.CurrAL)
                {
                    this.UpdateAlarmStatus();
                }
                else if (data.Index == ParamIdx.DrvVer)
                {
                    // The version label is shown as soon as the version arrives, even though
                    // UpdateConnectedStatus also sets it visible on connect.
                    this.statusStripVersion.Visible = true;
                    // The version is a plain integer split by a custom format string. For example,
                    // 10203005 gives "Ver 1.02.03rc005": the last three digits follow "rc" and the
                    // two pairs before them are separated by dots.
                    int ver = Convert.ToInt32(data.Data);
                    this.statusStripVersion.Text = "Ver " + ver.ToString("#'.'##'.'##'rc'###");
                }
            }
        }
    
        /// <summary>
        /// Updates are queued to the UI thread, and the packet array is passed as the single
        /// argument.
        /// </summary>
        private void ReceiveParamPacket(UARTData[] senders, UARTEventArgs e)
        {
            if (base.InvokeRequired)
            {
                // The packet array is wrapped in its own object[]. Passing the UARTData[] directly
                // would let BeginInvoke spread its elements as separate arguments, so they would
                // not match the single-parameter Action.
                base.BeginInvoke(new Action<UARTData[]>(this.UpdateParameters), new object[] { senders });
            }
        }
    
        /// <summary>
        /// Status bar colours: green for on-line, yellow for warnings, red for alarms. The alarm
        /// code is read from the buffered parameter 0x0a00.
        /// </summary>
        private void UpdateAlarmStatus()
        {
            if (this.DrvRes.DrvHasAlarm)
            {
                // The code comes from the buffer that SyncUpdateParam fills, not from the packet.
                // Until a value for this index has been received, the buffered value decides what
                // is shown.
                int AL = Convert.ToInt32(this.DrvRes.ParamDict[ParamIdx.CurrAL]["Value"]);
                switch (AL)
                {
                    // An alarm flag with a zero code means the code has not been read yet, so a
                    // placeholder is shown.
                    case 0:
                        this.statusStripState.Text = "Alarm-??";
                        this.statusStripState.BackColor = Color.Red;
                        return;
                }
                // Codes whose 0xF00 bits equal 0x900 are shown as warnings. For example, 0x950
                // becomes "Warning-950" and 0x210 becomes "Alarm-210", both shown in hex.
                if ((AL & 0xf00) == 0x900)
                {
                    this.statusStripState.Text = "Warning-" + AL.ToString("X");
                    this.statusStripState.BackColor = Color.Yellow;
                }
                else
                {
                    this.statusStripState.Text = "Alarm-" + AL.ToString("X");
                    this.statusStripState.BackColor = Color.Red;
                }
            }
            else
            {
                this.statusStripState.Text = "On-Line";
                this.statusStripState.BackColor = Color.Green;
            }
        }
    
        /// <summary>
        /// On connect, this shows the baud rate and version labels, enables the device toolbar and
        /// encoder update, and requests three parameters one read at a time. On disconnect, it
        /// hides those labels and clears the parameter buffer, so stale values do not survive into
        /// the next session.
        /// </summary>
        private void UpdateConnectedStatus()
        {
            if (this.DrvRes.DrvIsConnected)
            {
                this.statusStripVersion.Visible = this.statusStripBuadrate.Visible = true;
                // The label shows the number returned by GetBandwidth with "bps" appended, for
                // example "Baudrate: 115200bps" if the driver reports 115200.
                this.statusStripBuadrate.Text = "Baudrate: " + this.DrvRes.Servo.GetBandwidth() + "bps";
                this.menuStripUpdateEnc.Enabled = true;
                this.GUIRes.DeviceToolStrip.Enabled = true;
                // Called directly rather than queued, so the state label changes from "Off-Line"
                // in the same UI pass that enables the device strip.
                this.UpdateAlarmStatus();
                // The replies come back asynchronously through RecvParameters, then
                // ReceiveParamPacket, then UpdateParameters, which stores each value in the buffer
                // through SyncUpdateParam.
                this.DrvRes.Servo.ReadParam(new ushort[] { ParamIdx.EncAddress });
                this.DrvRes.Servo.ReadParam(new ushort[] { ParamIdx.EncCmd });
                this.DrvRes.Servo.ReadParam(new ushort[] { ParamIdx.EncValue });
            }
            else
            {
                this.statusStripVersion.Visible = this.statusStripBuadrate.Visible = false;
                this.statusStripState.Text = "Off-Line";
                this.statusStripState.BackColor = SystemColors.Control;
                this.menuStripUpdateEnc.Enabled = false;
                this.GUIRes.DeviceToolStrip.Enabled = false;
                this.DrvRes.ResetParamBuffer();
            }
        }
    
        private void DevConnectedEvent(SerialDriver sender, ConnectDevEventArgs e)
        {
            // The status refresh is queued instead of called directly, so the driver's thread is
            // never blocked waiting for the UI. BeginInvoke needs the form's window handle to
            // exist when the event fires.
            base.BeginInvoke(new MethodInvoker(this.UpdateConnectedStatus));
        }
    
        /// <summary>
        /// When an alarm is raised, the code at 0x0a00 is requested before the status refresh is
        /// queued. The refresh may run first and show "Alarm-??" until the code arrives through
        /// ReceiveParamPacket.
        /// </summary>
        private void AlarmDetectedEvent(SerialDriver sender, bool hasAlarm)
        {
            if (hasAlarm)
            {
                // The read is issued on the event's thread before the UI refresh is queued. Its
                // reply takes the same ReceiveParamPacket path, and that path calls
                // UpdateAlarmStatus again once index CurrAL arrives.
                this.DrvRes.Servo.ReadParam(new ushort[] { ParamIdx.CurrAL });
            }
            base.BeginInvoke(new MethodInvoker(this.UpdateAlarmStatus));
        }
    
        private void menuStripSave_Click(object sender, EventArgs e)
        {
        }
    
        private void FormMain_Closed(object sender, FormClosedEventArgs e)
        {
            this.LCDriver = new LoaderComm();
            this.LCDriver.Close();
        }
    
        /// <summary>
        /// Settings are saved after the base class has disposed, so the chosen language is
        /// persisted on exit.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
            Settings.Default.Save();
        }
    
        /// <summary>
        /// Builds the layout. The five tool strips sit in the top panel of toolStripContainer1, and
        /// dockPanel1 fills its content panel. Each item's Tag routes its click through
        /// DeviceItem_Click or LangItem_Click. The ToolBar, StatusBar and FunctionList menu items
        /// start checked with CheckOnClick set, and DataBinding relies on that. Load and FormClosed
        /// are wired here, so language setup waits until the form loads.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMain));
            DockPanelSkin skin = new DockPanelSkin();
            AutoHideStripSkin skin2 = new AutoHideStripSkin();
            DockPanelGradient gradient = new DockPanelGradient();
            TabGradient gradient2 = new TabGradient();
            DockPaneStripSkin skin3 = new DockPaneStripSkin();
            DockPaneStripGradient gradient3 = new DockPaneStripGradient();
            TabGradient gradient4 = new TabGradient();
            DockPanelGradient gradient5 = new DockPanelGradient();
            TabGradient gradient6 = new TabGradient();
            DockPaneStripToolWindowGradient gradient7 = new DockPaneStripToolWindowGradient();
            TabGradient gradient8 = new TabGradient();
            TabGradient gradient9 = new TabGradient();
            DockPanelGradient gradient10 = new DockPanelGradient();
            TabGradient gradient11 = new TabGradient();
            TabGradient gradient12 = new TabGradient();
            this.toolStripContainer1 = new ToolStripContainer();
            this.dockPanel1 = new DockPanel();
            this.toolStrip1 = new ToolStrip();
            this.toolStripDeviceSetup = new ToolStripButton();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.toolScripParameter = new ToolStripButton();
            this.toolStripAlarm = new ToolStripButton();
            this.toolStripSeparator4 = new ToolStripSeparator();
            this.toolStripStatus = new ToolStripButton();
            this.toolStripIO = new ToolStripButton();
            this.toolStripSeparator5 = new ToolStripSeparator();
            this.toolStripTuning = new ToolStripButton();
            this.toolStripScope = new ToolStripButton();
            this.toolStripSeparator6 = new ToolStripSeparator();
            this.toolStripJog = new ToolStripButton();
            this.toolStripPosition = new ToolStripButton();
            this.toolStripForce = new ToolStripButton();
            this.toolStrip4 = new ToolStrip();
            this.TSBtnScope_Switch = new ToolStripButton();
            this.toolStripSeparator7 = new ToolStripSeparator();
            this.TSBtnScope_ZoomIn = new ToolStripButton();
            this.TSBtnScope_ZoomOut = new ToolStripButton();
            this.TSBtnScope_Previous = new ToolStripButton();
            this.TSBtnScope_Reset = new ToolStripButton();
            this.toolStripSeparator8 = new ToolStripSeparator();
            this.TSBtnScope_FFT = new ToolStripButton();
            this.TSBtnScope_Bode = new ToolStripButton();
            this.toolStrip2 = new ToolStrip();
            this.TSBtnFile_Open = new ToolStripButton();
            this.TSBtnFile_Save = new ToolStripButton();
            this.TSBtnFile_Print = new ToolStripButton();
            this.toolStripSeparator = new ToolStripSeparator();
            this.TSBtnFile_Help = new ToolStripButton();
            this.toolStrip3 = new ToolStrip();
            this.TSBtnDev_SaveParam = new ToolStripButton();
            this.TSBtnDev_WriteParam = new ToolStripButton();
            this.TSBtnDev_ReadParam = new ToolStripButton();
            this.toolStripSeparator9 = new ToolStripSeparator();
            this.TSBtnDev_PermPW = new ToolStripButton();
            this.TSBtnDev_ResetAL = new ToolStripButton();
            this.toolStrip5 = new ToolStrip();
            this.TSBtn_EncBackup = new ToolStripButton();
            this.menuStrip1 = new MenuStrip();
            this.menuStripSetting = new ToolStripMenuItem();
            this.menuStripDeviceSetup = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.menuStripLanguge = new ToolStripMenuItem();
            this.menuStripEnglish = new ToolStripMenuItem();
            this.menuStripTranditionalChinese = new ToolStripMenuItem();
            this.menuStripSimpleChinese = new ToolStripMenuItem();
            this.menuStripView = new ToolStripMenuItem();
            this.menuStripParameter = new ToolStripMenuItem();
            this.menuStripAlarm = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.menuStripToolBar = new ToolStripMenuItem();
            this.menuStripStatusBar = new ToolStripMenuItem();
            this.menuStripFunctionList = new ToolStripMenuItem();
            this.menuStripTool = new ToolStripMenuItem();
            this.menuStripMonitor = new ToolStripMenuItem();
            this.menuStripStatus = new ToolStripMenuItem();
            this.menuStripDigitalIO = new ToolStripMenuItem();
            this.menuStripControl = new ToolStripMenuItem();
            this.menuStripTuning = new ToolStripMenuItem();
            this.menuStripScope = new ToolStripMenuItem();
            this.menuStripTest = new ToolStripMenuItem();
            this.menuStripJog = new ToolStripMenuItem();
            this.menuStripPosition = new ToolStripMenuItem();
            this.menuStripForce = new ToolStripMenuItem();
            this.menuStripSave = new ToolStripMenuItem();
            this.MenuStripStdMotor = new ToolStripMenuItem();
            this.menuStripWindow = new ToolStripMenuItem();
            this.menuStripHelp = new ToolStripMenuItem();
            this.menuStripUpdateFW = new ToolStripMenuItem();
            this.menuStripUpdateEnc = new ToolStripMenuItem();
            this.menuStripAbout = new ToolStripMenuItem();
            this.statusStrip1 = new StatusStrip();
            this.statusStripMsg = new ToolStripStatusLabel();
            this.statusStripVersion = new ToolStripStatusLabel();
            this.statusStripBuadrate = new ToolStripStatusLabel();
            this.statusStripState = new ToolStripStatusLabel();
            this.statusStripProgress = new ToolStripProgressBar();
            this.BottomToolStripPanel = new ToolStripPanel();
            this.TopToolStripPanel = new ToolStripPanel();
            this.RightToolStripPanel = new ToolStripPanel();
            this.LeftToolStripPanel = new ToolStripPanel();
            this.ContentPanel = new ToolStripContentPanel();
            this.TSBtnScope_SinErr = new ToolStripButton();
            this.toolStripContainer1.ContentPanel.SuspendLayout();
            this.toolStripContainer1.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer1.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.toolStrip4.SuspendLayout();
            this.toolStrip2.SuspendLayout();
            this.toolStrip3.SuspendLayout();
            this.toolStrip5.SuspendLayout();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            base.SuspendLayout();
            this.toolStripContainer1.ContentPanel.Controls.Add(this.dockPanel1);
            resources.ApplyResources(this.toolStripContainer1.ContentPanel, "toolStripContainer1.ContentPanel");
            resources.ApplyResources(this.toolStripContainer1, "toolStripContainer1");
            this.toolStripContainer1.Name = "toolStripContainer1";
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip3);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip1);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip2);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip5);
            this.toolStripContainer1.TopToolStripPanel.Controls.Add(this.toolStrip4);
            this.dockPanel1.DefaultFloatWindowSize = new Size(720, 600);
            resources.ApplyResources(this.dockPanel1, "dockPanel1");
            this.dockPanel1.DockBottomPortion = 180.0;
            this.dockPanel1.DockLeftPortion = 180.0;
            this.dockPanel1.DockRightPortion = 180.0;
            this.dockPanel1.DockTopPortion = 180.0;
            this.dockPanel1.DocumentStyle = DocumentStyle.DockingWindow;
            this.dockPanel1.Name = "dockPanel1";
            gradient.EndColor = SystemColors.ControlLight;
            gradient.StartColor = SystemColors.ControlLight;
            skin2.DockStripGradient = gradient;
            gradient2.EndColor = SystemColors.Control;
            gradient2.StartColor = SystemColors.Control;
            gradient2.TextColor = SystemColors.ControlDarkDark;
            skin2.TabGradient = gradient2;
            skin2.TextFont = new Font("PMingLiU", 9f);
            skin.AutoHideStripSkin = skin2;
            gradient4.EndColor = SystemColors.ControlLightLight;
            gradient4.StartColor = SystemColors.ControlLightLight;
            gradient4.TextColor = SystemColors.ControlText;
            gradient3.ActiveTabGradient = gradient4;
            gradient5.EndColor = SystemColors.Control;
            gradient5.StartColor = SystemColors.Control;
            gradient3.DockStripGradient = gradient5;
            gradient6.EndColor = SystemColors.ControlLight;
            gradient6.StartColor = SystemColors.ControlLight;
            gradient6.TextColor = SystemColors.ControlText;
            gradient3.InactiveTabGradient = gradient6;
            skin3.DocumentGradient = gradient3;
            skin3.TextFont = new Font("PMingLiU", 9f);
            gradient8.EndColor = SystemColors.ActiveCaption;
            gradient8.LinearGradientMode = LinearGradientMode.Vertical;
            gradient8.StartColor = SystemColors.GradientActiveCaption;
            gradient8.TextColor = SystemColors.ActiveCaptionText;
            gradient7.ActiveCaptionGradient = gradient8;
            gradient9.EndColor = SystemColors.Control;
            gradient9.StartColor = SystemColors.Control;
            gradient9.TextColor = SystemColors.ControlText;
            gradient7.ActiveTabGradient = gradient9;
            gradient10.EndColor = SystemColors.ControlLight;
            gradient10.StartColor = SystemColors.ControlLight;
            gradient7.DockStripGradient = gradient10;
            gradient11.EndColor = SystemColors.InactiveCaption;
            gradient11.LinearGradientMode = LinearGradientMode.Vertical;
            gradient11.StartColor = SystemColors.GradientInactiveCaption;
            gradient11.TextColor = SystemColors.InactiveCaptionText;
            gradient7.InactiveCaptionGradient = gradient11;
            gradient12.EndColor = Color.Transparent;
            gradient12.StartColor = Color.Transparent;
            gradient12.TextColor = SystemColors.ControlDarkDark;
            gradient7.InactiveTabGradient = gradient12;
            skin3.ToolWindowGradient = gradient7;
            skin.DockPaneStripSkin = skin3;
            this.dockPanel1.Skin = skin;
            resources.ApplyResources(this.toolStrip1, "toolStrip1");
            this.toolStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripDeviceSetup, this.toolStripSeparator3, this.toolScripParameter, this.toolStripAlarm, this.toolStripSeparator4, this.toolStripStatus, this.toolStripIO, this.toolStripSeparator5, this.toolStripTuning, this.toolStripScope, this.toolStripSeparator6, this.toolStripJog, this.toolStripPosition, this.toolStripForce });
            this.toolStrip1.Name = "toolStrip1";
            this.toolStripDeviceSetup.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripDeviceSetup.Image = Resources.Device_Setup;
            resources.ApplyResources(this.toolStripDeviceSetup, "toolStripDeviceSetup");
            this.toolStripDeviceSetup.Name = "toolStripDeviceSetup";
            this.toolStripDeviceSetup.Tag = "Device Setup";
            this.toolStripDeviceSetup.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
            this.toolScripParameter.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolScripParameter.Image = Resources.Parameter;
            resources.ApplyResources(this.toolScripParameter, "toolScripParameter");
            this.toolScripParameter.Name = "toolScripParameter";
            this.toolScripParameter.Tag = "Parameter";
            this.toolScripParameter.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripAlarm.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripAlarm.Image = Resources.Alarm;
            resources.ApplyResources(this.toolStripAlarm, "toolStripAlarm");
            this.toolStripAlarm.Name = "toolStripAlarm";
            this.toolStripAlarm.Tag = "Alarm";
            this.toolStripAlarm.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
            this.toolStripStatus.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripStatus.Image = Resources.Status;
            resources.ApplyResources(this.toolStripStatus, "toolStripStatus");
            this.toolStripStatus.Name = "toolStripStatus";
            this.toolStripStatus.Tag = "Status";
            this.toolStripStatus.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripIO.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripIO.Image = Resources.Digital_IO;
            resources.ApplyResources(this.toolStripIO, "toolStripIO");
            this.toolStripIO.Name = "toolStripIO";
            this.toolStripIO.Tag = "Digital IO";
            this.toolStripIO.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
            this.toolStripTuning.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripTuning.Image = Resources.Auto_Tuning;
            resources.ApplyResources(this.toolStripTuning, "toolStripTuning");
            this.toolStripTuning.Name = "toolStripTuning";
            this.toolStripTuning.Tag = "Auto Tuning";
            this.toolStripTuning.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripScope.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripScope.Image = Resources.Response;
            this.toolStripScope.Name = "toolStripScope";
            resources.ApplyResources(this.toolStripScope, "toolStripScope");
            this.toolStripScope.Tag = "Scope";
            this.toolStripScope.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            resources.ApplyResources(this.toolStripSeparator6, "toolStripSeparator6");
            this.toolStripJog.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripJog.Image = Resources.Jog;
            resources.ApplyResources(this.toolStripJog, "toolStripJog");
            this.toolStripJog.Name = "toolStripJog";
            this.toolStripJog.Tag = "Jog";
            this.toolStripJog.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripPosition.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripPosition.Image = Resources.Position;
            resources.ApplyResources(this.toolStripPosition, "toolStripPosition");
            this.toolStripPosition.Name = "toolStripPosition";
            this.toolStripPosition.Tag = "Position";
            this.toolStripPosition.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripForce.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.toolStripForce.Image = Resources.Force_Output;
            resources.ApplyResources(this.toolStripForce, "toolStripForce");
            this.toolStripForce.Name = "toolStripForce";
            this.toolStripForce.Tag = "Force Output";
            this.toolStripForce.Click += new EventHandler(this.DeviceItem_Click);
            resources.ApplyResources(this.toolStrip4, "toolStrip4");
            this.toolStrip4.Items.AddRange(new ToolStripItem[] { this.TSBtnScope_Switch, this.toolStripSeparator7, this.TSBtnScope_ZoomIn, this.TSBtnScope_ZoomOut, this.TSBtnScope_Previous, this.TSBtnScope_Reset, this.toolStripSeparator8, this.TSBtnScope_FFT, this.TSBtnScope_Bode, this.TSBtnScope_SinErr });
            this.toolStrip4.Name = "toolStrip4";
            this.TSBtnScope_Switch.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnScope_Switch, "TSBtnScope_Switch");
            this.TSBtnScope_Switch.Name = "TSBtnScope_Switch";
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            resources.ApplyResources(this.toolStripSeparator7, "toolStripSeparator7");
            this.TSBtnScope_ZoomIn.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnScope_ZoomIn, "TSBtnScope_ZoomIn");
            this.TSBtnScope_ZoomIn.Name = "TSBtnScope_ZoomIn";
            this.TSBtnScope_ZoomOut.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnScope_ZoomOut, "TSBtnScope_ZoomOut");
            this.TSBtnScope_ZoomOut.Name = "TSBtnScope_ZoomOut";
            this.TSBtnScope_Previous.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnScope_Previous, "TSBtnScope_Previous");
            this.TSBtnScope_Previous.Name = "TSBtnScope_Previous";
            this.TSBtnScope_Reset.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnScope_Reset, "TSBtnScope_Reset");
            this.TSBtnScope_Reset.Name = "TSBtnScope_Reset";
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            resources.ApplyResources(this.toolStripSeparator8, "toolStripSeparator8");
            this.TSBtnScope_FFT.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.TSBtnScope_FFT.Image = Resources.FFT;
            resources.ApplyResources(this.TSBtnScope_FFT, "TSBtnScope_FFT");
            this.TSBtnScope_FFT.Name = "TSBtnScope_FFT";
            this.TSBtnScope_Bode.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.TSBtnScope_Bode.Image = Resources.Bode;
            this.TSBtnScope_Bode.Name = "TSBtnScope_Bode";
            resources.ApplyResources(this.TSBtnScope_Bode, "TSBtnScope_Bode");
            resources.ApplyResources(this.toolStrip2, "toolStrip2");
            this.toolStrip2.Items.AddRange(new ToolStripItem[] { this.TSBtnFile_Open, this.TSBtnFile_Save, this.TSBtnFile_Print, this.toolStripSeparator, this.TSBtnFile_Help });
            this.toolStrip2.Name = "toolStrip2";
            this.TSBtnFile_Open.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnFile_Open, "TSBtnFile_Open");
            this.TSBtnFile_Open.Name = "TSBtnFile_Open";
            this.TSBtnFile_Save.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnFile_Save, "TSBtnFile_Save");
            this.TSBtnFile_Save.Name = "TSBtnFile_Save";
            this.TSBtnFile_Print.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnFile_Print, "TSBtnFile_Print");
            this.TSBtnFile_Print.Name = "TSBtnFile_Print";
            this.toolStripSeparator.Name = "toolStripSeparator";
            resources.ApplyResources(this.toolStripSeparator, "toolStripSeparator");
            this.TSBtnFile_Help.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnFile_Help, "TSBtnFile_Help");
            this.TSBtnFile_Help.Name = "TSBtnFile_Help";
            resources.ApplyResources(this.toolStrip3, "toolStrip3");
            this.toolStrip3.Items.AddRange(new ToolStripItem[] { this.TSBtnDev_SaveParam, this.TSBtnDev_WriteParam, this.TSBtnDev_ReadParam, this.toolStripSeparator9, this.TSBtnDev_PermPW, this.TSBtnDev_ResetAL });
            this.toolStrip3.Name = "toolStrip3";
            this.TSBtnDev_SaveParam.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnDev_SaveParam, "TSBtnDev_SaveParam");
            this.TSBtnDev_SaveParam.Image = Resources.SaveParam;
            this.TSBtnDev_SaveParam.Name = "TSBtnDev_SaveParam";
            this.TSBtnDev_WriteParam.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnDev_WriteParam, "TSBtnDev_WriteParam");
            this.TSBtnDev_WriteParam.Image = Resources.Upload;
            this.TSBtnDev_WriteParam.Name = "TSBtnDev_WriteParam";
            this.TSBtnDev_ReadParam.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnDev_ReadParam, "TSBtnDev_ReadParam");
            this.TSBtnDev_ReadParam.Image = Resources.download;
            this.TSBtnDev_ReadParam.Name = "TSBtnDev_ReadParam";
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            resources.ApplyResources(this.toolStripSeparator9, "toolStripSeparator9");
            this.TSBtnDev_PermPW.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.TSBtnDev_PermPW.Image = Resources.key;
            resources.ApplyResources(this.TSBtnDev_PermPW, "TSBtnDev_PermPW");
            this.TSBtnDev_PermPW.Name = "TSBtnDev_PermPW";
            this.TSBtnDev_PermPW.Click += new EventHandler(this.BtnPermPW_Click);
            this.TSBtnDev_ResetAL.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.TSBtnDev_ResetAL.Image = Resources.ResetAlarm;
            resources.ApplyResources(this.TSBtnDev_ResetAL, "TSBtnDev_ResetAL");
            this.TSBtnDev_ResetAL.Name = "TSBtnDev_ResetAL";
            this.TSBtnDev_ResetAL.Click += new EventHandler(this.BtnResetAlarm_Click);
            resources.ApplyResources(this.toolStrip5, "toolStrip5");
            this.toolStrip5.Items.AddRange(new ToolStripItem[] { this.TSBtn_EncBackup });
            this.toolStrip5.Name = "toolStrip5";
            this.TSBtn_EncBackup.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.TSBtn_EncBackup.ForeColor = SystemColors.ControlLightLight;
            this.TSBtn_EncBackup.Image = Resources.Encbackup;
            this.TSBtn_EncBackup.Name = "TSBtn_EncBackup";
            resources.ApplyResources(this.TSBtn_EncBackup, "TSBtn_EncBackup");
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.menuStripSetting, this.menuStripView, this.menuStripTool, this.menuStripWindow, this.menuStripHelp });
            this.menuStrip1.LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow;
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Name = "menuStrip1";
            this.menuStripSetting.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripDeviceSetup, this.toolStripSeparator2, this.menuStripLanguge });
            this.menuStripSetting.Name = "menuStripSetting";
            resources.ApplyResources(this.menuStripSetting, "menuStripSetting");
            this.menuStripDeviceSetup.Image = Resources.Device_Setup;
            this.menuStripDeviceSetup.Name = "menuStripDeviceSetup";
            resources.ApplyResources(this.menuStripDeviceSetup, "menuStripDeviceSetup");
            this.menuStripDeviceSetup.Tag = "Device Setup";
            this.menuStripDeviceSetup.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.menuStripLanguge.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripEnglish, this.menuStripTranditionalChinese, this.menuStripSimpleChinese });
            this.menuStripLanguge.Name = "menuStripLanguge";
            resources.ApplyResources(this.menuStripLanguge, "menuStripLanguge");
            this.menuStripEnglish.CheckOnClick = true;
            this.menuStripEnglish.Name = "menuStripEnglish";
            resources.ApplyResources(this.menuStripEnglish, "menuStripEnglish");
            this.menuStripEnglish.Tag = "en";
            this.menuStripEnglish.Click += new EventHandler(this.LangItem_Click);
            this.menuStripTranditionalChinese.CheckOnClick = true;
            this.menuStripTranditionalChinese.Name = "menuStripTranditionalChinese";
            resources.ApplyResources(this.menuStripTranditionalChinese, "menuStripTranditionalChinese");
            this.menuStripTranditionalChinese.Tag = "zh-TW";
            this.menuStripTranditionalChinese.Click += new EventHandler(this.LangItem_Click);
            this.menuStripSimpleChinese.CheckOnClick = true;
            this.menuStripSimpleChinese.Name = "menuStripSimpleChinese";
            resources.ApplyResources(this.menuStripSimpleChinese, "menuStripSimpleChinese");
            this.menuStripSimpleChinese.Tag = "zh-CN";
            this.menuStripSimpleChinese.Click += new EventHandler(this.LangItem_Click);
            this.menuStripView.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripParameter, this.menuStripAlarm, this.toolStripSeparator1, this.menuStripToolBar, this.menuStripStatusBar, this.menuStripFunctionList });
            this.menuStripView.Name = "menuStripView";
            resources.ApplyResources(this.menuStripView, "menuStripView");
            this.menuStripParameter.Image = Resources.Parameter;
            this.menuStripParameter.Name = "menuStripParameter";
            resources.ApplyResources(this.menuStripParameter, "menuStripParameter");
            this.menuStripParameter.Tag = "Parameter";
            this.menuStripParameter.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripAlarm.Image = Resources.Alarm;
            this.menuStripAlarm.Name = "menuStripAlarm";
            resources.ApplyResources(this.menuStripAlarm, "menuStripAlarm");
            this.menuStripAlarm.Tag = "Alarm";
            this.menuStripAlarm.Click += new EventHandler(this.DeviceItem_Click);
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.menuStripToolBar.Checked = true;
            this.menuStripToolBar.CheckOnClick = true;
            this.menuStripToolBar.CheckState = CheckState.Checked;
            this.menuStripToolBar.Name = "menuStripToolBar";
            resources.ApplyResources(this.menuStripToolBar, "menuStripToolBar");
            this.menuStripStatusBar.Checked = true;
            this.menuStripStatusBar.CheckOnClick = true;
            this.menuStripStatusBar.CheckState = CheckState.Checked;
            this.menuStripStatusBar.Name = "menuStripStatusBar";
            resources.ApplyResources(this.menuStripStatusBar, "menuStripStatusBar");
            this.menuStripFunctionList.Checked = true;
            this.menuStripFunctionList.CheckOnClick = true;
            this.menuStripFunctionList.CheckState = CheckState.Checked;
            this.menuStripFunctionList.Name = "menuStripFunctionList";
            resources.ApplyResources(this.menuStripFunctionList, "menuStripFunctionList");
            this.menuStripTool.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripMonitor, this.menuStripControl, this.menuStripTest, this.menuStripSave });
            this.menuStripTool.Name = "menuStripTool";
            resources.ApplyResources(this.menuStripTool, "menuStripTool");
            this.menuStripMonitor.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripStatus, this.menuStripDigitalIO });
            this.menuStripMonitor.Image = Resources.Monitor;
            this.menuStripMonitor.Name = "menuStripMonitor";
            resources.ApplyResources(this.menuStripMonitor, "menuStripMonitor");
            this.menuStripStatus.Image = Resources.Status;
            this.menuStripStatus.Name = "menuStripStatus";
            resources.ApplyResources(this.menuStripStatus, "menuStripStatus");
            this.menuStripStatus.Tag = "Status";
            this.menuStripStatus.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripDigitalIO.Image = Resources.Digital_IO;
            this.menuStripDigitalIO.Name = "menuStripDigitalIO";
            resources.ApplyResources(this.menuStripDigitalIO, "menuStripDigitalIO");
            this.menuStripDigitalIO.Tag = "Digital IO";
            this.menuStripDigitalIO.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripControl.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripTuning, this.menuStripScope });
            this.menuStripControl.Image = Resources.Contro;
            this.menuStripControl.Name = "menuStripControl";
            resources.ApplyResources(this.menuStripControl, "menuStripControl");
            this.menuStripTuning.Image = Resources.Auto_Tuning;
            this.menuStripTuning.Name = "menuStripTuning";
            resources.ApplyResources(this.menuStripTuning, "menuStripTuning");
            this.menuStripTuning.Tag = "Auto Tuning";
            this.menuStripTuning.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripScope.Image = Resources.Response;
            this.menuStripScope.Name = "menuStripScope";
            resources.ApplyResources(this.menuStripScope, "menuStripScope");
            this.menuStripScope.Tag = "Scope";
            this.menuStripScope.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripTest.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripJog, this.menuStripPosition, this.menuStripForce });
            this.menuStripTest.Image = Resources.Test;
            this.menuStripTest.Name = "menuStripTest";
            resources.ApplyResources(this.menuStripTest, "menuStripTest");
            this.menuStripJog.Image = Resources.Jog;
            this.menuStripJog.Name = "menuStripJog";
            resources.ApplyResources(this.menuStripJog, "menuStripJog");
            this.menuStripJog.Tag = "Jog";
            this.menuStripJog.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripPosition.Image = Resources.Position;
            this.menuStripPosition.Name = "menuStripPosition";
            resources.ApplyResources(this.menuStripPosition, "menuStripPosition");
            this.menuStripPosition.Tag = "Position";
            this.menuStripPosition.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripForce.Image = Resources.Force_Output;
            this.menuStripForce.Name = "menuStripForce";
            resources.ApplyResources(this.menuStripForce, "menuStripForce");
            this.menuStripForce.Tag = "Forced Output";
            this.menuStripForce.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripSave.DropDownItems.AddRange(new ToolStripItem[] { this.MenuStripStdMotor });
            resources.ApplyResources(this.menuStripSave, "menuStripSave");
            this.menuStripSave.Name = "menuStripSave";
            this.menuStripSave.Click += new EventHandler(this.menuStripSave_Click);
            resources.ApplyResources(this.MenuStripStdMotor, "MenuStripStdMotor");
            this.MenuStripStdMotor.Name = "MenuStripStdMotor";
            this.MenuStripStdMotor.Click += new EventHandler(this.MenuStripStdMotor_Click);
            this.menuStripWindow.Name = "menuStripWindow";
            resources.ApplyResources(this.menuStripWindow, "menuStripWindow");
            this.menuStripHelp.DropDownItems.AddRange(new ToolStripItem[] { this.menuStripUpdateFW, this.menuStripUpdateEnc, this.menuStripAbout });
            this.menuStripHelp.Name = "menuStripHelp";
            resources.ApplyResources(this.menuStripHelp, "menuStripHelp");
            this.menuStripUpdateFW.Name = "menuStripUpdateFW";
            resources.ApplyResources(this.menuStripUpdateFW, "menuStripUpdateFW");
            this.menuStripUpdateFW.Tag = "Firmware Update";
            this.menuStripUpdateFW.Click += new EventHandler(this.DeviceItem_Click);
            resources.ApplyResources(this.menuStripUpdateEnc, "menuStripUpdateEnc");
            this.menuStripUpdateEnc.Name = "menuStripUpdateEnc";
            this.menuStripUpdateEnc.Tag = "Encoder Update";
            this.menuStripUpdateEnc.Click += new EventHandler(this.DeviceItem_Click);
            this.menuStripAbout.Name = "menuStripAbout";
            resources.ApplyResources(this.menuStripAbout, "menuStripAbout");
            this.menuStripAbout.Tag = "About";
            this.menuStripAbout.Click += new EventHandler(this.DeviceItem_Click);
            this.statusStrip1.GripMargin = new Padding(1);
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.statusStripMsg, this.statusStripVersion, this.statusStripBuadrate, this.statusStripState, this.statusStripProgress });
            resources.ApplyResources(this.statusStrip1, "statusStrip1");
            this.statusStrip1.Name = "statusStrip1";
            this.statusStripMsg.BorderSides = ToolStripStatusLabelBorderSides.All;
            resources.ApplyResources(this.statusStripMsg, "statusStripMsg");
            this.statusStripMsg.Margin = new Padding(3, 2, 3, 1);
            this.statusStripMsg.Name = "statusStripMsg";
            this.statusStripMsg.Spring = true;
            this.statusStripVersion.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.statusStripVersion.Margin = new Padding(3, 2, 3, 1);
            this.statusStripVersion.Name = "statusStripVersion";
            resources.ApplyResources(this.statusStripVersion, "statusStripVersion");
            this.statusStripBuadrate.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.statusStripBuadrate.Margin = new Padding(3, 2, 3, 1);
            this.statusStripBuadrate.Name = "statusStripBuadrate";
            resources.ApplyResources(this.statusStripBuadrate, "statusStripBuadrate");
            this.statusStripState.BorderSides = ToolStripStatusLabelBorderSides.All;
            this.statusStripState.Margin = new Padding(3, 2, 3, 1);
            this.statusStripState.Name = "statusStripState";
            resources.ApplyResources(this.statusStripState, "statusStripState");
            this.statusStripProgress.Margin = new Padding(3, 2, 1, 1);
            this.statusStripProgress.Name = "statusStripProgress";
            resources.ApplyResources(this.statusStripProgress, "statusStripProgress");
            resources.ApplyResources(this.BottomToolStripPanel, "BottomToolStripPanel");
            this.BottomToolStripPanel.Name = "BottomToolStripPanel";
            this.BottomToolStripPanel.Orientation = Orientation.Horizontal;
            this.BottomToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            resources.ApplyResources(this.TopToolStripPanel, "TopToolStripPanel");
            this.TopToolStripPanel.Name = "TopToolStripPanel";
            this.TopToolStripPanel.Orientation = Orientation.Horizontal;
            this.TopToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            resources.ApplyResources(this.RightToolStripPanel, "RightToolStripPanel");
            this.RightToolStripPanel.Name = "RightToolStripPanel";
            this.RightToolStripPanel.Orientation = Orientation.Horizontal;
            this.RightToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            resources.ApplyResources(this.LeftToolStripPanel, "LeftToolStripPanel");
            this.LeftToolStripPanel.Name = "LeftToolStripPanel";
            this.LeftToolStripPanel.Orientation = Orientation.Horizontal;
            this.LeftToolStripPanel.RowMargin = new Padding(3, 0, 0, 0);
            resources.ApplyResources(this.ContentPanel, "ContentPanel");
            this.TSBtnScope_SinErr.DisplayStyle = ToolStripItemDisplayStyle.Image;
            resources.ApplyResources(this.TSBtnScope_SinErr, "TSBtnScope_SinErr");
            this.TSBtnScope_SinErr.Name = "TSBtnScope_SinErr";
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.toolStripContainer1);
            base.Controls.Add(this.menuStrip1);
            base.Controls.Add(this.statusStrip1);
            this.HelpButton = true;
            base.MainMenuStrip = this.menuStrip1;
            base.Name = "FormMain";
            base.Load += new EventHandler(this.FormMain_Load);
            FormClosed += FormMain_Closed;
            this.toolStripContainer1.ContentPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer1.TopToolStripPanel.PerformLayout();
            this.toolStripContainer1.ResumeLayout(false);
            this.toolStripContainer1.PerformLayout();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.toolStrip4.ResumeLayout(false);
            this.toolStrip4.PerformLayout();
            this.toolStrip2.ResumeLayout(false);
            this.toolStrip2.PerformLayout();
            this.toolStrip3.ResumeLayout(false);
            this.toolStrip3.PerformLayout();
            this.toolStrip5.ResumeLayout(false);
            this.toolStrip5.PerformLayout();
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
