/*
 * Exposes a single endpoint class, Access, that implements many service contracts and answers each
 * operation here by forwarding it to a backing service object. Each method builds a new service
 * instance, passes the request (or stream and id) through unchanged, and returns that service's
 * result as is. It does no validation, mapping, error handling or disposal of its own. The class
 * keeps no fields, so these methods share no state: whatever persists between calls lives inside
 * the backing services. Access is declared partial, so its other members are declared outside this
 * file.
 */
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Services.TA.CustumReport;
using Fentevo.Rest.Services.TA.TAKit;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Services.SaldoTransferRequests;
using Fentevo.Rest.Services.TA.WorkPlanning;
using Fentevo.Rest.Services.TA.DriveRoutes;
using Fentevo.Rest.Services.TA.TaTrace;
using System.IO;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using Fentevo.Rest.Services.AddonModules.TAUserStats;
using Fentevo.Rest.Services.TA.TAEventsEditor;

namespace Fentevo.Rest
{
    #region access

    public partial class Access : IAccess,
        Fentevo.Rest.Services.Departments.IDepartmentsService,
        Fentevo.Rest.Services.Http.IHttpServerService,
        Fentevo.Rest.Services.Users.IUsersService,
        Fentevo.Rest.Services.AdminDashboard.IAdminDashboardService,
        Fentevo.Rest.Services.Admins.IAdminsService,
        Fentevo.Rest.Services.Timetables.ITimetablesService,
        Fentevo.Rest.Services.Places.IPlacesService,
        Fentevo.Rest.Services.Access.IAccessService,
        Fentevo.Rest.Services.Access.Revisions.IAccessRevisionsService,
        Fentevo.Rest.Services.Regions.IRegionsService,
        Fentevo.Rest.Services.Regions.ICountriesService,
        Fentevo.Rest.Services.Regions.ITimeZonesService,
        Fentevo.Rest.Services.Departments.IHardwareService,
        Fentevo.Rest.Services.Reports.IReportService,
        Fentevo.Rest.Services.Polling.IPollService,
        Fentevo.Rest.Services.Login.ILoginService,
        Fentevo.Rest.Services.Monitor.IMonitorService,
        Fentevo.Rest.Services.Views.IViewsService,
        Fentevo.Rest.Services.Holidays.IHolidaysService,
        Fentevo.Rest.Services.Counters.ICountersService,
        Fentevo.Rest.Services.Conditions.IConditionsService,
        Fentevo.Rest.Services.Macros.IMacrosService,
        Fentevo.Rest.Services.FuncGroups.IFuncGroupsService,
        Fentevo.Rest.Services.Exports.IExportService,
        Fentevo.Rest.Services.Imports.IImportService,
        Fentevo.Rest.Services.UserList.IUserListService,
        Fentevo.Rest.Services.SensorViews.ISensorViewsService,
        Fentevo.Rest.Services.Trace.ITraceService,
        Fentevo.Rest.Services.ControllerFunctions.IControllerFunctionsService,
        Fentevo.Rest.Services.Notifications.INotificationsService,
        Fentevo.Rest.Services.UserCards.IUserCardsService,
        Fentevo.Rest.Services.AnprCamera.IAnprCameraService,
        Fentevo.Rest.Services.CodeRegisters.IPartnerTypeService,
        Fentevo.Rest.Services.CodeRegisters.IPartnerContactTypeService,
        Fentevo.Rest.Services.CodeRegisters.IPaymentTypeService,
        Fentevo.Rest.Services.CodeRegisters.IDeliveryTypeService,
        Fentevo.Rest.Services.Apps.Crm.IPartnersService,
        Fentevo.Rest.Services.Apps.Crm.IPartnerContactsService,
        Fentevo.Rest.Services.Apps.Crm.IPartnerAddressesService,
        Fentevo.Rest.Services.Apps.Crm.IPhoneCallsService,
        Fentevo.Rest.Services.Apps.Crm.IWorkTasksService,
        Fentevo.Rest.Services.Apps.Crm.IWorkTaskTypesService,
        Fentevo.Rest.Services.Apps.Crm.IWorkTaskMessagesService,
        Fentevo.Rest.Services.Apps.Crm.ITagDefinitionsService,
        Fentevo.Rest.Services.Apps.Crm.IRecordedTimesService,
        Fentevo.Rest.Services.Apps.Crm.IMailService,
        Fentevo.Rest.Services.Statistics.IStatisticsService,
        Fentevo.Rest.Services.UsersSaldo.IUsersSaldoService,
        Fentevo.Rest.Services.TA.WOCalendarsEditor.IWOCalendarsEditor,
        Fentevo.Rest.Services.TA.TAEventsEditor.ITAEventsEditor,
        Fentevo.Rest.Services.TA.TAKit.ITAKitService,
        Fentevo.Rest.Services.TA.CustumReport.ICustomReportService,
        Fentevo.Rest.Services.SaldoTransferRequests.ISaldoTransferRequestService,
        Fentevo.Rest.Services.TA.WorkPlanning.IWorkPlanService,
        Fentevo.Rest.Services.TA.DriveRoutes.IDriveRoutesService,
        Fentevo.Rest.Services.TA.TaTrace.ITATraceService,
        Fentevo.Rest.Services.AddonModules.UsersLogin.IAddonUserLogin,
        Fentevo.Rest.Services.AddonModules.TAUserStats.IAddonTAUserStatsService,
        Fentevo.Rest.Services.AddonModules.Permits.IAddonPermitsService,
        Fentevo.Rest.Services.AddonModules.FrontDesk.IAddonFrontDeskService,
        Fentevo.Rest.Services.AddonModules.eVem.IAddoneVemService,
        Fentevo.Rest.Services.AddonModules.PresenceAnnounces.IAddonPresenceAnnounceService,
        Fentevo.Rest.Services.AddonModules.TaCorrections.IAddonTaCorrectionsService,
        Fentevo.Rest.Services.Apps.EPurseSetCard.IAppEPurseSetCardService,
        Fentevo.Rest.Services.Apps.TAPresentMonitor.ITAPresentMonitorService,
        Fentevo.Rest.Services.Apps.Lunch.ILunchService,
        Fentevo.Rest.Services.Apps.Hotel.IHotelService,
        Fentevo.Rest.Services.Apps.ScreenKeypads.IScreenKeypadsService
    {
        #region in use services
        #region TA tEvents editor
        // Accepts worktime through the events editor by handing the request to a new
        // TAEventsEditorService. Every editor operation in this region follows the same pattern
        // and returns the TAEventsEditorResponse the service builds, including any error it
        // reports, with nothing added here.
        public TAEventsEditorResponse ApproveWorktime(TAEventsEditorRequest request)
        {
            // A fresh service per call means nothing is carried over from an earlier request
            // through this class; holding one shared instance in a field would change that for
            // every caller of these operations.
            var service = new TAEventsEditorService();
            return service.ApproveWorktime(request);
        }
        // Takes no part in the result beyond the forward: the worktimes and confirmed statistics
        // come entirely from TAEventsEditorService for the given request.
        public TAEventsEditorResponse GetWorktimesWithConfirmedStatistic(TAEventsEditorRequest request)
        {
            var service = new TAEventsEditorService();
            return service.GetWorktimesWithConfirmedStatistic(request);
        }

        // Read side of the confirmation data that UpdateConfirmationData writes; both go to
        // separate, independent service instances, so any link between them exists only in the
        // service or its storage.
        public TAEventsEditorResponse GetConfirmationData(TAEventsEditorRequest request)
        {
            var service = new TAEventsEditorService();
            return service.GetConfirmationData(request);
        }

        // Confirming, updating and cancelling a statistic confirmation are three separate entry
        // points; this class imposes no order among them, so any required sequence is enforced, if
        // at all, inside TAEventsEditorService.
        public TAEventsEditorResponse ConfirmStatistic(TAEventsEditorRequest request)
        {
            var service = new TAEventsEditorService();
            return service.ConfirmStatistic(request);
        }
        public TAEventsEditorResponse UpdateConfirmationData(TAEventsEditorRequest request)
        {
            var service = new TAEventsEditorService();
            return service.UpdateConfirmationData(request);
        }

        public TAEventsEditorResponse CancelStatisticConfirmation(TAEventsEditorRequest request)
        {
            var service = new TAEventsEditorService();
            return service.CancelStatisticConfirmation(request);
        }

        // Saving and deleting a worktime user note go through separate methods and separate
        // service instances; a null request is passed on untouched, as this layer does no checks.
        public TAEventsEditorResponse SaveWorktimeUserNote(TAEventsEditorRequest request) 
        {
            var service = new TAEventsEditorService();
            return service.SaveWorktimeUserNote(request);
        }
        public TAEventsEditorResponse DeleteWorktimeUserNote(TAEventsEditorRequest request)
        {
            var service = new TAEventsEditorService();
            return service.DeleteWorktimeUserNote(request);
        }

        #region ignore tEvents
        // The ignore operations take a TAEventsEditorIgnoreRequest rather than the general editor
        // request, yet still return the shared TAEventsEditorResponse. Each ignores one kind of
        // record (hardware event, automatic statistic, leave announce, permit, presence announce
        // or command) by calling the matching service method.
        public TAEventsEditorResponse IgnoreHardwareEvent(TAEventsEditorIgnoreRequest request)
        {
            var service = new TAEventsEditorService();
            return service.IgnoreHardwareEvent(request);
        }

        public TAEventsEditorResponse IgnoreAutomaticStatistic(TAEventsEditorIgnoreRequest request) 
        {
            var service = new TAEventsEditorService();
            return service.IgnoreAutomaticStatistic(request);
        }

        public TAEventsEditorResponse IgnoreLeaveAnnounce(TAEventsEditorIgnoreRequest request)
        {
            var service = new TAEventsEditorService();
            return service.IgnoreLeaveAnnounce(request);
        }
        public TAEventsEditorResponse IgnorePermit(TAEventsEditorIgnoreRequest request)
        {
            var service = new TAEventsEditorService();
            return service.IgnorePermit(request);
        }
        public TAEventsEditorResponse IgnorePresenceAnnounce(TAEventsEditorIgnoreRequest request)
        {
            var service = new TAEventsEditorService();
            return service.IgnorePresenceAnnounce(request);
        }
        public TAEventsEditorResponse IgnoreCommand(TAEventsEditorIgnoreRequest request)
        {
            var service = new TAEventsEditorService();
            return service.IgnoreCommand(request);
        }
         
        #endregion
        #endregion     
        
        #region ta kit
        // Writes TA kit settings from a TAKitSettingsRequest through TAKitService; GetSettings
        // below reads them back through its own new instance, so there is no cached copy in this
        // class to refresh after an update.
        public TAKitServiceResponse UpdateSettings(TAKitSettingsRequest request)
        {
            var service = new TAKitService();
            return service.UpdateSettings(request);
        }
        // Takes no request at all; the settings returned depend only on what TAKitService reads
        // when it is constructed and called.
        public TAKitServiceResponse GetSettings()
        {
            var service = new TAKitService();
            return service.GetSettings();
        }

        #endregion

        #region custom report
        // The custom report contract is served by ReportGeneratorService, not a class named after
        // the contract. Add, delete, update and both get operations all share the request and
        // response types shown here.
        public CustomReportServiceResponse AddReportGenerator(CustomReportServiceRequest request)
        {
            var service = new ReportGeneratorService();
            return service.AddReportGenerator(request);
        }
        public CustomReportServiceResponse DeleteReportGenerator(CustomReportServiceRequest request)
        {
            var service = new ReportGeneratorService();
            return service.DeleteReportGenerator(request);
        }

        public CustomReportServiceResponse UpdateReportGenerator(CustomReportServiceRequest request)
        {
            var service = new ReportGeneratorService();
            return service.UpdateReportGenerator(request);
        }

        public CustomReportServiceResponse GetCustomReport(CustomReportServiceRequest request)
        {
            var service = new ReportGeneratorService();
            return service.GetCustomReport(request);
        }

        // Despite taking the same request type as GetCustomReport, this calls a different service
        // method; what distinguishes the results is decided by ReportGeneratorService.
        public CustomReportServiceResponse GetAllCustomReport(CustomReportServiceRequest request)
        {
            var service = new ReportGeneratorService();
            return service.GetAllCustomReport(request);
        }
        // Returns a raw Stream rather than a response object. The stream comes straight from
        // ReportGeneratorService; nothing here reads, rewinds or disposes it, so its position and
        // lifetime are left to the service and the hosting layer.
        public Stream GetCustomReportTemplate(CustomReportServiceRequest request)
        {
            var service = new ReportGeneratorService();
            return service.GetCustomReportTemplate(request);
        }

        #endregion

        #region saldo transfer requests

        // Saldo transfer requests go through SaldoTransferRequestService for each step: add,
        // cancel, list, status and process. All steps use one request and one response type, so
        // which fields a step needs is determined by the service, not by the signature.
        public SaldoTransferRequestResponse AddSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            var service = new SaldoTransferRequestService();
            return service.AddSaldoTransferRequest(request);
        }

        public SaldoTransferRequestResponse CancelSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            var service = new SaldoTransferRequestService();
            return service.CancelSaldoTransferRequest(request);
        }

        // GetAllSaldoTransferRequest and GetSaldoTransferRequests are distinct service calls with
        // the same request type; keep them mapped to their own service methods when editing.
        public SaldoTransferRequestResponse GetAllSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            var service = new SaldoTransferRequestService();
            return service.GetAllSaldoTransferRequest(request);
        }

        public SaldoTransferRequestResponse GetSaldoTransferRequests(SaldoTransferRequestRequest request)
        {
            var service = new SaldoTransferRequestService();
            return service.GetSaldoTransferRequests(request);
        }

        public SaldoTransferRequestResponse GetSaldoTransferRequestStatus(SaldoTransferRequestRequest request)
        {
            var service = new SaldoTransferRequestService();
            return service.GetSaldoTransferRequestStatus(request);
        }
        // Processing is a separate call from adding, so a transfer request is created and later
        // processed by two unrelated service instances; any state linking them must be stored
        // outside this class.
        public SaldoTransferRequestResponse ProcessSaldoTransferRequest(SaldoTransferRequestRequest request)
        {
            var service = new SaldoTransferRequestService();
            return service.ProcessSaldoTransferRequest(request);
        }
        #endregion

        #region work plans

        // Lists work plan templates without any request, so no filter can be passed from the
        // caller through this operation.
        public WorkPlanResponse GetAllTemplates() 
        {
            var service = new WorkPlanService();
            return service.GetAllTemplates();
        }

        // Template operations (get, create, update, recalculate, delete) and work plan operations
        // below all share WorkPlanRequest and WorkPlanResponse and are served by WorkPlanService.
        public WorkPlanResponse GetTemplate(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.GetTemplate(request);
        }

        public WorkPlanResponse CreateTemplate(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.CreateTemplate(request);
        }

        public WorkPlanResponse UpdateTemplate(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.UpdateTemplate(request);
        }

        // Recalculation is exposed separately from UpdateTemplate; updating a template here does
        // not trigger a recalculation, since each method makes exactly one service call.
        public WorkPlanResponse RecalculateTemplate(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.RecalculateTemplate(request);
        }
        public WorkPlanResponse DeleteTemplate(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.DeleteTemplate(request);
        }
        
        // Single work plan lookup; GetUsersWorkPlans and GetAllUsersWorkPlanStatistics below take
        // the same request type but call different service methods and may read different fields
        // of it.
        public WorkPlanResponse GetWorkPlan(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.GetWorkPlan(request);
        }

        public WorkPlanResponse GetAllUsersWorkPlanStatistics(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.GetAllUsersWorkPlanStatistics(request);
        }

        public WorkPlanResponse GetUsersWorkPlans(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.GetUsersWorkPlans(request);
        }

        // Create, update and delete of work plans mirror the template operations above, each with
        // its own service instance and no transaction spanning calls at this level.
        public WorkPlanResponse CreateWorkPlan(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.CreateWorkPlan(request);
        }

        public WorkPlanResponse UpdateWorkPlan(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.UpdateWorkPlan(request);
        }

        public WorkPlanResponse DeleteWorkPlan(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.DeleteWorkPlan(request);
        }

        #region reports

        // Printing goes through WorkPlanService but returns a ReportServiceResponse from the
        // reports namespace instead of a WorkPlanResponse, so callers handle it like other report
        // results.
        public ReportServiceResponse PrintWorkPlan(WorkPlanRequest request)
        {
            var service = new WorkPlanService();
            return service.PrintWorkPlan(request);
        }

        #endregion

        #endregion

        #region drive routes
        // Drive route operations (get one, get all, announce, remove) are forwarded to
        // DriveRoutesService with a DriveRoutesServiceRequest.
        public DriveRoutesServiceResponse GetRouteForUser(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.GetRouteForUser(request);
        }

        public DriveRoutesServiceResponse GetAllRoutesForUser(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.GetAllRoutesForUser(request);
        }

        public DriveRoutesServiceResponse AnnounceRouteForUser(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.AnnounceRouteForUser(request);
        }
        public DriveRoutesServiceResponse RemoveRouteForUser(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.RemoveRouteForUser(request);
        }

        #region receipt

        // Route receipts are listed, added, updated and deleted through the same
        // DriveRoutesService and request type as the routes themselves.
        public DriveRoutesServiceResponse GetRouteReceipts(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.GetRouteReceipts(request);
        }

        public DriveRoutesServiceResponse AddRouteReceipt(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.AddRouteReceipt(request);
        }

        public DriveRoutesServiceResponse UpdateRouteReceipt(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.UpdateRouteReceipt(request);
        }

        public DriveRoutesServiceResponse DeleteRouteReceipt(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.DeleteRouteReceipt(request);
        }
        
        // Hands back the receipt document as a Stream produced by DriveRoutesService; as with the
        // report template, this method neither buffers nor disposes it.
        public Stream GetRouteReceiptDocument(DriveRoutesServiceRequest request)
        {
            var service = new DriveRoutesService();
            return service.GetRouteReceiptDocument(request);
        }
        // Unlike the other operations here, this takes the document body as a Stream plus a
        // separate integer id instead of a request object. Both are passed to the service
        // unchanged; nothing here checks the id or reads the stream.
        public DriveRoutesServiceResponse SaveRouteReceiptDocument(Stream stream, int id)
        {
            var service = new DriveRoutesService();
            return service.SaveRouteReceiptDocument(stream, id);
        }

        #endregion
        
        #endregion

        #region ta trace 

        // Returns TA change history for a user from TaTraceService, the only operation in the
        // trace region.
        public TATraceResponse GetUserChanges(TATraceRequest request)
        {
            var service = new TaTraceService();
            return service.GetUserChanges(request);
        }

        #endregion
      
        #endregion

        #region addon modules
        #region addon users login

        // Login is the one operation that builds AddonUserLogin with an argument, false;
        // UserLogout and GetUserSessionData use the parameterless constructor. Changing either
        // constructor call changes how that instance is set up, so keep the difference when
        // editing.
        public AddonUsersLoginServiceResponse UserLogin(AddonUsersLoginServiceRequest request)
        {
            var service = new AddonUserLogin(false);
            return service.UserLogin(request);
        }

        // Logout forwards the request to a parameterless AddonUserLogin; there is no session
        // object held in this class, so the session must be identified by the service itself.
        public AddonUsersLoginServiceResponse UserLogout(AddonUsersLoginServiceRequest request)
        {
            var service = new AddonUserLogin();
            return service.UserLogout(request);
        }

        // Takes no request; the session data returned is whatever AddonUserLogin resolves for the
        // current call.
        public AddonUsersLoginServiceResponse GetUserSessionData()
        {
            var service = new AddonUserLogin();
            return service.GetUserSessionData();
        }

        #endregion

        #region addon ta user stats

        // User statistics and leave announce operations below all go through
        // AddonTAUserStatsService, one new instance per call.
        public AddonTAUserStatsResponse GetTAUserStats(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.GetTAUserStats(request);
        }

        // Returns a UsersServiceResponse from the users service namespace, written relative to
        // Fentevo.Rest, rather than an addon-specific response type.
        public Services.Users.UsersServiceResponse GetTAUserList()
        {
            var service = new AddonTAUserStatsService();
            return service.GetTAUserList();
        }

        // Submitting a leave announce uses AddonTAUserStatsRequest, while cancelling and
        // processing use AddonsProcessLeaveAnnounceRequest; callers must send the matching request
        // type for each step.
        public AddonLeaveAnnounceResponse LeaveAnnounce(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.LeaveAnnounce(request);
        }

        public AddonLeaveAnnounceResponse CancelLeaveAnnounce(AddonsProcessLeaveAnnounceRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.CancelLeaveAnnounce(request);
        }

        public AddonLeaveAnnounceResponse GetLeaveAnnounceStatus(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.GetLeaveAnnounceStatus(request);
        }

        public AddonLeaveAnnounceResponse GetPendingLeaveAnnounces(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.GetPendingLeaveAnnounces(request);
        }

        // Returns absence and permit announces together in an AddonTAUserStatsResponse, unlike the
        // leave announce calls around it, which return AddonLeaveAnnounceResponse.
        public AddonTAUserStatsResponse GetAbsenceAndPremitAnnounces(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.GetAbsenceAndPremitAnnounces(request);
        }

        // Processes leave announces, the counterpart to GetPendingLeaveAnnounces; the two are
        // independent calls, so the list a caller acts on may differ from what the service finds
        // at processing time.
        public AddonLeaveAnnounceResponse ProcessLeaveAnnounces(AddonsProcessLeaveAnnounceRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.ProcessLeaveAnnounces(request);
        }

        public AddonLeaveAnnounceResponse GetThirdAddressees(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.GetThirdAddressees(request);
        }

        // Absence days come back in their own AddonAbsenceDaysResponse type, built entirely by
        // AddonTAUserStatsService from the given request.
        public AddonAbsenceDaysResponse GetAbsenceDays(AddonTAUserStatsRequest request)
        {
            var service = new AddonTAUserStatsService();
            return service.GetAbsenceDays(request);
        }
        #endregion
        #endregion
    }
    #endregion
}
