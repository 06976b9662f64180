/*
 * Data shapes for XML. SmartVariable is a mapped variable with a name, an internal id and an
 * active flag. The hotel types form a tree: a HotelPasscodes root holds places, each place holds
 * passcodes, virtual cards and devices, and each device lists its communication kinds and affected
 * outputs. The hotel types are plain classes read and written by XmlSerializer, not mapped
 * entities.
 */
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Fentevo.Domain.Shared
{
    [DBTable(UsedInMobile = true)]
    public class SmartVariable : FentevoObject
    {
        [Property]
        [XmlAttribute]
        public string Name { get; set; }
        [Property]
        [XmlAttribute]
        public int InternalId { get; set; }

        [Property]
        [XmlAttribute]
        public bool IsActive { get; set; }

        /// <summary>
        /// A shallow copy through MemberwiseClone; the properties declared here are all strings,
        /// ints or bools, so no list or object is shared between the copies.
        /// </summary>
        public object Clone()
        {
            return (this.MemberwiseClone() as SmartVariable);
        }
    }

    [XmlRoot()]
    public class HotelPasscodes
    {
        [System.Xml.Serialization.XmlAttribute()]
        public int Id { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string CompanyName { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string CompanyGuid { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string Base64Image { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string ReservationName { get; set; }

        /// <summary>
        /// XmlSerializer writes DateTime attributes in xs:dateTime form, so DateFrom and DateTo
        /// carry the time of day as well as the date.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public DateTime DateFrom { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public DateTime DateTo { get; set; }

        /// <summary>
        /// XmlSerializer neither writes nor reads this property, so after deserialization it stays
        /// null.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public string ReservationFileName { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string UniqueIdentifier { get; set; }

        [System.Xml.Serialization.XmlElement()]
        public List<HotelPlace> HotelPlaces { get; set; }
    }

    public class HotelPlace
    {
        [XmlAttribute()]
        public string RoomName { get; set; }

        [XmlAttribute()]
        public string RoomDescription { get; set; }

        /// <summary>
        /// XmlElement on a list makes each item its own repeated element named after the property,
        /// with no wrapping element around them.
        /// </summary>
        [XmlElement()]
        public List<int> Passcodes { get; set; }

        [XmlElement()]
        public List<long> VirtualCards { get; set; }

        [XmlElement()]
        public List<HotelDevice> HotelDevices { get; set; }
    };

    public class HotelDevice
    {
        /// <summary>
        /// The values are set explicitly, but XmlSerializer writes the member names, not these
        /// numbers, into ComSupport.
        /// </summary>
        public enum SupportedCommunication
        {
            Bluetooth = 0x01,
            WiFi = 0x02,
            NFC = 0x03,
            API = 0x04
        }

        [XmlAttribute()]
        public bool IsMainRoomDevice { get; set; }

        [XmlElement()]
        public List<SupportedCommunication> ComSupport { get; set; }

        [XmlElement()]
        public List<int> AffectedOutput { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string BluetoothName { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string BluetoothAddress { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string ControllerIP { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string ControllerPort { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string ControllerAddress { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public string AllowedSSID { get; set; }

        [System.Xml.Serialization.XmlAttribute()]
        public int ReaderNumber { get; set; }
    }
}
