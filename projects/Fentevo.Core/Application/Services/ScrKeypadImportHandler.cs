/*
 * Moves screen keypads in and out as portable files and reads the files stored in keypad folders.
 * A keypad is prepared by Export, which makes a copy with ids cleared and its button images and
 * sounds embedded as Base64. Serialize turns it into XML and Encrypt encrypts it. Loading runs the
 * other way: Decrypt, then Deserialize, then Import, which saves the keypad through
 * ScreenKeypadsRepository and writes the embedded files back. Single-file read and write failures
 * are logged and skipped instead of thrown.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;

namespace Fentevo.Application.Services
{
    public class ScrKeypadImportHandler
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ScrKeypadImportHandler), "");

        /// <summary>
        /// Encrypt and Decrypt both use this one key, so a file only decrypts with the same key
        /// bytes that encrypted it.
        /// </summary>
        private static readonly byte[] Key = {
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00,
                            0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00
                        };

        /// <summary>
        /// Reads the whole input stream into memory from its current position, then hands the bytes
        /// to Crypto.JEncryptAES. The result is a new MemoryStream positioned at its start.
        /// </summary>
        public static Stream Encrypt(Stream message)
        {
            Byte[] input;

            using (MemoryStream ms = new MemoryStream())
            {
                message.CopyTo(ms);
                input = ms.ToArray();
            }

            Byte[] encrypted = Crypto.JEncryptAES(input, Key);

            return new MemoryStream(encrypted);
        }

        /// <summary>
        /// Mirror of Encrypt: it buffers the whole stream and returns the decrypted bytes as a new
        /// stream at position 0.
        /// </summary>
        public static Stream Decrypt(Stream message)
        {
            Byte[] input;

            using (MemoryStream ms = new MemoryStream())
            {
                message.CopyTo(ms);
                input = ms.ToArray();
            }

            Byte[] decrypted = Crypto.JDecryptAES(input, Key);

            return new MemoryStream(decrypted);
        }

        public static Stream Serialize(ScrKeypad keypad)
        {
            Byte[] output;

            using (MemoryStream ms = new MemoryStream())
            {
                using (var sw = new StreamWriter(ms, Encoding.UTF8))
                {
                    var ns = new XmlSerializerNamespaces();
                    // An empty prefix mapped to an empty namespace keeps the serializer from
                    // adding the default xsi and xsd namespace declarations to the root element.
                    ns.Add(string.Empty, string.Empty);
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(ScrKeypad), string.Empty);
                    xmlSerializer.Serialize(sw, keypad, ns);
                    output = ms.ToArray();
                }
            }

            return new MemoryStream(output);
        }

        /// <summary>
        /// Returns null if the XML deserializes to something that is not a ScrKeypad.
        /// </summary>
        public static ScrKeypad Deserialize(Stream stream)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(ScrKeypad), string.Empty);
            var result = xmlSerializer.Deserialize(stream) as ScrKeypad;
            return result;
        }

        /// <summary>
        /// Works on a clone, so the keypad passed in keeps its ids and file lists. Each image or
        /// sound name is read at most once, because a name already in the list is skipped. Files
        /// that cannot be read are logged by ReadFile and left out, and the export still succeeds.
        /// </summary>
        public static ScrKeypad Export(ScrKeypad keypad)
        {
            // deep copy
            var clone = keypad.Clone();

            // reset the line identifiers
            clone.Id = 0;

            // load images and sounds
            foreach (ScrKeypadButton button in clone.Buttons)
            {
                button.Id = 0;

                foreach (var action in button.Actions)
                {
                    action.Id = 0;
                }

                if (!string.IsNullOrEmpty(button.ImageName) && !clone.KeypadImages.Any(i => i.Name == button.ImageName))
                {
                    FileContainer file = ReadFile(CodeksConfigManager.KeypadImagesDirectory, button.ImageName);
                    if (file != null)
                    {
                        clone.KeypadImages.Add(file);
                    }
                }

                if (!string.IsNullOrEmpty(button.ImageAName) && !clone.KeypadImages.Any(i => i.Name == button.ImageAName))
                {
                    FileContainer file = ReadFile(CodeksConfigManager.KeypadImagesDirectory, button.ImageAName);
                    if (file != null)
                    {
                        clone.KeypadImages.Add(file);
                    }
                }

                if (!string.IsNullOrEmpty(button.ImageBName) && !clone.KeypadImages.Any(i => i.Name == button.ImageBName))
                {
                    FileContainer file = ReadFile(CodeksConfigManager.KeypadImagesDirectory, button.ImageBName);
                    if (file != null)
                    {
                        clone.KeypadImages.Add(file);
                    }
                }

                if (!string.IsNullOrEmpty(button.ImageCName) && !clone.KeypadImages.Any(i => i.Name == button.ImageCName))
                {
                    FileContainer file = ReadFile(CodeksConfigManager.KeypadImagesDirectory, button.ImageCName);
                    if (file != null)
                    {
                        clone.KeypadImages.Add(file);
                    }
                }

                if (!string.IsNullOrEmpty(button.SoundName) && !clone.KeypadSounds.Any(i => i.Name == button.SoundName))
                {
                    FileContainer file = ReadFile(CodeksConfigManager.KeypadSoundsDirectory, button.SoundName);
                    if (file != null)
                    {
                        clone.KeypadSounds.Add(file);
                    }
                }
            }

            return clone;
        }

        /// <summary>
        /// Mutates the keypad passed in by zeroing its ids before saving. It returns whatever
        /// ScreenKeypadsRepository.Save returns. The embedded files are written after the save and
        /// overwrite same-named files. A failed write is only logged, so the result is returned
        /// even if some images or sounds are missing.
        /// </summary>
        public static int Import(ScrKeypad keypad)
        {
            keypad.Id = 0;

            foreach (var button in keypad.Buttons)
            {
                button.Id = 0;
                foreach (var action in button.Actions)
                {
                    action.Id = 0;
                }
            }

            int result = ScreenKeypadsRepository.Save(keypad.Id, keypad.KeypadName, keypad.DisplayRes, keypad.Buttons);

            foreach (FileContainer file in keypad.KeypadImages)
            {
                WriteFile(CodeksConfigManager.KeypadImagesDirectory, file);
            }

            foreach (FileContainer file in keypad.KeypadSounds)
            {
                WriteFile(CodeksConfigManager.KeypadSoundsDirectory, file);
            }

            return result;
        }

        /// <summary>
        /// Returns null on any failure after logging it. The stored Name is the bare file name from
        /// the combined path, and Contents is Base64 so it fits into the XML.
        /// </summary>
        private static FileContainer ReadFile(string directory, string name)
        {
            FileContainer file = null;

            try
            {
                string path = JDirectory.SafePathCombine(directory, name);
                byte[] contents = File.ReadAllBytes(path);

                file = new FileContainer()
                {
                    Name = Path.GetFileName(path),
                    Contents = Convert.ToBase64String(contents)
                };
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to read file: {name}", ex.Message);
            }

            return file;
        }

        /// <summary>
        /// Decodes the Base64 contents and writes them. A bad path or bad Base64 is logged and the
        /// file is skipped.
        /// </summary>
        private static void WriteFile(string directory, FileContainer file)
        {
            try
            {
                string path = JDirectory.SafePathCombine(directory, file.Name);
                byte[] contents = Convert.FromBase64String(file.Contents);

                File.WriteAllBytes(path, contents);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to write file: {file.Name}", ex.Message);
            }
        }

        /// <summary>
        /// Loads every top-level *.jsk file, keyed by file name. A keypad with a non-empty
        /// SystemGUIDs list is included only if that list holds this system's GUID. An empty list
        /// means it is offered on every system.
        /// </summary>
        public static Dictionary<string, ScrKeypad> GetCustomKeypadFiles()
        {
            var result = new Dictionary<string, ScrKeypad>();

            try
            {
                string[] filePaths = Directory.GetFiles(CodeksConfigManager.CustomKeypadsDirectory, "*.jsk", SearchOption.TopDirectoryOnly);
                foreach (string filePath in filePaths)
                {
                    try
                    {
                        using var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                        using var encryptionStream = ScrKeypadImportHandler.Decrypt(fileStream);

                        ScrKeypad obj = ScrKeypadImportHandler.Deserialize(encryptionStream);

                        // If Deserialize returned null, this line throws and the per-file catch
                        // logs the file and moves on.
                        if (obj.SystemGUIDs.Count > 0)
                        {
                            if (!obj.SystemGUIDs.Contains(CodeksConfigManager.SystemGUID))
                            {
                                continue;
                            }
                        }

                        string fileName = Path.GetFileName(filePath);
                        result.Add(fileName, obj);
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to load file: {filePath}", ex.Message);
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                // Access and IO failures on the listing are logged and an empty dictionary is
                // returned. Any other exception is logged and rethrown.
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to retrieve directory listing: {CodeksConfigManager.CustomKeypadsDirectory}", ex.Message);
            }
            catch (IOException ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to retrieve directory listing: {CodeksConfigManager.CustomKeypadsDirectory}", ex.Message);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to retrieve directory listing: {CodeksConfigManager.CustomKeypadsDirectory}", ex.Message);
                throw;
            }

            return result;
        }

        /// <summary>
        /// Same listing pattern as GetCustomKeypadFiles, but it returns raw bytes with no
        /// decryption. Files that fail to read are logged and left out.
        /// </summary>
        public static Dictionary<string, byte[]> GetFiles(string path, string searchPattern)
        {
            var result = new Dictionary<string, byte[]>();

            try
            {
                string[] filePaths = Directory.GetFiles(path, searchPattern, SearchOption.TopDirectoryOnly);
                foreach (string filePath in filePaths)
                {
                    try
                    {
                        string fileName = Path.GetFileName(filePath);
                        byte[] fileContents = File.ReadAllBytes(filePath);

                        result.Add(fileName, fileContents);
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to load file: {filePath}", ex.Message);
                    }
                }
            }
            catch (UnauthorizedAccessException ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to retrieve directory listing: {path}", ex.Message);
            }
            catch (IOException ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to retrieve directory listing: {path}", ex.Message);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.SYSTEM_EXCEPTION, $"Failed to retrieve directory listing: {path}", ex.Message);
                throw;
            }

            return result;
        }
    }
}
