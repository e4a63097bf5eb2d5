/*
 * Turns device data and firmware packages into a list of burn-in targets. transDevInfo unpacks a
 * 16-bit word buffer into DEV_INFO. PackageChecker then extracts a zip package, reads its XML
 * manifest and copies each device component whose key matches a manifest unit into the caller's
 * TARGET_INFO array, counting committed entries in BurnInUnitNum. Versions travel as packed ushort
 * words made and read by the getVer overloads. On failure, methods return false and put a
 * localized text in the shared static ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib;
using System.IO;
using ExtCtrlLib;
using System.Diagnostics;
using System.Windows.Forms;

namespace OpenGuide
{
    public class FuncTool
    {
        /// <summary>
        /// Shared by all callers. ConvertOutfile2Binary and PackageChecker clear it on entry;
        /// transDevInfo only writes it on failure, so after a transDevInfo success an earlier
        /// message may still be there.
        /// </summary>
        public static string ErrorMessage = string.Empty;

        /// <summary>
        /// Packs "a.b.c" into one word: a in bits 12-15, b in bits 8-11, c in the low bits.
        /// Example: "1.2.3" gives 4096 | 512 | 3 = 0x1203. Fewer than three parts throws
        /// IndexOutOfRangeException, and a non-numeric part throws FormatException.
        /// </summary>
        public static ushort getVer(string Ver)
        {
            String[] Ver_Split = Ver.Split('.');
            int Ver_Part1 = Convert.ToInt16(Ver_Split[0]);
            int Ver_Part2 = Convert.ToInt16(Ver_Split[1]);
            int Ver_Part3 = Convert.ToInt16(Ver_Split[2]);
            return (ushort)(Ver_Part1 << 12 | Ver_Part2 << 8 | Ver_Part3);
        }

        /// <summary>
        /// Reverses the packing, so 0x1203 returns "1.2.3"; transDevInfo compares this text with
        /// "1.0.0", which is word 0x1000.
        /// </summary>
        public static string getVer(int Ver)
        {
            string Ver_A = Convert.ToString((Ver & 0xF000) >> 12);
            string Ver_B = Convert.ToString((Ver & 0x0F00) >> 8);
            string Ver_C = Convert.ToString((Ver & 0x00FF));
            return Ver_A + '.' + Ver_B + '.' + Ver_C;                            
        }

        /// <summary>
        /// Any location without a case, NONE included, returns an empty string; the overloads for
        /// module and component types below follow the same rule.
        /// </summary>
        public static string getBurnInInfo(MODHW_LOC ModHwLoc)
        {
            string outString = "";
            switch (ModHwLoc)
            {
                case MODHW_LOC.SLOT0:
                    outString = "SLOT0";
                    break;
                case MODHW_LOC.ADDON:
                    outString = "ADDON";
                    break;
                case MODHW_LOC.SLOT1:
                    outString = "SLOT1";
                    break;
                case MODHW_LOC.SLOT2:
                    outString = "SLOT2";
                    break;
            }
            return outString;
        }

        public static string getBurnInInfo(MOD_TYPE ModType)
        {
            string outString = "";
            switch (ModType)
            {
                case MOD_TYPE.DRV_BOARD:
                    outString = "Drive Board";
                    break;
                case MOD_TYPE.T8P16_IO_BOARD:
                    outString = "T8P16 I/O Board";
                    break;
                case MOD_TYPE.P2L4_8A_STEP_BOARD:
                    outString = "P2L4 8-Axis Step Board";
                    break;
                case MOD_TYPE.T32P32_IO_BOARD:
                    outString = "T32P32 I/O Board";
                    break;
            }
            return outString;
        }

        /// <summary>
        /// Both flash sizes report as "FPGA", so this label doesn't tell 8Mb from 16Mb.
        /// </summary>
        public static string getBurnInInfo(CMPNT_TYPE CmpntType)
        {
            string outString = "";
            switch (CmpntType)
            {
                case CMPNT_TYPE.CPU1:
                    outString = "CPU1";
                    break;
                case CMPNT_TYPE.CPU2:
                    outString = "CPU2";
                    break;
                case CMPNT_TYPE.FLASH_16Mb:
                case CMPNT_TYPE.FLASH_8Mb:
                    outString = "FPGA";
                    break;
                case CMPNT_TYPE.EEPROM:
                    outString = "EEPROM";
                    break;
            }
            return outString;
        }

        /// <summary>
        /// Casts the raw codes to the enums and joins the labels. Example: codes 1, 1, 1 give
        /// "[SLOT0][Drive Board][CPU1]", and an unknown code leaves its brackets empty.
        /// </summary>
        public static string getBurnInInfo(TARGET_INFO unit)
        {
            string BurnInInfo_ModHwLoc = getBurnInInfo((MODHW_LOC)unit.ModHwLoc);
            string BurnInInfo_ModType = getBurnInInfo((MOD_TYPE)unit.ModType);
            string BurnInInfo_CmpntType = getBurnInInfo((CMPNT_TYPE)unit.CmpntType);
            return "[" + BurnInInfo_ModHwLoc + "]" + "[" + BurnInInfo_ModType + "]" + "[" + BurnInInfo_CmpntType + "]";
        }

        /// <summary>
        /// A non-null firmware key makes the code come from the unit itself, and selectTarg and
        /// CPUNo are then ignored. Otherwise a fixed code is picked by the selectTarg text, and a
        /// text or CPU number with no match returns 0.
        /// </summary>
        public static UInt64 getBurnInTarget(TARGET_INFO unit, string selectTarg, ushort CPUNo)
        {
            UInt64 BurnInTarget = 0;
            if (unit.FwKeyVal != null)
            {
                // Location goes in bits 24-31, component type in bits 16-23 and module type in the
                // low bits. Location 161 shifts to 0xA1000000, which sets the int sign bit; the
                // uint cast keeps it as a positive value before it widens to UInt64.
                BurnInTarget = (uint)(unit.ModHwLoc << 24 | unit.CmpntType << 16 | unit.ModType);
            }
            else if (selectTarg == "SL0_CPU" && CPUNo == 1)
            {
                BurnInTarget = 0x1010001;
            }
            else if (selectTarg == "SL0_CPU" && CPUNo == 2)
            {
                BurnInTarget = 0x1020001;
            }
            else if (selectTarg == "SL0_FPGA_8Mb")
            {
                BurnInTarget = 0x1200001;
            }
            else if (selectTarg == "SL0_FPGA_16Mb")
            {
                BurnInTarget = 0x1210001;
            }
            else if (selectTarg == "ADDON_FPGA")
            {
                BurnInTarget = 0x2200008;
            }
            else if (selectTarg == "SL1_FPGA")
            {
                BurnInTarget = 0xA1200002;
            }
            else if (selectTarg == "SL2_FPGA")
            {
                BurnInTarget = 0xA2200002;
            }
            else if (selectTarg == "STAGE_EEPROM")
            {
                BurnInTarget = 0x300000;
            }
            else if (selectTarg == "SL0_EEPROM")
            {
                BurnInTarget = 0x1300000;
            }
            else if (selectTarg == "ADDON_EEPROM")
            {
                BurnInTarget = 0x2300008;
            }
            else if (selectTarg == "SL1_EEPROM")
            {
                BurnInTarget = 0xA1300000;
            }
            else if (selectTarg == "SL2_EEPROM")
            {
                BurnInTarget = 0xA2300000;
            }
            return BurnInTarget;
        }

        /// <summary>
        /// Module version goes in bits 16-31 and component version in the low 16 bits. Casting
        /// before the shift keeps the high part. Example: 0x1203 and 0x1005 give 0x12031005.
        /// </summary>
        public static UInt64 getBurnInVer(TARGET_INFO unit)
        {
            return ((UInt64)unit.ModNewFwVer << 16 | unit.CmpntNewFwVer);
        }

        /// <summary>
        /// Runs Tool\hex2000.exe under StartupPath and blocks until it exits. A non-zero exit code
        /// is the only failure reported through the return value; an exception from Process.Start
        /// propagates.
        /// </summary>
        public static bool ConvertOutfile2Binary(string StartupPath, string SourceFilePath, string TargetFilePath)
        {
            bool success = true;
            ErrorMessage = string.Empty;
            Process Convert_Exe = new Process();
            Convert_Exe.StartInfo.FileName = StartupPath + @"\Tool\hex2000.exe";
            Convert_Exe.StartInfo.UseShellExecute = false;
            Convert_Exe.StartInfo.CreateNoWindow = true;
            // This changes the current directory of the whole process, and it stays changed after
            // the method returns.
            System.IO.Directory.SetCurrentDirectory(StartupPath);
            Convert_Exe.StartInfo.Arguments = "-b \"" + SourceFilePath + "\" -boot -sci8 -o\"" + TargetFilePath + "\"";
            Convert_Exe.Start();
            Convert_Exe.WaitForExit();
            if (Convert_Exe.ExitCode != 0)
            {
                switch (Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW": ErrorMessage = "讀取檔案失敗"; break;
                    case "zh-CN": ErrorMessage = "读取档案失败"; break;
                    default: ErrorMessage = "Failed to read image file"; break;
                }
                success = false;
            }
            Convert_Exe.Close();
            return success;
        }

        /// <summary>
        /// Header words give the counts and sizes. Module blocks start at INFO_DATA_OFFSET, and
        /// each module's component blocks follow its identity area. The buffer must cover every
        /// index read, or IndexOutOfRangeException is thrown.
        /// </summary>
        public static bool transDevInfo(ushort[] DevInfoBuffer, ref DEV_INFO DeviceInfo)
        {
            ushort infoVer = DevInfoBuffer[IDX_DEVINFO.INFO_VER];
            // Any other layout version is rejected before a field is read.
            if (getVer(infoVer) != "1.0.0")
            {
                switch (Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW": ErrorMessage = "資訊版本號檢查失敗，請更新 'Open Guide' 版本" + "\t[" + getVer(infoVer) + "]"; break;
                    case "zh-CN": ErrorMessage = "信息版本号检查失败，请更新 'Open Guide' 版本" + "\t[" + getVer(infoVer) + "]"; break;
                    default: ErrorMessage = "Failed to check device information version, please update Open Guide"+ "\t[" + getVer(infoVer) + "]"; break;
                }
                return false;
            }
            ushort modNumMax = DevInfoBuffer[IDX_DEVINFO.MOD_NUM_MAX];
            ushort cmpntNumMax = DevInfoBuffer[IDX_DEVINFO.CMPNT_NUM_MAX];
            DeviceInfo.ModNum = DevInfoBuffer[IDX_DEVINFO.MOD_NUM_NOW];
            DeviceInfo.BootLoaderVer = DevInfoBuffer[IDX_DEVINFO.BOOTLDR_VER];
            // Arrays are sized by the maximum counts but filled only up to the current counts; a
            // current count above the maximum throws when indexing.
            DeviceInfo.Mod = new DEV_MOD_INFO[modNumMax];

            for (int mIdx = 0; mIdx < DeviceInfo.ModNum; mIdx++)
            {
                // Get module base address
                ushort mBase = (ushort)(DevInfoBuffer[IDX_DEVINFO.INFO_DATA_OFFSET] + mIdx * DevInfoBuffer[IDX_DEVINFO.MOD_INFO_SIZE]);

                // Start retrieve module informations
                DeviceInfo.Mod[mIdx].ModHwLocCode = DevInfoBuffer[mBase];
                // mBase example: with INFO_DATA_OFFSET 12 and MOD_INFO_SIZE 40, module 1 starts at
                // word 52. The location word is read at offset 0, the base word itself.
                DeviceInfo.Mod[mIdx].ModType      = DevInfoBuffer[mBase + IDX_DEVINFO.MOD_TYPE];
                DeviceInfo.Mod[mIdx].ModOldFwVer  = DevInfoBuffer[mBase + IDX_DEVINFO.MOD_FW_VER];
                DeviceInfo.Mod[mIdx].CmpntNum     = DevInfoBuffer[mBase + IDX_DEVINFO.MOD_CMPNT_NUM];
                DeviceInfo.Mod[mIdx].Cmpnt        = new DEV_CMPNT_INFO[cmpntNumMax];
                
                for (ushort cIdx = 0; cIdx < DeviceInfo.Mod[mIdx].CmpntNum; cIdx++)
                {
                    // Get component base address
                    ushort cBase = (ushort)(mBase + DevInfoBuffer[IDX_DEVINFO.MOD_ID_SIZE_MAX] + cIdx * DevInfoBuffer[IDX_DEVINFO.CMPNT_INFO_SIZE_MAX]);

                    // Start retrieve component information
                    DeviceInfo.Mod[mIdx].Cmpnt[cIdx].CmpntType      = DevInfoBuffer[cBase];
                    // cBase skips MOD_ID_SIZE_MAX words, then CMPNT_INFO_SIZE_MAX words per
                    // component. Example: with mBase 52, an id size of 24 and a component size of
                    // 20, component 1 starts at 96.
                    DeviceInfo.Mod[mIdx].Cmpnt[cIdx].CmpntOldFwVer  = DevInfoBuffer[cBase + IDX_DEVINFO.CMPNT_FW_VER];
                    byte[] tmpByteArray = new byte[32];
                    for (int i = 0; i < 32; i += 2)
                    {
                        // Each of the 16 filename words gives its low byte first and its high byte
                        // second.
                        tmpByteArray[i] = (byte)DevInfoBuffer[cBase + IDX_DEVINFO.CMPNT_FW_FILENAME + i / 2];
                        tmpByteArray[i + 1] = (byte)(DevInfoBuffer[cBase + IDX_DEVINFO.CMPNT_FW_FILENAME + i / 2] >> 8);
                    }
                    // The name ends at the first zero byte and is decoded with the system default
                    // code page. If none of the 32 bytes is zero, CmpntFwKeyVal stays null, and
                    // getBurnInTarget then falls through to its selectTarg branches.
                    for (int i = 0; i < 32; i++)
                    {
                        if (tmpByteArray[i] == 0x00)
                        {
                            DeviceInfo.Mod[mIdx].Cmpnt[cIdx].CmpntFwKeyVal = System.Text.Encoding.Default.GetString(tmpByteArray, 0, i);
                            break;
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The list is cleared only after the file opens, so a failed open leaves it unchanged. A
        /// file longer than Int32.MaxValue throws OverflowException.
        /// </summary>
        public static void ReadImageStreamFile(String path, List<byte> stream)
        {
            FileStream fs = File.Open(path, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            int ImageFileSize = Convert.ToInt32(fs.Length);
            stream.Clear();
            for (int i = 0; i < ImageFileSize; i++)
            {
                stream.Add(br.ReadByte());
            }
            br.Close();
            fs.Close();
        }

        /// <summary>
        /// Checks run in order: CRC, extraction, manifest name, then one branch per FwUpdateTarget.
        /// BurnInUnitNum is not reset, so units are added after the count passed in, and BurnInUnit
        /// must already be long enough for every slot written.
        /// </summary>
        public static bool PackageChecker(String FwUpdateTarget, String FilePath, String ExtractDirPath, DEV_INFO DeviceInfo, ref PKG_INFO PackageInfo, ref TARGET_INFO[] BurnInUnit, ref ushort BurnInUnitNum)
        {
            string xmlPath = "OpenInstallerConfigurationFile.xml";
            ErrorMessage = string.Empty;
            if (!ZipFunc.CheckCrc32Signature(FilePath))
            {
                switch (Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW": ErrorMessage = "檔案CRC檢查失敗"; break;
                    case "zh-CN": ErrorMessage = "档案CRC检查失败"; break;
                    default: ErrorMessage = "Failed to check file CRC"; break;
                }
                return false;
            }
            ZipFunc.ExtractZip(FilePath, ExtractDirPath);
            // XDocument.Load throws if the manifest is missing; a missing Install element or
            // attribute throws NullReferenceException.
            XElement root = XDocument.Load(ExtractDirPath + @"\" + xmlPath).Root;
            
            PackageInfo.PkgName = root.Element("Install").Attribute("name").Value;
            PackageInfo.PkgVersion = root.Element("Install").Attribute("version").Value;
            // Check package name
            if (!PackageInfo.PkgName.Contains("CallenoDriver_4in1"))
            {
                switch (Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW": ErrorMessage = "產品名稱檢查失敗，驅動器不支援此升級封包"; break;
                    case "zh-CN": ErrorMessage = "产品名称检查失败，驱动器不支持此升级封包"; break;
                    default: ErrorMessage = "The control board unsupport this Package."; break;
                }
                return false;
            }
            // Check target version
            if (FwUpdateTarget == "CallenoDriver")
            {
                // Each module is staged at offset BurnInUnitNum without raising the count. A
                // module whose components don't all match stays outside the count and is
                // overwritten by the next module.
                for (int mIdx = 0; mIdx < DeviceInfo.ModNum; mIdx++)
                {
                    for (ushort cIdx = 0; cIdx < DeviceInfo.Mod[mIdx].CmpntNum; cIdx++)
                    {
                        BurnInUnit[BurnInUnitNum + cIdx].ModType = DeviceInfo.Mod[mIdx].ModType;
                        BurnInUnit[BurnInUnitNum + cIdx].ModOldFwVer = DeviceInfo.Mod[mIdx].ModOldFwVer;
                        BurnInUnit[BurnInUnitNum + cIdx].ModHwLoc = DeviceInfo.Mod[mIdx].ModHwLocCode;
                        BurnInUnit[BurnInUnitNum + cIdx].CmpntType = DeviceInfo.Mod[mIdx].Cmpnt[cIdx].CmpntType;
                        BurnInUnit[BurnInUnitNum + cIdx].CmpntOldFwVer = DeviceInfo.Mod[mIdx].Cmpnt[cIdx].CmpntOldFwVer;
                        BurnInUnit[BurnInUnitNum + cIdx].FwKeyVal = DeviceInfo.Mod[mIdx].Cmpnt[cIdx].CmpntFwKeyVal;
                    }
                    // Get availabel upgrade file path
                    IEnumerable<XElement> Module = root.Elements("Module");
                    foreach (var module in Module)
                    {
                        var unit = module.Elements("Unit");
                        // A Module without a version attribute, or a Unit without key, filename or
                        // version, throws NullReferenceException.
                        ushort ModVer = FuncTool.getVer(module.Attribute("version").Value);
                        ushort matchCount = 0;
                        for (ushort i = 0; i < DeviceInfo.Mod[mIdx].CmpntNum; i++)
                        {
                            foreach (var Unit in unit)
                            {
                                if (BurnInUnit[BurnInUnitNum + i].FwKeyVal == Unit.Attribute("key").Value)
                                {
                                    string imagePath = ExtractDirPath + @"\" + Unit.Attribute("filename").Value;
                                    // A unit whose file resolves outside the extraction folder is
                                    // skipped and not counted.
                                    if (!IsInsideDir(ExtractDirPath, imagePath))
                                    {
                                        continue;
                                    }
                                    ushort CmpntVer = FuncTool.getVer(Unit.Attribute("version").Value);
                                    BurnInUnit[BurnInUnitNum + i].ModNewFwVer = ModVer;
                                    BurnInUnit[BurnInUnitNum + i].CmpntNewFwVer = CmpntVer;
                                    BurnInUnit[BurnInUnitNum + i].FilePath = imagePath;
                                    matchCount++;
                                }
                            }
                        }
                        // Staged slots are committed only on a full match. Example: a module with
                        // 3 components and 3 matches adds 3; with 2 matches it adds nothing.
                        if (matchCount == DeviceInfo.Mod[mIdx].CmpntNum)
                        {
                            BurnInUnitNum += matchCount;
                        }
                    }
                }
            }
            else if (FwUpdateTarget == "Bootloader")
            {
                if (!PackageInfo.PkgName.Contains("Bootloader"))
                {
                    switch (Properties.Settings.Default.Main_Language)
                    {
                        case "zh-TW": ErrorMessage = "請選擇 'Bootloader' 安裝包"; break;
                        case "zh-CN": ErrorMessage = "请选择 'Bootloader' 安装包"; break;
                        default: ErrorMessage = "Please choose 'Bootloader' package."; break;
                    }
                    return false;
                }

                // Slots 0 and 1 are written whatever BurnInUnitNum is on entry. The keys end in
                // CPU01 and CPU02, built from i + 1, with location 1, module 1 and component types
                // 1 and 2.
                ushort cpuNum = 2;
                for (int i = 0; i < cpuNum; i++)
                {
                    BurnInUnit[i].FwKeyVal = "MD4_SERVO_LOADER_01_CPU0" + Convert.ToString(i + 1);
                    BurnInUnit[i].ModHwLoc = 1;
                    BurnInUnit[i].ModType = 1;
                    BurnInUnit[i].CmpntType = (i == 0) ? (ushort)1 : (ushort)2;
                }
                // Get availabel upgrade file path
                IEnumerable<XElement> Module = root.Elements("Module");
                foreach (var module in Module)
                {
                    var unit = module.Elements("Unit");
                    ushort ModVer = FuncTool.getVer(module.Attribute("version").Value);
                    ushort matchCount = 0;
                    for (ushort i = 0; i < cpuNum; i++)
                    {
                        foreach (var Unit in unit)
                        {
                            if (BurnInUnit[i].FwKeyVal == Unit.Attribute("key").Value)
                            {
                                string imagePath = ExtractDirPath + @"\" + Unit.Attribute("filename").Value;
                                if (!IsInsideDir(ExtractDirPath, imagePath))
                                {
                                    continue;
                                }
                                ushort LoaderVer = FuncTool.getVer(Unit.Attribute("version").Value);
                                BurnInUnit[i].ModNewFwVer = ModVer;
                                BurnInUnit[i].CmpntNewFwVer = LoaderVer;
                                BurnInUnit[i].FilePath = imagePath;
                                matchCount++;
                            }
                        }
                    }
                    if (matchCount == cpuNum)
                    {
                        BurnInUnitNum += matchCount;
                    }
                }

            }
            // This also catches an unhandled FwUpdateTarget when the caller passed a count of 0.
            if (BurnInUnitNum == 0)
            {
                switch (Properties.Settings.Default.Main_Language)
                {
                    case "zh-TW": ErrorMessage = "產品內容檢查失敗，驅動器不支援此升級封包"; break;
                    case "zh-CN": ErrorMessage = "产品内容检查失败，驱动器不支持此升级封包"; break;
                    default: ErrorMessage = "The control board unsupport this Package."; break;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Path.GetFullPath applies ".." segments before the compare. The trailing backslash stops
        /// C:\Ext2 from passing as inside C:\Ext, and the length check rejects the folder itself.
        /// Example: base C:\Ext with "..\a.bin" resolves to C:\a.bin and returns false. A
        /// resolution exception also returns false.
        /// </summary>
        private static bool IsInsideDir(string baseDir, string filePath)
        {
            try
            {
                string fullBase = Path.GetFullPath(baseDir + @"\");
                string fullPath = Path.GetFullPath(filePath);
                return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase) && fullPath.Length > fullBase.Length;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// An empty array gives 0 and a null array throws.
        /// </summary>
        public static int count(bool[] array, bool flag)
        {
            int counter = 0;
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i] == flag)
                {
                    counter++;
                }
            }
            return counter;
        }
    }
}
