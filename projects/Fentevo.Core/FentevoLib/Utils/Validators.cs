using System;
using System.Linq;
using System.Net.Mail;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Net.Sockets;
using System.Web;

namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// Static checks for mail addresses, MAC addresses, IP addresses, EMSO numbers and card
    /// numbers. The checks that take strings return false for null or empty input, and the ones
    /// that parse turn parse failures into false rather than throwing. IsValidFentevoMAC builds on
    /// IsValidMAC, and the string overload of IsValidInterfaceIP parses its input and then defers
    /// to the IPAddress overload.
    /// </summary>
    public class Validators
    {
        public static bool IsValidMailAddress(string address)
        {
            if(string.IsNullOrEmpty(address)) return false;
            try
            {
                MailAddress addr = new MailAddress(address);

                if(addr.Address != address) return false;

                UriHostNameType host = Uri.CheckHostName(addr.Host);
                // Hosts that CheckHostName classifies as IPv4 or IPv6 literals, or as unknown, are
                // rejected.
                if(host != UriHostNameType.Dns) return false;

                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool IsValidMAC(string macString)
        {
            if (string.IsNullOrEmpty(macString))
            {
                return false;
            }
            try
            {
                // The parsed value is discarded; only whether Parse throws decides the result.
                PhysicalAddress address = PhysicalAddress.Parse(macString);
            }
            catch
            {
                return false;
            }

            return true;
        }

        public static bool IsValidFentevoMAC(string macString)
        {
            if (string.IsNullOrEmpty(macString))
            {
                return false;
            }

            if (!IsValidMAC(macString)) return false;

            // The prefix is checked on the string as written, so "0c-04-00-12-34-56" passes while
            // "0C0400123456" fails even though it parses.
            return macString.StartsWith("0C-04-00", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Check is the given string is a valid IP address.
        /// </summary>
        /// <param name="ipString">String containing the IP address.</param>
        /// <returns>true if the IP address is valid.</returns>
        public static bool IsValidIP(string ipString)
        {
            return IPAddress.TryParse(ipString, out _);
        }

        public static bool IsValidInterfaceIP(string ipString)
        {
            if (IPAddress.TryParse(ipString, out IPAddress tmp))
            {
                if (tmp == null) return false;
                return IsValidInterfaceIP(tmp);
            }
            else return false;
        }

        public static bool IsValidInterfaceIP(IPAddress ip)
        {
            bool valid = false;
            // Only IPv4 addresses can pass; every IPv6 address returns false here.
            if (ip.AddressFamily != AddressFamily.InterNetwork)
            {
                return false;
            }
            if (
                ip.Equals(IPAddress.None) ||
                ip.Equals(IPAddress.IPv6None) ||
                ip.Equals(IPAddress.Loopback) ||
                ip.Equals(IPAddress.IPv6Loopback) ||
                ip.Equals(IPAddress.Any) ||
                ip.Equals(IPAddress.IPv6Any) ||
                ip.Equals(IPAddress.Broadcast)
                )
            {
                return false;
            }

            byte[] bytes = ip.GetAddressBytes();
            if (bytes.Length == 4)
            {
                if ((bytes[0] == 100) && ((bytes[1] >=  64 && bytes[1] <=  127)) )
                {
                    return false;   // Carrier grade NAT
                }
                if ((bytes[0] == 198) && ((bytes[1] >= 18 && bytes[1] <= 19)))
                {
                    return false;   // Network device benchmark testing
                }
                if (bytes[0] < 224 && bytes[3] != 0 && bytes[3] != 255 && !(bytes[0] == 169 && bytes[1] == 254))
                {
                    valid = true;
                }
            }

            return valid;
        }

        public static bool isValidEMSO(ref string EMSOString)
        {
            if(string.IsNullOrWhiteSpace(EMSOString)) return false;

            // Twelve characters get a leading zero, and because of ref the padded string is
            // written back to the caller.
            if (EMSOString.Length == 12) EMSOString = "0" + EMSOString;

            if(EMSOString.Length != 13) return false;


            // Weighted mod-11 checksum: digits 0-5 and 6-11 are each weighted 7,6,5,4,3,2. The
            // check digit must equal 11 minus the remainder, or be 0 when the remainder is zero.
            int sum = 0;
            sum += ((EMSOString[0] - '0') * 7);
            sum += ((EMSOString[1] - '0') * 6);
            sum += ((EMSOString[2] - '0') * 5);
            sum += ((EMSOString[3] - '0') * 4);
            sum += ((EMSOString[4] - '0') * 3);
            sum += ((EMSOString[5] - '0') * 2);

            sum += ((EMSOString[6] - '0') * 7);
            sum += ((EMSOString[7] - '0') * 6);
            sum += ((EMSOString[8] - '0') * 5);
            sum += ((EMSOString[9] - '0') * 4);
            sum += ((EMSOString[10] - '0') * 3);
            sum += ((EMSOString[11] - '0') * 2);

            // For "0101990500003" the weighted sum is 55 + 30 = 85, 85 % 11 = 8, and 11 − 8 = 3
            // matches the last digit; a remainder of 1 gives 10, which no single digit can equal.
            if ((11 - (sum % 11)) == (EMSOString[12] - '0') || ((sum % 11) == 0 && EMSOString[12] == '0'))
                return true;
            else
                return false;
        }

        public static bool IsValidCardNumber(string card) {
            if(string.IsNullOrEmpty(card)) return false;
            // Succeeds only for values from 0 to 4294967295, so "4294967296" and "-1" both fail.
            return uint.TryParse(card, out _);
        }
    }
}
