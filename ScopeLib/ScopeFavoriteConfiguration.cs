/*
 * Saves and restores the source each channel panel shows, under a name typed or chosen in the
 * combo box. ReadFavorites parses the file afresh on each use: a line without '=', or one starting
 * with it, is skipped, and a repeated name keeps its last value. Save merges the panels' current
 * source rows into what is on disk and rewrites the whole file. Load hands the stored indexes to
 * the panels in order through LoadFavoriteCh.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ScopeLib
{
    /// <summary>
    /// Named favourites of the channel panels' sources, kept in ScopeFavorite.txt beside the
    /// program as lines "name=index,index,...".
    /// </summary>
    public class ScopeFavoriteConfiguration : UserControl
    {
        private ScopeChPanel[] panels;
        private readonly string filePath = Path.Combine(Application.StartupPath, "ScopeFavorite.txt");

        public ScopeChPanel[] RefChannelPanel
        {
            get { return panels; }
            set { panels = value; }
        }

        public ScopeFavoriteConfiguration()
        {
            InitializeComponent();
            // The names on disk fill the list once, at construction.
            comboBoxName.Items.AddRange(ReadFavorites().Keys.ToArray());
        }

        private Dictionary<string, string> ReadFavorites()
        {
            var favorites = new Dictionary<string, string>();
            if (File.Exists(filePath))
                foreach (string line in File.ReadAllLines(filePath))
                {
                    // Splitting at the last '=' lets a name itself contain '='.
                    int eq = line.LastIndexOf('=');
                    if (eq > 0)
                        favorites[line.Substring(0, eq)] = line.Substring(eq + 1);
                }
            return favorites;
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            string name = comboBoxName.Text.Trim();
            if (panels == null || name.Length == 0)
                return;
            var favorites = ReadFavorites();
            // One index per panel, in panel order, read from each panel's own row: three panels on
            // 5, 0 and 12 give "5,0,12".
            favorites[name] = string.Join(",", panels.Select(p => Convert.ToInt32(p.ChannelIndex[p.ChannelID]["Value"])));
            File.WriteAllLines(filePath, favorites.Select(f => f.Key + "=" + f.Value));
            if (!comboBoxName.Items.Contains(name))
                comboBoxName.Items.Add(name);
        }

        private void buttonLoad_Click(object sender, EventArgs e)
        {
            string indexes;
            if (panels == null || !ReadFavorites().TryGetValue(comboBoxName.Text.Trim(), out indexes))
                return;
            string[] index = indexes.Split(',');
            // Stops at the shorter of the panels and the stored indexes, so a favourite saved with
            // a different panel count loads only what fits.
            for (int i = 0; i < panels.Length && i < index.Length; i++)
                panels[i].LoadFavoriteCh(Convert.ToUInt16(index[i]));
        }

        private ComboBox comboBoxName;
        private Button buttonSave;
        private Button buttonLoad;

        private void InitializeComponent()
        {
            this.comboBoxName = new System.Windows.Forms.ComboBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonLoad = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // comboBoxName
            // 
            this.comboBoxName.Location = new System.Drawing.Point(3, 3);
            this.comboBoxName.Name = "comboBoxName";
            this.comboBoxName.Size = new System.Drawing.Size(150, 20);
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(3, 28);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(70, 23);
            this.buttonSave.Text = "Save";
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonLoad
            // 
            this.buttonLoad.Location = new System.Drawing.Point(83, 28);
            this.buttonLoad.Name = "buttonLoad";
            this.buttonLoad.Size = new System.Drawing.Size(70, 23);
            this.buttonLoad.Text = "Load";
            this.buttonLoad.Click += new System.EventHandler(this.buttonLoad_Click);
            // 
            // ScopeFavoriteConfiguration
            // 
            this.Controls.Add(this.comboBoxName);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonLoad);
            this.Name = "ScopeFavoriteConfiguration";
            this.Size = new System.Drawing.Size(156, 54);
            this.ResumeLayout(false);
        }
    }
}
