using System;
using System.Collections.Generic;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// One hardware event with everything the event processors and the time and attendance
    /// calculator need about it: the user, the place, controller and reader it came from, the
    /// access and timetable that apply, the user's TA status and worktimes, the TA day it belongs
    /// to and the timetable interval it fits.
    /// </summary>
    public class EventContext
    {
        public HardwareEvent Event { get; }
        public User User { get; }
        public TAWorktimesNavigator TANavigator { get; }
        public TAUserStatus UserStatus { get; }
        /// <summary>
        /// A copy of the user's TA status as it was before the event's own processing changed
        /// UserStatus; null when there is no status.
        /// </summary>
        public TAUserStatus OldUserStatus { get; }
        public List<Permit> Permits { get; }
        public List<OvertimeAnnounce> OvertimeAnnounces { get; }
        /// <summary>
        /// Minutes present on the TA day so far, for the intervals' day-sum conditions.
        /// </summary>
        public int DaySum { get; }
        /// <summary>
        /// True when the event is processed as a time and attendance clocking; false for access
        /// control (only Access intervals and permits then fit).
        /// </summary>
        public bool IsTimeAttendance { get; }
        /// <summary>
        /// False while worktimes are recomputed from stored events.
        /// </summary>
        public bool IsRealTime { get; }

        public Place Place { get; private set; }
        public Controller Controller { get; private set; }
        public Reader Reader { get; private set; }
        public Access Access { get; private set; }
        public Timetable Timetable { get; private set; }

        /// <summary>
        /// The TA day the event belongs to: the event's own day, or the day before for an event
        /// before the NewDay time, or before the NightWorkNewDay time in a night shift.
        /// </summary>
        public DateTime StartDay { get; private set; }
        public bool IsHoliday { get; private set; }
        public bool IsRestday { get; private set; }
        public bool IsHolidayStart { get; private set; }
        public bool IsRestdayStart { get; private set; }
        public int WorkObligation { get; private set; }
        /// <summary>
        /// How the event changes the number of people inside: an entry increments, an exit
        /// decrements.
        /// </summary>
        public PlaceCounterAction IsInHouseChange { get; private set; }

        /// <summary>
        /// The timetable interval the event fits (TASettings.IntervalSysError when none does).
        /// </summary>
        public Interval Interval { get; private set; }
        public Permit Permit { get; private set; }
        public OvertimeAnnounce OvertimeAnnounce { get; private set; }
        public WorkSchedule WorkSchedule { get; private set; }

        public EventContext(HardwareEvent hardwareEvent, User user, TAWorktimesNavigator navigator, TAUserStatus userStatus,
            List<Permit> permits, List<OvertimeAnnounce> overtimeAnnounces, int daySum, bool isTimeAttendance,
            bool isRealTime = true, Timetable timetable = null, Reader reader = null, Place place = null, Access access = null)
        {
            Event = hardwareEvent;
            User = user;
            TANavigator = navigator;
            UserStatus = userStatus;
            Permits = permits ?? new List<Permit>();
            OvertimeAnnounces = overtimeAnnounces ?? new List<OvertimeAnnounce>();
            DaySum = daySum;
            IsTimeAttendance = isTimeAttendance;
            IsRealTime = isRealTime;
            givenTimetable = timetable;
            givenReader = reader;
            givenPlace = place;
            givenAccess = access;
            Initialize();
            if (userStatus != null)
            {
                OldUserStatus = new TAUserStatus(userStatus.userId, userStatus.isTemp);
                OldUserStatus.CopyFrom(userStatus);
            }
        }

        private readonly Timetable givenTimetable;
        private readonly Reader givenReader;
        private readonly Place givenPlace;
        private readonly Access givenAccess;

        /// <summary>
        /// Works out the event's place, controller, reader, access, timetable, TA day and fitting
        /// interval from the current data; called again when the data changed (e.g. shifts were
        /// reloaded).
        /// </summary>
        public void Initialize()
        {
            HardwareEvent hardwareEvent = Event;
            User user = User;
            TAUserStatus userStatus = UserStatus;
            TAWorktimesNavigator navigator = TANavigator;
            Timetable timetable = givenTimetable;
            Reader reader = givenReader;
            Place place = givenPlace;
            Access access = givenAccess;
            int daySum = DaySum;
            bool isTimeAttendance = IsTimeAttendance;

            Place = place ?? (hardwareEvent.PlaceId > 0 ? PlacesRepository.GetPlace(hardwareEvent.PlaceId) : null) ?? new Place();
            Controller = (hardwareEvent.ControllerId > 0 ? HardwareRepository.GetController(hardwareEvent.ControllerId) : null) ?? new Controller();
            Reader = reader ?? (Place.ConnectedReader > 0 ? HardwareRepository.GetReader(Place.ConnectedReader) : null) ?? new Reader();
            Access = access ?? (user != null && Place.Id > 0 ? AccessGroupsRepository.GetAccessForUser(user.Id, hardwareEvent.UserToken, hardwareEvent.EventTime, Place.Id) : null);

            if (timetable != null)
                Timetable = timetable;
            else if (user == null)
                Timetable = TimetablesRepository.GetTimetableOrDefault(0);
            else if (isTimeAttendance)
                Timetable = TimetablesRepository.GetTimetableForUser(user.Id, hardwareEvent.EventTime);
            else
                Timetable = TimetablesRepository.GetTimetableOrDefault(Access?.Timetable ?? 0);

            bool inNightShift = userStatus != null && userStatus.isInNightShift && hardwareEvent.EventTime.TimeOfDay < TASettings.NightWorkNewDay;
            DateTime eventDay = hardwareEvent.EventTime.TimeOfDay < TASettings.NewDay || inNightShift ? hardwareEvent.EventTime.Date.AddDays(-1) : hardwareEvent.EventTime.Date;
            // A status still on an earlier day is closed at the event's time, as the NewDay timer
            // closes it in real time (a recalculation replays events with no timer between them).
            if (isTimeAttendance && userStatus != null && !userStatus.IsFirstEvent && userStatus.StartDay.Date < eventDay)
                TAUtils.SetUserStatusNEWDAY(userStatus, navigator, hardwareEvent.EventTime, hardwareEvent.EventTime, 0, IsRealTime);
            StartDay = eventDay;

            IsHoliday = IsHolidayOn(hardwareEvent.EventTime.Date);
            IsRestday = IsRestdayOn(hardwareEvent.EventTime.Date);
            IsHolidayStart = IsHolidayOn(StartDay);
            IsRestdayStart = IsRestdayOn(StartDay);
            WorkObligation = navigator?.GetWorkObligation(hardwareEvent.PlaceId, StartDay, hardwareEvent.UserToken) ?? 0;

            IsInHouseChange = hardwareEvent.EventId switch
            {
                EventNumbers.Entry => PlaceCounterAction.Increment,
                EventNumbers.Exit => PlaceCounterAction.Decrement,
                _ => PlaceCounterAction.None,
            };

            bool checkStatus = isTimeAttendance && userStatus != null;
            Interval = TAEventCalculator.GetFitTimeInterval(this, daySum, checkStatus);

            // The permit and overtime intervals remembered on the status (set by
            // GetFitTimeInterval) take precedence over the matched interval's own flags.
            Interval permitInterval = checkStatus ? userStatus.PermitInterval : (Interval.Permit ? Interval : null);
            Interval overtimeInterval = checkStatus ? userStatus.OvertimeAnnounceInterval : (Interval.OvertimeAnnounce ? Interval : null);
            Permit = permitInterval != null && permitInterval.Permit ? TimetablesRepository.GetPermitByInterval(permitInterval, this) : null;
            OvertimeAnnounce = overtimeInterval != null && overtimeInterval.OvertimeAnnounce ? TimetablesRepository.GetOvertimeAnnounceByInterval(overtimeInterval, this) : null;
            WorkSchedule = Interval.WorkSchedule ? TimetablesRepository.GetWorkScheduleByInterval(Interval, this) : null;
        }

        private bool IsHolidayOn(DateTime day)
        {
            if (TANavigator != null)
                return TANavigator.IsHoliday(Event.PlaceId, day, Event.UserToken);
            return HolidayRepository.IsHoliday(day, CodeksConfigManager.DefaultRegionId);
        }

        private bool IsRestdayOn(DateTime day)
        {
            if (TANavigator != null)
                return TANavigator.IsRestday(Event.PlaceId, day, Event.UserToken);
            return DateTimeUtils.IsWeekend(day);
        }
    }
}
