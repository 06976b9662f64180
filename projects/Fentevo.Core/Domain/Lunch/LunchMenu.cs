/*
 * Describes one menu offered at a place for a meal interval on a date, with price, description,
 * title, group and sequence number. It is stored through DomainMapper, written to XML with
 * lower-case attribute names, and partly exposed as data members.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Lunch
{
    [Serializable]
    [XmlRoot("lunchmenu")]
    [DBTable]
    [DataContract]
    public class LunchMenu : FentevoObject
    {
        /// <summary>
        /// The column name Date is flagged as a reserved keyword; Date is not a DataMember, so it
        /// is absent from the data contract.
        /// </summary>
        [Property(Column = "Date", ReservedKeyword = true)]
        [XmlAttribute("date")]
        public DateTime Date { get; set; }

        [Property]
        [XmlAttribute("supplierid")]
        [DataMember]
        public int SupplierId { get; set; }

        /// <summary>
        /// Marked Obsolete, so any use raises a compiler warning, yet it is still stored and
        /// written to XML; JsonIgnore keeps it out of JSON, and TimeTo is handled the same way.
        /// </summary>
        [Property]
        [XmlAttribute("timefrom")]
        [JsonIgnore]
        [Obsolete("TimeFrom is no longer required")]
        public DateTime TimeFrom { get; set; }

        [Property]
        [XmlAttribute("timeto")]
        [JsonIgnore]
        [Obsolete("TimeTo is no longer required")]
        public DateTime TimeTo { get; set; }

        [Property]
        [XmlAttribute("price")]
        [DataMember]
        public decimal Price { get; set; }

        [Property]
        [XmlAttribute("lunchdesc")]
        [DataMember]
        public string LunchDesc { get; set; }

        [Property]
        [DataMember]
        public string Title { get; set; }

        [Property]
        [XmlAttribute("placeid")]
        [DataMember]
        public int PlaceId { get; set; }

        [Property]
        [XmlAttribute("intervalid")]
        [DataMember]
        public int IntervalId { get; set; }

        /// <summary>
        /// An XmlAttribute without a name uses the property name, unlike the lower-case names
        /// above.
        /// </summary>
        [Property]
        [XmlAttribute]
        [DataMember]
        public int MenuGroupId { get; set; }

        [Property]
        [XmlAttribute]
        [DataMember]
        public int MenuSequenceNumber { get; set; }

        public LunchMenu()
        { }
    }
}
