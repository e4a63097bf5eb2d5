/*
 * Shows the program's name and version and the drive's firmware version. The drive label follows
 * the DrvVer row of the shared parameter table and is redrawn whenever that row raises
 * PropertyChanged. Each time the window becomes visible, it first shows the stored value. If the
 * drive is connected, it also asks the drive for a fresh value, and the answer comes back through
 * that same row.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    /// <summary>
    /// The program's version and the drive's firmware version, read when the window is shown.
    /// </summary>
    public class FormAbout : DockContent
    {
        private DrvResource DrvRes;

        public FormAbout(DrvResource drvRes)
        {
            this.DrvRes = drvRes;
            InitializeComponent();
            this.labelProgram.Text = Application.ProductName + " " + Application.ProductVersion;
            drvRes.ParamDict[ParamIdx.DrvVer].PropertyChanged += DrvVer_PropertyChanged;
        }

        private void DrvVer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The version is shown in FormMain's format, e.g. 10203005 as "Ver 1.02.03rc005".
            int ver = Convert.ToInt32(((DataRowView)sender)["Value"]);
            // A value of zero or below, such as one never read, shows "--".
            this.labelDrive.Text = ver > 0 ? "Ver " + ver.ToString("#'.'##'.'##'rc'###") : "--";
        }

        private void FormAbout_VisibleChanged(object sender, EventArgs e)
        {
            if (!this.Visible)
                return;
            // Passing null event args is harmless because the handler reads only the sender row.
            DrvVer_PropertyChanged(this.DrvRes.ParamDict[ParamIdx.DrvVer], null);
            if (this.DrvRes.DrvIsConnected)
                this.DrvRes.Servo.ReadParam(ParamIdx.DrvVer);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelProgram;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label labelDrive;
        private System.Windows.Forms.Button btnOK;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormAbout));
            this.label1 = new System.Windows.Forms.Label();
            this.labelProgram = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelDrive = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 20);
            // 
            // labelProgram
            // 
            this.labelProgram.Location = new System.Drawing.Point(115, 15);
            this.labelProgram.Name = "labelProgram";
            this.labelProgram.Size = new System.Drawing.Size(180, 20);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 40);
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 20);
            // 
            // labelDrive
            // 
            this.labelDrive.Location = new System.Drawing.Point(115, 40);
            this.labelDrive.Name = "labelDrive";
            this.labelDrive.Size = new System.Drawing.Size(180, 20);
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(220, 70);
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 25);
            // 
            // FormAbout
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(310, 105);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.labelProgram);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelDrive);
            this.Controls.Add(this.btnOK);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormAbout";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.VisibleChanged += new System.EventHandler(this.FormAbout_VisibleChanged);
            this.ResumeLayout(false);
        }
    }
}
