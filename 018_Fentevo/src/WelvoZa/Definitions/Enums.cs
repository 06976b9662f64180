using System;

namespace Fentevo.WelvoZa.Definitions
{
    public enum HotelRoomStatus
    {
        Available,
        Occupied,
        Leaving,
        Arriving,
        Transitioning,
        CleaningRequired,
        Error
    }

    public enum HotelReportType
    {
        GuestReport,
        RoomStatusReport,
        ReservationsByRoomsReport,
        ReservationsReport,
        RoomsByReservationsReport
    }

    public enum DriveRouteStatuses
    {
        Active,
        WaitingConfirmation
    }

    public enum DriveRouteTypes
    {
        UserHomeRoute,
        UserRegularRoute,
        CommonRegularRoute
    }

    /// <summary>
    /// Error and Undefined are negative so they never collide with real database types.
    /// </summary>
    public enum DataBaseType
    {
        Error = -2,
        Undefined = -1,
        SQLLight = 1,
        Advance = 2
    }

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
        EBolDocumentManuallyImported
    }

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
        BAANExport
    }

    public enum ImportType
    {
        ZendeniaImport
    }

    public enum ExportFormat
    {
        CSV,
        XML
    }

    public enum ImportFormat
    {
        CSV,
        XML
    }

    public enum DbRecordState
    {
        Undefined,
        Draft,
        Created,
        Archived,
        Deleted
    }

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
        TakenToCleaning
    }

    public enum FifoSlotStatuses
    {
        Undefined,
        Available,
        Issued,
        MarkedForMaintenance,
        TakenToMaintenance,
        MarkedForCleaning,
        TakenToCleaning
    }

    public enum LunchOrderChangeType
    {
        Cancel,
        Order,
        Ate
    }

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
    }

    public enum AbsenceConfirmationAction
    {
        None,
        NotifyAdmin,
        SkipManual,
        OverwriteManual,
        DeleteManual
    }

    public enum LcdLineContentInterval
    {
        Entry,
        Exit,
        GeneralIntervalStart,
        GeneralIntervalEnd,
        InfoPresent,
        InfoNotPresent
    }

    public enum PeriodModes
    {
        Yearly,
        Monthly,
        Weekly,
        Daily,
        Periodic
    }

    public enum FentevoLicenseType
    {
        Legacy,
        Core,
        Addon,
        App,
        CoreOption,
        General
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

    public enum ParkingCounterType
    {
        General,
        Department,
        UserList,
        Group
    }

    public enum ExternalSystemRegistrationStatus
    {
        NotFilled,
        RegistrationPending,
        AppReviewDenied,
        RevisionDenied,
        RevisionApproved
    }

    public enum OperandTypes
    {
        Equal,
        NotEqual,
        GreaterThan,
        LessThan,
        GreaterOrEqual,
        LessOrEqual,
        Ignore
    }

    /// <summary>
    /// Numbering starts at 1, so 0 is not a field.
    /// </summary>
    public enum ChangeMacro2Fields {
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
        LightType
    }

    public enum CounterValueChangeType
    {
        Ignore,
        Increment,
        Decrement,
        NoChange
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

    public enum AdminDashboardItemType
    {
        /// <summary>
        /// Licence data and Codeks version
        /// </summary>
        LicenceData = 1,
        /// <summary>
        /// Background tasks (TA users statuses, import)
        /// </summary>
        BackgroundTasks
    }

    /// <summary>
    /// Custom HTTP status codes outside the standard 4xx range, used for application errors.
    /// </summary>
    public enum FentevoHttpStatusCodes
    {
        MaxRegisteredClientsExceeded = 480,
        UnableToSendMail = 481
    }

    public enum PhoneCallStates
    {
        Ringing,
        Connected,
        Terminated,
        Missed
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
        Service
    }

    public enum NotificationMessages
    {
        GeneralWarning,
        UpdatesLicenceExpiring,
        UpdatesLicenceExpired,
        DuplicatedTAUserStatusesDeleted,
        DuplicatedUserReferenceIds
    }

    /// <summary>
    /// Flags; combine them, with 3 meaning subscribe and publish.
    /// </summary>
    public enum MqttPermissions
    {
        None = 0,
        Subscribe = 1 << 0,
        Publish = 1 << 1
    }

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
        none
    }

    public enum FileFormat
    {
        pdf,
        xls,
        xlsx,
        csv,
        ods
    }

    public enum FileStorageType
    {
        Database,
        FileSystem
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
        Reserved4BytesStart = 0xFFFFFFF8, // 0xFFFFFFF8 or 4294967288
        UnknownFinger4Bytes = 0xFFFFFFFE, // 0xFFFFFFFE or 4294967294
        /// <summary>
        /// All bits set in 4 bytes marks an empty record.
        /// </summary>
        EmptyRecord4Bytes = 0xFFFFFFFF, // 0xFFFFFFFF or 4294967295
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
        RPinky = 0x09
    }

    public enum PageOrientation
    {
        Portrait,
        Landscape
    }
}
