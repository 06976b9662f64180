/*
 * XML envelope for PlaceReservation records. The root and each repeated child are both named
 * PlaceReservations, with items placed directly under the root. The list starts empty.
 */
using Fentevo.Domain.AddonReservations;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("PlaceReservations")]
    public class PlaceReservationWrapper
    {
        public PlaceReservationWrapper()
        {
            listPlaceReservation = new List<PlaceReservation>();
        }

        [XmlElement("PlaceReservations")]
        public List<PlaceReservation> listPlaceReservation { get; set; }
    }
}
