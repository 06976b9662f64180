/*
 * Declares the monitor endpoints for controller hardware. They cover setup, resets, time and
 * address, factory defaults, present counters, events and event types, passage states,
 * anti-passback, traps and display text. Most are POSTs with XmlSerializer messages under
 * /access/monitor. Operations returning Task are served asynchronously, and the HTTP response goes
 * out when the task completes. Operations without XmlSerializerFormat answer in JSON through WCF's
 * default data contract serializer. Only QuickSendUsers is a GET, and it takes its arguments from
 * the query string.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Fentevo.Rest.Shared.Requests;

namespace Fentevo.Rest.Services.Monitor {
    [ServiceContract]
    interface IMonitorService {

        /// <summary>
        /// Setup returns a Task, so the call may wait on hardware without blocking a service thread
        /// until the response is written.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/setuphardware")]
        Task<MonitorServiceResponse> SetupHardware(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/sendtables")]
        MonitorServiceResponse SendTables(MonitorServiceRequest request);

        /// <summary>
        /// Query variables bind to parameters by name, ignoring case, so {Reset} fills reset. The
        /// reset text is converted to bool, while Time and sessionId stay strings. A request such
        /// as ?reset=true&amp;time=...&amp;sessionid=... supplies all three.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "GET")]
        [WebGet(UriTemplate = "/access/monitor/quicksendtables?reset={Reset}&time={Time}&sessionid={sessionId}")]
        MonitorServiceResponse QuickSendUsers(bool reset, string Time, string sessionId);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/executefunction")]
        MonitorServiceResponse ExecuteFunction(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/resetcontroller")]
        Task<MonitorServiceResponse> ResetController(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/identify")]
        Task<MonitorServiceResponse> Identify(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/setfactorydefaults")]
        Task<MonitorServiceResponse> SetFactoryDefaults(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/settime")]
        Task<MonitorServiceResponse> SetTime(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/setcontrolleraddress")]
        Task<MonitorServiceResponse> SetControllerAddress(MonitorServiceRequest request);

        /// <summary>
        /// This offline factory-default operation is synchronous, unlike the Task-returning
        /// SetFactoryDefaults above.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/setofflinefactorydefaults")]
        MonitorServiceResponse SetOfflineFactoryDefaults(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/setofflinesystem")]
        MonitorServiceResponse SetOfflineSystem(MonitorServiceRequest request);

        /// <summary>
        /// No XmlSerializerFormat is set here, so the response is JSON from the data contract
        /// serializer. The path also uses a capitalized prefix, unlike the lower-case XML routes.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Monitor/GetPresentUsers", ResponseFormat = WebMessageFormat.Json)]
        MonitorServiceResponse GetPresentUsers(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/geteventtypes")]
        MonitorServiceResponse GetEventTypes(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/addeventtype")]
        MonitorServiceResponse AddEventType(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/deleteeventtype")]
        MonitorServiceResponse DeleteEventType(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/updateeventtype")]
        MonitorServiceResponse UpdateEventType(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/getevents")]
        MonitorServiceResponse GetEvents(MonitorServiceRequest request);


        /// <summary>
        /// Setting the present counter and reading live settings both return Task and complete
        /// asynchronously.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/setpresentcounter")]
        Task<MonitorServiceResponse> SetPresentCounter(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/getlivesettings")]
        Task<MonitorServiceResponse> GetLiveSettings(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/clearstatusdata")]
        MonitorServiceResponse ClearStatusData(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/firstlastreport")]
        MonitorServiceResponse GetFirstLastReport(MonitorServiceRequest request);

        /// <summary>
        /// Single and multiple passage status reads are both asynchronous. They share
        /// MonitorServiceRequest, so the passage selection must be carried in that object.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/singlepassagestatus")]
        Task<MonitorServiceResponse> GetSinglePassageStatus(MonitorServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/passagestatuses")]
        Task<MonitorServiceResponse> GetPassageStatuses(MonitorServiceRequest request);

        /// <summary>
        /// The method name shortens the path's AntiPassback to Apb. Clients address the path, not
        /// the method name.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/GetResetAntiPassbackInfo")]
        MonitorServiceResponse GetResetApbInfo(MonitorServiceRequest request);

        /// <summary>
        /// The reset runs asynchronously and replies in JSON. The info operation above stays
        /// synchronous with XmlSerializer.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/ResetAntiPassback", ResponseFormat = WebMessageFormat.Json)]
        Task<MonitorServiceResponse> ResetAntiPassback(MonitorServiceRequest request);

        /// <summary>
        /// Trap state reads and trap resets are synchronous JSON operations using the default
        /// serializer.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/GetTrapStates", ResponseFormat = WebMessageFormat.Json)]
        MonitorServiceResponse GetTrapStates(MonitorServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/ResetTrap", ResponseFormat = WebMessageFormat.Json)]
        MonitorServiceResponse ResetTrap(MonitorServiceRequest request);

        /// <summary>
        /// This is the only monitor operation taking MonitorWriteLcdRequest instead of
        /// MonitorServiceRequest. It returns Task and answers in JSON.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/monitor/DisplayText", ResponseFormat = WebMessageFormat.Json)]
        Task<MonitorServiceResponse> DisplayText(MonitorWriteLcdRequest request);


    }
}
