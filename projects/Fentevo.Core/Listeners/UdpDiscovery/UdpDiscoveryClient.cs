/*
 * Listens on a fixed UDP port for encrypted JSON discovery datagrams. It answers search requests
 * with an announcement of this host and its service, and broadcasts its own search when Discover
 * is called. ReceiveCallback buffers each datagram by sender address and, when listening, reopens
 * the socket after each one. A single-shot timer processes the buffer once no datagram has arrived
 * for the delay: it closes the listener, decrypts and dispatches each message, then listens again
 * if it was listening before. A shared state field and a mutex coordinate the socket across the
 * receive callback, the timer thread and callers.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.NetUtils;
using Fentevo.FentevoLib.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace Fentevo.Listeners.UdpDiscovery
{
    public class UdpDiscovery
    {
        public delegate void ServerDiscoveredDelegate(UdpDiscoveryMessage discoveryMessage);

        private MessageLogger logger = new MessageLogger(typeof(UdpDiscovery));

        /// <summary>
        /// The listening socket binds to this port, and Send also broadcasts to it, so peers must
        /// use the same number.
        /// </summary>
        private const Int32 PORT_NUMBER = 12153;
        /// <summary>
        /// Debounce delay in milliseconds before buffered datagrams are processed.
        /// </summary>
        private const Int32 PROCESS_PACKET_DELAY = 2000;
        private UdpClient udp = null;
        /// <summary>
        /// Example: if a reply went out at 10.0 s and the timer fires at 11.5 s, then 11.5 &lt;
        /// 12.0, so that batch is discarded unanswered.
        /// </summary>
        private const Int32 _announceDelaySeconds = 2; // To prevent optimised network from flooding with discovery and announce messages.
        /// <summary>
        /// Filled once in the constructor; used both to drop datagrams from this machine and to
        /// choose which interfaces Send broadcasts on.
        /// </summary>
        private List<UnicastIPAddressInformation> _localIps = new List<UnicastIPAddressInformation>();
        private DateTime _lastResponseTime = DateTime.MinValue;

        string _hostname = string.Empty;
        string _domainname = string.Empty;

        private FentevoLib.Definitions.FentevoApplications _application;

        private UdpDiscoveryStates _udpDiscoveryState = UdpDiscoveryStates.Undefined;

        private string _serviceUrl = string.Empty;
        private int _servicePort = 0;

        private UdpDiscovery.ServerDiscoveredDelegate _serverDiscoveredCallback;

        /// <summary>
        /// Keyed by sender, so only the latest datagram from each address within one debounce
        /// window is kept and processed.
        /// </summary>
        private Dictionary<IPAddress, byte[]> _receivedData = new Dictionary<IPAddress, byte[]>();
        /// <summary>
        /// An OS mutex with thread affinity: each WaitOne must be matched by ReleaseMutex on the
        /// same thread, which is why every early return in ReceiveCallback releases it first.
        /// </summary>
        private Mutex _udpLockMutex = new Mutex(false);
        private DateTime _lastReceivedPacket = DateTime.MinValue;
        private System.Timers.Timer _processReceivedDataTimer;

        public UdpDiscovery(FentevoLib.Definitions.FentevoApplications application, string serviceUrl)
        {
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Ctor", "", "");

            _localIps = (from n in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                         where n.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                         from a in n.GetIPProperties().UnicastAddresses where a.Address.AddressFamily == AddressFamily.InterNetwork && Validators.IsValidInterfaceIP(a.Address)
                         select a).ToList();

            var properties = System.Net.NetworkInformation.IPGlobalProperties.GetIPGlobalProperties();

            _domainname = properties.DomainName;
            _hostname = properties.HostName;

            _application = application;

            _serviceUrl = serviceUrl;
            if (!string.IsNullOrEmpty(serviceUrl))
            {
                var uri = new Uri(serviceUrl);
                _servicePort = uri.Port;
            }
        }

        /// <summary>
        /// Start clears a Closing state left by Stop, because StartListening proceeds only from
        /// Undefined.
        /// </summary>
        public void Start()
        {
            if (t != null)
            {
                throw new Exception("Already started, stop first");
            }

            if (_udpDiscoveryState == UdpDiscoveryStates.Closing)
            {
                _udpDiscoveryState = UdpDiscoveryStates.Undefined;
            }

            StartListening();
        }

        /// <summary>
        /// Closing is set after CloseUdp because CloseUdp resets the state to Undefined. Closing
        /// makes a pending ReceiveCallback return early and makes StartListening refuse until Start
        /// is called again.
        /// </summary>
        public void Stop()
        {
            CloseUdp();

            _udpDiscoveryState = UdpDiscoveryStates.Closing;
        }

        /// <summary>
        /// Releases the listening client and returns the state to Undefined. Exceptions are
        /// swallowed, so calling it with no open client is harmless.
        /// </summary>
        private void CloseUdp()
        {
            try
            {
                if (udp != null)
                {
                    udp.Close();
                    udp.Dispose();
                    udp = null;
                    logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Closed UDP", "", "Stop");
                }

                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Stopped listening", "", "Stop");
                _udpDiscoveryState = UdpDiscoveryStates.Undefined;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Creates a client bound to PORT_NUMBER on all local addresses and arms one asynchronous
        /// receive. Each received datagram needs a new BeginReceive or a reopened client to keep
        /// listening.
        /// </summary>
        private void StartListening()
        {
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "IN, state: " + _udpDiscoveryState.ToString(), "", "StartListening");

            if (_udpDiscoveryState != UdpDiscoveryStates.Undefined)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Wrong state for StartListening, current state: " + _udpDiscoveryState.ToString(), "", "StartListening");
                return;
            }

            _udpLockMutex.WaitOne();

            try
            {
                udp = new UdpClient(PORT_NUMBER);

                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Created Udp client", "", "StartListening");

                udp.BeginReceive(ReceiveCallback, new object());

                _udpDiscoveryState = UdpDiscoveryStates.Listening;
            }
            finally
            {
                _udpLockMutex.ReleaseMutex();
            }

            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Started listening", "", "StartListening");
        }

        System.Threading.Thread t = null;

        /// <summary>
        /// Runs on a thread-pool thread once per completed receive.
        /// </summary>
        private void ReceiveCallback(IAsyncResult receiveResult)
        {
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "IN, state: " + _udpDiscoveryState.ToString(), "", "ReceiveCallback");

            if (receiveResult == null)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "receiveResult is null", "", "ReceiveCallback");
                return;
            }

            // Placeholder that EndReceive overwrites with the actual sender's address and port.
            IPEndPoint? remoteEndpoint = new IPEndPoint(IPAddress.Any, PORT_NUMBER);
            if (remoteEndpoint == null)
            {
                throw new Exception("Remote endpoint is null");
            }

            if (_udpDiscoveryState == UdpDiscoveryStates.Closing)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Wrong state for ReceiveCallback, current state: " + _udpDiscoveryState.ToString(), "", "ReceiveCallback");
                return;
            }

            _udpLockMutex.WaitOne();

            if (udp == null)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "udp is null", "", "ReceiveCallback");
                _udpLockMutex.ReleaseMutex();
                return;
            }

            // The state before reading decides whether listening resumes afterwards.
            var modeBeforeProcessing = _udpDiscoveryState;
            _udpDiscoveryState = UdpDiscoveryStates.ReceivingData;

            var data = Array.Empty<byte>();
            try
            {
                data = udp.EndReceive(receiveResult, ref remoteEndpoint);
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Received message from: " + remoteEndpoint.Address.ToString(), "", "ReceiveCallback");
            }
            catch (Exception e)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "udp is null. Exception: " + e.Message.ToString(), "", "ReceiveCallback");
                _udpDiscoveryState = modeBeforeProcessing;
                // Only a SocketException while listening re-arms the receive on the same client.
                // Any other exception leaves no receive pending until Start or Discover is called
                // again.
                if (e is SocketException && modeBeforeProcessing == UdpDiscoveryStates.Listening)
                {
                    udp.BeginReceive(ReceiveCallback, new object());
                }
                _udpLockMutex.ReleaseMutex();
                return;
            }

            // Filter out echo from sending interfaces
            if ((from uci in _localIps where uci.Address.Equals(remoteEndpoint.Address) select uci).Count() > 0)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Don't respond to local IPs, ignore", "", "ReceiveCallback");

                // The mutex is released before CloseUdp and Start, because StartListening acquires
                // it again.
                _udpDiscoveryState = UdpDiscoveryStates.Undefined;
                _udpLockMutex.ReleaseMutex();

                if (modeBeforeProcessing == UdpDiscoveryStates.Listening)
                {
                    CloseUdp();
                    Start();
                }

                return;
            }

            // Restarting the timer on every stored datagram means processing starts
            // PROCESS_PACKET_DELAY after the last arrival.
            _receivedData[remoteEndpoint.Address] = data;
            _lastReceivedPacket = DateTime.Now;
            SetProcesingTimer();

            _udpDiscoveryState = UdpDiscoveryStates.Undefined;
            _udpLockMutex.ReleaseMutex();

            if (modeBeforeProcessing == UdpDiscoveryStates.Listening)
            {
                CloseUdp();
                Start();
            }
        }

        /// <summary>
        /// The timer is single-shot (AutoReset false), so Stop then Start restarts the full
        /// interval. Example: datagrams at 0 s and 1.5 s lead to one processing run at about 3.5 s.
        /// </summary>
        private void SetProcesingTimer()
        {
            if (_processReceivedDataTimer == null)
            {
                _processReceivedDataTimer = new System.Timers.Timer(PROCESS_PACKET_DELAY); // Have to buffer, since UDP will deliver datagrams in unknown order; 
                _processReceivedDataTimer.AutoReset = false;
                _processReceivedDataTimer.Elapsed += new System.Timers.ElapsedEventHandler(ProcessReceivedPackets);
                _processReceivedDataTimer.Start();
            }
            else
            {
                // Restart
                _processReceivedDataTimer.Stop();
                _processReceivedDataTimer.Start();
            }
        }

        /// <summary>
        /// Raised by the timer on a thread-pool thread. The listening socket is closed while
        /// replies are broadcast and reopened afterwards only if the state was Listening when the
        /// timer fired.
        /// </summary>
        private void ProcessReceivedPackets(Object source, System.Timers.ElapsedEventArgs e)
        {
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "IN", "", "ProcessReceivedPackets");

            if (_lastResponseTime.AddSeconds(_announceDelaySeconds) > DateTime.Now)
            {
                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Skipping to many announces", "", "ProcessReceivedPackets");
                _receivedData.Clear();
                return;
            }

            var modeBeforeProcessing = _udpDiscoveryState;

            CloseUdp();

            foreach (var ip in _receivedData.Keys)
            {
                var data = _receivedData[ip];

                // The key is recomputed from the current time for each buffered datagram, and the
                // same key encrypts any reply to that datagram.
                var key = Crypto.GetAesKeyFromTime(DateTime.Now);
                try
                {
                    var decryptedData = Crypto.JDecryptAES(data, key);

                    var decryptedStrData = UTF8Encoding.UTF8.GetString(decryptedData);
                    var discoveryMessage = JsonSerializer.Deserialize<UdpDiscoveryMessage>(decryptedStrData);
                    if (discoveryMessage == null)
                    {
                        continue;
                    }

                    // Skip local
                    if ((from uci in _localIps where uci.Address.Equals(ip) select uci).Count() == 0)
                    {
                        // Handle other message types
                        switch (discoveryMessage.DiscoveryAction)
                        {
                            case UdpDiscoveryMessage.DiscoveryActions.Searching:

                                logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Response to Search request", "", "ProcessReceivedPackets");

                                // Recording the reply time here makes the _announceDelaySeconds
                                // throttle apply to every later batch.
                                _lastResponseTime = DateTime.Now;

                                var opMessage = new UdpDiscoveryMessage()
                                {
                                    Hostname = _hostname,
                                    Domainname = _domainname,
                                    FentevoApplication = _application,
                                    DiscoveryAction = UdpDiscoveryMessage.DiscoveryActions.Announcing,
                                    IPAddresses = (from ui in _localIps select ui.Address.ToString()).ToList(),
                                    ServiceUrl = _serviceUrl,
                                    ServicePort = _servicePort,
                                };

                                var opStrData = JsonSerializer.Serialize(opMessage);
                                var opByteData = UTF8Encoding.UTF8.GetBytes(opStrData);
                                var encOpData = Crypto.JEncryptAES(opByteData, key);

                                Send(encOpData);

                                break;
                            case UdpDiscoveryMessage.DiscoveryActions.Announcing:

                                // Invoked on the timer thread with the peer's decrypted
                                // announcement, once per announcing sender in the batch.
                                if (_serverDiscoveredCallback != null) _serverDiscoveredCallback(discoveryMessage);

                                break;

                            default:
                                break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A datagram that fails to decrypt or deserialize is logged and skipped, and
                    // the remaining senders are still processed.
                    logger.LogMessage(Message.DomainCloudService_MethodStartLine, ex.ToString(), "", "ProcessReceivedPackets", ex);
                    continue;
                }
            }

            // Buffered data is cleared in both the throttled path and the processed path, so a
            // batch is never handled twice.
            _receivedData.Clear();

            if (modeBeforeProcessing == UdpDiscoveryStates.Listening)
            {
                CloseUdp();
                Start();
            }
        }

        /// <summary>
        /// Sends one copy per local interface, each to the broadcast address that
        /// GetBroadcastAddress computes from that interface's address and mask. A fresh short-lived
        /// client is used for each, so sending needs no bound listener.
        /// </summary>
        private void Send(byte[] message)
        {
            // Send on every network interface
            _udpLockMutex.WaitOne();

            try
            {
                foreach (var ip in _localIps)
                {
                    var broacastAddr = ip.Address.GetBroadcastAddress(ip.IPv4Mask);

                    var udp = new UdpClient();
                    try
                    {
                        udp.EnableBroadcast = true;

                        IPEndPoint ep = new IPEndPoint(broacastAddr, PORT_NUMBER);

                        logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Broadcast on: " + ep.ToString(), "", "Send");

                        udp.Send(message, message.Length, ep);
                    }
                    finally
                    {
                        udp.Close();
                    }
                }
            }
            finally
            {
                _udpLockMutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Closes any listener, broadcasts a Searching message, then listens for Announcing
        /// replies. Those replies reach serverDiscoveredCallback after the debounce delay.
        /// </summary>
        public void Discover(ServerDiscoveredDelegate serverDiscoveredCallback)
        {
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Searching Codeks...", "", "Discover");

            CloseUdp();

            // Discovering lasts only for the broadcast; it is reset to Undefined before listening
            // because StartListening proceeds only from that state.
            _udpDiscoveryState = UdpDiscoveryStates.Discovering;

            _serverDiscoveredCallback = serverDiscoveredCallback;

            //broadcast search command

            var message = new UdpDiscoveryMessage()
            {
                Timestamp = DateTime.Now,
                Hostname = _hostname,
                Domainname = _domainname,
                FentevoApplication = _application
            };
            var strData = JsonSerializer.Serialize(message);

            var key = Crypto.GetAesKeyFromTime(DateTime.Now);

            var byteData = UTF8Encoding.UTF8.GetBytes(strData);
            var encData = Crypto.JEncryptAES(byteData, key);

            Send(encData);
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Broadcast completed, wait for reply", "", "Discover");

            // Wait for a reply
            _udpDiscoveryState = UdpDiscoveryStates.Undefined;
            StartListening();
        }


        /// <summary>
        /// Logs the length, then the bytes as upper-case hex, 16 per line, each prefixed by a
        /// colon. Example: bytes 0x0A, 0xFF log as ":0A:FF".
        /// </summary>
        private void DumpBytes(byte[] data)
        {
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Data len: " + data.Length.ToString(), "", "DumpBytes");

            var strDump = "";
            for (int i = 0; i < data.Length; i++)
            {
                if ((i % 16 == 0) && (i > 0))
                {
                    logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Data dump: " + strDump, "", "DumpBytes");
                    strDump = "";
                }

                strDump += ":" + data[i].ToString("X2");
            }
            logger.LogMessage(Message.DomainCloudService_MethodStartLine, "Data dump: " + strDump, "", "DumpBytes");
        }
    }



    /// <summary>
    /// Payload serialized with System.Text.Json using default options. Enum values travel as
    /// numbers, so reordering DiscoveryActions or FentevoApplications changes the wire format.
    /// Properties missing from received JSON keep the constructor defaults.
    /// </summary>
    public class UdpDiscoveryMessage
    {
        public enum DiscoveryActions { Searching, Announcing }

        public UdpDiscoveryMessage()
        {
            Timestamp = DateTime.Now;
            DiscoveryAction = DiscoveryActions.Searching;
            Hostname = string.Empty;
            Domainname = string.Empty;
            FentevoApplication = default;
            IPAddresses = new List<string>();
        }
        public DateTime Timestamp { get; set; }
        public DiscoveryActions DiscoveryAction { get; set; }
        public string Hostname { get; set; }
        public string Domainname { get; set; }
        public FentevoLib.Definitions.FentevoApplications FentevoApplication { get; set; }
        public List<string> IPAddresses { get; set; }

        public string? ServiceUrl { get; set; }
        public Int32 ServicePort { get; set; }
    }

    /// <summary>
    /// Undefined is the idle state that StartListening requires. StartListening sets Listening,
    /// Discover sets Discovering during its broadcast, ReceiveCallback sets ReceivingData while
    /// reading, and Stop sets Closing.
    /// </summary>
    public enum UdpDiscoveryStates
    {
        Undefined, Listening, Discovering, ReceivingData, ProcessingCallback, Closing
    }
}
