/*
 * Gives one flat entry point for timetable, place, access-group, access-revision, region, country,
 * time-zone and hardware operations by implementing the service interfaces listed on Access and
 * forwarding each call. Every method follows the same path: it builds a new instance of the
 * matching service class, passes the caller's request object through unchanged, and returns that
 * service's response. No method here reads or writes a field, so this layer shares no state
 * between calls and needs no call order among these methods. The hardware add, delete and update
 * methods are asynchronous and await the service, while every other method runs synchronously.
 */
using Fentevo.Rest.Services.Access;
using Fentevo.Rest.Services.Access.Revisions;
using Fentevo.Rest.Services.AddonModules.eVem;
using Fentevo.Rest.Services.AddonModules.FrontDesk;
using Fentevo.Rest.Services.AddonModules.PresenceAnnounces;
using Fentevo.Rest.Services.AddonModules.Permits;
using Fentevo.Rest.Services.AddonModules.TaCorrections;
using Fentevo.Rest.Services.AddonModules.TAUserStats;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using Fentevo.Rest.Services.Apps.Crm;
using Fentevo.Rest.Services.Apps.EPurseSetCard;
using Fentevo.Rest.Services.Apps.Hotel;
using Fentevo.Rest.Services.Apps.Lunch;
using Fentevo.Rest.Services.Apps.TAPresentMonitor;
using Fentevo.Rest.Services.CodeRegisters;
using Fentevo.Rest.Services.Conditions;
using Fentevo.Rest.Services.ControllerFunctions;
using Fentevo.Rest.Services.Apps.ScreenKeypads;
using Fentevo.Rest.Services.Counters;
using Fentevo.Rest.Services.Departments;
using Fentevo.Rest.Services.Exports;
using Fentevo.Rest.Services.FuncGroups;
using Fentevo.Rest.Services.Holidays;
using Fentevo.Rest.Services.Macros;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Notifications;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Polling;
using Fentevo.Rest.Services.Regions;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Services.SaldoTransferRequests;
using Fentevo.Rest.Services.Statistics;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using Fentevo.Rest.Services.TA.TAKit;
using Fentevo.Rest.Services.TA.WOCalendarsEditor;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Services.TA.WorkPlanning;
using Fentevo.Rest.Services.TA.DriveRoutes;
using Fentevo.Rest.Services.TA.TaTrace;
using Fentevo.Rest.Services.Trace;
using Fentevo.Rest.Services.UserCards;
using Fentevo.Rest.Services.UserList;
using Fentevo.Rest.Services.SensorViews;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Services.UsersSaldo;
using Fentevo.Rest.Services.TA.CustumReport;
using Fentevo.Rest.Services.Views;
using Fentevo.Rest.Services.Admins;
using Fentevo.Rest.Services.Http;
using Fentevo.Rest.Services.Hardware;
using Fentevo.Rest.Services.AnprCamera;
using Fentevo.Rest.Services.AdminDashboard;
using Fentevo.Rest.Services.Imports;
using Fentevo.Rest.Services.Login;
using Fentevo.Rest.Shared.Responses;
using System.Threading.Tasks;

namespace Fentevo.Rest
{

    public partial class Access : IAccess,
        Services.Departments.IDepartmentsService,
        Services.Http.IHttpServerService,
        Services.Users.IUsersService,
        Services.AdminDashboard.IAdminDashboardService,
        Services.Admins.IAdminsService,
        Services.Timetables.ITimetablesService,
        Services.Places.IPlacesService,
        Services.Access.IAccessService,
        Services.Access.Revisions.IAccessRevisionsService,
        Services.Regions.IRegionsService,
        Services.Regions.ICountriesService,
        Services.Regions.ITimeZonesService,
        Services.Departments.IHardwareService,
        Services.Reports.IReportService,
        Services.Polling.IPollService,
        Services.Login.ILoginService,
        Services.Monitor.IMonitorService,
        Services.Views.IViewsService,
        Services.Holidays.IHolidaysService,
        Services.Counters.ICountersService,
        Services.Conditions.IConditionsService,
        Services.Macros.IMacrosService,
        Services.FuncGroups.IFuncGroupsService,
        Services.Exports.IExportService,
        Services.Imports.IImportService,
        Services.UserList.IUserListService,
        Services.SensorViews.ISensorViewsService,
        Services.Trace.ITraceService,
        Services.ControllerFunctions.IControllerFunctionsService,
        Services.Notifications.INotificationsService,
        Services.UserCards.IUserCardsService,
        Services.AnprCamera.IAnprCameraService,
        Services.CodeRegisters.IPartnerTypeService,
        Services.CodeRegisters.IPartnerContactTypeService,
        Services.CodeRegisters.IPaymentTypeService,
        Services.CodeRegisters.IDeliveryTypeService,
        Services.Apps.Crm.IPartnersService,
        Services.Apps.Crm.IPartnerContactsService,
        Services.Apps.Crm.IPartnerAddressesService,
        Services.Apps.Crm.IPhoneCallsService,
        Services.Apps.Crm.IWorkTasksService,
        Services.Apps.Crm.IWorkTaskTypesService,
        Services.Apps.Crm.IWorkTaskMessagesService,
        Services.Apps.Crm.ITagDefinitionsService,
        Services.Apps.Crm.IRecordedTimesService,
        Services.Apps.Crm.IMailService,
        Services.Statistics.IStatisticsService,
        Services.UsersSaldo.IUsersSaldoService,
        Services.TA.WOCalendarsEditor.IWOCalendarsEditor,
        Services.TA.TAEventsEditor.ITAEventsEditor,
        Services.TA.TAKit.ITAKitService,
        Services.TA.CustumReport.ICustomReportService,
        Services.SaldoTransferRequests.ISaldoTransferRequestService,
        Services.TA.WorkPlanning.IWorkPlanService,
        Services.TA.DriveRoutes.IDriveRoutesService,
        Services.TA.TaTrace.ITATraceService,
        Services.AddonModules.UsersLogin.IAddonUserLogin,
        Services.AddonModules.TAUserStats.IAddonTAUserStatsService,
        Services.AddonModules.Permits.IAddonPermitsService,
        Services.AddonModules.FrontDesk.IAddonFrontDeskService,
        Services.AddonModules.eVem.IAddoneVemService,
        Services.AddonModules.PresenceAnnounces.IAddonPresenceAnnounceService,
        Services.AddonModules.TaCorrections.IAddonTaCorrectionsService,
        Services.Apps.EPurseSetCard.IAppEPurseSetCardService,
        Services.Apps.TAPresentMonitor.ITAPresentMonitorService,
        Services.Apps.Lunch.ILunchService,
        Services.Apps.Hotel.IHotelService,
        Services.Apps.ScreenKeypads.IScreenKeypadsService
    {
        #region Timetables

        // No check is made on the request here, so a null or incomplete request reaches
        // TimetablesService as is. Because nothing is caught, any exception that service throws
        // reaches the caller unchanged.
        public KeypadButtonResponse GetKeypadButtonTexts(KeypadButtonRequest request)
        {
            // Each request gets its own TimetablesService, so concurrent callers of this method
            // never touch the same instance through it.
            TimetablesService srv = new TimetablesService();
            return srv.GetKeypadButtonTexts(request);
        }

        #region LCD Lines content
        // This call takes no request, so there is no input to check. It returns the same
        // LcdLinesContentResponse type as the list, save and delete calls below, so the response
        // type alone does not tell which of the four produced it.
        public LcdLinesContentResponse GetLcdLineContentOptionsData()
        {
            TimetablesService srv = new TimetablesService();
            return srv.GetLcdLineContentOptionsData();
        }

        // This is the read counterpart of SaveLcdLinesContent and DeleteLcdLinesContent. Nothing
        // is cached in this class, so a read made after either of them sees whatever
        // TimetablesService then returns.
        public LcdLinesContentResponse GetLcdLinesContents()
        {
            TimetablesService srv = new TimetablesService();
            return srv.GetLcdLinesContents();
        }

        // Save and delete take the same LcdLinesContentRequest. Only the TimetablesService method
        // that is called decides which operation happens; nothing in the request is checked here.
        public LcdLinesContentResponse SaveLcdLinesContent(LcdLinesContentRequest request)
        {
            TimetablesService srv = new TimetablesService();
            return srv.SaveLcdLinesContent(request);
        }

        public LcdLinesContentResponse DeleteLcdLinesContent(LcdLinesContentRequest request)
        {
            TimetablesService srv = new TimetablesService();
            return srv.DeleteLcdLinesContent(request);
        }
        #endregion

        #region TA Daily Sum Settings
        // This returns TADailySumSettingsResponse, the same type used by the four save and delete
        // calls that follow, all of them served by TimetablesService.
        public TADailySumSettingsResponse GetTADailySumSettings()
        {
            TimetablesService srv = new TimetablesService();
            return srv.GetTADailySumSettings();
        }

        // SaveTADailySumSetting and SaveTimetableTADailySumSetting take the same request type but
        // reach different service methods. A request sent to the wrong one of the two is not
        // detected at this layer.
        public TADailySumSettingsResponse SaveTADailySumSetting(TADailySumSettingsRequest request)
        {
            TimetablesService srv = new TimetablesService();
            return srv.SaveTADailySumSetting(request);
        }

        public TADailySumSettingsResponse DeleteTADailySumSetting(TADailySumSettingsRequest request)
        {
            TimetablesService srv = new TimetablesService();
            return srv.DeleteTADailySumSetting(request);
        }

        // This is the timetable-level save. Its request shape matches the general save above; only
        // the service method it reaches is different.
        public TADailySumSettingsResponse SaveTimetableTADailySumSetting(TADailySumSettingsRequest request)
        {
            TimetablesService srv = new TimetablesService();
            return srv.SaveTimetableTADailySumSetting(request);
        }

        // This pairs with SaveTimetableTADailySumSetting in the same way that
        // DeleteTADailySumSetting pairs with SaveTADailySumSetting.
        public TADailySumSettingsResponse DeleteTimetableTADailySumSetting(TADailySumSettingsRequest request)
        {
            TimetablesService srv = new TimetablesService();
            return srv.DeleteTimetableTADailySumSetting(request);
        }
        #endregion



        #endregion //Timetables 

        #region Places 

        // This is a parameterless read from PlacesService. Unlike the other place calls it takes
        // no request, so no filter can be passed through it.
        public PlacesServiceResponse Places()
        {
            PlacesService srv= new PlacesService();
		    return srv.Places();            
        }

        // Add, update and remove all take PlacesServiceRequest and return PlacesServiceResponse.
        // This layer adds no check, for example that an update names an existing place; any such
        // rule is up to PlacesService.
        public PlacesServiceResponse AddPlace(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.AddPlace(request);
        }

        public PlacesServiceResponse UpdatePlace(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.UpdatePlace(request);
        }

        // Removal is forwarded unchanged. No lock or ordering is applied here between a remove and
        // other place edits running in concurrent requests.
        public PlacesServiceResponse RemovePlace(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.RemovePlace(request);
        }

        // SetReaders and ReadReaders form a write and read pair on the same service. This class
        // keeps no copy, so a read made right after a set returns whatever PlacesService holds.
        public PlacesServiceResponse SetReaders(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.SetReaders(request);
        }

        public PlacesServiceResponse ReadReaders(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.ReadReaders(request);
        }

        // SetControllers and SetCommunications follow the same pattern as SetReaders. Each reaches
        // its own PlacesService method with the shared request type.
        public PlacesServiceResponse SetControllers(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.SetControllers(request);
        }

        public PlacesServiceResponse SetCommunications(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.SetCommunications(request);
        }

        // The new parent is not checked here. The request goes straight to
        // PlacesService.ChangePlaceParent.
        public PlacesServiceResponse ChangePlaceParent(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.ChangePlaceParent(request);
        }

        // This returns PlacesServiceResponse, the same response type as the plain place list.
        public PlacesServiceResponse GetFingerEnrollmentPlaces(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.GetFingerEnrollmentPlaces(request);
        }

        // The two lunch calls take PlacesServiceRequest but return LunchPlacesResponse, so their
        // results are not the same type as the other place responses.
        public LunchPlacesResponse GetAllLunchLocations(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.GetAllLunchLocations(request);
        }

        // This differs from GetAllLunchLocations only in the service method it reaches; the
        // request and response types are the same.
        public LunchPlacesResponse GetUserLunchLocations(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.GetUserLunchLocations(request);
        }

        // Unlike the lunch lookups, this hotel lookup returns the general PlacesServiceResponse.
        public PlacesServiceResponse GetAllHotelLocations(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.GetAllHotelLocations(request);
        }

        // License availability is read through PlacesService using the same request type as the
        // place edits.
        public PlacesServiceResponse GetAvailableGeoLocationLicenses(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.GetAvailableGeoLocationLicenses(request);
        }

        public PlacesServiceResponse GetAssemblyLocationSettings(PlacesServiceRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.GetAssemblyLocationSettings(request);
        }

        #region Device Information monitor

        // The device status view calls have their own request and response types, but
        // PlacesService still serves them.
        public DeviceStatusViewResponse GetDeviceStatusViews()
        {
            PlacesService srv = new PlacesService();
            return srv.GetDeviceStatusViews();
        }

        // Save and delete share DeviceStatusViewRequest, while the listing call above takes no
        // request.
        public DeviceStatusViewResponse SaveDeviceStatusView(DeviceStatusViewRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.SaveDeviceStatusView(request);
        }

        public DeviceStatusViewResponse DeleteDeviceStatusView(DeviceStatusViewRequest request)
        {
            PlacesService srv = new PlacesService();
            return srv.DeleteDeviceStatusView(request);
        }

        #endregion //Device Information monitor 
        #endregion


        #region Access

        // Both parameterless reads return AccessServiceResponse, the same type as every write in
        // this group. One response type therefore covers groups, accesses and list updates.
        public AccessServiceResponse ReadAccessGroups()
        {
            AccessService srv= new AccessService();
		    return srv.ReadAccessGroups();
        }

        public AccessServiceResponse ReadAccesses()
        {
            AccessService srv= new AccessService();
		    return srv.ReadAccesses();
        }

        // Create, copy, hide-toggle, delete and update of access groups all take
        // AccessServiceRequest. Each one goes straight to the AccessService method of the same
        // name.
        public AccessServiceResponse CreateAccessGroup(AccessServiceRequest request)
        {
            AccessService srv= new AccessService();
		    return srv.CreateAccessGroup(request);
        }

        public AccessServiceResponse CopyAccessGroup(AccessServiceRequest request)
        {
            AccessService srv = new AccessService();
            return srv.CopyAccessGroup(request);
        }

        // This layer does not remember any earlier state, so a repeated call is not filtered out
        // here and reaches the service every time.
        public AccessServiceResponse ToggleAccessGroupHide(AccessServiceRequest request)
        {
            AccessService srv = new AccessService();
            return srv.ToggleAccessGroupHide(request);
        }

        public AccessServiceResponse DeleteAccessGroup(AccessServiceRequest request)
        {
            AccessService srv= new AccessService();
		    return srv.DeleteAccessGroup(request);
        }

        public AccessServiceResponse UpdateAccessGroup(AccessServiceRequest request)
        {
            AccessService srv= new AccessService();
		    return srv.UpdateAccessGroup(request);
        }

        // This is the only access call that takes AccessListServiceRequest instead of
        // AccessServiceRequest. A client that builds one request shape for all access calls must
        // use the other type here.
        public AccessServiceResponse UpdateAccessList(AccessListServiceRequest request)
        {
            AccessService srv= new AccessService();
		    return srv.UpdateAccessList(request);
        }

        // This takes AccessServiceRequest, the same type as the group calls, unlike its neighbour
        // UpdateAccessList.
        public AccessServiceResponse UpdateUserAccessList(AccessServiceRequest request)
        {
            AccessService srv= new AccessService();
		    return srv.UpdateUserAccessList(request);
        }

        #region Access-revisions

        // Revision reads go to AccessRevisionsService, not to the AccessService used above. Group,
        // user and place lookups all share one request type and one response type.
        public AccessRevisionsResponse GetAccessRevisionsForGroup(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.GetAccessRevisionsForGroup(request);
        }

        public AccessRevisionsResponse GetAccessRevisionsForUser(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.GetAccessRevisionsForUser(request);
        }

        public AccessRevisionsResponse GetAccessRevisionsForPlace(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.GetAccessRevisionsForPlace(request);
        }

        // This accepts the same request type as GetAccessRevisionsForUser. Which of the two result
        // sets comes back depends only on the endpoint the client calls.
        public AccessRevisionsResponse GetAllAccessRevisionsForUser(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.GetAllAccessRevisionsForUser(request);
        }

        // Create, copy, update and delete for revisions use the same request type as the reads, so
        // the request alone does not mark a call as a write.
        public AccessRevisionsResponse CreateAccessRevision(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.CreateAccessRevision(request);
        }

        public AccessRevisionsResponse CopyAccessRevision(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.CopyAccessRevision(request);
        }

        public AccessRevisionsResponse UpdateAccessRevision(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.UpdateAccessRevision(request);
        }

        public AccessRevisionsResponse DeleteAccessRevision(AccessRevisionsRequest request)
        {
            AccessRevisionsService srv = new AccessRevisionsService();
            return srv.DeleteAccessRevision(request);
        }

        #endregion //Access-revisions

        #endregion // Access


        #region Regions

        // GetAllRegions and GetRegionsInUse both take no request, so any difference between their
        // results comes from RegionsService alone.
        public RegionsResponse GetAllRegions()
        {
            RegionsService srv = new RegionsService();
            return srv.GetAllRegions();
        }

        public RegionsResponse GetRegionsInUse()
        {
            RegionsService srv = new RegionsService();
            return srv.GetRegionsInUse();
        }

        public RegionsResponse CreateRegion(RegionsRequest request)
        {
            RegionsService srv = new RegionsService();
            return srv.CreateRegion(request);
        }

        public RegionsResponse UpdateRegion(RegionsRequest request)
        {
            RegionsService srv = new RegionsService();
            return srv.UpdateRegion(request);
        }

        public RegionsResponse DeleteRegion(RegionsRequest request)
        {
            RegionsService srv = new RegionsService();
            return srv.DeleteRegion(request);
        }

        // Adding and removing a region holiday use RegionsRequest, the same type as region create
        // and update, and both go to RegionsService.
        public RegionsResponse AddRegionHoliday(RegionsRequest request)
        {
            RegionsService srv = new RegionsService();
            return srv.AddRegionHoliday(request);
        }

        public RegionsResponse RemoveRegionHoliday(RegionsRequest request)
        {
            RegionsService srv = new RegionsService();
            return srv.RemoveRegionHoliday(request);
        }
        #endregion //Regions region ends===========================================================================================


        #region Countries

        // CountriesService serves these calls, even though its interface sits in the Regions
        // namespace. The read takes no request.
        public CountriesResponse GetAllCountries()
        {
            CountriesService srv = new CountriesService();
            return srv.GetAllCountries();
        }

        public CountriesResponse CreateCountry(CountriesRequest request)
        {
            CountriesService srv = new CountriesService();
            return srv.CreateCountry(request);
        }

        public CountriesResponse UpdateCountry(CountriesRequest request)
        {
            CountriesService srv = new CountriesService();
            return srv.UpdateCountry(request);
        }

        public CountriesResponse DeleteCountry(CountriesRequest request)
        {
            CountriesService srv = new CountriesService();
            return srv.DeleteCountry(request);
        }

        #endregion //Countries country ends===========================================================================================


        #region TimeZone

        // Time zones follow the same four-call shape as countries, backed by TimeZonesService.
        public TimeZonesResponse GetAllTimeZones()
        {
            TimeZonesService srv = new TimeZonesService();
            return srv.GetAllTimeZones();
        }

        public TimeZonesResponse CreateTimeZone(TimeZonesRequest request)
        {
            TimeZonesService srv = new TimeZonesService();
            return srv.CreateTimeZone(request);
        }

        public TimeZonesResponse UpdateTimeZone(TimeZonesRequest request)
        {
            TimeZonesService srv = new TimeZonesService();
            return srv.UpdateTimeZone(request);
        }

        public TimeZonesResponse DeleteTimeZone(TimeZonesRequest request)
        {
            TimeZonesService srv = new TimeZonesService();
            return srv.DeleteTimeZone(request);
        }
        #endregion //Timezone region ends===========================================================================================


        #region Hardware Definitions

        // This is a synchronous, parameterless read of hardware data from HardwareService.
        public HardwareServiceResponse GetHardware()
        {
            HardwareService srv = new HardwareService();
            return srv.GetHardware();
        }

        // The service call is awaited. Any exception raised inside AddCommunicationLine, including
        // one thrown before its task is returned, is stored in the task this method returns rather
        // than thrown straight to the caller.
        public async Task<HardwareServiceResponse> AddCommunicationLine(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.AddCommunicationLine(request);
        }

        public async Task<HardwareServiceResponse> DeleteCommunicationLine(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.DeleteCommunicationLine(request);
        }

        public async Task<HardwareServiceResponse> UpdateCommunicationLine(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.UpdateCommunicationLine(request);
        }

        // Controller add, delete and update are awaited in the same way as the line operations.
        // The caller must await the returned task to see both the response and any failure.
        public async Task<HardwareServiceResponse> AddController(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.AddController(request);
        }

        public async Task<HardwareServiceResponse> DeleteController(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.DeleteController(request);
        }

        public async Task<HardwareServiceResponse> UpdateController(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.UpdateController(request);
        }

        // This returns HardwareFingerprintResponse, a type no other method here uses, and it runs
        // synchronously.
        public HardwareFingerprintResponse GetFingerControllerDataOnPlace(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.GetFingerControllerDataOnPlace(request);
        }

        // Disconnect and reconnect return only ServiceResponseBase, so callers get just the base
        // response fields and no hardware data. Both calls are synchronous.
        public ServiceResponseBase TempControllerDisconnect(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.TempControllerDisconnect(request);
        }

        // This pairs with TempControllerDisconnect. Nothing in this class tracks whether a
        // controller was disconnected first, so the order is left to the caller and the service.
        public ServiceResponseBase ReconnectController(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.ReconnectController(request);
        }

        // Reader add, delete and update are awaited in the same way as the controller calls.
        public async Task<HardwareServiceResponse> AddReader(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.AddReader(request);
        }

        public async Task<HardwareServiceResponse> DeleteReader(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.DeleteReader(request);
        }

        public async Task<HardwareServiceResponse> UpdateReader(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.UpdateReader(request);
        }

        // This synchronous lookup of free readers returns the response directly, not a task, even
        // though the reader edits around it are asynchronous.
        public HardwareServiceResponse GetFreeReaders(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.GetFreeReaders(request);
        }

        // Parameter updates for lines, controllers and readers are asynchronous, while each
        // matching Read call below is synchronous.
        public async Task<HardwareServiceResponse> UpdateCommunicationParameters(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.UpdateCommunicationParameters(request);
        }

        // A read made right after an update should wait for the update's task first. The two calls
        // use separate service objects, and nothing here orders them.
        public HardwareServiceResponse ReadCommunicationParameters(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.ReadCommunicationParameters(request);
        }

        public async Task<HardwareServiceResponse> UpdateControllerParameters(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.UpdateControllerParameters(request);
        }

        public HardwareServiceResponse ReadControllerParameters(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.ReadControllerParameters(request);
        }

        public async Task<HardwareServiceResponse> UpdateReaderParameters(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return await srv.UpdateReaderParameters(request);
        }

        public HardwareServiceResponse ReadReaderParameters(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.ReadReaderParameters(request);
        }

        // Discovery is synchronous, so the calling thread waits for the whole HardwareService
        // discovery to finish before a response comes back.
        public HardwareServiceResponse DiscoverCommLines(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.DiscoverCommLines(request);
        }

        // This mirrors DiscoverCommLines, using the same request and response types.
        public HardwareServiceResponse DiscoverControllers(HardwareServiceRequest request)
        {
            HardwareService srv = new HardwareService();
            return srv.DiscoverControllers(request);
        }


        #endregion
    }
}
