/*
 * Turns a list of table names into one XML export file and returns the generated file name.
 * Generate passes each name through a single switch. Each recognised name loads one table, or a
 * small group of related tables, through a map or collection loader, and stores the result in a
 * slot of one FentevoImportWrapper. After every name has been handled, the wrapper is serialized
 * in a single pass to a new file in the configured exports directory, with one ns1 prefix
 * declared. The switch is the only place that links a selection name to wrapper slots, so a new
 * table needs a case there before it can appear in any export.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Exports
{
    /// <summary>
    /// Builds one XML export from the tables named by the caller. Each table name fills its own
    /// slot in a FentevoImportWrapper, and that wrapper is serialized once at the end.
    /// </summary>
    public class TableExport
    {
        /// <summary>
        /// Set once in the constructor and read only in the catch block of Generate. No other field
        /// exists, so each Generate call works only with its own local wrapper, stream and file
        /// name.
        /// </summary>
        private IMessageLog log;
        public TableExport()
        {
            // The logger is used only to record a serialization failure in Generate.
            log = MessageLogFactory.GetMessageLogger();
        }
        /// <summary>
        /// Returns only the bare file name, never the full path, so callers must look for it in the
        /// generated exports directory. A null list throws at the foreach before any file is
        /// created. An empty list, or one with no recognised names, still writes a file holding an
        /// otherwise unfilled wrapper.
        /// </summary>
        public string Generate(List<string> selectedTables)
        {
            // A new GUID goes into the name, so each export gets its own file, for example
            // "TableExport_3f2b9c0e4d7a4b1e9c6f0a2d5e8b7c41.xml".
            string fileName = "TableExport_" + Guid.NewGuid().ToString("N") + ".xml";
            // filePath is used only to open the stream further down, and the caller gets back
            // fileName alone. The exports directory property is read on each call, and this class
            // does not cache it.
            string filePath = JDirectory.SafePathCombine(Managers.CodeksConfigManager.GeneratedExportsDirectory, fileName);

            // Most cases assign into a holder object such as AccessesWrapper rather than into the
            // wrapper itself. Those holders must already exist once this constructor has run, or
            // the first matching case throws NullReferenceException. Slots for tables that are
            // never selected keep whatever this constructor gives them and are serialized in that
            // state.
            FentevoImportWrapper importWrapper = new FentevoImportWrapper();
            // The order of selectedTables does not change the output, because each case writes its
            // own wrapper slot. A name that appears twice just reloads and replaces the same slot.
            foreach (string tableName in selectedTables)
            {
                // Matching is ordinal and case-sensitive. A name with no case here is skipped
                // without any message.
                switch (tableName)
                {
                    // Any exception from a loader in a case leaves Generate at once. No file has
                    // been created yet, nothing is logged, and the lists already placed in the
                    // wrapper are discarded with it.
                    case "Accesses":
                        // The cases use two loading styles: a static map's SelectAll, sometimes
                        // called with false, and FentevoObjectCollection<T>.GetAll, where the type
                        // argument alone picks what is loaded. Each argument is passed exactly as
                        // written in its case. In both styles the returned list replaces the slot
                        // outright and is not merged with anything already there.
                        importWrapper.AccessesWrapper.listAcceses = AccessMap.SelectAll(false);
                        break;
                    case "AccessesCollections":
                        // The assignment compiles only when GetAll's return type for this type
                        // argument fits the slot's declared type. A case with the wrong type
                        // argument is therefore caught at build time, not at export time.
                        importWrapper.AccessesCollectionsWrapper.listAccessCollections = Fentevo.DomainMapper.FentevoObjectCollection<AccessesCollection>.GetAll();
                        break;
                    case "AccessRevisions":
                        importWrapper.AccessRevisionsWrapper.listAccessRevisions = AccessRevisionMap.SelectAll();
                        break;
                    case "ActivatedMobileCards":
                        importWrapper.ActivatedMobileCardsWrapper.listActivatedMobileCard = Fentevo.DomainMapper.FentevoObjectCollection<ActivatedMobileCard>.GetAll();
                        break;
                    case "ActiveVisitors":
                        importWrapper.ActiveVisitorsWrapper.listActiveVisitor = ActiveVisitorMap.SelectAll();
                        break;
                    case "ActiveVisitorsAdditionalCards":
                        importWrapper.ActiveVisitorsAdditionalCardsWrapper.listActiveVisitorsAdditionalCards = ActiveVisitorsAdditionalCardsMap.SelectAll();
                        break;
                    case "ActiveVisitorService":
                        importWrapper.ActiveVisitorServiceWrapper.listActiveVisitorService = ActiveVisitorServiceMap.SelectAll();
                        break;
                    case "AdminRights":
                        importWrapper.AdminRightsWrapper.listAdminRights = Fentevo.DomainMapper.FentevoObjectCollection<AdminRight>.GetAll();
                        break;
                    case "Administrators":
                        // The administrators list is loaded in full, and every loaded object is
                        // flagged before it is placed in the wrapper.
                        List<Fentevo.Domain.Administrator> allAdminsForExport = Fentevo.DomainMaps.AdministratorMap.SelectAll(false);
                        // ToList forces the Select to run, and that run is what sets isExport.
                        // Without it, the lambda would execute lazily and possibly never. The list
                        // holds the same instances that SelectAll returned, so the flag is set on
                        // those objects.
                        List<Fentevo.Domain.Administrator> listIsExportAdmins = allAdminsForExport.Select(a =>
                        {
                            // The flag is set on each element as ToList enumerates it. If
                            // SelectAll returns an empty list, the slot gets an empty list. If it
                            // returns null, Select throws ArgumentNullException and the export
                            // stops before any file exists.
                            a.isExport = true;
                            return a;
                        }).ToList();
                        // Because listIsExportAdmins holds the same objects SelectAll returned,
                        // the flag remains set on them after Generate returns. Nothing in this
                        // method clears it.
                        importWrapper.AdministratorsWrapper.listAdministrators = listIsExportAdmins;
                        break;
                    case "AutomaticReports":
                        importWrapper.AutomaticReportsWrapper.listAutomaticReport = Fentevo.DomainMapper.FentevoObjectCollection<AutomaticReport>.GetAll();
                        break;
                    case "AutomaticStatistics":
                        importWrapper.AutomaticStatisticsWrapper.listAutomaticStatistic = AutomaticStatisticMap.SelectAll();
                        break;
                    case "Commands":
                        importWrapper.CommandsWrapper.listCommands = CommandMap.SelectAll();
                        break;
                    case "Communications":
                        importWrapper.CommunicationsWrapper.listCommunications = Fentevo.DomainMapper.FentevoObjectCollection<Communication>.GetAll();
                        // Selecting "Communications" also exports communication parameters,
                        // controllers, controller parameters, reader parameters and readers. None
                        // of these has a case of its own, so this is the only way they reach the
                        // file.
                        importWrapper.CommunicationParametersWrapper.listCommunicationParameters = Fentevo.DomainMapper.FentevoObjectCollection<CommunicationParameter>.GetAll();
                        importWrapper.ControllersWrapper.listControllers = Fentevo.DomainMapper.FentevoObjectCollection<Controller>.GetAll();
                        importWrapper.ControllerParametersWrapper.listControllerParameters = Fentevo.DomainMapper.FentevoObjectCollection<ControllerParameter>.GetAll();
                        importWrapper.ReaderParametersWrapper.listReaderParameters = Fentevo.DomainMapper.FentevoObjectCollection<ReaderParameter>.GetAll();
                        // All six lists are filled whenever "Communications" appears, whether or
                        // not the caller wanted controllers or readers. This method offers no way
                        // to export communications without them.
                        importWrapper.ReadersWrapper.listReader = Fentevo.DomainMapper.FentevoObjectCollection<Reader>.GetAll();
                        break;
                    case "Companies":
                        importWrapper.CompaniesWrapper.listCompanies = Fentevo.DomainMapper.FentevoObjectCollection<Company>.GetAll();
                        break;
                    case "ConditionActions":
                        importWrapper.ConditionActionsWrapper.listConditionActions = Fentevo.DomainMapper.FentevoObjectCollection<ConditionAction>.GetAll();
                        break;
                    case "Conditions":
                        importWrapper.ConditionsWrapper.listConditions = Fentevo.DomainMapper.FentevoObjectCollection<Condition>.GetAll();
                        break;
                    case "Counters":
                        importWrapper.CountersWrapper.listCounters = Fentevo.DomainMapper.FentevoObjectCollection<Counter>.GetAll();
                        break;
                    // Case labels do not always match slot names. This label fills
                    // CounterOnChangeConditionWrapper, "CustomReports" fills CustomReportWrapper,
                    // and "LunchPlaceDatas" fills LunchPlaceDataWrapper. Callers must send the
                    // label text exactly as it is written in the case.
                    case "CounterOnChangeConditions":
                        importWrapper.CounterOnChangeConditionWrapper.listCounterOnChangeConditions = Fentevo.DomainMapper.FentevoObjectCollection<CounterOnChangeCondition>.GetAll();
                        break;
                    case "Countries":
                        importWrapper.CountriesWrapper.listCountries = Fentevo.DomainMapper.FentevoObjectCollection<Country>.GetAll();
                        break;
                    case "CustomReports":
                        importWrapper.CustomReportWrapper.listCustomReports = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.CustomReport>.GetAll();
                        break;
                    case "Departments":
                        importWrapper.DepartmentsWrapper.listDepartments = Fentevo.DomainMapper.FentevoObjectCollection<Department>.GetAll();
                        break;
                    case "DeviceStatusViews":
                        // "DeviceStatusViews" brings the view data along with the views. The view
                        // data has no separate selection.
                        importWrapper.DeviceStatusViews = Fentevo.DomainMapper.FentevoObjectCollection<DeviceStatusView>.GetAll();
                        importWrapper.DeviceStatusViewDatas = Fentevo.DomainMapper.FentevoObjectCollection<DeviceStatusViewData>.GetAll();
                        break;
                    case "DriveRoutes":
                        // "DriveRoutes" fills both the route sets and the route data from a single
                        // selection.
                        importWrapper.DriveRouteSets = DriveRouteSetMap.SelectAll();
                        importWrapper.DriveRouteDatas = DriveRouteDataMap.SelectAll();
                        break;
                    case "EBolReasonStatistics":
                        importWrapper.EBolReasonStatisticWrapper.listEBolReasonStatistic = Fentevo.DomainMapper.FentevoObjectCollection<EBolReasonStatistic>.GetAll();
                        break;
                    case "EVemTrace":
                        importWrapper.EVemTraceWrapper.listEVemTrace = EVemTraceMap.SelectAll();
                        break;
                    case "EventTypes":
                        importWrapper.EventTypesWrapper.listEventTypes = Fentevo.DomainMapper.FentevoObjectCollection<EventType>.GetAll();
                        break;
                    case "FingerTemplateActivities":
                        importWrapper.FingerTemplateActivitiesWrapper.listFingerTemplateActivities = Fentevo.DomainMapper.FentevoObjectCollection<FingerTemplateActivity>.GetAll();
                        break;
                    case "FingerTemplateLocations":
                        importWrapper.FingerTemplateLocationsWrapper.listFingerTemplateLocation = Fentevo.DomainMapper.FentevoObjectCollection<FingerTemplateLocation>.GetAll();
                        break;
                    case "FingerTemplates":
                        importWrapper.FingerTemplatesWrapper.listFingerTemplates = Fentevo.DomainMapper.FentevoObjectCollection<FingerTemplate>.GetAll();
                        break;
                    case "FuncGroupItems":
                        importWrapper.FuncGroupItemsWrapper.listFuncGroupItems = Fentevo.DomainMapper.FentevoObjectCollection<FuncGroupItem>.GetAll();
                        break;
                    case "FuncGroups":
                        importWrapper.FuncGroupsWrapper.listFuncGroup = Fentevo.DomainMapper.FentevoObjectCollection<FuncGroup>.GetAll();
                        break;
                    case "HardwareEvents":
                        importWrapper.HardwareEventsWrapper.listHardwareEvents = HardwareEventMap.SelectAll();
                        break;
                    case "Holidays":
                        importWrapper.HolidaysWrapper.listHolidays = Fentevo.DomainMapper.FentevoObjectCollection<Holiday>.GetAll();
                        break;
                    // Each hotel table is a separate selection. For example, a list holding only
                    // "HotelReservations" exports reservations without their guests, guest cards,
                    // guest services or rooms. The related names have to be sent as well.
                    case "HotelReservations":
                        importWrapper.HotelReservationsWrapper.listHotelReservations = HotelReservationMap.SelectAll();
                        break;
                    case "HotelReservationGuests":
                        importWrapper.HotelReservationGuestsWrapper.listHotelReservationGuests = HotelReservationGuestMap.SelectAll();
                        break;
                    case "HotelReservationGuestCards":
                        importWrapper.HotelReservationGuestCardsWrapper.listHotelReservationGuestCards = HotelReservationGuestCardsMap.SelectAll();
                        break;
                    case "HotelReservationGuestService":
                        importWrapper.HotelReservationGuestServiceWrapper.listHotelReservationGuestService = HotelReservationGuestServiceMap.SelectAll();
                        break;
                    case "HotelReservationRoom":
                        importWrapper.HotelReservationRoomWrapper.listHotelReservationRoom = HotelReservationRoomMap.SelectAll();
                        break;
                    case "HotelRoom":
                        importWrapper.HotelRoomWrapper.listHotelRoom = Fentevo.DomainMapper.FentevoObjectCollection<HotelRoom>.GetAll();
                        break;
                    case "HotelRoomAdditionalPlace":
                        importWrapper.HotelRoomAdditionalPlaceWrapper.listHotelRoomAdditionalPlace = Fentevo.DomainMapper.FentevoObjectCollection<HotelRoomAdditionalPlace>.GetAll();
                        break;
                    case "HotelRoomAccessGroups":
                        importWrapper.HotelRoomAccessGroupsWrapper.listHotelRoomAccessGroups = Fentevo.DomainMapper.FentevoObjectCollection<HotelRoomAccessGroups>.GetAll();
                        break;
                    case "Intervals":
                        importWrapper.IntervalsWrapper.listIntervals = Fentevo.DomainMapper.FentevoObjectCollection<Interval>.GetAll();
                        break;
                    case "KeypadButtons":
                        // The button texts are exported only through "KeypadButtons", together
                        // with the buttons.
                        importWrapper.KeypadButtons = Fentevo.DomainMapper.FentevoObjectCollection<KeypadButton>.GetAll();
                        importWrapper.KeypadButtonTexts = Fentevo.DomainMapper.FentevoObjectCollection<KeypadButtonText>.GetAll();
                        break;
                    case "LcdLinesContent":
                        // The content data rows have no selection of their own. They come only
                        // with "LcdLinesContent".
                        importWrapper.LcdLinesContentWrapper.listLcdLinesContent = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.LcdLinesContent>.GetAll();
                        importWrapper.LcdLinesContentDataWrapper.listLcdLinesContentData = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.LcdLinesContentData>.GetAll();
                        break;
                    case "LeaveAnnounces":
                        importWrapper.LeaveAnnouncesWrapper.listLeaveAnnounces = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.LeaveAnnounce>.GetAll();
                        break;
                    case "LunchMenuTypes":
                        importWrapper.LunchMenuTypesWrapper.listLunchMenuTypes = LunchMenuTypeMap.SelectAll();
                        break;
                    case "LunchSchedules":
                        importWrapper.LunchSchedulesWrapper.listLunchSchedules = LunchScheduleMap.SelectAll(false);
                        break;
                    case "LunchPlaceDatas":
                        importWrapper.LunchPlaceDataWrapper.listLunchPlaceData = LunchPlaceDataMap.SelectAll(false);
                        break;
                    case "LunchMenuGroups":
                        importWrapper.LunchMenuGroupsWrapper.listLunchMenuGroups = LunchMenuGroupMap.SelectAll();
                        break;
                    case "LunchUserDefaultMeals":
                        importWrapper.LunchUserDefaultMealsWrapper.listLunchUserDefaultMeals = LunchUserDefaultMealMap.SelectAll();
                        break;
                    case "LunchMenus":
                        importWrapper.LunchMenusWrapper.listLunchMenus = LunchMenuMap.SelectAll(false);
                        break;
                    case "LunchUserSelectedMeals":
                        importWrapper.LunchUserSelectedMealsWrapper.listLunchUserSelectedMeals = LunchUserSelectedMealMap.SelectAll(false);
                        break;
                    case "MacroControllers":
                        importWrapper.MacroControllersWrapper.listMactoControllers = Fentevo.DomainMapper.FentevoObjectCollection<MacroController>.GetAll();
                        break;
                    case "Macros":
                        importWrapper.MacrosWrapper.listMacros = Fentevo.DomainMapper.FentevoObjectCollection<Macro>.GetAll();
                        break;
                    case "MonthlyStatisticSum":
                        importWrapper.MonthlyStatisticSumWrapper.listMonthlyStatisticSum = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.MonthlyStatisticSum>.GetAll();
                        break;
                    case "Notification":
                        importWrapper.NotificationWrapper.listNotification = NotificationMap.SelectAll();
                        break;
                    case "OfflineCommands":
                        importWrapper.OfflineCommands = Fentevo.DomainMapper.FentevoObjectCollection<OfflineCommand>.GetAll();
                        break;
                    case "Permits":
                        importWrapper.PermitsWrapper.listPermits = PermitMap.SelectAll();
                        break;
                    case "Places":
                        importWrapper.PlacesWrapper.listPlaces = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.Place>.GetAll();
                        break;
                    case "PlaceCounters":
                        importWrapper.PlaceCountersWrapper.listPlaceCounters = Fentevo.DomainMapper.FentevoObjectCollection<PlaceCounter>.GetAll();
                        break;
                    case "PlaceReservation":
                        importWrapper.PlaceReservationWrapper.listPlaceReservation = PlaceReservationMap.SelectAll();
                        break;
                    case "PresenceAnnounces":
                        importWrapper.PresenceAnnounceWrapper.listPresenceAnnounce = PresenceAnnounceMap.SelectAll();
                        break;
                    case "RecalcSchedules":
                        importWrapper.RecalcSchedulesWrapper.listRecalcSchedules = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.RecalcSchedule>.GetAll();
                        break;
                    case "Regions":
                        importWrapper.RegionsWrapper.listRegions = Fentevo.DomainMapper.FentevoObjectCollection<Region>.GetAll();
                        // Region holidays are exported only when "Regions" is selected.
                        importWrapper.RegionHolidaysWrapper.listRegionHolidays = Fentevo.DomainMapper.FentevoObjectCollection<RegionHoliday>.GetAll();
                        break;
                    case "SaldoTransferRequest":
                        importWrapper.SaldoTransferRequestWrapper.listSaldoTransferRequest = SaldoTransferRequestMap.SelectAll();
                        break;
                    case "SQLReports":
                        importWrapper.SQLReportsWrapper.listSQLReports = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.SQLReport>.GetAll();
                        break;
                    case "ScrKeypadButtonActions":
                        importWrapper.ScrKeypadButtonActionsWrapper.listScrKeypadButtonActions = Fentevo.DomainMapper.FentevoObjectCollection<ScrKeypadButtonAction>.GetAll();
                        break;
                    case "ScrKeypadButtons":
                        importWrapper.ScrKeypadButtonsWrapper.listScrKeypadButtons = Fentevo.DomainMapper.FentevoObjectCollection<ScrKeypadButton>.GetAll();
                        break;
                    case "ScrKeypads":
                        importWrapper.ScrKeypadsWrapper.listScrKeypads = Fentevo.DomainMapper.FentevoObjectCollection<ScrKeypad>.GetAll();
                        break;
                    case "SensorDatas":
                        importWrapper.SensorDatasWrapper.listSensorDatas = SensorDataMap.SelectAll();
                        break;
                    case "SensorViews":
                        importWrapper.SensorViewsWrapper.listSensorView = Fentevo.DomainMapper.FentevoObjectCollection<SensorView>.GetAll();
                        break;
                    case "Settings":
                        importWrapper.SettingsWrapper.listSettings = Fentevo.DomainMapper.FentevoObjectCollection<Setting>.GetAll();
                        break;
                    case "ShiftScheduleUsers":
                        importWrapper.ShiftScheduleUsersWrapper.listShiftScheduleUsers = ShiftScheduleUserMap.SelectAll();
                        break;
                    case "ShiftSchedules":
                        importWrapper.ShiftSchedulesWrapper.listShiftSchedules = ShiftScheduleMap.SelectAll();
                        break;
                    case "Shifts":
                        importWrapper.ShiftsWrapper.listShifts = ShiftMap.SelectAll();
                        break;
                    case "SmartDeviceControls":
                        // The two related tables below are added only when "SmartDeviceControls"
                        // is selected as well. They have no case of their own, so selecting
                        // "SmartDeviceMacro2Ids" or "SmartControlTimetables" alone exports
                        // nothing. Contains checks the whole list, so it makes no difference
                        // whether those names come before or after "SmartDeviceControls".
                        importWrapper.SmartDeviceControlsWrapper.listSmartDeviceControls = SmartDeviceControlMap.SelectAll(false);
                        // List.Contains compares with default string equality, so the match is
                        // exact and case-sensitive, like the switch. For example,
                        // ["SmartControlTimetables", "SmartDeviceControls"] fills the controls and
                        // timetables slots and leaves SmartDeviceMacro2IdsWrapper as the wrapper
                        // constructor set it.
                        if (selectedTables.Contains("SmartDeviceMacro2Ids"))
                        {
                            // "SmartDeviceMacro2Ids" and "SmartControlTimetables" still reach the
                            // switch on their own turns of the loop. They match no case there, so
                            // only these two checks ever read them.
                            importWrapper.SmartDeviceMacro2IdsWrapper.listSmartDeviceMacro2Ids = SmartDeviceMacro2IdMap.SelectAll(false);
                        }
                        if (selectedTables.Contains("SmartControlTimetables"))
                        {
                            importWrapper.SmartControlTimetableWrapper.listSmartControlTimetable = SmartControlTimetableMap.SelectAll(false);
                        }
                        break;
                    case "Statistics":
                        // The slot properties for statistics and statistic groups begin in
                        // lowercase (statisticsWrapper, statiGroupsWrapper), while their case
                        // labels use the usual casing. Searches for these slots need the exact
                        // property names.
                        importWrapper.statisticsWrapper.listStatistics = Fentevo.DomainMapper.FentevoObjectCollection<Statistic>.GetAll();
                        break;
                    case "StatisticConfirmationData":
                        importWrapper.StatisticConfirmationDataWrapper.listStatisticConfirmationData = StatisticConfirmationDataMap.SelectAll();
                        break;
                    case "StatisticsGroups":
                        importWrapper.statiGroupsWrapper.listStatGroups = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.StatisticsGroup>.GetAll();
                        break;
                    case "Subunits":
                        importWrapper.SubunitsWrapper.listSubunits = Fentevo.DomainMapper.FentevoObjectCollection<Subunit>.GetAll();
                        break;
                    case "SystemTrace":
                        importWrapper.SystemTraceWrapper.listSystemTrace = SystemTraceMap.SelectAll();
                        break;
                    case "TADailySumPeriods":
                        importWrapper.TADailySumPeriodsWrapper.listTADailySumPeriods = TADailySumPeriodMap.SelectAll();
                        break;
                    case "TADailySums":
                        importWrapper.TADailySumsWrapper.listTADailySums = TADailySumMap.SelectAll();
                        break;
                    case "TADailySumSettings":
                        importWrapper.TADailySumSettingsWrapper.listTADailySumSettings = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.TADailySumSetting>.GetAll();
                        break;
                    case "TaCorrections":
                        // Correction details are not put in a list of their own. They are attached
                        // to their parent correction's Details collection, so they serialize
                        // nested under that correction.
                        importWrapper.TaCorrections = TaCorrectionMap.SelectAll();
                        {
                            // ER-008749 Export/import TA korekcij
                            var correctionById = importWrapper.TaCorrections.ToDictionary(c => c.Id, c => c);
                            // ToDictionary throws if two corrections share an Id, and the
                            // exception leaves Generate before any file is written. A detail whose
                            // TaCorrectionId matches no loaded correction is dropped from the
                            // export. Details are appended in the order
                            // TaCorrectionDetailMap.SelectAll returns them, after whatever the
                            // Details collection already holds.
                            var allDetails = TaCorrectionDetailMap.SelectAll();
                            // For example, take loaded corrections with Ids 5 and 7, and details
                            // whose TaCorrectionId values are 5, 9 and 5. Correction 5 gains two
                            // details, correction 7 gains none, and the detail pointing at 9 is
                            // not exported. Each parent's Details collection must be non-null, or
                            // Add throws and the export stops before any file exists.
                            foreach (var detail in allDetails)
                            {
                                // The dictionary lets the details be matched in one pass. Without
                                // it, the corrections would have to be searched once for every
                                // detail.
                                if (correctionById.TryGetValue(detail.TaCorrectionId, out var parentCorrection))
                                    parentCorrection.Details.Add(detail);
                            }
                        }
                        // If "TaCorrections" appears twice, the corrections are loaded again. The
                        // details are then attached again to whatever objects that second load
                        // returns.
                        break;
                    case "TAIntervals":
                        importWrapper.TAIntervalsWrapper.listTAIntervals = TAIntervalMap.SelectAll();
                        break;
                    case "TARuleParameters":
                        importWrapper.TARuleParametersWrapper.listTARuleParameters = TARuleParameterMap.SelectAll();
                        break;
                    case "TARules":
                        importWrapper.TARulesWrapper.listTARules = TARuleMap.SelectAll();
                        break;
                    case "TaTraces":
                        importWrapper.TaTraceWrapper.listTaTraces = TaTraceMap.SelectAll();
                        // Trace details come only with "TaTraces" and have no separate selection.
                        importWrapper.TaTraceDetailWrapper.listTaTraceDetails = TaTraceDetailMap.SelectAll();
                        break;
                    case "TAUserStatuses":
                        importWrapper.TAUserStatusesWrapper.listTAUserStatuses = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.TAUserStatus>.GetAll();
                        break;
                    case "TimetableIntervals":
                        importWrapper.TimetableIntervalsWrapper.listTimetableIntervals = Fentevo.DomainMapper.FentevoObjectCollection<TimetableInterval>.GetAll();
                        break;
                    case "Timetables":
                        importWrapper.TimetablesWrapper.listTimetables = Fentevo.DomainMapper.FentevoObjectCollection<Timetable>.GetAll();
                        break;
                    case "TimetableTADailySumSettings":
                        importWrapper.TimetableTADailySumSettingsWrapper.listTimetableTADailySumSettings = Fentevo.DomainMapper.FentevoObjectCollection<TimetableTADailySumSetting>.GetAll();
                        break;
                    case "TimeZones":
                        // The type is written as Fentevo.Domain.TimeZone because the using System
                        // directive also brings System.TimeZone into scope. The short name alone
                        // would be ambiguous and would not compile.
                        importWrapper.TimeZonesWrapper.listTimeZones = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TimeZone>.GetAll();
                        break;
                    case "TraceMessages":
                        importWrapper.TraceMessagesWrapper.listTraceMessages = TraceMessageMap.SelectAll();
                        break;
                    case "UserAccessGroup":
                        importWrapper.UserAccessGroupWrapper.listUserAccessGroups = UserAccessGroupMap.SelectAll(false);
                        break;
                    case "UserAccesses":
                        importWrapper.UserAccessesWrapper.listUserAccesses = UserAccessMap.SelectAll();
                        break;
                    case "UserCards":
                        importWrapper.UserCardsWrapper.listUserCards = Fentevo.DomainMapper.FentevoObjectCollection<UserCard>.GetAll();
                        break;
                    case "UserDetails":
                        importWrapper.UserDetailsWrapper.listUserDetails = UserDetailMap.SelectAll(false);
                        break;
                    case "UserDocuments":
                        importWrapper.UserDocumentsWrapper.listUserDocuments = UserDocumentMap.SelectAll();
                        break;
                    case "UserListMembers":
                        importWrapper.UserListMembersWrapper.listUserListMembers = Fentevo.DomainMapper.FentevoObjectCollection<UserListMember>.GetAll();
                        break;
                    case "UserLists":
                        importWrapper.UserListsWrapper.listUserList = Fentevo.DomainMapper.FentevoObjectCollection<UserList>.GetAll();
                        break;
                    case "UserRights":
                        importWrapper.UserRightsWrapper.listUserRights = Fentevo.DomainMapper.FentevoObjectCollection<UserRight>.GetAll();
                        break;
                    case "UserSaldos":
                        importWrapper.UserSaldosWrapper.listUserSaldos = UserSaldoMap.SelectAll(false);
                        break;
                    case "Users":
                        List<Fentevo.Domain.User> allUsersForExport = Fentevo.DomainMaps.UserMap.SelectAll(false);
                        // As with administrators, every loaded user is flagged as exported before
                        // serialization, so the flag is written into the file.
                        List<Fentevo.Domain.User> listIsExportUsers = allUsersForExport.Select(u =>
                        {
                            // If the list is empty, the slot receives an empty list. Generate
                            // never resets isExport afterwards, so the flag stays set on these
                            // instances for anything else that holds them.
                            u.isExport = true;
                            return u;
                        }).ToList();
                        // The wrapper slot receives the flagged instances themselves, not copies.
                        importWrapper.UsersWrapper.listUsers = listIsExportUsers;
                        break;
                    case "ViewObjects":
                        importWrapper.ViewObjectsWrapper.listViewObjects = ViewObjectMap.SelectAll(false);
                        break;
                    case "Views":
                        importWrapper.ViewsWrapper.listViews = ViewMap.SelectAll(false);
                        break;
                    case "Visitors":
                        importWrapper.VisitorsWrapper.listVisitors = Fentevo.DomainMapper.FentevoObjectCollection<Visitor>.GetAll();
                        break;
                    case "WorkObligationCalendarDatas":
                        importWrapper.WorkObligationCalendarDatasWrapper.listWorkObligationCalendarData = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.WorkObligationCalendarData>.GetAll();
                        break;
                    case "WorkObligationCalendars":
                        importWrapper.WorkObligationCalendarsWrapper.listWorkObligationCalendars = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.WorkObligationCalendar>.GetAll();
                        break;
                    case "WorkObligationHistories":
                        importWrapper.WorkObligationHistoriesWrapper.listWorkObligationHistories = WorkObligationHistoryMap.SelectAll();
                        break;
                    case "WorkPlan":
                        importWrapper.WorkPlanWrapper.listWorkPlan = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.WorkPlan>.GetAll();
                        break;
                    case "WorkPlanData":
                        importWrapper.WorkPlanDataWrapper.listWorkPlanData = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.WorkPlanData>.GetAll();
                        break;
                    case "WorkPlanTemplate":
                        importWrapper.WorkPlanTemplateWrapper.listWorkPlanTemplate = Fentevo.DomainMapper.FentevoObjectCollection<Fentevo.Domain.TA.WorkPlanTemplate>.GetAll();
                        break;
                    case "WorkSchedules":
                        importWrapper.WorkSchedules = WorkScheduleMap.SelectAll();
                        break;
                    case "Worktimes":
                        importWrapper.WorktimesWrapper.listWorktimes = WorktimeMap.SelectAll();
                        break;
                    // A new table needs a case label whose text is exactly what callers send. Case
                    // labels must be unique within the switch, or the compiler rejects it.
                    case "WorktimeUserNote":
                        importWrapper.WorktimeUserNoteWrapper.listWorktimeUserNote = WorktimeUserNoteMap.SelectAll();
                        break;
                }
            }
            //Serialize the file
            XmlSerializer importSer = new XmlSerializer(typeof(FentevoImportWrapper), "");
            // FileMode.Create replaces any existing file with the same name. If the directory
            // cannot be opened, the exception escapes Generate, because it is thrown before the
            // try block.
            FileStream fs = new FileStream(filePath, FileMode.Create);
            Encoding encoding = SettingsRepository.TAExportsCharSet;
            //set custom namespace
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Passing an XmlSerializerNamespaces object means only the prefixes listed in it are
            // declared on the root. The serializer's default xsi and xsd declarations are not
            // added.
            ns.Add("ns1", "http://api.tableexport.example/tableexport");
            XmlTextWriter xtw = new XmlTextWriter(fs, encoding);
            // Only the Serialize call is guarded. If it fails partway, the file at filePath stays
            // on disk with whatever was written before the failure. Nothing in this method deletes
            // it.
            try
            {
                // The wrapper is written straight to the file stream.
                importSer.Serialize(fs, importWrapper, ns);
            }
            catch (Exception e)
            {
                // A failure here is logged at debug level and then passed on to the caller.
                log.LogMessage(Message.DEBUG, "Error serializingData", e);
                // A bare throw rethrows the same exception with its original stack trace. The
                // caller sees the serializer's error and never receives a file name.
                throw;
            }
            finally
            {
                // This runs after both a successful write and a failure.
                fs.Close();
            }
            // The name is returned only after the finally block has closed the stream, which
            // flushes it. The file is therefore complete on disk by the time the caller gets the
            // name.
            return fileName;
        }
    }
}
