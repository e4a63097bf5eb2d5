using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using SerialDriverLib;

namespace OpenGuide
{
    /// <summary>
    /// The drive as every window sees it: its link (Servo) and its parameter table, which holds
    /// the values last read from the drive. A row's State is 1 while its value is unread and 0
    /// once the drive has answered.
    /// </summary>
    public class DrvResource
    {
        public DevCollection Servo = new DevCollection();
        public DataSet ParamSet = new DataSet();
        public DataTable ParamTable;
        public Dictionary<ushort, DataRowView> ParamDict = new Dictionary<ushort, DataRowView>();
        public event EventHandler UserAuthority_Changed;

        private Dictionary<string, XElement> LanguageTexts;

        public bool DrvIsConnected
        {
            get { return Servo.IsConnected; }
        }

        public bool DrvHasAlarm
        {
            get { return Servo.HasAlarm; }
        }

        public DrvResource()
        {
            // After the link is up, the driver reads these first; the drive's version is among
            // them so the main window can show it.
            DevCollection.FirstReadIndices = new ushort[] { 1000, 2031, ParamIdx.DrvVer };
            ParamSet.ReadXml(Application.StartupPath + @"\ParamTable.xml");
            ParamTable = ParamSet.Tables["Item"];
            foreach (DataRowView row in ParamTable.DefaultView)
                ParamDict[Convert.ToUInt16(row["Index"])] = row;
            LanguageTexts = XDocument.Load(Application.StartupPath + @"\ParamLanguage.xml").Root.Elements("Text")
                .ToDictionary(text => (string)text.Attribute("Key"));
        }

        /// <summary>
        /// Fills DescriptionDisplay of every category and item from its description key; a key
        /// with no text in that language keeps its display text.
        /// </summary>
        public void LoadParamLanguage(string language)
        {
            LoadLanguage(ParamSet.Tables["Category"], "Description", language);
            LoadLanguage(ParamTable, "ItemDescription", language);
        }

        private void LoadLanguage(DataTable table, string keyColumn, string language)
        {
            foreach (DataRow row in table.Rows)
            {
                XElement text;
                if (LanguageTexts.TryGetValue(row[keyColumn].ToString(), out text) && text.Attribute(language) != null)
                    row["DescriptionDisplay"] = (string)text.Attribute(language);
            }
        }

        /// <summary>
        /// Marks every row unread.
        /// </summary>
        public void ResetParamBuffer()
        {
            lock (ParamDict)
            {
                foreach (DataRow row in ParamTable.Rows)
                    row["State"] = 1;
            }
        }

        /// <summary>
        /// Stores a value the drive answered; an index the table does not hold is ignored.
        /// </summary>
        public void SyncUpdateParam(UARTData data)
        {
            DataRowView row;
            bool authorityChanged;
            lock (ParamDict)
            {
                if (!ParamDict.TryGetValue(data.Index, out row))
                    return;
                authorityChanged = data.Index == ParamIdx.PermPW && !row["Value"].Equals(data.Data);
                row["Value"] = data.Data;
                row["State"] = 0;
                row.EndEdit();
            }
            if (authorityChanged && UserAuthority_Changed != null)
                UserAuthority_Changed(this, EventArgs.Empty);
        }
    }
}
