/*
 * Receives spreadsheet uploads and passes their streams to DataImport, holding the write lock for
 * the whole request. Each handler first rejects invalid file names with status -3. The ZENDENIA
 * import requires an Insert ACL right. The TA data and leave imports let super admins through at
 * once. For other users they read identifiers from the first column of a configured worksheet tab
 * and map them to users through a configured identifier type. They reject the whole file with
 * status -4, -5 or -6 if parsing fails, an identifier is unknown or any listed user may not be
 * edited. Error tuples returned by the import are written as error trace entries.
 */
using System.IO;
using GemBox.Spreadsheet;
using Fentevo.Application.Imports;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.Imports {
    [ApiController]
    [Route("TA/Import")]
    public class ImportController : FentevoWebApiControllerBase {
        public ImportController(IHttpContextAccessor httpContextAccessor) : base(typeof(ImportController), httpContextAccessor) {

        }

        /// <summary>
        /// Imports a ZENDENIA document after checking that a session with an ACL exists and grants
        /// the Insert right on the ZENDENIAImport menu action.
        /// </summary>
        [HttpPost("ImportZENDENIADocument")]
        public ImportServiceResponse ImportZENDENIADocument(IFormFile fileField) {
            using (LockManager.Locker.WriteLock()) {
                var r = new ImportServiceResponse();
                var s = sessionData;

                // Null session or null ACL is treated the same as a missing right, so HasRight is
                // never called on null.
                if (s == null || s.ACL == null ||
                    !s.ACL.HasRight(AdminRight.ObjectTypeEnum.Default, AdminRight.ActionsEnum.Insert,
                        MenuActions.ZENDENIAImport.ToString())) {
                    // The message names the menu action and its numeric enum value in brackets.
                    r.Message = "User does not have required right " + AdminRight.ActionsEnum.Insert + " on object " + MenuActions.ZENDENIAImport + " [" + ((int)MenuActions.ZENDENIAImport).ToString() + "]";
                    r.Status = -2;
                    return r;
                }

                if (!JDirectory.IsValidFileName(fileField.FileName)) {
                    r.SetMessage(-3, "Document file name is not valid");
                    return r;
                }

                // The start of the import is traced before the stream is opened, so it is logged
                // even if the import later throws.
                SaveTraceMessage(ServiceIds.ImportController_ImportZENDENIADocument, TraceAction.Post, typeof(User));

                using (var stream = fileField.OpenReadStream()) {
                    var dataImport = new DataImport();

                    List<(int, string)> traceMessageIds;
                    // DataImport's return value becomes the response message. Its out list
                    // supplies the id and text pairs that are then traced as errors without a date
                    // range.
                    r.Message = dataImport.ImportZENDENIADocument(out traceMessageIds, stream);

                    foreach (var traceMessageId in traceMessageIds) {
                        SaveTraceMessage(ServiceIds.ImportController_ImportZENDENIADocument, TraceAction.Post, typeof(User), traceMessageId.Item1, traceMessageId.Item2, ServiceTraceTypes.Error, null, null);
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Imports TA data for the year containing forDate. Super admins skip all per-user checks.
        /// Everyone else must pass identifier and rights validation for every user in the
        /// configured tab before anything is imported.
        /// </summary>
        [HttpPost("ImportTADataDocument")]
        public ImportServiceResponse ImportTADataDocument(IFormFile fileField, [FromQuery] DateTime forDate) {
            using (LockManager.Locker.WriteLock()) {
                var r = new ImportServiceResponse();

                if (!JDirectory.IsValidFileName(fileField.FileName)) {
                    r.SetMessage(-3, "Document file name is not valid.");
                    return r;
                }

                // In this branch the worksheet is never parsed, so a wrong tab name or unknown
                // identifiers are not caught here.
                if (sessionData.IsSuperAdmin) {

                    SaveTraceMessage(ServiceIds.ImportController_ImportTADataDocument, TraceAction.Post, typeof(User));

                    using (var stream = fileField.OpenReadStream()) {
                        var dataImport = new DataImport();
                        var traceMessageIds = dataImport.ImportTADataDocument(stream, forDate, sessionData.CheckMonthLocking);

                        // Error traces are tagged with the calendar year of forDate; for 15 March
                        // 2024 the range runs from the first to the last day of 2024.
                        var firstDayOfYear = DateTimeUtils.GetFirstDayOfYear(forDate);
                        var lastDayOfYear = DateTimeUtils.GetLastDayOfYear(forDate);

                        foreach (var traceMessageId in traceMessageIds) {
                            SaveTraceMessage(ServiceIds.ImportController_ImportTADataDocument, TraceAction.Post, typeof(User), traceMessageId.Item1, traceMessageId.Item2, ServiceTraceTypes.Error, firstDayOfYear, lastDayOfYear);
                        }
                    }

                    return r;
                }

                // The tab name comes from the taImportOvertimeTabName setting. A missing tab, a
                // null name or an unreadable file all return false and lead to status -4.
                var success = getIdListFromExcelFile(fileField, SettingsRepository.GetSetting("taImportOvertimeTabName").Value, out var identifierList);

                if (!success) {
                    r.SetMessage(-4, "The format of the import data in the file is invalid.");
                    return r;
                }

                // The setting holds the integer value of a UserDataColumns member; int.Parse
                // throws if it is not numeric.
                var identifierType = (SettingsRepository.UserDataColumns)int.Parse(SettingsRepository.GetSetting("taImportOvertimeIdentifierType").Value);

                // Identifiers that match no user come back in invalidIdentifierList; matching
                // users are returned in userList.
                var userList = UsersRepository.GetUserListFromIdList(identifierList, identifierType, out var invalidIdentifierList);

                // Any unmatched identifier stops the whole import, so a file is never partly
                // applied.
                if (invalidIdentifierList.Count > 0) {
                    var joinedInvalidIdentifierString = string.Empty;

                    foreach (var invalidElement in invalidIdentifierList) {
                        joinedInvalidIdentifierString += invalidElement + ", ";
                    }

                    // Removes the trailing ", " left by the loop; ids "17" and "42" give "17, 42,
                    // " and then "17, 42". The list is not empty here, so the string has at least
                    // two characters.
                    joinedInvalidIdentifierString = joinedInvalidIdentifierString.Substring(0, joinedInvalidIdentifierString.Length - 2);
                    // Blank lines around the list set it apart between the two resource texts in
                    // the client message.
                    joinedInvalidIdentifierString = Environment.NewLine + Environment.NewLine + joinedInvalidIdentifierString + Environment.NewLine + Environment.NewLine;

                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_invalid_personal_ids, false, 0));
                    r.AddMessagePart(new MessageToTranslate(joinedInvalidIdentifierString, true, 0));
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_invalid_import_data, false, 0));
                    r.Status = -5;
                    r.Translated = false;
                    return r;
                }

                // Passing false means year data is not checked in the time-attendance right check,
                // unlike the leave import.
                var unauthorizedUsers = getUnauthorizedUsersList(userList, false);

                if (unauthorizedUsers.Count > 0) {
                    var unauthorizedUsersString = generateUnauthorizedUsersString(unauthorizedUsers, identifierType);

                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_logged_in_user_doesnt_have_rights, false, 0));
                    r.AddMessagePart(new MessageToTranslate(unauthorizedUsersString, true, 0));
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_invalid_import_data, false, 0));
                    r.Status = -6;
                    r.Translated = false;
                    return r;
                }

                SaveTraceMessage(ServiceIds.ImportController_ImportTADataDocument, TraceAction.Post, typeof(Fentevo.Domain.User));

                // The upload is opened again here because getIdListFromExcelFile consumed its own
                // copy through CopyTo.
                using (var stream = fileField.OpenReadStream()) {
                    var dataImport = new DataImport();
                    var traceMessageIds = dataImport.ImportTADataDocument(stream, forDate, sessionData.CheckMonthLocking);

                    var firstDayOfYear = DateTimeUtils.GetFirstDayOfYear(forDate);
                    var lastDayOfYear = DateTimeUtils.GetLastDayOfYear(forDate);

                    foreach (var traceMessageId in traceMessageIds) {
                        SaveTraceMessage(ServiceIds.ImportController_ImportTADataDocument, TraceAction.Post, typeof(User), traceMessageId.Item1, traceMessageId.Item2, ServiceTraceTypes.Error, firstDayOfYear, lastDayOfYear);
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Same flow as ImportTADataDocument, but with the leave tab and identifier settings, a
        /// leave import call without the month-locking flag, and rights checked with year data.
        /// </summary>
        [HttpPost("ImportTALeaveDocument")]
        public ImportServiceResponse ImportTALeaveDocument(IFormFile fileField, [FromQuery] DateTime forDate) {
            using (LockManager.Locker.WriteLock()) {
                var r = new ImportServiceResponse();

                if (!JDirectory.IsValidFileName(fileField.FileName)) {
                    r.SetMessage(-3, "Document file name is not valid.");
                    return r;
                }

                // Super admins bypass tab parsing and all user checks, as in the TA data import.
                if (sessionData.IsSuperAdmin) {

                    SaveTraceMessage(ServiceIds.ImportController_ImportTALeaveDocument, TraceAction.Post, typeof(User));

                    using (var stream = fileField.OpenReadStream()) {
                        var dataImport = new DataImport();
                        var traceMessageIds = dataImport.ImportTALeaveDocument(stream, forDate);

                        var firstDayOfYear = DateTimeUtils.GetFirstDayOfYear(forDate);
                        var lastDayOfYear = DateTimeUtils.GetLastDayOfYear(forDate);

                        foreach (var traceMessageId in traceMessageIds) {
                            SaveTraceMessage(ServiceIds.ImportController_ImportTALeaveDocument, TraceAction.Post, typeof(User), traceMessageId.Item1, traceMessageId.Item2, ServiceTraceTypes.Error, firstDayOfYear, lastDayOfYear);
                        }
                    }

                    return r;
                }

                // Reads identifiers from the tab named by taImportLeaveTabName; failure for any
                // reason gives status -4.
                var success = getIdListFromExcelFile(fileField, SettingsRepository.GetSetting("taImportLeaveTabName").Value, out var identifierList);

                if (!success) {
                    r.SetMessage(-4, "The format of the import data in the file is invalid.");
                    return r;
                }

                // The identifier column for leave files is configured separately from the overtime
                // one.
                var identifierType = (SettingsRepository.UserDataColumns)int.Parse(SettingsRepository.GetSetting("taImportLeaveIdentifierType").Value);

                var userList = UsersRepository.GetUserListFromIdList(identifierList, identifierType, out var invalidIdentifierList);

                if (invalidIdentifierList.Count > 0) {
                    var joinedInvalidIdentifierString = string.Empty;

                    foreach (var invalidElement in invalidIdentifierList) {
                        joinedInvalidIdentifierString += invalidElement + ", ";
                    }

                    joinedInvalidIdentifierString = joinedInvalidIdentifierString.Substring(0, joinedInvalidIdentifierString.Length - 2);
                    joinedInvalidIdentifierString = Environment.NewLine + Environment.NewLine + joinedInvalidIdentifierString + Environment.NewLine + Environment.NewLine;

                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_invalid_personal_ids, false, 0));
                    r.AddMessagePart(new MessageToTranslate(joinedInvalidIdentifierString, true, 0));
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_invalid_import_data, false, 0));
                    r.Status = -5;
                    r.Translated = false;
                    return r;
                }

                // True asks the rights check to include year data, which the TA data import does
                // not.
                var unauthorizedUsers = getUnauthorizedUsersList(userList, true);

                if (unauthorizedUsers.Count > 0) {
                    var unauthorizedUsersString = generateUnauthorizedUsersString(unauthorizedUsers, identifierType);

                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_logged_in_user_doesnt_have_rights, false, 0));
                    r.AddMessagePart(new MessageToTranslate(unauthorizedUsersString, true, 0));
                    r.AddMessagePart(new MessageToTranslate(R.am_alert_invalid_import_data, false, 0));
                    r.Status = -6;
                    r.Translated = false;
                    return r;
                }

                SaveTraceMessage(ServiceIds.ImportController_ImportTALeaveDocument, TraceAction.Post, typeof(User));

                using (var stream = fileField.OpenReadStream()) {
                    var dataImport = new DataImport();
                    var traceMessageIds = dataImport.ImportTALeaveDocument(stream, forDate);

                    var firstDayOfYear = DateTimeUtils.GetFirstDayOfYear(forDate);
                    var lastDayOfYear = DateTimeUtils.GetLastDayOfYear(forDate);

                    foreach (var traceMessageId in traceMessageIds) {
                        SaveTraceMessage(ServiceIds.ImportController_ImportTALeaveDocument, TraceAction.Post, typeof(User), traceMessageId.Item1, traceMessageId.Item2, ServiceTraceTypes.Error, firstDayOfYear, lastDayOfYear);
                    }
                }

                return r;
            }
        }

        /// <summary>
        /// Collects the first-column value of every row except row 0 from the named worksheet,
        /// skipping empty cells; with four rows, rows 1 to 3 are read. Returns false with an empty
        /// or partial list when the name is null, the tab is missing or any exception occurs.
        /// </summary>
        private bool getIdListFromExcelFile(IFormFile fileField, string spreadsheetName, out List<string> idList) {
            idList = new List<string>();

            if (spreadsheetName == null) {
                return false;
            }

            try {
                // The upload is copied into memory and rewound to position 0 so ExcelFile.Load
                // reads it from the start.
                using (var memoryStream = new MemoryStream()) {
                    fileField.CopyTo(memoryStream);
                    memoryStream.Position = 0;

                    var file = ExcelFile.Load(memoryStream);
                    // Tab names are compared with an exact, case-sensitive match, and the first
                    // match wins.
                    var worksheet = file.Worksheets.FirstOrDefault(ws => ws.Name.Equals(spreadsheetName));

                    if (worksheet == null) {
                        return false;
                    }

                    var rowCount = worksheet.Rows.Count;
                    for (var i = 1; i < rowCount; i++) {
                        var cellValue = worksheet.Cells[i, 0].Value;
                        if (cellValue != null) {
                            idList.Add(cellValue.ToString());
                        }
                    }

                    return true;
                }
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// A user fails if month locking is on for the session and editing is locked for that user
        /// at requestDate, or if the session lacks the Update time-attendance right for that user.
        /// The lock check runs first and short-circuits.
        /// </summary>
        private bool checkRightsForUser(User user, DateTime requestDate, bool checkYearData) {
            if (sessionData.CheckMonthLocking) {
                var employeeId = user.Id;

                if (TAUtils.IsEditingLocked(employeeId, requestDate))
                    return false;
            }

            var hasNoRightsForUser = !sessionData.HasTimeAttendanceRight(user, AdminRight.ActionsEnum.Update, checkYearData, false);

            if (hasNoRightsForUser)
                return false;

            return true;
        }

        /// <summary>
        /// Returns the users that fail checkRightsForUser, keeping input order; an empty result
        /// means the import may go ahead.
        /// </summary>
        private List<User> getUnauthorizedUsersList(List<User> userList, bool checkYearData) {
            var unauthorizedUsers = new List<User>();

            // One timestamp taken before the loop is used for every user, so all lock checks refer
            // to the same moment, not to forDate.
            var requestDate = DateTime.Now;

            foreach (var user in userList) {
                if (!checkRightsForUser(user, requestDate, checkYearData)) {
                    unauthorizedUsers.Add(user);
                }
            }

            return unauthorizedUsers;
        }

        /// <summary>
        /// Builds one line per user with the name and the identifier type that was used for
        /// matching, for example a PersonalId of 123 gives the name followed by "(Personal ID:
        /// 123)". Any other identifier type adds no user lines.
        /// </summary>
        private string generateUnauthorizedUsersString(List<User> unauthorizedUsers, SettingsRepository.UserDataColumns userIdType) {
            var unauthorizedUsersString = string.Empty;

            if (userIdType == SettingsRepository.UserDataColumns.PersonalId) {
                foreach (var user in unauthorizedUsers) {
                    unauthorizedUsersString += user.LastAndFirstName + " (Personal ID: " + user.PersonalId + ")" + Environment.NewLine;
                }
            } else if (userIdType == SettingsRepository.UserDataColumns.ExternalId) {
                foreach (var user in unauthorizedUsers) {
                    unauthorizedUsersString += user.LastAndFirstName + " (External ID: " + user.ExternalId + ")" + Environment.NewLine;
                }
            } else if (userIdType == SettingsRepository.UserDataColumns.ExportId) {
                foreach (var user in unauthorizedUsers) {
                    unauthorizedUsersString += user.LastAndFirstName + " (Export ID: " + user.ExportId + ")" + Environment.NewLine;
                }
            }

            // Two leading newlines and one trailing newline surround the list; the per-user lines
            // already end in a newline.
            unauthorizedUsersString = Environment.NewLine + Environment.NewLine + unauthorizedUsersString + Environment.NewLine;

            return unauthorizedUsersString;
        }
    }
}
