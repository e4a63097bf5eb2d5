namespace OpenGuide
{
    partial class FormScopeSinErr
    {
        /// <summary>
        /// 設計工具所需的變數。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清除任何使用中的資源。
        /// </summary>
        /// <param name="disposing">如果應該處置 Managed 資源則為 true，否則為 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form 設計工具產生的程式碼

        /// <summary>
        /// 此為設計工具支援所需的方法 - 請勿使用程式碼編輯器修改
        /// 這個方法的內容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormScopeSinErr));
            this.btn_SelfTune_FisrtContol = new System.Windows.Forms.Button();
            this.btn_TuneByFisrtContol = new System.Windows.Forms.Button();
            this.btn_SelfTune_SecondContol = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btn_SelfTune_FisrtContol
            // 
            this.btn_SelfTune_FisrtContol.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.btn_SelfTune_FisrtContol.Location = new System.Drawing.Point(111, 12);
            this.btn_SelfTune_FisrtContol.Name = "btn_SelfTune_FisrtContol";
            this.btn_SelfTune_FisrtContol.Size = new System.Drawing.Size(309, 54);
            this.btn_SelfTune_FisrtContol.TabIndex = 0;
            resources.ApplyResources(this.btn_SelfTune_FisrtContol, "btn_SelfTune_FisrtContol");
            this.btn_SelfTune_FisrtContol.UseVisualStyleBackColor = false;
            this.btn_SelfTune_FisrtContol.Click += new System.EventHandler(this.btn_SelfTune_FisrtContol_Click);
            // 
            // btn_TuneByFisrtContol
            // 
            this.btn_TuneByFisrtContol.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.btn_TuneByFisrtContol.Location = new System.Drawing.Point(111, 97);
            this.btn_TuneByFisrtContol.Name = "btn_TuneByFisrtContol";
            this.btn_TuneByFisrtContol.Size = new System.Drawing.Size(309, 54);
            this.btn_TuneByFisrtContol.TabIndex = 0;
            resources.ApplyResources(this.btn_TuneByFisrtContol, "btn_TuneByFisrtContol");
            this.btn_TuneByFisrtContol.UseVisualStyleBackColor = false;
            this.btn_TuneByFisrtContol.Click += new System.EventHandler(this.btn_TuneByFisrtContol_Click);
            // 
            // btn_SelfTune_SecondContol
            // 
            this.btn_SelfTune_SecondContol.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.btn_SelfTune_SecondContol.Location = new System.Drawing.Point(111, 182);
            this.btn_SelfTune_SecondContol.Name = "btn_SelfTune_SecondContol";
            this.btn_SelfTune_SecondContol.Size = new System.Drawing.Size(309, 54);
            this.btn_SelfTune_SecondContol.TabIndex = 0;
            resources.ApplyResources(this.btn_SelfTune_SecondContol, "btn_SelfTune_SecondContol");
            this.btn_SelfTune_SecondContol.UseVisualStyleBackColor = false;
            this.btn_SelfTune_SecondContol.Click += new System.EventHandler(this.btn_SelfTune_SecondContol_Click);
            // 
            // FormScopeSinErr
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(528, 247);
            this.Controls.Add(this.btn_SelfTune_SecondContol);
            this.Controls.Add(this.btn_TuneByFisrtContol);
            this.Controls.Add(this.btn_SelfTune_FisrtContol);
            this.Font = new System.Drawing.Font("PMingLiU", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(136)));
            this.Name = "FormScopeSinErr";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormScopeSinErr_FormClosing);
            this.ResumeLayout(true);

        }

        #endregion

        private System.Windows.Forms.Button btn_SelfTune_FisrtContol;
        private System.Windows.Forms.Button btn_TuneByFisrtContol;
        private System.Windows.Forms.Button btn_SelfTune_SecondContol;
    }
}
