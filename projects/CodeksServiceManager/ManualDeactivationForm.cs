/*
 * Shows the license and deactivation challenge and builds a query URL from the challenge and the
 * encoded company, contact and country. It then renders that URL as a QR code. A context menu on
 * the challenge box copies its trimmed text to the clipboard.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QRCoder;

namespace CodeksServiceManager
{
    public partial class ManualDeactivationForm : Form
    {
        /// <summary>
        /// company, contact and country must not be null, since encodeData calls Replace on each.
        /// </summary>
        public ManualDeactivationForm(string DeactivationChallenge, string serial, string language, string company, string contact, string country, string activationDeactivationURL, Point startPosition=default)
        {
            InitializeComponent();
            tbxLicenceCode.Text = serial;
            tbxChallengeCode.Text = DeactivationChallenge;

            ContextMenuStrip cms = new ContextMenuStrip();
            ToolStripItem item = cms.Items.Add("Copy");
            item.Name = "cpy";

            cms.ItemClicked += new ToolStripItemClickedEventHandler(cmsItemClicked);
            tbxChallengeCode.ContextMenuStrip = cms;

            // Uses the same activationChallange parameter name as the activation dialog and
            // appends the challenge without encodeData.
            string activationURLChallenge = "?activationChallange=" + tbxChallengeCode.Text;
            string companyForURL = "&company=" + encodeData(company);
            string contactForURL = "&contact=" + encodeData(contact);
            string countryForURL = "&country=" + encodeData(country);
            activationDeactivationURL = activationDeactivationURL + activationURLChallenge + companyForURL + contactForURL + countryForURL;

            QRCodeGenerator qrGenerator = new QRCodeGenerator();
            QRCodeData qrCodeData = qrGenerator.CreateQrCode(activationDeactivationURL, QRCodeGenerator.ECCLevel.Q);
            QRCode qrCode = new QRCode(qrCodeData);
            // Two pixels per module; the picture box takes the bitmap's size.
            Bitmap qrCodeBitmap = qrCode.GetGraphic(2);
            pbxQRCode.BackgroundImage = qrCodeBitmap;
            pbxQRCode.Width = qrCodeBitmap.Width;
            pbxQRCode.Height = qrCodeBitmap.Height;

            // A (0,0) point keeps the default location.
            if (startPosition.X != 0 || startPosition.Y != 0)
                this.Location = startPosition;
        }
        private void cmsItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            if (e.ClickedItem.Name == "cpy")
            {
                Clipboard.SetText(tbxChallengeCode.Text.Trim());
            }
        }

        /// <summary>
        /// Spaces become %20 and angle brackets become entity text; other characters stay as they
        /// are.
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
