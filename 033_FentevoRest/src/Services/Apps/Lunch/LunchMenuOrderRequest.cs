using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;

using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    /// <summary>
    /// Serves both XmlSerializer and data contract serialization, so each member's attributes
    /// decide which format carries it.
    /// </summary>
    [XmlRoot]
    [DataContract]
    public class LunchMenuOrderRequest
    {
        [XmlAttribute]
        [DataMember]
        public int UserId { get; set; }

        /// <summary>
        /// Date, DateFrom and DateTo are XML attributes only and carry no DataMember, so they are
        /// dropped under data contract serialization.
        /// </summary>
        [XmlAttribute]
        public DateTime Date { get; set; }

        [XmlAttribute]
        [DataMember]
        public int MenuId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int IntervalId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int ScheduleId { get; set; }

        [XmlAttribute]
        public DateTime DateFrom { get; set; }

        [XmlAttribute]
        public DateTime DateTo { get; set; }

        /// <summary>
        /// OperationType, ChangeType, LunchMenuTypeId and LunchMenuPosition carry DataMember but no
        /// XML attribute, so XmlSerializer writes them as child elements instead.
        /// </summary>
        [DataMember]
        public int OperationType { get; set; }

        [DataMember]
        public LunchOrderChangeType ChangeType { get; set; }

        [DataMember]
        public int LunchMenuTypeId { get; set; }
        [DataMember]
        public int LunchMenuPosition { get; set; }

        [XmlElement]
        [DataMember]
        public List<int> UserIds {get; set;}

        [XmlAttribute]
        [DataMember]
        public bool ChangeAllIntervals { get; set; }

    }
}
