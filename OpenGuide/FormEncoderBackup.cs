/*
 * Backs up and restores blocks of encoder data for one of two encoder channels, using a
 * timer-driven state machine that steps through word addresses on the servo drive. The start
 * button picks a range (parameters, compensation table, cogging table, motor data or production
 * data) and sets EncFlag and EncStateFlag. Each tmrEncoder tick then runs one step of
 * EncBackupProcess or EncOverrideProcess: write an address and a command, request the reply, check
 * the echo, then go on to the next word. Backed-up words go into shared StringBuilders and into
 * encoder item rows that InitializeDataset adds to the drive's parameter DataSet, and are then
 * saved as CSV and XML files. A restore loads such an XML file into those rows and writes them
 * back word by word.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace OpenGuide
{
    public partial class FormEncoderBackup : Form
    {
        /// <summary>
        /// Chooses which address range and which direction the timer drives; NONE makes the tick
        /// stop the timer and clear the word counter.
        /// </summary>
        private enum ENCMOTION { NONE = 0, COMPENTABLE_BACKUP = 1, COMPENTABLE_OVERRIDE, PARAM_BACKUP, PARAM_OVERRIDE, COG_BACKUP, COG_OVERRIDE, MOTOR_BACKUP, PRODUCT_BACKUP };
        /// <summary>
        /// Step within one word transfer: CMD writes the address and command, READ requests the
        /// reply, and CHECK compares it, then returns to CMD for the next word or moves to SAVE
        /// after the last one; FINISH is used only by the restore path, to wait for the save
        /// command.
        /// </summary>
        private enum ENCSTATE { NONE = 0, CMD = 1, READ, CHECK, SAVE, FINISH };

        /// <summary>
        /// DrvRes supplies ParamDict, the cached values and states of drive parameters that the
        /// CHECK steps inspect after ReadParam requests; Servo is DrvRes.Servo, used for writes and
        /// read requests.
        /// </summary>
        private DrvResource DrvRes;
        private SerialDriverLib.DevCollection Servo;

        /// <summary>
        /// Created in InitializeDataset; each dialog's InitialDirectory follows the folder of the
        /// last chosen file.
        /// </summary>
        private OpenFileDialog OpenFile;
        private SaveFileDialog SaveFile;

        /// <summary>
        /// Lists for DataView "in" filters: ParamGroup holds the drive's own parameter categories,
        /// EncoderGroup2 holds the E33..E73 categories this form adds, and EncoderGroup holds the
        /// numeric category names accepted in restore files.
        /// </summary>
        const string ParamGroup = "('Pn-0','Pn-1','Pn-2','Pn-3','Pn-4','Pn-5','Pn-6','Pn-7','Pn-8','Pn-9','Pn-A','Pn-B','Pn-C','Pn-D','Pn-E','Pn-F','Pn-10')";
        const string EncoderGroup = "('1133','1134','1135','1136','1137','1138','1139','1140','1141','1142','1143','1144','1145','1146','1147','1148','1149','1150','1151','1152','1153','1154','1155','1156','1157','1158','1159','1160','1161','1162','1163','1164','1165','1166','1167','1168','1169','1170','1171','1172','1173')";
        const string EncoderGroup2 = "('E33','E34','E35','E36','E37','E38','E39','E40','E41','E42','E43','E44','E45','E46','E47','E48','E49','E50','E51','E52','E53','E54','E55','E56','E57','E58','E59','E60','E61','E62','E63','E64','E65','E66','E67','E68','E69','E70','E71','E72','E73')";
        /// <summary>
        /// Layout of the added encoder data: 41 categories named E33..E73, each with 100 items,
        /// where category i holds Index 3300 + i*100 through 3399 + i*100, so E73 ends at 7399.
        /// </summary>
        const ushort NEWCATEFORENC = 41;
        const ushort ITEMPERPAGE = 100;
        const ushort CATESTARTNUM = 33;
        const ushort ITEMSTARTIDX = 3300;

        /// <summary>
        /// Command codes written to EncCmd when nEncTestCH is 0; the encoder 2 codes below are the
        /// same values plus 10.
        /// </summary>
        const ushort ENC1READCMD = 1;
        const ushort ENC1WRITECMD = 2;
        const ushort ENC1NORMALSAVECMD = 3;
        const ushort ENC1COMPENTABLESAVECMD = 4;
        const ushort ENC1COGGINGTABLESAVECMD = 5;

        const ushort ENC2READCMD = 11;
        const ushort ENC2WRITECMD = 12;
        const ushort ENC2NORMALSAVECMD = 13;
        const ushort ENC2COMPENTABLESAVECMD = 14;
        const ushort ENC2COGGINGTABLESAVECMD = 15;

        /// <summary>
        /// Last word offset of each range, not its length: the offset runs from 0 up to and
        /// including this value, so parameters cover addresses 0..251 (252 words) and motor data
        /// 10492..10776, ending just before the production range at 10777.
        /// </summary>
        const ushort ENC_PARAM_COUNT = 251;
        const ushort ENC_COMPEN_COUNT = 4095;
        const ushort ENC_COG_COUNT = 2047;
        const ushort ENC_MOTOR_COUNT = 284;
        const ushort ENC_PRODUCT_COUNT = 341;

        /// <summary>
        /// Base drive address of each range; the address written for a word is this base plus
        /// EncBackupCount.
        /// </summary>
        const ushort STARTADDRESS_PARAM = 0;
        const ushort STARTADDRESS_COMPENTABLE = 252;
        const ushort STARTADDRESS_COGGING = 8444;
        const ushort STARTADDRESS_MOTOR = 10492;
        const ushort STARTADDRESS_PRODUCT = 10777;

        /// <summary>
        /// Number of consecutive alarm parameters, starting at ParamIdx.CurrAL, scanned on every
        /// tick.
        /// </summary>
        const ushort CurrALCnt = 10;

        /// <summary>
        /// Views over the added E categories and their items; EncParaRecord is sorted by Index, so
        /// Find looks up by Index and position k is the k-th item in Index order.
        /// </summary>
        DataView EncCateList;
        DataView EncParaRecord;
        /// <summary>
        /// EncoderData collects "offset,value" lines for the .csv file; CoggingData collects
        /// combined 32-bit cogging entries for the _cog.csv file.
        /// </summary>
        StringBuilder EncoderData = new StringBuilder();
        StringBuilder CoggingData = new StringBuilder();
        /// <summary>
        /// EncItemStartIndex is the table row position where backed-up values start being written.
        /// </summary>
        int EncCateListStartIndex;
        int EncItemStartIndex;
        /// <summary>
        /// 0 for encoder 1 and 1 for encoder 2; set by the channel radio buttons and stored in the
        /// saved XML.
        /// </summary>
        ushort nEncTestCH;

        /// <summary>
        /// Shared between the start button and the timer tick; EncBackupCount is both the current
        /// word offset and the progress bar value.
        /// </summary>
        ENCMOTION EncFlag;
        ENCSTATE EncStateFlag;
        int EncBackupCount;
        /// <summary>
        /// LastCoggingValue keeps the previous cogging word so that the next odd offset can combine
        /// it with the current word.
        /// </summary>
        int LastCoggingValue;
        float CoggingValue;
        /// <summary>
        /// TimeOutCnt counts failed CHECK steps and is reset by every accepted word.
        /// </summary>
        int TimeOutCnt;

        /// <summary>
        /// Counted in failed CHECK steps, not in time; each retry takes a full CMD, READ and CHECK
        /// cycle of ticks.
        /// </summary>
        const int TimeOutSetting = 100;

        #region FormEncoderBackup Construction

        /// <summary>
        /// A channel radio button is enabled only when its Enc value equals 13. Selecting index 0
        /// leaves the entry that the start button's switches treat as no choice.
        /// </summary>
        public FormEncoderBackup(DrvResource drvRes, ushort Enc1, ushort Enc2)
        {
            DrvRes = drvRes;
            Servo = drvRes.Servo;
            InitializeComponent();
            InitializeDataset(drvRes.ParamSet);

            cbxExecute.SelectedIndex = 0;

            rdbEncoder1.Enabled = Enc1 == 13;
            rdbEncoder2.Enabled = Enc2 == 13;
        }
        #endregion
        #region FormEncoderBackup Initialization
        /// <summary>
        /// Writes three fixed values to EncKey in this order, 10 ms apart; FormClosed writes 0 to
        /// the same parameter.
        /// </summary>
        private void FormEncoderBackup_Load(object sender, EventArgs e)
        {
            DrvRes.Servo.WriteParam(ParamIdx.EncKey, 520);
            System.Threading.Thread.Sleep(10);
            DrvRes.Servo.WriteParam(ParamIdx.EncKey, 550);
            System.Threading.Thread.Sleep(10);
            DrvRes.Servo.WriteParam(ParamIdx.EncKey, 5566);
            System.Threading.Thread.Sleep(10);
        }

        private void FormEncoderBackup_FormClosed(object sender, FormClosedEventArgs e)
        {
            DrvRes.Servo.WriteParam(ParamIdx.EncKey, 0);
        }

        /// <summary>
        /// Adds each encoder category, with its 100 items, only when no category of that E name
        /// exists yet, so opening the form again reuses the earlier rows and their values. Example:
        /// i = 0 gives category E33 with Category_Id 17 and items Index 3300..3399, while i = 40
        /// gives E73 with Category_Id 57 and items Index 7300..7399.
        /// </summary>
        private void InitializeDataset(DataSet ParaSet)
        {
            DataView cateList = new DataView(ParaSet.Tables["Category"], "Name in" + ParamGroup, null, DataViewRowState.CurrentRows);
            DataView itemList = new DataView(ParaSet.Tables["Item"], "Parent.Name in" + ParamGroup, "Index", DataViewRowState.CurrentRows);
            EncCateListStartIndex = 17;
            // Item count of the ParamGroup categories, taken before any encoder items are added;
            // EncBackupProcess adds backup offsets to it to get table row positions.
            EncItemStartIndex = itemList.Count;
            for (int i = 0; i < NEWCATEFORENC; i++)
            {
                // Find searches the Sort column, so the filter and the sort must be set first;
                // assigning them again on later passes changes nothing.
                cateList.RowFilter = "Name in" + EncoderGroup2;
                cateList.Sort = "Name";
                if (cateList.Find("E" + (i + CATESTARTNUM)) == -1)
                {
                    //Add new category
                    DataRow Cate = cateList.Table.NewRow();
                    Cate["Name"] = "E" + (i + CATESTARTNUM);
                    Cate["Description"] = "MMI::DriverParameter::CALLENO::11" + (i + CATESTARTNUM);
                    Cate["DescriptionDisplay"] = "Encoder Back up Parameter";
                    Cate["Category_Id"] = i + EncCateListStartIndex;
                    cateList.Table.Rows.Add(Cate);

                    for (int j = 0; j < ITEMPERPAGE; j++)
                    {
                        //Add new itme for category
                        DataRow Item = itemList.Table.NewRow();
                        Item["Name"] = j;
                        Item["Permission"] = "Read Only";
                        Item["Level"] = "17"; 
                        // For example, i = 2 and j = 7 give Index 3300 + 200 + 7 = 3507.
                        Item["Index"] = ITEMSTARTIDX + i * ITEMPERPAGE + j;
                        Item["Subindex"] = "4";
                        // Pads the item number to two digits in the description, e.g. j = 5 gives
                        // "-05" and j = 42 gives "-42".
                        if (j < 10)
                        {
                            Item["ItemDescription"] = "MMI::DriverParameter::CALLENO::11" + (i + CATESTARTNUM) + "-0" + j;
                        }
                        else
                        {
                            Item["ItemDescription"] = "MMI::DriverParameter::CALLENO::11" + (i + CATESTARTNUM) + "-" + j;
                        }
                        Item["DescriptionDisplay"] = "Encoder Back up Parameter";
                        Item["Range"] = "-32767~32767";
                        Item["DisplayFormat"] = "Decimal";
                        Item["Category_Id"] = i + EncCateListStartIndex;
                        itemList.Table.Rows.Add(Item);
                    }
                }
            }
            // Built after the loop so that they include the rows just added.
            EncCateList = new DataView(ParaSet.Tables["Category"], "Name in" + EncoderGroup2, null, DataViewRowState.CurrentRows);
            EncParaRecord = new DataView(ParaSet.Tables["Item"], "Parent.Name in" + EncoderGroup2, "Index", DataViewRowState.CurrentRows);
            OpenFile = new OpenFileDialog();
            SaveFile = new SaveFileDialog();

            OpenFile.InitialDirectory = Application.StartupPath;
            SaveFile.InitialDirectory = Application.StartupPath;
        }
        #endregion

        #region FormEncoderBackup Event

        /// <summary>
        /// Runs at most one transfer step per tick. If the drive is disconnected, or any alarm
        /// parameter holds one of the four listed codes, EncFlag becomes NONE and the default
        /// branch below stops the timer.
        /// </summary>
        private void tmrEncoder_Tick(object sender, EventArgs e)
        {
            for (ushort i = ParamIdx.CurrAL; i < (ParamIdx.CurrAL + CurrALCnt); i++)
            {
                int Value = Convert.ToInt32(DrvRes.ParamDict[i]["Value"]);
                //check DrvError Hard
                if (!Servo.IsConnected || Value == 0x130 || Value == 0x13A || Value == 0x133 || Value == 0x13D)
                {
                    EncFlag = ENCMOTION.NONE;
                }
            }

            // Each motion maps to a base address and a last offset; any other value, including
            // NONE, reaches the default branch, which stops the timer and clears the counter.
            switch (EncFlag)
            {
                case ENCMOTION.COMPENTABLE_BACKUP:
                    EncBackupProcess(nEncTestCH, STARTADDRESS_COMPENTABLE, ENC_COMPEN_COUNT);
                    break;
                case ENCMOTION.COMPENTABLE_OVERRIDE:
                    EncOverrideProcess(nEncTestCH, STARTADDRESS_COMPENTABLE, ENC_COMPEN_COUNT);
                    break;
                case ENCMOTION.PARAM_BACKUP:
                    EncBackupProcess(nEncTestCH, STARTADDRESS_PARAM, ENC_PARAM_COUNT);
                    break;
                case ENCMOTION.PARAM_OVERRIDE:
                    EncOverrideProcess(nEncTestCH, STARTADDRESS_PARAM, ENC_PARAM_COUNT);
                    break;
                case ENCMOTION.COG_BACKUP:
                    EncBackupProcess(nEncTestCH, STARTADDRESS_COGGING, ENC_COG_COUNT);
                    break;
                case ENCMOTION.MOTOR_BACKUP:
                    EncBackupProcess(nEncTestCH, STARTADDRESS_MOTOR, ENC_MOTOR_COUNT);
                    break;
                case ENCMOTION.PRODUCT_BACKUP:
                    EncBackupProcess(nEncTestCH, STARTADDRESS_PRODUCT, ENC_PRODUCT_COUNT);
                    break;
                default:
                    EncStateFlag = ENCSTATE.NONE;
                    tmrEncoder.Stop();
                    EncBackupCount = 0;
                    break;
            }
            // After TimeOutSetting failed checks, EncStateFlag becomes NONE so the step methods do
            // nothing on later ticks, and a warning is shown in the configured language.
            if (TimeOutCnt >= TimeOutSetting)
            {
                TimeOutCnt = 0;
                EncStateFlag = ENCSTATE.NONE;
                switch (OpenGuide.Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW":
                        MessageBox.Show("逾時，請將驅動器斷電重開，並檢查編碼器連線狀態!!!", "Warning");
                        break;
                    case "zh-CN":
                        MessageBox.Show("逾时，请将驱动器断电重开，并检查编码器连线状态！", "Warning");
                        break;
                    default:
                        MessageBox.Show("Timeout，Please reboot the driver and check encoder connection!!!", "Warning");
                        break;
                }
            }
        }

        /// <summary>
        /// Reads count + 1 words starting at startAddr, one state step per call, and after the last
        /// word saves everything to files chosen by the user.
        /// </summary>
        private void EncBackupProcess(ushort ch, ushort startAddr, ushort count)
        {
            ushort cmd;
            switch (EncStateFlag)
            {
                case ENCSTATE.CMD:
                    cmd = (ushort)((ch == 0) ? ENC1READCMD : ENC2READCMD);
                    // The address is written before the command, with a 10 ms pause after each
                    // write. The EncCmd row's State is set to 1 so that CHECK cannot pass until
                    // the cached state is back at 0.
                    Servo.WriteParam(ParamIdx.EncAddress, (startAddr + EncBackupCount));
                    System.Threading.Thread.Sleep(10);
                    Servo.WriteParam(ParamIdx.EncCmd, cmd);
                    System.Threading.Thread.Sleep(10);
                    DrvRes.ParamDict[ParamIdx.EncCmd]["State"] = 1;
                    EncStateFlag = ENCSTATE.READ;
                    break;
                case ENCSTATE.READ:
                    // Only requests the reads; their results are examined on the next tick.
                    Servo.ReadParam(ParamIdx.EncAddress);
                    Servo.ReadParam(ParamIdx.EncValue);
                    Servo.ReadParam(ParamIdx.EncCmd);
                    EncStateFlag = ENCSTATE.CHECK;
                    break;
                case ENCSTATE.CHECK:
                    // Accepts the word only when the command State and Value are both 0 and the
                    // echoed address equals the expected one; otherwise the CMD, READ, CHECK cycle
                    // repeats for the same offset and TimeOutCnt grows.
                    if (Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) == 0 &&
                        Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0 &&
                        Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncAddress]["Value"]) == (startAddr + EncBackupCount))
                    {
                        TimeOutCnt = 0;
                        // For example, offset 3 with value -12 appends the line "3,-12".
                        EncoderData.Append(EncBackupCount + "," + Convert.ToInt32(DrvRes.ParamDict[ParamIdx.EncValue]["Value"]) + "\r\n");
                        if (startAddr == STARTADDRESS_COGGING)
                        {
                            // Cogging words are paired: at each odd offset the previous word is
                            // shifted 16 bits left and the current word is added as a signed
                            // 16-bit value, so words 1 then -2 give 65536 - 2 = 65534, stored
                            // under the odd offset.
                            if((EncBackupCount % 2) == 1)
                            {
                                CoggingValue = (LastCoggingValue << 16) + Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncValue]["Value"]);
                                CoggingData.Append(EncBackupCount + "," + CoggingValue + "\r\n");
                            }
                            LastCoggingValue = Convert.ToInt32(DrvRes.ParamDict[ParamIdx.EncValue]["Value"]);
                        }
                        // Writes by table row position counted from EncItemStartIndex, so offset k
                        // goes to the k-th row after that position.
                        EncParaRecord.Table.Rows[EncItemStartIndex + EncBackupCount]["Value"] = Convert.ToInt32(DrvRes.ParamDict[ParamIdx.EncValue]["Value"]);
                        // An offset equal to count is the last word; reaching it clears the
                        // counter and moves to SAVE.
                        if (EncBackupCount == count)
                        {
                            EncBackupCount = 0;
                            EncStateFlag = ENCSTATE.SAVE;
                        }
                        else
                        {
                            EncStateFlag = ENCSTATE.CMD;
                            EncBackupCount++;
                            pgbShow.Value = EncBackupCount;
                        }
                    }
                    else
                    {
                        TimeOutCnt++;
                        EncStateFlag = ENCSTATE.CMD;
                    }
                    break;
                case ENCSTATE.SAVE:
                    // Set before the dialog opens because the timer keeps ticking while the modal
                    // dialog runs, and those ticks would otherwise enter SAVE again.
                    EncStateFlag = ENCSTATE.NONE;
                    if (SaveFile.ShowDialog() == DialogResult.OK)
                    {
                        SaveFile.InitialDirectory = Path.GetDirectoryName(SaveFile.FileName);
                        // One chosen name yields up to three files: name.csv with every offset and
                        // value, name_cog.csv with the combined cogging entries for the cogging
                        // range, and the name itself as XML.
                        FileStream aFile = File.Open(SaveFile.FileName + ".csv", FileMode.Create, FileAccess.Write);
                        StreamWriter aWriter = new StreamWriter(aFile);
                        aWriter.Write(EncoderData);
                        aWriter.Close();
                        aFile.Close();
                        if (startAddr == STARTADDRESS_COGGING)
                        {
                            SaveFile.InitialDirectory = Path.GetDirectoryName(SaveFile.FileName);
                            FileStream aFile2 = File.Open(SaveFile.FileName + "_cog.csv", FileMode.Create, FileAccess.Write);
                            StreamWriter aWriter2 = new StreamWriter(aFile2);
                            aWriter2.Write(CoggingData);
                            aWriter2.Close();
                            aFile2.Close();
                        }
                        
                        // The XML holds every added E category and item (Index, Value,
                        // Category_Id), with each item nested under its category. It also holds an
                        // EncBackupInfo row with the channel and the last three characters of the
                        // file name, e.g. "enc1.cog" gives "cog".
                        DataSet ds = new DataSet("CALLENO_Encoder_Parameters_Backup");
                        ds.Tables.Add(EncCateList.ToTable(false, new string[] { "Name", "Category_Id" }));
                        ds.Tables.Add(EncParaRecord.ToTable(false, new string[] { "Index", "Value", "Category_Id" }));

                        ds.Relations.Add("Category_Item", ds.Tables[0].Columns["Category_Id"], ds.Tables[1].Columns["Category_Id"]);
                        ds.Relations[0].Nested = true;
                        
                        DataTable dtLine = new DataTable("EncBackupInfo");
                        dtLine.Columns.Add(new DataColumn("EncCH", typeof(int)));
                        dtLine.Columns.Add(new DataColumn("Type", typeof(string)));
                        DataRow line = dtLine.NewRow();
                        line["EncCH"] = ch;
                        line["Type"] = SaveFile.FileName.Substring(SaveFile.FileName.Length - 3, 3);
                        dtLine.Rows.Add(line);
                        ds.Tables.Add(dtLine);

                        ds.WriteXml(SaveFile.FileName);
                    }
                    // Cleared whether or not the dialog was confirmed; after that the timer stops
                    // and the controls are enabled again.
                    EncoderData.Remove(0, EncoderData.Length);

                    EncFlag = ENCMOTION.NONE;
                    tmrEncoder.Stop();
                    btn_BStart.Enabled = true;
                    gbxFunction.Enabled = true;
                    cbxExecute.Enabled = true;
                    pgbShow.Value = 0;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Writes count + 1 words from EncParaRecord to the drive, starting at startAddr, one step
        /// per call, and then sends a save command for the range.
        /// </summary>
        private void EncOverrideProcess(ushort ch, ushort startAddr, ushort count)
        {
            ushort cmd, entrance;
            switch (EncStateFlag)
            {
                case ENCSTATE.CMD:
                    cmd = (ushort)((ch == 0) ? ENC1WRITECMD : ENC2WRITECMD);

                    Servo.WriteParam(ParamIdx.EncAddress, (startAddr + EncBackupCount));
                    System.Threading.Thread.Sleep(10);

                    // The value for offset k comes from position k of EncParaRecord in Index
                    // order, which is the item with Index 3300 + k while all added items are
                    // present.
                    Servo.WriteParam(ParamIdx.EncValue, Convert.ToInt32(EncParaRecord[EncBackupCount]["Value"]));
                    System.Threading.Thread.Sleep(10);

                    Servo.WriteParam(ParamIdx.EncCmd, cmd);
                    System.Threading.Thread.Sleep(10);

                    DrvRes.ParamDict[ParamIdx.EncCmd]["State"] = 1;
                    EncStateFlag = ENCSTATE.READ;
                    break;
                case ENCSTATE.READ:
                    // The value is not read back here; only the command result and the echoed
                    // address are checked.
                    Servo.ReadParam(ParamIdx.EncAddress);
                    Servo.ReadParam(ParamIdx.EncCmd);
                    EncStateFlag = ENCSTATE.CHECK;
                    break;
                case ENCSTATE.CHECK:
                    if (Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) == 0 &&
                        Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0 &&
                        Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncAddress]["Value"]) == (startAddr + EncBackupCount))
                    {
                        TimeOutCnt = 0;
                        if (EncBackupCount == count)
                        {
                            EncBackupCount = 0;
                            EncStateFlag = ENCSTATE.SAVE;
                        }
                        else
                        {
                            EncStateFlag = ENCSTATE.CMD;
                            EncBackupCount++;
                            pgbShow.Value = EncBackupCount;
                        }
                    }
                    else
                    {
                        TimeOutCnt++;
                        EncStateFlag = ENCSTATE.CMD;
                    }
                    break;
                case ENCSTATE.SAVE:
                    // The save command depends on the range: parameters send 3 or 13, the
                    // compensation table sends 4 or 14, and any other range sends 0.
                    switch (startAddr)
                    {
                        case STARTADDRESS_PARAM:
                            entrance = (ushort)((ch ==0) ? ENC1NORMALSAVECMD : ENC2NORMALSAVECMD);
                            break;
                        case STARTADDRESS_COMPENTABLE:
                            entrance = (ushort)((ch ==0) ? ENC1COMPENTABLESAVECMD : ENC2COMPENTABLESAVECMD);
                            break;
                        default:
                            entrance = 0;
                            break;
                    }
                    Servo.WriteParam(ParamIdx.EncCmd, entrance);
                    EncStateFlag = ENCSTATE.FINISH;
                    break;
                case ENCSTATE.FINISH:
                    // Each tick requests EncCmd and tests the values held in ParamDict; the
                    // restore ends only when State and Value are both 0, and otherwise FINISH runs
                    // again on the next tick.
                    Servo.ReadParam(ParamIdx.EncCmd);
                    if (Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncCmd]["State"]) == 0 && Convert.ToInt16(DrvRes.ParamDict[ParamIdx.EncCmd]["Value"]) == 0)
                    {
                        TimeOutCnt++;
                        EncStateFlag = ENCSTATE.NONE;
                        EncFlag = ENCMOTION.NONE;
                        tmrEncoder.Stop();
                        btn_BStart.Enabled = true;
                        gbxFunction.Enabled = true;
                        cbxExecute.Enabled = true;
                        pgbShow.Value = 0;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// For a backup, clears the counter and buffers, sets the save filter and progress maximum
        /// for the chosen range, and starts the timer; the prompt entry enables the controls again
        /// without starting anything.
        /// </summary>
        private void btn_BStart_Click(object sender, EventArgs e)
        {
            if (rdbBackup.Checked)
            {
                EncStateFlag = ENCSTATE.CMD;
                cbxExecute.Enabled = btn_BStart.Enabled = false;
                EncBackupCount = 0;
                EncoderData.Remove(0, EncoderData.Length);
                CoggingData.Remove(0, CoggingData.Length);
                // Filter for the compensation table; the other ranges replace it.
                SaveFile.Filter = "(*.cpt)|*.cpt|All files (*.*)|*.*";
                switch (cbxExecute.SelectedIndex)
                {
                    case 1:
                        tmrEncoder.Start();
                        EncFlag = ENCMOTION.COMPENTABLE_BACKUP;
                        pgbShow.Maximum = ENC_COMPEN_COUNT;
                        break;
                    case 2:
                        tmrEncoder.Start();
                        EncFlag = ENCMOTION.PARAM_BACKUP;
                        pgbShow.Maximum = ENC_PARAM_COUNT;
                        SaveFile.Filter = "(*.enc)|*.enc|All files (*.*)|*.*";
                        break;
                    case 3:
                        tmrEncoder.Start();
                        EncFlag = ENCMOTION.COG_BACKUP;
                        pgbShow.Maximum = ENC_COG_COUNT;
                        SaveFile.Filter = "(*.cog)|*.cog|All files (*.*)|*.*";
                        break;
                    case 4:
                        tmrEncoder.Start();
                        EncFlag = ENCMOTION.MOTOR_BACKUP;
                        pgbShow.Maximum = ENC_MOTOR_COUNT;
                        SaveFile.Filter = "(*.mtr)|*.mtr|All files (*.*)|*.*";
                        break;
                    case 5:
                        tmrEncoder.Start();
                        EncFlag = ENCMOTION.PRODUCT_BACKUP;
                        pgbShow.Maximum = ENC_PRODUCT_COUNT;
                        SaveFile.Filter = "(*.pdt)|*.pdt|All files (*.*)|*.*";
                        break;
                    default:
                        cbxExecute.Enabled = btn_BStart.Enabled = true;
                        break;
                }
            }
            else if (rdbOverride.Checked)
            {
                // Entry 0 keeps whatever filter was set before.
                if (cbxExecute.SelectedIndex == 1)
                {
                    OpenFile.Filter = "(*.cpt)|*.cpt|All files (*.*)|*.*";
                }
                else if (cbxExecute.SelectedIndex == 2)
                {
                    OpenFile.Filter = "(*.enc)|*.enc|All files (*.*)|*.*";
                }

                cbxExecute.Enabled = btn_BStart.Enabled = false;
                if (OpenFile.ShowDialog() == DialogResult.OK)
                {
                    OpenFile.InitialDirectory = Path.GetDirectoryName(OpenFile.FileName);
                    DataSet ds = new DataSet();
                    try
                    {
                        // DTD processing is prohibited and no resolver is set, so nothing outside
                        // the chosen file is loaded.
                        XmlReaderSettings settings = new XmlReaderSettings();
                        settings.DtdProcessing = DtdProcessing.Prohibit;
                        settings.XmlResolver = null;
                        using (XmlReader reader = XmlReader.Create(OpenFile.FileName, settings))
                        {
                            ds.ReadXml(reader, XmlReadMode.Auto);
                        }
                        // Items under numeric category names are used first; if there are none,
                        // E-named categories are tried. A file without an Item table throws, and
                        // the catch below handles it.
                        DataView dv = ds.Tables["Item"].DefaultView;
                        dv.RowFilter = "Parent.Name in " + EncoderGroup;
                        if (dv.Count == 0)
                        {
                            dv = ds.Tables["Item"].DefaultView;
                            dv.RowFilter = "Parent.Name in " + EncoderGroup2;
                        }
                        // Resets the filter to the full E item set so that Find by Index covers
                        // every added item.
                        EncParaRecord.RowFilter = "Parent.Name in " + EncoderGroup2;

                        foreach (DataRowView item in dv)
                        {
                            // Matches items by Index and skips indexes that the view does not
                            // contain. A row is changed, and its State set to 1, only when its
                            // State is already non-zero or its value differs.
                            int row = EncParaRecord.Find(item["Index"]);
                            if (row >= 0)//find item
                            {
                                DataRowView target = EncParaRecord[row];
                                if (Convert.ToInt32(target["State"]) != 0 ||
                                    Convert.ToInt32(target["Value"]) != Convert.ToInt32(item["Value"]))
                                {
                                    target["State"] = 1;
                                    target["Value"] = item["Value"];
                                    target.EndEdit();
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any read or lookup error shows its message, enables the controls again
                        // and returns before the timer starts.
                        MessageBox.Show(ex.Message);
                        cbxExecute.Enabled = btn_BStart.Enabled = true;
                        return;
                    }
                    // The counter and state are reset before the confirmation, so a cancel leaves
                    // them ready for the next start.
                    EncBackupCount = 0;
                    EncStateFlag = ENCSTATE.CMD;
                    // The channel saved in the file is compared with the channel picked now, so
                    // writing across channels needs an extra confirmation. Files in the numeric
                    // category format carry no channel and count as the channel picked now.
                    ushort dataEnc = ds.Tables["EncBackupInfo"] == null ? nEncTestCH : Convert.ToUInt16(ds.Tables["EncBackupInfo"].Rows[0]["EncCH"]);
                    // A cancel keeps the loaded values in EncParaRecord but writes nothing to the
                    // drive.
                    if (checkOverrideChannel(nEncTestCH, dataEnc) == false)
                    {
                        cbxExecute.Enabled = btn_BStart.Enabled = true;
                        return;
                    }
                    // Only entries 1 and 2 can be restored; any other entry enables the controls
                    // again without writing.
                    switch (cbxExecute.SelectedIndex)
                    {
                        case 1:
                            EncFlag = ENCMOTION.COMPENTABLE_OVERRIDE;
                            pgbShow.Maximum = ENC_COMPEN_COUNT;
                            tmrEncoder.Start();
                            break;
                        case 2:
                            EncFlag = ENCMOTION.PARAM_OVERRIDE;
                            pgbShow.Maximum = ENC_PARAM_COUNT;
                            tmrEncoder.Start();
                            break;
                        default:
                            cbxExecute.Enabled = btn_BStart.Enabled = true;
                            break;
                    }
                }
                else
                {
                    cbxExecute.Enabled = btn_BStart.Enabled = true;
                }
            }
        }

        /// <summary>
        /// Stops the timer and clears the progress bar; EncFlag, EncStateFlag and EncBackupCount
        /// keep their values until the next start sets them.
        /// </summary>
        private void btn_BStop_Click(object sender, EventArgs e)
        {
            tmrEncoder.Stop();
            pgbShow.Value = 0;
            cbxExecute.Enabled = btn_BStart.Enabled = true;
        }

        /// <summary>
        /// Rebuilds the list in the configured language; positions 1..5 match the cases of the
        /// backup switch in btn_BStart_Click, and position 0 is the prompt, which starts nothing.
        /// </summary>
        private void rdbBackup_CheckedChanged(object sender, EventArgs e)
        {
            cbxExecute.Items.Clear();
            switch (OpenGuide.Properties.Settings.Default.Main_Language)
            {
                case "zh-TW":
                    cbxExecute.Items.Add("請選擇執行項目...");
                    cbxExecute.Items.Add("1. 節距補償表...");
                    cbxExecute.Items.Add("2. 編碼器儲存參數...");
                    cbxExecute.Items.Add("3. 頓矩補償表...");
                    cbxExecute.Items.Add("4. 馬達參數...");
                    cbxExecute.Items.Add("5. 生產資訊...");
                    break;
                case "zh-CN":
                    cbxExecute.Items.Add("请选择执行项目...");
                    cbxExecute.Items.Add("1.节距补偿表...");
                    cbxExecute.Items.Add("2.编码器储存参数...");
                    cbxExecute.Items.Add("3.顿矩补偿表...");
                    cbxExecute.Items.Add("4.马达参数...");
                    cbxExecute.Items.Add("5.生产资讯...");
                    break;
                default:
                    cbxExecute.Items.Add("Please choose execute item...");
                    cbxExecute.Items.Add("1. Compensation table...");
                    cbxExecute.Items.Add("2. Encoder parameters...");
                    cbxExecute.Items.Add("3. Cogging table...");
                    cbxExecute.Items.Add("4. Motor parameters...");
                    cbxExecute.Items.Add("5. Production information...");
                    break;
            }
            cbxExecute.SelectedIndex = 0;
        }

        /// <summary>
        /// Offers only the two ranges that the restore switch handles, with the prompt at position
        /// 0.
        /// </summary>
        private void rdbOverride_CheckedChanged(object sender, EventArgs e)
        {
            cbxExecute.Items.Clear();
            switch (OpenGuide.Properties.Settings.Default.Main_Language)
            {
                case "zh-TW":
                    cbxExecute.Items.Add("請選擇執行項目...");
                    cbxExecute.Items.Add("1. 節距補償表...");
                    cbxExecute.Items.Add("2. 編碼器儲存參數...");
                    break;
                case "zh-CN":
                    cbxExecute.Items.Add("请选择执行项目...");
                    cbxExecute.Items.Add("1.节距补偿表...");
                    cbxExecute.Items.Add("2.编码器储存参数...");
                    break;
                default:
                    cbxExecute.Items.Add("Please choose execute item...");
                    cbxExecute.Items.Add("1. Compensation table...");
                    cbxExecute.Items.Add("2. Encoder parameters...");
                    break;
            }
            cbxExecute.SelectedIndex = 0;
        }

        /// <summary>
        /// Channel 0 makes every step method use the ENC1 command codes.
        /// </summary>
        private void rdbEncoder1_CheckedChanged(object sender, EventArgs e)
        {
            //Select enocder 1
            nEncTestCH = 0;
        }

        /// <summary>
        /// Channel 1 makes every step method use the ENC2 command codes.
        /// </summary>
        private void rdbEncoder2_CheckedChanged(object sender, EventArgs e)
        {
            //Select enocder 2
            nEncTestCH = 1;
        }

        /// <summary>
        /// Asks for confirmation before a restore and returns true only for OK. When the channels
        /// differ, the message names both of them as channel + 1, e.g. nowCH 0 with dataCH 1 asks
        /// whether to write Enc2 data to Enc1.
        /// </summary>
        private bool checkOverrideChannel(ushort nowCH, ushort dataCH)
        {
            DialogResult result;
            if (nowCH != dataCH)
            {
                switch (OpenGuide.Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW":
                        result = MessageBox.Show("選擇資料來源為編碼器" + Convert.ToString(dataCH + 1) + "迴授，是否確定寫入編碼器" + Convert.ToString(nowCH + 1) + "迴授?", "Waring", MessageBoxButtons.OKCancel);
                        break;
                    case "zh-CN":
                        result = MessageBox.Show("选择资料来源为编码器" + Convert.ToString(dataCH + 1) + "回授，是否确定写入编码器" + Convert.ToString(nowCH + 1) + "回授?", "Waring", MessageBoxButtons.OKCancel);
                        break;
                    default:
                        result = MessageBox.Show("The selected file is from Enc" + Convert.ToString(dataCH + 1) + ", confirm to override to Enc" + Convert.ToString(nowCH + 1) + "?", "Waring", MessageBoxButtons.OKCancel);
                        break;
                }
            }
            else
            {
                switch (OpenGuide.Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW":
                        result = MessageBox.Show("是否確定覆寫目前編碼器參數?", "Waring", MessageBoxButtons.OKCancel);
                        break;
                    case "zh-CN":
                        result = MessageBox.Show("是否确定覆写目前编码器参数?", "Waring", MessageBoxButtons.OKCancel);
                        break;
                    default:
                        result = MessageBox.Show("Are you sure to override encoder data?", "Waring", MessageBoxButtons.OKCancel);
                        break;
                }
            }

            if (result == DialogResult.OK)
            {
                return true;
            }
            else
            {
                return false;
            } 
        }
        #endregion
    }
}
