/*
 * Request body that carries a revision and its timetable, calendar, region and shift ids as
 * attributes on the root, with repeated access_request elements nested inside.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Access
{
    [XmlRoot("accesseslist_request")]
    public class AccessListServiceRequest
    {
        public AccessListServiceRequest()
        {
        }

        /// <summary>
        /// An XmlAttribute with no name uses the property name, so this attribute is spelled
        /// AccessRevisionId, unlike the lower-case accesscollectionid below; the next four follow
        /// the same rule.
        /// </summary>
        [XmlAttribute()]
        public int AccessRevisionId { get; set; }

        [XmlAttribute("accesscollectionid")]
        public int AccessCollectionId { get; set; }

        [XmlAttribute()]
        public int TimetableId { get; set; }
        [XmlAttribute()]
        public int CalendarId { get; set; }
        [XmlAttribute()]
        public int RegionId { get; set; }
        [XmlAttribute()]
        public int ShiftId { get; set; }

        [XmlElement("access_request")]
        public List<AccessServiceRequest> AccessServiceRequestList { get; set; }

    }
}
