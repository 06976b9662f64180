using System.ServiceModel;
using Fentevo.Rest.Services.Departments;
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

namespace Fentevo.Rest
{
    /// <summary>
    /// The contract of the Access host's one endpoint (TorlaTia.exe.config): it joins every service contract that
    /// Access implements, so all their UriTemplates answer on the same address, as web endpoints of different
    /// contracts cannot share one.
    /// </summary>
    [ServiceContract]
    interface IAccess :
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
    }
}
