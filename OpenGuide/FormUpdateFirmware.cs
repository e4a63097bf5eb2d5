/*
 * Runs a docked wizard that updates drive firmware over a serial port, with StepNo naming the
 * current step. Each InitStepNN sets StepNo and the instruction text, and many of them call their
 * HandleStepNN directly; buttonNext_Click and btnOpen_Click route clicks to handlers by StepNo.
 * Two links share the port: Driver uses the parameter protocol to detect application mode and read
 * device info, and LCDriver sends loader commands and image data. Steps such as CheckMode and
 * HandleStep12 drop one link before opening the other. LCDriver state changes, marshalled through
 * BeginInvoke, re-enter HandleStep11 or HandleStep13 to push chunks, and FinishBurnInTimer
 * finishes each unit once HandleStep13 sets callFinishBurnIn.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Windows.Forms;
using System.Xml;
using SerialDriverLib;
using System.Threading;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    /*  step00: check mode
     *  step01: select image file
     *  step02: inspection the image file
     *  step03: select loader image file [loader upload]
     *  step04: inform to upgrade
     *  step10: upgrade start
     *  step11: upgrade step 1. load boot code
     *  step12: upgrade step 2. erase flash memory
     *  step13: upgrade step 3. program flash memory
     *  step20: finish upgrade firmware
     *  step90: cannot upgrade now
     * 
     *                 no boot|<===========================<<============================================|
     *  (step00)-->[check mode]-->(step01)-->[check file]-->(step02)-->[inform to upgrade]-->(step04)==>[upgrade]==>(step20)=>[finish]
     *                                                         ||
     *                         app and boot|==>(step03)==>[booting with sci]==>[to ocp mode]==>(step10)==>[to burn-in]
     */
    public partial class FormUpdateFirmware : DockContent
    {
        #region Constant
        /// <summary>
        /// Idx_BootLoaderVer lies inside the device-info window
        /// DevInfoBase..DevInfoBase+DevInfoSize-1 (0x2000..0x23FF). ReceiveParamPacket maps replies
        /// in that window to array slots, and CheckMode sends Idx_BootLoaderVer - DevInfoBase =
        /// 0x0B as a raw offset when the drive is in boot mode.
        /// </summary>
        const ushort
            Idx_BootLoaderVer   = 0x200B,
            DevInfoBase         = 0x2000,
            DevInfoSize         = 0x0400;
        #endregion Constant
        #region Member
        /// <summary>
        /// Set by CheckMode in boot mode, or by ReceiveParamPacket when a reply for index 0x200B
        /// arrives. CheckMode treats zero as "no bootloader". InitVariable resets it to zero, so a
        /// stale value from an earlier run cannot turn into APP_BL.
        /// </summary>
        int BootLoaderVer = 0;
        /// <summary>
        /// Chosen per target in comboBox2_SelectedIndexChanged. When true, HandleStep02 loads a
        /// loader stream for components 1 and 2, the wizard passes through step 03, and
        /// HandleStep11 uploads that loader in chunks before flashing.
        /// </summary>
        bool BootFromSCI = false;
        /// <summary>
        /// Holds the result of the last LCDriver.Initialize call made in step 03; the code shown
        /// only assigns it.
        /// </summary>
        bool SCIBootInit = false;
        /// <summary>
        /// Filename substrings used both to build the OpenFile filter and to accept dropped files.
        /// An empty FileFilter2 means the filter has a single entry.
        /// </summary>
        string FileFilter1 = string.Empty;
        string FileFilter2 = string.Empty;
        string StartupPath = Application.StartupPath;
        /// <summary>
        /// Scratch folder: HandleStep02 creates it, has packages extracted or single files copied
        /// into it, and deletes it recursively once every image stream is held in memory.
        /// </summary>
        string ExtractDirPath = (Application.StartupPath + @"\UpdateTemp");
        /// <summary>
        /// Filled by FuncTool.transDevInfo in GetDevInfo and handed to FuncTool.PackageChecker,
        /// which also fills PackageInfo by ref.
        /// </summary>
        DEV_INFO DeviceInfo;
        PKG_INFO PackageInfo;
        /// <summary>
        /// Non-null only while GetDevInfo is running. During that window ReceiveParamPacket writes
        /// each received word into pDeviceInfo and marks its slot in pCheckTable. At other times
        /// both are null and device-info replies are dropped.
        /// </summary>
        ushort[] pDeviceInfo;
        bool[] pCheckTable;
        /// <summary>
        /// Per-unit burn records, allocated with 12 slots when the form is shown. PackageChecker
        /// fills the slots and BurnInUnitNum for zip targets; single-file targets use slot 0 only.
        /// </summary>
        TARGET_INFO[] BurnInUnit;
        /// <summary>
        /// BurnInUnitNum is how many units are queued. BurnInUnitCnt is the index of the unit being
        /// burned; FinishBurnIn increments it and loops while it is below BurnInUnitNum.
        /// </summary>
        ushort BurnInUnitNum = 0;
        ushort BurnInUnitCnt = 0;
        /// <summary>
        /// Result of CheckMode. NONE keeps the wizard at step 00, BL forces the CPU target, and
        /// APP_BL makes HandleStep11 switch the drive into boot mode before flashing.
        /// </summary>
        DRV_MODE DriveActiveMode = DRV_MODE.NONE;
        string SelectBurnInTarget = string.Empty;
        /// <summary>
        /// Which list feeds comboBox2 depends on a file check in the constructor. The name strings
        /// must match the literals tested in comboBox2_SelectedIndexChanged and HandleStep02.
        /// </summary>
        string[] BurnInTarget_USER = new string[] {"CallenoDriver", "Bootloader", "CPU"};
        string[] BurnInTarget_RD = new string[] { "CallenoDriver", "Bootloader", "CPU",
                                                  "SL0_CPU","SL0_FPGA_8Mb","SL0_FPGA_16Mb",
                                                  "SL1_FPGA", "SL2_FPGA","ADDON_FPGA"
        };
        DevCollection Driver;
        LoaderComm LCDriver;
        COMPort RS232;
        OpenFileDialog OpenFile;
        /// <summary>
        /// Baud rates read from DeviceSetup.xml. CheckMode tries them from the last entry back to
        /// the first.
        /// </summary>
        List<int> BaudRateTable = new List<int>();
        /// <summary>
        /// Set by HandleStep13 once every packet is acknowledged and consumed by
        /// FinishBurnInTimer_Tick. FinishBurnIn therefore runs from the timer tick and not inside
        /// the state-change dispatch.
        /// </summary>
        bool callFinishBurnIn = false;
        /// <summary>
        /// Measures the time from the start of step 13 to the end of FinishBurnIn for the current
        /// unit.
        /// </summary>
        Stopwatch Watch = new Stopwatch();
        int StepNo = 0x00;
        /// <summary>
        /// Zero for non-CPU targets, and 1 or 2 for CPU targets. It becomes CmpntType for CPU
        /// images and is passed to getBurnInTarget. A value of 1 after the last unit starts a
        /// second pass for CPU 2.
        /// </summary>
        ushort CPUNo = 0;
        #endregion Member
        #region Function
        /// <summary>
        /// Connects the two links, builds the controls, loads the baud table and picks the target
        /// list. Step 00 itself starts later, from EnterTimer.
        /// </summary>
        public FormUpdateFirmware(DrvResource drvRes)
        {
            Driver = drvRes.Servo;
            LCDriver = new LoaderComm();
            // The handler only queues work with BeginInvoke, so the state machine always runs on
            // the thread that owns the form.
            LCDriver.UnBlockStateChanged += UnblockStateChangedEvent;
            // The "as" cast yields null if the device registered under COMPort.DevName is not a
            // COMPort; CheckMode later sets BaudRate on this object.
            RS232 = Driver.SelectDev(COMPort.DevName) as COMPort;

            // Must run before any control field below is touched, because it creates every
            // control.
            InitializeComponent();

            // OpenFile.FileName also serves as the "file chosen" state of the wizard: an empty
            // string means no file has been picked yet.
            OpenFile = new OpenFileDialog();
            OpenFile.RestoreDirectory = true;
            OpenFile.InitialDirectory = StartupPath;

            #region Drag and drop function
            textBox1.AllowDrop = true;
            textBox1.DragEnter += textBox1_DragEnter;
            textBox1.DragDrop += textBox1_DragDrop;
            #endregion

            #region Load BaudRate table
            XmlDocument xmlTable = new XmlDocument();
            // DeviceSetup.xml must exist in the startup folder and contain this node path. Load
            // throws if the file is missing, and Convert.ToInt32 throws on item text that is not
            // numeric.
            xmlTable.Load(StartupPath + "\\DeviceSetup.xml");
            XmlNode root = xmlTable.SelectSingleNode("Configuration/Category[@Name='SerialPort']/ListItem[@Name='Baudrate']");

            foreach (XmlNode node in root.SelectNodes("Item")) {
                BaudRateTable.Add(Convert.ToInt32(node.InnerText));
            }
            #endregion

            #region Init UI
            comboBox1.Enabled = false;
            comboBox2.Enabled = false;
            // Checking this box raises checkBox1_CheckedChanged, which sets the loader packet size
            // to 48.
            checkBox1.Checked = true;
            progressBar1.Visible = true;
            // The longer target list, including slave and FPGA targets, is offered only when this
            // file exists.
            if (File.Exists("C:\\key.txt")) {
                comboBox2.DataSource = BurnInTarget_RD;
            } else {
                comboBox2.DataSource = BurnInTarget_USER;
            }
            #endregion
        }

        //Form Ctrl
        private void FormUpdateFirmware_Shown(object sender, EventArgs e)
        {
            BurnInUnit = new TARGET_INFO[12];
            DeviceInfo = new DEV_INFO();
            PackageInfo = new PKG_INFO();

            checkBox2.Enabled = true;
            // When this changes the selection, comboBox2_SelectedIndexChanged resets CPUNo, the
            // SCI flag, the filters and the chosen file.
            comboBox2.SelectedItem = "CallenoDriver";

            // Runs every 500 ms for the life of the form and acts only while callFinishBurnIn is
            // set.
            FinishBurnInTimer.Enabled = true;
            // Subscribing here lets CheckMode receive the bootloader version reply during step 00.
            Driver.RecvParameters += ReceiveParamPacket;
            InfoTextBox.Clear();
            EnterTimer.Start();
        }

        /// <summary>
        /// Only step 20 closes without asking. On every other step, including 00 and 90, the user
        /// must confirm in the current language, and choosing Cancel keeps the form open.
        /// </summary>
        private void FormUpdateFirmware_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.StepNo == 20) {
                return;
            }

            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    if (MessageBox.Show("更新未完成.\r\n\r\n確定離開?", "確定", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel) {
                        e.Cancel = true;
                    }
                    break;
                case "zh-CN":
                    if (MessageBox.Show("更新未完成.\r\n\r\n确定离开?", "确定", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel) {
                        e.Cancel = true;
                    }
                    break;
                default:
                    if (MessageBox.Show("Update hasn't been completed.\r\n\r\nDo you want to exit?", "Confirm", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.Cancel) {
                        e.Cancel = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Undoes the Shown subscriptions and closes the loader link so the port is released.
        /// </summary>
        private void FormUpdateFirmware_FormClosed(object sender, FormClosedEventArgs e)
        {
            Driver.RecvParameters -= ReceiveParamPacket;
            FinishBurnInTimer.Enabled = false;
            LCDriver.Close();
            BurnInUnit = null;
        }

        //Step Func
        private void InitPortList()
        {
            string[] strList = SerialPort.GetPortNames();
            if (comboBox1.Items.Count != strList.Length) {
                object LastItem = comboBox1.SelectedItem;
                comboBox1.Items.Clear();
                comboBox1.Items.AddRange(SerialPort.GetPortNames());
                if (LastItem != null && comboBox1.Items.Contains(LastItem)) {
                    comboBox1.SelectedItem = LastItem;
                } else {
                    comboBox1.SelectedIndex = comboBox1.Items.Count - 1;
                }
            }
        }

        /// <summary>
        /// Clears per-attempt counters before a fresh detection. A progress maximum of 0 leaves the
        /// bar empty until a step sets its own range.
        /// </summary>
        private void InitVariable()
        {
            CPUNo = 0x00;
            BurnInUnitNum = 0;
            BurnInUnitCnt = 0x00;
            BootLoaderVer = 0x00;
            BootFromSCI = false;
            SCIBootInit = false;
            progressBar1.Value = 0;
            progressBar1.Maximum = 0;
        }

        /// <summary>
        /// Entry point from EnterTimer and from the retry on step 90. It resets state and runs
        /// detection at once; if detection fails, pressing Next at step 00 calls HandleStep00
        /// again.
        /// </summary>
        private void InitStep00()
        {
            StepNo = 0x00;
            InitVariable();

            groupBox1.Visible = true;
            btnOpen.Enabled = false;
            btnNext.Enabled = true;
            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    PBlabel1.Text =
@"步驟 0
							辨識驅動器模式";
                    PBlabel2.Text =
@"操作步驟 :
							1. 請確認驅動器上電
							2. 請確認連接USB
							3. 按 '下一步' 連接驅動器";
                    break;
                case "zh-CN":
                    PBlabel1.Text =
@"步骤 0
							辨识驱动器模式";
                    PBlabel2.Text =
@"操作步骤 :
							1. 请确认驱动器上电
							2. 请确认连接USB
							3. 按 '下一步' 连接驱动器";
                    break;
                default:
                    PBlabel1.Text =
@"Step 0
							Check drive mode";
                    PBlabel2.Text =
@"Operation Step:
							1. Please power on driver.
							2. Please connect USB port.
							3. Press 'Next' button to connect driver.";
                    break;
            }

            InfoTextBox.Text = "";
            HandleStep00();
        }

        /// <summary>
        /// Stays at step 00 when no port is set or no drive answers; otherwise it records the mode
        /// and moves on to file selection.
        /// </summary>
        private void HandleStep00()
        {
            InitPortList();

            if (LCDriver.PortName == string.Empty) {
                return;
            }

            // The assignment inside the condition keeps the mode for GetDevInfo and HandleStep11.
            if ((DriveActiveMode = CheckMode()) == DRV_MODE.NONE) {
                return;
            }

            // A drive already in boot mode is flashed as a CPU image. This selection raises
            // comboBox2_SelectedIndexChanged, which runs InitStep01 with CPUNo 1, and InitStep01
            // then runs again below.
            if (DriveActiveMode == DRV_MODE.BL) {
                comboBox2.SelectedItem = "CPU";
            }

            InitStep01();
        }

        /// <summary>
        /// Example title suffix: CPUNo 2 gives "(CPU2)" and CPUNo 0 gives "(zip)". When a file is
        /// already chosen, the dialog is skipped and the file goes straight to step 02.
        /// </summary>
        private void InitStep01()
        {
            StepNo = 0x01;
            BurnInUnitCnt = 0;
            progressBar1.Value = 0;

            groupBox1.Visible = true;
            btnOpen.Enabled = true;
            btnNext.Enabled = false;
            string unitInfo = CPUNo != 0 ? "(CPU" + CPUNo + ")" : "(zip)";
            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    PBlabel1.Text =
@"步驟 1
							燒錄檔案檢查" + unitInfo;
                    PBlabel2.Text =
@"操作步驟 :
							1. 請選擇欲燒錄之檔案
							2. 按 '下一步' 執行檔案檢查
							3. 檔案檢查中，請稍後...";
                    break;
                case "zh-CN":
                    PBlabel1.Text =
@"步骤 1
							刻录档案检查" + unitInfo;
                    PBlabel2.Text =
@"操作步骤 :
							1. 请选择欲烧录之档案
							2. 按 '下一步' 执行档案检查
							3. 档案检查中，请稍后...";
                    break;
                default:
                    PBlabel1.Text =
@"Step 1
							Check burn-in file" + unitInfo;
                    PBlabel2.Text =
@"Operation Step:
							1. Please select image file.
							2. Press 'Next' button to check file.
							3. Checking file. Please wait...";
                    break;
            }

            if (OpenFile.FileName != string.Empty) {
                HandleStep01(false);
            }
        }

        /// <summary>
        /// forceRead comes from the Open button and always shows the dialog. Cancelling the dialog
        /// leaves the wizard at its current step with Next disabled.
        /// </summary>
        private void HandleStep01(bool forceRead)
        {
            if (forceRead == true || (OpenFile.FileName == string.Empty)) {
                if (OpenFile.ShowDialog() != DialogResult.OK) {
                    return;
                }

                textBox1.Text = OpenFile.FileName;
            }

            InitStep02();
        }

        /// <summary>
        /// Only arms Next; the file is actually checked in HandleStep02 when Next is pressed.
        /// </summary>
        private void InitStep02()
        {
            StepNo = 0x02;
            btnNext.Enabled = true;
        }

        /// <summary>
        /// Validates the chosen file, builds the burn unit list, loads every image (and loader, for
        /// SCI targets) into memory, then picks step 03, 04 or 10.
        /// </summary>
        private void HandleStep02()
        {
            #region Local Variable
            bool haveBootStage = false;
            string dspName = string.Empty;
            string lastDspName = string.Empty;
            string loaderPath = string.Empty;
            string SpImageExt = ".out";
            #endregion

            #region Check file
            // Next stays disabled on every early return below, so recovery goes through Open
            // (StepNo 2 is still accepted there), a target change, or closing the form.
            btnNext.Enabled = false;

            // check file exist
            PBlabel2.SetLineColor(3, Color.Blue);
            // A missing file clears the choice and sends the wizard back to step 01.
            if (!File.Exists(OpenFile.FileName)) {
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        MessageBox.Show("檔案不存在，請重新選擇檔案。", "錯誤", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case "zh-CN":
                        MessageBox.Show("档案不存在，请重新选择档案。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    default:
                        MessageBox.Show("File is not exist.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }

                textBox1.Clear();
                OpenFile.FileName = string.Empty;
                InitStep01();
                return;
            }

            // Does nothing if the folder already exists.
            Directory.CreateDirectory(ExtractDirPath);
            #endregion

            #region Analysis update package
            // Both zip targets count as having a boot stage, but only the first one reads device
            // info before the package is checked.
            if (SelectBurnInTarget == "CallenoDriver" || SelectBurnInTarget == "Bootloader") {
                haveBootStage = true;
                if (SelectBurnInTarget == "CallenoDriver") {
                    // On failure Open is disabled as well, leaving the wizard stalled at step 02
                    // until the target changes or the form closes.
                    if (!GetDevInfo()) {
                        //fail to get device information
                        this.btnOpen.Enabled = false;
                        return;
                    }
                }
                // Extracts the package into ExtractDirPath and fills PackageInfo, the BurnInUnit
                // slots and BurnInUnitNum through ref parameters.
                if (!FuncTool.PackageChecker(SelectBurnInTarget, OpenFile.FileName, ExtractDirPath, DeviceInfo, ref PackageInfo,
                                                ref BurnInUnit, ref BurnInUnitNum)) {
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    InfoTextBox.AppendText(FuncTool.ErrorMessage + Environment.NewLine);
                    return;
                }

                InfoTextBox.SelectionColor = Color.Black;
                InfoTextBox.AppendText("~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~" + Environment.NewLine +
                                       " ** File Name    ** " + PackageInfo.PkgName + Environment.NewLine +
                                       " ** File Version ** " + PackageInfo.PkgVersion + Environment.NewLine +
                                       "~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~~" + Environment.NewLine);

                #region Display burn in unit
                dspName = "";
                lastDspName = "";
                // Prints one dark-red module header each time the location and type text changes,
                // followed by a gray row for every component. Example: three units of the same
                // module give one header, which shows the first unit's versions, and three
                // component rows.
                for (int crit = 0; crit < BurnInUnitNum; crit++) {
                    dspName = "[" + FuncTool.getBurnInInfo((MODHW_LOC)BurnInUnit[crit].ModHwLoc) + "]" + "\t" +
                              FuncTool.getBurnInInfo((MOD_TYPE)BurnInUnit[crit].ModType);
                    if (dspName != lastDspName) {
                        InfoTextBox.SelectionColor = Color.DarkRed;
                        InfoTextBox.AppendText(dspName + "\tNow Ver: " + FuncTool.getVer(BurnInUnit[crit].ModOldFwVer) + "\t" +
                                                                     "New Ver: " + FuncTool.getVer(BurnInUnit[crit].ModNewFwVer) + Environment.NewLine);
                        lastDspName = dspName;
                    }
                    InfoTextBox.SelectionColor = Color.Gray;
                    InfoTextBox.AppendText("\t" + FuncTool.getBurnInInfo((CMPNT_TYPE)BurnInUnit[crit].CmpntType) + "\t\t" +
                                                "Now Ver: " + FuncTool.getVer(BurnInUnit[crit].CmpntOldFwVer) + "\t" +
                                                "New Ver: " + FuncTool.getVer(BurnInUnit[crit].CmpntNewFwVer) + Environment.NewLine);
                }
                #endregion
            } else {
                // Single-file targets copy the chosen file into the scratch folder, overwriting
                // any file of the same name, and queue it as the only unit.
                BurnInUnit[0].FilePath = ExtractDirPath + @"\" + Path.GetFileName(OpenFile.FileName);
                File.Copy(OpenFile.FileName, BurnInUnit[0].FilePath, true);
                BurnInUnitNum = 1;

                // For CPU targets the component number is CPUNo, so the second CPU pass writes 2
                // here.
                if (SelectBurnInTarget == "CPU" || SelectBurnInTarget == "SL0_CPU") {
                    BurnInUnit[0].ModHwLoc = 0x01;
                    BurnInUnit[0].ModType = 0x01;
                    BurnInUnit[0].CmpntType = CPUNo;
                } else if (SelectBurnInTarget == "SL0_FPGA_8Mb") {
                    BurnInUnit[0].ModHwLoc = 0x01;
                    BurnInUnit[0].ModType = 0x01;
                    BurnInUnit[0].CmpntType = 32;
                } else if (SelectBurnInTarget == "SL0_FPGA_16Mb") {
                    BurnInUnit[0].ModHwLoc = 0x01;
                    BurnInUnit[0].ModType = 0x01;
                    BurnInUnit[0].CmpntType = 33;
                } else if (SelectBurnInTarget == "SL1_FPGA") {
                    BurnInUnit[0].ModHwLoc = 0xa1;
                    BurnInUnit[0].ModType = 0x00;
                    BurnInUnit[0].CmpntType = 32;
                } else if (SelectBurnInTarget == "SL2_FPGA") {
                    BurnInUnit[0].ModHwLoc = 0xa2;
                    BurnInUnit[0].ModType = 0x00;
                    BurnInUnit[0].CmpntType = 32;
                }
            }
            #endregion

            #region Transfer image file
            for (int i = 0; i < BurnInUnitNum; i++) {
                // Only components 1 and 2 get a loader, named after the component. Example:
                // CmpntType 2 reads StartupPath\Tool\OpenDriveLoader_cpu02.b00.
                if (BootFromSCI) {
                    loaderPath = string.Empty;
                    if (BurnInUnit[i].CmpntType == 0x01 ||
                        BurnInUnit[i].CmpntType == 0x02) {
                        loaderPath = StartupPath + @"\Tool\OpenDriveLoader_cpu0" + BurnInUnit[i].CmpntType + ".b00";
                    }

                    if (loaderPath != string.Empty) {
                        BurnInUnit[i].LoaderStream = new List<byte>();
                        FuncTool.ReadImageStreamFile(loaderPath, BurnInUnit[i].LoaderStream);
                    }
                }

                // Files ending in .out (in any case) are converted to a binary temp file in the
                // current directory, which replaces the unit's FilePath. File.Delete does not
                // throw when the file is absent, so the delete is harmless for units that were not
                // converted.
                string convertFile = @".\ImageStreamFile.tmp";
                if (Path.GetExtension(BurnInUnit[i].FilePath).ToLower() == SpImageExt) {
                    if (!FuncTool.ConvertOutfile2Binary(StartupPath, BurnInUnit[i].FilePath, convertFile)) {
                        InfoTextBox.SelectionColor = Color.DarkRed;
                        InfoTextBox.AppendText(FuncTool.ErrorMessage + Environment.NewLine);
                        return;
                    }

                    BurnInUnit[i].FilePath = convertFile;
                }

                BurnInUnit[i].ImageStream = new List<byte>();
                FuncTool.ReadImageStreamFile(BurnInUnit[i].FilePath, BurnInUnit[i].ImageStream);
                File.Delete(convertFile);
            }
            // Runs only after every image stream is in memory, because FilePath may still point
            // into this folder.
            Directory.Delete(ExtractDirPath, true);
            #endregion

            #region Go Next Step
            // SCI targets go to the loader step first, even the bootloader zip, which also has a
            // boot stage. Other zip targets stop for confirmation at step 04, and the remaining
            // targets start flashing at once.
            if (BootFromSCI) {
                InitStep03();
            } else if (haveBootStage) {
                InitStep04();
            } else {
                InitStep10();
            }
            #endregion
        }

        /// <summary>
        /// Component 1 needs a power reset: the text asks for it, Driver is dropped and
        /// LCDriver.Initialize(4) runs, and Next then leads to HandleStep03. Component 2 goes to
        /// HandleStep03 at once. Other component numbers only wait for Next.
        /// </summary>
        private void InitStep03()
        {
            StepNo = 0x03;
            btnNext.Enabled = true;
            btnOpen.Enabled = false;
            groupBox1.Visible = false;

            #region burning loader - open a window tell to disconnect.
            if (BurnInUnit[BurnInUnitCnt].CmpntType == 0x01) {
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        PBlabel1.Text =
@"步驟 2
							開機ROM與環境初始化";
                        PBlabel2.Text =
@"操作步驟 :
							1. 請連接驅動器
							2. 請重置驅動器電源
							3. 按 '下一步' 執行下一步驟";
                        break;
                    case "zh-CN":
                        PBlabel1.Text =
@"步骤 2
							开机ROM与环境初始化";
                        PBlabel2.Text =
@"操作步骤 :
							1. 请连接驱动器
							2. 请重置驱动器电源
							3. 按“下一步”执行下一步骤";
                        break;
                    default:
                        PBlabel1.Text =
@"Step 2
							Initialize the boot ROM and Environment";
                        PBlabel2.Text =
@"Operation Step:
							1. Please plug in drive.
							2. Please reset the power of drive.
							3. Press 'Next' button to next step.";
                        break;
                }

                Driver.Disconnect();
                // On failure the message is shown in the current language and the wizard stays at
                // step 03 with Next enabled, so the user can retry.
                if (!(SCIBootInit = LCDriver.Initialize(4))) {
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    switch (Properties.Settings.Default.Main_Language) {
                        case "zh-TW":
                            InfoTextBox.AppendText(LCDriver.ErrorMessage_TW + Environment.NewLine);
                            break;
                        case "zh-CN":
                            InfoTextBox.AppendText(LCDriver.ErrorMessage_CN + Environment.NewLine);
                            break;
                        default:
                            InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                            break;
                    }
                    return;
                }
                #endregion
            }    //bootstage
            else {
                if (BurnInUnit[BurnInUnitCnt].CmpntType == 0x02) {
                    HandleStep03();
                }
            }
        }

        /// <summary>
        /// Also entered from FinishBurnIn for each further unit under SCI. Only component 1 runs
        /// Initialize(5). The link then opens at 9600 baud, and a single 'A' byte must be accepted
        /// before flashing starts.
        /// </summary>
        private void HandleStep03()
        {

            if (BurnInUnit[BurnInUnitCnt].CmpntType == 0x01) {
                if (!(SCIBootInit = LCDriver.Initialize(5))) {
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    switch (Properties.Settings.Default.Main_Language) {
                        case "zh-TW":
                            InfoTextBox.AppendText(LCDriver.ErrorMessage_TW + Environment.NewLine);
                            break;
                        case "zh-CN":
                            InfoTextBox.AppendText(LCDriver.ErrorMessage_CN + Environment.NewLine);
                            break;
                        default:
                            InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                            break;
                    }
                    return;
                }
            } //end burning bl

            if (!LCDriver.Open(9600)) {
                InfoTextBox.SelectionColor = Color.DarkRed;
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        InfoTextBox.AppendText(LCDriver.ErrorMessage_TW + Environment.NewLine);
                        break;
                    case "zh-CN":
                        InfoTextBox.AppendText(LCDriver.ErrorMessage_CN + Environment.NewLine);
                        break;
                    default:
                        InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                        break;
                }
                return;
            }
            if (!LCDriver.SBR_Write_Block(new byte[] { (byte)'A' })) {
                InfoTextBox.SelectionColor = Color.DarkRed;
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        InfoTextBox.AppendText("連接 boot ROM 失敗!!!" + Environment.NewLine);
                        break;
                    case "zh-CN":
                        InfoTextBox.AppendText("连接 boot ROM 失败!!!" + Environment.NewLine);
                        break;
                    default:
                        InfoTextBox.AppendText("Failed to connect boot ROM!!!" + Environment.NewLine);
                        break;
                }
                return;
            }
            InitStep10();
        }


        /// <summary>
        /// A confirmation page only: nothing is sent to the drive until Next calls HandleStep04.
        /// </summary>
        private void InitStep04()
        {
            StepNo = 0x04;
            btnNext.Enabled = true;
            btnOpen.Enabled = false;
            groupBox1.Visible = false;
            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    PBlabel1.Text =
@"步驟 2
							檔案檢查成功，請確認執行燒錄";
                    PBlabel2.Text =
@"操作步驟 :
							1. 請確認下列燒錄資訊
							2. 若確認燒錄，請按 '下一步' 執行韌體燒錄";
                    break;
                case "zh-CN":
                    PBlabel1.Text =
@"步骤 2
							档案检查成功，请确认执行刻录";
                    PBlabel2.Text =
@"操作步骤 :
							1. 请确认下列刻录信息
							2. 若确认刻录，请按 '下一步' 执行韧体刻录";
                    break;
                default:
                    PBlabel1.Text =
@"Step 2
							Make sure to firmware update.";
                    PBlabel2.Text =
@"Operation Step:
							1. Please check device and package information.
							2. Press 'Next' button to next step.";
                    break;
            }
        }

        private void HandleStep04()
        {
            InitStep10();
        }

        private void InitStep10()
        {
            StepNo = 10;
            btnNext.Enabled = false;
            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    PBlabel1.Text =
@"步驟 3
							韌體更新...";
                    PBlabel2.Text =
@"操作步驟 :
							1. 載入loader
							2. 清除快閃記憶體
							3. 寫入程式至快閃記憶體";
                    break;
                case "zh-CN":
                    PBlabel1.Text =
@"步骤 3
							韧体更新...";
                    PBlabel2.Text =
@"操作步骤 :
							1. 载入loader
							2. 清除闪存
							3. 写入程序至闪存";
                    break;
                default:
                    PBlabel1.Text =
@"Step 3
							Update firmware...";
                    PBlabel2.Text =
@"Operation Step:
							1. Upload the loader to drive.
							2. Erase the flash memory. 
							3. Program the flash memory.";
                    break;
            }
            InitStep11();
        }

        /// <summary>
        /// Under SCI the progress bar doubles as a byte cursor into the loader stream, so its
        /// maximum is the loader length. Otherwise it shows the fixed 100-tick wait in
        /// HandleStep11.
        /// </summary>
        private void InitStep11()
        {
            StepNo = 11;
            PBlabel2.SetLineColor(1, Color.Blue);
            progressBar1.Value = 0;
            if (BootFromSCI) {
                progressBar1.Maximum = BurnInUnit[BurnInUnitCnt].LoaderStream.Count;
            } else {
                progressBar1.Maximum = 100;
            }
            HandleStep11();
        }

        /// <summary>
        /// Under SCI this runs again after each LCDriver state change. End with bytes left, or
        /// Progress, sends the next chunk. End with the cursor at the maximum moves on to step 12.
        /// Any other state logs a failure and leaves the wizard at step 11.
        /// </summary>
        private void HandleStep11()
        {
            if (BootFromSCI) {
                switch (LCDriver.UnBlockState) {
                    case UnBlockState.End:
                        if (progressBar1.Value != progressBar1.Maximum) {
                            UploadLoader();
                        } else {
                            PBlabel2.SetLineColor(1, PBlabel2.ForeColor);
                            InitStep12();
                        }
                        break;
                    case UnBlockState.Progress:
                        UploadLoader();
                        break;
                    default:
                        InfoTextBox.SelectionColor = Color.DarkRed;
                        switch (Properties.Settings.Default.Main_Language) {
                            case "zh-TW":
                                InfoTextBox.AppendText("載入loader失敗" + Environment.NewLine);
                                break;
                            case "zh-CN":
                                InfoTextBox.AppendText("载入loader失败" + Environment.NewLine);
                                break;
                            default:
                                InfoTextBox.AppendText("Failed to upload loader." + Environment.NewLine);
                                break;
                        }
                        break;
                }
            } else {
                if (DriveActiveMode == DRV_MODE.APP_BL) {
                    // After this write the drive is disconnected and re-detected. The wait is 100
                    // iterations of 20 ms, about 2 seconds, and blocks the form thread.
                    Driver.WriteParam(0x0C60, 0x15AE);  //3168, 5566
                    Driver.Disconnect();

                    for (int i = 0; i < 100; i++) {
                        System.Threading.Thread.Sleep(20);
                        progressBar1.Value = i + 1;
                    }
                    DriveActiveMode = CheckMode();
                }

                // Only a drive still reporting APP_BL is treated as a failure. BL, APP_NOBL and
                // NONE all continue to step 12.
                if (DriveActiveMode == DRV_MODE.APP_BL) {
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    switch (Properties.Settings.Default.Main_Language) {
                        case "zh-TW":
                            InfoTextBox.AppendText("載入flash loader失敗，請確認驅動器為 'Servo Off' 狀態" + Environment.NewLine);
                            break;
                        case "zh-CN":
                            InfoTextBox.AppendText("加载flash loader失败，请确认驱动器为 'Servo Off' 状态" + Environment.NewLine);
                            break;
                        default:
                            InfoTextBox.AppendText("Failed to open boot mode. Please check driver under 'Servo Off'." + Environment.NewLine);
                            break;
                    }
                } else {
                    PBlabel2.SetLineColor(1, PBlabel2.ForeColor);
                    InitStep12();
                }
            }
        }

        /// <summary>
        /// Sends at most 0x100 bytes from the cursor and advances the cursor at once. Example: a
        /// 600-byte loader goes out as 256, 256 and 88 bytes over three state changes.
        /// </summary>
        private void UploadLoader()
        {
            int packageSize = Math.Min(0x100, progressBar1.Maximum - progressBar1.Value);
            LCDriver.SBR_Write_UnBlock(BurnInUnit[BurnInUnitCnt].LoaderStream, progressBar1.Value, packageSize);
            progressBar1.Value += packageSize;
        }

        /// <summary>
        /// The banner counts from 1. Example: BurnInUnitCnt 0 with three units prints "1/3".
        /// </summary>
        private void InitStep12()
        {
            StepNo = 12;
            progressBar1.Value = 0;
            PBlabel2.SetLineColor(2, Color.Blue);
            InfoTextBox.SelectionColor = Color.Blue;
            InfoTextBox.AppendText(
                "**************************************************" + Environment.NewLine +
                " Progress\t\t: " + Convert.ToUInt16(BurnInUnitCnt + 1) + "/" + BurnInUnitNum + Environment.NewLine +
                " Burn-in Target\t: " + FuncTool.getBurnInInfo(BurnInUnit[BurnInUnitCnt]) + Environment.NewLine +
                "**************************************************" + Environment.NewLine);
            HandleStep12();
        }

        /// <summary>
        /// Erases flash for the current unit and announces its size. Every SendCommand here uses
        /// the error-page overloads, so any failure has already moved the wizard to step 90 when
        /// this returns.
        /// </summary>
        private void HandleStep12()
        {
            #region Close connect to avoid conflict
            Driver.Disconnect();
            #endregion

            #region Initialize loader
            // The flash loader talks at 921600 baud, unlike the 9600-baud boot ROM handshake in
            // HandleStep03.
            if (!LCDriver.Open(921600)) {
                InfoTextBox.SelectionColor = Color.DarkRed;
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        InfoTextBox.AppendText(LCDriver.ErrorMessage_TW + Environment.NewLine);
                        break;
                    case "zh-CN":
                        InfoTextBox.AppendText(LCDriver.ErrorMessage_CN + Environment.NewLine);
                        break;
                    default:
                        InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                        break;
                }
                return;
            }
            #endregion

            #region Erase flash
            if (!SendCommand(FUL_CMD.InitBurnIn, FuncTool.getBurnInTarget(BurnInUnit[BurnInUnitCnt], SelectBurnInTarget, CPUNo))) {
                return;
            }
            ulong resp = 0;
            // Polls with a 50000 ms timeout per command until the drive returns a nonzero reply.
            // Only a failed command ends the loop early; there is no limit on the count.
            while (resp == 0) {
                if (!SendCommand(FUL_CMD.CheckFinish, FUL_CHECK_FINISH.Init, 50000, out resp)) {
                    return;
                }
            }
            #endregion

            #region Update file size to k7
            // The size sent is the image byte count; InitStep13 then divides it into packets.
            if (!SendCommand(FUL_CMD.SetCodeSize, (ulong)BurnInUnit[BurnInUnitCnt].ImageStream.Count)) {
                return;
            }
            PBlabel2.SetLineColor(2, PBlabel2.ForeColor);
            InitStep13();
            #endregion
        }

        /// <summary>
        /// The progress bar value is the index of the next packet to send. Example: 10000 bytes at
        /// packet size 48 gives ceil(208.33) = 209 packets, and at 12 gives 834.
        /// </summary>
        private void InitStep13()
        {
            StepNo = 13;
            PBlabel2.SetLineColor(3, Color.Blue);
            progressBar1.Value = 0;
            progressBar1.Maximum = (int)Math.Ceiling((double)BurnInUnit[BurnInUnitCnt].ImageStream.Count / LCDriver.FUL_PacketSize);
            Watch.Reset();
            Watch.Start();
            HandleStep13();
        }

        /// <summary>
        /// TimeOut and Fail show the error page first; InitStep90 clears InfoTextBox, so the error
        /// appended after it is what remains. End with every packet sent sets the finish flag only
        /// when nothing is left unacknowledged; otherwise it waits for the next event. Loss resends
        /// the reported packets.
        /// </summary>
        private void HandleStep13()
        {
            switch (LCDriver.UnBlockState) {
                case UnBlockState.TimeOut:
                case UnBlockState.Fail:
                    InitStep90();
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                    break;
                case UnBlockState.End:
                    if (progressBar1.Value == progressBar1.Maximum) {
                        if (LCDriver.FUL_GetNonReturnLength() == 0) {
                            callFinishBurnIn = true;
                        }
                    } else {
                        UploadImagePacket();
                    }
                    break;
                case UnBlockState.Progress:
                    UploadImagePacket();
                    break;
                case UnBlockState.Loss:
                    PatchLossPacket();
                    break;
            }
        }

        /// <summary>
        /// Sends at most 96 packets per call, so 209 packets go out as 96, 96 and 17. When the
        /// loader flags the DSP as busy, this sleeps one second on the form thread, clears the flag
        /// and returns without sending, and sending continues on the next HandleStep13 call.
        /// </summary>
        private void UploadImagePacket()
        {
            int uploadCnt = Math.Min(96, progressBar1.Maximum - progressBar1.Value);
            if (LCDriver.FUL_DSPbusy) {
                Thread.Sleep(1000);
                LCDriver.FUL_DSPbusy = false;
                return;
            } else {
                while (uploadCnt-- > 0) {
                    LCDriver.FUL_Write_Unblock(progressBar1.Value++, BurnInUnit[BurnInUnitCnt].ImageStream);
                }
            }
            // Moves the caret to the last newline found before the final two characters of the
            // log.
            InfoTextBox.SelectionStart = InfoTextBox.Text.Substring(0, InfoTextBox.Text.Length - 2).LastIndexOf("\n");
        }

        /// <summary>
        /// Resends every packet index listed in FUL_LossTable without moving the progress cursor.
        /// </summary>
        private void PatchLossPacket()
        {
            for (int i = 0; i < LCDriver.FUL_LossTable.Count; i++) {
                LCDriver.FUL_Write_Unblock(LCDriver.FUL_LossTable[i], BurnInUnit[BurnInUnitCnt].ImageStream);
            }
        }

        /// <summary>
        /// Runs from the timer tick. It waits until the drive confirms the image is programmed,
        /// stores the new version, logs the loss count and time, and then moves on to the next
        /// unit, the second CPU, or the final reboot.
        /// </summary>
        private void FinishBurnIn()
        {
            #region Check if file is completely programmed
            ulong resp = 0;
            // Same polling pattern as the erase check, with a 5000 ms timeout per command; a
            // failed command has already shown the step 90 page.
            while (resp == 0) {
                if (!SendCommand(FUL_CMD.CheckFinish, FUL_CHECK_FINISH.BurnIn, 5000, out resp)) {
                    return;
                }
            }

            //set new fw version
            if (!SendCommand(FUL_CMD.FinishBurnIn, FuncTool.getBurnInVer(BurnInUnit[BurnInUnitCnt]))) {
                return;
            }
            #endregion

            #region GUI displayer
            Watch.Stop();
            InfoTextBox.SelectionColor = Color.Black;

            // Elapsed time is printed in seconds. Example: 12345 ms prints 12.345.
            InfoTextBox.AppendText(
                "Loss count: " + LCDriver.FUL_LossCount + Environment.NewLine +
                "Spend time: " + (Watch.ElapsedMilliseconds / 1000.0f) + Environment.NewLine);
            PBlabel2.SetLineColor(3, PBlabel2.ForeColor);
            LCDriver.FUL_LossCount = 0;
            #endregion

            #region Goto next CPU or Leave burn-in
            // Under SCI the next unit goes back through HandleStep03 for boot ROM setup; otherwise
            // it goes straight to erase, and HandleStep12 reopens the loader link.
            BurnInUnitCnt++;
            if (BurnInUnitCnt < BurnInUnitNum) {
                if (BootFromSCI) {
                    HandleStep03();
                } else {
                    InitStep12();
                }
            } else {
                //process by 2cpus
                if (CPUNo == 1) {
                    CPUNo = 2;
                    FileFilter1 = FileFilter1.Replace("cpu01", "cpu02");
                    FileFilter2 = FileFilter2.Replace("cpu01", "cpu02");
                    OpenFile.Filter = OpenFile.Filter.Replace("cpu01", "cpu02");
                    checkBox2.Enabled = false;
                    checkBox2.Checked = false;
                    textBox1.Clear();
                    OpenFile.FileName = string.Empty;

                    InitStep01();
                    return;
                }

                //set wait Reset
                if (!SendCommand(FUL_CMD.RebootSys, 5566, false)) {
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                }
                InitStep20();
            }
            #endregion
        }

        /// <summary>
        /// Final page. Next closes the form, and with StepNo at 20 FormClosing does not ask for
        /// confirmation.
        /// </summary>
        private void InitStep20()
        {
            StepNo = 20;
            progressBar1.Value = 0;
            btnNext.Enabled = true;
            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    PBlabel1.Text =
@"步驟 4
							更新韌體完成";
                    PBlabel2.Text =
@"操作步驟 :
							1. 確認驅動器斷電一分鐘後，再重新上電
							2. 請按 '下一步' 結束關閉";
                    break;
                case "zh-CN":
                    PBlabel1.Text =
@"步骤 4
							更新韧体完成";
                    PBlabel2.Text =
@"操作步骤 :
							1. 确认驱动器断电一分钟后，再重新上电
							2. 请按'下一步'结束关闭";
                    break;
                default:
                    PBlabel1.Text =
@"Step 4
							Finish updating firmware";
                    PBlabel2.Text =
@"Operation Step:
							1. Please reset the power of drive.
							2. Please press 'Next' to close.";
                    break;
            }

            #region Close the Sci comm to avoid connf
            LCDriver.Close();
            #endregion
        }

        private void HandleStep20()
        {
            this.Close();
        }

        private void InitStep90()
        {
            StepNo = 90;
            progressBar1.Value = 0;
            btnNext.Enabled = true;
            switch (Properties.Settings.Default.Main_Language) {
                case "zh-TW":
                    PBlabel1.Text =
@"錯誤!!!
							更新韌體失敗";
                    PBlabel1.SetLineColor(0, Color.Red);
                    PBlabel2.Text =
@"警告 :
							1. 按 '下一步' 重試 或按'取消'離開.
							2. 請勿重啟驅動器並送回";
                    break;

                case "zh-CN":
                    PBlabel1.Text =
@"错误!!!
							更新韧体失败";
                    PBlabel1.SetLineColor(0, Color.Red);
                    PBlabel2.Text =
@"警告 :
							1. 按'下一步'重试或按'取消'离开。
							2. 请勿重启驱动器并送回";
                    break;

                default:
                    PBlabel1.Text =
@"Error!!!
							Failed to updating firmware";
                    PBlabel1.SetLineColor(0, Color.Red);
                    PBlabel2.Text =
@"Warning:
							1. Press 'Next' to try again or press 'Cancel' to exit.
							2. Don't restart the drive and then send it back";
                    break;
            }
            InfoTextBox.Text = "";
        }

        private void HandleStep90()
        {
            InitStep00();
        }

        /// <summary>
        /// Only the two chunked-upload steps react to loader state changes; events arriving in any
        /// other step are ignored.
        /// </summary>
        private void UpdateStateMaching()
        {
            switch (StepNo) {
                case 11:
                    HandleStep11();
                    break;
                case 13:
                    HandleStep13();
                    break;
                default:
                    break;
            }
        }

        //Event Collector
        private void UnblockStateChangedEvent(UnBlockState state)
        {
            BeginInvoke(new MethodInvoker(() => { UpdateStateMaching(); }));
        }

        /// <summary>
        /// Each reply carries an index and a value. Index 0x200B updates BootLoaderVer. While
        /// GetDevInfo has its buffers set, an index inside the window is stored at index minus
        /// 0x2000 and marked as received; for example, index 0x2005 fills slot 5. Values are
        /// truncated to ushort.
        /// </summary>
        private void ReceiveParamPacket(UARTData[] senders, UARTEventArgs e)
        {
            int temp;
            foreach (UARTData sender in senders) {
                temp = Convert.ToInt32(sender.Data);
                if (sender.Index == Idx_BootLoaderVer) {
                    BootLoaderVer = temp;
                }
                if (pDeviceInfo != null && pCheckTable != null) {
                    if ((DevInfoBase <= sender.Index) && (sender.Index < (DevInfoBase + DevInfoSize))) {
                        pDeviceInfo[sender.Index - DevInfoBase] = (ushort)temp;
                        pCheckTable[sender.Index - DevInfoBase] = true;
                    }
                }
            }
        }

        /// <summary>
        /// Makes up to two attempts. Each attempt first asks the loader link whether the drive is
        /// in boot mode. If not, it connects the parameter link at each baud rate, newest table
        /// entry first, and reads the bootloader version. The returned mode is BL, APP_NOBL, APP_BL
        /// or NONE.
        /// </summary>
        private DRV_MODE CheckMode()
        {
            ulong data = 0;
            int LoadRetryErrCtn = 2;
            LCDriver.Close();
            Driver.Disconnect();
            InfoTextBox.Clear();
            progressBar1.Value = 0;
            progressBar1.Maximum = 15;
            while (LoadRetryErrCtn-- > 0) {
                progressBar1.Value += 1;
                LCDriver.Open(921600);
                // The error page is turned off here, so a silent drive just falls through to the
                // parameter-link checks.
                SendCommand(FUL_CMD.CheckMode, 0, 500, out data, false);
                if (data == FUL_DRIVE_MODE.Boot) {
                    progressBar1.Value += 1;
                    // 0xF100 reads a device-info word by offset; 0x200B - 0x2000 = 0x0B.
                    SendCommand(0xF100, Idx_BootLoaderVer - DevInfoBase, 500, out data, false);
                    BootLoaderVer = (ushort)data;
                    InfoTextBox.Clear();
                    InfoTextBox.SelectionColor = Color.Red;
                    InfoTextBox.AppendText("##################################################" + Environment.NewLine +
                                            "\tBootloader Mode" + Environment.NewLine +
                                            "\tBootloader Version : V" + FuncTool.getVer(BootLoaderVer) + Environment.NewLine +
                                            "##################################################" + Environment.NewLine);
                    return DRV_MODE.BL;
                }
                LCDriver.Close();
                for (int i = BaudRateTable.Count - 1; i >= 0; i--) {
                    progressBar1.Value += 1;
                    RS232.BaudRate = BaudRateTable[i];
                    Driver.Connect();
                    // The 300 ms pause lets the connection settle before IsConnected is checked,
                    // and the 500 ms pause below lets ReceiveParamPacket store the version reply.
                    System.Threading.Thread.Sleep(300);
                    if (Driver.IsConnected) {
                        progressBar1.Value += 1;
                        Driver.ReadParam(new ushort[] { Idx_BootLoaderVer });
                        System.Threading.Thread.Sleep(500);

                        InfoTextBox.Clear();
                        InfoTextBox.SelectionColor = Color.Red;
                        // Zero means either no reply arrived in 500 ms or the drive reported zero;
                        // both cases are shown as an application without a bootloader.
                        if (BootLoaderVer == 0) {
                            InfoTextBox.AppendText("##################################################" + Environment.NewLine +
                                                    "\tApplication Mode" + Environment.NewLine +
                                                    "\tBootloader  Version : No Bootloader" + Environment.NewLine +
                                                    "##################################################" + Environment.NewLine);
                            return DRV_MODE.APP_NOBL;
                        }
                        InfoTextBox.AppendText("##################################################" + Environment.NewLine +
                        "\tApplication Mode" + Environment.NewLine +
                        "\tBootloader  Version : V" + FuncTool.getVer(BootLoaderVer) + Environment.NewLine +
                        "##################################################" + Environment.NewLine);
                        return DRV_MODE.APP_BL;
                    }
                }
                Driver.Disconnect();
            }

            InfoTextBox.Clear();
            //fail to check drive mode
            InfoTextBox.SelectionColor = Color.DarkRed;
            InfoTextBox.AppendText("Check Mode Error.." + Environment.NewLine);
            progressBar1.Value = 0;
            return DRV_MODE.NONE;
        }

        /// <summary>
        /// Reads all 0x400 device-info words. In application-with-bootloader mode it asks for the
        /// missing words, waits, and repeats up to 10 rounds. In boot mode it reads each offset in
        /// turn and stops at the first failed read. Success needs all 1024 words and a nonzero
        /// first word before transDevInfo decodes them.
        /// </summary>
        private bool GetDevInfo()
        {
            int LoadRetryErrCtn = 0;
            bool result = false;
            progressBar1.Value = 0;
            progressBar1.Maximum = DevInfoSize;
            ushort[] DevInfo = new ushort[DevInfoSize];
            bool[] CheckTable = new bool[DevInfoSize];

            // Publishing the local arrays lets ReceiveParamPacket fill them; clearing them at the
            // end makes late replies ignored.
            pDeviceInfo = DevInfo;
            pCheckTable = CheckTable;
            int Counter;
            ulong data;
            switch (DriveActiveMode) {
                case DRV_MODE.APP_BL:
                    while (LoadRetryErrCtn < 10) {
                        for (Counter = 0; Counter < DevInfoSize; Counter++) {
                            if (CheckTable[Counter] == false) {
                                Driver.ReadParam(new ushort[] { (ushort)(DevInfoBase + Counter) });
                            }
                        }

                        System.Threading.Thread.Sleep(100);
                        // The count of received slots becomes the progress value. Example: 1000
                        // received leaves 24 to request in the next round.
                        if ((progressBar1.Value = FuncTool.count(CheckTable, true)) == DevInfoSize) {
                            break;
                        } else {
                            LoadRetryErrCtn += 1;
                        }
                    }
                    break;
                case DRV_MODE.BL:
                    ushort i;
                    for (i = 0; i < DevInfoSize; i++) {
                        if (!SendCommand(0xF100, i, 500, out data, false)) {
                            break;
                        }
                        DevInfo[i] = (ushort)data;
                        progressBar1.Value = i + 1;
                    }
                    break;
                default:
                    // Other modes read nothing and report success, so PackageChecker gets
                    // DeviceInfo as it already stands.
                    DevInfo = null;
                    pDeviceInfo = null;
                    CheckTable = null;
                    pCheckTable = null;
                    return true;
            }

            if (progressBar1.Value == DevInfoSize && DevInfo[0] != 0x00) {
                if (!(result = FuncTool.transDevInfo(DevInfo, ref DeviceInfo))) {
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    InfoTextBox.AppendText(FuncTool.ErrorMessage + Environment.NewLine);
                }
                progressBar1.Value = 0;
            } else {
                InfoTextBox.SelectionColor = Color.DarkRed;
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        InfoTextBox.AppendText("裝置資訊讀取失敗" + Environment.NewLine);
                        break;
                    case "zh-CN":
                        InfoTextBox.AppendText("装置信息读取失败" + Environment.NewLine);
                        break;
                    default:
                        InfoTextBox.AppendText("Failed to read device information." + Environment.NewLine);
                        break;
                }
                result = false;
            }
            DevInfo = null;
            pDeviceInfo = null;
            CheckTable = null;
            pCheckTable = null;
            return result;
        }

        /// <summary>
        /// Every loader command goes through here. When ErrorMessage is true, a failure switches to
        /// the step 90 page and logs the loader's error. The overloads below default to a 500 ms
        /// timeout and ErrorMessage true, except the overload that takes the flag.
        /// </summary>
        private bool SendCommand(ushort cmd, ulong argu, int timeout, out ulong resp, bool ErrorMessage)
        {
            if (!LCDriver.FUL_SendCommand(cmd, argu, timeout, out resp)) {
                if (ErrorMessage == true) {
                    InitStep90();
                    InfoTextBox.SelectionColor = Color.DarkRed;
                    InfoTextBox.AppendText(LCDriver.ErrorMessage + Environment.NewLine);
                }
                return false;
            }

            return true;
        }

        private bool SendCommand(ushort cmd, ulong argu, int timeout, out ulong resp)
        {
            return SendCommand(cmd, argu, timeout, out resp, true);
        }

        private bool SendCommand(ushort cmd, ulong argu)
        {
            ulong dummy;
            return SendCommand(cmd, argu, 500, out dummy, true);
        }

        private bool SendCommand(ushort cmd, ulong argu, int timeout)
        {
            ulong dummy;
            return SendCommand(cmd, argu, timeout, out dummy, true);
        }

        private bool SendCommand(ushort cmd, ulong argu, out ulong resp)
        {
            return SendCommand(cmd, argu, 500, out resp, true);
        }

        private bool SendCommand(ushort cmd, ulong argu, bool ErrorMessage)
        {
            ulong dummy;
            return SendCommand(cmd, argu, 500, out dummy, ErrorMessage);
        }

        //Event handler
        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // InitStep13 reads this value when it computes the packet count, so it matters only
            // when changed before a unit starts flashing.
            LCDriver.FUL_PacketSize = (checkBox1.Checked == true) ? (48) : (12);
        }

        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            // Target selection is allowed only while this box is checked; the CPU 2 pass unchecks
            // and disables it.
            comboBox2.Enabled = checkBox2.Checked;
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            LCDriver.PortName = comboBox1.SelectedItem.ToString();
        }

        /// <summary>
        /// Sets CPUNo, the SCI flag and the filename filters for the chosen target. Example:
        /// SL0_CPU builds the filter "Image file (*cpu01.b00)|*cpu01.b00|Image file
        /// (*cpu01.out)|*cpu01.out".
        /// </summary>
        private void comboBox2_SelectedIndexChanged(object sender, EventArgs e)
        {
            SelectBurnInTarget = comboBox2.SelectedItem.ToString();

            if (SelectBurnInTarget == "CallenoDriver") {
                CPUNo = 0;
                BootFromSCI = false;
                FileFilter1 = ".zip";
                FileFilter2 = string.Empty;
            } else if (SelectBurnInTarget == "Bootloader") {
                CPUNo = 0;
                BootFromSCI = true;
                FileFilter1 = ".zip";
                FileFilter2 = string.Empty;
            } else if (SelectBurnInTarget == "CPU") {
                CPUNo = 0x01;
                BootFromSCI = true;
                FileFilter1 = "cpu01.out";
                FileFilter2 = string.Empty;
            } else if (SelectBurnInTarget == "SL0_CPU") {
                CPUNo = 0x01;
                BootFromSCI = false;
                FileFilter1 = "cpu01.b00";
                FileFilter2 = "cpu01.out";
            } else if (SelectBurnInTarget == "SL0_FPGA_8Mb" || SelectBurnInTarget == "SL0_FPGA_16Mb"
                                                            || SelectBurnInTarget == "SL1_FPGA"
                                                            || SelectBurnInTarget == "SL2_FPGA"
                                                            || SelectBurnInTarget == "ADDON_FPGA") {
                CPUNo = 0;
                BootFromSCI = false;
                FileFilter1 = ".bin";
                FileFilter2 = string.Empty;
            } else if (SelectBurnInTarget == "STAGE_EEPROM" || SelectBurnInTarget == "SL0_EEPROM"
                                                            || SelectBurnInTarget == "SL1_EEPROM"
                                                            || SelectBurnInTarget == "SL2_EEPROM"
                                                            || SelectBurnInTarget == "ADDON_EEPROM") {
                CPUNo = 0;
                BootFromSCI = false;
                FileFilter1 = ".bin";
                FileFilter2 = string.Empty;
            }

            OpenFile.Filter = (FileFilter2 == string.Empty) ?
                              (@"Image file (*" + FileFilter1 + @")|*" + FileFilter1) :
                              (@"Image file (*" + FileFilter1 + @")|*" + FileFilter1 + @"|Image file (*" + FileFilter2 + @")|*" + FileFilter2);

            if (SelectBurnInTarget == "Bootloader") {
                switch (Properties.Settings.Default.Main_Language) {
                    case "zh-TW":
                        MessageBox.Show("此功能僅供研發人員使用，\r操作不當將導致驅動器嚴重損毀。", "嚴重警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    case "zh-CN":
                        MessageBox.Show("此功能仅供研发人员使用，\r操作不当将导致驱动器严重损毁。", "严重警告", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                    default:
                        MessageBox.Show("Please contact Calleno \rbefor using this function.", "Critical Alarm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        break;
                }
            }

            // Any target change discards the chosen file and returns to step 01, whatever step the
            // wizard was on.
            textBox1.Clear();
            OpenFile.FileName = string.Empty;
            InitStep01();
        }

        /// <summary>
        /// One-shot timer: stopping it first makes step 00 start only once per show.
        /// </summary>
        private void EnterTimer_Tick(object sender, EventArgs e)
        {
            EnterTimer.Stop();
            InitStep00();
        }

        private void FinishBurnInTimer_Tick(object sender, EventArgs e)
        {
            // The flag is cleared before the call, so each flag set leads to a single FinishBurnIn
            // run.
            if (callFinishBurnIn) {
                callFinishBurnIn = false;
                FinishBurnIn();
            }
        }

        /// <summary>
        /// Reopening the file dialog is accepted only while a file is being chosen or checked.
        /// </summary>
        private void btnOpen_Click(object sender, EventArgs e)
        {
            switch (StepNo) {
                case 0x1:
                case 0x2:
                    HandleStep01(true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Steps 01 and 10 to 13 are not listed here: step 01 advances through the dialog or a
        /// drop, and steps 10 to 13 advance through loader events and the timer.
        /// </summary>
        private void buttonNext_Click(object sender, EventArgs e)
        {
            switch (StepNo) {
                case 0x00:
                    HandleStep00();
                    break;
                case 0x02:
                    HandleStep02();
                    break;
                case 0x03:
                    HandleStep03();
                    break;
                case 0x04:
                    HandleStep04();
                    break;
                case 90:
                    HandleStep90();
                    break;
                case 20:
                    HandleStep20();
                    break;
            }
        }

        private void textBox1_DragDrop(object sender, DragEventArgs e)
        {
            // Only the first dropped file is used. It is accepted when its lowercase name contains
            // a filter anywhere, so "fw_cpu01.out" matches "cpu01.out". An accepted drop jumps to
            // step 02 from any step; a rejected drop clears the choice.
            string fileName = ((string[])e.Data.GetData(DataFormats.FileDrop)).GetValue(0).ToString();
            if (fileName.ToLower().Contains(FileFilter1) ||
                 (FileFilter2 != string.Empty && fileName.ToLower().Contains(FileFilter2))) {
                OpenFile.FileName = textBox1.Text = fileName;
                InitStep02();
            } else {
                OpenFile.FileName = textBox1.Text = string.Empty;
            }
        }

        private void textBox1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops get a drop effect; any other data is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop)) {
                e.Effect = DragDropEffects.All;
            } else {
                e.Effect = DragDropEffects.None;
            }
        }

        private void InfoTextBox_TextChanged(object sender, EventArgs e)
        {
            // Keeps the newest log line in view after each change.
            InfoTextBox.SelectionStart = InfoTextBox.TextLength;
            InfoTextBox.ScrollToCaret();
        }
        #endregion Function
    }
}
