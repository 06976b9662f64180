using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Utils;
using Fentevo.SDK.V9;
using PelmeRia.Controllers.V7;
using PelmeRia.Controllers.V9;
using PelmeRia.Manager;

namespace PelmeRia;

public class FentevoConnector : IDisposable
{
    private readonly CommunicationProtocol protocol;

    private readonly IFentevoCommunicationStream stream;

    private readonly SDKCommunication communication;

    private readonly FentevoData parameters = new FentevoData();

    private HashSet<byte> addresses = new HashSet<byte>();

    /// <summary>
    /// Builds the connector from a discovery line, always with spider enabled.
    /// </summary>
    public FentevoConnector(PelmeRiaDiscoveryCommunicationLine line)
        : this(line.GetHost(), line.Port, (ushort)line.Timeout, (ushort)line.Delay, (ushort)line.MaximumPayloadSize, line.PacketRetryCount, line.PacketRetryDelay, spider: true, line.customV9CommKey, line.BaudRate, line.Parity, line.StopBits, line.Protocol)
    {
    }

    /// <param name="host">
    /// COMx : serial driver connection on the COM port x (for protocol V7 only)
    /// JAK/JAT : JTT COM Server (for protocol V7 only)
    /// x.x.x.x : TCP/IP address (driver port included unless <paramref name="port" /> is set)
    /// </param>
    /// <param name="port">TCP port used by the driver; if not set the default is 1001 for V7 controllers and 25500 for V9</param>
    /// <param name="readTimeout">timeout in mS waiting for reply; if not set the default is 1000 for V7 and 4000 for V9</param>
    /// <param name="writeDelay">for V7 controllers only; driver waits this period in milliseconds between each write channel operation (use 20 milliseconds to correctly update readers); default is 0, i.e. no wait</param>
    /// <param name="maximumPayloadSize">maximum payload size; currently 16 and 64 supported, a bigger value allows bigger transfers (but not all readers support)</param>
    /// <param name="packetRetryCount">TcpIp only: number of times a packet is resent after no reply from the controller; default (-1) means 3 times and a maximum of 100 retries is accepted. Each reply is checked for data consistency and retried accordingly</param>
    /// <param name="packetRetryDelay">TcpIp only: milliseconds before packets are resent in case no reply from controller is obtained; default (-1) means 50ms and a maximum delay of 5000ms is accepted</param>
    /// <param name="baudRate">Serial communication line baud rate; default 19200</param>
    /// <param name="parity">Serial communication line parity; default JCP_COM_PARITY_N</param>
    /// <param name="stopBits">Serial communication line stop bits; default JCP_COM_STOP_BITS_1</param>
    /// <param name="key">Communication key</param>
    /// <param name="protocol">Selected communication protocol version; default 9</param>
    public FentevoConnector(string host, ushort port = 0, ushort readTimeout = 0, ushort writeDelay = 0, ushort maximumPayloadSize = 0, int packetRetryCount = -1, int packetRetryDelay = -1, bool spider = true, byte[] key = null, SupportedBaudRate baudRate = SupportedBaudRate.JCP_COM_BRATE_19200, SupportedParity parity = SupportedParity.JCP_COM_PARITY_N, SupportedStopBits stopBits = SupportedStopBits.JCP_COM_STOP_BITS_1, CommunicationProtocol protocol = CommunicationProtocol.JCP_PROT9)
    {
        // Every host form is stored under each host-related key, so whichever transport reads the
        // parameters finds it.
        CommType commType = GetCommunicationType(host);
        parameters.Add("Transport", commType.ToString());
        parameters.Add("Host", host);
        parameters.Add("ComPort", host);
        parameters.Add("USBSerialNumber", host);
        parameters.Add("Port", port.ToString());
        parameters.Add("SerialBaud", baudRate.ToString());
        parameters.Add("SerialParity", parity.ToString());
        parameters.Add("SerialStop", stopBits.ToString());
        if (readTimeout > 0)
        {
            parameters.Add("ComCommunicationTimeout", readTimeout.ToString());
        }
        // A ushort is never negative, so ComDelay is always recorded, 0 included.
        if (writeDelay >= 0)
        {
            parameters.Add("ComDelay", writeDelay.ToString());
        }
        if (maximumPayloadSize > 0)
        {
            parameters.Add("MaximumPayloadSize", maximumPayloadSize.ToString());
        }
        if (packetRetryCount >= 0)
        {
            parameters.Add("PacketRetryCount", packetRetryCount.ToString());
        }
        if (packetRetryDelay >= 0)
        {
            parameters.Add("PacketRetryDelay", packetRetryDelay.ToString());
        }
        this.protocol = protocol;
        // V7 keeps a stream object and V9 an SDK communication; only the one matching the protocol
        // is set, and Connect, Ping and Dispose branch the same way.
        switch (protocol)
        {
            case CommunicationProtocol.JCP_PROT7:
                switch (commType)
                {
                    case CommType.Serial:
                        stream = new FentevoSerialPortCommunicationStream(parameters);
                        break;
                    case CommType.Tcp:
                        stream = new FentevoSocketCommunicationStream(parameters);
                        break;
                    default:
                        throw new FentevoException("Communication type " + commType.ToString() + " not supported.");
                }
                break;
            case CommunicationProtocol.JCP_PROT9:
                switch (commType)
                {
                    case CommType.Serial:
                        // Passes the enum's underlying value as the rate, so the enum values must
                        // equal real baud rates.
                        uint com_rate = (uint)baudRate;
                        byte com_parity = 0;
                        switch (parity)
                        {
                            case SupportedParity.JCP_COM_PARITY_N:
                                // Parity goes to the SDK as ASCII letters 'n', 'o', 'e'; any other
                                // parity value leaves 0.
                                com_parity = 110;
                                break;
                            case SupportedParity.JCP_COM_PARITY_O:
                                com_parity = 111;
                                break;
                            case SupportedParity.JCP_COM_PARITY_E:
                                com_parity = 101;
                                break;
                        }
                        byte com_stop = 0;
                        if (stopBits == SupportedStopBits.JCP_COM_STOP_BITS_2)
                        {
                            // Only two stop bits are signalled; any other setting sends 0.
                            com_stop = 2;
                        }
                        if (key == null)
                        {
                            // Without a key the SDK's own default key is used, so null and a
                            // supplied key take separate overloads.
                            communication = new SDKCommunication(0, host, com_rate, com_parity, com_stop, readTimeout);
                        }
                        else
                        {
                            communication = new SDKCommunication(0, host, com_rate, com_parity, com_stop, readTimeout, key);
                        }
                        break;
                    case CommType.Tcp:
                        if (key == null)
                        {
                            communication = new SDKCommunication(0, host, port, readTimeout, spider);
                        }
                        else
                        {
                            communication = new SDKCommunication(0, host, port, readTimeout, spider, key);
                        }
                        break;
                    default:
                        throw new FentevoException("Communication type " + commType.ToString() + " not supported.");
                }
                // Only the V9 path opens the line during construction; V7 streams are left as
                // created.
                communication.Open();
                break;
            default:
                throw new FentevoException("Communication protocol " + protocol.ToString() + " not supported.");
        }
    }

    /// <summary>
    /// COM names count as serial only when the port exists right now; unknown or absent hosts yield
    /// -1, which the constructor rejects as unsupported.
    /// </summary>
    public static CommType GetCommunicationType(string host)
    {
        if (host.StartsWith("COM"))
        {
            string[] portNames = SerialPort.GetPortNames();
            if (portNames.Contains(host))
            {
                return CommType.Serial;
            }
            return (CommType)(-1);
        }
        if (host.StartsWith("JAK") || host.StartsWith("JAT"))
        {
            return CommType.JTTCOM;
        }
        if (Validators.IsValidInterfaceIP(host))
        {
            return CommType.Tcp;
        }
        return (CommType)(-1);
    }

    public IFentevoController Connect(byte address, CommunicationBus bus)
    {
        // Address 0 means pick the first device that answers above 0 on the bus; if none answers
        // it stays 0.
        if (address == 0)
        {
            address = PingNext(address, bus);
        }
        IFentevoController fentevoController;
        switch (protocol)
        {
            case CommunicationProtocol.JCP_PROT7:
                fentevoController = new FentevoV7Controller(0);
                (fentevoController as FentevoV7Controller).SetCommunicationStream(stream);
                break;
            case CommunicationProtocol.JCP_PROT9:
                fentevoController = new FentevoV9Controller(0);
                (fentevoController as FentevoV9Controller).SetCommunicationLine(communication);
                // The SDK is told about each address once per connector; repeated connects to the
                // same address skip AddController once it has succeeded.
                if (!addresses.Contains(address))
                {
                    int reply = communication.AddController(address);
                    FentevoV9Controller.CheckReply(reply);
                    addresses.Add(address);
                }
                break;
            default:
                throw new FentevoException("Communication protocol " + protocol.ToString() + " not supported.");
        }
        // Each controller gets a copy of the line parameters plus its own bus and address, so
        // controllers on one line do not share entries.
        FentevoData fentevoData = new FentevoData(parameters.ToDataItemList());
        fentevoData.Add("Bus", bus.ToString());
        fentevoData.Add("Address", address.ToString());
        fentevoController.Add(fentevoData);
        return fentevoController;
    }

    public byte PingNext(byte address, CommunicationBus bus)
    {
        // Returns the lowest responding address above the given one, or 0 when none is higher.
        return Ping(address, bus).FirstOrDefault((byte a) => (uint)a > (uint)address);
    }

    public byte[] Ping(byte address, CommunicationBus bus, TaskProgress progress = null)
    {
        switch (protocol)
        {
            case CommunicationProtocol.JCP_PROT7:
                switch (bus)
                {
                    case CommunicationBus.JCP_SBUS:
                        // V7 scans every address 1 to 255 on the system bus only; reader buses are
                        // rejected.
                        return stream.Scan(1, byte.MaxValue, progress);
                    default:
                        throw new FentevoException("Communication bus " + bus.ToString() + " not supported.");
                }
            case CommunicationProtocol.JCP_PROT9:
                int handle;
                switch (bus)
                {
                    case CommunicationBus.JCP_SBUS:
                        handle = communication.Ping();
                        break;
                    case CommunicationBus.JCP_IBUS:
                        // Reader ping on V9 is scoped to the controller at the given address.
                        handle = communication.PingProtocolReaders(address);
                        break;
                    default:
                        throw new FentevoException("Communication bus " + bus.ToString() + " not supported.");
                }
                FentevoV9Controller.CheckReply(handle);
                byte[] data = null;
                FentevoV9Controller.CheckReplyData(communication.GetReplyData(handle, ref data));
                // Duplicate replies are removed and results sorted ascending, which PingNext
                // relies on to pick the next address.
                return data.Distinct().OrderBy((byte a) => a).ToArray();
            default:
                throw new FentevoException("Communication protocol " + protocol.ToString() + " not supported.");
        }
    }

    public void Dispose()
    {
        switch (protocol)
        {
            case CommunicationProtocol.JCP_PROT7:
                stream.Dispose();
                break;
            case CommunicationProtocol.JCP_PROT9:
                communication.Dispose();
                break;
        }
    }
}
