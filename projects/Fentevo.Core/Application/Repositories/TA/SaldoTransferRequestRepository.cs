/*
 * Creates, reads, filters and updates saldo transfer requests and emails people about them.
 * Request rows come from SaldoTransferRequestMap, and the list queries join them in memory against
 * the full user list to fill in the requester's and processor's names. CheckForExpiredRequests
 * marks overdue pending requests as Expired inside one database transaction, then calls
 * sendUserNotificationMail for each of them. That method builds an HTML subject and body once for
 * each recipient language and sends them through MailManager.
 */
#nullable disable
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Text;
using Fentevo.Application.Managers;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// Holds no instance state: every member is static, and log is shared by all calls.
    /// </summary>
    public class SaldoTransferRequestRepository
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Builds a request from the arguments with Status forced to Pending, whatever else the
        /// caller has in mind, and inserts it. The same object handed to Insert is the one
        /// returned.
        /// </summary>
        public static SaldoTransferRequest AddSaldoTransferRequestRequest(int userId, int year, int month,
            int requestedTransfer, string requestComment)
        {
            SaldoTransferRequest str = new SaldoTransferRequest();
            str.UserId = userId;
            str.Year = year;
            str.Month = month;
            str.RequestedTransfer = requestedTransfer;
            str.Status = SaldoTransferRequestStatus.Pending;
            str.RequestComment = requestComment;
            SaldoTransferRequestMap.Insert(str);
            return str;
        }

        /// <summary>
        /// Returns every stored request with the requester's names in Firstname/Lastname and the
        /// processor's names in PFirstname/PLastname.
        /// </summary>
        public static List<SaldoTransferRequest> GetAll()
        {
            List<Domain.User> allUsers = UsersRepository.GetAllUsers();
            // Adds a blank user with Id 0, so that rows whose ProcessedBy is 0 still find a match.
            // Both joins below are inner joins, so without it those rows would be dropped.
            allUsers.Add(new Domain.User(0)
            {
                Firstname = "",
                Lastname = ""
            });

            // Any row whose UserId or ProcessedBy matches no user in the extended list is left out
            // of the result.
            List<SaldoTransferRequest> htList = SaldoTransferRequestMap.SelectAll();
            var query = from ht in htList
                        join u in allUsers on ht.UserId equals u.Id
                        join pu in allUsers on ht.ProcessedBy equals pu.Id
                        select new SaldoTransferRequest
                        {
                            // Copies into new objects rather than changing htList, listing every
                            // stored field plus the four name fields.
                            Id = ht.Id,
                            UserId = ht.UserId,
                            Month = ht.Month,
                            Year = ht.Year,
                            RequestedTransfer = ht.RequestedTransfer,
                            ApprovedTransfer = ht.ApprovedTransfer,
                            Status = ht.Status,
                            ProcessedBy = ht.ProcessedBy,
                            RequestComment = ht.RequestComment,
                            ProcessComment = ht.ProcessComment,
                            Firstname = u.Firstname,
                            Lastname = u.Lastname,
                            PFirstname = pu.Firstname,
                            PLastname = pu.Lastname,
                        };
            return query.ToList();
        }

        /// <summary>
        /// Filters on id, month, year, status and the two comment texts in SQL, then joins names in
        /// memory and filters by the two name fragments. Null or empty arguments apply no filter.
        /// </summary>
        public static List<SaldoTransferRequest> GetSaldoTransferRequests(int? id,
            string user,
            int? month,
            int? year,
            SaldoTransferRequestStatus? status,
            string comment,
            string notes,
            string puser)
        {
            List<SaldoTransferRequest> strList = new List<SaldoTransferRequest>();

            List<DbMapParameter> taList = new List<DbMapParameter>();

            // Each entry is one condition; they are ANDed together below.
            List<string> where = new List<string>();

            if (id != null)
            {
                where.Add("Id = " + id.ToString());
            }
            if (month != null)
            {
                where.Add("Month = " + month.ToString());
            }
            if (year != null)
            {
                where.Add("Year = " + year.ToString());
            }
            // Status is compared by its integer enum value, the same form used for Pending and
            // Expired in CheckForExpiredRequests.
            if (status != null)
            {
                where.Add("Status = " + ((int)status).ToString());
            }
            // The comment search is a case-insensitive substring match: both the column and the
            // value are upper-cased, and the value is wrapped in % wildcards. For example, "late"
            // becomes "%LATE%".
            if (!string.IsNullOrEmpty(comment))
            {
                where.Add("UPPER(RequestComment) LIKE :par_comment");
                taList.Add(new DbMapParameter()
                {
                    Name = "par_comment",
                    ParamType = DbType.String,
                    Value = "%" + comment.ToUpper() + "%"
                });

            }
            // Works like the comment filter but searches the processing notes, bound to a
            // parameter named notes.
            if (!string.IsNullOrEmpty(notes))
            {
                where.Add("UPPER(ProcessComment) LIKE :notes");
                taList.Add(new DbMapParameter()
                {
                    Name = "notes",
                    ParamType = DbType.String,
                    Value = "%" + notes.ToUpper() + "%"
                });

            }
            string whereCondition = "";
            // For example, month 3 and year 2024 give "WHERE Month = 3\nAND Year = 2024". With no
            // filters the condition stays empty and SelectAllWhere receives "".
            if (where.Count > 0) whereCondition = "WHERE " + String.Join("\nAND ", where);

            strList = SaldoTransferRequestMap.SelectAllWhere(whereCondition, taList);

            // Builds the same blank Id 0 user as GetAll, so unprocessed requests survive the
            // processor join.
            List<Domain.User> allUsers = UsersRepository.GetAllUsers();
            allUsers.Add(new Domain.User
            {
                Id = 0,
                Lastname = "",
                Firstname = ""
            });
            var query = from str in strList
                        join u in allUsers on str.UserId equals u.Id
                        join pu in allUsers on str.ProcessedBy equals pu.Id
                        select new SaldoTransferRequest
                        {
                            Id = str.Id,
                            UserId = str.UserId,
                            Month = str.Month,
                            Year = str.Year,
                            RequestedTransfer = str.RequestedTransfer,
                            ApprovedTransfer = str.ApprovedTransfer,
                            Status = str.Status,
                            ProcessedBy = str.ProcessedBy,
                            RequestComment = str.RequestComment,
                            ProcessComment = str.ProcessComment,
                            Firstname = u.Firstname,
                            Lastname = u.Lastname,
                            PFirstname = pu.Firstname,
                            PLastname = pu.Lastname,
                        };
            // The name filters below run on the joined list, because names are not in the request
            // rows.
            strList = query.ToList();

            // Matches the fragment against "First Last" and "Last First", ignoring case. So "doe
            // jo" matches John Doe through "doe john".
            if (!string.IsNullOrEmpty(user))
                strList = strList.Where(str => (str.Firstname + " " + str.Lastname).ToLower().Contains(user.ToLower()) ||
                (str.Lastname + " " + str.Firstname).ToLower().Contains(user.ToLower())).ToList();

            // Works like the user filter, but on the processor's names. Because the blank user has
            // empty names, an unprocessed request's name is " ", which a non-empty fragment other
            // than a lone space will not match.
            if (!string.IsNullOrEmpty(puser))
                strList = strList.Where(str => (str.PFirstname + " " + str.PLastname).ToLower().Contains(puser.ToLower()) ||
                (str.PLastname + " " + str.PFirstname).ToLower().Contains(puser.ToLower())).ToList();

            return strList;
        }

        

        /// <summary>
        /// Returns the raw rows for one user and month, without the name fields. The list may be
        /// empty or hold more than one request.
        /// </summary>
        public static List<SaldoTransferRequest> GetByUserIdYearMonth(int userId, int year, int month)
        {
            string where = "WHERE UserId = " + userId.ToString() +
                " AND Year = " + year.ToString() +
                " AND Month = " + month.ToString();
            List<SaldoTransferRequest> list = SaldoTransferRequestMap.SelectAllWhere(where, null);
            return list;
        }

        /// <summary>
        /// Passes straight through to SaldoTransferRequestMap.Select.
        /// </summary>
        public static Domain.TA.SaldoTransferRequest Get(int id)
        {
            Domain.TA.SaldoTransferRequest saldoTransferRequest = SaldoTransferRequestMap.Select(id);
            return saldoTransferRequest;
        }

        /// <summary>
        /// Writes the whole object through SaldoTransferRequestMap.Update. Callers set Status,
        /// ApprovedTransfer, ProcessedBy and ProcessComment before calling it.
        /// </summary>
        public static void Save(SaldoTransferRequest str)
        {
            SaldoTransferRequestMap.Update(str);
        }

        /// <summary>
        /// Expiry is decided in C# by isExpired, not in SQL, because the cutoff day depends on a
        /// setting and on the length of each request's month.
        /// </summary>
        public static void CheckForExpiredRequests()
        {
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // Get all pending requests
                    var pendingRequests = SaldoTransferRequestMap.SelectAllWhere("WHERE Status = " + ((int)SaldoTransferRequestStatus.Pending).ToString(), null);

                    
                    // Check which requests have expired
                    var expiredRequests = pendingRequests.Where(str => isExpired(str)).ToList();
                    var expiredRequestIds = expiredRequests.Select(str => str.Id);
                    // When nothing has expired, this returns before Commit, and the using block
                    // disposes the transaction.
                    if (expiredRequestIds == null || expiredRequestIds.Count() == 0) return;

                    // Update expired requests status
                    using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
                    {
                        // Updates all expired rows in one statement. For example, Ids 5 and 9 give
                        // "WHERE Id IN (5, 9)".
                        cmd.CommandText = String.Join("\n", new string[] {
                            "UPDATE SaldoTransferRequests",
                            "SET Status = " + ((int)SaldoTransferRequestStatus.Expired).ToString(),
                            "WHERE Id IN (" + string.Join(", ", expiredRequestIds) + ")"
                        });
                        cmd.ExecuteNonQuery();
                    }

                    // Notify users with expired requests
                    foreach (var str in expiredRequests)
                    {
                        // Sets the in-memory status too, so that the mail body built from this
                        // object shows the Expired text.
                        str.Status = SaldoTransferRequestStatus.Expired;
                        // Sends with sessionUserId 0 and isProcessed true, so this uses the
                        // process-notification template and settings rather than the new-request
                        // ones.
                        sendUserNotificationMail(str, 0, true);
                    }

                    transaction.Commit();
                }
                catch(Exception)
                {
                    // Any exception, from the update or from sending a notification, rolls back
                    // the status change and is logged.
                    transaction.Rollback();
                    log.LogMessage(Message.Error, "Failed to ", "",
                        "CheckForExpiredRequests");

                }
            }

        }

        /// <summary>
        /// Treats a request as expired once today is later than a cutoff day in the request's own
        /// month.
        /// </summary>
        private static bool isExpired(SaldoTransferRequest str)
        {
            // Get max date to process saldo transfer request
            int month = str.Month;
            int year = str.Year;
            // Reads the cutoff day from the settings, with 4 passed as the fallback.
            int maxDateToProcess = SettingsRepository.GetValue("taLastStrProcessDay", 4);
            int daysInMonth = DateTimeUtils.GetLastDayOfMonth(new DateTime(year, month, 1)).Day; // Get the last day in the month
            // Clamps the cutoff to the month's length. For example, a setting of 31 for February
            // 2023 gives min(31, 28) = 28.
            int maxDateToProcessInMonth = Math.Min(maxDateToProcess, daysInMonth);
            DateTime maxDate = new DateTime(year, month, maxDateToProcessInMonth);

            // Check if date has passed current
            bool isExpired = (maxDate - DateTime.Today).TotalDays < 0;

            return isExpired;
        }

        /// <summary>
        /// Every path shown returns true, including the paths where nothing is sent. isProcessed
        /// chooses both the recipient object type and the setting that can switch the mail off.
        /// </summary>
        public static bool sendUserNotificationMail(
            SaldoTransferRequest saldoTransfer,
            int sessionUserId,
            bool isProcessed)
        {
            string where = "SaldoTransferRequest.Id = " + saldoTransfer.Id;
            const string loggerCodeLocation = "SaldoTransferRequestRepository.sendUserNotificationMail";
            User user = UsersRepository.GetUserIfSet(saldoTransfer.UserId);
            // A missing user is logged at debug level and treated as nothing to send, not as a
            // failure.
            if (user == null)
            {
                log.LogMessage(Message.Debug2, "User.Id = " + saldoTransfer.UserId + " does not exist.", where, loggerCodeLocation);
                return true;
            }

            ObjectTypeEnum objectType;
            if (isProcessed)
            {
                objectType = ObjectTypeEnum.SaldoTransferRequestProcessNotification;
                if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true))
                    return true;
            }
            else
            {
                objectType = ObjectTypeEnum.SaldoTransferRequestsSentNotification;
                if (!SettingsRepository.GetValue("mail_send_on_request", true))
                    return true;
            }

            // Recipients are chosen from the object type, the requesting user's department and the
            // session user, with the requesting user's id passed in an array.
            List<User> mailRecipients =
                    UsersRepository.GetRecipients(objectType, user.DepartmentId,
                    sessionUserId, new int[] { user.Id });
            if (mailRecipients.Count == 0)
            {
                log.LogMessage(Message.Debug2, "No email recipients for " + user + ".",
                    where, loggerCodeLocation);
                return true;
            }


            // Recipients are grouped by language, so each language group gets one mail, with all
            // of its addresses on that single send.
            var langRecipients = mailRecipients.GroupBy(u => u.Language);
            foreach (var langGroup in langRecipients)
            {
                var lang = langGroup.Key;
                var subject = buildSaldoTransferRequestMailSubject(user, lang);
                // The body is rebuilt for each language group because every label is translated.
                var body = buildSaldoTransferRequestMailBody(saldoTransfer, lang, isProcessed);
                log.LogMessage(Message.Debug2, "Sending email for " + user + ".", where, loggerCodeLocation);
                MailManager.Send(
                    null,
                    langGroup.Select(u => u.Email),
                    subject,
                    body,
                    true);
            }

            return true;
        }

        /// <summary>
        /// Builds the translated title followed by the requester's name in parentheses, for example
        /// "Extraordinary saldo transfer request (Doe John)".
        /// </summary>
        private static string buildSaldoTransferRequestMailSubject(User user, string language)
        {
            string subject = TranslationManager.Translate("ta_extr_saldo_tr_req", "Extraordinary saldo transfer request", language) +
                " (" + user.LastAndFirstName + ")";
            return subject;
        }
        /// <summary>
        /// Builds an HTML body with one "label: value" line per field, each ending in &lt;br&gt;.
        /// Free text from users goes through HtmlEncode, but the translated labels do not.
        /// </summary>
        private static string buildSaldoTransferRequestMailBody(
            SaldoTransferRequest saldoTransfer, string language, bool isProcessed)
        {
            // Fetches the user again by id instead of reusing the caller's user object.
            var user = UsersRepository.GetUser(saldoTransfer.UserId);
            StringBuilder sb = new StringBuilder();
            sb.Append(TranslationManager.Translate("mm_user", "User", language) + ": " + WebUtility.HtmlEncode(user.LastAndFirstName) + "<br>");
            sb.Append(TranslationManager.Translate("mm_year", "Year", language) + ": " + saldoTransfer.Year + "<br>");
            sb.Append(TranslationManager.Translate("blk_month", "Month", language) + ": " + DateTimeUtils.GetMonthName(saldoTransfer.Month, language) + "<br>");
            // The requested amount, like the approved amount below, is shown through
            // DateTimeUtils.FormatTime, so it is formatted as a time value.
            sb.Append(TranslationManager.Translate("am_requested", "Requested", language) + ": " + DateTimeUtils.FormatTime(saldoTransfer.RequestedTransfer) + "<br>");
            if (isProcessed)
            {
                sb.Append(TranslationManager.Translate("am_permit_status", "Status", language) + ": ");
                // The status line appears only in process notifications. An Approved status also
                // shows the approved amount on the same line.
                switch (saldoTransfer.Status)
                {
                    case SaldoTransferRequestStatus.Expired:
                        sb.Append(TranslationManager.Translate("am_permit_expired", "Expired", language) + "<br>");
                        break;
                    case SaldoTransferRequestStatus.Canceled:
                        sb.Append(TranslationManager.Translate("am_permit_canceled", "Canceled", language) + "<br>");
                        break;
                    case SaldoTransferRequestStatus.Rejected:
                        sb.Append(TranslationManager.Translate("am_permit_rejected", "Rejected", language) + "<br>");
                        break;
                    case SaldoTransferRequestStatus.Pending:
                        sb.Append(TranslationManager.Translate("am_permit_pending", "Pending", language) + "<br>");
                        break;
                    case SaldoTransferRequestStatus.Approved:
                        sb.Append(TranslationManager.Translate("am_permit_approved", "Approved", language) + ": " +
                        DateTimeUtils.FormatTime(saldoTransfer.ApprovedTransfer) + "<br>");
                        break;
                }
            }
            // Process notifications show the processor's notes, and new-request mails show the
            // requester's comment.
            if (isProcessed)
            {
                sb.Append(TranslationManager.Translate("am_permit_notes", "Notes", language) + ": " + WebUtility.HtmlEncode(saldoTransfer.ProcessComment) + "<br>");
            }
            else
            {
                sb.Append(TranslationManager.Translate("am_permit_comment", "Comment", language) + ": " + WebUtility.HtmlEncode(saldoTransfer.RequestComment) + "<br>");
            }


            // Adds a link to the processing page only to new-request mails, and only when the
            // mail_do_not_send_links setting is off.
            if (!SettingsRepository.GetValue("mail_do_not_send_links", false))
                if (!isProcessed)
                    sb.Append("<a href=\"" + TASettings.ServerURL + "/modules/saldotransferrequests/strshow.html\">" +
                        TranslationManager.Translate("ta_process_str", "Process saldo transfer requests", language) +
                        "</a>");

            // Every body ends with the translated automated-message notice, after two line breaks.
            sb.Append("<br><br>" + TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", language));

            return sb.ToString();
        }
    }
}
