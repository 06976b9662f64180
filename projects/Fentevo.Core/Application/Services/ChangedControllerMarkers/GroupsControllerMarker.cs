/*
 * Marks the controllers of the places linked to one group as of a revision date. Collection runs
 * in the constructor, so the ids are gathered before MarkAffectedControllers runs.
 */
using System;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Services.ChangedControllerMarkers;

public class GroupsControllerMarker : ControllerMarkerBase, IChangedControllerMarker
{
    private IMessageLog log = MessageLogFactory.GetMessageLogger();
    private int _groupId;
    private DateTime _revisonDate;

    public GroupsControllerMarker(int groupId, DateTime revisonDate)
    {
        log.LogMessage(Message.Trace, "IN");
        _groupId = groupId;
        _revisonDate = revisonDate;
        CollectAffectedControllers();
    }
    public override void CollectAffectedControllers()
    {
        log.LogMessage(Message.Trace, "IN");
        // The revision date selects which version of the group's locations is used.
        var places = PlacesRepository.GetGroupLocations(_groupId, _revisonDate);
        CollectControllersByPlace(places);
    }
}
