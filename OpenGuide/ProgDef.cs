/*
 * Declares the shared data shapes and codes. DEV_INFO and its nested module and component structs
 * hold what FuncTool.transDevInfo unpacks from a device word buffer at the IDX_DEVINFO offsets.
 * TARGET_INFO holds one burn-in unit that PackageChecker builds and that getBurnInTarget and
 * getBurnInVer pack into codes. MOD_TYPE, MODHW_LOC and CMPNT_TYPE use the raw device codes as
 * their values, so raw ushorts are cast to them directly. ParamIdx and the remaining enums give
 * parameter numbers and step codes.
 */
using System.Collections.Generic;
using System.Text;
using ICSharpCode.SharpZipLib;
using ExtCtrlLib;
using System.Windows.Forms;

namespace OpenGuide
{
    /// <summary>
    /// Filled from the manifest's Install element. PackageChecker requires PkgName to contain the
    /// product text, and for bootloader updates "Bootloader" as well.
    /// </summary>
    public struct PKG_INFO {
        public string PkgName;
        public string PkgVersion;
    };

    // Device General Information
    public enum MOD_TYPE
    {
        /// <summary>
        /// A code with no member, such as 3, still casts, and its label is an empty string.
        /// </summary>
        NONE            = 0,
        DRV_BOARD       = 1,
        T8P16_IO_BOARD  = 2,
        P2L4_8A_STEP_BOARD = 4,
        T32P32_IO_BOARD = 5,
    }

    /// <summary>
    /// Codes above 127 fill the top byte of a packed target: SLOT2 = 162 = 0xA2 shifts by 24 to
    /// 0xA2000000, the top byte of the SL2 codes in getBurnInTarget.
    /// </summary>
    public enum MODHW_LOC
    {
        NONE    = 0,
        SLOT0   = 1,
        ADDON   = 2,
        SLOT1   = 161, //0xa1
        SLOT2   = 162,
    }

    /// <summary>
    /// These values are shifted by 16 in getBurnInTarget: EEPROM = 48 = 0x30 becomes 0x300000, the
    /// STAGE_EEPROM code.
    /// </summary>
    public enum CMPNT_TYPE
    {
        NONE        = 0,
        CPU1        = 1,
        CPU2        = 2,
        FLASH_8Mb   = 32,
        FLASH_16Mb  = 33,
        EEPROM      = 48,
    }

    /// <summary>
    /// CmpntFwKeyVal is null when its 32 filename bytes hold no zero byte; otherwise it is compared
    /// with a manifest Unit key.
    /// </summary>
    public struct DEV_CMPNT_INFO {
        public ushort CmpntType;
        public ushort CmpntOldFwVer;
        public string CmpntFwKeyVal;
    };

    /// <summary>
    /// Cmpnt is allocated with CMPNT_NUM_MAX entries, and only the first CmpntNum hold device data.
    /// </summary>
    public struct DEV_MOD_INFO {
        public ushort ModHwLocCode;
        public ushort ModType;
        public ushort ModOldFwVer;
        public ushort CmpntNum;
        public DEV_CMPNT_INFO[] Cmpnt;
    };

    /// <summary>
    /// Mod is allocated with MOD_NUM_MAX entries, of which ModNum are filled. BootLoaderVer is a
    /// packed word in the getVer layout.
    /// </summary>
    public struct DEV_INFO {
        public ushort ModNum;
        public ushort BootLoaderVer;
        public DEV_MOD_INFO[] Mod;
    };

    /// <summary>
    /// Version fields use the getVer word layout. A non-null FwKeyVal makes getBurnInTarget pack
    /// ModHwLoc, CmpntType and ModType. The List fields are references, so copies of this struct
    /// share the same lists.
    /// </summary>
    public struct TARGET_INFO {
        public ushort ModHwLoc;
        public ushort ModType;      
        public ushort ModOldFwVer;
        public ushort ModNewFwVer;
        public ushort CmpntType;
        public ushort CmpntOldFwVer;
        public ushort CmpntNewFwVer;
        public string FilePath;
        public string FwKeyVal;
        public List<byte> ImageStream;
        public List<byte> LoaderStream;
    };
    
    /// <summary>
    /// NONE is -1, so the default value 0 of a DRV_MODE field is APP_NOBL, not NONE.
    /// </summary>
    public enum DRV_MODE
    {
        APP_NOBL    = 0,
        APP_BL      = 1,
        BL          = 2,
        NONE        = -1,
    }
    /// <summary>
    /// Holds constants only, in three groups with different bases: header indices are absolute
    /// buffer positions, module offsets add to a module's base word, and component offsets add to a
    /// component's base word.
    /// </summary>
    public struct IDX_DEVINFO {
        //=========================
        //  Common Private Header
        //=========================
        public const ushort INFO_VER            = 0;
        public const ushort INFO_HEADER_SIZE    = 1;
        public const ushort INFO_DATA_OFFSET    = 2;
        public const ushort MOD_INFO_SIZE       = 3;
        public const ushort MOD_NUM_MAX         = 4;
        public const ushort MOD_NUM_NOW         = 5;
        public const ushort MOD_ID_SIZE_MAX     = 6;
        public const ushort MOD_ID_SIZE_NOW     = 7;
        public const ushort CMPNT_NUM_MAX       = 8;
        public const ushort CMPNT_INFO_SIZE_MAX = 9;
        public const ushort CMPNT_INFO_SIZE_NOW = 10;

        //=========================
        //  Band Private Header
        //=========================
        public const ushort BOOTLDR_VER       = 11;

        //=========================
        //  Module Information
        //=========================
        public const ushort MOD_HWLOC_CODE    = 0;
        /// <summary>
        /// MOD_HWLOC_CODE is 0, so transDevInfo reads the location at the module base word.
        /// </summary>
        public const ushort MOD_TYPE          = 1;
        public const ushort MOD_FW_VER        = 2;
        public const ushort MOD_CMPNT_NUM     = 3;
        public const ushort MOD_MODEL         = 4;
        public const ushort MOD_SERIAL_NUM    = 20;

        //==========================
        //  Component Information
        //==========================
        public const ushort CMPNT_TYPE        = 0;
        public const ushort CMPNT_FW_VER      = 1;
        /// <summary>
        /// Start of 16 words that transDevInfo unpacks into 32 bytes of key text.
        /// </summary>
        public const ushort CMPNT_FW_FILENAME = 2;
    }

    // Function code
    public enum ReadWriteFlag {
        Read        = 0x0,
        Write       = 0x1,
        InitialPitchErrCompasationTable = 0x2,
    };

    public enum ParameterSetFlag {
        PreCalculation    = 0x0,
        AfterCalculation  = 0x1,
    };

    /// <summary>
    /// Parameter index numbers. Trailing comments give units where noted, such as microseconds for
    /// 257 and 0.25 ms steps for 1025.
    /// </summary>
    public struct ParamIdx {
        public const ushort AxisID                  =   53;

        //=========================
        //  Control Board
        //=========================
        public const ushort ControllerPolar         =  32;
        public const ushort Enc1Polar               =  33;
        public const ushort Enc2Polar               =  34;

        public const ushort SPD_KP                  =   256;
        public const ushort SpeedLoopIntTimeConst   =   257; // Time: us
        public const ushort Pos_KP                  =   258;    //Pos KP x10

        public const ushort Motor_Gear              =   522;
        public const ushort Screw_Gear              =   524;

        public const ushort DoubleFeedback          =   554;

        public const ushort AccMax                  =   774;

        public const ushort SpeedFilterTimeConst    =   776; //Time:0.5ms

        // Mode Select
        public const ushort VelMode                 =   816;//Velocity Mode:0 ,Torque Mode:1
        public const ushort TorqueIntTimeConst      =   1025; // Time: 0.25ms

        // PWM/ADC
        public const ushort PWMFreq                 =   1602;   // PWM Frequency

        public const ushort EncMotOffset            =   1828;

        public const ushort MotHighSpeed            =   1806;

        //=========================
        //  Feedback 1
        //=========================
        public const ushort Enc1Type                =   2304;
        public const ushort Enc1Resolution          =   2306;
        public const ushort Enc1SinErr_Enable       =   2320;
        public const ushort Enc1ParameterProtect    =   2316;

        //=========================
        //  Feedback 2
        //=========================
        public const ushort Enc2Type                =   2336;
        public const ushort Enc2Resolution          =   2338;
        public const ushort Enc2ParameterProtect    =   2348;
        public const ushort Enc2SinErr_Enable       =   2352;

        public const ushort CurrAL                  =   2560;

        //=========================
        //  Self Commutation
        //=========================
        public const ushort SC_Divide               =   3073;
        public const ushort SC_Enable               =   3074;
        public const ushort SC_WatchDog             =   3075;
        // Drive
        public const ushort DrvVer                  =   3328;

        public const ushort Status                  =   3360;

        public const ushort DSPDataPeriod            =   3395;
        //-------------------------
        // Operation Panel
        // Internal Only
        //-------------------------
        // Aux Setting Mode
        public const ushort AuxMode                 = 3856;
        // JOG Argument
        public const ushort JOG_Dir                 =   3857;
        public const ushort JOG_Speed               =   (772);
        public const ushort JOG_Mode                =   3859;
        // Save Param
        public const ushort SaveParam               =   3904;
        // Permission Password
        public const ushort PermPW                  =   3840;
        // Reset Warning
        public const ushort ALReset                 =   3906;
        // Encoder key
        public const ushort EncKey                  =   3944;
        // EncCmd
        public const ushort EncCmd                  =   3945;
        // EncAddress
        public const ushort EncAddress              =   3946;
        // EncValue
        public const ushort EncValue                =   3947;
    };

    public enum BigWaveCalFlag
    {
        ParaSetting = 0,
        SetBigWaveAmpPhaseZero = 1,
        Jog = 2,
        ReadMagneticAngle = 3,
        ReadPitchErrOffset = 4,
        Calculate = 5,
        WriteResultToMemory = 6,
        Finish = 7,
    };

    public enum CompasationCase
    {
        FirstControlFirstTune = 0,
        SecondControlSecondTune = 1,
        FirstControlSecondTune = 2

    };

    /// <summary>
    /// The trailing numbers on the int fields are ParamIdx values, for example 257
    /// SpeedLoopIntTimeConst, 1025 TorqueIntTimeConst and 776 SpeedFilterTimeConst.
    /// </summary>
    public struct EncSinErrTuning
    {
        public double Amp;
        public double Phase;
        public int nSPD_LoopGain;//258
        public int nSpeedLoopIntTimeConst;//257
        public int nTorqueIntTimeConst;//1025
        public int nSpeedFilterTimeConst;//776
        public int nLoadInertiaRatio;
    };
}
