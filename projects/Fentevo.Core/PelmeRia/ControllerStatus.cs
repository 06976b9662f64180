using System.Collections.Generic;
using System.Xml.Serialization;

namespace PelmeRia
{
    /// <summary>
    /// Used to serialize XML. Controller with its readers.
    /// </summary>
    [XmlRoot]
    public class ControllerStatus
    {
        /// <summary>
        /// Constructor. Creates an empty reader list
        /// </summary>
        public ControllerStatus()
        {
            // The list starts empty rather than null, so readers can be added right after
            // construction. A controller without readers still exposes a usable list.
            ReaderStatus = new List<ReaderStatus>();
        }

        /// <summary>
        /// Controller identifier
        /// </summary>
        [XmlAttribute]
        public int ControllerId { get; set; }

        /// <summary>
        /// Controller name
        /// </summary>
        [XmlAttribute]
        public string ControllerName { get; set; }

        /// <summary>
        /// Controller place
        /// </summary>
        [XmlAttribute]
        public string ControllerPlace { get; set; }

        /// <summary>
        /// Readers of the controller
        /// </summary>
        [XmlElement]
        public List<ReaderStatus> ReaderStatus { get; set; }
    }
}
