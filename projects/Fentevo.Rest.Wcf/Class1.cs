/*
 * Exposes Fentevo's back-end operations as one WCF service class and installs a shared error
 * handler that turns uncaught exceptions into SOAP-style faults. In the part of Access shown here,
 * each Lunch, Hotel and ScreenKeypads operation creates a new service object for the call and
 * returns that object's result unchanged, so Access keeps no state between requests.
 * CodeksFaultBehavior, registered in configuration through CodeksFaultBehaviorExtensionElement,
 * adds a single CodeksErrorHandling instance to each channel dispatcher when the host opens. Any
 * exception an operation lets escape then reaches ProvideFault, which shapes the reply, and later
 * HandleError, which logs it.
 */
using System;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Rest.Services.Departments;
using Fentevo.Rest.Services.Reports;
using Fentevo.Rest.Services.Http;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Services.AdminDashboard;
using Fentevo.Rest.Services.Admins;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Access;
using Fentevo.Rest.Services.Access.Revisions;
using Fentevo.Rest.Services.Regions;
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
using Fentevo.Rest.Services.AnprCamera;
using Fentevo.Rest.Services.CodeRegisters;
using Fentevo.Rest.Services.Apps.Crm;
using Fentevo.Rest.Services.Statistics;
using Fentevo.Rest.Services.UsersSaldo;
using Fentevo.Rest.Services.SaldoTransferRequests;
using Fentevo.Rest.Services.TA.WOCalendarsEditor;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using Fentevo.Rest.Services.TA.TAKit;
using Fentevo.Rest.Services.TA.CustumReport;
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
    /// Implements access to all Fentevo services
    /// </summary>
    public partial class Access : IAccess, IDepartmentsService, IHttpServerService, IUsersService,
                                    IAdminDashboardService, IAdminsService, ITimetablesService, IPlacesService,
                                    IAccessService, IAccessRevisionsService,
                                    IRegionsService, ICountriesService, ITimeZonesService,
                                    IHardwareService, IReportService, IPollService, ILoginService,
                                    IMonitorService, IViewsService, IHolidaysService, ICountersService,
                                    IConditionsService, IMacrosService, IFuncGroupsService,
                                    IExportService, IImportService, IUserListService, ISensorViewsService,
                                    ITraceService, IControllerFunctionsService, INotificationsService,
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
                                    IRecordedTimesService, IMailService, IStatisticsService, IUsersSaldoService,
                                    IWOCalendarsEditor, ITAEventsEditor, ITAKitService,
                                    ICustomReportService,
                                    ISaldoTransferRequestService,
                                    IWorkPlanService, IDriveRoutesService, ITATraceService,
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
        // Every Lunch operation builds its own LunchService, so two concurrent requests never
        // share a service object; an exception thrown inside LunchService is not caught here and
        // goes to the error handlers that CodeksFaultBehavior installs.
        public LunchGetUserLastOrderResponse GetUserLastOrder( LunchGetUserLastOrderRequest request )
        {
            LunchService service = new LunchService();
            return service.GetUserLastOrder( request );
        }
        // The get, add, update and remove guest operations all use LunchGuestsRequest and
        // LunchGuestsResponse, so the method called here, not the request type, decides which
        // LunchService action runs.
        public LunchGuestsResponse GetLunchGuests( LunchGuestsRequest request )
        {
            LunchService service = new LunchService();
            return service.GetLunchGuests( request );
        }

        public LunchGuestsResponse AddLunchGuest( LunchGuestsRequest request )
        {
            LunchService service = new LunchService();
            return service.AddLunchGuest( request );
        }

        public LunchGuestsResponse UpdateLunchGuest( LunchGuestsRequest request )
        {
            LunchService service = new LunchService();
            return service.UpdateLunchGuest( request );
        }

        public LunchGuestsResponse RemoveLunchGuest( LunchGuestsRequest request )
        {
            LunchService service = new LunchService();
            return service.RemoveLunchGuest( request );
        }
		
		// Uses the same guest request type as GetLunchGuests but forwards to a separate
		// LunchService method.
		public LunchGuestsResponse GetLunchGuestsForLocation(LunchGuestsRequest request)
        {
            LunchService service = new LunchService();
            return service.GetLunchGuestsForLocation(request);
        } 

        // GetLunchDates and GetLunchUserChanges both take a LunchDaysRequest but return different
        // response types.
        public LunchDaysResponse GetLunchDates( LunchDaysRequest request )
        {
            LunchService service = new LunchService();
            return service.GetLunchDates( request );
        }

        public LunchMealsStatusResponse GetLunchMealOverview( LunchMealsStatusRequest request )
        {
            LunchService service = new LunchService();
            return service.GetLunchMealOverview( request );
        }

        // Takes no request, so the operation has no input body; GetLunchUsersByRight below follows
        // the same shape.
        public LunchUsersResponse GetLunchUsers()
        {
            LunchService service = new LunchService();
            return service.GetLunchUsers();
        }
        public LunchUsersResponse GetLunchUserChanges( LunchDaysRequest request )
        {
            LunchService service = new LunchService();
            return service.GetLunchUserChanges( request );
        }

        public LunchUsersResponse GetLunchUsersByRight()
        {
            LunchService service = new LunchService();
            return service.GetLunchUsersByRight();
        }

        // Returns a LunchGetOrderedMenuIdsResponse, not a meals response, so a client gets back
        // whatever ordered-menu data LunchService.ChangeSelectedMeals builds after the change.
        public LunchGetOrderedMenuIdsResponse ChangeSelectedMeals( LunchMenuOrderRequest request )
        {
            LunchService service = new LunchService();
            return service.ChangeSelectedMeals( request );
        }

        // Reading and saving a user's default meals share LunchUserDefaultMealsRequest and
        // LunchUserDefaultMealsResponse.
        public LunchUserDefaultMealsResponse GetDefaultMealsForUser( LunchUserDefaultMealsRequest request )
        {
            LunchService service = new LunchService();
            return service.GetDefaultMealsForUser( request );
        }

        public LunchUserDefaultMealsResponse SaveUserDefaultMeals( LunchUserDefaultMealsRequest request )
        {
            LunchService service = new LunchService();
            return service.SaveUserDefaultMeals( request );
        }
        
        public LunchUserSelectedMealsResponse GetLunchUsersSelectedMeals( LunchUserSelectedMealsRequest request )
        {
            LunchService service = new LunchService();
            return service.GetLunchUsersSelectedMeals( request );
        }

        // The visitor variant reuses the user selected-meals request and response types and
        // differs only in the LunchService method it calls.
        public LunchUserSelectedMealsResponse GetVisitorSelectedMeals( LunchUserSelectedMealsRequest request )
        {
            LunchService service = new LunchService();
            return service.GetVisitorSelectedMeals( request );
        }
        
        #region Hotel
        // Hotel operations follow the same per-call pattern with a new HotelService each time; the
        // synchronous ones return its response directly.
        public HotelRoomResponse SaveRoomDescription(HotelRoomRequest request)
        {
            HotelService service = new HotelService();
            return service.SaveRoomDescription(request);
        }

        public HotelRoomResponse GetHotelRoomDescription(HotelRoomRequest request)
        {
            HotelService service = new HotelService();
            return service.GetHotelRoomDescription(request);
        }

        public HotelRoomResponse GetAllHotelRooms(HotelRoomRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAllHotelRooms(request);
        }

        // GetActiveHotelGuest, GetHotelGuestsForPeriod and GetAllActiveHotelGuests all take a
        // HotelGuestRequest; what each one filters on is decided inside HotelService.
        public HotelGuestResponse GetActiveHotelGuest(HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.GetActiveHotelGuest(request);
        }

        public HotelGuestResponse GetHotelGuestsForPeriod (HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.GetHotelGuestsForPeriod(request);
        }

        public HotelGuestResponse AddHotelGuest(HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.AddHotelGuest(request);
        }

        // DeleteHotelGuest and RemoveHotelGuest take the same request but call different
        // HotelService methods, so changing one does not affect the other.
        public HotelGuestResponse DeleteHotelGuest(HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.DeleteHotelGuest(request);
        }

        public HotelGuestResponse RemoveHotelGuest(HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.RemoveHotelGuest(request);
        }

        public HotelGuestResponse GetAllActiveHotelGuests(HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAllActiveHotelGuests(request);
        }
        // Both card lookups take a HotelReservationRequest but return the Users service's
        // UsersServiceResponse, not a hotel response type.
        public UsersServiceResponse GetAvailibleHotelGuestCards(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAvailibleHotelGuestCards(request);
        }
	
		public UsersServiceResponse GetAvailablePermanentCards(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAvailablePermanentCards(request);
        }

        public HotelGuestResponse EditHotelGuest(HotelGuestRequest request)
        {
            HotelService service = new HotelService();
            return service.EditHotelGuest(request);
        }

        // Takes no input; the access code comes entirely from
        // HotelService.GenerateHotelAccessCode.
        public HotelGuestResponse GenerateHotelAccessCode()
        {
            HotelService service = new HotelService();
            return service.GenerateHotelAccessCode();
        }

        // GetHotelRoomStatuses and the two room-availability queries share HotelRoomRequest and
        // HotelRoomResponse and differ only in the HotelService call.
        public HotelRoomResponse GetHotelRoomStatuses(HotelRoomRequest request)
        {
            HotelService service = new HotelService();
            return service.GetHotelRoomStatuses(request);
        }
        public HotelRoomResponse GetAvailibleRoomsForPeriod(HotelRoomRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAvailibleRoomsForPeriod(request);
        }
        public HotelRoomResponse GetAvailibleRoomsForReservation(HotelRoomRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAvailibleRoomsForReservation(request);
        }

        // The reservation list, add, edit and delete operations all pass a HotelReservationRequest
        // and return a HotelReservationResponse.
        public HotelReservationResponse GetHotelReservations(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.GetHotelReservations(request);
        }

        public HotelReservationResponse AddHotelReservation(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.AddHotelReservation(request);
        }

        public HotelReservationResponse EditHotelReservation(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.EditHotelReservation(request);

        }

        public HotelReservationResponse DeleteHotelReservation(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.DeleteHotelReservation(request);
        }

        // The reservation-guest operations below (add or edit, remove, check in, check out,
        // reverse state) each map to their own HotelService method with the same request type, so
        // each state change is a separate endpoint.
        public HotelReservationResponse AddEditHotelReservationGuest(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.AddEditHotelReservationGuest(request);
        }

        public HotelReservationResponse RemoveHotelReservationGuest(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.RemoveHotelReservationGuest(request);
        }

        public HotelReservationResponse CheckInReservationGuest(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.CheckInReservationGuest(request);
        }

        public HotelReservationResponse CheckOutReservationGuest(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.CheckOutReservationGuest(request);
        }

        public HotelReservationResponse ReverseReservationGuestState(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.ReverseReservationGuestState(request);
        }

        public HotelReservationResponse GetReservationsForDisplay(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.GetReservationsForDisplay(request);
        }
        // Uses the general hotel request and response pair rather than the reservation types.
        public HotelGeneralResponse GetAllHotelGuestCards(HotelGeneralRequest request)
        {
            HotelService service = new HotelService();
            return service.GetAllHotelGuestCards(request);
        }

        // GetHotelReportData and GenerateHotelReport both take HotelReportFilters; the same filter
        // object drives the data query and the generated report.
        public HotelReportResponse GetHotelReportData(HotelReportFilters request)
        {
            HotelService service = new HotelService();
            return service.GetHotelReportData(request);
        }
        public HotelReportResponse GenerateHotelReport(HotelReportFilters request)
        {
            HotelService service = new HotelService();
            return service.GenerateHotelReport(request);
        }

        public HotelReservationResponse GetReservation(HotelReservationRequest request)
        {
            HotelService service = new HotelService();
            return service.GetReservation(request);
        }

        // Takes no input, like GenerateHotelAccessCode.
        public HotelReservationResponse GetHotelAdditionalServices()
        {
            HotelService service = new HotelService();
            return service.GetHotelAdditionalServices();
        }
        // Task-returning operations let WCF finish the request when the HotelService task
        // completes; await rethrows any exception from that task, so it reaches the installed
        // error handlers like a synchronous one would.
        public async Task<HotelHardwareResponse> AddUpdateHotelHardware(HotelHardwareRequest request)
        {
            HotelService hs = new HotelService();
            return await hs.AddUpdateHotelHardware(request);
        }

        // Removing a room with its hardware and removing a communication line are separate
        // asynchronous HotelService calls sharing HotelHardwareRequest.
        public async Task<HotelHardwareResponse> RemoveHotelRoomAndHardware(HotelHardwareRequest request)
        {
            HotelService hs = new HotelService();
            return await hs.RemoveHotelRoomAndHardware(request);
        }
        public async Task<HotelHardwareResponse> RemoveHotelCommunicationLine(HotelHardwareRequest request)
        {
            HotelService hs = new HotelService();
            return await hs.RemoveHotelCommunicationLine(request);
        }
        // Synchronous even though it uses the hardware request and response types, unlike the
        // hardware add, update and remove calls.
        public HotelHardwareResponse GetHotelRoomPermanentAccesses(HotelHardwareRequest request)
        {
            HotelService service = new HotelService();
            return service.GetHotelRoomPermanentAccesses(request);
        }

        // Same per-call pattern; the local is named hs but plays the same role as service
        // elsewhere.
        public HotelReservationResponse FindCardOwnerIfActive(HotelReservationRequest request)
        {
            HotelService hs = new HotelService();
            return hs.FindCardOwnerIfActive(request);
        }
        // Asynchronous like the other hardware-changing calls; its result is whatever
        // HotelService.SetReaderProtocolAddress completes with.
        public async Task<HotelHardwareResponse> SetReaderProtocolAddress(HotelHardwareRequest request)
        {
            HotelService hs = new HotelService();
            return await hs.SetReaderProtocolAddress(request);
        }
        #endregion Hotel

        #region ScreenKeypads
        // ScreenKeypads operations each create a new ScreenKeypadsService; listing takes no
        // request while single-keypad operations take a ScreenKeypadsServiceRequest.
        public ScreenKeypadsServiceResponse GetAllScreenKeypads()
        {
            ScreenKeypadsService service = new ScreenKeypadsService();
            return service.GetAllScreenKeypads();
        }

        public ScreenKeypadsServiceResponse GetScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            ScreenKeypadsService service = new ScreenKeypadsService();
            return service.GetScreenKeypad(request);
        }

        public ScreenKeypadsServiceResponse SaveScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            ScreenKeypadsService service = new ScreenKeypadsService();
            return service.SaveScreenKeypad(request);
        }

        public ScreenKeypadsServiceResponse DeleteScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            ScreenKeypadsService service = new ScreenKeypadsService();
            return service.DeleteScreenKeypad(request);
        }

        // The returned Stream is handed to WCF as the response body, so it is read after this
        // method has returned.
        public Stream ExportScreenKeypad(ScreenKeypadsServiceRequest request)
        {
            ScreenKeypadsService service = new ScreenKeypadsService();
            return service.ExportScreenKeypad(request);
        }

        // In WCF a Stream parameter carries the whole request body, so the import input arrives as
        // raw content rather than as a request object.
        public ScreenKeypadsServiceResponse ImportScreenKeypad(Stream stream)
        {
            ScreenKeypadsService service = new ScreenKeypadsService();
            return service.ImportScreenKeypad(stream);
        }

        #endregion
    }

    /// <summary>
    /// Shared handler for exceptions that escape service operations; WCF calls ProvideFault to
    /// shape the reply first and HandleError afterwards to log it.
    /// </summary>
    internal class CodeksErrorHandling : System.ServiceModel.Dispatcher.IErrorHandler
    {
        /// <summary>
        /// Obtained once in the constructor; because CodeksFaultBehavior creates one handler for
        /// all dispatchers, this one logger serves every channel.
        /// </summary>
        private Fentevo.FentevoLib.Logger.IMessageLog log;

        public CodeksErrorHandling()
        {
            log = Fentevo.FentevoLib.Logger.MessageLogFactory.GetMessageLogger();
        }

        /// <summary>
        /// Replaces the reply with a fault message built from the exception, unless the exception
        /// is already a FaultException.
        /// </summary>
        public void ProvideFault(Exception ex, System.ServiceModel.Channels.MessageVersion version, ref System.ServiceModel.Channels.Message fault)
        {
            // A FaultException is left as it is, so WCF builds its reply in the normal way and the
            // status code is not changed here.
            if (ex is FaultException)
                return;

            // The status is raised to 500 only while it is still 200, so a non-OK status already
            // set during the operation, such as 404, is kept.
            WebOperationContext ctx = WebOperationContext.Current;
            if (ctx.OutgoingResponse.StatusCode == HttpStatusCode.OK)
                ctx.OutgoingResponse.StatusCode = HttpStatusCode.InternalServerError;

            FaultException exc = null;

            // An ACL exception and any other exception produce the same fault shape: the
            // exception's message plus a fault code equal to its short type name, so a thrown
            // InvalidOperationException gives the code InvalidOperationException.
            if (ex is CodeksACLException)
            {
                exc = new FaultException(ex.Message,
                new FaultCode(ex.GetType().Name));

            }
            else
            {
                exc = new FaultException(ex.Message,
                new FaultCode(ex.GetType().Name));
            }

            // The fault is turned into a message for the request's own message version, with a
            // null action, and written back through the ref parameter.
            var msgFault = exc.CreateMessageFault();
            fault = System.ServiceModel.Channels.Message.CreateMessage(version, msgFault, null);
        }

        /// <summary>
        /// Logs every exception that reaches the handler, including FaultException, since WCF calls
        /// HandleError even when ProvideFault returned early.
        /// </summary>
        public bool HandleError(Exception ex)
        {
            // Writes the message and then the full ToString text, which includes the exception
            // type and stack trace, at the deTrace level.
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.deTrace,
                "CodeksErrorHandling - caught exception " + ex.Message
                + ", details: \n" + ex.ToString(), "");

            // Returning true marks the error as handled, so WCF does not abort the session or
            // instance context after the fault is sent.
            return true;
        }
    }

    /// <summary>
    /// Service behavior that attaches CodeksErrorHandling to the host; it takes effect only when
    /// added to a service's behaviors, usually through CodeksFaultBehaviorExtensionElement in
    /// configuration.
    /// </summary>
    public class CodeksFaultBehavior : IServiceBehavior
    {
        /// <summary>
        /// Adds no binding parameters; this behavior only changes dispatching.
        /// </summary>
        public void AddBindingParameters(System.ServiceModel.Description.ServiceDescription serviceDescription,
            ServiceHostBase serviceHostBase,
            System.Collections.ObjectModel.Collection<System.ServiceModel.Description.ServiceEndpoint> endpoints,
            System.ServiceModel.Channels.BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Runs once when the host opens and its channel dispatchers exist.
        /// </summary>
        public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
            // One handler instance is shared across all dispatchers, so it must not hold
            // per-request state.
            System.ServiceModel.Dispatcher.IErrorHandler errHandler = new CodeksErrorHandling();
            foreach (System.ServiceModel.Dispatcher.ChannelDispatcherBase cdb in serviceHostBase.ChannelDispatchers)
            {
                // Each dispatcher is cast to ChannelDispatcher because ErrorHandlers exists only
                // on that type, not on ChannelDispatcherBase.
                System.ServiceModel.Dispatcher.ChannelDispatcher cd = cdb as System.ServiceModel.Dispatcher.ChannelDispatcher;
                cd.ErrorHandlers.Add(errHandler);
            }
        }

        /// <summary>
        /// Performs no validation, so the host opens whatever its other configuration allows.
        /// </summary>
        public void Validate(System.ServiceModel.Description.ServiceDescription serviceDescription, ServiceHostBase serviceHostBase)
        {
        }
    }

    /// <summary>
    /// Lets WCF configuration create CodeksFaultBehavior by name once this type is registered as a
    /// behavior extension.
    /// </summary>
    public class CodeksFaultBehaviorExtensionElement : System.ServiceModel.Configuration.BehaviorExtensionElement
    {
        /// <summary>
        /// WCF reads this type to match the configuration element to the behavior it produces.
        /// </summary>
        public override Type BehaviorType
        {
            get
            {
                return typeof(CodeksFaultBehavior);
            }
        }

        /// <summary>
        /// Called by WCF when it applies the configured behavior; each call returns a new
        /// CodeksFaultBehavior.
        /// </summary>
        protected override object CreateBehavior()
        {
            return new CodeksFaultBehavior();
        }
    }
}
