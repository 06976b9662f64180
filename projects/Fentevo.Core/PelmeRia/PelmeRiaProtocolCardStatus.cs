using System;
using System.Xml.Serialization;

namespace PelmeRia
{
    /// <summary>
    /// Used to serialize XML. Reader Port Card Insert event.
    /// </summary>
    [XmlRoot("cardstatus")]
    public class PelmeRiaProtocolCardStatus
    {
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public bool IsCardNew;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public bool IsCardPresent;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ProtocolCardError ErrorCode;
        /// <summary>
        /// Serialized.
        /// </summary>
        [XmlIgnore]
        public ulong CardSerial
        {
            get
            {
                // CardNumHi supplies the upper 32 bits and CardNumLow the lower 32. For example,
                // Hi = 1 and Low = 2 give 0x0000000100000002, which is 4294967298.
                return ((ulong)CardNumHi << 32) | (CardNumLow);
            }
            set
            {
                // The cast keeps only the low 32 bits, and the shift below keeps the high 32.
                // Setting a value and reading it back therefore returns the same 64-bit serial.
                CardNumLow = (uint)value;
                CardNumHi = (uint)(value >> 32);
            }
        }
        /// <summary>
        /// Serialized. CardSerial LoPart
        /// </summary>
        [XmlIgnore]
        public uint CardNumLow;
        /// <summary>
        /// Serialized. CardSerial HiPart
        /// </summary>
        [XmlIgnore]
        public uint CardNumHi;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public uint Address;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public uint Length;
        /// <summary>
        /// Serialized from element. Key number
        /// </summary>
        [XmlIgnore]
        public ProtocolCardControllerKey KeyNr;
        /// <summary>
        /// Card Type
        /// </summary>
        [XmlAttribute("cardtype")]
        public ProtocolCardType CardType;
        /// <summary>
        /// Serialized from element. File
        /// </summary>
        [XmlIgnore]
        public ProtocolCardFile CardFile;
        /// <summary>
        /// Serialized from element. File type
        /// </summary>
        [XmlIgnore]
        public ProtocolCardFileType CardFileType;
        /// <summary>
        /// Serialized from element.
        /// </summary>
        [XmlIgnore]
        public ProtocolCardCommand Command;
    }
}
