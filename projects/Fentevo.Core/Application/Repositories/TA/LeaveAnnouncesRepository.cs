/*
 * Reads and writes leave announces (leave requests) for the time-and-attendance module. Range
 * queries build a WHERE clause for LeaveAnnounceMap.SelectAllWhere, and the Info overloads wrap
 * those results in LeaveAnnounceInfo. GetUsersLeaveAnnounces loads the past year of one user's
 * announces and then sets the CanApprove, CanReject and CanCancel flags in C#.
 * GetPendingLeaveAnnounces computes the same three flags in SQL for a manager's view, applies text
 * and date filters, and reads the columns by position. Single-record lookup and saving go through
 * FentevoObjectCollection<LeaveAnnounce>; the class holds no state of its own, only static methods
 * that read TASettings and today's date on each call.
 */
using Fentevo.DAL;
using Fentevo.Models;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.DomainMaps;
using Fentevo.DomainMapper;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// Stateless static repository; every call builds its own query and parameters, so methods can
    /// be called in any order.
    /// </summary>
    public class LeaveAnnouncesRepository
    {
        /// <summary>
        /// wskazany użytkownik 
        /// </summary>
        public static List<LeaveAnnounceInfo> GetLeaveAnnounceInfos(int userId, DateTime dateFrom, DateTime dateTo)
        {
            // Delegates to the list overload with includePending false and includeIgnored true, so
            // announces marked IgnoreInTA are kept here while pending ones are dropped.
            List<LeaveAnnounceInfo> infoLeaveAnnounces = GetLeaveAnnounceInfos(new List<int>() { userId }, dateFrom, dateTo, false, true);

            // The list comes straight from the list overload, so it is empty when the range is
            // reversed.
            return infoLeaveAnnounces;
        }

        /// <summary>
        /// wskazany(e) użytkownik(cy) 
        /// </summary>
        /// <param name="userIds">lista identyfikatorów użytkowników</param>
        /// <param name="dateFrom">data początkowa od której wyszukiwać (włącznie)</param>
        /// <param name="dateTo">data końcowa do której wyszukiwać (włącznie)</param>
        /// <param name="includePending">filtr wyszukiwania - uwzględnij zgłoszone</param>
        /// <param name="includeIgnored">filtr wyszukiwania - uwzględnij nieuwzględniane w rozliczeniach</param>
        public static List<LeaveAnnounceInfo> GetLeaveAnnounceInfos(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored = true)
        {
            // Each LeaveAnnounce is wrapped through the LeaveAnnounceInfo constructor; the order
            // set by the query (DateFrom, DateTo, Id) is kept.
            List<LeaveAnnounceInfo> infoLeaveAnnounces = GetLeaveAnnounces(userIds, dateFrom, dateTo, includePending, includeIgnored)
                .Select(a => new LeaveAnnounceInfo(a)).ToList();

            // An empty result from the loader passes through as an empty list rather than null.
            return infoLeaveAnnounces;
        }

        /// <summary>
        /// wskazany użytkownik 
        /// </summary>
        public static List<LeaveAnnounce> GetLeaveAnnounces(int userId, DateTime dateFrom, DateTime dateTo)
        {
            // Unlike the single-user Info overload, this passes includeIgnored false, so rows with
            // IgnoreInTA = 1 are excluded as well as pending ones.
            List<LeaveAnnounce> leaveAnnounces = GetLeaveAnnounces(new List<int>() { userId }, dateFrom, dateTo, false, false);

            return leaveAnnounces;
        }

        /// <summary>
        /// wskazany(e) użytkownik(cy) 
        /// </summary>
        /// <param name="userIds">lista identyfikatorów użytkowników</param>
        /// <param name="dateFrom">data początkowa od której wyszukiwać (włącznie)</param>
        /// <param name="dateTo">data końcowa do której wyszukiwać (włącznie)</param>
        /// <param name="includePending">filtr wyszukiwania - uwzględnij zgłoszone</param>
        /// <param name="includeIgnored">filtr wyszukiwania - uwzględnij nieuwzględniane w rozliczeniach</param>
        public static List<LeaveAnnounce> GetLeaveAnnounces(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored)
        {
            // The ids are joined into an IN (...) list below; an empty list would produce "IN ()",
            // so it returns early without querying.
            if (userIds.Count == 0)
                return new List<LeaveAnnounce>();
            // A reversed range can match nothing, so no query is run.
            if (dateFrom > dateTo)
                return new List<LeaveAnnounce>();

            // Base set of statuses that always count as leave in this query; their int values are
            // written into the SQL as literals.
            var leaveAnnounceStatus = new List<AnnounceStatus>() 
            {
                AnnounceStatus.Approved,
                AnnounceStatus.ProcessingReplacement,
                AnnounceStatus.ProcessingHR,
                AnnounceStatus.ProcessingSupervisor,
                AnnounceStatus.HandledToTA
            };

            // Pending and ProcessingLeaveManager are only added on request, which lets callers
            // choose between settled and in-flight announces.
            if (includePending)
            {
                leaveAnnounceStatus.Add(AnnounceStatus.Pending);
                leaveAnnounceStatus.Add(AnnounceStatus.ProcessingLeaveManager);
            }

            // Lines are joined with newlines into a WHERE/ORDER fragment for SelectAllWhere. The
            // overlap test is DateFrom < day after dateTo and DateTo >= dateFrom, so with dateFrom
            // at the start of day 10 and dateTo on day 12, the dateTo parameter becomes the start
            // of day 13, and an announce running from day 12 to day 20 still matches.
            string sql = System.String.Join("\n"
                                 , "WHERE UserId IN ("+String.Join(", ",userIds)+")"
                                 , $"AND DateFrom < {DBManager.DbParamChar}dateTo"
                                 , $"AND DateTo >= {DBManager.DbParamChar}dateFrom"
                                 , $"AND Status IN ("+String.Join(", ", leaveAnnounceStatus.Cast<int>())+")"
                                 , includeIgnored ? string.Empty : $"AND IgnoreInTA <> 1"
                                 , "ORDER BY DateFrom, DateTo, Id"
                                 );

            // Both values are cut to midnight by .Date, so any time part of the arguments is
            // ignored; adding one day to dateTo makes the inclusive end date work with the strict
            // < comparison.
            var mapParameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name="dateFrom", ParamType=DBManager.DbDateType, Value=dateFrom.Date },
                new DbMapParameter() { Name="dateTo", ParamType=DBManager.DbDateType, Value=dateTo.Date.AddDays(1) }
            };

            // The mapper receives only the WHERE and ORDER text plus the two named parameters; the
            // user ids and statuses are already in the text.
            var leaveAnnounces = LeaveAnnounceMap.SelectAllWhere(sql, mapParameters);

            // Rows come back ordered by DateFrom, DateTo and then Id, so ties on both dates have a
            // stable order.
            return leaveAnnounces;
        }

        /// <summary>
        /// zwraca listę wniosków wskazanego użytkownika
        /// </summary>
        /// <param name="user">użytkownik dla którego szukać wniosków</param>
        /// <returns>lista wniosków użytkownika</returns>
        public static List<LeaveAnnounce> GetUsersLeaveAnnounces(User user)
        {
            // Today's date, with no time part, is the base both for the one-year look-back and for
            // the cancel cut-off.
            DateTime dateRequested = DateTime.Today;
            // Announces starting before the day after TASettings.EditingLockMonth's date cannot be
            // approved by the switch below.
            DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
            // Cancel cut-off: with LeaveAnnouncesDaysInAdvanceToCancel = 3, only announces whose
            // DateFrom is at least three days after today may be cancelled.
            DateTime dateCanceled = dateRequested.AddDays(TASettings.LeaveAnnouncesDaysInAdvanceToCancel);

            // Only the user's own announces (UserId) are loaded, newest first, ordered by
            // DateFrom, DateTo and Id descending.
            string sql = System.String.Join("\n"
                                 , $"WHERE UserId = {DBManager.DbParamChar}userId"
                                 , $"AND DateRequested >= {DBManager.DbParamChar}dateRequested"
                                 , $"ORDER BY DateFrom DESC, DateTo DESC, Id DESC"
                                 );
                                                  
            // The dateRequested parameter is today minus one year, so announces requested more
            // than a year ago are not returned.
            var mapParameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name="userId", ParamType=DbType.Int32, Value=user.Id },
                new DbMapParameter() { Name="dateRequested", ParamType=DBManager.DbDateType, Value=dateRequested.AddYears(-1) }
            };

            // The name fields are not loaded by this query; the loop below copies them from the
            // user object and looks up the replacement.
            var usersLeaveAnnounces = LeaveAnnounceMap.SelectAllWhere(sql, mapParameters);
                      
            // Every announce belongs to the given user, so the user's own names are copied onto
            // each one.
            foreach(var ula in usersLeaveAnnounces)
            {
                ula.Firstname = user.Firstname;
                ula.Lastname = user.Lastname;

                // A replacement is only looked up when ReplacementId is positive; this means one
                // UsersRepository call per such announce.
                if (ula.ReplacementId > 0)
                {
                   User ulaReplacement = UsersRepository.GetUser(ula.ReplacementId);
                   // If the replacement user is not found, the replacement name fields are left
                   // unchanged.
                   if (ulaReplacement != null)
                   {
                       ula.ReplacementFirstname = ulaReplacement.Firstname;
                       ula.ReplacementLastname = ulaReplacement.Lastname;
                   }
                }

                // The flags are set by status and by whether the given user is the announce's
                // middle addressee or replacement; statuses not listed here, such as Rejected-like
                // or ProcessingHR values, leave the flags as they were loaded.
                switch (ula.Status)
                {
                    case AnnounceStatus.PendingHandledToTA:
                        // Only the middle addressee may approve or reject, and it cannot be cancelled.
                        ula.CanApprove = (ula.MiddleAddresseeId == user.Id) && (ula.DateFrom >= dateLocked);
                        // Rejection has no date-lock check, so a locked announce can still be
                        // rejected by the middle addressee.
                        ula.CanReject = ula.MiddleAddresseeId == user.Id;
                        ula.CanCancel = false;
                        break;
                    case AnnounceStatus.Pending:
                    case AnnounceStatus.ProcessingReplacement:
                        // The owner may act on their own Pending or ProcessingReplacement announce
                        // only when their ProcessOwnAbsences flag is set, and approval also needs
                        // DateFrom on or after dateLocked.
                        ula.CanApprove = user.ProcessOwnAbsences && (ula.DateFrom >= dateLocked);
                        ula.CanReject = user.ProcessOwnAbsences;
                        // Cancelling depends only on the start date being at or after
                        // dateCanceled, not on who the user is.
                        ula.CanCancel = ula.DateFrom >= dateCanceled;
                        break;
                    case AnnounceStatus.ProcessingSupervisor:
                    case AnnounceStatus.ProcessingLeaveManager:
                        // These statuses compare ReplacementId with the user's id, so only a user
                        // who is also listed as the replacement can approve or reject here.
                        ula.CanApprove = (ula.ReplacementId == user.Id) && (ula.DateFrom >= dateLocked);
                        ula.CanReject = ula.ReplacementId == user.Id;
                        ula.CanCancel = ula.DateFrom >= dateCanceled;
                        break;
                    case AnnounceStatus.Approved:
                        // Approved announces only become cancellable when
                        // LeaveAnnouncesCancelApprovedRequests is on; CanApprove and CanReject are
                        // not set for them.
                        if (TASettings.LeaveAnnouncesCancelApprovedRequests)
                            ula.CanCancel = ula.DateFrom >= dateCanceled;
                        break;
                }          
            }
                                     
            // The returned objects carry the filled-in names and flags; nothing is written back to
            // the database.
            return usersLeaveAnnounces;
        }

        /// <summary>
        /// Builds one parameterised SELECT for the announces visible to managerId, computes
        /// CanApprove, CanReject and CanCancel inside the SQL, and reads the 27 columns by
        /// position. Text filters match by substring and null filters are switched off by "IS NULL"
        /// tests in the SQL.
        /// </summary>
        public static List<LeaveAnnounce> GetPendingLeaveAnnounces(int managerId, int? filterId, string filterUser, int filterLeaveDays
                                                                 , DateTime? filterDateRequestedFrom, DateTime? filterDateRequestedTo
                                                                 , DateTime? filterDateFrom, DateTime? filterDateTo, string filterType
                                                                 , string filterComment, string filterNotes, string filterPUser
                                                                 , string filterRecipients, string filterReplacement
                                                                 , List<AnnounceStatus> filterActions)
        {
            // The same three reference dates as in GetUsersLeaveAnnounces, so the SQL flags follow
            // the same date rules as the C# flags there.
            DateTime dateRequested = DateTime.Today;
            DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
            DateTime dateCanceled = dateRequested.AddDays(TASettings.LeaveAnnouncesDaysInAdvanceToCancel);
            DateTime? dateRequestedFrom = filterDateRequestedFrom;
            DateTime? dateFrom = filterDateFrom;
            DateTime? dateRequestedTo = filterDateRequestedTo;
            DateTime? dateTo = filterDateTo;
            // filterLeaveDays is not used as a filter; it is copied into LeaveDays on every
            // returned row.
            int leaveDays = filterLeaveDays;

            // One day is added so the inclusive end date works with "<" in the SQL; the MaxValue
            // guard stops AddDays(1) from throwing ArgumentOutOfRangeException near
            // DateTime.MaxValue. Unlike the requested-date bound below, the time part is not cut
            // off here.
            if(filterDateTo.HasValue && filterDateTo < DateTime.MaxValue.AddDays(-1))
            {
                dateTo = filterDateTo.Value.AddDays(1);
            }
            // Example: a requested-to filter on day 12 at 15:00 becomes the start of day 13, so
            // everything requested on day 12 is kept.
            if(filterDateRequestedTo.HasValue && filterDateRequestedTo < DateTime.MaxValue.AddDays(-1))
            {
                dateRequestedTo = filterDateRequestedTo.Value.Date.AddDays(1);
            }

            // Status groups decide whose id is checked in the SQL CASE: owner, third addressee or
            // rights holder for statusesForUser; replacement for statusesForReplacement; middle
            // addressee for the third group.
            var statusesForUser = new List<AnnounceStatus>() { AnnounceStatus.Pending, AnnounceStatus.ProcessingReplacement };
            var statusesForReplacement = new List<AnnounceStatus>() { AnnounceStatus.ProcessingLeaveManager, AnnounceStatus.ProcessingSupervisor };
            var statusesForSupervisorSupervisor = new List<AnnounceStatus>() { AnnounceStatus.PendingHandledToTA , AnnounceStatus.ProcessingDepartmentAdmin };
            // The cancellable statuses are the user and replacement groups, plus Approved when the
            // setting below is on.
            var canCancelStatus = statusesForUser.Concat(statusesForReplacement).ToList();

            if (TASettings.LeaveAnnouncesCancelApprovedRequests)
                canCancelStatus.Add(AnnounceStatus.Approved);

            // The using block disposes the command when the method returns, including on the
            // return from inside the reader block.
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                // DISTINCT collapses duplicate rows that the two UserRights LEFT JOINs can create
                // when both an ObjectId 0 row and a department row match. CanApprove is 0 before
                // dateLocked; CanReject has the same branches but no date check. CanCancel needs
                // DateFrom at or after dateCanceled, a status in canCancelStatus, and managerId as
                // owner or requester. A row is visible when managerId is owner, requester, third
                // addressee or replacement, or has a type-14 UserRights row for the user's
                // department or ObjectId 0. The date filters keep any announce ending on or after
                // dateFrom. The column order here must match the reader's ordinals 0 to 26.
                string sql = String.Join("\n"
                    , "SELECT DISTINCT a.Id, a.UserId, u.Firstname, u.Lastname, a.DateFrom, a.DateTo, a.StatisticId, a.PermitComment, a.Notes, a.Status, a.DateRequested, a.RequestedBy, ur.Firstname AS RFirstname, ur.Lastname AS RLastname, a.DateProcesed, a.ProcessedBy, up.Firstname AS PFirstname, up.Lastname AS PLastname, a.Recipients, a.ReplacementId, urpl.Firstname as ReplacementFirstname, urpl.Lastname as ReplacementLastname, a.MiddleAddresseeId, a.IgnoreInTA,"
                    , "    CASE"
                    , $"        WHEN a.DateFrom < {DBManager.DbParamChar}dateLocked THEN 0"
                    , "        WHEN a.Status IN (" + String.Join(", ", statusesForUser.Cast<int>()) + ") THEN CASE"
                    , $"            WHEN a.UserId = {DBManager.DbParamChar}managerId THEN u.ProcessOwnAbsences"
                    , $"            WHEN a.ThirdAddresseeId = {DBManager.DbParamChar}managerId THEN 1" //zastępstwo 1'szego stopnia tak może akceptować
                    , "            WHEN rp.Id IS NOT NULL THEN 1" //tak może akceptować, każdego w dziale
                    , "            ELSE 0"
                    , "        END"
                    , "        WHEN a.Status IN (" + String.Join(", ", statusesForReplacement.Cast<int>()) + ") THEN CASE"
                    , $"            WHEN a.ReplacementId = {DBManager.DbParamChar}managerId THEN 1"
                    , "            ELSE 0"
                    , "        END"
                    , "        WHEN a.Status IN (" + String.Join(", ", statusesForSupervisorSupervisor.Cast<int>()) + ") THEN CASE"
                    , $"            WHEN a.MiddleAddresseeId = {DBManager.DbParamChar}managerId THEN 1"
                    , "            ELSE 0"
                    , "        END"
                    , "        ELSE 0"
                    , "    END AS CanApprove,"
                    , "    CASE"
                    , "        WHEN a.Status IN (" + String.Join(", ", statusesForUser.Cast<int>()) + ") THEN CASE"
                    , $"            WHEN a.UserId = {DBManager.DbParamChar}managerId THEN u.ProcessOwnAbsences"
                    , $"            WHEN a.ThirdAddresseeId = {DBManager.DbParamChar}managerId THEN 1" //zastępstwo 1'szego stopnia tak może akceptować
                    , "            WHEN rp.Id IS NOT NULL THEN 1" //tak może akceptować, każdego w dziale
                    , "            ELSE 0"
                    , "        END"
                    , "        WHEN a.Status IN (" + String.Join(", ", statusesForReplacement.Cast<int>()) + ") THEN CASE"
                    , $"            WHEN a.ReplacementId = {DBManager.DbParamChar}managerId THEN 1"
                    , "            ELSE 0"
                    , "        END"
                    , "        WHEN a.Status IN (" + String.Join(", ", statusesForSupervisorSupervisor.Cast<int>()) + ") THEN CASE"
                    , $"            WHEN a.MiddleAddresseeId = {DBManager.DbParamChar}managerId THEN 1"
                    , "            ELSE 0"
                    , "        END"
                    , "        ELSE 0"
                    , "    END AS CanReject,"
                    , "    CASE"
                    , $"        WHEN a.DateFrom < {DBManager.DbParamChar}dateCanceled THEN 0"
                    , "        WHEN a.Status NOT IN (" + String.Join(", ", canCancelStatus.Cast<int>()) + ") THEN 0"
                    , $"        WHEN a.UserId = {DBManager.DbParamChar}managerId THEN 1"
                    , $"        WHEN a.RequestedBy = {DBManager.DbParamChar}managerId THEN 1"
                    , "        ELSE 0"
                    , "    END AS CanCancel"
                    , "FROM LeaveAnnounces a"
                    , "JOIN Users u ON u.Deleted = 0 AND u.Id = a.UserId"
                    , "LEFT JOIN Users ur ON ur.Id = a.RequestedBy"
                    , "LEFT JOIN Users up ON up.Id = a.ProcessedBy"
                    , "LEFT JOIN Users urpl ON urpl.Id = a.ReplacementId"
                    , "LEFT JOIN UserRights rr ON rr.Deleted = 0 AND rr.ObjectType = 14 AND (rr.ObjectId = 0 OR rr.ObjectId = u.DepartmentId) AND rr.UserId = " + DBManager.DbParamChar + "managerId"
                    , "LEFT JOIN UserRights rp ON rp.Deleted = 0 AND rp.ObjectType = 16 AND (rp.ObjectId = 0 OR rp.ObjectId = u.DepartmentId) AND rp.UserId = " + DBManager.DbParamChar + "managerId"
                    , "LEFT JOIN " + DomainConfig.IQC + "Statistics" + DomainConfig.IQC + " s ON s.Id = a.StatisticId"
                    , "WHERE (a.UserId = " + DBManager.DbParamChar + "managerId OR a.RequestedBy = " + DBManager.DbParamChar + "managerId OR a.ThirdAddresseeId = " + DBManager.DbParamChar + "managerId OR a.ReplacementId = " + DBManager.DbParamChar + "managerId OR rr.Id IS NOT NULL)"
                    , "AND (a.Id = " + DBManager.DbParamChar + "id OR " + DBManager.DbParamChar + "id IS NULL)"
                    , "AND (u.Firstname LIKE " + DBManager.DbParamChar + "firstname OR u.Lastname LIKE " + DBManager.DbParamChar + "firstname OR u.Firstname LIKE " + DBManager.DbParamChar + "lastname OR u.Lastname LIKE " + DBManager.DbParamChar + "lastname)"
                    , "AND (up.Firstname LIKE " + DBManager.DbParamChar + "pFirstname OR up.Lastname LIKE " + DBManager.DbParamChar + "pFirstname OR up.Firstname LIKE " + DBManager.DbParamChar + "pLastname OR up.Lastname LIKE " + DBManager.DbParamChar + "pLastname OR (up.Firstname IS NULL AND " + DBManager.DbParamChar + "pFirstname = '%%') OR (up.Lastname IS NULL AND " + DBManager.DbParamChar + "pLastname = '%%'))"
                    , "AND (urpl.Firstname LIKE " + DBManager.DbParamChar + "rplfirstname OR urpl.Lastname LIKE " + DBManager.DbParamChar + "rplfirstname OR urpl.Firstname LIKE " + DBManager.DbParamChar + "rpllastname OR urpl.Lastname LIKE " + DBManager.DbParamChar + "rpllastname OR (urpl.Firstname IS NULL AND " + DBManager.DbParamChar + "rplfirstname = '%%') OR (urpl.Lastname IS NULL AND " + DBManager.DbParamChar + "rpllastname = '%%'))"
                    , "AND (a.DateRequested >= " + DBManager.DbParamChar + "dateRequestedFrom OR " + DBManager.DbParamChar + "dateRequestedFrom IS NULL)"
                    , "AND (a.DateRequested < " + DBManager.DbParamChar + "dateRequestedTo OR " + DBManager.DbParamChar + "dateRequestedTo IS NULL)"
                    , "AND (a.DateFrom >= " + DBManager.DbParamChar + "dateFrom OR a.DateTo >= " + DBManager.DbParamChar + "dateFrom OR " + DBManager.DbParamChar + "dateFrom IS NULL)"
                    , "AND (a.DateFrom < " + DBManager.DbParamChar + "dateTo OR a.DateTo < " + DBManager.DbParamChar + "dateTo OR " + DBManager.DbParamChar + "dateTo IS NULL)"
                    , "AND (s.Name LIKE " + DBManager.DbParamChar + "type OR (s.Name IS NULL AND " + DBManager.DbParamChar + "type = '%%') OR s.Description LIKE " + DBManager.DbParamChar + "type OR (s.Description IS NULL AND " + DBManager.DbParamChar + "type = '%%'))"
                    , "AND (a.PermitComment LIKE " + DBManager.DbParamChar + "par_comment OR (a.PermitComment IS NULL AND " + DBManager.DbParamChar + "par_comment = '%%'))"
                    , "AND (a.Notes LIKE " + DBManager.DbParamChar + "notes OR (a.Notes IS NULL AND " + DBManager.DbParamChar + "notes = '%%'))"
                    , "AND (a.Recipients LIKE " + DBManager.DbParamChar + "recipients OR (a.Recipients IS NULL AND " + DBManager.DbParamChar + "recipients = '%%'))"
                    , filterActions?.Count > 0 ? "AND a.Status IN (" + System.String.Join(", ", filterActions.Cast<int>()) + ")" : System.String.Empty
                    , "ORDER BY ur.Lastname, ur.Firstname, a.DateFrom, a.DateTo"
                    );

                // The assembled text is passed through DBManager.dbHelper.PrepareWhereClause
                // before it becomes the command text.
                cmd.CommandText = DBManager.dbHelper.PrepareWhereClause(sql);

                // managerId is bound once but used by name in many places in the CASE expressions,
                // joins and WHERE clause.
                cmd.AddParameter("managerId", DbType.Int32, managerId);
                // A null filterId makes ":id IS NULL" true, which switches off the Id filter.
                cmd.AddParameter("id", DbType.Int32, filterId);
                // Split(null) splits on whitespace. For a filter of two words A B, firstname gets
                // "%A%" and lastname "%B%"; a single word fills both; null or empty gives "%%".
                // Any of the four LIKE pairs matching is enough.
                cmd.AddParameter("firstname", DbType.String, "%" + ((filterUser ?? string.Empty).Split(null).FirstOrDefault() ?? string.Empty) + "%");
                cmd.AddParameter("lastname", DbType.String, "%" + ((filterUser ?? string.Empty).Split(null).LastOrDefault() ?? string.Empty) + "%");
                // For the processor and replacement filters, "%%" also lets rows through whose
                // joined user is missing (NULL names), through the "= '%%'" branches in the SQL.
                cmd.AddParameter("pFirstname", DbType.String, "%" + ((filterPUser ?? string.Empty).Split(null).FirstOrDefault() ?? string.Empty) + "%");
                cmd.AddParameter("pLastname", DbType.String, "%" + ((filterPUser ?? string.Empty).Split(null).LastOrDefault() ?? string.Empty) + "%");
                cmd.AddParameter("rplfirstname", DbType.String, "%" + ((filterReplacement ?? string.Empty).Split(null).FirstOrDefault() ?? string.Empty) + "%");
                cmd.AddParameter("rpllastname", DbType.String, "%" + ((filterReplacement ?? string.Empty).Split(null).LastOrDefault() ?? string.Empty) + "%");
                // dateLocked and dateCanceled feed only the flag CASE expressions, not the row
                // filtering.
                cmd.AddParameter("dateLocked", DBManager.DbDateType, dateLocked);
                cmd.AddParameter("dateCanceled", DBManager.DbDateType, dateCanceled);
                // A null date parameter turns off its filter through the "IS NULL" alternative in
                // the matching WHERE line.
                cmd.AddParameter("dateRequestedFrom", DBManager.DbDateType, dateRequestedFrom);
                cmd.AddParameter("dateRequestedTo", DBManager.DbDateType, dateRequestedTo);
                cmd.AddParameter("dateFrom", DBManager.DbDateType, dateFrom);
                cmd.AddParameter("dateTo", DBManager.DbDateType, dateTo);
                // The type filter matches either the statistic's Name or its Description;
                // announces with no statistic pass only when the filter is empty.
                cmd.AddParameter("type", DbType.String, "%" + (filterType ?? string.Empty) + "%");
                cmd.AddParameter("par_comment", DbType.String, "%" + (filterComment ?? string.Empty) + "%");
                cmd.AddParameter("notes", DbType.String, "%" + (filterNotes ?? string.Empty) + "%");
                cmd.AddParameter("recipients", DbType.String, "%" + (filterRecipients ?? string.Empty) + "%");
                // The reader lives inside the command's using block, so the return below disposes
                // both.
                using (var reader = cmd.ExecuteReader())
                {
                    var result = new List<LeaveAnnounce>();
                    // HasRows is checked on every pass as well as Read, so an empty result ends
                    // the loop at once.
                    while (reader.HasRows && reader.Read())
                    {
                        // Each column is read by its position in the SELECT, with NULL mapped to
                        // 0, an empty string or default(DateTime).
                        int id = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                        int userId = reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                        string firstname = reader.IsDBNull(2) ? string.Empty : reader.GetString(2);
                        string lastname = reader.IsDBNull(3) ? string.Empty : reader.GetString(3);
                        DateTime rowDateFrom = reader.IsDBNull(4) ? default(DateTime) : reader.GetDateTime(4);
                        DateTime rowDateTo = reader.IsDBNull(5) ? default(DateTime) : reader.GetDateTime(5);
                        int statisticId = reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
                        string permitComment = reader.IsDBNull(7) ? string.Empty : reader.GetString(7);
                        string notes = reader.IsDBNull(8) ? string.Empty : reader.GetString(8);
                        // A NULL status is cast from 0, so it becomes whatever AnnounceStatus
                        // value has the number 0.
                        AnnounceStatus status = (AnnounceStatus)(reader.IsDBNull(9) ? 0 : reader.GetInt32(9));
                        DateTime rowDateRequested = reader.IsDBNull(10) ? default(DateTime) : reader.GetDateTime(10);
                        int requestedBy = reader.IsDBNull(11) ? 0 : reader.GetInt32(11);
                        string rFirstname = reader.IsDBNull(12) ? string.Empty : reader.GetString(12);
                        string rLastname = reader.IsDBNull(13) ? string.Empty : reader.GetString(13);
                        DateTime dateProcesed = reader.IsDBNull(14) ? default(DateTime) : reader.GetDateTime(14);
                        int processedBy = reader.IsDBNull(15) ? 0 : reader.GetInt32(15);
                        string pFirstname = reader.IsDBNull(16) ? string.Empty : reader.GetString(16);
                        string pLastname = reader.IsDBNull(17) ? string.Empty : reader.GetString(17);
                        string recipients = reader.IsDBNull(18) ? string.Empty : reader.GetString(18);
                        int replacementId = reader.IsDBNull(19) ? 0 : reader.GetInt32(19);
                        string replacementFirstname = reader.IsDBNull(20) ? string.Empty : reader.GetString(20);
                        string replacementLastname = reader.IsDBNull(21) ? string.Empty : reader.GetString(21);
                        int middleAddresseeId = reader.IsDBNull(22) ? 0 : reader.GetInt32(22);
                        // Convert.ToBoolean on GetValue accepts both bit and integer columns,
                        // which matters because the CASE results can be integers or the
                        // ProcessOwnAbsences value.
                        bool ignoreInTA = reader.IsDBNull(23) ? false : Convert.ToBoolean(reader.GetValue(23));
                        bool canApprove = reader.IsDBNull(24) ? false : Convert.ToBoolean(reader.GetValue(24));
                        bool canReject = reader.IsDBNull(25) ? false : Convert.ToBoolean(reader.GetValue(25));
                        bool canCancel = reader.IsDBNull(26) ? false : Convert.ToBoolean(reader.GetValue(26));

                        // LeaveDays takes the filter argument, not a per-row value, so every row
                        // carries the same number.
                        result.Add(new LeaveAnnounce
                        {
                            Id = id,
                            UserId = userId,
                            LeaveDays = leaveDays,
                            Firstname = firstname,
                            Lastname = lastname,
                            DateFrom = rowDateFrom,
                            DateTo = rowDateTo,
                            StatisticId = statisticId,
                            PermitComment = permitComment,
                            Notes = notes,
                            Status = status,
                            DateRequested = rowDateRequested,
                            RequestedBy = requestedBy,
                            RFirstname = rFirstname,
                            RLastname = rLastname,
                            DateProcesed = dateProcesed,
                            ProcessedBy = processedBy,
                            PFirstname = pFirstname,
                            PLastname = pLastname,
                            Recipients = recipients,
                            ReplacementId = replacementId,
                            ReplacementFirstname = replacementFirstname,
                            ReplacementLastname = replacementLastname,
                            MiddleAddresseeId = middleAddresseeId,
                            IgnoreInTA = ignoreInTA,
                            CanApprove = canApprove,
                            CanReject = canReject,
                            CanCancel = canCancel
                        });
                    }
                    // Rows keep the SQL order: requester last name, requester first name, then
                    // DateFrom and DateTo.
                    return result;
                }
            }
        }

        /// <summary>
        /// pobiera wniosek wskazany identyfikatorem 
        /// </summary>
        /// <param name="id">id wniosku</param>
        /// <returns>obiekt reprezentujący wskazany wniosek lub null</returns>
        public static LeaveAnnounce Select(int id)
        {
            // The lookup goes through FentevoObjectCollection<LeaveAnnounce> instead of the SQL
            // queries above, so none of the name or flag enrichment is applied.
            return FentevoObjectCollection<LeaveAnnounce>.GetIfSet(id);
        }

        /// <summary>
        /// dodaje wniosek do bazy
        /// </summary>
        /// <returns>id dodanego do bazy wniosku</returns>
        public static int Insert(LeaveAnnounce leaveAnnounce)
        {
            // Insert and Update make the same Save call; whether a row is added or changed is
            // decided inside Save, not by which of the two is called.
            return FentevoObjectCollection<LeaveAnnounce>.Save(leaveAnnounce);
        }

        /// <summary>
        /// aktualizuje wpis wniosku w bazie
        /// </summary>
        public static int Update(LeaveAnnounce leaveAnnounce)
        {
            // Returns Save's result unchanged, the same value Insert returns.
            return FentevoObjectCollection<LeaveAnnounce>.Save(leaveAnnounce);
        }
    }
}
