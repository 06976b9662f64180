/*
 * A flat record of byte and ushort fields for one macro: two parallel groups suffixed A and B,
 * values v0–v5, a state byte, a flags byte with four bool flag properties, and further single
 * fields. It has no logic.
 */
namespace PelmeRia.Definitions
{
    public class PelmeRiaMacro2
    {
        public ushort macro { get; set; }
        public byte addrA { get; set; }
        public byte typeA { get; set; }
        public ushort ixA { get; set; }
        public byte funA { get; set; }
        public byte p0A { get; set; }
        public byte addrB { get; set; }
        public byte typeB { get; set; }
        public ushort ixB { get; set; }
        public byte funB { get; set; }
        public byte p0B { get; set; }
        public ushort v0 { get; set; }
        public ushort v1 { get; set; }
        public ushort v2 { get; set; }
        public ushort v3 { get; set; }
        public ushort v4 { get; set; }
        public ushort v5 { get; set; }
        public byte state { get; set; }
        /// <summary>
        /// The raw flags byte and the four flags_ bools are separate properties, and nothing here
        /// derives one from the other, so each must be set on its own.
        /// </summary>
        public byte flags { get; set; }
        public bool flags_ncinputs { get; set; }
        public bool flags_maskedinputs { get; set; }
        public bool flags_ctr_executed { get; set; }
        public bool flags_disabled { get; set; }
        public ushort rut { get; set; }
        public byte evnt { get; set; }
        public byte shc { get; set; }
        public byte f2 { get; set; }
    }
}
