using System;

namespace Fentevo.SDK.V9
{
    /// <summary>
    /// Subcommand codes are stored as single bytes, so every member value must fit in the range 0
    /// to 255.
    /// </summary>
    public enum SDKV9SecSubcommands : byte
    {
        /// <summary>
        /// Zapsání klíčů.
        /// </summary>
        WriteKeys = 0x14
    };

    /// <summary>
    /// Values are the numeric function codes passed to V9SDKExecuteFunction, so a member's number
    /// must not change once controllers rely on it. The gaps in the numbering are intentional; do
    /// not renumber the members to close them.
    /// </summary>
    public enum SDKV9Functions
    {
        FUN_NONE = 0,                   // The null function

        FUN_PULSE = 1,                  // Close and open output for PARAM seconds
        FUN_UNLOCK = 2,                 // Open output until reversible command
        FUN_LOCK = 3,                   // Close output until reversible command
        FUN_TOGGLE = 4,                 // Toggle output for PARAM seconds
        FUN_READER_ENABLE = 7,          // Access enable for PARAM seconds
        FUN_READER_DISABLE = 8,         // Access disable for PARAM seconds
        FUN_READER_UNBLOCK = 9,         // Unlocking output if the button is pressed, else locking

        /// <summary>
        /// PARAM is a single byte, so one call can mark at most 255 events as read.
        /// </summary>
        FUN_SET_EVENT_INDEX = 13,       // Set PARAM events as read
        FUN_KM_SERVICE = 14,            // Display a primary service menu on a KeyMaster
        FUN_SW_RESET = 15,              // Reset the board
        FUN_IO_RESET = 16,              // Expander expansion module reset

        FUN_PLC_ADDRESSING_ON = 20,     // Switch the PLC addressing on
        FUN_PLC_ADDRESSING_OFF = 21,    // Switch the PLC addressing off

        FUN_KM_STATUS = 22,             // Display the status screen on a KeyMaster

        FUN_CHANGE_MACRO2 = 23,         // Redefine a secondary macro

        /// <summary>
        /// With a byte PARAM the requested off time tops out at 255 minutes.
        /// </summary>
        FUN_PWR_OFF = 30,               // Turn off a power output for at least PARAM minutes
        FUN_PWR_ON = 31,                // Turn on a power output

        FUN_IDENTIFY = 32,              // Identify devices on the communication line

        FUN_HW_RESET = 33,              // Reset the module hardware, restart

        FUN_LCD_BACKLIGHT_ON = 34,      // Turn on the LCD background light for KeyMaster

        /// <summary>
        /// For setting a counter value wider than a byte, V9SDKSetCounter takes a 64-bit value and
        /// a counter id.
        /// </summary>
        FUN_SET_COUNTER = 35,           // Set the time, power, temperature, humidity, current, and voltage counters

        FUN_SET_BTN_PICTURE = 36,       // Set a KeyMaster button image

        FUN_CLEAR_APB = 37,             // Anti-passback

        FUN_FACTORY_DEFAULTS = 39,      // Devices reset to factory settings

        FUN_STATUS_SCREEN = 40,         // Show a main KeyMaster screen

        FUN_ALARM_ON_OFF = 41,          // Switch the entry breaking alarm on/off

        FUN_KM_PULSE = 42,              // Change the KeyMaster function PULSE time within this power supply cycle

        FUN_KM_SHOW_ALLOWED = 43,       // Switches an information box with a green background on the KeyMaster

        FUN_KM_RETURN_KEY = 44,         // If a KeyMaster user is logged in, exiting that account

        FUN_FORMAT = 63,                 // Factory format
        Nothing = 64,
        OpenLock = 65,
    };

    /// <summary>
    /// Values are the table numbers sent to the controller by the read, write and rewrite calls, so
    /// they must stay exactly as numbered. TABLE_SOUNDS and TABLE_PICTURES are the only values
    /// above 127.
    /// </summary>
    public enum SDKV9Table
    {
        TABLE_USERS = 1,                 /* users                            */
        TABLE_TIME_INTERVALS = 2,        /* time intervals                   */
        TABLE_STRUCTURES = 3,            /* structures                       */
        TABLE_TIME_RECORDS = 4,          /* access plans                     */
        TABLE_HOLIDAYS = 5,              /* holidays                         */
        TABLE_MACROS = 6,                /* macro-commands                   */
        TABLE_MASTER = 7,                /* master                           */
        TABLE_TEXT = 8,                  /* texts                            */
        TABLE_SYSTEM = 9,                /* system settings                  */
        TABLE_EVENT_MACROS = 10,         /* event macro-commands             */
        TABLE_KEY_TYPES = 11,            /* key types                        */
        TABLE_SCREEN_KEYPAD = 12,        /* virtual keypad for LCD display   */
        TABLE_APPLICATION = 13,          /* application settings             */
        TABLE_SCREEN_TEXT = 14,          /* LCD display text                 */
        TABLE_DATE_TIME = 15,            /* read date and time               */
        TABLE_EXECUTE = 16,              /* macro execution                  */
        TABLE_EVENTS = 18,               /* events                           */
        TABLE_NAMES = 19,                /* tags                             */
        TABLE_KEYS = 20,                 /* read keys                        */
        TABLE_INTERNAL_M = 21,           /* internal memories                */
        TABLE_RECORDS = 22,              /* executed commands records        */
        TABLE_FORMAT_TEXT_BOX = 23,      /* format and message                */
        TABLE_FINGER_IMAGE = 24,         /* biometric scanner image           */
        TABLE_AUTO_STRUCTURE = 25,       /* assignment of basic structures    */
        TABLE_NAMES_FW_INTERNAL = 26,    /* internal firmware ROM names      */
        TABLE_MOBILE = 27,               /* mobile access                    */
        TABLE_LOG_FW_INTERNAL = 28,      /* internal firmware flash records  */
        TABLE_OFFLINE_CMD = 29,          /* offline commands on slave device */
        TABLE_TEMPERATURE = 30,          /* controller temperature           */
        TABLE_HUMIDITY = 31,             /* controller humidity              */
        TABLE_BOXTEMPERATURE = 32,       /* enclosure temperature            */
        TABLE_CURRENT = 33,              /* current consumption              */
        TABLE_VOLTAGE = 34,              /* power supply voltage             */
        TABLE_DYNAMIC = 35,              /* dynamic data                     */
        TABLE_EXECUTE_MACRO2 = 36,       /* execution of a secondary macro   */
        TABLE_MOBILE2 = 37,              /* mobile control for Android       */
        TABLE_MACROS2 = 38,              /* secondary macro                  */
        TABLE_ROUTINES = 39,             /* subroutines                      */
        TABLE_DIRECTORY = 43,            /* directory                        */
        TABLE_DEVICES = 46,              /* system state - devices           */
        TABLE_FIRMWARE = 99,             /* firmware of the devices          */
        TABLE_SOUNDS = 128,              /* sounds                           */
        TABLE_PICTURES = 160,            /* images                           */
        Application = TABLE_APPLICATION,
        AutoStructuresTable = TABLE_AUTO_STRUCTURE,
        DateTime = TABLE_DATE_TIME,
        DEVICES = TABLE_DEVICES,
        DuettoDevices = 161,
        KEYS = TABLE_KEYS,
        MAC_V2 = 162,
        MEMBERS = 163,
        MEMBERS_IDS = 164,
        ReaderDynamic = TABLE_DYNAMIC,
        READERS = 165,
        SENSORS = 166,
        StructuresTable = TABLE_STRUCTURES,
        SYS_DOORS_TABLE_NO = 167,
        System = TABLE_SYSTEM,
        SYSTEM_V2 = 168,
        TblDynamicData = TABLE_DYNAMIC,
        TblDynamicSmartHouseData = TABLE_DYNAMIC,
        TblEvents = TABLE_EVENTS,
        TblLanNetwork = 169,
        TblMacros2 = TABLE_MACROS2,
        TblMaster = TABLE_MASTER,
        TblNames = TABLE_NAMES,
        TblRouine = TABLE_ROUTINES,
        TblScreen = TABLE_SCREEN_TEXT,
        TblScreenText = TABLE_SCREEN_TEXT,
        TblSystem2Info = 170,
        TblSystemReaders = 171,
        TblTemperatures = TABLE_TEMPERATURE,
        TblTimeIntervals = TABLE_TIME_INTERVALS,
        TblUsers = TABLE_USERS,
        TimeRecordsTable = TABLE_TIME_RECORDS,
        UsersNamesTable = TABLE_NAMES,
        UsersTable = TABLE_USERS,
    };

    /// <summary>
    /// Each of the first three values equals the byte width of its type: Byte 1, UShort 2, ULong 4.
    /// ULong therefore means a 32-bit field here, not a C# ulong. The flag variants add 10 to that
    /// width, for example 12 for a 2-byte flag.
    /// </summary>
    public enum SDKV9TablePropertyTypes
    {
        Byte = 1,
        UShort = 2,
        ULong = 4,
        DataBytes = 5,
        ByteFlag = 11,
        ShortFlag = 12,
        LongFlag = 14,
        Bit = ByteFlag,
        BIT = ByteFlag,
        BitByte = ByteFlag,
        BYTE = Byte,
        BYTE_ARRAY = DataBytes,
        ByteArray = DataBytes,
        CHAR = Byte,
        Data = DataBytes,
        DATA_ARRAY = DataBytes,
        DWORD_BIT = LongFlag,
        eBool = ByteFlag,
        eByte = Byte,
        eData = DataBytes,
        eUInt16 = UShort,
        eUInt32 = ULong,
        euInt32Boolean = LongFlag,
        Flag = ByteFlag,
        Int = ULong,
        Integer16 = UShort,
        Integer32 = ULong,
        Integer8 = Byte,
        Long = ULong,
        UINT_16 = UShort,
        UINT_32 = ULong,
        UINT_8 = Byte,
        UINT16 = UShort,
        UInt16 = UShort,
        UINT16_BIT_FLAG = ShortFlag,
        UInt16Flag = ShortFlag,
        UInt32 = ULong,
        UINT32 = ULong,
        UInt8 = Byte,
        UNSIGNED_BYTE = Byte,
        UNSIGNED_LONG = ULong,
        UNSIGNED_WORD = UShort,
        Word16 = ShortFlag,
        Word32 = LongFlag,
    };
}
