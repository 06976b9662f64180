/*
 * Computes SHA-256 digests, either of a string's UTF-8 bytes, returned as hex, or of a byte array,
 * returned as raw bytes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Fentevo.FentevoLib.Utils
{
    public static class Hashing
    {
        public static string SHA256Hash(string data)
        {
            string res = string.Empty;

            System.Text.Encoding enc = System.Text.Encoding.UTF8;

            byte[] buffer = enc.GetBytes(data);

            using (var sha = new SHA256Managed()) {
                byte[] hash = sha.ComputeHash(buffer);

                // The 32-byte digest becomes 64 uppercase hex characters with the hyphens removed.
                res = BitConverter.ToString(hash).Replace("-", "");
            }
            return res;
        }

        public static byte[] SHA256Hash(byte[] data)
        {
            byte[] res = null;

            using (var sha = new SHA256Managed())
            {
                res = sha.ComputeHash(data);
            }

            return res;
        }
    }
}
