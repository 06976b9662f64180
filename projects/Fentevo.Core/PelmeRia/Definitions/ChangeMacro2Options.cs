using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;

namespace PelmeRia.Definitions
{
    /// <summary>
    /// for communication between block configuration-window and backend
    /// </summary>
    public class ChangeMacro2Options
    {
        /// <summary>
        /// Macro2 ID of data coupch
        /// </summary>
        public int Macro2Id;

        /// <summary>
        /// Slider position sent from the window; no range is enforced here, so the backend must
        /// clamp it.
        /// </summary>
        public int SliderValue;

        /// <summary>
        /// which property should be changed over mask
        /// </summary>
        public ChangeMacro2Fields fieldToChange;

        /// <summary>
        /// Delay in ms
        /// </summary>
        public int SwitchDelay;

        /// <summary>
        /// Delay in ms
        /// </summary>
        public int ExecuteDelay;
        /// <summary>
        /// Delay in ms
        /// </summary>
        public int SwitchDelaySecond;

        /// <summary>
        /// Delay in ms
        /// </summary>
        public int ExecuteDelaySecond;

        /// <summary>
        /// Nullable so a request can leave the control type unset; null means no value was given.
        /// </summary>
        public SmartHouseControlTypes? smartHouseControlType;

        /// <summary>
        /// Lower limit of the dimmer range; the value range is checked nowhere in this class, so
        /// callers must keep minimal at or below maximal.
        /// </summary>
        public int MinimalDimmerValue;

        /// <summary>
        /// Upper limit of the dimmer range, paired with the minimal value above.
        /// </summary>
        public int MaximalDimmerValue;

        /// <summary>
        /// Selects a palette by id; zero is the default when the window sends none.
        /// </summary>
        public int PaletteId;

        /// <summary>
        /// Group id; zero is the default when unset.
        /// </summary>
        public int GroupId;

        /// <summary>
        /// value [0-255]
        /// </summary>
        public int DimmerValue;
        /// <summary>
        /// Segment Value 0..15
        /// </summary>
        public int SegmentValue1;

        /// <summary>
        /// Segment Value 0..15
        /// </summary>
        public int SegmentValue2;

        /// <summary>
        /// Segment Value 0..15
        /// </summary>
        public int SegmentValue3;

        /// <summary>
        /// Controller Id for selecting devices
        /// </summary>
        public int ControllerId;

        /// <summary>
        /// without "#" symbol at the beginning
        /// </summary>
        public string HexColor = string.Empty;

        /// <summary>
        /// list of timetable3 group id that should be applied
        /// </summary>
        public List<ushort> HwTimetableGroupList =new();  
    }
}
