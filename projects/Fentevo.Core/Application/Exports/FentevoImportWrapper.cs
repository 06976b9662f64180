/*
 * Collects the sections of one document into a single object that XmlSerializer writes as, or
 * reads from, a FentevoImport root element, with one child element per kind of record. Most
 * sections are wrapper objects mapped with XmlElement, while a few are List<T> properties mapped
 * with XmlArray, whose entries sit directly under a container element. The constructor gives most
 * sections an empty instance before the serializer fills anything in, so a section missing from
 * the input stays empty rather than null. Children are written in property declaration order, null
 * sections are skipped, and undeclared elements are ignored on reading.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Application.Exports
{
    /// <summary>
    /// What exports data are presented in
    /// </summary>
    [XmlRoot("FentevoImport")]
    public class FentevoImportWrapper
    {
        /// <summary>
        /// XmlSerializer needs this public parameterless constructor and runs it before reading any
        /// child element, so each section assigned here is non-null after deserialization even when
        /// the input lacks its element. DriveRouteSets, DriveRouteDatas, TADailySumPeriodsWrapper,
        /// TaCorrections, TimeZonesWrapper and WorkSchedules get no value here and stay null unless
        /// the document supplies them or a caller sets them.
        /// </summary>
        public FentevoImportWrapper()
        {
            // Target-typed new() builds an empty instance of each property's declared type.
            // Because these are non-null, serializing a fresh object still emits an empty element
            // for each such section, for example an empty Accesses element under FentevoImport.
            AccessesWrapper = new();
            AccessesCollectionsWrapper = new();
            AccessRevisionsWrapper = new();
            ActivatedMobileCardsWrapper = new();
            ActiveVisitorsWrapper = new();
            ActiveVisitorsAdditionalCardsWrapper = new();
            ActiveVisitorServiceWrapper = new();
            AdminRightsWrapper = new();
            AdministratorsWrapper = new();
            AutomaticReportsWrapper = new();
            AutomaticStatisticsWrapper = new();
            CommandsWrapper = new();
            CommunicationParametersWrapper = new();
            CommunicationsWrapper = new();
            CompaniesWrapper = new();
            ConditionActionsWrapper = new();
            ConditionsWrapper = new();
            ControllerParametersWrapper = new();
            ControllersWrapper = new();
            CustomReportWrapper = new();
            CountersWrapper = new();
            CounterOnChangeConditionWrapper = new();
            CountriesWrapper = new();
            DepartmentsWrapper = new();
            // These list sections start as empty List instances. Written out, an empty list yields
            // its container element with no items, whereas a null list would be left out entirely.
            DeviceStatusViews = new();
            DeviceStatusViewDatas = new();
            EBolReasonStatisticWrapper = new();
            EVemTraceWrapper = new();
            EventTypesWrapper = new();
            FingerTemplateActivitiesWrapper = new();
            FingerTemplateLocationsWrapper = new();
            FingerTemplatesWrapper = new();
            FuncGroupItemsWrapper = new();
            FuncGroupsWrapper = new();
            HardwareEventsWrapper = new();
            HolidaysWrapper = new();
            HotelReservationsWrapper = new();
            HotelReservationGuestsWrapper = new();
            HotelReservationGuestCardsWrapper = new();
            HotelReservationGuestServiceWrapper = new();
            HotelReservationRoomWrapper = new();
            HotelRoomWrapper = new();
            HotelRoomAdditionalPlaceWrapper = new();
            HotelRoomAccessGroupsWrapper = new();
            KeypadButtons = new();
            KeypadButtonTexts = new();
            LcdLinesContentWrapper = new();
            LcdLinesContentDataWrapper = new();
            LeaveAnnouncesWrapper = new();
            LunchMenuTypesWrapper = new();
            LunchSchedulesWrapper = new();
            LunchPlaceDataWrapper = new();
            LunchMenuGroupsWrapper = new();
            LunchUserDefaultMealsWrapper = new();
            LunchMenusWrapper = new();
            LunchUserSelectedMealsWrapper = new();
            MacroControllersWrapper = new();
            MacrosWrapper = new();
            Macro2sWrapper = new();
            MonthlyStatisticSumWrapper = new();
            NotificationWrapper = new();
            OfflineCommands = new();
            PermitsWrapper = new();
            PlacesWrapper = new();
            PlaceCountersWrapper = new();
            PlaceReservationWrapper = new();
            PresenceAnnounceWrapper = new();
            ReaderParametersWrapper = new();
            ReadersWrapper = new();
            RecalcSchedulesWrapper = new();
            RegionsWrapper = new();
            RegionHolidaysWrapper = new();
            SaldoTransferRequestWrapper = new();
            SQLReportsWrapper = new();
            ScrKeypadButtonActionsWrapper = new();
            ScrKeypadButtonsWrapper = new();
            ScrKeypadsWrapper = new();
            SensorDatasWrapper = new();
            SensorViewsWrapper = new();
            SettingsWrapper = new();
            ShiftScheduleUsersWrapper = new();
            ShiftSchedulesWrapper = new();
            ShiftsWrapper = new();
            SubunitsWrapper = new();
            SystemTraceWrapper = new();
            TADailySumsWrapper = new();
            TADailySumSettingsWrapper = new();
            TAIntervalsWrapper = new();
            TARuleParametersWrapper = new();
            TARulesWrapper = new();
            TaTraceWrapper = new();
            TaTraceDetailWrapper = new();
            TAUserStatusesWrapper = new();
            TraceMessagesWrapper = new();
            UserAccessGroupWrapper = new();
            UserAccessesWrapper = new();
            UserCardsWrapper = new();
            UserDetailsWrapper = new();
            UserDocumentsWrapper = new();
            UserListMembersWrapper = new();
            UserListsWrapper = new();
            UserRightsWrapper = new();
            UserSaldosWrapper = new();
            UsersWrapper = new();
            ViewObjectsWrapper = new();
            ViewsWrapper = new();
            VisitorsWrapper = new();
            WorkObligationCalendarDatasWrapper = new();
            WorkObligationCalendarsWrapper = new();
            WorkObligationHistoriesWrapper = new();
            WorkPlanWrapper = new();
            WorkPlanDataWrapper = new();
            WorkPlanTemplateWrapper = new();
            WorktimesWrapper = new();
            WorktimeUserNoteWrapper = new();
            IntervalsWrapper = new();
            TimetablesWrapper = new();
            TimetableIntervalsWrapper = new();
            TimetableTADailySumSettingsWrapper = new();
            CustomReportWrapper = new();
            statiGroupsWrapper = new();
            statisticsWrapper = new();
            StatisticConfirmationDataWrapper = new();
            SmartDeviceControlsWrapper = new();
            SmartDeviceMacro2IdsWrapper = new();
            SmartControlTimetableWrapper = new();
            SmartControlIoPlacesWrapper = new();
            SmartRoutinesWrapper = new();
            SmartRoutineControlsWrapper = new();
            // The order of these assignments has no effect on the XML. Output order follows the
            // property declarations below, from Accesses through SmartVariables.
            SmartVariablesWrapper = new();
        }

        /// <summary>
        /// A name given to XmlElement becomes the child element's name under FentevoImport and is
        /// matched literally and case-sensitively when reading. The property name then plays no
        /// part in the XML, so the property can be renamed freely, but this string cannot change
        /// without changing the document format.
        /// </summary>
        [XmlElement("Accesses")]
        public AccessWrapper AccessesWrapper { get; set; }

        /// <summary>
        /// Here the element is AccessCollections while the property is AccessesCollectionsWrapper,
        /// and input has to use the element name.
        /// </summary>
        [XmlElement("AccessCollections")]
        public AccessCollectionsWrapper AccessesCollectionsWrapper { get; set; }

        [XmlElement("AccessRevisions")]
        public AccessRevisionsWrapper AccessRevisionsWrapper { get; set; }

        [XmlElement("ActivatedMobileCards")]
        public ActivatedMobileCardWrapper ActivatedMobileCardsWrapper { get; set; }

        [XmlElement("ActiveVisitors")]
        public ActiveVisitorWrapper ActiveVisitorsWrapper { get; set; }

        [XmlElement("ActiveVisitorsAdditionalCards")]
        public ActiveVisitorsAdditionalCardsWrapper ActiveVisitorsAdditionalCardsWrapper { get; set; }

        [XmlElement("ActiveVisitorServices")]
        public ActiveVisitorServiceWrapper ActiveVisitorServiceWrapper { get; set; }

        [XmlElement("AdminRights")]
        public AdminRightsWrapper AdminRightsWrapper { get; set; }

        [XmlElement("Administrators")]
        public AdministratorsWrapper AdministratorsWrapper { get; set; }

        [XmlElement("AutomaticReports")]
        public AutomaticReportsWrapper AutomaticReportsWrapper { get; set; }

        /// <summary>
        /// The element for this section is named AutomaticStatisticWrapper, singular and with the
        /// suffix, unlike the property. A document using AutomaticStatistics would not bind, and
        /// the section would keep the constructor's empty instance.
        /// </summary>
        [XmlElement("AutomaticStatisticWrapper")]
        public AutomaticStatisticsWrapper AutomaticStatisticsWrapper { get; set; }

        [XmlElement("Commands")]
        public CommandsWrapper CommandsWrapper { get; set; }

        [XmlElement("CommunicationParameters")]
        public CommunicationParametersWrapper CommunicationParametersWrapper { get; set; }

        [XmlElement("Communications")]
        public CommunicationsWrapper CommunicationsWrapper { get; set; }

        [XmlElement("Companies")]
        public CompaniesWrapper CompaniesWrapper { get; set; }

        [XmlElement("ConditionActions")]
        public ConditionActionsWrapper ConditionActionsWrapper { get; set; }

        [XmlElement("Conditions")]
        public ConditionsWrapper ConditionsWrapper { get; set; }

        [XmlElement("ControllerParameters")]
        public ControllerParametersWrapper ControllerParametersWrapper { get; set; }

        [XmlElement("Controllers")]
        public ControllersWrapper ControllersWrapper { get; set; }

        [XmlElement("Counters")]
        public CountersWrapper CountersWrapper { get; set; }

        [XmlElement("CounterOnChangeConditions")]
        public CounterOnChangeConditionWrapper CounterOnChangeConditionWrapper { get; set; }

        [XmlElement("Countries")]
        public CountriesWrapper CountriesWrapper { get; set; }

        [XmlElement("Departments")]
        public DepartmentsWrapper DepartmentsWrapper { get; set; }

        /// <summary>
        /// With no name given, XmlArray uses the property name DeviceStatusViews for the container
        /// element. By default, each entry is written as a child element named after its item type,
        /// here DeviceStatusView.
        /// </summary>
        [XmlArray]
        public List<DeviceStatusView> DeviceStatusViews { get; set; }

        [XmlArray]
        public List<DeviceStatusViewData> DeviceStatusViewDatas { get; set; }

        /// <summary>
        /// The constructor leaves this list null, so after reading a document that lacks a
        /// DriveRouteSets element it is still null, and code iterating it must check first. While
        /// null, it is also omitted from the output.
        /// </summary>
        [XmlArray]
        public List<DriveRouteSet> DriveRouteSets { get; set; }

        /// <summary>
        /// Same as DriveRouteSets: null until the document or a caller supplies a list.
        /// </summary>
        [XmlArray]
        public List<DriveRouteData> DriveRouteDatas { get; set; }

        [XmlElement("EBolReasonStatistics")]
        public EBolReasonStatisticWrapper EBolReasonStatisticWrapper { get; set; }

        [XmlElement("EVemTraces")]
        public EVemTraceWrapper EVemTraceWrapper { get; set; }

        [XmlElement("EventTypes")]
        public EventTypesWrapper EventTypesWrapper { get; set; }

        [XmlElement("FingerTemplateActivities")]
        public FingerTemplateActivitiesWrapper FingerTemplateActivitiesWrapper { get; set; }

        /// <summary>
        /// The element name is spelled FingerTempleteLocations. Since matching is literal, an input
        /// element named FingerTemplateLocations would be ignored, and this property would keep the
        /// empty instance set in the constructor.
        /// </summary>
        [XmlElement("FingerTempleteLocations")]
        public FingerTemplateLocationsWrapper FingerTemplateLocationsWrapper { get; set; }

        [XmlElement("FingerTemplates")]
        public FingerTemplatesWrapper FingerTemplatesWrapper { get; set; }

        [XmlElement("FuncGroupItems")]
        public FuncGroupItemsWrapper FuncGroupItemsWrapper { get; set; }

        [XmlElement("FuncGroups")]
        public FuncGroupsWrapper FuncGroupsWrapper { get; set; }

        [XmlElement("HardwareEvents")]
        public HardwareEventsWrapper HardwareEventsWrapper { get; set; }

        [XmlElement("Holidays")]
        public HolidaysWrapper HolidaysWrapper { get; set; }

        [XmlElement("HotelReservations")]
        public HotelReservationsWrapper HotelReservationsWrapper { get; set; }

        [XmlElement("HotelReservationGuests")]
        public HotelReservationGuestsWrapper HotelReservationGuestsWrapper { get; set; }

        [XmlElement("HotelReservationGuestCards")]
        public HotelReservationGuestCardsWrapper HotelReservationGuestCardsWrapper { get; set; }

        [XmlElement("HotelReservationGuestServices")]
        public HotelReservationGuestServiceWrapper HotelReservationGuestServiceWrapper { get; set; }

        [XmlElement("HotelReservationRooms")]
        public HotelReservationRoomWrapper HotelReservationRoomWrapper { get; set; }

        [XmlElement("HotelRooms")]
        public HotelRoomWrapper HotelRoomWrapper { get; set; }

        [XmlElement("HotelRoomAdditionalPlaces")]
        public HotelRoomAdditionalPlaceWrapper HotelRoomAdditionalPlaceWrapper { get; set; }

        [XmlElement("HotelRoomAccessGroups")]
        public HotelRoomAccessGroupsWrapper HotelRoomAccessGroupsWrapper { get; set; }

        /// <summary>
        /// Like the other XmlArray sections, these lists hold domain items directly, with no
        /// wrapper type between the container element and the entries.
        /// </summary>
        [XmlArray]
        public List<KeypadButton> KeypadButtons { get; set; }

        [XmlArray]
        public List<KeypadButtonText> KeypadButtonTexts { get; set; }

        /// <summary>
        /// The LcdLinesContent and LcdLinesContentData element names are singular, unlike most
        /// section names here, and differ from their properties only by the missing Wrapper suffix.
        /// </summary>
        [XmlElement("LcdLinesContent")]
        public LcdLinesContentWrapper LcdLinesContentWrapper { get; set; }

        [XmlElement("LcdLinesContentData")]
        public LcdLinesContentDataWrapper LcdLinesContentDataWrapper { get; set; }

        [XmlElement("LeaveAnnounces")]
        public LeaveAnnouncesWrapper LeaveAnnouncesWrapper { get; set; }

        [XmlElement("LunchMenuTypes")]
        public LunchMenuTypesWrapper LunchMenuTypesWrapper { get; set; }

        [XmlElement("LunchSchedules")]
        public LunchSchedulesWrapper LunchSchedulesWrapper { get; set; }

        /// <summary>
        /// The element is the plural LunchPlaceDatas while the property and type are singular.
        /// Input is bound only through the element name.
        /// </summary>
        [XmlElement("LunchPlaceDatas")]
        public LunchPlaceDataWrapper LunchPlaceDataWrapper { get; set; }

        [XmlElement("LunchMenuGroups")]
        public LunchMenuGroupsWrapper LunchMenuGroupsWrapper { get; set; }

        [XmlElement("LunchUserDefaultMeals")]
        public LunchUserDefaultMealsWrapper LunchUserDefaultMealsWrapper { get; set; }

        [XmlElement("LunchMenus")]
        public LunchMenusWrapper LunchMenusWrapper { get; set; }

        [XmlElement("LunchUserSelectedMeals")]
        public LunchUserSelectedMealsWrapper LunchUserSelectedMealsWrapper { get; set; }

        [XmlElement("MacroControllers")]
        public MacroControllersWrapper MacroControllersWrapper { get; set; }

        [XmlElement("Macros")]
        public MacrosWrapper MacrosWrapper { get; set; }

        [XmlElement("Macro2s")]
        public Macro2sWrapper Macro2sWrapper { get; set; }

        [XmlElement("MonthlyStatisticSums")]
        public MonthlyStatisticSumWrapper MonthlyStatisticSumWrapper { get; set; }

        [XmlElement("Notifications")]
        public NotificationWrapper NotificationWrapper { get; set; }

        /// <summary>
        /// OfflineCommands follows the same unnamed XmlArray pattern, so its container element is
        /// OfflineCommands.
        /// </summary>
        [XmlArray]
        public List<OfflineCommand> OfflineCommands { get; set; }

        [XmlElement("Permits")]
        public PermitsWrapper PermitsWrapper { get; set; }

        [XmlElement("Places")]
        public PlacesWrapper PlacesWrapper { get; set; }

        [XmlElement("PlaceCounters")]
        public PlaceCountersWrapper PlaceCountersWrapper { get; set; }

        [XmlElement("PlaceReservations")]
        public PlaceReservationWrapper PlaceReservationWrapper { get; set; }

        [XmlElement("PresenceAnnounces")]
        public PresenceAnnounceWrapper PresenceAnnounceWrapper { get; set; }

        [XmlElement("ReaderParameters")]
        public ReaderParametersWrapper ReaderParametersWrapper { get; set; }

        [XmlElement("Readers")]
        public ReadersWrapper ReadersWrapper { get; set; }

        [XmlElement("RecalcSchedules")]
        public RecalcSchedulesWrapper RecalcSchedulesWrapper { get; set; }

        [XmlElement("Regions")]
        public RegionsWrapper RegionsWrapper { get; set; }

        [XmlElement("RegionHolidays")]
        public RegionHolidaysWrapper RegionHolidaysWrapper { get; set; }

        [XmlElement("SaldoTransferRequests")]
        public SaldoTransferRequestWrapper SaldoTransferRequestWrapper { get; set; }

        [XmlElement("SQLReports")]
        public SQLReportsWrapper SQLReportsWrapper { get; set; }

        [XmlElement("ScrKeypadButtonActions")]
        public ScrKeypadButtonActionsWrapper ScrKeypadButtonActionsWrapper { get; set; }

        [XmlElement("ScrKeypadButtons")]
        public ScrKeypadButtonsWrapper ScrKeypadButtonsWrapper { get; set; }

        /// <summary>
        /// This element keeps the Wrapper suffix in its name, ScrKeypadsWrapper, while its
        /// neighbours ScrKeypadButtons and ScrKeypadButtonActions do not. Documents must use it
        /// exactly as spelled.
        /// </summary>
        [XmlElement("ScrKeypadsWrapper")]
        public ScrKeypadsWrapper ScrKeypadsWrapper { get; set; }

        [XmlElement("SensorDatas")]
        public SensorDatasWrapper SensorDatasWrapper { get; set; }

        [XmlElement("SensorViews")]
        public SensorViewsWrapper SensorViewsWrapper { get; set; }

        [XmlElement("Settings")]
        public SettingsWrapper SettingsWrapper { get; set; }

        [XmlElement("ShiftScheduleUsers")]
        public ShiftScheduleUsersWrapper ShiftScheduleUsersWrapper { get; set; }

        [XmlElement("ShiftSchedules")]
        public ShiftSchedulesWrapper ShiftSchedulesWrapper { get; set; }

        [XmlElement("Shifts")]
        public ShiftsWrapper ShiftsWrapper { get; set; }

        [XmlElement("Subunits")]
        public SubunitsWrapper SubunitsWrapper { get; set; }

        [XmlElement("SystemTraces")]
        public SystemTraceWrapper SystemTraceWrapper { get; set; }

        /// <summary>
        /// This wrapper is not assigned in the constructor, so it is null unless the input contains
        /// TADailySumPeriods, and nothing is written for it while null.
        /// </summary>
        [XmlElement("TADailySumPeriods")]
        public TADailySumPeriodsWrapper TADailySumPeriodsWrapper { get; set; }

        /// <summary>
        /// The constructor fills TADailySums but not the TADailySumPeriods section just above. Of
        /// the two, only this one is certain to be non-null after reading.
        /// </summary>
        [XmlElement("TADailySums")]
        public TADailySumsWrapper TADailySumsWrapper { get; set; }

        [XmlElement("TADailySumSettings")]
        public TADailySumSettingsWrapper TADailySumSettingsWrapper { get; set; }

        /// <summary>
        /// Also left null by the constructor. When present, its container element is TaCorrections.
        /// </summary>
        [XmlArray]
        public List<TaCorrection> TaCorrections { get; set; }

        [XmlElement("TAIntervals")]
        public TAIntervalsWrapper TAIntervalsWrapper { get; set; }

        [XmlElement("TARuleParameters")]
        public TARuleParametersWrapper TARuleParametersWrapper { get; set; }

        [XmlElement("TARules")]
        public TARulesWrapper TARulesWrapper { get; set; }

        [XmlElement("TaTraces")]
        public TaTraceWrapper TaTraceWrapper { get; set; }

        [XmlElement("TaTraceDetails")]
        public TaTraceDetailWrapper TaTraceDetailWrapper { get; set; }

        [XmlElement("TAUserStatuses")]
        public TAUserStatusesWrapper TAUserStatusesWrapper { get; set; }

        /// <summary>
        /// Null by default like TADailySumPeriodsWrapper. A TimeZones element in the input is
        /// needed to populate it.
        /// </summary>
        [XmlElement("TimeZones")]
        public TimeZonesWrapper TimeZonesWrapper { get; set; }

        [XmlElement("TraceMessages")]
        public TraceMessagesWrapper TraceMessagesWrapper { get; set; }

        /// <summary>
        /// UserAccessGroup and UserAccess are singular element names, so UserAccessesWrapper is
        /// bound through UserAccess, not UserAccesses.
        /// </summary>
        [XmlElement("UserAccessGroup")]
        public UserAccessGroupWrapper UserAccessGroupWrapper { get; set; }

        [XmlElement("UserAccess")]
        public UserAccessesWrapper UserAccessesWrapper { get; set; }

        [XmlElement("UserCards")]
        public UserCardsWrapper UserCardsWrapper { get; set; }

        [XmlElement("UserDetails")]
        public UserDetailsWrapper UserDetailsWrapper { get; set; }

        [XmlElement("UserDocuments")]
        public UserDocumentsWrapper UserDocumentsWrapper { get; set; }

        [XmlElement("UserListMembers")]
        public UserListMembersWrapper UserListMembersWrapper { get; set; }

        [XmlElement("UserLists")]
        public UserListsWrapper UserListsWrapper { get; set; }

        [XmlElement("UserRights")]
        public UserRightsWrapper UserRightsWrapper { get; set; }

        [XmlElement("UserSaldos")]
        public UserSaldosWrapper UserSaldosWrapper { get; set; }

        [XmlElement("Users")]
        public UsersWrapper UsersWrapper { get; set; }

        [XmlElement("ViewObjects")]
        public ViewObjectsWrapper ViewObjectsWrapper { get; set; }

        [XmlElement("Views")]
        public ViewsWrapper ViewsWrapper { get; set; }

        [XmlElement("Visitors")]
        public VisitorsWrapper VisitorsWrapper { get; set; }

        [XmlElement("WorkObligationCalendarDatas")]
        public WorkObligationCalendarDatasWrapper WorkObligationCalendarDatasWrapper { get; set; }

        [XmlElement("WorkObligationCalendars")]
        public WorkObligationCalendarsWrapper WorkObligationCalendarsWrapper { get; set; }

        [XmlElement("WorkObligationHistories")]
        public WorkObligationHistoriesWrapper WorkObligationHistoriesWrapper { get; set; }

        [XmlElement("WorkPlans")]
        public WorkPlanWrapper WorkPlanWrapper { get; set; }

        [XmlElement("WorkPlanData")]
        public WorkPlanDataWrapper WorkPlanDataWrapper { get; set; }

        [XmlElement("WorkPlanTemplates")]
        public WorkPlanTemplateWrapper WorkPlanTemplateWrapper { get; set; }

        /// <summary>
        /// WorkSchedules is the last property the constructor leaves null. Code reading a
        /// deserialized object must treat a missing WorkSchedules element as null, not as an empty
        /// list.
        /// </summary>
        [XmlArray]
        public List<WorkSchedule> WorkSchedules { get; set; }

        [XmlElement("Worktimes")]
        public WorktimesWrapper WorktimesWrapper { get; set; }

        [XmlElement("WorktimeUserNotes")]
        public WorktimeUserNoteWrapper WorktimeUserNoteWrapper { get; set; }

        [XmlElement("Intervals")]
        public IntervalsWrapper IntervalsWrapper { get; set; }

        [XmlElement("Timetables")]
        public TimetablesWrapper TimetablesWrapper { get; set; }

        [XmlElement("TimetableIntervals")]
        public TimetableIntervalsWrapper TimetableIntervalsWrapper { get; set; }

        [XmlElement("TimetableTADailySumSettings")]
        public TimetableTADailySumSettingsWrapper TimetableTADailySumSettingsWrapper { get; set; }

        /// <summary>
        /// The property name is singular while the type is CustomReportsWrapper and the element is
        /// CustomReports. Only the element name matters to the XML.
        /// </summary>
        [XmlElement("CustomReports")]
        public CustomReportsWrapper CustomReportWrapper { get; set; }

        /// <summary>
        /// The element names for the two statistics sections are lower case, statisticsgroups and
        /// statistics. With case-sensitive matching, an input element named StatisticsGroups would
        /// not fill statiGroupsWrapper, which would keep its empty constructor instance.
        /// </summary>
        [XmlElement("statisticsgroups")]
        public StatisticsGroupsWrapper statiGroupsWrapper { get; set; }

        [XmlElement("statistics")]
        public StatisticsWrapper statisticsWrapper { get; set; }

        [XmlElement("StatisticConfirmationData")]
        public StatisticConfirmationDataWrapper StatisticConfirmationDataWrapper { get; set; }

        /// <summary>
        /// XmlElement without a name uses the property name, so this section's element is
        /// SmartDeviceControlsWrapper, plural unlike its type. Renaming the property would change
        /// the element name both written and expected on input.
        /// </summary>
        [XmlElement]
        public SmartDeviceControlWrapper SmartDeviceControlsWrapper { get; set; }

        /// <summary>
        /// Likewise bound by property name, as SmartDeviceMacro2IdsWrapper.
        /// </summary>
        [XmlElement]
        public SmartDeviceMacro2IdWrapper SmartDeviceMacro2IdsWrapper { get; set; }

        /// <summary>
        /// The element is SmartControlTimetableWrapper, again taken from the property name.
        /// </summary>
        [XmlElement] 
        public SmartControlTimetableWrapper SmartControlTimetableWrapper { get; set; }

        /// <summary>
        /// The element is SmartControlIoPlacesWrapper, taken from the property name as well.
        /// </summary>
        [XmlElement]
        public SmartControlIoPlacesWrapper SmartControlIoPlacesWrapper { get; set; }

        /// <summary>
        /// The remaining Smart sections name their elements explicitly, so these properties can be
        /// renamed without touching the XML.
        /// </summary>
        [XmlElement("SmartRoutines")]
        public SmartRoutinesWrapper SmartRoutinesWrapper { get; set; }

        [XmlElement("SmartRoutineControls")]
        public SmartRoutineControlsWrapper SmartRoutineControlsWrapper { get; set; }

        /// <summary>
        /// Declared last, so when serialized this is the final child element under FentevoImport.
        /// </summary>
        [XmlElement("SmartVariables")]
        public SmartVariablesWrapper SmartVariablesWrapper { get; set; }
    }
}
