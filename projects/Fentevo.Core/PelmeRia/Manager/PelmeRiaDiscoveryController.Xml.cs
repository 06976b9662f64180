using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Jantarlib.Definitions;
using Fentevo.FentevoLib.Definitions.Device;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Used to serialize XML
    /// 
    /// Defines a network device usefull properties.
    /// </summary>
    [XmlRoot("controller")]
    public class PelmeRiaDiscoveryController
    {
        // Network
        /// <summary>
        /// Serialized from element. Current communication line.
        /// </summary>
        [XmlElement("commline")]
        public PelmeRiaDiscoveryCommunicationLine CommLine;

        // Serial
        /// <summary>
        /// Serialized from attribute. Device address
        /// </summary>
        [XmlAttribute("address")]
        public byte Address;

        /// <summary>
        /// Serialized from attribute. Controller Type
        /// </summary>
        [XmlAttribute("type")]
        public ControllerType Type;

        /// <summary>
        /// Serialized from element. Controller model
        /// </summary>
        [XmlAttribute("model")]
        public string Model;

        /// <summary>
        /// Serialized from element. Controller chipset.
        /// </summary>
        [XmlAttribute("chipset")]
        public string Chipset;

        /// <summary>
        /// Serialized from element. Controller mode.
        /// </summary>
        [XmlAttribute("mode")]
        public ControllerDeviceType Mode;

        /// <summary>
        /// Serialized from element. Controller kind.
        /// </summary>
        [XmlAttribute("kind")]
        public ControllerKind Kind;

        // Network
        public int Version;

        /// <summary>
        /// Serialized from element. Controller version.
        /// </summary>
        [XmlAttribute("version")]
        public string VersionString
        {
            // The setter always throws, so deserializing XML that carries a version attribute
            // fails. Only serializing works.
            get
            {
                // Version packs major * 10000 + minor * 100 + patch. For example, 20315 gives
                // "2.3.15".
                int i = Version / 10000;
                // The parts are not zero padded, so 20305 gives "2.3.5" and 20350 gives "2.3.50".
                int j = (Version % 10000) / 100;
                int k = Version % 100;

                //Release version
                return i.ToString() + "." + j.ToString() + "." + k.ToString();
            }
            // read only
            set { throw new FentevoException("VersionString is read only property."); }
        }

        /// <summary>
        /// Serialized from element. Device memory capacity
        /// </summary>
        [XmlAttribute("memory")]
        public byte MemoryCapacity;

        /// <summary>
        /// Serialized from element. Controller unique identifier.
        /// </summary>
        [XmlAttribute("id")]
        public int Id;

        /// <summary>
        /// Commercial name data - used when the controller does not return Commercial name 
        /// </summary>
        [XmlIgnore]
        public byte[] CommercialNameData;

        /// <summary>
        /// Serialized from element. Commercial name.
        /// </summary>
        [XmlAttribute("commercialname")]
        public string CommercialName;

        /// <summary>
        /// Serialized from element. Commercial name of the controller base.
        /// </summary>
        [XmlAttribute()]
        public string BaseCommercialName;

        /// <summary>
        /// Serialized from element. MAC address
        /// </summary>
        [XmlAttribute()]
        public string MACAddress;

        /// <summary>
        /// Used to include the controller parameters. For ParamList processing
        /// </summary>
        [XmlIgnore]
        public FentevoData Parameters;

        /// <summary>
        /// Serialized from element. List of parameters.
        /// </summary>
        [XmlElement("parameter")]
        public List<FentevoDataItem> DataItems { get { return Parameters?.ToDataItemList(); } }

        /// <summary>
        /// Not serialized and null by default; it is set only when a caller tracks progress.
        /// </summary>
        [XmlIgnore]
        public TaskProgress Progress = null;

        /// <summary>
        /// Not serialized and null by default.
        /// </summary>
        [XmlIgnore]
        public string ProgressParameter = null;

        /// <summary>
        /// Constructor. Creates a new instance
        /// </summary>
        public PelmeRiaDiscoveryController()
        {
            // A new controller is assumed to be a generic V9 controller in controller mode until
            // discovery sets other values. CommLine is not created here and stays null.
            Type = ControllerType.V9_CONTROLLER;
            Mode = ControllerDeviceType.CONTROLLER_MODE;
            Kind = ControllerKind.GENERIC;
        }

        public override string ToString()
        {
            // Requires CommLine to be set, because its fields are read without a check.
            return "Transport = " + CommLine.Transport.ToString() + ", IP = " + CommLine.IP + ", Port = " + CommLine.Port.ToString() +
                ", Address = " + Address.ToString() + ",  COM Port = " + CommLine.ComPort + ",  USB Serial = " + CommLine.UsbSerial + ", Type = " + Type.ToString() + ", Model = " + Model
                + ", Version = " + VersionString + ", MemoryCapacity = " + MemoryCapacity.ToString();
        }
    }
}
