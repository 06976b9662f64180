/*
 * Adds two static user operations to the repository. The first reads, for chosen places and
 * departments over a date range, each schedulable time-attendance user with a carried-over
 * balance, a work fund, an effective revision date and an access flag. It does this by building
 * one SQL query, with the id lists inlined and the dates bound as parameters, and mapping each row
 * to a WorkScheduleUserInfo. The second removes a user and then clears every record that points to
 * them, finishing with a hardware change marker.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Application.Repositories
{
    public partial class UsersRepository
    {
        /// <summary>
        /// Returns the rows in SQL order (user id first); a user appears once per distinct
        /// effective RevisionDate found among the access revisions in the range, so one id can
        /// yield several entries.
        /// </summary>
        public static List<WorkScheduleUserInfo> GetWorkScheduleUserInfos(List<int> placeIds, List<int> departmentIds, DateTime dateFrom, DateTime dateTo)
        {
            // Both lists are joined straight into IN (...) clauses, so an empty list would produce
            // invalid SQL; returning an empty result avoids running the query at all.
            if (placeIds.Count == 0)
                return new List<WorkScheduleUserInfo>();
            if (departmentIds.Count == 0)
                return new List<WorkScheduleUserInfo>();
            using var cmd = DBManager.dbHelper.CreateCommand();

            // The transfer day is the day before ttCalcDate, and dateTransfer combines it with
            // dateFrom through MinOrDefault; the query reads that day's saldo as the opening
            // balance.
            var ttCalcDate = DateTimeUtils.MaxOrDefault(TASettings.LastNewDay, TASettings.LastNightWorkNewDay).Date;
            var transferDate = ttCalcDate.AddDays(-1);
            var dateTransfer = DateTimeUtils.MinOrDefault(dateFrom, transferDate);

            // Inner query: for each user it takes every access revision from the latest one at or
            // before dateFrom up to dateTo, plus revisions of the user's place-type access groups
            // in the same window. HasAccess is 0 when a matching access has DisableAccess set, 1
            // when it points to a time-attendance place with a shift timetable, else NULL; MIN
            // lets a disable win inside a row group, while the outer MAX grants access if any
            // group grants it. Transfer is the saldo on dateTransfer, and when dateTransfer equals
            // dateFrom that day's obligation minus its total is added: saldo 30, obligation 480,
            // total 450 gives 60. Fund sums obligations from dateFrom to dateTo. The comparative
            // columns replace both values when any linked timetable has ComparativeTimetableId
            // above 0. Only TA and WS worktime records count.
            cmd.CommandText = string.Join("\n", new[]
            {
                "SELECT",
                "    u.Id,",
                "    u.Lastname,",
                "    u.Firstname,",
                "    u.DepartmentName,",
                "    u.Transfer,",
                "    u.Fund,",
                "    u.RevisionDate,",
                "    COALESCE(MAX(u.HasAccess), 0) AS HasAccess",
                "FROM (",
                "    SELECT",
                "        u.Id,",
                "        u.Lastname,",
                "        u.Firstname,",
                "        d.FullName AS DepartmentName,",
                "        CASE WHEN w.ComparativeTimetableId > 0 THEN w.ComparativeSaldoOnDay ELSE w.SaldoOnDay END AS Transfer,",
                "        CASE WHEN w.ComparativeTimetableId > 0 THEN w.ComparativeWorkObligation ELSE w.WorkObligation END AS Fund,",
                "        CASE",
                "            WHEN arg.RevisionDate >= u.TAStartDate AND arg.RevisionDate >= aru.RevisionDate THEN arg.RevisionDate",
                "            WHEN aru.RevisionDate >= u.TAStartDate THEN aru.RevisionDate",
                "            ELSE u.TAStartDate",
                "        END AS RevisionDate,",
                "        MIN(CASE WHEN a.DisableAccess = 1 THEN 0 WHEN p.Id IS NOT NULL AND t.Id IS NOT NULL THEN 1 END) AS HasAccess",
                "    FROM Users u",
                "    JOIN AccessRevisions aru",
                "        ON aru.UserId = u.Id",
                $"        AND aru.RevisionDate <= {DBManager.DbParamChar}dateTo",
                "    JOIN (",
                "        SELECT",
                "            UserId,",
                "            MAX(RevisionDate) AS RevisionDate",
                "        FROM AccessRevisions",
                "        WHERE UserId > 0",
                $"        AND RevisionDate <= {DBManager.DbParamChar}dateFrom",
                "        GROUP BY",
                "            UserId",
                "    ) arul",
                "        ON arul.UserId = aru.UserId",
                $"        AND aru.RevisionDate BETWEEN arul.RevisionDate AND {DBManager.DbParamChar}dateTo",
                "    LEFT JOIN UserAccessGroup uag",
                "        ON uag.AccessRevisionId = aru.Id",
                "        AND uag.Deleted = 0",
                "    LEFT JOIN AccessesCollections g",
                "        ON g.Id = uag.aid",
                $"        AND g.Type = {(int)AccessCollectionType.Places}",
                "        AND g.Deleted = 0",
                "    LEFT JOIN AccessRevisions arg",
                "        ON arg.GroupId = g.Id",
                $"        AND arg.RevisionDate <= {DBManager.DbParamChar}dateTo",
                "    LEFT JOIN (",
                "        SELECT",
                "            GroupId,",
                "            MAX(RevisionDate) AS RevisionDate",
                "        FROM AccessRevisions",
                "        WHERE GroupId > 0",
                $"        AND RevisionDate <= {DBManager.DbParamChar}dateFrom",
                "        GROUP BY",
                "            GroupId",
                "    ) argl",
                "        ON argl.GroupId = arg.GroupId",
                $"        AND arg.RevisionDate BETWEEN argl.RevisionDate AND {DBManager.DbParamChar}dateTo",
                "    LEFT JOIN Accesses a",
                "        ON (a.AccessRevisionId = aru.Id OR (a.AccessRevisionId = arg.Id AND argl.GroupId IS NOT NULL))",
                $"        AND a.Place IN ({string.Join(", ", placeIds)})",
                "        AND a.Deleted = 0",
                "    LEFT JOIN Places p",
                "        ON p.Id = a.Place",
                "        AND p.isTimeAttendance = 1",
                "        AND p.Deleted = 0",
                "    LEFT JOIN Timetables t",
                "        ON t.Id = a.Timetable",
                $"        AND t.Type IN ({(int)Fentevo.Domain.Timetable.TimetableType.Shifts}, {(int)Fentevo.Domain.Timetable.TimetableType.DayAndNightShifts})",
                "        AND t.Deleted = 0",
                "    LEFT JOIN Departments d",
                "        ON d.Id = u.DepartmentId",
                "        AND d.Deleted = 0",
                "    LEFT JOIN (",
                "        SELECT",
                "            w.UserId,",
                "            MAX(t.ComparativeTimetableId) AS ComparativeTimetableId,",
                $"            SUM(CASE w.startDay WHEN {DBManager.DbParamChar}dateTransfer THEN w.SaldoOnDay + CASE w.startDay WHEN {DBManager.DbParamChar}dateFrom THEN w.WorkObligation - w.DayTotal ELSE 0 END ELSE 0 END) AS SaldoOnDay,",
                $"            SUM(CASE w.startDay WHEN {DBManager.DbParamChar}dateTransfer THEN w.ComparativeSaldoOnDay + CASE w.startDay WHEN {DBManager.DbParamChar}dateFrom THEN w.ComparativeWorkObligation - w.DayTotal ELSE 0 END ELSE 0 END) AS ComparativeSaldoOnDay,",
                $"            SUM(CASE WHEN w.startDay BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo THEN w.WorkObligation ELSE 0 END) AS WorkObligation,",
                $"            SUM(CASE WHEN w.startDay BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo THEN w.ComparativeWorkObligation ELSE 0 END) AS ComparativeWorkObligation",
                "        FROM Worktimes w",
                "        LEFT JOIN Timetables t",
                "            ON t.Id = w.TimetableId",
                "            AND t.Deleted = 0",
                $"        WHERE (w.startDay = {DBManager.DbParamChar}dateTransfer OR w.startDay BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo)",
                $"        AND w.master IN ({(int)WorktimesRecordType.TA}, {(int)WorktimesRecordType.WS})",
                "        GROUP BY",
                "            w.UserId",
                "    ) w",
                "        ON w.UserId = u.Id",
                $"    WHERE u.DepartmentId IN ({string.Join(", ", departmentIds)})",
                "    AND u.IsWorkSchedulable = 1",
                "    AND u.IsTimeAttendance = 1",
                "    AND u.Deleted = 0",
                "    GROUP BY",
                "        u.Id,",
                "        u.Lastname,",
                "        u.Firstname,",
                "        u.TAStartDate,",
                "        d.FullName,",
                "        w.ComparativeTimetableId,",
                "        w.SaldoOnDay,",
                "        w.ComparativeSaldoOnDay,",
                "        w.WorkObligation,",
                "        w.ComparativeWorkObligation,",
                "        aru.RevisionDate,",
                "        arg.RevisionDate,",
                "        p.Id,",
                "        t.Id",
                ") u",
                "GROUP BY",
                "    u.Id,",
                "    u.Lastname,",
                "    u.Firstname,",
                "    u.DepartmentName,",
                "    u.Transfer,",
                "    u.Fund,",
                "    u.RevisionDate",
                "ORDER BY",
                "    u.Id,",
                "    u.Lastname,",
                "    u.Firstname,",
                "    u.DepartmentName,",
                "    u.Transfer,",
                "    u.Fund,",
                "    u.RevisionDate",
            });
            // Every date is truncated to midnight, because the query compares startDay with these
            // values using equality and BETWEEN; a time part would make the dateTransfer and
            // dateFrom matches fail.
            cmd.AddParameter("dateFrom", DBManager.DbDateType, dateFrom.Date);
            cmd.AddParameter("dateTo", DBManager.DbDateType, dateTo.Date);
            cmd.AddParameter("dateTransfer", DBManager.DbDateType, dateTransfer.Date);

            var userInfos = new List<WorkScheduleUserInfo>();
            using (var reader = cmd.ExecuteReader())
            {
                // Each row becomes one entry; nothing is merged, so repeated user ids from
                // different revision dates stay separate.
                while (reader.HasRows && reader.Read())
                {
                    // Users without Worktimes rows in the range get NULL Transfer and Fund, read
                    // here as 0; a NULL RevisionDate becomes DateTime.MinValue. HasAccess goes
                    // through Convert.ToBoolean because the column arrives as a provider-specific
                    // numeric value.
                    var userInfo = new WorkScheduleUserInfo
                    {
                        Id = reader.GetInt32(0),
                        Lastname = reader.IsDBNull(1) ? null : reader.GetString(1),
                        Firstname = reader.IsDBNull(2) ? null : reader.GetString(2),
                        DepartmentName = reader.IsDBNull(3) ? null : reader.GetString(3),
                        Transfer = reader.IsDBNull(4) ? 0 : reader.GetInt32(4),
                        Fund = reader.IsDBNull(5) ? 0 : reader.GetInt32(5),
                        RevisionDate = reader.IsDBNull(6) ? DateTime.MinValue : reader.GetDateTime(6),
                        HasAccess = !reader.IsDBNull(7) && Convert.ToBoolean(reader.GetValue(7)),
                    };

                    userInfos.Add(userInfo);
                }
            }
            return userInfos;
        }

        /// <summary>
        /// Deletes the user and then the data that refers to them: rights, department head and
        /// deputy links, shifts and finger templates. The steps run in sequence, with no
        /// transaction shown, so a failure partway leaves the earlier steps done.
        /// </summary>
        public static void Delete(int userId)
        {
            var user = FentevoObjectCollection<User>.Get(userId);
            FentevoObjectCollection<User>.Delete(user);

            // Collects every UserRight whose UserId matches and deletes them together.
            var userRights = FentevoObjectCollection<UserRight>.GetByPropertyIfSet("UserId", userId);
            FentevoObjectCollection<UserRight>.Delete(userRights);

            // Loads every department to find links to the user, since one user can be both head
            // and deputy of the same department or of several.
            var departments = FentevoObjectCollection<Department>.GetAll();
            foreach (var department in departments)
            {
                var changed = false;
                // A cleared link is set to 0, not null; the changed flag makes sure each
                // department is saved at most once, and only when one of its links changed.
                if (department.DepartmentHeadDeputyId == userId)
                {
                    department.DepartmentHeadDeputyId = 0;
                    changed = true;
                }
                if (department.DepartmentHeadId == userId)
                {
                    department.DepartmentHeadId = 0;
                    changed = true;
                }
                if (changed) FentevoObjectCollection<Department>.Save(department);
            }

            // Shifts and finger templates are removed through their own repositories, keyed by the
            // same user id.
            ShiftsRepository.DeleteShiftsByUserId(userId);
            FingerTemplatesRepository.DeleteByUserId(userId);

            // Runs last, after all deletions, so the change marker for hardware reflects the
            // finished removal.
            Managers.CodeksConfigManager.UpdateLastDbChangeForHardware();
        }
    }
}
