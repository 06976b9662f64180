/*
 * Holds one key record: its name, creation time, type, status and raw key bytes, which start as a
 * 32-byte buffer.
 */
using System;

namespace Fentevo.CustomCryptoKeys
{
    internal class FentevoCryptoKey
    {

        public string Name { get; set; }
        public DateTime TimeCreated { get; set; }
        internal KeyTypes Type { get; set; }

        internal KeyStatus Status { get; set; }

        internal byte[] keyData { get; set; }

        internal FentevoCryptoKey()
        {
            keyData = new byte[32];
        }
    }
}
