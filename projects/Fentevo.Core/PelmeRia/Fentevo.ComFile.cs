/*
 * Describes a controller's commercial name as enum and string fields that XmlSerializer can read
 * and write, and packs those fields into a 20-byte CommercialNameKey. Both full constructors store
 * their arguments and then call GenerateCommencialNameKey, so the key reflects the values at
 * construction time only; the parameterless constructor, used for XML, builds no key. MaxReaders
 * falls back to the device table, looked up by ControllerModel, unless SetMaxReaders gave a
 * non-zero count. DeviceType must be set through SetDeviceType before SetDeviceSubtype, because
 * the subtype enum is chosen from the parsed type, and GetDetailedCommercialName then shows both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace PelmeRia
{
    [XmlRoot]
    public class CommercialNameDescriptor
    {
        /// <summary>
        /// Needed by XmlSerializer; it leaves CommercialNameKey null because no key is generated
        /// here.
        /// </summary>
        public CommercialNameDescriptor()
        {

        }
        public CommercialNameDescriptor(Cn2DeviceIdent deviceIdentificator, CnProcessorType processorType,
            CnCommunicationType commType, CnCardTypes cardType, CnCaseType commercialType, int outputs,
            CnCommercialFamilies commercialFamily, string commercialSubType, string fullCommercialName,
            ControllerType controllerType, string controllerModel, Version firstCodeksVersion)
        {
            // Of the key's fields this overload sets only the name designator and the identifier;
            // the others keep their defaults before the key is built.
            Name = CnCommercialName.XXX;
            DeviceIdentificator = deviceIdentificator;
            FullCommercialName = fullCommercialName;
            FirstCodeksVersion = firstCodeksVersion;
            this.ControllerType = controllerType;
            ControllerModel = controllerModel;
            GenerateCommencialNameKey();
        }
        /// <summary>
        /// Stores every descriptive argument, clears AllowedOnMobile and builds the key last, so
        /// each field the key reads is already set. DeviceIdentificator is not among the arguments
        /// and keeps its default, which fills bytes 16 to 19 of the key.
        /// </summary>
        public CommercialNameDescriptor(CnCommercialName name, CnProcessorType processorType,
            CnCommunicationType commType, CnCardTypes cardType, CnCaseType commercialType, int outputs,
            CnCommercialFamilies commercialFamily, string commercialSubType, string fullCommercialName,
            ControllerType controllerType, string controllerModel, Version firstCodeksVersion)
        {
            Name = name;
            ProcessorType = processorType;
            CommunicationType = commType;
            CardType = cardType;
            CommercialType = commercialType;
            Outputs = outputs;
            CommercialFamily = commercialFamily;
            CommercialSubType = commercialSubType;
            FullCommercialName = fullCommercialName;
            FirstCodeksVersion = firstCodeksVersion;
            this.ControllerType = controllerType;
            ControllerModel = controllerModel;
            AllowedOnMobile = false;

            GenerateCommencialNameKey();
        }
        [XmlAttribute]
        public CnCommercialName Name { get; set; }

        /// <summary>
        /// ASCII bytes of the XXX member's name; CheckIfCommercialNameV2Device compares names
        /// against it, and the first constructor stores the same member in Name, so its key starts
        /// with the designator's first three bytes.
        /// </summary>
        public static readonly byte[] CN2_NameDesignator = Encoding.ASCII.GetBytes(CnCommercialName.XXX.ToString());

        [XmlAttribute]
        public CnCommunicationType CommunicationType { get; set; }
        [XmlAttribute]
        public CnProcessorType ProcessorType { get; set; }
        [XmlAttribute]
        public CnCardTypes CardType { get; set; }
        [XmlAttribute]
        public CnCaseType CommercialType { get; set; }
        [XmlAttribute]
        public CnCommercialFamilies CommercialFamily { get; set; }
        [XmlAttribute]
        public int Outputs { get; set; }
        [XmlIgnore]
        public Version FirstCodeksVersion { get; set; }
        [XmlAttribute]
        public string CommercialSubType { get; set; } = string.Empty;
        [XmlAttribute]
        public string FullCommercialName { get;  set; } = string.Empty;
        [XmlAttribute]
        public ControllerType ControllerType { get; set; }
        [XmlAttribute]
        public string ControllerModel { get; set; }
        /// <summary>
        /// Zero means no override; MaxReaders then asks the device table instead.
        /// </summary>
        [XmlAttribute]
        int maxReaders = 0;
        [XmlAttribute]
        string DeviceType { get; set; }
        [XmlAttribute]
        string DeviceSubtype { get; set; }
        [XmlAttribute]
        bool AllowedOnMobile { get; set; }

        /// <summary>
        /// Turns an output count into the single character stored at byte 5 of the key, for example
        /// 10 outputs gives 'A' and 16 gives 'F'. Only the listed counts are keys, so any other
        /// Outputs value, such as 1 or 15, makes the key builder throw KeyNotFoundException, and
        /// with it both full constructors.
        /// </summary>
        Dictionary<int, String> outputRemap = new Dictionary<int, string> {
            { 0, "0" },
            { 2, "2" },
            { 3, "3" },
            { 4, "4" },
            { 5, "5" },
            { 6, "6" },
            { 7, "7" },
            { 8, "8" },
            { 9, "9" },
            { 10, "A" },
            { 11, "B" },
            { 12, "C" },
            { 13, "D" },
            { 14, "E" },
            { 16, "F" }
        };
        /// <summary>
        /// Set only by GenerateCommencialNameKey; later changes to the other properties do not
        /// update it, and it is not written to XML.
        /// </summary>
        [XmlIgnore]
        public byte[] CommercialNameKey { get; set; }


        [XmlAttribute]
        public int MaxReaders
        {
            // For example, after SetMaxReaders(4) this returns 4; with no override it returns
            // maxReaders of the DeviceDescriptor that FentevoDevices finds for ControllerModel.
            get
            {
                if (maxReaders==0)
                    return GetMaxReadersFromDeviceModel(ControllerModel);
                else
                    return maxReaders;
            }
        }

        public Cn2DeviceIdent DeviceIdentificator { get; set; }

        public bool HasWiFi
        {
            get
            {
                // Only the four listed communication types count as having WiFi; every other value
                // returns false.
                switch(CommunicationType)
                {
                    case CnCommunicationType.WiFiUSB:
                    case CnCommunicationType.BTWiFi:
                    case CnCommunicationType.RS485NETWIFI:
                    case CnCommunicationType.RS485NETBTWiFi: return true;
                    default: return false;
                } 
            }
        }

        /// <summary>
        /// Returns the same instance so the call can be chained after a constructor; passing 0
        /// brings back the lookup by controller model.
        /// </summary>
        public CommercialNameDescriptor SetMaxReaders(int MaxReaders)
        {
            maxReaders = MaxReaders;
            return this;
        }

        /// <summary>
        /// Lays out the key as a fixed 20-byte array: bytes 0 to 8 describe the commercial name,
        /// byte 11 and bytes 16 to 19 hold the processor type and the device identifier, and the
        /// rest stay zero. Characters are stored as single bytes, so a character above 255 loses
        /// its high bits.
        /// </summary>
        void GenerateCommencialNameKey()
        {
            byte[] toReturn = new byte[20]; // czyli max 160 bitów

            // naglowek 24 bity
            string name = (Name.ToString());
            // Takes the first three characters of the name, so every Name member used here must
            // have a name of at least three characters or indexing throws.
            toReturn[0] = (byte)name[0];
            toReturn[1]= (byte)name[1];
            toReturn[2] = (byte)name[2];

            // Byte 3 holds the enum's numeric value, while bytes 4 and 6 hold the first letter of
            // the member's name.
            toReturn[3]= (byte)CommunicationType;
            toReturn[4] = (byte)CommercialType.ToString()[0];
            toReturn[5] = (byte)outputRemap[Outputs][0];
            toReturn[6] = (byte)CommercialFamily.ToString()[0];
            
            // An empty subtype is stored as a space, so this byte is never zero.
            toReturn[7] = CommercialSubType != string.Empty ? (byte)CommercialSubType.ToString()[0] : (byte)' ';
            // Stores the first decimal digit of the card type's numeric value as an ASCII digit,
            // for example a value of 12 gives '1'.
            toReturn[8] = (byte)((int)CardType).ToString()[0];
            toReturn[9] = 0;
            toReturn[10] = 0;
            
            // Part A
            toReturn[11]= (byte)ProcessorType;
            toReturn[12] = 0;
            toReturn[13] = 0;
            toReturn[14] = 0;
            
            // Part B
            toReturn[15] = 0;
            // BitConverter uses the machine's byte order, little-endian on the usual platforms, so
            // an identifier of 0x01020304 lands as 04 03 02 01 in bytes 16 to 19.
            byte[] idTab = BitConverter.GetBytes((uint)DeviceIdentificator);
            toReturn[16] = idTab[0];
            toReturn[17] = idTab[1];
            toReturn[18] = idTab[2];
            toReturn[19] = idTab[3];

            CommercialNameKey = toReturn;
        }

        /// <summary>
        /// Relies on FentevoDevices returning a descriptor for the model; its maxReaders becomes
        /// the reader count.
        /// </summary>
        private int GetMaxReadersFromDeviceModel(string deviceModel)
        {
            DeviceDescriptor dd = FentevoDevices.GetByControllerModel(deviceModel);
            return dd.maxReaders;
        }

        /// <summary>
        /// Clears the previous value first, then parses the byte's decimal text. Enum.TryParse
        /// accepts numeric text even when no member has that value, in which case DeviceType holds
        /// the digits, for example 99 gives "99"; a value that does not parse leaves DeviceType
        /// empty.
        /// </summary>
        public void SetDeviceType(byte deviceType)
        {
            DeviceType = string.Empty;
            if (Enum.TryParse<ControllerDeviceType>(deviceType.ToString(), out ControllerDeviceType valueParsed))
            {
                DeviceType = valueParsed.ToString();
            }
        }
        
        /// <summary>
        /// Call after SetDeviceType: the stored DeviceType picks which subtype enum parses the
        /// byte, and a type without its own case uses the general ControllerDeviceSubType. If
        /// DeviceType is empty or does not parse, DeviceSubtype stays empty.
        /// </summary>
        public void SetDeviceSubtype(byte subdeviceType)
        {
            DeviceSubtype = string.Empty;
            Dictionary<string, int> dic = new Dictionary<string, int>();
            foreach (string name in Enum.GetNames(typeof(ControllerDeviceType)))
            {
                dic.Add(name, (int)Enum.Parse(typeof(ControllerDeviceType), name));
            }
            // sprawdz czy wartosc subdeviceType jest ok
            if (Enum.TryParse<ControllerDeviceType>(DeviceType, out ControllerDeviceType valueParsed))
            {
                switch (valueParsed)
                {
                    case ControllerDeviceType.StandAlone:
                        if (Enum.TryParse<ControllerDeviceSubType_StandAlone>(subdeviceType.ToString(), out ControllerDeviceSubType_StandAlone valueStandAlone))
                        {
                            DeviceSubtype = valueStandAlone.ToString();
                        }
                        break;
                    case ControllerDeviceType.WiegandKeysAfterEnter:
                        if (Enum.TryParse<ControllerDeviceSubType_WiegandKeysAfterEnter>(subdeviceType.ToString(), out ControllerDeviceSubType_WiegandKeysAfterEnter valueWiegand))
                        {
                            DeviceSubtype = valueWiegand.ToString();
                        }
                        break;
                    case ControllerDeviceType.OnlineController:
                        if (Enum.TryParse<ControllerDeviceSubType_OnlineController>(subdeviceType.ToString(), out ControllerDeviceSubType_OnlineController valueOnline))
                        {
                            DeviceSubtype = valueOnline.ToString();
                        }
                        break;
                    case ControllerDeviceType.TableReader:
                        if (Enum.TryParse<ControllerDeviceSubType_TableReader>(subdeviceType.ToString(), out ControllerDeviceSubType_TableReader valueTableReader))
                        {
                            DeviceSubtype = valueTableReader.ToString();
                        }
                        break;
                    case ControllerDeviceType.ProtocolReader:
                        if (Enum.TryParse<ControllerDeviceSubType_ProtocolReader>(subdeviceType.ToString(), out ControllerDeviceSubType_ProtocolReader valueProtocolReader))
                        {
                            DeviceSubtype = valueProtocolReader.ToString();
                        }
                        break;
                    case ControllerDeviceType.Switch:
                        if (Enum.TryParse<ControllerDeviceSubType_Switch>(subdeviceType.ToString(), out ControllerDeviceSubType_Switch valueSwitch))
                        {
                            DeviceSubtype = valueSwitch.ToString();
                        }
                        break;
                    default:
                        if (Enum.TryParse<ControllerDeviceSubType>(subdeviceType.ToString(), out ControllerDeviceSubType value))
                        {
                            DeviceSubtype = value.ToString();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// When DeviceType is empty or cannot be parsed, TryParse fails and the enum's zero value
        /// is returned.
        /// </summary>
        public ControllerDeviceType GetDeviceType()
        {
            Enum.TryParse<ControllerDeviceType>(DeviceType, out ControllerDeviceType valueParsed);
            return valueParsed;
        }

        /// <summary>
        /// Appends the parameters in brackets after FullCommercialName: the type and subtype, only
        /// as a pair, then the card frequency; card types not listed add nothing. For example, with
        /// no type set and CardType Mifare, the result is the full name followed by " (13.56 MHz)";
        /// if nothing applies, it ends in " ()".
        /// </summary>
        public string GetDetailedCommercialName()
        {
            string text = FullCommercialName;
            List<string> param = new List<string>();
            if (!string.IsNullOrEmpty(DeviceType) && !string.IsNullOrEmpty(DeviceSubtype))
            {
                param.Add(DeviceType);
                param.Add(DeviceSubtype);
            }
            switch(CardType)
            {
                case CnCardTypes.Old: param.Add($"125 KHz"); break;
                case CnCardTypes.Mifare: param.Add($"13.56 MHz"); break;
                case CnCardTypes.Remo: param.Add($"433 MHz"); break;
                case CnCardTypes.Unknown: param.Add($"Unknown"); break;
            }
            text = text + $" ({string.Join(", ", param)})";
            return text;
        }

        /// <summary>
        /// Returns the same instance for chaining, as SetMaxReaders does.
        /// </summary>
        public CommercialNameDescriptor AllowOnMobileApps()
        {
            AllowedOnMobile = true;
            return this;
        }

        public bool IsAllowedOnMobile()
        {
            return AllowedOnMobile;
        }

        /// <summary>
        /// True only for an array of exactly the designator's length whose first three bytes match
        /// it; null or any other length returns false.
        /// </summary>
        public static bool CheckIfCommercialNameV2Device(byte[] name)
        {
            if (name == null)
                return false;
            if (name.Length != CommercialNameDescriptor.CN2_NameDesignator.Length)
                return false;
            return (name[0] == CommercialNameDescriptor.CN2_NameDesignator[0] && name[1] == CommercialNameDescriptor.CN2_NameDesignator[1] && name[2] == CommercialNameDescriptor.CN2_NameDesignator[2]);
        }
    }
}
