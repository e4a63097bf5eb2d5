/*
 * Jogs the motor while a direction button is held down. Pressing either button sends the chosen
 * speed, a direction of 1 or -1, and AuxMode 1 in one write. Releasing either button sends AuxMode
 * 0. Both buttons share the same two handlers.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using SerialDriverLib;
using WeifenLuo.WinFormsUI.Docking;

namespace OpenGuide
{
    /// <summary>
    /// Jogs the motor while a direction button is held: pressing writes the speed, the direction
    /// and AuxMode 1, releasing writes AuxMode 0.
    /// </summary>
    public class FormJOG : DockContent
    {
        private DrvResource DrvRes;

        public FormJOG(DrvResource drvRes)
        {
            this.DrvRes = drvRes;
            InitializeComponent();
        }

        private void btnJog_MouseDown(object sender, MouseEventArgs e)
        {
            // The forward button gives 1, and any other sender, which is the reverse button, gives
            // -1.
            int direction = sender == this.btnForward ? 1 : -1;
            // The speed comes from the spin box, which ranges from 0 to 6000 and starts at 100.
            this.DrvRes.Servo.WriteParam(new UARTData32[] {
                new UARTData32(ParamIdx.JOG_Speed, (int)this.numericUpDownSpeed.Value),
                new UARTData32(ParamIdx.JOG_Dir, direction),
                new UARTData32(ParamIdx.AuxMode, 1) });
        }

        private void btnJog_MouseUp(object sender, MouseEventArgs e)
        {
            // Sent on release from either button, with no connection check here.
            this.DrvRes.Servo.WriteParam(ParamIdx.AuxMode, 0);
        }

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.NumericUpDown numericUpDownSpeed;
        private System.Windows.Forms.Button btnForward;
        private System.Windows.Forms.Button btnReverse;

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormJOG));
            this.label1 = new System.Windows.Forms.Label();
            this.numericUpDownSpeed = new System.Windows.Forms.NumericUpDown();
            this.btnForward = new System.Windows.Forms.Button();
            this.btnReverse = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpeed)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 15);
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(90, 20);
            // 
            // numericUpDownSpeed
            // 
            this.numericUpDownSpeed.Location = new System.Drawing.Point(105, 12);
            this.numericUpDownSpeed.Maximum = 6000;
            this.numericUpDownSpeed.Name = "numericUpDownSpeed";
            this.numericUpDownSpeed.Size = new System.Drawing.Size(70, 20);
            this.numericUpDownSpeed.Value = 100;
            // 
            // btnForward
            // 
            this.btnForward.Location = new System.Drawing.Point(12, 45);
            resources.ApplyResources(this.btnForward, "btnForward");
            this.btnForward.Name = "btnForward";
            this.btnForward.Size = new System.Drawing.Size(78, 40);
            this.btnForward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnJog_MouseDown);
            this.btnForward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnJog_MouseUp);
            // 
            // btnReverse
            // 
            this.btnReverse.Location = new System.Drawing.Point(97, 45);
            resources.ApplyResources(this.btnReverse, "btnReverse");
            this.btnReverse.Name = "btnReverse";
            this.btnReverse.Size = new System.Drawing.Size(78, 40);
            this.btnReverse.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btnJog_MouseDown);
            this.btnReverse.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btnJog_MouseUp);
            // 
            // FormJOG
            // 
            resources.ApplyResources(this, "$this");
            this.ClientSize = new System.Drawing.Size(190, 100);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.numericUpDownSpeed);
            this.Controls.Add(this.btnForward);
            this.Controls.Add(this.btnReverse);
            this.HideOnClose = true;
            this.Name = "FormJOG";
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSpeed)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
