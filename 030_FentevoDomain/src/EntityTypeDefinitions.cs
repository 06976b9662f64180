namespace Fentevo.Domain
{
    /// <summary>
    /// These are const ints rather than an enum, so they are inlined into calling assemblies.
    /// Changing a value needs those callers rebuilt. The numbering has gaps (5-6, 10-17); keep
    /// existing numbers and do not renumber to close them.
    /// </summary>
    public static class AccessActions
    {
        public const int None = 0;
        public const int Open = 1;
        public const int Unlock = 2;
        public const int Lock = 3;
        public const int Toggle = 4;

        public const int EnableReader = 7;
        public const int DisableReader = 8;
        public const int UnblockReader = 9;

        public const int DisablePIN = 18;
        public const int EnablePIN = 19;
    }

    /// <summary>
    ///     Коллекции способ обращения к информации в Евиденции пристипа
    /// </summary>
    public enum AccessCollectionType
    {
        TimeAttendance,
        FrontDeskVisitors,
        AccessControl,
        KeyManager,
        RelayController
    }

    /// <summary>
    ///     Тип активних посетителей
    /// </summary>
    public enum ActiveVisitorType
    {
        /// <summary>
        ///     посетител
        /// </summary>
        Visitor,

        /// <summary>
        ///     зам карта
        /// </summary>
        ReplacmentCardUser,

        /// <summary>
        ///     hote guest
        /// </summary>
        HotelGuest
    }

    public enum AddressStatuses
    {
        Valid,
        OldInvalid,
        Unknown
    }

    public enum AddressTypes
    {
        Primary,
        Temporary,
        Secondary,
        DeliveryAddress
    }

    /// <summary>
    ///     Stanje dedecirane Kartice korisnika
    /// </summary>
    public enum AssignedStatus
    {
        /// <summary>
        /// Only Unassigned is explicit. The rest follow in order as 1 to 4, as the trailing notes
        /// record, so inserting a member shifts every stored value after it.
        /// </summary>
        Unassigned = 0,
        Primary, //1
        Secondary, //2
        HotelGuestCard, //3
        HotelPermanentCard //4
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum AutoFromModifierType
    {
        UseActualTime, //0
        UseDefinedTime, //1
        SetDayWorktime, //2
        SetDayWorktimeToWO, //3
        SetIntervalDefinedTime, //4
        SetIntervalDuration //5
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum AutoToModifierType
    {
        UseActualTime, //0
        UseDefinedTime, //1
        SetDayWorktime, //2
        SetDayWorktimeToWO, //3
        SetIntervalDefinedTime, //4
        /// <summary>
        /// This takes 5, keeping it aligned member by member with AutoFromModifierType.
        /// </summary>
        SetIntervalDuration
    }

    public enum CardHolderType
    {
        User,
        ActiveVisitor,
        ReservationGuest,
        Undefined
    }

    public enum CounterType
    {
        Basic,
        Parking
    }

    public enum DailyAllowanceType
    {
        /// <summary>
        ///     Without.
        /// </summary>
        Without,

        /// <summary>
        ///     Reduced.
        /// </summary>
        Reduced,

        /// <summary>
        ///     Half.
        /// </summary>
        Half,

        /// <summary>
        ///     Full.
        /// </summary>
        Full
    }

    public enum DepartmentType
    {
        Company,
        Sector,
        Department,
        SubDepartment,
        Unit,
        SubUnit
    }

    public enum DeviceStatusDataType
    {
        None,
        ReaderBlocked,
        CardPresent,
        CardValid,
        DoorSwitch,
        PushButton,
        Output,
        DoorBreak,
        DoorUnlocked,
        Door,
        DoorCard
    }

    public enum DocumentType
    {
        /// <summary>
        /// Because None is -1, Passport is 0, so default(DocumentType) is Passport, not None.
        /// StudentID is 3 and Other is pinned at 9.
        /// </summary>
        None = -1,
        Passport,
        PersonalIDCard,
        DriversLicense,
        StudentID,
        Other = 9
    }

    public enum FingerTemplateAction
    {
        Delete,
        DeleteAll
    }

    /// <summary>
    ///     Тип гoст карточки
    /// </summary>
    public enum GuestCardTypes
    {
        Card,
        PIN,
        Bluetooth,
        Wifi
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum IntervalModifierType
    {
        StartAtModifierType,
        StopAtModifierType,
        AutoFromModifierType,
        AutoToModifierType,
        MaxDurationModifierType
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum IntervalTypeType
    {
        /// <summary>
        ///     Access.
        /// </summary>
        Access,

        /// <summary>
        ///     TimeAttendance.
        /// </summary>
        TimeAttendance,

        /// <summary>
        ///     ACandTA.
        /// </summary>
        ACandTA,
        SmartHouse
    }

    //opis brojeva je na SQL timesheet.IntervalType kolona

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum IntervalTypes
    {
        /// <summary>
        ///     Obi;an interval
        /// </summary>
        GeneralPurpose,

        /// <summary>
        /// These values are positional and match the SQL column noted above: Entry is 1, Info is 4,
        /// and OvertimeAnnounce is 26. Add new members only at the end.
        /// </summary>
        Entry,
        Exit,
        EntryExit,

        /// <summary>
        ///     informativni interval
        /// </summary>
        Info,
        Cancel,

        SysPrivate,
        TimeCut,
        Access,
        Automatic,
        AutomaticInsert,
        SysOvertime,
        SysError,
        WorkObligation,
        Lunch,
        Business,
        SysEntryExit,
        Undefined,
        Permit,
        Standby,
        SysLunchUndefined,
        TimetableSelection,
        AutomaticTimeCut,
        SelectableTimeCut,
        Notification,
        SmartHouse,
        OvertimeAnnounce
    }

    public enum IssueTicketStatuses
    {
        Open,
        Closed
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum MaxDurationModifierType
    {
        SumDurations, //0
        ClearAfterEachIterval, //1
        RoundIntervalSumDownToWO, //2
        RoundIntervalSumDown, //3
        LimitDayWorktime, //4
        LimitDayWorktimeToWO, //5
        SumDurationsToIntervalEnd, //6
        SetDayWorktime, //7
        SetDayWorktimeToWO, //8
        /// <summary>
        /// This implicitly takes 9, following the numbered list.
        /// </summary>
        SumDurationsPerLocation
    }

    public enum OfflineCommandStatus
    {
        Undefined,
        Created,
        Enqueued,
        Dequeued,
        Executed,
        Canceled,
        Error
    }

    public enum OfflineCommandType
    {
        Undefined,
        AddUser,
        DeleteUser,
        InitializeUser,
        AssignSystem,
        ExecuteFunction
    }

    public enum PlaceCounterAction
    {
        None,
        Increment,
        Decrement,
        TAPresenceInHouse,
        TAPresence
    }

    /// <summary>
    ///     Enum tipa prostorije
    /// </summary>
    public enum PlaceTypes
    {
        /// <summary>
        ///     tip prostora koji je unassigned
        /// </summary>
        Undefined = -1,

        /// <summary>
        ///     Organizacija
        /// </summary>
        Organization,

        /// <summary>
        ///     zgrada
        /// </summary>
        Building,

        /// <summary>
        ///     sprat
        /// </summary>
        Floor,

        /// <summary>
        ///     obicna prostorija
        /// </summary>
        Room,

        /// <summary>
        ///     prolaz
        /// </summary>
        Passage,

        /// <summary>
        ///     ormar
        /// </summary>
        Locker,

        /// <summary>
        /// Numbering continues from Locker at 5, so Sensor is 6 and KeyManagerUnit is 13. Undefined
        /// at -1 leaves Organization as the default.
        /// </summary>
        Sensor,
        Trap,
        EquipmentCabinet,
        KeymanagerFifo,
        KmFifoUnit,
        KmFifoSlot,
        KeyManagerLocker,
        KeyManagerUnit
    }

    /// <summary>
    ///     Статус на корисникот во однос на остварунвање на повластницата
    /// </summary>
    public enum PriorityAtPlaceStatus
    {
        Inactive = 0,
        Active = 1
    }

    /// <summary>
    ///     Тип кој го дефинира почетнио ден
    /// </summary>
    public enum ReportStartDateMode
    {
        BeginingOfMonth,
        Month,
        Day,
        Week
    }

    public enum ReportTypes
    {
        /// <summary>
        /// UndefinedReport is 0. Every other report has a fixed number, so new reports need an
        /// explicit unused value.
        /// </summary>
        UndefinedReport,
        HardwareReport = 5,
        ErrorReport = 104,
        EventReport = 105,
        LunchReport = 111,
        EntryExitErrorReport = 112,
        OvertimeReport = 113,
        CardIssuingReport = 114,
        AllCalendarsReport = 115,
        SingleCalendarReport = 116,
        ProtocolCardReport = 117,
        TAPresentUsersReport = 118,
        MonthlyHours = 119,
        UnconfirmedTAReport = 120,
        ShiftTimetable = 121,
        HoursRealisation = 122,
        EBolDocumentsIssued = 123,
        HardwareListReport = 124,
        CurrentPresenceReport = 125,
        WorkHourRecordReport = 126,
        MonthlyOvertimeReport = 127,
        PlaceReservationReport = 128,
        AssemblyPointReport = 129,
        PriorityEventReport = 130,
        TravelOrderReport = 131
    }

    /// <summary>
    ///     Тип на госта
    /// </summary>
    public enum ReservationGuestType
    {
        IndividualGuest,
        AgencyGuest
    }

    /// <summary>
    ///     Stanje rezervacije
    /// </summary>
    public enum ReservationStatus
    {
        Pending = 0,
        Active = 1,
        Done = 2,
        Canceled = 3,
        Rejected = 4,
        CheckingIn = 5,
        CheckingOut = 6,
        CheckedIn = 7
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum StartAtModifierType
    {
        UseActualTime,
        UseDefinedTime,
        AddMinutes,
        SubtractMinutes,
        RoundUpToTime,
        RoundDownToTime,
        RoundUpToDefinedTime,
        RoundDownToDefinedTime,
        RoundUpToMinutes,
        RoundDownToMinutes
    }

    /// <summary>
    ///     Enum tipa statistike.
    /// </summary>
    public enum StatAliasType
    {
        OrdinaryStat,
        WorkTime_0001,
        NotPresent_E000,
        OnlyEntry_E001,
        Weekend,
        NoReturn_0003,
        Holiday_PR,
        FirstTime_0000,
        /// <summary>
        /// The comment's 8 holds only while no member is inserted above it. PreviousLeave ends the
        /// list at 14.
        /// </summary>
        Leave, // 8  Kalendarski dan
        OldLeave,
        SysPrivate,
        Error_E002,
        OnlyExit_E003,
        HolidayHours, // za DM i Intervale od nedešlje do subote, M-S
        PreviousLeave // Korisnik ima dozvolu da korsti staro odustvo preko SPT.
    }

    /// <summary>
    ///     Enum tipa obracuna statistike.
    /// </summary>
    public enum StatCalcType
    {
        WORK_HOURS_NO,
        WORK_HOURS_YES,
        WORK_HOURS_YES_NO_COUNT,
        WORK_HOURS_MUST,
        WORK_HOURS_MUST_PLUS,
        WORK_HOURS_MUST_SALDO,
        WORK_HOURS_HOLIDAY,
        WORK_HOURS_OLD_HOLIDAY,
        WORK_HOURS_MUST_MAX,
        WORK_HOURS_NO_NO_COUNT,
        WORK_HOURS_FIX_HOUR,
        WORK_HOURS_MINUS_FIX_HOUR,
        WORK_HOURS_HOUR_WO_MUST,
        WORK_HOURS_HOLIDAY_ONLY_WO,
        WORK_HOURS_OLD_HOLIDAY_ONLY_WO,
        WORK_HOURS_NO_STAT_YES_NO_DRIVE,
        WORK_HOURS_MINUS_STAT_YES_DRIVE_YES,
        WORK_HOURS_HOME_WORK,
        WORK_HOURS_YES_NO_DRIVE,
        WORK_HOURS_YES_NO_LUNCH
    }

    /// <summary>
    ///     Enum tipa statistike koji broji radne sate.
    /// </summary>
    public enum StatHoursCountType
    {
        None,
        Real,
        WorkObligation,
        LeaveDayHours,
        RealPlusWorkObligation,
        FixedHours,
        AskHours,
        Overtime,
        RealAtMostWorkObligation,
        FixedAndRealHours,
        WorkObligationPlusSaldo,
        WorkObligationOrReal,
        WorkObligationMinusReal
    }

    /// <summary>
    ///     Enum tipa posledice radnog vremena na saldo.
    /// </summary>
    public enum StatHoursType
    {
        RegularSaldo,
        Overtime,
        HoursFund,
        UseHoursFund
    }

    /// <summary>
    ///     Enum tipa pravila za maksimalni saldo u obracunskom periodu.
    /// </summary>
    public enum StatPeriodMaxOverflowType
    {
        None,
        Discard,
        AddToStat,
        AddToOvertime
    }

    /// <summary>
    ///     Enum tipa pravila za maksimalni saldo u obracunskom periodu.
    /// </summary>
    public enum StatPeriodMaxType
    {
        /// <summary>
        ///     No rule.
        /// </summary>
        None,

        /// <summary>
        ///     StatPeriodMax based on WorkObligation.
        /// </summary>
        WorkObligation,

        /// <summary>
        ///     StatPeriodMax based on sum of WorkObligation and Fixed hours.
        /// </summary>
        WorkObligationPlusFixedHours,

        /// <summary>
        ///     StatPeriodMax based on sum of WorkObligation and Max Transfer. Only for Sick Leave.
        /// </summary>
        WorkObligationPlusMaxTransfer,

        /// <summary>
        ///     StatPeriodMax based on Fixed Hours for specific Statistic cycle.
        /// </summary>
        FixedHours,

        /// <summary>
        ///     StatPeriodMax in hours.
        /// </summary>
        MaxOvertime
    }

    /// <summary>
    ///     Enum tipa pravila za saldozaokruživanje u obracunskom periodu.
    /// </summary>
    public enum StatPeriodRoundType
    {
        /// <summary>
        ///     No rule.
        /// </summary>
        None,

        /// <summary>
        ///     Jednostavno zaukrugli na hasno ili neparno fiksno vreme prema matematičkim pravilima.
        /// </summary>
        RoundToFixedHours,

        /// <summary>
        ///     Zaokruži na neparno ili parno fikno vreme koje je manje od salda statistike.
        /// </summary>
        RoundDownToFixedHours,

        /// <summary>
        ///     Zaokruži na neparno ili parno fikno vreme koje je veće od salda statistike.
        /// </summary>
        RoundUpToFixedHours,

        /// <summary>
        ///     Jednostavno zaukrugli na hasno ili neparno WorkObligation trenutnog salda prema matematičkim pravilima.
        /// </summary>
        RoundToWorkObligation,

        /// <summary>
        ///     Zaokruži na neparno ili parno Workobligation koje je manje od salda statistike.
        /// </summary>
        RoundDownToWorkObligation,

        /// <summary>
        ///     Zaokruži na neparno ili parno Workobligation koje je veće od salda statistike.
        /// </summary>
        RoundUpToWorkObligation
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum StopAtModifierType
    {
        UseActualTime,
        UseDefinedTime,
        AddMinutes,
        SubtractMinutes,
        RoundUpToTime,
        RoundDownToTime,
        RoundUpToDefinedTime,
        RoundDownToDefinedTime,
        RoundUpToMinutes,
        RoundDownToMinutes
    }

    public enum TariffClasses
    {
        Undefined,
        I,
        II,
        III,
        IV,
        V,
        VI,
        VII_1,
        VII_2,
        VIII,
        IX
    }

    /// <summary>
    ///     Enum tipa vozila koji se koristi.
    /// </summary>
    public enum TransportTypesEnum
    {
        NoVehicle,
        CompanyVehicle,
        PrivateVehicle
    }

    public enum TravelOrderStates
    {
        /// <summary>
        /// Starting at 1 leaves 0 with no named state, so an unset value is not Draft. Completed is
        /// 7.
        /// </summary>
        Draft = 1,
        WaitingForApproval,
        Approved,
        Rejected,
        WaitingForCostsApproval,
        CostsRejected,
        Completed
    }

    /// <summary>
    ///     Кии статус за чипак
    /// </summary>
    public enum UserCardKeyStatus
    {
        Undefined,
        Pending,
        Changed,
        Canceled,
        Error
    }

    public enum UserCardStatus
    {
        Inactive,
        Active
    }

    /// <summary>
    ///     Тип картице
    /// </summary>
    public enum UserCardType
    {
        /// <summary>
        ///     без чипак
        /// </summary>
        NoCard = -1,

        /// <summary>
        /// NoCard is -1, so UserCard is 0 and FrontDeskVisitorCard is 1. The explicit 2, 3 and 4
        /// that follow agree with that sequence.
        /// </summary>
        UserCard,

        /// <summary>
        ///     Eвиденција периметра
        ///     fdv
        /// </summary>
        FrontDeskVisitorCard,

        FrontDeskReplacementCard = 2,
        KeyManagerKeyTag = 3,

        FrontDeskNoAccess = 4,

        /// <summary>
        /// Numbering continues implicitly: FrontDeskAccess is 5, HotelGuestCard 6,
        /// VehicleRegistrationPlate 7, MqttIdentity 8 and KeypadCode 9.
        /// </summary>
        FrontDeskAccess,

        HotelGuestCard,

        VehicleRegistrationPlate,
        MqttIdentity,

        /// <summary>
        ///     БРоја за pin
        /// </summary>
        KeypadCode
    }

    public enum UserListType
    {
        /// <summary>
        ///     Public корисници јавни
        /// </summary>
        Public,

        Private
    }

    public enum ViewTypes
    {
        /// <summary>
        ///     Картица
        /// </summary>
        UnderlyingPicture = 0, // kartica

        SmartLayout = 1
    }

    /// <summary>
    ///     Tpe of WorkObligationPercent.
    /// </summary>
    public enum WoPercentType
    {
        /// <summary>
        ///     Percent is time of interval.
        /// </summary>
        IntervalDuration,

        /// <summary>
        ///     Percent is WorkObligation of calendar.
        /// </summary>
        WorkObligation,

        /// <summary>
        ///     Percent is time of present.
        /// </summary>
        PresentSumTime
    }
}
