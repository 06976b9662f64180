/*
 * Describes one way to reach a controller: the transport and its host field, serial settings and
 * protocol, plus details kept only in memory, such as the MAC, network settings, version, timing
 * and bus address. XML serialisation writes only the attributed fields, so the XmlIgnore fields
 * are lost on a round trip. GetHost picks the host string that matches the transport,
 * ToFentevoData flattens the line into string settings, and Clone makes a shallow copy.
 */
using System;
using System.Xml.Serialization;

using Fentevo.FentevoLib.Definitions;

namespace PelmeRia.Manager
{
    [XmlRoot(ElementName = "commline")]
    public class PelmeRiaDiscoveryCommunicationLine
    {
        [XmlAttribute("transport")]
        public CommType Transport;

        [XmlIgnore]
        public string MAC;

        [XmlIgnore]
        public string FormattedMAC;

        [XmlAttribute("ip")]
        public string IP;

        [XmlAttribute("port")]
        public UInt16 Port;

        [XmlAttribute("protocol")]
        public CommunicationProtocol Protocol;

        /// <summary>
        /// With no name given, the attribute is named BaudRate; Parity and StopBits work the same
        /// way.
        /// </summary>
        [XmlAttribute()]
        public SupportedBaudRate BaudRate;

        [XmlAttribute()]
        public SupportedParity Parity;

        [XmlAttribute()]
        public SupportedStopBits StopBits;

        [XmlIgnore]
        public string NetMask;

        [XmlIgnore]
        public string Gateway;

        [XmlIgnore]
        public string IsDHCP;

        [XmlIgnore]
        public string ConnectedFromIP;

        [XmlIgnore]
        public string ConnectedFromIPisDhcp;

        [XmlAttribute("usbserial")]
        public string UsbSerial;

        [XmlAttribute("comport")]
        public string ComPort;

        [XmlIgnore]
        public string Version;

        [XmlIgnore]
        public string Name;

        // Information about control

        [XmlIgnore]
        public UInt32 Timeout;

        [XmlIgnore]
        public UInt32 Delay;

        [XmlIgnore]
        public UInt32 MaximumPayloadSize;

        [XmlIgnore]
        public int PacketRetryCount;

        [XmlIgnore]
        public int PacketRetryDelay;

        [XmlIgnore]
        public CommunicationBus Bus;

        [XmlIgnore]
        public Byte Address;

        [XmlIgnore]
        public byte[] customV9CommKey;

        
        /// <summary>
        /// The defaults give a TCP/IP line using protocol V9 at 19200 baud, with no parity and one
        /// stop bit, on the controller bus. IP, ports and names stay null or zero.
        /// </summary>
        public PelmeRiaDiscoveryCommunicationLine()
        {
            Transport = CommType.TcpIp;
            Protocol = CommunicationProtocol.V9;
            BaudRate = SupportedBaudRate.B19200;
            Parity = SupportedParity.None;
            StopBits = SupportedStopBits.One;
            Bus = CommunicationBus.Controller;
        }

        /// <summary>
        /// Returns null for any transport other than Serial, TCP/IP and USB, and also when the
        /// matching field was never set.
        /// </summary>
        public string GetHost()
        {
            switch (Transport)
            {
                case CommType.Serial:
                    return ComPort;
                case CommType.TcpIp:
                    return IP;
                case CommType.USB:
                    return UsbSerial;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Writes every key regardless of Transport, so Host, ComPort and USBSerialNumber can be
        /// null. The MAC, network and version fields are not written.
        /// </summary>
        public FentevoData ToFentevoData()
        {
            FentevoData data = new FentevoData();

            data["Bus"] = Bus.ToString();
            data["Transport"] = Transport.ToString();
            data["ComPort"] = ComPort;
            data["USBSerialNumber"] = UsbSerial;

            data["Host"] = IP;
            data["Port"] = Port.ToString();

            data["Address"] = Address.ToString();

            // These enums are written as their numeric values, while Bus and Transport above are
            // written by name.
            data["Protocol"] = ((int)Protocol).ToString("d");
            data["SerialBaud"] = ((UInt32)BaudRate).ToString();
            data["SerialParity"] = ((Byte)Parity).ToString();
            data["SerialStop"] = ((Byte)StopBits).ToString();

            data["ComCommunicationTimeout"] = Timeout.ToString();
            data["ComDelay"] = Delay.ToString();

            data["MaximumPayloadSize"] = MaximumPayloadSize.ToString();
            data["PacketRetryCount"] = PacketRetryCount.ToString();
            data["PacketRetryDelay"] = PacketRetryDelay.ToString();

            return data;
        }

        public PelmeRiaDiscoveryCommunicationLine Clone()
        {
            // A shallow copy copies fields one by one, so the customV9CommKey array is shared, and
            // changing its bytes affects both lines.
            return this.MemberwiseClone() as PelmeRiaDiscoveryCommunicationLine;
        }

        public override string ToString()
        {
            return "Transport = " + Transport.ToString() + ", IP = " + IP + ", Port = " + Port.ToString() + "  COM Port = " + ComPort + "  USB Serial = " + UsbSerial;
        }
    }
}
