/*
 * Creates a one-time six-digit email login code stamped with its UTC creation time.
 */
using System;
using System.Security.Cryptography;

namespace Fentevo.Models
{
    public class Email2FALoginRequestHolder
    {
        public DateTime Timestamp { get; } = DateTime.UtcNow;
        public string AuthenticationCode { get; private set; }

        public Email2FALoginRequestHolder()
        {
            AuthenticationCode = GenerateAuthenticationCode();
        }

        private static string GenerateAuthenticationCode()
        {
            // GetInt32's upper bound is exclusive, giving 0 to 999999, and D6 pads zeros, so 42
            // becomes "000042".
            return RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
        }
    }
}
