/*
 * Declares JSON endpoints for CRM recorded times: listing by user with an ongoing flag, listing by
 * work task, and saving or deleting one entry.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ServiceContract]
    interface IRecordedTimesService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/RecordedTimesService/GetForUser", ResponseFormat = WebMessageFormat.Json, 
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        RecordedTimeServiceResponse GetRecordedTimesForUser(
            int userId,
            bool ongoing);

        /// <summary>
        /// The route is spelled GetForWorkTaks; callers must use that route as written, while the
        /// method keeps its own name.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/RecordedTimesService/GetForWorkTaks", ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        RecordedTimeServiceResponse GetRecordedTimesForWorkTask(
            int workTaskId);

        /// <summary>
        /// Bare body, so the JSON is the RecordedTime object, and the parameter name workTask never
        /// appears on the wire.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/RecordedTimesService/SaveRecordedTime", ResponseFormat = WebMessageFormat.Json)]
        RecordedTimeServiceResponse SaveRecordedTime(
            RecordedTime workTask);

        /// <summary>
        /// The body is the bare id, e.g. 15.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/RecordedTimesService/DeleteRecordedTime", ResponseFormat = WebMessageFormat.Json)]
        RecordedTimeServiceResponse DeleteRecordedTime(
            int id);
    }
}
