/*
 * Assigns a timetable to a place; FentevoObject supplies the remaining data, and both ids are
 * stored and written as XML attributes.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;

namespace Fentevo.Domain.Lunch
{
    [Serializable]
    [XmlRoot("lunchplacedata")]
    [DBTable]
    public class LunchPlaceData : FentevoObject
    {
        [Property]
        [XmlAttribute]
        public int PlaceId { get; set; }

        [Property]
        [XmlAttribute]
        public int TimetableId { get; set; }

        public LunchPlaceData() : base()
        { }
    }
}
