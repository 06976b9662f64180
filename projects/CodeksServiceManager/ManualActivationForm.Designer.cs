namespace CodeksServiceManager
{
    partial class ManualActivationForm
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
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            lblChallenge = new System.Windows.Forms.Label();
            lblActivationCode = new System.Windows.Forms.Label();
            txtChallenge = new System.Windows.Forms.TextBox();
            textBox2 = new System.Windows.Forms.TextBox();
            lblLicenseCode = new System.Windows.Forms.Label();
            txtLicense = new System.Windows.Forms.TextBox();
            pbQRCode = new System.Windows.Forms.PictureBox();
            btnCopyChallenge = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)pbQRCode).BeginInit();
            this.SuspendLayout();
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(12, 115);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(75, 23);
            button1.TabIndex = 0;
            button1.Text = "OK";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(318, 115);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(75, 23);
            button2.TabIndex = 1;
            button2.Text = "Cancel";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // lblChallenge
            // 
            lblChallenge.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238, true);
            lblChallenge.Location = new System.Drawing.Point(8, 33);
            lblChallenge.Name = "lblChallenge";
            lblChallenge.Size = new System.Drawing.Size(120, 17);
            lblChallenge.TabIndex = 2;
            lblChallenge.Text = "Challenge code";
            lblChallenge.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // lblActivationCode
            // 
            lblActivationCode.Location = new System.Drawing.Point(8, 82);
            lblActivationCode.Name = "lblActivationCode";
            lblActivationCode.Size = new System.Drawing.Size(120, 18);
            lblActivationCode.TabIndex = 3;
            lblActivationCode.Text = "label2";
            lblActivationCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtChallenge
            // 
            txtChallenge.BackColor = System.Drawing.SystemColors.Info;
            txtChallenge.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 238, true);
            txtChallenge.Location = new System.Drawing.Point(134, 30);
            txtChallenge.Name = "txtChallenge";
            txtChallenge.ReadOnly = true;
            txtChallenge.Size = new System.Drawing.Size(259, 20);
            txtChallenge.TabIndex = 4;
            txtChallenge.Text = "challenge";
            // 
            // textBox2
            // 
            textBox2.Location = new System.Drawing.Point(134, 82);
            textBox2.Name = "textBox2";
            textBox2.Size = new System.Drawing.Size(259, 20);
            textBox2.TabIndex = 5;
            // 
            // lblLicenseCode
            // 
            lblLicenseCode.Location = new System.Drawing.Point(5, 5);
            lblLicenseCode.Name = "lblLicenseCode";
            lblLicenseCode.Size = new System.Drawing.Size(123, 25);
            lblLicenseCode.TabIndex = 6;
            lblLicenseCode.Text = "License code";
            lblLicenseCode.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // txtLicense
            // 
            txtLicense.BorderStyle = System.Windows.Forms.BorderStyle.None;
            txtLicense.Location = new System.Drawing.Point(134, 11);
            txtLicense.Name = "txtLicense";
            txtLicense.ReadOnly = true;
            txtLicense.ShortcutsEnabled = false;
            txtLicense.Size = new System.Drawing.Size(259, 13);
            txtLicense.TabIndex = 7;
            txtLicense.Text = "License";
            // 
            // pbQRCode
            // 
            pbQRCode.Location = new System.Drawing.Point(412, 10);
            pbQRCode.Name = "pbQRCode";
            pbQRCode.Size = new System.Drawing.Size(138, 138);
            pbQRCode.TabIndex = 8;
            pbQRCode.TabStop = false;
            // 
            // btnCopyChallenge
            // 
            btnCopyChallenge.Location = new System.Drawing.Point(134, 54);
            btnCopyChallenge.Name = "btnCopyChallenge";
            btnCopyChallenge.Size = new System.Drawing.Size(259, 22);
            btnCopyChallenge.TabIndex = 9;
            btnCopyChallenge.Text = "Copy challenge to clipboard";
            btnCopyChallenge.UseVisualStyleBackColor = true;
            btnCopyChallenge.Click += btnCopyChallenge_Click;
            // 
            // ManualActivationForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(574, 181);
            Controls.Add(btnCopyChallenge);
            Controls.Add(pbQRCode);
            Controls.Add(txtLicense);
            Controls.Add(lblLicenseCode);
            Controls.Add(textBox2);
            Controls.Add(txtChallenge);
            Controls.Add(lblActivationCode);
            Controls.Add(lblChallenge);
            Controls.Add(button2);
            Controls.Add(button1);
            Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximumSize = new System.Drawing.Size(590, 220);
            MinimumSize = new System.Drawing.Size(590, 220);
            Name = "ManualActivationForm";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            Text = "ManualActivationForm";
            ((System.ComponentModel.ISupportInitialize)pbQRCode).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label lblChallenge;
        private System.Windows.Forms.Label lblActivationCode;
        private System.Windows.Forms.TextBox txtChallenge;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Label lblLicenseCode;
        private System.Windows.Forms.TextBox txtLicense;
        private System.Windows.Forms.PictureBox pbQRCode;
        private System.Windows.Forms.Button btnCopyChallenge;
    }
}
