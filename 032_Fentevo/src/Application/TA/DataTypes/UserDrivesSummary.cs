using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Domain;
using System.Linq;

namespace Fentevo.Application.TA.DataTypes
{
    /// <summary>
    /// Business-drive distances grouped by place.
    /// </summary>
    [XmlRoot]
    public class UserDrivesSummary
    {
        /// <summary>
        /// Static, so one threshold applies to every summary in the process. Drives shorter than it
        /// are neither counted nor summed.
        /// </summary>
        public static decimal minimalDriveRouteDistance;

        public UserDrivesSummary()
        {
            Routes = new List<UserDriveRouteSummary>();
        }

        [XmlArray]
        public List<UserDriveRouteSummary> Routes { get; set; }

        [XmlAttribute]
        public decimal PublicTransportCost { get; set; }

        /// <summary>
        /// It has no setter, so XmlSerializer does not write it; it is recomputed from Routes on
        /// each read.
        /// </summary>
        public decimal TotalDistance
        {
            get{ return Routes.Sum(r => r.Distance);}
        }

        public void AddDriveRoute(DriveRouteData driveRouteData)
        {
            if (driveRouteData.Distance < minimalDriveRouteDistance)
                return;

            // A drive joins an existing route when either its start or its destination place
            // matches.
            var r = Routes.Find(dr => dr.PlaceId == driveRouteData.FromPassageId || dr.PlaceId == driveRouteData.DestinationPassageId);
            if (r == null)
            {
                r = new UserDriveRouteSummary();
                // When both place ids are positive the destination wins, because the second
                // assignment overwrites the first. When neither is positive the route gets PlaceId
                // 0 and no name.
                if (driveRouteData.FromPassageId > 0)
                    r = new UserDriveRouteSummary { PlaceId = driveRouteData.FromPassageId, PlaceName = driveRouteData._fromName };
                if (driveRouteData.DestinationPassageId > 0)
                    r = new UserDriveRouteSummary { PlaceId = driveRouteData.DestinationPassageId, PlaceName = driveRouteData._destinationName};
                Routes.Add(r);
            }
            r.Count++;
            r.Distance+=driveRouteData.Distance;
        }
    }

    [XmlRoot]
    public class UserDriveRouteSummary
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
