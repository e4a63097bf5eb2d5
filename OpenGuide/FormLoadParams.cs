/*
 * Lets the user pick parameter rows and turns the picks into a quoted, comma-separated list in
 * parentheses. The constructor indexes a lookup table by Name. ShowForm lists each row whose Name
 * is in the lookup, all checked, fits the dialog, shows it modally, then builds the list.
 * RowFilter is null until ShowForm has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;
using ExtCtrl.Data;

namespace OpenGuide
{
    public class FormLoadParams : Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.CheckedListBox checkedListBox1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.CheckBox checkBox1;
        private StringBuilder Filter;
        private DataView Lookup;
        private CultureInfo LastCulture;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormLoadParams));
            this.checkedListBox1 = new System.Windows.Forms.CheckedListBox();
            this.button1 = new System.Windows.Forms.Button();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // checkedListBox1
            // 
            this.checkedListBox1.BackColor = System.Drawing.SystemColors.Control;
            this.checkedListBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.checkedListBox1.CheckOnClick = true;
            this.checkedListBox1.FormattingEnabled = true;
            resources.ApplyResources(this.checkedListBox1, "checkedListBox1");
            this.checkedListBox1.Name = "checkedListBox1";
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // FormLoadParams
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CancelButton = this.button1;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkedListBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormLoadParams";
            this.ResumeLayout(false);
            this.PerformLayout();
        
        }

        public string RowFilter
        {
            get
            {
                if (Filter != null)
                {
                    return Filter.ToString();
                }
                return null;
            }
        }
        public FormLoadParams(DataTable lookup)
        {
            InitializeComponent();
            this.LastCulture = Thread.CurrentThread.CurrentUICulture;
            // Sorting by Name is what lets Find search the Name column.
            this.Lookup = new DataView(lookup, null, "Name", DataViewRowState.CurrentRows);
        }

        public bool ShowForm(DataTable dt, IWin32Window owner)
        {
            checkBox1.Checked = true;
            checkedListBox1.Items.Clear();
            // Both names and the list gain an entry only when the lookup has the row, so index i
            // matches in each.
            List<object> names = new List<object>();
            foreach (DataRow row in dt.Rows)
            {
                int i = Lookup.Find(row["Name"]);
                if (i >= 0)
                {
                    checkedListBox1.Items.Add(Lookup[i]["Name"] + " " + Lookup[i]["DescriptionDisplay"], true);
                    names.Add(row["Name"]);
                }
            }
            UpdateForm();
            // The dialog result is ignored, so the list is built however the dialog was closed.
            ShowDialog(owner);
            
            Filter = new StringBuilder("(", 64);
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                if (checkedListBox1.GetItemChecked(i))
                {
                    Filter.Append("\'");
                    // Quotes are doubled: checked P1 and A'B give ('P1','A''B', and the last comma
                    // becomes ')'.
                    Filter.Append(Convert.ToString(names[i]).Replace("'", "''"));
                    Filter.Append("\',");
                }
            }
            // With nothing checked only "(" remains, which RowFilter still returns.
            if (Filter.Length == 1)
	        
                return false;
            
            Filter[Filter.Length - 1] =')';
            return true;
        }

        private void UpdateForm()
        {
            // List and form change by the same amount so all items fit: item height 15, 4 items,
            // height 100 gives -40.
            int diff = checkedListBox1.ItemHeight * checkedListBox1.Items.Count;
            diff -= checkedListBox1.Height;
            checkedListBox1.Height += diff;
            this.Height += diff;
            // Resources are re-applied only when the UI culture object differs from the last one
            // seen.
            if (!object.ReferenceEquals(this.LastCulture, Thread.CurrentThread.CurrentUICulture))
            {
                LanguageRes.Apply(this);
            }
            this.LastCulture = Thread.CurrentThread.CurrentUICulture;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            for (int i = 0; i < checkedListBox1.Items.Count; i++)
            {
                checkedListBox1.SetItemChecked(i, checkBox1.Checked);
            }
        }
    }
}
