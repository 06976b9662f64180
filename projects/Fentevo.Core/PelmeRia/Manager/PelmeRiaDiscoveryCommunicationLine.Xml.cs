using Fentevo.FentevoLib;
using Jantarlib.Definitions;
using Fentevo.FentevoLib.Definitions.Device;
using LanneNex;
using System;
using System.Xml.Serialization;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Used to serialize XML
    /// 
    /// Defines a network device current communication parameters (IP Address or COM serial port parameters).
    /// </summary>
    [XmlRoot("commline")]
    public class PelmeRiaDiscoveryCommunicationLine
    {
        /// <summary>
        /// Serialized. Transport
        /// </summary>
        [XmlAttribute("transport")]
        public CommType Transport;

        /// <summary>
        /// Serialized from attribute. MAC Address
        /// </summary>
        [XmlIgnore]
        public string MAC;

        /// <summary>
        /// Serialized from attribute. Formated MAC Address
        /// </summary>
        [XmlIgnore]
        public string FormattedMAC;

        /// <summary>
        /// Serialized from attribute. IP Address
        /// </summary>
        [XmlAttribute("ip")]
        public string IP;

        /// <summary>
        /// Serialized from attribute. UDP Port number
        /// </summary>
        [XmlAttribute("port")]
        public ushort Port;

        /// <summary>
        /// Serialized from element. Communication Protocol
        /// </summary>
        [XmlAttribute("protocol")]
        public CommunicationProtocol Protocol;

        /// <summary>
        /// Serialized from element. COM Baud Rate
        /// </summary>
        [XmlAttribute()]
        public SupportedBaudRate BaudRate;

        /// <summary>
        /// Serialized from element. COM Parity
        /// </summary>
        [XmlAttribute()]
        public SupportedParity Parity;

        /// <summary>
        /// Serialized from element. COM Stop Bits
        /// </summary>
        [XmlAttribute()]
        public SupportedStopBits StopBits;

        /// <summary>
        /// Serialized from element. Net Mask
        /// </summary>
        [XmlIgnore]
        public string NetMask;

        /// <summary>
        /// Serialized from element. Gateway
        /// </summary>
        [XmlIgnore]
        public string Gateway;

        /// <summary>
        /// Serialized from element. Net DHCP
        /// </summary>
        [XmlIgnore]
        public string IsDHCP;

        /// <summary>
        /// Serialized from element. Network
        /// </summary>
        [XmlIgnore]
        public string ConnectedFromIP;

        /// <summary>
        /// Serialized from element. Network DHCP
        /// </summary>
        [XmlIgnore]
        public string ConnectedFromIPisDhcp;

        /// <summary>
        /// Serialized from element. USB Serial Number
        /// </summary>
        [XmlAttribute("usbserial")]
        public string UsbSerial;

        /// <summary>
        /// Serialized. Com Port number
        /// </summary>
        [XmlAttribute("comport")]
        public string ComPort;

        /// <summary>
        /// Serialized from element. Device version
        /// </summary>
        [XmlIgnore]
        public string Version;

        /// <summary>
        /// Serialized from element. Device name
        /// </summary>
        [XmlIgnore]
        public string Name;

        /// <summary>
        /// Device timeout
        /// </summary>
        [XmlIgnore]
        public uint Timeout;

        /// <summary>
        /// Device delay
        /// </summary>
        [XmlIgnore]
        public uint Delay;

        /// <summary>
        /// Device MaximumPayloadSize
        /// </summary>
        [XmlIgnore]
        public uint MaximumPayloadSize;

        /// <summary>
        /// Device PacketRetryCount
        /// </summary>
        [XmlIgnore]
        public int PacketRetryCount;

        /// <summary>
        /// Device PacketRetryDelay
        /// </summary>
        [XmlIgnore]
        public int PacketRetryDelay;

        /// <summary>
        /// Device Bus
        /// </summary>
        [XmlIgnore]
        public CommunicationBus Bus;

        /// <summary>
        /// Device Address simulator only
        /// </summary>
        [XmlIgnore]
        public byte Address;

        [XmlIgnore]
        public byte[] customV9CommKey;

        /// <summary>
        /// Constructor. Communication transport network
        /// </summary>
        public PelmeRiaDiscoveryCommunicationLine()
        {
            // The defaults describe a network line using V9. The serial settings (19200 baud, no
            // parity, 1 stop bit, RS232 bus) are preset so a line switched to COM already has
            // values.
            Transport = CommType.NETWORK;
            Protocol = CommunicationProtocol.V9;
            BaudRate = SupportedBaudRate.BAUD_19200;
            Parity = SupportedParity.PARITY_NONE;
            StopBits = SupportedStopBits.STOPBITS_1;
            Bus = CommunicationBus.BUS_RS232;
        }

        /// <summary>
        /// Returns the one field that identifies the device for the current transport: ComPort, IP
        /// or UsbSerial. Any other transport yields null.
        /// </summary>
        public string GetHost()
        {
            switch (Transport)
            {
                case CommType.COM:
                    return ComPort;
                case CommType.NETWORK:
                    return IP;
                case CommType.USB_LAN:
                    return UsbSerial;
                default:
                    return null;
            }
        }
        public FentevoData ToFentevoData()
        {
            // Every setting is written regardless of Transport, so unused ones carry their
            // defaults or null. Protocol is written as its numeric value through "d", and baud,
            // parity and stop bits through numeric casts. Bus and Transport are written by name.
            FentevoData data = new FentevoData
            {
                { "Bus", Bus.ToString() },
                { "Transport", Transport.ToString() },
                { "ComPort", ComPort },
                { "USBSerialNumber", UsbSerial },
                { "Host", IP },
                { "Port", Port.ToString() },
                { "Address", Address.ToString() },
                { "Protocol", Protocol.ToString("d") },
                { "SerialBaud", ((uint)BaudRate).ToString() },
                { "SerialParity", ((byte)Parity).ToString() },
                { "SerialStop", ((byte)StopBits).ToString() },
                { "ComCommunicationTimeout", Timeout.ToString() },
                { "ComDelay", Delay.ToString() },
                { "MaximumPayloadSize", MaximumPayloadSize.ToString() },
                { "PacketRetryCount", PacketRetryCount.ToString() },
                { "PacketRetryDelay", PacketRetryDelay.ToString() }
            };
            return data;
        }

        public PelmeRiaDiscoveryCommunicationLine Clone()
        {
            // This is a shallow copy. Value and string fields are independent afterwards, but
            // reference fields such as customV9CommKey point to the same object in both copies.
            return this.MemberwiseClone() as PelmeRiaDiscoveryCommunicationLine;
        }

        public override string ToString()
        {
            // Port is printed for every transport, including COM and USB.
            return "Transport = " + Transport.ToString() +
                ", IP = " + IP + ", Port = " + Port.ToString() +
                "  COM Port = " + ComPort +
                "  USB Serial = " + UsbSerial;
        }
    }
}
