// The SSL certificate bound to the server's port. On Windows http.sys keeps the port-to-certificate
// bindings (netsh http ... sslcert), which Linux does not have: here the binding table stands in as
// the file SslCertBindings.txt in the Codeks data folder, one "ipport certhash" line per binding.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;

namespace CodeksServiceManager
{
    /// <summary>
    /// Lists the certificates of the LocalMachine personal store and binds one to Port or unbinds
    /// it. The binding table is read and written by the static methods below; they are public, so
    /// they work without a form.
    /// </summary>
    public class frmCertificates : Form
    {
        private readonly ListView lstCertificates;
        private readonly Label lblBinding;
        private readonly Button btnBind;
        private readonly Button btnUnbind;
        private readonly Button btnClose;

        public int Port { get; set; }

        public frmCertificates(CertificateUsage usage)
        {
            Text = "SSL certificates - " + usage;
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(640, 330);
            MinimizeBox = false;

            lblBinding = new Label { Location = new Point(12, 9), Size = new Size(616, 20) };
            lstCertificates = new ListView { Location = new Point(12, 34), Size = new Size(616, 250), View = System.Windows.Forms.View.Details, FullRowSelect = true, MultiSelect = false, HideSelection = false };
            lstCertificates.Columns.Add("Subject", 220);
            lstCertificates.Columns.Add("Issuer", 150);
            lstCertificates.Columns.Add("Valid till", 80);
            lstCertificates.Columns.Add("Thumbprint", 160);
            btnBind = new Button { Location = new Point(12, 295), Size = new Size(120, 23), Text = "Bind to port" };
            btnUnbind = new Button { Location = new Point(138, 295), Size = new Size(120, 23), Text = "Unbind from port" };
            btnClose = new Button { Location = new Point(553, 295), Size = new Size(75, 23), Text = "Close", DialogResult = DialogResult.Cancel };
            btnBind.Click += btnBind_Click;
            btnUnbind.Click += btnUnbind_Click;
            Controls.AddRange(new Control[] { lblBinding, lstCertificates, btnBind, btnUnbind, btnClose });
            CancelButton = btnClose;
            // Loading on Shown rather than in the constructor lets the caller set Port after
            // constructing the form.
            Shown += (sender, e) => LoadCertificates();
        }

        private void LoadCertificates()
        {
            lstCertificates.Items.Clear();
            using (var store = new X509Store(StoreName.My, StoreLocation.LocalMachine))
            {
                store.Open(OpenFlags.ReadOnly);
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    var item = new ListViewItem(new[] { certificate.Subject, certificate.Issuer, certificate.NotAfter.ToShortDateString(), certificate.Thumbprint });
                    // The thumbprint in Tag is what Bind writes to the file, and what the
                    // selection below is matched against.
                    item.Tag = certificate.Thumbprint;
                    lstCertificates.Items.Add(item);
                }
            }
            // The message is ignored: on a read error the list is empty, so the label reads as if
            // no certificate were bound.
            List<string> bound = GetBindedCertificateHashes(Port, out string message);
            lblBinding.Text = bound.Count > 0 ? $"Port {Port} is bound to certificate {string.Join(", ", bound)}" : $"No certificate is bound to port {Port}";
            foreach (ListViewItem item in lstCertificates.Items)
                item.Selected = bound.Contains((string)item.Tag, StringComparer.OrdinalIgnoreCase);
        }

        private void btnBind_Click(object sender, EventArgs e)
        {
            if (lstCertificates.SelectedItems.Count == 0)
            {
                MessageBox.Show("Select a certificate first.", Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // A port holds one binding, so the old one goes first.
            UnbindFromPort(Port, out _);
            if (!BindToPort(Port, (string)lstCertificates.SelectedItems[0].Tag, out string message))
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Reloaded even after a failure, so the label and the selection show what the file now
            // holds.
            LoadCertificates();
        }

        private void btnUnbind_Click(object sender, EventArgs e)
        {
            if (!UnbindFromPort(Port, out string message))
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            LoadCertificates();
        }

        /// <summary>
        /// Computed again on each use, from the Codeks application data folder.
        /// </summary>
        private static string BindingsFile => JDirectory.SafePathCombine(JDirectory.GetDefaultFentevoAppDataFolder(true, FentevoApplications.Codeks), "SslCertBindings.txt");

        private static string IpPort(int port) => "0.0.0.0:" + port;

        private static List<string[]> ReadBindings()
        {
            if (!File.Exists(BindingsFile))
                return new List<string[]>();
            // Each line is split on spaces, with empty parts dropped. Only lines with exactly two
            // parts are kept, so blank or extra-field lines are skipped here, and they are lost
            // once WriteBindings rewrites the file.
            return File.ReadAllLines(BindingsFile).Select(l => l.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries)).Where(p => p.Length == 2).ToList();
        }

        private static void WriteBindings(List<string[]> bindings)
        {
            // Replaces the whole file with the given lines, one "ipport thumbprint" per binding,
            // creating the file if it is absent.
            File.WriteAllLines(BindingsFile, bindings.Select(b => b[0] + " " + b[1]));
        }

        /// <summary>Thumbprints of the certificates bound to the port (none, or one).</summary>
        public static List<string> GetBindedCertificateHashes(int port, out string message)
        {
            try
            {
                message = string.Empty;
                // Returns the thumbprint of every line whose key matches exactly; when no file
                // exists the list is empty.
                return ReadBindings().Where(b => b[0] == IpPort(port)).Select(b => b[1]).ToList();
            }
            catch (Exception ex)
            {
                message = ex.Message;
                // Any exception becomes the message plus an empty list, so only the message tells
                // a read error apart from "not bound".
                return new List<string>();
            }
        }

        public static bool UnbindFromPort(int port, out string message)
        {
            try
            {
                List<string[]> bindings = ReadBindings();
                // Every line for the port is removed; when none was removed, the method returns
                // false and the file is not rewritten.
                if (bindings.RemoveAll(b => b[0] == IpPort(port)) == 0)
                {
                    message = $"No certificate is bound to port {port}";
                    return false;
                }
                WriteBindings(bindings);
                message = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }

        public static bool BindToPort(int port, string thumbprint, out string message)
        {
            try
            {
                List<string[]> bindings = ReadBindings();
                // The method does not replace an existing binding; the caller must unbind first,
                // as btnBind_Click does.
                if (bindings.Any(b => b[0] == IpPort(port)))
                {
                    message = $"Port {port} already has a certificate bound";
                    return false;
                }
                // The thumbprint is stored as given and is not checked against the certificate
                // store.
                bindings.Add(new[] { IpPort(port), thumbprint });
                WriteBindings(bindings);
                message = string.Empty;
                return true;
            }
            catch (Exception ex)
            {
                message = ex.Message;
                return false;
            }
        }
    }
}
