/*
 * Loads one user's time-attendance day records (Worktimes) for a date range into memory. Alongside
 * them it loads the lookup data needed to judge each day: access revisions, user access groups,
 * accesses, shifts, work schedules, daily sums and periods, drive routes and optional documents.
 * The constructor widens the requested range into a loaded range and calls the loaders in a fixed
 * order, ending by creating any missing WorkTime day record, which needs the timetable, shift and
 * work-schedule lookups already filled. Query methods answer timetable, obligation, statistic,
 * holiday and rest questions from these tables. Write methods persist through repositories and
 * maps while updating the same in-memory lists.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System.Data;
using Fentevo.DomainMaps;
using Fentevo.eVem.DTO;

namespace Fentevo.Application.TA
{
    /// <summary>
    /// Holds one user's data for the lifetime of an instance. Nothing is reloaded automatically, so
    /// data changed elsewhere after construction is seen only where a method calls a Load method or
    /// ClearDailySumPeriods again.
    /// </summary>
    public class TAWorktimesNavigator
    {
        /// <summary>
        /// Loaded once from UsersRepository in the constructor; every repository call and every new
        /// record uses its Id.
        /// </summary>
        public readonly User User;
        /// <summary>
        /// Requested bounds, truncated to midnight. Document loaders, GetWorktimes(types),
        /// CommandDays and drive-period receipts use this range, not the loaded one.
        /// </summary>
        public readonly DateTime RequestedStart;
        public readonly DateTime RequestedEnd;
        /// <summary>
        /// Range of Worktimes, access data, shifts, work schedules and drive routes. It equals the
        /// requested range unless expandPeriod widened it; Save logs any record outside it.
        /// </summary>
        public readonly DateTime LoadedStart;
        public readonly DateTime LoadedEnd;
        /// <summary>
        /// Loaded range clamped to the years allowed for daily sums; SaveDailySum ignores sums
        /// whose day lies outside it.
        /// </summary>
        public readonly DateTime LoadedDailySumStart;
        public readonly DateTime LoadedDailySumEnd;
        /// <summary>
        /// Like the daily-sum range, but first widened so that every ComparativeSaldo setting's
        /// initial and final period around the loaded range is covered; stored periods and the
        /// WorkTime records that create new ones are taken from this range.
        /// </summary>
        public readonly DateTime LoadedDailySumPeriodStart;
        public readonly DateTime LoadedDailySumPeriodEnd;
        /// <summary>
        /// Clock value passed to the constructor, DateTime.Now by default. It decides which
        /// open-ended documents still apply, which periods lie in the future and the upper year
        /// bound. Save and the LoadedEnd extension read the system clock instead.
        /// </summary>
        public readonly DateTime Now;
        public readonly bool ExpandPeriod;
        public readonly bool LoadDocuments;
        /// <summary>
        /// License flags are evaluated in field initializers through
        /// CodeksConfigManager.haveLicense, once per instance, before the constructor body runs.
        /// Each loader or lookup that depends on one returns early or skips its branch when it is
        /// false, leaving the matching collection empty.
        /// </summary>
        public readonly bool HasCodeksTALicense = CodeksConfigManager.haveLicense(5, 0);
        public readonly bool HasCodeksAddonTAUserStatsLicense = CodeksConfigManager.haveLicense(7, 2);
        public readonly bool HasCodeksAddonShiftsLicense = CodeksConfigManager.haveLicense(7, 6);
        public readonly bool HasCodeksAddonEBOLImport = CodeksConfigManager.haveLicense(7, 13);
        public readonly bool HasCodeksAddonDriveRoutes = CodeksConfigManager.haveLicense(7, 14);
        public readonly bool HasCodeksFlexibleWorkTimePlanner = CodeksConfigManager.haveLicense(8, 11);
        /// <summary>
        /// Filled by LoadWorkSchedules only when the flexible planner flag is set.
        /// </summary>
        public List<WorkSchedule> WorkSchedules = new();
        public List<TADailySumSetting> DailySumSettings = new List<TADailySumSetting>();
        public List<TADailySumPeriod> DailySumPeriods = new List<TADailySumPeriod>();
        public List<TADailySum> DailySums = new List<TADailySum>();
        /// <summary>
        /// AutomaticStatistics, LeaveAnnounces, PresenceAnnounces, Commands and EBolDocuments stay
        /// empty unless the constructor was asked to load documents and the matching license or
        /// setting is on; GetStatistic reads the first four.
        /// </summary>
        public List<AutomaticStatistic> AutomaticStatistics = new List<AutomaticStatistic>();
        public List<LeaveAnnounce> LeaveAnnounces = new List<LeaveAnnounce>();
        public List<PresenceAnnounce> PresenceAnnounces = new List<PresenceAnnounce>();
        public List<Command> Commands = new List<Command>();
        public List<IPotrdiloOZadrzanostiOdDela> EBolDocuments = new List<IPotrdiloOZadrzanostiOdDela>();

        /// <summary>
        /// Every record of the loaded range, first in startDay, master, InTime order from the
        /// database. Records added later by Save are appended at the end, so the list is not kept
        /// sorted. Save adds entries and the Delete methods remove them, keeping this list in step
        /// with the table.
        /// </summary>
        public List<Worktime> Worktimes = new List<Worktime>();
        /// <summary>
        /// Statistic ids flagged CountDrive; filled before the two interval sets below because
        /// those skip intervals of such statistics.
        /// </summary>
        private HashSet<int> CountDriveStatisticIds = new HashSet<int>();
        /// <summary>
        /// Interval ids marked as automatic entry or exit, excluding intervals whose statistic
        /// counts drives; IsAutoEntry and IsAutoExit test against them.
        /// </summary>
        private HashSet<int> AutoEntryIntervalIds = new HashSet<int>();
        private HashSet<int> AutoExitIntervalIds = new HashSet<int>();

        /// <summary>
        /// Returned by GetTimetable(int) when the repository returns null, so timetable callers do
        /// not receive null. It is static, so the same object is shared by every instance.
        /// </summary>
        private static readonly Timetable BlankTimetable = new Timetable();
        /// <summary>
        /// The checks in the constructor and in Save log through this logger and do not throw.
        /// </summary>
        private static readonly MessageLogger instanceLogger = new MessageLogger(typeof(TAWorktimesNavigator));

        /// <summary>
        /// Route sets valid somewhere in the loaded range: the one in force on LoadedStart plus
        /// those starting after it up to LoadedEnd. GetDriveRoute picks among them by date.
        /// </summary>
        public readonly List<DriveRouteSet> DriveRoutesSets = new List<DriveRouteSet>();
        /// <summary>
        /// Route data rows of all loaded route sets, searched by GetDriveRouteDataIn and
        /// GetDriveRouteDataOut.
        /// </summary>
        private List<DriveRouteData> DriveRouteSetsData = new List<DriveRouteData>();

        /// <summary>
        /// Drive-period documents of the requested range, searched by GetValidDrivePeriodReceipt.
        /// </summary>
        private List<UserDocument> DrivePeriodReceipts = new List<UserDocument>();

        /// <summary>
        /// One entry per group and day of the loaded range, pointing at the revision in force that
        /// day. Lookups start with GroupId 0 for the day and then follow the user access groups'
        /// Aid values as GroupId.
        /// </summary>
        private Dictionary<AccessRevisionKey, AccessRevision> AccessRevisions = new Dictionary<AccessRevisionKey, AccessRevision>();
        /// <summary>
        /// Groups per revision and card. The groups of the first card of each revision, in Id
        /// order, are also stored under a null card as the fallback used when a card has no entry
        /// of its own.
        /// </summary>
        private Dictionary<UserAccessGroupKey, List<UserAccessGroup>> UserAccessGroups = new Dictionary<UserAccessGroupKey, List<UserAccessGroup>>();
        /// <summary>
        /// Lowest-Id access per revision and place. The first place of each revision is also stored
        /// under place 0 as a baseline entry.
        /// </summary>
        private Dictionary<AccessKey, Access> Accesses = new Dictionary<AccessKey, Access>();
        private Dictionary<int, Shift> Shifts = new Dictionary<int, Shift>();
        /// <summary>
        /// Schedules per shift and day. Key shift 0 holds the schedule selected for the user on
        /// that day, which GetShiftId checks before any revision.
        /// </summary>
        private Dictionary<ShiftScheduleKey, ShiftSchedule> ShiftSchedules = new Dictionary<ShiftScheduleKey, ShiftSchedule>();
        /// <summary>
        /// Standby intervals from the user's standby-shift assignments, keyed by midnight of the
        /// schedule day.
        /// </summary>
        private Dictionary<DateTime, List<Interval>> ShiftStandbyIntervals = new Dictionary<DateTime, List<Interval>>();

        /// <summary>
        /// Summed work-schedule durations per start day. When a day has an entry, it replaces the
        /// timetable's day hours as work obligation, so lookups must pass a date without time to
        /// hit it.
        /// </summary>
        private Dictionary<DateTime, int> WorkScheduleWorkObligations = new Dictionary<DateTime, int>();
        /// <summary>
        /// Days that have at least one Manual daily sum; IsChanged treats every record on these
        /// days as changed. Every method that adds or removes daily sums rebuilds or updates it.
        /// </summary>
        private HashSet<DateTime> DailySumManualDays = new HashSet<DateTime>();
        /// <summary>
        /// Days inside the requested range covered by a loaded import command; records whose
        /// statistic came from a command on such a day are not counted as manual changes.
        /// </summary>
        private HashSet<DateTime> CommandDays = new HashSet<DateTime>();

        /// <summary>
        /// Limited to the requested range, not the loaded one. With no types given the result is
        /// empty, since Contains on an empty array is false.
        /// </summary>
        public List<Worktime> GetWorktimes(params WorktimesRecordType[] types)
        {
            var worktimes = Worktimes.FindAll(w => w.startDay >= RequestedStart && w.startDay <= RequestedEnd && types.Contains(w.master));
            return worktimes;
        }

        /// <summary>
        /// Matches startDay exactly, so onDate must carry no time of day; the result can only come
        /// from the loaded range.
        /// </summary>
        public List<Worktime> GetWorktimes(DateTime onDate)
        {
            var worktimes = Worktimes.FindAll(w => w.startDay == onDate);
            return worktimes;
        }

        public List<Worktime> GetWorktimes(DateTime onDate, params WorktimesRecordType[] types)
        {
            var worktimes = Worktimes.FindAll(w => w.startDay == onDate && types.Contains(w.master));
            return worktimes;
        }

        /// <summary>
        /// Resolves the intervals of the type from TimetablesRepository on every call, then keeps
        /// the day's records whose IntervalId belongs to one of them.
        /// </summary>
        public List<Worktime> GetWorktimes(DateTime onDate, IntervalTypes type)
        {
            List<Interval> intervals = TimetablesRepository.GetIntervalsByType(type);
            var worktimes = Worktimes.FindAll(w => w.startDay == onDate && intervals.Any(i => i.Id == w.IntervalId));
            return worktimes;
        }

        /// <summary>
        /// Both bounds are inclusive on startDay.
        /// </summary>
        public List<Worktime> GetWorktimes(DateTime from, DateTime to)
        {
            var worktimes = Worktimes.FindAll(w => w.startDay >= from && w.startDay <= to);
            return worktimes;
        }

        public List<Worktime> GetWorktimes(DateTime from, DateTime to, params WorktimesRecordType[] types)
        {
            var worktimes = Worktimes.FindAll(w => w.startDay >= from && w.startDay <= to && types.Contains(w.master));
            return worktimes;
        }

        /// <summary>
        /// Selects by the record's actual times, not its day. Both InTime and OutTime must be set,
        /// and touching ends count, so a record ending exactly at from is included.
        /// </summary>
        public List<Worktime> GetWorktimesOverlap(DateTime from, DateTime to, params WorktimesRecordType[] types)
        {
            var worktimes = Worktimes.FindAll(w => w.HasInTime && w.InTime <= to && w.HasOutTime && w.OutTime >= from && types.Contains(w.master));
            return worktimes;
        }
        
        /// <summary>
        /// Single day, with no widening and no documents.
        /// </summary>
        public TAWorktimesNavigator(int userId, DateTime datum)
            :this(userId, datum, datum, false, false)
        { }

        /// <summary>
        /// Range widened to whole months, without documents.
        /// </summary>
        public TAWorktimesNavigator(int userId, DateTime start, DateTime end)
            : this(userId, start, end, true, false)
        { }

        public TAWorktimesNavigator(int userId, DateTime start, DateTime end, bool expandPeriod, bool loadDocuments)
            : this(userId, start, end, expandPeriod, loadDocuments, DateTime.Now)
        { }

        /// <summary>
        /// Order matters here: documents come first because widening reads EBolDocuments, then the
        /// range and daily-sum bounds are set, then the loaders run.
        /// </summary>
        public TAWorktimesNavigator(int userId, DateTime start, DateTime end, bool expandPeriod, bool loadDocuments, DateTime now)
        {
            User = UsersRepository.GetUser(userId);
            // Only logged; construction continues for an unlocked user.
            if (!User.Locker.IsLocked)
            {
                instanceLogger.LogMessage(Message.ERROR_DATA, "User is not locked!", "\n" + Environment.StackTrace, nameof(TAWorktimesNavigator));
            }

            // Times of day are dropped so all range checks compare dates.
            this.RequestedStart = start.Date;
            this.RequestedEnd = end.Date;
            this.LoadedStart = RequestedStart;
            this.LoadedEnd = RequestedEnd;

            this.ExpandPeriod = expandPeriod;
            this.LoadDocuments = loadDocuments;
            this.Now = now;

            // Documents use the requested range and must be loaded before the widening below,
            // which looks at EBolDocuments.
            if (loadDocuments)
            {
                LoadAutomaticStatistics();
                LoadLeaveAnnounces();
                LoadPresenceAnnounces();
                LoadCommands();
                LoadEBolDocuments();
            }

            if (expandPeriod)
            {
                // For each document this takes the day after an earlier linked absence's DatumDo
                // if one exists, else the document's DatumPrvegaDneZadrzanosti. Min over these
                // nullable dates gives the earliest and is null when the list is empty or every
                // candidate is null.
                var prejsnjaEBol = EBolDocuments.Min(d => d?.PrviDanZadrzanosti.PrejsnjaZadrzanostRecidiv?.DatumDo.AddDays(1) ?? d?.PrviDanZadrzanosti.DatumPrvegaDneZadrzanosti);
                if (
                    prejsnjaEBol is not null
                    && prejsnjaEBol < this.LoadedStart
                )
                {
                    // Moves the start back to that document day, bounded by
                    // DateTimeUtils.MaxOrDefault against 1 January of the year before
                    // LoadedStart's year.
                    this.LoadedStart = DateTimeUtils.MaxOrDefault(prejsnjaEBol.Value.Date, new DateTime(this.LoadedStart.Year-1, 1, 1));
                }

                // Uses the system date, not the now argument, so a widened range reaches at least
                // today.
                var today = DateTime.Today;
                if(this.LoadedEnd < today)
                    this.LoadedEnd = today;
                    
                // Three days of padding on each side before rounding.
                this.LoadedStart = this.LoadedStart.AddDays(-3);
                this.LoadedEnd = this.LoadedEnd.AddDays(3);

                // (DayOfWeek + 6) % 7 numbers Monday 0 through Sunday 6, so the start moves back
                // to Monday and the end forward to Sunday. A Sunday start gives 6 and moves back
                // six days; a Wednesday end gives 2 and moves forward four days.
                this.LoadedStart = this.LoadedStart.AddDays(0 - ((((int)this.LoadedStart.DayOfWeek) + 6) % 7));
                this.LoadedEnd = this.LoadedEnd.AddDays(6 - ((((int)this.LoadedEnd.DayOfWeek) + 6) % 7));

                // Then rounds out to whole months, so a Monday that fell into the previous month
                // pulls in that whole month.
                this.LoadedStart = DateTimeUtils.GetFirstDayOfMonth(this.LoadedStart);
                this.LoadedEnd = DateTimeUtils.GetLastDayOfMonth(this.LoadedEnd);
            }

            // Anchors start as the loaded range and can only widen.
            var startAnchor = this.LoadedStart;
            var endAnchor = this.LoadedEnd;

            var settings = TADailySumRepository.GetSettings();
            // Each ComparativeSaldo setting may need its whole initial and final period, which can
            // start before or end after the loaded range.
            foreach (var setting in settings.Where(dss => dss.SumType == TADailySumType.ComparativeSaldo))
            {
                startAnchor = DateTimeUtils.MinOrDefault(startAnchor, setting.GetInitialPeriod(this.LoadedStart));
                endAnchor = DateTimeUtils.MaxOrDefault(endAnchor, setting.GetFinalPeriod(this.LoadedEnd));
            }

            // Daily sums are bounded to the years from two years before the user's TA start to two
            // years after the current year. The TA start is first clamped between
            // AccessRevision.InitialRevisionDate and the clock's date.
            var minDate = DateTimeUtils.Clamp(User.TAStartDate, AccessRevision.InitialRevisionDate, Now.Date);
            var firstYear = DateTimeUtils.GetFirstDayOfYear(minDate.AddYears(-2));
            var maxDate = DateTimeUtils.GetLastDayOfYear(Now);
            var lastYear = maxDate.AddYears(2);

            // The daily-sum bounds are the loaded range clamped into those years.
            this.LoadedDailySumStart = DateTimeUtils.Clamp(this.LoadedStart, firstYear, lastYear);
            this.LoadedDailySumEnd = DateTimeUtils.Clamp(this.LoadedEnd, firstYear, lastYear);

            // The period bounds are the widened anchors clamped the same way.
            this.LoadedDailySumPeriodStart = DateTimeUtils.Clamp(startAnchor, firstYear, lastYear);
            this.LoadedDailySumPeriodEnd = DateTimeUtils.Clamp(endAnchor, firstYear, lastYear);
            
            // Load order matters. Worktimes come first, and statistic ids before interval ids.
            // Timetables, shifts and work schedules must precede CheckMissingDays, because
            // InitializeRecord resolves timetable, obligation and statistic for each created day.
            // Daily sums come last, because LoadDailySums walks the WorkTime records, including
            // the new ones.
            LoadWorktimes();
            LoadStatisticIds();
            LoadIntervalIds();
            LoadTimetables();
            LoadShifts();
            LoadWorkSchedules();
            CheckMissingDays(LoadedStart, LoadedEnd);
            LoadDailySums();
            LoadDriveRoutes();
        }

        /// <summary>
        /// Without the flexible planner flag, WorkSchedules and the obligation map stay empty, so
        /// obligations come from timetables.
        /// </summary>
        public void LoadWorkSchedules()
        {
            if (!HasCodeksFlexibleWorkTimePlanner) return;
            
            // The end bound passed is one day past LoadedEnd.
            WorkSchedules = WorkScheduleRepository.GetAll(User.Id, LoadedStart, LoadedEnd.AddDays(1));
            // Groups by start date and sums DateTimeUtils.TimeDuration(EndTime, StartTime), so a
            // schedule crossing midnight counts wholly to its start day. Two schedules on one day,
            // such as 08:00–12:00 and 13:00–17:00, sum into one entry keyed by that midnight.
            WorkScheduleWorkObligations = WorkSchedules.GroupBy(ws => ws.StartTime.Date).ToDictionary(g => g.Key, g => g.Sum(ws => DateTimeUtils.TimeDuration(ws.EndTime, ws.StartTime)));
        }

        /// <summary>
        /// Returns the first schedule whose PlaceId is in the list PlacesRepository.GetParentIds
        /// gives for placeId and whose span holds eventTime, with the start inclusive and the end
        /// exclusive. Returns null when none matches.
        /// </summary>
        public WorkSchedule GetWorkSchedule(int placeId, DateTime eventTime)
        {
            List<int> parentIds = PlacesRepository.GetParentIds(placeId);
            return WorkSchedules.Find(ws => (ws.StartTime <= eventTime && ws.EndTime > eventTime && parentIds.Contains(ws.PlaceId)));
        }

        public void LoadAutomaticStatistics()
        {
            if (!HasCodeksTALicense) return;

            // Loads with the requested end plus one day.
            AutomaticStatistics = AutomaticStatisticsRepository.GetAutomaticStatisticsForUser(User.Id, RequestedStart, RequestedEnd.AddDays(1), false);
        }

        /// <summary>
        /// Opens an automatic statistic with statId on fromDate, with toDate MinValue meaning still
        /// open, and returns the number of rows written.
        /// </summary>
        public int OpenAutomaticStatistic(DateTime fromDate, int statId)
        {
            // Only an open record beginning exactly on fromDate is reused; the lowest Id wins when
            // there are several.
            AutomaticStatistic astat = AutomaticStatistics.Where(s => s.fromDate == fromDate && s.toDate == DateTime.MinValue).MinBy(s => s.Id);
            if (astat is not null)
            {
                // The same statistic is already open, so nothing is written and 0 is returned.
                if (astat.StatId == statId)
                {
                    return 0;
                }
                else
                {
                    // An open record on the same day with another statistic is changed in place
                    // instead of adding a record.
                    astat.StatId = statId;
                    return AutomaticStatisticsRepository.Update(astat);
                }
            }
            else
            {
                // Otherwise the currently open record is closed on the previous day, or deleted
                // when it starts after that day. A new open record is then inserted and added to
                // the in-memory list.
                int close = CloseAutomaticStatistic(fromDate.AddDays(-1));
                astat = new AutomaticStatistic { UserId = User.Id, fromDate = fromDate, StatId = statId };
                int insert = AutomaticStatisticsRepository.Insert(astat);
                this.AutomaticStatistics.Add(astat);
                // Insert's result is clamped into 0..1, so any positive result counts as one row;
                // the close count is added to it.
                return close + Math.Clamp(insert, 0, 1);
            }
        }

        public int CloseAutomaticStatistic(DateTime toDate)
        {
            // Picks the open record with the lowest Id among the loaded ones; records outside the
            // requested range are not seen.
            AutomaticStatistic astat = AutomaticStatistics.Where(s => s.toDate == DateTime.MinValue).MinBy(s => s.Id);
            if (astat is null)
            {
                return 0;
            }
            else if (astat.fromDate > toDate)
            {
                // A record starting after toDate would end before it starts, so it is removed from
                // memory and deleted instead.
                this.AutomaticStatistics.Remove(astat);
                return AutomaticStatisticsRepository.Delete(astat);
            }
            else
            {
                // Otherwise the open record is closed on toDate and the repository's update result
                // is returned.
                astat.toDate = toDate;
                return AutomaticStatisticsRepository.Update(astat);
            }
        }

        public void LoadLeaveAnnounces()
        {
            // Both announcement lists depend on the same license flag and use the requested range.
            if (!HasCodeksAddonTAUserStatsLicense) return;

            LeaveAnnounces = LeaveAnnouncesRepository.GetLeaveAnnounces(User.Id, RequestedStart, RequestedEnd);
        }

        public void LoadPresenceAnnounces()
        {
            if (!HasCodeksAddonTAUserStatsLicense) return;

            PresenceAnnounces = PresenceAnnounceRepository.GetPresenceAnnounces(User.Id, RequestedStart, RequestedEnd);
        }

        private void LoadCommands()
        {
            // Import commands are read only when importing commands is enabled in
            // CodeksConfigManager, and only those with results OK and OKWarn are loaded.
            if (!CodeksConfigManager.isImportCommandsEnabled) return;

            Commands = ImportCommandsRepository.GetUserImportCommands(User.Id, RequestedStart, RequestedEnd, new List<ImportCommandResult>() { ImportCommandResult.OK, ImportCommandResult.OKWarn });
            foreach (var c in Commands)
            {
                // Each command's dates are cut to the requested range and every day in between is
                // marked in CommandDays; a command whose cut end lies before its cut start marks
                // nothing.
                var from = DateTimeUtils.MaxOrDefault(c.ParsedDateFrom.Date, RequestedStart);
                var to = DateTimeUtils.MinOrDefault(c.ParsedDateTo.Date, RequestedEnd);
                for (DateTime day = from; day <= to; day = day.AddDays(1))
                    CommandDays.Add(day);
            }
        }
        private void LoadEBolDocuments()
        {
            if (!HasCodeksAddonEBOLImport) return;

            // Only accepted documents, with or without correction, in the listed processing states
            // are loaded.
            EBolDocuments = UserDocumentsRepository.GetDeserializedEBolDocumentsForUser(User.Id, RequestedStart, RequestedEnd, 
                [UserDocumentStatus.Accepted, UserDocumentStatus.AcceptedWithCorrection],
                [UserDocumentProcessingStatus.NotSet, UserDocumentProcessingStatus.Processed, UserDocumentProcessingStatus.ProcessedWithException, UserDocumentProcessingStatus.NightShift]
            );
        }

        private void LoadWorktimes()
        {
            // Parameterized query; both bounds of BETWEEN are inclusive, and the ORDER BY gives
            // the initial list order.
            string statement = string.Join('\n',
                $"WHERE UserId = {DBManager.DbParamChar}UserId",
                $"AND startDay BETWEEN {DBManager.DbParamChar}LoadedStart AND {DBManager.DbParamChar}LoadedEnd",
                "ORDER BY startDay, master, InTime"
            );
            List<DbMapParameter> parameters =
            [
                DBManager.MakeDbMapParameter("UserId", DbType.Int32, User.Id),
                DBManager.MakeDbMapParameter("LoadedStart", DBManager.DbDateType, LoadedStart),
                DBManager.MakeDbMapParameter("LoadedEnd", DBManager.DbDateType, LoadedEnd)
            ];
            // Assigns a new list; references to the previous list held elsewhere are not updated.
            Worktimes = WorktimeMap.SelectAllWhere(statement, parameters);
        }

        /// <summary>
        /// Rebuilds periods, settings and daily sums from the repository, and creates any period
        /// that a WorkTime day needs but that is not stored yet.
        /// </summary>
        public void LoadDailySums()
        {
            // Stored periods overlapping the widened period range.
            this.DailySumPeriods = TADailySumRepository.GetPeriods(User.Id, LoadedDailySumPeriodStart, LoadedDailySumPeriodEnd);
            // Settings referenced by those periods, one per distinct id; ids the repository cannot
            // resolve are dropped by OfType.
            this.DailySumSettings = DailySumPeriods
                .Select(dsp => dsp.TADailySumSettingId)
                .Distinct()
                .Select(TADailySumRepository.GetSetting)
                .OfType<TADailySumSetting>()
                .ToList();

            // WorkTime days of the period range in date order; each day's timetable settings are
            // taken in Position order.
            foreach (var worktime in Worktimes.Where(w => w.master == WorktimesRecordType.WorkTime && w.startDay >= LoadedDailySumPeriodStart && w.startDay <= LoadedDailySumPeriodEnd).OrderBy(w => w.startDay))
            {
                var timetableSettings = TADailySumRepository.GetTimetableSettingsByTimetableId(worktime.TimetableId);
                foreach (var timetableSetting in timetableSettings.OrderBy(tdss => tdss.Position))
                {
                    var setting = TADailySumRepository.GetSetting(timetableSetting.TADailySumSettingId);
                    if (setting is not null)
                    {
                        // A setting reached only through a timetable is added once, so
                        // DailySumSettings covers both sources.
                        if (!DailySumSettings.Any(dss => dss.Id == setting.Id))
                        {
                            DailySumSettings.Add(setting);
                        }

                        switch(setting.SumType)
                        {
                            // Only interval-balance and comparative-saldo settings need periods;
                            // other sum types do nothing here.
                            case TADailySumType.BalanceForInterval:
                            case TADailySumType.ComparativeSaldo:
                            {
                                var periods = GetOrCreatePeriods(setting, worktime.startDay);
                                // Id 0 marks a period built by GetOrCreatePeriods and not yet
                                // stored; CreateDailySumPeriod stores it and creates its sums.
                                foreach(var period in periods.Where(dsp => dsp.Id == 0))
                                {
                                    CreateDailySumPeriod(setting, period);
                                }

                                break;
                            }
                        }
                    }
                }
            }

            // Loaded last so the list reflects the periods created above. This replaces whatever
            // CreateDailySumPeriod added to DailySums during the loop with the repository's list.
            DailySums = TADailySumRepository.GetAllWithPrevious(User.Id, LoadedDailySumStart, LoadedDailySumEnd, Now);
            // Days with a Manual sum make all their records count as changed in IsChanged.
            DailySumManualDays = [.. DailySums.Where(ds => ds.RecordType == TADailySumRecordType.Manual).Select(ds => ds.startDay)];
        }

        /// <summary>
        /// A newly built sum is not added to DailySums; SaveDailySum adds it.
        /// </summary>
        public TADailySum GetOrCreateDailySum(int settingId, int periodId, DateTime startDay)
        {
            return
                this.DailySums.Find(ds => ds.TADailySumSettingId == settingId && ds.TADailySumPeriodId == periodId && ds.startDay == startDay)
                ??
                new TADailySum(User.Id, settingId, periodId, startDay);
        }

        /// <summary>
        /// Rejected with 0 and without any write when its day lies outside the daily-sum range.
        /// </summary>
        public int SaveDailySum(TADailySum dailySum)
        {
            if (dailySum.startDay < this.LoadedDailySumStart || dailySum.startDay > this.LoadedDailySumEnd)
            {
                return 0;
            }

            // Added by reference, so a sum from GetOrCreateDailySum joins the list only once.
            if (!this.DailySums.Contains(dailySum))
            {
                this.DailySums.Add(dailySum);
            }

            // The day's manual flag is recomputed from all sums of that day, so saving a
            // non-manual sum does not clear a day that another Manual sum keeps.
            if (this.DailySums.Any(ds => ds.startDay == dailySum.startDay && ds.RecordType == TADailySumRecordType.Manual))
            {
                DailySumManualDays.Add(dailySum.startDay);
            }
            else
            {
                DailySumManualDays.Remove(dailySum.startDay);
            }

            return TADailySumRepository.Save(dailySum);
        }

        /// <summary>
        /// Carries a change in one comparative-saldo sum forward to later sums of the same setting
        /// and period. It does this in memory and through TADailySumRepository.UpdateNext with the
        /// same differences.
        /// </summary>
        public int UpdateNextDailySums(TADailySum previousDailySum, int countDiff, int minutesDiff)
        {
            // Nothing to shift, so 0 is returned.
            if (countDiff == 0 && minutesDiff == 0)
            {
                return 0;
            }

            var setting = TADailySumRepository.GetSetting(previousDailySum.TADailySumSettingId);
            // Other sum types, and a setting the repository cannot find, are not chained.
            if (setting?.SumType != TADailySumType.ComparativeSaldo)
            {
                return 0;
            }

            // Walks later days in date order. Daily sums shift both their opening and closing
            // values and the walk continues; the first Manual sum shifts only its opening values
            // and ends the walk. Example: minutesDiff 30 over Daily, Daily, Manual, Daily adds 30
            // to both minute values of the first two and 30 to the Manual's initial minutes, and
            // leaves the last Daily unchanged.
            foreach (var day in DailySums.Where(ds => ds.TADailySumSettingId == previousDailySum.TADailySumSettingId && ds.TADailySumPeriodId == previousDailySum.TADailySumPeriodId && ds.startDay > previousDailySum.startDay).OrderBy(ds => ds.startDay))
            {
                switch (day.RecordType)
                {
                    case TADailySumRecordType.Daily:
                    {
                        day.InitialCount += countDiff;
                        day.InitialMinutes += minutesDiff;
                        day.ClosingCount += countDiff;
                        day.ClosingMinutes += minutesDiff;
                        continue;
                    }
                    case TADailySumRecordType.Manual:
                    {
                        day.InitialCount += countDiff;
                        day.InitialMinutes += minutesDiff;
                        break;
                    }
                }

                // Reached after a Manual sum or any other record type, ending the walk.
                break;
            }

            // The repository's return value is passed on; the in-memory changes above do not
            // affect it.
            return TADailySumRepository.UpdateNext(previousDailySum, countDiff, minutesDiff);
        }

        public int DeleteDailySum(TADailySum dailySum)
        {
            // A sum not in the list is neither deleted nor written, and 0 is returned.
            if (!this.DailySums.Remove(dailySum))
            {
                return 0;
            }

            // Recomputed as in SaveDailySum, from the sums left for that day.
            if (this.DailySums.Any(ds => ds.startDay == dailySum.startDay && ds.RecordType == TADailySumRecordType.Manual))
            {
                DailySumManualDays.Add(dailySum.startDay);
            }
            else
            {
                DailySumManualDays.Remove(dailySum.startDay);
            }

            return TADailySumRepository.Delete(dailySum);
        }

        /// <summary>
        /// Deletes Initial and Daily sums within the change range and Manual sums within the manual
        /// range. It then deletes periods that the repository reports unused in the change range.
        /// An empty settingIds means all settings.
        /// </summary>
        public int DeleteDailySums(DateTime fromDateChange, DateTime toDateChange, DateTime fromDateManual, DateTime toDateManual, params int[] settingIds)
        {
            var dailySumsToBeDeleted = new List<TADailySum>();

            foreach (var dailySum in this.DailySums.Where(ds => settingIds.Length == 0 || settingIds.Contains(ds.TADailySumSettingId)))
            {
                switch (dailySum.RecordType)
                {
                    case TADailySumRecordType.Initial:
                    case TADailySumRecordType.Daily:
                    {
                        // Initial comparative-saldo sums on the user's TA start day, or on the
                        // first day of a loaded period they belong to, are kept.
                        if (dailySum.RecordType == TADailySumRecordType.Initial)
                        {
                            var setting = TADailySumRepository.GetSetting(dailySum.TADailySumSettingId);
                            if (setting?.SumType == TADailySumType.ComparativeSaldo && (dailySum.startDay == this.User.TAStartDate || this.DailySumPeriods.Any(p => p.Id == dailySum.TADailySumPeriodId && p.DateFrom == dailySum.startDay)))
                            {
                                continue;
                            }
                        }

                        // Both ranges are inclusive; sums of other record types are not deleted by
                        // this method.
                        if (dailySum.startDay >= fromDateChange && dailySum.startDay <= toDateChange)
                        {
                            dailySumsToBeDeleted.Add(dailySum);
                        }
                        break;
                    }
                    case TADailySumRecordType.Manual:
                    {
                        if (dailySum.startDay >= fromDateManual && dailySum.startDay <= toDateManual)
                        {
                            dailySumsToBeDeleted.Add(dailySum);
                        }

                        break;
                    }
                }
            }

            var deleted = DeleteDailySums(dailySumsToBeDeleted);

            // Repository periods are matched to loaded ones by Id. An unused period that is not
            // loaded is skipped, since DeleteDailySumPeriods deletes only entries it can remove
            // from the list.
            var periodsToBeDeleted = TADailySumRepository.GetUnusedPeriods(User.Id, fromDateChange, toDateChange).SelectMany(dsp => this.DailySumPeriods.Where(p => p.Id == dsp.Id)).ToList();
            deleted += DeleteDailySumPeriods(periodsToBeDeleted);

            return deleted;
        }

        /// <summary>
        /// Deletes in batches of 500 ids. With 1234 sums iter is 2 and the batches hold 500, 500
        /// and 234; with 1000 the third batch is empty and writes nothing. Only sums found in
        /// DailySums are deleted from the table, and the return value counts those.
        /// </summary>
        public int DeleteDailySums(List<TADailySum> dailySums)
        {
            int deleted = 0;

            if (dailySums.Count == 0)
                return deleted;

            int start = 0;
            int iter = dailySums.Count / 500;

            while (start <= iter)
            {
                int first = start * 500;
                int count = Math.Min(dailySums.Count - first, 500);
                var l = dailySums.GetRange(first, count);

                var ids = new List<int>();
                foreach (var dailySum in l)
                    if (this.DailySums.Remove(dailySum))
                        ids.Add(dailySum.Id);

                if (ids.Count > 0)
                {
                    deleted += ids.Count;
                    // The ids are integers joined into the IN list.
                    TADailySumMap.DeleteAllWhere($"WHERE Id IN ({string.Join(',', ids)})");
                }

                start++;
            }

            // Rebuilt once, after all batches.
            DailySumManualDays = [.. this.DailySums.Where(s => s.RecordType == TADailySumRecordType.Manual).Select(s => s.startDay)];

            return deleted;
        }

        /// <summary>
        /// Returns the periods of this setting that contain date: stored ones from DailySumPeriods
        /// plus new, unstored ones for any not yet known.
        /// </summary>
        public List<TADailySumPeriod> GetOrCreatePeriods(TADailySumSetting setting, DateTime date)
        {
            // Settings without a period type get no periods.
            if (setting.PeriodType == TADailySumPeriodType.None)
            {
                return new List<TADailySumPeriod>();
            }

            // No periods when the period before date starts after the clock value, so nothing is
            // created for a date whose previous period still lies in the future.
            var lastPeriod = new TADailySumPeriod(User, setting, setting.GetPreviousPeriod(date));

            if (lastPeriod.DateFrom > this.Now)
            {
                return new List<TADailySumPeriod>();
            }

            // Stored periods covering date; the loop below adds only unknown ones, matched by
            // setting and DateFrom.
            var periods = GetDailySumPeriods(setting.Id, date, date);

            TADailySumPeriod? last = null;
            // Walks from the initial period for date through GetNextPeriod while the period
            // contains date. The check against the last start stops the walk if GetNextPeriod
            // returns a period with the same start.
            for (TADailySumPeriod period = new TADailySumPeriod(User, setting, setting.GetInitialPeriod(date));
                period.DateFrom <= date && period.DateTo >= date && period.DateFrom != last?.DateFrom;
                last = period,
                period = new TADailySumPeriod(User, setting, setting.GetNextPeriod(period.DateFrom)))
            {
                if (!this.DailySumPeriods.Any(dsp => dsp.TADailySumSettingId == period.TADailySumSettingId && dsp.DateFrom == period.DateFrom))
                {
                    periods.Add(period);
                }
            }

            return periods;
        }

        /// <summary>
        /// Overlap test with inclusive ends.
        /// </summary>
        public List<TADailySumPeriod> GetDailySumPeriods(int settingId, DateTime dateFrom, DateTime dateTo)
        {
            return DailySumPeriods.FindAll(dsp => dsp.TADailySumSettingId == settingId && dsp.DateFrom <= dateTo && dsp.DateTo >= dateFrom);
        }

        /// <summary>
        /// Sums one period's records into a single TADailySum: initial values from the year
        /// containing dateFrom, day values as of dateTo, and closing values from the last record.
        /// With no records all values stay as in a new TADailySum.
        /// </summary>
        public TADailySum GetDailySumPeriodState(TADailySumPeriod period, DateTime dateFrom, DateTime dateTo)
        {
            var ret = new TADailySum();

            var firstYear = DateTimeUtils.GetFirstDayOfYear(dateFrom);

            // Walked in date order, so later records override earlier ones in each field.
            foreach (var ds in this.DailySums.Where(ds => ds.TADailySumSettingId == period.TADailySumSettingId && ds.TADailySumPeriodId == period.Id).OrderBy(ds => ds.startDay))
            {
                // The closing values of the last record before 1 January carry in as the year's
                // opening values, unless a record on 1 January supplies its own opening values
                // below.
                if (ds.startDay < firstYear)
                {
                    ret.InitialCount = ds.ClosingCount;
                    ret.InitialMinutes = ds.ClosingMinutes;
                }

                if (ds.startDay == firstYear)
                {
                    ret.InitialCount = ds.InitialCount;
                    ret.InitialMinutes = ds.InitialMinutes;
                }

                // Day values end as the closing values of the last record on or before dateTo.
                if (ds.startDay <= dateTo)
                {
                    ret.DayCount = ds.ClosingCount;
                    ret.DayMinutes = ds.ClosingMinutes;
                }

                // Closing values end as those of the last record of the period.
                ret.ClosingCount = ds.ClosingCount;
                ret.ClosingMinutes = ds.ClosingMinutes;
            }

            return ret;
        }

        /// <summary>
        /// Stores a period and its fresh sums and returns those sums. It returns an empty list when
        /// the period lies outside the period range or is already in DailySumPeriods.
        /// </summary>
        public List<TADailySum> CreateDailySumPeriod(TADailySumSetting dailySumSetting, TADailySumPeriod dailySumPeriod)
        {
            if (dailySumPeriod.DateFrom > this.LoadedDailySumPeriodEnd || dailySumPeriod.DateTo < this.LoadedDailySumPeriodStart)
            {
                return new List<TADailySum>();
            }

            // Contains uses the period's Equals.
            if (this.DailySumPeriods.Contains(dailySumPeriod))
            {
                return new List<TADailySum>();
            }

            this.DailySumPeriods.Add(dailySumPeriod);
            // The repository builds the period's sums for this user, setting and clock; they are
            // appended to DailySums.
            List<TADailySum> dsps = TADailySumRepository.ResetPeriod(User, dailySumSetting, dailySumPeriod, this.Now);
            this.DailySums.AddRange(dsps);
            return dsps;
        }

        /// <summary>
        /// Asks the repository to clear every loaded period whose setting still exists, then
        /// reloads all daily-sum data. Returns the summed repository counts.
        /// </summary>
        public int ClearDailySumPeriods()
        {
            var cleared = 0;

            foreach (var dailySumPeriod in this.DailySumPeriods)
            {
                var dailySumSetting = TADailySumRepository.GetSetting(dailySumPeriod.TADailySumSettingId);
                if (dailySumSetting is not null)
                {
                    cleared += TADailySumRepository.ClearPeriod(User, dailySumSetting, dailySumPeriod);
                }
            }

            LoadDailySums();

            return cleared;
        }

        /// <summary>
        /// Uses the same 500-id batching as DeleteDailySums; only periods removed from
        /// DailySumPeriods are deleted from the table.
        /// </summary>
        public int DeleteDailySumPeriods(List<TADailySumPeriod> dailySumPeriods)
        {
            int deleted = 0;

            if (dailySumPeriods.Count == 0)
                return deleted;

            int start = 0;
            int iter = dailySumPeriods.Count / 500;

            while (start <= iter)
            {
                int first = start * 500;
                int count = Math.Min(dailySumPeriods.Count - first, 500);
                var l = dailySumPeriods.GetRange(first, count);

                var ids = new List<int>();
                foreach (var dailySumPeriod in l)
                    if (this.DailySumPeriods.Remove(dailySumPeriod))
                        ids.Add(dailySumPeriod.Id);

                if (ids.Count > 0)
                {
                    deleted += ids.Count;
                    TADailySumPeriodMap.DeleteAllWhere($"WHERE Id IN ({string.Join(',', ids)})");
                }

                start++;
            }

            return deleted;
        }


        /// <summary>
        /// Reads all statistics, not only those the user has.
        /// </summary>
        private void LoadStatisticIds()
        {
            var statistics = StatisticsRepository.GetAll();
            foreach (var s in statistics)
            {
                if (s.CountDrive)
                    this.CountDriveStatisticIds.Add(s.Id);
            }
        }

        /// <summary>
        /// Must run after LoadStatisticIds, because intervals of drive-counting statistics are left
        /// out of both auto sets. As a result, a drive interval does not mark a day as auto entry
        /// or exit.
        /// </summary>
        private void LoadIntervalIds()
        {
            var intervals = TimetablesRepository.GetAllIntervals();

            foreach (var interval in intervals)
            {
                if (CountDriveStatisticIds.Contains(interval.StatisticId))
                    continue;

                if (interval.IsAutoEntry)
                    AutoEntryIntervalIds.Add(interval.Id);

                if (interval.IsAutoExit)
                    AutoExitIntervalIds.Add(interval.Id);
            }
        }

        /// <summary>
        /// Builds the three access lookups for the loaded range. Earlier entries are cleared first,
        /// so repeated calls do not meet existing keys.
        /// </summary>
        private void LoadTimetables()
        {
            AccessRevisions.Clear();
            UserAccessGroups.Clear();
            Accesses.Clear();

            var accessRevisions = AccessRevisionsRepository.GetAllForUser(User.Id, LoadedStart, LoadedEnd);
            var userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByUserId(User.Id, LoadedStart, LoadedEnd);
            var accessess = AccessGroupsRepository.GetAccessesForUserTA(User.Id, LoadedStart, LoadedEnd);

            // Revisions are sorted by date before grouping, and GroupBy keeps that order inside
            // each group.
            foreach (var revisionGroup in accessRevisions.OrderBy(r => r.RevisionDate).GroupBy(r => r.GroupId))
            {
                var revisions = revisionGroup.ToArray();
                for (int i = 0; i < revisions.Length; i++)
                {
                    var r = revisions[i];

                    // A revision covers from its own date, or LoadedStart if later, to the day
                    // before the next revision of its group, or LoadedEnd. With revisions on the
                    // 1st and 10th of a loaded month, the first covers the 1st to the 9th and the
                    // second the 10th to the month end. Two revisions on one date give the first
                    // an empty span, so each day gets one entry.
                    DateTime start = LoadedStart;
                    DateTime end = LoadedEnd;
                    if (start < r.RevisionDate)
                    {
                        start = r.RevisionDate;
                    }
                    if (i < revisions.Length-1)
                    {
                        DateTime next = revisions[i + 1].RevisionDate.AddDays(-1);
                        if (end > next)
                        {
                            end = next;
                        }
                    }

                    for (DateTime dt = start; dt <= end; dt = dt.AddDays(1))
                    {
                        var k = new AccessRevisionKey(r.GroupId, dt);
                        this.AccessRevisions.Add(k, r);
                    }
                }
            }

            // The groups of each revision are split by card in ascending Id order; a null card is
            // stored under an empty string.
            foreach (var ug in userAccessGroups.OrderBy(ug => ug.Id).GroupBy(ug => ug.AccessRevisionId))
            {
                var revisionId = ug.Key;
                var baseLine = true;
                foreach (var l in ug.GroupBy(ug => ug.CardNumber))
                {
                    var cardNumber = l.Key ?? string.Empty;
                    var groups = l.ToList();
                    var k = new UserAccessGroupKey(revisionId, cardNumber);
                    this.UserAccessGroups.Add(k, groups);

                    // The first card's groups also become the revision's fallback, which
                    // GetUserAccessGroups reaches with a null card.
                    if (baseLine)
                    {
                        baseLine = false;
                        k = new UserAccessGroupKey(revisionId, null);
                        this.UserAccessGroups.Add(k, groups);
                    }
                }
            }

            // For each revision and place only the lowest-Id access is kept.
            foreach (var aa in accessess.OrderBy(a => a.Id).GroupBy(a => a.AccessRevisionId))
            {
                var revisionId = aa.Key;
                var baseLine = true;

                foreach (var pa in aa.GroupBy(a => a.Place))
                {
                    var placeId = pa.Key;
                    var access = pa.First();
                    var k = new AccessKey(revisionId, access.Place);
                    Accesses.Add(k, access);

                    // The first place in Id order is also stored under place 0, which lookups
                    // without a place use.
                    if (baseLine)
                    {
                        baseLine = false;
                        k = new AccessKey(revisionId, 0);
                        Accesses.Add(k, access);
                    }
                }
            }
        }

        /// <summary>
        /// Builds the shift lookups for the loaded range. Without the shifts license all shift
        /// lookups stay empty and GetTimetableId goes straight to the access revisions.
        /// </summary>
        public void LoadShifts()
        {
            if (!HasCodeksAddonShiftsLicense)
                return;

            ShiftSchedules.Clear();
            ShiftStandbyIntervals.Clear();

            var shifts = ShiftsRepository.GetShifts(User.Id);
            var schedules = ShiftsRepository.GetShiftSchedules(User.Id, LoadedStart, LoadedEnd);
            var users = ShiftsRepository.GetShiftSchedulesUsers(User.Id, LoadedStart, LoadedEnd);

            // Shifts is replaced as a whole, while ShiftSchedules and ShiftStandbyIntervals were
            // cleared above.
            Shifts = shifts.ToDictionary(s => s.Id, s => s);

            var event_schedule = new Dictionary<int, ShiftSchedule>();
            // For each shift and day only the first schedule returned is kept; event_schedule maps
            // each kept schedule's Id for the assignment pass below.
            foreach (var schedules_shift in schedules.GroupBy(s => s.ShiftId))
            {
                int shiftId = schedules_shift.Key;
                foreach (var schedules_shift_day in schedules_shift.GroupBy(s => s.ScheduleDay))
                {
                    var day = schedules_shift_day.Key;
                    var schedule = schedules_shift_day.First();

                    event_schedule.Add(schedule.Id, schedule);

                    var k = new ShiftScheduleKey(shiftId, day);
                    this.ShiftSchedules.Add(k, schedule);
                }
            }

            // Assignments whose schedule was not kept or whose shift is unknown are skipped.
            foreach (var user in users)
            {
                if (!event_schedule.TryGetValue(user.ShiftScheduleId, out var schedule))
                {
                    continue;
                }

                if (!Shifts.TryGetValue(schedule.ShiftId, out var shift))
                {
                    continue;
                }

                switch (shift.ShiftType)
                {
                    // Standby assignments add intervals only when the shift is used for TA
                    // calculations and names an existing interval; they do not select the day's
                    // schedule.
                    case ShiftTypes.Standby:
                        {
                            if (!shift.UseForTACalculations)
                            {
                                continue;
                            }

                            if (user.IntervalId == 0)
                            {
                                continue;
                            }

                            var interval = TimetablesRepository.GetInterval(user.IntervalId);
                            if (interval is null)
                            {
                                continue;
                            }

                            if (!ShiftStandbyIntervals.TryGetValue(schedule.ScheduleDay.Date, out List<Interval> intervals))
                            {
                                intervals = new List<Interval>();
                                this.ShiftStandbyIntervals.Add(schedule.ScheduleDay.Date, intervals);
                            }

                            intervals.Add(interval);
                            break;
                        }
                    // Work shifts are neither collected nor selected here; their schedules stay
                    // reachable only under their own shift id.
                    case ShiftTypes.Work: { break; }
                    // Any other shift type competes for the day's key with shift 0. The first one
                    // seen takes the key, and a later one replaces it only when its shift's
                    // Position is lower. Example: Positions 3 and then 1 on one day leave the
                    // Position 1 schedule.
                    default:
                        {
                            var k = new ShiftScheduleKey(0, schedule.ScheduleDay);

                            if (!this.ShiftSchedules.TryGetValue(k, out var other))
                            {
                                this.ShiftSchedules.Add(k, schedule);
                                continue;
                            }

                            if (!Shifts.TryGetValue(other.ShiftId, out var otherShift))
                            {
                                continue;
                            }

                            if (shift.Position < otherShift.Position)
                            {
                                this.ShiftSchedules[k] = schedule;
                            }
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Without the drive-routes license the route lists stay empty and GetDriveRoute returns
        /// null.
        /// </summary>
        private void LoadDriveRoutes()
        {
            if (!HasCodeksAddonDriveRoutes)
                return;

            DriveRoutesSets.Clear();
            DriveRouteSetsData.Clear();

            // Takes the route in force on LoadedStart, then every route starting later within the
            // loaded range. A route starting exactly on LoadedStart can come only from the first
            // call.
            var currentDriveRoute = DriveRoutesRepository.GetDriveRouteValidOnDay(User.Id, LoadedStart);
            if (currentDriveRoute is not null)
                DriveRoutesSets.Add(currentDriveRoute);

            foreach (var driveRoute in DriveRoutesRepository.GetDriveRoutesForUser(User.Id))
            {
                if (driveRoute.ValidFrom > LoadedStart && driveRoute.ValidFrom <= LoadedEnd)
                    DriveRoutesSets.Add(driveRoute);
            }

            foreach (var routeSet in DriveRoutesSets)
            {
                DriveRouteSetsData.AddRange(DriveRoutesRepository.GetDriveRouteDataForRoute(routeSet.Id));
            }

            // Receipts use the requested range.
            DrivePeriodReceipts = UserDocumentsRepository.GetDocuments(RequestedStart, RequestedEnd, User.Id, UserDocumentTitle.DrivePeriod);
        }

        /// <summary>
        /// Entry data: the first route row from passage 0 to the place, or null when there is none.
        /// GetDriveRouteDataOut is the reverse.
        /// </summary>
        public DriveRouteData GetDriveRouteDataIn(int driveRouteId, int placeId)
        {
            return DriveRouteSetsData.FirstOrDefault(d => d.DriveRouteId == driveRouteId && d.FromPassageId == 0 && d.DestinationPassageId == placeId);
        }

        public DriveRouteData GetDriveRouteDataOut(int driveRouteId, int placeId)
        {
            return DriveRouteSetsData.FirstOrDefault(d => d.DriveRouteId == driveRouteId && d.FromPassageId == placeId && d.DestinationPassageId == 0);
        }

        /// <summary>
        /// Latest route whose ValidFrom is on or before date; null when none applies.
        /// </summary>
        public DriveRouteSet GetDriveRoute(DateTime date)
        {
            if (DriveRoutesSets.Count == 0)
                return null;

            var driveSet = DriveRoutesSets.Where(d => d.ValidFrom <= date).OrderByDescending(d => d.ValidFrom).FirstOrDefault();

            return driveSet;
        }

        /// <summary>
        /// First receipt whose validity holds date, with both ends inclusive; null when none does.
        /// </summary>
        public UserDocument GetValidDrivePeriodReceipt(DateTime date)
        {
            return DrivePeriodReceipts.Where(dpr => dpr.DocumentValidFrom <= date && dpr.DocumentValidTo >= date).FirstOrDefault();
        }

        /// <summary>
        /// Resolves timetable, obligation and region in one call; as in GetWorkObligation, a
        /// work-schedule obligation takes precedence over the timetable's hours.
        /// </summary>
        public Timetable GetTimetable(int placeId, DateTime revisionDate, string cardNumber, out int workObligation, out int regionId)
        {
            var timetable = GetTimetable(placeId, revisionDate, cardNumber);
            var calendarId = GetCalendarId(placeId, revisionDate, cardNumber);
            if (!WorkScheduleWorkObligations.TryGetValue(revisionDate, out workObligation))
            {
                workObligation = TAUtils.GetDayWorkHours(timetable, calendarId, revisionDate);
            }

            regionId = GetRegionId(placeId, revisionDate, cardNumber);

            return timetable;
        }

        /// <summary>
        /// Base timetable for the clock value: place 0 and no card take the base path of
        /// GetTimetableId.
        /// </summary>
        public Timetable GetTimetable()
        {
            var timetable = GetTimetable(0, Now, null);
            return timetable;
        }

        public Timetable GetTimetable(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            // Here a shift counts only when it is used for TA calculations.
            var timetable = GetTimetable(placeId, revisionDate, cardNumber, false);
            return timetable;
        }

        public Timetable GetTimetable(int placeId, DateTime revisionDate, string cardNumber, bool allShifts)
        {
            int timetableId = GetTimetableId(placeId, revisionDate, cardNumber, allShifts);
            var timetable = GetTimetable(timetableId);
            return timetable;
        }

        /// <summary>
        /// Resolution order: the day's shift timetable, then the user's own revision for the day,
        /// then each user access group's revision. A placeId of 0 or less asks for the base
        /// timetable; a positive placeId asks for that place's access. The result 0 means nothing
        /// was found or the access is disabled.
        /// </summary>
        public int GetTimetableId(int placeId, DateTime revisionDate, string cardNumber, bool allShifts)
        {
            if (HasCodeksAddonShiftsLicense)
            {
                var shift = GetShift(placeId, revisionDate, cardNumber);
                // allShifts lets a shift that is not used for TA calculations still supply its
                // timetable; a shift without a schedule that day falls through.
                if (shift is not null && (shift.UseForTACalculations || allShifts))
                {
                    int shiftTimetableId = GetShiftTimetableId(shift.Id, revisionDate);
                    if (shiftTimetableId > 0)
                    {
                        return shiftTimetableId;
                    }
                }
            }

            bool findBase = placeId <= 0;

            // GroupId 0 holds the user's own revision per day; a day outside the loaded range has
            // none and yields 0.
            var rk = new AccessRevisionKey(0, revisionDate);
            if (!AccessRevisions.TryGetValue(rk, out var revision))
            {
                return 0;
            }

            // For the base, the revision's timetable counts only when TimetablesRepository marks
            // it as time attendance.
            if (findBase && TimetablesRepository.IsTimeAttendance(revision.TimetableId))
            {
                return revision.TimetableId;
            }

            var k = new AccessKey(revision.Id, placeId);
            // A place-specific access of the user's own revision is checked before any group.
            if (!findBase && Accesses.TryGetValue(k, out var access))
            {
                return GetTimetableId(access);
            }

            // The card's groups, or else the revision's fallback groups, are tried in Id order.
            // The first group whose revision has no entry for the day ends the search with 0.
            var ugs = GetUserAccessGroups(revision.Id, cardNumber);
            foreach (var ug in ugs)
            {
                var urk = new AccessRevisionKey(ug.Aid, revisionDate);
                if (!AccessRevisions.TryGetValue(urk, out var urevision))
                {
                    return 0;
                }

                if (findBase && TimetablesRepository.IsTimeAttendance(urevision.TimetableId))
                {
                    return urevision.TimetableId;
                }

                var uk = new AccessKey(urevision.Id, placeId);
                // Place lookup in a group revision; for placeId 0 this finds that revision's
                // baseline access.
                if (Accesses.TryGetValue(uk, out var uaccess))
                {
                    return GetTimetableId(uaccess);
                }
            }

            // Last resort for the base: the user's own revision's access under placeId, which for
            // 0 is its baseline access.
            if (findBase && Accesses.TryGetValue(k, out access))
            {
                return GetTimetableId(access);
            }

            return 0;
        }

        private int GetTimetableId(Access access)
        {
            // A disabled access yields timetable id 0.
            if (access.DisableAccess)
            {
                return 0;
            }

            return access.Timetable;
        }

        private Timetable GetTimetable(int timetableId)
        {
            var tt = TimetablesRepository.Get(timetableId);
            if (tt is null)
            {
                return BlankTimetable;
            }

            return tt;
        }

        /// <summary>
        /// Tries the card-specific groups first, then the revision's fallback, and otherwise
        /// returns an empty list.
        /// </summary>
        private List<UserAccessGroup> GetUserAccessGroups(int revisionId, string cardNumber)
        {
            var k = new UserAccessGroupKey(revisionId, cardNumber);
            if (UserAccessGroups.TryGetValue(k, out List<UserAccessGroup> uags))
            {
                return uags;
            }

            k = new UserAccessGroupKey(revisionId, null);
            if (UserAccessGroups.TryGetValue(k, out uags))
            {
                return uags;
            }

            return new List<UserAccessGroup>();
        }

        /// <summary>
        /// The calendar comes from the user's own revision, or else from the first group revision
        /// with a positive CalendarId; 0 when there is none.
        /// </summary>
        public int GetCalendarId(int placeId, DateTime revisionDate, string cardNumber)
        {
            var rk = new AccessRevisionKey(0, revisionDate);
            if (!AccessRevisions.TryGetValue(rk, out var revision))
            {
                return 0;
            }

            if (revision.CalendarId > 0)
            {
                return revision.CalendarId;
            }

            var ugs = GetUserAccessGroups(revision.Id, cardNumber);
            foreach (var ug in ugs)
            {
                var urk = new AccessRevisionKey(ug.Aid, revisionDate);
                if (!AccessRevisions.TryGetValue(urk, out var urevision))
                {
                    return 0;
                }

                if (urevision.CalendarId > 0)
                {
                    return urevision.CalendarId;
                }
            }

            return 0;
        }

        /// <summary>
        /// Same search as GetCalendarId, but for RegionId.
        /// </summary>
        public int GetRegionId(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            var rk = new AccessRevisionKey(0, revisionDate);
            if (!AccessRevisions.TryGetValue(rk, out var revision))
            {
                return 0;
            }

            if (revision.RegionId > 0)
            {
                return revision.RegionId;
            }

            var ugs = GetUserAccessGroups(revision.Id, cardNumber);
            foreach (var ug in ugs)
            {
                var urk = new AccessRevisionKey(ug.Aid, revisionDate);
                if (!AccessRevisions.TryGetValue(urk, out var urevision))
                {
                    return 0;
                }

                if (urevision.RegionId > 0)
                {
                    return urevision.RegionId;
                }
            }

            return 0;
        }

        /// <summary>
        /// For each day of the inclusive range, lists the schedule of the shift that GetShift
        /// resolves for place 0 and no card. A day is included only when that shift is individual
        /// to this user (ForUserId equals User.Id) and has a schedule that day.
        /// </summary>
        public List<ShiftSchedule> GetIndividualShiftSchedules(DateTime startDay, DateTime endDay)
        {
            var l = new List<ShiftSchedule>();

            for (var d = startDay; d <= endDay; d = d.AddDays(1))
            {
                var shift = GetShift(0, d, null);
                if (shift is null)
                    continue;

                if (shift.ForUserId != this.User.Id)
                    continue;

                var k = new ShiftScheduleKey(shift.Id, d);
                if (!ShiftSchedules.TryGetValue(k, out var schedule))
                    continue;

                l.Add(schedule);
            }

            return l;
        }

        public Shift GetShift(int placeId, DateTime revisionDate, string cardNumber)
        {
            int shiftId = GetShiftId(placeId, revisionDate, cardNumber);
            if (Shifts.TryGetValue(shiftId, out var shift))
            {
                return shift;
            }
            return null;
        }

        /// <summary>
        /// A shift selected from the user's schedule assignments for the day comes first, then the
        /// shift of the user's own revision, then the first group revision that has one; 0 when
        /// there is none.
        /// </summary>
        public int GetShiftId(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            var k = new ShiftScheduleKey(0, revisionDate);
            if (ShiftSchedules.TryGetValue(k, out var schedule))
            {
                return schedule.ShiftId;
            }

            var rk = new AccessRevisionKey(0, revisionDate);
            if (!AccessRevisions.TryGetValue(rk, out var revision))
            {
                return 0;
            }

            if (revision.ShiftId > 0)
            {
                return revision.ShiftId;
            }

            var ugs = GetUserAccessGroups(revision.Id, cardNumber);
            foreach (var ug in ugs)
            {
                var urk = new AccessRevisionKey(ug.Aid, revisionDate);
                if (!AccessRevisions.TryGetValue(urk, out var urevision))
                {
                    return 0;
                }

                if (urevision.ShiftId > 0)
                {
                    return urevision.ShiftId;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns 0 when the shift has no kept schedule that day.
        /// </summary>
        public int GetShiftTimetableId(int shiftId, DateTime revisionDate)
        {
            var k = new ShiftScheduleKey(shiftId, revisionDate);
            if (ShiftSchedules.TryGetValue(k, out var schedule))
            {
                return schedule.TimetableId;
            }

            return 0;
        }

        /// <summary>
        /// Returns the stored list itself, so a caller's changes alter the lookup; days without
        /// standby get a new empty list.
        /// </summary>
        public List<Interval> GetShiftStandbyIntervals(DateTime revisionDate)
        {
            if (ShiftStandbyIntervals.TryGetValue(revisionDate.Date, out var intervals))
            {
                return intervals;
            }

            return new List<Interval>();
        }

        /// <summary>
        /// Returns the work-schedule sum when the day has one, else the timetable's day hours for
        /// the resolved calendar.
        /// </summary>
        public int GetWorkObligation(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            if (this.WorkScheduleWorkObligations.TryGetValue(revisionDate, out var workSchedule))
            {
                return workSchedule;
            }

            var timetable = GetTimetable(placeId, revisionDate, cardNumber);
            var calendarId = GetCalendarId(placeId, revisionDate, cardNumber);

            return TAUtils.GetDayWorkHours(timetable, calendarId, revisionDate);
        }

        /// <summary>
        /// The comparative obligation comes from the timetable's comparative timetable when that
        /// exists, computed with calendar id 0. Otherwise it equals GetWorkObligation.
        /// </summary>
        public int GetComparativeWorkObligation(int placeId, DateTime revisionDate, string cardNumber)
        {
            var workTimetable = GetTimetable(placeId, revisionDate, cardNumber);
            var comparativeTimetable = TimetablesRepository.Get(workTimetable.ComparativeTimetableId);
            if (comparativeTimetable == null)
            {
                if (this.WorkScheduleWorkObligations.TryGetValue(revisionDate, out var workSchedule))
                {
                    return workSchedule;
                }

                var calendarId = GetCalendarId(placeId, revisionDate, cardNumber);
                return TAUtils.GetDayWorkHours(workTimetable, calendarId, revisionDate);
            }
            else
                return TAUtils.GetDayWorkHours(comparativeTimetable, 0, revisionDate);
        }

        /// <summary>
        /// When leave is not counted by hours, a leave day is worth the timetable's fixed
        /// LeaveDayHours; otherwise it is worth the day's work obligation.
        /// </summary>
        public int GetLeaveDayHours(int placeId, DateTime revisionDate, string cardNumber)
        {
            var timetable = GetTimetable(placeId, revisionDate, cardNumber);
            if (!timetable.CoutLeaveByHours)
            {
                return timetable.LeaveDayHours;
            }
            else
            {
                if (this.WorkScheduleWorkObligations.TryGetValue(revisionDate, out var workSchedule))
                {
                    return workSchedule;
                }

                var calendarId = GetCalendarId(placeId, revisionDate, cardNumber);
                return TAUtils.GetDayWorkHours(timetable, calendarId, revisionDate);
            }
        }

        public Statistic GetStatistic(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            return GetStatistic(placeId, revisionDate, cardNumber, out var dataSource);
        }

        /// <summary>
        /// Starts from the timetable default. On a workday, and while the current statistic allows
        /// overwrite, matching records from four sources replace it in turn: automatic statistics,
        /// leave announcements, presence announcements and NewStat import commands. A later source
        /// can therefore override an earlier one only if the earlier result has Overwrite set.
        /// </summary>
        public Statistic GetStatistic(int placeId, DateTime revisionDate, string cardNumber, out WorktimesDataSource dataSource)
        {
            var timetable = GetTimetable(placeId, revisionDate, cardNumber, out var workObligation, out var regionId);
            Statistic stat = GetDefaultStatistic(placeId, revisionDate, cardNumber, timetable, workObligation, regionId);
            dataSource = WorktimesDataSource.Timetable;

            // A default that forbids overwrite, or a holiday or rest day, is final and keeps the
            // data source Timetable.
            if (!stat.Overwrite || !IsWorkday(placeId, revisionDate, cardNumber))
            {
                return stat;
            }

            // An open-ended record, with end MinValue, applies only to days before the clock's
            // date; records marked IgnoreInTA are skipped.
            foreach (var a in AutomaticStatistics.Where(a => !a.IgnoreInTA && a.fromDate <= revisionDate && (a.toDate >= revisionDate || (a.toDate == DateTime.MinValue && revisionDate < Now.Date))))
            {
                if (!stat.Overwrite)
                {
                    return stat;
                }
                dataSource = WorktimesDataSource.AutomaticStatistic;
                // Statistic id 0 maps to TASettings.StatisticLeave. An id the repository cannot
                // find leaves stat unchanged, although the data source has already been switched.
                if (a.StatId == 0)
                {
                    stat = TASettings.StatisticLeave;
                }
                else
                {
                    var s = StatisticsRepository.GetById(a.StatId);
                    if (s is not null)
                    {
                        stat = s;
                        continue;
                    }
                }
            }

            foreach (var la in LeaveAnnounces.Where(la => !la.IgnoreInTA && la.DateFrom <= revisionDate && (la.DateTo >= revisionDate || (la.DateTo == DateTime.MinValue && revisionDate < Now.Date))))
            {
                if (!stat.Overwrite)
                {
                    return stat;
                }
                dataSource = WorktimesDataSource.LeaveAnnouncement;
                if (la.StatisticId == 0)
                {
                    stat = TASettings.StatisticLeave;
                }
                else
                {
                    var s = StatisticsRepository.GetById(la.StatisticId);
                    if (s is not null)
                    {
                        stat = s;
                        continue;
                    }
                }
            }

            foreach (var pa in PresenceAnnounces.Where(pa => !pa.IgnoreInTA && pa.DateFrom <= revisionDate && (pa.DateTo >= revisionDate || (pa.DateTo == DateTime.MinValue && revisionDate < Now.Date))))
            {
                if (!stat.Overwrite)
                {
                    return stat;
                }
                // Presence announcements also report WorktimesDataSource.LeaveAnnouncement as
                // their source.
                dataSource = WorktimesDataSource.LeaveAnnouncement;
                if (pa.StatisticId == 0)
                {
                    stat = TASettings.StatisticLeave;
                }
                else
                {
                    var s = StatisticsRepository.GetById(pa.StatisticId);
                    if (s is not null)
                    {
                        stat = s;
                        continue;
                    }
                }
            }

            // Only commands whose Operation string equals NewStat are used, in ascending Rec
            // order, so a later command overrides an earlier one while overwrite is allowed.
            foreach (var c in this.Commands.Where(c => !c.IgnoreInTA && c.ParsedDateFrom <= revisionDate && (c.ParsedDateTo >= revisionDate || (c.ParsedDateTo == DateTime.MinValue && revisionDate < Now.Date)) && c.Operation == ImportCommandOperation.NewStat.ToString()).OrderBy(c => c.Rec))
            {
                if (!stat.Overwrite)
                {
                    return stat;
                }
                dataSource = WorktimesDataSource.Command;
                if (c.ParsedStatId == 0)
                {
                    stat = TASettings.StatisticLeave;
                }
                else
                {
                    var s = StatisticsRepository.GetById(c.ParsedStatId);
                    if (s is not null)
                    {
                        stat = s;
                        continue;
                    }
                }
            }

            return stat;
        }

        public Statistic GetDefaultStatistic(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            var timetable = GetTimetable(placeId, revisionDate, cardNumber, out var workObligation, out int regionId);
            Statistic stat = GetDefaultStatistic(placeId, revisionDate, cardNumber, timetable, workObligation, regionId);
            return stat;
        }

        /// <summary>
        /// Checks holiday, then weekend, then a day with obligation, then a day without. A holiday
        /// wins when there is obligation or the day is not a weekend: a holiday Saturday with no
        /// obligation gives the weekend statistic, and with obligation the holiday statistic.
        /// Wo0IgnoreHd and IgnoreWeekends on the timetable switch those checks off.
        /// </summary>
        private Statistic GetDefaultStatistic(int placeId, DateTime revisionDate, string cardNumber, Timetable timetable, int workObligation, int regionId)
        {
            bool holiday = !timetable.Wo0IgnoreHd && HolidayRepository.IsHoliday(revisionDate, regionId);
            bool weekend = !timetable.IgnoreWeekends && DateTimeUtils.IsWeekend(revisionDate);
            bool presence = workObligation > 0;

            if (holiday && (presence || !weekend))
            {
                return TASettings.StatisticHoliday;
            }

            if (weekend)
            {
                return TASettings.StatisticWeekend;
            }

            // A day with obligation and no other reason gets the not-present statistic.
            if (presence)
            {
                return TASettings.StatisticNotPresent;
            }

            // A day without obligation gets the timetable's NoWOStatId, or not present when that
            // id does not resolve.
            var stat = StatisticsRepository.GetById(timetable.NoWOStatId);
            if (stat is null)
            {
                return TASettings.StatisticNotPresent;
            }

            return stat;
        }

        /// <summary>
        /// Statistic ids of the day's records, skipping temporary intervals generated from the
        /// timetable.
        /// </summary>
        public HashSet<int> GetDayStatisticIds(DateTime revisionDate)
        {
            var inConfirmedStats = new HashSet<int>();
            var worktimes = GetWorktimes(revisionDate);
            foreach (var w in worktimes.Where(w => w.StatId > 0))
            {
                if (w.master == WorktimesRecordType.TempInterwall && w.datasource == WorktimesDataSource.Timetable)
                    continue;

                inConfirmedStats.Add(w.StatId);
            }
            return inConfirmedStats;
        }
        
        /// <summary>
        /// Counts WorkTime records, not days, whose day has a positive obligation at the record's
        /// entry place; WorkTime2 records are not counted.
        /// </summary>
        public int GetWorkObligationCount(DateTime from, DateTime to)
        {
            var wds = GetWorktimes(from, to, WorktimesRecordType.WorkTime);
            return wds.Count(w => !IsRestday(w.EventInPlaceId, w.startDay, null));
        }

        /// <summary>
        /// Same count, but the day must also not be a holiday.
        /// </summary>
        public int GetWorkdayCount(DateTime from, DateTime to)
        {
            var wds = GetWorktimes(from, to, WorktimesRecordType.WorkTime);
            return wds.Count(w => IsWorkday(w.EventInPlaceId, w.startDay, null));
        }

        /// <summary>
        /// A workday has no holiday and a positive work obligation.
        /// </summary>
        public bool IsWorkday(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            return !IsHoliday(placeId, revisionDate, cardNumber) && !IsRestday(placeId, revisionDate, cardNumber);
        }

        public bool IsWeekend(int placeId, DateTime revisionDate, string cardNumber)
        {
            var timetable = GetTimetable(placeId, revisionDate, cardNumber);
            if (timetable.IgnoreWeekends)
            {
                return false;
            }

            return DateTimeUtils.IsWeekend(revisionDate);
        }

        public bool IsHoliday(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            var timetable = GetTimetable(placeId, revisionDate, cardNumber);
            if (timetable.Wo0IgnoreHd)
            {
                return false;
            }

            int regionId = GetRegionId(placeId, revisionDate, cardNumber);
            return HolidayRepository.IsHoliday(revisionDate, regionId);
        }

        /// <summary>
        /// A rest day has zero work obligation.
        /// </summary>
        public bool IsRestday(int placeId, DateTime revisionDate, string cardNumber = null)
        {
            int workObligation = GetWorkObligation(placeId, revisionDate, cardNumber);
            return workObligation == 0;
        }

        /// <summary>
        /// Compares dates only, ignoring time parts.
        /// </summary>
        public int GetIntervalDriveCount(DateTime startDay)
        {

            return Worktimes
                .Count(w => w.startDay.Date == startDay.Date
                    && w.master == WorktimesRecordType.IntervalWork
                    && CountDriveStatisticIds.Contains(w.StatId)
                );
        }

        /// <summary>
        /// Compares the day's first entry time with the InTime of records whose interval is an
        /// automatic entry. GetFirstDayEntry creates and saves a WorkTime record when the day has
        /// none.
        /// </summary>
        public bool IsAutoEntry(DateTime startDay)
        {
            DateTime inTime = GetFirstDayEntry(startDay);

            return Worktimes
                .Any(w => w.startDay.Date == startDay.Date
                    && w.InTime == inTime
                    && AutoEntryIntervalIds.Contains(w.IntervalId)
                );
        }

        /// <summary>
        /// Mirrors IsAutoEntry for the last exit, and likewise creates a day record when none
        /// exists.
        /// </summary>
        public bool IsAutoExit(DateTime startDay)
        {
            DateTime outTime = GetLastDayExit(startDay);

            return Worktimes
                .Any(w => w.startDay.Date == startDay.Date
                    && w.OutTime == outTime
                    && AutoExitIntervalIds.Contains(w.IntervalId)
                );
        }

        /// <summary>
        /// True when a hardware event referenced by the correction, old or new, is used by a record
        /// on another day within startDay to endDay, and that day has manual changes.
        /// </summary>
        public bool CheckEventsInUse(TaCorrection taCorrection, DateTime startDay, DateTime endDay)
        {
            var from = startDay.Date;
            var to = endDay.Date.AddDays(1);

            var hweIds = new HashSet<int>();
            foreach (var detail in taCorrection.Details)
            {
                if (detail.OldHardwareEventId.HasValue)
                    hweIds.Add(detail.OldHardwareEventId.Value);

                if (detail.NewHardwareEventId.HasValue)
                    hweIds.Add(detail.NewHardwareEventId.Value);
            }

            // The correction's own day is excluded; endDay is included through an exclusive bound
            // one day later.
            foreach (var worktime in Worktimes.Where(w => w.startDay != taCorrection.StartDay && w.startDay >= from && w.startDay < to))
            {
                if (hweIds.Contains(worktime.EventInHweId) && CheckManualChanges(worktime.startDay, worktime.startDay))
                {
                    return true;
                }

                if (hweIds.Contains(worktime.EventOutHweId) && CheckManualChanges(worktime.startDay, worktime.startDay))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Decides whether a record counts as manually changed, which keeps days from deletion and
        /// drives conflict checks. Hand-entered counts, changed intervals or a Manual daily sum on
        /// the day make it changed; otherwise it needs a changed in time, out time or statistic.
        /// </summary>
        public bool IsChanged(Worktime worktime)
        {
            if (worktime.IntervalsChanged || worktime.isHandDriveCount || worktime.isHandLunchCount || worktime.isHandLunch2Count)
                return true;

            if (DailySumManualDays.Contains(worktime.startDay))
                return true;

            if (!worktime.InChanged && !worktime.OutChanged && !worktime.StatChanged)
                return false;

            // A statistic set from an import command on a loaded command day is not treated as a
            // manual change. CommandDays covers only the requested range and is empty without
            // documents, so outside it such records count as changed.
            if (worktime.datasource == WorktimesDataSource.Command && this.CommandDays.Contains(worktime.startDay))
                return false;

            return true;
        }

        /// <summary>
        /// True when any record in the inclusive day range is changed.
        /// </summary>
        public bool CheckManualChanges(DateTime startDay, DateTime endDay)
        {
            var from = startDay.Date;
            var to = endDay.Date.AddDays(1);
            return Worktimes.Any(w => w.startDay >= from && w.startDay < to && IsChanged(w));
        }

        /// <summary>
        /// With deleteManual, all records of the range are returned. Otherwise a whole day is kept
        /// when any of its records is changed, so a day is not partly deleted.
        /// </summary>
        public List<Worktime> GetDeletable(DateTime startDay, DateTime endDay, bool deleteManual)
        {
            var from = startDay.Date;
            var to = endDay.Date.AddDays(1);

            List<Worktime> worktimesToDelete;
            if (deleteManual)
                worktimesToDelete = Worktimes.Where(w => w.startDay >= from && w.startDay < to).ToList();
            else
                worktimesToDelete = Worktimes.Where(w => w.startDay >= from && w.startDay < to)
                    .GroupBy(w => w.startDay.Date)
                    .Where(g => !g.Any(w => IsChanged(w)))
                    .SelectMany(g => g)
                    .ToList();

            return worktimesToDelete;
        }

        /// <summary>
        /// Deletes the records, then recreates blank WorkTime records for emptied days in the range
        /// so each day keeps a day record. Returns the days whose records were deleted.
        /// </summary>
        public HashSet<DateTime> Delete(DateTime startDay, DateTime endDay, bool deleteManual)
        {
            var worktimesToDelete = GetDeletable(startDay, endDay, deleteManual);
            Delete(worktimesToDelete);

            CheckMissingDays(startDay, endDay);

            var ret = worktimesToDelete.Select(w => w.startDay).ToHashSet();
            return ret;
        }

        /// <summary>
        /// Uses the same 500-id batching; confirmation rows that refer to the records are deleted
        /// before the records themselves. Records not in Worktimes are skipped.
        /// </summary>
        public int Delete(List<Worktime> worktimes)
        {
            int deleted = 0;

            if (worktimes.Count == 0)
                return deleted;

            int start = 0;
            int iter = worktimes.Count / 500;

            while (start <= iter)
            {
                int first = start * 500;
                int count = Math.Min(worktimes.Count - first, 500);
                var l = worktimes.GetRange(first, count);

                var ids = new List<int>();
                foreach (var worktime in l)
                    if (this.Worktimes.Remove(worktime))
                        ids.Add(worktime.Id);

                if (ids.Count > 0)
                {
                    deleted += ids.Count;
                    StatisticConfirmationDataMap.DeleteAllWhere($"WHERE WorktimeId IN ({string.Join(',', ids)})");
                    WorktimeMap.DeleteAllWhere($"WHERE Id IN ({string.Join(',', ids)})");
                }

                start++;
            }

            return deleted;
        }

        /// <summary>
        /// Only a record still in Worktimes is deleted.
        /// </summary>
        public void Delete(Worktime worktime)
        {
            if (this.Worktimes.Remove(worktime))
            {
                StatisticConfirmationDataMap.DeleteAllWhere($"WHERE WorktimeId = {worktime.Id}");
                WorktimeMap.Delete(worktime);
            }
        }

        public Worktime GetById(int id)
        {
            var worktime = this.Worktimes.Find(w => w.Id == id);
            return worktime;
        }

        /// <summary>
        /// Creates and saves a blank WorkTime record when the day has none, so the result is not
        /// null.
        /// </summary>
        public Worktime GetDayInterval(DateTime date)
        {
            var worktime = GetFirstWorktime(date.Date, WorktimesRecordType.WorkTime) ?? AddDayRecord(date.Date, WorktimesRecordType.WorkTime);
            return worktime;
        }

        public List<Worktime> GetAllDayIntervals(DateTime startDay)
        {
            var worktimes = this.Worktimes.Where(w => (w.master == WorktimesRecordType.WorkTime || w.master == WorktimesRecordType.WorkTime2) && w.startDay.Date == startDay.Date).ToList();
            return worktimes;
        }

        /// <summary>
        /// A record created here has no InTime set.
        /// </summary>
        public Worktime GetSecondaryDayInterval(DateTime startDay, DateTime startTime)
        {
            var worktime = Worktimes.FirstOrDefault(w => w.master == WorktimesRecordType.WorkTime2 && w.startDay.Date == startDay.Date && w.InTime == startTime);
            if (worktime is null)
            {
                worktime = AddDayRecord(startDay, WorktimesRecordType.WorkTime2);
            }

            return worktime;
        }

        /// <summary>
        /// Orders records that have a time before those without, then by InTime (OutTime when there
        /// is no InTime), then by OutTime, then records lacking InTime first. Example: a record
        /// only leaving at 07:30 and one entering at 08:00 give the 07:30 record.
        /// </summary>
        private Worktime GetFirstWorktime(DateTime startDay, params WorktimesRecordType[] types)
        {
            var worktime = GetWorktimes(startDay, types)
                .OrderBy(w => !w.HasInTime && !w.HasOutTime)
                .ThenBy(w => w.HasInTime ? w.InTime : w.OutTime)
                .ThenBy(w => w.HasOutTime ? w.OutTime : w.InTime)
                .ThenBy(w => w.HasInTime)
                .FirstOrDefault();

            return worktime;
        }

        /// <summary>
        /// Sorts ascending and takes the last. Records without any time sort first, so one is
        /// picked only if no record has a time. The order is then by OutTime (InTime when there is
        /// none), then InTime, with records without OutTime last on a tie.
        /// </summary>
        private Worktime GetLastWorktime(DateTime startDay, params WorktimesRecordType[] types)
        {
            var worktime = GetWorktimes(startDay, types)
                .OrderBy(w => w.HasInTime || w.HasOutTime)
                .ThenBy(w => w.HasOutTime ? w.OutTime : w.InTime)
                .ThenBy(w => w.HasInTime ? w.InTime : w.OutTime)
                .ThenBy(w => !w.HasOutTime)
                .LastOrDefault();

            return worktime;
        }

        /// <summary>
        /// Considers WorkTime and WorkTime2 records, and creates a WorkTime record when neither
        /// exists.
        /// </summary>
        public Worktime GetFirstDayInterval(DateTime startDay)
        {
            var worktime = GetFirstWorktime(startDay, WorktimesRecordType.WorkTime, WorktimesRecordType.WorkTime2);
            if (worktime is null)
            {
                worktime = AddDayRecord(startDay.Date, WorktimesRecordType.WorkTime);
            }

            return worktime;
        }

        public Worktime GetLastDayInterval(DateTime startDay)
        {
            var worktime = GetLastWorktime(startDay, WorktimesRecordType.WorkTime, WorktimesRecordType.WorkTime2);
            if (worktime is null)
            {
                worktime = AddDayRecord(startDay.Date, WorktimesRecordType.WorkTime);
            }

            return worktime;
        }

        /// <summary>
        /// Null when the day has no interval records; nothing is created.
        /// </summary>
        public Worktime GetFirstSubinterval(DateTime startDay)
        {
            var worktime = GetFirstWorktime(startDay, WorktimesRecordType.IntervalWork);
            return worktime;
        }

        public Worktime GetLastSubinterval(DateTime startDay)
        {
            var worktime = GetLastWorktime(startDay, WorktimesRecordType.IntervalWork);
            return worktime;
        }

        /// <summary>
        /// Returns InTime when set, else OutTime; a day whose only record is blank gives MinValue.
        /// </summary>
        public DateTime GetFirstDayEntry(DateTime startDay)
        {
            var worktime = GetFirstDayInterval(startDay);
            if (worktime.InTime > DateTime.MinValue)
                return worktime.InTime;
            return worktime.OutTime;
        }

        public DateTime GetLastDayExit(DateTime startDay)
        {
            var worktime = GetLastDayInterval(startDay);
            if (worktime.OutTime > DateTime.MinValue)
                return worktime.OutTime;
            return worktime.InTime;
        }

        /// <summary>
        /// False when some earlier-day WorkTime or WorkTime2 record ends less than the required
        /// rest before startTime. The rest comes from the timetable, else from TASettings, and 0 in
        /// both turns the check off. Example: 660 minutes of rest and a previous exit at 22:00 give
        /// 09:00, later than a 07:00 start, so false. Only loaded records are checked.
        /// </summary>
        public bool CheckRestBetweenConsecutiveWorkDays(Timetable timetable, DateTime startDay, DateTime startTime)
        {
            int restBetweenConsecutiveWorkDays = timetable.RestBetweenConsecutiveWorkDays;
            if (restBetweenConsecutiveWorkDays == 0)
            {
                restBetweenConsecutiveWorkDays = TASettings.RestBetweenConsecutiveWorkDays;
            }

            if (restBetweenConsecutiveWorkDays == 0)
            {
                return true;
            }

            bool hasPrevious = Worktimes.Any(w => (w.master == WorktimesRecordType.WorkTime || w.master == WorktimesRecordType.WorkTime2) 
                && w.startDay.Date < startDay.Date
                && w.OutTime.AddMinutes(restBetweenConsecutiveWorkDays) > startTime
            );

            return !hasPrevious;
        }

        /// <summary>
        /// Place of the first record of the day whose interval is a daily quota and whose entry
        /// place has a parent with use limitation; 0 when there is none.
        /// </summary>
        public int GetDayQuotaPlaceId(DateTime startDay)
        {
            foreach (var worktime in Worktimes.Where(w => w.startDay.Date == startDay.Date))
            {
                var interval = TimetablesRepository.GetInterval(worktime.IntervalId);
                if (interval is null || interval.MaxDurationModifier != MaxDurationModifierType.DailyQuota)
                {
                    continue;
                }

                var place = PlacesRepository.GetPlaceParentWithUseLimitation(worktime.EventInPlaceId);
                if (place is null)
                {
                    continue;
                }

                return place.Id;
            }

            return 0;
        }

        /// <summary>
        /// Creates and saves an empty interval record, with no InTime set, when no IntervalWork
        /// record of that day starts at startTime.
        /// </summary>
        public Worktime GetDaySubinterval(DateTime startDay, DateTime startTime)
        {
            foreach (var worktime in Worktimes)
            {
                if (worktime.master == WorktimesRecordType.IntervalWork
                    && worktime.InTime == startTime
                    && worktime.startDay.Date == startDay.Date)
                {
                    return worktime;
                }
            }

            return AddIntervalRecord(startDay.Date);
        }


        /// <summary>
        /// Doda določen tip blankete za vsak dan v obsegu vključno
        /// </summary>
        private void AddDayRecords(DateTime startDay, DateTime endDay)
        {
            // Inclusive range, empty when startDay is after endDay; AddDayRecord returns an
            // existing WorkTime record instead of duplicating it.
            for (var startDayIter = startDay; startDayIter <= endDay; startDayIter = startDayIter.AddDays(1))
            {
                AddDayRecord(startDayIter, WorktimesRecordType.WorkTime);
            }
        }

        /// <summary>
        /// Only WorkTime is deduplicated per day; other types get a new record on each call.
        /// </summary>
        public Worktime AddDayRecord(DateTime startDay, WorktimesRecordType master)
        {
            if (master == WorktimesRecordType.WorkTime)
            {
                var existing = Worktimes.FirstOrDefault(w => w.startDay == startDay && w.master == master);
                if (existing is not null)
                {
                    return existing;
                }
            }

            var worktime = new Worktime();

            // InitializeRecord resolves timetable, obligation and statistic, so the lookups must
            // be loaded before this runs.
            worktime = InitializeRecord(worktime, startDay, master);

            Save(worktime);

            return worktime;
        }

        /// <summary>
        /// Clears the record's times, flags and counters, then derives its statistic.
        /// EventInPlaceId is reset to 0 before the lookups, so the day's base timetable is used.
        /// </summary>
        public Worktime InitializeRecord(Worktime w, DateTime startDay, WorktimesRecordType master)
        {
            w.EventInTime = new DateTime();
            w.InTime = new DateTime();
            w.InTimeError = false;
            w.InTimeText = string.Empty;
            w.InChanged = false;

            w.OutTime = new DateTime();
            w.EventOutTime = new DateTime();
            w.OutTimeError = false;
            w.OutTimeText = string.Empty;
            w.OutChanged = false;

            w.EventInHweId = 0;
            w.EventOutHweId = 0;

            w.EventInPlaceId = 0;
            w.EventOutPlaceId = 0;

            w.IntervalId = 0;
            w.sumtime = 0;

            w.StatChanged = false;
            w.hasConfirmedStatistic = false;

            w.DriveCount = 0;
            w.HandDriveCount = 0;
            w.isHandDriveCount = false;

            w.Lunch2Count = 0;
            w.HandLunchCount = 0;
            w.isHandLunchCount = false;

            w.Lunch2Count = 0;
            w.Lunch2Minutes = 0;
            w.HandLunch2Count = 0;

            w.SaldoOnDay = 0;
            w.ComparativeSaldoOnDay = 0;
            w.IntervalsChanged = false;

            w.UserDocumentId = 0;

            Timetable timetable = GetTimetable(w.EventInPlaceId, startDay, null, out int workObligation, out int regionId);
            Statistic stat = TASettings.StatisticNotPresent;
            WorktimesDataSource dataSource = WorktimesDataSource.Timetable;

            // Only WorkTime records get a timetable, obligations and a resolved statistic; other
            // types keep the not-present statistic and the data source Timetable.
            if (master == WorktimesRecordType.WorkTime)
            {
                w.TimetableId = timetable.Id;
                w.WorkObligation = workObligation;
                w.ComparativeWorkObligation = GetComparativeWorkObligation(w.EventInPlaceId, startDay, null);
                stat = GetStatistic(w.EventInPlaceId, startDay, null, out dataSource);
            }

            SetDayStatistic(w, stat, timetable, workObligation);

            w.startDay = startDay;
            w.UserId = User.Id;
            w.master = master;
            w.datasource = dataSource;
            // A statistic taken from an import command is flagged as changed; IsChanged exempts
            // such records on loaded command days.
            w.StatChanged |= dataSource == WorktimesDataSource.Command;

            return w;
        }

        /// <summary>
        /// Splits a day's time into present time (the worked sumtime) and obligation time according
        /// to the statistic's HourCountMode. It then sets StatId, HandTime, DayTotal and
        /// PresentSumTime from those parts.
        /// </summary>
        public void SetDayStatistic(Worktime worktime, Statistic statistic, Timetable timetable, int workObligation, int? handTime = null)
        {
            int presentTime = 0;
            int workObligationTime = 0;

            switch (statistic.HourCountMode)
            {
                case StatHoursCountType.Unknown: { break; }
                case StatHoursCountType.TotalWorktime:
                    {
                        presentTime = worktime.sumtime;
                        break;
                    }
                case StatHoursCountType.WorkObligation:
                    {
                        workObligationTime = workObligation;
                        break;
                    }
                case StatHoursCountType.WorktimeLeave:
                    {
                        presentTime = worktime.sumtime;
                        workObligationTime = timetable.LeaveDayHours;
                        break;
                    }
                case StatHoursCountType.WorkObligationWorktime:
                    {
                        presentTime = worktime.sumtime;
                        workObligationTime = workObligation;
                        break;
                    }
                case StatHoursCountType.FixedHours:
                    {
                        workObligationTime = statistic.FixedHours;
                        break;
                    }
                case StatHoursCountType.WorkObligationWorktimeOrTotal:
                    {
                        presentTime = worktime.sumtime;
                        break;
                    }
                case StatHoursCountType.None: { break; }
                // Worked time counts up to the obligation, and above it only the obligation
                // counts. Example: with obligation 480 and sumtime 500, obligation time is 480 and
                // present time 0.
                case StatHoursCountType.MaxWorkObligationWorktime:
                    {
                        if (worktime.sumtime <= workObligation)
                            presentTime = worktime.sumtime;
                        else
                            workObligationTime = workObligation;
                        break;
                    }
                case StatHoursCountType.WorkObligationWorktimeFixed:
                    {
                        presentTime = worktime.sumtime;
                        workObligationTime = statistic.FixedHours;
                        break;
                    }
                // The reverse case: worked time counts when it reaches the obligation, and
                // otherwise the obligation counts.
                case StatHoursCountType.MinWorkObligationWorktime:
                    {
                        if (worktime.sumtime >= workObligation)
                            presentTime = worktime.sumtime;
                        else
                            workObligationTime = workObligation;
                        break;
                    }
                case StatHoursCountType.WorkObligationIfOvertime:
                    {
                        // Any worked time counts as it is; with none, the obligation counts.
                        if (worktime.sumtime > 0)
                            presentTime = worktime.sumtime;
                        else
                            workObligationTime = workObligation;
                        break;
                    }
                // Worked time is topped up to the obligation: sumtime 300 with obligation 480 adds
                // 180, so DayTotal is 480 plus HandTime.
                case StatHoursCountType.CompleteToWorkObligation:
                    {
                        presentTime = worktime.sumtime;
                        if (worktime.sumtime < workObligation)
                            workObligationTime = workObligation - worktime.sumtime;

                        break;
                    }
            }

            worktime.StatId = statistic.Id;
            // An explicit handTime takes precedence; otherwise it is the work obligation when
            // isAskHoursDefaultWO is set, else 0.
            worktime.HandTime = handTime.HasValue ? handTime.Value : (statistic.isAskHoursDefaultWO ? workObligation : 0);
            // Statistics flagged NotCountInWorkObligation total zero.
            worktime.DayTotal = statistic.NotCountInWorkObligation ? 0 : (presentTime + workObligationTime + worktime.HandTime);
            // With CountWorkHours 1 the present sum is the whole total; otherwise worked time is
            // left out of it.
            worktime.PresentSumTime = (statistic.CountWorkHours == 1) ? worktime.DayTotal : (workObligationTime + worktime.HandTime);
        }

        public Worktime AddIntervalRecord(DateTime date)
        {
            return AddDaySubRecord(WorktimesRecordType.IntervalWork, date);
        }
        
        public Worktime AddStandbyRecord(DateTime date)
        {
            return AddDaySubRecord(WorktimesRecordType.StandbyWork, date);
        }

        /// <summary>
        /// Deletes temporary intervals generated from the timetable within the inclusive day range.
        /// </summary>
        public void DeleteTempRecords(DateTime startDay, DateTime endDay)
        {
            var lst = Worktimes
                .Where(w => w.master == WorktimesRecordType.TempInterwall 
                    && w.datasource == WorktimesDataSource.Timetable
                    && w.startDay.Date >= startDay.Date
                    && w.startDay.Date <= endDay.Date
                )
                .ToList();

            Delete(lst);
        }

        /// <summary>
        /// Sub-records get only day, user, type, source and interval; Id 0 makes Save insert them.
        /// </summary>
        private Worktime AddDaySubRecord(WorktimesRecordType type, DateTime date, int intervalId = 0)
        {
            var w = new Worktime();

            w.startDay = date;
            w.UserId = User.Id;
            w.master = type;
            w.datasource = WorktimesDataSource.Timetable;
            w.IntervalId = intervalId;

            w.Id = 0;

            Save(w);

            return w;
        }

        /// <summary>
        /// Inserts records with Id 0 and appends them to Worktimes, and updates all others. The
        /// four checks only log; the record is saved anyway.
        /// </summary>
        public void Save(Worktime w)
        {
            if (w.UserId != User.Id)
            {
                instanceLogger.LogMessage(Message.ERROR_DATA, "User is not for selected navigator!", "\n" + Environment.StackTrace, nameof(Save));
            }

            if (w.startDay < LoadedStart || w.startDay > LoadedEnd)
            {
                instanceLogger.LogMessage(Message.ERROR_DATA, "Day is not in loaded period!", "\n" + Environment.StackTrace, nameof(Save));
            }

            if (w.startDay.Kind == DateTimeKind.Utc)
            {
                instanceLogger.LogMessage(Message.ERROR_DATA, "Day is in UTC!", "\n" + Environment.StackTrace, nameof(Save));
            }

            if (w.startDay.TimeOfDay != TimeSpan.Zero)
            {
                instanceLogger.LogMessage(Message.ERROR_DATA, "Day has TimeOfDay set!", "\n" + Environment.StackTrace, nameof(Save));
            }

            // Stamped with the system clock, not the now value.
            w.LastChange = DateTime.Now;

            if (w.Id == 0)
            {
                WorktimeMap.Insert(w);
                this.Worktimes.Add(w);
            }
            else
            {
                WorktimeMap.Update(w);
            }
        }

        /// <summary>
        /// After a recompute, makes sure the day records from startDay up to today (within the
        /// loaded range) exist again, so days without events still have their day record.
        /// </summary>
        public void RecomputeUserStatus(DateTime startDay, DateTime now)
        {
            // Covers days from startDay up to the earlier of the clock's date and LoadedEnd, and
            // does nothing when startDay is after that.
            DateTime to = now.Date < LoadedEnd ? now.Date : LoadedEnd;
            if (startDay.Date <= to)
                CheckMissingDays(startDay.Date, to);
        }

        /// <summary>
        /// Creates blank WorkTime records for the days in the inclusive range that have none.
        /// Example: a range from Monday to Friday with records on Tuesday and Thursday fills
        /// Monday, Wednesday and Friday.
        /// </summary>
        public void CheckMissingDays(DateTime dateFrom, DateTime dateTo)
        {
            var d = dateFrom;

            // Existing day records are walked in date order, and d is the first day after the last
            // record seen. Two records on one day leave an empty gap.
            foreach(var worktime in Worktimes.Where(w => w.startDay >= dateFrom && w.startDay <= dateTo && w.master == WorktimesRecordType.WorkTime).OrderBy(w => w.startDay))
            {
                AddDayRecords(d, worktime.startDay.AddDays(-1));
                d = worktime.startDay.AddDays(1);
            }

            AddDayRecords(d, dateTo);
        }

        /// <summary>
        /// Finds in the database the first day of the unbroken run of the statistic that reaches
        /// interStart. The inner query finds the last day before interStart that has a day record
        /// but no record carrying the statistic, or the weekend or holiday statistic when skipping.
        /// The outer query takes the earliest later day, up to interStart, carrying the statistic.
        /// With anySicknessStat, any statistic flagged isSickness matches.
        /// </summary>
        public DateTime FindStatisticStart(DateTime interStart, int statId, bool anySicknessStat, bool includeSecondaryDayMasters, bool skipWeekend, bool skipHoliday)
        {
            using FentevoCommand command = DBManager.dbHelper.CreateCommand();

            List<string> query = new();

            query.Add("Select min(w.startDay) AS startDay from Worktimes w");
            query.Add($"Where w.UserId = {DBManager.DbParamChar}userid");
            if (anySicknessStat)
                query.Add($"  and w.StatId IN (Select Id FROM {DomainConfig.IQC}Statistics{DomainConfig.IQC} Where isSickness = 1)");
            else
                query.Add($"  and w.StatId = {DBManager.DbParamChar}statId");
            if (includeSecondaryDayMasters)
                query.Add($"and (w.master = {DBManager.DbParamChar}master or w.master ={DBManager.DbParamChar}secmaster) ");
            else
                query.Add($"and w.master = {DBManager.DbParamChar}master");
            if (skipWeekend)
                query.Add($"And w.StatId<>{DBManager.DbParamChar}wekendstatid");
            if (skipHoliday)
                query.Add($"and w.StatId<>{DBManager.DbParamChar}holidaystatid");
            query.Add($"and w.startDay <= {DBManager.DbParamChar}intervalstart");

            // When no such breaking day exists, the subquery is NULL, the comparison selects no
            // row and the method returns interStart.
            query.Add($"And w.startDay > (select max(a.startDay) from Worktimes a");
            query.Add($"  where a.UserId = {DBManager.DbParamChar}userid");
            query.Add($"  and a.startDay < {DBManager.DbParamChar}intervalstart");
            if (includeSecondaryDayMasters)
                query.Add($"  and (a.master = {DBManager.DbParamChar}master or a.master ={DBManager.DbParamChar}secmaster) ");
            else
                query.Add($"  and a.master = {DBManager.DbParamChar}master");
            query.Add($"  and NOT EXISTS ");
            query.Add($"    (select * from Worktimes b ");
            query.Add($"      where b.startDay = a.StartDay");
            query.Add($"       and b.UserId = {DBManager.DbParamChar}userid");
            if (includeSecondaryDayMasters)
                query.Add($"       and (b.master = {DBManager.DbParamChar}master or b.master ={DBManager.DbParamChar}secmaster) ");
            else
                query.Add($"       and b.master = {DBManager.DbParamChar}master");
            query.Add($"       and (");
            if (anySicknessStat)
            {
                query.Add($"         b.StatId IN (Select Id FROM {DomainConfig.IQC}Statistics{DomainConfig.IQC} Where isSickness = 1)");
            }
            else
            {
                query.Add($"         b.StatId = {DBManager.DbParamChar}statId");
            }

            if (skipWeekend)
                query.Add($"         or b.statId = {DBManager.DbParamChar}wekendstatid");
            if (skipHoliday)
                query.Add($"         or b.statId = {DBManager.DbParamChar}holidaystatid");
            query.Add($"       )");
            query.Add($"    ) ");
            query.Add($")");

            command.CommandText = string.Join("\n", query);
            // Parameters are added only for the placeholders the query contains.
            command.AddParameter("userid", DbType.Int32, User.Id);
            command.AddParameter("master", DbType.Int32, (int)WorktimesRecordType.WorkTime);
            if (includeSecondaryDayMasters)
                command.AddParameter("secmaster", DbType.Int32, (int)WorktimesRecordType.WorkTime2);
            command.AddParameter("intervalstart", DBManager.DbDateType, interStart);
            if (skipWeekend)
                command.AddParameter("wekendstatid", DbType.Int32, TASettings.StatisticWeekend.Id);
            if (skipHoliday)
                command.AddParameter("holidaystatid", DbType.Int32, TASettings.StatisticHoliday.Id);
            if (!anySicknessStat)
                command.AddParameter("statId", DbType.Int32, statId);

            var result = command.ExecuteScalar();
            var minDt = interStart;
            // min over no rows gives DBNull, and interStart is then returned.
            if (result.GetType() != typeof(DBNull))
                minDt = Convert.ToDateTime(result);

            return minDt;
        }

        /// <summary>
        /// Dictionary key of group and day. The date is truncated, so any time of that day finds
        /// the same entry.
        /// </summary>
        private class AccessRevisionKey
        {
            public readonly int GroupId;
            public readonly DateTime RevisionDate;

            public AccessRevisionKey(int groupId, DateTime revisionDate)
            {
                this.GroupId = groupId;
                this.RevisionDate = revisionDate.Date;
            }

            /// <summary>
            /// Value equality on both fields, matching GetHashCode, as Dictionary requires.
            /// </summary>
            public override bool Equals(object? obj)
            {
                return obj is AccessRevisionKey other
                    && GroupId == other.GroupId
                    && RevisionDate == other.RevisionDate;
            }

            public override int GetHashCode()
            {
                int hashCode = 499774325;
                hashCode = hashCode * -1521134295 + GroupId.GetHashCode();
                hashCode = hashCode * -1521134295 + RevisionDate.GetHashCode();
                return hashCode;
            }

            /// <summary>
            /// Uses date-only text when the time is midnight.
            /// </summary>
            public override string ToString()
            {
                string date = RevisionDate.ToString("s");
                if (RevisionDate == RevisionDate.Date)
                {
                    date = date.Substring(0, 10);
                }
                return "(" + GroupId + ", " + date + ")";
            }
        }
        /// <summary>
        /// Key of revision and card. Cards compare with string equality, so null and empty differ,
        /// and the null key is the revision's fallback.
        /// </summary>
        private class UserAccessGroupKey
        {
            public readonly int RevisionId;
            public readonly string CardNumber;

            public UserAccessGroupKey(int revisionId, string cardNumber)
            {
                this.RevisionId = revisionId;
                this.CardNumber = cardNumber;
            }

            public override bool Equals(object? obj)
            {
                return obj is UserAccessGroupKey other
                    && RevisionId == other.RevisionId
                    && CardNumber == other.CardNumber;
            }

            public override int GetHashCode()
            {
                int hashCode = 656545707;
                hashCode = hashCode * -1521134295 + RevisionId.GetHashCode();
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CardNumber);
                return hashCode;
            }

            public override string ToString()
            {
                return "(" + RevisionId + ", " + CardNumber + ")";
            }
        }
        /// <summary>
        /// Key of revision and place; place 0 is the revision's baseline access.
        /// </summary>
        private class AccessKey
        {
            public readonly int RevisionId;
            public readonly int PlaceId;

            public AccessKey(int revisionId, int placeId)
            {
                this.RevisionId = revisionId;
                this.PlaceId = placeId;
            }

            public override bool Equals(object? obj)
            {
                return obj is AccessKey other
                    && RevisionId == other.RevisionId
                    && PlaceId == other.PlaceId;
            }

            public override int GetHashCode()
            {
                int hashCode = 890216446;
                hashCode = hashCode * -1521134295 + RevisionId.GetHashCode();
                hashCode = hashCode * -1521134295 + PlaceId.GetHashCode();
                return hashCode;
            }

            public override string ToString()
            {
                return "(" + RevisionId + ", " + PlaceId + ")";
            }
        }
        /// <summary>
        /// Key of shift and day with the day truncated; shift 0 holds the user's selected schedule
        /// for the day.
        /// </summary>
        private class ShiftScheduleKey
        {
            public readonly int ShiftId;
            public readonly DateTime ScheduleDay;

            public ShiftScheduleKey(int shiftId, DateTime scheduleDay)
            {
                this.ShiftId = shiftId;
                this.ScheduleDay = scheduleDay.Date;
            }

            public override bool Equals(object? obj)
            {
                return obj is ShiftScheduleKey other
                    && ShiftId == other.ShiftId
                    && ScheduleDay == other.ScheduleDay;
            }

            public override int GetHashCode()
            {
                int hashCode = 499774325;
                hashCode = hashCode * -1521134295 + ShiftId.GetHashCode();
                hashCode = hashCode * -1521134295 + ScheduleDay.GetHashCode();
                return hashCode;
            }

            public override string ToString()
            {
                string date = ScheduleDay.ToString("s");
                if (ScheduleDay == ScheduleDay.Date)
                {
                    date = date.Substring(0, 10);
                }
                return "(" + ShiftId + ", " + date + ")";
            }
        }
    }
}
