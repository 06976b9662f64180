/*
 * Plain records of macro settings. PelmeRiaMacro spreads one macro over flat int properties:
 * sixteen outputs numbered 0–15, sixteen input condition/macro pairs numbered 0–15, four Time
 * duration/macro pairs numbered 0–3 and sixteen reader slots numbered 1–16, plus an id, a one-byte
 * name, an event and a type. PelmeRiaEventMacro links an event id to a macro id with a record
 * level.
 */
using System;

namespace PelmeRia.Definitions
{
    /// <summary>
    /// The values are separate properties rather than arrays, so code that handles input n must
    /// pick the property by name, for example Input7Condition when n = 7.
    /// </summary>
    public class PelmeRiaMacro
    {
        public int ReferenceId { get; set; }

        /// <summary>
        /// This is a Byte, so it holds only values 0–255.
        /// </summary>
        public Byte MacroHwName { get; set; }

        public int EventId { get; set; }

        public int EventReader { get; set; }
 
        /// <summary>
        /// Output numbering starts at 0, while the Reader properties further down start at 1.
        /// </summary>
        public int Output0 { get; set; }

        public int Output1 { get; set; }

        public int Output2 { get; set; }

        public int Output3 { get; set; }

        public int Output4 { get; set; }

        public int Output5 { get; set; }

        public int Output6 { get; set; }

        public int Output7 { get; set; }

        public int Output8 { get; set; }

        public int Output9 { get; set; }

        public int Output10 { get; set; }

        public int Output11 { get; set; }

        public int Output12 { get; set; }

        public int Output13 { get; set; }

        public int Output14 { get; set; }

        public int Output15 { get; set; }

        /// <summary>
        /// Condition and Macro properties pair up by their number, so Input3Condition goes with
        /// Input3Macro.
        /// </summary>
        public int Input0Condition { get; set; }

        public int Input0Macro { get; set; }

        public int Input1Condition { get; set; }

        public int Input1Macro { get; set; }

        public int Input2Condition { get; set; }

        public int Input2Macro { get; set; }

        public int Input3Condition { get; set; }

        public int Input3Macro { get; set; }

        public int Input4Condition { get; set; }

        public int Input4Macro { get; set; }

        public int Input5Condition { get; set; }

        public int Input5Macro { get; set; }

        public int Input6Condition { get; set; }

        public int Input6Macro { get; set; }

        public int Input7Condition { get; set; }

        public int Input7Macro { get; set; }

        public int Input8Condition { get; set; }

        public int Input8Macro { get; set; }

        public int Input9Condition { get; set; }

        public int Input9Macro { get; set; }

        public int Input10Condition { get; set; }

        public int Input10Macro { get; set; }

        public int Input11Condition { get; set; }

        public int Input11Macro { get; set; }

        public int Input12Condition { get; set; }

        public int Input12Macro { get; set; }

        public int Input13Condition { get; set; }

        public int Input13Macro { get; set; }

        public int Input14Condition { get; set; }

        public int Input14Macro { get; set; }

        public int Input15Condition { get; set; }

        public int Input15Macro { get; set; }

        /// <summary>
        /// Each TimeN number pairs one duration with one macro value.
        /// </summary>
        public int Time0Duration { get; set; }

        public int Time0Macro { get; set; }

        public int Time1Duration { get; set; }

        public int Time1Macro { get; set; }

        public int Time2Duration { get; set; }

        public int Time2Macro { get; set; }

        public int Time3Duration { get; set; }

        public int Time3Macro { get; set; }

        public int Reader1 { get; set; }

        public int Reader2 { get; set; }

        public int Reader3 { get; set; }

        public int Reader4 { get; set; }

        public int Reader5 { get; set; }

        public int Reader6 { get; set; }

        public int Reader7 { get; set; }

        public int Reader8 { get; set; }

        public int Reader9 { get; set; }

        public int Reader10 { get; set; }

        public int Reader11 { get; set; }

        public int Reader12 { get; set; }

        public int Reader13 { get; set; }

        public int Reader14 { get; set; }

        public int Reader15 { get; set; }

        public int Reader16 { get; set; }

        public MacroType Type { get; set; }

        /// <summary>
        /// Sets a known starting state. Every int ends up zero whether or not it is assigned here,
        /// and Type ends up Normal.
        /// </summary>
        public PelmeRiaMacro()
        {
            this.ReferenceId = 0;
            this.MacroHwName = 0;
            this.EventId = 0;
            this.EventReader = 0;
            // Only Output0–3 are assigned here. Output4–15 are zero by the int default, so the
            // result is the same.
            this.Output0 = 0;
            this.Output1 = 0;
            this.Output2 = 0;
            this.Output3 = 0;
            this.Input0Condition = 0;
            this.Input0Macro = 0;
            this.Input1Condition = 0;
            this.Input1Macro = 0;
            this.Input2Condition = 0;
            this.Input2Macro = 0;
            this.Input3Condition = 0;
            this.Input3Macro = 0;
            this.Input4Condition = 0;
            this.Input4Macro = 0;
            this.Input5Condition = 0;
            this.Input5Macro = 0;
            this.Input6Condition = 0;
            this.Input6Macro = 0;
            this.Input7Condition = 0;
            this.Input7Macro = 0;
            this.Input8Condition = 0;
            this.Input8Macro = 0;
            this.Input9Condition = 0;
            this.Input9Macro = 0;
            this.Input10Condition = 0;
            this.Input10Macro = 0;
            this.Input11Condition = 0;
            this.Input11Macro = 0;
            this.Input12Condition = 0;
            this.Input12Macro = 0;
            this.Input13Condition = 0;
            this.Input13Macro = 0;
            this.Input14Condition = 0;
            this.Input14Macro = 0;
            this.Input15Condition = 0;
            this.Input15Macro = 0;
            this.Time0Duration = 0;
            this.Time0Macro = 0;
            this.Time1Duration = 0;
            this.Time1Macro = 0;
            this.Time2Duration = 0;
            this.Time2Macro = 0;
            this.Time3Duration = 0;
            this.Time3Macro = 0;
            // Likewise, Reader5–16 are not assigned and stay at the default of 0.
            this.Reader1 = 0;
            this.Reader2 = 0;
            this.Reader3 = 0;
            this.Reader4 = 0;
            // This is the only non-zero starting value; without it, Type would take the enum's
            // default value.
            this.Type = MacroType.Normal;
        }
        
    }

    /// <summary>
    /// A record tying one event id to one macro id with an integer record level; all three start at
    /// 0.
    /// </summary>
    public class PelmeRiaEventMacro
    {
        public int EventId { get; set; }

        public int MacroId { get; set; }

        public int RecordLevel { get; set; }
    }
}
