/*
 * Builds a small fixed dialog that keeps the administrator passed in and hands it to
 * frmChangeStatisticType. That form opens from the dialog's one action button and is disposed when
 * it closes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fentevo.Domain;

namespace CodeksServiceManager
{
    /// <summary>
    /// System management for a logged-in administrator while the service is stopped: it opens the
    /// statistic type change.
    /// </summary>
    public class frmSystemManager : Form
    {
        /// <summary>
        /// Only stored and passed on; this form does not check it.
        /// </summary>
        private readonly Administrator administrator;
        private readonly Button btnChangeStatisticType;
        private readonly Button btnClose;

        public frmSystemManager(Administrator administrator)
        {
            this.administrator = administrator;
            Text = "System manager";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 90);

            btnChangeStatisticType = new Button { Location = new Point(12, 12), Size = new Size(276, 23), Text = "Change statistic type" };
            btnClose = new Button { Location = new Point(213, 55), Size = new Size(75, 23), Text = "Close", DialogResult = DialogResult.Cancel };
            btnChangeStatisticType.Click += btnChangeStatisticType_Click;
            Controls.AddRange(new Control[] { btnChangeStatisticType, btnClose });
            CancelButton = btnClose;
        }

        private void btnChangeStatisticType_Click(object sender, EventArgs e)
        {
            // The child opens as a second modal dialog, so this form stays blocked until the child
            // is closed.
            using (var form = new frmChangeStatisticType(administrator))
            {
                form.ShowDialog();
            }
        }
    }
}
