/*
 * Derives a network's broadcast address from any host address on that network and its subnet mask,
 * working byte by byte.
 */
using Fentevo.FentevoLib.Definitions;
using System;
using System.Net;

namespace Fentevo.FentevoLib.NetUtils
{
    public static class IPAddressExtentions
    {
        public static IPAddress GetBroadcastAddress(this IPAddress address, IPAddress subnetMask)
        {
            ArgumentNullException.ThrowIfNull(address, nameof(address));
            ArgumentNullException.ThrowIfNull(subnetMask, nameof(subnetMask));

            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length)
                throw new ArgumentException("IP address and subnet mask must have the same length.");

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < ipAdressBytes.Length; i++)
            {
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | ~subnetMaskBytes[i]);
            }
            return new IPAddress(broadcastAddress);
        }
    }
}
