/*
 * Exposes work task, work task message, tag definition, recorded time, work task type, received
 * mail, statistics, users saldo, WO calendar and TA event editor operations on the Access endpoint
 * class by forwarding each call to a matching service class. Every method shown creates a new
 * service instance, passes its arguments on unchanged and returns that instance's result. No
 * service object or state is shared between calls or between methods of this part of the class.
 * Nothing is validated, caught or translated here, so null, zero or out-of-range values reach the
 * service as received, and any exception from a service reaches the caller. The one asynchronous
 * member awaits its service task rather than blocking on it.
 */
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.IO;
using Fentevo.Rest.Services.Access;
using Fentevo.Rest.Services.Access.Revisions;
using Fentevo.Rest.Services.AdminDashboard;
using Fentevo.Rest.Services.Admins;
using Fentevo.Rest.Services.CodeRegisters;
using Fentevo.Rest.Services.Departments;
using Fentevo.Rest.Services.Http;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Regions;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Services.Users;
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
using Fentevo.Rest.Services.SensorViews;
using Fentevo.Rest.Services.Trace;
using Fentevo.Rest.Services.ControllerFunctions;
using Fentevo.Rest.Services.Notifications;
using Fentevo.Rest.Services.UserCards;
using System.Threading.Tasks;
using Fentevo.Rest.Services.AnprCamera;
using Fentevo.Rest.Services.Apps.Crm;
using Fentevo.Rest.Services.Statistics;
using Fentevo.Rest.Services.UsersSaldo;
using Fentevo.Rest.Services.TA.WOCalendarsEditor;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using Fentevo.Rest.Services.TA.TAKit;
using Fentevo.Rest.Services.TA.CustumReport;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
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
    #region Access Class

    public partial class Access : IAccess, IDepartmentsService, IHttpServerService, IUsersService, IAdminDashboardService, IAdminsService, ITimetablesService, IPlacesService,
     IAccessService, IAccessRevisionsService, IRegionsService, ICountriesService, ITimeZonesService, IHardwareService, IReportService, IPollService, ILoginService, IMonitorService,
     IViewsService, IHolidaysService, ICountersService, IConditionsService, IMacrosService, IFuncGroupsService, IExportService, IImportService, IUserListService, ISensorViewsService,
     ITraceService, IControllerFunctionsService, INotificationsService, IUserCardsService, IAnprCameraService, IPartnerTypeService, IPartnerContactTypeService, IPaymentTypeService,
     IDeliveryTypeService, IPartnersService, IPartnerContactsService, IPartnerAddressesService, IPhoneCallsService, IWorkTasksService, IWorkTaskTypesService, IWorkTaskMessagesService,
     ITagDefinitionsService, IRecordedTimesService, IMailService, IStatisticsService, IUsersSaldoService, IWOCalendarsEditor, ITAEventsEditor, ISaldoTransferRequestService
        , IWorkPlanService, IDriveRoutesService, ITATraceService, IAddonUserLogin, IAddonTAUserStatsService, IAddonPermitsService, IAddonFrontDeskService, IAddoneVemService, IAddonPresenceAnnounceService, ITAKitService, ICustomReportService, IAddonTaCorrectionsService
        ,IAppEPurseSetCardService, ITAPresentMonitorService, ILunchService, IHotelService, IScreenKeypadsService
    {

        /// <summary>
        /// Neither identifier is checked here. A zero, a negative id or a tag already on the task
        /// reaches WorkTasksService unchanged, and any outcome is known only from the response it
        /// returns.
        /// </summary>
        public WorkTaskServiceResponse AddTagToWorkTask(int workTaskId, int tagId)
        {
            // A fresh WorkTasksService is built for this call alone. No instance is kept on
            // Access, so concurrent requests never share one through this code.
            var s = new WorkTasksService();
            return s.AddTagToWorkTask(workTaskId, tagId);
        }

        /// <summary>
        /// The four nullable ids name what to link to the task, and all of them, nulls included,
        /// are forwarded in the same order. This wrapper does not require exactly one to be set and
        /// does not reject a call where all are null. The boolean is passed on unchanged as the
        /// last argument.
        /// </summary>
        public WorkTaskServiceResponse AddWorkTaskConnection(int workTaskId, int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId, bool disconectFromPreviusTask)
        {
            var s = new WorkTasksService();
            return s.AddWorkTaskConnection(workTaskId, subWorkTaskId, phoneCallId, userDocumentId, receivedMailId, disconectFromPreviusTask);
        }

        /// <summary>
        /// Takes the same ids as AddWorkTaskConnection, minus the boolean. The four int? parameters
        /// share one type, so two swapped arguments would compile without error and reach the
        /// service with the wrong meaning.
        /// </summary>
        public WorkTaskServiceResponse RemoveWorkTaskConnection(int workTaskId, int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId)
        {
            var s = new WorkTasksService();
            return s.RemoveWorkTaskConnection(workTaskId, subWorkTaskId, phoneCallId, userDocumentId, receivedMailId);
        }

        //--------------------------
        // WorkTaskMessages services
        //--------------------------

        public WorkTaskMessagesServiceResponse GetWorkTaskMessage(int workTaskMessageId)
        {
            // Each message wrapper creates its own WorkTaskMessagesService. A draft saved in one
            // call and a message edited in a later call share no in-memory state, so any link
            // between them comes only from the ids the caller passes.
            var s = new WorkTaskMessagesService();
            return s.GetWorkTaskMessage(workTaskMessageId);
        }

        /// <summary>
        /// The RecordedTime object is handed to the service exactly as received, possibly null;
        /// this wrapper neither inspects nor copies it.
        /// </summary>
        public WorkTaskMessagesServiceResponse SaveWorkTaskMessageDraft(int taskId, string subject, string message, RecordedTime recordedTime)
        {
            var s = new WorkTaskMessagesService();
            return s.SaveWorkTaskMessageDraft(taskId, subject, message, recordedTime);
        }

        /// <summary>
        /// The to and cc address lists and the attachedFiles ids are forwarded as the same list
        /// references. An empty or null list therefore reaches the service unchanged, and the
        /// attachments are named by int ids rather than by streams.
        /// </summary>
        public WorkTaskMessagesServiceResponse AddMessageToWorkTask(int taskId, string subject, string message, List<string> to, List<string> cc,
            RecordedTime recordedTime, List<int> attachedFiles)
        {
            var s = new WorkTaskMessagesService();
            return s.AddMessageToWorkTask(taskId, subject, message, to, cc, recordedTime, attachedFiles);
        }

        /// <summary>
        /// Unlike SaveWorkTaskMessageDraft, an edit refers to the recorded time by its int id
        /// instead of a RecordedTime object and has no subject parameter. The service therefore
        /// receives only the message id, the new text and that recorded time id.
        /// </summary>
        public WorkTaskMessagesServiceResponse WorkTaskMessageEdit(int id, string message, int recordedTimeId)
        {
            var s = new WorkTaskMessagesService();
            return s.WorkTaskMessageEdit(id, message, recordedTimeId);
        }

        /// <summary>
        /// Only the message id is forwarded, so any rule about which messages may be deleted lies
        /// in WorkTaskMessagesService, not here.
        /// </summary>
        public WorkTaskMessagesServiceResponse WorkTaskMessageDelete(int id)
        {
            var s = new WorkTaskMessagesService();
            return s.WorkTaskMessageDelete(id);
        }

        /// <summary>
        /// The caller's Stream is passed on without being read, rewound or disposed here, so its
        /// position and lifetime stay with the caller and the service. The file name travels as a
        /// separate argument because a Stream carries none.
        /// </summary>
        public WorkTaskMessagesServiceResponse AttachFileToMessage(Stream file, int workTaskMessageId, string fileName)
        {
            var s = new WorkTaskMessagesService();
            return s.AttachFileToMessage(file, workTaskMessageId, fileName);
        }

        /// <summary>
        /// Takes no arguments, so any filtering of the returned tag definitions happens inside
        /// TagDefinitionsService.
        /// </summary>
        public TagDefinitionsServiceResponse GetTagDefinitions()
        {
            var s = new TagDefinitionsService();
            return s.GetTagDefinitions();
        }

        /// <summary>
        /// Receives the whole TagDefinition model, whereas the delete below takes a request object.
        /// A caller that has a tag must wrap it in TagDefinitionsServiceRequest before deleting.
        /// </summary>
        public TagDefinitionsServiceResponse SaveTagDefinition(TagDefinition tag)
        {
            var s = new TagDefinitionsService();
            return s.SaveTagDefinition(tag);
        }

        public TagDefinitionsServiceResponse DeleteTagDefinition(TagDefinitionsServiceRequest request)
        {
            var s = new TagDefinitionsService();
            return s.DeleteTagDefinition(request);
        }

        /// <summary>
        /// The ongoing flag is forwarded as given, with no selection done here;
        /// RecordedTimesService alone decides what true or false returns for the user id.
        /// </summary>
        public RecordedTimeServiceResponse GetRecordedTimesForUser(int userId, bool ongoing)
        {
            var s = new RecordedTimesService();
            return s.GetRecordedTimesForUser(userId, ongoing);
        }

        /// <summary>
        /// Keyed by work task rather than by user, and with no ongoing flag, so this call cannot
        /// narrow the result the way GetRecordedTimesForUser can.
        /// </summary>
        public RecordedTimeServiceResponse GetRecordedTimesForWorkTask(int workTaskId)
        {
            var s = new RecordedTimesService();
            return s.GetRecordedTimesForWorkTask(workTaskId);
        }

        /// <summary>
        /// Save and delete each build their own RecordedTimesService. A later delete relies only on
        /// the recordedTimeId the caller supplies, not on any instance kept from the save.
        /// </summary>
        public RecordedTimeServiceResponse SaveRecordedTime(RecordedTime recordedTime)
        {
            var s = new RecordedTimesService();
            return s.SaveRecordedTime(recordedTime);
        }

        public RecordedTimeServiceResponse DeleteRecordedTime(int recordedTimeId)
        {
            var s = new RecordedTimesService();
            return s.DeleteRecordedTime(recordedTimeId);
        }

        public WorkTaskTypesServiceResponse GetWorkTaskTypes()
        {
            var s = new WorkTaskTypesService();
            return s.GetWorkTaskTypes();
        }

        /// <summary>
        /// Saving takes the full WorkTaskType model, while DeleteWorkTaskType takes only its int
        /// id. Neither wrapper checks for null or zero before forwarding.
        /// </summary>
        public WorkTaskTypesServiceResponse SaveWorkTaskType(WorkTaskType workTaskType)
        {
            var s = new WorkTaskTypesService();
            return s.SaveWorkTaskType(workTaskType);
        }

        public WorkTaskTypesServiceResponse DeleteWorkTaskType(int WorkTaskTypeId)
        {
            var s = new WorkTaskTypesService();
            return s.DeleteWorkTaskType(WorkTaskTypeId);
        }

        /// <summary>
        /// The received mail wrappers share one pattern: a mail id goes in and a
        /// MailServiceResponse comes back through a new MailService. The attachment method is the
        /// exception and returns a raw Stream.
        /// </summary>
        public MailServiceResponse GetReceivedMail(int mailId)
        {
            var s = new MailService();
            return s.GetReceivedMail(mailId);
        }

        /// <summary>
        /// The returned Stream goes back to the caller without being read or disposed, so closing
        /// it falls to whoever consumes it. cid and parsed are forwarded unchanged.
        /// </summary>
        public Stream GetReceivedMailAttachment(int mailId, string cid, bool parsed)
        {
            var s = new MailService();
            return s.GetReceivedMailAttachment(mailId, cid, parsed);
        }

        /// <summary>
        /// The parameters follow the DataTables server-side paging shape: draw counter, column and
        /// order descriptors, start offset, page length and search value. All are forwarded
        /// untouched, so start 20 with length 10 reaches MailService as exactly 20 and 10; nothing
        /// here clamps a negative length or a start past the end.
        /// </summary>
        public MailServiceResponse PagedGetReceivedMail(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start, int length, DataTablesSearch search)
        {
            var s = new MailService();
            return s.PagedGetReceivedMail(draw, columns, order, start, length, search);
        }

        /// <summary>
        /// Claim, archive, delete and restore take only the mail id, and none of them has a user or
        /// reason parameter. Only the id distinguishes one call from another.
        /// </summary>
        public MailServiceResponse ClaimReceivedMail(int emailId)
        {
            var s = new MailService();
            return s.ClaimReceivedMail(emailId);
        }

        public MailServiceResponse ArchiveReceivedMail(int emailId)
        {
            var s = new MailService();
            return s.ArchiveReceivedMail(emailId);
        }

        public MailServiceResponse DeleteReceivedMail(int emailId)
        {
            var s = new MailService();
            return s.DeleteReceivedMail(emailId);
        }

        public MailServiceResponse RestoreReceivedMail(int emailId)
        {
            var s = new MailService();
            return s.RestoreReceivedMail(emailId);
        }

        /// <summary>
        /// Links one mail to a partner and a work task in a single call. The ids are forwarded with
        /// partnerId before workTaskId, and neither is checked for zero here.
        /// </summary>
        public MailServiceResponse ConnectReceivedMail(int emailId, int partnerId, int workTaskId)
        {
            var s = new MailService();
            return s.ConnectReceivedMail(emailId, partnerId, workTaskId);
        }

        /// <summary>
        /// El serveix per obtenir la llista de totes les estadístiques.
        /// </summary>
        /// <returns>Torna la llista de totes les estadístiques.</returns>
        public StatisticsListServiceResponse StatisticsGetAll()
        {
            // Like every statistics wrapper here, this one constructs its own StatisticsService,
            // so one call leaves no cached list for the next.
            var s = new StatisticsService();
            return s.StatisticsGetAll();
        }

        /// <summary>
        /// El serveix per guardar una estadística.
        /// </summary>
        /// <param name="request">El model de dades que representa l'estadística a guardar.</param>
        /// <returns>Torna un model amb el resultat de l'operació.</returns>
        public StatisticsServiceResponse StatisticSave(StatisticsServiceRequest request)
        {
            var s = new StatisticsService();
            return s.StatisticSave(request);
        }

        /// <summary>
        /// El serveix per eliminar una estadística.
        /// </summary>
        /// <param name="request">El model de dades que representa l'estadística a eliminar.</param>
        /// <returns>Torna un model de resposta amb el resultat de l'operació.</returns>
        public StatisticsServiceResponse StatisticDelete(StatisticsServiceRequest request)
        {
            var s = new StatisticsService();
            return s.StatisticDelete(request);
        }

        /// <summary>
        /// Returns StatHourCountTypesResponse rather than the list response used by the
        /// neighbouring getters, so callers read a different response type here.
        /// </summary>
        public StatHourCountTypesResponse GetStatHourCountTypesList()
        {
            var s = new StatisticsService();
            return s.GetStatHourCountTypesList();
        }

        /// <summary>
        /// GetAllStatCalcSettings and GetFundStatistics both return StatisticsListServiceResponse.
        /// The two are told apart only by the method called, not by any argument.
        /// </summary>
        public StatisticsListServiceResponse GetAllStatCalcSettings()
        {
            var s = new StatisticsService();
            return s.GetAllStatCalcSettings();
        }

        public StatisticsListServiceResponse GetFundStatistics()
        {
            var s = new StatisticsService();
            return s.GetFundStatistics();
        }

        /// <summary>
        /// Returns GetStatisticsIconsResponse, a type different from the other statistics getters,
        /// and takes no argument to narrow the set.
        /// </summary>
        public GetStatisticsIconsResponse GetAllStatIcons()
        {
            var s = new StatisticsService();
            return s.GetAllStatIcons();
        }

        public StatisticsServiceEBolResponse GetAllEBolReasonStatistics()
        {
            var s = new StatisticsService();
            return s.GetAllEBolReasonStatistics();
        }

        /// <summary>
        /// The request goes through whole, so whether an entry is added or an existing one saved is
        /// decided by StatisticsService, not by this wrapper.
        /// </summary>
        public StatisticsServiceEBolResponse AddSaveEBolReasonStatistics(StatisticsServiceEBolRequest request)
        {
            var s = new StatisticsService();
            return s.AddSaveEBolReasonStatistics(request);
        }

        /// <summary>
        /// El serveix per obtenir la llista de grups de totes les estadístiques.
        /// </summary>
        /// <returns>Torna la llista de grups de totes les estadístiques.</returns>
        public StatisticsServiceGroupsResponse GetStatisticsGroups()
        {
            var s = new StatisticsService();
            return s.GetStatisticsGroups();
        }

        /// <summary>
        /// El serveix per guarda o editar un grup d'estadístiques.
        /// </summary>
        /// <param name="request">El model amb les dades del grup d'estadístiques.</param>
        /// <returns>Retorna el model del resultat de la petició.</returns>
        public StatisticsServiceGroupsResponse SaveStatisticsGroup(StatisticsServiceGroupsRequest request)
        {
            var s = new StatisticsService();
            return s.SaveStatisticsGroup(request);
        }

        /// <summary>
        /// El serveix per esborrar un grup d'estadístiques.
        /// </summary>
        /// <param name="request">El model amb les dades del grup d'estadístiques.</param>
        /// <returns>Retorna el model del resultat de la petició.</returns>
        public StatisticsServiceGroupsResponse DeleteStatisticsGroup(StatisticsServiceGroupsRequest request)
        {
            var s = new StatisticsService();
            return s.DeleteStatisticsGroup(request);
        }

        /// <summary>
        /// Guarda el saldo de vacances d'un empleat.
        /// </summary>
        /// <param name="request">El context de la petició.</param>
        /// <returns>Retorna el model amb el resultat de la petició.</returns>
        public UsersSaldoServiceResponse SaveUsersLeave(UsersSaldoServiceRequest request)
        {
            // The leave and overtime saves share UsersSaldoServiceRequest, while the reset below
            // needs UsersSaldoServiceResetRequest, so a reset caller must build a different
            // request shape.
            var s = new UsersSaldoService();
            return s.SaveUsersLeave(request);
        }

        /// <summary>
        /// Guarda el saldo de compensació d'un empleat.
        /// </summary>
        /// <param name="request">El context de la petició.</param>
        /// <returns>Retorna el model amb el resultat de la petició.</returns>
        public UsersSaldoServiceResponse SaveUsersOvertimePlus(UsersSaldoServiceRequest request)
        {
            var s = new UsersSaldoService();
            return s.SaveUsersOvertimePlus(request);
        }

        /// <summary>
        /// Fa un reset del saldo de vacances i compensació d'un empleat.
        /// </summary>
        /// <param name="request">El context de la petició.</param>
        /// <returns>Retorna el model amb el resultat de la petició.</returns>
        public UsersSaldoServiceResponse ResetUsersSaldo(UsersSaldoServiceResetRequest request)
        {
            var s = new UsersSaldoService();
            return s.ResetUsersSaldo(request);
        }

        /// <summary>
        /// ResetInitialFondValue and SaveInitialFondValues take the same
        /// UserSaldoServiceFondRequest and differ here only in the service method they reach.
        /// Sending a request to the wrong one compiles without complaint.
        /// </summary>
        public UsersSaldoServiceResponse ResetInitialFondValue(UserSaldoServiceFondRequest request)
        {
            var s = new UsersSaldoService();
            return s.ResetInitialFondValue(request);
        }

        public UsersSaldoServiceResponse SaveInitialFondValues(UserSaldoServiceFondRequest request)
        {
            var s = new UsersSaldoService();
            return s.SaveInitialFondValues(request);
        }

        /// <summary>
        /// All five calendar operations take WOCalendarsEditorRequest and return
        /// WOCalendarsEditorResponse. In this wrapper the operation is chosen by which method is
        /// called, not by a field of the request.
        /// </summary>
        public WOCalendarsEditorResponse GetCalendars(WOCalendarsEditorRequest request)
        {
            var s = new WOCalendarEditorService();
            return s.GetCalendars(request);
        }

        public WOCalendarsEditorResponse CreateCalendar(WOCalendarsEditorRequest request)
        {
            var s = new WOCalendarEditorService();
            return s.CreateCalendar(request);
        }

        public WOCalendarsEditorResponse UpdateCalendar(WOCalendarsEditorRequest request)
        {
            var s = new WOCalendarEditorService();
            return s.UpdateCalendar(request);
        }

        public WOCalendarsEditorResponse DeleteCalendar(WOCalendarsEditorRequest request)
        {
            var s = new WOCalendarEditorService();
            return s.DeleteCalendar(request);
        }

        public WOCalendarsEditorResponse CopyCalendar(WOCalendarsEditorRequest request)
        {
            var s = new WOCalendarEditorService();
            return s.CopyCalendar(request);
        }

        /// <summary>
        /// These wrappers name their service taees, but each still builds a new
        /// TAEventsEditorService per call, as the other groups do.
        /// </summary>
        public TAEventsEditorResponse GetTAEditorEvents(TAEventsEditorRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.GetTAEditorEvents(request);
        }

        /// <summary>
        /// Takes a MonitorServiceRequest instead of a TAEventsEditorRequest, so a caller fetching a
        /// user's events here builds the monitor request type.
        /// </summary>
        public TAEventsEditorResponse GetUserEvents(MonitorServiceRequest request)
        {

            var taees = new TAEventsEditorService();
            return taees.GetUserEvents(request);


        }

        public TAEventsEditorResponse GetUserImportCommands(TAEventsEditorRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.GetUserImportCommands(request);
        }

        /// <summary>
        /// Although served by TAEventsEditorService, this returns PlacesServiceResponse, so callers
        /// read passages through the places response model.
        /// </summary>
        public PlacesServiceResponse GetTAUserPassages(TAEventsEditorRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.GetTAUserPassages(request);
        }

        /// <summary>
        /// From here on, most editor operations share TAEventsEditorUpdateIntervalRequest. The
        /// method called, not a request field, picks the service operation, so one request object
        /// can be sent to several of them.
        /// </summary>
        public TAEventsEditorResponse UpdateDay(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.UpdateDay(request);
        }

        public TAEventsEditorResponse UpdateSecondaryDay(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.UpdateSecondaryDay(request);
        }

        public TAEventsEditorResponse UpdateSubinterval(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.UpdateSubinterval(request);
        }

        public TAEventsEditorResponse UpdateStandby(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.UpdateStandby(request);
        }

        public TAEventsEditorResponse ChangeStat(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.ChangeStat(request);
        }

        public TAEventsEditorResponse DeleteStat(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.DeleteStat(request);
        }

        public TAEventsEditorResponse ChangeStatPeriod(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.ChangeStatPeriod(request);
        }

        public TAEventsEditorResponse DeleteWorktimeEntry(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.DeleteWorktimeEntry(request);
        }

        public TAEventsEditorResponse DeleteWorktimeExit(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.DeleteWorktimeExit(request);
        }

        public TAEventsEditorResponse DeleteWorktimeInterval(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.DeleteWorktimeInterval(request);
        }

        /// <summary>
        /// Day and period recalculation take the same request type; which scope runs depends only
        /// on the method chosen.
        /// </summary>
        public TAEventsEditorResponse RecalculateDayEvents(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.RecalculateDayEvents(request);
        }

        public TAEventsEditorResponse RecalculatePeriodEvents(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.RecalculatePeriodEvents(request);
        }

        /// <summary>
        /// The only asynchronous wrapper, and the only one taking
        /// TAEventsEditorUpdateHardwareEventRequest. Because it awaits, the calling thread is
        /// released while the service task is pending, and a fault from that task is rethrown here
        /// as its own exception rather than as an AggregateException.
        /// </summary>
        public async Task<TAEventsEditorResponse> AddHardwareEvent(TAEventsEditorUpdateHardwareEventRequest request)
        {
            var taees = new TAEventsEditorService();
            // Awaiting inside this method, instead of returning the service task directly, keeps
            // the wrapper itself in the call stack of any exception that comes out of the task.
            return await taees.AddHardwareEvent(request);
        }

        public TAEventsEditorResponse RecalculateYearTransfer(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.RecalculateYearTransfer(request);
        }

        /// <summary>
        /// Last of the interval-request wrappers; like the others it forwards the request without
        /// checking it for null.
        /// </summary>
        public TAEventsEditorResponse SetHandLunchDrive(TAEventsEditorUpdateIntervalRequest request)
        {
            var taees = new TAEventsEditorService();
            return taees.SetHandLunchDrive(request);
        }
    }
    #endregion

}
