/*
 * Declares the polling endpoints for hardware events, device statuses and background tasks. All of
 * them are POSTs that share PollServiceRequest and PollServiceResponse.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Polling
{
    [ServiceContract]
    interface IPollService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/poll/getlastevents")]
        PollServiceResponse GetHardwareEvents(PollServiceRequest request);

        /// <summary>
        /// Device statuses are served twice. This JSON route under /Polling and the XmlSerializer
        /// route under /access/poll below both use the same request and response types.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Polling/GetDeviceStatuses", ResponseFormat = WebMessageFormat.Json)]
        PollServiceResponse GetDeviceStatusesJson(PollServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/poll/getdevicestatuses")]
        PollServiceResponse GetDeviceStatuses(PollServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/poll/status")]
        PollServiceResponse GetBackgroundTasks(PollServiceRequest request);

        /// <summary>
        /// Cancelling a task is JSON only, while the status route that lists tasks is XML.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Polling/CancelBackgroundTask", ResponseFormat = WebMessageFormat.Json)]
        PollServiceResponse CancelBackgroundTask(PollServiceRequest request);
    }
}
