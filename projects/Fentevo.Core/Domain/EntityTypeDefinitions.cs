/*
 * Defines the integer codes the domain model uses for access actions, card, visitor and
 * reservation kinds, interval modifiers, statistic rules, report types and similar choices. Many
 * enums give one stored number several names: an alias written as Name = OtherName takes that
 * member's value, so parsing or comparing any of its names reaches the same number. A member
 * without an initializer takes the previous value plus one, so inserting or reordering such a
 * member shifts every later implicit value. Later members usually pin explicit numbers, which
 * leaves gaps between the implicit block and the added codes.
 */
namespace Fentevo.Domain
{
    /// <summary>
    /// Plain int constants rather than an enum, so callers pass and compare bare numbers, and the
    /// values skip 5 to 6 and 10 to 17. Being const, each value is copied into calling code at
    /// compile time, so changing a number means rebuilding those callers.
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
        /// <summary>
        /// The five implicit members take 0 to 4, from TimeAttendance 0 to RelayController 4. Every
        /// alias below points back to one of them, except Advanced and Combined, which pin 9 and
        /// 10.
        /// </summary>
        TimeAttendance,
        FrontDeskVisitors,
        AccessControl,
        KeyManager,
        RelayController,
        Access = AccessControl,
        ACCESSGROUP = AccessControl,
        AccessList = TimeAttendance,
        ACTYPE_FRONTDESK = FrontDeskVisitors,
        Advanced = 9,
        Combined = 10,
        DIRECT = AccessControl,
        Elevator = KeyManager,
        FD = FrontDeskVisitors,
        FrontDesk = FrontDeskVisitors,
        FrontDeskGroup = FrontDeskVisitors,
        FrontDeskVisitor = FrontDeskVisitors,
        /// <summary>
        /// lift takes 1, the FrontDeskVisitors value, whereas Elevator above takes 3 (KeyManager),
        /// so the two names parse to different collections.
        /// </summary>
        lift = FrontDeskVisitors,
        Places = TimeAttendance,
        RemoteControl = RelayController,
        Standard = TimeAttendance,
        /// <summary>
        /// standard and Standard differ only by case and both equal 0. Enum.Parse is case-sensitive
        /// unless told to ignore case, and either way both names give TimeAttendance.
        /// </summary>
        standard = Standard,
        TIME_ATTENDANCE = TimeAttendance,
        TIMETABLES = TimeAttendance,
        User = TimeAttendance,
        UserGroup = TimeAttendance,
        Visitor = FrontDeskVisitors,
        VisitorAccess = FrontDeskVisitors,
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
        HotelGuest,
        /// <summary>
        /// Visitor, ReplacmentCardUser and HotelGuest hold 0, 1 and 2. Every alias maps onto those
        /// three except unregulated (11) and WithoutAccess (14), and Employee, Master and DB all
        /// read as 1.
        /// </summary>
        DayGuestForFree = HotelGuest,
        DB = ReplacmentCardUser,
        Employee = ReplacmentCardUser,
        HOTEL = HotelGuest,
        Master = ReplacmentCardUser,
        regular = Visitor,
        Replacement = ReplacmentCardUser,
        UnknownPerson = Visitor,
        unregulated = 11,
        VisitProcessVisitor = Visitor,
        /// <summary>
        /// WithAccess is 0, the Visitor value, while WithoutAccess is the separate code 14, so the
        /// two are not a 0/1 pair.
        /// </summary>
        WithAccess = Visitor,
        WithoutAccess = 14,
        FrontDeskGuestReplacement = ReplacmentCardUser,
    }

    /// <summary>
    /// Valid 0, OldInvalid 1, Unknown 2. A zero-initialised field reads as Valid, not Unknown.
    /// </summary>
    public enum AddressStatuses
    {
        Valid,
        OldInvalid,
        Unknown
    }

    /// <summary>
    /// Implicit 0 to 3, so an unset address type reads as Primary.
    /// </summary>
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
        /// Unassigned is pinned at 0 and the next four count up from it. AssignedToReader 5,
        /// DeactivatedProgrammed 7 and PRESENT 10 are explicit, which leaves 6, 8 and 9 unnamed.
        /// </summary>
        Unassigned = 0,
        Primary, //1
        Secondary, //2
        HotelGuestCard, //3
        HotelPermanentCard, //4
        AssignedToReader = 5,
        AVAILABLE = Unassigned,
        DeactivatedProgrammed = 7,
        /// <summary>
        /// DeactivatedUISelected, AVAILABLE and NotAssigned all equal 0, so a test for Unassigned
        /// also matches them and a stored 0 cannot tell them apart.
        /// </summary>
        DeactivatedUISelected = Unassigned,
        NotAssigned = Unassigned,
        PRESENT = 10,
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum AutoFromModifierType
    {
        /// <summary>
        /// The six implicit members hold 0 to 5 and match AutoToModifierType name for name. No
        /// member here is 6, and the explicit codes start at 7.
        /// </summary>
        UseActualTime, //0
        UseDefinedTime, //1
        SetDayWorktime, //2
        SetDayWorktimeToWO, //3
        SetIntervalDefinedTime, //4
        SetIntervalDuration, //5
        ACTUAL_TIME = UseActualTime,
        AddEntry = 7,
        AddEntryWithFixedTime = 8,
        AUTO_FROM = 9,
        BEFORE = 10,
        Combine = 11,
        DAY_WORK_TIME = SetDayWorktime,
        DAY_WORK_TIME_TO_WORKOBLIGATION = SetDayWorktimeToWO,
        /// <summary>
        /// DEFINED_TIME maps to SetIntervalDefinedTime (4), not to UseDefinedTime (1). FIXED_TIME
        /// is the alias that gives 1.
        /// </summary>
        DEFINED_TIME = SetIntervalDefinedTime,
        DURATION = SetIntervalDuration,
        Fixed = 16,
        FIXED_TIME = UseDefinedTime,
        FromBeginning = 18,
        FromEnd = 19,
        NO_AUTO_FROM = 20,
        NONE = 21,
        NotSet = 22,
        PlannedTime = 23,
        PlannedTimePresent = 24,
        PlannedTimeTotal = 25,
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum AutoToModifierType
    {
        /// <summary>
        /// This enum has the same 0 to 5 block as AutoFromModifierType, but from 7 on the two
        /// differ: 7 is AddEntry there and AddExit here. Casting a value between them keeps the
        /// number, not the meaning.
        /// </summary>
        UseActualTime, //0
        UseDefinedTime, //1
        SetDayWorktime, //2
        SetDayWorktimeToWO, //3
        SetIntervalDefinedTime, //4
        SetIntervalDuration,
        ACTUAL_TIME = UseActualTime,
        AddExit = 7,
        AddExitWithFixedInterval = 8,
        AddExitWithFixedTime = 9,
        AFTER = 10,
        AUTO_TO = 11,
        DAY_WORK_TIME = SetDayWorktime,
        DAY_WORK_TIME_TO_WORKOBLIGATION = SetDayWorktimeToWO,
        Duration = 14,
        /// <summary>
        /// DURATION_BY_HOUR equals 4 (SetIntervalDefinedTime) and DURATION_IN_TIME equals 5
        /// (SetIntervalDuration), while the separate Duration member is 14.
        /// </summary>
        DURATION_BY_HOUR = SetIntervalDefinedTime,
        DURATION_IN_TIME = SetIntervalDuration,
        Fixed = 17,
        FIXED_TIME = UseDefinedTime,
        NO_AUTO_TO = 19,
        NONE = 20,
        NotSet = 21,
        RealTimeDuration = 22,
        RealTimeTimeOfDay = 23,
        TimeOfDay = 24,
        WorkObligation = 25,
    }

    /// <summary>
    /// User is 0 and Undefined is 3, so an unset CardHolderType reads as User rather than
    /// Undefined. Person is only another name for User.
    /// </summary>
    public enum CardHolderType
    {
        User,
        ActiveVisitor,
        ReservationGuest,
        Undefined,
        Person = User,
    }

    /// <summary>
    /// Basic 0 and Parking 1 are implicit. Passage and CT_PARKING_COUNTER alias 1, Standard aliases
    /// 0, and Permanent jumps to 4.
    /// </summary>
    public enum CounterType
    {
        Basic,
        Parking,
        CT_PARKING_COUNTER = Parking,
        Passage = Parking,
        Permanent = 4,
        Standard = Basic,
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
        Full,
        /// <summary>
        /// None aliases Without (0), so None and Without compare equal, and an unset allowance
        /// reads as Without.
        /// </summary>
        None = Without,
    }

    public enum DepartmentType
    {
        Company,
        Sector,
        Department,
        SubDepartment,
        Unit,
        SubUnit,
        /// <summary>
        /// ORGANIZATION_UNIT aliases Department, value 2, in the Company 0 to SubUnit 5 sequence.
        /// </summary>
        ORGANIZATION_UNIT = Department,
    }

    /// <summary>
    /// Numbered 0 (None) to 10 (DoorCard) in declaration order, so adding a member in the middle
    /// renumbers every member after it.
    /// </summary>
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

    /// <summary>
    /// None is -1, so a zero-initialised field reads as Passport (0), not None. Passport to
    /// StudentID take 0 to 3, and Other is pinned at 9.
    /// </summary>
    public enum DocumentType
    {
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
        /// <summary>
        /// Card 0, PIN 1, Bluetooth 2 and Wifi 3 are implicit, while Auto 4, Codeks 7 and Virtual
        /// 10 are explicit. Keypad, Code and VRKEYPAD all equal PIN, and BT01 and Mobile equal
        /// Bluetooth.
        /// </summary>
        Card,
        PIN,
        Bluetooth,
        Wifi,
        Auto = 4,
        BT01 = Bluetooth,
        CARD = Card,
        Code = PIN,
        Codeks = 7,
        Keypad = PIN,
        Mobile = Bluetooth,
        Virtual = 10,
        /// <summary>
        /// VIRTUAL and Virtual differ only by case and share 10.
        /// </summary>
        VIRTUAL = Virtual,
        VRKEYPAD = PIN,
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum IntervalModifierType
    {
        /// <summary>
        /// Members 0 to 4 have the same names as the five modifier enums in this namespace, in the
        /// order StartAt 0, StopAt 1, AutoFrom 2, AutoTo 3, MaxDuration 4. Inside this enum those
        /// names resolve to its own members, so the aliases below are the numbers 0 to 4. Outside
        /// it, code needs the IntervalModifierType prefix to reach the members rather than the
        /// types.
        /// </summary>
        StartAtModifierType,
        StopAtModifierType,
        AutoFromModifierType,
        AutoToModifierType,
        MaxDurationModifierType,
        AUTO_FROM__MODIFIER = AutoFromModifierType,
        AUTO_TO__MODIFIER = AutoToModifierType,
        MAX_DURATION__MODIFIER = MaxDurationModifierType,
        START_AT__MODIFIER = StartAtModifierType,
        STOP_AT__MODIFIER = StopAtModifierType,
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
        /// <summary>
        /// SmartHouse takes 3 after Access 0, TimeAttendance 1 and ACandTA 2. The location members
        /// pin 4 to 6, which continue the same sequence without a gap.
        /// </summary>
        SmartHouse,
        NO_LOCATION = 4,
        SINGLE_LOCATION = 5,
        SPECIFIC_LOCATION = 6,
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

        Entry,
        Exit,
        EntryExit,

        /// <summary>
        ///     informativni interval
        /// </summary>
        Info,
        Cancel,

        /// <summary>
        /// From GeneralPurpose 0 to OvertimeAnnounce 26, no member has an initializer, so each
        /// value is its position: Cancel 5, SysPrivate 6, Access 8, SysError 12, Standby 19,
        /// OvertimeAnnounce 26. Inserting a member anywhere in this block shifts every one that
        /// follows.
        /// </summary>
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
        OvertimeAnnounce,
        /// <summary>
        /// Absent pins 27, right after OvertimeAnnounce. From here on, each member is either
        /// explicit or an alias of the implicit block, and the explicit numbers leave gaps such as
        /// 28 and 34 to 35.
        /// </summary>
        Absent = 27,
        ACCESS = Access,
        ACCESS_INTERV = Access,
        ACCESS_INTERV_MINUTE_COUNTED = 29,
        ASSIGN_IVL_TO_TIMETABLE_8 = 30,
        ATTENDANCE_IN = 31,
        ATTENDANCE_NONE = 32,
        ATTENDANCE_OUT = 33,
        /// <summary>
        /// AutoInterval aliases AutomaticInsert (10), while AutomaticInterval a few lines down
        /// aliases Standby (19), so the two similar names parse to different types.
        /// </summary>
        AutoInterval = AutomaticInsert,
        AUTOMATIC = Automatic,
        AUTOMATIC_INSERT = AutomaticInsert,
        AUTOMATIC_TIME_CUT = AutomaticTimeCut,
        AutomaticInterval = Standby,
        BLOCK_COND_STATISTIC = 36,
        Break = 37,
        BreakOnWorkDay = 38,
        BreakOpening = 39,
        BUSINESS = Business,
        Button4 = 40,
        Button5 = 41,
        Button6 = 42,
        ButtonActiveCallDetectBoth = 43,
        ButtonActiveCallDetectInner = 44,
        ButtonActiveCallDetectOuter = 45,
        ButtonActively = 46,
        ButtonAlwaysOpen = 47,
        ButtonBlock = 48,
        ButtonPassively = 49,
        ButtonUnBlock = 50,
        CallAlarm = 51,
        CallForOvertime = OvertimeAnnounce,
        CANCEL = Cancel,
        CC = 53,
        Combined = 54,
        ComparativeTable = 55,
        COND_STAT = 56,
        Condition_Lateness = 57,
        Condition_Leave = 58,
        Condition_PartOfPresence = 59,
        CONDT = 60,
        Day = 61,
        DnevnaStatistika = 62,
        DodajStatistiko = 63,
        EnterExit = 64,
        ENTRY = Entry,
        ENTRY_EXIT = EntryExit,
        // the names the required (system) intervals are created and read under
        Error = SysError,
        EXIT = Exit,
        GENERAL_PURPOSE = GeneralPurpose,
        Generic = 66,
        GuardianTour = 67,
        Ignore = 68,
        INFO = Info,
        InputCheck = 69,
        IntervalQuittance = 70,
        IntervalTimetableSelection = TimetableSelection,
        /// <summary>
        /// IntervalTypeAllPresent and Timetable both resolve to Access (8), and IntervalTypeLate
        /// resolves to SysPrivate (6). These names therefore share a stored number with those
        /// system types.
        /// </summary>
        IntervalTypeAllPresent = Access,
        IntervalTypeEntryExit = SysEntryExit,
        IntervalTypeLate = SysPrivate,
        IntervalTypeOvertime = SysOvertime,
        IntervalTypePresenceUndefined = Undefined,
        IT_Week = 77,
        Keypad = 78,
        KEYPAD_INTERVAL = 79,
        Lateness = 80,
        Leave = 81,
        LeavingWork = 82,
        LeavingWorkPlace = 83,
        LUNCH = Lunch,
        LunchUndefined = SysLunchUndefined,
        /// <summary>
        /// Napaka, Error, SYS_ERROR and SysError all give 12. Okno and CANCEL give Cancel (5), and
        /// Tid gives Info (4).
        /// </summary>
        Napaka = SysError,
        NOTIFICATION = Notification,
        Okno = Cancel,
        OrBoth = 87,
        OutTime = 88,
        Overtime = SysOvertime,
        OVERTIME_ANNOUNCE = OvertimeAnnounce,
        PairedStandard = 90,
        PERMIT_INTERVAL = Permit,
        Public_Holiday = 92,
        PUNCH = 93,
        Regular = 94,
        Response = 95,
        RFTerminalActively = 96,
        RFTerminalPassively = 97,
        Safe = 98,
        SafeUser = 99,
        SELECTABLE_TIME_CUT = SelectableTimeCut,
        Send = 100,
        ShiftSchedule = 101,
        SLKInner = 102,
        SLKOuter = 103,
        smartControlInterval = 104,
        SMARTHOUSE = SmartHouse,
        SPAN = 105,
        /// <summary>
        /// Standard is pinned at 106 and is not an alias of GeneralPurpose; that value's aliases
        /// are WORK_INTERVAL and GENERAL_PURPOSE.
        /// </summary>
        Standard = 106,
        STANDBY_INTERVAL = Standby,
        Statistika = 108,
        Switch = 109,
        SYS_ERROR = SysError,
        SYS_OVERTIME = SysOvertime,
        SYS_PRIVATE = SysPrivate,
        SysUndefined = Undefined,
        Tid = Info,
        TIME_CUT = TimeCut,
        TimeAndAttendance = 112,
        Timetable = Access,
        TIMETABLE_COMPARISON = 114,
        TIMETABLE_SELECTION = TimetableSelection,
        Union = 115,
        userInterval = 116,
        WORK = 117,
        /// <summary>
        /// WORK_INTERVAL is 0, the GeneralPurpose value, while WORK (117) and WorkingTime (121) are
        /// separate codes.
        /// </summary>
        WORK_INTERVAL = GeneralPurpose,
        WORK_INTERVAL_MARKED_HOUR_COUNTED = 119,
        WORK_INTERVAL_MARKED_MINUTE_COUNTED = 120,
        WORK_OBLIGATION = WorkObligation,
        WorkingTime = 121,
        zaposlitveneStatistike = 122,
    }

    public enum IssueTicketStatuses
    {
        /// <summary>
        /// Open is 0, so a default-valued ticket status reads as Open.
        /// </summary>
        Open,
        Closed
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum MaxDurationModifierType
    {
        /// <summary>
        /// The ten implicit members run from SumDurations 0 to SumDurationsPerLocation 9, and no
        /// member here is explicit. Every alias below therefore lands inside 0 to 9.
        /// </summary>
        SumDurations, //0
        ClearAfterEachIterval, //1
        RoundIntervalSumDownToWO, //2
        RoundIntervalSumDown, //3
        LimitDayWorktime, //4
        LimitDayWorktimeToWO, //5
        SumDurationsToIntervalEnd, //6
        SetDayWorktime, //7
        SetDayWorktimeToWO, //8
        SumDurationsPerLocation,
        /// <summary>
        /// AbsoluteLate and DAY_WORK_TIME both equal LimitDayWorktime (4), while No and
        /// SET_DAY_WORK_TIME equal SetDayWorktime (7). None and Default equal SumDurations (0).
        /// </summary>
        AbsoluteLate = LimitDayWorktime,
        ByPlaceDayQuota = SumDurationsPerLocation,
        CLEAR_AFTER_INTERVAL = ClearAfterEachIterval,
        DailyQuota = SumDurationsPerLocation,
        DAY_WORK_TIME = LimitDayWorktime,
        DAY_WORK_TIME_TO_WORKOBLIGATION = LimitDayWorktimeToWO,
        DayObligation = RoundIntervalSumDownToWO,
        DayObligationPlusSum = SetDayWorktimeToWO,
        DayObligationWithTolerance = LimitDayWorktimeToWO,
        Default = SumDurations,
        Divisible = RoundIntervalSumDown,
        EndWithToleranceFrom = SumDurationsToIntervalEnd,
        FirstInterval = ClearAfterEachIterval,
        No = SetDayWorktime,
        None = SumDurations,
        OncePerDayOnPlaceLevel = SumDurationsPerLocation,
        ROUND_DOWN = RoundIntervalSumDown,
        ROUND_TO_WORKOBLIGATION = RoundIntervalSumDownToWO,
        SET_DAY_WORK_TIME = SetDayWorktime,
        SET_DAY_WORK_TIME_TO_WORKOBLIGATION = SetDayWorktimeToWO,
        SUM_DURATION = SumDurations,
        SUM_DURATION_PER_LOCATION = SumDurationsPerLocation,
        SUM_DURATION_TO_IN_END = SumDurationsToIntervalEnd,
    }

    public enum OfflineCommandStatus
    {
        /// <summary>
        /// Undefined 0 through Error 6 are implicit: Created 1, Enqueued 2, Dequeued 3, Executed 4,
        /// Canceled 5. The explicit codes continue at 8, which leaves 7, 11 and 14 unnamed.
        /// </summary>
        Undefined,
        Created,
        Enqueued,
        Dequeued,
        Executed,
        Canceled,
        Error,
        // user commands sent to the controller within its tables are done (no longer pending)
        Done = Executed,
        EXECUTE = 8,
        Executing = 9,
        FAIL = 10,
        // the offline command processor's names for what a controller reports (events 70 and 71)
        Finished = Dequeued,
        NONEXISTENT = 12,
        PROGRESS = 13,
        /// <summary>
        /// Sent, Done and Executed are all 4, so a value read back cannot say which of these names
        /// was used to store it.
        /// </summary>
        Sent = Executed,
        SUCCESS = 15,
        TIMEOUT = 16,
    }

    public enum OfflineCommandType
    {
        /// <summary>
        /// Undefined 0 to ExecuteFunction 5 are implicit. EraseAllUsers is pinned at 6, the value
        /// it would take anyway, so a member added just before it would also get 6 and share its
        /// value rather than push it along.
        /// </summary>
        Undefined,
        AddUser,
        DeleteUser,
        InitializeUser,
        AssignSystem,
        ExecuteFunction,
        EraseAllUsers = 6,
    }

    public enum PlaceCounterAction
    {
        /// <summary>
        /// None 0 to TAPresence 4 are implicit. Automatic 5, Manually 7, UponEnter 8 and UponExit 9
        /// are explicit, and DoNothing aliases None, so 6 has no name.
        /// </summary>
        None,
        Increment,
        Decrement,
        TAPresenceInHouse,
        TAPresence,
        Automatic = 5,
        DoNothing = None,
        Manually = 7,
        UponEnter = 8,
        UponExit = 9,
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
        /// Undefined is -1, so the implicit members count from Organization 0: Passage 4, Locker 5,
        /// Sensor 6, Trap 7, EquipmentCabinet 8, then KeymanagerFifo 9 through KeyManagerUnit 13. A
        /// zero-initialised field reads as Organization.
        /// </summary>
        Sensor,
        Trap,
        EquipmentCabinet,
        KeymanagerFifo,
        KmFifoUnit,
        KmFifoSlot,
        KeyManagerLocker,
        KeyManagerUnit,
        All = 14,
        CONTROLLER = 15,
        /// <summary>
        /// Door, Gate, IN_OUT, PT_PASSAGE and KeymanagerKeyTagReader all equal Passage (4), so each
        /// of them compares equal to a passage.
        /// </summary>
        Door = Passage,
        EQUIPMENT_CABINET = EquipmentCabinet,
        Exit = 17,
        ExtendedKeymanagerController = KeyManagerUnit,
        Exterminator = 19,
        /// <summary>
        /// Fifo and Slot equal KmFifoSlot (11), FifoDispensingUnit equals KeymanagerFifo (9),
        /// KeymanagerController equals KmFifoUnit (10), and SingleKeymanager equals
        /// KeyManagerLocker (12).
        /// </summary>
        Fifo = KmFifoSlot,
        FifoDispensingUnit = KeymanagerFifo,
        Gate = Passage,
        IN_OUT = Passage,
        KeymanagerController = KmFifoUnit,
        KeymanagerKeyTagReader = Passage,
        Kiosk = 26,
        LIFT = 27,
        Parking = 28,
        PT_PASSAGE = Passage,
        ReaderOut = 30,
        Readers = 31,
        ScaleTrap = Trap,
        SingleKeymanager = KeyManagerLocker,
        Slot = KmFifoSlot,
        SoftwareDevice = 35,
        SUPPORT_PLC = 36,
    }

    // PriorityAtPlaceStatus stands in EventPriorityAtPlace.cs, with the stored numbers and a Deleted member.

    /// <summary>
    ///     Тип кој го дефинира почетнио ден
    /// </summary>
    public enum ReportStartDateMode
    {
        BeginingOfMonth,
        Month,
        Day,
        Week,
        /// <summary>
        /// CurrentMonth, LastMonth and LastWeek alias 0, 1 and 3, which are BeginingOfMonth, Month
        /// and Week. Day (2) has no alias.
        /// </summary>
        CurrentMonth = BeginingOfMonth,
        LastMonth = Month,
        LastWeek = Week,
    }

    public enum ReportTypes
    {
        /// <summary>
        /// UndefinedReport 0 and HardwareReport 5 come first, then ErrorReport jumps to 104. The
        /// list runs to VehicleReport 207 using only explicit numbers or aliases.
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
        TravelOrderReport = 131,
        ActNotServedTA_2004 = 132,
        AddonAbsence = 133,
        AddonTA = 134,
        AdministratorReport = 135,
        AllCalendars = AllCalendarsReport,
        AssemblyPointPresence = AssemblyPointReport,
        CardIssue = CardIssuingReport,
        CardsIssue = CardIssuingReport,
        CounterReport = 140,
        CountReport = 141,
        CurrentPresence = CurrentPresenceReport,
        Custom = 143,
        CustomReport = 144,
        DayReport = 145,
        EBolDocuments = EBolDocumentsIssued,
        EntryExitError = EntryExitErrorReport,
        Events = EventReport,
        FirstLast = 149,
        FullPeriodReport = 150,
        FullPeriodStatistics = 151,
        GroupAccesses = 152,
        GroupAccessesReport = 153,
        HardareEventsExport = 154,
        HardwareList = HardwareListReport,
        HoursRealizationReport = HoursRealisation,
        InsideFacility = 157,
        IssuedEBolDocuments = EBolDocumentsIssued,
        KeyManager = 159,
        LeaveReport = 160,
        Leaves = 161,
        /// <summary>
        /// MonthlyOvertime and OvertimeOrderReport give OvertimeReport (113), whereas
        /// MonthlyOvertimes gives MonthlyOvertimeReport (127).
        /// </summary>
        MonthlyOvertime = OvertimeReport,
        MonthlyOvertimes = MonthlyOvertimeReport,
        MonthlySaldo = 164,
        NotPresentUsers = 165,
        OvertimeOrderReport = OvertimeReport,
        PeriodReport = 167,
        PlaceReservation = PlaceReservationReport,
        PresentUsers = 169,
        PresentUsersReport = 170,
        QUALITY_CONTROL_COST = 171,
        ShiftTimetableReport = ShiftTimetable,
        SingleCalendar = SingleCalendarReport,
        StatisticsReport = 174,
        Sums = 175,
        SystemEventReport = 176,
        TAAbsenceAnnounce = 177,
        TAAbsenceOverview = 178,
        /// <summary>
        /// TaCurrentlyPresentReport gives 118 (TAPresentUsersReport), and
        /// TaCurrentlyPresentReportADV gives 125 (CurrentPresenceReport).
        /// </summary>
        TaCurrentlyPresentReport = TAPresentUsersReport,
        TaCurrentlyPresentReportADV = CurrentPresenceReport,
        TADay = 181,
        TAError = ErrorReport,
        TALunch = LunchReport,
        TAOvertimeAnnounce = 184,
        TAPeriod = 185,
        TAPermitReport = 186,
        TAPresenceAnnounce = 187,
        TAPresentUsers = TAPresentUsersReport,
        TAStatistics = 189,
        TAWorktime = 190,
        TAWorktimeReport = 191,
        Timetable = 192,
        TimetableReport = 193,
        TravelOrder = TravelOrderReport,
        UnconfirmedTA = UnconfirmedTAReport,
        Undefined = UndefinedReport,
        UserAccesses = 197,
        UserAccessesReport = 198,
        UserCardReport = 199,
        Users = 200,
        UsersReport = 201,
        VisitorsReport = 202,
        WorkHourRecord = WorkHourRecordReport,
        WorkHoursRecordsReport = WorkHourRecordReport,
        /// <summary>
        /// These trailing aliases point at other aliases, and the compiler follows each chain.
        /// AssemblyPointPresentUsers is 129, CardsIssueReport 114, FirstLastReport 149,
        /// KeyManagerReport 159 and MonthlySaldoReport 164.
        /// </summary>
        AssemblyPointPresentUsers = AssemblyPointPresence,
        CardsIssueReport = CardsIssue,
        FirstLastReport = FirstLast,
        HoursRealisationReport = HoursRealisation,
        IssuedEBolDocumentsReport = IssuedEBolDocuments,
        KeyManagerReport = KeyManager,
        MonthlySaldoReport = MonthlySaldo,
        PlaceAccessesReport = 205,
        UsersNotApprovedAdministratorReport = 206,
        VehicleReport = 207,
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
        /// <summary>
        /// Every member has an explicit number from 0 to 29, and only PENDING repeats one, so
        /// reordering these lines changes no value. Canceled 3 and CancelledDoNotSend 19 are
        /// different statuses.
        /// </summary>
        Pending = 0,
        Active = 1,
        Done = 2,
        Canceled = 3,
        Rejected = 4,
        CheckingIn = 5,
        CheckingOut = 6,
        CheckedIn = 7,
        Absent = 8,
        AnnounceApproved = 9,
        AnnounceCheckedIn = 10,
        AnnounceInProgress = 11,
        AnnounceLeft = 12,
        AnnounceProcessed = 13,
        AnnounceRejected = 14,
        AnnounceWaitingApproval = 15,
        Approved = 16,
        ArrivalConfirmed = 17,
        ArrivalProcessed = 18,
        CancelledDoNotSend = 19,
        Confirmed = 20,
        Created = 21,
        Current = 22,
        Denied = 23,
        DepartureConfirmed = 24,
        Finished = 25,
        Missing = 26,
        New = 27,
        PENDING = Pending,
        Postponed = 28,
        Proposed = 29,
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum StartAtModifierType
    {
        /// <summary>
        /// UseActualTime 0 to RoundDownToMinutes 9 are implicit and match StopAtModifierType name
        /// for name. No member here is 10.
        /// </summary>
        UseActualTime,
        UseDefinedTime,
        AddMinutes,
        SubtractMinutes,
        RoundUpToTime,
        RoundDownToTime,
        RoundUpToDefinedTime,
        RoundDownToDefinedTime,
        RoundUpToMinutes,
        RoundDownToMinutes,
        ACTUAL_TIME = UseActualTime,
        ADD_MINUTES = AddMinutes,
        AfterTimetableStart = 11,
        /// <summary>
        /// ALWAYS is 12 and EXACT_AT is 14 here, but they are 11 and 13 in StopAtModifierType. A
        /// number cast from one enum to the other lands on a different name above 10.
        /// </summary>
        ALWAYS = 12,
        EXACT_AFTER = 13,
        EXACT_AT = 14,
        FIXED_TIME = UseDefinedTime,
        Flexible = 16,
        FromRegion = 17,
        /// <summary>
        /// NONE is 18 and None aliases it, so an unset StartAtModifierType reads as UseActualTime
        /// (0), not None.
        /// </summary>
        NONE = 18,
        None = NONE,
        /// <summary>
        /// ROUND_ADD_MINUTES aliases RoundUpToMinutes (8) and ROUND_SUB_MINUTES aliases
        /// RoundDownToMinutes (9), while ROUND_UP_TIME and ROUND_DOWN_TIME are 4 and 5.
        /// </summary>
        ROUND_ADD_MINUTES = RoundUpToMinutes,
        ROUND_DEFINED_TIME_DOWN = RoundDownToDefinedTime,
        ROUND_DEFINED_TIME_UP = RoundUpToDefinedTime,
        ROUND_DOWN_TIME = RoundDownToTime,
        ROUND_SUB_MINUTES = RoundDownToMinutes,
        ROUND_UP_TIME = RoundUpToTime,
        SUBSTRACT_MINUTES = SubtractMinutes,
        ToRegion = 26,
    }

    /// <summary>
    ///     Enum tipa statistike.
    /// </summary>
    public enum StatAliasType
    {
        /// <summary>
        /// OrdinaryStat 0 to PreviousLeave 14 count up without initializers. The suffixes in names
        /// such as WorkTime_0001 or NotPresent_E000 are not their values, which are 1 and 2.
        /// </summary>
        OrdinaryStat,
        WorkTime_0001,
        NotPresent_E000,
        OnlyEntry_E001,
        Weekend,
        NoReturn_0003,
        Holiday_PR,
        FirstTime_0000,
        Leave, // 8  Kalendarski dan
        OldLeave,
        SysPrivate,
        Error_E002,
        OnlyExit_E003,
        HolidayHours, // za DM i Intervale od nedešlje do subote, M-S
        PreviousLeave, // Korisnik ima dozvolu da korsti staro odustvo preko SPT.
        Absent = NotPresent_E000,
        Error = Error_E002,
        Holiday = Holiday_PR,
        /// <summary>
        /// The explicit codes start at 18, leaving 15 to 17 unnamed. Skipp, Absent, NOT_PRESENT,
        /// NotPresent and SysNotPresent all equal NotPresent_E000 (2).
        /// </summary>
        IntervalCodeTypeAbsence = 18,
        IntervalCodeTypePresence = 19,
        IntervalCodeTypeSickAbsence = 20,
        NONE = OrdinaryStat,
        NoReturn = NoReturn_0003,
        NOT_PRESENT = NotPresent_E000,
        NotPresent = NOT_PRESENT,
        OnlyEntry = OnlyEntry_E001,
        OnlyExit = OnlyExit_E003,
        Private = SysPrivate,
        Skipp = NotPresent_E000,
        StrongAbsence300 = 28,
        SysError = Error_E002,
        SysHoliday = Holiday_PR,
        SysHolidayInHours = HolidayHours,
        SysLate = SysPrivate,
        SysLeave = Leave,
        SysNoReturn = NoReturn_0003,
        SysNotPresent = NotPresent_E000,
        SysOldLeave = OldLeave,
        SysOnlyEntry = OnlyEntry_E001,
        SysOnlyExit = OnlyExit_E003,
        SysPreviousLeave = PreviousLeave,
        SysWeekEnd = Weekend,
        SysWorkTime = WorkTime_0001,
        WorkObligationHoursAbsence2 = 42,
        WorkTime = WorkTime_0001,
    }

    /// <summary>
    ///     Enum tipa obracuna statistike.
    /// </summary>
    public enum StatCalcType
    {
        /// <summary>
        /// WORK_HOURS_NO 0 to WORK_HOURS_YES_NO_LUNCH 19 are implicit, and each later name aliases
        /// one of them. Holiday is WORK_HOURS_MUST_PLUS (4), while Leave is WORK_HOURS_HOLIDAY (6)
        /// and OldLeave is WORK_HOURS_OLD_HOLIDAY (7).
        /// </summary>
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
        WORK_HOURS_YES_NO_LUNCH,
        Calculate = WORK_HOURS_NO,
        Holiday = WORK_HOURS_MUST_PLUS,
        IntervalType = WORK_HOURS_YES,
        Leave = WORK_HOURS_HOLIDAY,
        OldLeave = WORK_HOURS_OLD_HOLIDAY,
    }

    /// <summary>
    ///     Enum tipa statistike koji broji radne sate.
    /// </summary>
    public enum StatHoursCountType
    {
        /// <summary>
        /// None 0 to WorkObligationMinusReal 12 are implicit. After that, every member is explicit
        /// or an alias, and the explicit numbers skip each slot where an alias stands, so 15 and
        /// 21, for example, have no name.
        /// </summary>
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
        WorkObligationMinusReal,
        AddFullDaysHours = 13,
        AskHoursCName = 14,
        /// <summary>
        /// CompleteToWorkObligation aliases WorkObligationMinusReal (12), and Hours and
        /// TotalWorktime alias Real (1), so a stored 1 may have been written under any of those
        /// names.
        /// </summary>
        CompleteToWorkObligation = WorkObligationMinusReal,
        Constant = 16,
        ConstantAndSumTime = 17,
        ConstantHours = 18,
        Fix_none = 19,
        Fixauto_none = 20,
        FixedHoursSumtime = FixedAndRealHours,
        FixTime = 22,
        FromValue = 23,
        HandSum = 24,
        HandTimeSumtime = AskHours,
        HourFund = 26,
        Hours = Real,
        Indijv = 28,
        MaxWorkObligationWorktime = RealAtMostWorkObligation,
        MinWorkObligationWorktime = WorkObligationPlusSaldo,
        MonthlySum = 31,
        Optimum = 32,
        Personal = 33,
        SliceConstSumTime = 34,
        SmallerOfTwoZeroIfNot = 35,
        SumForInterval = 36,
        SumtimeSmallerThanZero = 37,
        TAAddWoSubShortest = 38,
        TAKeepOnlyPositiveNotRounded = 39,
        TotalWorktime = Real,
        TransferFullDaysHours = 41,
        Unknown = 42,
        Varied = 43,
        WOB30MIN = 44,
        WorkAndObligetionTime = 45,
        WorkObligationIfOvertime = WorkObligationOrReal,
        WorkObligationOrSumtime = 47,
        WorkObligationSumtime = RealPlusWorkObligation,
        WorkObligationWorktime = RealPlusWorkObligation,
        WorkObligationWorktimeFixed = FixedAndRealHours,
        WorkObligationWorktimeOrTotal = AskHours,
        WorkTime = 52,
        WorktimeLeave = LeaveDayHours,
        WrkHoursCount = 54,
    }

    /// <summary>
    ///     Enum tipa posledice radnog vremena na saldo.
    /// </summary>
    public enum StatHoursType
    {
        /// <summary>
        /// RegularSaldo 0 to UseHoursFund 3 are implicit. HoursFund (2), Fund and FUND (6) and
        /// HourFund (7) are three different values despite their similar names.
        /// </summary>
        RegularSaldo,
        Overtime,
        HoursFund,
        UseHoursFund,
        AddToDirectOvertime = 4,
        All = 5,
        Fund = 6,
        FUND = Fund,
        HourFund = 7,
        Month = 8,
        USEFUND = 9,
        WorkObligation = 10,
        Worktime = 11,
    }

    /// <summary>
    ///     Enum tipa pravila za maksimalni saldo u obracunskom periodu.
    /// </summary>
    public enum StatPeriodMaxOverflowType
    {
        /// <summary>
        /// None 0 to AddToOvertime 3 are implicit, and FundAdd 4 onward are explicit but
        /// contiguous, so the values run from 0 to 9 with no gaps.
        /// </summary>
        None,
        Discard,
        AddToStat,
        AddToOvertime,
        FundAdd = 4,
        FundInHours = 5,
        HideWhenOverflow = 6,
        Notification = 7,
        PassOverflow = 8,
        PassOverflowAndNotification = 9,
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
        MaxOvertime,
        /// <summary>
        /// The documented rules take 0 to 5 implicitly, with MaxOvertime at 5. The explicit members
        /// continue without a gap from 6 to 12.
        /// </summary>
        FixedAttendance = 6,
        FixedAttendanceAndFixedLimit = 7,
        FixedAttendanceAndTimetableLimit = 8,
        FixedLimit = 9,
        TimetableLimit = 10,
        WorkHoursAdditionalYear = 11,
        WorkHoursSingleYear = 12,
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
        RoundUpToWorkObligation,
        /// <summary>
        /// The seven documented members take 0 to 6, with RoundUpToWorkObligation at 6, and these
        /// explicit members continue at 7 through 12.
        /// </summary>
        Above = 7,
        AboveMinutesAndShift = 8,
        AboveOrBelow = 9,
        AboveOrBelowMinutesAndShift = 10,
        Below = 11,
        BelowMinutesAndShift = 12,
    }

    /// <summary>
    ///     Enum tipa modifikatora intervala.
    /// </summary>
    public enum StopAtModifierType
    {
        /// <summary>
        /// This enum has the same 0 to 9 block as StartAtModifierType. None aliases NONE (18), so a
        /// zero-initialised field reads as UseActualTime.
        /// </summary>
        UseActualTime,
        UseDefinedTime,
        AddMinutes,
        SubtractMinutes,
        RoundUpToTime,
        RoundDownToTime,
        RoundUpToDefinedTime,
        RoundDownToDefinedTime,
        RoundUpToMinutes,
        RoundDownToMinutes,
        ACTUAL_TIME = UseActualTime,
        ADD_MINUTES = AddMinutes,
        ALWAYS = 11,
        /// <summary>
        /// BeforeTimetableEnd takes 12, which is ALWAYS in StartAtModifierType, while ALWAYS here
        /// is 11.
        /// </summary>
        BeforeTimetableEnd = 12,
        EXACT_AT = 13,
        EXACT_BEFORE = 14,
        FIXED_TIME = UseDefinedTime,
        Flexible = 16,
        FromRegion = 17,
        NONE = 18,
        None = NONE,
        ROUND_ADD_MINUTES = RoundUpToMinutes,
        ROUND_DEFINED_TIME_DOWN = RoundDownToDefinedTime,
        ROUND_DEFINED_TIME_UP = RoundUpToDefinedTime,
        ROUND_DOWN_TIME = RoundDownToTime,
        ROUND_SUB_MINUTES = RoundDownToMinutes,
        ROUND_UP_TIME = RoundUpToTime,
        SUBSTRACT_MINUTES = SubtractMinutes,
        ToRegion = 26,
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
        /// <summary>
        /// NoVehicle 0, CompanyVehicle 1, PrivateVehicle 2. COMPANY aliases 1 and Transport is
        /// pinned at 4, which leaves 3 unnamed.
        /// </summary>
        NoVehicle,
        CompanyVehicle,
        PrivateVehicle,
        COMPANY = CompanyVehicle,
        Transport = 4,
    }

    public enum TravelOrderStates
    {
        /// <summary>
        /// Draft is pinned at 1 and the next six count up, from WaitingForApproval 2 to Completed
        /// 7, so no member holds 0. A zero-initialised field has no name: ToString gives "0" and
        /// Enum.IsDefined returns false.
        /// </summary>
        Draft = 1,
        WaitingForApproval,
        Approved,
        Rejected,
        WaitingForCostsApproval,
        CostsRejected,
        Completed,
        COMPLETED = Completed,
        /// <summary>
        /// Created is 8 and Signed is 9, after Completed 7. COMPLETED and REJECTED alias 7 and 4.
        /// </summary>
        Created = 8,
        REJECTED = Rejected,
        Signed = 9,
    }

    /// <summary>
    ///     Кии статус за чипак
    /// </summary>
    public enum UserCardKeyStatus
    {
        /// <summary>
        /// Undefined 0 to Error 4 are implicit and VALID is pinned at 5. Valid, PendingUpdate and
        /// Updated alias 5, 1 and 2.
        /// </summary>
        Undefined,
        Pending,
        Changed,
        Canceled,
        Error,
        VALID = 5,
        Valid = VALID,
        PendingUpdate = Pending,
        Updated = Changed,
    }

    public enum UserCardStatus
    {
        /// <summary>
        /// Inactive is 0, so a card whose status was never set reads as inactive.
        /// </summary>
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
        /// NoCard is -1, so UserCard counts from 0 and is the value of an unset field. The explicit
        /// 2, 3 and 4 below equal the positions those members would take anyway.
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
        /// FrontDeskAccess, HotelGuestCard, VehicleRegistrationPlate, MqttIdentity and KeypadCode
        /// continue implicitly at 5 to 9, and the explicit codes resume at 10.
        /// </summary>
        FrontDeskAccess,

        HotelGuestCard,

        VehicleRegistrationPlate,
        MqttIdentity,

        /// <summary>
        ///     БРоја за pin
        /// </summary>
        KeypadCode,
        Access = 10,
        AccessPlan = 11,
        Admin = 12,
        Anonymous = 13,
        ApplicationCard = 14,
        Canteen = 15,
        /// <summary>
        /// Card, CARDNUMBER, CardNumber, Default, NORMAL, Standard, User and WorkingTime all equal
        /// UserCard (0).
        /// </summary>
        Card = UserCard,
        CARDNUMBER = UserCard,
        CardNumber = CARDNUMBER,
        Code = 18,
        Copersmart = 19,
        Default = UserCard,
        Disabled = 21,
        FDGuest = 22,
        FDReplacement = FrontDeskReplacementCard,
        FDVisitor = FrontDeskVisitorCard,
        Front = FrontDeskAccess,
        FrontDesk = FrontDeskAccess,
        FrontdeskReplacement = FrontDeskReplacementCard,
        FrontDeskVisitor = FrontDeskVisitorCard,
        FrontdeskVisitor = FrontDeskVisitor,
        Guard = 29,
        GuestCard = HotelGuestCard,
        Hotelcard = HotelGuestCard,
        HotelGuest = HotelGuestCard,
        HOTELGUEST = HotelGuest,
        Intercom = 33,
        Key = KeyManagerKeyTag,
        KEY_HOLDER = 35,
        KeyManager = KeyManagerKeyTag,
        KeyReturn = 37,
        Keytag = KeyManagerKeyTag,
        KeyTag = Keytag,
        /// <summary>
        /// Master and SecondVisitorCard equal FrontDeskReplacementCard (2), NoAccess and
        /// NoAccessCard equal FrontDeskNoAccess (4), and None and NONE equal NoCard (-1).
        /// </summary>
        Master = FrontDeskReplacementCard,
        MobileHotelcard = HotelGuestCard,
        MobileKey = 41,
        MqttUser = MqttIdentity,
        NoAccess = FrontDeskNoAccess,
        NoAccessCard = FrontDeskNoAccess,
        None = NoCard,
        NONE = None,
        NORMAL = UserCard,
        OnlyAlarmPopup = 47,
        OnlyOpenPopup = 48,
        Parking = 49,
        SecondVisitorCard = FrontDeskReplacementCard,
        SimpleTemporary = 51,
        Standard = UserCard,
        Timereg = 53,
        User = UserCard,
        UserOnly = 55,
        UserWithoutCard = 56,
        ValueCard = 57,
        Vehicle = VehicleRegistrationPlate,
        Vehicle_registration_plate = VehicleRegistrationPlate,
        VehicleRegPlate = VehicleRegistrationPlate,
        VISIT_FINALLY = 60,
        VISIT_TEMPORARY = 61,
        Visitor = FrontDeskVisitorCard,
        VisitorCard = FrontDeskVisitorCard,
        WorkingTime = UserCard,
    }

    public enum UserListType
    {
        /// <summary>
        ///     Public корисници јавни
        /// </summary>
        Public,

        Private,
        /// <summary>
        /// AllUsers, Informative and Users alias Public (0), so Private (1) is the only value with
        /// a single name.
        /// </summary>
        AllUsers = Public,
        Informative = Public,
        Users = Public,
    }

    public enum ViewTypes
    {
        /// <summary>
        ///     Картица
        /// </summary>
        UnderlyingPicture = 0, // kartica

        /// <summary>
        /// Both members are pinned, UnderlyingPicture at 0 and SmartLayout at 1, and Layout aliases
        /// 1.
        /// </summary>
        SmartLayout = 1,
        Layout = SmartLayout,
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
