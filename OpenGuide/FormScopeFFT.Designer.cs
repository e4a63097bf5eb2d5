namespace OpenGuide
{
    partial class FormScopeFFT
    {
        private System.ComponentModel.IContainer components;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScopeFFT));
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.Screen1 = new ScopeLib.ScopeScreen();
            this.checkBox5 = new System.Windows.Forms.CheckBox();
            this.checkBox3 = new System.Windows.Forms.CheckBox();
            this.checkBox4 = new System.Windows.Forms.CheckBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.scopeChPanel4 = new ScopeLib.ScopeChPanel();
            this.scopeChPanel3 = new ScopeLib.ScopeChPanel();
            this.scopeChPanel2 = new ScopeLib.ScopeChPanel();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.textBoxCursorTime = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.scopeChPanel1 = new ScopeLib.ScopeChPanel();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer2
            // 
            this.splitContainer2.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer2, "splitContainer2");
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.Screen1);
            // 
            // splitContainer2.Panel2
            // 
            resources.ApplyResources(this.splitContainer2.Panel2, "splitContainer2.Panel2");
            this.splitContainer2.Panel2.Controls.Add(this.checkBox5);
            this.splitContainer2.Panel2.Controls.Add(this.checkBox3);
            this.splitContainer2.Panel2.Controls.Add(this.checkBox4);
            this.splitContainer2.Panel2.Controls.Add(this.checkBox2);
            this.splitContainer2.Panel2.Controls.Add(this.checkBox1);
            // 
            // Screen1
            // 
            this.Screen1.ChannelSource = null;
            this.Screen1.DisplayPoints = 10000;
            this.Screen1.DisplayTime = 10000F;
            resources.ApplyResources(this.Screen1, "Screen1");
            this.Screen1.IsAutoScrollRange = true;
            this.Screen1.IsIndividualCoordinate = false;
            this.Screen1.IsScrollY2 = true;
            this.Screen1.IsShowHScrollBar = true;
            this.Screen1.IsShowMajorGrid = true;
            this.Screen1.IsShowVScrollBar = true;
            this.Screen1.Name = "Screen1";
            this.Screen1.ScrollGrace = 0D;
            this.Screen1.ScrollMaxX = 0D;
            this.Screen1.ScrollMaxY = 0D;
            this.Screen1.ScrollMaxY2 = 0D;
            this.Screen1.ScrollMinX = 0D;
            this.Screen1.ScrollMinY = 0D;
            this.Screen1.ScrollMinY2 = 0D;
            this.Screen1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Screen1_MouseMove);
            // 
            // checkBox5
            // 
            resources.ApplyResources(this.checkBox5, "checkBox5");
            this.checkBox5.Name = "checkBox5";
            this.checkBox5.UseVisualStyleBackColor = true;
            // 
            // checkBox3
            // 
            resources.ApplyResources(this.checkBox3, "checkBox3");
            this.checkBox3.Name = "checkBox3";
            this.checkBox3.UseVisualStyleBackColor = true;
            // 
            // checkBox4
            // 
            resources.ApplyResources(this.checkBox4, "checkBox4");
            this.checkBox4.Name = "checkBox4";
            this.checkBox4.UseVisualStyleBackColor = true;
            // 
            // checkBox2
            // 
            resources.ApplyResources(this.checkBox2, "checkBox2");
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.UseVisualStyleBackColor = true;
            this.checkBox2.CheckedChanged += new System.EventHandler(this.checkBox2_CheckedChanged);
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = true;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // splitContainer1
            // 
            this.splitContainer1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.splitContainer2);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.Screen1_MouseMove);
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel4, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel3, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.groupBox4, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.scopeChPanel1, 0, 0);
            this.tableLayoutPanel1.MaximumSize = new System.Drawing.Size(1200, 0);
            this.tableLayoutPanel1.MinimumSize = new System.Drawing.Size(600, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // scopeChPanel4
            // 
            resources.ApplyResources(this.scopeChPanel4, "scopeChPanel4");
            this.scopeChPanel4.ChannelDataType = null;
            this.scopeChPanel4.ChannelEnable = null;
            this.scopeChPanel4.ChannelID = 3;
            this.scopeChPanel4.ChannelIndex = null;
            this.scopeChPanel4.IsShowLostNum = false;
            this.scopeChPanel4.MappingParam = null;
            this.scopeChPanel4.Name = "scopeChPanel4";
            this.scopeChPanel4.ScopeScreen = null;
            // 
            // scopeChPanel3
            // 
            resources.ApplyResources(this.scopeChPanel3, "scopeChPanel3");
            this.scopeChPanel3.ChannelDataType = null;
            this.scopeChPanel3.ChannelEnable = null;
            this.scopeChPanel3.ChannelID = 2;
            this.scopeChPanel3.ChannelIndex = null;
            this.scopeChPanel3.IsShowLostNum = false;
            this.scopeChPanel3.MappingParam = null;
            this.scopeChPanel3.Name = "scopeChPanel3";
            this.scopeChPanel3.ScopeScreen = null;
            // 
            // scopeChPanel2
            // 
            resources.ApplyResources(this.scopeChPanel2, "scopeChPanel2");
            this.scopeChPanel2.ChannelDataType = null;
            this.scopeChPanel2.ChannelEnable = null;
            this.scopeChPanel2.ChannelID = 1;
            this.scopeChPanel2.ChannelIndex = null;
            this.scopeChPanel2.IsShowLostNum = false;
            this.scopeChPanel2.MappingParam = null;
            this.scopeChPanel2.Name = "scopeChPanel2";
            this.scopeChPanel2.ScopeScreen = null;
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.textBoxCursorTime);
            this.groupBox4.Controls.Add(this.label12);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // textBoxCursorTime
            // 
            resources.ApplyResources(this.textBoxCursorTime, "textBoxCursorTime");
            this.textBoxCursorTime.Name = "textBoxCursorTime";
            this.textBoxCursorTime.ReadOnly = true;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // scopeChPanel1
            // 
            resources.ApplyResources(this.scopeChPanel1, "scopeChPanel1");
            this.scopeChPanel1.ChannelDataType = null;
            this.scopeChPanel1.ChannelEnable = null;
            this.scopeChPanel1.ChannelID = 0;
            this.scopeChPanel1.ChannelIndex = null;
            this.scopeChPanel1.IsShowLostNum = false;
            this.scopeChPanel1.MappingParam = null;
            this.scopeChPanel1.Name = "scopeChPanel1";
            this.scopeChPanel1.ScopeScreen = null;
            // 
            // FormScopeFFT
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.HideOnClose = true;
            this.Name = "FormScopeFFT";
            this.Enter += new System.EventHandler(this.FormScopeFFT_Enter);
            this.Leave += new System.EventHandler(this.FormScopeFFT_Leave);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.Panel2.PerformLayout();
            this.splitContainer2.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.TextBox textBoxCursorTime;
        private System.Windows.Forms.Label label12;
        private ScopeLib.ScopeScreen Screen1;
        private ScopeLib.ScopeChPanel scopeChPanel4;
        private ScopeLib.ScopeChPanel scopeChPanel3;
        private ScopeLib.ScopeChPanel scopeChPanel2;
        private ScopeLib.ScopeChPanel scopeChPanel1;
        private System.Windows.Forms.CheckBox checkBox3;
        private System.Windows.Forms.CheckBox checkBox4;
        private System.Windows.Forms.CheckBox checkBox2;
        private System.Windows.Forms.CheckBox checkBox1;
        private System.Windows.Forms.CheckBox checkBox5;
    }
}
