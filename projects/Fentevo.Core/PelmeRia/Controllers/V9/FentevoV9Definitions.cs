/*
 * Describes by name where each value sits inside the binary records of a V9 controller, so other
 * code can read or write a field without hard-coding offsets. Each public Def field is a
 * FentevoByteTable that the constructor fills with FentevoByteTableItem entries: a byte offset,
 * and optionally a type string, a length and an eight-digit binary mask. Some tables are built
 * from others, and the constructor's order matters for them. DefApplication is built from
 * DefStatus and relocated DefSensorStatus fields, and DefAutoFunctions from DefStructures. Nested
 * enums and static numbers supply letter and function codes, table number ranges and region
 * offsets that the layouts rely on.
 */
using PelmeRia.Controllers.V9;
using Fentevo.Models;
using System.Collections.Generic;

namespace PelmeRia.Controllers.V9
{
    /// <summary>
    /// Has no behaviour beyond construction. All layouts are built once in the constructor, so
    /// every instance carries its own populated set of tables and callers only read the Def fields
    /// afterwards. Offsets in each table count from that table's own byte 0, except where the
    /// constructor adds a base offset explicitly.
    /// </summary>
    public class FentevoV9Definitions
    {
        /// <summary>
        /// One table per record kind, each filled in the constructor section headed with the same
        /// name. All are created with true except the seven card-data layouts further down, which
        /// pass false.
        /// </summary>
        public FentevoByteTable DefUsers = new FentevoByteTable(true);
        public FentevoByteTable DefTimeIntervals = new FentevoByteTable(true);
        public FentevoByteTable DefStructures = new FentevoByteTable(true);
        /// <summary>
        /// Has no items of its own. The constructor hands it the whole DefStructures dictionary, so
        /// its layout is exactly the structure layout.
        /// </summary>
        public FentevoByteTable DefAutoFunctions = new FentevoByteTable(true);
        public FentevoByteTable DefTimeRecords = new FentevoByteTable(true);
        public FentevoByteTable DefHolidays = new FentevoByteTable(true);
        public FentevoByteTable DefMacros = new FentevoByteTable(true);
        public FentevoByteTable DefMaster = new FentevoByteTable(true);
        public FentevoByteTable DefSystem = new FentevoByteTable(true);
        public FentevoByteTable DefFixed = new FentevoByteTable(true);
        public FentevoByteTable DefEventMacros = new FentevoByteTable(true);
        public FentevoByteTable DefKeyTypes = new FentevoByteTable(true);
        public FentevoByteTable DefScreenKeypad = new FentevoByteTable(true);
        /// <summary>
        /// Built from four sources in order: every DefStatus item, its own items from 0x0F,
        /// relocated copies of the DefSensorStatus words at 0x80, and the IR sensor words at 0x90.
        /// The tables it draws on must therefore be filled before those steps run.
        /// </summary>
        public FentevoByteTable DefApplication = new FentevoByteTable(true);
        public FentevoByteTable DefStatus = new FentevoByteTable(true);
        /// <summary>
        /// Its six words also appear in DefApplication, shifted up by OFFSET_APPLICATION_SENSORS.
        /// </summary>
        public FentevoByteTable DefSensorStatus = new FentevoByteTable(true);
        public FentevoByteTable DefIRSensorMatrix = new FentevoByteTable(true);            // Infra-red sensor matrix data
        public FentevoByteTable DefScreenText = new FentevoByteTable(true);
        public FentevoByteTable DefDateTime = new FentevoByteTable(true);
        public FentevoByteTable DefExecute = new FentevoByteTable(true);
        public FentevoByteTable DefEvent = new FentevoByteTable(true);
        public FentevoByteTable DefNames = new FentevoByteTable(true);
        public FentevoByteTable DefKeys = new FentevoByteTable(true);
        public FentevoByteTable DefMAC = new FentevoByteTable(true);
        public FentevoByteTable DefRecords = new FentevoByteTable(true);
        public FentevoByteTable DefFingerStatus = new FentevoByteTable(true);
        public FentevoByteTable DefFingerData = new FentevoByteTable(true);
        public FentevoByteTable DefCardStatus = new FentevoByteTable(true);
        public FentevoByteTable DefCardSettings = new FentevoByteTable(true);
        public FentevoByteTable DefCardData = new FentevoByteTable(true);
        public FentevoByteTable DefCardDataOSSInfo = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefCardDataOSSData = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefCardDataOSSEvent = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefCardDataOSSBlacklist = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefCardDataCPBProject = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefCardDataCPBProjectHoliday = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefCardDataCPBRFID = new FentevoByteTable(false); // No r/w to controller.
        public FentevoByteTable DefFormatTextBox = new FentevoByteTable(true);
        public FentevoByteTable DefFingerImage = new FentevoByteTable(true);
        public FentevoByteTable DefOfflineCommands = new FentevoByteTable(true);
        public FentevoByteTable DefFirmware = new FentevoByteTable(true);
        public FentevoByteTable DefSensorRecord = new FentevoByteTable(true);
        public FentevoByteTable DefDirectory = new FentevoByteTable(true);

        /// <summary>
        /// Each member's value is the character code of its letter, so Active is 65 and casting it
        /// to char gives 'A'. The value therefore fits in one byte. C# accepts two members with the
        /// same letter without complaint, and they would then compare equal, so letters must stay
        /// unique within the enum.
        /// </summary>
        public enum MacroInputCondition
        {
            Active = 'A',
            Rising = 'R',
            Falling = 'F',
            System = 'S'
        }

        /// <summary>
        /// Uses the same letter-as-value scheme. System shares 'S' (83) with
        /// MacroInputCondition.System, but the two are different enum types and cannot be mixed
        /// without a cast.
        /// </summary>
        public enum MacroOutputAction
        {
            Toggle = 'T',
            Unlock = 'U',
            Lock = 'L',
            Pulse = 'P',
            System = 'S'
        }

        /// <summary>
        /// Alarm is 'A' (65), the same number as MacroInputCondition.Active. Code that stores these
        /// as raw bytes must know which enum a byte belongs to before converting it back.
        /// </summary>
        public enum MacroReaderAction
        {
            Disable = 'D',
            Enable = 'E',
            Unblock = 'U',
            Bell = 'B',
            Warning = 'W',
            Alarm = 'A'
        }

        /// <summary>
        /// Members after FUNCTION_OPEN take consecutive values: UNLOCK is 2, LOCK is 3, and so on
        /// up to FUNCTION_RESET_DEV_IO at 16. Inserting a member anywhere in that implicit run
        /// renumbers everything after it. Inserting two would push FUNCTION_RESET_DEV_IO to 18,
        /// equal to FUNCTION_DISABLE_PIN, which C# allows silently.
        /// </summary>
        public enum FentevoTerminalFunctions
        {
            FUNCTION_OPEN = 1,
            FUNCTION_UNLOCK,
            FUNCTION_LOCK,
            FUNCTION_TOGGLE,
            FUNCTION_ENABLE_SENSOR,
            FUNCTION_DISABLE_SENSOR,
            FUNCTION_ENABLE_READER,
            FUNCTION_DISABLE_READER,
            FUNCTION_UNBLOCK_READER,
            FUNCTION_ARM_ON,
            FUNCTION_ARM_OFF,
            FUNCTION_ARM_TOGGLE,
            FUNCTION_TIME_SYNC,
            FUNCTION_SERVIS,
            FUNCTION_RESET,
            FUNCTION_RESET_DEV_IO,
            /// <summary>
            /// The value is given explicitly again, so 17 has no member. FUNCTION_ENABLE_PIN then
            /// follows implicitly as 19.
            /// </summary>
            FUNCTION_DISABLE_PIN = 18,
            FUNCTION_ENABLE_PIN,
            FUNCTION_START_DXB_ADDRESSING = 20,
            FUNCTION_STOP_DXB_ADDRESSING = 21,
            FUNCTION_DXB_KEY_MANAGER_STATUS = 22,
            FUNCTION_CHANGE_ACCESS = 23,
            /// <summary>
            /// Values 24 to 34, 36 to 38 and 42 to 62 have no member. A number in those ranges
            /// converts to an unnamed enum value rather than failing, and Enum.IsDefined is the way
            /// to detect it.
            /// </summary>
            FUNCTION_SET_COUNTER = 35,
            FUNCTION_SET_FACTORY_DEFAULTS = 39,
            /// <summary>
            /// These two use the FUN_ prefix instead of FUNCTION_, so code that looks members up by
            /// name string must use these exact spellings.
            /// </summary>
            FUN_STATUS_SCREEN = 40,
            FUN_ALARM_ON_OFF = 41,
            FUNCTION_FORMAT = 63
        }

        // Table 32 - Common list of table names supported by Basic, Premium and VIP devices
        public static int TABLE_SOUND_ERROR = 128;
        /// <summary>
        /// The fixed sound numbers run from 128 to 133. Numbers 134 to 139 have no name here.
        /// </summary>
        public static int TABLE_SOUND_OK = 129;
        public static int TABLE_SOUND_CLICK = 130;
        public static int TABLE_SOUND_RING = 131;
        public static int TABLE_SOUND_WARNING = 132;
        public static int TABLE_SOUND_ALARM = 133;
        /// <summary>
        /// Custom sounds use the inclusive range 140 to 159.
        /// </summary>
        public static int TABLE_SOUND_CUSTOM_MIN = 140;
        public static int TABLE_SOUND_CUSTOM_MAX = 159;
        /// <summary>
        /// Counts every number from TABLE_SOUND_ERROR up to, but not including, the first custom
        /// sound: 140 - 128 = 12, which includes the six unnamed numbers 134 to 139. Static
        /// initializers run in textual order, so this line must stay below the fields it reads or
        /// it would see zeros.
        /// </summary>
        public static int TABLE_SOUND_COUNT = TABLE_SOUND_CUSTOM_MIN - TABLE_SOUND_ERROR;
        /// <summary>
        /// The range is inclusive, hence the + 1: 159 - 140 + 1 = 20 custom sounds.
        /// </summary>
        public static int TABLE_SOUND_CUSTOM_COUNT = TABLE_SOUND_CUSTOM_MAX - TABLE_SOUND_CUSTOM_MIN + 1;
        /// <summary>
        /// Image numbers start directly after the last custom sound, at 160, so sound and image
        /// numbers form one unbroken run.
        /// </summary>
        public static int TABLE_IMAGE_HORIZONTAL_BACKGROUND = 160;
        public static int TABLE_IMAGE_VERTICAL_BACKGROUND = 161;
        public static int TABLE_IMAGE_CUSTOM_MIN = 162;
        public static int TABLE_IMAGE_CUSTOM_MAX = 203;
        /// <summary>
        /// Spans both backgrounds and all custom images: 203 - 160 + 1 = 44.
        /// </summary>
        public static int TABLE_IMAGE_COUNT = TABLE_IMAGE_CUSTOM_MAX - TABLE_IMAGE_HORIZONTAL_BACKGROUND + 1;
        /// <summary>
        /// Files of any kind occupy 128 to 203 inclusive. The bounds are taken from the first sound
        /// and the last custom image, so they follow if either end moves. One range check against
        /// these two covers sounds and images together.
        /// </summary>
        public static int TABLE_FILE_MIN = TABLE_SOUND_ERROR;
        public static int TABLE_FILE_MAX = TABLE_IMAGE_CUSTOM_MAX;

        /// <summary>
        /// These are byte offsets inside the DefSystem record. The reader block starts at 0x70 and
        /// holds sixteen 0x10-byte slots, ending at 0x170, which is exactly where the door block
        /// begins. Sixteen more slots end at 0x270, the value of OFFSET_SYSTEM_SETUP_FIXED and the
        /// record size the constructor gives DefSystem. Changing one of these without the others
        /// makes the blocks overlap or leaves a gap.
        /// </summary>
        public static int OFFSET_SYSTEM_SETUP_READERS = 0x70;
        public static int OFFSET_SYSTEM_SETUP_DOORS = 0x170;
        public static int OFFSET_SYSTEM_SETUP_FIXED = 0x270;
        /// <summary>
        /// These are offsets inside a DefRecords record and match the start offsets of the items
        /// the constructor adds there. Finger status is at 0x00, card status at 0x40, and three
        /// constants share 0x80, where RecordData begins.
        /// </summary>
        public static int OFFSET_RECORDS_FINGER_STATUS = 0x000;
        public static int OFFSET_RECORDS_CARD_STATUS = 0x040;
        public static int OFFSET_RECORDS_FINGER_TEMPLATE = 0x080;
        public static int OFFSET_RECORDS_CARD_SETTINGS = 0x080;
        public static int OFFSET_RECORDS_CARD_DATA = 0x080;
        /// <summary>
        /// These are strings rather than numbers, so comparisons against them are text comparisons.
        /// "255" and the integer 255 are not equal without a conversion.
        /// </summary>
        public static string SETTINGS_CONTROLLER_RTC_LAGS = "0";
        public static string SETTINGS_CONTROLLER_RTC_OVERTAKES = "2";
        public static string SETTINGS_CONTROLLER_RTC_ACCURATE = "255";
        /// <summary>
        /// These are base offsets inside DefApplication. The six DefSensorStatus words land at 0x80
        /// to 0x8B and the sixteen IR sensor words at 0x90 to 0xAF. Neither block reaches the
        /// other, nor the commercial-name fields at 0xD0.
        /// </summary>
        public static int OFFSET_APPLICATION_SENSORS = 0x80;
        public static int OFFSET_APPLICATION_IR_SENSORS = 0x90;

        /// <summary>
        /// Fills every table in a fixed order. An item takes an offset, then optionally a type
        /// string, a byte length, a mask of eight binary digits and a fifth number. Where a
        /// multi-bit or upper-bit mask comes with that fifth number, it equals the position of the
        /// mask's lowest set bit, for example 4 for "11110000". Items given only an offset leave
        /// type and length to that constructor's defaults. Several names may point at one byte with
        /// different masks, which is how packed flag bytes are described.
        /// </summary>
        public FentevoV9Definitions()
        {
            // DefUsers
            DefUsers.Add("RollCounter", new FentevoByteTableItem(0x00, "word", 2));
            // The user record spans 32 bytes, 0x00 to 0x1F. Word fields are two bytes and long
            // fields four, placed at even offsets.
            DefUsers.Add("Group", new FentevoByteTableItem(0x02, "word", 2));
            DefUsers.Add("Card", new FentevoByteTableItem(0x04, "long", 4));
            DefUsers.Add("Pin", new FentevoByteTableItem(0x08, "long", 4));
            // Byte 0x0C is packed. The two low bits hold the APB status (values 0 to 3), and
            // single-bit flags follow in bits 2, 3, 5, 6 and 7. Bit 4 has no name in this layout.
            DefUsers.Add("FlagsAPBStatus", new FentevoByteTableItem(0x0C, "byte", 1, "00000011"));
            DefUsers.Add("Lost", new FentevoByteTableItem(0x0C, "byte", 1, "00000100"));
            DefUsers.Add("Validation", new FentevoByteTableItem(0x0C, "byte", 1, "00001000"));
            DefUsers.Add("Master", new FentevoByteTableItem(0x0C, "byte", 1, "00100000"));
            DefUsers.Add("FlagsCounterMode", new FentevoByteTableItem(0x0C, "byte", 1, "01000000"));
            DefUsers.Add("FlagsValueMode", new FentevoByteTableItem(0x0C, "byte", 1, "10000000"));
            // Byte 0x0D also holds several fields. IdType takes the low nibble (0 to 15), two flag
            // bits sit in bits 4 and 5, and bits 6 and 7 are unnamed.
            DefUsers.Add("IdType", new FentevoByteTableItem(0x0D, "byte", 1, "00001111"));
            DefUsers.Add("IdKeyManagerTag", new FentevoByteTableItem(0x0D, "byte", 1, "00010000"));
            DefUsers.Add("FlagsAltFunInUse", new FentevoByteTableItem(0x0D, "byte", 1, "00100000"));
            DefUsers.Add("ValidFrom", new FentevoByteTableItem(0x0E, "word", 2));
            DefUsers.Add("ValidTo", new FentevoByteTableItem(0x10, "word", 2));
            DefUsers.Add("LinkCode", new FentevoByteTableItem(0x12, "word", 2));
            // The four template numbers occupy 0x14 to 0x1B. LastRegTime, Value and Counter below
            // reuse 0x16, 0x18 and 0x1A, so each of those bytes is reachable under two names and
            // writing one changes the other.
            DefUsers.Add("TemplateNrRdr1", new FentevoByteTableItem(0x14, "word", 2));
            DefUsers.Add("TemplateNrRdr2", new FentevoByteTableItem(0x16, "word", 2));
            DefUsers.Add("TemplateNrRdr3", new FentevoByteTableItem(0x18, "word", 2));
            DefUsers.Add("TemplateNrRdr4", new FentevoByteTableItem(0x1A, "word", 2));
            DefUsers.Add("LastRegTime", new FentevoByteTableItem(0x16, "word", 2));
            DefUsers.Add("Value", new FentevoByteTableItem(0x18, "word", 2));
            DefUsers.Add("Counter", new FentevoByteTableItem(0x1A, "word", 2));
            DefUsers.Add("UserId", new FentevoByteTableItem(0x1C, "word", 2));
            // Only an offset is given, so Company uses the item's default type and length. UserId
            // ends at 0x1D, so only 0x1E is free before the packed last byte.
            DefUsers.Add("Company", new FentevoByteTableItem(0x1E));
            // Byte 0x1F, the last of the record, packs Key0 in bits 0 to 2 and Key1 in bits 3 to 5
            // (each 0 to 7), with a two-bit Checksum in bits 6 and 7. The three masks together
            // cover all eight bits.
            DefUsers.Add("Key0", new FentevoByteTableItem(0x1F, "byte", 1, "00000111"));
            DefUsers.Add("Key1", new FentevoByteTableItem(0x1F, "byte", 1, "00111000"));
            DefUsers.Add("Checksum", new FentevoByteTableItem(0x1F, "byte", 1, "11000000"));

            // DefTimeIntervals
            DefTimeIntervals.Add("ValidFrom", new FentevoByteTableItem(0x00, "word", 2));
            // The two validity words come first, then the From and To words. All are stored as
            // plain two-byte values, and any conversion to dates or clock times happens outside
            // this layout.
            DefTimeIntervals.Add("ValidTo", new FentevoByteTableItem(0x02, "word", 2));
            DefTimeIntervals.Add("From", new FentevoByteTableItem(0x04, "word", 2));
            DefTimeIntervals.Add("To", new FentevoByteTableItem(0x06, "word", 2));
            // Byte 0x08 holds one bit per weekday, from Monday in bit 7 down to Sunday in bit 1,
            // with the holiday flag in bit 0. A Monday-to-Friday interval is therefore 11111000,
            // or 0xF8.
            DefTimeIntervals.Add("Monday", new FentevoByteTableItem(0x08, "byte", 1, "10000000"));
            DefTimeIntervals.Add("Tuesday", new FentevoByteTableItem(0x08, "byte", 1, "01000000"));
            DefTimeIntervals.Add("Wednesday", new FentevoByteTableItem(0x08, "byte", 1, "00100000"));
            DefTimeIntervals.Add("Thursday", new FentevoByteTableItem(0x08, "byte", 1, "00010000"));
            DefTimeIntervals.Add("Friday", new FentevoByteTableItem(0x08, "byte", 1, "00001000"));
            DefTimeIntervals.Add("Saturday", new FentevoByteTableItem(0x08, "byte", 1, "00000100"));
            DefTimeIntervals.Add("Sunday", new FentevoByteTableItem(0x08, "byte", 1, "00000010"));
            DefTimeIntervals.Add("Holiday", new FentevoByteTableItem(0x08, "byte", 1, "00000001"));
            DefTimeIntervals.Add("SpecialDays", new FentevoByteTableItem(0x09));
            DefTimeIntervals.Add("Function", new FentevoByteTableItem(0x0A));
            // Byte 0x0B is shared. IntervalType uses bit 0, and SmartHouseFunction takes the top
            // nibble, passed with 4, so it ranges 0 to 15. Bits 1 to 3 have no name.
            DefTimeIntervals.Add("IntervalType", new FentevoByteTableItem(0x0B, "byte", 1, "00000001"));
            DefTimeIntervals.Add("SmartHouseFunction", new FentevoByteTableItem(0x0B, "byte", 1, "11110000", 4));
            // A word at 0x0C is followed by single Button and Group bytes, ending the 16-byte
            // record at 0x0F.
            DefTimeIntervals.Add("OutputsOverride", new FentevoByteTableItem(0x0C, "word", 2));
            DefTimeIntervals.Add("Button", new FentevoByteTableItem(0x0E, "byte", 1));
            DefTimeIntervals.Add("Group", new FentevoByteTableItem(0x0F, "byte", 1));

            // DefStructures
            DefStructures.Add("GroupL", new FentevoByteTableItem(0x00, "word", 2));
            // The structure record spans 16 bytes, 0x00 to 0x0F. DefAutoFunctions later receives
            // this same dictionary, so a change here also changes that table.
            DefStructures.Add("GroupH", new FentevoByteTableItem(0x02, "word", 2));
            DefStructures.Add("ReaderL", new FentevoByteTableItem(0x04));
            DefStructures.Add("ReaderH", new FentevoByteTableItem(0x05));
            DefStructures.Add("Function", new FentevoByteTableItem(0x06));
            DefStructures.Add("TimeRecordLength", new FentevoByteTableItem(0x07));
            // TimeRecordLength is a single byte at 0x07 and TimeRecordOffset a word at 0x08. The
            // pair sits directly before the device address byte.
            DefStructures.Add("TimeRecordOffset", new FentevoByteTableItem(0x08, "word", 2));
            DefStructures.Add("DeviceAddress", new FentevoByteTableItem(0x0A));
            // Flags covers the whole byte 0x0B, and the two named bits below are views into it, so
            // setting Flags also overwrites both of them.
            DefStructures.Add("Flags", new FentevoByteTableItem(0x0B));
            DefStructures.Add("FlagsAutostarted", new FentevoByteTableItem(0x0B, "byte", 1, "00000001"));
            DefStructures.Add("FlagsTimedApbStructure", new FentevoByteTableItem(0x0B, "byte", 1, "00000010"));
            DefStructures.Add("AlternativeFunction", new FentevoByteTableItem(0x0C));
            // Three spare bytes fill 0x0D to 0x0F so the record totals 16 bytes.
            DefStructures.Add("Free", new FentevoByteTableItem(0x0D, "data", 3));

            // DefTimeRecords
            DefTimeRecords.Add("IntervalId", new FentevoByteTableItem(0x00, "word", 2));

            // DefHolidays
            DefHolidays.Add("Date", new FentevoByteTableItem(0x00, "word", 2));
            // The holiday record is 8 bytes: a date word, then a weekday byte. The weekday byte
            // uses the same bit order as DefTimeIntervals byte 0x08, Monday in bit 7 down to
            // holiday in bit 0. A SpecialDays byte and four spare bytes follow.
            DefHolidays.Add("Monday", new FentevoByteTableItem(0x02, "byte", 1, "10000000"));
            DefHolidays.Add("Tuesday", new FentevoByteTableItem(0x02, "byte", 1, "01000000"));
            DefHolidays.Add("Wednesday", new FentevoByteTableItem(0x02, "byte", 1, "00100000"));
            DefHolidays.Add("Thursday", new FentevoByteTableItem(0x02, "byte", 1, "00010000"));
            DefHolidays.Add("Friday", new FentevoByteTableItem(0x02, "byte", 1, "00001000"));
            DefHolidays.Add("Saturday", new FentevoByteTableItem(0x02, "byte", 1, "00000100"));
            DefHolidays.Add("Sunday", new FentevoByteTableItem(0x02, "byte", 1, "00000010"));
            DefHolidays.Add("Holiday", new FentevoByteTableItem(0x02, "byte", 1, "00000001"));
            DefHolidays.Add("SpecialDays", new FentevoByteTableItem(0x03));
            DefHolidays.Add("Free", new FentevoByteTableItem(0x04, "data", 4));

            // DefMacros
            DefMacros.SetRecordSize(0x10);
            DefMacros.Add("Name", new FentevoByteTableItem(0x00));
            DefMacros.Add("Type", new FentevoByteTableItem(0x01));
            // Index and Time are words at 0x02 and 0x04. Every other macro field is a single byte,
            // from 0x06 to 0x0B.
            DefMacros.Add("Index", new FentevoByteTableItem(0x02, "word", 2));
            DefMacros.Add("Time", new FentevoByteTableItem(0x04, "word", 2));
            DefMacros.Add("Function", new FentevoByteTableItem(0x06));
            DefMacros.Add("Macro", new FentevoByteTableItem(0x07));
            DefMacros.Add("Event", new FentevoByteTableItem(0x08));
            DefMacros.Add("EventReader", new FentevoByteTableItem(0x09));
            DefMacros.Add("Parameter1", new FentevoByteTableItem(0x0A));
            DefMacros.Add("Parameter2", new FentevoByteTableItem(0x0B));

            // DefMaster
            DefMaster.Add("Roll", new FentevoByteTableItem(0x00, "word", 2));
            // The master record matches the user offsets up to 0x13, then names 0x14 to 0x19 as
            // Counter, LastRegTime and Value, without template fields. It keeps byte 0x0D whole as
            // IdType and ends with six spare bytes to reach 32.
            DefMaster.Add("Group", new FentevoByteTableItem(0x02, "word", 2));
            DefMaster.Add("Card", new FentevoByteTableItem(0x04, "long", 4));
            DefMaster.Add("Pin", new FentevoByteTableItem(0x08, "long", 4));
            // Byte 0x0C uses the same bit positions as the user record, except that bit 3,
            // Validation there, has no name here.
            DefMaster.Add("FlagsAPBStatus", new FentevoByteTableItem(0x0C, "byte", 1, "00000011"));
            DefMaster.Add("Lost", new FentevoByteTableItem(0x0C, "byte", 1, "00000100"));
            DefMaster.Add("Master", new FentevoByteTableItem(0x0C, "byte", 1, "00100000"));
            DefMaster.Add("CounterMode", new FentevoByteTableItem(0x0C, "byte", 1, "01000000"));
            DefMaster.Add("FlagsValueMode", new FentevoByteTableItem(0x0C, "byte", 1, "10000000"));
            DefMaster.Add("IdType", new FentevoByteTableItem(0x0D));
            DefMaster.Add("ValidFrom", new FentevoByteTableItem(0x0E, "word", 2));
            DefMaster.Add("ValidTo", new FentevoByteTableItem(0x10, "word", 2));
            DefMaster.Add("LinkCode", new FentevoByteTableItem(0x12, "word", 2));
            DefMaster.Add("Counter", new FentevoByteTableItem(0x14, "word", 2));
            DefMaster.Add("LastRegTime", new FentevoByteTableItem(0x16, "word", 2));
            DefMaster.Add("Value", new FentevoByteTableItem(0x18, "word", 2));
            DefMaster.Add("Free", new FentevoByteTableItem(0x1A, "data", 6));

            // DefSystem
            DefSystem.SetRecordSize(0x270);
            // General settings occupy 0x00 to 0x5F. Everything from 0x70 onward is generated by
            // the two loops further down.
            DefSystem.Add("DeviceType", new FentevoByteTableItem(0x00));
            DefSystem.Add("DeviceSubtype", new FentevoByteTableItem(0x01));
            DefSystem.Add("Address", new FentevoByteTableItem(0x02));
            DefSystem.Add("SummerDLS", new FentevoByteTableItem(0x03));
            DefSystem.Add("AutumnDLS", new FentevoByteTableItem(0x04));
            DefSystem.Add("CommParity", new FentevoByteTableItem(0x05));
            DefSystem.Add("CommStop", new FentevoByteTableItem(0x06));
            DefSystem.Add("ComDelay", new FentevoByteTableItem(0x07));
            DefSystem.Add("ControllerLang", new FentevoByteTableItem(0x08));
            DefSystem.Add("StartMacro", new FentevoByteTableItem(0x09));
            DefSystem.Add("LEqMacro", new FentevoByteTableItem(0x0A));
            DefSystem.Add("GtMacro", new FentevoByteTableItem(0x0B));
            DefSystem.Add("UserType", new FentevoByteTableItem(0x0C));
            // Byte 0x0D has one bit per door, DBDoor1 in bit 0 up to DBDoor8 in bit 7. Door n's
            // mask is 1 shifted left by n - 1, so door 3 is 00000100.
            DefSystem.Add("DBDoor1", new FentevoByteTableItem(0x0D, "byte", 1, "00000001"));
            DefSystem.Add("DBDoor2", new FentevoByteTableItem(0x0D, "byte", 1, "00000010"));
            DefSystem.Add("DBDoor3", new FentevoByteTableItem(0x0D, "byte", 1, "00000100"));
            DefSystem.Add("DBDoor4", new FentevoByteTableItem(0x0D, "byte", 1, "00001000"));
            DefSystem.Add("DBDoor5", new FentevoByteTableItem(0x0D, "byte", 1, "00010000"));
            DefSystem.Add("DBDoor6", new FentevoByteTableItem(0x0D, "byte", 1, "00100000"));
            DefSystem.Add("DBDoor7", new FentevoByteTableItem(0x0D, "byte", 1, "01000000"));
            DefSystem.Add("DBDoor8", new FentevoByteTableItem(0x0D, "byte", 1, "10000000"));
            // Byte 0x0E has two named wake-up sources in bits 0 and 1, and six spare bits named
            // WakeUpFree1 to WakeUpFree6.
            DefSystem.Add("WakeUpNet", new FentevoByteTableItem(0x0E, "byte", 1, "00000001"));
            DefSystem.Add("WakeUpIO", new FentevoByteTableItem(0x0E, "byte", 1, "00000010"));
            DefSystem.Add("WakeUpFree1", new FentevoByteTableItem(0x0E, "byte", 1, "00000100"));
            DefSystem.Add("WakeUpFree2", new FentevoByteTableItem(0x0E, "byte", 1, "00001000"));
            DefSystem.Add("WakeUpFree3", new FentevoByteTableItem(0x0E, "byte", 1, "00010000"));
            DefSystem.Add("WakeUpFree4", new FentevoByteTableItem(0x0E, "byte", 1, "00100000"));
            DefSystem.Add("WakeUpFree5", new FentevoByteTableItem(0x0E, "byte", 1, "01000000"));
            DefSystem.Add("WakeUpFree6", new FentevoByteTableItem(0x0E, "byte", 1, "10000000"));
            // Byte 0x10 has no name, so Dimmer follows KeypadModel with one byte between them.
            DefSystem.Add("KeypadModel", new FentevoByteTableItem(0x0F));
            DefSystem.Add("Dimmer", new FentevoByteTableItem(0x11));
            DefSystem.Add("CardLng", new FentevoByteTableItem(0x12));
            DefSystem.Add("TimeRecLng", new FentevoByteTableItem(0x13));
            DefSystem.Add("CardNumberLength", new FentevoByteTableItem(0x14));
            DefSystem.Add("BCC7CryptByte", new FentevoByteTableItem(0x15));
            DefSystem.Add("DimmerEco", new FentevoByteTableItem(0x16));
            DefSystem.Add("IOResetMacro", new FentevoByteTableItem(0x17));
            // Bytes 0x18 to 0x1B have no name. CommBaud is a four-byte long at 0x1C, so values
            // above 65535 fit.
            DefSystem.Add("CommBaud", new FentevoByteTableItem(0x1C, "long", 4));
            // Bytes 0x20 to 0x25 are flag bytes in which each entry is one bit. When adding a
            // flag, check that its byte and mask are not already taken, because the names alone do
            // not show which bits are used.
            DefSystem.Add("FlagsCTRBuzzer", new FentevoByteTableItem(0x20, "byte", 1, "00000001"));
            DefSystem.Add("FlagsFire", new FentevoByteTableItem(0x20, "byte", 1, "00000010"));
            DefSystem.Add("FlagsSilentPrebreak", new FentevoByteTableItem(0x20, "byte", 1, "00000100"));
            DefSystem.Add("FlagsButtonEvent", new FentevoByteTableItem(0x20, "byte", 1, "00001000"));
            DefSystem.Add("FlagsSilentBreak", new FentevoByteTableItem(0x20, "byte", 1, "00010000"));
            DefSystem.Add("FlagsTACalculation", new FentevoByteTableItem(0x20, "byte", 1, "00100000"));
            DefSystem.Add("FlagsExitTime", new FentevoByteTableItem(0x20, "byte", 1, "01000000"));
            DefSystem.Add("FlagsTamper", new FentevoByteTableItem(0x20, "byte", 1, "10000000"));
            DefSystem.Add("FlagsDoorSwitchEvent", new FentevoByteTableItem(0x21, "byte", 1, "00000001"));
            DefSystem.Add("FlagsTimesInMinutes", new FentevoByteTableItem(0x21, "byte", 1, "00000010"));
            DefSystem.Add("FlagsDoubleRead", new FentevoByteTableItem(0x21, "byte", 1, "00000100"));
            DefSystem.Add("FlagsCurrentSensorOff", new FentevoByteTableItem(0x21, "byte", 1, "00001000"));
            DefSystem.Add("FlagsUnused0B4", new FentevoByteTableItem(0x21, "byte", 1, "00010000"));
            DefSystem.Add("FlagsPCOpensDoor", new FentevoByteTableItem(0x21, "byte", 1, "00100000"));
            DefSystem.Add("FlagsRollCodeCheck", new FentevoByteTableItem(0x21, "byte", 1, "01000000"));
            DefSystem.Add("FlagsLinkCards", new FentevoByteTableItem(0x21, "byte", 1, "10000000"));
            DefSystem.Add("PathAfterReader", new FentevoByteTableItem(0x22, "byte", 1, "00000001"));
            DefSystem.Add("PathAfterDoorSwitch", new FentevoByteTableItem(0x22, "byte", 1, "00000010"));
            DefSystem.Add("PathResetClear", new FentevoByteTableItem(0x22, "byte", 1, "00000100"));
            DefSystem.Add("PathClearAt00", new FentevoByteTableItem(0x22, "byte", 1, "00001000"));
            DefSystem.Add("PathGlobalAPB", new FentevoByteTableItem(0x22, "byte", 1, "00010000"));
            DefSystem.Add("FlagsSpiderMode", new FentevoByteTableItem(0x22, "byte", 1, "00100000"));
            DefSystem.Add("Flags3PProtectionMode", new FentevoByteTableItem(0x22, "byte", 1, "01000000"));
            DefSystem.Add("FlagsInvertKeypad", new FentevoByteTableItem(0x22, "byte", 1, "10000000"));
            DefSystem.Add("FlagsTransparentDisplay", new FentevoByteTableItem(0x23, "byte", 1, "00000001"));
            DefSystem.Add("FlagsUseSerialNoIf3ProFails", new FentevoByteTableItem(0x23, "byte", 1, "00000010"));
            DefSystem.Add("FlagsOfflineMasterMode", new FentevoByteTableItem(0x23, "byte", 1, "00000100"));
            DefSystem.Add("FlagsDisableKMStackedKeyEv", new FentevoByteTableItem(0x23, "byte", 1, "00001000"));
            DefSystem.Add("FlagsAutoFunctionEvent", new FentevoByteTableItem(0x23, "byte", 1, "00010000"));
            DefSystem.Add("FlagsBorderOnButtons", new FentevoByteTableItem(0x23, "byte", 1, "00100000"));
            DefSystem.Add("FlagsTAKeyBeforeCard", new FentevoByteTableItem(0x23, "byte", 1, "01000000"));
            DefSystem.Add("FlagsProtocolReaders", new FentevoByteTableItem(0x23, "byte", 1, "10000000"));
            DefSystem.Add("FlagsChange3ProKeyOnCard", new FentevoByteTableItem(0x24, "byte", 1, "00000001"));
            DefSystem.Add("FlagsCardDetectedSound", new FentevoByteTableItem(0x24, "byte", 1, "00000010"));
            DefSystem.Add("FlagsBlockReaderAfterAccess", new FentevoByteTableItem(0x24, "byte", 1, "00000100"));
            DefSystem.Add("PathSoftAPB", new FentevoByteTableItem(0x24, "byte", 1, "00001000"));
            DefSystem.Add("DisableMobileCardV1", new FentevoByteTableItem(0x24, "byte", 1, "00010000"));
            // PulseTimeUnit is a two-bit field in bits 5 and 6 (values 0 to 3), passed with its
            // lowest bit index 5. It sits between single-bit flags in the same byte.
            DefSystem.Add("PulseTimeUnit", new FentevoByteTableItem(0x24, "byte", 1, "01100000", 5));
            DefSystem.Add("EnableCommLostEvent", new FentevoByteTableItem(0x24, "byte", 1, "10000000"));
            DefSystem.Add("EnableExecFunctionEvent", new FentevoByteTableItem(0x25, "byte", 1, "0000001"));
            // InpHPolarity and InptLPolarity name whole bytes 0x2C and 0x2D, and the NegSensor and
            // NegSwitch bits below are views into them. Each door gets two bits at index 2(n-1)
            // and 2(n-1)+1, counted across 0x2C and 0x2D together. Door 5 therefore starts again
            // at bit 0 of 0x2D.
            DefSystem.Add("InpHPolarity", new FentevoByteTableItem(0x2C));
            DefSystem.Add("InptLPolarity", new FentevoByteTableItem(0x2D));
            DefSystem.Add("Door1NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "00000001"));
            DefSystem.Add("Door1NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "00000010"));
            DefSystem.Add("Door2NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "00000100"));
            DefSystem.Add("Door2NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "00001000"));
            DefSystem.Add("Door3NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "00010000"));
            DefSystem.Add("Door3NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "00100000"));
            DefSystem.Add("Door4NegSensor", new FentevoByteTableItem(0x2C, "byte", 1, "01000000"));
            DefSystem.Add("Door4NegSwitch", new FentevoByteTableItem(0x2C, "byte", 1, "10000000"));
            DefSystem.Add("Door5NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "00000001"));
            DefSystem.Add("Door5NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "00000010"));
            DefSystem.Add("Door6NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "00000100"));
            DefSystem.Add("Door6NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "00001000"));
            DefSystem.Add("Door7NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "00010000"));
            DefSystem.Add("Door7NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "00100000"));
            DefSystem.Add("Door8NegSensor", new FentevoByteTableItem(0x2D, "byte", 1, "01000000"));
            DefSystem.Add("Door8NegSwitch", new FentevoByteTableItem(0x2D, "byte", 1, "10000000"));
            // Output polarity works the same way with one bit per output: outputs 1 to 8 are in
            // 0x2E and 9 to 16 in 0x2F. For example, output 10 is bit 1 of 0x2F (00000010).
            // Writing the whole OutHPolarity or OutLPolarity byte replaces all eight of its
            // per-output bits.
            DefSystem.Add("OutHPolarity", new FentevoByteTableItem(0x2E));
            DefSystem.Add("OutLPolarity", new FentevoByteTableItem(0x2F));
            DefSystem.Add("OutPolarityDoor1", new FentevoByteTableItem(0x2E, "byte", 1, "00000001"));
            DefSystem.Add("OutPolarityDoor2", new FentevoByteTableItem(0x2E, "byte", 1, "00000010"));
            DefSystem.Add("OutPolarityDoor3", new FentevoByteTableItem(0x2E, "byte", 1, "00000100"));
            DefSystem.Add("OutPolarityDoor4", new FentevoByteTableItem(0x2E, "byte", 1, "00001000"));
            DefSystem.Add("OutPolarityDoor5", new FentevoByteTableItem(0x2E, "byte", 1, "00010000"));
            DefSystem.Add("OutPolarityDoor6", new FentevoByteTableItem(0x2E, "byte", 1, "00100000"));
            DefSystem.Add("OutPolarityDoor7", new FentevoByteTableItem(0x2E, "byte", 1, "01000000"));
            DefSystem.Add("OutPolarityDoor8", new FentevoByteTableItem(0x2E, "byte", 1, "10000000"));
            DefSystem.Add("OutPolarityDoor9", new FentevoByteTableItem(0x2F, "byte", 1, "00000001"));
            DefSystem.Add("OutPolarityDoor10", new FentevoByteTableItem(0x2F, "byte", 1, "00000010"));
            DefSystem.Add("OutPolarityDoor11", new FentevoByteTableItem(0x2F, "byte", 1, "00000100"));
            DefSystem.Add("OutPolarityDoor12", new FentevoByteTableItem(0x2F, "byte", 1, "00001000"));
            DefSystem.Add("OutPolarityDoor13", new FentevoByteTableItem(0x2F, "byte", 1, "00010000"));
            DefSystem.Add("OutPolarityDoor14", new FentevoByteTableItem(0x2F, "byte", 1, "00100000"));
            DefSystem.Add("OutPolarityDoor15", new FentevoByteTableItem(0x2F, "byte", 1, "01000000"));
            DefSystem.Add("OutPolarityDoor16", new FentevoByteTableItem(0x2F, "byte", 1, "10000000"));
            // Fifteen two-byte durations run from 0x30 to 0x4D in steps of 2, each tagged with a
            // type string naming its unit. TimeEcoMode alone uses the minutes variant. Bytes 0x4E
            // and 0x4F have no name.
            DefSystem.Add("TimeEnergyFor", new FentevoByteTableItem(0x30, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeOpenIn", new FentevoByteTableItem(0x32, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeOpenFor", new FentevoByteTableItem(0x34, "timespan_sec_100ms", 2));
            DefSystem.Add("TimePreAlarmFor", new FentevoByteTableItem(0x36, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeInputDelay", new FentevoByteTableItem(0x38, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeLCDTime", new FentevoByteTableItem(0x3A, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeReaderUnblockTime", new FentevoByteTableItem(0x3C, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeLastCard", new FentevoByteTableItem(0x3E, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeEcoMode", new FentevoByteTableItem(0x40, "timespan_min_100ms", 2));
            DefSystem.Add("TimeAlarmPulse", new FentevoByteTableItem(0x42, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeExitTime", new FentevoByteTableItem(0x44, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeMagnetTime", new FentevoByteTableItem(0x46, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeKeyboardLevelTime", new FentevoByteTableItem(0x48, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeTrapEntering", new FentevoByteTableItem(0x4A, "timespan_sec_100ms", 2));
            DefSystem.Add("TimeTrapInside", new FentevoByteTableItem(0x4C, "timespan_sec_100ms", 2));
            // CntVal is a plain word. Its reset time uses the "time" type string, which is
            // distinct from the timespan types above.
            DefSystem.Add("CntVal", new FentevoByteTableItem(0x50, "word", 2));
            DefSystem.Add("CntValResetTime", new FentevoByteTableItem(0x52, "time", 2));
            // SwitchGroup sits at 0x54 and 0x55 has no name. The sixteen switch-output bits fill
            // 0x56 and 0x57 in the same one-bit-per-output order as the polarity bytes.
            DefSystem.Add("SwitchGroup", new FentevoByteTableItem(0x54, "byte", 1));
            DefSystem.Add("SwitchOutput1", new FentevoByteTableItem(0x56, "byte", 1, "00000001"));
            DefSystem.Add("SwitchOutput2", new FentevoByteTableItem(0x56, "byte", 1, "00000010"));
            DefSystem.Add("SwitchOutput3", new FentevoByteTableItem(0x56, "byte", 1, "00000100"));
            DefSystem.Add("SwitchOutput4", new FentevoByteTableItem(0x56, "byte", 1, "00001000"));
            DefSystem.Add("SwitchOutput5", new FentevoByteTableItem(0x56, "byte", 1, "00010000"));
            DefSystem.Add("SwitchOutput6", new FentevoByteTableItem(0x56, "byte", 1, "00100000"));
            DefSystem.Add("SwitchOutput7", new FentevoByteTableItem(0x56, "byte", 1, "01000000"));
            DefSystem.Add("SwitchOutput8", new FentevoByteTableItem(0x56, "byte", 1, "10000000"));
            DefSystem.Add("SwitchOutput9", new FentevoByteTableItem(0x57, "byte", 1, "00000001"));
            DefSystem.Add("SwitchOutput10", new FentevoByteTableItem(0x57, "byte", 1, "00000010"));
            DefSystem.Add("SwitchOutput11", new FentevoByteTableItem(0x57, "byte", 1, "00000100"));
            DefSystem.Add("SwitchOutput12", new FentevoByteTableItem(0x57, "byte", 1, "00001000"));
            DefSystem.Add("SwitchOutput13", new FentevoByteTableItem(0x57, "byte", 1, "00010000"));
            DefSystem.Add("SwitchOutput14", new FentevoByteTableItem(0x57, "byte", 1, "00100000"));
            DefSystem.Add("SwitchOutput15", new FentevoByteTableItem(0x57, "byte", 1, "01000000"));
            DefSystem.Add("SwitchOutput16", new FentevoByteTableItem(0x57, "byte", 1, "10000000"));
            // From 0x58 to 0x5F come a four-byte counter and four single bytes. Bytes 0x60 to 0x6F
            // have no name, and the reader block starts at 0x70.
            DefSystem.Add("PresenceCounter", new FentevoByteTableItem(0x58, "long", 4));
            DefSystem.Add("SleepLevel", new FentevoByteTableItem(0x5C, "byte", 1));
            DefSystem.Add("ThermostatWantedTemperature", new FentevoByteTableItem(0x5D, "byte", 1));
            DefSystem.Add("ThermostatHysteresis", new FentevoByteTableItem(0x5E, "byte", 1));
            DefSystem.Add("ScanSpeed13M", new FentevoByteTableItem(0x5F, "byte", 1));

            // i is the start offset of the current 16-byte reader slot. Every item in the loop
            // body adds a fixed offset within the slot to i, and i moves only at the end of each
            // pass.
            int i = OFFSET_SYSTEM_SETUP_READERS;
            // Reader names count from 1, so the first slot is Reader1. The number is joined to
            // each field name, giving keys such as Reader3Door5 at 0x70 + 2 × 0x10 + 0x04 = 0x94.
            for (int reader = 1; reader <= 16; reader++)
            {
                string prefix = "Reader" + reader;
                DefSystem.Add(prefix + "CardType", new FentevoByteTableItem(i + 0x00));
                DefSystem.Add(prefix + "Tag", new FentevoByteTableItem(i + 0x01));
                DefSystem.Add(prefix + "Parameter", new FentevoByteTableItem(i + 0x02));
                // Byte +3 has one bit per unblock source, I0 to I7, with source In in bit n.
                DefSystem.Add(prefix + "UnblockSourceI0", new FentevoByteTableItem(i + 0x03, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "UnblockSourceI1", new FentevoByteTableItem(i + 0x03, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "UnblockSourceI2", new FentevoByteTableItem(i + 0x03, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "UnblockSourceI3", new FentevoByteTableItem(i + 0x03, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "UnblockSourceI4", new FentevoByteTableItem(i + 0x03, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "UnblockSourceI5", new FentevoByteTableItem(i + 0x03, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "UnblockSourceI6", new FentevoByteTableItem(i + 0x03, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "UnblockSourceI7", new FentevoByteTableItem(i + 0x03, "byte", 1, "10000000"));
                // Bytes +4 and +5 hold one bit per door, doors 1 to 8 in +4 and doors 9 to 16 in
                // +5. The bit order matches the system-wide door bits.
                DefSystem.Add(prefix + "Door1", new FentevoByteTableItem(i + 0x04, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "Door2", new FentevoByteTableItem(i + 0x04, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "Door3", new FentevoByteTableItem(i + 0x04, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "Door4", new FentevoByteTableItem(i + 0x04, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Door5", new FentevoByteTableItem(i + 0x04, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "Door6", new FentevoByteTableItem(i + 0x04, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "Door7", new FentevoByteTableItem(i + 0x04, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "Door8", new FentevoByteTableItem(i + 0x04, "byte", 1, "10000000"));
                DefSystem.Add(prefix + "Door9", new FentevoByteTableItem(i + 0x05, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "Door10", new FentevoByteTableItem(i + 0x05, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "Door11", new FentevoByteTableItem(i + 0x05, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "Door12", new FentevoByteTableItem(i + 0x05, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Door13", new FentevoByteTableItem(i + 0x05, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "Door14", new FentevoByteTableItem(i + 0x05, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "Door15", new FentevoByteTableItem(i + 0x05, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "Door16", new FentevoByteTableItem(i + 0x05, "byte", 1, "10000000"));
                // Byte +6 mixes single flags with the two-bit Direction field in bits 4 and 5
                // (values 0 to 3), passed with shift 4.
                DefSystem.Add(prefix + "Invert", new FentevoByteTableItem(i + 0x06, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "BlockKbdWithReader", new FentevoByteTableItem(i + 0x06, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "CounterMode", new FentevoByteTableItem(i + 0x06, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "Blocked", new FentevoByteTableItem(i + 0x06, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Direction", new FentevoByteTableItem(i + 0x06, "byte", 1, "00110000", 4));
                DefSystem.Add(prefix + "KeyFunctions", new FentevoByteTableItem(i + 0x06, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "LastCard", new FentevoByteTableItem(i + 0x06, "byte", 1, "10000000"));
                // Bytes +7 and +8 are all single-bit options. Names starting with Free mark spare
                // bits, so every bit of both bytes has a key.
                DefSystem.Add(prefix + "UserPlusPIN", new FentevoByteTableItem(i + 0x07, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "NotEndPulseOnOutput", new FentevoByteTableItem(i + 0x07, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "TemplateSearch", new FentevoByteTableItem(i + 0x07, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "NoBlockStatusResetAtIOReset", new FentevoByteTableItem(i + 0x07, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Free1B12", new FentevoByteTableItem(i + 0x07, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "FingerPlusUserPlusPIN", new FentevoByteTableItem(i + 0x07, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "DoorNotOpenedEvent", new FentevoByteTableItem(i + 0x07, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "Free1B15", new FentevoByteTableItem(i + 0x07, "byte", 1, "10000000"));
                DefSystem.Add(prefix + "ReaderSound", new FentevoByteTableItem(i + 0x08, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "Pro3Mode", new FentevoByteTableItem(i + 0x08, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "UseSerialIfPro3Fails", new FentevoByteTableItem(i + 0x08, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "Free2B03", new FentevoByteTableItem(i + 0x08, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Free2B04", new FentevoByteTableItem(i + 0x08, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "Free2B05", new FentevoByteTableItem(i + 0x08, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "Free2B06", new FentevoByteTableItem(i + 0x08, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "Free2B07", new FentevoByteTableItem(i + 0x08, "byte", 1, "10000000"));
                // Device type and subtype take +9 and +0x0A, and +0x0B has no name. TimeEnergyFor
                // uses the same two-byte duration type as the system-wide TimeEnergyFor at 0x30.
                DefSystem.Add(prefix + "DeviceType", new FentevoByteTableItem(i + 0x09));
                DefSystem.Add(prefix + "DeviceSubtype", new FentevoByteTableItem(i + 0x0A));
                DefSystem.Add(prefix + "TimeEnergyFor", new FentevoByteTableItem(i + 0x0C, "timespan_sec_100ms", 2));
                // The last two slot bytes, +0x0E and +0x0F, are single bytes, so the slot ends
                // exactly 16 bytes after i.
                DefSystem.Add(prefix + "AnprIP3", new FentevoByteTableItem(i + 0x0E, "byte", 1));
                DefSystem.Add(prefix + "AnprIP4", new FentevoByteTableItem(i + 0x0F, "byte", 1));

                // i advances by the slot size after all adds. Reader 16's slot starts at 0x160,
                // and i leaves the loop at 0x170.
                i += 0x10;
            }

            // i is reset from the constant rather than carried over from the reader loop. The two
            // blocks meet only while OFFSET_SYSTEM_SETUP_DOORS equals 0x70 + 16 × 0x10.
            i = OFFSET_SYSTEM_SETUP_DOORS;
            // door runs from 0 to 15 as a byte, and door + 1 is an int, so names read Door1 to
            // Door16. Keys such as Door2Door9 combine the slot's door with a door bit, and they do
            // not clash with system-wide names like Door2NegSensor.
            for (byte door = 0; door < 16; door++)
            {
                string prefix = "Door" + (door + 1);
                // Each 16-byte door slot names only its first byte and bytes +4 and +5, so the
                // rest stay unnamed. The last slot starts at 0x260 and ends at 0x270, the
                // DefSystem record size.
                DefSystem.Add(prefix + "Number", new FentevoByteTableItem(i, "byte", 1));
                DefSystem.Add(prefix + "Door1", new FentevoByteTableItem(i + 0x04, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "Door2", new FentevoByteTableItem(i + 0x04, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "Door3", new FentevoByteTableItem(i + 0x04, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "Door4", new FentevoByteTableItem(i + 0x04, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Door5", new FentevoByteTableItem(i + 0x04, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "Door6", new FentevoByteTableItem(i + 0x04, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "Door7", new FentevoByteTableItem(i + 0x04, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "Door8", new FentevoByteTableItem(i + 0x04, "byte", 1, "10000000"));
                DefSystem.Add(prefix + "Door9", new FentevoByteTableItem(i + 0x05, "byte", 1, "00000001"));
                DefSystem.Add(prefix + "Door10", new FentevoByteTableItem(i + 0x05, "byte", 1, "00000010"));
                DefSystem.Add(prefix + "Door11", new FentevoByteTableItem(i + 0x05, "byte", 1, "00000100"));
                DefSystem.Add(prefix + "Door12", new FentevoByteTableItem(i + 0x05, "byte", 1, "00001000"));
                DefSystem.Add(prefix + "Door13", new FentevoByteTableItem(i + 0x05, "byte", 1, "00010000"));
                DefSystem.Add(prefix + "Door14", new FentevoByteTableItem(i + 0x05, "byte", 1, "00100000"));
                DefSystem.Add(prefix + "Door15", new FentevoByteTableItem(i + 0x05, "byte", 1, "01000000"));
                DefSystem.Add(prefix + "Door16", new FentevoByteTableItem(i + 0x05, "byte", 1, "10000000"));
                i += 0x10;
            }

            // DefFixed
            DefFixed.Add("EncoderLoops", new FentevoByteTableItem(0x00));
            // The fixed settings are named from 0x00 to 0xB7 with gaps at 0x07, 0x3E–0x3F, 0x43,
            // 0x6C–0x87, 0x98–0x9F, 0xA2–0xA4 and 0xA6–0xAF. The network block from 0x10 to 0x2F
            // has the same offsets as the MAC-prefixed items in DefMAC.
            DefFixed.Add("CharPause", new FentevoByteTableItem(0x01));
            DefFixed.Add("FTTextbox", new FentevoByteTableItem(0x02));
            DefFixed.Add("FTButtons", new FentevoByteTableItem(0x03));
            DefFixed.Add("KeypadChanged", new FentevoByteTableItem(0x04));
            DefFixed.Add("KeypadLevelOnReset", new FentevoByteTableItem(0x05));
            DefFixed.Add("LogLevel", new FentevoByteTableItem(0x06));
            DefFixed.Add("ProtocolRdrCh", new FentevoByteTableItem(0x08));
            DefFixed.Add("SpiderComCh", new FentevoByteTableItem(0x09));
            // These are three two-byte words at 0x0A, 0x0C and 0x0E, ending just before the
            // address block.
            DefFixed.Add("MinTouchLen", new FentevoByteTableItem(0x0A, "word", 2));
            DefFixed.Add("TemperatureCalibration", new FentevoByteTableItem(0x0C, "word", 2));
            DefFixed.Add("TemperatureLimit", new FentevoByteTableItem(0x0E, "word", 2));
            // Addresses use the "ip" type with four bytes each, the size of an IPv4 address.
            // Timeout and port fields between them are words.
            DefFixed.Add("IPV4Address", new FentevoByteTableItem(0x10, "ip", 4));
            DefFixed.Add("IPV4Netmask", new FentevoByteTableItem(0x14, "ip", 4));
            DefFixed.Add("IPV4NetTimeout", new FentevoByteTableItem(0x18, "word", 2));
            DefFixed.Add("IPV4NetPort", new FentevoByteTableItem(0x1A, "word", 2));
            DefFixed.Add("IPV4NetPort2", new FentevoByteTableItem(0x1C, "word", 2));
            DefFixed.Add("IPV4NetPort3", new FentevoByteTableItem(0x1E, "word", 2));
            DefFixed.Add("IPV4Gateway", new FentevoByteTableItem(0x20, "ip", 4));
            DefFixed.Add("IPV4DNS1", new FentevoByteTableItem(0x24, "ip", 4));
            DefFixed.Add("IPV4DNS2", new FentevoByteTableItem(0x28, "ip", 4));
            // Byte 0x2C holds seven single-bit flags in bits 0 to 6, with bit 7 unnamed. Byte 0x2D
            // uses only bits 0 to 2.
            DefFixed.Add("FlagsInvertedClock", new FentevoByteTableItem(0x2C, "byte", 1, "00000001"));
            DefFixed.Add("FlagsDHCP", new FentevoByteTableItem(0x2C, "byte", 1, "00000010"));
            DefFixed.Add("FlagsInvertedPixel", new FentevoByteTableItem(0x2C, "byte", 1, "00000100"));
            DefFixed.Add("FlagsCloudMode", new FentevoByteTableItem(0x2C, "byte", 1, "00001000"));
            DefFixed.Add("FlagsDisableV7", new FentevoByteTableItem(0x2C, "byte", 1, "00010000"));
            DefFixed.Add("FlagsShuffleKeys", new FentevoByteTableItem(0x2C, "byte", 1, "00100000"));
            DefFixed.Add("FlagsPeriodicGratuitousARP", new FentevoByteTableItem(0x2C, "byte", 1, "01000000"));
            DefFixed.Add("FlagsTemperatureRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000001"));
            DefFixed.Add("FlagsCurrentRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000010"));
            DefFixed.Add("FlagsVoltageRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000100"));
            DefFixed.Add("IPV4Free1", new FentevoByteTableItem(0x2E, "byte", 1));
            DefFixed.Add("IPV4NetEnable", new FentevoByteTableItem(0x2F, "byte", 1));

            // Three stream addresses at 0x30, 0x34 and 0x38 share the single stream port word at
            // 0x3C.
            DefFixed.Add("IPV4StreamAddress1", new FentevoByteTableItem(0x30, "ip", 4));
            DefFixed.Add("IPV4StreamAddress2", new FentevoByteTableItem(0x34, "ip", 4));
            DefFixed.Add("IPV4StreamAddress3", new FentevoByteTableItem(0x38, "ip", 4));
            DefFixed.Add("IPV4StreamNetPort", new FentevoByteTableItem(0x3C, "word", 2));

            // RTCCalibrationDiff is a word. RTCCalibrationDirection is the two low bits of 0x42,
            // values 0 to 3.
            DefFixed.Add("RTCCalibrationDiff", new FentevoByteTableItem(0x40, "word", 2));
            DefFixed.Add("RTCCalibrationDirection", new FentevoByteTableItem(0x42, "byte", 1, "00000011"));
            DefFixed.Add("CurrentLimit", new FentevoByteTableItem(0x44, "word", 2));
            DefFixed.Add("ScreenCalibrationX", new FentevoByteTableItem(0x46, "byte", 1));
            DefFixed.Add("ScreenCalibrationY", new FentevoByteTableItem(0x47, "byte", 1));
            DefFixed.Add("ScreenOffsetX", new FentevoByteTableItem(0x48, "byte", 1));
            DefFixed.Add("ScreenOffsetY", new FentevoByteTableItem(0x49, "byte", 1));
            DefFixed.Add("AudioVolume", new FentevoByteTableItem(0x4A, "byte", 1));
            DefFixed.Add("AudioNoise", new FentevoByteTableItem(0x4B));
            DefFixed.Add("Life", new FentevoByteTableItem(0x4C, "word", 2));
            DefFixed.Add("SystemSetupChecksum", new FentevoByteTableItem(0x4E, "word", 2));
            // Colors use the "color" type, four bytes each, packed from 0x50 to 0x6B.
            // ColorsApproved and ColorsRejected jump to 0x88 and 0x8C.
            DefFixed.Add("ColorsText", new FentevoByteTableItem(0x50, "color", 4));
            DefFixed.Add("ColorsBackground", new FentevoByteTableItem(0x54, "color", 4));
            DefFixed.Add("ColorsHighlight", new FentevoByteTableItem(0x58, "color", 4));
            DefFixed.Add("ColorsStatus", new FentevoByteTableItem(0x5C, "color", 4));
            DefFixed.Add("ColorsPassive", new FentevoByteTableItem(0x60, "color", 4));
            DefFixed.Add("ColorsIdle", new FentevoByteTableItem(0x64, "color", 4));
            DefFixed.Add("ColorsBlocked", new FentevoByteTableItem(0x68, "color", 4));
            DefFixed.Add("ColorsApproved", new FentevoByteTableItem(0x88, "color", 4));
            DefFixed.Add("ColorsRejected", new FentevoByteTableItem(0x8C, "color", 4));
            // From 0x90 come a card read/write mode byte, a spare byte, an address word and a
            // four-byte value, ending at 0x97.
            DefFixed.Add("CardRWMode", new FentevoByteTableItem(0x90, "byte", 1));
            DefFixed.Add("Free7", new FentevoByteTableItem(0x91));
            DefFixed.Add("CardDataAddress", new FentevoByteTableItem(0x92, "word", 2));
            DefFixed.Add("ValueForSubtraction", new FentevoByteTableItem(0x94, "long", 4));
            DefFixed.Add("WirelessPower", new FentevoByteTableItem(0xA0, "byte", 1));
            DefFixed.Add("WirelessChannel", new FentevoByteTableItem(0xA1, "byte", 1));
            DefFixed.Add("FingerSecurityLevel", new FentevoByteTableItem(0xA5, "byte", 1));
            // Sensing and backlight settings fill 0xB0 to 0xB7 with two words and then four single
            // bytes.
            DefFixed.Add("SenseZero", new FentevoByteTableItem(0xB0, "word", 2));
            DefFixed.Add("SenseFull", new FentevoByteTableItem(0xB2, "word", 2));
            DefFixed.Add("SenseInterval", new FentevoByteTableItem(0xB4, "byte", 1));
            DefFixed.Add("BacklightSensorThreshold", new FentevoByteTableItem(0xB5, "byte", 1));
            DefFixed.Add("BacklightBrightnessDay", new FentevoByteTableItem(0xB6, "byte", 1));
            DefFixed.Add("BacklightBrightnessNight", new FentevoByteTableItem(0xB7, "byte", 1));

            // DefEventMacros
            DefEventMacros.Add("EventMacro", new FentevoByteTableItem(0x00, "data", 0x100));

            // DefKeyTypes
            for (var keyType = 0; keyType < 0x80; keyType++)
            {
                // The loop builds 128 pairs (keyType 0 to 0x7F), two bytes each, for a 256-byte
                // layout. For example, KeyType5Enabled is bit 0 of byte 10 and KeyType5Function is
                // the whole of byte 11. Names use the decimal index, so the last pair is
                // KeyType127Enabled and KeyType127Function.
                DefKeyTypes.Add("KeyType" + keyType + "Enabled", new FentevoByteTableItem(keyType * 2 + 0, "byte", 1, "00000001"));
                DefKeyTypes.Add("KeyType" + keyType + "Function", new FentevoByteTableItem(keyType * 2 + 1, "byte", 1));
            }

            // DefScreenKeypad
            DefScreenKeypad.Add("SKbdFGColor", new FentevoByteTableItem(0x00, "long", 4));
            // The keypad button record spans 48 bytes, 0x00 to 0x2F. Its three colors are declared
            // as "long" four-byte values, not with the "color" type used in DefFixed.
            DefScreenKeypad.Add("SKbdTXTColor", new FentevoByteTableItem(0x04, "long", 4));
            DefScreenKeypad.Add("SKbdBrdColor", new FentevoByteTableItem(0x08, "long", 4));
            DefScreenKeypad.Add("SKbdButtonType", new FentevoByteTableItem(0x0C, "byte", 1));
            // Byte 0x0D packs a two-bit orientation in bits 0 and 1, two single flags in bits 2
            // and 3, and a two-bit image field in bits 4 and 5.
            DefScreenKeypad.Add("SKbdFlagsOrientation", new FentevoByteTableItem(0x0D, "byte", 1, "00000011"));
            DefScreenKeypad.Add("SKbdFlagsBorder", new FentevoByteTableItem(0x0D, "byte", 1, "00000100"));
            DefScreenKeypad.Add("SKbdFlagsPressed", new FentevoByteTableItem(0x0D, "byte", 1, "00001000"));
            DefScreenKeypad.Add("SKbdFlagsImage", new FentevoByteTableItem(0x0D, "byte", 1, "00110000"));
            // Position and size are words from 0x0E to 0x15, followed by single-byte text,
            // character, key and function codes from 0x16 to 0x19.
            DefScreenKeypad.Add("SKbdPosX", new FentevoByteTableItem(0x0E, "word", 2));
            DefScreenKeypad.Add("SKbdPosY", new FentevoByteTableItem(0x10, "word", 2));
            DefScreenKeypad.Add("SKbdLenX", new FentevoByteTableItem(0x12, "word", 2));
            DefScreenKeypad.Add("SKbdLenY", new FentevoByteTableItem(0x14, "word", 2));
            DefScreenKeypad.Add("SKbdTextNum", new FentevoByteTableItem(0x16, "byte", 1));
            DefScreenKeypad.Add("SKbdCharCode", new FentevoByteTableItem(0x17, "byte", 1));
            DefScreenKeypad.Add("SKbdKeyCode", new FentevoByteTableItem(0x18, "byte", 1));
            DefScreenKeypad.Add("SKbdBtnFunction", new FentevoByteTableItem(0x19, "byte", 1));
            // Text offset words sit at 0x1A and 0x1C, then font and spacing bytes run up to 0x22.
            DefScreenKeypad.Add("SKbdTxtOffsetX", new FentevoByteTableItem(0x1A, "word", 2));
            DefScreenKeypad.Add("SKbdTxtOffsetY", new FentevoByteTableItem(0x1C, "word", 2));
            DefScreenKeypad.Add("SKbdFontPixelsX", new FentevoByteTableItem(0x1E, "byte", 1));
            DefScreenKeypad.Add("SKbdFontPixelsY", new FentevoByteTableItem(0x1F, "byte", 1));
            DefScreenKeypad.Add("SKbdFontThikness", new FentevoByteTableItem(0x20, "byte", 1));
            DefScreenKeypad.Add("SKbdCharSpacingX", new FentevoByteTableItem(0x21, "byte", 1));
            DefScreenKeypad.Add("SKbdCharSpacingY", new FentevoByteTableItem(0x22, "byte", 1));
            // Bytes 0x23 to 0x2B name keypad levels, an event, a parameter, and image and sound
            // numbers. Four spare bytes close the record.
            DefScreenKeypad.Add("SKbdNewKeypadLevel", new FentevoByteTableItem(0x23, "byte", 1));
            DefScreenKeypad.Add("SKbdKeypadLevel", new FentevoByteTableItem(0x24, "byte", 1));
            DefScreenKeypad.Add("SKbdEventNumber", new FentevoByteTableItem(0x25, "byte", 1));
            DefScreenKeypad.Add("SKbdParameter0", new FentevoByteTableItem(0x26, "byte", 1));
            DefScreenKeypad.Add("SKbdImageNumber", new FentevoByteTableItem(0x27, "byte", 1));
            DefScreenKeypad.Add("SKbdSoundNumber", new FentevoByteTableItem(0x28, "byte", 1));
            DefScreenKeypad.Add("SKbdImageANumber", new FentevoByteTableItem(0x29, "byte", 1));
            DefScreenKeypad.Add("SKbdImageBNumber", new FentevoByteTableItem(0x2A, "byte", 1));
            DefScreenKeypad.Add("SKbdImageCNumber", new FentevoByteTableItem(0x2B, "byte", 1));
            DefScreenKeypad.Add("SKbdFree", new FentevoByteTableItem(0x2C, "data", 4));

            // DefStatus
            DefStatus.Add("NewEventOffset", new FentevoByteTableItem(0x00, "long", 4));
            // The status record spans 15 bytes, 0x00 to 0x0E. DefApplication is filled from this
            // table's dictionary further down, so items added here before that point also appear
            // there at the same offsets.
            DefStatus.Add("LastEventOffset", new FentevoByteTableItem(0x04, "long", 4));
            // AllInput is a word over 0x08 and 0x09, and Input0 to Input15 are its bits. Input n
            // sits in byte 0x08 + n / 8 at bit n % 8, and the fifth argument is that bit index, so
            // Input10 is bit 2 of 0x09.
            DefStatus.Add("AllInput", new FentevoByteTableItem(0x08, "word", 2));
            DefStatus.Add("Input0", new FentevoByteTableItem(0x08, "byte", 1, "00000001"));
            DefStatus.Add("Input1", new FentevoByteTableItem(0x08, "byte", 1, "00000010", 1));
            DefStatus.Add("Input2", new FentevoByteTableItem(0x08, "byte", 1, "00000100", 2));
            DefStatus.Add("Input3", new FentevoByteTableItem(0x08, "byte", 1, "00001000", 3));
            DefStatus.Add("Input4", new FentevoByteTableItem(0x08, "byte", 1, "00010000", 4));
            DefStatus.Add("Input5", new FentevoByteTableItem(0x08, "byte", 1, "00100000", 5));
            DefStatus.Add("Input6", new FentevoByteTableItem(0x08, "byte", 1, "01000000", 6));
            DefStatus.Add("Input7", new FentevoByteTableItem(0x08, "byte", 1, "10000000", 7));
            DefStatus.Add("Input8", new FentevoByteTableItem(0x09, "byte", 1, "00000001"));
            DefStatus.Add("Input9", new FentevoByteTableItem(0x09, "byte", 1, "00000010", 1));
            DefStatus.Add("Input10", new FentevoByteTableItem(0x09, "byte", 1, "00000100", 2));
            DefStatus.Add("Input11", new FentevoByteTableItem(0x09, "byte", 1, "00001000", 3));
            DefStatus.Add("Input12", new FentevoByteTableItem(0x09, "byte", 1, "00010000", 4));
            DefStatus.Add("Input13", new FentevoByteTableItem(0x09, "byte", 1, "00100000", 5));
            DefStatus.Add("Input14", new FentevoByteTableItem(0x09, "byte", 1, "01000000", 6));
            DefStatus.Add("Input15", new FentevoByteTableItem(0x09, "byte", 1, "10000000", 7));
            // Each byte from 0x0A to 0x0E is first named whole, as AllOutput, AllReaderBlocked,
            // AllBreakIn, AllOutputUnlocked and AllEventStatus. Each is then split into eight
            // one-bit items numbered 0 to 7 by bit position.
            DefStatus.Add("AllOutput", new FentevoByteTableItem(0x0A));
            DefStatus.Add("OutputActive0", new FentevoByteTableItem(0x0A, "byte", 1, "00000001"));
            DefStatus.Add("OutputActive1", new FentevoByteTableItem(0x0A, "byte", 1, "00000010", 1));
            DefStatus.Add("OutputActive2", new FentevoByteTableItem(0x0A, "byte", 1, "00000100", 2));
            DefStatus.Add("OutputActive3", new FentevoByteTableItem(0x0A, "byte", 1, "00001000", 3));
            DefStatus.Add("OutputActive4", new FentevoByteTableItem(0x0A, "byte", 1, "00010000", 4));
            DefStatus.Add("OutputActive5", new FentevoByteTableItem(0x0A, "byte", 1, "00100000", 5));
            DefStatus.Add("OutputActive6", new FentevoByteTableItem(0x0A, "byte", 1, "01000000", 6));
            DefStatus.Add("OutputActive7", new FentevoByteTableItem(0x0A, "byte", 1, "10000000", 7));
            DefStatus.Add("AllReaderBlocked", new FentevoByteTableItem(0x0B));
            DefStatus.Add("ReaderBlocked0", new FentevoByteTableItem(0x0B, "byte", 1, "00000001"));
            DefStatus.Add("ReaderBlocked1", new FentevoByteTableItem(0x0B, "byte", 1, "00000010", 1));
            DefStatus.Add("ReaderBlocked2", new FentevoByteTableItem(0x0B, "byte", 1, "00000100", 2));
            DefStatus.Add("ReaderBlocked3", new FentevoByteTableItem(0x0B, "byte", 1, "00001000", 3));
            DefStatus.Add("ReaderBlocked4", new FentevoByteTableItem(0x0B, "byte", 1, "00010000", 4));
            DefStatus.Add("ReaderBlocked5", new FentevoByteTableItem(0x0B, "byte", 1, "00100000", 5));
            DefStatus.Add("ReaderBlocked6", new FentevoByteTableItem(0x0B, "byte", 1, "01000000", 6));
            DefStatus.Add("ReaderBlocked7", new FentevoByteTableItem(0x0B, "byte", 1, "10000000", 7));
            DefStatus.Add("AllBreakIn", new FentevoByteTableItem(0x0C));
            DefStatus.Add("BreakIn0", new FentevoByteTableItem(0x0C, "byte", 1, "00000001"));
            DefStatus.Add("BreakIn1", new FentevoByteTableItem(0x0C, "byte", 1, "00000010", 1));
            DefStatus.Add("BreakIn2", new FentevoByteTableItem(0x0C, "byte", 1, "00000100", 2));
            DefStatus.Add("BreakIn3", new FentevoByteTableItem(0x0C, "byte", 1, "00001000", 3));
            DefStatus.Add("BreakIn4", new FentevoByteTableItem(0x0C, "byte", 1, "00010000", 4));
            DefStatus.Add("BreakIn5", new FentevoByteTableItem(0x0C, "byte", 1, "00100000", 5));
            DefStatus.Add("BreakIn6", new FentevoByteTableItem(0x0C, "byte", 1, "01000000", 6));
            DefStatus.Add("BreakIn7", new FentevoByteTableItem(0x0C, "byte", 1, "10000000", 7));
            DefStatus.Add("AllOutputUnlocked", new FentevoByteTableItem(0x0D));
            DefStatus.Add("OutputUnlocked0", new FentevoByteTableItem(0x0D, "byte", 1, "00000001"));
            DefStatus.Add("OutputUnlocked1", new FentevoByteTableItem(0x0D, "byte", 1, "00000010", 1));
            DefStatus.Add("OutputUnlocked2", new FentevoByteTableItem(0x0D, "byte", 1, "00000100", 2));
            DefStatus.Add("OutputUnlocked3", new FentevoByteTableItem(0x0D, "byte", 1, "00001000", 3));
            DefStatus.Add("OutputUnlocked4", new FentevoByteTableItem(0x0D, "byte", 1, "00010000", 4));
            DefStatus.Add("OutputUnlocked5", new FentevoByteTableItem(0x0D, "byte", 1, "00100000", 5));
            DefStatus.Add("OutputUnlocked6", new FentevoByteTableItem(0x0D, "byte", 1, "01000000", 6));
            DefStatus.Add("OutputUnlocked7", new FentevoByteTableItem(0x0D, "byte", 1, "10000000", 7));
            DefStatus.Add("AllEventStatus", new FentevoByteTableItem(0x0E));
            DefStatus.Add("EventStatus0", new FentevoByteTableItem(0x0E, "byte", 1, "00000001"));
            DefStatus.Add("EventStatus1", new FentevoByteTableItem(0x0E, "byte", 1, "00000010"));
            DefStatus.Add("EventStatus2", new FentevoByteTableItem(0x0E, "byte", 1, "00000100"));
            DefStatus.Add("EventStatus3", new FentevoByteTableItem(0x0E, "byte", 1, "00001000"));
            DefStatus.Add("EventStatus4", new FentevoByteTableItem(0x0E, "byte", 1, "00010000"));
            DefStatus.Add("EventStatus5", new FentevoByteTableItem(0x0E, "byte", 1, "00100000"));
            DefStatus.Add("EventStatus6", new FentevoByteTableItem(0x0E, "byte", 1, "01000000"));
            DefStatus.Add("EventStatus7", new FentevoByteTableItem(0x0E, "byte", 1, "10000000"));

            // DefApplication
            DefApplication.Add(DefStatus.GetDictionary());
            // The line above placed every DefStatus item at its own offset, 0x00 to 0x0E, so it
            // must run after DefStatus is filled. The items from here continue the record at 0x0F.
            DefApplication.Add("UserFlagsWakeUp", new FentevoByteTableItem(0x0F, "byte", 1, "00000001"));
            // Power supply and temperature readings are four-byte longs at 0x10, 0x14 and 0x18.
            // Version fields follow at 0x1C to 0x1F.
            DefApplication.Add("PowerSupplyVoltage", new FentevoByteTableItem(0x10, "long", 4));
            DefApplication.Add("PowerSupplyCurrent", new FentevoByteTableItem(0x14, "long", 4));
            DefApplication.Add("InsideBoxTemperature", new FentevoByteTableItem(0x18, "long", 4));
            DefApplication.Add("VersionMajor", new FentevoByteTableItem(0x1C));
            DefApplication.Add("BuildVersion", new FentevoByteTableItem(0x1D));
            DefApplication.Add("VersionMinor", new FentevoByteTableItem(0x1E, "word", 2));
            // Model, software fuses and hardware fuses are four-byte data blocks, and the
            // single-bit Fuse items are views into their first bytes. Software fuse bits sit in
            // 0x24, and hardware fuse bits in 0x28 and 0x29. Bytes 0x25 to 0x27 and 0x2A to 0x2B
            // are covered only by the whole-block items.
            DefApplication.Add("Model", new FentevoByteTableItem(0x20, "data", 4));
            DefApplication.Add("SoftwareFuses", new FentevoByteTableItem(0x24, "data", 4));
            DefApplication.Add("FuseSpider", new FentevoByteTableItem(0x24, "byte", 1, "00000001"));
            DefApplication.Add("FuseWibra", new FentevoByteTableItem(0x24, "byte", 1, "00000010"));
            DefApplication.Add("FuseNFC", new FentevoByteTableItem(0x24, "byte", 1, "00000100"));
            DefApplication.Add("Fuse3PRO", new FentevoByteTableItem(0x24, "byte", 1, "00001000"));
            DefApplication.Add("FuseAudio", new FentevoByteTableItem(0x24, "byte", 1, "00010000"));
            DefApplication.Add("FuseHID", new FentevoByteTableItem(0x24, "byte", 1, "00100000"));
            DefApplication.Add("FusePLC7NE", new FentevoByteTableItem(0x24, "byte", 1, "01000000"));
            DefApplication.Add("HardwareFuses", new FentevoByteTableItem(0x28, "data", 4));
            DefApplication.Add("FuseNetwork", new FentevoByteTableItem(0x28, "byte", 1, "00000001"));
            DefApplication.Add("FuseTemperature", new FentevoByteTableItem(0x28, "byte", 1, "00000010"));
            DefApplication.Add("FuseAcceleration", new FentevoByteTableItem(0x28, "byte", 1, "00000100"));
            DefApplication.Add("FuseHumidity", new FentevoByteTableItem(0x28, "byte", 1, "00001000"));
            DefApplication.Add("FusePIR", new FentevoByteTableItem(0x28, "byte", 1, "00010000"));
            DefApplication.Add("FuseGas", new FentevoByteTableItem(0x28, "byte", 1, "00100000"));
            DefApplication.Add("FuseGPS", new FentevoByteTableItem(0x28, "byte", 1, "01000000"));
            DefApplication.Add("FuseWiFi", new FentevoByteTableItem(0x28, "byte", 1, "10000000"));
            DefApplication.Add("FuseBluetooth", new FentevoByteTableItem(0x29, "byte", 1, "00000001"));
            DefApplication.Add("FuseSSD1325", new FentevoByteTableItem(0x29, "byte", 1, "00000010"));
            DefApplication.Add("FuseSuprema", new FentevoByteTableItem(0x29, "byte", 1, "00000100"));
            DefApplication.Add("FuseSSD1309", new FentevoByteTableItem(0x29, "byte", 1, "00001000"));
            DefApplication.Add("FuseFT5436", new FentevoByteTableItem(0x29, "byte", 1, "00010000"));
            // MACAddress uses the six-byte "mac" type at 0x30, like DefMAC's MACAddress at offset
            // 0.
            DefApplication.Add("MACAddress", new FentevoByteTableItem(0x30, "mac", 6));
            DefApplication.Add("Company", new FentevoByteTableItem(0x38, "word", 2));
            // Address, device type and device subtype reuse names from DefSystem's first three
            // bytes, but here they sit at 0x40 to 0x43. Each table must be read with its own
            // layout.
            DefApplication.Add("Address", new FentevoByteTableItem(0x40));
            DefApplication.Add("DeviceType", new FentevoByteTableItem(0x42));
            DefApplication.Add("DeviceSubtype", new FentevoByteTableItem(0x43));
            // The last card is stored as a high long at 0x44 and a low long at 0x48. The reader
            // byte and three accelerometer bytes then fill 0x4C to 0x4F.
            DefApplication.Add("LastCardH", new FentevoByteTableItem(0x44, "long", 4));
            DefApplication.Add("LastCardL", new FentevoByteTableItem(0x48, "long", 4));
            DefApplication.Add("Reader", new FentevoByteTableItem(0x4C));
            DefApplication.Add("AccelerometerX", new FentevoByteTableItem(0x4D));
            DefApplication.Add("AccelerometerY", new FentevoByteTableItem(0x4E));
            DefApplication.Add("AccelerometerZ", new FentevoByteTableItem(0x4F));
            // Four longs fill 0x60 to 0x6F, and bytes 0x50 to 0x5F have no name. Controller flag
            // bits follow in 0x70 (bits 0 and 1), then a whole spare byte at 0x71 and the last
            // system error at 0x72.
            DefApplication.Add("PresentCounter", new FentevoByteTableItem(0x60, "long", 4));
            DefApplication.Add("Counter1", new FentevoByteTableItem(0x64, "long", 4));
            DefApplication.Add("Counter2", new FentevoByteTableItem(0x68, "long", 4));
            DefApplication.Add("Counter3", new FentevoByteTableItem(0x6C, "long", 4));
            DefApplication.Add("ControllerFlagsRTCBatteryWasEmpty", new FentevoByteTableItem(0x70, "byte", 1, "00000001"));
            DefApplication.Add("ControllerFlagsFirmwareError", new FentevoByteTableItem(0x70, "byte", 1, "00000010"));
            DefApplication.Add("ControllerFlagsFree", new FentevoByteTableItem(0x71));
            DefApplication.Add("LastSystemError", new FentevoByteTableItem(0x72));

            // DefSensorStatus
            DefSensorStatus.Add("Temperature", new FentevoByteTableItem(0x00, "word", 2));
            // The sensor status record holds six words from 0x00 to 0x0B. The loop below copies
            // each one into DefApplication, 0x80 higher.
            DefSensorStatus.Add("Humidity", new FentevoByteTableItem(0x02, "word", 2));
            DefSensorStatus.Add("BoxTemperature", new FentevoByteTableItem(0x04, "word", 2));
            DefSensorStatus.Add("Current", new FentevoByteTableItem(0x06, "word", 2));
            DefSensorStatus.Add("Voltage", new FentevoByteTableItem(0x08, "word", 2));
            DefSensorStatus.Add("GasLevel", new FentevoByteTableItem(0x0A, "word", 2));
            // DefApplication
            foreach (KeyValuePair<string, FentevoByteTableItem> p in DefSensorStatus.GetDictionary())
            {
                // A new item is built from the source item's address, type, length and mask
                // instead of reusing it. The SetAddress call below therefore moves only the
                // DefApplication copy, and DefSensorStatus keeps its offsets from 0x00.
                KeyValuePair<string, FentevoByteTableItem> nItem = new KeyValuePair<string, FentevoByteTableItem>(p.Key, new FentevoByteTableItem(p.Value.GetAddress(), p.Value.GetType(), p.Value.GetLength(), p.Value.GetMask()));
                // Shifts the copy by OFFSET_APPLICATION_SENSORS: Temperature moves from 0x00 to
                // 0x80, and GasLevel from 0x0A to 0x8A.
                nItem.Value.SetAddress(OFFSET_APPLICATION_SENSORS + p.Value.GetAddress());
                // Keys stay the same as in DefSensorStatus. None of the six matches a name already
                // in DefApplication at this point.
                DefApplication.Add(nItem.Key, nItem.Value);
            }

            // Each of the sixteen IR sensor words is added twice. DefIRSensorMatrix gets it at
            // sensor × 2 (0x00 to 0x1E), and DefApplication at 0x90 + sensor × 2, so IRSensor15
            // sits at 0x90 + 30 = 0xAE. Names count from IRSensor0.
            for (var sensor = 0; sensor < 16; sensor++)
            {
                DefIRSensorMatrix.Add("IRSensor" + sensor, new FentevoByteTableItem(sensor * 2, "word", 2));
                DefApplication.Add("IRSensor" + sensor, new FentevoByteTableItem(OFFSET_APPLICATION_IR_SENSORS + (sensor * 2), "word", 2));
            }

            // The commercial name fields run from 0xD0 to 0xDB: a three-byte data item, then nine
            // single bytes.
            DefApplication.Add("CommercialName_Name", new FentevoByteTableItem(0xD0, "data", 3));                    // 208: first four chars of name, except 'V'
            DefApplication.Add("CommercialName_Communication", new FentevoByteTableItem(0xD3, "byte", 1));       // 211: A= Fentevo Ethernet, D=Fentevo V BLE, K=FentevoSI/KM300, L=Fentevo BLE, T=Fentevo Ethernet+2LCD, U=Fentevo+BLE, Y=Fentevo Y485
            DefApplication.Add("CommercialName_Case", new FentevoByteTableItem(0xD4, "byte", 1));                // 212: 0 - No Case, 1 - Black Box, 2 - 3U case, 3 - 12s case, 4 - Tactis Case, 5 - 3M box, 6 - 12m box, ' ' – BOX
            DefApplication.Add("CommercialName_Output", new FentevoByteTableItem(0xD5, "byte", 1));              // 213: 0 - Relay, 250 - Semiconductor, ' ' – Relay
            DefApplication.Add("CommercialName_Family", new FentevoByteTableItem(0xD6, "byte", 1));              // 214: 'J' is for Fentevo controllers
            DefApplication.Add("CommercialName_SubType", new FentevoByteTableItem(0xD7, "byte", 1));             // 215: ' ', 'C' Lite, 'P' Premium
            DefApplication.Add("CommercialName_Card", new FentevoByteTableItem(0xD8, "byte", 1));                // 216: 0-ECOready,1-MF,3 - MF+NFC, 4 – NFC, 8 - Xchange+NFC
            DefApplication.Add("CommercialName_DeviceType", new FentevoByteTableItem(0xD9, "byte", 1));          // 217=Building Automation=ENC; Multi-purpose=CN, Loops=AN, Lift=LN, Global Net=CN-G, Aggregator=AG
            DefApplication.Add("CommercialName_SubdeviceType", new FentevoByteTableItem(0xDA, "byte", 1));       // 218=Building Automation=ENC-A (Advance), (91=lift), Global Net=CN-G, Aggregator=AG E.G. (0)=AN-MM
            DefApplication.Add("CommercialName_Processor", new FentevoByteTableItem(0xDB, "byte", 1));           // 219=processor (or 255): 0-Cortex M3,1-Cortex M4,2-Cortex M7-1,3-Cortex M7-2)
            // A second identification block runs from 0xE0 to 0xF1: four data bytes, two longs,
            // two single bytes and two words.
            DefApplication.Add("CN2_dname", new FentevoByteTableItem(0xE0, "data", 4));            // 224 System Name
            DefApplication.Add("CN2_did", new FentevoByteTableItem(0xE4, "long", 4));            // 228 MAC Address same as for Hardware Fuses record
            DefApplication.Add("CN2_dser", new FentevoByteTableItem(0xE8, "long", 4));            // 232 Serial (SN)
            DefApplication.Add("CN2_dhw", new FentevoByteTableItem(0xEC, "byte", 1));               // 236 Hardware Version (HwV)
            DefApplication.Add("CN2_dgen", new FentevoByteTableItem(0xED, "byte", 1));              // 237 Generation (Gen)
            DefApplication.Add("CN2_dsw", new FentevoByteTableItem(0xEE, "word", 2));            // 238 Software Version (SwV.SwBuild)
            DefApplication.Add("CN2_dssw", new FentevoByteTableItem(0xF0, "word", 2));            // 240 Subsoftware Version (SwV.SwBuild.SubswVmSubswBuild)

            // DefScreenText
            DefScreenText.Add("Seconds", new FentevoByteTableItem(0x00));
            // The screen text record is 256 bytes. A 16-byte header runs from 0x00 to 0x0F, with
            // seven spare bytes from 0x09, and 240 bytes of text follow from 0x10.
            DefScreenText.Add("WriteToScreen", new FentevoByteTableItem(0x01));
            DefScreenText.Add("PosX", new FentevoByteTableItem(0x02));
            DefScreenText.Add("PosY", new FentevoByteTableItem(0x03));
            DefScreenText.Add("Clear", new FentevoByteTableItem(0x04));
            DefScreenText.Add("BuzzerPulse", new FentevoByteTableItem(0x05));
            DefScreenText.Add("BuzzerPause", new FentevoByteTableItem(0x06));
            DefScreenText.Add("BuzzerRepeat", new FentevoByteTableItem(0x07));
            DefScreenText.Add("Color", new FentevoByteTableItem(0x08));
            DefScreenText.Add("Free", new FentevoByteTableItem(0x09, "data", 7));
            DefScreenText.Add("Text", new FentevoByteTableItem(0x10, "data", 240));

            // DefDateTime
            DefDateTime.Add("Year", new FentevoByteTableItem(0x00, "word", 2));
            // The year is a word at 0x00. Single bytes for month, day, hour, minute, second and
            // day of week follow, ending at 0x07. DefSensorRecord uses the same first six bytes
            // for its timestamp.
            DefDateTime.Add("Month", new FentevoByteTableItem(0x02));
            DefDateTime.Add("Day", new FentevoByteTableItem(0x03));
            DefDateTime.Add("Hour", new FentevoByteTableItem(0x04));
            DefDateTime.Add("Minute", new FentevoByteTableItem(0x05));
            DefDateTime.Add("Second", new FentevoByteTableItem(0x06));
            DefDateTime.Add("DayOfWeek", new FentevoByteTableItem(0x07));

            // DefExecute
            DefExecute.Add("Reader", new FentevoByteTableItem(0x00));
            // The execute record has a reader byte at 0x00, a function byte at 0x01 and two flag
            // bits in 0x02, then two event-offset longs at 0x04 and 0x08. DefStatus uses the same
            // offset names at 0x00 and 0x04, so the two records are not interchangeable.
            DefExecute.Add("Function", new FentevoByteTableItem(0x01));
            DefExecute.Add("FlagsSetNewEventOffset", new FentevoByteTableItem(0x02, "byte", 1, "00000001"));
            DefExecute.Add("FlagsSetLastEventOffset", new FentevoByteTableItem(0x02, "byte", 1, "00000010"));
            DefExecute.Add("NewEventOffset", new FentevoByteTableItem(0x04, "long", 4));
            DefExecute.Add("LastEventOffset", new FentevoByteTableItem(0x08, "long", 4));

            // DefEvent
            DefEvent.Add("Card", new FentevoByteTableItem(0x00, "long", 4));
            // The event record is 16 bytes. Byte 0x09 splits into three fields that cover all its
            // bits: ReadByPC in bit 7, a three-bit HwEventType in bits 4 to 6, and a four-bit
            // CardIdType (0 to 15) in bits 0 to 3.
            DefEvent.Add("CardExtended", new FentevoByteTableItem(0x04, "long", 4));
            DefEvent.Add("Event", new FentevoByteTableItem(0x08));
            DefEvent.Add("ReadByPC", new FentevoByteTableItem(0x09, "byte", 1, "10000000"));
            DefEvent.Add("HwEventType", new FentevoByteTableItem(0x09, "byte", 1, "01110000"));
            DefEvent.Add("CardIdType", new FentevoByteTableItem(0x09, "byte", 1, "00001111"));
            DefEvent.Add("Date", new FentevoByteTableItem(0x0A, "word", 2));

            // The time is a word at 0x0C plus the top bit of 0x0E. Reader takes the low seven bits
            // of that same byte below, so reader numbers range from 0 to 127.
            DefEvent.Add("TimeUpper", new FentevoByteTableItem(0x0C, "word", 2));
            DefEvent.Add("TimeLower", new FentevoByteTableItem(0x0E, "byte", 1, "10000000"));


            DefEvent.Add("Reader", new FentevoByteTableItem(0x0E, "byte", 1, "01111111"));
            // TAKey takes the record's last byte, 0x0F.
            DefEvent.Add("TAKey", new FentevoByteTableItem(0x0F, "byte", 1));

            // DefNames
            DefNames.Add("NameData", new FentevoByteTableItem(0x00, "data", 64));

            // DefKeys
            DefKeys.Add("Key3PROCurrent", new FentevoByteTableItem(0x00, "data", 32));
            // The keys record holds nine 32-byte slots from 0x00 to 0x11F, then three 16-byte
            // fields up to 0x14F.
            DefKeys.Add("Key3PROOld", new FentevoByteTableItem(0x20, "data", 32));
            DefKeys.Add("Key3PRODefault", new FentevoByteTableItem(0x40, "data", 32));
            DefKeys.Add("KeyMobile", new FentevoByteTableItem(0x60, "data", 32));
            DefKeys.Add("KeyFree1", new FentevoByteTableItem(0x80, "data", 32));
            DefKeys.Add("KeyFree2", new FentevoByteTableItem(0xA0, "data", 32));
            DefKeys.Add("KeyV9Current", new FentevoByteTableItem(0xC0, "data", 32));
            DefKeys.Add("KeyV9Old", new FentevoByteTableItem(0xE0, "data", 32));
            DefKeys.Add("KeyV9Default", new FentevoByteTableItem(0x100, "data", 32));
            DefKeys.Add("WifiSSID", new FentevoByteTableItem(0x120, "data", 16));
            DefKeys.Add("WifiPassword", new FentevoByteTableItem(0x130, "data", 16));
            DefKeys.Add("KeyThirdParty", new FentevoByteTableItem(0x140, "data", 16));

            // DefMAC
            DefMAC.Add("MACAddress", new FentevoByteTableItem(0x00, "mac", 6));
            // The MAC record starts with a six-byte address and six spare bytes. Calibration and
            // table version fields follow from 0x0C to 0x0F.
            DefMAC.Add("MACFree", new FentevoByteTableItem(0x06, "data", 6));
            DefMAC.Add("MACRFIDAntennaCalibration", new FentevoByteTableItem(0x0C, "byte", 1));
            DefMAC.Add("MACTblBuildVersion", new FentevoByteTableItem(0x0D, "byte", 1));
            DefMAC.Add("MACTblVersionMinor", new FentevoByteTableItem(0x0E, "word", 2));

            // From 0x10 to 0x2F the record repeats DefFixed's network block, offset for offset,
            // under MAC-prefixed names. A field found at one offset in DefFixed is therefore at
            // the same offset here.
            DefMAC.Add("MACIPV4Address", new FentevoByteTableItem(0x10, "ip", 4));
            DefMAC.Add("MACIPV4Netmask", new FentevoByteTableItem(0x14, "ip", 4));
            DefMAC.Add("MACIPV4NetTimeout", new FentevoByteTableItem(0x18, "word", 2));
            DefMAC.Add("MACIPV4NetPort", new FentevoByteTableItem(0x1A, "word", 2));
            DefMAC.Add("MACIPV4NetPort2", new FentevoByteTableItem(0x1C, "word", 2));
            DefMAC.Add("MACIPV4NetPort3", new FentevoByteTableItem(0x1E, "word", 2));
            DefMAC.Add("MACIPV4Gateway", new FentevoByteTableItem(0x20, "ip", 4));
            DefMAC.Add("MACIPV4DNS1", new FentevoByteTableItem(0x24, "ip", 4));
            DefMAC.Add("MACIPV4DNS2", new FentevoByteTableItem(0x28, "ip", 4));
            DefMAC.Add("MACFlagsInvertedClock", new FentevoByteTableItem(0x2C, "byte", 1, "00000001"));
            DefMAC.Add("MACFlagsDHCP", new FentevoByteTableItem(0x2C, "byte", 1, "00000010"));
            DefMAC.Add("MACFlagsInvertedPixel", new FentevoByteTableItem(0x2C, "byte", 1, "00000100"));
            DefMAC.Add("MACFlagsCloudMode", new FentevoByteTableItem(0x2C, "byte", 1, "00001000"));
            DefMAC.Add("MACFlagsDisableV7", new FentevoByteTableItem(0x2C, "byte", 1, "00010000"));
            DefMAC.Add("MACFlagsShuffleKeys", new FentevoByteTableItem(0x2C, "byte", 1, "00100000"));
            DefMAC.Add("MACFlagsPeriodicGratuitousARP", new FentevoByteTableItem(0x2C, "byte", 1, "01000000"));
            DefMAC.Add("MACFlagsTemperatureRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000001"));
            DefMAC.Add("MACFlagsCurrentRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000010"));
            DefMAC.Add("MACFlagsVoltageRecording", new FentevoByteTableItem(0x2D, "byte", 1, "00000100"));
            // MACFlagsFree names the whole byte 0x2D, which also holds the three recording bits
            // named just above.
            DefMAC.Add("MACFlagsFree", new FentevoByteTableItem(0x2D, "byte", 1));
            DefMAC.Add("MACIPV4Free1", new FentevoByteTableItem(0x2E, "byte", 1));
            DefMAC.Add("MACIPV4NetEnable", new FentevoByteTableItem(0x2F, "byte", 1));

            // DefRecords
            DefRecords.Add("FingerStatus", new FentevoByteTableItem(0x00, "data", 0x40));
            // Finger status takes 0x40 bytes from 0x00, card status 0x80 bytes from 0x40, and
            // record data 0x400 bytes from 0x80. These start offsets match the OFFSET_RECORDS_*
            // constants.
            DefRecords.Add("CardStatus", new FentevoByteTableItem(0x40, "data", 0x80));
            DefRecords.Add("RecordData", new FentevoByteTableItem(0x80, "data", 0x400));

            // DefFingerData
            DefFingerData.Add("FingerRecordData", new FentevoByteTableItem(0x00, "data", 0x400));

            // DefCardStatus
            DefCardStatus.Add("RWCNewCard", new FentevoByteTableItem(0x00, "byte", 1, "00000001"));
            // The card status record is 64 bytes. Byte 0x00 holds eight single status bits, byte
            // 0x01 is named whole as spare, and an error word follows at 0x02.
            DefCardStatus.Add("RWCCardPresent", new FentevoByteTableItem(0x00, "byte", 1, "00000010"));
            DefCardStatus.Add("RWCReadCard", new FentevoByteTableItem(0x00, "byte", 1, "00000100"));
            DefCardStatus.Add("RWCWriteCard", new FentevoByteTableItem(0x00, "byte", 1, "00001000"));
            DefCardStatus.Add("RWCBusy", new FentevoByteTableItem(0x00, "byte", 1, "00010000"));
            DefCardStatus.Add("RWCBccError", new FentevoByteTableItem(0x00, "byte", 1, "00100000"));
            DefCardStatus.Add("RWCChangeKey", new FentevoByteTableItem(0x00, "byte", 1, "01000000"));
            DefCardStatus.Add("RWCError", new FentevoByteTableItem(0x00, "byte", 1, "10000000"));
            DefCardStatus.Add("RWCStatusFree", new FentevoByteTableItem(0x01, "byte", 1, "11111111"));
            DefCardStatus.Add("RWCErrorCode", new FentevoByteTableItem(0x02, "word", 2));
            // Card numbers are split into low and high longs, both for the current card (0x04,
            // 0x08) and for the requested one (0x0C, 0x10).
            DefCardStatus.Add("RWCCardNumLow", new FentevoByteTableItem(0x04, "long", 4));
            DefCardStatus.Add("RWCCardNumHi", new FentevoByteTableItem(0x08, "long", 4));
            DefCardStatus.Add("RWCReqCardNumLow", new FentevoByteTableItem(0x0C, "long", 4));
            DefCardStatus.Add("RWCReqCardNumHi", new FentevoByteTableItem(0x10, "long", 4));
            DefCardStatus.Add("RWCAddress", new FentevoByteTableItem(0x14, "long", 4));
            DefCardStatus.Add("RWCLength", new FentevoByteTableItem(0x18, "long", 4));
            DefCardStatus.Add("RWCKeyNr", new FentevoByteTableItem(0x1C, "byte", 1));
            DefCardStatus.Add("RWCCardType", new FentevoByteTableItem(0x1D, "byte", 1));
            // Byte 0x1E holds a seven-bit file number (0 to 127) in bits 0 to 6. A one-bit file
            // type sits in bit 7 and is passed with shift 7.
            DefCardStatus.Add("RWCCardFile", new FentevoByteTableItem(0x1E, "byte", 1, "01111111"));
            DefCardStatus.Add("RWCCardFileType", new FentevoByteTableItem(0x1E, "byte", 1, "10000000", 7));
            // The command byte sits at 0x1F, and 32 spare bytes bring the record to 0x40.
            DefCardStatus.Add("RWCCommand", new FentevoByteTableItem(0x1F, "byte", 1));
            DefCardStatus.Add("RWCFree", new FentevoByteTableItem(0x20, "data", 32));

            // DefCardSettings
            DefCardSettings.Add("RWCCMifareClassicAddress", new FentevoByteTableItem(0x00, "word", 2));
            // The card settings are two words: an address at 0x00 and a subtraction value at 0x02.
            DefCardSettings.Add("RWCCValueSubtract", new FentevoByteTableItem(0x02, "word", 2));

            // DefCardData
            DefCardData.Add("RWCDRoll", new FentevoByteTableItem(0x00, "word", 2));
            // The card data record is 64 bytes. Its first 32 bytes use the same offsets as
            // DefUsers under RWCD names, including the packed bytes 0x0C, 0x0D and 0x1F. The last
            // 32 hold a 30-byte name and a spare word.
            DefCardData.Add("RWCDGroup", new FentevoByteTableItem(0x02, "word", 2));
            DefCardData.Add("RWCDCode", new FentevoByteTableItem(0x04, "long", 4));
            DefCardData.Add("RWCDPin", new FentevoByteTableItem(0x08, "long", 4));
            DefCardData.Add("RWCDFlagsAPBStatus", new FentevoByteTableItem(0x0C, "byte", 1, "00000011"));
            DefCardData.Add("RWCDFlagsLostCard", new FentevoByteTableItem(0x0C, "byte", 1, "00000100"));
            DefCardData.Add("RWCDFlagsSupervisor", new FentevoByteTableItem(0x0C, "byte", 1, "00100000"));
            DefCardData.Add("RWCDFlagsCounterMode", new FentevoByteTableItem(0x0C, "byte", 1, "01000000"));
            DefCardData.Add("RWCDFlagsValueMode", new FentevoByteTableItem(0x0C, "byte", 1, "10000000"));
            DefCardData.Add("RWCDIdType", new FentevoByteTableItem(0x0D, "byte", 1, "00001111"));
            DefCardData.Add("RWCDValidFrom", new FentevoByteTableItem(0x0E, "word", 2));
            DefCardData.Add("RWCDValidTo", new FentevoByteTableItem(0x10, "word", 2));
            DefCardData.Add("RWCDLink", new FentevoByteTableItem(0x12, "word", 2));
            // As in DefUsers, the template numbers share 0x16 to 0x1B with the registration time,
            // count and value. Here the time is split into an hour byte at 0x16 and a minute byte
            // at 0x17.
            DefCardData.Add("RWCDTemplateNrRdr1", new FentevoByteTableItem(0x14, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr2", new FentevoByteTableItem(0x16, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr3", new FentevoByteTableItem(0x18, "word", 2));
            DefCardData.Add("RWCDTemplateNrRdr4", new FentevoByteTableItem(0x1A, "word", 2));
            DefCardData.Add("RWCDLastRegTimeHour", new FentevoByteTableItem(0x16, "byte", 1));
            DefCardData.Add("RWCDLastRegTimeMinute", new FentevoByteTableItem(0x17, "byte", 1));
            DefCardData.Add("RWCDCount", new FentevoByteTableItem(0x18, "word", 2));
            DefCardData.Add("RWCDValue", new FentevoByteTableItem(0x1A, "word", 2));
            DefCardData.Add("RWCDUserId", new FentevoByteTableItem(0x1C, "word", 2));
            DefCardData.Add("RWCDCompany", new FentevoByteTableItem(0x1E, "byte", 1));
            DefCardData.Add("RWCDKey0", new FentevoByteTableItem(0x1F, "byte", 1, "00000111"));
            DefCardData.Add("RWCDKey1", new FentevoByteTableItem(0x1F, "byte", 1, "00111000"));
            DefCardData.Add("RWCDChecksum", new FentevoByteTableItem(0x1F, "byte", 1, "11000000"));
            DefCardData.Add("RWCDName", new FentevoByteTableItem(0x20, "data", 30));
            DefCardData.Add("RWCDEndFree", new FentevoByteTableItem(0x3E, "word", 2));

            // DefCardDataOSSInfo
            DefCardDataOSSInfo.Add("RWCDOSSInfoVersionMajor", new FentevoByteTableItem(0x00, "byte", 1));
            // The OSS info layout is 32 bytes. Two version bytes come first, then a card type byte
            // split into a seven-bit code and a top flag bit. A ten-byte card id follows at 0x03,
            // two count bytes at 0x0D and 0x0E, and 17 reserved bytes to 0x1F.
            DefCardDataOSSInfo.Add("RWCDOSSInfoVersionMinor", new FentevoByteTableItem(0x01, "byte", 1));
            DefCardDataOSSInfo.Add("RWCDOSSInfoCardTypeMfgCode", new FentevoByteTableItem(0x02, "byte", 1, "01111111"));
            DefCardDataOSSInfo.Add("RWCDOSSInfoCardTypeProprietary", new FentevoByteTableItem(0x02, "byte", 1, "10000000"));
            DefCardDataOSSInfo.Add("RWCDOSSInfoCardID", new FentevoByteTableItem(0x03, "data", 10));
            DefCardDataOSSInfo.Add("RWCDOSSInfoMaxEventEntries", new FentevoByteTableItem(0x0D, "byte", 1));
            DefCardDataOSSInfo.Add("RWCDOSSInfoMaxBlacklistEntries", new FentevoByteTableItem(0x0E, "byte", 1));
            DefCardDataOSSInfo.Add("RWCDOSSInfoReserved", new FentevoByteTableItem(0x0F, "data", 17));

            // DefCardDataOSSData
            DefCardDataOSSData.Add("RWCDOSSDataValidity", new FentevoByteTableItem(0x00, "data", 6));
            // The OSS data layout holds six validity bytes, a site word at 0x06 and an eight-byte
            // header at 0x08. A 272-byte block follows from 0x10, ending at 0x11F.
            DefCardDataOSSData.Add("RWCDOSSDataSiteID", new FentevoByteTableItem(0x06, "word", 2));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeader", new FentevoByteTableItem(0x08, "data", 8));
            // The header bytes are also named one by one. Byte 0x09 packs two two-bit counts in
            // bits 0–1 and 2–3, and a four-bit count in bits 4–7 passed with shift 4, ranging 0 to
            // 15.
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderReserved1", new FentevoByteTableItem(0x08, "byte", 1));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderTimePeriodsPerDayID", new FentevoByteTableItem(0x09, "byte", 1, "00000011"));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderDayIDsPerDTSchedule", new FentevoByteTableItem(0x09, "byte", 1, "00001100"));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderDTScheduleEntries", new FentevoByteTableItem(0x09, "byte", 1, "11110000", 4));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderDoorInfoEntries", new FentevoByteTableItem(0x0A, "byte", 1));
            DefCardDataOSSData.Add("RWCDOSSDataNOCHeaderReserved2", new FentevoByteTableItem(0x0B, "data", 5));
            DefCardDataOSSData.Add("RWCDOSSDataNOC", new FentevoByteTableItem(0x10, "data", 272));
            // NOCSystemCardType names the first word of the 272-byte block that starts at the same
            // offset.
            DefCardDataOSSData.Add("RWCDOSSDataNOCSystemCardType", new FentevoByteTableItem(0x10, "word", 2));

            // DefCardDataOSSEvent
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigReserved1", new FentevoByteTableItem(0x00, "byte", 1, "11111111"));
            // The OSS event layout is 192 bytes. Bytes 0x00 and 0x01 are reserved whole. Byte 0x02
            // has three flag bits plus a five-bit reserved field in bits 3 to 7, and byte 0x03 has
            // eight single flags.
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigReserved2", new FentevoByteTableItem(0x01, "byte", 1, "11111111"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBlacklistFull", new FentevoByteTableItem(0x02, "byte", 1, "00000001"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigAccessGranted", new FentevoByteTableItem(0x02, "byte", 1, "00000010"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigAccessDenied", new FentevoByteTableItem(0x02, "byte", 1, "00000100"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigReserved3", new FentevoByteTableItem(0x02, "byte", 1, "11111000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBatteryLow", new FentevoByteTableItem(0x03, "byte", 1, "00000001"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBatteryReplaced", new FentevoByteTableItem(0x03, "byte", 1, "00000010"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigLockJammed", new FentevoByteTableItem(0x03, "byte", 1, "00000100"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigSystemEvent", new FentevoByteTableItem(0x03, "byte", 1, "00001000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigInternalError", new FentevoByteTableItem(0x03, "byte", 1, "00010000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigFailedToUnlock", new FentevoByteTableItem(0x03, "byte", 1, "00100000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigTamperingDetected", new FentevoByteTableItem(0x03, "byte", 1, "01000000"));
            DefCardDataOSSEvent.Add("RWCDOSSEventEventConfigBlacklistedCardDetected", new FentevoByteTableItem(0x03, "byte", 1, "10000000"));
            // An entry count at 0x04 is followed by 60 × 3 = 180 bytes from 0x05, which end at
            // 0xB8. The seven extra bytes at 0xB9 run to 0xBF.
            DefCardDataOSSEvent.Add("RWCDOSSEventNoofEntries", new FentevoByteTableItem(0x04, "byte", 1));
            DefCardDataOSSEvent.Add("RWCDOSSEventEntries", new FentevoByteTableItem(0x05, "data", 60 * 3));
            DefCardDataOSSEvent.Add("RWCDOSSEventExtraBytes", new FentevoByteTableItem(0xB9, "data", 7));

            // DefCardDataOSSBlacklist
            DefCardDataOSSBlacklist.Add("RWCDOSSBlacklistNoofEntries", new FentevoByteTableItem(0x00, "byte", 1));
            // The blacklist has a count byte at 0x00, then 16 × 3 = 48 bytes from 0x10 to 0x3F.
            // Bytes 0x01 to 0x0F have no name.
            DefCardDataOSSBlacklist.Add("RWCDOSSBlacklistEntries", new FentevoByteTableItem(0x10, "data", 16 * 3));

            // DefCardDataCPBProject
            DefCardDataCPBProject.Add("RWCDCPBProjectHeader0", new FentevoByteTableItem(0x00, "byte", 1));
            // The CPB project layout spans 352 bytes, 0x00 to 0x15F. Header and reserved bytes
            // fill 0x00 to 0x03, followed by door id and project code words, a date-time long at
            // 0x08, and single bytes up to 0x0E.
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved0", new FentevoByteTableItem(0x01, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectHeader1", new FentevoByteTableItem(0x02, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved1", new FentevoByteTableItem(0x03, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectDoorID", new FentevoByteTableItem(0x04, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectCode", new FentevoByteTableItem(0x06, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectDateTime", new FentevoByteTableItem(0x08, "long", 4));
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved2", new FentevoByteTableItem(0x0C, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectCouplePeriod", new FentevoByteTableItem(0x0D, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectExtendedCouplePeriod", new FentevoByteTableItem(0x0E, "byte", 1));
            // Byte 0x0F has five single flags in bits 0 to 4 and a three-bit reserved field in
            // bits 5 to 7.
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsFeedbackIgnore", new FentevoByteTableItem(0x0F, "byte", 1, "00000001"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsMailboxMode", new FentevoByteTableItem(0x0F, "byte", 1, "00000010"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsToggleAlways", new FentevoByteTableItem(0x0F, "byte", 1, "00000100"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsToggleIgnore", new FentevoByteTableItem(0x0F, "byte", 1, "00001000"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsUserEventsIgnore", new FentevoByteTableItem(0x0F, "byte", 1, "00010000"));
            DefCardDataCPBProject.Add("RWCDCPBProjectFlagsReserved", new FentevoByteTableItem(0x0F, "byte", 1, "11100000"));
            // Two time switches of 3 + 2 = 5 bytes each occupy 0x10 to 0x19. Three key reference
            // words follow, up to 0x1F.
            DefCardDataCPBProject.Add("RWCDCPBProjectTimeSwitch0", new FentevoByteTableItem(0x10, "data", 3 + 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectTimeSwitch1", new FentevoByteTableItem(0x15, "data", 3 + 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectServiceKeyReference", new FentevoByteTableItem(0x1A, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectBatteryChangeKeyReference", new FentevoByteTableItem(0x1C, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectDisassemblyKeyReference", new FentevoByteTableItem(0x1E, "word", 2));
            DefCardDataCPBProject.Add("RWCDCPBProjectSerialNumber", new FentevoByteTableItem(0x20, "long", 4));
            // Ten reserved bytes at 0x24 to 0x2D come before the two element counts at 0x2E and
            // 0x2F.
            DefCardDataCPBProject.Add("RWCDCPBProjectReserved3", new FentevoByteTableItem(0x24, "data", 10));
            DefCardDataCPBProject.Add("RWCDCPBProjectExtraGroupElements", new FentevoByteTableItem(0x2E, "byte", 1));
            DefCardDataCPBProject.Add("RWCDCPBProjectHolidayElements", new FentevoByteTableItem(0x2F, "byte", 1));
            // The list spans 0x30 to 0x5F, which is room for 24 items of the two-byte
            // DefCardDataCPBProjectHoliday layout.
            DefCardDataCPBProject.Add("RWCDCPBProjectHolidayList", new FentevoByteTableItem(0x30, "data", 2 * 24)); // 48
            // The group and extra-group blocks are 128 bytes each, at 0x60 and 0xE0, and they end
            // the layout at 0x15F.
            DefCardDataCPBProject.Add("RWCDCPBProjectGroups", new FentevoByteTableItem(0x60, "data", 128));
            DefCardDataCPBProject.Add("RWCDCPBProjectExtraGroups", new FentevoByteTableItem(0xE0, "data", 128));

            // DefCardDataCPBProjectHoliday
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayAbsolute", new FentevoByteTableItem(0x00, "word", 2));
            // The two-byte holiday item can be read two ways. Absolute reads both bytes as one
            // word. The relative view splits byte 0x00 into a sign bit, a five-bit duration in
            // bits 1–5 (passed with shift 1, so 0 to 31), a base bit and a top relative flag, with
            // the offset in byte 0x01.
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeOffsetSign", new FentevoByteTableItem(0x00, "byte", 1, "00000001"));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeDuration", new FentevoByteTableItem(0x00, "byte", 1, "00111110", 1));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeBase", new FentevoByteTableItem(0x00, "byte", 1, "01000000"));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelative", new FentevoByteTableItem(0x00, "byte", 1, "10000000"));
            DefCardDataCPBProjectHoliday.Add("RWCDCPBProjectHolidayRelativeOffset", new FentevoByteTableItem(0x01, "byte", 1));

            // DefCardDataCPBRFID
            DefCardDataCPBRFID.Add("RWCDCPBRFIDHeader0", new FentevoByteTableItem(0x00, "byte", 1));
            // The CPB RFID layout spans 0x00 to 0x3D. It starts with two header bytes, four
            // reserved bytes, a project code word at 0x06 and a three-byte application id at 0x08.
            DefCardDataCPBRFID.Add("RWCDCPBRFIDHeader1", new FentevoByteTableItem(0x01, "byte", 1));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved0", new FentevoByteTableItem(0x02, "data", 4));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDProjectCode", new FentevoByteTableItem(0x06, "word", 2));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDApplicationID", new FentevoByteTableItem(0x08, "data", 3));
            // Byte 0x0B splits into a reserved low nibble and a key number in the high nibble. The
            // key number is passed with shift 4, so it ranges from 0 to 15.
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved1", new FentevoByteTableItem(0x0B, "byte", 1, "00001111"));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDKeyNumber", new FentevoByteTableItem(0x0B, "byte", 1, "11110000", 4));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved2", new FentevoByteTableItem(0x0C, "data", 4));
            // A 16-byte key sits at 0x10, followed by 16 reserved bytes. A 12-byte stamp follows
            // at 0x30, with its length byte at 0x3C and a final byte at 0x3D.
            DefCardDataCPBRFID.Add("RWCDCPBRFIDKey", new FentevoByteTableItem(0x10, "data", 16));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDReserved3", new FentevoByteTableItem(0x20, "data", 16));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDLegicStamp", new FentevoByteTableItem(0x30, "data", 12));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDLegicStampLength", new FentevoByteTableItem(0x3C, "byte", 1));
            DefCardDataCPBRFID.Add("RWCDCPBRFIDLegicLockLaunch", new FentevoByteTableItem(0x3D, "byte", 1));

            // DefFormatTextBox
            DefFormatTextBox.Add("Type", new FentevoByteTableItem(0x00));
            // The text box format record is 16 bytes: seven single bytes from 0x00, a spare at
            // 0x07, a delimiter word at 0x08, and six spare bytes up to 0x0F.
            DefFormatTextBox.Add("Parameter0", new FentevoByteTableItem(0x01));
            DefFormatTextBox.Add("Parameter1", new FentevoByteTableItem(0x02));
            DefFormatTextBox.Add("PosX", new FentevoByteTableItem(0x03));
            DefFormatTextBox.Add("PosY", new FentevoByteTableItem(0x04));
            DefFormatTextBox.Add("ColorActive", new FentevoByteTableItem(0x05));
            DefFormatTextBox.Add("ColorPassive", new FentevoByteTableItem(0x06));
            DefFormatTextBox.Add("Free1", new FentevoByteTableItem(0x07));
            DefFormatTextBox.Add("Delimiter", new FentevoByteTableItem(0x08, "word", 2));
            DefFormatTextBox.Add("Free2", new FentevoByteTableItem(0x0A, "data", 6));

            // DefAutoFunctions
            DefAutoFunctions.Add(DefStructures.GetDictionary());

            // DefOfflineCommands
            DefOfflineCommands.SetRecordSize(0x10);
            // The offline command record is 16 bytes. SystemId and CommandId both name the long at
            // 0x00. NewSystemId, GroupNumber and FunctionNumber all start at 0x08, with lengths 4,
            // 2 and 1, and the layout itself does not choose which name applies.
            DefOfflineCommands.Add("SystemId", new FentevoByteTableItem(0x00, "long", 4));
            DefOfflineCommands.Add("CommandId", new FentevoByteTableItem(0x00, "long", 4));
            DefOfflineCommands.Add("CommandType", new FentevoByteTableItem(0x04, "byte", 1));
            // Byte 0x05 carries pending and enqueued flags in bits 0 and 1 and an error flag in
            // bit 7. The five spare bits are named StatusFreeB2 to StatusFreeB6 after their bit
            // positions.
            DefOfflineCommands.Add("StatusPending", new FentevoByteTableItem(0x05, "byte", 1, "00000001"));
            DefOfflineCommands.Add("StatusEnqueued", new FentevoByteTableItem(0x05, "byte", 1, "00000010"));
            DefOfflineCommands.Add("StatusFreeB2", new FentevoByteTableItem(0x05, "byte", 1, "00000100"));
            DefOfflineCommands.Add("StatusFreeB3", new FentevoByteTableItem(0x05, "byte", 1, "00001000"));
            DefOfflineCommands.Add("StatusFreeB4", new FentevoByteTableItem(0x05, "byte", 1, "00010000"));
            DefOfflineCommands.Add("StatusFreeB5", new FentevoByteTableItem(0x05, "byte", 1, "00100000"));
            DefOfflineCommands.Add("StatusFreeB6", new FentevoByteTableItem(0x05, "byte", 1, "01000000"));
            DefOfflineCommands.Add("StatusError", new FentevoByteTableItem(0x05, "byte", 1, "10000000"));
            // Two address bytes sit at 0x06 and 0x07. The card number long at 0x0C closes the
            // record at 0x0F.
            DefOfflineCommands.Add("CommunicationAddress", new FentevoByteTableItem(0x06, "byte", 1));
            DefOfflineCommands.Add("ControllerAddress", new FentevoByteTableItem(0x07, "byte", 1));
            DefOfflineCommands.Add("NewSystemId", new FentevoByteTableItem(0x08, "long", 4));
            DefOfflineCommands.Add("GroupNumber", new FentevoByteTableItem(0x08, "word", 2));
            DefOfflineCommands.Add("FunctionNumber", new FentevoByteTableItem(0x08, "byte", 1));
            DefOfflineCommands.Add("CardNumber", new FentevoByteTableItem(0x0C, "long", 4));

            // DefSensorRecord
            DefSensorRecord.Add("Year", new FentevoByteTableItem(0x00, "word", 2));
            // The sensor record is 256 bytes. It starts with a timestamp laid out like
            // DefDateTime's first six bytes and a measure interval byte at 0x06. Min and max words
            // follow at 0x08 and 0x0A, then 240 measurement bytes from 0x10. Bytes 0x07 and 0x0C
            // to 0x0F have no name.
            DefSensorRecord.Add("Month", new FentevoByteTableItem(0x02));
            DefSensorRecord.Add("Day", new FentevoByteTableItem(0x03));
            DefSensorRecord.Add("Hour", new FentevoByteTableItem(0x04));
            DefSensorRecord.Add("Minute", new FentevoByteTableItem(0x05));
            DefSensorRecord.Add("MeasureInterval", new FentevoByteTableItem(0x06));
            DefSensorRecord.Add("MinValue", new FentevoByteTableItem(0x08, "word", 2));       // When Accelerometer is stored, ,0x08, 0x09 and 0x0A contain X, Y and Z values
            DefSensorRecord.Add("MaxValue", new FentevoByteTableItem(0x0A, "word", 2));
            DefSensorRecord.Add("Measurements", new FentevoByteTableItem(0x10, "data", 240));

            // DefDirectory
            DefDirectory.Add("Tabledata", new FentevoByteTableItem(0x00, "data", 8));
            // The directory record holds eight data bytes, then a current-offset long at 0x08. Its
            // 16-byte record size is set after the items, whereas the other three tables with a
            // size set it first.
            DefDirectory.Add("CurrentOffset", new FentevoByteTableItem(0x08, "long", 4));
            DefDirectory.SetRecordSize(0x10);
        }
    }
}
