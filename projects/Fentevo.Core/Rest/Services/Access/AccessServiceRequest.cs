/*
 * One access_request element. The access collection fields travel as child elements, and the
 * calendar, region, shift and revision ids as attributes. The accesses to save and the ids to
 * delete travel as repeated elements.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Access
{
    [XmlRoot("access_request")]
    public class AccessServiceRequest
    {
        public AccessServiceRequest()
        {
        }

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// The element name is parent, not parentid, so the property name does not show on the
        /// wire.
        /// </summary>
        [XmlElement("parent")]
        public int ParentId { get; set; }

        [XmlElement("accesscollectiontype")]
        public AccessCollectionType AccessCollectionType { get; set; }

        [XmlElement("keypadid")]
        public int KeypadId { get; set; }

        [XmlElement("timetableid")]
        public int TimetableId { get; set; }

        [XmlElement("place")]
        public int PlaceId { get; set; }

        [XmlElement("action")]
        public int Action { get; set; }

        [XmlElement("macro")]
        public int Macro { get; set; }

        [XmlAttribute()]
        public int CalendarId { get; set; }
        [XmlAttribute()]
        public int RegionId { get; set; }
        [XmlAttribute()]
        public int ShiftId { get; set; }

        [XmlAttribute()]
        public int AccessRevisionId { get; set; }

        /// <summary>
        /// XmlElement on a list writes each item as its own access element with no wrapping
        /// element; deletedaccessid below works the same way.
        /// </summary>
        [XmlElement("access")]
        public List<Fentevo.Domain.Access> Accesses { get; set; }

        [XmlElement("deletedaccessid")]
        public List<int> DeletedAccessesIds { get; set; }
    }
}
