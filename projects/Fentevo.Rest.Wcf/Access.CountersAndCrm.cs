/*
 * Exposes counter, condition, function-group, macro, export and import, user-list, ANPR camera,
 * sensor-view, controller-function, notification and CRM operations as members of the partial
 * Access class, which implements the service contracts on its declaration. Every member builds a
 * fresh instance of the matching service class and returns that service's result unchanged.
 * Because of this, these members share no state and no member depends on another having run first.
 * Requests, ids, streams and paging arguments are forwarded in the order received. Nothing here
 * catches exceptions, so any failure inside a service reaches the caller as it was thrown.
 */
using System.Web;
using Fentevo.Rest.Services.Departments;
using Fentevo.Rest.Services.Http;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Services.AdminDashboard;
using Fentevo.Rest.Services.Admins;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Access;
using Fentevo.Rest.Services.Access.Revisions;
using System;
using System.ServiceModel.Description;
using System.Web.UI;
using Fentevo.Rest.Services.Regions;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Services.Polling;
using Fentevo.Rest.Services.Login;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Views;
using Fentevo.Rest.Services.Holidays;
using Fentevo.Rest.Services.Counters;
using Fentevo.Rest.Services.Conditions;
using Fentevo.Rest.Services.Macros;
using Fentevo.Rest.Services.FuncGroups;
using Fentevo.Rest.Services.Exports;
using Fentevo.Rest.Services.Imports;
using Fentevo.Rest.Services.UserList;
using System.ServiceModel.Web;
using System.IO;
using Fentevo.Rest.Services.SensorViews;
using Fentevo.Rest.Services.Trace;
using Fentevo.Rest.Services.ControllerFunctions;
using Fentevo.Rest.Services.Notifications;
using Fentevo.Rest.Services.UserCards;
using Fentevo.Rest.Services.AnprCamera;
using Fentevo.Rest.Services.CodeRegisters;
using Fentevo.Rest.Services.Apps.Crm;
using Fentevo.Domain.CodeRegisters;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain.Crm;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Definitions;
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
    public partial class Access : IAccess, IDepartmentsService, IHttpServerService, IUsersService,
                                   IAdminDashboardService, IAdminsService, ITimetablesService,
                                   IPlacesService, IAccessService, IAccessRevisionsService,
                                   IRegionsService, ICountriesService, ITimeZonesService, IHardwareService,
                                   IReportService, IPollService, ILoginService, IMonitorService,
                                   IViewsService, IHolidaysService, ICountersService, IConditionsService,
                                   IMacrosService, IFuncGroupsService, IExportService, IImportService, IUserListService,
                                   ISensorViewsService, ITraceService, IControllerFunctionsService, INotificationsService,
                                   IUserCardsService, IAnprCameraService, IPartnerTypeService, IPartnerContactTypeService,
                                   IPaymentTypeService, IDeliveryTypeService, IPartnersService, IPartnerContactsService,
                                   IPartnerAddressesService, IPhoneCallsService, IWorkTasksService, IWorkTaskTypesService,
                                   IWorkTaskMessagesService, ITagDefinitionsService, IRecordedTimesService,
                                   IMailService, IStatisticsService, IUsersSaldoService, IWOCalendarsEditor, ITAEventsEditor,
                                   ITAKitService, ICustomReportService, ISaldoTransferRequestService, IWorkPlanService, IDriveRoutesService,
                                   ITATraceService, IAddonUserLogin, IAddonTAUserStatsService, IAddonPermitsService, IAddonFrontDeskService,
                                   IAddoneVemService, IAddonPresenceAnnounceService, IAddonTaCorrectionsService, IAppEPurseSetCardService,
                                   ITAPresentMonitorService, ILunchService, IHotelService, IScreenKeypadsService
    {

        #region Counters

        // Forwards the request untouched. Any validation of the new counter's fields can only
        // happen inside CountersService, because this member never reads the request.
        public CountersServiceResponse AddCounter(CountersServiceRequest request)
        {
            // A new CountersService is created for each call and dropped afterwards. Nothing is
            // cached on Access, so concurrent calls to counter members never share a service
            // instance through this class.
            var service = new CountersService();
            return service.AddCounter(request);
        }

        // Deletion follows the same pass-through pattern. The outcome, including any error
        // information, arrives in the returned CountersServiceResponse rather than being checked
        // here.
        public CountersServiceResponse DeleteCounter(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.DeleteCounter(request);
        }

        // The update request goes straight to CountersService.UpdateCounter; this layer does no
        // merging of old and new values.
        public CountersServiceResponse UpdateCounter(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.UpdateCounter(request);
        }

        // SetCountersValue and SetPlaceCounterValues take the same request type but call different
        // service methods. The caller chooses the operation by the endpoint it calls, not by any
        // field checked here.
        public CountersServiceResponse SetCountersValue(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.SetCountersValue(request);
        }

        // Place-level counter values are routed to their own service method. The same
        // CountersServiceRequest shape is reused, so which fields matter is decided by
        // CountersService.
        public CountersServiceResponse SetPlaceCounterValues(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.SetPlaceCounterValues(request);
        }
        // Resetting parking counters is forwarded like every other counter write. It gets no
        // special sequencing or confirmation step at this layer.
        public CountersServiceResponse ResetParkingCounters(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.ResetParkingCounters(request);
        }

        // Takes no request, so the result depends only on what CountersService reads itself. Every
        // call still builds its own service instance.
        public CountersServiceResponse GetLocationCounters()
        {
            var service = new CountersService();
            return service.GetLocationCounters();
        }

        // This member and the next two cover counter on-change conditions: reading the conditions,
        // reading their actions, and adding or updating one. Each call is independent, and no
        // ordering between them is enforced here.
        public CountersServiceResponse GetCounterOnChangeConditions(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.GetCounterOnChangeConditions(request);
        }

        // Reads the actions tied to a counter change condition. Which condition is meant comes
        // from the request, which is passed through unread.
        public CountersServiceResponse GetCounterChangeConditionActions(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.GetCounterChangeConditionActions(request);
        }

        // A single endpoint handles both adding and updating. Whether a call inserts or updates is
        // decided inside CountersService from the request contents.
        public CountersServiceResponse AddUpdateCounterOnChangeCondition(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.AddUpdateCounterOnChangeCondition(request);
        }

        // Reads the conditions linked to place counters. It pairs with SavePlaceCounterConditions
        // below, which takes the same request type.
        public CountersServiceResponse GetPlaceCounterConditions(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.GetPlaceCounterConditions(request);
        }

        // Saves place counter conditions through a fresh CountersService. The call is not tied to
        // an earlier GetPlaceCounterConditions call on the same instance.
        public CountersServiceResponse SavePlaceCounterConditions(CountersServiceRequest request)
        {
            var service = new CountersService();
            return service.SavePlaceCounterConditions(request);
        }
        #endregion

        #region Conditions

        // Condition members mirror the counter ones: a parameterless read plus add, delete and
        // update taking a ConditionsServiceRequest.
        public ConditionsServiceResponse GetConditions()
        {
            var service = new ConditionsService();
            return service.GetConditions();
        }

        // The add request reaches ConditionsService.AddCondition unchanged. The response object is
        // returned exactly as the service built it.
        public ConditionsServiceResponse AddCondition(ConditionsServiceRequest request)
        {
            var service = new ConditionsService();
            return service.AddCondition(request);
        }

        // Deletion is forwarded without any existence check at this layer.
        public ConditionsServiceResponse DeleteCondition(ConditionsServiceRequest request)
        {
            var service = new ConditionsService();
            return service.DeleteCondition(request);
        }

        public ConditionsServiceResponse UpdateCondition(ConditionsServiceRequest request)
        {
            var service = new ConditionsService();
            return service.UpdateCondition(request);
        }
        #endregion

        #region FuncGroups

        // Function-group members each create their own FuncGroupsService. A group added in one
        // call and executed in a later call shares nothing here beyond what the service persists.
        public FuncGroupsServiceResponse GetFuncGroups()
        {
            var service = new FuncGroupsService();
            return service.GetFuncGroups();
        }

        public FuncGroupsServiceResponse AddFuncGroup(FuncGroupsServiceRequest request)
        {
            var service = new FuncGroupsService();
            return service.AddFuncGroup(request);
        }

        public FuncGroupsServiceResponse DeleteFuncGroup(FuncGroupsServiceRequest request)
        {
            var service = new FuncGroupsService();
            return service.DeleteFuncGroup(request);
        }

        public FuncGroupsServiceResponse UpdateFuncGroup(FuncGroupsServiceRequest request)
        {
            var service = new FuncGroupsService();
            return service.UpdateFuncGroup(request);
        }

        // Execution is forwarded like the CRUD members. Any effect on controllers, and any result
        // reporting, is produced by FuncGroupsService.ExecuteFuncGroup.
        public FuncGroupsServiceResponse ExecuteFuncGroup(FuncGroupsServiceRequest request)
        {
            var service = new FuncGroupsService();
            return service.ExecuteFuncGroup(request);
        }

        #endregion

        #region  Macros
        // Macro members name their request parameter r, unlike the other sections. It is forwarded
        // the same way.
        public MacrosServiceResponse GetMacros()
        {
            var service = new MacrosService();
            return service.GetMacros();
        }

        public MacrosServiceResponse AddMacro(MacrosServiceRequest r)
        {
            var service = new MacrosService();
            return service.AddMacro(r);
        }

        public MacrosServiceResponse UpdateMacro(MacrosServiceRequest r)
        {
            var service = new MacrosService();
            return service.UpdateMacro(r);
        }

        public MacrosServiceResponse DeleteMacro(MacrosServiceRequest r)
        {
            var service = new MacrosService();
            return service.DeleteMacro(r);
        }

        // Attaching a macro to a controller and removing it are separate endpoints. Both take the
        // same MacrosServiceRequest, from which the service reads which macro and controller are
        // meant.
        public MacrosServiceResponse AddMacroToController(MacrosServiceRequest r)
        {
            var service = new MacrosService();
            return service.AddMacroToController(r);
        }

        public MacrosServiceResponse RemoveMacroFromController(MacrosServiceRequest r)
        {
            var service = new MacrosService();
            return service.RemoveMacroFromController(r);
        }

        #endregion

        #region Export
        // Export generation is one pass-through call. Whatever output the export produces comes
        // back inside the ExportServiceResponse.
        public ExportServiceResponse GenerateExport(ExportServiceRequest request)
        {
            var service = new ExportService();
            return service.GenerateExport(request);
        }

        #endregion

        #region Import
        // GenerateImport takes a request object, while the two document imports below take a raw
        // Stream and a date instead.
        public ImportServiceResponse GenerateImport(ImportServiceRequest request)
        {
            var service = new ImportService();
            return service.GenerateImport(request);
        }

        // The stream is handed to ImportService without being read, wrapped or disposed here. Its
        // position and lifetime are therefore whatever the caller and ImportService make of them.
        public ImportServiceResponse ImportTADataDocument(Stream stream, DateTime forDate)
        {
            var service = new ImportService();
            // forDate is forwarded as-is, with no time-of-day truncation or time-zone conversion
            // at this layer.
            return service.ImportTADataDocument(stream, forDate);
        }

        // Same shape as ImportTADataDocument, but routed to the leave-document import. Swapping
        // the two endpoints would send a document to the wrong parser.
        public ImportServiceResponse ImportTALeaveDocument(Stream stream, DateTime forDate)
        {
            var service = new ImportService();
            return service.ImportTALeaveDocument(stream, forDate);
        }

        #endregion

        #region UserList

        // User-list members cover reading, combined add or update, deletion, and adding or
        // removing member users. Each builds its own UserListService.
        public UserListServiceResponse GetUserList(UserListServiceRequest request)
        {
            var service = new UserListService();
            return service.GetUserList(request);
        }

        // Add and update share one endpoint. The distinction is made by UserListService from the
        // request.
        public UserListServiceResponse UpdateAddUserList(UserListServiceRequest request)
        {
            var service = new UserListService();
            return service.UpdateAddUserList(request);
        }

        public UserListServiceResponse DeleteUserList(UserListServiceRequest request)
        {
            var service = new UserListService();
            return service.DeleteUserList(request);
        }

        // Adding users to a list and removing them are separate calls. Both use
        // UserListServiceRequest to carry the list and the users.
        public UserListServiceResponse AddUsersToUserList(UserListServiceRequest request)
        {
            var service = new UserListService();
            return service.AddUsersToUserList(request);
        }

        public UserListServiceResponse RemoveUsersFromUserList(UserListServiceRequest request)
        {
            var service = new UserListService();
            return service.RemoveUsersFromUserList(request);
        }

        #endregion

        #region Anpr camera

        // The only asynchronous member here. It awaits the service, so the returned Task
        // completes, or faults with the service's exception, only when ProcessAnprEventAsync
        // finishes.
        public async Task ProcessAnprEventAsync(string placeCode, Stream fileContents)
        {
            var srv = new AnprCameraService();
            // Awaiting here, rather than returning the service task directly, keeps this method's
            // Task tied to the end of the processing. It also lets an exception surface through
            // the await.
            await srv.ProcessAnprEventAsync(placeCode, fileContents);
        }
        #endregion



        #region Sensor view

        // Sensor-view members read, save and delete. A save followed by a read goes through two
        // separate SensorViewsService instances.
        public SensorViewsServiceResponse ReadSensorViews(SensorViewsServiceRequest request)
        {
            var service = new SensorViewsService();
            return service.ReadSensorViews(request);
        }

        public SensorViewsServiceResponse SaveSensorView(SensorViewsServiceRequest request)
        {
            var service = new SensorViewsService();
            return service.SaveSensorView(request);
        }

        public SensorViewsServiceResponse DeleteSensorView(SensorViewsServiceRequest request)
        {
            var service = new SensorViewsService();
            return service.DeleteSensorView(request);
        }
        #endregion

        #region Controller Functions
        // Returns controller functions for the given request in one forwarding call.
        public ControllerFunctionsServiceResponse GetAllControllerFunctions(ControllerFunctionsServiceRequest request)
        {
            var service = new ControllerFunctionsService();
            return service.GetAllControllerFunctions(request);
        }
        #endregion

        #region Notifications

        // Takes no arguments. The set of unconfirmed notifications is whatever
        // NotificationsService selects when called.
        public NotificationsServiceResponse GetUnConfirmedNotifications()
        {
            var service = new NotificationsService();
            return service.GetUnConfirmedNotifications();
        }

        // Confirms one notification by its integer id. No range or zero check is made here before
        // the id reaches the service.
        public NotificationsServiceResponse ConfirmNotification(int notificationId)
        {
            var service = new NotificationsService();
            return service.ConfirmNotification(notificationId);
        }


        #endregion


        #region PartnerType
        // Partner types, partner contact types, payment types and delivery types all follow one
        // pattern: get all, get one by int id, and save a whole entity object.
        public PartnerTypeServiceResponse GetAllPartnerTypes()
        {
            var service = new PartnerTypeService();
            return service.GetAllPartnerTypes();
        }

        public PartnerTypeServiceResponse GetPartnerType(int id)
        {
            var service = new PartnerTypeService();
            return service.GetPartnerType(id);

        }

        // Save takes the domain entity directly rather than a request wrapper. Any choice between
        // insert and update belongs to PartnerTypeService.
        public PartnerTypeServiceResponse SavePartnerType(PartnerType partnerType)
        {
            var service = new PartnerTypeService();
            return service.SavePartnerType(partnerType);

        }
        #endregion

        #region partner Contact Types
        public PartnerContactTypeServiceResponse GetAllPartnerContactTypes()
        {
            var service = new PartnerContactTypeService();
            return service.GetAllPartnerContactTypes();
        }

        public PartnerContactTypeServiceResponse GetPartnerContactType(int id)
        {
            var service = new PartnerContactTypeService();
            return service.GetPartnerContactType(id);

        }

        public PartnerContactTypeServiceResponse SavePartnerContactType(PartnerContactType partnerType)
        {
            var service = new PartnerContactTypeService();
            return service.SavePartnerContactType(partnerType);

        }

        #endregion

        #region Payment Types
        public PaymentTypeServiceResponse GetAllPaymentTypes()
        {
            var service = new PaymentTypeService();
            return service.GetAllPaymentTypes();
        }

        public PaymentTypeServiceResponse GetPaymentType(int id)
        {
            var service = new PaymentTypeService();
            return service.GetPaymentType(id);

        }

        // The payment-type entity is passed to SavePaymentType unchanged.
        public PaymentTypeServiceResponse SavePaymentType(PaymentType partnerType)
        {
            var service = new PaymentTypeService();
            return service.SavePaymentType(partnerType);

        }

        #endregion

        #region Delivery Types
        public DeliveryTypeServiceResponse GetAllDeliveryTypes()
        {
            var service = new DeliveryTypeService();
            return service.GetAllDeliveryTypes();
        }

        public DeliveryTypeServiceResponse GetDeliveryType(int id)
        {
            var service = new DeliveryTypeService();
            return service.GetDeliveryType(id);

        }

        // The delivery-type entity goes to DeliveryTypeService.SaveDeliveryType as received.
        public DeliveryTypeServiceResponse SaveDeliveryType(DeliveryType partnerType)
        {
            var service = new DeliveryTypeService();
            return service.SaveDeliveryType(partnerType);

        }

        #endregion

        #region Partners
        public PartnerServiceResponse GetAllPartners()
        {
            var service = new PartnersService();
            return service.GetAllPartners();
        }

        public PartnerServiceResponse GetPartner(int id)
        {
            var service = new PartnersService();
            return service.GetPartner(id);

        }
        // The six paging arguments are forwarded in the same order. For example, start 20 with
        // length 10 reaches GetPartnersPaged exactly as those two numbers, and no clamping or null
        // check on columns, order or search is done here.
        public PartnerServiceResponse GetPartnersPaged(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start,
            int length, DataTablesSearch search)
        {
            var service = new PartnersService();
            return service.GetPartnersPaged(draw, columns, order, start, length, search);

        }

        public PartnerServiceResponse SavePartner(Partner partnerType)
        {
            var service = new PartnersService();
            return service.SavePartner(partnerType);

        }

        // Deletes a partner by id through a fresh PartnersService. Whether related contacts or
        // addresses are affected is decided by the service.
        public PartnerServiceResponse DeletePartner(int partnerId)
        {
            var service = new PartnersService();
            return service.DeletePartner(partnerId);
        }
        #endregion

        #region Partner contacts
        public PartnerContactServiceResponse GetAllPartnerContacts()
        {
            var service = new PartnerContactsService();
            return service.GetAllPartnerContacts();
        }

        public PartnerContactServiceResponse GetPartnerContact(int id)
        {
            var service = new PartnerContactsService();
            return service.GetPartnerContact(id);
        }

        // Same paging signature and forwarding order as GetPartnersPaged, routed to
        // PartnerContactsService.
        public PartnerContactServiceResponse GetPartnerContactsPaged(int draw, DataTablesColumn[] columns, DataTablesOrder[] order,
            int start, int length, DataTablesSearch search)
        {
            var service = new PartnerContactsService();
            return service.GetPartnerContactsPaged(draw, columns, order, start, length, search);

        }

        public PartnerContactServiceResponse SavePartnerContact(PartnerContact PartnerContactType)
        {
            var service = new PartnerContactsService();
            return service.SavePartnerContact(PartnerContactType);

        }

        public PartnerContactServiceResponse DeletePartnerContact(int partnerContactId)
        {
            var service = new PartnerContactsService();
            return service.DeletePartnerContact(partnerContactId);
        }


        // Lists contacts by the owning partner's id rather than by contact id. Passing a contact
        // id here would ask for a different set.
        public PartnerContactServiceResponse GetContactsForPartner(int partnerId)
        {
            var service = new PartnerContactsService();
            return service.GetContactsForPartner(partnerId);
        }
        #endregion

        #region Partner addresses
        public PartnerAddressServiceResponse GetAllPartnerAddresses()
        {
            var service = new PartnerAddressesService();
            return service.GetAllPartnerAddresses();
        }

        public PartnerAddressServiceResponse GetPartnerAddress(int id)
        {
            var service = new PartnerAddressesService();
            return service.GetPartnerAddress(id);
        }

        // Addresses support get all, get by id and save, with no delete endpoint in this section.
        public PartnerAddressServiceResponse SavePartnerAddress(PartnerAddress PartnerAddressType)
        {
            var service = new PartnerAddressesService();
            return service.SavePartnerAddress(PartnerAddressType);

        }
        #endregion

        #region Phone calls
        // Phone-call search uses the same paging arguments as the partner searches, forwarded
        // unchanged to PhoneCallsService.
        public PhoneCallServiceResponse PhoneCallPagedSearch(int draw, DataTablesColumn[] columns, DataTablesOrder[] order,
            int start, int length, DataTablesSearch search)
        {
            var service = new PhoneCallsService();
            return service.PhoneCallPagedSearch(draw, columns, order, start, length, search);
        }

        public PhoneCallServiceResponse GetCall(int callId)
        {
            var service = new PhoneCallsService();
            return service.GetCall(callId);
        }

        // forUser and ongoing are passed straight through. The filtering they imply is applied by
        // PhoneCallsService.GetCalls.
        public PhoneCallServiceResponse GetCalls(int forUser, bool ongoing)
        {
            var service = new PhoneCallsService();
            return service.GetCalls(forUser, ongoing);
        }

        public PhoneCallServiceResponse SavePhoneCall(PhoneCall call)
        {
            var service = new PhoneCallsService();
            return service.SavePhoneCall(call);

        }

        #endregion

        #region Worktasks
        // Same as the other paged searches plus searchTables, an array forwarded without
        // inspection as the last argument.
        public WorkTaskServiceResponse WorkTaskPagedSearch(int draw, DataTablesColumn[] columns, DataTablesOrder[] order,
            int start, int length, DataTablesSearch search, string[] searchTables)
        {
            var service = new WorkTasksService();
            return service.WorkTaskPagedSearch(draw, columns, order, start, length, search, searchTables);
        }

        public WorkTaskServiceResponse GetWorkTask(int workTaskId)
        {
            var service = new WorkTasksService();
            return service.GetWorkTask(workTaskId);
        }

        // The argument order here is workTaskId, length, start, with length before start, unlike
        // the paged searches. Because they are forwarded positionally, a caller swapping them
        // would get a different slice of the timeline.
        public WorkTaskServiceResponse GetWorkTaskTimeline(int workTaskId, int length, int start)
        {
            var service = new WorkTasksService();
            return service.GetWorkTaskTimeline(workTaskId, length, start);
        }

        public WorkTaskServiceResponse SaveWorkTask(WorkTask workTask)
        {
            var service = new WorkTasksService();
            return service.SaveWorkTask(workTask);
        }

        // Archive, delete and restore each take only the work task id. Each runs through its own
        // WorkTasksService, so any link between archiving and later restoring is kept by the
        // service, not here.
        public WorkTaskServiceResponse ArchiveWorkTask(int workTaskId)
        {
            var service = new WorkTasksService();
            return service.ArchiveWorkTask(workTaskId);
        }

        public WorkTaskServiceResponse DeleteWorkTask(int workTaskId)
        {
            var service = new WorkTasksService();
            return service.DeleteWorkTask(workTaskId);
        }

        // Restore is forwarded like archive and delete. No check is made at this layer that the
        // task was archived first.
        public WorkTaskServiceResponse RestoreWorkTask(int workTaskId)
        {
            var service = new WorkTasksService();
            return service.RestoreWorkTask(workTaskId);
        }
        #endregion

    }
}
