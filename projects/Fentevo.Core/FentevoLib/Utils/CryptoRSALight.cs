/*
 * Encrypts data in 4-byte blocks with a 64-bit RSA-style modular exponentiation, and computes a
 * 16-bit block check code. RSA_Encrypt reads each block as an unsigned integer and passes it to
 * RSA_MODEXP. RSA_MODEXP calls modmult to multiply modulo m without losing bits when the 64-bit
 * product overflows, and each result is stored as 8 bytes. Calc_bcc is separate from the
 * encryption path.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Fentevo.FentevoLib.Utils
{
    public class CryptoRSALight
    {
        /// <summary>
        /// Metoda koja vršti RSA kriptiranje uz pomoæ se funkcije RSA_MODEXP
        /// </summary>
        /// <param name="dataToEncrypt">Podatci koji trebaju biti kriptirani</param>
        /// <param name="eksponent">Komponenta javnog RSA kljuèa</param>
        /// <param name="modulus">Komponenta javnog RSA kljuèa</param>
        /// <returns>Dobiveni RSA kriptat</returns>
        public static byte[] RSA_Encrypt(byte[] dataToEncrypt, byte[] eksponent, byte[] modulus)
        {
            // Output is twice the input length, since each 4-byte block becomes 8 bytes. With 10
            // input bytes the loop runs twice and writes 16 bytes, and the last 4 of the 20 stay
            // zero.
            byte[] ret = new byte[dataToEncrypt.Length * 2];

            if (ret == null) { return null;}

            int u;
            for (u = 0; u < (dataToEncrypt.Length / 4); u++)
            {//kriptira se po 4 bajta, rezultat zauzima 8 bajtova
                UInt32 plainint = BitConverter.ToUInt32(dataToEncrypt, (u * 4));

                UInt64 dataui = (UInt64)plainint;
                UInt64 titestchar = RSA_MODEXP(dataui, eksponent, modulus, true);
                
                // RSA_MODEXP returns 0 when the modulus is zero, and that case yields null here.
                if (titestchar == 0 && BitConverter.ToUInt64(modulus, 0) == 0) { return null;}

                byte[] outsequence = BitConverter.GetBytes(titestchar);
                Array.Copy(outsequence, 0, ret, u * 8, outsequence.Length);
            }

            return ret;
        }

        /// <summary>
        /// Returns a*b mod mod. If the 64-bit product wraps, it halves a recursively and rebuilds
        /// the product by doubling, and falls back to shift-and-add when doubling would also wrap.
        /// </summary>
        private static UInt64 modmult(UInt64 a, UInt64 b, UInt64 mod)
        {
            if (a == 0) return 0;

            UInt64 result;
            result = a * b;

            //check for overflow....
            if (result / a == b)
            {
                return result % mod;
            }

            //overflow nastao - rutina koja raspakira vece ulaze

            if((a & 1) == 1)
            {
                result = modmult(a >> 1, b, mod);
                // This holds only when result is nonzero and its top bit is clear, so shifting it
                // left does not wrap.
                if ((result << 1) > result)
                {
                    return (((result << 1) % mod) + b) % mod;
                }
            }

            result = modmult(a >> 1, b, mod);
            if ((result << 1) > result)
            {
                return (result << 1) % mod;
            }

            UInt64 r = 0;

            // Shift-and-add: each set bit of b adds the current a, and a is doubled modulo mod at
            // every step.
            while (b != 0)
            {
                if ((b & 1) == 1) 
                    r = (r + a) % mod;

                a = (2 * a) % mod;

                b >>= 1;
            }

            return r;
        }

        //dodan maskirajuci bit
        private static UInt64 RSA_MODEXP(UInt64 b, byte[] eksponent, byte[] modulus, bool mask)
        {
            UInt64 r;
            // Only the first 8 bytes of exponent and modulus are read, in machine byte order.
            UInt64 e = BitConverter.ToUInt64(eksponent, 0);
            UInt64 m = BitConverter.ToUInt64(modulus, 0);
            if (mask) b &= 0xFFFFFFFF; //4 bajta 
            r = 1;

            if (b < 0 || e < 0 || m == 0)
                return 0;

            b = b % m;
            // Square-and-multiply, starting from the lowest exponent bit. For b=4, e=13 and m=497
            // the result is 445.
            while (e != 0)
            {
                if ((e & 1) == 1)
                {
                    r = modmult(r, b, m);
                }
                b = modmult(b, b, m);
                e >>= 1;
            }
            return r;
        }

        /// <summary>
        /// Sums the first l bytes, counting a zero byte as 0x1234, and rotates the 16-bit sum left
        /// by one bit after each byte; the total is then negated. l must not exceed p.Length. For
        /// p={1} and l=1: the sum is 1, rotating gives 2, and negating gives 0xFFFE.
        /// </summary>
        public static byte[] Calc_bcc(byte[] p, UInt32 l)
        {
            UInt16 bcc = 0;
            UInt16 i;
            for (i = 0; i < l; ++i)
            {
                if(p[i] != 0)
                bcc += (UInt16)(p[i]);
                else
                bcc += (UInt16)0x1234;

                bcc = (UInt16)((bcc << 1) + (bcc >> 15));
            }
            bcc = (UInt16)(0 - bcc);

            byte[] bccbyte =  BitConverter.GetBytes(bcc);
            byte[] ret = new byte[2];
            if (bccbyte.Length >= 2) 
            {
                ret[0] = bccbyte[0];
                ret[1] = bccbyte[1];
            }
            else if(bccbyte.Length == 1)
            {
                ret[0] = bccbyte[0];
            }

            return ret;
        }
    }
}
