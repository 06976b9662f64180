/*
 * Terminal event codes are kept as integer constants, next to stored EventType records that
 * describe each code. EventNumbers.Refresh reads every stored EventType and rebuilds two shared
 * static lists from them: TAEvents holds codes whose type has IsTaEvent set, and IgnoredInMonitor
 * holds codes whose type has ShowInMonitor cleared. Both lists stay empty until Refresh runs, and
 * they change only when Refresh is called again after types are edited. EventType is also written
 * to and read from XML under the "eventtype" element, where MacroName and FuncGroupName are looked
 * up from their ids at the moment they are read.
 */
using Fentevo.DomainMapper;
using PelmeRia;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// Static holder only: the two lists are public fields with no locking, so any code can read
    /// them or swap them out.
    /// </summary>
    public class EventNumbers
    {
        /// <summary>
        /// Fallback set; 30 and 31 appear here even though their constants are named Not_in_use.
        /// </summary>
        public static List<int> DefaultTAEvents = new List<int>() {
            0,
            1,
            2,
            3,
            13,
            16,
            30,
            31,
            32,
            33
        };

        /// <summary>
        /// Empty until Refresh fills it from stored event types.
        /// </summary>
        public static List<int> TAEvents = new List<int>();

        /// <summary>
        /// Codes sent by terminals; they are not contiguous, and gaps such as 50, 51 and 76 to 78
        /// have no name.
        /// </summary>
        public const int Undefined = 0;
        public const int Entry = 1;
        public const int Exit = 2;
        public const int Pass = 3;
        public const int Auto_on = 4;
        public const int Auto_off = 5;
        public const int Power_off = 6;
        public const int Power_on = 7;
        public const int CardRemoved = 8;
        public const int Wrong3proCard = 9;
        public const int Not_in_use_10 = 10;
        public const int Not_in_use_11 = 11;
        public const int Not_in_use_12 = 12;
        public const int Error = 13;
        public const int Path_Error = 14;
        public const int Not_in_use_15 = 15;
        public const int CardX = 16;
        public const int Break = 17;
        public const int EmptyFlashWrite = 18;
        public const int Tamper = 19;
        public const int Reset = 20;
        public const int Not_in_use_21 = 21;
        public const int DC_on = 22;
        public const int DC_off = 23;
        public const int BAT_off = 24;
        public const int Link = 25;
        public const int Unblock = 26;
        public const int Pushbutton = 27;
        public const int GlobalAPBEntry = 28;
        public const int GlobalAPBExit = 29;
        public const int Not_in_use_30 = 30;
        public const int Not_in_use_31 = 31;
        public const int CommBreak = 32;
        public const int Paper_Low = 33;
        public const int Printer_Error = 34;
        public const int Fire = 35;
        public const int Overload = 36;
        public const int Blocked = 37;
        public const int WrongCardIdent = 38;
        public const int TrapReaderError = 39;
        public const int CounterZeroNoPass = 40;
        public const int Expired = 41;
        public const int ValueVariableLow = 42;
        public const int Lost = 43;
        public const int ExitAfterAllowedTimeOnEntry = 44;
        public const int FirmwareWriteError = 45;
        public const int DxbEventDefinedInCard = 46;
        public const int BreakEnd = 47;
        public const int KMUnauthorizedPullOut = 48;
        public const int KMBreakeInEnd = 49;
        public const int KMKeyInserted = 52;
        public const int KMKeyOut = 53;
        public const int KMKeyInPLC = 54;
        public const int KMKeyOutPLC = 55;
        public const int KMStatusKeyIn = 56;
        public const int KMStatusKeyOut = 57;
        /// <summary>
        /// These aliases share the numbers of KMKeyInserted and KMKeyOut, so a switch cannot list
        /// both an alias and its original as separate case labels.
        /// </summary>
        public const int Key_Available = KMKeyInserted;
        public const int Key_Unavailable = KMKeyOut;
        public const int DoorSwitchOn = 58;
        public const int DoorSwitchOff = 59;
        public const int NoExitReg = 60;
        public const int V9Attack = 61;
        public const int CardInserted = 62;
        public const int ApbAutoClear = 63;
        public const int Card3ProKeyChanged = 64;
        public const int Card3ProKeyChangeFailed = 65;
        public const int TooManyWrongPINs = 66;
        public const int PrimaryPowerOff = 67;
        public const int PrimaryPowerOn = 68;
        public const int BatAbsence = 69;
        public const int OfflineCommandExecuted = 70;
        public const int OfflineCommandDequeued = 71;
        public const int OfflineCommandError = 72;
        public const int TrapInsideCheckError = 73;
        public const int CommunicationLostWithReader = 74;
        public const int ExecuteFunction = 75;
        public const int DoorNotOpened = 79;
        public const int Temperature = 80;
        public const int Voltage = 81;
        public const int Current = 82;
        public const int MemoryFull = 83;
        public const int FactoryDefaults = 84;
        public const int OverHeating = 85;
        public const int InfoCleaning = 86;
        public const int InfoDoNotDisturb = 87;
        public const int InfoCleaningEnd = 88;
        public const int InfoDoNotDisturbEnd = 89;
        public const int FaceMaskAlarm = 110;
        public const int FaceTemperatureAlarm = 111;
        public const int FaceTemperatureOk = 112;
        public const int ScaleTrapWeightOk = 113;
        public const int ScaleTrapWeightError = 114;
        public const int ScaleTrapError = 115;
        public const int TrapStateTimeout = 116;
        public const int CommunicationLostWithController = 117;
        public const int CommunicationWithControllerReestablished = 118;
        /// <summary>
        /// Values 100 to 109 sit after 110 to 118 in this list; order here means nothing, only the
        /// numbers matter.
        /// </summary>
        public const int Door_opened = 100;
        public const int Door_closed = 101;
        public const int Manual_open = 102;
        public const int Manual_lock = 103;
        public const int Manual_unlock = 104;
        public const int Manual_toggle = 105;
        public const int Manual_enable = 106;
        public const int Manual_disable = 107;
        public const int Manual_unblock = 108;
        public const int Manual_reset_counters = 109;
        /// <summary>
        /// Alias of Manual_reset_counters, so both names stand for 109.
        /// </summary>
        public const int Counters_Were_Reset = Manual_reset_counters;

        /// <summary>
        /// Holds the codes whose EventType has ShowInMonitor false. A type built with the
        /// name-and-code constructors starts with ShowInMonitor true, so it stays out of this list
        /// until that flag is cleared and Refresh runs again.
        /// </summary>
        public static List<int> IgnoredInMonitor = new List<int>();

        /// <summary>
        /// Replaces both lists with new instances instead of editing them, so code holding an old
        /// reference keeps the old contents.
        /// </summary>
        public static void Refresh()
        {
            // Each call reads every event type, and does so twice.
            EventNumbers.TAEvents = FentevoObjectCollection<EventType>.GetAll().Where(et => et.IsTaEvent).Select(et => et.Code).ToList();
            // Only Code is copied. If two stored types share a code, that code appears once in the
            // list for each matching type.
            EventNumbers.IgnoredInMonitor = FentevoObjectCollection<EventType>.GetAll().Where(et => !et.ShowInMonitor).Select(et => et.Code).ToList();
        }
    }

    /// <summary>
    /// The XML element name is lower case, and the attribute names below are lower-case aliases of
    /// the property names.
    /// </summary>
    [XmlRoot("eventtype")]
    [DBTable]
    public class EventType : FentevoObject
    {
        /// <summary>
        /// The XML serializer needs this constructor. Here every string stays null and every number
        /// stays 0, unlike the id constructor.
        /// </summary>
        public EventType() { }

        /// <summary>
        /// Leaves ShowNotification false.
        /// </summary>
        public EventType(string name, int code, bool showOnMap, string translationKeyword = "", string append = "") : this(name, code, showOnMap, false, translationKeyword, append) { }

        /// <summary>
        /// The cast stores the EventId member's numeric value in Code, not its name.
        /// </summary>
        public EventType(string name, EventId eventCode, bool showOnMap, bool showNotification, string translationKeyword = "", string append = "") : this(name, (int)eventCode, showOnMap, showNotification, translationKeyword, append) { }

        /// <summary>
        /// New types start selected and shown in the monitor; IsTaEvent stays false.
        /// </summary>
        public EventType(string name, int code, bool showOnMap, bool showNotification, string translationKeyword = "", string append = "")
        {
            // For example, new EventType("Entry", 1, true) gives Code 1, IsSelected true,
            // ShowNotification false, ShowInMonitor true, ShowOnMap true, and empty strings for
            // TranslationKeyword and Append.
            Code = code;
            Name = name;
            IsSelected = true;
            ShowNotification = showNotification;
            ShowInMonitor = true;
            ShowOnMap = showOnMap;
            TranslationKeyword = translationKeyword;
            Append = append;
        }

        /// <summary>
        /// Only Id is set; the two strings become empty rather than null to match their column
        /// defaults.
        /// </summary>
        public EventType(int id)
        {
            // Name stays null and Code stays 0, so the object carries an identity but no event
            // data.
            Id = id;
            Append = TranslationKeyword = "";
        }

        [XmlAttribute("name")]
        [Property]
        public string Name { get; set; }

        [XmlAttribute("eventId")]
        [Property]
        public int Code { get; set; }

        [XmlAttribute("isSelected")]
        [Property]
        public bool IsSelected { get; set; }

        [XmlAttribute("showOnMap")]
        [Property]
        public bool ShowOnMap { get; set; }

        [XmlAttribute("showNotification")]
        [Property]
        public bool ShowNotification { get; set; }

        /// <summary>
        /// A column default of 0 means no macro, which matches the MacroId &gt; 0 check in
        /// MacroName.
        /// </summary>
        [XmlAttribute("macro")]
        [Property(Default = "0")]
        public int MacroId { get; set; }

        /// <summary>
        /// Computed for XML output only; the empty setter lets deserialization skip it. Gives null
        /// when MacroId is 0 or less or the macro is not found.
        /// </summary>
        [XmlAttribute("macroname")]
        public string MacroName {
            get
            {
                string res = null;
                // Zero and negative ids skip the lookup completely, so no collection access
                // happens for types without a macro.
                if (MacroId > 0)
                {
                    // GetIfSet may return null, which is checked next. Each read of MacroName
                    // repeats this lookup, so writing many types to XML costs one lookup per type.
                    Macro m = FentevoObjectCollection<Macro>.GetIfSet(MacroId);
                    if(m != null) res = m.Name;
                }
                return res;
            }
            // Assigning a value has no effect, so a macroname read from XML never changes MacroId.
            set { }
        }

        [XmlAttribute("recordlevel")]
        [Property(Default = "0")]
        public int RecordLevel { get; set; }

        [XmlAttribute("sound")]
        [Property(Default = "0")]
        public int Sound { get; set; }

        [XmlAttribute("translationkeyword")]
        [Property(Default = "")]
        public string TranslationKeyword { get; set; }

        [XmlAttribute("append")]
        [Property(Default = "")]
        public string Append { get; set; }

        /// <summary>
        /// Same convention as MacroId: 0 means no function group.
        /// </summary>
        [XmlAttribute("funcgroup")]
        [Property( Default = "0")]
        public int FuncGroupId { get; set; }

        /// <summary>
        /// Same pattern as MacroName, for the function group.
        /// </summary>
        [XmlAttribute("funcgroupname")]
        public string FuncGroupName
        {
            get
            {
                string res = null;
                // As with MacroName, an id of 0 or less returns null without a lookup.
                if (FuncGroupId > 0)
                {
                    FuncGroup fg = FentevoObjectCollection<FuncGroup>.GetIfSet(FuncGroupId);
                    if (fg != null) res = fg.Name;
                }
                return res;
            }
            // Ignored on input, so the stored FuncGroupId alone decides the name.
            set { }
        }

        [XmlAttribute("emailrecipients")]
        [Property(Default = "")]
        public string EmailRecipients { get; set; }

        /// <summary>
        /// With no name given, the XML attribute is called IsTaEvent. Refresh copies codes with
        /// this flag into TAEvents.
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool IsTaEvent { get; set; }

        /// <summary>
        /// With no name given, the XML attribute is called ShowInMonitor. When it is false, Refresh
        /// puts the code into IgnoredInMonitor.
        /// </summary>
        [XmlAttribute]
        [Property]
        public bool ShowInMonitor { get; set; }
    }
}
