/*
 * Declares the JSON endpoints for place reservations: reading locations, allowed intervals and
 * existing reservations, adding, cancelling and editing over a period, and listing the users
 * allowed to reserve. No operation sets a UriTemplate, so each one is reached at its method name
 * under the endpoint address, and renaming a method changes its route.
 */
using Fentevo.Rest.Shared.Responses;
using System;
using Fentevo.Domain.AddonReservations;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AddonModules.Reservations
{
    [ServiceContract]
    interface IAddonReservationsService
    {
        /// <summary>
        /// Action sets the message action name only; the HTTP verb comes from WebInvoke, which
        /// defaults to POST.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse GetReservationLocations();

        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse GetAllowedIntervals(int locationId, DateTime dateFrom, DateTime dateTo);

        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse GetReservations(int locationId, DateTime reservationStart, DateTime reservationEnd);

        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse AddReservation(PlaceReservation placeReservation);

        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse CancelReservation(int id);
        
        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse GetAllReservations(DateTime reservationStart, DateTime reservationEnd);
        
        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ReservationsResponse AddEditReservationForPeriod(PlaceReservation placeReservation);

        /// <summary>
        /// Unlike the other operations here, this returns a users response type instead of
        /// ReservationsResponse.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        UsersServiceMinimalGetResponse GetAllowedReservationUsers();
    }
}
