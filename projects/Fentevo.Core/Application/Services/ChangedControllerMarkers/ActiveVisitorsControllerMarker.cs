/*
 * Collects the controllers affected by a hotel guest's stay as of a revision date. The constructor
 * stores the visitor and the date and runs collection right away, so the marker is already filled
 * when construction returns. Collection looks up the guest room and gathers the passage places of
 * the room's common places. It adds the places reached through the room's access groups and
 * through place-type additional services, resolves controllers for all of them through the base
 * class, and then adds the controller of the room's own place.
 */
using System;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Services.ChangedControllerMarkers
{
    public class ActiveVisitorsControllerMarker : ControllerMarkerBase, IChangedControllerMarker
    {
        ActiveVisitor _activeVisitor;
        DateTime _revisonDate;
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        public ActiveVisitorsControllerMarker(ActiveVisitor activeVisitor, DateTime revisonDate)
        {
            log.LogMessage(Message.AddObject, "IN", "", "", null, 10);
            _activeVisitor = activeVisitor;
            _revisonDate = revisonDate;
            CollectAffectedControllers();
        }

        public override void CollectAffectedControllers()
        {
            log.LogMessage(Message.AddObject, "IN", "", "CollectAffectedControllers", null, 10);
            var hotelRoom = HotelRoomRepository.GetHotelRoomById(_activeVisitor.GuestRoomId);
            // An unknown room ends collection with nothing added, not even the room controller.
            if (hotelRoom == null)
                return;
            var commonPlaces = HotelRoomRepository.GetCommonPlacesForHotelRoom(hotelRoom.Id);
            //for now skip additional places, but consider passages
            var commonPlaceIds = new System.Collections.Generic.HashSet<int>(commonPlaces.SelectMany(rp => PlacesRepository.GetAllPassageIds(rp.AdditionalPlaceId)));
            var accessGroups = HotelRoomRepository.GetAccessGroupsForRoom(hotelRoom.Id);
            var grpIDs = new System.Collections.Generic.HashSet<int>(accessGroups.Select(rg => rg.AccessGroupId));
            // Only services of place type count, and each distinct place id is looked up once.
            // Example: services pointing at places 5, 5 and 9 give two lookups. A place that is
            // missing or has no positive service group id adds no group.
            foreach (var sid in _activeVisitor.GuestAdditionalServices.Where(s => s.Type == HotelAdditionalServiceType.ASR_PLACE).Select(s => s.ObjectId).Distinct())
            {
                var place = PlacesRepository.GetPlace(sid);
                if (place == null)
                    continue;
                if (place.HotelAdditionalServiceGroupId <= 0)
                    continue;
                grpIDs.Add(place.HotelAdditionalServiceGroupId);
            }

            // Accesses valid at the revision date add their places to the same set as the
            // passages, so a place reached both ways is counted once.
            foreach (var grpId in grpIDs)
            {
                var accessesForGroup = AccessGroupsRepository.GetAccessesForGroup(grpId, _revisonDate, null);
                foreach (var acc in accessesForGroup)
                    commonPlaceIds.Add(acc.Place);
            }
            CollectControllersByPlace(commonPlaceIds);

            //add the room controller place...
            var c = HardwareRepository.GetControllerForPlace(hotelRoom.PlaceId);
            // If the room's place has no controller, only the controllers found for the common
            // places remain.
            if (c == null)
                return;
            // The room controller is added directly to the base class's id set rather than
            // resolved through a place.
            controllerIds.Add(c.Id);
        }
    }
}
