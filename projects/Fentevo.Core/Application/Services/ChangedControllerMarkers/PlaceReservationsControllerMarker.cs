/*
 * Marks controllers affected by a place reservation change. With no reservation, every reservation
 * location is collected. Otherwise only the reservation's location is collected, and only when the
 * reservation is not deleted, starts before today's date plus daysToSend days, and has not yet
 * ended.
 */
using System;
using System.Linq;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;
using Fentevo.Domain.AddonReservations;

namespace Fentevo.Application.Services.ChangedControllerMarkers;

public class PlaceReservationsControllerMarker : ControllerMarkerBase, IChangedControllerMarker
{
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    private PlaceReservation? _placeReservation;
    private DateTime _now;

    public PlaceReservationsControllerMarker(PlaceReservation? placeReservation, DateTime now)
    {
        log.LogMessage(Message.Trace, "IN");
        _placeReservation = placeReservation;
        _now = now;
        CollectAffectedControllers();
    }
    public override void CollectAffectedControllers()
    {
        log.LogMessage(Message.Trace, "IN");
        if (_placeReservation == null)
        {
            var places = PlacesRepository.All().Where(p => p.isReservationLocation);
            CollectControllersByPlace(places);
        }
        else
        {
            // Example with daysToSend of 3: a reservation starting before midnight three days from
            // today and ending after now is collected, while a deleted or already-finished one is
            // not.
            if (_placeReservation.reservationState != PlaceReservation.ReservationState.deleted
                && _placeReservation.reservationStart < _now.Date.AddDays(PlaceReservation.daysToSend)
                && _placeReservation.reservationEnd > _now)
            {
                CollectControllersByPlace(_placeReservation.locationId);
            }
        }
    }
}
