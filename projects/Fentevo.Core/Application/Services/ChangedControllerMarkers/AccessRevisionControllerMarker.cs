/*
 * Marks the controllers touched by access revisions made in a date window.
 * CollectAffectedControllers loads the revisions for the two stored dates and the accesses valid
 * at the end date. It keeps only the accesses that belong to one of those revisions and passes
 * their distinct places to the base class, which turns places into controllers. The constructor
 * only stores the dates and starts nothing, so CollectAffectedControllers has to be called
 * separately.
 */
using System;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Services.ChangedControllerMarkers
{
    public class AccessRevisionControllerMarker : ControllerMarkerBase, IChangedControllerMarker
    {
        DateTime _revisionDateFrom;
        DateTime _revisionDateTo;
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        public AccessRevisionControllerMarker(DateTime revisionDateFrom, DateTime revisionDateTo)
        {
            log.LogMessage(Message.AddObject, "IN", "", "", null, 10);
            _revisionDateFrom = revisionDateFrom;
            _revisionDateTo = revisionDateTo;
        }

        public override void CollectAffectedControllers()
        {
            log.LogMessage(Message.AddObject, "IN", "", "CollectAffectedControllers", null, 10);
            var revisions = AccessRevisionsRepository.GetAll(_revisionDateFrom, _revisionDateTo);
            var accesses = AccessGroupsRepository.GetAccesses(_revisionDateTo, null, true);
            // The revision ids go into a hash set so that each access is checked against them in
            // constant time while filtering, and duplicate ids collapse into one.
            var revIds = new System.Collections.Generic.HashSet<int>(revisions.Select(r => r.Id));
            CollectControllersByPlace(accesses.Where(a => revIds.Contains(a.AccessRevisionId)).Select(a => a.Place).Distinct());
        }
    }
}
