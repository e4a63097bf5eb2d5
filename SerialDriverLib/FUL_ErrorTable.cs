/*
 * Maps numeric device error codes to English messages. A static constructor fills one dictionary
 * once, before the class is first used, and Lookup then only reads it. Lookup returns the message
 * for a known code, or a fixed fallback text for any other code. The codes come in groups by value
 * range (65-70, 81-82, 97, 113-115, 129-135), and zero stands for no error.
 */
namespace SerialDriverLib
{
    class FUL_ErrorTable
    {
        public const ushort ERRID_NO_ERROR = 0;
        public const ushort ERRID_DV_FRAM_ERROR = 65;
        public const ushort ERRID_DV_FPGA_ERROR = 66;
        public const ushort ERRID_DV_SERVO_STATE_ERROR = 67;
        public const ushort ERRID_DV_APPKEY_ERROR = 68;
        public const ushort ERRID_DV_APPVERSION_ERROR = 69;
        public const ushort ERRID_DV_NEED_POWER_OFF = 70;
        public const ushort ERRID_PB_WRONG_COUNT = 81;
        public const ushort ERRID_PB_LOOKUP_FAIL = 82;
        public const ushort ERRID_DT_ADD_ERROR = 97;
        public const ushort ERRID_CMD_COMMAND_ERROR = 113;
        public const ushort ERRID_CMD_NOT_INIT = 114;
        public const ushort ERRID_CMD_NOT_FINISH = 115;
        public const ushort ERRID_BI_NOT_SUPPORT = 129;
        public const ushort ERRID_BI_ERASE_ERROR = 130;
        public const ushort ERRID_BI_CODE_SIZE_ERROR = 131;
        public const ushort ERRID_BI_ADDR_ERROR = 132;
        public const ushort ERRID_BI_WRITE_ERROR = 133;
        public const ushort ERRID_BI_END_ERROR = 134;
        public const ushort ERRID_BI_FILE_ERROR = 135;

        /// <summary>
        /// Filled only in the static constructor and only read afterwards. Dictionary.Add throws on
        /// a duplicate key, so every constant added below must have a distinct value.
        /// </summary>
        static System.Collections.Generic.Dictionary<ushort, string> ErrorDict;
        static FUL_ErrorTable()
        {
            ErrorDict = new System.Collections.Generic.Dictionary<ushort, string>();
            // Code zero maps to an empty string, so Lookup(0) returns "" rather than the fallback
            // text.
            ErrorDict.Add(ERRID_NO_ERROR, "");
            ErrorDict.Add(ERRID_DV_FRAM_ERROR, "Can not R/W FRAM memory");
            ErrorDict.Add(ERRID_DV_FPGA_ERROR, "FPGA error");
            ErrorDict.Add(ERRID_DV_SERVO_STATE_ERROR, "Still servo on");
            ErrorDict.Add(ERRID_DV_APPKEY_ERROR, "App key check error");
            ErrorDict.Add(ERRID_DV_APPVERSION_ERROR, "App version check error");
            ErrorDict.Add(ERRID_DV_NEED_POWER_OFF, "Please restart driver");

            ErrorDict.Add(ERRID_PB_WRONG_COUNT, "Packet count was wrong");
            ErrorDict.Add(ERRID_PB_LOOKUP_FAIL, "Look up failed in the lost data table");

            ErrorDict.Add(ERRID_DT_ADD_ERROR, "Lost data table added error");

            ErrorDict.Add(ERRID_CMD_COMMAND_ERROR, "Command error");
            ErrorDict.Add(ERRID_CMD_NOT_INIT, "No initial burn in");
            ErrorDict.Add(ERRID_CMD_NOT_FINISH, "No finish burn in");

            ErrorDict.Add(ERRID_BI_NOT_SUPPORT, "Device does not support");
            ErrorDict.Add(ERRID_BI_ERASE_ERROR, "Failed to erase flash memory");
            ErrorDict.Add(ERRID_BI_CODE_SIZE_ERROR, "Code size error");
            ErrorDict.Add(ERRID_BI_ADDR_ERROR, "Block address was wrong");
            ErrorDict.Add(ERRID_BI_WRITE_ERROR, "Failed to write flash memory");
            ErrorDict.Add(ERRID_BI_END_ERROR, "DSP receive wrong image data");
            ErrorDict.Add(ERRID_BI_FILE_ERROR, "DSP receive wrong image file");
        }

        /// <summary>
        /// ContainsKey guards the indexer, which would throw KeyNotFoundException for an unknown
        /// key. For example, Lookup(100) falls between the groups and returns the fallback text.
        /// </summary>
        public static string Lookup(ushort ErrorID)
        {
            if (ErrorDict.ContainsKey(ErrorID))
                return ErrorDict[ErrorID];
            return "Can't find this error id";
        }
    }
}
