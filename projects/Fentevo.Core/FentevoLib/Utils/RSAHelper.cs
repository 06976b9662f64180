using Fentevo.FentevoLib.Definitions;
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Text.Json;
using System.Xml;
using System.Xml.Serialization;

namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// Wraps one RSA key pair used for raw encryption, signing, and hybrid XML encryption of
    /// message envelopes.
    /// </summary>
    public class RSAHelper
    {
        private const int rsaKeySize = 2048; //! Set the RSA key length used for server keys
        public RSA _rsa { get; }
        public string KeyName { get => _keyName; }
        private string _keyName = "";

        /// <summary>
        /// Create a private/public pair RSA keys
        /// </summary>
        public RSAHelper()
        {
            _rsa = RSA.Create(rsaKeySize);
        }

        /// <summary>
        /// Create a private/public pair RSA keys with the selected key size
        /// </summary>
        /// <param name="keySize">Key length in bits</param>
        public RSAHelper(int keySize)
        {
            _rsa = RSA.Create(keySize);
        }

        /// <summary>
        /// Create a new private/public pair using the specified container name to store the private part.
        /// If ther private key is already on the secure storage it will be loaded instead.
        /// </summary>
        /// <param name="keyName"></param>
        public RSAHelper(string keyName) : this((FentevoApplications)Enum.Parse(typeof(FentevoApplications), keyName))
        {
        }

        public RSAHelper(FentevoApplications fentevoApplication) : this()
        {
            // Only these three applications load or store a persistent key. Any other value keeps
            // the fresh in-memory key.
            switch (fentevoApplication)
            {
                case FentevoApplications.Undefined:
                case FentevoApplications.SessionUniqueKey:
                case FentevoApplications.FentevoWebAPI:
                    string keyName = Enum.GetName(typeof(FentevoApplications), fentevoApplication);
                    if (string.IsNullOrEmpty(keyName) == false)
                    {
                        _keyName = keyName;

                        if (JDirectory.IsValidFileName(keyName) == false)
                        {
                            throw new ArgumentException("Invalid key container name");
                        }

                        // On Windows the key lives in the machine key container. Opening a
                        // container that does not exist creates it with a new key.
                        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) //! Use the certificate note in windows, linux and OSx dont support it yet
                        {
                            var cspParams = new CspParameters()
                            {
                                ProviderType = 1,
                                Flags = CspProviderFlags.UseMachineKeyStore,
                                KeyContainerName = keyName
                            };

                            using (var persistedKey = new RSACryptoServiceProvider(rsaKeySize, cspParams))
                            {
                                // Copies the private parameters into _rsa, so the container handle
                                // can be disposed.
                                _rsa.FromXmlString(persistedKey.ToXmlString(true));
                            }
                        }
                        else
                        {
                            var certFolder = GetKeysFolder(fentevoApplication);
                            var certFile = new FileInfo(JDirectory.SafePathCombine(certFolder, keyName + ".pem"));
                            var certPubFile = new FileInfo(JDirectory.SafePathCombine(certFolder, keyName + "_pub.pem"));
                            // The first run writes the newly generated key to the file, and later
                            // runs load that same key from it.
                            if (certFile.Exists)
                            {
                                ImportPrivateKeyFromPem(certFile);
                            }
                            else
                            {
                                ExportPrivateToPem(certFile);
                            }
                        }
                    }
                    break;

                default:
                    break;
            }
        }

        public void ImportPublicKeyFromPem(string pemKey, string keyName)
        {
            if (string.IsNullOrEmpty(pemKey)) throw new ArgumentNullException("pemKey");
            if (string.IsNullOrEmpty(keyName)) throw new ArgumentNullException("keyName");

            // ImportFromPem accepts private PEM blocks too, so this can also load a full key pair.
#if NET
            _rsa.ImportFromPem(pemKey.AsSpan());
#else
            _rsa.ImportParameters(PemToRsaParameters(pemKey));
#endif
            _keyName = keyName;
        }

        public void ImportPublicKeyFromPem(FileInfo keyFileInfo)
        {
            if (!keyFileInfo.Exists) throw new FileNotFoundException("Public key file does not exist", keyFileInfo.FullName);
            if (!JDirectory.IsValidFileName(keyFileInfo.Name)) throw new ArgumentException("Invalid file name");

            var pemKey = System.IO.File.ReadAllText(keyFileInfo.FullName);
            ImportPublicKeyFromPem(pemKey, keyFileInfo.Name);
        }

        public void ImportPrivateKeyFromPem(string pemKey)
        {
#if NET
            _rsa.ImportFromPem(pemKey.AsSpan());
#else
            _rsa.ImportParameters(PemToRsaParameters(pemKey));
#endif
        }

        public void ImportPrivateKeyFromPem(FileInfo keyFileInfo)
        {
            if (!keyFileInfo.Exists) throw new FileNotFoundException("Private key file not found", keyFileInfo.FullName);
            if (!JDirectory.IsValidFileName(keyFileInfo.Name)) throw new ArgumentException("Invalid file name");

            var pemKey = System.IO.File.ReadAllText(keyFileInfo.FullName);
            ImportPrivateKeyFromPem(pemKey);
        }

        public string ExportPrivateToPem()
        {
#if NET
            return _rsa.ExportRSAPrivateKeyPem();
#else
            return RsaParametersToPem(_rsa.ExportParameters(true), true);
#endif
        }

        public void ExportPrivateToPem(FileInfo privateKeyFile)
        {
            if (!JDirectory.IsValidFileName(privateKeyFile.Name)) throw new ArgumentException("Invalid file name");
            var pemKey = ExportPrivateToPem();
            System.IO.File.WriteAllText(privateKeyFile.FullName, pemKey);
        }

        public string ExportPublicToPem()
        {
#if NET
            return _rsa.ExportRSAPublicKeyPem();
#else
            return RsaParametersToPem(_rsa.ExportParameters(false), false);
#endif
        }

        public void ExportPublicToPem(FileInfo publicKeyFile)
        {
            if (publicKeyFile.Directory == null || !publicKeyFile.Directory.Exists) throw new ArgumentNullException("Key container folder does not exist");
            if (!JDirectory.IsValidFileName(publicKeyFile.Name)) throw new ArgumentException("Invalid file name");
            var pemKey = ExportPublicToPem();
            System.IO.File.WriteAllText(publicKeyFile.FullName, pemKey);
        }

        public byte[] Encrypt(string data)
        {
            return Encrypt(System.Text.Encoding.ASCII.GetBytes(data));
        }

        /// <summary>
        /// Encrypt the given data using RSA-2048 Encryption
        /// </summary>
        /// <param name="data">Data to be ecrypted</param>
        /// <returns>The encrypted data</returns>
        public byte[] Encrypt(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException("data");
            }

            return _rsa.Encrypt(data, RSAEncryptionPadding.OaepSHA256);
        }

        public byte[] Decrypt(string data)
        {
            return Decrypt(Convert.FromBase64String(data));
        }

        /// <summary>
        /// Decrypt the given data using RSA-2048 Encryption
        /// </summary>
        /// <param name="data">Data to be decrypted</param>
        /// <returns>The decrypted data</returns>
        public byte[] Decrypt(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentNullException("data");
            }

            return _rsa.Decrypt(data, RSAEncryptionPadding.OaepSHA256);
        }

        public void EncryptXmlElement(XmlDocument xmlDoc, string elementPath, string EncryptionElementID)
        {
            if (xmlDoc == null) throw new ArgumentNullException("xmlDoc");
            if (string.IsNullOrEmpty(elementPath)) throw new ArgumentNullException("elementPath");
            if (string.IsNullOrEmpty(elementPath)) throw new ArgumentNullException("EncryptionElementID");

            var elementToEncrypt = xmlDoc.SelectSingleNode(elementPath) as XmlElement;
            if (elementToEncrypt == null) throw new XmlException("The specified element was not found: " + elementPath);

            Aes sessionKey = Aes.Create();
            EncryptedXml xmlEncryptor = new EncryptedXml();
            byte[] encryptedData = xmlEncryptor.EncryptData(elementToEncrypt, sessionKey, false);

            EncryptedData encryptedElement = new EncryptedData();
            encryptedElement.Type = EncryptedXml.XmlEncElementUrl;
            encryptedElement.Id = EncryptionElementID;
            encryptedElement.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncAES256Url);

            var encryptedSymetricKey = new EncryptedKey();
            // The AES session key is wrapped with RSA PKCS#1 v1.5, which matches the RSA15 method
            // declared below.
            byte[] encryptedSessionKey = EncryptedXml.EncryptKey(sessionKey.Key, _rsa, false);
            encryptedSymetricKey.CipherData = new CipherData(encryptedSessionKey);
            encryptedSymetricKey.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncRSA15Url);
            var reference = new DataReference();
            reference.Uri = "#" + EncryptionElementID;
            encryptedSymetricKey.AddReference(reference);

            encryptedElement.KeyInfo.AddClause(new KeyInfoEncryptedKey(encryptedSymetricKey));
            var keyInfoName = new KeyInfoName();
            keyInfoName.Value = _keyName;
            // The key name is written into the document so that DecryptXmlElement can find the key
            // through AddKeyNameMapping. Both sides must use the same KeyName.
            encryptedSymetricKey.KeyInfo.AddClause(keyInfoName);

            encryptedElement.CipherData.CipherValue = encryptedData;

            EncryptedXml.ReplaceElement(elementToEncrypt, encryptedElement, false);
        }

        public void DecryptXmlElement(XmlDocument Doc)
        {
            if (Doc == null) throw new ArgumentNullException("Doc");

            // Decrypts every EncryptedData element in place. The key name in the document must
            // match this instance's _keyName.
            var xmlDecryptor = new EncryptedXml(Doc);
            xmlDecryptor.AddKeyNameMapping(_keyName, _rsa);
            xmlDecryptor.DecryptDocument();
        }

        public XmlDocument DecryptXmlEnvelope(string Data)
        {
            if (string.IsNullOrEmpty(Data)) throw new ArgumentNullException("Data");

            // Load the XML document from the Base64-encoded string
            byte[] data = Convert.FromBase64String(Data);
            string xmlContent = Encoding.UTF8.GetString(data);
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlContent);

            // Decrypt the XML document
            DecryptXmlElement(xmlDoc);

            return xmlDoc;
        }

        private string GetKeysFolder(FentevoApplications fentevoApplication)
        {
            string certificateFolder = Path.Combine(JDirectory.GetDefaultFentevoAppDataFolder(true, fentevoApplication), ".rsakeys");

            //! Check if the directory exists
            if (!Directory.Exists(certificateFolder))
            {
                Console.WriteLine("Create dir " + certificateFolder);
                Directory.CreateDirectory(certificateFolder);
            }
            return certificateFolder;
        }

        /// <summary>
        /// Serialises the data to JSON and Base64 inside an XML envelope, encrypts the Message
        /// element, then Base64-encodes the whole XML into a new envelope. DecryptFromCloudMessage
        /// reverses this, layer by layer.
        /// </summary>
        public CloudMessageEnvelope EncryptToCloudMessage<T>(T data)
        {
            var rawString = System.Text.Json.JsonSerializer.Serialize(data);

            string innerMessage = Convert.ToBase64String(Encoding.UTF8.GetBytes(rawString));
            var envelope = new CloudMessageEnvelope()
            {
                Message = innerMessage
            };

            var writer = new StringWriter();
            var serializer = new XmlSerializer(typeof(CloudMessageEnvelope));
            serializer.Serialize(writer, envelope);
            var xmlString = writer.GetStringBuilder().ToString();

            var xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(xmlString);
            // The EncryptedData Id is fixed, so the DataReference always points to
            // "#EncryptedData".
            EncryptXmlElement(xmlDoc, "//CloudMessageEnvelope/Message", "EncryptedData");

            string docString = xmlDoc.OuterXml;
            var encryptedEnvelope = new CloudMessageEnvelope()
            {
                Message = Convert.ToBase64String(Encoding.UTF8.GetBytes(docString))
            };

            return encryptedEnvelope;
        }

        public string EncryptToCloudMessageString<T>(T data)
        {
            var encrypted = EncryptToCloudMessage(data);
            var strEncrypted = System.Text.Json.JsonSerializer.Serialize(encrypted);
            return strEncrypted;
        }

        /// <summary>
        /// Throws on a missing message, bad Base64, a key mismatch, or a Message element that is
        /// missing after decryption. Deserialize can return null for the JSON literal null.
        /// </summary>
        public T DecryptFromCloudMessage<T>(CloudMessageEnvelope publicEnvelope) where T : new()
        {
            if (publicEnvelope == null)
            {
                throw new ArgumentNullException("Missing or incomplet message envelope: publicEnvelope");
            }

            if (string.IsNullOrEmpty(publicEnvelope.Message))
            {
                throw new ArgumentNullException("Missing or incomplet message: Message");
            }

            var xmllDoc = DecryptXmlEnvelope(publicEnvelope.Message);

            var sessionKeyElement = xmllDoc.SelectSingleNode("//CloudMessageEnvelope/Message") as XmlElement;
            if (sessionKeyElement == null)
            {
                throw new ArgumentNullException("//CloudMessageEnvelope/Message");
            }

            byte[] decryptedData = Convert.FromBase64String(sessionKeyElement.InnerText);
            string decryptedJson = Encoding.UTF8.GetString(decryptedData);

            var decryptedMessage = System.Text.Json.JsonSerializer.Deserialize<T>(decryptedJson);

            return decryptedMessage;
        }

        public T DecryptFromString<T>(string publicString) where T : new()
        {
            if (string.IsNullOrEmpty(publicString))
            {
                throw new ArgumentNullException("publicString");
            }

            var encrypted = System.Text.Json.JsonSerializer.Deserialize<CloudMessageEnvelope>(publicString);
            if (encrypted == null)
            {
                throw new ArgumentException("Unable o deserialize into CloudMessageEnvelope");
            }

            return DecryptFromCloudMessage<T>(encrypted);
        }

        public byte[] SignData(byte[] data)
        {
            // Uses SHA-256 with PSS padding; VerifySignature must use the same settings.
            return _rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
        }

        public bool VerifySignature(byte[] signature, byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                throw new ArgumentException("Missing data, data");
            }
            return _rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pss);
        }
#if !NET
        // .NET Framework has no PEM import/export: BouncyCastle reads and writes the same PEM blocks
        // (PKCS#1 "RSA PRIVATE KEY"/"RSA PUBLIC KEY" written, PKCS#1, PKCS#8 and X.509 "PUBLIC KEY" read).
        private static RSAParameters PemToRsaParameters(string pemKey)
        {
            object key = new Org.BouncyCastle.OpenSsl.PemReader(new StringReader(pemKey)).ReadObject();
            if (key is Org.BouncyCastle.Crypto.AsymmetricCipherKeyPair pair)
                key = pair.Private;
            if (key is Org.BouncyCastle.Crypto.Parameters.RsaPrivateCrtKeyParameters privateKey)
                return Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(privateKey);
            if (key is Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters publicKey)
                return Org.BouncyCastle.Security.DotNetUtilities.ToRSAParameters(publicKey);
            throw new CryptographicException("No RSA key in the PEM text");
        }

        private static string RsaParametersToPem(RSAParameters parameters, bool includePrivate)
        {
            StringWriter text = new StringWriter();
            Org.BouncyCastle.OpenSsl.PemWriter writer = new Org.BouncyCastle.OpenSsl.PemWriter(text);
            if (includePrivate)
                writer.WriteObject(Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(parameters).Private);
            else
                writer.WriteObject(new Org.BouncyCastle.Utilities.IO.Pem.PemObject("RSA PUBLIC KEY",
                    new Org.BouncyCastle.Asn1.X509.RsaPublicKeyStructure(new Org.BouncyCastle.Math.BigInteger(1, parameters.Modulus),
                        new Org.BouncyCastle.Math.BigInteger(1, parameters.Exponent)).GetDerEncoded()));
            writer.Writer.Flush();
            return text.ToString().TrimEnd();
        }
#endif
    }
}
