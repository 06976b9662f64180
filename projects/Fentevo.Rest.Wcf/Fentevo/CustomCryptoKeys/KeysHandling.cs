/*
 * Stores symmetric keys in one file. The file holds base64 text of an encrypted UTF-8 XML document
 * whose AllKeys root has one child element per key. Each element is named after its KeyTypes
 * value, carries Name, TimeCreated, Active and Status attributes, and holds the separately
 * encrypted, base64-encoded key bytes as its text. Readers repeat the same decode, decrypt and
 * parse steps, and SaveKey and DeleteKey write back through SaveKeyFile, which reverses them and
 * rewrites the whole file. A stored key is identified by its type plus its creation time to the
 * second.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.CustomCryptoKeys
{
    internal class KeysHandling
    {
        /// <summary>
        /// Shared by both encryption layers (whole file and each key's bytes) in every method, so a
        /// file can only be read back with the same key and IV it was written with.
        /// </summary>
        private static byte[] v9CCmmKeyAesKey = new byte[32];
        private static byte[] v9CCmmKeyAesIV = new byte[16];

        /// <summary>
        /// Returns the first key in list order that matches both type and status, or null when none
        /// matches or when its first 32 bytes are all 0x00 or 0xFF.
        /// </summary>
        internal static byte[] LoadKey(List<FentevoCryptoKey> keys, KeyTypes keyType, KeyStatus keyStatus)
        {
            FentevoCryptoKey key = keys.Find(k => k.Type == keyType && k.Status == keyStatus);

            if (key == null)
            {
                return null;
            }
            if (!CheckCustomV9Key(key.keyData))
            {
                return null;
            }

            return key.keyData;
        }

        /// <summary>
        /// Fills the caller's key object in place, so key must already be non-null; returns false
        /// only when the file is absent, while a malformed file surfaces as an exception from
        /// decoding or parsing.
        /// </summary>
        internal static bool LoadKey(string keyFile, KeyTypes keyType, ref FentevoCryptoKey key)
        {
            if (File.Exists(keyFile))
            {
                string TextFromfile = File.ReadAllText(keyFile);
                byte[] d_tmpFileContent = Convert.FromBase64String(TextFromfile);
                byte[] d_XML = Crypto.JDecryptAES(d_tmpFileContent, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string XML = Encoding.UTF8.GetString(d_XML);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XML);

                return GetKeyFromXML(xmlDoc, keyType, ref key);
            }
            return false;
        }

        /// <summary>
        /// Takes the first element of that type in document order, which need not be the newest.
        /// Name and TimeCreated must be present; a missing Status is read as Archived. Type is
        /// parsed back from the element name rather than taken from keyType.
        /// </summary>
        internal static bool GetKeyFromXML(XmlDocument xmlDoc, KeyTypes keyType, ref FentevoCryptoKey key)
        {
            XmlNode xn = xmlDoc.SelectSingleNode("//AllKeys/" + keyType.ToString());
            if(xn != null)
            {
                string tmpString = xn.InnerText;
                byte[] e_tmpKey = Convert.FromBase64String(tmpString);
                key.keyData = Crypto.JDecryptAES(e_tmpKey, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                key.Name = xn.Attributes["Name"].Value;
                key.TimeCreated = DateTime.ParseExact(xn.Attributes["TimeCreated"].Value, "s", CultureInfo.InvariantCulture);
                key.Type = (KeyTypes)Enum.Parse(typeof(KeyTypes), xn.Name);
                if (xn.Attributes["Status"] == null)
                    key.Status = KeyStatus.Archived;
                else
                    key.Status = (KeyStatus)Enum.Parse(typeof(KeyStatus), xn.Attributes["Status"].Value);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads and decrypts the existing document or starts a fresh AllKeys root, upserts the key
        /// and re-encrypts the entire file.
        /// </summary>
        internal static void SaveKey(string keyFile, FentevoCryptoKey key)
        {
            if (key == null)
                return;
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement root;

            if (File.Exists(keyFile))
            {
                string TextFromfile = File.ReadAllText(keyFile);
                byte[] d_tmpFileContent = Convert.FromBase64String(TextFromfile);
                byte[] d_XML = Crypto.JDecryptAES(d_tmpFileContent, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string XML = Encoding.UTF8.GetString(d_XML);

                xmlDoc.LoadXml(XML);
                root = (XmlElement)xmlDoc.SelectSingleNode("//AllKeys");
            }
            else
            {
                root = xmlDoc.CreateElement("AllKeys");
                xmlDoc.AppendChild(root);
            }

            AddUpdateKeyToDocument(xmlDoc, root, key);
            SaveKeyFile(keyFile, xmlDoc);
        }

        internal static void AddUpdateKeyToDocument(XmlDocument xmlDoc, XmlElement root, FentevoCryptoKey key)
        {
            // Matches on type and TimeCreated formatted with "s", which drops fractions of a
            // second, so two keys of one type created within the same second map to one element
            // and the later save overwrites the earlier.
            XmlElement newElem = (XmlElement)xmlDoc.SelectSingleNode("//AllKeys/" + key.Type.ToString() + "[@TimeCreated='" + key.TimeCreated.ToString("s") + "']"); 
            if (newElem == null)
            {
                newElem = xmlDoc.CreateElement(key.Type.ToString());
                newElem.SetAttribute("TimeCreated", key.TimeCreated.ToString("s"));
                root.AppendChild(newElem);
            }
            byte[] d_tmpKey = key.keyData;
            byte[] e_tmpKey = Crypto.JEncryptAES(d_tmpKey, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
            string tmpString = System.Convert.ToBase64String(e_tmpKey);

            newElem.SetAttribute("Name", key.Name.ToString());
            // Active is written as True on every save regardless of Status.
            newElem.SetAttribute("Active", Boolean.TrueString);
            newElem.SetAttribute("Status", key.Status.ToString());
            newElem.InnerText = tmpString;
        }

        /// <summary>
        /// Returns true only when a matching element was removed and the file rewritten; a missing
        /// file, missing root or no match leaves the file untouched and returns false.
        /// </summary>
        internal static bool DeleteKey(string keyFile, FentevoCryptoKey key)
        {
            if (File.Exists(keyFile))
            {
                string TextFromfile = File.ReadAllText(keyFile);
                byte[] d_tmpFileContent = Convert.FromBase64String(TextFromfile);
                byte[] d_XML = Crypto.JDecryptAES(d_tmpFileContent, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string XML = Encoding.UTF8.GetString(d_XML);
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XML);
                XmlNode root = xmlDoc.SelectSingleNode("//AllKeys");
                if (root == null)
                    return false;
                XmlNode keyNode = xmlDoc.SelectSingleNode("//AllKeys/" + key.Type.ToString() + "[@TimeCreated='" + key.TimeCreated.ToString("s") + "']");
                if( keyNode != null)
                {
                    root.RemoveChild(keyNode);
                    SaveKeyFile(keyFile, xmlDoc);
                    return true;
                }

            }

            return false;
        }

        private static void SaveKeyFile(string keyFile, XmlDocument xmlDoc)
        {
            using (StringWriter writer = new StringWriter())
            {
                using (XmlWriter xmlWriter = XmlWriter.Create(writer))
                {
                    xmlDoc.WriteTo(xmlWriter);
                    // Flush pushes buffered output into the StringWriter; without it the string
                    // read next could be incomplete.
                    xmlWriter.Flush();
                    string tmpXml = writer.GetStringBuilder().ToString();
                    byte[] d_xml = Encoding.UTF8.GetBytes(tmpXml);
                    byte[] e_xml = Crypto.JEncryptAES(d_xml, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                    string finalXml = Convert.ToBase64String(e_xml);
                    File.WriteAllText(keyFile, finalXml);
                }
            }
        }

        /// <summary>
        /// Returns true as soon as one byte in the first 32 is neither 0x00 nor 0xFF. For example,
        /// bytes 0xFF, 0x00, 0x3A… return true at index 2, while 32 bytes that alternate 0x00 and
        /// 0xFF return false. An array shorter than 32 bytes throws.
        /// </summary>
        internal static bool CheckCustomV9Key(byte[] custom9CommKey)
        {
            for (int j = 0; j < 32; j++)
            {
                if (custom9CommKey[j] != 0x00 && custom9CommKey[j] != 0xFF)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty list when the file does not exist; otherwise builds one key per child
        /// of AllKeys, applying the same attribute rules and Archived default as GetKeyFromXML.
        /// </summary>
        internal static List<FentevoCryptoKey> GetAllKeys(string keyFile)
        {
            var ret = new List<FentevoCryptoKey>();

            if (File.Exists(keyFile))
            {

                string TextFromfile = File.ReadAllText(keyFile);
                byte[] d_tmpFileContent = Convert.FromBase64String(TextFromfile);
                byte[] d_XML = Crypto.JDecryptAES(d_tmpFileContent, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string XML = Encoding.UTF8.GetString(d_XML);

                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(XML);

                var root = xmlDoc.SelectSingleNode("//AllKeys");

                foreach( XmlNode cnode in root.ChildNodes)
                {
                    FentevoCryptoKey key = new FentevoCryptoKey();
                    string tmpString = cnode.InnerText;
                    byte[] e_tmpKey = Convert.FromBase64String(tmpString);
                    key.keyData = Crypto.JDecryptAES(e_tmpKey, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                    key.Name = cnode.Attributes["Name"].Value;
                    key.TimeCreated = DateTime.ParseExact(cnode.Attributes["TimeCreated"].Value, "s", CultureInfo.InvariantCulture);
                    key.Type = (KeyTypes)Enum.Parse(typeof(KeyTypes), cnode.Name);
                    if (cnode.Attributes["Status"] == null)
                        key.Status = KeyStatus.Archived;
                    else
                        key.Status = (KeyStatus)Enum.Parse(typeof(KeyStatus), cnode.Attributes["Status"].Value);
                    ret.Add(key);
                }
            }

            return ret;
        }
    }

    class FentevoCryptoKey
    {
        public String Name { get; set; }
        public DateTime TimeCreated { get; set; }
        internal KeyTypes Type { get; set; }
        internal KeyStatus Status { get; set; }
        internal byte[] keyData { get; set; }

        internal FentevoCryptoKey()
        {
            // Pre-sized to the 32 bytes that CheckCustomV9Key inspects; loading replaces this
            // buffer with the decrypted bytes.
            keyData = new byte[32];
        }
    }

}
