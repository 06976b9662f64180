/*
 * A borderless, centred splash window shows a title, a progress bar and a status line. The caller
 * shows it and then calls SetProgressInfo while it works, and DoEvents lets the form repaint.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CodeksServiceManager.SimpleHardwareEditor
{
    public class SplashScreenForm : Form
    {
        private Label lblCodeksLink;
        private Label lblFentevo;
        private Label lblBlocker;
        private PictureBox pictureBox1;
        private Label lblLoading;
        private ProgressBar progressBar1;
        private IContainer components = null;

        /// <summary>
        /// A non-null SplashText replaces the large title label's text.
        /// </summary>
        public SplashScreenForm(string SplashText = null)
        {
            InitializeComponent();
            if (SplashText != null)
            {
                lblBlocker.Text = SplashText;
            }
            StartPosition = FormStartPosition.CenterScreen;
        }

        public void SetProgressInfo(int progressPercent, string currentStatus)
        {
            // Minimum and Maximum are left at 0 and 100, so a value outside that range makes
            // ProgressBar throw ArgumentOutOfRangeException.
            progressBar1.Value = progressPercent;
            lblLoading.Text = currentStatus;
            // Pending window messages are processed here so the new values are drawn at once.
            Application.DoEvents();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplashScreenForm));
            lblCodeksLink = new Label();
            lblFentevo = new Label();
            lblBlocker = new Label();
            pictureBox1 = new PictureBox();
            lblLoading = new Label();
            progressBar1 = new ProgressBar();
            ((ISupportInitialize)pictureBox1).BeginInit();
            SuspendLayout();
            // 
            // lblCodeksLink
            // 
            lblCodeksLink.AutoSize = true;
            lblCodeksLink.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            lblCodeksLink.Location = new Point(196, 149);
            lblCodeksLink.Name = "lblCodeksLink";
            lblCodeksLink.Size = new Size(190, 24);
            lblCodeksLink.TabIndex = 11;
            lblCodeksLink.Text = "http://www.vendor.example";
            // 
            // lblFentevo
            // 
            lblFentevo.AutoSize = true;
            lblFentevo.Font = new Font("Microsoft Sans Serif", 14.25f, FontStyle.Regular, GraphicsUnit.Point, 238);
            lblFentevo.Location = new Point(195, 115);
            lblFentevo.Name = "lblFentevo";
            lblFentevo.Size = new Size(132, 24);
            lblFentevo.TabIndex = 10;
            lblFentevo.Text = "© Example Vendor Ltd.";
            // 
            // lblBlocker
            // 
            lblBlocker.AutoSize = true;
            lblBlocker.Font = new Font("Microsoft Sans Serif", 24f, FontStyle.Bold, GraphicsUnit.Point, 238);
            lblBlocker.Location = new Point(192, 78);
            lblBlocker.Name = "lblBlocker";
            lblBlocker.Size = new Size(260, 37);
            lblBlocker.TabIndex = 9;
            lblBlocker.Text = "Hardware editor";
            // 
            // pictureBox1
            // 
            pictureBox1.Image = (Image)resources.GetObject("pictureBox1.Image");
            pictureBox1.Location = new Point(115, 78);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new Size(60, 60);
            pictureBox1.SizeMode = PictureBoxSizeMode.StretchImage;
            pictureBox1.TabIndex = 8;
            pictureBox1.TabStop = false;
            // 
            // lblLoading
            // 
            lblLoading.AutoSize = true;
            lblLoading.Location = new Point(154, 233);
            lblLoading.Name = "lblLoading";
            lblLoading.Size = new Size(54, 13);
            lblLoading.TabIndex = 7;
            lblLoading.Text = "Loading...";
            // 
            // progressBar1
            // 
            progressBar1.Location = new Point(157, 207);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(304, 23);
            progressBar1.TabIndex = 6;
            // 
            // SplashScreenForm
            // 
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(573, 336);
            Controls.Add(lblCodeksLink);
            Controls.Add(lblFentevo);
            Controls.Add(lblBlocker);
            Controls.Add(pictureBox1);
            Controls.Add(lblLoading);
            Controls.Add(progressBar1);
            FormBorderStyle = FormBorderStyle.None;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "SplashScreenForm";
            Text = "Hardware editor";
            ((ISupportInitialize)pictureBox1).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
