using Fentevo.FentevoLib.Utils;

using System;
using System.CodeDom;
using System.Globalization;
using System.Linq;

namespace PelmeRia.Controllers.StandaloneReader
{
    public class FentevoStandaloneReaderCardNumber
    {
        public readonly byte Command;
        public readonly byte Address;
        public readonly ulong CardNumber;
        public readonly byte CardHeader;

        public FentevoStandaloneReaderCardNumber(ulong cardNumber)
        {
            CardNumber = cardNumber;
        }

        public FentevoStandaloneReaderCardNumber(byte command, byte address, ulong cardNumber, byte cardHeader)
        {
            Command = command;
            Address = address;
            CardNumber = cardNumber;
            CardHeader = cardHeader;
        }

        public static bool TryParse(string s, out FentevoStandaloneReaderCardNumber value)
        {
            value = null;

            if (string.IsNullOrEmpty(s))
                return false;

            // The first character selects the frame format: 0x02 for a ten-digit hex card field,
            // or the character '4' for a hex string with a trailing XOR checksum.
            switch (s[0])
            {
                case (char)0x02:
                    {
                        // The STX frame needs the start character plus ten hex digits. Any
                        // characters after them are ignored.
                        if (s.Length < 11)
                            return false;

                        if (!ulong.TryParse(s.Substring(1, 10), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out ulong cardNumber))
                            return false;

                        ulong cardNumber2 = JUtils.InvertCardNumber(cardNumber);

                        value = new(cardNumber2);
                        return true;
                    }

                case (char)0x34:
                    {
                        if (!JUtils.TryParseHex(s, out byte[] data))
                            return false;

                        if (data == null || data.Length < 5 || data.Length > 13)
                            return false;

                        // Confere o checksum individual
#if NET
                        byte checksum = data[..^1].Aggregate((a, b) => (byte)(a ^ b));
#else
                        byte checksum = data.Take(data.Length - 1).Aggregate((a, b) => (byte)(a ^ b));
#endif
                        if (checksum != data[^1])
                            return false;

                        byte[] cd3 = new byte[8];
                        // Data between the two leading bytes and the unused byte before the
                        // header is right-aligned into eight bytes. With 13 bytes, bytes 2 to 9
                        // fill all eight slots; with 5 bytes, nothing is copied.
                        Array.Copy(data, 2, cd3, cd3.Length - data.Length + 5, data.Length - 5);

                        byte command = data[0];
                        byte address = data[1];
                        // The eight bytes are read big-endian on any platform by reversing them on
                        // little-endian hosts.
                        ulong cardNumber3 = BitConverter.ToUInt64(BitConverter.IsLittleEndian ? cd3.Reverse().ToArray() : cd3);
                        byte cardHeader = data[^2];

                        value = new(command, address, cardNumber3, cardHeader);

                        return true;
                    }
            }

            return false;
        }
    }
}
