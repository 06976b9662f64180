/*
 * Builds a fixed dialog with three labels and a Close button. Each time the form loads, the
 * licences are reloaded through CodeksConfigManager, and the labels are filled from its static
 * version, release date and expiry values. The status label is coloured by the result.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fentevo.Application.Managers;

namespace CodeksServiceManager
{
    /// <summary>
    /// Shows whether this Codeks version is covered by the updates licence: the licences are read
    /// again and the updates expiry date is compared with the release date of this version.
    /// </summary>
    public class frmCheckUpdates : Form
    {
        private readonly Label lblVersion;
        private readonly Label lblExpiry;
        private readonly Label lblStatus;
        private readonly Button btnClose;

        public frmCheckUpdates()
        {
            Text = "Check for updates";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 130);

            lblVersion = new Label { Location = new Point(12, 12), Size = new Size(396, 20) };
            lblExpiry = new Label { Location = new Point(12, 37), Size = new Size(396, 20) };
            lblStatus = new Label { Location = new Point(12, 62), Size = new Size(396, 20) };
            btnClose = new Button { Location = new Point(333, 95), Size = new Size(75, 23), Text = "Close", DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { lblVersion, lblExpiry, lblStatus, btnClose });
            CancelButton = btnClose;
            // The labels are filled in Load, so they hold fresh values before the form first
            // appears.
            Load += frmCheckUpdates_Load;
        }

        private void frmCheckUpdates_Load(object sender, EventArgs e)
        {
            // Runs before the reads below, so these reads see the licences as now loaded.
            CodeksConfigManager.LoadLicenses();
            lblVersion.Text = $"Codeks version {CodeksConfigManager.CodeksVersion}, released {CodeksConfigManager.CodeksReleaseDate.ToShortDateString()}";
            // DateTime.MinValue is shown as "none".
            lblExpiry.Text = "Updates license expiry date: " + (CodeksConfigManager.UpdatesExpiryDate == DateTime.MinValue ? "none" : CodeksConfigManager.UpdatesExpiryDate.ToShortDateString());
            // The comparison is inclusive: an expiry on the release date itself counts as covered.
            // A MinValue expiry fails unless the release date is also MinValue.
            if (CodeksConfigManager.UpdatesExpiryDate >= CodeksConfigManager.CodeksReleaseDate)
            {
                lblStatus.Text = "This version is covered by the updates license.";
                lblStatus.ForeColor = Color.Green;
            }
            else
            {
                // Red covers every other case, including no updates licence at all.
                lblStatus.Text = "This version is not covered by the updates license.";
                lblStatus.ForeColor = Color.Red;
            }
        }
    }
}
