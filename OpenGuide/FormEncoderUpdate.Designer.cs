namespace OpenGuide
{
	partial class FormEncoderUpdate
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( FormEncoderUpdate ) );
			this.splitContainer1 = new System.Windows.Forms.SplitContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.PAlabel1 = new ExtCtrl.Component.RichLable();
			this.PAlabel2 = new ExtCtrl.Component.RichLable();
			this.PAlabel3 = new ExtCtrl.Component.RichLable();
			this.panel2 = new System.Windows.Forms.Panel();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.btnOpen = new System.Windows.Forms.Button();
			this.progressBar1 = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNext = new System.Windows.Forms.Button();
			this.panelAdvance = new System.Windows.Forms.Panel();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.timer1 = new System.Windows.Forms.Timer( this.components );
			this.splitContainer1.Panel1.SuspendLayout();
			this.splitContainer1.Panel2.SuspendLayout();
			this.splitContainer1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// splitContainer1
			// 
			this.splitContainer1.AccessibleDescription = null;
			this.splitContainer1.AccessibleName = null;
			resources.ApplyResources( this.splitContainer1, "splitContainer1" );
			this.splitContainer1.BackgroundImage = null;
			this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
			this.splitContainer1.Font = null;
			this.splitContainer1.Name = "splitContainer1";
			// 
			// splitContainer1.Panel1
			// 
			this.splitContainer1.Panel1.AccessibleDescription = null;
			this.splitContainer1.Panel1.AccessibleName = null;
			resources.ApplyResources( this.splitContainer1.Panel1, "splitContainer1.Panel1" );
			this.splitContainer1.Panel1.BackgroundImage = null;
			this.splitContainer1.Panel1.Controls.Add( this.panel1 );
			this.splitContainer1.Panel1.Font = null;
			// 
			// splitContainer1.Panel2
			// 
			this.splitContainer1.Panel2.AccessibleDescription = null;
			this.splitContainer1.Panel2.AccessibleName = null;
			resources.ApplyResources( this.splitContainer1.Panel2, "splitContainer1.Panel2" );
			this.splitContainer1.Panel2.BackgroundImage = null;
			this.splitContainer1.Panel2.Controls.Add( this.progressBar1 );
			this.splitContainer1.Panel2.Controls.Add( this.btnCancel );
			this.splitContainer1.Panel2.Controls.Add( this.btnNext );
			this.splitContainer1.Panel2.Font = null;
			// 
			// panel1
			// 
			this.panel1.AccessibleDescription = null;
			this.panel1.AccessibleName = null;
			resources.ApplyResources( this.panel1, "panel1" );
			this.panel1.BackgroundImage = null;
			this.panel1.Controls.Add( this.tableLayoutPanel1 );
			this.panel1.Font = null;
			this.panel1.Name = "panel1";
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.AccessibleDescription = null;
			this.tableLayoutPanel1.AccessibleName = null;
			resources.ApplyResources( this.tableLayoutPanel1, "tableLayoutPanel1" );
			this.tableLayoutPanel1.BackgroundImage = null;
			this.tableLayoutPanel1.Controls.Add( this.PAlabel1, 0, 0 );
			this.tableLayoutPanel1.Controls.Add( this.PAlabel2, 0, 2 );
			this.tableLayoutPanel1.Controls.Add( this.PAlabel3, 0, 3 );
			this.tableLayoutPanel1.Controls.Add( this.panel2, 0, 1 );
			this.tableLayoutPanel1.Font = null;
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// PAlabel1
			// 
			this.PAlabel1.AccessibleDescription = null;
			this.PAlabel1.AccessibleName = null;
			resources.ApplyResources( this.PAlabel1, "PAlabel1" );
			this.PAlabel1.Name = "PAlabel1";
			this.PAlabel1.RowPitch = 1.5F;
			// 
			// PAlabel2
			// 
			this.PAlabel2.AccessibleDescription = null;
			this.PAlabel2.AccessibleName = null;
			resources.ApplyResources( this.PAlabel2, "PAlabel2" );
			this.PAlabel2.Name = "PAlabel2";
			this.PAlabel2.RowPitch = 2F;
			// 
			// PAlabel3
			// 
			this.PAlabel3.AccessibleDescription = null;
			this.PAlabel3.AccessibleName = null;
			resources.ApplyResources( this.PAlabel3, "PAlabel3" );
			this.PAlabel3.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.PAlabel3.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.PAlabel3.ForeColor = System.Drawing.Color.Red;
			this.PAlabel3.Name = "PAlabel3";
			this.PAlabel3.RowPitch = 1F;
			// 
			// panel2
			// 
			this.panel2.AccessibleDescription = null;
			this.panel2.AccessibleName = null;
			resources.ApplyResources( this.panel2, "panel2" );
			this.panel2.BackgroundImage = null;
			this.panel2.Controls.Add( this.textBox1 );
			this.panel2.Controls.Add( this.btnOpen );
			this.panel2.Font = null;
			this.panel2.Name = "panel2";
			// 
			// textBox1
			// 
			this.textBox1.AccessibleDescription = null;
			this.textBox1.AccessibleName = null;
			resources.ApplyResources( this.textBox1, "textBox1" );
			this.textBox1.BackgroundImage = null;
			this.textBox1.Name = "textBox1";
			this.textBox1.ReadOnly = true;
			// 
			// btnOpen
			// 
			this.btnOpen.AccessibleDescription = null;
			this.btnOpen.AccessibleName = null;
			resources.ApplyResources( this.btnOpen, "btnOpen" );
			this.btnOpen.BackgroundImage = null;
			this.btnOpen.Font = null;
			this.btnOpen.Name = "btnOpen";
			this.btnOpen.UseVisualStyleBackColor = true;
			this.btnOpen.Click += new System.EventHandler( this.btnOpen_Click );
			// 
			// progressBar1
			// 
			this.progressBar1.AccessibleDescription = null;
			this.progressBar1.AccessibleName = null;
			resources.ApplyResources( this.progressBar1, "progressBar1" );
			this.progressBar1.BackgroundImage = null;
			this.progressBar1.Font = null;
			this.progressBar1.Name = "progressBar1";
			// 
			// btnCancel
			// 
			this.btnCancel.AccessibleDescription = null;
			this.btnCancel.AccessibleName = null;
			resources.ApplyResources( this.btnCancel, "btnCancel" );
			this.btnCancel.BackgroundImage = null;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Font = null;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnNext
			// 
			this.btnNext.AccessibleDescription = null;
			this.btnNext.AccessibleName = null;
			resources.ApplyResources( this.btnNext, "btnNext" );
			this.btnNext.BackgroundImage = null;
			this.btnNext.Font = null;
			this.btnNext.Name = "btnNext";
			this.btnNext.UseVisualStyleBackColor = true;
			this.btnNext.Click += new System.EventHandler( this.buttonNext_Click );
			// 
			// panelAdvance
			// 
			this.panelAdvance.AccessibleDescription = null;
			this.panelAdvance.AccessibleName = null;
			resources.ApplyResources( this.panelAdvance, "panelAdvance" );
			this.panelAdvance.BackgroundImage = null;
			this.panelAdvance.Font = null;
			this.panelAdvance.Name = "panelAdvance";
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.AccessibleDescription = null;
			this.tableLayoutPanel2.AccessibleName = null;
			resources.ApplyResources( this.tableLayoutPanel2, "tableLayoutPanel2" );
			this.tableLayoutPanel2.BackgroundImage = null;
			this.tableLayoutPanel2.Font = null;
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			// 
			// timer1
			// 
			this.timer1.Interval = 50;
			this.timer1.Tick += new System.EventHandler( this.timer1_Tick );
			// 
			// FormEncoderUpdate
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add( this.splitContainer1 );
			this.Icon = null;
			this.Name = "FormEncoderUpdate";
			this.TabText = null;
			this.ToolTipText = null;
			this.Shown += new System.EventHandler( this.FormEncoderUpdate_Shown );
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler( this.FormEncoderUpdate_FormClosed );
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.FormEncoderUpdate_FormClosing );
			this.splitContainer1.Panel1.ResumeLayout( false );
			this.splitContainer1.Panel2.ResumeLayout( false );
			this.splitContainer1.ResumeLayout( false );
			this.panel1.ResumeLayout( false );
			this.tableLayoutPanel1.ResumeLayout( false );
			this.panel2.ResumeLayout( false );
			this.panel2.PerformLayout();
			this.ResumeLayout( false );
		}

		private System.Windows.Forms.Panel panelAdvance;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
		private ExtCtrl.Component.RichLable PAlabel1;
		private ExtCtrl.Component.RichLable PAlabel2;
		private ExtCtrl.Component.RichLable PAlabel3;
		private System.Windows.Forms.SplitContainer splitContainer1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.Button btnOpen;
		private System.Windows.Forms.ProgressBar progressBar1;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNext;
		private System.Windows.Forms.Timer timer1;
	}
}
