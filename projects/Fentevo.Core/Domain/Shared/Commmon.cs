/*
 * Two mapped entity types for mobile use. One is a named, positioned routine holding a list of
 * controls. The other ties one gate of a device control to a place. Both offer a shallow Clone.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fentevo.Domain.Shared
{
    [DBTable(UsedInMobile = true)]
    public class SmartRoutine : FentevoObject
    {
        [Property]
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [Property]
        [XmlAttribute(AttributeName = "position")]
        public int Position { get; set; }

        [XmlElement()]
        public List<SmartRoutineControl> Commands { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow, so the clone and the original share the same Commands list,
        /// and adding to one list shows in the other.
        /// </summary>
        public object Clone()
        {
            return (this.MemberwiseClone() as SmartRoutine);
        }
    }

    [DBTable(UsedInMobile = true)]
    public class SmartControlIoPlace : FentevoObject
    {
        /// <summary>
        /// Members start at 1, so 0 is not a named gate type; ConnectionType starts as Input.
        /// </summary>
        public enum GateTypes
        {
            Input = 1,

            Output,

            LockedUnlockedStatus,

            ClosedOpenedStatus,

            DoorOpenCommandAction,
        }

        [Property(ForeignKey = typeof(SmartDeviceControl))]
        public int SmartDeviceControlId { get; set; }

        [Property()]
        public GateTypes ConnectionType { get; set; } = GateTypes.Input;

        [Property()]
        public int GateNumber { get; set; }

        [Property(ForeignKey = typeof(Domain.Place))]
        public int PlaceId { get; set; }

        public object Clone()
        {
            return (this.MemberwiseClone() as SmartControlIoPlace);
        }
    }
}
