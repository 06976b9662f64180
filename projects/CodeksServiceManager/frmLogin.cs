/*
 * Builds a translated login dialog. The static Login shows it modally and returns the
 * administrator only when the dialog ends with OK. The Login button checks the credentials under
 * the write lock. On failure the form shows a message and stays open for another try; on success
 * it stores the administrator and sets DialogResult, which closes the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Translations;

namespace CodeksServiceManager
{
    /// <summary>
    /// Administrator login asked before the comm-security keys and the system manager open; the
    /// username and password are checked by AdminsRepository.Login.
    /// </summary>
    public class frmLogin : Form
    {
        private readonly Label lblUsername;
        private readonly Label lblPassword;
        private readonly Label lblMessage;
        private readonly TextBox txtUsername;
        private readonly TextBox txtPassword;
        private readonly Button btnLogin;
        private readonly Button btnCancel;
        /// <summary>
        /// Kept so the error message in btnLogin_Click can be translated into the same language as
        /// the form.
        /// </summary>
        private readonly string language;

        /// <summary>
        /// Set only after a successful check; it stays null otherwise.
        /// </summary>
        public Administrator Administrator { get; private set; }

        /// <summary>The administrator who logged in, or null when the login was cancelled.</summary>
        public static Administrator Login(string language)
        {
            using (var form = new frmLogin(language))
            {
                // Cancel, Escape or closing the window each give a result other than OK, so Login
                // returns null. The form is disposed only after Administrator has been read.
                return form.ShowDialog() == DialogResult.OK ? form.Administrator : null;
            }
        }

        public frmLogin(string language)
        {
            this.language = language;
            Text = TranslationManager.Translate("csm_admin_login", "Administrator login", language);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(320, 140);

            lblUsername = new Label { Location = new Point(12, 15), Size = new Size(90, 20), Text = TranslationManager.Translate("csm_username", "Username", language) };
            txtUsername = new TextBox { Location = new Point(108, 12), Size = new Size(200, 20) };
            lblPassword = new Label { Location = new Point(12, 45), Size = new Size(90, 20), Text = TranslationManager.Translate("csm_password", "Password", language) };
            // The password is masked while it is typed.
            txtPassword = new TextBox { Location = new Point(108, 42), Size = new Size(200, 20), UseSystemPasswordChar = true };
            lblMessage = new Label { Location = new Point(12, 72), Size = new Size(296, 20), ForeColor = Color.Red };
            // The Login button has no DialogResult of its own, so a click never closes the form;
            // only a successful check in the handler does.
            btnLogin = new Button { Location = new Point(152, 105), Size = new Size(75, 23), Text = TranslationManager.Translate("csm_login", "Login", language) };
            btnCancel = new Button { Location = new Point(233, 105), Size = new Size(75, 23), Text = TranslationManager.Translate("am_fd_cancel", "Cancel", language), DialogResult = DialogResult.Cancel };
            btnLogin.Click += btnLogin_Click;
            Controls.AddRange(new Control[] { lblUsername, txtUsername, lblPassword, txtPassword, lblMessage, btnLogin, btnCancel });
            // Enter runs btnLogin_Click, the same check as a click.
            AcceptButton = btnLogin;
            CancelButton = btnCancel;
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            Administrator admin;
            // Login stores the time of the last login, so it runs under the write lock.
            using (LockManager.Locker.WriteLock())
                admin = AdminsRepository.Login(txtUsername.Text.Trim(), txtPassword.Text, null, null, "localhost");

            // A null result means the credentials were rejected.
            if (admin == null)
            {
                lblMessage.Text = TranslationManager.Translate("csm_wrong_username_or_password", "Wrong username or password", language);
                // Only the password is cleared and focused, so the username stays for the next
                // attempt.
                txtPassword.Clear();
                txtPassword.Focus();
                return;
            }

            Administrator = admin;
            // Setting DialogResult ends ShowDialog, and Login then returns this administrator.
            DialogResult = DialogResult.OK;
        }
    }
}
