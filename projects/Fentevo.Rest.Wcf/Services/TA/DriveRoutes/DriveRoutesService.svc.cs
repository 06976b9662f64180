/*
 * Declares the WCF REST contract for drive routes and their receipts, as JSON POST routes under
 * /Addons/DriveRoutes/. Route and receipt operations all share DriveRoutesServiceRequest and
 * DriveRoutesServiceResponse. Receipt documents move as raw streams: GetRouteReceiptDocument
 * returns the bytes, and SaveRouteReceiptDocument reads them from the request body, taking the
 * receipt id from the query string instead of the body.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;

using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.TA.DriveRoutes
{
    [ServiceContract]
    internal interface IDriveRoutesService
    {
        /// <summary>
        /// Getting one route, getting all routes, announcing a route and removing a route all take
        /// the same request. The route alone picks the action.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/GetRouteForUser", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse GetRouteForUser(DriveRoutesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/GetAllRoutesForUser", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse GetAllRoutesForUser(DriveRoutesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/AnnounceRouteForUser", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse AnnounceRouteForUser(DriveRoutesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/RemoveRouteForUser", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse RemoveRouteForUser(DriveRoutesServiceRequest request);


        /// <summary>
        /// The receipt operations reuse the route request and response types, so one request shape
        /// carries both route and receipt fields.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/GetRouteReceipts", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse GetRouteReceipts(DriveRoutesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/AddRouteReceipt", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse AddRouteReceipt(DriveRoutesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/UpdateRouteReceipt", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse UpdateRouteReceipt(DriveRoutesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/DeleteRouteReceipt", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse DeleteRouteReceipt(DriveRoutesServiceRequest request);


        /// <summary>
        /// Because the return type is Stream, the bytes are sent as they stand and the JSON
        /// ResponseFormat does not apply to this body.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/GetRouteReceiptDocument", ResponseFormat = WebMessageFormat.Json)]
        Stream GetRouteReceiptDocument(DriveRoutesServiceRequest request);

        /// <summary>
        /// The Stream parameter receives the whole raw request body, so it must be the only body
        /// parameter. The id is bound from the Id query value and converted to int. For example,
        /// ?Id=42 arrives as 42, while a value that is not an integer fails before the method runs.
        /// The response to this route is still serialized as JSON.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Addons/DriveRoutes/SaveRouteReceiptDocument?Id={id}", ResponseFormat = WebMessageFormat.Json)]
        DriveRoutesServiceResponse SaveRouteReceiptDocument(Stream stream, int id);

    }
}
