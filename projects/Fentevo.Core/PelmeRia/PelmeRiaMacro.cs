/*
 * Plain settings record for one macro, with no behaviour of its own. It holds identifying fields
 * and an event with its reader, then sixteen output values, sixteen input condition/macro pairs,
 * four timer duration/macro pairs, sixteen reader values and a MacroType. Callers fill in the
 * properties; the constructor only supplies starting values.
 */
using PelmeRia.Manager;

namespace PelmeRia
{
    public class PelmeRiaMacro
    {
        public int ReferenceId { get; set; }
        /// <summary>
        /// MacroHwName is a single byte while the other ids are ints, so any value assigned to it
        /// must fit 0 to 255.
        /// </summary>
        public byte MacroHwName { get; set; }
        public int EventId { get; set; }
        public int EventReader { get; set; }
        /// <summary>
        /// Outputs are numbered 0 to 15.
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
        /// Each input number n from 0 to 15 has a Condition and a Macro property side by side, so
        /// code that walks them by index must pair InputNCondition with InputNMacro.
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
        /// Four timers, numbered 0 to 3, each pair a Duration with a Macro in the same way as the
        /// inputs.
        /// </summary>
        public int Time0Duration { get; set; }
        public int Time0Macro { get; set; }
        public int Time1Duration { get; set; }
        public int Time1Macro { get; set; }
        public int Time2Duration { get; set; }
        public int Time2Macro { get; set; }
        public int Time3Duration { get; set; }
        public int Time3Macro { get; set; }
        /// <summary>
        /// Readers are numbered 1 to 16, unlike the outputs and inputs, which start at 0, so index
        /// loops over them need an offset of one.
        /// </summary>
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
        /// Sets some of the properties to 0 explicitly; the remaining int properties already start
        /// at 0 by C# default. A new instance therefore has every numeric property at 0 and Type
        /// set to MacroType.Macro.
        /// </summary>
        public PelmeRiaMacro()
        {
            ReferenceId = 0;
            MacroHwName = 0;
            EventId = 0;
            EventReader = 0;
            Output0 = 0;
            Output1 = 0;
            Output2 = 0;
            Output3 = 0;
            Input0Condition = 0;
            Input0Macro = 0;
            Input1Condition = 0;
            Input1Macro = 0;
            Input2Condition = 0;
            Input2Macro = 0;
            Input3Condition = 0;
            Input3Macro = 0;
            Input4Condition = 0;
            Input4Macro = 0;
            Input5Condition = 0;
            Input5Macro = 0;
            Input6Condition = 0;
            Input6Macro = 0;
            Input7Condition = 0;
            Input7Macro = 0;
            Input8Condition = 0;
            Input8Macro = 0;
            Input9Condition = 0;
            Input9Macro = 0;
            Input10Condition = 0;
            Input10Macro = 0;
            Input11Condition = 0;
            Input11Macro = 0;
            Input12Condition = 0;
            Input12Macro = 0;
            Input13Condition = 0;
            Input13Macro = 0;
            Input14Condition = 0;
            Input14Macro = 0;
            Input15Condition = 0;
            Input15Macro = 0;
            Time0Duration = 0;
            Time0Macro = 0;
            Time1Duration = 0;
            Time1Macro = 0;
            Time2Duration = 0;
            Time2Macro = 0;
            Time3Duration = 0;
            Time3Macro = 0;
            Reader1 = 0;
            Reader2 = 0;
            Reader3 = 0;
            Reader4 = 0;
            // Type is the only starting value that is not a numeric zero; without this line it
            // would hold the enum's zero value.
            Type = MacroType.Macro;
        }
    }
}
