/*
 * Supplies admin dashboard content: the items a superadmin sees, a license summary read from
 * CodeksConfigManager, and a PDF upgrade request. GetUpgradeRequest first calls GetV10UpgradeData.
 * That method serializes company, country, system GUID and each license's serial and activation
 * state to XML, encrypts it with AES using fixed key and IV bytes, and Base64-encodes the result
 * into 64-character lines between start and end markers. Those lines go into a one-column GemBox
 * worksheet, below a header with the date, company details and license list. The sheet is then
 * saved as PDF into a MemoryStream rewound to position 0. Errors are logged and rethrown.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Services.DataTypes;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using GemBox.Spreadsheet;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.Application.Repositories
{
    public class AdminDashboardRepository
    {
        /// <summary>
        /// Shared logger used by the error paths of the upgrade request.
        /// </summary>
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// Non-superadmins get an empty list; superadmins get the license item and the
        /// upgrade-check item.
        /// </summary>
        public static List<AdminDashboardItem> GetAdminDashboardItems(bool superAdmin)
        {
            List<AdminDashboardItem> rv = new List<AdminDashboardItem>();
            if (superAdmin)
            {
                rv.Add(new AdminDashboardItem(AdminDashboardItemType.DB10License));
                rv.Add(new AdminDashboardItem(AdminDashboardItemType.DashboardCheckForUpgrade));
            }
            return rv;
        }

        /// <summary>
        /// UpgradeValid is true while the updates expiry date is today or later.
        /// </summary>
        public static AdminDashboardLicenseData GetCodeksLicenseData(string language)
        {
            AdminDashboardLicenseData rv = new AdminDashboardLicenseData()
            {
                ExpirationDate = CodeksConfigManager.UpdatesExpiryDate,
                UpgradeValid = CodeksConfigManager.UpdatesExpiryDate >= DateTime.Today,
                LicenseItem = new List<LicenseDataItem>()
            };
            foreach(LicenseData itl in CodeksConfigManager.allLicenses)
            {
                string name = TranslationManager.Translate(itl.appName, itl.appName, language);
                // For aNum 10 or 9 the item limit is appended to the name. For aNum 13 a limit of
                // 1023 or more shows the translated word "unlimited", and a smaller one shows the
                // number, so a limit of 50 gives "name 50".
                if (itl.aNum == 10 || itl.aNum == 9)
                    name += " " + itl.itemsLimit;
                else if (itl.aNum == 13)
                {
                    if (itl.itemsLimit >= 1023)
                    {
                        name += " " + TranslationManager.Translate("mm_unlimited", "unlimited", language);
                    }
                    else
                    {
                        name += " " + itl.itemsLimit;
                    }
                }
                LicenseDataItem item = new LicenseDataItem()
                {
                    Name = name,
                    Activated = itl.isActivated,
                    LicenseExpiration = itl.expirationDate
                };
                rv.LicenseItem.Add(item);
            }
            return rv;
        }

        /// <summary>
        /// If GetV10UpgradeData reports failure, the error is logged and an empty stream is
        /// returned instead of an exception, so callers should check its length.
        /// </summary>
        public static Stream GetUpgradeRequest(string language)
        {
            Stream rv = new MemoryStream();
            try
            {
                List<String> encodedUpgradeData = new List<String>();
                if (GetV10UpgradeData(ref encodedUpgradeData) == false)
                {
                    log.LogMessage(Message.DASHBA_UPGRADE_DATA_GENERATION_ERROR, "GetV10UpgradeData failed", "", "GetUpgradeRequest", null);
                    return rv;
                }
                string reportName = "UpgradeRequestReport";
                ExcelFile doc = new ExcelFile();
                ExcelWorksheet sheet = doc.Worksheets.Add(reportName);
                sheet.Cells.Style.WrapText = true;
                sheet.PrintOptions.PrintGridlines = false;
                // The printable page width in points is converted to zero-character widths, then
                // multiplied by 256 because GemBox column width is in 1/256 of a character. This
                // makes the single wrapped column span the page.
                double maxWidthInPoints = sheet.PrintOptions.PageWidth - sheet.PrintOptions.LeftMargin - sheet.PrintOptions.RightMargin;
                int maxWidth = (int)LengthUnitConverter.Convert(maxWidthInPoints, LengthUnit.Point, LengthUnit.ZeroCharacterWidth);
                sheet.Columns[0].Width = maxWidth * 256;
                int row = 0;
                int column = 0;
                ExcelCell cell;
                cell = sheet.Cells[row, column];
                cell.Value = DateTime.Today.ToShortDateString();
                cell.Style.HorizontalAlignment = HorizontalAlignmentStyle.Right;
                row++;
                cell = sheet.Cells[row, column];
                cell.Value = "Codeks V10 upgrade request";
                cell.Style.Font.Size = 22*18;
                row++;
                row++;
                row++;
                cell = sheet.Cells[row, column];
                cell.Value = CodeksConfigManager.CompanyName;
                row++;
                cell = sheet.Cells[row, column];
                cell.Value = CodeksConfigManager.ContactEmail;
                row++;
                cell = sheet.Cells[row, column];
                cell.Value = CoutriesList.countryList[CodeksConfigManager.CountryIndex];
                row++;
                row++;
                cell = sheet.Cells[row, column];
                cell.Value = "Codeks system GUID:\t" + CodeksConfigManager.SystemGUID;
                row++;
                row++;
                foreach(LicenseData l in CodeksConfigManager.allLicenses)
                {
                    sheet.Cells[row, column].Value = l.serial + " " + TranslationManager.Translate(l.appName, l.appName, language);
                    row++;
                }
                row++;
                // Once the header and license list run past row 22, a page break is added so the
                // explanation and encoded data start on a new page.
                if (row > 22)
                {
                    sheet.HorizontalPageBreaks.Add(row);
                }
                string explainingText = "The data below is used for upgrading Codeks licence to V10. By upgrading you agree to license terms of V10.";
                cell = sheet.Cells[row, column];
                cell.Value = explainingText;
                row++;
                row++;
                int firstDataRow = row;
                foreach (String str in encodedUpgradeData)
                {
                    sheet.Cells[row, column].Value = str;
                    row++;
                }
                // Draws the outline and sets the monospaced font only around the encoded lines.
                // The range is never empty, because the two marker lines are always present.
                var dataRage = sheet.Cells.GetSubrangeAbsolute(firstDataRow, column, row - 1, column);
                dataRage.Style.Borders.SetBorders(MultipleBorders.Outside, SpreadsheetColor.FromName(ColorName.Black), LineStyle.Thin);
                dataRage.Style.Font.Name = "Courier New";

                string tempName = reportName + '_' + DateTime.Now.Year.ToString() + '_' + DateTime.Now.Month.ToString() + '_' + DateTime.Now.Millisecond.ToString() + ".pdf";
                try
                {
                    PdfSaveOptions options = new PdfSaveOptions() { SelectionType = SelectionType.EntireFile };
                    // Rewinds the stream so the caller reads the PDF from its first byte.
                    doc.Save(rv, options);
                    rv.Position = 0;
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.DASHBA_UPGRADE_DATA_GENERATION_ERROR, "Error saving report for upgrade request", "", "GetUpgradeRequest", ex);
                    // A save failure is logged here and again by the outer catch, with a different
                    // message, before it propagates.
                    throw;
                }
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.DASHBA_UPGRADE_DATA_GENERATION_ERROR, "Error creating report for upgrade request", "", "GetUpgradeRequest", ex);
                throw;
            }
            return rv;
        }

        /// <summary>
        /// Appends the encoded lines to the caller's list rather than returning them.
        /// </summary>
        private static bool GetV10UpgradeData(ref List<String> encodedUpgradeData)
        {
            UpgradeRequestData data = new UpgradeRequestData()
            {
                Action = UpgradeRequestActions.UpgradeToV10,
                CompanyName = CodeksConfigManager.CompanyName,
                ContactEmail = CodeksConfigManager.ContactEmail,
                Country = CoutriesList.countryList[CodeksConfigManager.CountryIndex],
                CountryIndex = CodeksConfigManager.CountryIndex,
                SystemGUID = CodeksConfigManager.SystemGUID
            };
            foreach(LicenseData l in CodeksConfigManager.allLicenses)
            {
                UpgradeRequestLicenseStatuses licStatus = (l.isActivated ? UpgradeRequestLicenseStatuses.Activated : UpgradeRequestLicenseStatuses.NotActivated);
                data.Licenses.Add(new UpgradeRequestLicenseItem(l.serial, licStatus));
            }
            // Fixed key and IV bytes taken from ASCII literals: 32 bytes for an AES-256 key and 16
            // bytes for the IV.
            byte[] AESKey256 = Encoding.ASCII.GetBytes("AES_KEY_PLACEHOLDER_32_BYTES____");
            byte[] AESIV = Encoding.ASCII.GetBytes("AES_IV_PLACEHLDR");
            encodedUpgradeData.Add("----- Data start -----");
            using (StringWriter textWriter = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(textWriter))
                {
                    // Serializes with an empty default namespace.
                    XmlSerializer xsSubmit = new XmlSerializer(typeof(UpgradeRequestData), "");
                    xsSubmit.Serialize(xmlWriter, data);
                    // Flushes before reading the StringWriter so the full XML is in its buffer.
                    xmlWriter.Flush();

                    var xmlSerialized = textWriter.GetStringBuilder().ToString();
                    var tempSerializedBase64 = Encoding.UTF8.GetBytes(xmlSerialized);
                    // The UTF-8 bytes of the XML are encrypted with the key and IV above, then
                    // Base64-encoded.
                    var combinedSerialized = Crypto.JEncryptAES(tempSerializedBase64, AESKey256, AESIV);

                    string base64encoded = Convert.ToBase64String(combinedSerialized);
                    // Splits the text into 64-character lines: 150 characters give 64, 64 and 22.
                    // Exactly 128 gives two lines with nothing left, so no empty line is added.
                    while (base64encoded.Length > 64)
                    {
                        encodedUpgradeData.Add(base64encoded.Substring(0, 64));
                        base64encoded = base64encoded.Remove(0, 64);
                    }
                    if (base64encoded.Length > 0)
                    {
                        encodedUpgradeData.Add(base64encoded);
                    }
                }
            }
            encodedUpgradeData.Add("----- Data end -----");
            return true;
        }
    }
}
