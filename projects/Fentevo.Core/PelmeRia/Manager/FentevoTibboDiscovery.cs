using Fentevo.FentevoLib.Utils;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;

namespace PelmeRia.Manager
{
    /// <summary>
    /// DiscoveredSpider
    /// </summary>
    public class DiscoveredSpider
    {
        /// <summary>
        /// MAC
        /// </summary>
        public string MAC;

        /// <summary>
        /// FormattedMAC
        /// </summary>
        public string FormattedMAC;

        /// <summary>
        /// IPAddress
        /// </summary>
        public string IPAddress;

        /// <summary>
        /// Port
        /// </summary>
        public string Port;

        /// <summary>
        /// Netmask
        /// </summary>
        public string NetMask;

        /// <summary>
        /// Gateway
        /// </summary>
        public string Gateway;

        /// <summary>
        /// Name
        /// </summary>
        public string Name;

        /// <summary>
        /// Version
        /// </summary>
        public string Version;

        /// <summary>
        /// Connection Timeout
        /// </summary>
        public string NetTimeout;

        /// <summary>
        /// isDhcp
        /// </summary>
        public string isDhcp;

        /// <summary>
        /// Connected From IPAddress
        /// </summary>
        public string ConnectedFromIP;

        /// <summary>
        /// Connected From IPAddress is DHCP enabled
        /// </summary>
        public string ConnectedFromIPisDhcp;

        /// <summary>
        /// Convert spider to discovery communication line
        /// </summary>
        /// <returns></returns>
        public PelmeRiaDiscoveryCommunicationLine ToDiscovery()
        {
            PelmeRiaDiscoveryCommunicationLine discovered = new PelmeRiaDiscoveryCommunicationLine();
            discovered.Transport = CommType.NETWORK;
            discovered.MAC = this.MAC;
            discovered.FormattedMAC = this.FormattedMAC;
            discovered.IP = this.IPAddress;
            ushort Port = 0;
            // If the text does not parse, or is out of the 0..65535 range, the port becomes 0
            // instead of throwing.
            ushort.TryParse(this.Port, out Port);
            discovered.Port = Port;
            discovered.NetMask = this.NetMask;
            discovered.Gateway = this.Gateway;
            discovered.IsDHCP = this.isDhcp;
            discovered.ConnectedFromIP = this.ConnectedFromIP;
            discovered.ConnectedFromIPisDhcp = this.ConnectedFromIPisDhcp;
            discovered.Version = this.Version;
            discovered.Name = this.Name;
            uint NetTimeout = 0;
            // Timeout text that does not parse, or is negative, becomes 0.
            uint.TryParse(this.NetTimeout, out NetTimeout);
            discovered.Timeout = NetTimeout;
            return discovered;
        }
    }

    /// <summary>
    /// Tibbo discovery class
    /// </summary>
    public class FentevoTibboDiscovery
    {
        /// <summary>
        /// Get formated MAC in XX-XX-XX-XX-XX-XX format
        /// </summary>
        /// <param name="mac"></param>
        /// <returns></returns>
        public static string FormatTibboMAC(string mac)
        {
            string result = string.Empty;
            // Input of 10 characters or fewer, or null, gives an empty result, which then turns
            // into null on return.
            if (!string.IsNullOrEmpty(mac) && mac.Length > 10)
            {
                List<string> formated = new List<string>();
                foreach (string MACSegment in mac.Split('.'))
                {
                    byte Segment;
                    // Segments that are not decimal numbers from 0 to 255 are silently skipped, so
                    // the segment count can drop.
                    if (byte.TryParse(MACSegment, out Segment))
                    {
                        formated.Add(Segment.ToString("X2"));
                    }
                }
                result = string.Join("-", formated);
            }
            // Only exactly six hex pairs with five dashes are accepted, which is 17 characters.
            // Any other length returns null. For example, "0.1.2.3.4.5" has only 11 characters and
            // gives "00-01-02-03-04-05".
            return result.Length == 17 ? result : null;
        }

        /// <summary>
        /// Gets connected device for specific 
        /// </summary>
        /// <returns></returns>
        public static List<DiscoveredSpider> GetNetDeviceList(string IPAddres)
        {
            List<DiscoveredSpider> allTabletList = GetAllNetDeviceList();
            List<DiscoveredSpider> result = new List<DiscoveredSpider>();
            foreach (DiscoveredSpider currentTablet in allTabletList)
            {
                // This is an exact string match against the interface address each device was
                // found through. It does not compare subnets.
                if (currentTablet.ConnectedFromIP == IPAddres)
                {
                    result.Add(currentTablet);
                }
            }
            return result;
        }

        /// <summary>
        /// Gets connected device for all IP Addresses
        /// </summary>
        /// <returns></returns>
        public static List<DiscoveredSpider> GetAllNetDeviceList()
        {
            List<DiscoveredSpider> tabletList = new List<DiscoveredSpider>();
            var adapterList = NetworkInterface.GetAllNetworkInterfaces()
                .Where(ni => !ni.IsReceiveOnly && ni.OperationalStatus == OperationalStatus.Up);

            // Loop trough adapters / get all tablets for every adapter (IP)
            foreach (var adapter in adapterList)
            {
                var ipProps = adapter.GetIPProperties();
                // Only non-loopback IPv4 addresses are used, because discovery binds an IPv4 UDP
                // socket to each one. An adapter with several addresses is queried once per
                // address.
                foreach (var currentIpAddress in ipProps.UnicastAddresses.Where(ua => !IPAddress.IsLoopback(ua.Address) && ua.Address.AddressFamily == AddressFamily.InterNetwork))
                {
                    // Get adapter DHCP enabled status
                    tabletList.AddRange(GetAllTibboNetDeviceList(currentIpAddress.Address.ToString(), ipProps.GetIPv4Properties().IsDhcpEnabled));
                }
            }

            // The same device seen from several local addresses appears once per address. Sorting
            // by MAC and then by source IP keeps those entries next to each other.
            List<DiscoveredSpider> result = tabletList.OrderBy(t => t.MAC).ThenBy(t => t.ConnectedFromIP).ToList();
            return result;
        }

        /// <summary>
        /// Get device by mac address from all network interfaces
        /// </summary>
        /// <param name="macAddress"></param>
        /// <returns></returns>
        public static List<DiscoveredSpider> GetNetDeviceListByMac(string macAddress)
        {
            List<DiscoveredSpider> tabletList = new List<DiscoveredSpider>();

            string formatedMAC = FormatTibboMAC(macAddress);
            // An invalid MAC returns an empty list without sending anything on the network.
            if (!string.IsNullOrEmpty(formatedMAC))
            {
                var adapterList = NetworkInterface.GetAllNetworkInterfaces()
                    .Where(ni => !ni.IsReceiveOnly && ni.OperationalStatus == OperationalStatus.Up);

                // Loop trough adapters / get the tablet from each one 
                foreach (var adapter in adapterList)
                {
                    var ipProps = adapter.GetIPProperties();
                    foreach (var currentIpAddress in ipProps.UnicastAddresses.Where(ua => !IPAddress.IsLoopback(ua.Address) && ua.Address.AddressFamily == AddressFamily.InterNetwork))
                    {
                        // Get the discovered tablet
                        string currentIP = currentIpAddress.Address.ToString();
                        // This passes the raw MAC, not the formatted one, because the device
                        // commands use the raw dotted form.
                        DiscoveredSpider tablet = GetTibboNetDeviceSettings(macAddress, currentIP, ipProps.GetIPv4Properties().IsDhcpEnabled);
                        if (tablet != null)
                        {
                            tabletList.Add(tablet);
                        }
                    }
                }
            }

            List<DiscoveredSpider> result = tabletList.OrderBy(t => t.MAC).ThenBy(t => t.ConnectedFromIP).ToList();
            return result;
        }

        /// <summary>
        /// Gets IPAddress of Tibbo device by MACAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="networkIPAddress"></param>
        /// <param name="IPAddress"></param>
        /// <returns></returns>
        public static bool getIpOfTibboDeviceByMac(string macAddress, string networkIPAddress, ref string IPAddress)
        {
            // Check SAPP
            string result = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            // Every device session follows the same order. W plus the MAC selects the device and
            // must answer "A". L must also answer "A" before any get or set command. O ends the
            // session.
            if (result == "A")
            {
                // Access 
                result = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (result == "A")
                {
                    // Get IP
                    result = SendReceiveSingleUDP("GIP", networkIPAddress, macAddress, 2);
                    // The address is stored without its leading status character, and only when
                    // the GIP reply starts with "A".
                    bool found = result.Length > 1 && result.First() == 'A';
                    if (found)
                    {
                        IPAddress = result.Substring(1);
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                    return found;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets all settings on Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="newIpAddress"></param>
        /// <param name="portNumber"></param>
        /// <param name="netmask"></param>
        /// <param name="gatewayIPAddress"></param>
        /// <param name="connectionTimeout"></param>
        /// <param name="isDHCP"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changeSettingsOfTibboDeviceByMac(string macAddress, string newIpAddress, string portNumber, string netmask,
                                                             string gatewayIPAddress, string connectionTimeout, bool isDHCP, string networkIPAddress)
        {
            bool result = false;

            // Check SAPP
            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            // Any failure in W or L ends the method with false and sends nothing more.
            if (stepResult == "A")
            {
                // Access 
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Set DHCP
                    stepResult = SendReceiveSingleUDP(isDHCP ? "SDH1" : "SDH0", networkIPAddress, macAddress, 2);
                    // The IP is sent only if the DHCP command was accepted.
                    if (stepResult == "A")
                    {
                        // Set IP
                        stepResult = SendReceiveSingleUDP("SIP" + newIpAddress, networkIPAddress, macAddress, 2);
                        if (stepResult == "A")
                        {
                            result = true;
                        }
                    }

                    // Set Port
                    stepResult = SendReceiveSingleUDP("SPN" + portNumber, networkIPAddress, macAddress, 2);
                    // Port, netmask, gateway and timeout are each sent whatever happened in the
                    // step before. The overall result becomes true if any one of the set commands
                    // answers "A".
                    if (stepResult == "A")
                    {
                        result = true;
                    }

                    // Set Netmask
                    stepResult = SendReceiveSingleUDP("SNM" + netmask, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }

                    // Set Gateway
                    stepResult = SendReceiveSingleUDP("SGI" + gatewayIPAddress, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }

                    // Connection timeout
                    stepResult = SendReceiveSingleUDP("SCT" + connectionTimeout, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }

                    // Save and Reset
                    System.Threading.Thread.Sleep(2000);
                    stepResult = SendReceiveSingleUDP("E", networkIPAddress, macAddress, 2);
                    // Any reply to E other than "D", including an empty one, counts as success.
                    if (stepResult != "D")
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Sets IP address of Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="newIpAddress"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changeIpOfTibboDeviceByMac(string macAddress, string newIpAddress, string networkIPAddress)
        {
            bool result = false;

            // Check SAPP
            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (stepResult == "A")
            {
                // Access 
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Set DHCP 0
                    stepResult = SendReceiveSingleUDP("SDH0", networkIPAddress, macAddress, 2);
                    // DHCP is turned off first, and only if that is accepted is the static IP
                    // sent.
                    if (stepResult == "A")
                    {
                        // Set IP
                        stepResult = SendReceiveSingleUDP("SIP" + newIpAddress, networkIPAddress, macAddress, 2);
                        if (stepResult == "A")
                        {
                            result = true;
                        }
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Sets NETMASK of Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="netmask"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changeNetmaskOfTibboDeviceByMac(string macAddress, string netmask, string networkIPAddress)
        {
            bool result = false;

            // Check SAPP
            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (stepResult == "A")
            {
                // Access 
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Set Netmask
                    stepResult = SendReceiveSingleUDP("SNM" + netmask, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Set Gateway of Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="gatewayIPAddress"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changeGatewayOfTibboDeviceByMac(string macAddress, string gatewayIPAddress, string networkIPAddress)
        {
            bool result = false;

            // Check SAPP
            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (stepResult == "A")
            {
                // Access 
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Set Gateway
                    stepResult = SendReceiveSingleUDP("SGI" + gatewayIPAddress, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Set Port of Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="portNumber"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changePortOfTibboDeviceByMac(string macAddress, string portNumber, string networkIPAddress)
        {
            bool result = false;

            // Check SAPP
            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (stepResult == "A")
            {
                // Access
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Set Port
                    stepResult = SendReceiveSingleUDP("SPN" + portNumber, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Set Timeout of Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="connectionTimeout"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changeTimeoutOfTibboDeviceByMac(string macAddress, string connectionTimeout, string networkIPAddress)
        {
            bool result = false;

            // Check SAPP
            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (stepResult == "A")
            {
                // Access 
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Set Timeout
                    stepResult = SendReceiveSingleUDP("SCT" + connectionTimeout, networkIPAddress, macAddress, 2);
                    if (stepResult == "A")
                    {
                        result = true;
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                }
            }
            return result;
        }

        /// <summary>
        /// Reset Tibbo device by MacAddress 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="networkIPAddress"></param>
        /// <returns>true if RESET is OK</returns>
        public static bool resetTibboDeviceByMac(string macAddress, string networkIPAddress)
        {
            bool result = false;

            string stepResult = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (stepResult == "A")
            {
                // Access 
                stepResult = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (stepResult == "A")
                {
                    // Reset
                    stepResult = SendReceiveSingleUDP("E", networkIPAddress, macAddress, 2);
                    // Result on reset can be random for some reason, so (t != "D") is the best we can do
                    if (stepResult != "D")
                    {
                        result = true;
                    }
                    // Release - Device is restarting
                }
            }
            return result;
        }

        /// <summary>
        /// Sets IP address of Tibbo device by MacAddress
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="networkIPAddress"></param>
        /// <param name="newTibboIpAddress"></param>
        /// <returns>true if SET is OK</returns>
        public static bool changeIpOfTibboDeviceToDHCPByMac(string macAddress, string networkIPAddress, ref string newTibboIpAddress)
        {
            // Check SAPP
            string result = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
            if (result == "A")
            {
                // Access 
                result = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                if (result == "A")
                {
                    // Set DHCP 1
                    SendReceiveSingleUDP("SDH1", networkIPAddress, macAddress, 2);

                    // Result on reset can be random for some reason, so (result != "D") is the best we can do
                    result = SendReceiveSingleUDP("E", networkIPAddress, macAddress, 2);
                    // After E the device restarts with DHCP on. The loop below polls it again with
                    // W.
                    if (result == "D")
                    {
                        return false;
                    }

                    TimeSpan timeout = TimeSpan.FromSeconds(10);
                    int millisecondsPassed = 0;
                    bool isAvailable = false;
                    // Polling runs for at most 10 seconds. Each try adds 1000 ms to the count but
                    // actually sleeps about 2 s plus the UDP wait, so real time is longer.
                    while (isAvailable == false && millisecondsPassed < timeout.TotalMilliseconds)
                    {
                        System.Threading.Thread.Sleep(1000);
                        millisecondsPassed += 1000;
                        result = SendReceiveSingleUDP("W" + macAddress, networkIPAddress, macAddress, 2);
                        isAvailable = (result == "A") ? true : false;
                        System.Threading.Thread.Sleep(1000);
                        if (isAvailable)
                        {
                            // Access 
                            result = SendReceiveSingleUDP("L", networkIPAddress, macAddress, 2);
                            if (result == "A")
                            {
                                // Get IP
                                result = SendReceiveSingleUDP("GIP", networkIPAddress, macAddress, 2);
                            }
                        }
                    }
                    // GDH is sent whether or not the polling loop reached the device.
                    result = SendReceiveSingleUDP("GDH", networkIPAddress, macAddress, 2);
                    if (result == "A1")
                    {
                        // Get IP
                        result = SendReceiveSingleUDP("GIP", networkIPAddress, macAddress, 2);
                        // The new address goes back to the caller through the ref parameter.
                        newTibboIpAddress = result.Length > 1 ? result.Substring(1) : string.Empty;
                        // Release
                        SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);

                        return true;
                    }
                    // Release
                    SendReceiveSingleUDP("O", networkIPAddress, macAddress, 2);
                }
            }
            return false;
        }

        /// <summary>
        /// Gets next available IP address
        /// </summary>
        /// <param name="networkIPAddress"></param>
        /// <param name="nextNetworkIpAddress"></param>
        /// <returns>true if successfull</returns>
        public static bool getNextAvailableIp(string networkIPAddress, ref string nextNetworkIpAddress)
        {
            string[] networkIPAddressSegments = networkIPAddress.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            // Only the first three octets are kept, so this assumes a /24 network. An address with
            // fewer than three segments throws IndexOutOfRangeException.
            string nextNetworkIpAddressBase = networkIPAddressSegments[0] + "." + networkIPAddressSegments[1] + "." + networkIPAddressSegments[2] + ".";

            // Ping network until PING_STATUS_UNKNOWN_ADDRESS is received
            for (int networkIpEnd = 254; networkIpEnd > 1; networkIpEnd--)
            {
                // Ping
                string networkIp = nextNetworkIpAddressBase + networkIpEnd;
                Ping ping = new Ping();
                PingReply pingReply = ping.Send(networkIp);
                if (pingReply.Status != IPStatus.Success)
                {
                    // The address found goes back to the caller through the ref parameter.
                    nextNetworkIpAddress = networkIp.ToString();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Gets all Tibbo devices connected in the same network as the request 
        /// </summary>
        /// <returns></returns>
        public static List<DiscoveredSpider> GetAllTibboNetDeviceList(string networkInterfaceIp = "127.0.0.1", bool networkInterfaceIsDHCP = false)
        {
            List<DiscoveredSpider> allTabletList = new List<DiscoveredSpider>();

            // X is broadcast with no MAC, so batch mode collects replies from every device. Only
            // replies that start with "A" are kept, and an empty reply string would throw in
            // Substring.
            List<string> fullMacList = SendReceiveUDP("X", networkInterfaceIp).Where(s => s.Substring(0, 1) == "A").ToList();

            // One tablet with more IP/MACs
            foreach (string currentFullMAC in fullMacList)
            {
                // The reply is "A" followed by the MAC, and may have "/" and more text after it.
                // The leading "A" is removed and only the part before the first "/" is kept.
                string formatedMAC = FormatTibboMAC(currentFullMAC.Split('/').First().Substring(1));
                if (!string.IsNullOrEmpty(formatedMAC))
                {
                    // Get connected tablet
                    DiscoveredSpider currentTablet = GetTibboNetDeviceSettings(currentFullMAC.Split('/').First().Substring(1), networkInterfaceIp, networkInterfaceIsDHCP);
                    if (currentTablet != null)
                    {
                        allTabletList.Add(currentTablet);
                    }
                }
            }
            return allTabletList;
        }

        /// <summary>
        /// Get specific device from the current network/ip address 
        /// </summary>
        /// <param name="macAddress"></param>
        /// <param name="networkInterfaceIp"></param>
        /// <returns></returns>
        public static DiscoveredSpider GetTibboNetDeviceSettings(string macAddress, string networkInterfaceIp, bool networkInterfaceIsDHCP)
        {
            DiscoveredSpider deviceToReturn = null;

            // Check all Tibbo devices on the network
            string formatedMAC = FormatTibboMAC(macAddress);
            if (!string.IsNullOrEmpty(formatedMAC))
            {
                // Check SAPP
                string result = SendReceiveSingleUDP("W" + macAddress, networkInterfaceIp, macAddress, 2);
                if (result == "A")
                {
                    // Access 
                    result = SendReceiveSingleUDP("L", networkInterfaceIp, macAddress, 2);
                    if (result == "A")
                    {
                        // Get IP
                        result = SendReceiveSingleUDP("GIP", networkInterfaceIp, macAddress, 2);
                        string currentTabletIP = string.Empty;
                        if (result.Length > 7 && result.First() == 'A')
                        {
                            currentTabletIP = result.Substring(1);
                        }

                        // Get DHCP enabled
                        result = SendReceiveSingleUDP("GDH", networkInterfaceIp, macAddress, 2);
                        string currentTabletIsDHCP = string.Empty;
                        if (result.Length > 1 && result.First() == 'A')
                        {
                            // Only the character right after "A" is read. "1" maps to "true", and
                            // anything else maps to "false".
                            currentTabletIsDHCP = (result.Substring(1, 1) == "1" ? "true" : "false");
                        }

                        // Get port
                        result = SendReceiveSingleUDP("GPN", networkInterfaceIp, macAddress, 2);
                        string currentTabletPort = string.Empty;
                        if (result.Length > 1 && result.First() == 'A')
                        {
                            currentTabletPort = result.Substring(1);
                        }

                        // Get netmask
                        result = SendReceiveSingleUDP("GNM", networkInterfaceIp, macAddress, 2);
                        string currentTabletNetmask = string.Empty;
                        if (result.Length > 7 && result.First() == 'A')
                        {
                            currentTabletNetmask = result.Substring(1);
                        }

                        // Get gateway
                        result = SendReceiveSingleUDP("GGI", networkInterfaceIp, macAddress, 2);
                        string currentTabletGateway = string.Empty;
                        if (result.Length > 7 && result.First() == 'A')
                        {
                            currentTabletGateway = result.Substring(1);
                        }

                        // Get name
                        result = SendReceiveSingleUDP("GDN", networkInterfaceIp, macAddress, 2);
                        string currentTabletName = string.Empty;
                        if (result.Length > 1 && result.First() == 'A')
                        {
                            // The device name may be padded with NUL characters, so it is cut at
                            // the first one.
                            currentTabletName = result.Substring(1).Split('\0').First();
                        }


                        // Get version
                        result = SendReceiveSingleUDP("V", networkInterfaceIp, macAddress, 2);
                        string currentTabletVersion = string.Empty;
                        if (result.Length > 3 && result.First() == 'A')
                        {
                            // Drops the first two characters and the last one. For example,
                            // "A<4.20>" gives "4.20".
                            currentTabletVersion = result.Substring(2, result.Length - 3);
                        }

                        // Get timeout
                        string currentTabletTimeout = string.Empty;
                        int callTimeoutNm;

                        // MACs that start with "12.4.0" use GCTMS, which is already in
                        // milliseconds. All other devices use GCT, given in minutes, so it is
                        // multiplied by 60000. For example, a reply of 5 gives 300000. A very
                        // large minute count can overflow int.
                        if (macAddress.Length > 11 && macAddress.Substring(0, 6) == "12.4.0")
                        {
                            result = SendReceiveSingleUDP("GCTMS", networkInterfaceIp, macAddress, 2);
                            if (result.Length > 1 && result.First() == 'A' && int.TryParse(result.Substring(1), out callTimeoutNm))
                            {
                                currentTabletTimeout = callTimeoutNm.ToString();
                            }
                        }
                        else
                        {
                            result = SendReceiveSingleUDP("GCT", networkInterfaceIp, macAddress, 2);
                            if (result.Length > 1 && result.First() == 'A' && int.TryParse(result.Substring(1), out callTimeoutNm))
                            {
                                currentTabletTimeout = (callTimeoutNm * 60000).ToString();
                            }
                        }

                        // Release
                        SendReceiveSingleUDP("O", networkInterfaceIp, macAddress, 2);
                        // A device object is returned once W and L succeed, even if some get
                        // commands failed. Those fields are then left as empty strings.
                        deviceToReturn = new DiscoveredSpider();
                        deviceToReturn.IPAddress = currentTabletIP;
                        deviceToReturn.Port = currentTabletPort;
                        deviceToReturn.NetMask = currentTabletNetmask;
                        deviceToReturn.Gateway = currentTabletGateway;
                        deviceToReturn.MAC = macAddress;
                        deviceToReturn.FormattedMAC = FormatTibboMAC(macAddress);
                        deviceToReturn.isDhcp = currentTabletIsDHCP;
                        deviceToReturn.Name = currentTabletName;
                        deviceToReturn.Version = currentTabletVersion;
                        deviceToReturn.NetTimeout = currentTabletTimeout;

                        // From IP
                        deviceToReturn.ConnectedFromIP = networkInterfaceIp;
                        deviceToReturn.ConnectedFromIPisDhcp = networkInterfaceIsDHCP.ToString();

                    }
                }
            }
            return deviceToReturn;
        }

        /// <summary>
        /// Send and Receive UDP
        /// Update IP address and DHCP on 3-4 device is problematic ?!
        /// Discover all -> change IP -> 1 or 2 device is not enough or there is problem with connection -> need use 2+ in some cases
        /// </summary>
        /// <param name="command"></param>
        /// <param name="interfaceIP"></param>
        /// <param name="remoteMAC"></param>
        /// <returns></returns>
        private static List<string> SendReceiveUDP(string command, string interfaceIP, string remoteMAC = null)
        {
            bool batch = string.IsNullOrEmpty(remoteMAC);
            // Every command goes out as a broadcast to port 65535. The device is chosen by the
            // earlier W plus MAC command, not by its address.
            EndPoint broadcast = new IPEndPoint(IPAddress.Broadcast, 65535);
            byte[] sendBuffer = Encoding.ASCII.GetBytes(command);
            var response = new List<string>();

            if (IPAddress.TryParse(interfaceIP, out var parsedAddress))
            {
                using (Socket s = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp))
                {
                    s.DontFragment = true;
                    s.EnableBroadcast = true;
                    // Binding to the local interface address with port 0 sends the broadcast out
                    // of that interface and takes its replies on an ephemeral port.
                    s.Bind(new IPEndPoint(parsedAddress, 0));

                    // With a single target, the wait starts at 1 ms and one send is made. In batch
                    // mode the wait starts at 64 ms and up to 4 sends are made.
                    int delayBase = batch ? 64 : 1;
                    int maxRepeat = batch ? 4 : 1;
                    for (int i = 0; i < maxRepeat; i++)
                    {
                        s.SendTo(sendBuffer, broadcast);

                        int maxTime = 2000; // More than 1 SEC, more than 1 tablet

                        // Exponential wait backoff starting at 1ms collecting incoming response
                        int time = 0, iter = 0;
                        while (time < maxTime)
                        {
                            // The delay doubles each round. In batch mode that is 64, 128, 256,
                            // 512 and so on, capped by the time left before maxTime.
                            int delayMax = delayBase << iter;
                            int delay = Math.Min(delayMax, maxTime - time);
                            System.Threading.Thread.Sleep(delay);
                            time += delay;

                            while (s.Available > 0)
                            {
                                byte[] receiveBuffer = new byte[255];
                                EndPoint recieveBroadcast = new IPEndPoint(IPAddress.Broadcast, 65535);

                                int receiveLength = s.ReceiveFrom(receiveBuffer, ref recieveBroadcast);
                                Array.Resize(ref receiveBuffer, receiveLength);

                                // The socket can get its own broadcast back. Data identical to the
                                // sent command is ignored and does not shorten the wait.
                                if (!sendBuffer.SequenceEqual(receiveBuffer))
                                {
                                    if (receiveLength > 0)
                                    {
                                        response.Add(Encoding.ASCII.GetString(receiveBuffer));
                                    }

                                    // With a single target, the first reply ends the wait. In
                                    // batch mode, a reply caps the wait at one more delay period,
                                    // so late devices can still answer.
                                    maxTime = batch ? Math.Min(maxTime, time + delay) : time;
                                }
                            }

                            iter++;
                        }

                        // If a pass gets no reply, no more batch repeats are sent. Replies from
                        // earlier passes are kept.
                        if (response.Count == 0) break;
                    }

                    s.Shutdown(SocketShutdown.Both);
                    s.Close();
                }
            }

            // Duplicates come from repeated broadcasts and from the same reply being received more
            // than once.
            response = response.Distinct().ToList();

            if (!batch && response.Count > 1)
            {
                // Leave first response if any remain: less issues above, multi response indicates the communication is broken
                response.RemoveRange(1, response.Count - 1);
            }

            return response;
        }

        /// <summary>
        /// Recursive Send and Receive UDP to get string to the end
        /// </summary>
        /// <param name="command"></param>
        /// <param name="interfaceIP"></param>
        /// <param name="remoteMAC"></param>
        /// <returns></returns>
        private static string SendReceiveSingleUDP(string command, string interfaceIP, string remoteMAC, int repeat = 2)
        {
            // Get result
            string result = string.Empty;
            int cnt = 0;
            // Retries up to the repeat count while the result is empty or does not start with "A".
            // A reply that is not "A" can be replaced by the next try, and the last one is
            // returned.
            while (cnt++ < repeat && (string.IsNullOrEmpty(result) || result.First() != 'A'))
            {
                // Send - Receive
                var responses = SendReceiveUDP(command, interfaceIP, remoteMAC);
                if (responses.Count > 0)
                {
                    // Get string from response
                    result = responses.First();
                }
            }
            return result;
        }
    }
}
