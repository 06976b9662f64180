/*
 * Parses tab-separated worker records, read as code page 1250 text, and uses them to update each
 * matching user's export identifier. Generate reads every line of every stream and turns it into a
 * ZendeniaWorker through TryParse. It then finds the user whose external id equals the record's
 * tax identification number and replaces that user's export id with the record's organization code
 * when they differ. Each replacement adds a change entry. Unparsable lines, unknown users and
 * applied updates are each written both to the logger and to the returned text, one message per
 * line.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;

namespace Fentevo.Application.Imports.TA
{
    public class ZendeniaImport
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        public ZendeniaImport()
        {
        }

        /// <summary>
        /// Returns the accumulated messages, empty when nothing failed or changed; the local string
        /// log shadows the logger field, which is reached as this.log.
        /// </summary>
        public string Generate(out List<(int UserId, string Change)> changes, params Stream[] inputFiles)
        {
            string log = string.Empty;
            changes = new List<(int UserId, string Change)>();

            foreach (Stream stream in inputFiles)
            {
                // Disposing the reader also closes the caller's stream, so the stream is closed
                // when this method returns.
                using (StreamReader sr = new StreamReader(stream, Encoding.GetEncoding(1250)))
                {
                    int lineN = -1;
                    // Peek returns -1 at end of stream, ending the loop; blank lines are still
                    // read and fail to parse.
                    while (sr.Peek() > -1)
                    {
                        lineN++;
                        if (!ZendeniaWorker.TryParse(sr.ReadLine(), out var data))
                        {
                            string errorMessage = "Could not parse data on line " + lineN + ".";
                            log += errorMessage + "\n";
                            this.log.LogMessage(Message.IMPORT_ERROR, "ZendeniaImport.Generate: " + errorMessage, string.Empty);
                            continue;
                        }

                        // The record's tax identification number is matched against the user's
                        // external id.
                        User user = UsersRepository.FindByExternalId(data.TaxIdentificationNumber);
                        if (user == null)
                        {
                            string errorMessage = "User " + (string.IsNullOrEmpty(data.Lastname) ? "" : data.Lastname + " ") + data.Firstname +
                                                  " with tax identification number " + data.TaxIdentificationNumber + " not found in Codeks.";
                            log += errorMessage + "\n";
                            this.log.LogMessage(Message.IMPORT_ERROR, "ZendeniaImport.Generate: " + errorMessage, string.Empty);
                            continue;
                        }

                        // Only a differing organization code causes an update, so importing the
                        // same file again produces no changes for those users.
                        if (user.ExportId != data.OrganizationCode)
                        {
                            string exportIdText = TranslationManager.Translate("takit_exportid", CodeksConfigManager.codeksDefaultLanguage);
                            string oldValue = user.ExportId;
                            string newValue = data.OrganizationCode;
                            changes.Add((user.Id, $"{exportIdText}: {oldValue} -> {newValue}"));

                            // The old value was captured above, before this assignment, so the
                            // change entry shows both.
                            user.ExportId = data.OrganizationCode;
                            UsersRepository.Update(user);

                            string logMessage = "Imported organization code " + user.ExportId + " for user "
                                                + (string.IsNullOrEmpty(user.Lastname) ? "" : user.Lastname + " ") + user.Firstname
                                                + " [" + user.Id.ToString() + "].";
                            log += logMessage + "\n";
                            this.log.LogMessage(Message.IMPORT_STATUS, "ZendeniaImport.Generate: " + logMessage, string.Empty);
                        }
                    }
                }
            }

            return log;
        }
    }

    /// <summary>
    /// One parsed worker line; fields 5 to 12 that are blank keep their type's default,
    /// DateTime.MinValue for dates and 0 for numbers.
    /// </summary>
    class ZendeniaWorker
    {
        public string OrganizationCode;
        public string InternalOrganizationCode;
        public string Lastname;
        public string Firstname;
        public string TaxIdentificationNumber;
        public DateTime DateOfEmployment;
        public DateTime DateOfTermination;
        public DateTime DateOfSuspension;
        public DateTime DateOfResumption;
        public byte WorkObligationWeek;
        public ushort LeaveTransferYear;
        public byte LeaveTransferAmount;
        public DateTime ChangedAt;

        /// <summary>
        /// Returns false for null or empty input, a wrong field count, or any non-blank field that
        /// fails to parse; result is null whenever false is returned.
        /// </summary>
        public static bool TryParse(string s, out ZendeniaWorker result)
        {
            result = null;
            if (string.IsNullOrEmpty(s))
            {
                return false;
            }
            string[] arr = s.Split('\t');
            // Accepts 13 tab-separated fields, or 14 when the last is empty as left by a trailing
            // tab; any other count is rejected.
            if (arr.Length < 13 || arr.Length > 14 || (arr.Length == 14 && arr[13].Length > 0))
            {
                return false;
            }

            string arr0 = arr[0];
            string arr1 = arr[1];
            string arr2 = arr[2];
            string arr3 = arr[3];
            string arr4 = arr[4];

            string arr5 = arr[5];
            string arr6 = arr[6];
            string arr7 = arr[7];
            string arr8 = arr[8];
            string arr9 = arr[9];
            string arr10 = arr[10];
            string arr11 = arr[11];
            string arr12 = arr[12];

            ZendeniaWorker data = new ZendeniaWorker();
            // Fields 0 to 4 are copied as text without checks, so empty names or codes pass.
            data.OrganizationCode = arr0;
            data.InternalOrganizationCode = arr1;
            data.Lastname = arr2;
            data.Firstname = arr3;
            data.TaxIdentificationNumber = arr4;

            // Each optional field is parsed only when not blank, and the || chain stops at the
            // first failure. For example, a work obligation of "300" exceeds the byte range of 0
            // to 255 and rejects the line. Dates must match dd.MM.yyyy, and field 12 dd.MM.yyyy
            // HH:mm:ss, under the invariant culture.
            if (
                (
                    !string.IsNullOrWhiteSpace(arr5) &&
                    !DateTime.TryParseExact(arr5, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data.DateOfEmployment)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr6) &&
                    !DateTime.TryParseExact(arr6, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data.DateOfTermination)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr7) &&
                    !DateTime.TryParseExact(arr7, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data.DateOfSuspension)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr8) &&
                    !DateTime.TryParseExact(arr8, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out data.DateOfResumption)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr9) &&
                    !byte.TryParse(arr9, out data.WorkObligationWeek)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr10) &&
                    !ushort.TryParse(arr10, out data.LeaveTransferYear)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr11) &&
                    !byte.TryParse(arr11, out data.LeaveTransferAmount)
                )
                ||
                (
                    !string.IsNullOrWhiteSpace(arr12) &&
                    !DateTime.TryParseExact(arr12, "dd.MM.yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out data.ChangedAt)
                )
            )
            {
                return false;
            }

            // result is assigned only after every check passes, so a rejected line never exposes a
            // partly filled record.
            result = data;
            return true;
        }
    }
}
