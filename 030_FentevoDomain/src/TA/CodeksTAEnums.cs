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
        Rejected_Middle_Addressee // Odbijen zahtev od strane posredne osobe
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
        Approved = 1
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
        TimeAttendanceEnd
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
        EBolImport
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
        Standby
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
        Approved
    }

    public enum ShiftTypes
    {
        Shift,
        Standby,
        GroupShift
    }

    public enum TaCorrectionDetailAction
    {
        None,
        Add,
        Change,
        Ignore
    }

    public enum TADailySumRecordType
    {
        Undefined = 0,
        Initial,
        Change,
        Manual
    }

    public enum TADailySumType
    {
        Undefined = 0,
        WorkdayStreak = 1,
        StandardLeave,
        WorktimeLimit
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
        Daily
    }

    public enum ImportCommandOperation
    {
        Undefined = 0,
        SET_DAY_STAT = 1,
        SET_ENTRY_EXIT_TIME = 2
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
        OK = 2
    }
}
