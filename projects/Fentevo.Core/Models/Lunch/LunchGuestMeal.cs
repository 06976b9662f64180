/*
 * Holds one guest meal order, by place, interval and meal, for XML and data-contract
 * serialisation.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Models.Lunch
{
    [XmlRoot()]
    [DataContract]
    public class LunchGuestMeal
    {
        [XmlAttribute]
        [IgnoreDataMember]
        public DateTime Date { get; set; }

        /// <summary>
        /// The data contract carries the date as a string in "s" form (yyyy-MM-ddTHH:mm:ss).
        /// Setting it parses with DateTime.Parse, which throws FormatException on unparsable text.
        /// </summary>
        [XmlIgnore()]
        [DataMember(Name = "Date")]
        public string DateJSON
        {
            get
            {
                return Date.ToString("s");
            }
            set
            {
                Date = DateTime.Parse(value);
            }
        }

        [XmlAttribute]
        [DataMember]
        public int PlaceId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int IntervalId { get; set; }

        [XmlAttribute]
        [DataMember]
        public int MealId { get; set; }
        public LunchGuestMeal()
        { }
    }
}
