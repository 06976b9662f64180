/*
 * Declares the hotel app's web API as a WCF contract. WebInvoke binds each operation to a fixed
 * URI path, and the hosting endpoint routes an incoming request to the matching method of
 * whichever class implements the interface. Most operations use the XmlSerializer with bare XML
 * bodies: the request object is the whole message body, and the response object is written
 * straight back with no wrapper element. Three operations answer in JSON instead: the reservation
 * display feed and the two report calls. Four hardware operations return tasks, so their reply is
 * sent only once the implementation's work completes.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading.Tasks;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Rest.Services.Users;

namespace Fentevo.Rest.Services.Apps.Hotel
{
    /// <summary>
    /// Marks the interface as a WCF service contract, so each member carrying OperationContract
    /// becomes a callable operation. No name or namespace is given here, so WCF's defaults apply to
    /// the contract as a whole.
    /// </summary>
    [ServiceContract]
    internal interface IHotelService
    {
        #region Hotel Rooms

        /// <summary>
        /// XmlSerializerFormat makes WCF use XmlSerializer instead of DataContractSerializer for
        /// this operation, so the XML shape of the request and response follows their public
        /// members and any XML attributes. The Action value sets the operation's message action.
        /// The HTTP method comes from WebInvoke, whose default is POST. The same attribute pattern
        /// repeats on every XML operation below.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/saveroomdescription", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelRoomResponse SaveRoomDescription(HotelRoomRequest request);

        /// <summary>
        /// Every room operation takes and returns the same request and response pair, so a field
        /// added to either type is visible to all six of them.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/gethotelroomdescription", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelRoomResponse GetHotelRoomDescription(HotelRoomRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getallhotelrooms", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelRoomResponse GetAllHotelRooms(HotelRoomRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/gethotelroomstatuses", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelRoomResponse GetHotelRoomStatuses(HotelRoomRequest request);

        /// <summary>
        /// The URL path spells "available" while the method name spells "availible". Clients call
        /// the template path, not the method name, so renaming the method leaves the URL unchanged,
        /// and editing the template breaks existing callers.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getavailableroomsforreservation", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelRoomResponse GetAvailibleRoomsForReservation(HotelRoomRequest request);

        /// <summary>
        /// This route keeps the "availible" spelling that the method name uses, unlike the
        /// operation above. Callers must send this exact path.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getavailibleroomsforperiod", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelRoomResponse GetAvailibleRoomsForPeriod(HotelRoomRequest request);


        #endregion

        #region Hotel Guests

        /// <summary>
        /// Most guest operations share the guest request and response pair. The card lookups
        /// further down use other types.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getallactivehotelguests", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse GetAllActiveHotelGuests(HotelGuestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/gethotelguestsforperiod", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse GetHotelGuestsForPeriod(HotelGuestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getactivehotelguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse GetActiveHotelGuest(HotelGuestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/addhotelguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse AddHotelGuest(HotelGuestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/edithotelguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse EditHotelGuest(HotelGuestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/deletehotelguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse DeleteHotelGuest(HotelGuestRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/removehotelguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse RemoveHotelGuest(HotelGuestRequest request);

        /// <summary>
        /// Declares no parameter, so WCF binds nothing from the POST body, and whatever the call
        /// produces comes back only in the response.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/generatehotelaccesscode", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGuestResponse GenerateHotelAccessCode();

        /// <summary>
        /// Returns the users-service response type from the Users namespace rather than a hotel
        /// type, although it sits among the guest operations and takes a reservation request.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getavailiblehotelguestcards", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        UsersServiceResponse GetAvailibleHotelGuestCards(HotelReservationRequest request);

        /// <summary>
        /// Shares its request and response types with the guest-card lookup above, so both depend
        /// on the same shapes.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getavailablepermanentcards", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        UsersServiceResponse GetAvailablePermanentCards(HotelReservationRequest request);

        /// <summary>
        /// Uses the general hotel request and response pair, unlike the two card lookups before it.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getallhotelguestcards", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelGeneralResponse GetAllHotelGuestCards(HotelGeneralRequest request);

        #endregion
        #region Hotel Reservations

        /// <summary>
        /// Every reservation operation except the parameterless one at the end of this region takes
        /// the reservation request. Every operation in this region returns the reservation
        /// response.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/gethotelreservations", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse GetHotelReservations(HotelReservationRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/getreservation", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse GetReservation(HotelReservationRequest request);

        /// <summary>
        /// This operation has no XmlSerializerFormat, so WCF's default DataContractSerializer
        /// handles its types, and the reply is JSON. Body style and request format are not set
        /// here, so WebInvoke's defaults and the endpoint's behaviour decide them. The template is
        /// written with capitals, unlike the XML routes.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/Apps/Hotel/Getreservationsfordisplay", ResponseFormat = WebMessageFormat.Json)]
        HotelReservationResponse GetReservationsForDisplay(HotelReservationRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/addhotelreservation", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse AddHotelReservation(HotelReservationRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/edithotelreservation", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse EditHotelReservation(HotelReservationRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/deletehotelreservation", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse DeleteHotelReservation(HotelReservationRequest request);

        /// <summary>
        /// One route serves both adding and editing a reservation guest. Telling the two apart is
        /// left to the implementation and the request contents.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/addedithotelreservationguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse AddEditHotelReservationGuest(HotelReservationRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/removehotelreservationguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse RemoveHotelReservationGuest(HotelReservationRequest request);

        /// <summary>
        /// Check-in, check-out and the state reversal below all take the same reservation request
        /// and differ only by route.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/checkinreservationguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse CheckInReservationGuest(HotelReservationRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/checkoutreservationguest", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse CheckOutReservationGuest(HotelReservationRequest request);

        /// <summary>
        /// The route says "revert" while the method says "Reverse". Clients use the route text, so
        /// that text must not change if the method is renamed.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/revertreservationgueststate", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse ReverseReservationGuestState(HotelReservationRequest request);

        /// <summary>
        /// Takes no parameter, so the POST body is not bound to anything, yet the call still
        /// returns the full reservation response type.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/gethoteladditionalservices", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse GetHotelAdditionalServices();


        #endregion

        #region Reports

        /// <summary>
        /// The report operations set no Action, so WCF derives one from the contract and operation
        /// names. Like the display feed, they use the default serializer and reply in JSON. Both
        /// take the same filter type, so the report data and the generated report read the same
        /// filter fields.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/Apps/Hotel/GetHotelReportData", ResponseFormat = WebMessageFormat.Json)]
        HotelReportResponse GetHotelReportData(HotelReportFilters request);

        /// <summary>
        /// Shares its route style, filter type and response type with the data operation above, and
        /// differs from it only by path.
        /// </summary>
        [OperationContract]
        [WebInvoke(UriTemplate = "/Apps/Hotel/GenerateHotelReport", ResponseFormat = WebMessageFormat.Json)]
        HotelReportResponse GenerateHotelReport(HotelReportFilters request);

        #endregion


        #region Hardware interface methods

        /// <summary>
        /// Returns a Task, so WCF treats this as a task-based asynchronous operation. The response
        /// is serialized only after the task completes, and a faulted task surfaces as a service
        /// fault rather than a reply.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/addupdatehotelhardware", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        Task<HotelHardwareResponse> AddUpdateHotelHardware(HotelHardwareRequest request);

        /// <summary>
        /// The route names a controller and a room, while the method name says room and hardware.
        /// Callers use the route string.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/removehotelcontrollerandroom", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        Task<HotelHardwareResponse> RemoveHotelRoomAndHardware(HotelHardwareRequest request);

        /// <summary>
        /// Asynchronous like the other hardware changes, with the reply sent when the returned task
        /// completes.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/removehotelcommunicationline", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        Task<HotelHardwareResponse> RemoveHotelCommunicationLine(HotelHardwareRequest request);

        /// <summary>
        /// Synchronous, unlike its neighbours in this region. The route spells "permanenet", which
        /// differs from the method name, and clients must send that exact text.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/gethotelroompermanenetaccesses", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelHardwareResponse GetHotelRoomPermanentAccesses(HotelHardwareRequest request);

        /// <summary>
        /// Sits among the hardware operations but uses the reservation request and response types.
        /// Callers therefore send a reservation-shaped body.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/findcardownerifactive", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        HotelReservationResponse FindCardOwnerIfActive(HotelReservationRequest request);

        /// <summary>
        /// Task-based like the other hardware updates, so the HTTP reply waits for the
        /// implementation's task to finish.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/apps/hotel/setreaderprotocoladdress", ResponseFormat = WebMessageFormat.Xml, BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Xml)]
        Task<HotelHardwareResponse> SetReaderProtocolAddress(HotelHardwareRequest request);
        
        #endregion
    }
}
