using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Configuration;

namespace Fentevo.FentevoLib.Utils
{
    public class Crypto
    {
        public const int DefaultAesKeyLen = 32;

        private static bool continueOnFailedCrypto;

        private static byte[] databaseEncryptionKey;

        static Crypto()
		{
            continueOnFailedCrypto = false;
            string continueOnFailedCryptoStr = ConfigurationManager.AppSettings["ContinueOnFailedCrypto"];
            if (!string.IsNullOrWhiteSpace(continueOnFailedCryptoStr) && continueOnFailedCryptoStr.ToLower() == "true")
            {
                continueOnFailedCrypto = true;
            }
            //create empty key byte array with specified size
            databaseEncryptionKey = new byte[DefaultAesKeyLen];
        }

        /// <summary>
        /// Sets the 'ContinueOnFailedCrypto' flag IF and ONLY IF you need to run a code-example which wouldn't work regardless (like decrypting wrongly encrypted data)
        /// Normally, both application is (and should be) configured via AppSetting key! No need to set it here in code!
        /// </summary>
        /// <param name="value"></param>
        public static void SetContinueOnFailedCrypto(bool value)
        {
            continueOnFailedCrypto = value;
        }

        public static byte[] GetRandomBytes(int size)
        {
            //request random bytes from default strong RNG
            byte[] result = System.Security.Cryptography.RandomNumberGenerator.GetBytes(size);

            //return requested random bytes
            return result;
        }

        /////<summary>
        /////Metoda koja kriptira poruku bez unaprijed postavljenog IV-a
        /////--------------------------------------------------------
        /////message->	byte array koji se kriptira
        /////Key->		kljuè (16, 24 ili 32 bajta)
        /////--------------------------------------------------------
        /////return-> IV (16 bajtova) i kriptirana poruka
        /////</summary>
        public static byte[] JEncryptAES(byte[] message, byte[] Key)
        {
            byte[] IV = GetRandomBytes(16);
            byte[] rslt = JEncryptAES(message, Key, IV);
            byte[] result = new byte[IV.Length + rslt.Length];

            System.Buffer.BlockCopy(IV, 0, result, 0, IV.Length);
            System.Buffer.BlockCopy(rslt, 0, result, IV.Length, rslt.Length);
            return result;

        }

        public static decimal JDecryptAESDecimal(byte[] message, byte[] Key)
        {
            byte[] aa = JDecryptAES(message, Key);
            decimal rtn = 0;
            if (aa.Count() == 0)
            {
                return 0;
            }

            int[] bits = new int[4];
            for (int i = 0; i <= 15; i += 4)
                bits[i / 4] = BitConverter.ToInt32(aa, i);

            if (bits == null || bits.Length == 0)
                return 0;

            try
            {
                rtn = new decimal(bits);
            }
            catch (ArgumentException ex)
            {
                if (continueOnFailedCrypto)
                    rtn = 0;
                else
                    throw new ArgumentException("Unexpected error decrypting decimal", ex);
            }

            return rtn;
        }

        public static byte[] JDecryptAES(byte[] message, byte[] Key)
        {
            if (message.Length < DefaultAesKeyLen)
            {
                throw new ArgumentException("Invalid message length!");
            }

            byte[] IV = new byte[16];  //ne bi smjelo biti razlièito od 16
            byte[] decMess = new byte[message.Length - IV.Length];

            System.Buffer.BlockCopy(message, 0, IV, 0, IV.Length);
            System.Buffer.BlockCopy(message, IV.Length, decMess, 0, decMess.Length);

            return JDecryptAES(decMess, Key, IV);
        }

        private static bool IsByteArrayNullOrEmpty(byte[] arr)
        {
            return arr == null || arr.Length == 0;
        }

        //-------------------------------------------------------
        //Metoda koja kriptira poruku s predefiniranim IV-om
        //-------------------------------------------------------
        //message->	array koji se kriptira
        //Key->		kljuè za kriptiranje (16, 24 ili 32 bajta)
        //IV->		inicijalizacijski vektor (dužina mora biti 16)
        //-------------------------------------------------------
        //return-> kriptirana poruka
        public static byte[] JEncryptAES(byte[] message, byte[] Key, byte[] IV)
        {
            if ((IsByteArrayNullOrEmpty(Key) || IsByteArrayNullOrEmpty(IV)) && continueOnFailedCrypto)
            {
                return new byte[0];
            }

            Aes aes = Aes.Create();
            aes.Key = Key;
            aes.IV = IV;
            return EncryptBytes(aes, message);
        }


        //---------------------------------------------------------
        //metoda koja dekriptira cijeli message s predefiniranim IV-om
        //---------------------------------------------------------
        //Message->		byte array koji se dekriptira
        //Key->			kljuè za dekriptiranje (16, 24 ili 32 bajta)
        //IV->			16 bajt-inicijalizacijski vektor za dekriptiranje
        //---------------------------------------------------------
        //return-> dekriptirana poruka
        //---------------------------------------------------------
        public static byte[] JDecryptAES(byte[] message, byte[] Key, byte[] IV)
        {
            if ((IsByteArrayNullOrEmpty(Key) || IsByteArrayNullOrEmpty(IV)) && continueOnFailedCrypto)
            {
                return new byte[0];
            }

            Aes aes = Aes.Create();
            aes.Key = Key;
            aes.IV = IV;
            return DecryptBytes(aes, message);
        }


        //--------------Osnovni kriptiranje------------------------
        public static byte[] EncryptBytes(SymmetricAlgorithm alg, byte[] message)
        {
            if (message == null || message.Length == 0)
            {
                return message;
            }
            if (alg == null)
            {
                throw new ArgumentNullException("alg");
            }
            
            //MemoryStream->	predstavlja stream unutar memorije
            //ICryptoTransform->(elementi->TransformFinalBlock, CanReuse, CanTransformMultipleBlocks,
            //					BlockSizeValue, InputBlockSize, OutputBlockSize)
            //CryptoStream kriptira podatke i zapisuje ih u MemoryStream
            using (MemoryStream ms = new MemoryStream())
            using (ICryptoTransform ict = alg.CreateEncryptor())
            using (CryptoStream cs = new CryptoStream(ms, ict, CryptoStreamMode.Write))
            {
                cs.Write(message, 0, message.Length);
                cs.FlushFinalBlock();

                return ms.ToArray();
            }
        }
        //Osnovni dekriptiranje:
        public static byte[] DecryptBytes(SymmetricAlgorithm alg, byte[] message)
        {
            if (message == null || message.Length == 0)
            {
                return message;
            }
            if (alg == null)
            {
                throw new ArgumentNullException("alg");
            }
            // MemoryStream->	predstavlja stream unutar memorije
            // ICryptoTransform->(elementi->TransformFinalBlock, CanReuse, CanTransformMultipleBlocks,
            //					BlockSizeValue, InputBlockSize, OutputBlockSize)

            try
            {
                using (MemoryStream ms = new MemoryStream())
                using (ICryptoTransform ict = alg.CreateDecryptor())
                //CryptoStream dekriptira podatke i zapisuje ih u MemoryStream
                using (CryptoStream cs = new CryptoStream(ms, ict, CryptoStreamMode.Write))
                {
                    cs.Write(message, 0, message.Length);
                    cs.FlushFinalBlock();
                    return ms.ToArray();
                }
            }
            catch (CryptographicException ex)
            {
                if (continueOnFailedCrypto)
                    return new byte[0];
                throw ex;
            }
        }

        public static bool GetContinueOnFailedCrypto()
        {
            return continueOnFailedCrypto;
        }

        //------------------------------------------KARTICE---------------------------------------

        public static byte[] EncryptCardData(string Card, byte[] key)
        {
            byte[] block = GetRandomBytes(16);

            long cardnmbr;
            long.TryParse(Card, out cardnmbr);

            Byte[] carddata = BitConverter.GetBytes(cardnmbr);

            for (int i = 0; i < 4; i++)
			{
                if (carddata.Length > i)
                    block[i] = carddata[i];
                else
                    block[i] = 0;
            }

            byte[] keyBase = new byte[16];
            Array.Copy(key, 0, keyBase, 0, 16);

            Aes aes = Aes.Create();
            aes.Key = keyBase;
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;

           return EncryptBytes(aes, block);
        }

        public static byte[] DecryptCardData(byte[] Card, byte[] key)
        {
            byte[] basekey = new byte[16];
          Array.Copy(key, 0, basekey, 0, 16);

          Aes aes = Aes.Create();
          aes.Key = basekey;
          aes.Mode = CipherMode.ECB;
          aes.Padding = PaddingMode.None;
            byte[] rslt = DecryptBytes(aes, Card);

            return rslt;
        }

        //-----------DATABASE-----------

        public static string encryptPlainTextToBase64String(string passwordPlainText)
        {
            // This function is used to encrypt password in database
            byte[] PasswordPlainTextByte = System.Text.Encoding.UTF8.GetBytes(passwordPlainText);

            // Convert byte[] to base64 string in order to encrypt the string
            string base64encoded = Convert.ToBase64String(PasswordPlainTextByte);

            // Convert back the base64 encoded string to byte[] 64 
            byte[] PasswordPlainTextFromBase64ByteStep1 = Convert.FromBase64String(base64encoded);

            // Encrypt the byte[]
            byte[] encryptedPasswordByte = Fentevo.FentevoLib.Utils.Crypto.JEncryptAES(PasswordPlainTextFromBase64ByteStep1, databaseEncryptionKey);

            // Convert the encrypted byte[] to string (base 64)
            string EncryptedPasswordBase64string = Convert.ToBase64String(encryptedPasswordByte);

            return EncryptedPasswordBase64string;
        }

        public static string decryptBase64StringToPlainText(string encryptedPasswordBase64String)
        {
            byte[] encryptedPasswordByteStep1 = Convert.FromBase64String(encryptedPasswordBase64String);
            byte[] decryptedPasswordByteStep2 = Fentevo.FentevoLib.Utils.Crypto.JDecryptAES(encryptedPasswordByteStep1, databaseEncryptionKey);
            string decryptedPasswordPlainText = System.Text.Encoding.UTF8.GetString(decryptedPasswordByteStep2);

            return decryptedPasswordPlainText;
        }

        public static void setDatabaseEncryptionKey(byte[] encryptionKey)
        {
            databaseEncryptionKey = encryptionKey;
        }



        public static Byte[] GetAesKeyFromTime(DateTime? timestamp)
        {
            if (timestamp == null)
            {
                timestamp = DateTime.Now;
            }

            Byte[] key = new Byte[16];
            key[0] = Convert.ToByte(timestamp.Value.Month);
            key[1] = Convert.ToByte(timestamp.Value.Month * (int)timestamp.Value.DayOfWeek % 255);
            key[2] = Convert.ToByte(timestamp.Value.Day);
            key[3] = Convert.ToByte(timestamp.Value.DayOfWeek);
            key[4] = (Byte)((timestamp.Value.DayOfYear & 0xF0) >> 8);
            key[5] = Convert.ToByte(timestamp.Value.Day * timestamp.Value.DayOfYear % 255);
            key[6] = (Byte)(timestamp.Value.DayOfYear & 0x0F);
            key[7] = Convert.ToByte(timestamp.Value.Month);
            key[8] = (Byte)((timestamp.Value.Year & 0xF0) >> 8);
            key[9] = Convert.ToByte(timestamp.Value.DayOfWeek);
            key[10] = (Byte)(timestamp.Value.Year & 0x0F);
            key[11] = Convert.ToByte(timestamp.Value.Year * timestamp.Value.Day % 255);
            key[12] = Convert.ToByte(timestamp.Value.Day);
            key[13] = (Byte)((timestamp.Value.Year & 0xF0) >> 8);
            key[14] = Convert.ToByte(timestamp.Value.Month);
            key[15] = Convert.ToByte(timestamp.Value.Day * (int)timestamp.Value.DayOfWeek % 255);

            return key;
        }
    }
}
