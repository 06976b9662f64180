/*
 * Converts a string to a byte array by looking up each character in a fixed table, with two bytes
 * per character. TransformToHIK walks the string and writes the byte from ConvertCharacter,
 * followed by a zero byte.
 */
using System.Collections.Generic;

namespace Fentevo.FentevoLib.Locale
{
    public  class FentevoLicensePlateHIKEncoding
    {
        /// <summary>
        /// Keys are case-sensitive and hold only digits, upper-case letters and space, so a
        /// lower-case letter gets the fallback byte.
        /// </summary>
        private Dictionary<char, byte> convertionTable = new Dictionary<char, byte>
        {
            {'0' , 0x0B },
            {'1' , 0x10 },
            {'2' , 0x18 },
            {'3' , 0x12 },
            {'4' , 0x13 },
            {'5' , 0x11 },
            {'6' , 0x1A },
            {'7' , 0x1B },
            {'8' , 0x19 },
            {'9' , 0x0A },
            {'A' , 0x20 },
            {'B' , 0x30 },
            {'C' , 0x24 },
            {'D' , 0x26 },
            {'E' , 0x22 },
            {'F' , 0x34 },
            {'G' , 0x36 },
            {'H' , 0x32 },
            {'I' , 0x14 },
            {'J' , 0x16 },
            {'K' , 0x28 },
            {'L' , 0x38 },
            {'M' , 0x2C },
            {'N' , 0x2E },
            {'O' , 0x2A },
            {'P' , 0x3C },
            {'Q' , 0x3E },
            {'R' , 0x3A },
            {'S' , 0x1C },
            {'T' , 0x1E },
            {'U' , 0x29 },
            {'V' , 0x39 },
            {'W' , 0x17 },
            {'X' , 0x2D },
            {'Y' , 0x2F },
            {'Z' , 0x2B },
            { ' ', 0x00 } }; // Space , 32/20 in ascii, but 0x00 according to Google gemini


        private byte ConvertCharacter(char originalChar)
        {
            // Any character not in the table, such as 'a' or '-', returns 0x35.
            if (convertionTable.ContainsKey(originalChar))
                return convertionTable[originalChar];
            else
                return 0x35;
        }

        public byte[] TransformToHIK(string s)
        {
            // An empty string yields an empty array, and a null string throws here.
            byte[] temp = new byte[s.Length * 2];
            int loc = 0;
            for (int i = 0; i < s.Length * 2; i += 2)
            {
                // loc walks the string while i steps over even slots; "A1" gives {0x20, 0, 0x10,
                // 0}.
                temp[i] = ConvertCharacter(s[loc++]);
                temp[i + 1] = 0;
            }
            return temp;
        }
    }
}
