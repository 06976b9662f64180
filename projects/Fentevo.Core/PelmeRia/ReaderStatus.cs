using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelmeRia
{
    /// <summary>
    /// Used to serialize XML. Reader with its doors.
    /// </summary>
    [XmlRoot]
    public class ReaderStatus
    {
        /// <summary>
        /// Constructor. Creates an empty door list
        /// </summary>
        public ReaderStatus()
        {
            // The list starts empty rather than null, so doors can be added right after
            // construction. A reader without doors still exposes a usable list to callers.
            DoorState = new List<DoorState>();
        }

        /// <summary>
        /// Controller identifier
        /// </summary>
        [XmlAttribute]
        public int ControllerId { get; set; }

        /// <summary>
        /// Reader identifier
        /// </summary>
        [XmlAttribute]
        public int ReaderId { get; set; }

        /// <summary>
        /// Reader number
        /// </summary>
        [XmlAttribute]
        public int ReaderNumber { get; set; }

        /// <summary>
        /// Place name
        /// </summary>
        [XmlAttribute]
        public string PlaceName { get; set; }

        /// <summary>
        /// Doors of the reader
        /// </summary>
        [XmlElement]
        public List<DoorState> DoorState { get; set; }
    }
}
