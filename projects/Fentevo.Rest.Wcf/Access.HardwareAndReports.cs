/*
 * Gives the Access service class its hardware, report, trace, polling, login, monitor, view,
 * holiday and counter operations by forwarding each call to a matching service class. Every method
 * builds a fresh service object, passes its arguments on unchanged and returns that object's
 * result as it comes back. This layer does no validation, mapping or error handling of its own. No
 * fields are declared in this part of the class, so calls share no state here, and any order
 * between calls is up to the services. Async methods await the service task, and the rest run
 * synchronously on the caller's thread.
 */
using System.IO;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace Fentevo.Rest
{
    public partial class Access :
        IAccess,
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
        #region Hardware

        // Each hardware method builds its own HardwareService, so whatever one call leaves inside
        // its instance is not seen by the next call. State that must last between calls has to be
        // held by the service beyond a single instance.
        public Services.Hardware.HardwareServiceResponse DiscoverReaders(Services.Hardware.HardwareServiceRequest request)
        {
            // The request is handed on as received, null included. Nothing here checks it, so any
            // null or range handling happens inside HardwareService.
            var service = new Services.Hardware.HardwareService();
            return service.DiscoverReaders(request);
        }
        // Takes no request, so the list returned cannot vary with anything the caller sends
        // through this method.
        public Services.Hardware.HardwareServiceControllerTypesResponse GetSupportedControllersList()
        {
            var service = new Services.Hardware.HardwareService();
            return service.GetSupportedControllersList();
        }
        // Unlike the controller list above, the reader list takes a request, so what it returns
        // may depend on the request's contents as HardwareService reads them.
        public Services.Hardware.HardwareServiceReaderTypesResponse GetSupportedReadersList(Services.Hardware.HardwareServiceRequest request)
        {
            var service = new Services.Hardware.HardwareService();
            return service.GetSupportedReadersList(request);
        }
        // Returns the service's default-parameter response type directly, with nothing filled in
        // or trimmed at this level.
        public Services.Hardware.HardwareServiceDeviceDefaultParametersResponse GetDeviceDefaultParameterList(
            Services.Hardware.HardwareServiceRequest request)
        {
            var service = new Services.Hardware.HardwareService();
            return service.GetDeviceDefaultParameterList(request);
        }
        // Returns the general HardwareServiceResponse from the service as is. This layer neither
        // reads nor changes the returned key data.
        public Services.Hardware.HardwareServiceResponse GetCustomV9CommunicationKey(Services.Hardware.HardwareServiceRequest request)
        {
            var service = new Services.Hardware.HardwareService();
            return service.GetCustomV9CommunicationKey(request);
        }
        // Has no parameters and returns a plain string, so which image is produced and how it is
        // encoded is decided entirely inside HardwareService.
        public string GetFingerImage()
        {
            var service = new Services.Hardware.HardwareService();
            return service.GetFingerImage();
        }
        // Start, save, delete and cancel each build a separate HardwareService. A client that
        // calls start and then save gets two unrelated instances, so any link between the calls
        // must come from the request contents or from state the service keeps elsewhere.
        public Services.Hardware.HardwareFingerprintResponse StartFingerEnroll(
            Services.Hardware.HardwareFingerprintRequest request)
        {
            var service = new Services.Hardware.HardwareService();
            return service.StartFingerEnroll(request);
        }
        // Uses the same HardwareFingerprintRequest and response types as start and delete, so one
        // request shape carries all three fingerprint operations.
        public Services.Hardware.HardwareFingerprintResponse SaveFingerTemplate(
            Services.Hardware.HardwareFingerprintRequest request)
        {
            var service = new Services.Hardware.HardwareService();
            return service.SaveFingerTemplate(request);
        }
        // Passes the delete request through unchanged. Whether a missing template is an error or a
        // no-op is decided by the service, not here.
        public Services.Hardware.HardwareFingerprintResponse DeleteFingerTemplate(
            Services.Hardware.HardwareFingerprintRequest request)
        {
            var service = new Services.Hardware.HardwareService();
            return service.DeleteFingerTemplate(request);
        }
        // Returns nothing, so the caller gets no status from this layer. An exception thrown by
        // the service is the only failure signal that can reach it.
        public void CancelEnrollFinger()
        {
            var service = new Services.Hardware.HardwareService();
            service.CancelEnrollFinger();
        }
        #endregion

        #region Reports

        // The returned Stream is passed back without being read, wrapped or disposed here, so its
        // position and lifetime are as the service left them.
        public Stream GetReport(Services.Reports.ReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.GetReport(request);
        }

        // Because the task is awaited inside an async method, an exception from rs.GenerateReport,
        // even one thrown before its task is created, ends up in this method's returned task
        // instead of being thrown directly to the caller.
        public async Task<Services.Reports.ReportServiceResponse> GenerateReport(Services.Reports.ReportServiceRequest request)
        {
            var rs = new Services.Reports.ReportService();
            return await rs.GenerateReport(request);
        }
        // Same request type and await pattern as GenerateReport, but routed to the service's
        // TA-specific generator.
        public async Task<Services.Reports.ReportServiceResponse> GenerateTAReport(Services.Reports.ReportServiceRequest request)
        {
            var rs = new Services.Reports.ReportService();
            return await rs.GenerateTAReport(request);
        }

        // Save, delete, get and execute for SQL reports all take the same SQLReportRequest, so the
        // service tells them apart only by which method is called.
        public Services.Reports.SQLReportResponse SaveSqlReport(Services.Reports.SQLReportRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.SaveSqlReport(request);
        }

        // Returns the service's SQLReportResponse unchanged, so the result of a delete comes back
        // in the same shape as the result of a save.
        public Services.Reports.SQLReportResponse DeleteSqlReport(Services.Reports.SQLReportRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.DeleteSqlReport(request);
        }

        // Although it takes an SQLReportRequest, execution returns ReportServiceResponse, the same
        // type the generated-report methods return, not SQLReportResponse.
        public Services.Reports.ReportServiceResponse ExecuteSqlReport(Services.Reports.SQLReportRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.ExecuteSqlReport(request);
        }

        // Returns the stored SQL report list as the service builds it. No filtering or paging is
        // applied at this level.
        public Services.Reports.SQLReportResponse GetSqlReports(Services.Reports.SQLReportRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.GetSqlReports(request);
        }

        // Awaits the custom-report generator the same way as GenerateReport, so failures surface
        // through the returned task.
        public async Task<Services.Reports.ReportServiceResponse> GenerateCustomReport(Services.Reports.ReportServiceRequest request)
        {
            var rs = new Services.Reports.ReportService();
            return await rs.GenerateCustomReport(request);
        }

        // The only report method with its own response type, ReportServiceKeyManagerResponse. It
        // is awaited like the other async report calls.
        public async Task<Services.Reports.ReportServiceKeyManagerResponse> GetKeyManagerData(
            Services.Reports.ReportServiceRequest request)
        {
            var rs = new Services.Reports.ReportService();
            return await rs.GetKeyManagerData(request);
        }

        // Save, get and delete for automatic reports take an AutoReportServiceRequest, while
        // GetAllAutomaticReports below takes no input at all.
        public Services.Reports.ReportServiceResponse SaveAutomaticReport(Services.Reports.AutoReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.SaveAutomaticReport(request);
        }

        // Lookup is done entirely by the service from the request, and nothing here handles a
        // report that is not found.
        public Services.Reports.ReportServiceResponse GetAutomaticReport(Services.Reports.AutoReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.GetAutomaticReport(request);
        }

        // With no parameter, the set returned depends only on what the service reads, not on
        // anything the caller supplies.
        public Services.Reports.ReportServiceResponse GetAllAutomaticReports()
        {
            var service = new Services.Reports.ReportService();
            return service.GetAllAutomaticReports();
        }

        // Passed straight through. Whether a repeated delete of the same report fails or succeeds
        // is decided in ReportService.
        public Services.Reports.ReportServiceResponse DeleteAutomaticReport(Services.Reports.AutoReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.DeleteAutomaticReport(request);
        }

        // Synchronous, unlike GenerateReport, although both take the same ReportServiceRequest and
        // return a ReportServiceResponse.
        public Services.Reports.ReportServiceResponse GetReportData(Services.Reports.ReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.GetReportData(request);
        }

        // Like GetReport, the stream is returned untouched, so the caller receives the service's
        // Stream object itself.
        public Stream GetReportStream(Services.Reports.ReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.GetReportStream(request);
        }

        // Synchronous. Any mailing work the service does finishes, or fails, before this method
        // returns its response.
        public Services.Reports.ReportServiceResponse MailIndividualReports(Services.Reports.ReportServiceRequest request)
        {
            var service = new Services.Reports.ReportService();
            return service.MailIndividualReports(request);
        }

        #endregion

        #region Trace

        // Action types, object types and services are read without a request. Only GetObjects and
        // GetTrace below take caller input.
        public Services.Trace.TraceServiceResponse GetTraceActionTypes()
        {
            var service = new Services.Trace.TraceService();
            return service.GetTraceActionTypes();
        }

        // Builds a separate TraceService from the action-types call, so the two lookups share no
        // instance.
        public Services.Trace.TraceServiceResponse GetObjectTypes()
        {
            var service = new Services.Trace.TraceService();
            return service.GetObjectTypes();
        }

        // The request is passed as received. Which objects come back for a given request is
        // decided in TraceService.
        public Services.Trace.TraceServiceResponse GetObjects(Services.Trace.TraceServiceRequest request)
        {
            var service = new Services.Trace.TraceService();
            return service.GetObjects(request);
        }

        // Returns the service's TraceServiceResponse as built, like the other parameterless trace
        // lookups.
        public Services.Trace.TraceServiceResponse GetServices()
        {
            var service = new Services.Trace.TraceService();
            return service.GetServices();
        }

        // Returns DatatablesJsonResponse rather than TraceServiceResponse, so its result has a
        // different shape from every other trace method here.
        public Services.DatatablesJsonResponse GetTrace(Services.Trace.TraceServiceRequest request)
        {
            var service = new Services.Trace.TraceService();
            return service.GetTrace(request);
        }

        #endregion

        #region Polling

        // Each polling call builds a fresh PollService, so repeated polls share no instance
        // through this class. Anything that must carry over between polls has to be tracked by the
        // service or come from the request.
        public Services.Polling.PollServiceResponse GetHardwareEvents(Services.Polling.PollServiceRequest request)
        {
            var service = new Services.Polling.PollService();
            return service.GetHardwareEvents(request);
        }

        // Shares its request and response types with GetDeviceStatusesJson below. The two differ
        // only in which service method is called.
        public Services.Polling.PollServiceResponse GetDeviceStatuses(Services.Polling.PollServiceRequest request)
        {
            var service = new Services.Polling.PollService();
            return service.GetDeviceStatuses(request);
        }

        // The response type is the same PollServiceResponse as the non-JSON variant. What differs
        // is decided inside PollService.
        public Services.Polling.PollServiceResponse GetDeviceStatusesJson(Services.Polling.PollServiceRequest request)
        {
            var service = new Services.Polling.PollService();
            return service.GetDeviceStatusesJson(request);
        }
        // Reads background tasks through the same request type used for hardware events and device
        // statuses.
        public Services.Polling.PollServiceResponse GetBackgroundTasks(Services.Polling.PollServiceRequest request)
        {
            var service = new Services.Polling.PollService();
            return service.GetBackgroundTasks(request);
        }

        // Cancelling goes through a new PollService instance, not the one that listed the tasks,
        // so the task to cancel must be identified in the request.
        public Services.Polling.PollServiceResponse CancelBackgroundTask(Services.Polling.PollServiceRequest request)
        {
            var service = new Services.Polling.PollService();
            return service.CancelBackgroundTask(request);
        }

        #endregion

        #region Login

        // RequestLogin, Login and GetDefaultMenu pass false to the LoginService constructor, while
        // the other login methods use the parameterless constructor. Keep each call's constructor
        // form as it is, because switching it changes whatever LoginService does with that
        // argument.
        public Shared.Responses.LoginServiceResponse RequestLogin(Shared.Requests.LoginServiceRequest request)
        {
            var service = new Services.Login.LoginService(false);
            return service.RequestLogin(request);
        }

        // Uses the same constructor argument as RequestLogin, and the request and response types
        // come from the Shared namespace rather than Services.Login.
        public Shared.Responses.LoginServiceResponse Login(Shared.Requests.LoginServiceRequest request)
        {
            var service = new Services.Login.LoginService(false);
            return service.Login(request);
        }

        // Built with the parameterless constructor, unlike Login, so logging out does not use the
        // false argument passed on login.
        public Shared.Responses.LoginServiceResponse Logout(Shared.Requests.LoginServiceRequest request)
        {
            var service = new Services.Login.LoginService();
            return service.Logout(request);
        }

        // Settings are saved through the Shared LoginServiceRequest, and the result comes back as
        // a LoginServiceResponse, not a SettingsResponse.
        public Shared.Responses.LoginServiceResponse SaveSettings(Shared.Requests.LoginServiceRequest request)
        {
            var service = new Services.Login.LoginService();
            return service.SaveSettings(request);
        }

        // Returns Services.Login.SettingsResponse, the same type as GetHotelSettings, both read
        // without any request.
        public Services.Login.SettingsResponse GetAppSettings()
        {
            var service = new Services.Login.LoginService();
            return service.GetAppSettings();
        }

        // Takes no input, so any per-session filtering of feeds would have to happen inside
        // LoginService.
        public Shared.Responses.LoginServiceResponse GetCameraFeeds()
        {
            var service = new Services.Login.LoginService();
            return service.GetCameraFeeds();
        }

        // The only parameterless login method here that passes false to the constructor.
        public Shared.Responses.LoginServiceResponse GetDefaultMenu()
        {
            var service = new Services.Login.LoginService(false);
            return service.GetDefaultMenu();
        }

        // Takes a request and uses the parameterless constructor. Any menu selection based on that
        // request happens in the service.
        public Shared.Responses.LoginServiceResponse GetCodeksAdminMenu(Shared.Requests.LoginServiceRequest request)
        {
            var service = new Services.Login.LoginService();
            return service.GetCodeksAdminMenu(request);
        }
        // Shares SettingsResponse with GetAppSettings, built by a separate LoginService instance.
        public Services.Login.SettingsResponse GetHotelSettings()
        {
            var service = new Services.Login.LoginService();
            return service.GetHotelSettings();
        }

        // The only async login call. Awaiting it means a failed send comes back through the
        // returned task.
        public async Task<Shared.Responses.LoginServiceResponse> SendTestEmail(Shared.Requests.LoginServiceRequest request)
        {
            var ls = new Services.Login.LoginService();
            return await ls.SendTestEmail(request);
        }

        // Takes no parameters, so whatever session it reports is found by the service itself, not
        // passed in.
        public Shared.Responses.LoginServiceResponse GetAdminSessionData()
        {
            var service = new Services.Login.LoginService();
            return service.GetAdminSessionData();
        }
        #endregion

        #region Monitor

        // Awaited, so hardware setup failures surface through the returned task. Like every
        // monitor call, it runs on a new MonitorService.
        public async Task<Services.Monitor.MonitorServiceResponse> SetupHardware(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.SetupHardware(request);
        }

        // Synchronous. The call does not return until the service finishes sending.
        public Services.Monitor.MonitorServiceResponse SendTables(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.SendTables(request);
        }

        // The only method in this file that takes loose values instead of a request object. Time
        // stays a string and is passed unparsed with reset and sessionId, so format checking is
        // left to MonitorService.
        public Services.Monitor.MonitorServiceResponse QuickSendUsers(bool reset, string Time, string sessionId)
        {
            var service = new Services.Monitor.MonitorService();
            return service.QuickSendUsers(reset, Time, sessionId);
        }

        // The request is passed through unchanged. Which function runs is chosen by the service
        // from its contents.
        public Services.Monitor.MonitorServiceResponse ExecuteFunction(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.ExecuteFunction(request);
        }

        // Reads present users synchronously through the shared MonitorServiceRequest type.
        public Services.Monitor.MonitorServiceResponse GetPresentUsers(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.GetPresentUsers(request);
        }

        // Get, add, delete and update for event types all take MonitorServiceRequest, so the
        // operation is chosen only by which method is called.
        public Services.Monitor.MonitorServiceResponse GetEventTypes(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.GetEventTypes(request);
        }

        // Adds through a fresh service instance. Duplicate handling, if any, is the service's.
        public Services.Monitor.MonitorServiceResponse AddEventType(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.AddEventType(request);
        }

        // Deletes via the same request type as add, and the outcome is reported in the returned
        // response.
        public Services.Monitor.MonitorServiceResponse DeleteEventType(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.DeleteEventType(request);
        }
        // Update is routed like add and delete, with nothing merged or checked here.
        public Services.Monitor.MonitorServiceResponse UpdateEventType(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.UpdateEventType(request);
        }

        // Event reads are synchronous, unlike the device-control calls below.
        public Services.Monitor.MonitorServiceResponse GetEvents(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.GetEvents(request);
        }

        // Controller commands such as reset, identify, factory defaults, time and address are
        // async and awaited, so the caller's task completes only when the service's task does.
        public async Task<Services.Monitor.MonitorServiceResponse> ResetController(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.ResetController(request);
        }

        // Same await pattern as ResetController, and exceptions are carried in the returned task.
        public async Task<Services.Monitor.MonitorServiceResponse> Identify(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.Identify(request);
        }

        // The online factory-defaults call is awaited, while SetOfflineFactoryDefaults below runs
        // synchronously through a different service method.
        public async Task<Services.Monitor.MonitorServiceResponse> SetFactoryDefaults(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.SetFactoryDefaults(request);
        }

        // Awaits the service's time-setting task. The request is not inspected here.
        public async Task<Services.Monitor.MonitorServiceResponse> SetTime(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.SetTime(request);
        }

        // Awaits the address change. Any check on the new address is left to MonitorService.
        public async Task<Services.Monitor.MonitorServiceResponse> SetControllerAddress(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.SetControllerAddress(request);
        }

        // Synchronous offline counterpart of SetFactoryDefaults, using the same request type.
        public Services.Monitor.MonitorServiceResponse SetOfflineFactoryDefaults(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.SetOfflineFactoryDefaults(request);
        }

        // Runs synchronously, like the offline factory-defaults call.
        public Services.Monitor.MonitorServiceResponse SetOfflineSystem(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.SetOfflineSystem(request);
        }

        // Awaited, so the counter update has finished or failed by the time this task completes.
        public async Task<Services.Monitor.MonitorServiceResponse> SetPresentCounter(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.SetPresentCounter(request);
        }

        // Reading live settings is async, unlike the other read methods in this region.
        public async Task<Services.Monitor.MonitorServiceResponse> GetLiveSettings(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.GetLiveSettings(request);
        }

        // Clearing status data is synchronous and goes through its own MonitorService instance.
        public Services.Monitor.MonitorServiceResponse ClearStatusData(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.ClearStatusData(request);
        }

        // The request is passed as received, and the service builds the report response.
        public Services.Monitor.MonitorServiceResponse GetFirstLastReport(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.GetFirstLastReport(request);
        }

        // Single-passage and all-passage status reads are both awaited and differ only in the
        // service method called.
        public async Task<Services.Monitor.MonitorServiceResponse> GetSinglePassageStatus(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.GetSinglePassageStatus(request);
        }

        // Same request type as the single-passage read, so the service decides the scope of
        // passages returned.
        public async Task<Services.Monitor.MonitorServiceResponse> GetPassageStatuses(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.GetPassageStatuses(request);
        }

        // Reading reset information is synchronous, while the reset itself below is awaited, and
        // each uses a separate service instance.
        public Services.Monitor.MonitorServiceResponse GetResetApbInfo(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.GetResetApbInfo(request);
        }

        // Awaited. The passback reset completes or fails through the returned task.
        public async Task<Services.Monitor.MonitorServiceResponse> ResetAntiPassback(Services.Monitor.MonitorServiceRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.ResetAntiPassback(request);
        }

        // Trap state reads and resets are both synchronous and use the same request type.
        public Services.Monitor.MonitorServiceResponse GetTrapStates(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.GetTrapStates(request);
        }

        // Resets through a new instance, so it does not depend on an earlier GetTrapStates call
        // made through this class.
        public Services.Monitor.MonitorServiceResponse ResetTrap(Services.Monitor.MonitorServiceRequest request)
        {
            var service = new Services.Monitor.MonitorService();
            return service.ResetTrap(request);
        }

        // The only monitor method taking Shared.Requests.MonitorWriteLcdRequest instead of
        // MonitorServiceRequest. It is awaited like the other device commands.
        public async Task<Services.Monitor.MonitorServiceResponse> DisplayText(Shared.Requests.MonitorWriteLcdRequest request)
        {
            var ms = new Services.Monitor.MonitorService();
            return await ms.DisplayText(request);
        }

        #endregion

        #region Views

        // Objects and views are read without input, so both lists depend only on what ViewsService
        // loads.
        public Services.Views.ViewsServiceResponse ReadObjects()
        {
            var service = new Services.Views.ViewsService();
            return service.ReadObjects();
        }

        // Reads views through a fresh ViewsService, separate from ReadObjects.
        public Services.Views.ViewsServiceResponse ReadViews()
        {
            var service = new Services.Views.ViewsService();
            return service.ReadViews();
        }
        // Object and view save and delete all share ViewsServiceRequest, and the method called
        // picks the operation.
        public Services.Views.ViewsServiceResponse SaveObject(Services.Views.ViewsServiceRequest request)
        {
            var service = new Services.Views.ViewsService();
            return service.SaveObject(request);
        }
        // Deletes through the request as passed, with no existence check here.
        public Services.Views.ViewsServiceResponse DeleteObject(Services.Views.ViewsServiceRequest request)
        {
            var service = new Services.Views.ViewsService();
            return service.DeleteObject(request);
        }

        // Saves a view with the same request type used for objects.
        public Services.Views.ViewsServiceResponse SaveView(Services.Views.ViewsServiceRequest request)
        {
            var service = new Services.Views.ViewsService();
            return service.SaveView(request);
        }

        // Deletes a view, and the outcome is reported only through the returned response.
        public Services.Views.ViewsServiceResponse DeleteView(Services.Views.ViewsServiceRequest request)
        {
            var service = new Services.Views.ViewsService();
            return service.DeleteView(request);
        }
        #endregion
        #region Holidays

        // Holidays are read with no input, and a new HolidaysService is built on every call.
        public Services.Holidays.HolidaysServiceResponse GetHolidays()
        {
            var service = new Services.Holidays.HolidaysService();
            return service.GetHolidays();
        }

        // The request parameter r is passed through unchanged to add, update and delete alike.
        public Services.Holidays.HolidaysServiceResponse AddHoliday(Services.Holidays.HolidaysServiceRequest r)
        {
            var service = new Services.Holidays.HolidaysService();
            return service.AddHoliday(r);
        }

        // Update goes through its own service instance, with no check here that the holiday
        // exists.
        public Services.Holidays.HolidaysServiceResponse UpdateHoliday(Services.Holidays.HolidaysServiceRequest r)
        {
            var service = new Services.Holidays.HolidaysService();
            return service.UpdateHoliday(r);
        }

        // Delete results come back in the same HolidaysServiceResponse type as reads.
        public Services.Holidays.HolidaysServiceResponse DeleteHoliday(Services.Holidays.HolidaysServiceRequest r)
        {
            var service = new Services.Holidays.HolidaysService();
            return service.DeleteHoliday(r);
        }
        #endregion
        #region Counters

        // The only counter operation here takes no input and returns the service's
        // CountersServiceResponse as is.
        public Services.Counters.CountersServiceResponse GetCounters()
        {
            var service = new Services.Counters.CountersService();
            return service.GetCounters();
        }
        #endregion
    }
}
