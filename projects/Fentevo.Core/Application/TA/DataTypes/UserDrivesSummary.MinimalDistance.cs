/*
 * Adds a static minimal drive distance, shared by every UserDrivesSummary instance.
 * UserDriveRouteSummary gains nothing here.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using Fentevo.Domain;
using System.Linq;

namespace Fentevo.Application.TA.DataTypes
{
    public partial class UserDrivesSummary
    {
        public static decimal minimalDriveRouteDistance;
    }

    public partial class UserDriveRouteSummary
    {
    }
}
