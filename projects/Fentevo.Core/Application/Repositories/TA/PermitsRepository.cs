/*
 * Permits are stored and read through PermitMap and filtered for time attendance, for a user's own
 * list and for a manager's processing list. The attendance queries send every overload to one
 * GetPermits that builds a parameterised WHERE clause. The two lists set CanApprove, CanReject and
 * CanCancel by the same rules. Those rules rest on the day after TASettings.EditingLockMonth and
 * on today plus PermitsDaysInAdvanceToCancel. The manager list runs hand-written SQL and reads its
 * columns by position, so its SELECT order and its reader code must change together.
 * FillPermitUserTAData takes key codes from today's timetables instead of the permit table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.Rest.Services.AddonModules.Permits;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// Permits: a user's announced leave of the workplace for a time (with the keypad code it is
    /// taken with), requested, approved or rejected like the other announcements. An approved permit
    /// (also while its cancellation waits or after it was refused) counts for time attendance.
    /// </summary>
    public class PermitsRepository
    {
        /// <summary>The statuses of permits that hold.</summary>
        private static readonly AnnounceStatus[] validStatuses = { AnnounceStatus.Approved, AnnounceStatus.Pending_Cancellation, AnnounceStatus.Rejected_Cancellation };

        /// <summary>
        /// The SQL gets the name with the database's parameter character, while DbMapParameter.Name
        /// stays without it.
        /// </summary>
        private static string P(string name) => DBManager.DbParamChar + name;

        /// <summary>
        /// The table name comes from DBManager's registry of mapped types, so raw SQL uses the same
        /// table as PermitMap.
        /// </summary>
        private static string Table(Type type) => DBManager.Tables[type].GetTableName();

        public static Permit Select(int id) => PermitMap.Select(id);

        public static int Insert(Permit permit) => PermitMap.Insert(permit);

        public static int Update(Permit permit) => PermitMap.Update(permit);

        /// <summary>The user's holding permits (ignored ones too) that touch the days, for time attendance.</summary>
        public static List<PermitInfo> GetPermitInfos(int userId, DateTime dateFrom, DateTime dateTo)
        {
            // This is a single user without pending permits; ignored and used permits are kept
            // through the defaults.
            return GetPermitInfos(new List<int> { userId }, dateFrom, dateTo, false);
        }

        public static List<PermitInfo> GetPermitInfos(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored = true)
        {
            return GetPermits(userIds, dateFrom, dateTo, includePending, includeIgnored).Select(p => new PermitInfo(p)).ToList();
        }

        /// <summary>The user's holding permits that touch the days and are not ignored in time attendance; used ones only with <paramref name="includeUsed"/>.</summary>
        public static List<Permit> GetPermits(int userId, DateTime dateFrom, DateTime dateTo, bool includeUsed)
        {
            // This passes no pending and no ignored permits, and keeps used ones only when
            // includeUsed is set.
            return GetPermits(new List<int> { userId }, dateFrom, dateTo, false, false, includeUsed);
        }

        /// <summary>
        /// The users' holding (and, with <paramref name="includePending"/>, pending) permits that touch
        /// the days from <paramref name="dateFrom"/> to <paramref name="dateTo"/>, by time.
        /// </summary>
        public static List<Permit> GetPermits(List<int> userIds, DateTime dateFrom, DateTime dateTo, bool includePending, bool includeIgnored = true, bool includeUsed = true)
        {
            // No users or a reversed range returns an empty list without a query. Equal dates
            // still query that one whole day.
            if (userIds == null || userIds.Count == 0 || dateFrom > dateTo)
                return new List<Permit>();

            // ToList copies the array, so adding Pending never changes the shared validStatuses.
            var statuses = validStatuses.ToList();
            if (includePending)
                statuses.Add(AnnounceStatus.Pending);

            // User ids and statuses are integers put straight into the text, with duplicate ids
            // removed. A permit is kept when it starts before the end of dateTo's day and ends
            // after the start of dateFrom's day. Options that are switched off add only an empty
            // line.
            string query = string.Join("\n",
                "WHERE UserId IN (" + string.Join(", ", userIds.Distinct()) + ")",
                "AND fromTime < " + P("dateTo"),
                "AND toTime > " + P("dateFrom"),
                "AND Status IN (" + string.Join(", ", statuses.Cast<int>()) + ")",
                includeIgnored ? string.Empty : "AND IgnoreInTA <> 1",
                includeUsed ? string.Empty : "AND Used <> 1",
                "ORDER BY fromTime, toTime, Id");
            // The bounds are whole days. For example, dateFrom 3 May 10:00 and dateTo 5 May give
            // the range 3 May 00:00 to 6 May 00:00. A permit from 5 May 23:00 to 6 May 01:00 is
            // kept, but one ending exactly at 3 May 00:00 is not.
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom.Date },
                new DbMapParameter { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo.Date.AddDays(1) },
            };
            return PermitMap.SelectAllWhere(query, parameters);
        }

        /// <summary>
        /// The user's own permits of the last month (cancelled ones left out), newest first, with the
        /// names and what the user may still do with each.
        /// </summary>
        public static List<Permit> GetUsersPermits(User user)
        {
            DateTime today = DateTime.Today;
            // This is the first day after the locked editing month; a permit must start on or
            // after it to be approved, or to be cancelled once approved.
            DateTime firstLockDate = TASettings.EditingLockMonth.Date.AddDays(1);
            // For example, with 2 days in advance and today being 10 May, only permits starting on
            // 12 May or later can be cancelled.
            DateTime firstAllowedDateToCancel = today.AddDays(TASettings.PermitsDaysInAdvanceToCancel);

            // Only permits starting from one month before today are listed. Cancelled ones are
            // left out by their status number.
            string query = string.Join("\n",
                "WHERE UserId = " + P("userId"),
                "AND fromTime >= " + P("fromTime"),
                "AND Status <> " + (int)AnnounceStatus.Canceled,
                "ORDER BY fromTime DESC, toTime DESC, Id DESC");
            var parameters = new List<DbMapParameter>
            {
                new DbMapParameter { Name = "userId", ParamType = DbType.Int32, Value = user.Id },
                new DbMapParameter { Name = "fromTime", ParamType = DBManager.DbDateType, Value = today.AddMonths(-1) },
            };

            var result = PermitMap.SelectAllWhere(query, parameters);
            foreach (var p in result)
            {
                p.Firstname = user.Firstname;
                p.Lastname = user.Lastname;
                // The names of the requester and processor are loaded with one user lookup each
                // per permit; an id of 0 leaves the names null.
                var requested = p.RequestedBy > 0 ? UsersRepository.GetUser(p.RequestedBy) : null;
                p.RFirstname = requested?.Firstname;
                p.RLastname = requested?.Lastname;
                var processed = p.ProcessedBy > 0 ? UsersRepository.GetUser(p.ProcessedBy) : null;
                p.PFirstname = processed?.Firstname;
                p.PLastname = processed?.Lastname;

                // The user may cancel a permit that is their own or one they requested, and only
                // if it starts on or after the cancel date.
                bool ownCancel = (p.UserId == user.Id || p.RequestedBy == user.Id) && p.fromTime.Date >= firstAllowedDateToCancel.Date;
                // Permits with other statuses keep the action flags as the map returned them.
                switch (p.Status)
                {
                    case AnnounceStatus.Pending:
                        // Approving needs the ProcessOwnPermits right and a start outside the
                        // locked period. Rejecting needs only the right.
                        p.CanApprove = user.ProcessOwnPermits && p.fromTime.Date >= firstLockDate;
                        p.CanReject = user.ProcessOwnPermits;
                        p.CanCancel = ownCancel;
                        break;
                    case AnnounceStatus.Approved:
                        // Cancelling an approved permit also needs the setting that allows it and
                        // a start outside the locked period.
                        p.CanCancel = TASettings.PermitsCancelApprovedRequests && ownCancel && p.fromTime.Date >= firstLockDate;
                        break;
                }
            }
            return result;
        }

        /// <summary>
        /// The permits a manager sees in the processing list: the manager's own, those the manager
        /// requested or is the third addressee of, and those of the departments the manager receives
        /// or processes permits of. A null filter or an empty text filter lets everything through;
        /// the time filters are minutes of the day the permit starts and ends within.
        /// </summary>
        public static List<Permit> GetPendingPermits(int managerId, int? filterId, string filterUser, DateTime? filterDateRequestedFrom, DateTime? filterDateRequestedTo,
            DateTime? filterDateFrom, DateTime? filterDateTo, int? filterTimeFrom, int? filterTimeTo, string filterType, string filterComment, string filterNotes,
            string filterPUser, string filterRecipients, List<AnnounceStatus> filterActions)
        {
            DateTime dateLocked = TASettings.EditingLockMonth.Date.AddDays(1);
            DateTime dateCanceled = DateTime.Today.AddDays(TASettings.PermitsDaysInAdvanceToCancel);
            // An inclusive filter day becomes an exclusive end at the next midnight, so 5 May
            // 14:00 becomes 6 May 00:00. Dates near DateTime.MaxValue are left as they are so that
            // AddDays cannot overflow.
            DateTime? dateTo = filterDateTo.HasValue && filterDateTo < DateTime.MaxValue.AddDays(-1) ? filterDateTo.Value.Date.AddDays(1) : filterDateTo;
            DateTime? dateRequestedTo = filterDateRequestedTo.HasValue && filterDateRequestedTo < DateTime.MaxValue.AddDays(-1) ? filterDateRequestedTo.Value.Date.AddDays(1) : filterDateRequestedTo;
            var canCancelStatuses = new List<AnnounceStatus> { AnnounceStatus.Pending };
            if (TASettings.PermitsCancelApprovedRequests)
                canCancelStatuses.Add(AnnounceStatus.Approved);

            // DISTINCT is needed because both rights joins can match several rows, such as an
            // all-departments right with ObjectId 0 plus a department right. CanProcess is the
            // user's ProcessOwnPermits for the manager's own permits, and 1 for a third addressee
            // or a holder of a process right. A receive right only makes the permit visible. An
            // empty text filter becomes '%%', and comparing the parameter to '%%' lets NULL
            // columns through only in that case.
            string sql = string.Join("\n",
                "SELECT DISTINCT p.Id, p.UserId, u.Firstname, u.Lastname, p.fromTime, p.toTime, p.location, p.Used, p.PermitComment, p.Status,",
                "    p.ProcessedBy, up.Firstname AS PFirstname, up.Lastname AS PLastname, p.DateRequested, p.DateProcesed, p.Reason, p.Notes, p.KeyCode,",
                "    p.ThirdAddresseeId, p.RequestedBy, ur.Firstname AS RFirstname, ur.Lastname AS RLastname, p.Recipients, p.IgnoreInTA,",
                "    CASE WHEN p.UserId = " + P("managerId") + " THEN u.ProcessOwnPermits WHEN p.ThirdAddresseeId = " + P("managerId") + " OR rp.Id IS NOT NULL THEN 1 ELSE 0 END AS CanProcess",
                "FROM " + Table(typeof(Permit)) + " p",
                "JOIN Users u ON u.Deleted = 0 AND u.Id = p.UserId",
                "LEFT JOIN Users ur ON ur.Id = p.RequestedBy",
                "LEFT JOIN Users up ON up.Id = p.ProcessedBy",
                "LEFT JOIN UserRights rr ON rr.Deleted = 0 AND rr.ObjectType = " + (int)AdminRight.ObjectTypeEnum.PermitReceive + " AND (rr.ObjectId = 0 OR rr.ObjectId = u.DepartmentId) AND rr.UserId = " + P("managerId"),
                "LEFT JOIN UserRights rp ON rp.Deleted = 0 AND rp.ObjectType = " + (int)AdminRight.ObjectTypeEnum.PermitProcess + " AND (rp.ObjectId = 0 OR rp.ObjectId = u.DepartmentId) AND rp.UserId = " + P("managerId"),
                "LEFT JOIN " + Table(typeof(KeypadButton)) + " b ON b.KeyCode = p.KeyCode",
                "WHERE (p.UserId = " + P("managerId") + " OR p.RequestedBy = " + P("managerId") + " OR p.ThirdAddresseeId = " + P("managerId") + " OR rr.Id IS NOT NULL OR rp.Id IS NOT NULL)",
                "AND (p.Id = " + P("id") + " OR " + P("id") + " IS NULL)",
                "AND (u.Firstname LIKE " + P("firstname") + " OR u.Lastname LIKE " + P("firstname") + " OR u.Firstname LIKE " + P("lastname") + " OR u.Lastname LIKE " + P("lastname") + ")",
                "AND (up.Firstname LIKE " + P("pFirstname") + " OR up.Lastname LIKE " + P("pFirstname") + " OR up.Firstname LIKE " + P("pLastname") + " OR up.Lastname LIKE " + P("pLastname")
                    + " OR (up.Id IS NULL AND " + P("pFirstname") + " = '%%'))",
                "AND (p.DateRequested >= " + P("dateRequestedFrom") + " OR " + P("dateRequestedFrom") + " IS NULL)",
                "AND (p.DateRequested < " + P("dateRequestedTo") + " OR " + P("dateRequestedTo") + " IS NULL)",
                "AND (p.toTime >= " + P("dateFrom") + " OR " + P("dateFrom") + " IS NULL)",
                "AND (p.fromTime < " + P("dateTo") + " OR " + P("dateTo") + " IS NULL)",
                "AND (b.ButtonText LIKE " + P("type") + " OR (b.ButtonText IS NULL AND " + P("type") + " = '%%'))",
                "AND (p.PermitComment LIKE " + P("comment") + " OR (p.PermitComment IS NULL AND " + P("comment") + " = '%%'))",
                "AND (p.Notes LIKE " + P("notes") + " OR (p.Notes IS NULL AND " + P("notes") + " = '%%'))",
                "AND (p.Recipients LIKE " + P("recipients") + " OR (p.Recipients IS NULL AND " + P("recipients") + " = '%%'))",
                filterActions?.Count > 0 ? "AND p.Status IN (" + string.Join(", ", filterActions.Cast<int>()) + ")" : string.Empty,
                "ORDER BY p.fromTime, p.toTime, p.Id");

            var result = new List<Permit>();
            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = DBManager.dbHelper.PrepareWhereClause(sql);
                cmd.AddParameter("managerId", DbType.Int32, managerId);
                // A null filterId makes the "IS NULL" branch true, so every id passes.
                cmd.AddParameter("id", DbType.Int32, filterId);
                // With no arguments Split breaks on whitespace. For example, "Anna Berg" matches
                // either word against both names, one word serves as both patterns, and an empty
                // filter gives the single empty word and so '%%'.
                cmd.AddParameter("firstname", DbType.String, "%" + (filterUser ?? string.Empty).Split().FirstOrDefault() + "%");
                cmd.AddParameter("lastname", DbType.String, "%" + (filterUser ?? string.Empty).Split().LastOrDefault() + "%");
                cmd.AddParameter("pFirstname", DbType.String, "%" + (filterPUser ?? string.Empty).Split().FirstOrDefault() + "%");
                cmd.AddParameter("pLastname", DbType.String, "%" + (filterPUser ?? string.Empty).Split().LastOrDefault() + "%");
                cmd.AddParameter("dateRequestedFrom", DBManager.DbDateType, filterDateRequestedFrom?.Date);
                cmd.AddParameter("dateRequestedTo", DBManager.DbDateType, dateRequestedTo);
                cmd.AddParameter("dateFrom", DBManager.DbDateType, filterDateFrom?.Date);
                cmd.AddParameter("dateTo", DBManager.DbDateType, dateTo);
                cmd.AddParameter("type", DbType.String, "%" + (filterType ?? string.Empty) + "%");
                cmd.AddParameter("comment", DbType.String, "%" + (filterComment ?? string.Empty) + "%");
                cmd.AddParameter("notes", DbType.String, "%" + (filterNotes ?? string.Empty) + "%");
                cmd.AddParameter("recipients", DbType.String, "%" + (filterRecipients ?? string.Empty) + "%");
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.HasRows && reader.Read())
                    {
                        // These helpers turn database NULLs into an empty string, 0,
                        // default(DateTime) or false. The indexes follow the SELECT column order.
                        string Text(int i) => reader.IsDBNull(i) ? string.Empty : reader.GetString(i);
                        int Int(int i) => reader.IsDBNull(i) ? 0 : Convert.ToInt32(reader.GetValue(i));
                        DateTime Date(int i) => reader.IsDBNull(i) ? default : reader.GetDateTime(i);
                        bool Bool(int i) => !reader.IsDBNull(i) && Convert.ToBoolean(reader.GetValue(i));
                        var permit = new Permit
                        {
                            Id = Int(0), UserId = Int(1), Firstname = Text(2), Lastname = Text(3), fromTime = Date(4), toTime = Date(5), location = Int(6), Used = Bool(7),
                            PermitComment = Text(8), Status = (AnnounceStatus)Int(9), ProcessedBy = Int(10), PFirstname = Text(11), PLastname = Text(12),
                            DateRequested = Date(13), DateProcesed = Date(14), Reason = (ExitReasonType)Int(15), Notes = Text(16), KeyCode = Int(17),
                            ThirdAddresseeId = Int(18), RequestedBy = Int(19), RFirstname = Text(20), RLastname = Text(21), Recipients = Text(22), IgnoreInTA = Bool(23),
                        };
                        // Column 24 is the computed CanProcess, and it counts only for permits
                        // still pending.
                        bool canProcess = Bool(24) && permit.Status == AnnounceStatus.Pending;
                        permit.CanReject = canProcess;
                        permit.CanApprove = canProcess && permit.fromTime >= dateLocked;
                        // The manager may cancel only their own permits or ones they requested, in
                        // a cancellable status and starting on or after the cancel date; approved
                        // permits must also start after the locked period.
                        permit.CanCancel = (permit.UserId == managerId || permit.RequestedBy == managerId)
                            && canCancelStatuses.Contains(permit.Status) && permit.fromTime >= dateCanceled
                            && (permit.Status != AnnounceStatus.Approved || permit.fromTime >= dateLocked);
                        result.Add(permit);
                    }
                }
            }

            // The time filters are applied in memory as minutes after midnight. For example, 480
            // keeps permits starting at 08:00 or later, and 960 keeps those ending at 16:00 or
            // earlier.
            return result.Where(p => (!filterTimeFrom.HasValue || p.fromTime.TimeOfDay.TotalMinutes >= filterTimeFrom.Value)
                                  && (!filterTimeTo.HasValue || p.toTime.TimeOfDay.TotalMinutes <= filterTimeTo.Value)).ToList();
        }

        /// <summary>The codes the user may take a permit with: the buttons of the permit intervals of the user's timetables today.</summary>
        public static PermitUser FillPermitUserTAData(PermitUser permitUser)
        {
            // Timetables are read for the current moment, and null timetables or missing interval
            // lists are skipped.
            foreach (Timetable timetable in TimetablesRepository.GetTimetablesForUser(permitUser.UserId, DateTime.Now))
            {
                if (timetable?.Intervals != null)
                    permitUser.KeyCodes.AddRange(timetable.Intervals.Where(i => i.Permit).Select(i => i.Button));
            }
            // Distinct removes codes repeated across timetables or already present in the list.
            // The same PermitUser object is returned.
            permitUser.KeyCodes = permitUser.KeyCodes.Distinct().ToList();
            return permitUser;
        }
    }
}
