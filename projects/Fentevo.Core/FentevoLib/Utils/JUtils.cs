/*
 * Static helpers shared across the library: hex parsing, encoding lookup, SkiaSharp image
 * resizing, orientation and sprite-sheet cutting, a delimited key/value string format, password
 * and random string generation, and small numeric conversions. Most methods stand alone. The
 * static constructor fills the whitespace regex and the punctuation set before TryParseHex or
 * GeneratePassword can read them. SplitStringParameter and ConcatStringParameters read and write
 * the same delimited format, and GetSearchParameters can take the dictionary that
 * SplitStringParameter returns.
 */
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Fentevo.FentevoLib.Utils
{
    public static class JUtils
    {
        /// <summary>
        /// The static constructor runs before any member is used, so whiteSpace and Punctuations
        /// are always set by the time TryParseHex or GeneratePassword reads them.
        /// </summary>
        static JUtils()
        {
            Punctuations = "!@#$%^&*()_-+=[{]};:>|./?".ToCharArray();
            whiteSpace = new Regex(@"\s+");
        }

        /// <summary>
        /// Strips all whitespace, then reads two hex digits per byte, high nibble first; e.g. "0A
        /// 1f" becomes "0A1f" and yields {0x0A, 0x1F}. Null, blank, odd-length or non-hex input
        /// returns false with result set to null.
        /// </summary>
        public static bool TryParseHex(string s, out byte[] result)
        {
            if (string.IsNullOrWhiteSpace(s))
            {
                result = null;
                return false;
            }

            var newStringSB = whiteSpace.Replace(s, "");
            var numberChars = newStringSB;

            if (numberChars.Length % 2 > 0)
            {
                // Must be even number of chars
                result = null;
                return false;
            }
            var bytes = numberChars.Length / 2;
            result = new byte[bytes];

            for (int i = 0; i < bytes; ++i)
            {
                // i << 1 is 2 * i, the index of the pair's first character.
                if (!TryParseHex(numberChars[i << 1], out int hi))
                {
                    result = null;
                    return false;
                }
                if (!TryParseHex(numberChars[(i << 1) + 1], out int lo))
                {
                    result = null;
                    return false;
                }
                // Combines the two nibbles: hi 1 and lo 15 give (1 << 4) + 15 = 0x1F.
                result[i] = (byte)((hi << 4) + lo);
            }

            return true;
        }

        /// <summary>
        /// Maps one hex digit of either case to 0–15; any other character returns false with result
        /// 0.
        /// </summary>
        private static bool TryParseHex(char c, out int result)
        {
            if (c >= '0' && c <= '9')
            {
                result = c - '0';
                return true;
            }

            if (c >= 'A' && c <= 'F')
            {
                result = c - 'A' + 10;
                return true;
            }

            if (c >= 'a' && c <= 'f')
            {
                result = c - 'a' + 10;
                return true;
            }
            result = 0;
            return false;
        }

        /// <summary>
        /// The two names handled here choose UTF-8 with or without a byte order mark; any other
        /// name goes to Encoding.GetEncoding, so its lookup rules and exceptions apply.
        /// </summary>
        public static Encoding GetEncoding(string name)
        {
            switch (name)
            {
                case "Utf8WithBom":
                    return new UTF8Encoding(true);

                case "Utf8WithoutBom":
                    return new UTF8Encoding(false);

                default:
                    return System.Text.Encoding.GetEncoding(name);
            }
        }

        /// <summary>
        /// Reverses the bit order inside each of the eight bytes and leaves the bytes in place.
        /// Each mask picks one bit position in every byte and shifts it to the mirrored position,
        /// so a low byte of 0x01 becomes 0x80 and 0x03 becomes 0xC0.
        /// </summary>
        public static ulong InvertCardNumber(ulong cardNumber)
        {
            return ((cardNumber & 0x0101010101010101) << 7) | ((cardNumber & 0x0202020202020202) << 5) | ((cardNumber & 0x0404040404040404) << 3) | ((cardNumber & 0x0808080808080808) << 1) |
                ((cardNumber & 0x1010101010101010) >> 1) | ((cardNumber & 0x2020202020202020) >> 3) | ((cardNumber & 0x4040404040404040) >> 5) | ((cardNumber & 0x8080808080808080) >> 7);
        }

        /// <summary>
        /// Scales to newWidth keeping the aspect ratio, falls back to maxHeight when the result is
        /// too tall, then writes the file in the given format at quality 100. It returns false on
        /// any exception or when Resize yields null. On success originalImage is disposed here, so
        /// the caller must not use it afterwards.
        /// </summary>
        public static bool ResizeImage(SKBitmap originalImage, string path, SKEncodedImageFormat format, int newWidth, int maxHeight, bool onlyResizeIfWider)
        {
            try
            {
                // With onlyResizeIfWider, a narrower image keeps its own width, so it is never
                // enlarged.
                if (onlyResizeIfWider)
                    if (originalImage.Width <= newWidth)
                        newWidth = originalImage.Width;

                // Integer math: an 800x600 image at width 400 gets 600*400/800 = 300 height. With
                // maxHeight 200, the width becomes 800*200/600 = 266 and the height 200.
                int newHeight = originalImage.Height * newWidth / originalImage.Width;
                if (newHeight > maxHeight)
                {
                    // Resize with height instead
                    newWidth = originalImage.Width * maxHeight / originalImage.Height;
                    newHeight = maxHeight;
                }

                var newImage = originalImage.Resize(new SKImageInfo(newWidth, newHeight), SKFilterQuality.High);
                if (newImage is null) return false;

                // FileMode.Create overwrites any existing file at path.
                using (var fileStream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    using (var outputStream = new SKManagedWStream(fileStream))
                    {
                        newImage.Encode(outputStream, format, 100);
                        originalImage.Dispose();
                        newImage.Dispose();
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns a new bitmap drawn through a canvas transform chosen by the origin. The input
        /// bitmap is not disposed, so the caller owns both. TopLeft and unlisted origins give an
        /// unchanged copy.
        /// </summary>
        public static SKBitmap RemoveImageOrientation(SKBitmap bitmap, SKEncodedOrigin orientation)
        {
            var width = bitmap.Width;
            var height = bitmap.Height;

            switch (orientation)
            {
                // Origins involving a 90 or 270 degree turn swap width and height in the output,
                // so a 400x300 input gives a 300x400 bitmap.
                case SKEncodedOrigin.LeftTop:
                case SKEncodedOrigin.RightTop:
                case SKEncodedOrigin.RightBottom:
                case SKEncodedOrigin.LeftBottom:
                    width = bitmap.Height;
                    height = bitmap.Width;
                    break;
                default:
                    break;
            }

            var rotated = new SKBitmap(width, height);

            using (var surface = new SKCanvas(rotated))
            {
                switch (orientation)
                {
                    // The shift right by the new width comes before the 90 degree turn. The turn
                    // maps (x, y) to (-y, x), and the shift moves it to (width - y, x), inside the
                    // canvas.
                    case SKEncodedOrigin.RightTop:
                        surface.Translate(width, 0);
                        surface.RotateDegrees(90);
                        break;

                    case SKEncodedOrigin.LeftBottom:
                        surface.Translate(0, height);
                        surface.RotateDegrees(270);
                        break;

                    // Rotates about the source centre, so the dimensions stay the same.
                    case SKEncodedOrigin.BottomRight:
                        surface.RotateDegrees(180, bitmap.Width / 2, bitmap.Height / 2);
                        break;

                    // Scale(-1, 1) flips x, and Translate(-width, 0) in the flipped space maps
                    // each x to width - x, keeping the mirror inside 0..width.
                    case SKEncodedOrigin.TopRight:
                        surface.Scale(-1, 1);
                        surface.Translate(-width, 0);
                        break;

                    case SKEncodedOrigin.BottomLeft:
                        surface.Scale(1, -1);
                        surface.Translate(0, -height);
                        break;

                    // The two translations cancel. The 270 degree turn maps (x, y) to (y, -x), and
                    // the flip makes it (y, x), which is a transpose.
                    case SKEncodedOrigin.LeftTop:
                        surface.Scale(1, -1);
                        surface.Translate(0, -height);
                        surface.Translate(0, height);
                        surface.RotateDegrees(270);
                        break;

                    // The combined steps map each source (x, y) to (width - y, height - x), a
                    // transpose across the other diagonal.
                    case SKEncodedOrigin.RightBottom:
                        surface.Scale(1, -1);
                        surface.Translate(0, -height);
                        surface.Translate(width, 0);
                        surface.RotateDegrees(90);
                        break;

                    default:
                        break;
                }

                surface.DrawBitmap(bitmap, 0, 0);
            }
            return rotated;
        }

        /// <summary>
        /// Parses pairs separated by "#&amp;$#", with ":&amp;$:" between key and value; e.g.
        /// "a:&amp;$:1#&amp;$#b:&amp;$:2#&amp;$#" gives {a=1, b=2}. Null or blank input gives an
        /// empty dictionary.
        /// </summary>
        public static Dictionary<string, string> SplitStringParameter(string ParamString)
        {
            var parameters = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(ParamString)) return parameters;

            string[] paramDelimiter = new string[] { "#&$#" };
            string[] stringDelimiter = new string[] { ":&$:" };
            string[] strParams = ParamString.Split(paramDelimiter, StringSplitOptions.RemoveEmptyEntries);

            foreach (var paramString in strParams)
            {
                // Pieces without both a key and a value are skipped. If the value itself holds the
                // delimiter, only the first two parts are used.
                string[] param = paramString.Split(stringDelimiter, StringSplitOptions.RemoveEmptyEntries);
                if (param != null && param.Length > 1 && !string.IsNullOrEmpty(param[0]) && !string.IsNullOrEmpty(param[1]))
                {
                    // Add throws ArgumentException when the same key appears twice in the string.
                    parameters.Add(param[0], param[1]);
                }
            }
            return parameters;
        }

        /// <summary>
        /// Keeps keys whose part before the first underscore starts with "sSearch". For
        /// "sSearch_2", if "mDataProp_2" exists, its value, say "name", becomes the key. Two keys
        /// resolving to the same name make Add throw.
        /// </summary>
        public static Dictionary<string, string> GetSearchParameters(Dictionary<string, string> allParameters)
        {
            var searchParameters = new Dictionary<string, string>();
            foreach (var key in allParameters.Keys)
            {
                var split = key.Split('_');
                if (split[0].StartsWith("sSearch"))
                {
                    // A key such as "sSearch" with no underscore has no split[1], so it is kept
                    // under its own name.
                    if (split.Length > 1 && allParameters.ContainsKey("mDataProp_" + split[1]))
                        searchParameters.Add(allParameters["mDataProp_" + split[1]], allParameters[key]);
                    else
                        searchParameters.Add(key, allParameters[key]);
                }
            }
            return searchParameters;
        }

        /// <summary>
        /// Writes each pair as key, ":&amp;$:", value, "#&amp;$#", including a trailing delimiter,
        /// so {a=1} becomes "a:&amp;$:1#&amp;$#". A pair with an empty value is dropped when
        /// SplitStringParameter reads the text back.
        /// </summary>
        public static string ConcatStringParameters(Dictionary<string, string> PagingParams)
        {
            StringBuilder ParamString = new StringBuilder();

            string ParamDelimiter = "#&$#";
            string StringDelimiter = ":&$:";

            foreach (var key in PagingParams.Keys)
            {
                ParamString.Append(key);
                ParamString.Append(StringDelimiter);
                ParamString.Append(PagingParams[key]);
                ParamString.Append(ParamDelimiter);
            }
            return ParamString.ToString();
        }

        /// <summary>
        /// Returns true when every byte equals checkValue; an empty array also gives true.
        /// </summary>
        public static bool CheckAllBytes(byte[] data, byte checkValue)
        {
            foreach (var b in data)
            {
                if (b != checkValue)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads FirstRun.js from the current directory and takes the two characters after the
        /// first quote on the first line containing "var lang"; "var lang = 'de';" gives "de". A
        /// missing file or line, or a code not in supportedLanguages, yields "en".
        /// </summary>
        public static string LoadLanguageFromFirstRun()
        {
            string path = "FirstRun.js";
            string language = "en"; //! Default language to english.

            if (System.IO.File.Exists(path)) //! Load project to learn the language used.
            {
                string strLine = null;
                TextReader tr = new StreamReader(path);
                strLine = tr.ReadLine();

                while (strLine != null)
                {
                    if (strLine.Contains("var lang"))
                    {
                        // With no quote, IndexOf returns -1, so the first two characters of the
                        // line are taken. Substring throws if fewer than two characters follow
                        // that start.
                        int pos = strLine.IndexOf("'");
                        language = strLine.Substring(pos + 1, 2);
                        break;
                    }
                    strLine = tr.ReadLine();
                }
                tr.Close();
            }

            if (Translations.TranslationManager.supportedLanguages.Exists(lang => lang.Key == language) == false)
                language = "en";

            return language;
        }

        /// <summary>
        /// System.Version compares components numerically, so "1.2" against "1.10" returns true
        /// since 2 &lt; 10. Malformed strings throw from the Version constructor.
        /// </summary>
        public static bool IsNewerVersion(string currentVersion, string suggestedVersion) // return true if suggestedVersion is newer than currentVersion
        {
            System.Version v1 = new System.Version(currentVersion);
            System.Version v2 = new System.Version(suggestedVersion);
            if (v1.CompareTo(v2) < 0)
            {
                return true; //Version 2 is newer than Version 1
            }
            else
            {
                return false;
            }
        }

        static private Regex whiteSpace; //! Object used to cleanup white spaces.
        private static readonly char[] Punctuations;  //! Allowed punctuation characters.

        /// <summary>
        /// Fills length characters from crypto-random bytes. If too few punctuation characters
        /// appear, it overwrites random letter or digit positions until the minimum is met. Extra
        /// punctuation is kept. length must be 1 to 128, and the count 0 to length.
        /// </summary>
        public static string GeneratePassword(int length, int numberOfNonAlphanumericCharacters)
        {
            if (length < 1 || length > 128)
            {
                throw new ArgumentException("length");
            }

            if (numberOfNonAlphanumericCharacters > length || numberOfNonAlphanumericCharacters < 0)
            {
                throw new ArgumentException("numberOfNonAlphanumericCharacters");
            }

            using (var rng = System.Security.Cryptography.RandomNumberGenerator.Create())
            {
                var byteBuffer = new byte[length];

                rng.GetBytes(byteBuffer);

                var count = 0;
                var numArray = new char[length];
                var nonAlphaNumeric = numberOfNonAlphanumericCharacters > 0;
                // 87 is the 62 letters and digits plus the 25 Punctuations, so without punctuation
                // only 0–61 are drawn. E.g. byte 200 % 87 = 26 gives 'Q', and byte 70 gives
                // Punctuations[8].
                var alphaNumeric = nonAlphaNumeric ? 87 : 62;
                for (var iter = 0; iter < length; iter++)
                {
                    var i = byteBuffer[iter] % alphaNumeric;

                    if (i < 10)
                    {
                        //! 0-9
                        numArray[iter] = (char)('0' + i);
                    }
                    else if (i < 36)
                    {
                        //! A-Z
                        numArray[iter] = (char)('A' + i - 10);
                    }
                    else if (i < 62)
                    {
                        //! a-z
                        numArray[iter] = (char)('a' + i - 36);
                    }
                    else
                    {
                        numArray[iter] = Punctuations[i - 62];
                        count++;
                    }
                }

                if (count >= numberOfNonAlphanumericCharacters)
                {
                    return new string(numArray);
                }

                // count is the punctuation already present, so this adds exactly the shortfall.
                for (var iter = 0; iter < numberOfNonAlphanumericCharacters - count; iter++)
                {
                    int index;

                    do
                    {
                        // Retries until it finds a letter or digit, so an earlier replacement is
                        // never overwritten. The requested count is at most length, so such a
                        // position always remains.
                        index = System.Security.Cryptography.RandomNumberGenerator.GetInt32(0, length);
                    }
                    while (!char.IsLetterOrDigit(numArray[index]));

                    numArray[index] = Punctuations[System.Security.Cryptography.RandomNumberGenerator.GetInt32(0, Punctuations.Length)];
                }

                return new string(numArray);
            }
        }

        /// <summary>
        /// Cuts the sheet into width x height tiles, left to right and then row by row; height 0
        /// means a single full-height row. Partial tiles at the edges are ignored, so a 100x40
        /// sheet with width 32 gives three 32x40 images. A failed load returns an empty list, and a
        /// width of 0 makes the division throw.
        /// </summary>
        public static List<SKImage> ImagesFromSheet(string sheet, int width, int height = 0)
        {
            var image = LoadSKImageFromFile(sheet);
            var images = new List<SKImage>();
            if (image is null)
            {
                return images;
            }

            int sheetWidth = image.Width;
            int sheetHeight = image.Height;
            if (height == 0)
            {
                height = sheetHeight;
            }

            int numImages = sheetWidth / width;
            int numRows = sheetHeight / height;

            for (int row = 0; row < numRows; row++)
            {
                for (int i = 0; i < numImages; i++)
                {
                    // Calculate the source and destination rectangles
                    SKBitmap bitmap = new SKBitmap(width, height);
                    SKCanvas canvas = new SKCanvas(bitmap);

                    var destRect = new SKRect(0, 0, width, height);
                    // This is the source rectangle of tile (i, row) in the sheet; it is drawn at
                    // the tile's full size.
                    var sourceRect = new SKRect(i * width, row * height, (i + 1) * width, (row + 1) * height);

                    // Draw the sprite onto the new image
                    canvas.DrawImage(image, sourceRect, destRect);
                    var skImage = SKImage.FromBitmap(bitmap);
                    images.Add(skImage);
                    bitmap.Dispose();
                    canvas.Dispose();
                }
            }
            image.Dispose();
            return images;
        }

        /// <summary>
        /// Reads the whole file before decoding, so the file is closed before Skia sees the data.
        /// Only a missing file is caught, yielding null; other I/O errors propagate.
        /// </summary>
        public static SKImage LoadSKImageFromFile(string filePath)
        {
            try
            {
                // Read the entire file into a byte array first
                byte[] fileBytes = System.IO.File.ReadAllBytes(filePath);

                // Create a memory stream from the byte array
                using (var memoryStream = new MemoryStream(fileBytes))
                using (var skiaStream = new SKManagedStream(memoryStream))
                {
                    // Decode the image from the memory stream
                    return SKImage.FromEncodedData(skiaStream);
                }
            }
            catch (FileNotFoundException ex)
            {
                Console.WriteLine($"Error: File not found at {filePath}. Exception: {ex.Message}");
                return null; // Return null if the file isn't found
            }
        }

        /// <summary>
        /// Returns 16 bytes: the four ints from decimal.GetBits (low, mid, high, flags), each in
        /// the machine's byte order. On little-endian hardware, 1m gives 01 00 00 00 followed by
        /// twelve zero bytes.
        /// </summary>
        public static byte[] DecimalToByteArray(decimal d)
        {
            int[] bits = decimal.GetBits(d);  // Get the internal bits of the decimal

            // Convert the 128-bit decimal into a byte array
            byte[] bytes = bits.SelectMany(b => BitConverter.GetBytes(b)).ToArray();
            return bytes;
        }

        /// <summary>
        /// Draws from lowercase, adding uppercase and digits when allowed, giving a pool of 26, 36,
        /// 52 or 62 characters. A size of 0 throws; a negative size returns an empty string because
        /// the loop never runs.
        /// </summary>
        public static string GetRandomString(int size, bool allowUpper, bool allowNumeric)
        {
            if (size == 0) throw new ArgumentException("Requested string size 0 is not allowed");
            // create random generator here
            var random = new Random((int)DateTime.Now.Ticks & int.MaxValue);

            string legalCharacters = "abcdefghijklmnopqrstuvwxyz";
            if (allowUpper)
                legalCharacters += "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            if (allowNumeric)
                legalCharacters += "0123456789";

            string result = "";

            for (int i = 0; i < size; i++)
            {
                int rnd = random.Next(legalCharacters.Length);
                result += legalCharacters[rnd];
            }

            return result;
        }

        /// <summary>
        /// Returns HSL lightness, the mean of the largest and smallest channel scaled to 0..1, with
        /// alpha ignored. ARGB 0xFF336699 has r 51, g 102 and b 153, so max 0.6 and min 0.2 give
        /// 0.4.
        /// </summary>
        public static float CalculateBrightnessFromRgb(int argb)
        {
            // Extract the red, green, and blue components
            byte r = (byte)((argb >> 16) & 0xFF);  // Red
            byte g = (byte)((argb >> 8) & 0xFF);   // Green
            byte b = (byte)(argb & 0xFF);          // Blue

            // Normalize the RGB values to the range [0, 1]
            float rNormalized = r / 255f;
            float gNormalized = g / 255f;
            float bNormalized = b / 255f;

            // Calculate the max and min values
            float maxValue = Math.Max(rNormalized, Math.Max(gNormalized, bNormalized));
            float minValue = Math.Min(rNormalized, Math.Min(gNormalized, bNormalized));

            // Calculate and return the brightness (luminance)
            return (maxValue + minValue) / 2;
        }
    }
}
