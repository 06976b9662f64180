/*
 * Describes one controller: its communication line, hardware identity and parameters, and how it
 * is written to XML. Version is kept as a packed decimal int and shown as a dotted string.
 * DataItems exposes the Parameters map as parameter elements. Update copies identity fields from
 * another instance and leaves CommLine, Id, Parameters and the progress fields untouched.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
    [XmlRoot(ElementName = "controller")]
    public class PelmeRiaDiscoveryController
    {
        [XmlElement("commline", typeof(PelmeRiaDiscoveryCommunicationLine))]
        public PelmeRiaDiscoveryCommunicationLine CommLine;

        [XmlAttribute("address")]
        public Byte Address;

        [XmlAttribute("type")]
        public ControllerType Type;

        [XmlAttribute("model")]
        public string Model;

        [XmlAttribute("chipset")]
        public string Chipset;

        [XmlAttribute("mode")]
        public ControllerDeviceType Mode;

        [XmlAttribute("kind")]
        public ControllerKind Kind;

        /// <summary>
        /// Written as the version attribute. Any assignment, including one made while reading XML,
        /// throws FentevoException.
        /// </summary>
        [XmlAttribute("version")]
        public string VersionString
        {
            get
            {
                // The last two parts get two decimal digits each: Version 10203 gives 1, 2 and 3,
                // so "1.2.3", and 0 gives "0.0.0".
                int part1 = (Version / 10000), part2 = ((Version % 10000) / 100), part3 = (Version % 100);
                return (part1.ToString() + "." + part2.ToString() + "." + part3.ToString());
            }
            set
            {
                throw new FentevoException("VersionString is read only property.");
            }
        }

        /// <summary>
        /// Without an XML attribute, the serializer writes this public field as a child element
        /// named Version.
        /// </summary>
        public int Version;

        [XmlAttribute("memory")]
        public Byte MemoryCapacity;

        [XmlAttribute()]
        public string MACAddress;

        [XmlIgnore]
        public DateTime DeviceTime;

        [XmlAttribute("id")]
        public int Id;

        [XmlIgnore]
        public byte[] CommercialNameData;

        [XmlAttribute("commercialname")]
        public string CommercialName;

        [XmlAttribute()]
        public string BaseCommercialName;

        [XmlIgnore]
        public SoftwareFuses SoftwareFuses;

        [XmlIgnore]
        public HardwareFuses HardwareFuses;

        [XmlElement("parameter", typeof(FentevoDataItem))]
        public List<FentevoDataItem> DataItems
        {
            get
            {
                // Null when Parameters is null.
                return this.Parameters?.ToDataItemList();
            }
        }

        [XmlIgnore]
        public FentevoData Parameters;

        [XmlIgnore]
        public Fentevo.FentevoLib.Utils.TaskProgress Progress;

        [XmlIgnore]
        public string ProgressParameter;

        /// <summary>
        /// These are starting values only; Address, Version and the strings stay zero or null.
        /// </summary>
        public PelmeRiaDiscoveryController()
        {
            Type = ControllerType.UndefinedController;
            Mode = ControllerDeviceType.StandAlone;
            Kind = ControllerKind.Spider;
        }

        /// <summary>
        /// Reference fields such as CommercialNameData end up shared with the source, and a null
        /// source throws NullReferenceException on the first line.
        /// </summary>
        public void Update(PelmeRiaDiscoveryController controller)
        {
            this.Address = controller.Address;
            this.Type = controller.Type;
            this.Model = controller.Model;
            this.Chipset = controller.Chipset;
            this.Mode = controller.Mode;
            this.Kind = controller.Kind;
            this.Version = controller.Version;
            this.MemoryCapacity = controller.MemoryCapacity;
            this.MACAddress = controller.MACAddress;
            this.DeviceTime = controller.DeviceTime;
            this.CommercialNameData = controller.CommercialNameData;
            this.CommercialName = controller.CommercialName;
            this.BaseCommercialName = controller.BaseCommercialName;
            this.SoftwareFuses = controller.SoftwareFuses;
            this.HardwareFuses = controller.HardwareFuses;
        }

        public override string ToString()
        {
            // Reads fields of CommLine, which the constructor leaves null, so this throws until
            // CommLine is set.
            return "Transport = " + CommLine.Transport.ToString() + ", IP = " + CommLine.IP + ", Port = " + CommLine.Port.ToString() + ", Address = " + Address.ToString() + ",  COM Port = " + CommLine.ComPort + ",  USB Serial = " + CommLine.UsbSerial + ", Type = " + Type.ToString() + ", Model = " + Model + ", Version = " + VersionString + ", MemoryCapacity = " + MemoryCapacity.ToString();
        }
    }
}
