/*
 * Describes the XML body of an access management request, which XmlSerializer reads and writes
 * under the root element access_request. Most fields travel as child elements, but four ids are
 * carried as attributes on the root element itself.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Access
{
    /// <summary>
    /// Класс описывает XML запрос к сервису управления доступами.
    /// </summary>
    [XmlRoot("access_request")]
    public class AccessServiceRequest
    {
        #region [Properties]

        [XmlElement("id")]
        public int Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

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

        /// <summary>
        /// XmlAttribute has no name here, so the attribute takes the property name: it is read from
        /// a CalendarId attribute on the root. The same applies to the three ids below.
        /// </summary>
        [XmlAttribute]
        public int CalendarId { get; set; }
        
        [XmlAttribute]
        public int RegionId { get; set; }
        
        [XmlAttribute]
        public int ShiftId { get; set; }

        [XmlAttribute]
        public int AccessRevisionId { get; set; }

        /// <summary>
        /// XmlElement on a list produces repeated access elements directly under the root, with no
        /// wrapper element around them.
        /// </summary>
        [XmlElement("access")]
        public List<Domain.Access> Accesses { get; set; }

        [XmlElement("deletedaccessid")]
        public List<int> DeletedAccessesIds { get; set; }
        
        #endregion
    }
}
