/*
 * Keeps key records in one file as Base64 text of an AES-encrypted XML document. The document's
 * AllKeys element holds one child per key, named after its KeyTypes value, with Name, TimeCreated
 * and Status attributes. Each child's inner text is the key bytes, encrypted again and
 * Base64-encoded. Every reader decrypts and parses the whole file, while SaveKey and DeleteKey
 * edit the parsed document and rewrite the whole file through SaveKeyFile. Records are matched by
 * element name plus TimeCreated in the sortable "s" format.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.CustomCryptoKeys
{

    internal class KeysHandling
    {

        /// <summary>
        /// The same static key and IV are passed to every Crypto call here, both for the file and
        /// for each key's bytes, so changing them leaves existing key files unreadable.
        /// </summary>
        private static byte[] v9CCmmKeyAesKey = {
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                };
        private static byte[] v9CCmmKeyAesIV = {
                    0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                };


        /// <summary>
        /// Takes the first key in an already loaded list that has both the given type and status.
        /// It returns that key's bytes only if CheckCustomV9Key accepts them, and returns null
        /// otherwise or when nothing matches.
        /// </summary>
        internal static byte[] LoadKey(List<FentevoCryptoKey> keys, KeyTypes keyType, KeyStatus keyStatus)
        {
            FentevoCryptoKey key = keys.Find(k => k.Type == keyType && k.Status == keyStatus);
            if (key == null)
                return null;

            if (!CheckCustomV9Key(key.keyData))
                return null;

            return key.keyData;
        }
        /// <summary>
        /// Fills the caller's key object from the file and returns false when the file does not
        /// exist. The key passed by ref must already be non-null, because GetKeyFromXML sets its
        /// properties and does not create a new object.
        /// </summary>
        internal static bool LoadKey(string keyFile, KeyTypes keyType, ref FentevoCryptoKey key)
        {
            if (System.IO.File.Exists(keyFile))
            {
                string encryptedBase64 = File.ReadAllText(keyFile);
                byte[] encryptedData = Convert.FromBase64String(encryptedBase64);
                byte[] dataBytes = Crypto.JDecryptAES(encryptedData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string xmlString = System.Text.Encoding.UTF8.GetString(dataBytes);

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(xmlString);

                return GetKeyFromXML(xmlDoc, keyType, ref key);
            }

            return false;
        }

        internal static bool GetKeyFromXML(System.Xml.XmlDocument xmlDoc, KeyTypes keyType, ref FentevoCryptoKey key)
        {
            // Prefers an element of the requested type marked Status='CurrentKey'. If there is
            // none, it falls back to the first element of that type, whatever its status.
            System.Xml.XmlNode root = xmlDoc.SelectSingleNode("//AllKeys/" + keyType.ToString() +
                "[@Status='" + KeyStatus.CurrentKey.ToString() + "']");
            if (root == null)
                root = xmlDoc.SelectSingleNode("//AllKeys/" + keyType.ToString());
            if (root != null)
            {
                string encryptedBase64 = root.InnerText;
                byte[] encryptedData = Convert.FromBase64String(encryptedBase64);
                // This is the inner layer: the element text is the key bytes encrypted with the
                // same key and IV, so keyData ends up as plain key bytes.
                key.keyData = Crypto.JDecryptAES(encryptedData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                // Name and TimeCreated must both be present, because a missing attribute is null
                // and this dereference throws. TimeCreated must match the "s" pattern
                // yyyy-MM-ddTHH:mm:ss.
                key.Name = root.Attributes["Name"].Value;
                key.TimeCreated = DateTime.ParseExact(root.Attributes["TimeCreated"].Value,
                    "s", System.Globalization.CultureInfo.InvariantCulture);
                key.Type = (KeyTypes)Enum.Parse(typeof(KeyTypes), root.Name);
                // An element without a Status attribute is read as Archived.
                if (root.Attributes["Status"] == null)
                    key.Status = KeyStatus.Archived;
                else
                    key.Status = (KeyStatus)Enum.Parse(typeof(KeyStatus), root.Attributes["Status"].Value);
                return true;
            }
            return false;
        }
        internal static void SaveKey(string keyFile, FentevoCryptoKey key)
        {
            // A null key is ignored. An existing file is decrypted and reused so its other keys
            // are kept, and otherwise a fresh document with an empty AllKeys element is built.
            if (key == null)
                return;

            System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
            System.Xml.XmlElement root;

            if (System.IO.File.Exists(keyFile)) // read existing file and load into xmlDoc
            {
                string encryptedBase64 = File.ReadAllText(keyFile);
                byte[] encryptedData = Convert.FromBase64String(encryptedBase64);
                byte[] dataBytes = Crypto.JDecryptAES(encryptedData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string xmlString = System.Text.Encoding.UTF8.GetString(dataBytes);
                xmlDoc.LoadXml(xmlString);
                root = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//AllKeys");
            }
            else // create new structures in XML Document
            {
                root = xmlDoc.CreateElement("AllKeys");
                xmlDoc.AppendChild(root);
            }

            AddUpdateKeyToDocument(xmlDoc, root, key);

            // save file
            SaveKeyFile(keyFile, xmlDoc);
        }

        internal static void AddUpdateKeyToDocument(System.Xml.XmlDocument xmlDoc, System.Xml.XmlElement root, FentevoCryptoKey key)
        {
            // Matching on type and TimeCreated to the second means that saving a key with the same
            // pair overwrites that element's name, status and data rather than adding a second
            // element.
            System.Xml.XmlElement keyElement = (System.Xml.XmlElement)xmlDoc.SelectSingleNode("//AllKeys/" +
                key.Type.ToString() + "[@TimeCreated='" + key.TimeCreated.ToString("s") + "']");
            if (keyElement == null)
            {
                keyElement = xmlDoc.CreateElement(key.Type.ToString());
                keyElement.SetAttribute("TimeCreated", key.TimeCreated.ToString("s"));
                root.AppendChild(keyElement);
            }

            // encrypt with v9 key constant, don't use v2 as we may be storing v9 keys in the .key file.
            byte[] encryptedBytes = Crypto.JEncryptAES(key.keyData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);

            string encryptedBase64 = Convert.ToBase64String(encryptedBytes);

            // Name must be non-null, since ToString is called on it. Status is written on every
            // save, so a later read returns it instead of defaulting to Archived.
            keyElement.SetAttribute("Name", key.Name.ToString());
            keyElement.SetAttribute("Active", bool.TrueString);
            keyElement.SetAttribute("Status", key.Status.ToString());
            keyElement.InnerText = encryptedBase64;
        }

        /// <summary>
        /// Removes the element matching the key's type and TimeCreated, whatever its status, and
        /// rewrites the file. It returns false without writing when the file, the AllKeys element
        /// or a matching element is missing. The key's Name and Status are not compared.
        /// </summary>
        internal static bool DeleteKey(string keyFile, FentevoCryptoKey key)
        {
            if (System.IO.File.Exists(keyFile))
            {
                string encryptedBase64 = File.ReadAllText(keyFile);
                byte[] encryptedData = Convert.FromBase64String(encryptedBase64);
                byte[] dataBytes = Crypto.JDecryptAES(encryptedData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string xmlString = System.Text.Encoding.UTF8.GetString(dataBytes);

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(xmlString);
                System.Xml.XmlNode root = xmlDoc.SelectSingleNode("//AllKeys");
                if (root == null)
                    return false;

                System.Xml.XmlNode keyElement = xmlDoc.SelectSingleNode("//AllKeys/" +
                    key.Type.ToString() + "[@TimeCreated='" + key.TimeCreated.ToString("s") + "']");
                if (keyElement != null)
                {
                    // delete the node regardless if it is active or not
                    root.RemoveChild(keyElement);

                    // save file
                    SaveKeyFile(keyFile, xmlDoc);

                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Performs the reverse of the read path. It serialises the document to a string, encrypts
        /// the UTF-8 bytes, and writes the Base64 text over the whole file.
        /// </summary>
        private static void SaveKeyFile(string keyFile, System.Xml.XmlDocument xmlDoc)
        {
            using (StringWriter stringWriter = new StringWriter())
            {
                using (System.Xml.XmlWriter xmlWriter = System.Xml.XmlWriter.Create(stringWriter))
                {
                    xmlDoc.WriteTo(xmlWriter);
                    // The XmlWriter buffers its output, so it is flushed before the StringWriter
                    // is read; without this the string could be incomplete.
                    xmlWriter.Flush();
                    string xmlString = stringWriter.GetStringBuilder().ToString();
                    byte[] dataBytes = System.Text.Encoding.UTF8.GetBytes(xmlString);

                    byte[] encryptedBytes = Crypto.JEncryptAES(dataBytes, v9CCmmKeyAesKey, v9CCmmKeyAesIV);

                    string encryptedBase64 = Convert.ToBase64String(encryptedBytes);
                    File.WriteAllText(keyFile, encryptedBase64);
                }
            }
        }

        /// <summary>
        /// Accepts a key as soon as any of its first 32 bytes is neither 0x00 nor 0xFF. For
        /// example, 31 bytes of 0x00 followed by 0x01 returns true at i = 31, while any mix of only
        /// 0x00 and 0xFF returns false. The array must hold at least 32 bytes or the indexing
        /// throws.
        /// </summary>
        internal static bool CheckCustomV9Key(byte[] custom9CommKey)
        {
            for (int i = 0; i < 32; i++)
            {
                if (custom9CommKey[i] != 0x00 && custom9CommKey[i] != 0xFF)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Returns every child of AllKeys as a key object, in file order, or an empty list when the
        /// file does not exist. Unlike GetKeyFromXML it does no filtering by type or status. Each
        /// child must be an element whose name parses as KeyTypes and that has Name and TimeCreated
        /// attributes.
        /// </summary>
        internal static List<FentevoCryptoKey> GetAllKeys(string keyFile)
        {
            List<FentevoCryptoKey> keys = new List<FentevoCryptoKey>();
            System.Xml.XmlNode root;
            if (System.IO.File.Exists(keyFile))
            {
                string encryptedBase64 = File.ReadAllText(keyFile);
                byte[] encryptedData = Convert.FromBase64String(encryptedBase64);
                byte[] dataBytes = Crypto.JDecryptAES(encryptedData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                string xmlString = System.Text.Encoding.UTF8.GetString(dataBytes);

                System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
                xmlDoc.LoadXml(xmlString);
                root = xmlDoc.SelectSingleNode("//AllKeys");
                foreach (System.Xml.XmlNode node in root.ChildNodes)
                {
                    FentevoCryptoKey key = new FentevoCryptoKey();
                    string encryptedKeyBase64 = node.InnerText;
                    byte[] encryptedKeyData = Convert.FromBase64String(encryptedKeyBase64);
                    key.keyData = Crypto.JDecryptAES(encryptedKeyData, v9CCmmKeyAesKey, v9CCmmKeyAesIV);
                    key.Name = node.Attributes["Name"].Value;
                    key.TimeCreated = DateTime.ParseExact(node.Attributes["TimeCreated"].Value,
                        "s", System.Globalization.CultureInfo.InvariantCulture);
                    key.Type = (KeyTypes)Enum.Parse(typeof(KeyTypes), node.Name);
                    if (node.Attributes["Status"] == null)
                        key.Status = KeyStatus.Archived;
                    else
                        key.Status = (KeyStatus)Enum.Parse(typeof(KeyStatus), node.Attributes["Status"].Value);
                    keys.Add(key);
                }
            }

            return keys;
        }
    }
}
