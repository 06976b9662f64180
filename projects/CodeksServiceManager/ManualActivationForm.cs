/*
 * Shows the manual activation dialog. The constructor fills the read-only license and challenge
 * boxes, appends the challenge and the encoded company, contact and country to the given URL, and
 * draws that URL as a QR code. The challenge can be copied through its context menu or the copy
 * button. OK stores the trimmed entered code in inputText, and both buttons set DialogResult.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRCoder;

namespace CodeksServiceManager
{
    public partial class ManualActivationForm : Form
    {
        /// <summary>
        /// Filled only by OK; stays empty after Cancel.
        /// </summary>
        public string inputText = "";
        /// <summary>
        /// company, contact and country must not be null, since encodeData calls Replace on each.
        /// </summary>
        public ManualActivationForm(string activationChallenge, string serial, string language, string company, string contact, string country, string activationDeactivationURL, Point startPosition=new Point())
        {
            InitializeComponent();

            txtChallenge.Text = activationChallenge;
            txtLicense.Text = serial;

            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripItem item = cms.Items.Add("Copy");
            item.Name = "cpy";

            cms.ItemClicked += new ToolStripItemClickedEventHandler(cmsItemClicked);
            txtChallenge.ContextMenuStrip = cms;

            lblChallenge.Font = new Font(lblChallenge.Font,FontStyle.Bold);
            lblChallenge.Text = "Challenge code:";
            lblActivationCode.Text = "Codeks activation code:";
            lblLicenseCode.Text = "License code:";


            // The challenge goes in unencoded and each other field passes through encodeData, so
            // company "A B" adds "&company=A%20B".
            string activationURLChallenge = "?activationChallange=" + txtChallenge.Text;
            string companyForURL = "&company=" + encodeData(company);
            string contactForURL = "&contact=" + encodeData(contact);
            string countryForURL = "&country=" + encodeData(country);
            activationDeactivationURL = activationDeactivationURL + activationURLChallenge + companyForURL + contactForURL + countryForURL;

            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(activationDeactivationURL, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            // Two pixels per module; the picture box is resized to the bitmap so the code is
            // neither cropped nor padded.
            Bitmap qrCodeBitmap = qrCode.GetGraphic(2);
            pbQRCode.BackgroundImage = qrCodeBitmap;
            pbQRCode.Width = qrCodeBitmap.Width;
            pbQRCode.Height = qrCodeBitmap.Height;
            textBox2.ContextMenuStrip = null;

            // A (0,0) point keeps the designer location, so a caller cannot place the form at
            // exactly (0,0).
            if (startPosition.X != 0 || startPosition.Y != 0)
                this.Location = startPosition;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            inputText = textBox2.Text.Trim();
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        }

        private void cmsItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "cpy")
            {
                Clipboard.SetText(txtChallenge.Text.Trim());
            }
        }

        private void btnCopyChallenge_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtChallenge.Text.Trim());
        }

        /// <summary>
        /// Replaces only spaces and angle brackets; every other character passes through unchanged.
        /// </summary>
        private string encodeData(string data)
        {
            data = data.Replace(" ", "%20");
            data = data.Replace("<", "&lt;");
            data = data.Replace(">", "&gt");

            return data;
        }
    }
}
