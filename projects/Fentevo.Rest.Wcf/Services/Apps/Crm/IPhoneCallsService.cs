/*
 * Declares JSON endpoints for CRM phone calls: a paged search, reading one call, listing calls for
 * a user with an ongoing flag, and saving a call. Every operation except the save uses
 * WrappedRequest, so its arguments travel as named members of one JSON object.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ServiceContract]
    interface IPhoneCallsService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PhoneCallService/PagedSearch", ResponseFormat = WebMessageFormat.Json, 
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        PhoneCallServiceResponse PhoneCallPagedSearch(
                int draw,
                DataTablesColumn[] columns,
                DataTablesOrder[] order,
                int start,
                int length,
                DataTablesSearch search);

        /// <summary>
        /// Wrapped even with one argument, so the body is {"callId":3} and not a bare 3.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PhoneCallService/GetCall", ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        PhoneCallServiceResponse GetCall(
            int callId);
        
        /// <summary>
        /// Example body: {"userId":4,"ongoing":true}.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PhoneCallService/GetCalls", ResponseFormat = WebMessageFormat.Json,
            BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        PhoneCallServiceResponse GetCalls(
            int userId,
            bool ongoing);

        /// <summary>
        /// Bare body: the JSON is the PhoneCall itself.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Crm/PhoneCallService/SavePhoneCall", ResponseFormat = WebMessageFormat.Json)]
        PhoneCallServiceResponse SavePhoneCall(
            PhoneCall call);
    }
}
