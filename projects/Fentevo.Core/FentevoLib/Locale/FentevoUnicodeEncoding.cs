/*
 * Encodes a string as UTF-16 through the inherited GetBytes, then swaps the two bytes of each code
 * unit in place.
 */
using System;
using System.Text;

namespace Fentevo.FentevoLib.Locale
{
    public class FentevoUnicodeEncoding : System.Text.UnicodeEncoding
    {
        /// <summary>
        /// Scratch buffer reused across calls; it only grows.
        /// </summary>
        byte[] _temp = new byte[0];
        private void Swap(byte[] data)
        {
            if (data.Length == 0)
                return;
            if (data.Length > _temp.Length) 
                _temp = new byte[data.Length];
            // Each odd byte shifts into the slot before it, and the loop fills odd slots, so
            // {0x41, 0x00} becomes {0x00, 0x41}.
            Buffer.BlockCopy(data, 1, _temp, 0, data.Length - 1);
            for (int i = 0; i < data.Length; i += 2)
                _temp[i + 1] = data[i];
            Buffer.BlockCopy(_temp, 0, data, 0, data.Length);
        }

        public byte[] GetFentevoBytes(string s)
        {
            byte[] bytes = GetBytes(s);
            Swap(bytes);
            return bytes;
        }
    }
}
