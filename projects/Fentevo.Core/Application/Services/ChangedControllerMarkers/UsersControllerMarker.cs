/*
 * Marks the controllers of the places linked to one user as of a revision date. Collection runs in
 * the constructor, before MarkAffectedControllers is called.
 */
using System;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;


namespace Fentevo.Application.Services.ChangedControllerMarkers;

public class UsersControllerMarker : ControllerMarkerBase, IChangedControllerMarker
{
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    private int _userId;
    private DateTime _revisonDate;

    public UsersControllerMarker(int userId, DateTime revisonDate)
    {
        log.LogMessage(Message.Trace, "IN");
        _userId = userId;
        _revisonDate = revisonDate;
        CollectAffectedControllers();
    }
    public override void CollectAffectedControllers()
    {
        log.LogMessage(Message.Trace, "IN");
        // The revision date selects which version of the user's locations is used.
        var places = PlacesRepository.GetUserLocations(_userId, _revisonDate);
        CollectControllersByPlace(places);
    }
}
