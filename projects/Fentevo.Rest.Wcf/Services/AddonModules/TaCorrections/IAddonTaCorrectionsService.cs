/*
 * Declares the JSON endpoints for TA corrections: listing users and addressees, reading status,
 * listing pending items, filing a correction request and processing one. Each operation takes one
 * parameter with the default bare body style, so the request body is the serialized object itself
 * with no wrapper named after the parameter, and every reply is an AddonTaCorrectionsResponse.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    [ServiceContract]
    interface IAddonTaCorrectionsService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/TaCorrections/GetUsers",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        AddonTaCorrectionsResponse GetUsers(AddonTaCorrectionsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/TaCorrections/GetAddressees",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        AddonTaCorrectionsResponse GetAddressees(AddonTaCorrectionsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/TaCorrections/GetStatus",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        AddonTaCorrectionsResponse GetStatus(AddonTaCorrectionsRequest request);

        /// <summary>
        /// The only operation here taking TaCorrectionFilters instead of AddonTaCorrectionsRequest,
        /// so its JSON body must have the filter type's shape.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/TaCorrections/GetPending",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        AddonTaCorrectionsResponse GetPending(TaCorrectionFilters filters);

        /// <summary>
        /// Request and Process take the same request type, so only the route tells them apart on
        /// the wire.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/TaCorrections/Request",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        AddonTaCorrectionsResponse Request(AddonTaCorrectionsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(
            UriTemplate = "/Addon/TaCorrections/Process",
            RequestFormat = WebMessageFormat.Json,
            ResponseFormat = WebMessageFormat.Json)]
        AddonTaCorrectionsResponse Process(AddonTaCorrectionsRequest request);
    }
}
