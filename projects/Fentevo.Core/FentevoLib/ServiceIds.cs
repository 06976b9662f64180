/*
 * Gives every service and each of its operations a fixed integer id: each service owns the
 * thousand numbers from its base, with its operations placed directly above it. Rounding any
 * operation id down to a multiple of 1000 lands on its service's id; for example 3007,
 * UsersService_UpdateUser, rounds to 3000, UsersService, and 100002 rounds to 100000,
 * ImportCommandsService. Every member has an explicit value, so reordering lines or inserting
 * members changes no existing number. ServiceTraceTypes gives its two members no explicit values,
 * so they take 0 for Master and 1 for Detail by position.
 */
using System;

namespace Fentevo.FentevoLib
{
    /// <summary>
    /// Enum for identifying Fentevo services parameters.
    /// </summary>
    public enum ServiceIds
    {
        /// <summary>
        /// Zero is the default for an unset field, so an id that was never assigned reads as
        /// Undefined rather than as a real operation.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Each service takes a block of a thousand starting at a multiple of 1000, and its
        /// operations count up from base plus one; for example DepartmentsService_Update is 1000 +
        /// 4.
        /// </summary>
        DepartmentsService = 1000,
        /// <summary>
        /// DepartmentsService is the lowest block and holds the four ids 1001 to 1004. The block
        /// runs to 1999, which leaves 995 numbers for new department operations.
        /// </summary>
        DepartmentsService_GetGroups = 1001,
        DepartmentsService_Add = 1002,
        /// <summary>
        /// Since numbers are explicit, deleting this member would leave a hole at 1003 instead of
        /// moving Update down to 1003, so anything stored or sent as 1004 keeps meaning Update.
        /// </summary>
        DepartmentsService_Delete = 1003,
        DepartmentsService_Update = 1004,
        /// <summary>
        /// Several services, such as this one, have only the base id and no operations listed.
        /// </summary>
        HTTPServerService = 2000,
        /// <summary>
        /// Casting a number that has no member, such as 2001 in the HTTPServerService block, still
        /// gives a ServiceIds value; ToString then returns just the digits, and Enum.IsDefined
        /// returns false.
        /// </summary>
        UsersService = 3000,
        UsersService_Get = 3001,
        UsersService_MinimalUsersGet = 3002,
        UsersService_PagedUsersGet = 3003,
        UsersService_AddUser = 3004,
        UsersService_AddMultipleUsers = 3005,
        UsersService_DeleteUser = 3006,
        UsersService_UpdateUser = 3007,
        UsersService_SetCard = 3008,
        /// <summary>
        /// The lower case first letter is part of the name, so lookups by name with Enum.Parse must
        /// match it unless ignoreCase is set.
        /// </summary>
        UsersService_saveUserSaldo = 3009,
        UsersService_GetUserAccesses = 3010,
        UsersService_SetUsersGroup = 3011,
        /// <summary>
        /// The users block is contiguous from 3001 to 3012, so the next users operation would take
        /// 3013.
        /// </summary>
        UsersService_SetAlternativeActionState = 3012,
        AdminsService = 4000,
        AdminsService_GetAdmins = 4001,
        AdminsService_CreateAdmin = 4002,
        AdminsService_DeleteAdmin = 4003,
        AdminsService_UpdateAdmin = 4004,
        AdminsService_GetTrace = 4005,
        AdminsService_SetAdminPassword = 4006,
        /// <summary>
        /// With 24 operations filling 5001 to 5024 without gaps, the timetables block is the second
        /// largest here.
        /// </summary>
        TimetablesService = 5000,
        TimetablesService_Timetables = 5001,
        TimetablesService_GetTimetable = 5002,
        TimetablesService_CreateTimetable = 5003,
        TimetablesService_CopyTimetable = 5004,
        TimetablesService_DeleteTimetable = 5005,
        TimetablesService_UpdateTimetable = 5006,
        TimetablesService_SortTimetableIntervals = 5007,
        TimetablesService_HideTimetable = 5008,
        TimetablesService_CreateInterval = 5009,
        TimetablesService_AddIntervalToTimetable = 5010,
        TimetablesService_RemoveInterval = 5011,
        TimetablesService_DeleteInterval = 5012,
        TimetablesService_UpdateInterval = 5013,
        TimetablesService_ToggleHideInterval = 5014,
        TimetablesService_GetIntervalTypes = 5015,
        TimetablesService_GetIntervalTextsForUser = 5016,
        TimetablesService_GetAllIntervals = 5017,
        TimetablesService_CopyInterval = 5018,
        TimetablesService_SetIntervalsPositions = 5019,
        TimetablesService_GetIntervalsPositions = 5020,
        TimetablesService_GetKeypadButtons = 5021,
        TimetablesService_GetKeypadButtonsForUser = 5022,
        TimetablesService_SaveKeypadButton = 5023,
        TimetablesService_DeleteKeypadButton = 5024,        

        PlacesService = 6000,
        PlacesService_Places = 6001,
        PlacesService_AddPlace = 6002,
        PlacesService_UpdatePlace = 6003,
        PlacesService_RemovePlace = 6004,
        PlacesService_SetReaders = 6005,
        PlacesService_ReadReaders = 6006,
        PlacesService_SetControllers = 6007,
        PlacesService_SetCommunications = 6008,
        PlacesService_ChangePlaceParent = 6009,
        /// <summary>
        /// This finger-enrollment id sits in the places block at 6010, while the finger template
        /// operations sit under HardwareService at 8014 to 8018; each id belongs to the block its
        /// prefix names.
        /// </summary>
        PlacesService_GetFingerEnrollmentPlaces = 6010,
        /// <summary>
        /// The extra spaces before the equals sign do not affect the value.
        /// </summary>
        PlacesService_GetAllLunchLocations    = 6011,
        PlacesService_GetUserLunchLocations   = 6012,

        AccessService = 7000,
        /// <summary>
        /// The access block holds 7001 to 7012, with UpdateAccessList and UpdateUserAccessList as
        /// separate ids, 7011 and 7012.
        /// </summary>
        AccessService_ReadAccessGroups = 7001,
        AccessService_ReadAccesses = 7002,
        AccessService_CreateAccessGroup = 7003,
        AccessService_CopyAccessGroup = 7004,
        AccessService_ToggleAccessGroupHide = 7005,
        AccessService_DeleteAccessGroup = 7006,
        AccessService_UpdateAccessGroup = 7007,
        AccessService_CreateAccess = 7008,
        AccessService_RemoveAccess = 7009,
        AccessService_UpdateAccess = 7010,
        AccessService_UpdateAccessList = 7011,
        AccessService_UpdateUserAccessList = 7012,

        HardwareService = 8000,
        /// <summary>
        /// HardwareService has the largest block in this enum, with 31 operations from 8001 to
        /// 8031, still well under the 999 its range allows.
        /// </summary>
        HardwareService_GetHardware = 8001,
        HardwareService_AddCommunicationLine = 8002,
        HardwareService_DeleteCommunicationLine = 8003,
        HardwareService_UpdateCommunicationLine = 8004,
        HardwareService_AddController = 8005,
        HardwareService_DeleteController = 8006,
        HardwareService_UpdateController = 8007,
        HardwareService_UpdateReader = 8008,
        HardwareService_AddReader = 8009,
        HardwareService_DeleteReader = 8010,
        HardwareService_GetFreeReaders = 8011,
        HardwareService_UpdateCommunicationParameters = 8012,
        HardwareService_ReadCommunicationParameters = 8013,
        HardwareService_StartFingerEnroll = 8014,
        HardwareService_SaveFingerTemplate = 8015,
        HardwareService_DeleteFingerTemplate = 8016,
        HardwareService_DeleteAllFingersTemplates = 8017,
        HardwareService_UploadFingerTemplate = 8018,
        HardwareService_GetScreenKeypad = 8019,
        HardwareService_GetScreenKeypads = 8020,
        HardwareService_SaveScreenKeypad = 8021,
        HardwareService_DeleteScreenKeypad = 8022,
        HardwareService_UpdateControllerParameters = 8023,
        HardwareService_ReadControllerParameters = 8024,
        HardwareService_UpdateReaderParameters = 8025,
        HardwareService_ReadReaderParameters = 8026,
        HardwareService_DiscoverCommLines = 8027,
        HardwareService_DiscoverControllers = 8028,
        HardwareService_GetSupportedControllersList = 8029,
        HardwareService_GetSupportedReadersList = 8030,
        HardwareService_GetDeviceDefaultParameterList = 8031,

        ReportService = 9000,
        /// <summary>
        /// ReportService's operations fill 9001 to 9012, while the report ids under
        /// CustomReportService sit in a different block at 29000.
        /// </summary>
        ReportService_GetReport = 9001,
        ReportService_GenerateAbsenceReport = 9002,
        ReportService_GenerateReport = 9003,
        ReportService_SaveSqlReport = 9004,
        ReportService_DeleteSqlReport = 9005,
        ReportService_ExecuteSqlReport = 9006,
        ReportService_GetSqlReports = 9007,
        ReportService_GetKeyManagerData = 9008,
        ReportService_SaveAutomaticReport = 9009,
        ReportService_GetAutomaticReport = 9010,
        ReportService_DeleteAutomaticReport = 9011,
        ReportService_GetAllAutomaticReports  = 9012,

        /// <summary>
        /// Blocks for different services must not overlap; any new operation for a service has to
        /// stay below the next service's base, which leaves 999 ids per service.
        /// </summary>
        PollService = 10000,
        /// <summary>
        /// PollService at 10000 has no operations. LoginService_Login and LoginService_Logout
        /// (11001, 11002) have namesakes in UserLoginService (31001, 31002), and only the prefix
        /// and the thousands part of the number tell them apart, so matching on the operation
        /// suffix alone would confuse the two.
        /// </summary>
        LoginService = 11000,
        LoginService_Login = 11001,
        LoginService_Logout = 11002,
        LoginService_GetCameraFeeds = 11003,

        /// <summary>
        /// This block holds the only pair of members in the enum with the same number, 12021. A
        /// switch over ServiceIds therefore cannot have separate case labels for
        /// MonitorService_GetFirstLastReport and MonitorService_GetSinglePassageStatus, because the
        /// compiler rejects the duplicate.
        /// </summary>
        MonitorService = 12000,
        MonitorService_SetupHardware = 12001,
        MonitorService_QuickSendUsers = 12002,
        MonitorService_SendUsers = 12003,
        MonitorService_ExecuteFunction = 12004,        
        MonitorService_GetPresentUsers = 12005,
        MonitorService_GetEventTypes = 12006,
        MonitorService_AddEventType = 12007,
        MonitorService_DeleteEventType = 12008,
        MonitorService_UpdateEventType = 12009,
        MonitorService_GetEvents = 12010,
        MonitorService_PagedGetEvents = 12011,
        MonitorService_ResetController = 12012,
        MonitorService_SetFactoryDefaults = 12013,
        MonitorService_SetTime = 12014,
        MonitorService_SetControllerAddress = 12015,
        MonitorService_SetOfflineFactoryDefaults = 12016,
        MonitorService_SetOfflineSystem = 12017,
        MonitorService_SetPresentCounter = 12018,
        MonitorService_GetLiveSettings = 12019,
        MonitorService_ClearStatusData = 12020,
        MonitorService_GetFirstLastReport = 12021,
        /// <summary>
        /// This shares the value 12021 with MonitorService_GetFirstLastReport, so the two cannot be
        /// told apart by number, and ToString() or Enum.GetName on 12021 returns only one of the
        /// names.
        /// </summary>
        MonitorService_GetSinglePassageStatus = 12021,
        /// <summary>
        /// Values after the shared 12021 continue from it, so this is 12022 and not 12023.
        /// </summary>
        MonitorService_GetPassageStatuses = 12022,

        /// <summary>
        /// Views operations interleave two kinds of item: objects at 13001, 13003 and 13004, and
        /// views at 13002, 13005 and 13006. The numbers for one kind are therefore not contiguous.
        /// </summary>
        ViewsService = 13000,
        ViewsService_ReadObjects = 13001,
        ViewsService_ReadViews = 13002,
        ViewsService_SaveObject = 13003,
        ViewsService_DeleteObject = 13004,
        ViewsService_SaveView = 13005,
        ViewsService_DeleteView = 13006,

        HolidaysService = 14000,
        HolidaysService_GetHolidays = 14001,
        HolidaysService_AddHoliday = 14002,
        HolidaysService_DeleteHoliday = 14003,
        HolidaysService_UpdateHoliday = 14004,

        /// <summary>
        /// Holidays, counters, conditions and macros use the same order: Get at base plus 1, Add at
        /// plus 2, Delete at plus 3 and Update at plus 4. For example,
        /// CountersService_DeleteCounter is 15003.
        /// </summary>
        CountersService = 15000,
        CountersService_GetCounters = 15001,
        CountersService_AddCounter = 15002,
        CountersService_DeleteCounter = 15003,
        CountersService_UpdateCounter = 15004,

        ConditionsService = 16000,
        ConditionsService_GetConditions = 16001,
        ConditionsService_AddCondition = 16002,
        ConditionsService_DeleteCondition = 16003,
        ConditionsService_UpdateCondition = 16004,

        MacrosService = 17000,
        MacrosService_GetMacros = 17001,
        MacrosService_AddMacro = 17002,
        MacrosService_DeleteMacro = 17003,
        MacrosService_UpdateMacro = 17004,
        /// <summary>
        /// Macros adds two controller operations after the common four, at 17005 and 17006.
        /// </summary>
        MacrosService_AddMacroToController = 17005,
        MacrosService_RemoveMacroFromController = 17006,

        /// <summary>
        /// FuncGroupsService through SensorViewsService are five consecutive blocks, 18000 to
        /// 22000, holding only their base ids. Every number from 18001 up to 22999 other than
        /// 19000, 20000, 21000 and 22000 is free.
        /// </summary>
        FuncGroupsService = 18000,

        ExportService = 19000,

        ImportService = 20000,

        UserListService = 21000,

        SensorViewsService = 22000,

        StatisticsService = 23000,
        StatisticsService_StatisticsGetAll = 23001,
        StatisticsService_GetAllStatCalcSettings = 23002,
        StatisticsService_StatisticSave = 23003,
        StatisticsService_StatisticDelete = 23004,
        StatisticsService_GetStatHourCountTypesList = 23005,
        StatisticsService_GetAllStatIcons = 23006,  

        UsersSaldoService = 24000,
        /// <summary>
        /// UsersSaldoService has its own block at 24000, so its operations, such as
        /// UsersSaldoService_SaveUsersSaldo at 24002, are separate ids from
        /// UsersService_saveUserSaldo at 3009 in the users block.
        /// </summary>
        UsersSaldoService_GetUsersSaldo = 24001,
        UsersSaldoService_SaveUsersSaldo = 24002,
        UsersSaldoService_SaveUsersLeave = 24003,
        UsersSaldoService_SaveUsersOvertimePlus = 24004,
        UsersSaldoService_ResetUsersSaldo = 24005,

        WOCalendarEditorService = 25000,
        WOCalendarEditorService_GetCalendars = 25001,
        WOCalendarEditorService_CreateCalendar = 25002,
        WOCalendarEditorService_UpdateCalendar = 25003,
        WOCalendarEditorService_DeleteCalendar = 25004,
        WOCalendarEditorService_CopyCalendar = 25005,

        TAEventsEditorService = 26000,
        /// <summary>
        /// TAEventsEditorService runs from 26001 to 26019, nineteen operations with no gaps, so
        /// 26020 is the next free number in its block.
        /// </summary>
        TAEventsEditorService_GetUserEvents = 26001,
        TAEventsEditorService_GetTAEditorEvents = 26002,
        TAEventsEditorService_GetTAUserPassages = 26003,
        TAEventsEditorService_UpdateDay = 26004,
        TAEventsEditorService_UpdateWorktime = 26005,
        TAEventsEditorService_UpdateSecondaryDay = 26006,
        TAEventsEditorService_UpdateSubinterval = 26007,
        TAEventsEditorService_ChangeStat = 26008,
        TAEventsEditorService_ChangeStatPeriod = 26009,
        TAEventsEditorService_DeleteStat = 26010,
        TAEventsEditorService_DeleteWorktimeInterval = 26011,
        TAEventsEditorService_RecalculateDayEvents = 26012,
        TAEventsEditorService_RecalculatePeriodEvents = 26013,
        TAEventsEditorService_AddHardwareEvent = 26014,
        TAEventsEditorService_UpdateHardwareEvent = 26015,
        TAEventsEditorService_RecalculateYearTransfer = 26016,
        TAEventsEditorService_SetHandLunchDrive = 26017,
        TAEventsEditorService_ApproveWorktime = 26018,
        TAEventsEditorService_GetUserWorktimes = 26019,

        TAKitService = 27000,

        /// <summary>
        /// TAKitService at 27000 has no operations, so WOHistoryService follows directly at 28000.
        /// </summary>
        WOHistoryService = 28000,
        WOHistoryService_GetWOHistoryForUser = 28001,
        WOHistoryService_AddWOHistory = 28002,
        WOHistoryService_UpdateWOHistory = 28003,
        WOHistoryService_DeleteWOHistory = 28004,

        /// <summary>
        /// GetCustomReport and GetAllCustomReport here are 29004 and 29005, not neighbours of
        /// ReportService_GetReport at 9001, so grouping ids by range separates the two report
        /// services.
        /// </summary>
        CustomReportService = 29000,
        CustomReportService_AddReportGenerator = 29001,
        CustomReportService_DeleteReportGenerator = 29002,
        CustomReportService_UpdateReportGenerator = 29003,
        CustomReportService_GetCustomReport = 29004,
        CustomReportService_GetAllCustomReport = 29005,

        SaldoTransferRequestService = 30000,

        UserLoginService = 31000,
        UserLoginService_Login = 31001,
        UserLoginService_Logout = 31002,

        TAUserStatsService = 32000,

        /// <summary>
        /// The permit block runs from 33001 to 33006, and announcing, cancelling and querying the
        /// status of a permit announcement each have a separate id.
        /// </summary>
        PermitsService = 33000,
        PermitsService_PermitAnnounce = 33001,
        PermitsService_CancelPermitAnnounce = 33002,
        PermitsService_PermitAnnounceStatus = 33003,
        PermitsService_GetPendingPermitAnnounces = 33004,
        PermitsService_ProcessPermitAnnounce = 33005,
        PermitsService_GetPermitThirdAddressees = 33006,

        FrontDeskService = 34000,
        /// <summary>
        /// The front-desk block is contiguous from 34001 to 34012, so the next front-desk operation
        /// would take 34013.
        /// </summary>
        FrontDeskService_AddVisitor = 34001,
        FrontDeskService_GetActiveVisitors = 34002,
        FrontDeskService_PagedGetActiveVisitors = 34003,
        FrontDeskService_GetFrequentVisitors = 34004,
        FrontDeskService_GetVisitorEvents = 34005,
        FrontDeskService_GetVisitorCards = 34006,
        FrontDeskService_GetVisitorAccesses = 34007,
        FrontDeskService_GetReplacementCards = 34008,
        FrontDeskService_VisitorLeave  = 34009,
        FrontDeskService_CopyUserAccess  = 34010,
        FrontDeskService_SetUserValidDate = 34011,
        FrontDeskService_UpdateVisitor = 34012,

        EPurseSetCardService = 35000,

        TAPresentMonitorService = 36000,

        /// <summary>
        /// LunchService at 37000 is the last regular block, so the next regular service would take
        /// 38000.
        /// </summary>
        LunchService = 37000,

        /// <summary>
        /// This block sits far above the others, at 100000, so the regular services can keep
        /// growing in thousands without colliding with it.
        /// </summary>
        ImportCommandsService = 100000,
        /// <summary>
        /// Every id from 32768 upward, including this block and the regular ones from 33000, is
        /// beyond the 16-bit signed range. The enum's default int underlying type must therefore
        /// stay, because narrowing it to short would not compile.
        /// </summary>
        ImportCommandsService_SetDayStat = 100001,
        /// <summary>
        /// The trailing comma after the last member is allowed and lets new ids be appended without
        /// touching this line.
        /// </summary>
        ImportCommandsService_SetEntryExit = 100002,
    }


    /// <summary>
    /// Defines how trace events will be handled by the service
    /// </summary>
    public enum ServiceTraceTypes { Master, Detail };

}
