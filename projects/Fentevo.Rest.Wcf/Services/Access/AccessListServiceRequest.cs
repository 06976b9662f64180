using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Access
{
    /// <summary>
    /// Represents request class for access list
    /// </summary>
    [XmlRoot("accesseslist_request")]
    public class AccessListServiceRequest
    {
        /// <summary>
        /// Accesslist revision id
        /// </summary>
        [XmlAttribute]
        public int AccessRevisionId { get; set; }

        /// <summary>
        /// Access collection id
        /// </summary>
        [XmlAttribute("accesscollectionid")]
        public int AccessCollectionId { get; set; }

        /// <summary>
        /// Timetable id
        /// </summary>
        [XmlAttribute]
        public int TimetableId { get; set; }

        /// <summary>
        /// Calendar id
        /// </summary>
        [XmlAttribute]
        public int CalendarId { get; set; }

        /// <summary>
        /// Region id
        /// </summary>
        [XmlAttribute]
        public int RegionId { get; set; }

        /// <summary>
        /// Shift id
        /// </summary>
        [XmlAttribute]
        public int ShiftId { get; set; }

        /// <summary>
        /// List of accesses
        /// </summary>
        [XmlElement("access_request")]
        public List<AccessServiceRequest> AccessServiceRequestList { get; set; }
    }
}
