using System.Collections.Generic;

namespace Fentevo.FentevoLib.Locale
{
    /// <summary>
    /// Seven-bit YU ASCII (YUSCII) used by the older controller displays: the South Slavic letters take
    /// the places of @ [ \ ] ^ ` { | } ~; other characters outside ASCII become '?'.
    /// </summary>
    public class FentevoYUAsciiEncoding
    {
        private Dictionary<char, byte> convertionTable = new Dictionary<char, byte>
        {
            {'Ž' , 0x40 },
            {'Š' , 0x5B },
            {'Đ' , 0x5C },
            {'Ć' , 0x5D },
            {'Č' , 0x5E },
            {'ž' , 0x60 },
            {'š' , 0x7B },
            {'đ' , 0x7C },
            {'ć' , 0x7D },
            {'č' , 0x7E },
        };

        public byte[] GetBytesChangeYU(string s)
        {
            var bytes = new byte[s.Length];
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                bytes[i] = convertionTable.TryGetValue(c, out var b) ? b : c < 0x80 ? (byte)c : (byte)'?';
            }
            return bytes;
        }
    }
}
