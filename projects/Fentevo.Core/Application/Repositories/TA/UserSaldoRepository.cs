/*
 * Reads and writes per-user saldo rows keyed by user, year and month, where month 0 is the
 * year-level row that carries the yearly limits and the approval. GetUserSaldoForMonth finds the
 * lowest-Id non-deleted row through findUserSaldoYMUId and inserts a fresh one when none exists,
 * so callers that edit and then Update a row always have one stored. Hand-entered changes
 * (SaveUsersOvertimePlus, ResetUsersSaldo) are written first and then passed to
 * TAUtils.SetNewSaldoToToday for the same user, year and month. GetUserYearData runs the raw leave
 * aggregate in GetUserLeaveData and then overlays the latest month's saldo and the month-0 limits,
 * while SetUserSaldoLockDate writes approvals that GetLastApproved reads back.
 */
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain;
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories.TA
{
    public static class UserSaldoRepository
    {
        /// <summary>
        /// Writes the given object as it is; callers load it first through GetUserSaldoForMonth or
        /// GetUserSaldoForMonthIfSet and change it in place.
        /// </summary>
        public static void Update(UserSaldo userSaldo)
        {
            UserSaldoMap.Update(userSaldo);
        }

        /// <summary>
        /// Merges only the hand-entered values whose flag is true on the incoming object into the
        /// stored row for that user, year and month. A false flag leaves the stored value and flag
        /// untouched, so this method cannot clear a hand value; ResetUsersSaldo does that.
        /// UserRemarks is copied whenever it is not null, so an empty string still overwrites
        /// stored remarks.
        /// </summary>
        public static void SaveUsersOvertimePlus(UserSaldo userSaldo, bool checkMonthLocking)
        {
            // GetUserSaldoForMonth inserts a row when none exists, so savedUserSaldo is not null
            // here even for a month that was never saved.
            UserSaldo savedUserSaldo = GetUserSaldoForMonth(userSaldo.UserId, userSaldo.ForYear, userSaldo.Month);

            if (userSaldo.isHandOvertime)
            {
                savedUserSaldo.HandOvertime = userSaldo.HandOvertime;
                savedUserSaldo.isHandOvertime = userSaldo.isHandOvertime;
            }
            if (userSaldo.isHandPlus)
            {
                savedUserSaldo.HandPlus = userSaldo.HandPlus;
                savedUserSaldo.isHandPlus = userSaldo.isHandPlus;
            }
            if (userSaldo.isHandStimulation)
            {
                savedUserSaldo.HandStimulation = userSaldo.HandStimulation;
                savedUserSaldo.isHandStimulation = userSaldo.isHandStimulation;
            }
            if (userSaldo.IsHandComparativePlus)
            {
                savedUserSaldo.HandComparativePlus = userSaldo.HandComparativePlus;
                savedUserSaldo.IsHandComparativePlus = userSaldo.IsHandComparativePlus;
            }
            if (userSaldo.UserRemarks != null)
            {
                savedUserSaldo.UserRemarks = userSaldo.UserRemarks;
            }

            // The merged row is stored before SetNewSaldoToToday runs, and checkMonthLocking is
            // handed through unchanged together with the current time.
            UserSaldoMap.Update(savedUserSaldo);
            //update users saldos if it is nessesary
            TAUtils.SetNewSaldoToToday(userSaldo.UserId, userSaldo.ForYear, userSaldo.Month, checkMonthLocking, DateTime.Now);
        }

        /// <summary>
        /// Returns every non-deleted row for one user, year and month; the integer arguments are
        /// placed into the SQL text directly. Month is wrapped in DBManager.IQC on both sides
        /// wherever it appears in this class.
        /// </summary>
        private static List<UserSaldo> findUserSaldoYMUId(int year, int month, int userId, bool deleteDuplicates = false)
        {
            // Sorting by Id ascending makes the oldest row come first when duplicates share the
            // same user, year and month, which is the row GetUserSaldoForMonthIfSet picks.
            string whereQuery = String.Join("\n",
                                "WHERE Deleted = 0",
                                $"AND UserId = {userId}",
                                $"AND ForYear = {year}",
                                $@"AND {DBManager.IQC}Month{DBManager.IQC} = {month}",
                                $@"ORDER BY UserId ASC, ForYear ASC, {DBManager.IQC}Month{DBManager.IQC} ASC, Id ASC");
            var result = UserSaldoMap.SelectAllWhere(whereQuery, null);
            return result;
        }

        /// <summary>
        /// Get-or-create: returns the stored row for the month, or inserts and returns a new one.
        /// Month 0 asks for the year-level row, and the constructor receives true only in that
        /// case.
        /// </summary>
        public static UserSaldo GetUserSaldoForMonth(int userId, int year, int month, bool transformToDays = false, bool deleteDuplicates = false)
        {
            UserSaldo userSaldo = GetUserSaldoForMonthIfSet(userId, year, month);

            if (userSaldo == null)
            {
                userSaldo = new UserSaldo(month == 0);
                userSaldo.UserId = userId;
                userSaldo.ForYear = year;
                userSaldo.Month = month;
                // The insert happens at once, so even read paths such as GetUserYearData can
                // create rows as a side effect.
                UserSaldoMap.Insert(userSaldo);
            }

            return userSaldo;
        }

        /// <summary>
        /// Returns null when no row exists and never inserts; with several rows for the same key
        /// the lowest Id wins.
        /// </summary>
        public static UserSaldo GetUserSaldoForMonthIfSet(int userId, int year, int month)
        {
            List<UserSaldo> userSaldos = findUserSaldoYMUId(year, month, userId);
            if (userSaldos.Count == 0)
            {
                return null;
            }

            return userSaldos[0];
        }

        /// <summary>
        /// Returns the most recent approved row, meaning approved by either a user or an admin, for
        /// the user. The month range depends on TASettings.WorktimeApprovalType: START_YEAR keeps
        /// months 1 to 12, CALENDAR_YEAR keeps only month 0, and any other value makes both bounds
        /// equal Month itself, so every month passes. The ordering puts the newest year, then the
        /// newest month, then the latest approval date and the highest Id first.
        /// </summary>
        public static UserSaldo GetLastApproved(int userId)
        {
            string whereQuery = string.Join("\n",
                "WHERE Deleted = 0",
                "AND (ApprovedByUserId <> 0 OR ApprovedByAdminId <> 0)",
                $"AND UserId = {DBManager.DbParamChar}userId",
                $@"AND {DBManager.IQC}Month{DBManager.IQC} >= CASE {DBManager.DbParamChar}worktimeApprovalType",
                $"    WHEN {(int)PeriodModes.START_YEAR} THEN 1",
                $"    WHEN {(int)PeriodModes.CALENDAR_YEAR} THEN 0",
                $@"    ELSE {DBManager.IQC}Month{DBManager.IQC}",
                "END",
                $@"AND {DBManager.IQC}Month{DBManager.IQC} <= CASE {DBManager.DbParamChar}worktimeApprovalType",
                $"    WHEN {(int)PeriodModes.START_YEAR} THEN 12",
                $"    WHEN {(int)PeriodModes.CALENDAR_YEAR} THEN 0",
                $@"    ELSE {DBManager.IQC}Month{DBManager.IQC}",
                "END",
                $@"ORDER BY ForYear DESC, {DBManager.IQC}Month{DBManager.IQC} DESC, ApprovalDate DESC, Id DESC"
            );

            // Names are given without a prefix; the query text refers to them with
            // DBManager.DbParamChar in front.
            List<DbMapParameter> param = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "userId",
                    ParamType = DbType.Int32,
                    Value = userId
                },
                new DbMapParameter()
                {
                    Name = "worktimeApprovalType",
                    ParamType = DbType.Int32,
                    Value = TASettings.WorktimeApprovalType
                }
            };

            UserSaldo result = UserSaldoMap.SelectOneWhere(whereQuery, param);
            return result;
        }

        /// <summary>
        /// Loads the user's timetable valid on the first day of DateTo's month and hands it to the
        /// overload below, which needs it for LeaveDayHours.
        /// </summary>
        public static UserYearData GetUserYearData(int userId, DateTime DateTo, DateTime now)
        {
            var timetable = TimetablesRepository.GetTimetableForUser(userId, new DateTime(DateTo.Year, DateTo.Month, 1));
            return GetUserYearData(userId, DateTo, now, timetable);
        }

        /// <summary>
        /// Starts from the leave aggregate, then reads all saldo rows of DateTo's year up to
        /// DateTo's month, month 0 included. The running totals come from the last row in the
        /// ordering: for a DateTo in March with rows for months 0, 1 and 2, the month-2 row
        /// supplies TotalSaldo and ComparativeSaldo. The yearly limits come from the month-0 row.
        /// </summary>
        public static UserYearData GetUserYearData(int userId, DateTime DateTo, DateTime now, Timetable timetable)
        {
            var result = GetUserLeaveData(userId, DateTo, now, timetable);

            String whereQuery = String.Join("\n",
                "WHERE Deleted = 0",
                $"AND UserId = {userId}",
                $"AND ForYear = {DateTo.Year}",
                $@"AND {DBManager.IQC}Month{DBManager.IQC} <= {DateTo.Month}",
                $@"ORDER BY ForYear ASC, {DBManager.IQC}Month{DBManager.IQC} ASC, Id ASC");

            UserSaldo[] userSaldos = UserSaldoMap.SelectAllWhere(whereQuery, null).ToArray();

            // Becomes true only when a month-0 row is among the results; rows for later months
            // alone still lead to the fallback below.
            bool isMonths = false;
            if (userSaldos.Length > 0)
            {
                UserSaldo userSaldo = userSaldos[userSaldos.Length - 1];
                result.TotalSaldo = userSaldo.Saldo;
                result.ComparativeSaldo = userSaldo.ComparativeSaldo;
                foreach (UserSaldo us in userSaldos)
                {
                    if (us.Month == 0)
                    {
                        result.MaxMonthlyTransferHours = us.MonthlyPlus / 60;
                        result.MaxMonthlyTransfer = us.MonthlyPlus;
                        result.MaxTransferHours = us.Plus / 60;
                        result.MaxTransfer = us.Plus;
                        result.CanNegativePlus = us.CanNegativePlus;
                        result.EnableSaldoTransferCut = us.EnableSaldoTransferCut;
                        // A stored -1 is passed on as -1 instead of being divided by 60; other
                        // values are divided by 60 to give hours.
                        result.MaxOvertime = us.Overtime == -1 ? -1 : us.Overtime / 60;
                        result.MaxStimulation = us.Stimulation == -1 ? -1 : us.Stimulation / 60;
                        result.ApprovalDate = us.ApprovalDate;
                        result.ApprovedByAdminId = us.ApprovedByAdminId;
                        result.ApprovedByUserId = us.ApprovedByUserId;
                        isMonths = true;
                    }
                }
            }
            if (!isMonths)
            {
                // Fallback when the year has no month-0 row yet. If the user's TA start year is
                // after DateTo's year, nothing is filled and the limits keep whatever the
                // UserYearData built by GetUserLeaveData holds.
                User user = UsersRepository.GetUser(userId);

                if (user.TAStartDate.Year > DateTo.Year)
                {
                    //postpone
                }
                else
                {
                    // Runs only for years after the year of AccessRevision.InitialRevisionDate;
                    // for earlier years the following call inserts an empty month-0 row when it is
                    // missing.
                    if (DateTo.Year > AccessRevision.InitialRevisionDate.Year)
                        TAUtils.SetNewYearLeaveAndSaldo(user, DateTo.Year, false, false, now); //note that this will create monthly saldo for user, if not found

                    // TotalSaldo and ComparativeSaldo are not set on this path, so with no rows at
                    // all they keep their values from GetUserLeaveData.
                    UserSaldo userSaldo = GetUserSaldoForMonth(userId, DateTo.Year, 0);
                    result.MaxMonthlyTransferHours = userSaldo.MonthlyPlus / 60;
                    result.MaxMonthlyTransfer = userSaldo.MonthlyPlus;
                    result.MaxTransferHours = userSaldo.Plus / 60;
                    result.MaxTransfer = userSaldo.Plus;
                    result.CanNegativePlus = userSaldo.CanNegativePlus;
                    result.EnableSaldoTransferCut = userSaldo.EnableSaldoTransferCut;
                    result.MaxOvertime = userSaldo.Overtime == -1 ? -1 : userSaldo.Overtime / 60;
                    result.MaxStimulation = userSaldo.Stimulation == -1 ? -1 : userSaldo.Stimulation / 60;
                    result.ApprovalDate = userSaldo.ApprovalDate;
                    result.ApprovedByAdminId = userSaldo.ApprovedByAdminId;
                    result.ApprovedByUserId = userSaldo.ApprovedByUserId;
                }
            }

            return result;
        }

        /// <summary>
        /// Sums leave balances from daily sums of LEAVE_YEAR settings without a statistic, for
        /// periods containing leaveDate and start days before now, grouped per period. In each
        /// period InitialStartDay is the latest start day before leaveYear or equal to the period
        /// start or the TA start date, and ClosingStartDay is the latest start day up to leaveYear.
        /// LeaveType is 0 when the period starts in leaveYear or later, 1 when it starts one year
        /// earlier and 2 otherwise; with leaveYear L, a period starting in L-1 counts as old leave.
        /// Type 0 reports initial values and used equals initial minus closing, while types 1 and 2
        /// use the initial row's closing values as the balance.
        /// </summary>
        public static UserYearData GetUserLeaveData(int userId, DateTime leaveDate, DateTime now, Timetable timetable)
        {
            var leaveYear = leaveDate.Year;
            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                // AllowOldLeaveAfterValidityExpires is 1 when the period ends after the date
                // CreateDate builds from DateFrom's year plus one, 6 and 30. Total figures come
                // from the row starting on the user's TA start date and count for type 0 only.
                dbCommand.CommandText = string.Join('\n',
                    "SELECT",
                    "    SUM(CASE ds.LeaveType WHEN 0 THEN dsi.InitialCount ELSE 0 END) AS LeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 0 THEN dsi.InitialMinutes ELSE 0 END) AS LeaveMinutes,",
                    "    SUM(CASE ds.LeaveType WHEN 0 THEN dsi.InitialCount - dsc.ClosingCount ELSE 0 END) AS UsedLeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 0 THEN dsi.InitialMinutes - dsc.ClosingMinutes ELSE 0 END) AS UsedLeaveMinutes,",
                    "    SUM(CASE ds.LeaveType WHEN 1 THEN dsi.ClosingCount ELSE 0 END) AS OldLeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 1 THEN dsi.ClosingMinutes ELSE 0 END) AS OldLeaveMinutes,",
                    "    SUM(CASE ds.LeaveType WHEN 1 THEN dsi.ClosingCount - dsc.ClosingCount ELSE 0 END) AS UsedOldLeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 1 THEN dsi.ClosingMinutes - dsc.ClosingMinutes ELSE 0 END) AS UsedOldLeaveMinutes,",
                    "    SUM(CASE ds.LeaveType WHEN 2 THEN dsi.ClosingCount ELSE 0 END) AS PreviousLeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 2 THEN dsi.ClosingMinutes ELSE 0 END) AS PreviousLeaveMinutes,",
                    "    SUM(CASE ds.LeaveType WHEN 2 THEN dsi.ClosingCount - dsc.ClosingCount ELSE 0 END) AS UsedPreviousLeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 2 THEN dsi.ClosingMinutes - dsc.ClosingMinutes ELSE 0 END) AS UsedPreviousLeaveMinutes,",
                    "    SUM(CASE ds.LeaveType WHEN 0 THEN dst.InitialCount ELSE 0 END) AS TotalLeaveDays,",
                    "    SUM(CASE ds.LeaveType WHEN 0 THEN dst.InitialMinutes ELSE 0 END) AS TotalLeaveMinutes,",
                    "    MAX(ds.AllowOldLeaveAfterValidityExpires) AS AllowOldLeaveAfterValidityExpires",
                    "FROM (",
                    "    SELECT",
                    "        ds.TADailySumPeriodId,",
                    $"        MAX(CASE WHEN {DBManager.dbHelper.CreateYear("ds.startDay")} < {DBManager.DbParamChar}leaveYear OR ds.startDay IN (dsp.DateFrom, u.TAStartDate) THEN ds.startDay ELSE NULL END) AS InitialStartDay,",
                    $"        MAX(CASE WHEN {DBManager.dbHelper.CreateYear("ds.startDay")} <= {DBManager.DbParamChar}leaveYear THEN ds.startDay ELSE NULL END) AS ClosingStartDay,",
                    "        u.TAStartDate AS TotalStartDay,",
                    $"        CASE WHEN dsp.DateTo > {DBManager.dbHelper.CreateDate($"{DBManager.dbHelper.CreateYear("dsp.DateFrom")} + 1", "6", "30")} THEN 1 ELSE 0 END AS AllowOldLeaveAfterValidityExpires,",
                    "        CASE",
                    $"           WHEN {DBManager.dbHelper.CreateYear("dsp.DateFrom")} >= {DBManager.DbParamChar}leaveYear THEN 0",
                    $"           WHEN {DBManager.dbHelper.CreateYear("dsp.DateFrom")} + 1 >= {DBManager.DbParamChar}leaveYear THEN 1",
                    "           ELSE 2",
                    "        END AS LeaveType",
                    "    FROM TADailySums ds",
                    "    JOIN Users u",
                    "        ON u.Id = ds.UserId",
                    "        AND u.IsTimeAttendance = 1",
                    "        AND u.Deleted = 0",
                    "    JOIN TADailySumSettings dss",
                    "        ON dss.Id = ds.TADailySumSettingId",
                    $@"        AND dss.SumType = {(int)TADailySumType.LEAVE_YEAR}",
                    "        AND dss.StatisticId IS NULL",
                    "        AND dss.Deleted = 0",
                    "    JOIN TADailySumPeriods dsp",
                    "        ON dsp.Id = ds.TADailySumPeriodId",
                    $"        AND {DBManager.DbParamChar}leaveDate BETWEEN dsp.DateFrom AND dsp.DateTo",
                    $"    WHERE ds.UserId = {DBManager.DbParamChar}userId",
                    $"    AND ds.startDay < {DBManager.DbParamChar}now",
                    "    GROUP BY",
                    "        ds.TADailySumPeriodId,",
                    "        u.TAStartDate,",
                    "        dsp.DateFrom,",
                    "        dsp.DateTo",
                    ") ds",
                    "LEFT JOIN TADailySums dsi",
                    "    ON dsi.TADailySumPeriodId = ds.TADailySumPeriodId",
                    "    AND dsi.startDay = ds.InitialStartDay",
                    "LEFT JOIN TADailySums dsc",
                    "    ON dsc.TADailySumPeriodId = ds.TADailySumPeriodId",
                    "    AND dsc.startDay = ds.ClosingStartDay",
                    "LEFT JOIN TADailySums dst",
                    "    ON dst.TADailySumPeriodId = ds.TADailySumPeriodId",
                    "    AND dst.startDay = ds.TotalStartDay"
                );

                var userIdParam = dbCommand.CreateParameter();
                userIdParam.ParameterName = "userId";
                userIdParam.DbType = DbType.Int32;
                userIdParam.Value = userId;
                dbCommand.Parameters.Add(userIdParam);

                var leaveYearParam = dbCommand.CreateParameter();
                leaveYearParam.ParameterName = "leaveYear";
                leaveYearParam.DbType = DbType.Int32;
                leaveYearParam.Value = leaveYear;
                dbCommand.Parameters.Add(leaveYearParam);

                var leaveDateParam = dbCommand.CreateParameter();
                leaveDateParam.ParameterName = "leaveDate";
                leaveDateParam.DbType = DBManager.DbDateType;
                // Only the date part is bound, so the time of day in leaveDate and now does not
                // affect the BETWEEN and less-than tests.
                leaveDateParam.Value = leaveDate.Date;
                dbCommand.Parameters.Add(leaveDateParam);

                var nowParam = dbCommand.CreateParameter();
                nowParam.ParameterName = "now";
                nowParam.DbType = DBManager.DbDateType;
                nowParam.Value = now.Date;
                dbCommand.Parameters.Add(nowParam);

                using (var reader = dbCommand.ExecuteReader())
                {
                    // The outer SELECT aggregates without GROUP BY, so it yields a single row;
                    // when no daily sums match, every SUM is NULL and the IsDBNull checks turn
                    // them into 0.
                    var total = new UserYearData(userId, leaveYear, timetable.LeaveDayHours);
                    while (reader.HasRows && reader.Read())
                    {
                        total.LeaveDays += reader.IsDBNull(0) ? 0 : reader.GetInt32(0);
                        total.LeaveMinutes += reader.IsDBNull(1) ? 0 : reader.GetInt32(1);
                        total.UsedLeaveDays += reader.IsDBNull(2) ? 0 : reader.GetInt32(2);
                        total.UsedLeaveMinutes += reader.IsDBNull(3) ? 0 : reader.GetInt32(3);
                        total.OldLeaveDays += reader.IsDBNull(4) ? 0 : reader.GetInt32(4);
                        total.OldLeaveMinutes += reader.IsDBNull(5) ? 0 : reader.GetInt32(5);
                        total.UsedOldLeaveDays += reader.IsDBNull(6) ? 0 : reader.GetInt32(6);
                        total.UsedOldLeaveMinutes += reader.IsDBNull(7) ? 0 : reader.GetInt32(7);
                        total.PreviousLeaveDays += reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
                        total.PreviousLeaveMinutes += reader.IsDBNull(9) ? 0 : reader.GetInt32(9);
                        total.UsedPreviousLeaveDays += reader.IsDBNull(10) ? 0 : reader.GetInt32(10);
                        total.UsedPreviousLeaveMinutes += reader.IsDBNull(11) ? 0 : reader.GetInt32(11);
                        total.TotalLeaveDays += reader.IsDBNull(12) ? 0 : reader.GetInt32(12);
                        total.TotalLeaveMinutes += reader.IsDBNull(13) ? 0 : reader.GetInt32(13);
                        // OR-ed across rows, so any single row with a positive value switches the
                        // flag on.
                        total.AllowOldLeaveAfterValidityExpires |= !reader.IsDBNull(14) && reader.GetInt32(14) > 0;
                    }

                    var user = UsersRepository.GetUser(userId);
                    // Total leave is reported only for the user's first TA year; in any other year
                    // TotalLeaveDays becomes 0 and TotalLeaveMinutes becomes -1.
                    if (user.TAStartDate.Year != leaveYear)
                    {
                        total.TotalLeaveDays = 0;
                        total.TotalLeaveMinutes = -1;
                    }

                    return total;
                }
            }
        }

        /// <summary>
        /// Clears the named parts of the saldo for one user, year and month. Names are matched
        /// case-sensitively, so "HandComparativePlus" needs its exact casing while the others are
        /// lower case, and unknown names are ignored. "leave" and "oldleave" call
        /// SetNewYearLeaveAndSaldo with the matching flag set instead of touching the row; the hand
        /// names zero the value and clear its flag.
        /// </summary>
        public static void ResetUsersSaldo(User user, int ForYear, int Month, List<string> SaldoPropertyNames, bool checkMonthLocking, DateTime now)
        {
            // Loaded, and inserted if missing, before the loop; the hand resets change this
            // in-memory copy only until Update below.
            UserSaldo userSaldo = GetUserSaldoForMonth(user.Id, ForYear, Month);
            foreach (string name in SaldoPropertyNames)
            {
                switch (name)
                {
                    case "leave":
                        TAUtils.SetNewYearLeaveAndSaldo(user, ForYear, true, false, now);
                        break;
                    case "oldleave":
                        TAUtils.SetNewYearLeaveAndSaldo(user, ForYear, false, true, now);
                        break;
                    case "handplus":
                        userSaldo.HandPlus = 0;
                        userSaldo.isHandPlus = false;
                        break;
                    case "handovertime":
                        userSaldo.HandOvertime = 0;
                        userSaldo.isHandOvertime = false;
                        break;
                    case "handstimulation":
                        userSaldo.HandStimulation = 0;
                        userSaldo.isHandStimulation = false;
                        break;
                    case "HandComparativePlus":
                        userSaldo.HandComparativePlus = 0;
                        userSaldo.IsHandComparativePlus = false;
                        break;
                }
            }

            // The row is written even when no hand name was given, and then SetNewSaldoToToday
            // runs for the same month with the caller's checkMonthLocking and now.
            Update(userSaldo);
            TAUtils.SetNewSaldoToToday(user.Id, ForYear, Month, checkMonthLocking, now);
        }

        /// <summary>
        /// Approves the yearly saldo up to the lock date, and the previous year's saldo
        /// when the current one was not approved yet
        /// IMPORTANT! Before using method check for yearly locking
        /// </summary>
        /// <param name="forUserId"></param>
        /// <param name="lockToDate"></param>
        /// <param name="UserId"></param>
        /// <param name="AdminId"></param>
        public static void SetUserSaldoLockDate(int forUserId, DateTime lockToDate, int UserId, int AdminId)
        {
            // Only the month-0 row of lockToDate's year is approved; it is looked up without
            // creating it, so a missing row leaves the database unchanged.
            UserSaldo userSaldo = GetUserSaldoForMonthIfSet(forUserId, lockToDate.Year, 0);
            if (userSaldo == null)
            {
                //no current year or user saldo was never saved
            }
            else
            {
                //direct path (normal situation)
                //this means that month before year start is not yet approved
                if (userSaldo.ApprovalDate == DateTime.MinValue || (userSaldo.ApprovedByUserId == 0 && userSaldo.ApprovedByAdminId == 0))
                {
                    // Runs only when the current year has no approval yet, detected by
                    // ApprovalDate equal to DateTime.MinValue or both approver ids being 0. The
                    // previous year's month-0 row, if present, then gets the same lockToDate and
                    // approver ids, so approving year Y for the first time also approves Y-1.
                    UserSaldo newCarryMonthSaldo = GetUserSaldoForMonthIfSet(forUserId, lockToDate.Year - 1, 0);
                    if (newCarryMonthSaldo != null)
                    {
                        //approve (spill) in
                        newCarryMonthSaldo.ApprovalDate = lockToDate;
                        newCarryMonthSaldo.ApprovedByAdminId = AdminId;
                        newCarryMonthSaldo.ApprovedByUserId = UserId;
                        Update(newCarryMonthSaldo);
                    }
                }

                //normal situation approval
                userSaldo.ApprovalDate = lockToDate;
                // The current year's row is overwritten whether or not it was approved before, so
                // a later call moves the lock date and replaces both approver ids.
                userSaldo.ApprovedByAdminId = AdminId;
                userSaldo.ApprovedByUserId = UserId;
                Update(userSaldo);
            }
        }
    }
}
