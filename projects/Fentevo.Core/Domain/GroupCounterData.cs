/*
 * Holds a group counter's identifier, place, current value and maximum value, which XmlSerializer
 * writes as attributes of a single root element.
 */
using System;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [XmlRoot]
    public class GroupCounterData
    {
        #region Properties

        [XmlAttribute]
        public Int32 GroupCounterId { get; set; }

        [XmlAttribute]
        public Int32 PlaceId { get; set; }

        [XmlAttribute]
        public Int32 MaxValue { get; set; }

        [XmlAttribute]
        public Int32 CurrentValue { get; set; }

        #endregion
    }
}
