/*
 * Totals a user's drive routes per place. AddDriveRoute folds each route into one entry keyed by
 * place id, counting trips and adding distances, and TotalDistance sums those entries each time it
 * is read. Routes and the public transport cost are serialized; XmlSerializer leaves out
 * TotalDistance because it is get-only.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    [XmlRoot]
    public partial class UserDrivesSummary
    {
        public UserDrivesSummary()
        {
            Routes = new List<UserDriveRouteSummary>();
        }

        [XmlArray]
        public List<UserDriveRouteSummary> Routes { get; set; }
        [XmlAttribute]
        public decimal PublicTransportCost { get; set; }

        public decimal TotalDistance { get => Routes.Sum(r=>r.Distance); }

        public void AddDriveRoute(Domain.DriveRouteData driveRouteData)
        {
            // Routes shorter than the configured minimum are dropped without being counted; a
            // distance equal to the minimum is kept.
            if (driveRouteData.Distance < Repositories.TA.TASettings.minDriveRouteDistance) return;

            // An entry matches if its place id equals either end of the route. For example, a
            // route 5→9 of distance 12 creates entry 9 (count 1, distance 12); a later route 9→3
            // of distance 4 finds that entry, giving count 2 and distance 16.
            UserDriveRouteSummary existing = Routes.Find(r => r.PlaceId == driveRouteData.FromPassageId || r.PlaceId == driveRouteData.DestinationPassageId);
            if (existing == null)
            {
                existing = new UserDriveRouteSummary();
                if (driveRouteData.FromPassageId > 0)
                    existing = new UserDriveRouteSummary
                    {
                        PlaceId = driveRouteData.FromPassageId,
                        PlaceName = driveRouteData.FromName
                    };
                // When both ids are positive this later assignment wins, so the new entry takes
                // the destination. When neither is positive, the bare entry with place id 0 and no
                // name is added.
                if (driveRouteData.DestinationPassageId > 0)
                    existing = new UserDriveRouteSummary
                    {
                        PlaceId = driveRouteData.DestinationPassageId,
                        PlaceName = driveRouteData.DestinationName
                    };
                Routes.Add(existing);
            }
            existing.Count++;
            existing.Distance += driveRouteData.Distance;
        }
    }


    [XmlRoot]
    public partial class UserDriveRouteSummary
    {
        [XmlAttribute]
        public int PlaceId { get; set; }
        [XmlAttribute]
        public string PlaceName { get; set; }
        [XmlAttribute]
        public int Count { get; set; }
        [XmlAttribute]
        public decimal Distance { get; set; }
    }
}
