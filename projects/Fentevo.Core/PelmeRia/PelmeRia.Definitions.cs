/*
 * Holds shared device and event types for the controllers. Extension methods turn software and
 * hardware fuse flag sets into short letter strings. FentevoEvent captures an event with a
 * second-precision local time, its UTC fetch time, and the local zone's standard offset and
 * daylight delta in minutes. DeviceDescriptor lists a controller model's capabilities as XML
 * attributes and, when a CommercialNameDescriptor is attached, takes its output count from it;
 * HardwareKitDevice ties an id, name and reader number to such a descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml.Serialization;

namespace PelmeRia
{
    public static class PelmeRiaDefinitionsExtensions
    {
        /// <summary>
        /// Gives one letter per set flag, in the fixed order of the iterator below rather than bit
        /// order; for example Spider and NFC give "sn", and no flags give an empty string.
        /// </summary>
        public static string ToShortString(this SoftwareFuses softwareFuses)
        {
            return string.Join(string.Empty, softwareFuses.ToIEnumerable());
        }

        private static IEnumerable<char> ToIEnumerable(this SoftwareFuses softwareFuses)
        {
            if (softwareFuses.HasFlag(SoftwareFuses.Spider)) yield return 's';
            if (softwareFuses.HasFlag(SoftwareFuses.Wibra)) yield return 'w';
            if (softwareFuses.HasFlag(SoftwareFuses.NFC)) yield return 'n';
            if (softwareFuses.HasFlag(SoftwareFuses.PRO3)) yield return 'p';
            if (softwareFuses.HasFlag(SoftwareFuses.Audio)) yield return 'a';
            if (softwareFuses.HasFlag(SoftwareFuses.HID)) yield return 'h';
            if (softwareFuses.HasFlag(SoftwareFuses.PLC7NE)) yield return 'l';
        }

        /// <summary>
        /// Uses the same scheme as the software fuses; letters are unique only within one flag set,
        /// so 'n' means Network here but NFC there.
        /// </summary>
        public static string ToShortString(this HardwareFuses hardwareFuses)
        {
            return string.Join(string.Empty, hardwareFuses.ToIEnumerable());
        }

        private static IEnumerable<char> ToIEnumerable(this HardwareFuses hardwareFuses)
        {
            if (hardwareFuses.HasFlag(HardwareFuses.Network)) yield return 'n';
            if (hardwareFuses.HasFlag(HardwareFuses.Temperature)) yield return 't';
            if (hardwareFuses.HasFlag(HardwareFuses.Acceleration)) yield return 'a';
            if (hardwareFuses.HasFlag(HardwareFuses.Humidity)) yield return 'h';
            if (hardwareFuses.HasFlag(HardwareFuses.PIR)) yield return 'r';
            if (hardwareFuses.HasFlag(HardwareFuses.Gas)) yield return 'g';
            if (hardwareFuses.HasFlag(HardwareFuses.GPS)) yield return 'p';
            if (hardwareFuses.HasFlag(HardwareFuses.WiFi)) yield return 'w';
            if (hardwareFuses.HasFlag(HardwareFuses.Bluetooth)) yield return 'b';
            if (hardwareFuses.HasFlag(HardwareFuses.SSD1325)) yield return 'o';
            if (hardwareFuses.HasFlag(HardwareFuses.Suprema)) yield return 's';
            if (hardwareFuses.HasFlag(HardwareFuses.SSD1309)) yield return 'u';
            if (hardwareFuses.HasFlag(HardwareFuses.FT5436)) yield return 'f';
        }
    }

    /// <summary>
    /// All fields are public and mutable; the constructors fill the time fields and leave the rest
    /// at their defaults.
    /// </summary>
    public class FentevoEvent
    {
        public int ControllerId = 0;
        public int Address = 0;
        public DateTime Time;
        public DateTime FetchedTimestampUtc;
        public int UTCOffset = 0; // przesuniecie strefy czasowej zdarzenia w minutach wzgledem UTC. UTC+1 = 60, UTC-3 = -180
        /// <summary>
        /// Extra minutes added by daylight saving at the event time, kept apart from UTCOffset,
        /// which excludes them.
        /// </summary>
        public int DSTDelta = 0;
        public int Reader = 0;
        public int EventId = 0;
        public int Key = 0;
        public UInt32 UserTokenL = 0;
        public UInt32 UserTokenH = 0;
        public string UserToken = null;
        public string Description = null;
        public int AdminId = 0;
        public int HwEventType = 0;
        public int CardIdType = 0;
        public int UserReferenceId = 0;
        public bool IsSaved;
        /// <summary>
        /// Uses the current local clock.
        /// </summary>
        public FentevoEvent() : this(DateTime.Now)
        {
        }

        /// <summary>
        /// Both timestamps are rebuilt from their parts, which drops fractions of a second and
        /// gives DateTimeKind.Unspecified. For example, 12:30:45.678 local in a UTC+1 zone with 60
        /// minutes of summer time gives Time 12:30:45, FetchedTimestampUtc 10:30:45, UTCOffset 60
        /// and DSTDelta 60.
        /// </summary>
        public FentevoEvent(DateTime now)
        {
            var timeUtcNow = now.ToUniversalTime();
            Time = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            FetchedTimestampUtc = new DateTime(
                timeUtcNow.Year, timeUtcNow.Month, timeUtcNow.Day, timeUtcNow.Hour, timeUtcNow.Minute, timeUtcNow.Second);
            this.UTCOffset = GetUTCOffset(TimeZoneInfo.Local, now);
            this.DSTDelta = GetDSTDelta(TimeZoneInfo.Local, now);
        }

        /// <summary>
        /// Returns the zone's standard offset, which leaves out daylight saving; GetDSTDelta
        /// supplies that part.
        /// </summary>
        public static int GetUTCOffset(TimeZoneInfo timeZone, DateTime dateTime)
        {
            return (int)timeZone.BaseUtcOffset.TotalMinutes;
        }
        
        /// <summary>
        /// Returns 0 outside daylight time, and also when no adjustment rule covers the date.
        /// </summary>
        public static int GetDSTDelta(TimeZoneInfo timeZone, DateTime dateTime)
        {
            if (!timeZone.IsDaylightSavingTime(dateTime))
            {
                return 0;
            }
            TimeZoneInfo.AdjustmentRule[] rules = timeZone.GetAdjustmentRules();
            // Returns the delta of the rule whose date range covers dateTime.
            for (int i = 0; i < rules.Length; i++)
            {
                TimeZoneInfo.AdjustmentRule r = rules[i];
                // Only the date part is compared, so a rule that ends on a given day covers the
                // whole of that day.
                if (dateTime.Date >= r.DateStart && dateTime.Date <= r.DateEnd)
                    return (int)r.DaylightDelta.TotalMinutes;
            }
            return 0;
        }

        public override string ToString()
        {
            // The "s" format is the sortable ISO 8601 pattern without fractions; a null UserToken
            // adds nothing after its label.
            string toReturn = string.Join(", ", new[] { "Time = " + this.Time.ToString("s"),
                      "UserToken = " + this.UserToken,
                      "ControllerId = " + this.ControllerId.ToString(),
                      "Reader = " + this.Reader.ToString(),
                      "Key = " + this.Key.ToString(),
                      "EventId = " + this.EventId.ToString(),
                      "UserReferenceId = " + this.UserReferenceId.ToString()
                    });
            return toReturn;
        }
    }

    public class SetupMacros
    {
        /// <summary>
        /// The four macro key names; SetupMacros itself has no instance state.
        /// </summary>
        public static string[] SetupMacroKeys = new[] { "StartMacro", "IOResetMacro", "LEqMacro", "GtMacro" };
        public SetupMacros()
        {

        }
    }

    /// <summary>
    /// Element and attribute names here form the XML format, so renaming one stops existing
    /// documents from filling that property.
    /// </summary>
    [XmlRoot("devicedescriptor")]
    public class DeviceDescriptor
    {
        int _maxOutputs = 0;
        [XmlAttribute("controllertype")]
        public ControllerType controllerType { get; set; }
        [XmlAttribute("controllerkind")]
        public ControllerKind controllerKind { get; set; }
        [XmlAttribute("controllersounds")]
        public ControllerSounds controllerSounds { get; set; }
        [XmlAttribute("screenresoluton")]
        public ScreenResoluton screenResoluton { get; set; }
        [XmlAttribute("readertype")]
        public ReaderType readerType { get; set; }
        [XmlAttribute("maxreaders")]
        public int maxReaders { get; set; }
        [XmlAttribute("maxinputs")]
        public int maxInputs { get; set; }
        /// <summary>
        /// When commercialName is attached, its Outputs wins and the stored value is ignored; for
        /// example, a set value of 8 with a descriptor of 4 outputs reads back as 4.
        /// </summary>
        [XmlAttribute("maxoutputs")]
        public int maxOutputs { get {
                if (commercialName!=null)
                {
                    return commercialName.Outputs;
                }
                return _maxOutputs;
                } set { _maxOutputs = value; } }
        [XmlAttribute("v7legacy")]
        public bool v7Legacy { get; set; }
        [XmlAttribute("v9network")]
        public bool v9Network { get; set; }
        [XmlAttribute("controllermodel")]
        public string controllerModel { get; set; }
        [XmlAttribute("controllerfirmwareversion")]
        public string controllerFirmwareVersion { get; set; }

        [XmlElement]
        public CommercialNameDescriptor commercialName { get; set; }

        /// <summary>
        /// True for any listed sound kind or any listed graphical screen; a FixedLCD screen without
        /// sound does not count, though IsScreenController treats it as a screen.
        /// </summary>
        [XmlIgnore]
        public bool IsAVController
        {
            get
            {
                switch (controllerSounds)
                {
                    case ControllerSounds.BasicAudio:
                    case ControllerSounds.Items8:
                    case ControllerSounds.Buzzer:
                    case ControllerSounds.BuzzerMultiMelody:
                    case ControllerSounds.Simple:
                        return true;
                }
                switch (screenResoluton)
                {
                    case ScreenResoluton.MonochromeOLED96x16:
                    case ScreenResoluton.MonochromeGLCD_128x64:
                    case ScreenResoluton.MonochromeOLED_128x64_SEG:
                    case ScreenResoluton.ColorOLED_128x128:
                    case ScreenResoluton.FullColorTouchLCD:
                    case ScreenResoluton.FullColorTouchLCD_7inch:
                        return true;
                }
                return false;
            }
        }

        [XmlIgnore]
        public bool IsScreenController
        {
            get
            {
                switch (screenResoluton)
                {
                    case ScreenResoluton.FixedLCD:
                    case ScreenResoluton.MonochromeOLED96x16:
                    case ScreenResoluton.MonochromeGLCD_128x64:
                    case ScreenResoluton.MonochromeOLED_128x64_SEG:
                    case ScreenResoluton.ColorOLED_128x128:
                    case ScreenResoluton.FullColorTouchLCD:
                    case ScreenResoluton.FullColorTouchLCD_7inch:
                        return true;
                }
                return false;
            }
        }

        public DeviceDescriptor()
        {
        }

        public DeviceDescriptor(ControllerType controllerType, ControllerKind controllerKind, ControllerSounds controllerSounds, ScreenResoluton screenResoluton, ReaderType readerType, int maxReaders, int maxInputs, int maxOutputs, bool v7Legacy, bool v9Network, string controllerModel, string controllerFirmwareVersion)
        {
            this.controllerType = controllerType;
            this.controllerKind = controllerKind;
            this.controllerSounds = controllerSounds;
            this.screenResoluton = screenResoluton;
            this.readerType = readerType;
            this.maxReaders = maxReaders;
            this.maxInputs = maxInputs;
            this.maxOutputs = maxOutputs;
            this.v7Legacy = v7Legacy;
            this.v9Network = v9Network;
            this.controllerModel = controllerModel;
            this.controllerFirmwareVersion = controllerFirmwareVersion;
        }

        /// <summary>
        /// Adds v10Kind to the other constructor and passes fpName and fpName2 into controllerModel
        /// and controllerFirmwareVersion; the other properties are set before v10Kind.
        /// </summary>
        public DeviceDescriptor(ControllerType controllerType, ControllerKind controllerKind, ControllerSounds controllerSounds, ScreenResoluton screenResoluton, ReaderType readerType, int maxReaders, int maxInputs, int maxOutputs, bool v7Legacy = false, bool v9Network = false, bool v10Kind = false, string fpName = null, string fpName2 = null)
            : this(controllerType, controllerKind, controllerSounds, screenResoluton, readerType, maxReaders, maxInputs, maxOutputs, v7Legacy, v9Network, fpName, fpName2)
        {
            this.v10Kind = v10Kind;
        }

        [XmlAttribute("v10kind")]
        public bool v10Kind { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow, so the copy shares the same commercialName instance and
        /// changes to it show in both.
        /// </summary>
        public DeviceDescriptor Clone()
        {
            return (DeviceDescriptor)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// ComNameDesc is not serialized, so after reading from XML it is null until set in code.
    /// </summary>
    [XmlRoot]
    public class HardwareKitDevice
    {
        public HardwareKitDevice()
        {
        }

        [XmlAttribute]
        public int Id { get; set; }
        [XmlAttribute]
        public string Name { get; set; }

        [XmlIgnore]
        public CommercialNameDescriptor ComNameDesc { get; set; }

        [XmlIgnore]
        Dictionary<string, string> OverrideParameters { get; set; }

        [XmlAttribute]
        public int ReaderNo { get; set; }
    }
}
