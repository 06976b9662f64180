namespace PelmeRia
{
    public enum CommType
    {
        Serial,
        TcpIp,
        USB
    }

    /// <summary>
    /// Underlying values 0 and 1 are fixed by explicit assignment, unlike CommType.
    /// </summary>
    public enum CommunicationProtocol
    {
        V7 = 0,
        V9 = 1
    }

    public enum ControllerDeviceType
    {
        /// <summary>
        /// No screen, standalone
        /// </summary>
        StandAlone = 0,
        /// <summary>
        /// 26bit reader input, local buttons and siren only
        /// </summary>
        WiegandSingleKey = 1,
        /// <summary>
        /// Wiegand input, accepts keypad characters after enter
        /// </summary>
        WiegandKeysAfterEnter = 2,

        /// <summary>
        /// From here values are implicit, continuing 3, 4, 5 in order; inserting a member shifts
        /// every later value.
        /// </summary>
        W72,
        OnlineController,
        KeyManager,
        ElectronicPurse,
        ElectronicPurseSetValue,
        TableReader,
        ProtocolReader,
        Trap1,
        Trap2,
        CloudReader
    }

    public enum ControllerType
    {
        /// <summary>
        /// Negative sentinels stay clear of the model codes, which start at 0.
        /// </summary>
        UndefinedController = -127,
        SearchController = -126,

        Populus1 = 0,
        Populus2 = 1,
        Populus4 = 2,
        Regis = 3,
        Regis_NT = 4,
        Focus = 5,
        Mobilis = 6,
        Regis_Lunch = 7,
        Regis_NT_Lunch = 8,
        Focus_Lunch = 9,
        Simplex = 10,
        IO_Module = 11,
        KeyManager = 12,
        StandaloneReader = 13,
        Rex = 14,
        Regis_Touch = 15,
        RegisTr = 16,
        RegisH = 17,
        RexV9 = 18,
        KeyManagerV9 = 19,
        SpiderV9 = 20,
        PopulusV9 = 21,
        RexF = 22,
        RegisM = 23,
        Focus7 = 24,
        Trigger = 25,
        PopulusNec = 26,
        Focus_Kit = 27,
        RegisT = 28,
        DXUSB = 29,
        Sensor = 30,
        PopulusA = 31,
        RegisR = 32,
        PopulusV9Relay = 33,
        PopulusV9Slimline = 34,
        KeyManagerV9PLC = 35,
        ProtocolReader = 36,
        RegisF = 37,
        RegisS = 38,
        /// <summary>
        /// 40 is skipped; PopulusH is explicitly 41, so values are not contiguous and must not be
        /// treated as indexes.
        /// </summary>
        Lockart = 39,
        PopulusH = 41,
        PopulusO = 42,
        PopulusX=43,
        PowerH20=44,
        RegisZ=45
    }

    public enum ControllerKind
    {
        /// <summary>
        /// Implicit values 0 and 1; reordering changes what serialized numbers mean.
        /// </summary>
        Spider,
        Terminal
    }

    public enum EventSource
    {
        Hardware = 0,
        Web = 1,
        /// <summary>
        /// 2 is unassigned, so casting 2 yields an unnamed value.
        /// </summary>
        Mobile = 3,
        Manual = 4,
        LocationTag = 5,
        MobileNFC = 6
    }

    public enum PelmeRiaDoorStatus
    {
        /// <summary>
        /// Numbering starts at 0 for OPEN, so a default-initialized field reads as OPEN rather than
        /// UNKNOWN.
        /// </summary>
        OPEN = 0x00,
        CLOSED = 0x01,
        UNKNOWN = 0x02
    }

    /// <summary>
    /// A macro is either a normal macro or a special type macro that has to be treated in different way.
    /// Simple mechanism of 'special' macros is that these macros (firmware actually) enable burst mode and
    /// send all events to software. It is therefore possible to implement (OSS!) firmware behavoir, like
    /// 'trigger on not2unlock burst-polling event'. Which of course cannot be done in normal macro.
    /// </summary>
    public enum MacroType
    {
        /// <summary>
        /// 0 is the default, so an unset MacroType is treated as a normal macro.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Standard controller macros, such as Tamper start in reaction of 'event door open for long time'
        /// will start '02x05'. CONF_MACRO_TF_STARTER aka. Front panel.
        /// 
        /// CONF_MACRO_TF_STARTER is triggered by ET_DOOR with door status 20 (door is opened greater time then defined by U/A), 
        /// setting 02 05, 02 06, 00 00.
        /// </summary>
        TFStarter = 1,
        /// <summary>
        /// CONF_MACRO_FIRE starts by ET_COMMAND with ET_COMMAND type 05 (new fire status), 
        /// setting 00 05, 00 06, 05 55.
        /// </summary>
        Fire = 2,
        /// <summary>
        /// CONF_MACRO_TAMPER_ARCH starts by ET_INPUT with input no. 7 and ET_INPUT on output 04 (blocking 7 in 4),
        /// setting 02 0a, 02 0b, 00 00
        /// </summary>
        TamperA = 3,

        /// <summary>
        /// CONF_MACRO_TAMPER_VECT starts with either ET_INPUT with input no. 5 and ET_INPUT on output 02 (blocking 5 in 2) 
        /// or ET_INPUT with input no. 6 and ET_INPUT on output 02 (blocking 6 in 2). This means that there are two possible 
        /// events that can start the macro. Macro settings 02 0e, 02 05 for first input start event and 02 0e, 02 06 for the 
        /// second input start event + first input start event read/time checking conditions.
        /// </summary>
        TamperB = 4,
    }

    public enum MeasuringQuantities : int
    {
        /// <summary>
        /// Codes run contiguously from 0x1E to 0x23 (30 to 35).
        /// </summary>
        Temperature = 0x1E,
        Humidity = 0x1F,
        BoxTemperature = 0x20,
        Current = 0x21,
        Voltage = 0x22,
        GasLevel = 0x23
    }

    public enum ProtocolCardApplication : int
    {
        Undefined = 0,
        /// <summary>
        /// Explicit application identifiers; the trailing decimals equal the hex values.
        /// </summary>
        PRO3 = 0x0000040C, //1036
        OSS = 0x00F561E0   //16081376
    }

    public enum ProtocolCardApplicationKey : int
    {
        Master = 0,
        OSS = 1,
        CPB = 2
    }

    public enum ProtocolCardCommand
    {
        Idle = 0,
        ReadFile = 1,
        WriteFile = 2,
        Format = 3,
        CreateApplication = 4,
        CreateFile = 5,
        BruteForce = 6,
        ChangeKey = 7,
        DeleteFile = 8
    }

    public enum ProtocolCardControllerKey
    {
        PRO3Current = 0,
        PRO3Old = 1,
        PRO3Default = 2,
        OSSCurrent = 3,
        OSSOld = 4,
        OSSDefault = 5

    }



    public enum ProtocolCardError
    {
        /// <summary>
        /// Errors start at 100, leaving 0 as the only success value.
        /// </summary>
        NoError                 = 0,
        AuthenticationFailed    = 100,
        ReadFailed              = 101,
        WriteFailed             = 102,
        NoSuchFile              = 103,
        SizeLimit               = 104,
        CommunicationError      = 105,
        ContentError            = 106,
        UnknownError            = 107,
        NoSuchApplication       = 108,
        CreateApplicationFailed = 109,
        CreateFileFailed        = 110,
        ChangeKeyFailed         = 111,
        UIDMismatch             = 112
    }

    public enum ProtocolCardFile
    {
        Info = 0,
        Data = 1,
        Event = 2,
        Blacklist = 3,
        Project = 4,
        RFID = 5
    }

    public enum ProtocolCardFileType
    {
        Standard = 0,
        Backup = 1
    }

    public enum ProtocolCardPurpose : int
    {
        Undefined = 0,
        User = 1,
        Configuration = 2
    }

    public enum ProtocolCardSystemCardType
    {
        Standard        = 0,

        /// <summary>
        /// System card types occupy the top of the 16-bit range, 0xFFFD to 0xFFFF (65533 to 65535);
        /// all other values count as Standard.
        /// </summary>
        Dissassembly = 0xFFFD,
        BatteryChange = 0xFFFE,
        Service = 0xFFFF
    }

    public enum ProtocolCardType : int
    {
        MifareClassic = 1,
        Desfire = 5,
        /// <summary>
        /// 255 marks unknown; 0 has no name here.
        /// </summary>
        Undefined = 255
    }

    public enum ReaderDirection
    {
        /// <summary>
        /// Pass, 3, equals Entry | Exit (1 | 2).
        /// </summary>
        Entry = 0x01,
        Exit = 0x02,
        Pass = 0x03
    }

    public enum ReaderType
    {
        R1D = 0,
        wiegand = 1,
        R4D = 2,
        R1W = 3,
        R1W_K = 4,
        R4W = 5,
        R4W_26bit = 6,
        R1M60 = 7,
        Magnetic_stripe = 8,
        Keyboard = 9,
        R5W = 10,
        Wiegand_26bit = 11,
        IO_module = 12,
        Key = 13,
        wiegand_custom = 14,
        FS_300 = 15,
        Finger = 16,
        Direct = 17,
        Direct_C4 = 18,
        Protocol = 19,
        RexF_reader = 20,
        Hid = 21,
        Relay = 22,
        Lockart = 23
    }

    public enum ScreenKeypadModels : int
    {
        /// <summary>
        /// 5 to 8 are unassigned; Custom is 9.
        /// </summary>
        Horizontal_TA = 0,
        Numeric = 1,
        Vertical = 2,
        Vertical_TA = 3,
        Horizontal = 4,
        Custom = 9
    }

    public enum ScreenResoluton : int
    {
        R800x480 = 0,
        R480x272 = 1,
        R1024x600 = 2,
        R400x240 = 3,
        /// <summary>
        /// 255 is set apart from the screen sizes, which use 0 to 3.
        /// </summary>
        Mobile = 255
    }

    public enum UserIDType
    {
        /// <summary>
        /// -1 marks undefined, while 0 means any identifier is accepted.
        /// </summary>
        Undefined = -1,
        Any = 0, 
        Rf = 1, 
        /// <summary>
        /// 2 and 3 are unassigned.
        /// </summary>
        Remo = 4, 
        KeypadCode = 5, 
        MobileID = 6, 
        FingerID = 7
    }

    public enum supportedBaudRates
    {
        /// <summary>
        /// Each member's value equals its rate in bits per second, so the cast to int gives the
        /// baud rate directly.
        /// </summary>
        B9600 = 9600,
        B19200 = 19200,
        B38400 = 38400,
        B57600 = 57600,
        B115200 = 115200,
        B230400 = 230400
    }
}
