/*
 * Holds the input for editing one user's time and attendance events: the target user, a date
 * range, worktime ids and event details. It is mapped for both XmlSerializer and data-contract
 * serialization.
 */
using Fentevo.Domain;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    [DataContract]
    [XmlRoot("ta_tauser_stats_request")]
    public class TAEventsEditorRequest
    {
        
        [DataMember]
        [XmlAttribute("foruserid")]
        public int ForUserId { get; set; }

        [IgnoreDataMember]
        [XmlElement("datefrom")]
        public DateTime DateFrom { get; set; }
        /// <summary>
        /// The data contract sees these dates only as strings, written in the sortable "s" pattern
        /// and read back with DateTime.Parse.
        /// </summary>
        [DataMember(Name = "DateFrom")]
        public string DateFromJSON { get => DateFrom.ToString("s"); set { DateFrom = DateTime.Parse(value); } }

        [IgnoreDataMember]
        [XmlElement("dateto")]
        public DateTime DateTo { get; set; }
        [DataMember(Name = "DateTo")]
        public string DateToJSON { get => DateTo.ToString("s"); set { DateTo = DateTime.Parse(value); } }

        /// <summary>
        /// These members have no DataMember attribute, so the data-contract serializer skips them
        /// and they travel only in XML.
        /// </summary>
        [XmlElement]
        public List<int> WorktimeId { get; set; }

        [XmlElement]
        public string Reason { get; set; }

        [XmlElement]
        public decimal TravelCost { get; set; }

        [XmlElement]
        public DateTime DateOfOrder { get; set; }

        [XmlElement]
        public WorktimeUserNote WorktimeUserNote { get; set; }

    }
}
