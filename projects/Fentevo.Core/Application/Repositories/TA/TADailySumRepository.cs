using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;

namespace Fentevo.Application.Repositories.TA
{
    /// <summary>
    /// Daily sums: the settings (what is summed, over which periods), their links to timetables, the
    /// per-user periods a setting is counted in, and the per-day records of a period.
    /// A period's first record (at its start, or at the user's TA start when that is later) holds the
    /// opening balance: an Initial record made from the setting, or a Manual one set by hand or by an
    /// import. Change and Daily records are the calculated days; each record's closing is its initial
    /// plus its day values. Counts are days and minutes are the rest, a leave day being the
    /// timetable's leave-day length.
    /// Settings and timetable links are cached collections; periods and records are read from the
    /// database through their maps.
    /// </summary>
    public static class TADailySumRepository
    {
        private const int DefaultLeaveDayMinutes = 480;

        private static DbMapParameter Param(string name, DbType type, object value)
        {
            return new DbMapParameter { Name = name, ParamType = type, Value = value };
        }

        private static string P(string name) => DBManager.DbParamChar + name;

        /// <summary>The leave settings: leave sums that no single statistic is tied to.</summary>
        private static bool IsLeave(TADailySumSetting setting) => setting.SumType == TADailySumType.StandardLeave && !setting.StatisticId.HasValue;

        #region Settings

        public static List<TADailySumSetting> GetSettings()
        {
            return FentevoObjectCollection<TADailySumSetting>.GetAll().OrderBy(s => s.Id).ToList();
        }

        /// <summary>The setting, or null when there is none or it was deleted.</summary>
        public static TADailySumSetting GetSetting(int id)
        {
            var setting = FentevoObjectCollection<TADailySumSetting>.GetIfSet(id);
            return setting == null || setting.Deleted ? null : setting;
        }

        /// <summary>
        /// Saves the setting. When an existing setting's period definition changes, its periods that
        /// start after <paramref name="now"/> are dropped with their records, so that they are made
        /// again under the new definition; periods already started keep their dates.
        /// </summary>
        public static int SaveSetting(TADailySumSetting setting, DateTime? now = null)
        {
            var stored = setting.Id == 0 ? null : TADailySumSettingMap.Select(setting.Id);
            if (stored != null && now.HasValue &&
                (stored.PeriodType != setting.PeriodType || stored.PeriodTypeFromMonths != setting.PeriodTypeFromMonths || stored.PeriodTypeFromDays != setting.PeriodTypeFromDays
                 || stored.PeriodTypeToMonths != setting.PeriodTypeToMonths || stored.PeriodTypeToDays != setting.PeriodTypeToDays))
            {
                foreach (var period in SelectPeriods("WHERE TADailySumSettingId = " + P("settingId") + " AND DateFrom > " + P("now"),
                    Param("settingId", DbType.Int32, setting.Id), Param("now", DBManager.DbDateType, now.Value.Date)))
                {
                    DeletePeriod(period);
                }
            }
            return FentevoObjectCollection<TADailySumSetting>.Save(setting);
        }

        /// <summary>A setting may be deleted only while no record of it was set by hand.</summary>
        public static bool CheckSetting(TADailySumSetting setting)
        {
            return TADailySumMap.Count("WHERE TADailySumSettingId = " + P("settingId") + " AND RecordType = " + P("recordType"),
                new List<DbMapParameter> { Param("settingId", DbType.Int32, setting.Id), Param("recordType", DbType.Int32, (int)TADailySumRecordType.Manual) }) == 0;
        }

        /// <summary>Deletes the setting with its timetable links, periods and records.</summary>
        public static void DeleteSetting(TADailySumSetting setting)
        {
            foreach (var link in GetTimetableSettingsBySettingId(setting.Id))
                FentevoObjectCollection<TimetableTADailySumSetting>.Delete(link);
            foreach (var period in SelectPeriods("WHERE TADailySumSettingId = " + P("settingId"), Param("settingId", DbType.Int32, setting.Id)))
                DeletePeriod(period);
            var stored = FentevoObjectCollection<TADailySumSetting>.GetIfSet(setting.Id);
            if (stored != null)
                FentevoObjectCollection<TADailySumSetting>.Delete(stored);
        }

        /// <summary>The setting's own name; else its statistic's description; else the name of its sum type.</summary>
        public static string GetSettingName(TADailySumSetting setting, string language)
        {
            if (!string.IsNullOrWhiteSpace(setting.Name))
                return setting.Name;
            if (setting.StatisticId.HasValue)
            {
                var statistic = StatisticsRepository.GetById(setting.StatisticId.Value);
                if (statistic != null)
                    return statistic.Description;
            }
            return GetSettingSumTypeName(setting.SumType, language);
        }

        public static string GetSettingSumTypeName(TADailySumType sumType, string language)
        {
            return TranslationManager.Translate("ta_sum_type_" + sumType.DeclaredName().ToLowerInvariant(), sumType.DeclaredName(), language);
        }

        #endregion

        #region Timetable links

        public static List<TimetableTADailySumSetting> GetTimetableSettings()
        {
            return FentevoObjectCollection<TimetableTADailySumSetting>.GetAll().OrderBy(t => t.TimetableId).ThenBy(t => t.Position).ToList();
        }

        public static TimetableTADailySumSetting GetTimetableSetting(int id)
        {
            var link = FentevoObjectCollection<TimetableTADailySumSetting>.GetIfSet(id);
            return link == null || link.Deleted ? null : link;
        }

        /// <summary>The settings linked to the timetable, in their order (Position).</summary>
        public static List<TimetableTADailySumSetting> GetTimetableSettingsByTimetableId(int timetableId)
        {
            return FentevoObjectCollection<TimetableTADailySumSetting>.GetAll().Where(t => t.TimetableId == timetableId).OrderBy(t => t.Position).ToList();
        }

        public static List<TimetableTADailySumSetting> GetTimetableSettingsBySettingId(int settingId)
        {
            return FentevoObjectCollection<TimetableTADailySumSetting>.GetAll().Where(t => t.TADailySumSettingId == settingId).ToList();
        }

        /// <summary>Saves the link (a new one without a position goes last) and returns the timetable's links in order.</summary>
        public static List<TimetableTADailySumSetting> SaveTimetableSetting(TimetableTADailySumSetting timetableSetting)
        {
            if (timetableSetting.Id == 0 && timetableSetting.Position == 0)
            {
                var links = GetTimetableSettingsByTimetableId(timetableSetting.TimetableId);
                timetableSetting.Position = links.Count == 0 ? 1 : links.Max(t => t.Position) + 1;
            }
            FentevoObjectCollection<TimetableTADailySumSetting>.Save(timetableSetting);
            return GetTimetableSettingsByTimetableId(timetableSetting.TimetableId);
        }

        public static void DeleteTimetableSetting(TimetableTADailySumSetting timetableSetting)
        {
            var stored = FentevoObjectCollection<TimetableTADailySumSetting>.GetIfSet(timetableSetting.Id);
            if (stored != null)
                FentevoObjectCollection<TimetableTADailySumSetting>.Delete(stored);
        }

        public static void DeleteTimetableSettingsByTimetableId(int timetableId)
        {
            FentevoObjectCollection<TimetableTADailySumSetting>.Delete(GetTimetableSettingsByTimetableId(timetableId));
        }

        #endregion

        #region Periods

        private static List<TADailySumPeriod> SelectPeriods(string where, params DbMapParameter[] parameters)
        {
            return TADailySumPeriodMap.SelectAllWhere(where, parameters.ToList());
        }

        private static List<TADailySum> SelectSums(string where, params DbMapParameter[] parameters)
        {
            return TADailySumMap.SelectAllWhere(where, parameters.ToList());
        }

        private static List<TADailySum> GetPeriodSums(TADailySumPeriod period)
        {
            return SelectSums("WHERE TADailySumPeriodId = " + P("periodId") + " ORDER BY startDay, Id", Param("periodId", DbType.Int32, period.Id));
        }

        private static void DeletePeriod(TADailySumPeriod period)
        {
            TADailySumMap.DeleteAllWhere("WHERE TADailySumPeriodId = " + P("periodId"), new List<DbMapParameter> { Param("periodId", DbType.Int32, period.Id) });
            TADailySumPeriodMap.Delete(period);
        }

        public static TADailySumPeriod GetPeriod(int id)
        {
            return TADailySumPeriodMap.Select(id);
        }

        /// <summary>The user's periods that overlap the days from <paramref name="dateFrom"/> to <paramref name="dateTo"/>.</summary>
        public static List<TADailySumPeriod> GetPeriods(int userId, DateTime dateFrom, DateTime dateTo)
        {
            return SelectPeriods("WHERE UserId = " + P("userId") + " AND DateFrom <= " + P("dateTo") + " AND DateTo >= " + P("dateFrom") + " ORDER BY DateFrom, Id",
                Param("userId", DbType.Int32, userId), Param("dateTo", DBManager.DbDateType, dateTo.Date), Param("dateFrom", DBManager.DbDateType, dateFrom.Date));
        }

        /// <summary>The user's periods of leave settings that begin in the year.</summary>
        public static List<TADailySumPeriod> GetYearlyLeavePeriods(int userId, int year)
        {
            return GetPeriods(userId, new DateTime(year, 1, 1), new DateTime(year, 12, 31))
                .Where(p => p.DateFrom.Year == year && GetSetting(p.TADailySumSettingId) is TADailySumSetting s && IsLeave(s) && s.PeriodType == TADailySumPeriodType.Yearly)
                .ToList();
        }

        /// <summary>The user's periods overlapping the days that hold no record.</summary>
        public static List<TADailySumPeriod> GetUnusedPeriods(int userId, DateTime dateFrom, DateTime dateTo)
        {
            return GetPeriods(userId, dateFrom, dateTo)
                .Where(p => TADailySumMap.Count("WHERE TADailySumPeriodId = " + P("periodId"), new List<DbMapParameter> { Param("periodId", DbType.Int32, p.Id) }) == 0)
                .ToList();
        }

        /// <summary>Saves the period (a new one is inserted).</summary>
        public static int SavePeriod(User user, TADailySumSetting setting, TADailySumPeriod period)
        {
            period.UserId = user.Id;
            period.TADailySumSettingId = setting.Id;
            if (period.Id == 0)
                return TADailySumPeriodMap.Insert(period);
            TADailySumPeriodMap.Update(period);
            return period.Id;
        }

        /// <summary>The day of the period's opening record: its start, or the user's TA start when that is later.</summary>
        private static DateTime OpeningDay(User user, TADailySumPeriod period)
        {
            return user.TAStartDate.Date > period.DateFrom ? user.TAStartDate.Date : period.DateFrom;
        }

        /// <summary>
        /// Gives the period back the dates and opening balance its setting defines: its end is worked
        /// out again, the records set by hand are dropped and the opening record gets the setting's
        /// value (for leave the user's yearly leave). The calculated records after the opening move by
        /// the change of the opening balance. A new period is inserted. Returns the opening record.
        /// </summary>
        public static List<TADailySum> ResetPeriod(User user, TADailySumSetting setting, TADailySumPeriod period, DateTime now)
        {
            var defined = new TADailySumPeriod(user, setting, setting.GetStartDay(period));
            if (period.Id == 0 || defined.DateFrom == period.DateFrom)
                period.DateTo = defined.DateTo;
            SavePeriod(user, setting, period);

            var sums = GetPeriodSums(period);
            foreach (var manual in sums.Where(ds => ds.RecordType == TADailySumRecordType.Manual))
                TADailySumMap.Delete(manual);

            var openingDay = OpeningDay(user, period);
            var opening = sums.FirstOrDefault(ds => ds.RecordType == TADailySumRecordType.Initial && ds.startDay == openingDay);
            int oldClosingCount = opening?.ClosingCount ?? 0, oldClosingMinutes = opening?.ClosingMinutes ?? 0;
            var manualOpening = sums.FirstOrDefault(ds => ds.RecordType == TADailySumRecordType.Manual && ds.startDay == openingDay);
            if (opening == null && manualOpening != null)
            {
                oldClosingCount = manualOpening.ClosingCount;
                oldClosingMinutes = manualOpening.ClosingMinutes;
            }

            opening ??= new TADailySum(user.Id, setting.Id, period.Id, openingDay);
            opening.RecordType = TADailySumRecordType.Initial;
            GetOpeningValue(user, setting, period, out int count, out int minutes);
            opening.InitialCount = count;
            opening.InitialMinutes = minutes;
            opening.DayCount = 0;
            opening.DayMinutes = 0;
            opening.ClosingCount = count;
            opening.ClosingMinutes = minutes;
            Save(opening);

            UpdateNext(opening, count - oldClosingCount, minutes - oldClosingMinutes);
            return new List<TADailySum> { opening };
        }

        /// <summary>The opening balance a setting gives a period: the user's yearly leave for leave settings, else CountAfter days.</summary>
        private static void GetOpeningValue(User user, TADailySumSetting setting, TADailySumPeriod period, out int count, out int minutes)
        {
            count = setting.CountAfter ?? 0;
            minutes = 0;
            if (!IsLeave(setting))
                return;
            var saldo = UserSaldoRepository.GetUserSaldoForMonthIfSet(user.Id, period.DateFrom.Year, 0);
            if (saldo == null)
                return;
            SplitLeave(saldo.Leave, LeaveDayMinutes(user.Id, period.DateFrom), out count, out minutes);
        }

        private static int LeaveDayMinutes(int userId, DateTime date)
        {
            var minutes = TimetablesRepository.GetTimetableForUser(userId, date)?.LeaveDayHours ?? 0;
            return minutes > 0 ? minutes : DefaultLeaveDayMinutes;
        }

        private static void SplitLeave(int leaveMinutes, int dayMinutes, out int count, out int minutes)
        {
            count = leaveMinutes / dayMinutes;
            minutes = leaveMinutes % dayMinutes;
        }

        /// <summary>Deletes the calculated records of the period (its opening and hand-set records stay); returns how many.</summary>
        public static int ClearPeriod(User user, TADailySumSetting setting, TADailySumPeriod period)
        {
            return TADailySumMap.DeleteAllWhere("WHERE TADailySumPeriodId = " + P("periodId") + " AND RecordType IN (" + P("change") + ", " + P("daily") + ")",
                new List<DbMapParameter> {
                    Param("periodId", DbType.Int32, period.Id),
                    Param("change", DbType.Int32, (int)TADailySumRecordType.Change),
                    Param("daily", DbType.Int32, (int)TADailySumRecordType.Daily) });
        }

        /// <summary>
        /// Sets the period's opening balance by hand: the opening record becomes a Manual one with these
        /// values, and the calculated records after it move by the change of its closing.
        /// </summary>
        public static void SetPeriodInitialValues(User user, TADailySumSetting setting, TADailySumPeriod period, int initialCount, int initialMinutes, int closingCount, int closingMinutes, DateTime now)
        {
            var openingDay = OpeningDay(user, period);
            var opening = GetPeriodSums(period).FirstOrDefault(ds => ds.startDay == openingDay && (ds.RecordType == TADailySumRecordType.Initial || ds.RecordType == TADailySumRecordType.Manual))
                ?? new TADailySum(user.Id, setting.Id, period.Id, openingDay);
            int countDiff = closingCount - opening.ClosingCount, minutesDiff = closingMinutes - opening.ClosingMinutes;
            opening.RecordType = TADailySumRecordType.Manual;
            opening.InitialCount = initialCount;
            opening.InitialMinutes = initialMinutes;
            opening.ClosingCount = closingCount;
            opening.ClosingMinutes = closingMinutes;
            opening.DayCount = closingCount - initialCount;
            opening.DayMinutes = closingMinutes - initialMinutes;
            Save(opening);
            UpdateNext(opening, countDiff, minutesDiff);
        }

        /// <summary>Whether one of the user's periods of a setting tied to this statistic covers all the days.</summary>
        public static bool CheckLeavePeriods(int statisticId, int userId, DateTime dateFrom, DateTime dateTo)
        {
            return GetPeriods(userId, dateFrom, dateTo).Any(p => p.DateFrom <= dateFrom.Date && p.DateTo >= dateTo.Date
                && GetSetting(p.TADailySumSettingId)?.StatisticId == statisticId);
        }

        /// <summary>
        /// The column title of a setting's period: the setting's name, with the year when it is not
        /// the year the report covers.
        /// </summary>
        public static string GetPeriodName(TADailySumSetting setting, int year, DateTime reportStart, DateTime reportEnd, string language)
        {
            string name = GetSettingName(setting, language);
            if (setting.PeriodType == TADailySumPeriodType.Single || setting.PeriodType == TADailySumPeriodType.None)
                return name;
            return reportStart.Year == year && reportEnd.Year == year ? name : name + " " + year;
        }

        /// <summary>The (setting, year) pairs of the leave periods that overlap the days, by setting and year.</summary>
        public static List<(int, int)> GetLeaveSettingsAndYears(DateTime dateFrom, DateTime dateTo)
        {
            var leaveSettings = GetSettings().Where(IsLeave).Select(s => s.Id).ToHashSet();
            return SelectPeriods("WHERE DateFrom <= " + P("dateTo") + " AND DateTo >= " + P("dateFrom"),
                    Param("dateTo", DBManager.DbDateType, dateTo.Date), Param("dateFrom", DBManager.DbDateType, dateFrom.Date))
                .Where(p => leaveSettings.Contains(p.TADailySumSettingId))
                .Select(p => (p.TADailySumSettingId, p.DateFrom.Year))
                .Distinct()
                .OrderBy(t => t.Item1).ThenBy(t => t.Item2)
                .ToList();
        }

        #endregion

        #region Leave

        /// <summary>
        /// The users whom <paramref name="userId"/> may see with the right <paramref name="right"/>
        /// (and the user), each with the leave left on <paramref name="date"/>: this year's, last
        /// year's and the older one.
        /// </summary>
        public static List<LeaveUser> GetLeaveUsers(int userId, AdminRight.ObjectTypeEnum right, DateTime date)
        {
            var result = new List<LeaveUser>();
            foreach (var user in UsersRepository.GetUsersForDepartmentManager(userId, true, right).Where(u => u != null && !u.Deleted && u.IsTimeAttendance).OrderBy(u => u.Lastname).ThenBy(u => u.Firstname))
            {
                var timetable = TimetablesRepository.GetTimetableForUser(user.Id, date);
                if (timetable == null)
                    continue;
                var data = UserSaldoRepository.GetUserLeaveData(user.Id, date, date, timetable);
                result.Add(new LeaveUser(user.Id, user.Firstname, user.Lastname)
                {
                    LeaveDays = data.LeaveDays - data.UsedLeaveDays,
                    LeaveMinutes = data.LeaveMinutes - data.UsedLeaveMinutes,
                    OldLeaveDays = data.OldLeaveDays - data.UsedOldLeaveDays,
                    OldLeaveMinutes = data.OldLeaveMinutes - data.UsedOldLeaveMinutes,
                    PreviousLeaveDays = data.PreviousLeaveDays - data.UsedPreviousLeaveDays,
                    PreviousLeaveMinutes = data.PreviousLeaveMinutes - data.UsedPreviousLeaveMinutes,
                });
            }
            return result;
        }

        /// <summary>The last day of a calculated record of the user's leave, or null.</summary>
        public static DateTime? GetLastLeaveDate(int userId)
        {
            var leaveSettings = GetSettings().Where(IsLeave).Select(s => s.Id).ToHashSet();
            if (leaveSettings.Count == 0)
                return null;
            var last = SelectSums("WHERE UserId = " + P("userId") + " AND RecordType = " + P("change") + " AND TADailySumSettingId IN (" + string.Join(", ", leaveSettings) + ") ORDER BY startDay DESC",
                Param("userId", DbType.Int32, userId), Param("change", DbType.Int32, (int)TADailySumRecordType.Change)).FirstOrDefault();
            return last?.startDay;
        }

        /// <summary>
        /// Takes the yearly leave of an imported saldo into the leave periods: this year's leave
        /// becomes the opening of the period of the saldo's year, the old leave the balance that the
        /// period of the year before closes the year with. Periods that ended before
        /// <paramref name="date"/> are left alone.
        /// </summary>
        public static void ImportLeave(UserSaldo saldo, DateTime date)
        {
            var user = UsersRepository.GetUser(saldo.UserId);
            if (user == null || saldo.ForYear <= 0)
                return;
            int dayMinutes = LeaveDayMinutes(user.Id, new DateTime(saldo.ForYear, 1, 1));
            foreach (var setting in GetSettings().Where(s => IsLeave(s) && s.PeriodType == TADailySumPeriodType.Yearly))
            {
                var period = GetOrCreatePeriod(user, setting, new DateTime(saldo.ForYear, 1, 1));
                if (period.DateTo >= date.Date)
                {
                    SplitLeave(saldo.Leave, dayMinutes, out int count, out int minutes);
                    SetPeriodInitialValues(user, setting, period, count, minutes, count, minutes, date);
                }

                var oldPeriod = GetOrCreatePeriod(user, setting, new DateTime(saldo.ForYear - 1, 1, 1));
                var yearEnd = new DateTime(saldo.ForYear - 1, 12, 31);
                if (oldPeriod.DateTo >= date.Date && yearEnd >= OpeningDay(user, oldPeriod))
                {
                    SplitLeave(saldo.OldLeave, dayMinutes, out int oldCount, out int oldMinutes);
                    var sums = GetPeriodSums(oldPeriod);
                    var closing = sums.FirstOrDefault(ds => ds.startDay == yearEnd && ds.RecordType == TADailySumRecordType.Manual)
                        ?? new TADailySum(user.Id, setting.Id, oldPeriod.Id, yearEnd) { RecordType = TADailySumRecordType.Manual };
                    var before = sums.Where(ds => ds.startDay < yearEnd).LastOrDefault();
                    closing.InitialCount = before?.ClosingCount ?? oldCount;
                    closing.InitialMinutes = before?.ClosingMinutes ?? oldMinutes;
                    closing.ClosingCount = oldCount;
                    closing.ClosingMinutes = oldMinutes;
                    closing.DayCount = closing.ClosingCount - closing.InitialCount;
                    closing.DayMinutes = closing.ClosingMinutes - closing.InitialMinutes;
                    Save(closing);
                }
            }
        }

        private static TADailySumPeriod GetOrCreatePeriod(User user, TADailySumSetting setting, DateTime date)
        {
            var period = new TADailySumPeriod(user, setting, date);
            var stored = SelectPeriods("WHERE UserId = " + P("userId") + " AND TADailySumSettingId = " + P("settingId") + " AND DateFrom = " + P("dateFrom"),
                Param("userId", DbType.Int32, user.Id), Param("settingId", DbType.Int32, setting.Id), Param("dateFrom", DBManager.DbDateType, period.DateFrom)).FirstOrDefault();
            if (stored != null)
                return stored;
            SavePeriod(user, setting, period);
            return period;
        }

        /// <summary>After a change of the user's TA start: the opening records on the old start move to the new one.</summary>
        public static void MoveInitialLeave(int userId, DateTime previousStartDate, DateTime newStartDate)
        {
            if (previousStartDate.Date == newStartDate.Date)
                return;
            foreach (var sum in SelectSums("WHERE UserId = " + P("userId") + " AND startDay = " + P("startDay") + " AND RecordType IN (" + P("initial") + ", " + P("manual") + ")",
                Param("userId", DbType.Int32, userId), Param("startDay", DBManager.DbDateType, previousStartDate.Date),
                Param("initial", DbType.Int32, (int)TADailySumRecordType.Initial), Param("manual", DbType.Int32, (int)TADailySumRecordType.Manual)))
            {
                var period = GetPeriod(sum.TADailySumPeriodId);
                if (period == null || newStartDate.Date > period.DateTo)
                    continue;
                sum.startDay = newStartDate.Date < period.DateFrom ? period.DateFrom : newStartDate.Date;
                Save(sum);
            }
        }

        #endregion

        #region Records

        /// <summary>
        /// The user's records of the days from <paramref name="dateFrom"/> to <paramref name="dateTo"/>,
        /// and for each period still open on the first day its last record before it (the balance the
        /// days start from).
        /// </summary>
        public static List<TADailySum> GetAllWithPrevious(int userId, DateTime dateFrom, DateTime dateTo, DateTime now)
        {
            var result = SelectSums("WHERE UserId = " + P("userId") + " AND startDay >= " + P("dateFrom") + " AND startDay <= " + P("dateTo") + " ORDER BY startDay, Id",
                Param("userId", DbType.Int32, userId), Param("dateFrom", DBManager.DbDateType, dateFrom.Date), Param("dateTo", DBManager.DbDateType, dateTo.Date));
            foreach (var period in GetPeriods(userId, dateFrom, dateFrom))
            {
                var previous = SelectSums("WHERE TADailySumPeriodId = " + P("periodId") + " AND startDay < " + P("dateFrom") + " ORDER BY startDay DESC, Id DESC",
                    Param("periodId", DbType.Int32, period.Id), Param("dateFrom", DBManager.DbDateType, dateFrom.Date)).FirstOrDefault();
                if (previous != null)
                    result.Insert(0, previous);
            }
            return result;
        }

        /// <summary>Inserts a new record (Id 0) or updates it; returns its id.</summary>
        public static int Save(TADailySum dailySum)
        {
            if (dailySum.Id == 0)
                return TADailySumMap.Insert(dailySum);
            TADailySumMap.Update(dailySum);
            return dailySum.Id;
        }

        public static int Delete(TADailySum dailySum)
        {
            return TADailySumMap.Delete(dailySum);
        }

        /// <summary>
        /// Carries a change of a record's closing into the records after it in its period, as the
        /// worktimes navigator does in its cache: Daily records move wholly, the first Manual one only
        /// with its opening, and the walk stops at any record that is not Daily. Returns the number of
        /// records changed.
        /// </summary>
        public static int UpdateNext(TADailySum previousDailySum, int countDiff, int minutesDiff)
        {
            if (countDiff == 0 && minutesDiff == 0)
                return 0;
            int changed = 0;
            foreach (var day in SelectSums("WHERE TADailySumPeriodId = " + P("periodId") + " AND TADailySumSettingId = " + P("settingId") + " AND startDay > " + P("startDay") + " ORDER BY startDay, Id",
                Param("periodId", DbType.Int32, previousDailySum.TADailySumPeriodId), Param("settingId", DbType.Int32, previousDailySum.TADailySumSettingId),
                Param("startDay", DBManager.DbDateType, previousDailySum.startDay)))
            {
                if (day.RecordType == TADailySumRecordType.Daily)
                {
                    day.InitialCount += countDiff;
                    day.InitialMinutes += minutesDiff;
                    day.ClosingCount += countDiff;
                    day.ClosingMinutes += minutesDiff;
                    Save(day);
                    changed++;
                    continue;
                }
                if (day.RecordType == TADailySumRecordType.Manual)
                {
                    day.InitialCount += countDiff;
                    day.InitialMinutes += minutesDiff;
                    Save(day);
                    changed++;
                }
                break;
            }
            return changed;
        }

        #endregion
    }
}
