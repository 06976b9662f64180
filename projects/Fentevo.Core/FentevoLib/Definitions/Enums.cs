/*
 * Defines the enumerations shared across the library for hotel rooms and reports, drive routes,
 * database kinds, exports and imports, key and slot states, LCD lines, periods, licences,
 * applications, files and reserved card numbers. Most of them give one value several names: a
 * member set to another member's name shares that member's number, so comparisons and switches on
 * the value treat the names as one. Members added later often carry explicit numbers that skip
 * past the values aliases already use. Because aliases share numbers, turning a value back into
 * text may return any of its names, while parsing accepts each name.
 */
using System;

namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// The first seven members take 0 to 6 in order, and the aliases below add no new values, so a
    /// stored status stays within 0 to 6.
    /// </summary>
    public enum HotelRoomStatus
    {
        Available,
        Occupied,
        Leaving,
        Arriving,
        Transitioning,
        CleaningRequired,
        Error,
        /// <summary>
        /// Reserved equals Arriving (3), so a switch cannot hold separate case labels for both
        /// names.
        /// </summary>
        Reserved = Arriving,
        OccupiedDepartingToday = Leaving,
        OverlappingReservation = Error,
        CleanReady = CleaningRequired,
        DepartingAndArriving = Transitioning,
    }

    /// <summary>
    /// Only the first five members have their own values (0 to 4); every later name resolves to one
    /// of them.
    /// </summary>
    public enum HotelReportType
    {
        GuestReport,
        RoomStatusReport,
        ReservationsByRoomsReport,
        ReservationsReport,
        RoomsByReservationsReport,
        HotelVisitors = GuestReport,
        RESERVATIONS = ReservationsReport,
        // The REST hotel reports give this name the rooms-by-reservations report, and the next one
        // the reservations-by-rooms report.
        RESERVATIONS_BY_ROOM = RoomsByReservationsReport,
        ReservationsByRooms = ReservationsByRoomsReport,
        ReservationsList = ReservationsReport,
        ROOM_BY_RESERVATIONS = ReservationsByRoomsReport,
        ROOM_STATUS = RoomStatusReport,
        RoomsByReservation = RoomsByReservationsReport,
        /// <summary>
        /// RoomStatus points at the alias ROOM_STATUS, which resolves to RoomStatusReport (1);
        /// aliases may chain like this as long as no cycle forms.
        /// </summary>
        RoomStatus = ROOM_STATUS,
        VISITORS = GuestReport,
    }

    /// <summary>
    /// Disabled is set to 3, so 2 has no name and casting 2 gives a value that matches no member.
    /// </summary>
    public enum DriveRouteStatuses
    {
        Active,
        WaitingConfirmation,
        ACTIVE = Active,
        Announced = WaitingConfirmation,
        Disabled = 3,
        Enabled = Active,
        PENDING_ADMIN_APPROVAL = WaitingConfirmation,
    }

    /// <summary>
    /// Every alias resolves to UserHomeRoute (0) or UserRegularRoute (1); none resolves to
    /// CommonRegularRoute (2).
    /// </summary>
    public enum DriveRouteTypes
    {
        UserHomeRoute,
        UserRegularRoute,
        CommonRegularRoute,
        ANNOUNCEMENT = UserRegularRoute,
        DAILY = UserRegularRoute,
        DefualtDriveRoute = UserHomeRoute,
        DRT_USER = UserHomeRoute,
        Initial = UserHomeRoute,
        Regular = UserRegularRoute,
        UserRoute = UserHomeRoute,
    }

    /// <summary>
    /// Error and Undefined are negative so they never collide with real database types.
    /// </summary>
    public enum DataBaseType
    {
        Error = -2,
        Undefined = -1,
        /// <summary>
        /// Real types start at 1, so 0, the value of an unset field, matches no member.
        /// </summary>
        SQLLight = 1,
        Advance = 2,
        AdvancedDatabase = Advance,
        BasicDatabase = SQLLight,
        ErrorDb = Error,
        NoDatabase = Undefined,
        SQLight = SQLLight,
        unlicensed = Error,
    }

    /// <summary>
    /// The first nine members take 0 to 8; bndDOK, EBOLProcessing and INIT get 9, 12 and 17, so 10,
    /// 11 and 13 to 16 have no name.
    /// </summary>
    public enum EVemTraceAction
    {
        GetListMeseci,
        GetListEBol,
        GetEBol,
        EBolDocumentAdded,
        EBolStatusChange,
        GetNewEbolDocuments,
        EBolDocumentViewed,
        ManualTriggerEBolImport,
        EBolDocumentManuallyImported,
        bndDOK = 9,
        EBOL_OPEN_DOCUMENT = EBolDocumentViewed,
        EBOL_UPDATE = EBolStatusChange,
        EBOLProcessing = 12,
        GET_EBOL = GetEBol,
        GET_EBOL_GET_LETO_MESEC = GetListMeseci,
        GET_EBOL_LIST = GetListEBol,
        GET_EBOL_LIST_UPDATE_CHECK = GetNewEbolDocuments,
        ImportEBoLDocument = EBolDocumentManuallyImported,
        INIT = 17,
        MANUAL_EBOL_ADD = EBolDocumentManuallyImported,
        MANUAL_EBOL_IMPORT = ManualTriggerEBolImport,
        ReadDocument = EBolDocumentViewed,
        TriggerImport = ManualTriggerEBolImport,
        UpdateDocument = EBolStatusChange,
    }

    /// <summary>
    /// Nine values, 0 to 8; the upper-case names are aliases only.
    /// </summary>
    public enum ExportType
    {
        TAStatistics,
        TAUsersExport,
        ZendeniaExportAbsence,
        ZendeniaExportOvertime,
        BelvabexExport,
        TAStatisticsExport,
        TAExportTimetablesIntervalsStatistics,
        SAPExport,
        BAANExport,
        BAAN = BAANExport,
        BELVABEX = BelvabexExport,
        SAP = SAPExport,
        STATS = TAStatistics,
        TA_STATISTICS = TAStatisticsExport,
        TA_STATISTICS_EACH_USER = TAExportTimetablesIntervalsStatistics,
        TA_USERS = TAUsersExport,
        ZENDENIA_ABSENCE = ZendeniaExportAbsence,
        ZENDENIA_OT = ZendeniaExportOvertime,
    }

    /// <summary>
    /// The single member has value 0, which is also the default of an unset field.
    /// </summary>
    public enum ImportType
    {
        ZendeniaImport
    }

    /// <summary>
    /// Excel resolves to XML (1), so a check for Excel also matches XML and the other way round.
    /// </summary>
    public enum ExportFormat
    {
        CSV,
        XML,
        csv = CSV,
        Csv = CSV,
        Excel = XML,
        xml = XML,
    }

    /// <summary>
    /// CSV and XML keep the same numbers as in ExportFormat, 0 and 1.
    /// </summary>
    public enum ImportFormat
    {
        CSV,
        XML
    }

    /// <summary>
    /// Undefined (0) is the default; New resolves to Created (2) and Custom to Draft (1).
    /// </summary>
    public enum DbRecordState
    {
        Undefined,
        Draft,
        Created,
        Archived,
        Deleted,
        New = Created,
        Custom = Draft,
    }

    /// <summary>
    /// Eleven values, 0 to 10; each upper-case alias maps to one of them.
    /// </summary>
    public enum KeyManagerStatus
    {
        NotConnected,
        KeyIn,
        KeyOut,
        UnauthorizedPullOut,
        Undefined,
        Available,
        Issued,
        MarkedForMaintenance,
        TakenToMaintenance,
        MarkedForCleaning,
        TakenToCleaning,
        /// <summary>
        /// STATUS_UNDEFINED resolves to NotConnected (0), not to the Undefined member (4), which
        /// KEY_UNDEFINED resolves to.
        /// </summary>
        STATUS_UNDEFINED = NotConnected,
        KEY_HOLDER_IN = KeyIn,
        KEY_HOLDER_OUT = KeyOut,
        BREAK_IN = UnauthorizedPullOut,
        KEY_UNDEFINED = Undefined,
        KEY_AVAILABLE = Available,
        KEY_ISSUED = Issued,
        KEY_MARKED_FOR_MAINTENANCE = MarkedForMaintenance,
        KEY_TAKEN_TO_MAINTENANCE = TakenToMaintenance,
        KEY_MARKED_FOR_CLEANING = MarkedForCleaning,
        KEY_TAKEN_TO_CLEANING = TakenToCleaning
    }

    /// <summary>
    /// Names shared with KeyManagerStatus sit at other numbers here (Available is 1 here and 5
    /// there), so convert between the two by name, not by casting; 7, 8, 12 and 13 have no name.
    /// </summary>
    public enum FifoSlotStatuses
    {
        Undefined,
        Available,
        Issued,
        MarkedForMaintenance,
        TakenToMaintenance,
        MarkedForCleaning,
        TakenToCleaning,
        CleaningIssuedToUser = TakenToCleaning,
        CleaningReturnedByUser = MarkedForCleaning,
        ConnectInProgress = 9,
        Empty = 10,
        Enabled = 11,
        IN_MAINTENANCE = TakenToMaintenance,
        IssuedToUser = Issued,
        LOCKED = 14,
        MaintenanceIssuedToUser = TakenToMaintenance,
        MaintenanceReturnedByUser = MarkedForMaintenance,
        MARKED_FOR_CLEANING = MarkedForCleaning,
        MARKED_FOR_MAINTENANCE = MarkedForMaintenance,
        ON_CLEANING = TakenToCleaning,
        Ready = Available,
        ReadyForCleaning = MarkedForCleaning,
        ReadyForMaintenance = MarkedForMaintenance,
        RENTED = Issued,
        ReturnedByUser = Available,
        UNLOCKED = Available,
    }

    /// <summary>
    /// Cancel (0) is the default of an unset value.
    /// </summary>
    public enum LunchOrderChangeType
    {
        Cancel,
        Order,
        Ate
    }

    /// <summary>
    /// The first eleven members take 0 to 10; new names use explicit numbers from 12 to 35, leaving
    /// values such as 11, 14 and 16 without a name.
    /// </summary>
    public enum LcdLineContent
    {
        Empty,
        UserName,
        UserStatus,
        IntervalText,
        Sum,
        Saldo,
        Leave,
        HoursFund,
        WeekSum,
        ComparativeSaldo,
        WorktimeSaldo,
        ComparativeSaldo1 = ComparativeSaldo,
        CurrentTime = 12,
        DateAndTime = 13,
        DaySum = Sum,
        ErrorCode = 15,
        Fund = HoursFund,
        Line2 = UserStatus,
        Line3 = IntervalText,
        /// <summary>
        /// Line4 has its own value 19, while Line2 and Line3 resolve to UserStatus (2) and
        /// IntervalText (3).
        /// </summary>
        Line4 = 19,
        MessageLine1 = 20,
        MessageLine1_2 = 21,
        MessageLine2 = 22,
        MessageNone = Empty,
        None = Empty,
        Plan = 25,
        ProcessingAnimation = 26,
        Saldo1 = Saldo,
        Saldo2 = WorktimeSaldo,
        TotalTime = Sum,
        UserFirstLastName = 30,
        UserFullName = UserName,
        UserLastFirstName = 32,
        UserLastIntervalTimeInfo = 33,
        UserLastLunchSum = 34,
        UserLastTimetableView = 35,
    }

    /// <summary>
    /// All aliases resolve to one of the first five members (0 to 4) except Confirm (10) and
    /// Recompute (17), the only two that add values.
    /// </summary>
    public enum AbsenceConfirmationAction
    {
        None,
        NotifyAdmin,
        SkipManual,
        OverwriteManual,
        DeleteManual,
        AbsenceConfirmationActionAsk = None,
        AbsenceConfirmationActionOverwriteManualChanges = OverwriteManual,
        AbsenceConfirmationActionResetManualChanges = DeleteManual,
        AbsenceConfirmationActionSkipManualChanges = SkipManual,
        Commit = SkipManual,
        Confirm = 10,
        Delete = DeleteManual,
        KeepDaysAndRecomputeManual = OverwriteManual,
        Leave = SkipManual,
        NONE = None,
        Overwrite = OverwriteManual,
        OVERWRITE_MANUAL_CHANGES = OverwriteManual,
        /// <summary>
        /// OverWriteManualChanges and OverwriteManualChanges differ only in case and both resolve
        /// to OverwriteManual (3), so a case-insensitive parse gives 3 whichever name it matches.
        /// </summary>
        OverWriteManualChanges = OVERWRITE_MANUAL_CHANGES,
        OverwriteManualChanges = OVERWRITE_MANUAL_CHANGES,
        OverwriteManualValues = OverwriteManual,
        /// <summary>
        /// Recompute (17) is a value of its own, apart from RecomputeManualDays, which resolves to
        /// DeleteManual (4).
        /// </summary>
        Recompute = 17,
        RecomputeManualDays = DeleteManual,
        RequestReset = DeleteManual,
        Reset = DeleteManual,
        RESET_MANUAL_CHANGES = DeleteManual,
        ResetManualChanges = RESET_MANUAL_CHANGES,
        Skip = SkipManual,
        SKIP_MANUAL_CHANGES = SkipManual,
        SkipManualChanges = SKIP_MANUAL_CHANGES,
        SkipManualValues = SkipManual,
    }

    /// <summary>
    /// Values 0 to 5 come in order, Error is 7 and TemperatureOk 12, so 6 has no name.
    /// </summary>
    public enum LcdLineContentInterval
    {
        Entry,
        Exit,
        GeneralIntervalStart,
        GeneralIntervalEnd,
        InfoPresent,
        InfoNotPresent,
        Enter = Entry,
        Error = 7,
        InFast = GeneralIntervalStart,
        InHome = InfoPresent,
        InInterval = InfoNotPresent,
        Out = GeneralIntervalEnd,
        TemperatureOk = 12,
    }

    /// <summary>
    /// Quarterly, ApprovalDate and ATONCE all resolve to Periodic (4), so a stored 4 cannot tell
    /// them apart.
    /// </summary>
    public enum PeriodModes
    {
        Yearly,
        Monthly,
        Weekly,
        Daily,
        Periodic,
        AfterOneTime = 5,
        ApprovalDate = Periodic,
        ATONCE = Periodic,
        ByMonths = Monthly,
        CALENDAR_YEAR = 9,
        DAY = Daily,
        /// <summary>
        /// month resolves to Monthly (1) and MONTH to month, so all of them hold 1.
        /// </summary>
        month = Monthly,
        MONTH = month,
        MONTHLY = Monthly,
        MonthlyPeriod = Monthly,
        Mounth = Monthly,
        PerMinutes = 14,
        Quarterly = Periodic,
        START_YEAR = 16,
        Staticstic = Daily,
        WEEK = Weekly,
        Week = WEEK,
        YEAR = Yearly,
        Year = YEAR,
    }

    /// <summary>
    /// Six values, 0 to 5; None resolves to Legacy (0), the default.
    /// </summary>
    public enum FentevoLicenseType
    {
        Legacy,
        Core,
        Addon,
        App,
        CoreOption,
        General,
        AddonApplication = App,
        addons = Addon,
        all = App,
        CODEKS_CORE = Core,
        CODEKS_DB_TYPE = CoreOption,
        None = Legacy,
        Plugin = Addon,
        ThirdPartyHardware = CoreOption,
    }

    /// <summary>
    /// Numeric values are fixed; mobile apps start at 1001 and must match
    /// JantareMobileApplications.
    /// </summary>
    public enum FentevoApplications
    {
        Undefined = 0,
        Codeks = 4,
        CodeksApartmentKit = 11,
        CodeksSmartHub = 14,
        CodeksTools = 50,
        CodeksClientWin = 51,
        Blocker = 52,
        MACDatabase = 53,
        LunchManager = 100,
        LunchClient = 101,
        CodeksSync = 120,
        DbMaintenance = 121,
        CloudUsersManagement = 200,

        CodeksPass = 1001,
        CodeksMobility = 1002,
        CodeksSmartHouse = 1003,
        CloudManagerService = 1004,
        FentevoMobile = 1005,
        FentevoMobileOnline = 1006,
        FentevoMobilePro = 1007,
        FentevoWebAPI = 1008,
        SessionUniqueKey = 1009,
        /// <summary>
        /// Unknown resolves to Undefined (0), which an unset field also holds.
        /// </summary>
        Unknown = Undefined,
    }

    /// <summary>
    /// Same values as the mobile members of FentevoApplications, so the two can be cast to each
    /// other.
    /// </summary>
    public enum JantareMobileApplications
    {
        CodeksPass = 1001,
        CodeksMobility = 1002,
        CodeksSmartHouse = 1003
    }

    /// <summary>
    /// Values 0 to 3 run in order and None is 5, so 4 has no name; OrgLocation and both department
    /// names resolve to 1.
    /// </summary>
    public enum ParkingCounterType
    {
        General,
        Department,
        UserList,
        Group,
        AccessGroup = Group,
        None = 5,
        OrgLocation = Department,
        PCT_Department = Department,
        PCT_TotalUsersInLocation = Department,
        PCT_VisitorList = Group,
        VisitorLog = Group,
    }

    /// <summary>
    /// NotFilled (0) is the value an unset status starts with.
    /// </summary>
    public enum ExternalSystemRegistrationStatus
    {
        NotFilled,
        RegistrationPending,
        AppReviewDenied,
        RevisionDenied,
        RevisionApproved
    }

    /// <summary>
    /// Seven values, 0 to 6, in order; Unlimited and Value take 13 and 14.
    /// </summary>
    public enum OperandTypes
    {
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterOrEqual,
        LessOrEqual,
        Ignore,
        Different = NotEqual,
        Greater = GreaterThan,
        GreaterEqual = GreaterOrEqual,
        Lower = LessThan,
        LowerEqual = LessOrEqual,
        NA = Ignore,
        Unlimited = 13,
        Value = 14,
    }

    /// <summary>
    /// Numbering starts at 1, so 0 is not a field.
    /// </summary>
    public enum ChangeMacro2Fields {
        /// <summary>
        /// DimmerValue is 1 and each following member adds 1, so LightType is 13; SegmentValue and
        /// SwitchType take 18 and 20.
        /// </summary>
        DimmerValue = 1,
        AlarmArm,
        ThermostatTemperature,
        PartyTime,
        Rolo,
        OnOff,
        Ventilation,
        ThermostatMode,
        ColorMode,
        DisableMode,
        ChangePauseTimer,
        ChangePulseTimer,
        LightType,
        Dimmer1 = DimmerValue,
        Enabled = DisableMode,
        Macro3Action = ThermostatMode,
        Macro3Param = LightType,
        SegmentValue = 18,
        SwitchDelay = ChangePauseTimer,
        SwitchType = 20,
        ThermostatT1 = ThermostatTemperature,
    }

    /// <summary>
    /// Manually is 4 and UponEntry 6, so 5 has no name.
    /// </summary>
    public enum CounterValueChangeType
    {
        Ignore,
        Increment,
        Decrement,
        NoChange,
        Manually = 4,
        NonSpecific = Ignore,
        UponEntry = 6,
        UponExit = 7,
    }

    public enum PathLocationType
    {
        /// <summary>
        /// %ProgramFiles%/Codeks/
        /// </summary>
        ProgramFiles,
        /// <summary>
        /// Codeks folder under %AppData%
        /// </summary>
        AppData,
        /// <summary>
        /// Codeks folder under %AllUsersProfile%
        /// </summary>
        AllUsersProfile
    }

    /// <summary>
    /// Numbering starts at 1, so 0, the default of an unset field, is no item; BackgroundTasks gets
    /// 2.
    /// </summary>
    public enum AdminDashboardItemType
    {
        /// <summary>
        /// Licence data and Codeks version
        /// </summary>
        LicenceData = 1,
        /// <summary>
        /// Background tasks (TA users statuses, import)
        /// </summary>
        BackgroundTasks,
        DashboardCheckForUpgrade = 3,
        DB10License = LicenceData,
    }

    /// <summary>
    /// Custom HTTP status codes outside the standard 4xx range, used for application errors.
    /// </summary>
    public enum FentevoHttpStatusCodes
    {
        /// <summary>
        /// 480 and 481 fall in the 400 to 499 span, so HTTP clients that sort codes by their first
        /// digit treat them as client errors.
        /// </summary>
        MaxRegisteredClientsExceeded = 480,
        UnableToSendMail = 481
    }

    public enum PhoneCallStates
    {
        Ringing,
        Connected,
        Terminated,
        Missed,
        Unknown = 4,
    }

    public enum PhoneCallTypes
    {
        UndefinedCallType,
        Incoming,
        Outgoing,
        Missed
    }

    public enum HotelAdditionalServiceType
    {
        Access,
        Service,
        ASR_PLACE = Access,
        ConnectedPlace = Access,
        PLACE = Access,
    }

    public enum NotificationMessages
    {
        GeneralWarning,
        UpdatesLicenceExpiring,
        UpdatesLicenceExpired,
        DuplicatedTAUserStatusesDeleted,
        DuplicatedUserReferenceIds,
        MsgReferenceIds = DuplicatedUserReferenceIds,
        MsgTAStatus = DuplicatedTAUserStatusesDeleted,
    }

    /// <summary>
    /// Flags; combine them, with 3 meaning subscribe and publish.
    /// </summary>
    public enum MqttPermissions
    {
        None = 0,
        /// <summary>
        /// A combined value such as 3 matches no single member, so test a permission with a bitwise
        /// AND, for example (3 &amp; Publish) != 0.
        /// </summary>
        Subscribe = 1 << 0,
        Publish = 1 << 1
    }

    /// <summary>
    /// none is 8, not 0, so an unset value reads as xml.
    /// </summary>
    public enum DocumentFileType
    {
        xml,
        pdf,
        doc,
        docx,
        ods,
        csv,
        jpeg,
        png,
        none,
        JpegImage = jpeg,
        JPG = jpeg,
        NoAttachment = none,
        PNG = png,
        PngImage = png,
        UNSET = none,
        XML = xml,
    }

    /// <summary>
    /// html would be 5 without its explicit number; None and XLSM follow at 6 and 7.
    /// </summary>
    public enum FileFormat
    {
        pdf,
        xls,
        xlsx,
        csv,
        ods,
        CSV = csv,
        html = 5,
        HTML = html,
        None = 6,
        Ods = ods,
        PDF = pdf,
        Pdf = pdf,
        Xls = xls,
        XLSM = 7,
        Xlsx = xlsx,
    }

    /// <summary>
    /// Database (0) is the default; Input is 3 and No is 4, so 2 has no name.
    /// </summary>
    public enum FileStorageType
    {
        Database,
        FileSystem,
        DATABASE = Database,
        FileDatabase = Database,
        Input = 3,
        No = 4,
    }

    /// <summary>
    /// Numbers at the top of the 3 byte and 4 byte card ranges are reserved.
    /// </summary>
    public enum ReservedUserCardNumbers : uint
    {
        ZeroCard = 0,
        /// <summary>
        /// 255 * 65536 + 255 * 256 + 248 gives 0xFFFFF8, the start of the reserved 3 byte range.
        /// </summary>
        Reserved3BytesStart = Byte.MaxValue * 0x10000 + Byte.MaxValue * 0x100 + 0xF8, // 0xFFFFF8 or 16777208
        UnknownFinger3Bytes = Byte.MaxValue * 0x10000 + Byte.MaxValue * 0x100 + 0xFE, // 0xFFFFFE or 16777214
        /// <summary>
        /// All bits set in 3 bytes marks an empty record.
        /// </summary>
        EmptyRecord3Bytes = Byte.MaxValue * 0x10000 + Byte.MaxValue * 0x100 + Byte.MaxValue, // 0xFFFFFF or 16777215
        /// <summary>
        /// These values exceed int's maximum of 2147483647, which is why the enum uses uint as its
        /// base type.
        /// </summary>
        Reserved4BytesStart = 0xFFFFFFF8, // 0xFFFFFFF8 or 4294967288
        UnknownFinger4Bytes = 0xFFFFFFFE, // 0xFFFFFFFE or 4294967294
        /// <summary>
        /// All bits set in 4 bytes marks an empty record.
        /// </summary>
        EmptyRecord4Bytes = 0xFFFFFFFF, // 0xFFFFFFFF or 4294967295
        /// <summary>
        /// Each of these lies inside a reserved range: 0xFFFFFA and 0xFFFFF9 fall between
        /// Reserved3BytesStart and EmptyRecord3Bytes, and the other three between
        /// Reserved4BytesStart and EmptyRecord4Bytes.
        /// </summary>
        CardDecoder26BitSource = 0xFFFFFA,
        Emergency = 0xFFFFFFF9,
        Emergency26Bit = 0xFFFFF9,
        Empty = 0xFFFFFFFB,
        PcInputSnifferSource = 0xFFFFFFFA,
    }

    /// <summary>
    /// Values run from left pinky at 0 to right pinky at 9.
    /// </summary>
    public enum FingerNames
    {
        LPinky = 0x00,
        LRing = 0x01,
        LMiddle = 0x02,
        LIndex = 0x03,
        LThumb = 0x04,
        RThumb = 0x05,
        RIndex = 0x06,
        RMiddle = 0x07,
        RRing = 0x08,
        RPinky = 0x09,
        /// <summary>
        /// NONE is 10, one past RPinky, so it lies outside the 0 to 9 finger range.
        /// </summary>
        NONE = 10,
    }

    /// <summary>
    /// Portrait (0) is the default; each alias, whatever its spelling or case, resolves to Portrait
    /// or Landscape.
    /// </summary>
    public enum PageOrientation
    {
        Portrait,
        Landscape,
        landscape = Landscape,
        LANDSCAPE = Landscape,
        Lanscape = Landscape,
        portrait = Portrait,
    }
}
