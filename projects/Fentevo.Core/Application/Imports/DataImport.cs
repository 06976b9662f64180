/*
 * Reads uploaded data into user records. The inputs are a tab-separated Zendenia file that updates
 * users' export identifiers, an Excel sheet of hand-entered overtime per user for one month, and
 * an Excel sheet of leave balances per user. Each import returns (user id, change text) pairs
 * describing old and new values. The Excel imports find a worksheet by a tab name stored in
 * settings, start at the second row and stop at the first row lacking its required cells. Users
 * are matched through a setting-chosen identifier, and each user's balance is read, changed and
 * saved while that user's write lock is held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GemBox.Spreadsheet;
using Fentevo.Application.Imports.TA;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Imports
{
    public class DataImport
    {
        /// <summary>
        /// Logger shared by all imports; the local strings named log in the methods shadow it.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        public DataImport()
        {

        }

        /// <summary>
        /// Imports the named files, read from the server's temporary folder; ZENDENIA is the one
        /// import type. The texts the imports return are joined line by line.
        /// </summary>
        public string Generate(ImportType importType, ImportFormat importFormat, List<string> importFiles)
        {
            List<string> messages = new List<string>();
            // A null list is treated as empty, so the result is then an empty string; otherwise
            // there is one entry per file in the order given.
            foreach (string importFile in importFiles ?? new List<string>())
            {
                // The file name is combined with the configured temporary folder through
                // SafePathCombine before opening. The using block closes the stream after the
                // import. A missing file makes File.OpenRead throw out of this method, since only
                // the inner import catches exceptions.
                using (Stream s = File.OpenRead(JDirectory.SafePathCombine(CodeksConfigManager.TempDirectory, importFile)))
                {
                    // The change list from each file is discarded here; only the returned text is
                    // kept.
                    messages.Add(ImportZENDENIADocument(out _, s));
                }
            }
            return string.Join(Environment.NewLine, messages);
        }

        /// <summary>
        /// Wraps ZendeniaImport.Generate. On any exception it logs, then returns an empty change list
        /// and an empty string instead of throwing.
        /// </summary>
        public string ImportZENDENIADocument(out List<(int UserId, string Change)> changes, Stream s)
        {
            string log = string.Empty;
            try
            {
                ZendeniaImport zendeniaImport = new ZendeniaImport();
                // Generate reads the whole stream and fills changes itself; on success both are
                // passed through unchanged.
                log = zendeniaImport.Generate(out changes, s);
                return log;
            }
            catch (Exception exc)
            {
                this.log.LogMessage(Message.EXPORT_ERROR, "Generate", exc);
                Console.WriteLine(exc.ToString());
                // The out parameter must be assigned on every path, so the failure path supplies
                // an empty list; any changes collected before the exception are not returned.
                changes = new List<(int UserId, string Change)>();
                return string.Empty;
            }
        }

        /// <summary>
        /// Sets each listed user's hand overtime for the month of date from the configured
        /// worksheet. The identifier comes from column 0 and the time from column 3 of each row
        /// after the first. Returns one change entry per user whose stored hand overtime was
        /// replaced. Rows whose user is not found are logged and skipped. checkMonthLocking is
        /// passed through to the save call.
        /// </summary>
        public List<(int UserId, string Change)> ImportTADataDocument(Stream s, DateTime date, bool checkMonthLocking = true)
        {
            List<(int UserId, string Change)> changes = new List<(int UserId, string Change)>();

            // Nothing in this method catches exceptions, so a failure in loading or saving reaches
            // the caller.
            var excelFile = GemBox.Spreadsheet.ExcelFile.Load(s);
            if (excelFile != null && excelFile.Worksheets != null)
            {
                string tabName = SettingsRepository.GetSetting("taImportOvertimeTabName")?.Value ?? string.Empty;
                // The worksheet name must equal the setting exactly, using an ordinal,
                // case-sensitive comparison; with no match the method returns an empty list.
                ExcelWorksheet ws = excelFile.Worksheets.FirstOrDefault(w => w.Name.Equals(tabName));
                if (ws != null)
                {
                    // Rows are indexed from 0 and row 0 is never read, so data starts on the
                    // second row of the used range.
                    var range = ws.GetUsedCellRange(true);
                    for (int j = 1; j <= range.LastRowIndex; j++)
                    {
                        var identCell = range[j, 0];
                        var hoursCell = range[j, 3];
                        // Value is null for empty cells; both texts are normalized to empty so the
                        // check below treats missing and blank cells alike.
                        string Identifier = identCell?.Value?.ToString();
                        if (Identifier == null)
                        {
                            Identifier = string.Empty;
                        }
                        string hoursText = hoursCell?.Value?.ToString();
                        if (hoursText == null)
                        {
                            hoursText = string.Empty;
                        }
                        // Both cells must be non-empty; the first row missing either one ends the
                        // whole import through the break below, so later rows are never read.
                        if (!string.IsNullOrEmpty(Identifier) && !string.IsNullOrEmpty(hoursText))
                        {
                            int Hours = 0;
                            Domain.User user = null;
                            int IdentifierType = 0;
                            // The identifier type is reread from settings on every row, with
                            // PersonalID passed as the fallback; a value matching no case below
                            // leaves user null, so the row is logged as not found.
                            int.TryParse(SettingsRepository.GetSetting("taImportOvertimeIdentifierType", ((int)SettingsRepository.UserDataColumns.PersonalID).ToString())?.Value ?? string.Empty, out IdentifierType);

                            switch (IdentifierType)
                            {
                                case (int)(SettingsRepository.UserDataColumns.PersonalID):
                                    {
                                        // Each lookup scans the full user list and takes the first
                                        // exact, case-sensitive match.
                                        user = UsersRepository.GetAllUsers().FirstOrDefault(usr => usr.PersonalId == Identifier);
                                        break;
                                    }

                                case (int)(SettingsRepository.UserDataColumns.ExternalID):
                                    {
                                        user = UsersRepository.GetAllUsers().FirstOrDefault(usr => usr.ExternalId == Identifier);
                                        break;
                                    }

                                case (int)(SettingsRepository.UserDataColumns.ExportID):
                                    {
                                        user = UsersRepository.GetAllUsers().FirstOrDefault(usr => usr.ExportId == Identifier);
                                        break;
                                    }
                            }

                            if (user == null)
                            {
                                log.LogMessage(Message.IMPORT_STATUS, "User with identifier " + Identifier + " was not found", "");
                                continue;
                            }

                            // The user's write lock is held across the read, compare and save of
                            // the monthly balance; leaving through continue still releases it
                            // because the using block disposes the lock.
                            using (user.Locker.ObjectWriteLock())
                            {
                                // Converts the text to minutes: "1:30" gives 1*60+30 = 90 and "2"
                                // gives 2*60 = 120. A part that fails to parse counts as 0, and
                                // text with more than one colon such as "1:30:00" leaves the value
                                // at 0.
                                if (hoursText.Contains(":"))
                                {
                                    string[] hm = hoursText.Split(':');
                                    if (hm.Length == 2)
                                    {
                                        int.TryParse(hm[0], out int hours);
                                        int.TryParse(hm[1], out int minutes);
                                        Hours = (hours * 60) + minutes;
                                    }
                                }
                                else
                                {
                                    int.TryParse(hoursText, out int hours);
                                    Hours = hours * 60;
                                }

                                // The balance is loaded for the year and month of the date
                                // argument, the same for every row.
                                var userSaldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, date.Year, date.Month);
                                // An unchanged hand value is skipped without a change entry or a
                                // save, so rerunning the same sheet reports nothing for those
                                // users.
                                if (userSaldo.isHandOvertime && userSaldo.HandOvertime == Hours)
                                {
                                    continue;
                                }

                                string overtimeText = TranslatedStrings.Overtime.Translate(CodeksConfigManager.codeksDefaultLanguage);
                                // The old text is null when no hand value was set, and the
                                // interpolation below renders null as empty, leaving nothing
                                // between the colon and the arrow.
                                string oldOvertimeText = userSaldo.isHandOvertime ? DateTimeUtils.FormatTime(userSaldo.HandOvertime) : null;
                                string newOvertimeText = DateTimeUtils.FormatTime(Hours);
                                changes.Add((user.Id, $"{overtimeText}: {oldOvertimeText} -> {newOvertimeText}"));
                                // Setting isHandOvertime marks the value as entered by hand, which
                                // the equality check above relies on in later imports.
                                userSaldo.HandOvertime = Hours;
                                userSaldo.isHandOvertime = true;
                                UserSaldoRepository.SaveUsersOvertimePlus(userSaldo, checkMonthLocking);
                            }
                        }
                        else
                        {
                            break;
                        }

                    }
                }
            }
            return changes;
        }

        /// <summary>
        /// Replaces leave, old leave and total leave balances for the year of forDate for each
        /// listed user from the configured worksheet. Column positions come from settings as
        /// 1-based numbers, and a missing or non-positive number disables that column. Returns one
        /// change entry per field actually replaced.
        /// </summary>
        public List<(int UserId, string Change)> ImportTALeaveDocument(Stream stream, DateTime forDate)
        {
            List<(int UserId, string Change)> changes = new List<(int UserId, string Change)>();

            ExcelFile excelFile = ExcelFile.Load(stream);
            if (excelFile != null && excelFile.Worksheets != null)
            {
                string tabName = SettingsRepository.GetSetting("taImportLeaveTabName")?.Value ?? string.Empty;
                ExcelWorksheet ws = excelFile.Worksheets.FirstOrDefault(w => w.Name.Equals(tabName));
                if (ws != null)
                {
                    // A setting that is absent or not an integer parses as 0, which disables the
                    // column; for the identifier column that ends the import.
                    int.TryParse(SettingsRepository.GetSetting("taImportLeaveIdentifierColumnNumber")?.Value ?? "0", out int identifierColumn);
                    int.TryParse(SettingsRepository.GetSetting("taImportLeaveColumnNumber")?.Value ?? "0", out int leaveColumn);
                    int.TryParse(SettingsRepository.GetSetting("taImportOldLeaveColumnNumber")?.Value ?? "0", out int oldLeaveColumn);
                    int.TryParse(SettingsRepository.GetSetting("taImportTotalLeaveColumnNumber")?.Value ?? "0", out int totalLeaveColumn);

                    CellRange range = ws.GetUsedCellRange(true);
                    // Taken once before the loop, so every user's leave import in this call is
                    // stamped with the same moment rather than with forDate.
                    DateTime datetime = DateTime.Now;
                    // Factor for the whole-number part of a leave value, used in parsing and
                    // formatting below: "3" gives 3*480 = 1440 and "2:4" gives 2*480 + 4*60 =
                    // 1200.
                    int multiplier = 480;

                    for (int j = 1; j <= range.LastRowIndex; j++)
                    {
                        // With no identifier column configured, the method returns an empty list
                        // at the first row.
                        if (identifierColumn <= 0)
                        {
                            return changes;
                        }

                        // Setting numbers are 1-based while range indices are 0-based, hence the
                        // minus one; a disabled column yields a null cell and so an empty text.
                        var identCell = range[j, identifierColumn - 1];
                        var LeaveCell = (leaveColumn > 0) ? range[j, leaveColumn - 1] : null;
                        var OldLeaveCell = (oldLeaveColumn > 0) ? range[j, oldLeaveColumn - 1] : null;
                        var TotalLeaveCell = (totalLeaveColumn > 0) ? range[j, totalLeaveColumn - 1] : null;

                        string Identifier = identCell?.Value?.ToString();
                        if (Identifier == null)
                        {
                            Identifier = string.Empty;
                        }
                        string leaveText = LeaveCell?.Value?.ToString();
                        if (leaveText == null)
                        {
                            leaveText = string.Empty;
                        }
                        string oldLeaveText = OldLeaveCell?.Value?.ToString();
                        if (oldLeaveText == null)
                        {
                            oldLeaveText = string.Empty;
                        }
                        string totalLeaveText = TotalLeaveCell?.Value?.ToString();
                        if (totalLeaveText == null)
                        {
                            totalLeaveText = string.Empty;
                        }

                        // Only the identifier is required; the first row with an empty identifier
                        // ends the import through the break below, while rows with empty leave
                        // cells still reach the save.
                        if (!string.IsNullOrEmpty(Identifier))
                        {
                            User user = null;
                            int identifierType = 0;
                            int.TryParse(SettingsRepository.GetSetting("taImportLeaveIdentifierType", ((int)SettingsRepository.UserDataColumns.PersonalID).ToString())?.Value ?? string.Empty, out identifierType);

                            switch (identifierType)
                            {
                                case (int)(SettingsRepository.UserDataColumns.PersonalID):
                                    {
                                        user = UsersRepository.GetAllUsers().FirstOrDefault(usr => usr.PersonalId == Identifier);
                                        break;
                                    }

                                case (int)(SettingsRepository.UserDataColumns.ExternalID):
                                    {
                                        user = UsersRepository.GetAllUsers().FirstOrDefault(usr => usr.ExternalId == Identifier);
                                        break;
                                    }

                                case (int)(SettingsRepository.UserDataColumns.ExportID):
                                    {
                                        user = UsersRepository.GetAllUsers().FirstOrDefault(usr => usr.ExportId == Identifier);
                                        break;
                                    }

                            }

                            if (user == null)
                            {
                                log.LogMessage(Message.IMPORT_STATUS, "User with identifier " + Identifier + " was not found", "");
                                continue;
                            }

                            using (user.Locker.ObjectWriteLock())
                            {
                                // Month is passed as 0 here, and only the year of forDate is used.
                                var userSaldo = UserSaldoRepository.GetUserSaldoForMonth(user.Id, forDate.Year, 0);
                                // Each of the three fields follows the same rule. A parsed value
                                // replaces the stored one and adds a change entry. Text that fails
                                // to parse, including text with more than one colon, leaves both
                                // the field and the change list untouched, unlike the overtime
                                // import where it becomes 0.
                                if (!string.IsNullOrEmpty(leaveText))
                                {
                                    bool succeded = false;
                                    int leaveValue = 0;
                                    if (leaveText.Contains(":"))
                                    {
                                        string[] dh = leaveText.Split(':');
                                        if (dh.Length == 2)
                                        {
                                            // Both parts must parse, otherwise the field is left
                                            // as stored.
                                            if (int.TryParse(dh[0], out int days) && int.TryParse(dh[1], out int hours))
                                            {
                                                leaveValue = (days * multiplier) + (hours * 60);
                                                succeded = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (int.TryParse(leaveText, out int leave))
                                        {
                                            leaveValue = leave * multiplier;
                                            succeded = true;
                                        }
                                    }
                                    if (succeded)
                                    {
                                        string leaveTextName = TranslatedStrings.Leave.Translate(CodeksConfigManager.codeksDefaultLanguage);
                                        string oldLeaveTimeText = DateTimeUtils.FormatLeave(userSaldo.Leave, multiplier);
                                        string newLeaveText = DateTimeUtils.FormatLeave(leaveValue, multiplier);
                                        changes.Add((user.Id, $"{leaveTextName}: {oldLeaveTimeText} -> {newLeaveText}"));

                                        userSaldo.Leave = leaveValue;
                                    }
                                }
                                if (!string.IsNullOrEmpty(oldLeaveText))
                                {
                                    bool succeded = false;
                                    int oldLeaveValue = 0;
                                    if (oldLeaveText.Contains(":"))
                                    {
                                        string[] dh = oldLeaveText.Split(':');
                                        if (dh.Length == 2)
                                        {
                                            if (int.TryParse(dh[0], out int days) && int.TryParse(dh[1], out int hours))
                                            {
                                                oldLeaveValue = (days * multiplier) + (hours * 60);
                                                succeded = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (int.TryParse(oldLeaveText, out int oldLeave))
                                        {
                                            oldLeaveValue = oldLeave * multiplier;
                                            succeded = true;
                                        }
                                    }
                                    if (succeded)
                                    {
                                        string oldLeaveTextName = TranslatedStrings.OldLeave.Translate(CodeksConfigManager.codeksDefaultLanguage);
                                        string oldOldLeaveText = DateTimeUtils.FormatLeave(userSaldo.OldLeave, multiplier);
                                        string newOldLeaveText = DateTimeUtils.FormatLeave(oldLeaveValue, multiplier);
                                        changes.Add((user.Id, $"{oldLeaveTextName}: {oldOldLeaveText} -> {newOldLeaveText}"));

                                        userSaldo.OldLeave = oldLeaveValue;
                                    }
                                }
                                if (!string.IsNullOrEmpty(totalLeaveText))
                                {
                                    bool succeded = false;
                                    int totalLeaveValue = 0;
                                    if (totalLeaveText.Contains(":"))
                                    {
                                        string[] dh = totalLeaveText.Split(':');
                                        if (dh.Length == 2)
                                        {
                                            if (int.TryParse(dh[0], out int days) && int.TryParse(dh[1], out int hours))
                                            {
                                                totalLeaveValue = (days * multiplier) + (hours * 60);
                                                succeded = true;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (int.TryParse(totalLeaveText, out int totalLeave))
                                        {
                                            totalLeaveValue = totalLeave * multiplier;
                                            succeded = true;
                                        }
                                    }
                                    if (succeded)
                                    {
                                        // Total leave is labelled through a translation key rather
                                        // than a TranslatedStrings entry.
                                        string totalLeaveTextName = TranslationManager.Translate("am_stat_total_first_year_leave", CodeksConfigManager.codeksDefaultLanguage);
                                        string oldTotalLeaveText = DateTimeUtils.FormatLeave(userSaldo.TotalLeave, multiplier);
                                        string newTotalLeaveText = DateTimeUtils.FormatLeave(totalLeaveValue, multiplier);
                                        changes.Add((user.Id, $"{totalLeaveTextName}: {oldTotalLeaveText} -> {newTotalLeaveText}"));

                                        userSaldo.TotalLeave = totalLeaveValue;
                                    }
                                }
                                // Update and ImportLeave run for every matched user, even when no
                                // field was replaced, passing the balance and the timestamp taken
                                // before the loop.
                                UserSaldoRepository.Update(userSaldo);
                                TADailySumRepository.ImportLeave(userSaldo, datetime);
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
            }
            return changes;
        }
    }
}
