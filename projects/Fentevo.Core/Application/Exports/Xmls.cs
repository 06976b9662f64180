/*
 * Defines wrapper classes that give each domain entity list its own named XML root, so
 * XmlSerializer can write or read a whole list of one entity type as a single document. Each
 * wrapper holds one List property marked with XmlElement. That attribute makes the serializer
 * write every item as a direct child of the root under the given element name, with no container
 * element in between. Each constructor creates an empty list, so a new wrapper can be filled with
 * Add, and a root with no children reads back as an empty list rather than null. The wrappers
 * share no state; their root and element names are the format of the XML.
 */
using Fentevo.Domain;
using Fentevo.Domain.Lunch;
using Fentevo.Domain.Shared;
using Fentevo.Domain.TA;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{

    /// <summary>
    /// XmlRoot sets the top element only when the wrapper itself is the object being serialized.
    /// When reading, the top element must be exactly "Intervals", case included, or XmlSerializer
    /// throws InvalidOperationException.
    /// </summary>
    [XmlRoot("Intervals")]
    public class IntervalsWrapper
    {
        /// <summary>
        /// XmlElement on a List flattens it, so two intervals come out as
        /// &lt;Intervals&gt;&lt;interval&gt;…&lt;/interval&gt;&lt;interval&gt;…&lt;/interval&gt;&lt;/Intervals&gt;.
        /// Children with any other name, such as "Interval", are skipped as unknown rather than
        /// failing, so a case mismatch quietly yields an empty list.
        /// </summary>
        [XmlElement("interval")] 
        public List<Interval> listIntervals { get; set; }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to build the wrapper while
        /// reading. Every wrapper below follows this pattern for the same reason.
        /// </summary>
        public IntervalsWrapper()
        {
            // Because the list starts out empty instead of null, callers can Add to it at once. An
            // untouched wrapper serializes to the root element with no item children.
            listIntervals = new List<Interval>();
        }
    }

    /// <summary>
    /// Same pattern: the root is "Timetables", and each Timetable is written as a lowercase
    /// "timetable" child.
    /// </summary>
    [XmlRoot("Timetables")]
    public class TimetablesWrapper
    {
        [XmlElement("timetable")]
        public List<Timetable> listTimetables { get; set; }

        public TimetablesWrapper()
        {
            listTimetables = new List<Timetable>();
        }
    }

    [XmlRoot("TimetableIntervals")]
    public class TimetableIntervalsWrapper
    {
        /// <summary>
        /// Item names in this file mix lowercase ("timetableinterval") and PascalCase
        /// ("TimetableTADailySumSetting"). Copy each one exactly when producing files by hand.
        /// </summary>
        [XmlElement("timetableinterval")]
        public List<TimetableInterval> listTimetableIntervals { get; set; }

        public TimetableIntervalsWrapper()
        {
            listTimetableIntervals = new List<TimetableInterval>();
        }
    }

    [XmlRoot("SmartRoutines")]
    public class SmartRoutinesWrapper
    {
        /// <summary>
        /// Each SmartRoutine becomes a "smartroutine" child of "SmartRoutines". The property name
        /// never appears in the XML because XmlElement supplies the element name.
        /// </summary>
        [XmlElement("smartroutine")]
        public List<SmartRoutine> listSmartRoutines { get; set; }

        public SmartRoutinesWrapper()
        {
            listSmartRoutines = new List<SmartRoutine>();
        }
    }

    [XmlRoot("SmartRoutineControls")]
    public class SmartRoutineControlsWrapper
    {
        /// <summary>
        /// The root and item names differ only by the plural "s" and case, which keeps the two
        /// levels distinguishable to a human reader.
        /// </summary>
        [XmlElement("smartroutinecontrol")]
        public List<SmartRoutineControl> listSmartRoutineControls { get; set; }

        public SmartRoutineControlsWrapper()
        {
            listSmartRoutineControls = new List<SmartRoutineControl>();
        }
    }

    [XmlRoot("SmartVariables")]
    public class SmartVariablesWrapper
    {
        /// <summary>
        /// This property is capitalised while its neighbours are not. It can be renamed without
        /// changing the XML format, since the element name "smartvariable" is given explicitly.
        /// </summary>
        [XmlElement("smartvariable")]
        public List<SmartVariable> ListSmartVariables { get; set; }

        public SmartVariablesWrapper()
        {
            ListSmartVariables = new List<SmartVariable>();
        }
    }

    [XmlRoot("TimetableTADailySumSettings")]
    public class TimetableTADailySumSettingsWrapper
    {
        /// <summary>
        /// The item name here is PascalCase and matches the root minus its trailing "s".
        /// </summary>
        [XmlElement("TimetableTADailySumSetting")]
        public List<TimetableTADailySumSetting> listTimetableTADailySumSettings { get; set; }

        public TimetableTADailySumSettingsWrapper()
        {
            listTimetableTADailySumSettings = new List<TimetableTADailySumSetting>();
        }
    }

    [XmlRoot("CustomReports")]
    public class CustomReportsWrapper
    {
        /// <summary>
        /// Each CustomReport is written as a "customreport" element directly under "CustomReports".
        /// </summary>
        [XmlElement("customreport")]
        public List<CustomReport> listCustomReports { get; set; }

        public CustomReportsWrapper()
        {
            listCustomReports = new List<CustomReport>();
        }
    }

    /// <summary>
    /// This root is all lowercase, "statisticsgroups", while its items are PascalCase
    /// "StatisticsGroup". XML names are case-sensitive, so a file whose root is "StatisticsGroups"
    /// is rejected on read.
    /// </summary>
    [XmlRoot("statisticsgroups")]
    public class StatisticsGroupsWrapper
    {
        [XmlElement("StatisticsGroup")]
        public List<StatisticsGroup> listStatGroups { get; set; }

        public StatisticsGroupsWrapper()
        {
            listStatGroups = new List<StatisticsGroup>();
        }
    }

    [XmlRoot("statistics")]
    public class StatisticsWrapper
    {
        /// <summary>
        /// Statistic items are written as "statistic" under the lowercase root "statistics".
        /// </summary>
        [XmlElement("statistic")]
        public List<Statistic> listStatistics { get; set; }

        public StatisticsWrapper()
        {
            listStatistics = new List<Statistic>();
        }
    }

    [XmlRoot("StatisticConfirmationData")]
    public class StatisticConfirmationDataWrapper
    {
        /// <summary>
        /// The root and each item share the name "StatisticConfirmationData". The serializer tells
        /// them apart by depth: the outer element maps to the wrapper, and every element nested one
        /// level down maps to a list item.
        /// </summary>
        [XmlElement("StatisticConfirmationData")]
        public List<StatisticConfirmationData> listStatisticConfirmationData { get; set; }

        public StatisticConfirmationDataWrapper()
        {
            listStatisticConfirmationData = new List<StatisticConfirmationData>();
        }
    }

    [XmlRoot("Accesses")]
    public class AccessWrapper
    {
        /// <summary>
        /// The Access items are written as "access" elements under the "Accesses" root.
        /// </summary>
        [XmlElement("access")]
        public List<Access> listAcceses { get; set; }

        public AccessWrapper()
        {
            listAcceses = new List<Access>();
        }
    }

    [XmlRoot("AccessCollections")]
    public class AccessCollectionsWrapper
    {
        /// <summary>
        /// Items of type AccessesCollection appear in the XML as "accessgroup" elements. Only the
        /// element name reaches the file, so readers must look for "accessgroup", not the type
        /// name.
        /// </summary>
        [XmlElement("accessgroup")]
        public List<AccessesCollection> listAccessCollections { get; set; }

        public AccessCollectionsWrapper()
        {
            listAccessCollections = new List<AccessesCollection>();
        }
    }

    [XmlRoot("AccessRevisions")]
    public class AccessRevisionsWrapper
    {
        /// <summary>
        /// Each AccessRevision is one "accessrevision" child of "AccessRevisions".
        /// </summary>
        [XmlElement("accessrevision")]
        public List<AccessRevision> listAccessRevisions { get; set; }

        public AccessRevisionsWrapper()
        {
            listAccessRevisions = new List<AccessRevision>();
        }
    }

    [XmlRoot("ActivatedMobileCards")]
    public class ActivatedMobileCardWrapper
    {
        /// <summary>
        /// The root is plural "ActivatedMobileCards" while the class name is singular. Only the
        /// XmlRoot string matters for the file.
        /// </summary>
        [XmlElement("activatedmobilecard")]
        public List<ActivatedMobileCard> listActivatedMobileCard { get; set; }

        public ActivatedMobileCardWrapper()
        {
            listActivatedMobileCard = new List<ActivatedMobileCard>();
        }
    }

    [XmlRoot("ActiveVisitors")]
    public class ActiveVisitorWrapper
    {
        [XmlElement("activevisitor")]
        public List<ActiveVisitor> listActiveVisitor { get; set; }

        public ActiveVisitorWrapper()
        {
            listActiveVisitor = new List<ActiveVisitor>();
        }
    }

    [XmlRoot("ActiveVisitorsAdditionalCards")]
    public class ActiveVisitorsAdditionalCardsWrapper
    {
        /// <summary>
        /// As with StatisticConfirmationData, the root and its items share one name,
        /// "ActiveVisitorsAdditionalCards", and are told apart only by nesting level.
        /// </summary>
        [XmlElement("ActiveVisitorsAdditionalCards")]
        public List<ActiveVisitorsAdditionalCards> listActiveVisitorsAdditionalCards { get; set; }

        public ActiveVisitorsAdditionalCardsWrapper()
        {
            listActiveVisitorsAdditionalCards = new List<ActiveVisitorsAdditionalCards>();
        }
    }

    /// <summary>
    /// XmlRoot with no name falls back to the class name, so the root element of this document is
    /// "ActiveVisitorServiceWrapper". Renaming the class therefore changes the root that readers
    /// expect.
    /// </summary>
    [XmlRoot()]
    public class ActiveVisitorServiceWrapper
    {
        /// <summary>
        /// Each ActiveVisitorService is written as an "ActiveVisitorService" child of the
        /// class-named root.
        /// </summary>
        [XmlElement("ActiveVisitorService")]
        public List<ActiveVisitorService> listActiveVisitorService { get; set; }

        public ActiveVisitorServiceWrapper()
        {
            listActiveVisitorService = new List<ActiveVisitorService>();
        }
    }

    [XmlRoot("AdminRights")]
    public class AdminRightsWrapper
    {
        /// <summary>
        /// AdminRight items are written under the short name "right".
        /// </summary>
        [XmlElement("right")]
        public List<AdminRight> listAdminRights { get; set; }

        public AdminRightsWrapper()
        {
            listAdminRights = new List<AdminRight>();
        }
    }

    [XmlRoot("Administrators")]
    public class AdministratorsWrapper
    {
        /// <summary>
        /// Each Administrator is written as an "admin" element under "Administrators".
        /// </summary>
        [XmlElement("admin")]
        public List<Administrator> listAdministrators { get; set; }

        public AdministratorsWrapper()
        {
            listAdministrators = new List<Administrator>();
        }
    }

    [XmlRoot("AutomaticReports")]
    public class AutomaticReportsWrapper
    {
        /// <summary>
        /// AutomaticReport items are written as "automaticreport" under "AutomaticReports".
        /// </summary>
        [XmlElement("automaticreport")]
        public List<AutomaticReport> listAutomaticReport { get; set; }

        public AutomaticReportsWrapper()
        {
            listAutomaticReport = new List<AutomaticReport>();
        }
    }

    /// <summary>
    /// The root element is the literal string "AutomaticStatisticWrapper", not the class name
    /// AutomaticStatisticsWrapper. Files read with this wrapper must start with exactly that
    /// string.
    /// </summary>
    [XmlRoot("AutomaticStatisticWrapper")]
    public class AutomaticStatisticsWrapper
    {
        [XmlElement("AutomaticStatistic")]
        public List<AutomaticStatistic> listAutomaticStatistic { get; set; }

        public AutomaticStatisticsWrapper()
        {
            listAutomaticStatistic = new List<AutomaticStatistic>();
        }
    }

    [XmlRoot("Commands")]
    public class CommandsWrapper
    {
        /// <summary>
        /// Each Command becomes a "Command" child of "Commands", matching in case.
        /// </summary>
        [XmlElement("Command")]
        public List<Command> listCommands { get; set; }

        public CommandsWrapper()
        {
            listCommands = new List<Command>();
        }
    }

    [XmlRoot("CommunicationParameters")]
    public class CommunicationParametersWrapper
    {
        /// <summary>
        /// The item name "param" is also used by ControllerParametersWrapper. Only the root tells
        /// the two documents apart, so a "CommunicationParameters" file cannot be read with the
        /// controller wrapper, because its root would not match.
        /// </summary>
        [XmlElement("param")]
        public List<CommunicationParameter> listCommunicationParameters { get; set; }

        public CommunicationParametersWrapper()
        {
            listCommunicationParameters = new List<CommunicationParameter>();
        }
    }

    [XmlRoot("Communications")]
    public class CommunicationsWrapper
    {
        /// <summary>
        /// The type is written as Domain.Communication, so it resolves to the Communication type
        /// under the Fentevo.Domain namespace. Items appear as generic "item" elements.
        /// </summary>
        [XmlElement("item")]
        public List<Domain.Communication> listCommunications { get; set; }

        /// <summary>
        /// The list is built with the same namespace-qualified Domain.Communication type as the
        /// property, since the constructor must assign a list of exactly the declared element type.
        /// </summary>
        public CommunicationsWrapper()
        {
            listCommunications = new List<Domain.Communication>();
        }
    }

    [XmlRoot("Companies")]
    public class CompaniesWrapper
    {
        /// <summary>
        /// Each Company is written as "Company" under "Companies".
        /// </summary>
        [XmlElement("Company")]
        public List<Company> listCompanies { get; set; }

        public CompaniesWrapper()
        {
            listCompanies = new List<Company>();
        }
    }

    [XmlRoot("ConditionActions")]
    public class ConditionActionsWrapper
    {
        /// <summary>
        /// ConditionAction items use a PascalCase element name, while the Condition items in the
        /// next wrapper use lowercase "condition".
        /// </summary>
        [XmlElement("ConditionAction")]
        public List<ConditionAction> listConditionActions { get; set; }

        public ConditionActionsWrapper()
        {
            listConditionActions = new List<ConditionAction>();
        }
    }

    [XmlRoot("Conditions")]
    public class ConditionsWrapper
    {
        [XmlElement("condition")]
        public List<Condition> listConditions { get; set; }

        public ConditionsWrapper()
        {
            listConditions = new List<Condition>();
        }
    }

    [XmlRoot("ControllerParameters")]
    public class ControllerParametersWrapper
    {
        /// <summary>
        /// This "param" maps to ControllerParameter, whereas the identical name under
        /// "CommunicationParameters" maps to CommunicationParameter. The item type is chosen by
        /// which wrapper reads the file.
        /// </summary>
        [XmlElement("param")]
        public List<ControllerParameter> listControllerParameters { get; set; }

        public ControllerParametersWrapper()
        {
            listControllerParameters = new List<ControllerParameter>();
        }
    }

    [XmlRoot("Controllers")]
    public class ControllersWrapper
    {
        /// <summary>
        /// Each Controller is written as a "controller" element.
        /// </summary>
        [XmlElement("controller")]
        public List<Controller> listControllers { get; set; }

        public ControllersWrapper()
        {
            listControllers = new List<Controller>();
        }
    }

    [XmlRoot("Counters")]
    public class CountersWrapper
    {
        /// <summary>
        /// Counter items are written as "counter" under "Counters".
        /// </summary>
        [XmlElement("counter")]
        public List<Counter> listCounters { get; set; }

        public CountersWrapper()
        {
            listCounters = new List<Counter>();
        }
    }

    [XmlRoot("CounterOnChangeConditions")]
    public class CounterOnChangeConditionWrapper
    {
        /// <summary>
        /// CounterOnChangeCondition items keep their PascalCase type name as the element name.
        /// </summary>
        [XmlElement("CounterOnChangeCondition")]
        public List<CounterOnChangeCondition> listCounterOnChangeConditions { get; set; }

        public CounterOnChangeConditionWrapper()
        {
            listCounterOnChangeConditions = new List<CounterOnChangeCondition>();
        }
    }

    [XmlRoot("Countries")]
    public class CountriesWrapper
    {
        /// <summary>
        /// Each Country is one "country" element under "Countries".
        /// </summary>
        [XmlElement("country")]
        public List<Country> listCountries { get; set; }

        public CountriesWrapper()
        {
            listCountries = new List<Country>();
        }
    }

    [XmlRoot("Departments")]
    public class DepartmentsWrapper
    {
        /// <summary>
        /// Department items are written as "department".
        /// </summary>
        [XmlElement("department")]
        public List<Department> listDepartments { get; set; }

        public DepartmentsWrapper()
        {
            listDepartments = new List<Department>();
        }
    }

    [XmlRoot("EBolReasonStatistics")]
    public class EBolReasonStatisticWrapper
    {
        /// <summary>
        /// The root is the plural "EBolReasonStatistics" and each item is "EBolReasonStatistic".
        /// </summary>
        [XmlElement("EBolReasonStatistic")]
        public List<EBolReasonStatistic> listEBolReasonStatistic { get; set; }

        public EBolReasonStatisticWrapper()
        {
            listEBolReasonStatistic = new List<EBolReasonStatistic>();
        }
    }

    [XmlRoot("EVemTraces")]
    public class EVemTraceWrapper
    {
        /// <summary>
        /// EVemTrace items follow the same plural-root, singular-item naming.
        /// </summary>
        [XmlElement("EVemTrace")]
        public List<EVemTrace> listEVemTrace { get; set; }

        public EVemTraceWrapper()
        {
            listEVemTrace = new List<EVemTrace>();
        }
    }

    [XmlRoot("EventTypes")]
    public class EventTypesWrapper
    {
        /// <summary>
        /// Each EventType is written as "eventtype", all lowercase.
        /// </summary>
        [XmlElement("eventtype")]
        public List<EventType> listEventTypes { get; set; }

        public EventTypesWrapper()
        {
            listEventTypes = new List<EventType>();
        }
    }

    [XmlRoot("FingerTemplateActivities")]
    public class FingerTemplateActivitiesWrapper
    {
        /// <summary>
        /// FingerTemplateActivity items are written as "fingertemplateactivity".
        /// </summary>
        [XmlElement("fingertemplateactivity")]
        public List<FingerTemplateActivity> listFingerTemplateActivities { get; set; }

        public FingerTemplateActivitiesWrapper()
        {
            listFingerTemplateActivities = new List<FingerTemplateActivity>();
        }
    }

    /// <summary>
    /// The root string "FingerTempleteLocations" must be matched character for character when
    /// reading. It is not derived from the class or item names.
    /// </summary>
    [XmlRoot("FingerTempleteLocations")]
    public class FingerTemplateLocationsWrapper
    {
        [XmlElement("fingertemplatelocation")]
        public List<FingerTemplateLocation> listFingerTemplateLocation { get; set; }

        public FingerTemplateLocationsWrapper()
        {
            listFingerTemplateLocation = new List<FingerTemplateLocation>();
        }
    }

    [XmlRoot("FingerTemplates")]
    public class FingerTemplatesWrapper
    {
        /// <summary>
        /// FingerTemplate items are written as "fingertemplate" under "FingerTemplates".
        /// </summary>
        [XmlElement("fingertemplate")]
        public List<FingerTemplate> listFingerTemplates { get; set; }

        public FingerTemplatesWrapper()
        {
            listFingerTemplates = new List<FingerTemplate>();
        }
    }

    [XmlRoot("FuncGroupItems")]
    public class FuncGroupItemsWrapper
    {
        /// <summary>
        /// FuncGroupItem items are written as "funcgroupitem".
        /// </summary>
        [XmlElement("funcgroupitem")]
        public List<FuncGroupItem> listFuncGroupItems { get; set; }

        public FuncGroupItemsWrapper()
        {
            listFuncGroupItems = new List<FuncGroupItem>();
        }
    }

    [XmlRoot("FuncGroups")]
    public class FuncGroupsWrapper
    {
        [XmlElement("funcgroup")]
        public List<FuncGroup> listFuncGroup { get; set; }

        public FuncGroupsWrapper()
        {
            listFuncGroup = new List<FuncGroup>();
        }
    }

    [XmlRoot("HardwareEvents")]
    public class HardwareEventsWrapper
    {
        /// <summary>
        /// HardwareEvent items use the generic element name "event", so the "HardwareEvents" root
        /// is what identifies their type.
        /// </summary>
        [XmlElement("event")]
        public List<HardwareEvent> listHardwareEvents { get; set; }

        public HardwareEventsWrapper()
        {
            listHardwareEvents = new List<HardwareEvent>();
        }
    }

    [XmlRoot("Holidays")]
    public class HolidaysWrapper
    {
        /// <summary>
        /// Each Holiday is written as "holiday".
        /// </summary>
        [XmlElement("holiday")]
        public List<Holiday> listHolidays { get; set; }

        public HolidaysWrapper()
        {
            listHolidays = new List<Holiday>();
        }
    }

    [XmlRoot("HotelReservations")]
    public class HotelReservationsWrapper
    {
        /// <summary>
        /// HotelReservation items keep PascalCase element names, as do the other hotel wrappers
        /// below.
        /// </summary>
        [XmlElement("HotelReservation")]
        public List<HotelReservation> listHotelReservations { get; set; }

        public HotelReservationsWrapper()
        {
            listHotelReservations = new List<HotelReservation>();
        }
    }

    [XmlRoot("HotelReservationGuests")]
    public class HotelReservationGuestsWrapper
    {
        [XmlElement("HotelReservationGuest")]
        public List<HotelReservationGuest> listHotelReservationGuests { get; set; }

        public HotelReservationGuestsWrapper()
        {
            listHotelReservationGuests = new List<HotelReservationGuest>();
        }
    }

    [XmlRoot("HotelReservationGuestCards")]
    public class HotelReservationGuestCardsWrapper
    {
        /// <summary>
        /// The item type HotelReservationGuestCards has a plural name, but each
        /// "HotelReservationGuestCard" element still holds exactly one list entry.
        /// </summary>
        [XmlElement("HotelReservationGuestCard")]
        public List<HotelReservationGuestCards> listHotelReservationGuestCards { get; set; }

        public HotelReservationGuestCardsWrapper()
        {
            listHotelReservationGuestCards = new List<HotelReservationGuestCards>();
        }
    }

    [XmlRoot("HotelReservationGuestServices")]
    public class HotelReservationGuestServiceWrapper
    {
        /// <summary>
        /// Each HotelReservationGuestService is one "HotelReservationGuestService" child.
        /// </summary>
        [XmlElement("HotelReservationGuestService")]
        public List<HotelReservationGuestService> listHotelReservationGuestService { get; set; }

        public HotelReservationGuestServiceWrapper()
        {
            listHotelReservationGuestService = new List<HotelReservationGuestService>();
        }
    }

    [XmlRoot("HotelReservationRooms")]
    public class HotelReservationRoomWrapper
    {
        /// <summary>
        /// HotelReservationRoom items sit under the plural "HotelReservationRooms" root.
        /// </summary>
        [XmlElement("HotelReservationRoom")]
        public List<HotelReservationRoom> listHotelReservationRoom { get; set; }

        public HotelReservationRoomWrapper()
        {
            listHotelReservationRoom = new List<HotelReservationRoom>();
        }
    }

    [XmlRoot("HotelRooms")]
    public class HotelRoomWrapper
    {
        /// <summary>
        /// Each HotelRoom is written as "HotelRoom" under "HotelRooms".
        /// </summary>
        [XmlElement("HotelRoom")]
        public List<HotelRoom> listHotelRoom { get; set; }

        public HotelRoomWrapper()
        {
            listHotelRoom = new List<HotelRoom>();
        }
    }

    [XmlRoot("HotelRoomAdditionalPlaces")]
    public class HotelRoomAdditionalPlaceWrapper
    {
        /// <summary>
        /// HotelRoomAdditionalPlace items are written under their singular type name.
        /// </summary>
        [XmlElement("HotelRoomAdditionalPlace")]
        public List<HotelRoomAdditionalPlace> listHotelRoomAdditionalPlace { get; set; }

        public HotelRoomAdditionalPlaceWrapper()
        {
            listHotelRoomAdditionalPlace = new List<HotelRoomAdditionalPlace>();
        }
    }

    [XmlRoot("HotelRoomAccessGroups")]
    public class HotelRoomAccessGroupsWrapper
    {
        /// <summary>
        /// As with the guest cards, the plural type HotelRoomAccessGroups is written as singular
        /// "HotelRoomAccessGroup" elements, one per list entry.
        /// </summary>
        [XmlElement("HotelRoomAccessGroup")]
        public List<HotelRoomAccessGroups> listHotelRoomAccessGroups { get; set; }

        public HotelRoomAccessGroupsWrapper()
        {
            listHotelRoomAccessGroups = new List<HotelRoomAccessGroups>();
        }
    }

    [XmlRoot("LcdLinesContent")]
    public class LcdLinesContentWrapper
    {
        /// <summary>
        /// The root and the items share the name "LcdLinesContent", so only the nesting depth
        /// separates wrapper from item.
        /// </summary>
        [XmlElement("LcdLinesContent")]
        public List<LcdLinesContent> listLcdLinesContent { get; set; }

        public LcdLinesContentWrapper()
        {
            listLcdLinesContent = new List<LcdLinesContent>();
        }
    }

    [XmlRoot("LcdLinesContentData")]
    public class LcdLinesContentDataWrapper
    {
        /// <summary>
        /// The root and item names are identical here too, "LcdLinesContentData".
        /// </summary>
        [XmlElement("LcdLinesContentData")]
        public List<LcdLinesContentData> listLcdLinesContentData { get; set; }

        public LcdLinesContentDataWrapper()
        {
            listLcdLinesContentData = new List<LcdLinesContentData>();
        }
    }

    [XmlRoot("LeaveAnnounces")]
    public class LeaveAnnouncesWrapper
    {
        /// <summary>
        /// LeaveAnnounce items are written as "leaveannounce".
        /// </summary>
        [XmlElement("leaveannounce")]
        public List<LeaveAnnounce> listLeaveAnnounces { get; set; }

        public LeaveAnnouncesWrapper()
        {
            listLeaveAnnounces = new List<LeaveAnnounce>();
        }
    }

    [XmlRoot("LunchMenuTypes")]
    public class LunchMenuTypesWrapper
    {
        /// <summary>
        /// LunchMenuType and the other lunch item types are resolved through the
        /// Fentevo.Domain.Lunch using directive.
        /// </summary>
        [XmlElement("LunchMenuType")]
        public List<LunchMenuType> listLunchMenuTypes { get; set; }

        public LunchMenuTypesWrapper()
        {
            listLunchMenuTypes = new List<LunchMenuType>();
        }
    }

    [XmlRoot("LunchSchedules")]
    public class LunchSchedulesWrapper
    {
        [XmlElement("LunchSchedule")]
        public List<LunchSchedule> listLunchSchedules { get; set; }

        public LunchSchedulesWrapper()
        {
            listLunchSchedules = new List<LunchSchedule>();
        }
    }

    [XmlRoot("LunchPlaceDatas")]
    public class LunchPlaceDataWrapper
    {
        /// <summary>
        /// The root is "LunchPlaceDatas" and each LunchPlaceData is written as lowercase
        /// "lunchplacedata".
        /// </summary>
        [XmlElement("lunchplacedata")]
        public List<LunchPlaceData> listLunchPlaceData { get; set; }

        public LunchPlaceDataWrapper()
        {
            listLunchPlaceData = new List<LunchPlaceData>();
        }
    }

    [XmlRoot("LunchMenuGroups")]
    public class LunchMenuGroupsWrapper
    {
        /// <summary>
        /// LunchMenuGroup items use a PascalCase element name, while LunchMenu items further down
        /// use lowercase "lunchmenu".
        /// </summary>
        [XmlElement("LunchMenuGroup")]
        public List<LunchMenuGroup> listLunchMenuGroups { get; set; }

        public LunchMenuGroupsWrapper()
        {
            listLunchMenuGroups = new List<LunchMenuGroup>();
        }
    }

    [XmlRoot("LunchUserDefaultMeals")]
    public class LunchUserDefaultMealsWrapper
    {
        /// <summary>
        /// Each LunchUserDefaultMeal is written as a "LunchUserDefaultMeal" child.
        /// </summary>
        [XmlElement("LunchUserDefaultMeal")]
        public List<LunchUserDefaultMeal> listLunchUserDefaultMeals { get; set; }

        public LunchUserDefaultMealsWrapper()
        {
            listLunchUserDefaultMeals = new List<LunchUserDefaultMeal>();
        }
    }

    [XmlRoot("LunchMenus")]
    public class LunchMenusWrapper
    {
        [XmlElement("lunchmenu")]
        public List<LunchMenu> listLunchMenus { get; set; }

        public LunchMenusWrapper()
        {
            listLunchMenus = new List<LunchMenu>();
        }
    }

    [XmlRoot("LunchUserSelectedMeals")]
    public class LunchUserSelectedMealsWrapper
    {
        /// <summary>
        /// LunchUserSelectedMeal items are written in lowercase as "lunchuserselectedmeal".
        /// </summary>
        [XmlElement("lunchuserselectedmeal")]
        public List<LunchUserSelectedMeal> listLunchUserSelectedMeals { get; set; }

        public LunchUserSelectedMealsWrapper()
        {
            listLunchUserSelectedMeals = new List<LunchUserSelectedMeal>();
        }
    }

    [XmlRoot("MacroControllers")]
    public class MacroControllersWrapper
    {
        /// <summary>
        /// The element name "macro_controller" contains an underscore, which is valid in XML names.
        /// It must be reproduced exactly, as the property name plays no part in the output.
        /// </summary>
        [XmlElement("macro_controller")]
        public List<MacroController> listMactoControllers { get; set; }

        public MacroControllersWrapper()
        {
            listMactoControllers = new List<MacroController>();
        }
    }

    [XmlRoot("Macros")]
    public class MacrosWrapper
    {
        /// <summary>
        /// Each Macro is written as "macro" under "Macros".
        /// </summary>
        [XmlElement("macro")]
        public List<Macro> listMacros { get; set; }

        public MacrosWrapper()
        {
            listMacros = new List<Macro>();
        }
    }

    [XmlRoot("Macro2s")]
    public class Macro2sWrapper
    {
        /// <summary>
        /// Macro2 items are written as "macro2" under the root "Macro2s".
        /// </summary>
        [XmlElement("macro2")]
        public List<Macro2> listMacro2s { get; set; }

        public Macro2sWrapper()
        {
            listMacro2s = new List<Macro2>();
        }
    }

    [XmlRoot("MonthlyStatisticSums")]
    public class MonthlyStatisticSumWrapper
    {
        /// <summary>
        /// MonthlyStatisticSum items follow the plural-root, singular-item naming.
        /// </summary>
        [XmlElement("MonthlyStatisticSum")]
        public List<MonthlyStatisticSum> listMonthlyStatisticSum { get; set; }

        public MonthlyStatisticSumWrapper()
        {
            listMonthlyStatisticSum = new List<MonthlyStatisticSum>();
        }
    }

    [XmlRoot("Notifications")]
    public class NotificationWrapper
    {
        /// <summary>
        /// Each Notification is written as "Notification" under "Notifications".
        /// </summary>
        [XmlElement("Notification")]
        public List<Notification> listNotification { get; set; }

        public NotificationWrapper()
        {
            listNotification = new List<Notification>();
        }
    }

    [XmlRoot("Permits")]
    public class PermitsWrapper
    {
        /// <summary>
        /// Permit items are written as "permit" under "Permits".
        /// </summary>
        [XmlElement("permit")]
        public List<Permit> listPermits { get; set; }

        public PermitsWrapper()
        {
            // As in every wrapper here, the empty list lets a "Permits" root with no children
            // deserialize to an empty, non-null list.
            listPermits = new List<Permit>();
        }
    }
}
