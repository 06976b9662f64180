/*
 * Reads and writes shifts, their dated schedules and the users assigned to each schedule.
 * Single-table work goes through ShiftMap, ShiftScheduleMap and ShiftScheduleUserMap; joins and
 * bulk copies build SQL and run it as commands from DBManager.dbHelper. A shift whose ForUserId is
 * 0 is shared by all users, and any other shift belongs to one user. SaveShift and DeleteShift
 * finish by calling RepositionShifts to renumber Position. Deletes remove schedule users first,
 * then schedules, then shifts, so children go before their parents.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Fentevo.Application.Repositories
{
    public class ShiftsRepository
    {
        /// <summary>
        /// Returns all Shifts
        /// </summary>
        /// <returns></returns>
        public static List<Shift> GetShifts()
        {
            var shifts = ShiftMap.SelectAll();

            return shifts;
        }

        /// <summary>
        /// Returns all Shifts that are open for a user(ForUserId)
        /// </summary>
        /// <returns></returns>
        public static List<Shift> GetShifts(int userId)
        {
            // Shared shifts (ForUserId 0) are returned along with the user's own; for userId 7 the
            // clause becomes "IN (7, 0)".
            string where = $"WHERE ForUserId IN ({userId}, 0)";
            var shifts = ShiftMap.SelectAllWhere(where);

            return shifts;
        }

        /// <summary>
        /// Returns a Shift by Id
        /// </summary>
        /// <returns></returns>
        public static Shift GetShift(int id)
        {
            var shift = ShiftMap.Select(id);

            return shift;
        }

        /// <summary>
        /// Inserts or Updates a Shift
        /// </summary>
        /// <returns></returns>
        public static Shift SaveShift(Shift shift)
        {
            // An Id of 0 marks a new record, and any other Id is updated in place.
            if (shift.Id == 0)
            {
                ShiftMap.Insert(shift);
            }
            else
            {
                ShiftMap.Update(shift);
            }

            // This shift's Id is passed so it sorts first among shifts that share its Position. A
            // shift saved at an occupied position therefore takes that slot and pushes the others
            // down.
            RepositionShifts(shift.Id);

            return shift;
        }

        /// <summary>
        /// Deletes a Shift
        /// </summary>
        /// <returns></returns>
        public static void DeleteShift(Shift shift)
        {
            // MinValue to MaxValue covers every schedule of the shift. Each schedule's users are
            // deleted first, then the schedules, then the shift itself.
            var scheduleList = GetShiftSchedules(shift.Id, DateTime.MinValue, DateTime.MaxValue, loadWorkObligation: false);
            foreach (var schedule in scheduleList)
            {
                // delete all users from ShiftScheduleUsers
                ShiftScheduleUserMap.DeleteAllWhere($"WHERE ShiftScheduleId = {schedule.Id}");
            }

            ShiftScheduleMap.DeleteAllWhere($"WHERE ShiftId = {shift.Id}");
            ShiftMap.Delete(shift);

            // No shift is favoured here, so ties in Position fall back to Id order.
            RepositionShifts();
        }

        /// <summary>
        /// Reorders Shifts in increments of 1 based on their position, applying floats to the bottom of the list
        /// </summary>
        /// <returns></returns>
        public static void RepositionShifts(int shiftId = 0)
        {
            // Only shared shifts (ForUserId 0) get consecutive positions starting at 0, and every
            // per-user shift gets 0. For example, shared ids 5, 3 and 9 have positions 0, 2 and 2,
            // and shiftId is 9. They sort as 5, 9, 3, and 9 and 3 become 1 and 2.
            var lastUsedFloatingIndex = 0;
            var shifts = GetShifts();
            // Orders by current Position first. Within a tie, the favoured shift comes first,
            // because false sorts before true. Remaining ties are ordered by Id.
            foreach (var shift in shifts.OrderBy(s => s.Position).ThenBy(s => s.Id != shiftId).ThenBy(s => s.Id))
            {
                var newPosition = 0;
                if (shift.ForUserId == 0)
                    newPosition = lastUsedFloatingIndex++;
                // Shifts already at their new position are skipped, so only moved rows are
                // written.
                if (shift.Position == newPosition)
                    continue;

                shift.Position = newPosition;
                ShiftMap.Update(shift);
            }
        }


        /// <summary>
        /// A positive id is required because 0 would match every shared shift. The three deletes
        /// run child-first, and each subquery still finds the user's shifts because the Shifts rows
        /// are removed last.
        /// </summary>
        public static void DeleteShiftsByUserId(int userId)
        {
            if (userId <= 0)
                throw new ArgumentOutOfRangeException(nameof(userId), userId, "userId <= 0");

            // ShiftScheduleUsers for ShiftSchedules for Shifts owned by user
            ShiftScheduleUserMap.DeleteAllWhere($"WHERE ShiftScheduleId IN (SELECT Id FROM ShiftSchedules WHERE ShiftId IN (SELECT Id FROM Shifts WHERE ForUserId = {userId}))");

            // ShiftSchedules for Shifts owned by user
            ShiftScheduleMap.DeleteAllWhere($"WHERE ShiftId IN (SELECT Id FROM Shifts WHERE ForUserId = {userId})");

            // Shifts owned by user
            ShiftMap.DeleteAllWhere($"WHERE ForUserId = {userId}");
        }


        /// <summary>
        /// Returns all ShiftSchedules for a Shift
        /// </summary>
        /// <returns></returns>
        public static List<ShiftSchedule> GetShiftSchedules(int shiftId, DateTime dateFrom, DateTime dateTo, bool loadWorkObligation)
        {
            // Both date bounds are inclusive under BETWEEN, and results come back in ascending day
            // order.
            string where = $"WHERE ShiftId = {DBManager.DbParamChar}shiftId AND ScheduleDay BETWEEN {DBManager.DbParamChar}datefrom AND {DBManager.DbParamChar}dateto ORDER BY ScheduleDay ASC";

            var dbmpList = new List<DbMapParameter>()
            {
                new() { Name = "shiftId", ParamType = DbType.Int32, Value = shiftId },
                new() { Name = "datefrom", ParamType = DBManager.DbDateType, Value = dateFrom },
                new() { Name = "dateto", ParamType = DBManager.DbDateType, Value = dateTo },
            };

            var schedules = ShiftScheduleMap.SelectAllWhere(where, dbmpList);

            // Each schedule triggers its own timetable lookup. A schedule whose timetable is not
            // found keeps its WorkObligation unchanged.
            if (loadWorkObligation)
                schedules.ForEach(s =>
                {
                    var timetable = TimetablesRepository.Get(s.TimetableId);
                    if (timetable is null)
                        return;

                    s.WorkObligation = Application.TA.TAUtils.GetDayWorkHours(timetable, 0, s.ScheduleDay);
                });

            return schedules;
        }

        /// <summary>
        /// Returns all ShiftSchedules for a User
        /// </summary>
        /// <returns></returns>
        public static List<ShiftSchedule> GetShiftSchedules(int userId, DateTime dateFrom, DateTime dateTo)
        {
            var nl = '\n';
            // Returns schedules in the date range that belong to shared shifts or to the user's
            // own shifts, whether or not the user is a member of them. DISTINCT removes duplicate
            // rows from the join.
            var sql = string.Join(nl, new string[]
            {
                "SELECT DISTINCT " + ShiftScheduleMap.SelectPropertiesWithAlias("ss"),
                "FROM ShiftSchedules ss",
                "JOIN Shifts s",
                "    ON s.Id = ss.ShiftId",
                $"    AND s.ForUserId IN ({DBManager.DbParamChar}userId, 0)",
                $"WHERE ss.ScheduleDay BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo"
            });

            var dbmpList = new List<DbMapParameter>()
            {
                new() { Name = "userId", ParamType = DbType.Int32, Value = userId },
                new() { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom },
                new() { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo },
            };

            var schedules = ShiftScheduleMap.SelectAllCustom(sql, dbmpList);

            return schedules;
        }

        /// <summary>
        /// Returns all ShiftSchedulesUsers for a User
        /// </summary>
        /// <returns></returns>
        public static List<ShiftScheduleUser> GetShiftSchedulesUsers(int userId, DateTime dateFrom, DateTime dateTo)
        {
            var nl = '\n';
            // Returns the user's member rows whose schedule day falls in the inclusive range. The
            // date filter sits in the join condition, and the user filter sits in WHERE.
            var sql = string.Join(nl, new string[]
            {
                "SELECT DISTINCT " + ShiftScheduleUserMap.SelectPropertiesWithAlias("ssu"),
                "FROM ShiftScheduleUsers ssu",
                "JOIN ShiftSchedules ss",
                "    ON ss.Id = ssu.ShiftScheduleId",
                $"    AND ss.ScheduleDay BETWEEN {DBManager.DbParamChar}dateFrom AND {DBManager.DbParamChar}dateTo",
                $"WHERE ssu.UserId = {DBManager.DbParamChar}userId"
            });

            var dbmpList = new List<DbMapParameter>()
            {
                new() { Name = "userId", ParamType = DbType.Int32, Value = userId },
                new() { Name = "dateFrom", ParamType = DBManager.DbDateType, Value = dateFrom },
                new() { Name = "dateTo", ParamType = DBManager.DbDateType, Value = dateTo },
            };

            var users = ShiftScheduleUserMap.SelectAllCustom(sql, dbmpList);

            return users;
        }

        /// <summary>
        /// Returns ShiftUserCounts grouped by date
        /// </summary>
        /// <returns></returns>
        public static List<object> GetShiftSchedulesUserCounts(int shiftId, DateTime dateFrom, DateTime dateTo)
        {
            // Every day from dateFrom to dateTo starts at 0, so days without members still appear
            // in the result. A range of three days gives three entries. If dateFrom is after
            // dateTo, the dictionary stays empty.
            var dict = new Dictionary<DateTime, int>();
            for (DateTime d = dateFrom.Date; d <= dateTo.Date; d = d.AddDays(1))
                dict.Add(d, 0);


            using var cmd = DBManager.dbHelper.CreateCommand();
            var sql = "select count(*) as SheduledUsers, b.ScheduleDay";
            sql += " from ShiftScheduleUsers a";
            sql += " left join ShiftSchedules b on a.ShiftScheduleId = b.Id";
            sql += $" where b.ShiftId = {DBManager.DbParamChar}shiftId";
            sql += $" and b.ScheduleDay >= {DBManager.DbParamChar}dateFrom";
            sql += $" and b.ScheduleDay <= {DBManager.DbParamChar}dateTo";
            sql += " group by b.ScheduleDay";
            cmd.CommandText = sql;

            // Both bounds are sent truncated to midnight, and both comparisons are inclusive.
            cmd.AddParameter("dateFrom", DBManager.DbDateType, dateFrom.Date);
            cmd.AddParameter("dateTo", DBManager.DbDateType, dateTo.Date);
            cmd.AddParameter("shiftId", DbType.Int32, shiftId);

            using var reader = cmd.ExecuteReader();
            // Each grouped row overwrites the zero for its day; a day not already present is added
            // as a new key. A NULL day maps to DateTime.MinValue.
            while (reader.HasRows && reader.Read())
            {
                var sheduledUsers = reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                var day = reader.IsDBNull(1) ? DateTime.MinValue : reader.GetDateTime(1);
                dict[day] = sheduledUsers;
            }


            // Each entry becomes a two-element array: the member count, then the day formatted
            // with "s" (yyyy-MM-ddTHH:mm:ss).
            var counts = dict.Select(c => new object[] { c.Value, c.Key.ToString("s") }).ToList<object>();
            return counts;
        }


        /// <summary>
        /// Returns a ShiftSchedule by Id
        /// </summary>
        /// <returns></returns>
        public static ShiftSchedule GetShiftSchedule(int id)
        {
            var shiftSchedule = ShiftScheduleMap.Select(id);

            return shiftSchedule;
        }

        /// <summary>
        /// Inserts or Updates a ShiftSchedule
        /// </summary>
        /// <returns></returns>
        public static ShiftSchedule SaveShiftSchedule(ShiftSchedule shiftSchedule)
        {
            // Same insert-or-update rule as SaveShift, but positions are not touched.
            if (shiftSchedule.Id == 0)
            {
                ShiftScheduleMap.Insert(shiftSchedule);
            }
            else
            {
                ShiftScheduleMap.Update(shiftSchedule);
            }

            return shiftSchedule;
        }

        /// <summary>
        /// Copies ShiftSchedule from range dateFrom - dateTo
        /// </summary>
        /// <param name="shiftScheduleId"></param>
        /// <param name="dateFrom"></param>
        /// <param name="dateTo"></param>
        public static void CopyShiftSchedule(int shiftScheduleId, DateTime dateFrom, DateTime dateTo)
        {
            // Copies the timetable and members of one schedule onto every other day in the range
            // for the same shift. It throws when the source is not found. Existing target
            // schedules are loaded once, and each day is then created or updated, emptied and
            // refilled. For a source on day 5 and a range of days 4 to 6, days 4 and 6 receive
            // copies.
            var shiftSchedule = GetShiftSchedule(shiftScheduleId);
            if (shiftSchedule is null)
                throw new ArgumentOutOfRangeException(nameof(shiftScheduleId), shiftScheduleId, "Object not found.");
            var allShiftSchedulesFromRange = GetShiftSchedules(shiftSchedule.ShiftId, dateFrom.Date, dateTo.Date, loadWorkObligation: false);
            for (DateTime d = dateFrom.Date; d <= dateTo.Date; d = d.AddDays(1))
            {
                // we don't need to copy to itself
                if (d == shiftSchedule.ScheduleDay)
                    continue;

                // Targets are matched by exact ScheduleDay equal to the midnight-based loop date.
                var copyScheduleTo = allShiftSchedulesFromRange.FirstOrDefault(s => s.ScheduleDay == d);
                // not found, inserting new one
                if (copyScheduleTo is null)
                {
                    copyScheduleTo = new()
                    {
                        ShiftId = shiftSchedule.ShiftId,
                        ScheduleDay = d,
                        TimetableId = shiftSchedule.TimetableId
                    };

                    // The member copy below uses copyScheduleTo.Id, so this step relies on the
                    // saved object carrying its Id.
                    SaveShiftSchedule(copyScheduleTo);
                }
                // found, updating timetable
                else
                {
                    // The target is saved only when its timetable differs. Its members are cleared
                    // either way so the copy replaces them.
                    if (copyScheduleTo.TimetableId != shiftSchedule.TimetableId)
                    {
                        copyScheduleTo.TimetableId = shiftSchedule.TimetableId;
                        SaveShiftSchedule(copyScheduleTo);
                    }

                    // remove all users
                    RemoveAllUsersFromShiftSchedule(copyScheduleTo.Id);
                }

                // copy users (INSERT INTO..SELECT)
                var nl = '\n';
                // Copies UserId and IntervalId from the source rows, with DISTINCT dropping
                // repeated pairs. The target is new or was just emptied, so no earlier members
                // remain.
                var sql = string.Join(nl, new string[]
                {
                    "INSERT INTO ShiftScheduleUsers (ShiftScheduleId, UserId, IntervalId)",
                    "SELECT DISTINCT",
                    $"    {DBManager.DbParamChar}toShiftScheduleId AS ShiftScheduleId,",
                    "    UserId,",
                    "    IntervalId",
                    "FROM ShiftScheduleUsers",
                    $"WHERE ShiftScheduleId = {DBManager.DbParamChar}fromShiftScheduleId"
                });

                // One command is created and disposed per target day.
                using (var cmd = DBManager.dbHelper.CreateCommand())
                {
                    cmd.CommandText = sql;

                    cmd.AddParameter("fromShiftScheduleId", DbType.Int32, shiftSchedule.Id);
                    cmd.AddParameter("toShiftScheduleId", DbType.Int32, copyScheduleTo.Id);

                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns every schedule using the timetable, across all dates and shifts.
        /// </summary>
        public static List<ShiftSchedule> GetShiftScheduleByTimetableId(int timetableId)
        {
            string where = $"WHERE TimetableId = {timetableId}";

            var shiftSchedules = ShiftScheduleMap.SelectAllWhere(where);

            return shiftSchedules;
        }


        /// <summary>
        /// Returns users from a ShiftSchedule
        /// </summary>
        /// <returns></returns>
        public static List<ShiftScheduleUser> GetShiftScheduleUsers(int shiftScheduleId)
        {
            // Results are ordered by UserId.
            string where = $"WHERE ShiftScheduleId = {shiftScheduleId}";
            where += " ORDER BY UserId ASC";

            var shiftScheduleUsers = ShiftScheduleUserMap.SelectAllWhere(where);

            return shiftScheduleUsers;
        }

        /// <summary>
        /// Returns a ShiftScheduleUser by Id
        /// </summary>
        /// <returns></returns>
        public static ShiftScheduleUser GetShiftScheduleUser(int id)
        {
            var shiftScheduleUser = ShiftScheduleUserMap.Select(id);

            return shiftScheduleUser;
        }

        /// <summary>
        /// Adds a user to a shift schedule
        /// </summary>
        /// <returns></returns>
        public static ShiftScheduleUser AddUserToShiftSchedule(ShiftScheduleUser shiftScheduleUser)
        {
            // Any object with a non-zero Id is updated rather than added.
            if (shiftScheduleUser.Id == 0)
            {
                ShiftScheduleUserMap.Insert(shiftScheduleUser);
            }
            else
            {
                ShiftScheduleUserMap.Update(shiftScheduleUser);
            }

            return shiftScheduleUser;
        }

        /// <summary>
        /// Adds a userList to a shift schedule members
        /// </summary>
        /// <returns></returns>
        public static void AddUserListToShiftSchedule(int shiftScheduleId, int userListId)
        {
            // Adds each member of the user list to the schedule. Users already in the schedule are
            // skipped, and DISTINCT collapses repeated list entries. IntervalId is not set on the
            // inserted rows.
            using (var cmd = DBManager.dbHelper.CreateCommand())
            {
                string sql = "insert into ShiftScheduleUsers (ShiftScheduleId, UserId)";
                sql += $" select distinct {DBManager.DbParamChar}shiftScheduleId, userId from userListMembers";
                sql += $" where UserListId = {DBManager.DbParamChar}userListId";
                sql += $" and UserId NOT IN (select userId from ShiftScheduleUsers where ShiftScheduleId = {DBManager.DbParamChar}shiftScheduleId)";

                cmd.CommandText = sql;

                cmd.AddParameter(  "shiftScheduleId", DbType.Int32, shiftScheduleId);
                cmd.AddParameter(  "userListId", DbType.Int32, userListId);

                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes a user from a shift schedule members
        /// </summary>
        /// <returns></returns>
        public static void RemoveUserFromShiftSchedule(ShiftScheduleUser shiftScheduleUser)
        {
            // Objects with Id 0 were never stored and are ignored.
            if (shiftScheduleUser.Id != 0)
            {
                ShiftScheduleUserMap.Delete(shiftScheduleUser);
            }
        }

        /// <summary>
        /// Removes all users from a shift schedule members
        /// </summary>
        /// <returns></returns>
        public static void RemoveAllUsersFromShiftSchedule(int shiftScheduleId)
        {
            // Deletes every member row of the schedule in one statement.
            string where = $"WHERE ShiftScheduleId = {shiftScheduleId}";
            ShiftScheduleUserMap.DeleteAllWhere(where);
        }
        

        /// <summary>
        /// Returns all ShiftSchedules from a Shift where user is BUT NOT scheduled for any timetable. This is used when checking if user is allowed to enter. Default allowed only if false. 
        /// </summary>
        /// <returns></returns>
        public static List<ShiftSchedule> GetUsersPlannedShiftSchedules(int userId, DateTime date)
        {
            // Although both joins are LEFT, the WHERE conditions on b and c drop unmatched rows.
            // Only schedules on that day with TimetableId above 0 are returned, and only where the
            // user is a member and the shift type is Regular. An empty list means no such
            // schedule.
            string sql = "select " + ShiftScheduleMap.SelectPropertiesWithAlias("a");
            sql += " from ShiftSchedules a";
            sql += " left join ShiftScheduleUsers b on a.Id = b.ShiftScheduleId";
            sql += " left join Shifts c on a.ShiftId = c.Id";// in order to check that MissedShift should be created only for regular shift type
            sql += " where ";
            sql += $" a.TimetableId > 0 and a.ScheduleDay = {DBManager.DbParamChar}scheduleDay and b.UserId = {DBManager.DbParamChar}userId and c.ShiftType = {DBManager.DbParamChar}shiftType";      

            List<DbMapParameter> dbmpList = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "scheduleDay", ParamType = DBManager.DbDateType, Value = date.Date},
                new DbMapParameter() { Name = "userId", ParamType = DbType.Int32, Value = userId},
                new DbMapParameter() { Name = "shiftType", ParamType = DbType.Int32, Value = ShiftTypes.Regular},

            };
            List<ShiftSchedule> shiftSchedules = ShiftScheduleMap.SelectAllCustom(sql, dbmpList);

            return shiftSchedules;
        }

        #region user notification

        public static void NotifyUnscheduledArrival(User user)
        {
            // Both notifications pass an object type and two text keys to TAUtils.SendMailForUser,
            // which does the sending.
            Application.TA.TAUtils.SendMailForUser(user, AdminRight.ObjectTypeEnum.ShiftScheduleUnscheduledArrival, "sch_unsch_arrival", "sch_entered_uncheeduled");
        }

        public static void NotifyUserMissedShift(User user)
        {
            Application.TA.TAUtils.SendMailForUser(user, AdminRight.ObjectTypeEnum.ShiftScheduleMissedEvent, "sch_unsch_absence", "sch_not_present_in_shift");
        }

        #endregion user notification

        /// <summary>
        /// Checks if ShiftSchedule exists
        /// </summary>
        public static bool ShiftScheduleExistsById(int id)
        {
            // True when at least one row matches the Id.
            var shiftSchedules = ShiftScheduleMap.Count($"WHERE Id = {id}");

            return shiftSchedules > 0;
        }

        /// <summary>
        /// Checks if Shift exists
        /// </summary>
        public static bool ShiftExistsById(int id)
        {
            var shifts = ShiftMap.Count($"WHERE Id = {id}");

            return shifts > 0;
        }
    }
}
