/*
 * Defines integer-backed enums for the time-attendance domain and holds no logic. Members without
 * an explicit value count up by one from the previous member, so inserting one shifts every
 * implicit value after it, while explicit numbers stay fixed. Many members are aliases that share
 * another member's value. Parsing any alias yields that shared number, code cannot tell the names
 * apart once they are converted, and Enum.ToString on a shared value may return any of its names.
 */
using Fentevo.Domain.Mail;

namespace Fentevo.Domain.TA
{
    public enum AnnounceStatus
    {
        /// <summary>
        /// The negative values mark terminal refusals. Implicit numbering runs from Pending at 0
        /// through Rejected_Cancellation_By_Replacement at 9, so the explicit 10 continues without
        /// a gap and Rejected_Middle_Addressee is 11.
        /// </summary>
        Canceled = -2,
        Rejected = -1,
        Pending,
        Approved,
        Pending_Replacement,
        Rejected_Replacement,
        Pending_Cancellation,
        Approved_Cancellation,
        Rejected_Cancellation,
        Pending_Cancellation_For_Replacement,
        Rejected_Cancellation_By_Replacement,
        Pending_Middle_Addressee = 10, // Novi status koji se koristi za potvrđivanje ili odbijanje od strane posrdne osobe u procesu najave prisustva
        Rejected_Middle_Addressee, // Odbijen zahtev od strane posredne osobe
        /// <summary>
        /// Accepted, APPROVED and Approved are one value, 1. Every Pending_Cancellation alias
        /// below, such as CancelRequested and CancellationOngoing, is 4, and the
        /// Approved_Cancellation aliases are 5.
        /// </summary>
        Accepted = Approved,
        ApproveCancellation = Approved_Cancellation,
        APPROVED = Approved,
        CancelConfirmed = Approved_Cancellation,
        CanceledApprovalRequired = Pending_Cancellation,
        CanceledApproved = Approved_Cancellation,
        CanceledRejected = Rejected_Cancellation,
        CanceledReplacementApprovalRequired = Pending_Cancellation_For_Replacement,
        CanceledReplacementRejected = Rejected_Cancellation_By_Replacement,
        CANCELLATION_APPROVED = Approved_Cancellation,
        CANCELLATION_REJECTED = Rejected_Cancellation,
        CancellationApproved = CANCELLATION_APPROVED,
        CancellationOngoing = Pending_Cancellation,
        CancellationRejected = CANCELLATION_REJECTED,
        Cancelled = Canceled,
        /// <summary>
        /// CancelledApproved is its own value, 24, unlike CanceledApproved, which is
        /// Approved_Cancellation's 5. Names here that differ only in spelling can hold different
        /// numbers.
        /// </summary>
        CancelledApproved = 24,
        CancelRejected = Rejected_Cancellation,
        CancelRequested = Pending_Cancellation,
        CompletedWaitingCancellation = 27,
        CompletedWaitingConfirmation = 28,
        Deleted = 29,
        HandledToTA = 30,
        InReview = 31,
        MiddleAddresseeRejected = Rejected_Middle_Addressee,
        MiddleAddresseeRequired = Pending_Middle_Addressee,
        Modified = 34,
        /// <summary>
        /// New, NotProcessed, OnGoing, PENDING, Requested, Waiting and WaitingForConfirmation all
        /// resolve to Pending, 0, which is also default(AnnounceStatus).
        /// </summary>
        New = Pending,
        NotProcessed = Pending,
        OnGoing = Pending,
        PENDING = Pending,
        PendingCancellation = Pending_Cancellation,
        PendingHandledToTA = 38,
        PendingPaperwork = 39,
        ProcessingDepartmentAdmin = 40,
        ProcessingHR = 41,
        ProcessingLeaveManager = 42,
        ProcessingReplacement = 43,
        ProcessingSupervisor = 44,
        RejectCancellation = Rejected_Cancellation,
        REJECTED = Rejected,
        /// <summary>
        /// REJECTED_CANCELLED is 46 and RejectedApproved is 47. Both are separate from Rejected at
        /// -1, so a check for negative values does not catch them.
        /// </summary>
        REJECTED_CANCELLED = 46,
        RejectedApproved = 47,
        ReplacementRejected = Rejected_Replacement,
        ReplacementRequired = Pending_Replacement,
        REQUEST_FOR_CANCELLING_APPROVED = Pending_Cancellation,
        Requested = Pending,
        Revoked = 52,
        Waiting = Pending,
        WaitingForConfirmation = Pending,
    }

    /// <summary>
    ///     Статус за конфимрација на тнп статистика
    /// </summary>
    public enum StatisticConfirmationStatus
    {
        Rejected = -1,
        /// <summary>
        /// Pending is 0, so an unset status reads as pending.
        /// </summary>
        Pending = 0,
        Approved = 1,
        Cancelled = 2,
        /// <summary>
        /// Confirmed is an alias of Approved, so a status set as Confirmed reads back as 1 and
        /// compares equal to Approved.
        /// </summary>
        Confirmed = Approved,
        Default = Pending,
    }

    public enum ExitReasonType
    {
        Private = 0,
        Business = 1
    }

    public enum WOHistoryType
    {
        Group,
        Calendar,
        TimeAttendanceEnd,
        A = Group,
        D = Calendar,
        K = TimeAttendanceEnd,
        UserFuture = TimeAttendanceEnd,
        /// <summary>
        /// UserPast shares Group's 0, UserNow shares Calendar's 1 and UserFuture shares
        /// TimeAttendanceEnd's 2, so the enum holds only three distinct values.
        /// </summary>
        UserNow = Calendar,
        UserPast = Group,
    }

    /// <summary>
    ///     Тип на белешката за присутво
    /// </summary>
    public enum WorktimeUserNoteTypes
    {
        UsersNote,
        UsersPrivateNote,
        AdminsNote,
        AdminsOnlyNote
    }

    /// <summary>
    ///     Реферефентни типови за Codeks evid
    /// </summary>
    public enum WorktimesDataSource
    {
        InitialEntry,
        HardwareEvent,
        ManualEntry,
        SQLCommands,
        NetCommands,
        ServerProcessing,
        UserRequestConfirm,
        EBolImport,
        /// <summary>
        /// The implicit run ends at EBolImport, 7, and AutomaticStatistic continues at 8. The
        /// aliases below fold onto that run: Timetable is 0, rawdata is 1, CorrectionByPerson,
        /// Editor and WebInterface are all ManualEntry's 2, and EBOL_CODEKS and EBolDoc are 7.
        /// </summary>
        AutomaticStatistic = 8,
        Command = 9,
        CorrectionByPerson = ManualEntry,
        EBOL_CODEKS = EBolImport,
        EBolDoc = EBolImport,
        Editor = ManualEntry,
        interval = 14,
        LeaveAnnouncement = 15,
        rawdata = HardwareEvent,
        Statistic = 17,
        system = 18,
        Timetable = InitialEntry,
        WDR_MANUAL = 20,
        WebInterface = ManualEntry,
        WTDATASRC_EVENTS_UPDATE = 22,
    }

    /// <summary>
    ///     Тип за дневната евиденција
    /// </summary>
    public enum WorktimesRecordType
    {
        /// <summary>
        /// Starting at 1 means 0 is not a record type. Standby is 5.
        /// </summary>
        DayMaster = 1,
        Interval,
        TimeCut,
        SecondaryDayMaster,
        Standby,
        Absence = 6,
        accepted = 7,
        Addons = 8,
        /// <summary>
        /// C# lets a member refer to one declared later, so AddSecondaryStatistic takes Event's 18,
        /// and Allday goes through Day to DayMaster's 1. Renumbering Event changes
        /// AddSecondaryStatistic with it.
        /// </summary>
        AddSecondaryStatistic = Event,
        Allday = Day,
        business_travel_on_business_premises = 11,
        ChargeDay = 12,
        DAILY = DayMaster,
        Day = DayMaster,
        DayInterval = DayMaster,
        dayrecord = SecondaryDayMaster,
        Drive = 17,
        Event = 18,
        HalfOvertime = 19,
        HOLIDAY = SecondaryDayMaster,
        HOLIT = 21,
        INMovementRecord = 22,
        IntervalWork = Interval,
        LastDayPart = SecondaryDayMaster,
        LegacyWorktime = 25,
        Lunch = 26,
        Master = DayMaster,
        NonPaidAbsence = 28,
        Normal = DayMaster,
        OUTMovementRecord = 30,
        Pair = Interval,
        Prepared = SecondaryDayMaster,
        RawData = DayMaster,
        REQUEST = 34,
        SDay = SecondaryDayMaster,
        Secondary = SecondaryDayMaster,
        SecondaryDay = SecondaryDayMaster,
        SHIFT = DayMaster,
        SplitType = 39,
        STAND_BY = Standby,
        standby = Standby,
        StandByInterval = Standby,
        StandbyWork = Standby,
        /// <summary>
        /// Statistic is 42 and Statistics is 43, two different values despite the near-identical
        /// names. STATISTIC shares 42.
        /// </summary>
        Statistic = 42,
        STATISTIC = Statistic,
        Statistics = 43,
        Sub = Interval,
        Subinterval = Interval,
        TA = DayMaster,
        TAWO = 47,
        TempInterwall = 48,
        TriggeredIn = 49,
        UserEvent = 50,
        Vyhodnocen = DayMaster,
        Work = DayMaster,
        WORK = Work,
        Worktime = DayMaster,
        WorkTime = Worktime,
        worktime = Worktime,
        Worktime2 = SecondaryDayMaster,
        WorkTime2 = Worktime2,
        WorktimeNULL = DayMaster,
        WRT_Interval = Interval,
        WS = 57,
    }

    public enum SaldoTransferRequestStatus
    {
        /// <summary>
        /// Implicit numbering runs upward from -3: Canceled is -2, Rejected is -1, Pending is 0 and
        /// Approved is 1, so default is Pending.
        /// </summary>
        Expired = -3,
        Canceled,
        Rejected,
        Pending,
        Approved,
        /// <summary>
        /// CanceledByUser is -2 and Requested is 0, so they read back as Canceled and Pending.
        /// </summary>
        CanceledByUser = Canceled,
        Requested = Pending,
    }

    public enum ShiftTypes
    {
        Shift,
        Standby,
        GroupShift,
        /// <summary>
        /// Overall is pinned at 3, right after GroupShift's implicit 2, and no member takes 4.
        /// Regular is Shift's 0.
        /// </summary>
        Overall = 3,
        Regular = Shift,
        User = 5,
        Work = 6,
    }

    public enum TaCorrectionDetailAction
    {
        None,
        Add,
        Change,
        Ignore,
        /// <summary>
        /// Delete shares 3 with Ignore, and Modify and Update share 2 with Change, so a Delete
        /// action compares equal to Ignore.
        /// </summary>
        Delete = Ignore,
        Insert = Add,
        Modify = Change,
        Update = Change,
    }

    public enum TADailySumRecordType
    {
        Undefined = 0,
        Initial,
        Change,
        Manual,
        /// <summary>
        /// These aliases give InitialBalance 1, Daily 2 and ChangeBalance 3.
        /// </summary>
        ChangeBalance = Manual,
        Daily = Change,
        InitialBalance = Initial,
    }

    public enum TADailySumType
    {
        Undefined = 0,
        WorkdayStreak = 1,
        StandardLeave,
        WorktimeLimit,
        BalanceForInterval = 4,
        ComparativeSaldo = 5,
        CustomSaving = 6,
        IsCountBalance = 7,
        IsPropertyBalance = 8,
        /// <summary>
        /// Leave, LEAVE_TYPE, LEAVE_YEAR and VacationSum all equal StandardLeave, the implicit 2
        /// after WorkdayStreak's explicit 1. Worktime equals WorktimeLimit, 3.
        /// </summary>
        Leave = StandardLeave,
        LEAVE_TYPE = StandardLeave,
        LEAVE_YEAR = StandardLeave,
        Statistic = 12,
        StatisticIncasso = 13,
        StatisticOutside = 14,
        VacationSum = StandardLeave,
        WeeklyWorkTime = 16,
        Worktime = WorktimeLimit,
    }

    public enum TADailySumPeriodType
    {
        /// <summary>
        /// Manual is 0 and therefore the default period type.
        /// </summary>
        Manual = 0,
        Single,
        Yearly,
        Monthly,
        Weekly,
        Daily,
        /// <summary>
        /// None is 6, not 0, so an unset period reads as Manual rather than None.
        /// </summary>
        None = 6,
    }

    public enum ImportCommandOperation
    {
        /// <summary>
        /// Every value is explicit, and Undefined, 0, is the default.
        /// </summary>
        Undefined = 0,
        SET_DAY_STAT = 1,
        SET_ENTRY_EXIT_TIME = 2,
        AddLeave = 3,
        AttendanceOpenClose = 4,
        NewStat = 5,
        SetEntryExit = 6,
    }

    public enum TemplateTypes
    {
        /// <summary>
        /// Starting at 1 means 0 names no template format.
        /// </summary>
        xlsx = 1,
        xls = 2,
        ods = 3
    }

    public enum ReporGeneratorType
    {
        Public,
        Private
    }

    public enum ImportCommandResult
    {
        /// <summary>
        /// Negative results are failures and non-negative ones are pending or success. -3 is
        /// unassigned.
        /// </summary>
        ParseFailed = -4,
        UnknownProblem = -2,
        FAILED = -1,
        PENDING = 0,
        Parsed = 1,
        /// <summary>
        /// OK, ImportCommandError_OK, ImportCommandResultOk and Success are four distinct values,
        /// 2, 9, 10 and 14, so comparing against one of them does not match the others. PARSED is
        /// the only alias in this enum, sharing Parsed's 1.
        /// </summary>
        OK = 2,
        ERR_UNKNOWN_COMMAND = 3,
        Error = 4,
        Failure = 5,
        ImportCommandError_Changed = 6,
        ImportCommandError_InavlidParameters = 7,
        ImportCommandError_NoChange = 8,
        ImportCommandError_OK = 9,
        ImportCommandResultOk = 10,
        ImportCommandResultUnknownError = 11,
        OKWarn = 12,
        PARSED = Parsed,
        READY = 13,
        Success = 14,
    }
}
