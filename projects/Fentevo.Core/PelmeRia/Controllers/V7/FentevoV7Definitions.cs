using PelmeRia.Controllers.V9;

namespace PelmeRia.Controllers.V7
{
	public class FentevoV7Definitions
	{
		// Records and their settings
		public static int ADDRESS_SETTINGS = 131072;				///< Emulated address in controller for start of Setup record
		/// <summary>
		/// Resolves to 131080, i.e. byte 8 of the Setup record, which is the offset of the
		/// "Address" item in DefSettings.
		/// </summary>
		public static int ADDRESS_SETTINGS_ADDRESS = ADDRESS_SETTINGS + 8;		///< Emulated address in controller for Address field in Setup record
		public static int ADDRESS_DISPLAY = 163920;					///< Emulated address in controller for start of Display record
		public static int ADDRESS_FUNCTION = 163904;				///< Emulated address in controller for start of Function record
		public static int ADDRESS_EVENTS = 327680;					///< Emulated address in controller for start of Log
		public static int ADDRESS_USERS = 524288;					///< Emulated address in controller for start of User memory
		public static int ADDRESS_TIMES = 65544;					///< Emulated address in controller for start of Time records
		public static int ADDRESS_STRUCTURES = 81920;				///< Emulated address in controller for start of Commands
		public static int ADDRESS_HOLIDAYS = 114688;				///< Emulated address in controller for start of Holidays
		public static int ADDRESS_APPLICATION = 163856;				///< Emulated address in controller for start of Fentevo modules stuff
		public static int ADDRESS_EVENT_MACROS = 98304;				///< Emulated address in controller for start of Event macros
		public static int ADDRESS_MACROS = 147456;					///< Emulated address in controller for start of Macros
		public static int ADDRESS_KEY_TYPES = 229376;		///< Emulated adresa vo kontroleri pre pociatok typov klucov
		public static int ADDRESS_FIRMWARE = 458752;				///< Emulated address in controller for start of firmware (small)
		public static int ADDRESS_FIRMWARE_BIG = 1048576;			///< Emulated address in controller for start of firmware (big)
		public static int ADDRESS_TEXTS = 180224;			///< Emulated adresa vo kontroleri pre pociatok zaznamu s textami (x4096 bytov)


		// V9 (typed protocol v9.0+) records and their settings (behind FENTEVO2 records emulation layer)
		public static int V9_ADDRESS_SETTINGS = 212992;			///< Emulated address in controller for start of Setup record
		/// <summary>
		/// Resolves to 212994, i.e. byte 2 of the V9 Setup record, which is where "Address" is
		/// placed in V9DefSettings.
		/// </summary>
		public static int V9_ADDRESS_SETTINGS_ADDRESS = V9_ADDRESS_SETTINGS + 2;		///< Emulated address in controller for Address field in Setup record
		/// <summary>
		/// Taken from the V9 definitions so that the reader loop in the constructor starts at the
		/// same offset the V9 code uses.
		/// </summary>
		public static int V9_ADDRESS_SETTINGS_READERS_OFFSET = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_READERS; ///< Emulated address offset in controller to start of Readers
		public static int V9_ADDRESS_SETTINGS_DOORS_OFFSET = FentevoV9Definitions.OFFSET_SYSTEM_SETUP_DOORS; ///< Emulated address offset in controller to start of Doors
		public static int V9_ADDRESS_MASTER = 196608;			///< Emulated address in controller for Master
		public static int V9_ADDRESS_DISPLAY = 163920;				///< Emulated address in controller for start of Display record
		public static int V9_ADDRESS_FUNCTION = 163904;				///< Emulated address in controller for start of Function record
		public static int V9_ADDRESS_EVENTS = 327680;				///< Emulated address in controller for start of Log
		public static int V9_ADDRESS_USERS = 524288;				///< Emulated address in controller for start of User memory
		public static int V9_ADDRESS_TIMES = 65544;					///< Emulated address in controller for start of Time records
		public static int V9_ADDRESS_STRUCTURES = 81920;			///< Emulated address in controller for start of Commands
		public static int V9_ADDRESS_HOLIDAYS = 114688;				///< Emulated address in controller for start of Holidays
		public static int V9_ADDRESS_APPLICATION = 163856;			///< Emulated address in controller for start of Fentevo modules stuff
		public static int V9_ADDRESS_EVENT_MACROS = 98304;		///< Emulated address in controller for start of Event macros
		public static int V9_ADDRESS_MACROS = 147456;				///< Emulated address in controller for start of Macros
		public static int V9_ADDRESS_FIRMWARE = 458752;				///< Emulated address in controller for start of firmware (small)
		public static int V9_ADDRESS_FIRMWARE_BIG = 1048576;		///< Emulated address in controller for start of firmware (big)
		public static int V9_ADDRESS_TEXTS = 180224;				///< Emulated address in controller for start texts (4096 bytes)
		public static int V9_ADDRESS_SCREEN_KEYPAD = 262144;		///< Emulated address in controller for start screen keypad (with member buttons preloaded)
		public static int V9_ADDRESS_MAC = 278528;					///< Emulated address in controller for start of MAC
		public static int V9_ADDRESS_RECORDS = 294912;				///< Emulated address in controller for start of Records (with RWC)
		public static int V9_ADDRESS_FINGER_STATUS = 294912;		///< Emulated address in controller for Finger status
		public static int V9_ADDRESS_FINGER_TEMPLATE = 295040;		///< Fingerprint template (3072)
		public static int V9_ADDRESS_FINGER_IMAGE = 458753;			///< Fingerprint (compressed) image (44 953)
		public static int V9_ADDRESS_RECORDS_CARD = 294976;				///< Emulated address in controller for start of Records RWC card
		public static int V9_ADDRESS_RECORDS_CARD_DATA = 295040;			///< Emulated address in controller for start of Records RWC data
		public static int V9_ADDRESS_NAMES = 8388608;               ///< Emulated address in controller for Names


		// records for terminals' own memory and their settings
		public static int ADDRESS_FACTORY_DEFAULTS = 131102;		///< Emulated address in terminal for factory defaults program
		public static int CONST_TEXTS_MAX_LENGTH = 4096;			///< Maximum length of defined texts (4096)
		public static int CONST_FIRST_BUTTON_OFFSET = 21;			///< Const offset in macro buttons pro Fentevo2 protocol
		public static int CONST_ZERO_BUTTON_OFFSET = 32;			///< Const offset in macro zero button pro Fentevo2 protocol
		public static int CONST_DOORSWITCH_EVENTS_OFFSET = 37;		///< Event number for DoorSwith OPEN event
		public static int CONST_POS_PRINTER_OFFSET = 61;			///< Event number for NULL master event

		// table commands
		public static int TABLE_USERS = 1;							///< Users table type
		public static int TABLE_TIMES = 2;							///< Time intervals table type
		public static int TABLE_STRUCTURES = 3;						///< Commands table type
		public static int TABLE_HOLIDAYS = 4;						///< Holidays table type
		public static int TABLE_MACROS = 5;							///< Macros table type
		public static int TABLE_EVENT_MACROS = 6;					///< Event macros table type
		public static int TABLE_GROUP_CALENDARS = 7;				///< Group calendars table type
		public static int TABLE_CALENDARS = 8;						///< Calendars table type
		public static int TABLE_KEY_TYPES = 9;				///< Typy klucov table type
		public static int TABLE_FIRMWARE = 11;						///< Firmware table type
		public static int TABLE_ACTIVATE_FIRMWARE = 99;				///< Activate firmware table type

		public static int MacroClearTime = 65535;					///< clear time in macros definition

		/// <summary>
		/// Macro type actions (when adding macros in FentevoSDK, you can indicate which action)
		/// "Performing output action by macro" is a value from this enumeration
		/// </summary>
		public enum MacroOutputAction
		{
			Toggle = 65535, ///< Toggle output state
			Unlock = 65533, ///< Unlock output pro MacroOutputTime na desatiny sekundy (jak Fentevo2 protokol)
			Lock = 65534, ///< Lock output
			Pulse = 65532, ///< Pulse output na MacroOutputPulse na desatiny sekundy
			System = 65531 ///< System output
		};

		/// <summary>
		/// List of functions which can be executed functions from SW7000 (identifiers according to the Fentevo2 protocol)
		/// When performing a FunctionStart command, you give one of the values from this enumeration
		/// </summary>
		public enum FentevoTerminalFunctions
		{
			FUNCTION_OPEN = 0x01,				///< Open all doors
			FUNCTION_UNLOCK = 0x02,				///< Unlock all doors
			FUNCTION_LOCK = 0x03,				///< Lock all doors
			FUNCTION_TOGGLE = 0x04,				///< Switch all outputs (lock/unlock)
			FUNCTION_ENABLE_SENSOR = 0x05,		///< Allow all door sensors
			FUNCTION_DISABLE_SENSOR = 0x06,		///< Forbid all door sensors
			FUNCTION_ENABLE_READER = 0x07,		///< Permit all card readers
			FUNCTION_DISABLE_READER = 0x08,		///< Forbid all card readers
			FUNCTION_UNBLOCK_READER = 0x09,		///< Unblock all card readers
			FUNCTION_ARM_ON = 0x0A,				///< Switch on ARM
			FUNCTION_ARM_OFF = 0x0B,			///< Switch off ARM
			FUNCTION_ARM_TOGGLE = 0x0C,			///< Toggle ARM
			FUNCTION_TIME_SYNC = 0x0D,			///< Start realtime sync
			FUNCTION_SERVIS = 0x0E,				///< Enter Servis mode
			FUNCTION_RESET = 0x0F,				///< Terminal hard (full power) reset
			FUNCTION_RESET_DEV_IO = 0x10,		///< Terminal reset (only outputs and block status)
			FUNCTION_DISABLE_PIN = 0x12,		///< Zakaze prostupu se zadanym PIN kodem
			FUNCTION_ENABLE_PIN = 0x13,			///< Povoli prostup se zadanym PIN kodem
			FUNCTION_START_DXB_ADDRESSING = 0x14, ///< Fentevo2 DxB address automatic addressing
			FUNCTION_STOP_DXB_ADDRESSING = 0x15,	///< Fentevo2 DxB address toggle direction automatic addressing
			FUNCTION_DXB_KEY_MANAGER_STATUS = 0x16, ///< Set key manager status active

			FUNCTION_CHANGE_ACCESS = 0x17,      ///< Re/disable access to card „Access according to the profile will take
			                                    ///  effect from a closing to opening of hide.“

            FUNCTION_IDENTIFY = 0x20,			///< Rozsvitti vsechny ledky na 2 sekundy (used pri vyhledavani terminalu v programu)
			FUNCTION_SET_FACTORY_DEFAULTS = 0x27, ///< Nastavi vsechny vyrovnavaci pameti na defaultni hodnoty
			FUNCTION_FORMAT = 0x3F			///< Smaze vsechny pameti (times, users, events ...) (po vykonani funkce se reality re-starton)
		};

		// record layouts (byte tables)
		public FentevoByteTable DefBaseCommand = new FentevoByteTable(false);
		public FentevoByteTable DefMemoryPacketRead = new FentevoByteTable(false);
		public FentevoByteTable DefSettings = new FentevoByteTable(false);
		public FentevoByteTable DefTerminalNetSettings = new FentevoByteTable(false);
		public FentevoByteTable DefStatus = new FentevoByteTable(false);
		public FentevoByteTable DefApplication = new FentevoByteTable(false);
		public FentevoByteTable DefClearTable = new FentevoByteTable(false);
		public FentevoByteTable DefSetTime = new FentevoByteTable(false);
		public FentevoByteTable DefDisplayMemory = new FentevoByteTable(false);
		public FentevoByteTable DefEvent = new FentevoByteTable(false);
		public FentevoByteTable DefStatusAndEvents = new FentevoByteTable(false);
		public FentevoByteTable DefExecuteFunction = new FentevoByteTable(false);
		public FentevoByteTable DefUser = new FentevoByteTable(false);
		public FentevoByteTable DefInterval = new FentevoByteTable(false);
		public FentevoByteTable DefStructure = new FentevoByteTable(false);
		public FentevoByteTable DefHoliday = new FentevoByteTable(false);
		public FentevoByteTable DefMacro = new FentevoByteTable(false);
		public FentevoByteTable DefEventMacro = new FentevoByteTable(false);
		public FentevoByteTable DefFindCard = new FentevoByteTable(false);
		public FentevoByteTable DefSetPresent = new FentevoByteTable(false);
		public FentevoByteTable DefMemoryCardWrite = new FentevoByteTable(false);
		public FentevoByteTable DefWriteTexts = new FentevoByteTable(false);
		public FentevoByteTable DefKeyTypes = new FentevoByteTable(false);

		// V9 record layouts (byte tables)
		public FentevoByteTable V9DefSettings = new FentevoByteTable(true);
		public FentevoByteTable V9DefFixed = new FentevoByteTable(true);
		public FentevoByteTable V9DefMaster = new FentevoByteTable(true);
		public FentevoByteTable V9DefTerminalMACSettings = new FentevoByteTable(true);
		public FentevoByteTable V9DefFingerprintSettings = new FentevoByteTable(true);
		public FentevoByteTable V9DefScreenKeyboard = new FentevoByteTable(true);
		public FentevoByteTable V9DefProtocolCardStatus = new FentevoByteTable(true);
		public FentevoByteTable V9DefProtocolCardData = new FentevoByteTable(true);
		public FentevoByteTable V9DefRWCardSettings = new FentevoByteTable(true);
		public FentevoByteTable V9DefNames = new FentevoByteTable(true);

		/// <summary>
		/// Fills all record layouts with their named fields
		/// </summary>
		public FentevoV7Definitions()
		{
			// base commands
			AddBytes(DefBaseCommand, 0, "Const", "Const2");

			AddBytes(DefMemoryPacketRead, 0, "Const", "A2", "A1", "A0");
			DefMemoryPacketRead.Add("Length", Word(4));
			DefMemoryPacketRead.Add("Data", Typed(6, "data", 0));

			AddBytes(DefMemoryCardWrite, 0, "Const", "A2", "A1", "A0");
			DefMemoryCardWrite.Add("Data", Typed(4, "data", 0));

			AddBytes(DefClearTable, 0, "Const", "Table");

			AddBytes(DefSetTime, 0, "Const", "Const2", "Year", "Month", "Day", "Hour", "Minute", "Second", "DayOfWeek");

			AddBytes(DefSetPresent, 0, "Const", "Const2", "CountH", "CountL", "Unused1");
			DefSetPresent.Add("Unused2", new FentevoByteTableItem(4));

			// setup record
			DefSettings.Add("Memory", new FentevoByteTableItem(0));
			AddFlags(DefSettings, 1, "PathAfterReader", "PathAfterDoorSwitch", "PathResetClear", "PathClearAt00", "PathGlobalAPB");
			DefSettings.Add("PathUnused", Bits(1, "11100000"));
			AddBytes(DefSettings, 2, "OutHEnabled", "OutLEnabled", "OutHPolarity", "OutLPolarity");
			AddNumberedFlags(DefSettings, 5, "OutPolarityDoor", 1);
			AddFlags(DefSettings, 6, "FlagsCTRBuzzer", "FlagsFire", "FlagsSilentPrebreak", "FlagsButtonEvent", "FlagsSilentBreak", "FlagsTACalculation", "FlagsExitTime", "FlagsTamper");
			AddFlags(DefSettings, 7, "Flags1Free1", "Flags1Free2", "FlagsDoubleRead", "FlagsCurrentSensorOff", "FlagsNoLCDDisplay", "FlagsPCOpensDoor", "FlagsRollCodeCheck", "FlagsLinkCards");
			DefSettings.Add("Address", new FentevoByteTableItem(8));
			AddNumberedFlags(DefSettings, 9, "DBDoor", 1);
			DefSettings.Add("BCC7CryptByte", Typed(10, "byte", 1));
			AddBytes(DefSettings, 12, "CardLng", "TimeRecLng", "Baud", "MobiLife", "StartMacro", "Events");
			DefSettings.Add("MaxCard", Word(18));
			AddBytes(DefSettings, 20, "Licence", "AlarmInp", "InpHEnabled", "InpLEnabled");
			AddNumberedFlags(DefSettings, 23, "Input", 0, "Enabled");
			AddBytes(DefSettings, 24, "InpHPolarity", "InptLPolarity");
			AddFlags(DefSettings, 25, "Door1NegSensor", "Door1NegSwitch", "Door2NegSensor", "Door2NegSwitch", "Door3NegSensor", "Door3NegSwitch", "Door4NegSensor", "Door4NegSwitch");
			AddBytes(DefSettings, 26, "SummerDLS", "AutumnDLS", "ComDelay", "DxbBaud");
			DefSettings.Add("FirstLife", Word(30));
			AddBytes(DefSettings, 32, "EvnRecLevel", "RdrStopFor");
			DefSettings.Add("CntVal", Word(34));
			AddBytes(DefSettings, 36, "LEqMacro", "GtMacro");
			AddTyped(DefSettings, 48, "timespan_sec_50ms", 2, "TimeEnergyFor", "TimeOpenIn", "TimeOpenFor", "TimeAlarmIn", "TimeUnblockFor", "TimeAlarmDelayLine", "TimeLCDTime", "TimeLastCard", "TimeAlarmPulse", "TimeInputDelay", "TimeT11");
			DefSettings.Add("TimeExitTime", Typed(70, "time", 2));
			AddTyped(DefSettings, 72, "timespan_sec_50ms", 2, "TimeT13", "TimeT14", "TimeT15", "TimeT16", "TimeKeyManagerOpenIn", "TimeKeyManagerOpenFor");
			DefSettings.Add("EnableUnicode", Bits(92, "11111111"));

			// Ten reader blocks of 6 bytes each start here: Reader1 at 96, Reader2 at 102, ...,
			// Reader10 at 150, ending before byte 156.
			int offset = 96;
			for (int reader = 1; reader <= 10; reader++)
			{
				string prefix = "Reader" + reader.ToString();
				// CardType and Parameter share one byte: the low nibble is the card type, the high
				// nibble the parameter shifted down by 4.
				DefSettings.Add(prefix + "CardType", Bits(offset, "00001111"));
				DefSettings.Add(prefix + "Parameter", Bits(offset, "11110000", 4));
				DefSettings.Add(prefix + "Tag", new FentevoByteTableItem(offset + 1));
				// Bits 0..3 of this byte are single flags; bits 4..7 are given below as Direction
				// (two bits), KeyFunctions and LastCard.
				AddFlags(DefSettings, offset + 2, prefix + "Invert", prefix + "2LED", prefix + "CounterMode", prefix + "Blocked");
				DefSettings.Add(prefix + "Direction", Bits(offset + 2, "00110000", 4));
				DefSettings.Add(prefix + "KeyFunctions", Bits(offset + 2, "01000000"));
				DefSettings.Add(prefix + "LastCard", Bits(offset + 2, "10000000"));
				// The same byte is available both whole, as UnblockSource, and bit by bit, as
				// UnblockSourceI0..UnblockSourceI7.
				DefSettings.Add(prefix + "UnblockSource", new FentevoByteTableItem(offset + 3));
				AddNumberedFlags(DefSettings, offset + 3, prefix + "UnblockSourceI", 0);
				// Output is the whole byte; the same byte is also split into Door1..Door8 flags
				// for this reader.
				DefSettings.Add(prefix + "Output", new FentevoByteTableItem(offset + 4));
				AddNumberedFlags(DefSettings, offset + 4, prefix + "Door", 1);
				AddFlags(DefSettings, offset + 5, prefix + "UserPlusPIN", prefix + "NotEndPulseOnOutput");
				// Must match the six bytes used above (offset .. offset + 5) or the next reader's
				// fields would overlap this one.
				offset += 6;
			}

			DefSettings.Add("ControllerLang", new FentevoByteTableItem(181));
			DefSettings.Add("RTCCalibrationDirection", Bits(192, "00000011"));
			DefSettings.Add("RTCCalibrationDiff", Word(193));

			// V9 setup record
			V9DefSettings.SetRecordSize(624);
			// Thirteen single bytes at offsets 0..12, so DBDoor flags follow at 13.
			AddBytes(V9DefSettings, 0, "DeviceType", "DeviceSubtype", "Address", "SummerDLS", "AutumnDLS", "CommParity", "CommStop", "ComDelay", "ControllerLang", "StartMacro", "LEqMacro", "GtMacro", "UserType");
			AddNumberedFlags(V9DefSettings, 13, "DBDoor", 1);
			AddFlags(V9DefSettings, 14, "WakeUpNet", "WakeUpIO", "WakeUpFree1", "WakeUpFree2", "WakeUpFree3", "WakeUpFree4", "WakeUpFree5", "WakeUpFree6");
			V9DefSettings.Add("KeypadModel", new FentevoByteTableItem(15));
			// Seven bytes at offsets 17..23; CommBaud starts at 28.
			AddBytes(V9DefSettings, 17, "Dimmer", "CardLng", "TimeRecLng", "CardNumberLength", "BCC7CryptByte", "DimmerEco", "IOResetMacro");
			V9DefSettings.Add("CommBaud", Typed(28, "long", 4));
			AddFlags(V9DefSettings, 32, "FlagsCTRBuzzer", "FlagsFire", "FlagsSilentPrebreak", "FlagsButtonEvent", "FlagsSilentBreak", "FlagsTACalculation", "FlagsExitTime", "FlagsTamper");
			AddFlags(V9DefSettings, 33, "FlagsDoorSwitchEvent", "FlagsTimesInMinutes", "FlagsDoubleRead", "FlagsCurrentSensorOff", "FlagsOfflineMasterMode", "FlagsPCOpensDoor", "FlagsRollCodeCheck", "FlagsLinkCards");
			AddFlags(V9DefSettings, 34, "PathAfterReader", "PathAfterDoorSwitch", "PathResetClear", "PathClearAt00", "PathGlobalAPB", "FlagsSpiderMode", "Flags3PProtectionMode", "FlagsInvertKeypad");
			AddFlags(V9DefSettings, 35, "FlagsTransparentDisplay", "FlagsTemperatureEvent", "FlagsVoltageValue", "FlagsCurrentValue", "FlagsAutoFunctionEvent", "FlagsBorderOnButtons", "FlagsTAKeyBeforeCard", "FlagsProtocolReaders");
			AddFlags(V9DefSettings, 36, "FlagsChange3ProKeyOnCard", "FlagsCardDetectedSound", "FlagsBlockReaderAfterAccess", "PathSoftAPB", "DisableMobileCardV1");
			// Two bits (5 and 6) shifted down by 5, so the value read is 0..3.
			V9DefSettings.Add("PulseTimeUnit", Bits(36, "01100000", 5));
			V9DefSettings.Add("EnableCommLostEvent", Bits(36, "10000000"));
			V9DefSettings.Add("EnableExecFunctionEvent", Bits(37, "0000001"));
			AddBytes(V9DefSettings, 44, "InpHPolarity", "InptLPolarity");
			AddFlags(V9DefSettings, 44, "Door1NegSensor", "Door1NegSwitch", "Door2NegSensor", "Door2NegSwitch", "Door3NegSensor", "Door3NegSwitch", "Door4NegSensor", "Door4NegSwitch");
			AddFlags(V9DefSettings, 45, "Door5NegSensor", "Door5NegSwitch", "Door6NegSensor", "Door6NegSwitch", "Door7NegSensor", "Door7NegSwitch", "Door8NegSensor", "Door8NegSwitch");
			AddBytes(V9DefSettings, 46, "OutHPolarity", "OutLPolarity");
			// Output polarity for doors 1..8 lies in byte 46 and for doors 9..16 in byte 47, on
			// the same bytes also named OutHPolarity and OutLPolarity.
			AddNumberedFlags(V9DefSettings, 46, "OutPolarityDoor", 1);
			AddNumberedFlags(V9DefSettings, 47, "OutPolarityDoor", 9);
			// Eight words at 48, 50, ..., 62, so TimeEcoMode follows at 64.
			AddTyped(V9DefSettings, 48, "timespan_sec_100ms", 2, "TimeEnergyFor", "TimeOpenIn", "TimeOpenFor", "TimePreAlarmFor", "TimeInputDelay", "TimeLCDTime", "TimeReaderUnblockTime", "TimeLastCard");
			V9DefSettings.Add("TimeEcoMode", Typed(64, "timespan_min_100ms", 2));
			// Six words at 66..76, ending at 78; CntVal follows at 80.
			AddTyped(V9DefSettings, 66, "timespan_sec_100ms", 2, "TimeAlarmPulse", "TimeExitTime", "TimeMagnetTime", "TimeKeyboardLevelTime", "TimeTrapEntering", "TimeTrapInside");
			V9DefSettings.Add("CntVal", Word(80));
			V9DefSettings.Add("CntValResetTime", Typed(82, "time", 2));
			V9DefSettings.Add("SwitchGroup", Typed(84, "byte", 1));
			// SwitchOutput1..8 in byte 86 and SwitchOutput9..16 in byte 87.
			AddNumberedFlags(V9DefSettings, 86, "SwitchOutput", 1);
			AddNumberedFlags(V9DefSettings, 87, "SwitchOutput", 9);
			V9DefSettings.Add("PresenceCounter", Typed(88, "long", 4));

			// Sixteen reader blocks of 16 bytes each start at the V9 readers offset; Reader16
			// begins 240 bytes after Reader1.
			offset = V9_ADDRESS_SETTINGS_READERS_OFFSET;
			for (int reader = 1; reader <= 16; reader++)
			{
				string prefix = "Reader" + reader.ToString();
				AddBytes(V9DefSettings, offset, prefix + "CardType", prefix + "Tag", prefix + "Parameter");
				AddNumberedFlags(V9DefSettings, offset + 3, prefix + "UnblockSourceI", 0);
				// Each reader holds door flags for doors 1..8 in the byte at offset + 4 and doors
				// 9..16 in the next byte.
				AddNumberedFlags(V9DefSettings, offset + 4, prefix + "Door", 1);
				AddNumberedFlags(V9DefSettings, offset + 5, prefix + "Door", 9);
				AddFlags(V9DefSettings, offset + 6, prefix + "Invert", prefix + "BlockKbdWithReader", prefix + "CounterMode", prefix + "Blocked");
				V9DefSettings.Add(prefix + "Direction", Bits(offset + 6, "00110000", 4));
				V9DefSettings.Add(prefix + "KeyFunctions", Bits(offset + 6, "01000000"));
				V9DefSettings.Add(prefix + "LastCard", Bits(offset + 6, "10000000"));
				AddFlags(V9DefSettings, offset + 7, prefix + "UserPlusPIN", prefix + "NotEndPulseOnOutput", prefix + "TemplateSearch", prefix + "NoBlockStatusResetAtIOReset", prefix + "Free1B12", prefix + "FingerPlusUserPlusPIN", prefix + "DoorNotOpenedEvent", prefix + "Free1B15");
				AddFlags(V9DefSettings, offset + 8, prefix + "ReaderSound", prefix + "3ProMode", prefix + "UseSerialIf3ProFails", prefix + "Free2B03", prefix + "Free2B04", prefix + "Free2B05", prefix + "Free2B06", prefix + "Free2B07");
				AddBytes(V9DefSettings, offset + 9, prefix + "DeviceType", prefix + "DeviceSubtype");
				V9DefSettings.Add(prefix + "TimeEnergyFor", Typed(offset + 12, "timespan_sec_100ms", 2));
				V9DefSettings.Add(prefix + "AnprIP3", Typed(offset + 14, "byte", 1));
				V9DefSettings.Add(prefix + "AnprIP4", Typed(offset + 15, "byte", 1));
				// Must stay 16 to match the block size used by the V9 definitions for readers.
				offset += 16;
			}

			// Sixteen door blocks of 16 bytes each start at the V9 doors offset.
			offset = V9_ADDRESS_SETTINGS_DOORS_OFFSET;
			for (int door = 1; door <= 16; door++)
			{
				string prefix = "Door" + door.ToString();
				V9DefSettings.Add(prefix + "Number", Typed(offset, "byte", 1));
				// For doors, flags 1..8 are at offset + 5 and 9..16 at offset + 4, the reverse of
				// the reader blocks above.
				AddNumberedFlags(V9DefSettings, offset + 5, prefix + "Door", 1);
				AddNumberedFlags(V9DefSettings, offset + 4, prefix + "Door", 9);
				offset += 16;
			}

			// V9 fixed (terminal) settings
			AddBytes(V9DefFixed, 0, "EncoderLoops", "CharPause", "FTTextbox", "FTButtons", "KeypadChanged", "KeypadLevelOnReset", "LogLevel");
			AddBytes(V9DefFixed, 8, "ProtocolRdrCh", "SpiderComCh");
			AddTyped(V9DefFixed, 10, "word", 2, "MinTouchLen", "TemperatureCalibration", "TemperatureLimit");
			// Two 4-byte IP items at 16 and 20, followed by four words at 24..30 and three more
			// IPs at 32, 36 and 40.
			AddTyped(V9DefFixed, 16, "ip", 4, "IPV4Address", "IPV4Netmask");
			AddTyped(V9DefFixed, 24, "word", 2, "IPV4NetTimeout", "IPV4NetPort", "IPV4NetPort2", "IPV4NetPort3");
			AddTyped(V9DefFixed, 32, "ip", 4, "IPV4Gateway", "IPV4DNS1", "IPV4DNS2");
			// Seven flags occupy bits 0..6 of byte 44; bit 7 is left unnamed.
			AddFlags(V9DefFixed, 44, "FlagsInvertedClock", "FlagsDHCP", "FlagsInvertedPixel", "FlagsCloudMode", "FlagsDisableV7", "FlagsShuffleKeys", "FlagsPeriodicGratuitousARP");
			AddFlags(V9DefFixed, 45, "FlagsTemperatureRecording", "FlagsCurrentRecording", "FlagsVoltageRecording");
			AddTyped(V9DefFixed, 46, "byte", 1, "IPV4Free1", "IPV4NetEnable");
			AddTyped(V9DefFixed, 48, "ip", 4, "IPV4StreamAddress1", "IPV4StreamAddress2", "IPV4StreamAddress3");
			V9DefFixed.Add("IPV4StreamNetPort", Word(60));
			V9DefFixed.Add("RTCCalibrationDiff", Word(64));
			V9DefFixed.Add("RTCCalibrationDirection", Bits(66, "00000011"));
			V9DefFixed.Add("CurrentLimit", Word(68));
			AddTyped(V9DefFixed, 70, "byte", 1, "ScreenCalibrationX", "ScreenCalibrationY", "ScreenOffsetX", "ScreenOffsetY", "AudioVolume");
			V9DefFixed.Add("Free6", new FentevoByteTableItem(75));
			AddTyped(V9DefFixed, 76, "word", 2, "Life", "SystemSetupChecksum");
			// Seven 4-byte colors at 80..104, ending at 108; the last two colors start separately
			// at 136 and 140.
			AddTyped(V9DefFixed, 80, "color", 4, "ColorsText", "ColorsBackground", "ColorsHighlight", "ColorsStatus", "ColorsPassive", "ColorsIdle", "ColorsBlocked");
			AddTyped(V9DefFixed, 136, "color", 4, "ColorsApproved", "ColorsRejected");
			V9DefFixed.Add("CardRWMode", Typed(144, "byte", 1));
			V9DefFixed.Add("Free7", new FentevoByteTableItem(145));
			V9DefFixed.Add("CardDataAddress", Word(146));
			V9DefFixed.Add("ValueForSubtraction", Typed(148, "long", 4));
			AddTyped(V9DefFixed, 160, "byte", 1, "WirelessPower", "WirelessChannel");
			V9DefFixed.Add("FingerSecurityLevel", Typed(165, "byte", 1));
			AddTyped(V9DefFixed, 176, "word", 2, "SenseZero", "SenseFull");
			AddTyped(V9DefFixed, 180, "byte", 1, "SenseInterval", "BacklightSensorThreshold", "BacklightBrightnessDay", "BacklightBrightnessNight");

			// terminal network settings
			DefTerminalNetSettings.Add("IPAddress", Typed(0, "byte", 4));
			DefTerminalNetSettings.Add("Netmask", Typed(4, "byte", 4));

			// status
			AddStatusBits(DefStatus, 0, "Input", 8);
			AddStatusBits(DefStatus, 1, "Input", 0);
			AddStatusBits(DefStatus, 2, "OutputActive", 0);
			AddStatusBits(DefStatus, 3, "ReaderBlocked", 0);
			AddStatusBits(DefStatus, 4, "BreakIn", 0);
			AddStatusBits(DefStatus, 5, "OutputUnlocked", 0);
			// Byte 6 packs four fields: bit 7 new events, bit 6 service, bits 4..5 key repeat and
			// bits 0..3 the last key.
			DefStatus.Add("HasNewEvents", Bits(6, "10000000"));
			DefStatus.Add("Service", Bits(6, "01000000"));
			DefStatus.Add("KeyRepeat", Bits(6, "00110000"));
			DefStatus.Add("LastKey", Bits(6, "00001111"));
			// The All* items read bytes 0, 2, 3, 4 and 5 whole, as an alternative to the per-bit
			// names above.
			DefStatus.Add("AllInput", new FentevoByteTableItem(0));
			DefStatus.Add("AllOutput", new FentevoByteTableItem(2));
			DefStatus.Add("AllReaderBlocked", new FentevoByteTableItem(3));
			DefStatus.Add("AllBreakIn", new FentevoByteTableItem(4));
			DefStatus.Add("AllOutputUnlocked", new FentevoByteTableItem(5));

			// application record
			DefApplication.Add("BuildVersion", new FentevoByteTableItem(7));
			DefApplication.Add("PresentCounter", Word(8));
			DefApplication.Add("Time", Typed(10, "data", 4));
			AddBytes(DefApplication, 14, "LastFunction", "MemoryCapacity");
			DefApplication.Add("Model", Typed(16, "data", 4));
			// Version is the word at 20; VersionMajor and VersionMinor are the same two bytes read
			// one at a time.
			DefApplication.Add("Version", Word(20));
			AddBytes(DefApplication, 20, "VersionMajor", "VersionMinor");
			DefApplication.Add("LastCard", Typed(22, "long", 4));
			AddBytes(DefApplication, 26, "Reader", "UPS", "UDC", "UAK");
			DefApplication.Add("SystemCode", Word(30));
			AddBytes(DefApplication, 32, "ResetCounter", "TrapCounter", "WatchDogCounter", "FactoryDefaultsCounter");
			DefApplication.Add("OnSeconds", Typed(36, "long", 4));
			DefApplication.Add("SwitchOns", Word(40));
			DefApplication.Add("PrinterStatus", Word(44));
			DefApplication.Add("ParkCard", Word(46));

			// display and texts
			AddBytes(DefDisplayMemory, 0, "Seconds", "Const0", "PosY", "PosX", "Clear", "BuzzerPulse", "BuzzerRepeat", "BuzzerPause");
			// Text starts at byte 16 and is 40 bytes long; bytes 8..15 are not named in this
			// table.
			DefDisplayMemory.Add("Text", Typed(16, "data", 40));

			DefWriteTexts.Add("AllTexts", Typed(0, "data", 250));

			// events
			DefEvent.Add("DateTime", Typed(0, "data", 4));
			// Reader uses only the low five bits of byte 3.
			DefEvent.Add("Reader", Bits(3, "00011111"));
			DefEvent.Add("HasKey", Bits(4, "10000000"));
			DefEvent.Add("Key", Bits(4, "01111000"));
			DefEvent.Add("KeyEvent", Bits(4, "00000111"));
			DefEvent.Add("Event", Bits(4, "01111111"));
			DefEvent.Add("Card", Typed(5, "data", 3));

			AddBytes(DefStatusAndEvents, 0, "Const", "Flag");

			AddBytes(DefExecuteFunction, 0, "Reader", "Function");

			// users
			DefUser.Add("Card", Typed(0, "data", 3));
			AddBytes(DefUser, 3, "Group", "Status");
			// Byte 4 is also split into flags: bit 7 date validation, bit 6 counter mode, bit 5
			// master, bit 4 keypad card, bit 3 reset at 0, bit 2 lost, and bits 0..1 the in/out
			// state.
			DefUser.Add("DateValidation", Bits(4, "10000000"));
			DefUser.Add("CounterMode", Bits(4, "01000000"));
			DefUser.Add("Master", Bits(4, "00100000"));
			DefUser.Add("KeypadCard", Bits(4, "00010000"));
			DefUser.Add("ResetStatusAt0", Bits(4, "00001000"));
			DefUser.Add("Lost", Bits(4, "00000100"));
			DefUser.Add("InOut", Bits(4, "00000011"));
			AddBytes(DefUser, 5, "LinkCode", "RollCounter");
			DefUser.Add("Counter", Word(9));
			DefUser.Add("Name", Typed(11, "data", 13));
			// PIN and validity bytes are named by single byte offsets 6..10, which are the same
			// bytes also reachable through LinkCode, RollCounter and Counter.
			DefUser.Add("PINByte0", new FentevoByteTableItem(10));
			DefUser.Add("PINByte1", new FentevoByteTableItem(9));
			DefUser.Add("PINByte2", new FentevoByteTableItem(6));
			DefUser.Add("ValidTillByte0", new FentevoByteTableItem(8));
			DefUser.Add("ValidTillByte1", new FentevoByteTableItem(7));

			// V9 master
			V9DefMaster.Add("Roll", Word(0));
			V9DefMaster.Add("Group", Word(2));
			V9DefMaster.Add("Card", Typed(4, "long", 4));
			V9DefMaster.Add("Pin", Typed(8, "long", 4));
			// Flags is a whole byte given an explicit zero mask value.
			V9DefMaster.Add("Flags", new FentevoByteTableItem(12, "byte", 1, (byte)0));
			V9DefMaster.Add("IdType", new FentevoByteTableItem(13));
			V9DefMaster.Add("Free", Typed(26, "data", 6));

			DefFindCard.Add("Const", new FentevoByteTableItem(0));
			DefFindCard.Add("Card", Typed(1, "data", 3));

			// time intervals
			DefInterval.Add("From", Word(0));
			DefInterval.Add("To", Word(2));
			AddBytes(DefInterval, 4, "Function", "Days");
			// The order here fixes the bit: Monday is bit 7, Tuesday bit 6, ..., Sunday bit 1 and
			// Holiday bit 0 of byte 5.
			string[] days = { "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday", "Holiday" };
			for (int day = 0; day < days.Length; day++)
			{
				// 7 - day maps index 0 to bit 7 and index 7 to bit 0, so the array must keep
				// exactly eight entries or BitMask throws.
				DefInterval.Add(days[day], Bits(5, BitMask(7 - day)));
			}
			DefInterval.Add("Free", Word(6));

			// commands
			AddBytes(DefStructure, 0, "GroupL", "GroupH", "ReaderL", "ReaderH", "PLC", "Function");
			// Intervals start at byte 6 with zero length, marking where the variable part of the
			// record begins.
			DefStructure.Add("Intervals", Typed(6, "data", 0));

			// holidays
			DefHoliday.Add("Date", Typed(0, "data", 2));
			DefHoliday.Add("Free", new FentevoByteTableItem(2));

			// macros
			AddBytes(DefMacro, 0, "EventId", "Reader");
			// Four output words at 2, 4, 6 and 8; the input bytes start at 10.
			AddTyped(DefMacro, 2, "word", 2, "Output0", "Output1", "Output2", "Output3");
			for (int input = 0; input < 8; input++)
			{
				// One byte per input at 10..17: the low five bits select the macro, the high three
				// bits (shifted down by 5) are the condition.
				DefMacro.Add("Input" + input.ToString() + "Macro", Bits(10 + input, "00011111"));
				DefMacro.Add("Input" + input.ToString() + "Condition", Bits(10 + input, "11100000", 5));
			}
			for (int time = 0; time < 4; time++)
			{
				// Each time slot takes 3 bytes: a word duration at 18 + 3t and a byte macro at 20
				// + 3t, so slot 3 uses 27..29 and the reader nibbles start at 30.
				DefMacro.Add("Time" + time.ToString() + "Duration", Word(18 + time * 3));
				DefMacro.Add("Time" + time.ToString() + "Macro", Typed(20 + time * 3, "byte", 1));
			}
			// Four readers packed as nibbles in bytes 30 and 31: Reader4 high and Reader3 low in
			// byte 30, Reader2 high and Reader1 low in byte 31.
			DefMacro.Add("Reader4", Bits(30, "11110000", 4));
			DefMacro.Add("Reader3", Bits(30, "00001111"));
			DefMacro.Add("Reader2", Bits(31, "11110000", 4));
			DefMacro.Add("Reader1", Bits(31, "00001111"));

			// event macros
			for (int eventNumber = 0; eventNumber < 64; eventNumber++)
			{
				// One byte per event number 0..63 at the offset equal to that number: the high
				// three bits are the record level, the low five bits the macro.
				DefEventMacro.Add("Event" + eventNumber.ToString() + "RecordLevel", Bits(eventNumber, "11100000", 5));
				DefEventMacro.Add("Event" + eventNumber.ToString() + "Macro", Bits(eventNumber, "00011111"));
			}

			// key types
			for (int keyType = 0; keyType < 16; keyType++)
			{
				// Sixteen key types, one byte each at offsets 0..15.
				DefKeyTypes.Add("KeyType_" + keyType.ToString(), new FentevoByteTableItem(keyType));
			}

			// V9 MAC settings
			V9DefTerminalMACSettings.Add("MACAddress", Typed(0, "mac", 6));
			V9DefTerminalMACSettings.Add("MACFree", Typed(6, "data", 6));
			AddTyped(V9DefTerminalMACSettings, 12, "byte", 1, "MACRFIDAntennaCalibration", "MACTblBuildVersion");
			V9DefTerminalMACSettings.Add("MACTblVersionMinor", Word(14));
			AddTyped(V9DefTerminalMACSettings, 16, "ip", 4, "MACIPV4Address", "MACIPV4Netmask");
			AddTyped(V9DefTerminalMACSettings, 24, "word", 2, "MACIPV4NetTimeout", "MACIPV4NetPort", "MACIPV4NetPort2", "MACIPV4NetPort3");
			AddTyped(V9DefTerminalMACSettings, 32, "ip", 4, "MACIPV4Gateway", "MACIPV4DNS1", "MACIPV4DNS2");
			AddFlags(V9DefTerminalMACSettings, 44, "MACFlagsInvertedClock", "MACFlagsDHCP", "MACFlagsInvertedPixel", "MACFlagsCloudMode", "MACFlagsDisableV7", "MACFlagsShuffleKeys", "MACFlagsPeriodicGratuitousARP");
			AddFlags(V9DefTerminalMACSettings, 45, "MACFlagsTemperatureRecording", "MACFlagsCurrentRecording", "MACFlagsVoltageRecording");
			// Byte 45 is exposed both as three single flags and as the whole byte MACFlagsFree.
			V9DefTerminalMACSettings.Add("MACFlagsFree", Typed(45, "byte", 1));
			AddTyped(V9DefTerminalMACSettings, 46, "byte", 1, "MACIPV4Free1", "MACIPV4NetEnable");

			// V9 fingerprint settings
			V9DefFingerprintSettings.Add("FingerSettings", Typed(0, "byte", 1));
			V9DefFingerprintSettings.Add("FingerErrorCode", Word(2));
			V9DefFingerprintSettings.Add("FingerTemplatesCount", Typed(4, "long", 4));

			// V9 screen keyboard
			AddTyped(V9DefScreenKeyboard, 0, "long", 4, "SKbdFGColor", "SKbdTXTColor", "SKbdBrdColor");
			V9DefScreenKeyboard.Add("SKbdButtonType", Typed(12, "byte", 1));
			// Byte 13 packs orientation in bits 0..1, border in bit 2, pressed in bit 3 and image
			// in bits 4..5.
			V9DefScreenKeyboard.Add("SKbdFlagsOrientation", Bits(13, "00000011"));
			V9DefScreenKeyboard.Add("SKbdFlagsBorder", Bits(13, "00000100"));
			V9DefScreenKeyboard.Add("SKbdFlagsPressed", Bits(13, "00001000"));
			V9DefScreenKeyboard.Add("SKbdFlagsImage", Bits(13, "00110000"));
			AddTyped(V9DefScreenKeyboard, 14, "word", 2, "SKbdPosX", "SKbdPosY", "SKbdLenX", "SKbdLenY");
			AddTyped(V9DefScreenKeyboard, 22, "byte", 1, "SKbdTextNum", "SKbdCharCode", "SKbdKeyCode", "SKbdBtnFunction");
			AddTyped(V9DefScreenKeyboard, 26, "word", 2, "SKbdTxtOffsetX", "SKbdTxtOffsetY");
			// Fourteen single bytes at 30..43, so SKbdFree starts at 44.
			AddTyped(V9DefScreenKeyboard, 30, "byte", 1, "SKbdFontPixelsX", "SKbdFontPixelsY", "SKbdFontThikness", "SKbdCharSpacingX", "SKbdCharSpacingY", "SKbdNewKeypadLevel", "SKbdKeypadLevel", "SKbdEventNumber", "SKbdParameter0", "SKbdImageNumber", "SKbdSoundNumber", "SKbdImageANumber", "SKbdImageBNumber", "SKbdImageCNumber");
			V9DefScreenKeyboard.Add("SKbdFree", Typed(44, "data", 4));

			// V9 protocol reader card status
			AddFlags(V9DefProtocolCardStatus, 0, "RWCNewCard", "RWCCardPresent", "RWCReadCard", "RWCWriteCard", "RWCBusy", "RWCBccError", "RWCChangeKey", "RWCError");
			V9DefProtocolCardStatus.Add("RWCStatusFree", Bits(1, "11111111"));
			V9DefProtocolCardStatus.Add("RWCErrorCode", Word(2));
			// Two 4-byte values at 4 and 8, four bytes at 12..15, two 4-byte values at 16 and 20,
			// and the command byte at 24.
			AddTyped(V9DefProtocolCardStatus, 4, "long", 4, "RWCAddress", "RWCLength");
			AddTyped(V9DefProtocolCardStatus, 12, "byte", 1, "RWCKeyNr", "RWCCardType", "RWCCardFile", "RWCFree");
			AddTyped(V9DefProtocolCardStatus, 16, "long", 4, "RWCCardNumLow", "RWCCardNumHi");
			V9DefProtocolCardStatus.Add("RWCCommand", Typed(24, "byte", 1));

			// V9 protocol reader card data
			V9DefProtocolCardData.Add("RWCDRoll", Word(0));
			V9DefProtocolCardData.Add("RWCDGroup", Word(2));
			AddTyped(V9DefProtocolCardData, 4, "long", 4, "RWCDCode", "RWCDPin");
			// Byte 12 packs APB status in bits 0..1, lost card in bit 2 and the supervisor,
			// counter and value modes in bits 5, 6 and 7.
			V9DefProtocolCardData.Add("RWCDFlagsAPBStatus", Bits(12, "00000011"));
			V9DefProtocolCardData.Add("RWCDFlagsLostCard", Bits(12, "00000100"));
			V9DefProtocolCardData.Add("RWCDFlagsSupervisor", Bits(12, "00100000"));
			V9DefProtocolCardData.Add("RWCDFlagsCounterMode", Bits(12, "01000000"));
			V9DefProtocolCardData.Add("RWCDFlagsValueMode", Bits(12, "10000000"));
			V9DefProtocolCardData.Add("RWCDIdType", Bits(13, "00001111"));
			AddTyped(V9DefProtocolCardData, 14, "word", 2, "RWCDValidFrom", "RWCDValidTo", "RWCDLink", "RWCDTemplateNrRdr1", "RWCDTemplateNrRdr2", "RWCDTemplateNrRdr3", "RWCDTemplateNrRdr4");
			AddTyped(V9DefProtocolCardData, 22, "byte", 1, "RWCDLastRegTimeHour", "RWCDLastRegTimeMinute");
			AddTyped(V9DefProtocolCardData, 24, "word", 2, "RWCDCount", "RWCDValue", "RWCDUserId");
			V9DefProtocolCardData.Add("RWCDCompany", Typed(30, "byte", 1));
			// Byte 31 packs Key0 in bits 0..2, Key1 in bits 3..5 and the checksum in bits 6..7.
			V9DefProtocolCardData.Add("RWCDKey0", Bits(31, "00000111"));
			V9DefProtocolCardData.Add("RWCDKey1", Bits(31, "00111000"));
			V9DefProtocolCardData.Add("RWCDChecksum", Bits(31, "11000000"));
			V9DefProtocolCardData.Add("RWCDName", Typed(32, "data", 30));
			V9DefProtocolCardData.Add("RWCDEndFree", Word(62));
			// These two items start again at offsets 0 and 2, giving a second reading of the first
			// bytes of the same record.
			V9DefProtocolCardData.Add("RWCCMifareClassicAddress", Word(0));
			V9DefProtocolCardData.Add("RWCCValueSubtract", Word(2));

			// V9 names
			V9DefNames.Add("NameData", Typed(0, "data", 64));
		}

		/// <summary>
		/// Returns an 8 character bit mask ("00000001" for bit 0 ... "10000000" for bit 7)
		/// </summary>
		private static string BitMask(int bit)
		{
			// Bit counts from the right: bit 0 gives "00000001", bit 3 gives "00001000", bit 7
			// gives "10000000". The result is always eight characters, and a bit outside 0..7
			// makes one of the counts negative, so the string constructor throws.
			return new string('0', 7 - bit) + "1" + new string('0', bit);
		}

		/// <summary>
		/// Item with given type and length covering the whole byte(s)
		/// </summary>
		private static FentevoByteTableItem Typed(int offset, string type, int length)
		{
			// The 255 mask selects all eight bits, so the item spans whole bytes rather than part
			// of one.
			return new FentevoByteTableItem(offset, type, length, (byte)255);
		}

		/// <summary>
		/// Two byte word item
		/// </summary>
		private static FentevoByteTableItem Word(int offset)
		{
			return Typed(offset, "word", 2);
		}

		/// <summary>
		/// Item for bits of one byte selected by the mask
		/// </summary>
		private static FentevoByteTableItem Bits(int offset, string mask)
		{
			return new FentevoByteTableItem(offset, "byte", 1, mask);
		}

		/// <summary>
		/// Item for bits of one byte selected by the mask, shifted by the given count
		/// </summary>
		private static FentevoByteTableItem Bits(int offset, string mask, int shift)
		{
			return new FentevoByteTableItem(offset, "byte", 1, mask, shift);
		}

		/// <summary>
		/// Adds single byte items at consecutive offsets
		/// </summary>
		private static void AddBytes(FentevoByteTable table, int firstOffset, params string[] names)
		{
			for (int index = 0; index < names.Length; index++)
			{
				// One byte per name at firstOffset, firstOffset + 1, and so on, so the order of
				// names is the order in the record.
				table.Add(names[index], new FentevoByteTableItem(firstOffset + index));
			}
		}

		/// <summary>
		/// Adds items of the same type and length placed one after another
		/// </summary>
		private static void AddTyped(FentevoByteTable table, int firstOffset, string type, int length, params string[] names)
		{
			for (int index = 0; index < names.Length; index++)
			{
				// Items follow one another with no gap: item i starts at firstOffset + i * length.
				// For example, four words from offset 2 land at 2, 4, 6 and 8.
				table.Add(names[index], Typed(firstOffset + index * length, type, length));
			}
		}

		/// <summary>
		/// Adds single bit flags of one byte, first name is bit 0
		/// </summary>
		private static void AddFlags(FentevoByteTable table, int offset, params string[] names)
		{
			for (int bit = 0; bit < names.Length; bit++)
			{
				// The first name gets bit 0 and each later name the next bit up. Fewer than eight
				// names leave the upper bits unnamed; a ninth name would ask BitMask for bit 8 and
				// throw.
				table.Add(names[bit], Bits(offset, BitMask(bit)));
			}
		}

		/// <summary>
		/// Adds eight single bit flags of one byte named prefix + number + suffix, first number is bit 0
		/// </summary>
		private static void AddNumberedFlags(FentevoByteTable table, int offset, string prefix, int firstNumber, string suffix = "")
		{
			for (int bit = 0; bit < 8; bit++)
			{
				// Always eight names whatever the byte holds. For example, prefix
				// "OutPolarityDoor" with firstNumber 1 gives OutPolarityDoor1 on bit 0 up to
				// OutPolarityDoor8 on bit 7; a second call on the next byte with firstNumber 9
				// continues with 9..16.
				table.Add(prefix + (firstNumber + bit).ToString() + suffix, Bits(offset, BitMask(bit)));
			}
		}

		/// <summary>
		/// Adds eight status bits of one byte, each shifted to its bit position
		/// </summary>
		private static void AddStatusBits(FentevoByteTable table, int offset, string prefix, int firstNumber)
		{
			for (int bit = 0; bit < 8; bit++)
			{
				string name = prefix + (firstNumber + bit).ToString();
				// Bit 0 already sits at the lowest position, so it is the only bit added without a
				// shift; every other bit is shifted by its own position.
				if (bit == 0)
					table.Add(name, Bits(offset, BitMask(bit)));
				else
					table.Add(name, Bits(offset, BitMask(bit), bit));
			}
		}
	}
}
