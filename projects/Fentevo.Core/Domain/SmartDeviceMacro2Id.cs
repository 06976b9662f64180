using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// The table attribute marks this link row for the mobile database as well.
    /// </summary>
    [DBTable(UsedInMobile = true)]
    public class SmartDeviceMacro2Id : FentevoObject, ICloneable //not used in XML
    {
        [Property]
        public int SmartDeviceControlId { get; set; }//referencia na smart device

        public enum SmartDeviceMacroType
        {
            On = 0,
            Off = 1,
            Toggle = 2,
            Up = 3,
            Down = 4,
            Stop = 5,
            DimmerDefault = 6,
            DimmerCustom = 7, //makro ma pouzivat hodnotu dimra zobranu z device
            Custom = 8, //makro ma pouzivat ciselnu hodnotu z poznamky macra MacroNoteList
            SmartDevice = 9,
        }

        [Property]
        public SmartDeviceMacroType MacroType { get; set; }

        /// <summary>
        /// Only this id is persisted; the Macro navigation property below has no Property attribute
        /// and is not kept in step with it here.
        /// </summary>
        [Property]
        public int Macro2Id { get; set; } //odkaz na macro2 (pozor)

        public Macro2 Macro { get; set; } //odkaz na macro2 - navigation property

        /// <summary>
        /// These two temporary ids have no Property attribute, so they are neither stored nor
        /// expected to survive a reload.
        /// </summary>
        public int TempOutputMacroId { get; set; }
        public int TempOutputMacroId2 { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow: the copy shares the same Macro instance, while the int and
        /// enum fields are copied by value.
        /// </summary>
        public object Clone()
        {
            SmartDeviceMacro2Id cloned = (SmartDeviceMacro2Id)this.MemberwiseClone();

            return cloned;
        }
    }
    
}
