/*
 * Declares the place endpoints. They cover the place tree (read, create, update, reparent, remove)
 * and its readers, controllers and communications. They also cover finger enrollment, lunch and
 * hotel locations, geolocation licenses, assembly settings and saved device status views. The
 * /access/places operations use XmlSerializer with the default XML response, while the
 * /Access/Places ones answer in JSON. Most take PlacesServiceRequest and return
 * PlacesServiceResponse.
 */
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Places
{
    [ServiceContract]
    interface IPlacesService
    {
        /// <summary>
        /// Reading the place list takes no request object, unlike the create, update and remove
        /// operations.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/read")]
        PlacesServiceResponse Places();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/create")]
        PlacesServiceResponse AddPlace(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/update")]
        PlacesServiceResponse UpdatePlace(PlacesServiceRequest request);

        /// <summary>
        /// Reparenting is a separate operation from update, so moving a place to a new parent goes
        /// through this path.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/changeparent")]
        PlacesServiceResponse ChangePlaceParent(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/remove")]
        PlacesServiceResponse RemovePlace(PlacesServiceRequest request);

        /// <summary>
        /// The update paths for readers, controllers and communications map to Set methods. Clients
        /// post to the path, not the method name.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/updatereaders")]
        PlacesServiceResponse SetReaders(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/readreaders")]
        PlacesServiceResponse ReadReaders(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/updatecontrollers")]
        PlacesServiceResponse SetControllers(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/updatecommunications")]
        PlacesServiceResponse SetCommunications(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/getfingerenrollmentplaces")]
        PlacesServiceResponse GetFingerEnrollmentPlaces(PlacesServiceRequest request);

        /// <summary>
        /// The lunch location operations return LunchPlacesResponse instead of
        /// PlacesServiceResponse. They still take PlacesServiceRequest.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/getalllunchlocations")]
        LunchPlacesResponse GetAllLunchLocations(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/getuserlunchlocations")]
        LunchPlacesResponse GetUserLunchLocations(PlacesServiceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/access/places/getallhotellocations")]
        PlacesServiceResponse GetAllHotelLocations(PlacesServiceRequest request);

        /// <summary>
        /// The JSON operations have no XmlSerializerFormat, so WCF's default data contract
        /// serializer handles their messages.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Places/GetAvailableGeoLocationLicenses", ResponseFormat = WebMessageFormat.Json)]
        PlacesServiceResponse GetAvailableGeoLocationLicenses(PlacesServiceRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Places/GetAssemblyLocationSettings", ResponseFormat = WebMessageFormat.Json)]
        PlacesServiceResponse GetAssemblyLocationSettings(PlacesServiceRequest request);

        /// <summary>
        /// Saved device status views use their own request and response pair, and listing them
        /// takes no parameter.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Places/GetDeviceStatusViews", ResponseFormat = WebMessageFormat.Json)]
        DeviceStatusViewResponse GetDeviceStatusViews();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Places/SaveDeviceStatusView", ResponseFormat = WebMessageFormat.Json)]
        DeviceStatusViewResponse SaveDeviceStatusView(DeviceStatusViewRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Access/Places/DeleteDeviceStatusView", ResponseFormat = WebMessageFormat.Json)]
        DeviceStatusViewResponse DeleteDeviceStatusView(DeviceStatusViewRequest request);
    }
}
