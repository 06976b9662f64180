/*
 * Declares a WCF REST contract for editing time-attendance events and statistics. Each operation
 * binds one UriTemplate to a method, and an implementing class gets the deserialized request body
 * and returns a response object. Most operations use XmlSerializerFormat with the default XML
 * formats under the lowercase /ta/taeventseditor/tauserstats/ prefix. The import-command and
 * ignore operations drop XmlSerializerFormat, answer in JSON and sit under /TA/TAEventsEditor/.
 * The HTTP verb comes from WebInvoke, whose default is POST, not from the Action value on
 * OperationContract. The contract itself imposes no order between calls.
 */
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Places;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    /// <summary>
    /// ServiceContract exposes the interface to WCF, and only methods marked OperationContract
    /// become endpoints, so each method here carries one.
    /// </summary>
    [ServiceContract]
    internal interface ITAEventsEditor
    {
       
        /// <summary>
        /// The route says gettauserstats while the method is GetTAEditorEvents; clients address the
        /// route string, so renaming the method does not move the endpoint.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/gettauserstats")]
        TAEventsEditorResponse GetTAEditorEvents(TAEventsEditorRequest request);

        /// <summary>
        /// This is the only operation in this contract that takes MonitorServiceRequest from the
        /// Monitor namespace instead of a TA editor request, yet it returns the same
        /// TAEventsEditorResponse as its neighbours.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/getuserevents")]
        TAEventsEditorResponse GetUserEvents(MonitorServiceRequest request);

        /// <summary>
        /// Without XmlSerializerFormat and with ResponseFormat Json, the response is written as
        /// JSON by the default serializers, so its shape follows data contract rules rather than
        /// XmlSerializer attributes.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/GetUserImportCommands",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse GetUserImportCommands(TAEventsEditorRequest request);

        /// <summary>
        /// Returns PlacesServiceResponse from the Places namespace instead of
        /// TAEventsEditorResponse, so callers must read a different response shape here than from
        /// the neighbouring operations.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/gettauserpassages")]
        PlacesServiceResponse GetTAUserPassages(TAEventsEditorRequest request);

        /// <summary>
        /// From here through SetHandLunchDrive, every operation except AddHardwareEvent accepts
        /// TAEventsEditorUpdateIntervalRequest. A field added to that type therefore changes the
        /// XML body accepted by all of them.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/updateday")]
        TAEventsEditorResponse UpdateDay(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/updatesecondaryday")]
        TAEventsEditorResponse UpdateSecondaryDay(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/updatesubinterval")]
        TAEventsEditorResponse UpdateSubinterval(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/updatestandby")]
        TAEventsEditorResponse UpdateStandby(TAEventsEditorUpdateIntervalRequest request);

        /// <summary>
        /// ChangeStat and ChangeStatPeriod take and return the same types, so only the paths
        /// changestat and changestatperiod tell them apart.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/changestat")]
        TAEventsEditorResponse ChangeStat(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/deletestat")]
        TAEventsEditorResponse DeleteStat(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/changestatperiod")]
        TAEventsEditorResponse ChangeStatPeriod(TAEventsEditorUpdateIntervalRequest request);

        /// <summary>
        /// DeleteWorktimeEntry and DeleteWorktimeExit differ only by route. A client that posts to
        /// the wrong path gets no serialization error, because the body shape is identical.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/deleteworktimeentry")]
        TAEventsEditorResponse DeleteWorktimeEntry(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/deleteworktimeexit")]
        TAEventsEditorResponse DeleteWorktimeExit(TAEventsEditorUpdateIntervalRequest request);

        /// <summary>
        /// The route is deleteinterval, not the method name, so clients must post to that shorter
        /// path.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/deleteinterval")]
        TAEventsEditorResponse DeleteWorktimeInterval(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/recalculatedayevents")]
        TAEventsEditorResponse RecalculateDayEvents(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/recalculateperiodevents")]
        TAEventsEditorResponse RecalculatePeriodEvents(TAEventsEditorUpdateIntervalRequest request);

        /// <summary>
        /// This is the only asynchronous operation in this contract. WCF treats the Task return as
        /// task-based async and sends the response when the task completes. It also takes its own
        /// hardware-event request type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/addhardwareevent")]
        Task<TAEventsEditorResponse> AddHardwareEvent(TAEventsEditorUpdateHardwareEventRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/recalculateyeartransfer")]
        TAEventsEditorResponse RecalculateYearTransfer(TAEventsEditorUpdateIntervalRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/sethandlunchdrive")]
        TAEventsEditorResponse SetHandLunchDrive(TAEventsEditorUpdateIntervalRequest request);

        /// <summary>
        /// ApproveWorktime and the confirmation and note operations below take the general
        /// TAEventsEditorRequest rather than the interval-update request.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/approveworktime")]
        TAEventsEditorResponse ApproveWorktime(TAEventsEditorRequest request);

        /// <summary>
        /// The route getconfirmedworktimes is shorter than the method name
        /// GetWorktimesWithConfirmedStatistic; only the route is visible to clients.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POTS")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/getconfirmedworktimes")]
        TAEventsEditorResponse GetWorktimesWithConfirmedStatistic(TAEventsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POTS")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/getconfirmationdata")]
        TAEventsEditorResponse GetConfirmationData(TAEventsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POTS")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/confirmstatistic")]
        TAEventsEditorResponse ConfirmStatistic(TAEventsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POTS")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/updateconfirmationdata")]
        TAEventsEditorResponse UpdateConfirmationData(TAEventsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POTS")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/cancelstatisticconfirmation")]
        TAEventsEditorResponse CancelStatisticConfirmation(TAEventsEditorRequest request);

        /// <summary>
        /// Saving and deleting the note share one request and response type, so the route alone
        /// decides which of the two operations WCF dispatches to.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/saveworktimeusernote")]
        TAEventsEditorResponse SaveWorktimeUserNote(TAEventsEditorRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/taeventseditor/tauserstats/deleteworktimeusernote")]
        TAEventsEditorResponse DeleteWorktimeUserNote(TAEventsEditorRequest request);

        /// <summary>
        /// All six Ignore operations take TAEventsEditorIgnoreRequest and answer in JSON. Because
        /// request and response types are identical, only the route distinguishes them on the wire.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/IgnoreHardwareEvent",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse IgnoreHardwareEvent(TAEventsEditorIgnoreRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/IgnoreAutomaticStatistic",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse IgnoreAutomaticStatistic(TAEventsEditorIgnoreRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/IgnoreLeaveAnnounce",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse IgnoreLeaveAnnounce(TAEventsEditorIgnoreRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/IgnorePermit",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse IgnorePermit(TAEventsEditorIgnoreRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/IgnorePresenceAnnounce",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse IgnorePresenceAnnounce(TAEventsEditorIgnoreRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/TA/TAEventsEditor/IgnoreCommand",
            ResponseFormat = WebMessageFormat.Json)]
        TAEventsEditorResponse IgnoreCommand(TAEventsEditorIgnoreRequest request);
    }
}
