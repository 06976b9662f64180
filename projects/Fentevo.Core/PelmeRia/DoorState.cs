using System.Xml.Serialization;

namespace PelmeRia
{
    /// <summary>
    /// Used to serialize XML. Door state.
    /// </summary>
    [XmlRoot]
    public class DoorState
    {
        /// <summary>
        /// Door number
        /// </summary>
        [XmlAttribute]
        public int DoorNumber { get; set; }

        /// <summary>
        /// Door is open
        /// </summary>
        [XmlAttribute]
        public bool DoorOpen { get; set; }

        /// <summary>
        /// Door break-in
        /// </summary>
        [XmlAttribute]
        public bool DoorBreakIn { get; set; }
    }
}
