/*
 * A single-operation WCF REST contract: a TATraceRequest posted to /ta/TaTrace/GetUserChanges
 * returns a TATraceResponse written as JSON.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.TA.TaTrace
{
    [ServiceContract]
    internal interface ITATraceService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/ta/TaTrace/GetUserChanges",
            ResponseFormat = WebMessageFormat.Json)]
        TATraceResponse GetUserChanges(TATraceRequest request);
    }
}
