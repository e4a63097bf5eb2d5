/*
 * A modal dialog: it parses the typed text as an integer, writes it to the drive's PermPW
 * parameter, asks for that parameter back, then closes with OK. Cancel or Escape closes it with
 * Cancel.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace OpenGuide
{
    /// <summary>
    /// Sends the entered number as the permission password and reads the drive's answer back;
    /// DrvResource raises UserAuthority_Changed when the answer changes.
    /// </summary>
    public class FormPassword : Form
    {
        private DrvResource DrvRes;

        public FormPassword(DrvResource drvRes)
        {
            this.DrvRes = drvRes;
            InitializeComponent();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            int password;
            // Text that is empty, not a whole number, or outside int range, such as "12a", shows
            // the message and keeps the dialog open with nothing sent.
            if (!int.TryParse(this.textBoxPassword.Text, out password))
            {
                MessageBox.Show(this, "The password is a number.", this.Text);
                return;
            }
            this.DrvRes.Servo.WriteParam(ParamIdx.PermPW, password);
            this.DrvRes.Servo.ReadParam(ParamIdx.PermPW);
            this.DialogResult = DialogResult.OK;
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormPassword));
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 20);
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Location = new System.Drawing.Point(95, 12);
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.PasswordChar = '*';
            this.textBoxPassword.Size = new System.Drawing.Size(120, 20);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(59, 45);
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(140, 45);
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            // 
            // FormPassword
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(230, 80);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormPassword";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
