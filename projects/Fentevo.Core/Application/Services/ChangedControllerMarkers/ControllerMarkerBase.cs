/*
 * Gathers the controllers whose tables must be resent after a data change, then flags them.
 * Subclasses pick the affected places in CollectAffectedControllers. The overloads here turn each
 * place into its connected reader's parent controller id and add it to a set, so duplicates
 * collapse. MarkAffectedControllers collects again, then sets NeedTableSend on each controller and
 * saves it.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Services.ChangedControllerMarkers;


public abstract class ControllerMarkerBase
{
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    /// <summary>
    /// A set, so a controller reached through several places is marked once.
    /// </summary>
    protected HashSet<int> controllerIds = new HashSet<int>();
    public abstract void CollectAffectedControllers();

    protected void CollectControllersByPlace(IEnumerable<int> placeIds)
    {
        foreach (int placeId in placeIds)
            CollectControllersByPlace(placeId);
    }

    protected void CollectControllersByPlace(int placeId)
    {
        Place place = PlacesRepository.GetPlace(placeId);
        if (place == null)
            return;
        CollectControllersByPlace(place);
    }

    protected void CollectControllersByPlace(IEnumerable<Place> places)
    {
        foreach (Place place in places)
            CollectControllersByPlace(place);
    }

    protected void CollectControllersByPlace(Place place)
    {
        log.LogMessage(Message.Trace, "IN");
        // Geolocation places get their flag set on the Place object even when they have no usable
        // reader.
        if (place.EnableGeoLocation)
            place.VirtualControllerNeedTableSend = true;

        Reader reader = PlacesRepository.GetConnectedReader(place.Id);
        if (reader == null)
            return;
        // Readers with no parent controller id (zero or negative) are skipped.
        if (reader.Parent <= 0)
            return;
        controllerIds.Add(reader.Parent);
    }

    public void MarkAffectedControllers()
    {
        log.LogMessage(Message.Trace, "IN");
        // The subclasses also collect in their constructors, so this second pass re-adds the same
        // ids, which the set absorbs.
        CollectAffectedControllers();
        foreach (int controllerId in controllerIds)
        {
            Controller controller = HardwareRepository.GetController(controllerId);
            controller.NeedTableSend = true;
            FentevoObjectCollection<Controller>.Save(controller);
            log.LogMessage(Message.Trace, $"Marked controller Id:{controllerId}, {controller.Name} for sending table sending");

        }
    }
}
