using System.Xml.Serialization;

namespace Fentevo.Models
{
    [XmlRoot]
    public class DoorStateModel
    {
        /// <summary>
        /// DoorOpen and DoorBreakIn are separate flags, so a door can be reported as both open and
        /// broken into.
        /// </summary>
        [XmlAttribute]
        public int DoorNumber { get; set; }

        /// <summary>
        /// True = odprto, false = zaprto
        /// </summary>
        [XmlAttribute]
        public bool DoorOpen { get; set; }

        /// <summary>
        /// True = težava - poskus nasilnega vloma
        /// </summary>
        [XmlAttribute]
        public bool DoorBreakIn { get; set; }
    }
}
