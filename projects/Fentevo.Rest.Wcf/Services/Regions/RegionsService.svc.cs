/*
 * Declares the WCF REST contracts for maintaining regions and time zones. One interface covers
 * regions and their holidays, and the other covers time zones. Every operation is routed under
 * /Regions/ and returns JSON. All region actions share one request and response pair, and all
 * time-zone actions share another, so each request type has to carry the fields that every action
 * in its group needs.
 */
using System.ServiceModel;
using System.ServiceModel.Activation;
using System.ServiceModel.Web;
using Fentevo.Application.Services;
using System;
using System.Runtime.Serialization.Json;
using System.Web;
using MimeKit;
using MailKit.Net.Smtp;
using MailKit.Security;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Services;

#pragma warning disable cs8603

namespace Fentevo.Rest.Services.Regions
{
    [ServiceContract]
    internal interface IRegionsService
    {
        /// <summary>
        /// The Action value is only the SOAP action name. The HTTP verb comes from WebInvoke, which
        /// defaults to POST when no Method is given, so clients must POST even to read-only routes
        /// like this one.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/GetAllRegions", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse GetAllRegions();
    
        /// <summary>
        /// Takes no parameter, so the route is called with an empty body.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/GetRegionsInUse", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse GetRegionsInUse();

        /// <summary>
        /// Create, update and delete all take the same RegionsRequest. The route alone decides
        /// which action runs, not any field in the body.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/CreateRegion", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse CreateRegion(RegionsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/UpdateRegion", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse UpdateRegion(RegionsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/DeleteRegion", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse DeleteRegion(RegionsRequest request);

        /// <summary>
        /// Adding and removing holidays also use RegionsRequest, so the region and the holiday both
        /// travel in that one request shape.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/AddRegionHoliday", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse AddRegionHoliday(RegionsRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/RemoveRegionHoliday", ResponseFormat = WebMessageFormat.Json)]
        RegionsResponse RemoveRegionHoliday(RegionsRequest request);
    }

    /// <summary>
    /// These routes share the /Regions/ prefix with IRegionsService. Keep the final path segments
    /// distinct, because two templates that map to the same path cannot be told apart when both
    /// contracts are hosted on one base address.
    /// </summary>
    [ServiceContract]
    internal interface ITimeZonesService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/GetAllTimeZones", ResponseFormat = WebMessageFormat.Json)]
        TimeZonesResponse GetAllTimeZones();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/CreateTimeZone", ResponseFormat = WebMessageFormat.Json)]
        TimeZonesResponse CreateTimeZone(TimeZonesRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/UpdateTimeZone", ResponseFormat = WebMessageFormat.Json)]
        TimeZonesResponse UpdateTimeZone(TimeZonesRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Regions/DeleteTimeZone", ResponseFormat = WebMessageFormat.Json)]
        TimeZonesResponse DeleteTimeZone(TimeZonesRequest request);
    }
}
