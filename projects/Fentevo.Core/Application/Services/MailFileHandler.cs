/*
 * Stores and reloads the files of a mail: the raw .eml message, an optional .html body and its
 * attachments. All of them sit in one folder per mail, laid out as
 * AssetsDirectory/{MailType}s/yyyy_MM/dd/{zero-padded id}. An instance is built for a mail being
 * saved and creates that folder. The static members find the folder again, from MailStoragePath
 * when it is set and otherwise by rebuilding the same layout, and read files back. They return
 * null for files that do not exist.
 */
using Fentevo.Application.Managers;
using Fentevo.DomainMaps;
using Fentevo.Domain.Mail;
using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Fentevo.Application.Services
{
    public class MailFileHandler
    {
        /// <summary>
        /// Attachment extensions without the leading dot. Matching ignores case because of
        /// OrdinalIgnoreCase.
        /// </summary>
        private static readonly HashSet<string> _allowedExtensions = new(StringComparer.OrdinalIgnoreCase)
        {
            "pdf", "doc", "docx", "rtf", "txt", "md", "log", "eml", "msg", "html", "htm",
            "mp4", "m4a", "mov", "dot", "dotx", "xls", "xlsx", "csv", "xml", "xlt", "xltx", "ppt", "pptx",
            "pot", "potx", "jpg", "jpeg", "png", "gif", "svg", "bmp", "heic", "zip", "7z", "rar",
            "odt", "ods", "odp", "odg", "ics", "db3", "db", "jaa", "jsk", "evtx", "pcap", "rdp", "ovpn", "w-1"
        };

        private readonly string _storagePath;
        private readonly string _objectId;

        public MailFileHandler(int objectId, MailBase mail)
        {
            _objectId = PadifyId(objectId);
            // Example: a mail of type "ReceivedMail" moved on 5 March 2024 with id 42 gets the
            // folder ReceivedMails/2024_03/05/0000000042. GetStoragePath must build the same path
            // for reads to find it.
            _storagePath = Path.Combine(CodeksConfigManager.AssetsDirectory, mail.MailType + "s", mail.TransferredOn.ToString("yyyy_MM"), mail.TransferredOn.ToString("dd"), _objectId);

            _ = Directory.CreateDirectory(_storagePath);
        }

        /// <summary>
        /// Each part is optional: a null message or an empty HTML string writes nothing. Existing
        /// files of the same name are overwritten. The folder path is returned so the caller can
        /// store it.
        /// </summary>
        public string SaveFilesAndReturnStoragePath(byte[] mailMessage, string mailHtmlContent = null)
        {
            if (mailMessage != null) File.WriteAllBytes(Path.Combine(_storagePath, $"{_objectId}.eml"), mailMessage);
            if (!string.IsNullOrEmpty(mailHtmlContent)) File.WriteAllText(Path.Combine(_storagePath, $"{_objectId}.html"), mailHtmlContent, Encoding.UTF8);
            return _storagePath;
        }

        /// <summary>
        /// Checks run in a fixed order: content present, extension allowed, name valid. On failure,
        /// result holds a reason that starts with a space, for appending to a message. On success
        /// it holds the file name. A file with the same name in the folder is overwritten.
        /// </summary>
        public bool TrySaveAttachment(string attachmentFileName, byte[] attachmentContent, out string result)
        {
            if (attachmentContent == null)
            {
                result = " (file content is null)";
                return false;
            }

            if (!IsAttachmentAllowed(attachmentFileName))
            {
                result = " (file format not allowed)";
                return false;
            }

            if (!JDirectory.IsValidFileName(attachmentFileName))
            {
                result = " (file name not valid)";
                return false;
            }

            File.WriteAllBytes(Path.Combine(_storagePath, attachmentFileName), attachmentContent);
            result = attachmentFileName;
            return true;
        }

        public static bool IsAttachmentAllowed(string fileName)
        {
            try
            {
                string extension = Path.GetExtension(fileName);
                if (string.IsNullOrEmpty(extension)) { return false; }
                // Drops the dot, so "Report.PDF" becomes "pdf". Only the last extension counts:
                // "a.tar.gz" is checked as "gz" and is rejected.
                string ext = extension[1..].ToLower();
                return _allowedExtensions.Contains(ext);
            }
            catch (ArgumentException)
            {  // invalid path
                return false;
            }
        }

        /// <summary>
        /// Example: 42 becomes "0000000042". The largest int has 10 digits, so positive ids never
        /// exceed the width.
        /// </summary>
        private static string PadifyId(int id) => id.ToString().PadLeft(10, '0');

        public static string GetMessageFileName(MailBase mail) =>
            Path.Combine(MailFileHandler.GetStoragePath(mail), $"{PadifyId(mail.Id)}.eml");

        /// <summary>
        /// A stored MailStoragePath wins. Otherwise the path is rebuilt from MailType,
        /// TransferredOn and Id exactly as the constructor builds it.
        /// </summary>
        public static string GetStoragePath(MailBase mail) =>
            !string.IsNullOrEmpty(mail.MailStoragePath) ? mail.MailStoragePath : Path.Combine(CodeksConfigManager.AssetsDirectory, mail.MailType + "s", mail.TransferredOn.ToString("yyyy_MM"), mail.TransferredOn.ToString("dd"), PadifyId(mail.Id));

        public static string GetMailHtmlContent(MailBase mail)
        {
            string fileName = Path.Combine(MailFileHandler.GetStoragePath(mail), $"{PadifyId(mail.Id)}.html");
            return File.Exists(fileName) ? File.ReadAllText(fileName, Encoding.UTF8) : null;
        }

        public static byte[] GetMailMessage(MailBase mail)
        {
            string fileName = Path.Combine(MailFileHandler.GetStoragePath(mail), $"{PadifyId(mail.Id)}.eml");
            return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
        }

        public static byte[] GetReceivedMailAttachmentContent(ReceivedMailAttachment attachment)
        {
            var mail = ReceivedMailMap.Select(attachment.ReceivedMailId);
            string fileName = Path.Combine(MailFileHandler.GetStoragePath(mail), attachment.FileName);
            return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
        }

        public static byte[] GetSentMailAttachmentContent(SentMailAttachment attachment)
        {
            var mail = SentMailMap.Select(attachment.SentMailId);
            string fileName = Path.Combine(MailFileHandler.GetStoragePath(mail), attachment.FileName);
            return File.Exists(fileName) ? File.ReadAllBytes(fileName) : null;
        }

        /// <summary>
        /// Uses ??= so only missing parts are read from disk; content already on the object is
        /// kept.
        /// </summary>
        public static void GetMailMessageAndHtmlContent<T>(ref T mail) where T : MailBase
        {
            mail.HtmlContent ??= MailFileHandler.GetMailHtmlContent(mail);
            mail.Message ??= MailFileHandler.GetMailMessage(mail);
        }
    }
}
