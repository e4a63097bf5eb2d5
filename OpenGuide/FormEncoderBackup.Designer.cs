namespace OpenGuide
{
    partial class FormEncoderBackup
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormEncoderBackup));
            this.lblMessage = new System.Windows.Forms.Label();
            this.btn_BStart = new System.Windows.Forms.Button();
            this.btn_BStop = new System.Windows.Forms.Button();
            this.pgbShow = new System.Windows.Forms.ProgressBar();
            this.tmrEncoder = new System.Windows.Forms.Timer(this.components);
            this.gbxFunction = new System.Windows.Forms.GroupBox();
            this.rdbOverride = new System.Windows.Forms.RadioButton();
            this.rdbBackup = new System.Windows.Forms.RadioButton();
            this.cbxExecute = new System.Windows.Forms.ComboBox();
            this.gbxChannel = new System.Windows.Forms.GroupBox();
            this.rdbEncoder2 = new System.Windows.Forms.RadioButton();
            this.rdbEncoder1 = new System.Windows.Forms.RadioButton();
            this.gbxFunction.SuspendLayout();
            this.gbxChannel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblMessage
            // 
            this.lblMessage.BackColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblMessage.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.lblMessage, "lblMessage");
            this.lblMessage.Name = "lblMessage";
            // 
            // btn_BStart
            // 
            resources.ApplyResources(this.btn_BStart, "btn_BStart");
            this.btn_BStart.Name = "btn_BStart";
            this.btn_BStart.UseVisualStyleBackColor = true;
            this.btn_BStart.Click += new System.EventHandler(this.btn_BStart_Click);
            // 
            // btn_BStop
            // 
            resources.ApplyResources(this.btn_BStop, "btn_BStop");
            this.btn_BStop.Name = "btn_BStop";
            this.btn_BStop.UseVisualStyleBackColor = true;
            this.btn_BStop.Click += new System.EventHandler(this.btn_BStop_Click);
            // 
            // pgbShow
            // 
            resources.ApplyResources(this.pgbShow, "pgbShow");
            this.pgbShow.Name = "pgbShow";
            // 
            // tmrEncoder
            // 
            this.tmrEncoder.Interval = 1;
            this.tmrEncoder.Tick += new System.EventHandler(this.tmrEncoder_Tick);
            // 
            // gbxFunction
            // 
            this.gbxFunction.Controls.Add(this.rdbOverride);
            this.gbxFunction.Controls.Add(this.rdbBackup);
            resources.ApplyResources(this.gbxFunction, "gbxFunction");
            this.gbxFunction.Name = "gbxFunction";
            this.gbxFunction.TabStop = false;
            // 
            // rdbOverride
            // 
            resources.ApplyResources(this.rdbOverride, "rdbOverride");
            this.rdbOverride.Name = "rdbOverride";
            this.rdbOverride.TabStop = true;
            this.rdbOverride.UseVisualStyleBackColor = true;
            this.rdbOverride.CheckedChanged += new System.EventHandler(this.rdbOverride_CheckedChanged);
            // 
            // rdbBackup
            // 
            resources.ApplyResources(this.rdbBackup, "rdbBackup");
            this.rdbBackup.Name = "rdbBackup";
            this.rdbBackup.TabStop = true;
            this.rdbBackup.UseVisualStyleBackColor = true;
            this.rdbBackup.CheckedChanged += new System.EventHandler(this.rdbBackup_CheckedChanged);
            // 
            // cbxExecute
            // 
            resources.ApplyResources(this.cbxExecute, "cbxExecute");
            this.cbxExecute.FormattingEnabled = true;
            this.cbxExecute.Items.AddRange(new object[] {
            resources.GetString("cbxExecute.Items"),
            resources.GetString("cbxExecute.Items1"),
            resources.GetString("cbxExecute.Items2"),
            resources.GetString("cbxExecute.Items3"),
            resources.GetString("cbxExecute.Items4"),
            resources.GetString("cbxExecute.Items5")});
            this.cbxExecute.Name = "cbxExecute";
            // 
            // gbxChannel
            // 
            this.gbxChannel.Controls.Add(this.rdbEncoder2);
            this.gbxChannel.Controls.Add(this.rdbEncoder1);
            resources.ApplyResources(this.gbxChannel, "gbxChannel");
            this.gbxChannel.Name = "gbxChannel";
            this.gbxChannel.TabStop = false;
            // 
            // rdbEncoder2
            // 
            resources.ApplyResources(this.rdbEncoder2, "rdbEncoder2");
            this.rdbEncoder2.Name = "rdbEncoder2";
            this.rdbEncoder2.TabStop = true;
            this.rdbEncoder2.UseVisualStyleBackColor = true;
            this.rdbEncoder2.CheckedChanged += new System.EventHandler(this.rdbEncoder2_CheckedChanged);
            // 
            // rdbEncoder1
            // 
            resources.ApplyResources(this.rdbEncoder1, "rdbEncoder1");
            this.rdbEncoder1.Name = "rdbEncoder1";
            this.rdbEncoder1.TabStop = true;
            this.rdbEncoder1.UseVisualStyleBackColor = true;
            this.rdbEncoder1.CheckedChanged += new System.EventHandler(this.rdbEncoder1_CheckedChanged);
            // 
            // FormEncoderBackup
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbxChannel);
            this.Controls.Add(this.cbxExecute);
            this.Controls.Add(this.btn_BStop);
            this.Controls.Add(this.gbxFunction);
            this.Controls.Add(this.lblMessage);
            this.Controls.Add(this.btn_BStart);
            this.Controls.Add(this.pgbShow);
            this.Name = "FormEncoderBackup";
            this.Load += new System.EventHandler(this.FormEncoderBackup_Load);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormEncoderBackup_FormClosed);
            this.gbxFunction.ResumeLayout(false);
            this.gbxFunction.PerformLayout();
            this.gbxChannel.ResumeLayout(false);
            this.gbxChannel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label lblMessage;
        private System.Windows.Forms.Button btn_BStart;
        private System.Windows.Forms.Button btn_BStop;
        private System.Windows.Forms.ProgressBar pgbShow;
        private System.Windows.Forms.Timer tmrEncoder;
        private System.Windows.Forms.GroupBox gbxFunction;
        private System.Windows.Forms.RadioButton rdbOverride;
        private System.Windows.Forms.RadioButton rdbBackup;
        private System.Windows.Forms.ComboBox cbxExecute;
        private System.Windows.Forms.GroupBox gbxChannel;
        private System.Windows.Forms.RadioButton rdbEncoder2;
        private System.Windows.Forms.RadioButton rdbEncoder1;
    }
}
