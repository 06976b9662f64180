using System;
using System.Collections.Generic;
using Fentevo.DomainMapper;
using System.Xml.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Domain
{
    /// <summary>
    /// Counter entity; the constructor sets Wrap to false and Description to an empty string, not
    /// null.
    /// </summary>
    [XmlRoot("counter")]
    [DBTable]
    public class Counter : FentevoObject
    {
        public Counter()
        {
            this.Wrap = false;
            this.Description = "";
        }

        /// <summary>
        /// Custom name that can be shown in Camelot
        /// </summary>
        [Property(ReservedKeyword = true, Column = "Name")]
        [XmlAttribute("name")]
        public String Name { get; set; }

        [Property]
        [XmlElement("description")]
        public String Description { get; set; }

        /// <summary>
        /// Actual value of counter
        /// </summary>
        [Property(ReservedKeyword = true, Default="0", Column="Value")]
        [XmlAttribute("value")]
        public int Value { get; set; }

        /// <summary>
        /// If counter wraps or has limit, then this is the value where counter turns to zero (or setback to min value if specified)
        /// </summary>
        [Property(ReservedKeyword = true, Default="0", Column="MaxValue")]
        [XmlAttribute("maxvalue")]
        public int MaxValue { get; set; }

        [Property(Default="0")]
        [XmlAttribute("minvalue")]
        public int MinValue { get; set; }

        /// <summary>
        /// True if list counter is wappable (at same time maximum people limit and
        /// </summary>
        [Property(Default="0")]
        [XmlAttribute("wrap")]
        public bool Wrap { get; set; }

        /// <summary>
        /// Type of counters. Normal counter is basic one with wrap available (but not huge parking capcity), ParkingList is user list and Group is event group.
        /// </summary>
        [Property(Default="0")]
        [XmlAttribute]
        public CounterType Type { get; set; }

        [Property(Default = "0")]
        [XmlAttribute]
        public ParkingCounterType CounterSubtype { get; set; }

        /// <summary>
        /// Place in which is specific counter valid (usually hosted at reader connected to that place)
        /// </summary>
        [Property(Default="0")]
        [XmlAttribute]
        public int CounterLocationId { get; set; }

        [Property(Default="0")]
        [XmlAttribute]
        public bool IsMaster { get; set; }

        [Property(Default="0")]
        [XmlAttribute]
        public int ParentId { get; set; }

        [Property(Default="0")]
        [XmlAttribute]
        public int ObjectId { get; set; }

        [Property(Default = "0")]
        [XmlAttribute]
        public Boolean UnlimitedParking { get; set; }

        /// <summary>
        /// Not a mapped column; it stays null unless filled by the caller.
        /// </summary>
        [XmlElement]
        public List<CounterOnChangeCondition> CounterOnChangeCondition { get; set; }

        public override string ToString()
        {
            return this.Name + " [" + this.Id.ToString() + "]";
        }
    }
}
