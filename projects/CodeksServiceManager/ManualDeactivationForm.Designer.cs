namespace CodeksServiceManager
{
    partial class ManualDeactivationForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            lblLicenceCode = new System.Windows.Forms.Label();
            lblChallangeCode = new System.Windows.Forms.Label();
            tbxLicenceCode = new System.Windows.Forms.TextBox();
            tbxChallengeCode = new System.Windows.Forms.TextBox();
            btnCopyToClipboard = new System.Windows.Forms.Button();
            pbxQRCode = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)pbxQRCode).BeginInit();
            this.SuspendLayout();
            // 
            // lblLicenceCode
            // 
            lblLicenceCode.Location = new System.Drawing.Point(12, 11);
            lblLicenceCode.Name = "lblLicenceCode";
            lblLicenceCode.Size = new System.Drawing.Size(125, 23);
            lblLicenceCode.TabIndex = 0;
            lblLicenceCode.Text = "License code";
            lblLicenceCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblChallangeCode
            // 
            lblChallangeCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
            lblChallangeCode.Location = new System.Drawing.Point(9, 43);
            lblChallangeCode.Name = "lblChallangeCode";
            lblChallangeCode.Size = new System.Drawing.Size(128, 23);
            lblChallangeCode.TabIndex = 1;
            lblChallangeCode.Text = "Challenge code";
            lblChallangeCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tbxLicenceCode
            // 
            tbxLicenceCode.Location = new System.Drawing.Point(143, 13);
            tbxLicenceCode.Name = "tbxLicenceCode";
            tbxLicenceCode.ReadOnly = true;
            tbxLicenceCode.ShortcutsEnabled = false;
            tbxLicenceCode.Size = new System.Drawing.Size(235, 20);
            tbxLicenceCode.TabIndex = 2;
            // 
            // tbxChallengeCode
            // 
            tbxChallengeCode.BackColor = System.Drawing.SystemColors.Info;
            tbxChallengeCode.Location = new System.Drawing.Point(143, 45);
            tbxChallengeCode.Name = "tbxChallengeCode";
            tbxChallengeCode.Size = new System.Drawing.Size(235, 20);
            tbxChallengeCode.TabIndex = 3;
            // 
            // btnCopyToClipboard
            // 
            btnCopyToClipboard.Location = new System.Drawing.Point(143, 72);
            btnCopyToClipboard.Name = "btnCopyToClipboard";
            btnCopyToClipboard.Size = new System.Drawing.Size(235, 23);
            btnCopyToClipboard.TabIndex = 4;
            btnCopyToClipboard.Text = "Copy challenge to clipboard";
            btnCopyToClipboard.UseVisualStyleBackColor = true;
            // 
            // pbxQRCode
            // 
            pbxQRCode.Location = new System.Drawing.Point(408, 12);
            pbxQRCode.Name = "pbxQRCode";
            pbxQRCode.Size = new System.Drawing.Size(125, 108);
            pbxQRCode.TabIndex = 5;
            pbxQRCode.TabStop = false;
            // 
            // ManualDeactivationForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(564, 183);
            Controls.Add(pbxQRCode);
            Controls.Add(btnCopyToClipboard);
            Controls.Add(tbxChallengeCode);
            Controls.Add(tbxLicenceCode);
            Controls.Add(lblChallangeCode);
            Controls.Add(lblLicenceCode);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            Name = "ManualDeactivationForm";
            Text = "ManualDeactivationForm";
            ((System.ComponentModel.ISupportInitialize)pbxQRCode).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblLicenceCode;
        private System.Windows.Forms.Label lblChallangeCode;
        private System.Windows.Forms.TextBox tbxLicenceCode;
        private System.Windows.Forms.TextBox tbxChallengeCode;
        private System.Windows.Forms.Button btnCopyToClipboard;
        private System.Windows.Forms.PictureBox pbxQRCode;
    }
}
