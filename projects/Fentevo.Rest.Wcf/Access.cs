/*
 * Exposes one endpoint class, Access, that implements a long list of service contracts and hands
 * each incoming call to a domain service class. Every method here builds a new service object,
 * calls the service method of the same name with the arguments unchanged, and returns that result
 * as is, so no state is shared between calls through this class. Nothing here checks arguments or
 * catches exceptions, so null requests, validation and errors are handled by the services or reach
 * the caller. The two asynchronous methods await the service task and pass its result on.
 */
using Fentevo.Rest.Services.Departments;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Services.AdminDashboard;
using Fentevo.Rest.Services.Admins;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Access;
using Fentevo.Rest.Services.Access.Revisions;
using Fentevo.Rest.Services.Regions;
using Fentevo.Rest.Services.Http;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Services.Polling;
using Fentevo.Rest.Services.Login;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Trace;
using Fentevo.Rest.Services.Views;
using System.IO;
using Fentevo.Rest.Services.Holidays;
using Fentevo.Rest.Services.Counters;
using Fentevo.Rest.Services.Conditions;
using Fentevo.Rest.Services.Macros;
using Fentevo.Rest.Services.FuncGroups;
using Fentevo.Rest.Services.Exports;
using Fentevo.Rest.Services.Imports;
using Fentevo.Rest.Services.UserList;
using Fentevo.Rest.Services.SensorViews;
using Fentevo.Rest.Services.ControllerFunctions;
using Fentevo.Rest.Services.Notifications;
using Fentevo.Rest.Services.UserCards;
using Fentevo.Rest.Services.AnprCamera;
using Fentevo.Rest.Services.CodeRegisters;
using Fentevo.Rest.Services.Apps.Crm;
using Fentevo.Rest.Services.Statistics;
using Fentevo.Rest.Services.UsersSaldo;
using Fentevo.Rest.Services.TA.WOCalendarsEditor;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using Fentevo.Rest.Services.TA.TAKit;
using Fentevo.Rest.Services.TA.CustumReport;
using Fentevo.Rest.Services.SaldoTransferRequests;
using Fentevo.Rest.Services.TA.WorkPlanning;
using Fentevo.Rest.Services.TA.DriveRoutes;
using Fentevo.Rest.Services.TA.TaTrace;
using Fentevo.Rest.Services.AddonModules.UsersLogin;
using Fentevo.Rest.Services.AddonModules.TAUserStats;
using Fentevo.Rest.Services.AddonModules.Permits;
using Fentevo.Rest.Services.AddonModules.FrontDesk;
using Fentevo.Rest.Services.AddonModules.eVem;
using Fentevo.Rest.Services.AddonModules.PresenceAnnounces;
using Fentevo.Rest.Services.AddonModules.TaCorrections;
using Fentevo.Rest.Services.Apps.EPurseSetCard;
using Fentevo.Rest.Services.Apps.TAPresentMonitor;
using Fentevo.Rest.Services.Apps.Lunch;
using Fentevo.Rest.Services.Apps.Hotel;
using Fentevo.Rest.Services.Apps.ScreenKeypads;
using System.Threading.Tasks;

namespace Fentevo.Rest
{

    public partial class Access :
        IAccess,
        IDepartmentsService,
        IHttpServerService,
        IUsersService,
        IAdminDashboardService,
        IAdminsService,
        ITimetablesService,
        IPlacesService,
        IAccessService,
        IAccessRevisionsService,
        IRegionsService,
        ICountriesService,
        ITimeZonesService,
        IHardwareService,
        IReportService,
        IPollService,
        ILoginService,
        IMonitorService,
        IViewsService,
        IHolidaysService,
        ICountersService,
        IConditionsService,
        IMacrosService,
        IFuncGroupsService,
        IExportService,
        IImportService,
        IUserListService,
        ISensorViewsService,
        ITraceService,
        IControllerFunctionsService,
        INotificationsService,
        IUserCardsService,
        IAnprCameraService,
        IPartnerTypeService,
        IPartnerContactTypeService,
        IPaymentTypeService,
        IDeliveryTypeService,
        IPartnersService,
        IPartnerContactsService,
        IPartnerAddressesService,
        IPhoneCallsService,
        IWorkTasksService,
        IWorkTaskTypesService,
        IWorkTaskMessagesService,
        ITagDefinitionsService,
        IRecordedTimesService,
        IMailService,
        IStatisticsService,
        IUsersSaldoService,
        IWOCalendarsEditor,
        ITAEventsEditor,
        ITAKitService,
        ICustomReportService,
        ISaldoTransferRequestService,
        IWorkPlanService,
        IDriveRoutesService,
        ITATraceService,
        IAddonUserLogin,
        IAddonTAUserStatsService,
        IAddonPermitsService,
        IAddonFrontDeskService,
        IAddoneVemService,
        IAddonPresenceAnnounceService,
        IAddonTaCorrectionsService,
        IAppEPurseSetCardService,
        ITAPresentMonitorService,
        ILunchService,
        IHotelService,
        IScreenKeypadsService
    {
        #region IDepartmentsService members

        // GetGroups takes no request, so the department list it returns depends only on
        // DepartmentsService's own lookup.
        public DepartmentsServiceResponse GetGroups()
        {
            // A fresh DepartmentsService is created on every call, as in every method in this
            // class, so nothing is cached between requests at this layer; any state that must
            // outlive a call has to live inside the service.
            var service = new DepartmentsService();
            return (service.GetGroups());
        }
        // Add, Delete and Update are implicit interface implementations with generic names;
        // because the class implements many contracts, any other listed contract that declares the
        // same name and parameter type is satisfied by this same method.
        public DepartmentsServiceResponse Add(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.Add(request));
        }
        public DepartmentsServiceResponse Delete(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.Delete(request));
        }
        public DepartmentsServiceResponse Update(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.Update(request));
        }

        // UpdateSubuint keeps the spelling of both the service method and the contract member it
        // implements; renaming it here alone would leave that member unimplemented and the class
        // would not compile.
        public DepartmentsServiceResponse UpdateSubuint(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.UpdateSubuint(request));
        }

        public DepartmentsServiceResponse UpdateCompany(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.UpdateCompany(request));
        }

        // GetSubunites keeps its spelling for the same reason as UpdateSubuint.
        public DepartmentsServiceResponse GetSubunites(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.GetSubunites(request));
        }

        public DepartmentsServiceResponse GetCompanies(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.GetCompanies(request));
        }

        // The request is passed on untouched; whatever rules govern the new parent are applied
        // inside DepartmentsService, since this method adds no checks of its own.
        public DepartmentsServiceResponse ChangeDepartmentParent(DepartmentsServiceRequest request)
        {
            var service = new DepartmentsService();
            return (service.ChangeDepartmentParent(request));
        }
        #endregion


        #region IHttpServerService members
        // HttpServer takes no arguments; the stream from HTTPServerService is handed straight back
        // without being read or disposed, so its lifetime belongs to whoever called this method.
        public Stream HttpServer()
        {
            var service = new HTTPServerService();
            return (service.HttpServer());
        }

        // HttpFileServer serves a document by name alone; each variant below adds one more folder
        // segment in front of the document name.
        public Stream HttpFileServer(string documentName)
        {
            var service = new HTTPServerService();
            return service.HttpFileServer(documentName);
        }

        // Segments are passed by position: folder "docs", subfolder "img" and document "a.png"
        // reach the service as ("docs", "img", "a.png"), and the service decides how they form a
        // path.
        public Stream HttpFolderFolderFileServer(string folderName, string subfolderName, string documentName)
        {
            var service = new HTTPServerService();
            return (service.HttpFolderFolderFileServer(folderName, subfolderName, documentName));
        }

        // All parameters are strings, so swapping two of them would still compile; keep the order
        // folderName, subfolderName, subfolderName1, documentName exactly as the service expects.
        public Stream HttpFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string documentName)
        {
            var service = new HTTPServerService();
            return (service.HttpFolderFolderFolderFileServer(folderName, subfolderName, subfolderName1, documentName));
        }

        // Four folder segments; subfolderName2 comes after subfolderName1, and the document name
        // is always last.
        public Stream HttpFolderFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string subfolderName2, string documentName)
        {
            var service = new HTTPServerService();
            return (service.HttpFolderFolderFolderFolderFileServer(folderName, subfolderName, subfolderName1, subfolderName2, documentName));
        }

        // Five folder segments, the deepest variant shown; a deeper path needs another method of
        // this shape, since nothing here splits a path string.
        public Stream HttpFolderFolderFolderFolderFolderFileServer(string folderName, string subfolderName, string subfolderName1, string subfolderName2, string subfolderName3, string documentName)
        {
            var service = new HTTPServerService();
            return (service.HttpFolderFolderFolderFolderFolderFileServer(folderName, subfolderName, subfolderName1, subfolderName2, subfolderName3, documentName));
        }

        // HttpFolderFileServer is the one-folder case: folderName then documentName.
        public Stream HttpFolderFileServer(string folderName, string documentName)
        {
            var service = new HTTPServerService();
            return (service.HttpFolderFileServer(folderName, documentName));
        }

        // Upload methods return nothing, so a caller learns of failure only through an exception;
        // fileContents is passed to the service without being read or closed here.
        public void HttpUploadFile(string folderName, string fileName, Stream fileContents)
        {
            HTTPServerService service = new HTTPServerService();
            service.HttpUploadFile(folderName, fileName, fileContents);
        }

        // HttpUploadJsonFile takes no folder argument, so where the file is stored is decided by
        // the service.
        public void HttpUploadJsonFile(string fileName, Stream fileContents)
        {
            HTTPServerService service = new HTTPServerService();
            service.HttpUploadJsonFile(fileName, fileContents);
        }

        // x and y arrive as strings and are forwarded without parsing; any conversion to numbers,
        // and any failure on text that is not numeric, happens in the service.
        public void HttpUploadImage(string folderName, string fileName, string x, string y, Stream fileContents)
        {
            HTTPServerService service = new HTTPServerService();
            service.HttpUploadImage(folderName, fileName, x, y, fileContents);
        }

        // placeId is also a string; the service turns it into an image stream, which the caller
        // then owns.
        public Stream HttpGetImageFromPlace(string placeId)
        {
            var service = new HTTPServerService();
            return (service.HttpGetImageFromPlace(placeId));
        }
        #endregion

        #region IUserService Members
        // Get is the general user query; MinimalUsersGet below takes the same request type but
        // returns the smaller UsersServiceMinimalGetResponse.
        public UsersServiceResponse Get(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.Get(request));
        }
        public UsersServiceMinimalGetResponse MinimalUsersGet(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.MinimalUsersGet(request));
        }

        public UsersServiceResponse Move(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.Move(request));
        }

        public UsersServiceResponse AddUser(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.AddUser(request));
        }

        // AddMultipleUsers takes a single UsersServiceRequest, like AddUser; how many users are
        // added is defined by the request's content, not by this signature.
        public UsersServiceResponse AddMultipleUsers(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.AddMultipleUsers(request));
        }

        public UsersServiceResponse DeleteUser(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.DeleteUser(request));
        }
        // GetUserAccesses reads access data through the same request type used for writing users,
        // so the service decides which request fields it uses.
        public UsersServiceResponse GetUserAccesses(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.GetUserAccesses(request));
        }

        public UsersServiceResponse UpdateUser(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.UpdateUser(request));
        }

        public UsersServiceResponse SetCard(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.SetCard(request));
        }

        public UsersServiceResponse AddAccess(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.AddAccess(request));
        }

        public UsersServiceResponse SetUsersGroup(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.SetUsersGroup(request));
        }

        public UsersServiceResponse SetUsersTimeAttendance(UsersServiceRequest request)
        {
            var service = new UsersService();
            return service.SetUsersTimeAttendance(request);
        }

        public UsersServiceResponse SetAlternativeActionState(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.SetAlternativeActionState(request));
        }

        // SetUsersCards is the only method in this region that takes UsersCardServiceRequest
        // instead of UsersServiceRequest.
        public UsersServiceResponse SetUsersCards(UsersCardServiceRequest request)
        {
            var service = new UsersService();
            return (service.SetUsersCards(request));
        }
        // GetAvailableMobileCards and GetCustomFields below take no request, so their results
        // depend only on the service.
        public UsersServiceResponse GetAvailableMobileCards()
        {
            var service = new UsersService();
            return (service.GetAvailableMobileCards());
        }

        public UsersServiceResponse SetUserPassword(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.SetUserPassword(request));
        }

        // UpdateUserAccessesAndGroup is a single service call, separate from AddAccess and
        // SetUsersGroup above; it is not built from those two methods here.
        public UsersServiceResponse UpdateUserAccessesAndGroup(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.UpdateUserAccessesAndGroup(request));
        }

        public UsersServiceCustomFieldsResponse GetCustomFields()
        {
            var service = new UsersService();
            return (service.GetCustomFields());
        }

        // ReadCardNumber is asynchronous: it awaits the service task and returns its result, so
        // the calling thread is not blocked while the read runs, and any exception from the
        // service surfaces when the returned task is awaited.
        public async Task<UsersServiceResponse> ReadCardNumber(UsersServiceRequest request)
        {
            var srv = new UsersService();
            return await srv.ReadCardNumber(request);
        }

        // AddUsersGroup and RemoveUsersGroup each map to their own service method, separate from
        // SetUsersGroup.
        public UsersServiceResponse AddUsersGroup(UsersServiceRequest request)
        {
            var service = new UsersService();
            return service.AddUsersGroup(request);
        }

        public UsersServiceResponse RemoveUsersGroup(UsersServiceRequest request)
        {
            var service = new UsersService();
            return service.RemoveUsersGroup(request);
        }

        public UsersServiceResponse SetDepartment(UsersServiceRequest request)
        {
            var service = new UsersService();
            return service.SetDepartment(request);
        }
        #endregion

        #region IUserCardsService members

        // These methods implement the user-cards contract but are backed by UsersService, not
        // UserCardsService, so their behaviour is changed in UsersService.
        public UsersServiceResponse GetAllUserCards(UsersServiceRequest request)
        {
            // The service is created inline and dropped after the call, the same lifetime as the
            // named local variables used elsewhere.
            return new UsersService().GetAllUserCards(request);
        }

        public UsersServiceResponse AddUserCard(UsersServiceRequest request)
        {
            return new UsersService().AddUserCard(request);
        }

        public UsersServiceResponse EditUserCard(UsersServiceRequest request)
        {
            return new UsersService().EditUserCard(request);
        }

        public UsersServiceResponse DeleteUserCard(UsersServiceRequest request)
        {
            return new UsersService().DeleteUserCard(request);
        }

        // GetUserDetails and SaveUserDetails form a read and write pair over the same request
        // type.
        public UsersServiceResponse GetUserDetails(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.GetUserDetails(request));
        }

        public UsersServiceResponse SaveUserDetails(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.SaveUserDetails(request));
        }
        public UsersServiceResponse GetAllCardsForUser(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.GetAllCardsForUser(request));

        }
        // GetAllCRMUsers returns the minimal response type, like MinimalUsersGet, rather than the
        // full UsersServiceResponse.
        public UsersServiceMinimalGetResponse GetAllCRMUsers(UsersServiceRequest request)
        {
            var service = new UsersService();
            return (service.GetAllCRMUsers(request));
        }
        #endregion


        #region IUserCards members

        // This region uses UserCardsService. The two setters construct it with false while
        // GetUnusedCardNumber uses the parameterless constructor, so keep each call's constructor
        // as it is when editing, because the argument selects a different way of building the
        // service.
        public UserCardsServiceResponse SetUserMobileCard(UserCardsServiceRequest request)
        {
            var service = new UserCardsService(false);
            return (service.SetUserMobileCard(request));
        }

        // Built with false, exactly as in SetUserMobileCard.
        public UserCardsServiceResponse SetEncryptedUserCard(UserCardsServiceRequest request)
        {
            var service = new UserCardsService(false);
            return (service.SetEncryptedUserCard(request));
        }

        // GetUnusedCardNumber returns a bare string rather than a response object, so there is no
        // status field for the caller to inspect.
        public string GetUnusedCardNumber()
        {
            var service = new UserCardsService();
            return (service.GetUnusedCardNumber());
        }
        #endregion

        #region IAdminDashboard members
        // RecoverProtocolCard awaits the service task, so the caller gets a task and sees any
        // service exception when it awaits that task.
        public async Task<AdminDashboardResponse> RecoverProtocolCard(AdminDashboardRequest request)
        {
            var service = new AdminDashboardService();
            return (await service.RecoverProtocolCard(request));
        }

        // GetAdminDashboardItems takes no request; the dashboard content is chosen entirely by the
        // service.
        public AdminDashboardResponse GetAdminDashboardItems()
        {
            var service = new AdminDashboardService();
            return (service.GetAdminDashboardItems());
        }

        public AdminDashboardResponse GetCodeksLicenseData()
        {
            var service = new AdminDashboardService();
            return (service.GetCodeksLicenseData());
        }

        // The upgrade request comes back as a Stream, which is returned unread, so the caller owns
        // it as with the HTTP methods.
        public Stream GetCodeksUpgradeRequest()
        {
            var service = new AdminDashboardService();
            return (service.GetCodeksUpgradeRequest());
        }
        #endregion

        #region IAdminsService members

        // GetAdmins takes no request, while the other admin methods take AdminsServiceRequest.
        public AdminsServiceResponse GetAdmins()
        {
            var service = new AdminsService();
            return (service.GetAdmins());
        }
        public AdminsServiceResponse CreateAdmin(AdminsServiceRequest request)
        {
            var service = new AdminsService();
            return (service.CreateAdmin(request));
        }
        public AdminsServiceResponse DeleteAdmin(AdminsServiceRequest request)
        {
            var service = new AdminsService();
            return (service.DeleteAdmin(request));
        }
        public AdminsServiceResponse UpdateAdmin(AdminsServiceRequest request)
        {
            var service = new AdminsService();
            return (service.UpdateAdmin(request));
        }

        // Password changes go through SetAdminPassword, a service method of their own, not through
        // UpdateAdmin.
        public AdminsServiceResponse SetAdminPassword(AdminsServiceRequest request)
        {
            var service = new AdminsService();
            return (service.SetAdminPassword(request));
        }
        #endregion

        #region ITimetable members

        // Timetables takes no request and returns the service's full result; GetTimetable below
        // uses its request to select one.
        public TimetablesServiceResponse Timetables()
        {
            var service = new TimetablesService();
            return (service.Timetables());
        }

        public TimetablesServiceResponse GetTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.GetTimetable(request));
        }

        public TimetablesServiceResponse CreateTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.CreateTimetable(request));
        }

        // CopyTimetable and CreateTimetable are separate service calls; a copy is not built from a
        // create here.
        public TimetablesServiceResponse CopyTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.CopyTimetable(request));
        }

        public TimetablesServiceResponse DeleteTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.DeleteTimetable(request));
        }

        public TimetablesServiceResponse UpdateTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();

            return (service.UpdateTimetable(request));
        }


        // SortTimetableIntervals leaves the ordering rule to the service; this method only
        // forwards the request.
        public TimetablesServiceResponse SortTimetableIntervals(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.SortTimetableIntervals(request));
        }

        public TimetablesServiceResponse HideTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.HideTimetable(request));
        }

        public TimetablesServiceResponse CreateInterval(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.CreateInterval(request));
        }

        // DeleteInterval and RemoveInterval call two different service methods; read both in
        // TimetablesService before treating them as the same.
        public TimetablesServiceResponse DeleteInterval(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.DeleteInterval(request));
        }

        public TimetablesServiceResponse RemoveInterval(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.RemoveInterval(request));
        }

        public TimetablesServiceResponse UpdateInterval(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.UpdateInterval(request));
        }

        public TimetablesServiceResponse ToggleHideInterval(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return (service.ToggleHideInterval(request));
        }

        // GetIntervalTypes and GetIntervalTextsForUser share the response type
        // IntervalTypesServiceResponse but call different service methods.
        public IntervalTypesServiceResponse GetIntervalTypes(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return service.GetIntervalTypes(request);
        }

        public IntervalTypesServiceResponse GetIntervalTextsForUser(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return service.GetIntervalTextsForUser(request);
        }

        // GetAllIntervals takes no request and returns IntervalsListServiceResponse, a list type
        // distinct from the interval-type responses.
        public IntervalsListServiceResponse GetAllIntervals()
        {
            var service = new TimetablesService();
            return service.GetAllIntervals();
        }

        // One type serves as both request and response for interval positions, so callers should
        // read the result from the return value, not from the object they sent.
        public IntervalPositionRequestAndResponse SetIntervalsPositions(IntervalPositionRequestAndResponse request)
        {
            var service = new TimetablesService();
            return service.SetIntervalsPositions(request);
        }
        public IntervalPositionRequestAndResponse GetIntervalsPositions(IntervalPositionRequestAndResponse request)
        {
            var service = new TimetablesService();
            return service.GetIntervalsPositions(request);
        }
        // CopyInterval and AddIntervalToTimetable below work on intervals through
        // TimetablesServiceRequest, like the other interval methods.
        public TimetablesServiceResponse CopyInterval(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return service.CopyInterval(request);
        }

        public TimetablesServiceResponse AddIntervalToTimetable(TimetablesServiceRequest request)
        {
            var service = new TimetablesService();
            return service.AddIntervalToTimetable(request);
        }

        // Keypad button operations are backed by TimetablesService, not a separate keypad service,
        // so changes to them belong there.
        public KeypadButtonResponse GetKeypadButtons(KeypadButtonRequest request)
        {
            var service = new TimetablesService();
            return (service.GetKeypadButtons(request));

        }
        // GetKeypadButtonsForUser takes the same KeypadButtonRequest as GetKeypadButtons; how it
        // filters for a user is decided by the service.
        public KeypadButtonResponse GetKeypadButtonsForUser(KeypadButtonRequest request)
        {
            var service = new TimetablesService();
            return (service.GetKeypadButtonsForUser(request));

        }
        // SaveKeypadButton and DeleteKeypadButton both return KeypadButtonResponse, so callers
        // check that object for the outcome.
        public KeypadButtonResponse SaveKeypadButton(KeypadButtonRequest request)
        {
            var service = new TimetablesService();
            return (service.SaveKeypadButton(request));
        }

        public KeypadButtonResponse DeleteKeypadButton(KeypadButtonRequest request)
        {
            var service = new TimetablesService();
            return (service.DeleteKeypadButton(request));
        }

        #endregion
    }
}
