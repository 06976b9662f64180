using System;
using System.Xml.Serialization;

namespace PelmeRia
{
    /// <summary>
    /// Used to serialize XML. Reader Port Card Read event.
    /// </summary>
    [XmlRoot("carddata")]
    public class PelmeRiaProtocolCardData
    {
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ushort Roll = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ushort Group = 0;
        /// <summary>
        /// Code, serialized as attribute
        /// </summary>
        [XmlAttribute("code")]
        public uint Code = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public uint Pin = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public byte APBStatus = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public bool LostCard = false;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public bool SupervisorCard = false;
        /// <summary>
        /// Counter mode, serialized as attribute
        /// </summary>
        [XmlAttribute("countermode")]
        public bool CounterMode = false;
        /// <summary>
        /// Value mode, serialized as attribute
        /// </summary>
        [XmlAttribute("valuemode")]
        public bool ValueMode = false;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public byte IdType = 0;
        /// <summary>
        /// Validity start, serialized as attribute
        /// </summary>
        [XmlAttribute("validfrom")]
        public DateTime ValidFrom = DateTime.MinValue;
        /// <summary>
        /// Validity end, serialized as attribute
        /// </summary>
        [XmlAttribute("validto")]
        public DateTime ValidTo = DateTime.MinValue;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ushort LinkCode = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ushort TemplateNr = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public TimeSpan LastRegisteredTime = TimeSpan.Zero;
        /// <summary>
        /// Counter, serialized as attribute
        /// </summary>
        [XmlAttribute("count")]
        public ushort Count = 0;
        /// <summary>
        /// Value, serialized as attribute
        /// </summary>
        [XmlAttribute("value")]
        public ushort Value = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ushort UserId = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public byte Company = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public byte Key0 = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public byte Key1 = 0;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public byte Checksum = 0;
        /// <summary>
        /// Name, serialized as attribute
        /// </summary>
        [XmlAttribute("name")]
        public string Name = string.Empty;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public uint CodeOSS = 0;
    }
}
