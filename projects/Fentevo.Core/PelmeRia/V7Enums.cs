/*
 * Enumerations for the controller code: protocols, buses and connection types, reader and
 * controller models, macro, event, sensor and measurement codes, card, finger and screen settings,
 * and error results. None of them has behaviour; only their numbers matter when values are
 * compared or cast. Many members are aliases that reuse another member's number, so several names
 * stand for one value. Formatting such a value may print any of its names, and a switch cannot
 * list two names of one value as separate cases. Where no member is 0, a default or zeroed field
 * holds an unnamed 0.
 */
using System;

namespace PelmeRia
{
    /// <summary>
    /// Codes 0 to 10 and -1 each have one distinct number. The other names reuse one of them, and
    /// because several names share a number, Enum.ToString on such a value may return any of those
    /// names, so compare values, not name strings.
    /// </summary>
    public enum CommunicationProtocol
    {
        V7                              = 0x00,
        V9                              = 0x01,
        StandaloneReader                = 0x02,
        ZKProSDK                        = 0x03,
        DLV36 = 4,
        FENTEVO = 5,
        JCP_PROT7 = V7,
        JCP_PROT9 = V9,
        OLD_PROTOCOL = V7,
        PROG = 6,
        PROG_TT = 7,
        PROTOCOL_V9 = V9,
        Sdk = ZKProSDK,
        /// <summary>
        /// Unknown is -1, but default(CommunicationProtocol) is 0, which is V7, so a field that was
        /// never set reads as V7 and not as Unknown.
        /// </summary>
        Unknown = -1,
        V1_4_0_SLOVAK = 8,
        V9Plus = 9,
        Version2 = 10,
        ZK = ZKProSDK,
        ZKTECO = ZKProSDK,
    }

    /// <summary>
    /// The hex codes 0x00 to 0x20 (0 to 32) form the first block, and R1D at 0 is what a default or
    /// zeroed field holds.
    /// </summary>
    public enum ReaderType
    {
        R1D                             = 0x00,
        wiegand                         = 0x01,
        R4D                             = 0x02,
        R1W                             = 0x03,
        R1W_K                           = 0x04,
        R4W                             = 0x05,
        R4W_26bit                       = 0x06,
        R1M60                           = 0x07,
        Magnetic_stripe                 = 0x08,
        Keyboard                        = 0x09,
        R5W                             = 0x0a,
        Wiegand_26bit                   = 0x0b,
        IO_module                       = 0x0c,
        Key                             = 0x0d,
        wiegand_custom                  = 0x0e,
        FS_300                          = 0x0f,
        Finger                          = 0x10,
        Direct                          = 0x11,
        Direct_C4                       = 0x12,
        Protocol                        = 0x13,
        RexF_reader                     = 0x14,
        Hid                             = 0x15,
        Relay                           = 0x16,
        Lockart                         = 0x17,
        Finger_Zk                       = 0x18,
        PopulusF_reader                 = 0x19,
        Hid_4B                          = 0x1a,
        ANPR                            = 0x1b,
        RegisF_reader                   = 0x1c,
        SmartHome                       = 0x1d,
        ControllerAsReader              = 0x1e,
        Wiegand_72bit                   = 0x1f,
        Direct_Hid                      = 0x20,
        /// <summary>
        /// AnprCamera equals ANPR (0x1b = 27); a name assigned another member never takes a number
        /// of its own.
        /// </summary>
        AnprCamera = ANPR,
        /// <summary>
        /// Decimal numbering continues at 33, one past Direct_Hid (0x20 = 32), and rises one by one
        /// to Undefined at 140, skipping every alias line in between; a new distinct code must lie
        /// above 140 or it becomes an alias of an existing member.
        /// </summary>
        BleSmartLockHID = 33,
        ChipKeyPad = 34,
        Cn520x_W = 35,
        Cn573x_W = 36,
        Cn725x_W = 37,
        CodexFingerprint = 38,
        Controller122 = 39,
        Controller150 = 40,
        ControllerAsReader2 = 41,
        CtrFingerReader = 42,
        Datacs = 43,
        DFReader232 = 44,
        EC10 = 45,
        EC10wkSlave = 46,
        EncodaFingerprint = 47,
        Extender5030 = 48,
        ExternalController_iLock_OSDP = 49,
        ExternalController_RS_232 = 50,
        ExternalController_RS_232_iLock_OSDP = 51,
        ExternalController_RS_485 = 52,
        ExternalController_RS_485_iLock_OSDP = 53,
        ExternalController_RS_485_RS_232_iLock_OSDP = 54,
        ExternalController_Wiegand = 55,
        FaceReader = 56,
        FentevoRP = 57,
        FENVIRO_Nano_40 = 58,
        FENVIRO_Nano_ACE = 59,
        FENVIRO_Nano_ACE_MINI = 60,
        FENVIRO_Nano_IO = 61,
        FENVIRO_Nano_IO_MINI = 62,
        FENVIRO_Nano_RLY_2 = 63,
        FENVIRO_Nano_TCA = 64,
        FENVIRO18 = 65,
        FENVIRO18b = 66,
        FENVIRO20 = 67,
        FENVIRO20_W = 68,
        FENVIRO6 = 69,
        FENVIRO6RD = 70,
        FENVIRO6RD_W = 71,
        FENVIRO6W = 72,
        Finger_Zk_9 = 73,
        FingerReader = Finger,
        FPV91 = 74,
        Generic_RS232 = 75,
        Generic_WiegandUSB = 76,
        IBUTTON = 77,
        InputPanel = 78,
        IntegratedBLE = 79,
        Internal = 80,
        IO = IO_module,
        IOMOD = IO_module,
        IRIS = 81,
        KEY = Key,
        KEYBOARD = Keyboard,
        KeypadBle = 82,
        MAG = Magnetic_stripe,
        Magnetic = Magnetic_stripe,
        MagneticStripe = Magnetic_stripe,
        MifareClassic = 83,
        MifareDesfire = 84,
        Modbus = 85,
        ModbusInput = 86,
        ModbusOutput = 87,
        ModbusRelay = 88,
        NfcBle = 89,
        Offline = 90,
        OMNIKEY = 91,
        OSDP = 92,
        OutReaderFingerCTR = 93,
        OutReaderRFIDCTR = 94,
        PAReaderFingerReaderCTR = 95,
        PAReaderProtocolReader = 96,
        PROTOCOL_V9_CREDENTIAL_READER = 97,
        ProtocolReader = Protocol,
        Proximity = 98,
        R1WK = R1W_K,
        R4W26 = R4W_26bit,
        ReaderProtocolReader = 99,
        ReaderV1 = 100,
        RemoteApExit = 101,
        RexFReader = RexF_reader,
        RexFVirtual = 102,
        RFIDCardReader = 103,
        RS485Direct = 104,
        RS485Finger = 105,
        RS485HID = 106,
        RS485Keypad = 107,
        RS485ProtocolBus = 108,
        RS485Wieg = 109,
        RT_TransponderInput = 110,
        rutcBluetoothManindra = 111,
        rutcOpenAppBluetoothManindra = 112,
        SecardNetworked = 113,
        SecardNetworked_v8 = 114,
        SOFT = 115,
        STANDARD = 116,
        TcpAnpr = 117,
        TcpAnpr_In = 118,
        TcpAnpr_Out = 119,
        UDPFinger = 120,
        WIE26 = Wiegand_26bit,
        WIE37 = 121,
        Wieg42 = 122,
        Wiegand = wiegand,
        WIEGAND = wiegand,
        Wiegand_60bit = 123,
        WIEGAND_FAIL = 124,
        Wiegand192 = 125,
        Wiegand192AG = 126,
        Wiegand26 = Wiegand_26bit,
        Wiegand72 = Wiegand_72bit,
        WiegandDown = 127,
        WiegandExp = 128,
        WiegandInout = 129,
        WiegandInoutA = 130,
        WiegandOsdp = 131,
        WiegandOut = 132,
        WiegandUp = 133,
        WiegandV2 = 134,
        WiegandV2Exp = 135,
        WiegandV2Out = 136,
        Wifi = 137,
        WIRE_NO_LED_NO_CURRENT = 138,
        wOSDP = 139,
        /// <summary>
        /// Undefined is the highest code and not 0, so an unset ReaderType is R1D, not Undefined.
        /// </summary>
        Undefined = 140,
    }

    /// <summary>
    /// No member is 0, so default(ReaderDirection) is an unnamed 0. Pass (3) equals Entry | Exit (1
    /// | 2) as a number, although the enum carries no [Flags] attribute. BOTH and InOut equal Pass,
    /// In equals Entry and Out equals Exit.
    /// </summary>
    public enum ReaderDirection
    {
        Entry = 1,
        Exit = 2,
        Pass = 3,
        BOTH = Pass,
        In = Entry,
        InOut = Pass,
        Out = Exit,
    }

    /// <summary>
    /// Each value is an ASCII letter code, for example Input 0x49 is 'I' and Output 0x4F is 'O'.
    /// </summary>
    public enum MacroClassTypes
    {
        /// <summary>
        /// Undefined is 0, so it is the value of an unset field.
        /// </summary>
        Undefined = 0,
        Input = 0x49,
        Output = 0x4F,
        Timer = 0x54,
        Reader = 0x52,
        Power = 0x50,
        LED = 0x4C,
        Climate = 0x41,
        /// <summary>
        /// Climate and Alarm share 0x41, so they compare equal and converting 0x41 back to a name
        /// cannot tell them apart.
        /// </summary>
        Alarm = 0x41,
        Fire = 0x46,
        // the two ends (A and B) of a smart hub's macro, lettered like the others: 'H' and 'B'
        MCT_SMART_HUB = 0x48,
        MCT_SMART_HUB_B = 0x42,
    }

    /// <summary>
    /// Each value is an ASCII letter code, for example Active 0x41 is 'A' and Toggle 0x54 is 'T'.
    /// </summary>
    public enum MacroActionTypes
    {
        Undefined = 0,
        Active = 0x41,
        Pulse = 0x50,
        Falling = 0x46,
        Rising = 0x52,
        System = 0x53,
        Toggle = 0x54,
        Cooling = 0x43,
        Heating = 0x48,
        AlarmDisarm = 0x44,
        Custom = 0x58,
        Locking = 0x4C,
        Unlocking = 0x55,
        /// <summary>
        /// From here on the values run upward in decimal from 89, one past Custom (0x58 = 88), to
        /// Thermostatic at 98. The letter codes above top out at 88, so none of these numbers
        /// collides with them.
        /// </summary>
        DelayMs = 89,
        M3SwitchEnable = 90,
        MacroNoAction = 91,
        Party = 92,
        PulseMs = 93,
        SegmentValue = 94,
        SelectedMacro2 = 95,
        SelectedMacro3 = 96,
        SetDimmer = 97,
        Thermostatic = 98,
    }

    /// <summary>
    /// Codes are 0 to 7, then 9, 10, 13 and 16; a cast from 8, 11, 12, 14 or 15 still succeeds, but
    /// Enum.IsDefined returns false for it.
    /// </summary>
    public enum MacroType
    {
        Normal = 0,
        TFStarter = 1,
        Fire = 2,
        TamperA = 3,
        TamperB = 4,
        FaceTempStarter = 5,
        FaceTempOK = 6,
        FaceTempAlarm = 7,
        FaceTempStart = FaceTempStarter,
        INTERVAL = 9,
        INTERVAL_RELEASE = 10,
        Macro = Normal,
        Master = TFStarter,
        PERSON_INTERVAL_RELEASE = 13,
        PopulusTamper = TamperB,
        /// <summary>
        /// RexTamper and TamperREX equal TamperA (3), and PopulusTamper and TamperPopulus equal
        /// TamperB (4). A switch cannot have separate cases for two names of one value, because C#
        /// rejects duplicate case labels at compile time.
        /// </summary>
        RexTamper = TamperA,
        SWITCH = 16,
        TamperPopulus = TamperB,
        TamperREX = TamperA,
    }

    /// <summary>
    /// Identifying document type.
    /// </summary>
    public enum UserIDType
    {
        /// <summary>
        /// Undefined type.
        /// </summary>
        Undefined = -1,
        /// <summary>
        /// Any document.
        /// </summary>
        Any = 0,
        /// <summary>
        /// RF card.
        /// </summary>
        Rf = 1,
        /// <summary>
        /// Remo tag.
        /// </summary>
        Remo = 4,
        /// <summary>
        /// Keypad code.
        /// </summary>
        KeypadCode = 5,
        /// <summary>
        /// Mobile ID.
        /// </summary>
        MobileID = 6,
        /// <summary>
        /// Finger template.
        /// </summary>
        FingerID = 7,
        /// <summary>
        /// License plate number.
        /// </summary>
        LicensePlateID = 8,
        /// <summary>
        /// RSA public key (data).
        /// </summary>
        RsaPublicKey = 9,
        /// <summary>
        /// Card, CardNumber, EMID, MifareUltralyte, ProximityCard and UID_NumberOnCard all equal Rf
        /// (1). Chains such as Finger = FINGER = FingerID resolve at compile time to the final
        /// number, 7.
        /// </summary>
        Card = Rf,
        CardNumber = Rf,
        CarNumberPlate = LicensePlateID,
        EMID = Rf,
        FINGER = FingerID,
        Finger = FINGER,
        Fingerprint = FingerID,
        FP = FingerID,
        IDT_VEHICLEREGISTRATIONPLATE = LicensePlateID,
        /// <summary>
        /// IP (18), KEY (19), UID_PINorUID (35) and UID_RFIDandPin (36) are distinct values of
        /// their own; 2, 3 and 10 to 17 have no name.
        /// </summary>
        IP = 18,
        KEY = 19,
        KEYPAD = KeypadCode,
        KeypadPIN = KeypadCode,
        Kind9 = RsaPublicKey,
        LicensePlate = LicensePlateID,
        LocalID_Keypad = KeypadCode,
        MifareUltralyte = Rf,
        MobileCard = MobileID,
        MobilePhone = MobileID,
        /// <summary>
        /// NONE, None, NOTSET, UID_UNKNOWN and UserIDTypeUndefined all equal Undefined (-1), while
        /// default(UserIDType) is Any (0). An unset field therefore means Any, not Undefined.
        /// </summary>
        NONE = Undefined,
        None = NONE,
        NOTSET = Undefined,
        Pin = KeypadCode,
        ProximityCard = Rf,
        REGISTRATIONPLATE = LicensePlateID,
        RegistrationPlate = REGISTRATIONPLATE,
        Steck = FingerID,
        UID_NumberOnCard = Rf,
        UID_PINorUID = 35,
        UID_RFIDandPin = 36,
        UID_UNKNOWN = Undefined,
        UserIDTypeUndefined = Undefined,
        VehicleRegistrationPlate = LicensePlateID,
        VIRTUALCARD = MobileID,
    }

    /// <summary>
    /// Controller (0) is the default. NONE is 6, an ordinary value and not 0, and Fentevo is the
    /// same number as FENTEVO (2).
    /// </summary>
    public enum CommunicationBus
    {
        Controller = 0x00,
        Reader = 0x01,
        FENTEVO = 2,
        Fentevo = FENTEVO,
        JCP_IBUS = 3,
        JCP_SBUS = 4,
        NET = 5,
        NONE = 6,
        RS485 = 7,
        V9_SEC = 8,
    }

    /// <summary>
    /// The codes run from 1 to 6 with no member at 0, so an unset value is unnamed.
    /// </summary>
    public enum V7MacroReaderAction
    {
        Disable = 0x01,
        Enable = 0x02,
        Unblock = 0x03,
        Bell = 0x04,
        Warning = 0x05,
        Alarm = 0x06
    }

    /// <summary>
    /// Codes 0 to 18 are distinct and 19 and 20 have no name. BUZZER_NONE and NoSound equal None
    /// (0), and SND_Beep_Ok equals Ok (2).
    /// </summary>
    public enum ControllerSound
    {
        None = 0,
        Error = 1,
        Ok = 2,
        Click = 3,
        Ring = 4,
        Warning = 5,
        Alarm = 6,
        Ok6x = 7,
        Ok3x = 8,
        Ok2x = 9,
        BUZZER_10_60_LONG = 10,
        BUZZER_16_300_PULSE4_SHORT = 11,
        BUZZER_2_300_PULSE9_SHORT = 12,
        BUZZER_2_60_SHORT = 13,
        BUZZER_3_60_LONG = 14,
        BUZZER_30x1200_Pulse300 = 15,
        BUZZER_32_300_LONG = 16,
        BUZZER_5_60_SHORT = 17,
        BUZZER_64_1000_LONG = 18,
        BUZZER_NONE = None,
        NoSound = None,
        Short = 21,
        Single = 22,
        SND_Beep_Ok = Ok,
    }

    /// <summary>
    /// Defines sound events.
    /// <remarks>
    /// This enum is obsolete. Please use ControllerSound.
    /// </remarks>
    /// <b>V9</b>
    /// <remarks>
    /// Actual controller wants 0 - 9, as defined in ControllerSound enum.
    /// Default 1 produces short double-beep.
    /// </remarks>
    /// </summary>
    public enum ControllerSounds
    {
        /// <summary>
        /// No sound.
        /// </summary>
        None = -1,
        /// <summary>
        /// Default sound.
        /// </summary>
        Default,
        /// <summary>
        /// Default has no initializer, so it takes the previous value plus one: None is -1, so
        /// Default is 0, and the explicit codes 1 to 5 follow. A cast to ControllerSound goes by
        /// number, not by name: ControllerSounds.Buzzer (2) becomes ControllerSound.Ok (2), and
        /// None (-1) becomes an unnamed -1.
        /// </summary>
        BasicAudio = 1,
        Buzzer = 2,
        BuzzerMultiMelody = 3,
        Items8 = 4,
        Simple = 5,
    }

    /// <summary>
    /// The codes run 1 to 5 with no 0. Active, Rising, Falling and System share names with
    /// MacroActionTypes but not numbers (Active is 1 here and 0x41 there), so converting between
    /// the two needs a mapping, not a cast.
    /// </summary>
    public enum V7MacroInputCondition
    {
        Active = 0x01,
        Rising = 0x02,
        Falling = 0x03,
        System = 0x04,
        Print = 0x05,
    }

    /// <summary>
    /// Success is zero and every failure is negative, so callers can test for a result below zero.
    /// </summary>
    public enum CommunicationError
    {
        /// <summary>
        /// The failure codes run without gaps from -1 to -21, so any int in that range casts to a
        /// named member; for example, -9 gives ReadTimeout.
        /// </summary>
        Success = 0,
        NoControllerWithAddress = -1,
        ShortDataArray = -2,
        ProtectedTable = -3,
        ControllerAlreadyAttached = -4,
        SocketNotConnected = -5,
        NoOrBadReply = -6,
        SerialPortNotConnected = -7,
        SerialPortWriteTimeout = -8,
        ReadTimeout = -9,
        CommunicationNotConnected = -10,
        InvalidReadCount = -11,
        InvalidBaudRate = -12,
        InvalidParity = -13,
        InvalidStopBits = -14,
        UnknownError = -15,
        WrongReplyAddress = -16,
        WrongReplyAddressPlus = -17,
        SocketOpenTimeout = -18,
        LenghtOverflow = -19,
        OffsetOverflow = -20,
        WrongCommKeyLenght = -21,
    }

    /// <summary>
    /// Unknown is -1, so an unset CommType is Serial (0).
    /// </summary>
    public enum CommType
    {
        Unknown = -1,
        Serial = 0,
        TcpIp = 1,
        USB = 2,
        Virtual = 3,
        ETHERNET = TcpIp,
        Ethernet = TcpIp,
        JTTCOM = 4,
        Modem = 5,
        Net = TcpIp,
        Network = TcpIp,
        NETWORK = TcpIp,
        PARALEL = 6,
        /// <summary>
        /// RS232, RS485, SERIAL and Serial232 all equal Serial (0), so the value alone cannot tell
        /// RS-232 from RS-485, and a switch cannot give them separate cases. In the same way,
        /// twelve names (ETHERNET through TCPIP) equal TcpIp (1).
        /// </summary>
        RS232 = Serial,
        RS485 = Serial,
        SERIAL = Serial,
        Serial232 = Serial,
        Simplex = 7,
        Socket = TcpIp,
        SOCKET = TcpIp,
        /// <summary>
        /// SOCKETSERVER is a distinct value, 8, and not an alias of TcpIp like Socket and SOCKET.
        /// </summary>
        SOCKETSERVER = 8,
        Tcp = TcpIp,
        TCP = TcpIp,
        TCP_IP = TcpIp,
        TCPClient = TcpIp,
        TCPIP = TcpIp,
        /// <summary>
        /// Usb and UsbSerial both equal USB (2).
        /// </summary>
        Usb = USB,
        UsbSerial = USB,
    }

    /// <summary>
    /// Default is 0 and is what an unset field holds; NoImage is a separate value, 4.
    /// </summary>
    public enum ScreenKeypadImage
    {
        Default = 0,
        ImageA = 1,
        ImageB = 2,
        ImageC = 3,
        NoImage = 4,
    }

    /// <summary>
    /// Mobile is 0xFF, which is outside the 0 to 6 range used by the panel sizes.
    /// </summary>
    public enum ScreenResoluton
    {
        /// <summary>
        /// None is -1, so an unset ScreenResoluton is R800x480 (0), not None.
        /// </summary>
        None = -1,
        R800x480 = 0,
        R480x272 = 1,
        R1024x600 = 2,
        R400x240 = 3,
        R320x240 = 4,
        R480x320 = 5,
        FixedLCD = 6,
        Mobile = 0xFF,
        /// <summary>
        /// Values from 256 up do not fit in a byte. An unchecked cast to byte keeps only the low 8
        /// bits, so 256 becomes 0 (R800x480) and 258 becomes 2 (R1024x600). 257 has no name, and
        /// COLOR_480x320 equals R480x320 (5).
        /// </summary>
        COLOR_1280X800 = 256,
        COLOR_480x320 = R480x320,
        ColorOLED_128x128 = 258,
        Full = 259,
        FullColorTouchLCD = 260,
        FullColorTouchLCD_7inch = 261,
        MonochromeGLCD_128x64 = 262,
        MonochromeOLED_128x64_SEG = 263,
        MonochromeOLED96x16 = 264,
    }

    /// <summary>
    /// The offsets are sparse: 16, then 32 to 35. Numbers in the gaps have no name, and Undefined
    /// is 0.
    /// </summary>
    public enum DynamicTableOffset
    {
        Undefined = 0,
        SmartStatusSlave = 16,
        WiFiMacAddress = 32,
        WiFiSsid = 33,
        WiFiAccessPointsLow = 34,
        WiFiAccessPointsHigh = 35,
    }

    /// <summary>
    /// No source uses the value 2.
    /// </summary>
    public enum EventSource
    {
        /// <summary>
        /// Hardware (0) is the default, and Undefined is 28, so an unset source reads as Hardware.
        /// </summary>
        Hardware = 0,
        Web = 1,
        Mobile = 3,
        Manual = 4,
        LocationTag = 5,
        MobileNFC = 6,
        CodeksService = 7,
        TaCorrection = 8,
        ExternalHardware = 9,
        AccessPluginAccept = 10,
        Alarm = 11,
        AlarmPanel = 12,
        API = 13,
        AutoGenerated = 14,
        DBLocal = 15,
        ES_LUNCH_SERVED = 16,
        ES_SYSTEM = 17,
        ExternalSuper = 18,
        Import = 19,
        /// <summary>
        /// ManualEdit equals Manual (4) and WebUser equals Web (1). Because these aliases take the
        /// lines where 20 and 33 would fall, those numbers have no name either.
        /// </summary>
        ManualEdit = Manual,
        ManualIntegration = 21,
        MobileIntegration = 22,
        MobileIntegrationOffline = 23,
        server = 24,
        SRA = 25,
        SysAdmin = 26,
        TA = 27,
        Undefined = 28,
        WebAdmin = 29,
        WebAdminMobile = 30,
        WebAppEditor = 31,
        WebAppEmployee = 32,
        WebUser = Web,
        WegaFeedback = 34,
        xlapi = 35,
    }

    /// <summary>
    /// Codes are not contiguous, so an incoming byte may match no name; such a cast still succeeds
    /// and keeps the raw number.
    /// </summary>
    public enum EventId
    {
        /// <summary>
        /// Undefined is 0, so an unset event is Undefined.
        /// </summary>
        Undefined = 0,
        Entry = 0x01,
        Exit = 0x02,
        Pass = 0x03,
        Auto_On = 0x04,
        Auto_Off = 0x05,
        CardRemoved = 0x08,
        Error = 0x0D,
        PathError = 0x0E,
        RollCodeError = 0x0F,
        CardX = 0x10,
        Break = 0x11,
        Reset = 0x14,
        Pushbutton = 0x1B,
        Blocked = 0x25,
        TrapReaderError = 0x27,
        DxbEventDefinedInCard = 0x2E,
        BreakEnd = 0x2F,
        KMUnauthorizedPullOut = 0x30,
        KMBreakeInEnd = 0x31,
        KMKeyInserted = 0x34,
        KMKeyOut = 0x35,
        KMKeyInPLC = 0x36,
        KMKeyOutPLC = 0x37,
        KMStatusKeyIn = 0x38,
        KMStatusKeyOut = 0x39,
        DoorSwitchOn = 0x3A,
        DoorSwitchOff = 0x3B,
        CardInserted = 0x3E,
        ApbAutoClear = 0x3f,
        /// <summary>
        /// The literal 0x042 has a leading zero but is still 0x42, which is 66.
        /// </summary>
        TooManyWrongPINs = 0x042,
        PrimaryPowerOff = 0x043,
        PrimaryPowerOn = 0x044,
        BatAbsence = 0x045,
        TrapInsideCheckError = 0x49,
        CommunicationLostWithReader = 0x4a,
        ExecuteFunction = 0x4b,
        IOSensorChange = 0x4c,
        Alarm = 0x4d,
        AlarmStateChanged = 0x4e,
        /// <summary>
        /// AlarmStateChangedByCoreApp is the same number as AlarmStateChanged (0x4e), and IoSensor
        /// is the same as IOSensorChange (0x4c).
        /// </summary>
        AlarmStateChangedByCoreApp = AlarmStateChanged,
        IoSensor = IOSensorChange,
        DoorNotOpened = 0x4F,
        Temperature = 0x50,
        Voltage = 0x51,
        Current = 0x52,
        MemoryFull = 0x53,
        FactoryDefaults = 0x54,
        OverHeating = 0x55,
        InfoCleaning = 0x56,
        InfoDoNotDisturb = 0x57,
        InfoCleaningEnd = 0x58,
        InfoDoNotDisturbEnd = 0x59,
        DoorOpened = 0x64,
        DoorClosed = 0x65,
        ManualOpen = 0x66,
        ManualLock = 0x67,
        ManualUnlock = 0x68,
        ManualToggle = 0x69,
        ManualEnable = 0x6a,
        ManualDisable = 0x6b,
        ManualUnblock = 0x6c,
        ScaleTrapWeightOk = 0x71,
        ScaleTrapWeightError = 0x72,
        ScaleTrapError = 0x73,
        TrapStateTimeout = 0x74,
        CommunicationLostWithController = 0x75,
        CommunicationWithControllerReestablished = 0x76,
        /// <summary>
        /// Decimal numbering resumes at 119, one past CommunicationWithControllerReestablished
        /// (0x76 = 118). DoorClose and DoorOpen are aliases that take no number, so 123 and 125
        /// have no name, and the codes end at ScaleWeighingError, 128.
        /// </summary>
        CardAllowingPass = 119,
        CardRegistering = 120,
        CreditDisable = 121,
        CreditEnable = 122,
        DoorClose = DoorClosed,
        DoorLock = 124,
        DoorOpen = DoorOpened,
        DoorOpenTooLong = 126,
        OperationFailed = 127,
        ScaleWeighingError = 128,
    }

    /// <summary>
    /// AfterChange equals TriggerPeriod (1) and AtFixedPoints equals FixedTimes (2).
    /// Enum.Parse("AfterChange") yields 1, but formatting 1 may print either name. Disabled (0) is
    /// the default.
    /// </summary>
    public enum AutomaticTableSending
    {
        Disabled = 0,
        TriggerPeriod = 1,
        FixedTimes = 2,
        AfterChange = TriggerPeriod,
        AtFixedPoints = FixedTimes,
    }

    /// <summary>
    /// The underlying type is uint; each value is an ASCII character, for example 0x31 is '1' and
    /// 0x41 is 'A'.
    /// </summary>
    public enum Cn2DeviceIdent : uint
    {
        /// <summary>
        /// Undefined is 0 and is the default. The codes jump from 0x34 to 0x41, so 0x35 to 0x40
        /// have no name.
        /// </summary>
        Undefined = 0,
        K1_2025 = 0x31,
        L1_2025 = 0x32,
        V1_2025 = 0x33,
        K2_2025 = 0x34,
        M1_2025 = 0x41,
        A1_2025 = 0x42,
        D1_2025 = 0x43,
    }

    public enum CnCommercialName
    {
        /// <summary>
        /// The codes run 1 to 7, then 11 to 14. 0 and 8 to 10 have no name, so an unset value is
        /// unnamed.
        /// </summary>
        POP = 1,
        REG = 2,
        REX = 3,
        RDR = 4,
        SPD = 5,
        NEO = 6,
        GUM = 7,
        XXX = 11,
        SA1 = 12,
        SD1 = 13,
        SM1 = 14,
    }

    /// <summary>
    /// Unknown (0) is the default, and 2 has no name.
    /// </summary>
    public enum CnCardTypes
    {
        Unknown = 0,
        Old = 1,
        Mifare = 3,
        Remo = 4
    }

    public enum CnCommunicationType
    {
        /// <summary>
        /// The codes run from 0 to 11 without gaps, and RS485 at 0 is the default.
        /// </summary>
        RS485 = 0,
        USB = 1,
        RS485NET = 2,
        RS485BT = 3,
        RS485868 = 4,
        WiFiUSB = 5,
        BTWiFi = 6,
        BTNET = 7,
        RS485NETUSB = 8,
        RS485NETWIFI = 9,
        RS485NETBT = 10,
        RS485NETBTWiFi = 11,
    }

    public enum CnProcessorType
    {
        /// <summary>
        /// Only two codes exist, 32 and 83. The default 0 and every other number are unnamed.
        /// </summary>
        LPC40xx = 32,
        STM32H7 = 83,
    }

    public enum CnCaseType
    {
        /// <summary>
        /// The codes run from 0 to 19 without gaps, so any int in that range casts to a named
        /// member. The first member, 0, is the default.
        /// </summary>
        D = 0,
        X = 1,
        O = 2,
        A = 3,
        K = 4,
        P = 5,
        H = 6,
        T = 7,
        R = 8,
        E = 9,
        Z = 10,
        F = 11,
        U = 12,
        C = 13,
        N = 14,
        M = 15,
        S = 16,
        G = 17,
        Power = 18,
        StandAlone = 19,
    }

    public enum CnCommercialFamilies
    {
        /// <summary>
        /// The codes run from 1 to 11 with no 0 member.
        /// </summary>
        A = 1,
        B = 2,
        C = 3,
        S = 4,
        E = 5,
        K = 6,
        O = 7,
        H = 8,
        P = 9,
        CN354 = 10,
        Mipro = 11,
    }

    /// <summary>
    /// This is a bit-flag set where each fuse uses one bit and they combine with |; Override is the
    /// top bit, 0x80000000.
    /// </summary>
    [Flags]
    public enum SoftwareFuses : uint
    {
        /// <summary>
        /// No member is 0, so an empty set formats as "0". A combination formats as its names
        /// joined by ", ": for example, Spider | NFC (0x5) gives "Spider, NFC". To test one fuse,
        /// check whether (fuses &amp; SoftwareFuses.NFC) != 0.
        /// </summary>
        Spider = 0x00_00_00_01,
        Wibra = 0x00_00_00_02,
        NFC = 0x00_00_00_04,
        PRO3 = 0x00_00_00_08,
        Audio = 0x00_00_00_10,
        HID = 0x00_00_00_20,
        PLC7NE = 0x00_00_00_40,
        /// <summary>
        /// The uint underlying type keeps 0x80000000 positive, but an unchecked conversion to int
        /// gives int.MinValue (-2147483648). Bits 7 to 30 have no name.
        /// </summary>
        Override = 0x80_00_00_00
    }

    /// <summary>
    /// This is a bit-flag set; values run from bit 0 (Network) to bit 12 (FT5436, 0x1000).
    /// </summary>
    [Flags]
    public enum HardwareFuses : uint
    {
        /// <summary>
        /// No member is 0, so an empty set formats as "0". Combinations add bits: for example,
        /// Network | WiFi is 0x81 = 129. Bits 13 to 31 have no name.
        /// </summary>
        Network = 0x00_00_00_01,
        Temperature = 0x00_00_00_02,
        Acceleration = 0x00_00_00_04,
        Humidity = 0x00_00_00_08,
        PIR = 0x00_00_00_10,
        Gas = 0x00_00_00_20,
        GPS = 0x00_00_00_40,
        WiFi = 0x00_00_00_80,
        Bluetooth = 0x00_00_01_00,
        SSD1325 = 0x00_00_02_00,
        Suprema = 0x00_00_04_00,
        SSD1309 = 0x00_00_08_00,
        FT5436 = 0x00_00_10_00
    }

    /// <summary>
    /// Sensor types.
    /// </summary>
    public enum SensorTypes
    {
        /// <summary>
        /// Undefined sensor.
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// Temperature sensor (e.g. thermometer).
        /// </summary>
        Temperature = 0x54,
        /// <summary>
        /// Light sensor (e.g. photoresistor).
        /// </summary>
        Light = 0x4c,
        /// <summary>
        /// Level
        /// </summary>
        Level = 0x56,
        /// <summary>
        /// Humidity
        /// </summary>
        Humidity = 0x55,
        /// <summary>
        /// The hex members above are not in numeric order (Light is 0x4c = 76, and Level is 0x56 =
        /// 86 but comes before Humidity at 0x55 = 85). The decimal codes continue at 87, one past
        /// Level, and run to 100.
        /// </summary>
        AirQuality = 87,
        AmbientHumiditySensor = 88,
        CO2 = 89,
        InsideTemp = 90,
        OutdoorHum = 91,
        OutsideTemp = 92,
        SmartHouseDeviceHumidity = 93,
        SmartHouseDeviceIlluminance = 94,
        SmartHouseDeviceTemperature = 95,
        SmartHouseDeviceWaterLevel = 96,
        SoilHumiditySensor = 97,
        ST_ThermostatTemperatureSensor = 98,
        TemperatureExternalSensor = 99,
        TemperatureInternalSensor = 100,
    }

    /// <summary>
    /// Each value is an ASCII letter code: 'L' for Less, 'E' for Equal and 'M' for More.
    /// </summary>
    public enum SensorConditions
    {
        /// <summary>
        /// Undefined (0) is the default, so an unset condition compares nothing.
        /// </summary>
        Undefined = 0,
        Less = 0x4C,
        Equal = 0x45,
        More = 0x4D,
    }

    public enum MeasuringQuantities
    {
        /// <summary>
        /// No member is 0, so an unset value is unnamed. The hex codes 0x1E to 0x25 are 30 to 37,
        /// and the decimal codes continue from 38 to 49. HUMIDITY and TEMPERATURE equal Humidity
        /// and Temperature.
        /// </summary>
        Temperature = 0x1E,
        Humidity = 0x1F,
        BoxTemperature = 0x20,
        Current = 0x21,
        Voltage = 0x22,
        GasLevel = 0x23,
        Level = 0x24,
        Light = 0x25,
        AmbientHumidity = 38,
        AmbientTemperatureExternal = 39,
        AmbientTemperatureInternal = 40,
        HUMIDITY = Humidity,
        PlantHumidity = 41,
        POWER = 42,
        POWER_L1 = 43,
        SAMPLE_AIR_QUALITY = 44,
        SAMPLE_AIR_TEMPERATURE = 45,
        SAMPLE_CO2 = 46,
        SAMPLE_HUMIDITY = 47,
        SmartHouseIlluminance = 48,
        SmartHouseWaterLevel = 49,
        TEMPERATURE = Temperature,
    }

    /// <summary>
    /// The values are not sequential; EnableDisable (11) is declared after Fire (15).
    /// </summary>
    public enum IOSensorTypes
    {
        Undefined = 0,
        Input = 1,
        Output = 2,
        Temperature = 3,
        Humidity = 4,
        Alarm = 10,
        Fire = 15,
        EnableDisable = 11,
        /// <summary>
        /// AlarmDevice, AlarmDisabler and FireAlarmDevice are aliases of 10, 11 and 15. Undefined
        /// (0) is the default, and 5 to 9 and 12 to 14 have no name.
        /// </summary>
        AlarmDevice = Alarm,
        AlarmDisabler = EnableDisable,
        FireAlarmDevice = Fire,
    }

    public enum ScreenKeypadOrientation
    {
        Vertical = 0,
        Horizontal = 1,
        VerticalInverted = 2,
        HorizontalInverted = 3,
    }

    /// <summary>
    /// Most values are ASCII letter codes, for example Variable 0x56 is 'V'.
    /// </summary>
    public enum DimmerTypes
    {
        /// <summary>
        /// Every value is distinct. OLD and OLD1 are 41 and 49 in decimal, below the 0x41 to 0x56
        /// (65 to 86) span of the other codes. Undefined (0) is the default.
        /// </summary>
        Undefined = 0,
        Variable = 0x56,
        Step = 0x53,
        Auto = 0x41,
        In = 0x49,
        O = 0x4F,
        F = 0x46,
        OLD = 0x29,
        OLD1 = 0x31,
    }

    public enum RTCCalibrationDirection
    {
        /// <summary>
        /// Unknown is 256, which is outside the byte range, so a value cast from one byte can be
        /// Lags, Overtakes or Accurate but never Unknown. 1 has no name, and Lags (0) is the
        /// default.
        /// </summary>
        Lags = 0x00,
        Overtakes = 0x02,
        Accurate = 0xFF,
        Unknown = 256,
    }

    public enum ScreenKeypadModels
    {
        /// <summary>
        /// The three keypad model enums are separate types that share numbers. Custom is 9 in each,
        /// and 10 is JHWS_USER, Gumbi and Default respectively. A cast between them keeps the
        /// number: for example, Model3 cast to ScreenKeypadModels_Gumbi is Status. 5 to 8 have no
        /// name in any of them.
        /// </summary>
        Model0 = 0,
        Model1 = 1,
        Model2 = 2,
        Model3 = 3,
        Model4 = 4,
        Custom = 9,
        JHWS_USER = 10,
    }

    public enum ScreenKeypadModels_Gumbi
    {
        Regis = 0,
        Numeric1 = 1,
        Numeric2 = 2,
        Status = 3,
        CardHolder = 4,
        Custom = 9,
        Gumbi = 10,
        TimeAttendance = 11,
    }

    public enum ScreenKeypadModels_Default
    {
        /// <summary>
        /// Horizontal is 0 and Vertical is 1, the reverse of ScreenKeypadOrientation, where
        /// Vertical is 0, so a cast between the two swaps them.
        /// </summary>
        Horizontal = 0,
        Vertical = 1,
        Custom = 9,
        Default = 10,
    }

    public enum ProtocolCardError
    {
        /// <summary>
        /// NoError (0) is the default. The failure codes run from 100 to 112 without gaps, so any
        /// int in that range casts to a named failure.
        /// </summary>
        NoError = 0,
        AuthenticationFailed = 100,
        ReadFailed = 101,
        WriteFailed = 102,
        NoSuchFile = 103,
        SizeLimit = 104,
        CommunicationError = 105,
        ContentError = 106,
        UnknownError = 107,
        NoSuchApplication = 108,
        CreateApplicationFailed = 109,
        CreateFileFailed = 110,
        ChangeKeyFailed = 111,
        UIDMismatch = 112,
    }

    public enum ProtocolCardApplication
    {
        Undefined = 0,
        PRO3 = 1036,
        OSS = 16081376,
    }

    public enum ProtocolCardFile
    {
        /// <summary>
        /// The codes run from 0 to 5, and Info is the default.
        /// </summary>
        Info = 0,
        Data = 1,
        Event = 2,
        Blacklist = 3,
        Project = 4,
        RFID = 5,
    }

    public enum ProtocolCardControllerKey
    {
        PRO3Current = 0,
        PRO3Old = 1,
        PRO3Default = 2,
        /// <summary>
        /// KeyMobile (3) follows PRO3Default (2), but KeyThirdParty jumps to 0x0B (11), so 4 to 10
        /// have no name.
        /// </summary>
        KeyMobile = 0x03,
        KeyThirdParty = 0x0B,
    }

    public enum ProtocolCardApplicationKey
    {
        Master = 0,
        OSS = 1,
        CPB = 2
    }

    public enum ProtocolCardCommand
    {
        /// <summary>
        /// Idle (0) is the default, so a new value means no command; the codes run from 0 to 8
        /// without gaps.
        /// </summary>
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

    public enum ProtocolCardPurpose
    {
        Undefined = 0,
        User = 1,
        Configuration = 2
    }

    public enum ProtocolCardType
    {
        /// <summary>
        /// Undefined is 255, not 0, so default(ProtocolCardType) is an unnamed 0. 255 still fits in
        /// a byte.
        /// </summary>
        MifareClassic = 1,
        Desfire = 5,
        Undefined = 255
    }

    public enum ProtocolCardFileType
    {
        Standard = 0,
        Backup = 1
    }

    /// <summary>
    /// The special system card types sit at the top of the 16-bit range, from 0xFFFD to 0xFFFF.
    /// </summary>
    public enum ProtocolCardSystemCardType
    {
        /// <summary>
        /// Standard (0) is the default. 0xFFFD, 0xFFFE and 0xFFFF are 65533, 65534 and 65535; they
        /// stay positive in the int underlying type and fit a ushort exactly.
        /// </summary>
        Standard = 0,
        Dissassembly = 0xFF_FD,
        BatteryChange = 0xFF_FE,
        Service = 0xFF_FF,
    }

    public enum SupportedBaudRate
    {
        /// <summary>
        /// Each value equals its rate, so (int)B115200 is 115200 with no lookup table. No member is
        /// 0, and FENTEVO_BR_19200 and JCP_COM_BRATE_19200 equal B19200.
        /// </summary>
        B1200 = 1200,
        B2400 = 2400,
        B4800 = 4800,
        B9600 = 9600,
        B19200 = 19200,
        B38400 = 38400,
        B57600 = 57600,
        B115200 = 115200,
        B230400 = 230400,
        FENTEVO_BR_19200 = B19200,
        JCP_COM_BRATE_19200 = B19200,
    }

    public enum SupportedParity
    {
        /// <summary>
        /// None (0) is the default, and each of the six aliases maps to None, Odd or Even.
        /// </summary>
        None = 0,
        Odd = 1,
        Even = 2,
        JCP_COM_PARITY_E = Even,
        JCP_COM_PARITY_N = None,
        JCP_COM_PARITY_O = Odd,
        PAR_EVEN = Even,
        PAR_NONE = None,
        PAR_ODD = Odd,
    }

    public enum SupportedStopBits
    {
        /// <summary>
        /// No member is 0, so an unset value is an unnamed 0, not One.
        /// </summary>
        One = 1,
        Two = 2,
        JCP_COM_STOP_BITS_1 = One,
        JCP_COM_STOP_BITS_2 = Two,
    }

    /// <summary>
    /// The hex codes 0x00 to 0x10 are 0 to 16, and the decimal codes continue from 17 to 33. 21,
    /// 23, 24, 29, 31 and 32 have no name, because aliases sit on the lines where those numbers
    /// would fall.
    /// </summary>
    public enum ControllerDeviceType
    {
        StandAlone = 0,
        WiegandSingleKey = 1,
        WiegandKeysAfterEnter = 2,
        Wiegand72bit = 3,
        OnlineController = 4,
        KeyManager = 5,
        ElectronicPurse = 6,
        ElectronicPurseSetValue = 7,
        TableReader = 8,
        ProtocolReader = 9,
        Trap1 = 0x0a,
        Trap2 = 0x0b,
        CloudReader = 0x0c,
        Switch = 0x0d,
        Thermostat = 0x0e,
        Info = 0x0f,
        Alarm = 0x10,
        DVP96Logger = 17,
        EC10Slave = 18,
        EC10TwoDoorWireLess = 19,
        FingerReader = 20,
        Online = OnlineController,
        OSDP_CP = 22,
        Purse = ElectronicPurse,
        PurseValue = ElectronicPurseSetValue,
        RFIDCardReader = 25,
        Wieg_uni4 = 26,
        Wieg_uni5 = 27,
        Wieg_uni6 = 28,
        Wieg72 = Wiegand72bit,
        Wiegand = 30,
        WiegandKeyCodesAfterEnter = WiegandKeysAfterEnter,
        WiegandSingleKeyOnly = WiegandSingleKey,
        WiegandUni3 = 33,
    }

    public enum ControllerDeviceSubType_WiegandKeysAfterEnter
    {
        Default = 0,
        BeepOnEnter = 1
    }

    public enum ControllerDeviceSubType_StandAlone
    {
        Pulse = 0x00,
        Toggle = 0x01,
        CardHolder = 0x02,
    }

    /// <summary>
    /// OnlineController and ProtocolReader subtypes have the same members with the same numbers, 0,
    /// 2 and 0x0e, and neither names 1.
    /// </summary>
    public enum ControllerDeviceSubType_OnlineController
    {
        Default = 0x00,
        CardHolder = 0x02,
        LEDOutput = 0x0e,
    }
    
    public enum ControllerDeviceSubType_TableReader
    {
        ShortString = 0,
        LongString = 1
    }
    
    public enum ControllerDeviceSubType_ProtocolReader
    {
        Default = 0x00,
        CardHolder = 0x02,
        LEDOutput = 0x0e,
    }
    
    public enum ControllerDeviceSubType_Switch
    {
        Pulse1Key    = 0x00,
        Toggle1Key   = 0x01,
        Pulse2Keys   = 0x02,
        Toggle2Keys  = 0x03,
    }

    /// <summary>
    /// Every value used by the ControllerDeviceSubType_ enums is 0 to 3 or 0x0e, and all of these
    /// are named here. A cast of any of them therefore lands on a named member: for example,
    /// LEDOutput (0x0e = 14) becomes Type14.
    /// </summary>
    public enum ControllerDeviceSubType
    {
        Type0 = 0x00,
        Type1 = 0x01,
        Type2 = 0x02,
        Type3 = 0x03,
        Type14 = 0x0e
    }

    /// <summary>
    /// The two negative values lie outside the device codes 0x00 to 0x36.
    /// </summary>
    public enum ControllerType
    {
        /// <summary>
        /// default(ControllerType) is Populus1 (0), not UndefinedController, so a zeroed field
        /// reads as Populus1. Undefined, UNDEFINED and UNKNOWN all equal -127.
        /// </summary>
        UndefinedController     = -127,
        SearchController        = -126,
        Populus1                = 0x00,
        Populus2                = 0x01,
        Populus4                = 0x02,
        Regis                   = 0x03,
        Regis_NT                = 0x04,
        Focus                   = 0x05,
        Mobilis                 = 0x06,
        Regis_Lunch             = 0x07,
        Regis_NT_Lunch          = 0x08,
        Focus_Lunch             = 0x09,
        Simplex                 = 0x0a,
        IO_Module               = 0x0b,
        KeyManager              = 0x0c,
        StandaloneReader        = 0x0d,
        Rex                     = 0x0e,
        Regis_Touch             = 0x0f,
        RegisTr                 = 0x10,
        RegisH                  = 0x11,
        RexV9                   = 0x12,
        KeyManagerV9            = 0x13,
        SpiderV9                = 0x14,
        PopulusV9               = 0x15,
        RexF                    = 0x16,
        RegisM                  = 0x17,
        Focus7                  = 0x18,
        Trigger                 = 0x19,
        PopulusNec              = 0x1a,
        Focus_Kit               = 0x1b,
        RegisT                  = 0x1c,
        DXUSB                   = 0x1d,
        Sensor                  = 0x1e,
        PopulusA                = 0x1f,
        RegisR                  = 0x20,
        PopulusV9Relay          = 0x21,
        PopulusV9Slimline       = 0x22,
        KeyManagerV9PLC         = 0x23,
        ProtocolReader          = 0x24,
        RegisF                  = 0x25,
        RegisS                  = 0x26,
        Lockart                 = 0x27,
        ZK_TF1700_BW            = 0x28,
        PopulusH                = 0x29,
        PopulusO                = 0x2a,
        PopulusX                = 0x2b,
        PowerH20                = 0x2c,
        RegisZ                  = 0x2d,
        ThirdPartyVirtual       = 0x2e,
        PopulusK                = 0x2f,
        PopulusF                = 0x30,
        GumbiG                  = 0x31,
        GumbiN                  = 0x32,
        VirtualController       = 0x33,
        Ares                    = 0x34,
        SmartHouseMain          = 0x35,
        SmartHouseExtender      = 0x36,
        /// <summary>
        /// Decimal numbering continues at 55, one past SmartHouseExtender (0x36 = 54), and runs to
        /// ZK_SOLO4C_ONLINE at 178. Aliases in between take no number, and 176 is the only number
        /// in that range without a name.
        /// </summary>
        A1 = 55,
        A2 = 56,
        Barrier = 57,
        C1000 = 58,
        CID11 = 59,
        CID21 = 60,
        CID31 = 61,
        CID31_P = 62,
        CID35_BM = 63,
        CN354 = 64,
        CNT1_FAMILY = 65,
        CNT2_FAMILY = 66,
        CNT23_2 = 67,
        CNT4_FAMILY = 68,
        CNT6_FAMILY = 69,
        Codex = 70,
        Controller5030 = 71,
        CSAEM11 = 72,
        CSAEM11E = 73,
        CSAM121 = 74,
        CSAM141 = 75,
        CSAM141E = 76,
        CT_INPUT_N_CONTROLLER = 77,
        CT_LMV_1 = 78,
        CTR_v37 = 79,
        Ctr2P_v48 = 80,
        CtrFingerReader_v22 = 81,
        CtrScreenFingerReader_v49 = 82,
        CtrScreenRfidReader_v50 = 83,
        DotNetFTE = 84,
        EC10 = 85,
        ELBOR2 = 86,
        EncodaDesktop = 87,
        EncoderV7 = 88,
        Enigma = 89,
        EnigmaPro = 90,
        EvmSmartMaster = 91,
        FACTORY_CPU3 = 92,
        FE5555 = 93,
        FEMAS300 = 94,
        FEMAS300_2 = 95,
        FEMAS3000 = 96,
        FEMAS4500 = 97,
        Fentevo2000_v19 = 98,
        Fentevo2000_v28 = 99,
        Fentevo2000_v36 = 100,
        FentevoV8 = 101,
        FENVIROEmbedded = 102,
        FENVIROSingle = 103,
        FOCUS = Focus,
        FOCUS_LUNCH = Focus_Lunch,
        FocusLunch = Focus_Lunch,
        GeneralV7 = 104,
        Generic = 105,
        Generic_RS232 = 106,
        HNetwork600 = 107,
        iClock2960 = 108,
        iClock990 = 109,
        INTELIGENTIS1 = 110,
        IO = IO_Module,
        IO_MODULE = IO_Module,
        IOCompact = 111,
        JACU141R1000 = 112,
        JACUAE10 = 113,
        JACUAE12 = 114,
        JACUCM4 = 115,
        JACUCMRS1 = 116,
        JACUCMUSB1 = 117,
        JACUCMUSB2 = 118,
        JACUD2 = 119,
        JACUD2S = 120,
        JACUD2W = 121,
        JACUD3 = 122,
        JACUD3E = 123,
        JACUIO1410 = 124,
        JACUIO14100 = 125,
        JACUIO1412 = 126,
        JACUIO14120 = 127,
        JACUIO14200 = 128,
        JACUIO1430 = 129,
        JACUIO14300 = 130,
        JACUIO14400 = 131,
        JACUIO288 = 132,
        JACUIO888 = 133,
        JACUIOFP14200 = 134,
        JACUIOFP14400 = 135,
        JACUSC1 = 136,
        JACUXLU10 = 137,
        JANTARBC = 138,
        JANTARGATE = 139,
        JCPM = 140,
        K50 = 141,
        K90 = 142,
        KEY_MANAGER = KeyManager,
        KEY_MANAGER_12_READERS = 143,
        KEY_MANAGER_32_READERS_A = 144,
        KEY_MANAGER_V9 = KeyManagerV9,
        KeyCabinet = 145,
        KeymanagerV9_KeymanagerV6 = KeyManagerV9,
        Legacy = 146,
        MOBILIS = Mobilis,
        Modus = 147,
        /// <summary>
        /// None is 148, a distinct code, and is neither UndefinedController (-127) nor 0.
        /// </summary>
        None = 148,
        OSDP_master_V1 = 149,
        OSDP_slave_V1 = 150,
        ParkingStation = 151,
        Populus = 152,
        POPULUS_A = PopulusA,
        POPULUS_V9 = PopulusV9,
        POPULUS1 = Populus1,
        POPULUS2 = Populus2,
        Populus25 = 153,
        Populus3 = 154,
        POPULUS4 = Populus4,
        Populus4R = 155,
        PP350 = 156,
        Rebecca = 157,
        REGIS = Regis,
        REGIS_LUNCH = Regis_Lunch,
        REGIS_NT = Regis_NT,
        REGIS_NT_LUNCH = Regis_NT_Lunch,
        REGISH = RegisH,
        RegisLunch = Regis_Lunch,
        RegisNT = Regis_NT,
        RegisNTLunch = Regis_NT_Lunch,
        REGISR = RegisR,
        REGIST = RegisT,
        RegisToliet = 158,
        RegisTouch = Regis_Touch,
        RegisU = 159,
        RegisUI7 = 160,
        RegisV9 = 161,
        RegisVS200 = 162,
        REX = Rex,
        REX_V9 = RexV9,
        RexP = 163,
        SIMPLEX = Simplex,
        SingleReader3PRO = 164,
        Smart = 165,
        SmartExtenderV5 = 166,
        SOFT = 167,
        SP235KSM = 168,
        SWEETCHIP = 169,
        TCOO = 170,
        ThirdPartyAssemblySubmition = 171,
        ThirdPartyHardware = 172,
        Toncek32Tag = 173,
        Undefined = UndefinedController,
        UNDEFINED = UndefinedController,
        UNKNOWN = UndefinedController,
        V8 = 174,
        V9Populus = PopulusV9,
        Vin = 175,
        VirtalCloud = ThirdPartyVirtual,
        Warmon = 177,
        ZK_SOLO4C_ONLINE = 178,
        Virtual_v51 = VirtualController,
    }

    public enum ControllerKind
    {
        /// <summary>
        /// SmartController equals Terminal (1), 2 has no name, and Spider (0) is the default.
        /// </summary>
        Spider = 0x00,
        Terminal = 0x01,
        SmartController = Terminal,
        Space = 3,
    }

    public enum FingerImageColorDepth
    {
        /// <summary>
        /// The numbers are ordinal codes, not bit counts: Grayscale8b is 4 and Grayscale4b is 3.
        /// </summary>
        Undefined = 0,
        Grayscale1b = 1,
        Grayscale2b = 2,
        Grayscale4b = 3,
        Grayscale8b = 4
    }

    public enum FingerSecurityLevel
    {
        /// <summary>
        /// The levels run from 4 to 6 with no 0, so an unset value is unnamed.
        /// </summary>
        Low = 4,
        Standard = 5,
        High = 6,
    }

    public enum FingerTemplateType
    {
        /// <summary>
        /// Unknown equals Undefined (0), so both names denote the default value.
        /// </summary>
        Undefined = 0,
        FPC = 1,
        Suprema = 2,
        ZKv10 = 3,
        AnsiISO19794_2_2005 = 4,
        BioMini = 5,
        Codex = 6,
        HandKeyII = 7,
        ISO19794_2 = 8,
        ISO19794_5V1 = 9,
        Nitgen = 10,
        REX_F = 11,
        Unknown = Undefined,
    }

    public enum FentevoHardwarIOStatus
    {
        /// <summary>
        /// This enum and the four status enums after it share one pattern: Unknown is 0 and is the
        /// default, and 1 and 2 are the two states. They are distinct types, so comparing one with
        /// another needs a cast.
        /// </summary>
        Unknown = 0,
        Active = 1,
        Inactive = 2
    }

    public enum PelmeRiaCardPresentStatuses
    {
        Unknown = 0,
        NotPresent = 1,
        Present = 2,
    }

    public enum PelmeRiaReaderBlockStatuses
    {
        Unknown = 0,
        NotBlocked = 1,
        Blocked = 2,
    }

    public enum PelmeRiaDoorUnlockedStatuses
    {
        Unknown = 0,
        Locked = 1,
        Unlocked = 2,
    }

    public enum PelmeRiaDoorBreakStatuses
    {
        Unknown = 0,
        Normal = 1,
        BreakIn = 2,
    }

    /// <summary>
    /// Antipassback status.
    /// <remarks>
    /// <b>APBStatus(AntiPassbackStatus) values:</b>
    /// <list type="bullet">
    /// <item>
    /// <term>APBStatus(0)</term>
    /// <description> - Full Anti-Pass-back</description>
    /// </item>
    /// <item>
    /// <term>APBStatus (1)</term>
    /// <description> - Anti-Pass-back in IN</description>
    /// </item>
    /// <item>
    /// <term>APBStatus(2)</term>
    /// <description> - Anti-Pass-back OUT</description>
    /// </item>
    /// <item>
    /// <term>APBStatus(3)</term>
    /// <description> - Anti-Pass-back off</description>
    /// </item>
    /// </list>
    /// </remarks>
    /// </summary>
    public enum AntiPassbackStatus
    {
        /// <summary>
        /// Anti-Pass-back in all directions.
        /// </summary>
        All = 0,

        /// <summary>
        /// Anti-Pass-back on entry direction.
        /// </summary>
        Entry = 1,

        /// <summary>
        /// Anti-Pass-back on exit directio.
        /// </summary>
        Exit = 2,

        /// <summary>
        /// Anti-Pass-back disabled.
        /// </summary>
        None = 3,
        /// <summary>
        /// All is 0, so an unset status means full antipassback, not None (3). CardEnteringArea and
        /// CardLeavingArea equal Entry and Exit, and 4 and 5 have no name before CardWaitingAction
        /// at 6.
        /// </summary>
        CardEnteringArea = Entry,
        CardLeavingArea = Exit,
        CardWaitingAction = 6,
    }

    /// <summary>
    /// Unlimited uses 255 as a marker rather than a real byte count.
    /// </summary>
    public enum CardNumberLength
    {
        /// <summary>
        /// 3-Byte card.
        /// </summary>
        B3 = 3,
        /// <summary>
        /// 4-Byte card.
        /// </summary>
        B4 = 4,
        /// <summary>
        /// Unlimited length.
        /// </summary>
        Unlimited = 255,
        /// <summary>
        /// No member is 0. CardNumberLength5 (5) and ApiString (257) are distinct values; 257 does
        /// not fit a byte, and an unchecked cast to byte gives 1. Every other name here equals B3
        /// or B4.
        /// </summary>
        _4bytes = B4,
        ApiString = 257,
        Bits_24 = B3,
        Bits_32 = B4,
        CARD_NUMBER_LEGTH_3 = B3,
        CardNumberLength5 = 5,
        FourBytes = B4,
        L3 = B3,
        L4 = B4,
        ThreeBytes = B3,
    }

    public enum SmartHouseCameraTypes
    {
        /// <summary>
        /// Undefined (0) is the default, and HIKVISION is the same number as HikVision (1).
        /// </summary>
        Undefined = 0,
        HikVision = 1,
        Reolink = 2,
        HIKVISION = HikVision,
    }

    public enum AnprCameraTypes
    {
        /// <summary>
        /// None (0) is the default, and Unknown is a separate value, 4. HicVision is 3 here, while
        /// SmartHouseCameraTypes.HikVision is 1, so a cast between the two types goes by number and
        /// yields an unnamed 3.
        /// </summary>
        None = 0,
        Axis = 1,
        Dahua = 2,
        HicVision = 3,
        Unknown = 4,
    }
}
