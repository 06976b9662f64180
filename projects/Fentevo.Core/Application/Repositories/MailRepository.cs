using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.Domain.Mail;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using MimeKit;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Sent and received mails with their attachments. A mail's raw message, HTML body and attachment
    /// contents live in the database (older rows) or, once MailStoragePath is set, in its storage
    /// folder (MailFileHandler); a mail with a storage path is saved without them. Deleted and
    /// archived mails keep their rows with DeletedOn / ArchivedOn set.
    /// </summary>
    public class MailRepository
    {
        private static DbMapParameter Param(string name, DbType type, object value)
        {
            return new DbMapParameter { Name = name, ParamType = type, Value = value };
        }

        private static string P(string name) => DBManager.DbParamChar + name;

        /// <summary>A mail entity from a MIME message: addresses, subject, bodies, the raw message and its attachments (inline parts with a content id too).</summary>
        public static T CreateFromMimeMessage<T>(MimeMessage message) where T : MailBase, new()
        {
            var mail = new T
            {
                Status = MailStatus.New,
                TransferredOn = DateTime.Now,
                SentDate = message.Date == DateTimeOffset.MinValue ? DateTime.Now : message.Date.LocalDateTime,
                Sender = message.From?.ToString(),
                MailTo = message.To?.ToString(),
                MailCc = message.Cc?.ToString(),
                Subject = message.Subject,
                TextContent = message.TextBody,
                HtmlContent = message.HtmlBody,
                Attachments = new List<ReceivedMailAttachment>(),
            };
            using (var stream = new MemoryStream())
            {
                message.WriteTo(stream);
                mail.Message = stream.ToArray();
            }

            var parts = message.Attachments.OfType<MimePart>()
                .Concat(message.BodyParts.OfType<MimePart>().Where(p => !string.IsNullOrEmpty(p.ContentId) && !p.IsAttachment))
                .Distinct();
            int index = 0;
            foreach (var part in parts)
            {
                using var content = new MemoryStream();
                part.Content?.DecodeTo(content);
                index++;
                mail.Attachments.Add(new ReceivedMailAttachment
                {
                    ContentId = part.ContentId,
                    FileName = part.FileName ?? (MimeTypes.TryGetExtension(part.ContentType.MimeType, out string extension) ? "part" + index + extension : "part" + index),
                    MimeType = part.ContentType.MimeType,
                    Content = content.ToArray(),
                });
            }
            mail.AttachmentCount = mail.Attachments.Count;
            return mail;
        }

        /// <summary>Inserts (Id 0) or updates the mail and returns its id; with a storage path its contents are not written to the row.</summary>
        private static int Save<T>(T mail, Func<T, int> insert, Func<T, int> update) where T : MailBase
        {
            byte[] message = mail.Message;
            string html = mail.HtmlContent;
            if (!string.IsNullOrEmpty(mail.MailStoragePath))
            {
                mail.Message = null;
                mail.HtmlContent = null;
            }
            try
            {
                if (mail.Id == 0)
                    return insert(mail);
                update(mail);
                return mail.Id;
            }
            finally
            {
                mail.Message = message;
                mail.HtmlContent = html;
            }
        }

        private static T WithContent<T>(T mail) where T : MailBase
        {
            if (mail != null && !string.IsNullOrEmpty(mail.MailStoragePath))
                MailFileHandler.GetMailMessageAndHtmlContent(ref mail);
            return mail;
        }

        /// <summary>Deletes the mail's row and its folder (the caller removes its attachment rows).</summary>
        private static void DeleteFolder(MailBase mail)
        {
            if (!string.IsNullOrEmpty(mail.MailStoragePath) && Directory.Exists(mail.MailStoragePath))
                Directory.Delete(mail.MailStoragePath, true);
        }

        #region Sent

        public static int SaveSent(SentMail mail) => Save(mail, SentMailMap.Insert, SentMailMap.Update);

        /// <summary>The sent mail with its message and HTML body, or null.</summary>
        public static SentMail GetSent(int id) => WithContent(SentMailMap.Select(id));

        /// <summary>All sent mails as stored (rows only).</summary>
        public static List<SentMail> GetAllSent() => SentMailMap.SelectAllWhere("ORDER BY Id", null);

        public static List<SentMail> GetSentByStatus(MailStatus status)
        {
            return SentMailMap.SelectAllWhere("WHERE Status = " + P("status") + " ORDER BY Id", new List<DbMapParameter> { Param("status", DbType.Int32, (int)status) });
        }

        /// <summary>The sent mail's attachments as stored (their contents only where the database holds them).</summary>
        public static List<SentMailAttachment> GetSentMailAttachments(int sentMailId)
        {
            return SentMailAttachmentMap.SelectAllWhere("WHERE SentMailId = " + P("mailId") + " ORDER BY Id", new List<DbMapParameter> { Param("mailId", DbType.Int32, sentMailId) });
        }

        /// <summary>The attachment with its content (from the database or the mail's folder), or null.</summary>
        public static SentMailAttachment GetSentMailAttachmentById(int id)
        {
            var attachment = SentMailAttachmentMap.Select(id);
            if (attachment != null && attachment.Content == null)
                attachment.Content = MailFileHandler.GetSentMailAttachmentContent(attachment);
            return attachment;
        }

        /// <summary>Deletes the sent mail with its attachments and folder; returns the number of mail rows removed.</summary>
        public static int DeleteSent(SentMail mail)
        {
            SentMailAttachmentMap.DeleteAllWhere("WHERE SentMailId = " + P("mailId"), new List<DbMapParameter> { Param("mailId", DbType.Int32, mail.Id) });
            int deleted = SentMailMap.Delete(mail);
            DeleteFolder(mail);
            return deleted;
        }

        #endregion

        #region Received

        public static int SaveReceived(ReceivedMail mail) => Save(mail, ReceivedMailMap.Insert, ReceivedMailMap.Update);

        /// <summary>The received mail with its message and HTML body, or null.</summary>
        public static ReceivedMail GetReceived(int id) => WithContent(ReceivedMailMap.Select(id));

        /// <summary>All received mails as stored (rows only).</summary>
        public static List<ReceivedMail> GetAllReceived() => ReceivedMailMap.SelectAllWhere("ORDER BY Id", null);

        /// <summary>The received mail's attachments as stored (their contents only where the database holds them).</summary>
        public static List<ReceivedMailAttachment> GetReceivedMailAttachments(int receivedMailId)
        {
            return ReceivedMailAttachmentMap.SelectAllWhere("WHERE ReceivedMailId = " + P("mailId") + " ORDER BY Id", new List<DbMapParameter> { Param("mailId", DbType.Int32, receivedMailId) });
        }

        public static List<ReceivedMailAttachment> GetMailAttachments(int receivedMailId) => GetReceivedMailAttachments(receivedMailId);

        /// <summary>The attachment with its content (from the database or the mail's folder), or null.</summary>
        public static ReceivedMailAttachment GetReceivedMailAttachmentById(int id)
        {
            var attachment = ReceivedMailAttachmentMap.Select(id);
            if (attachment != null && attachment.Content == null)
                attachment.Content = MailFileHandler.GetReceivedMailAttachmentContent(attachment);
            return attachment;
        }

        /// <summary>
        /// The content of the mail's part with this content id (as an HTML body names it, "cid:..."
        /// unless <paramref name="parsed"/>), or an empty stream.
        /// </summary>
        public static Stream GetReceivedMailAttachment(int mailId, string cid, bool parsed)
        {
            string contentId = cid ?? string.Empty;
            if (!parsed)
            {
                if (contentId.StartsWith("cid:", StringComparison.OrdinalIgnoreCase))
                    contentId = contentId.Substring(4);
                contentId = contentId.Trim().Trim('<', '>');
            }
            var attachment = GetReceivedMailAttachments(mailId).FirstOrDefault(a => string.Equals((a.ContentId ?? string.Empty).Trim('<', '>'), contentId, StringComparison.OrdinalIgnoreCase));
            if (attachment == null)
                return new MemoryStream();
            byte[] content = attachment.Content ?? MailFileHandler.GetReceivedMailAttachmentContent(attachment);
            return new MemoryStream(content ?? Array.Empty<byte>());
        }

        public static Stream GetMailAttachment(int mailId, string cid, bool parsed) => GetReceivedMailAttachment(mailId, cid, parsed);

        /// <summary>The received mails of a work task, newest first, one page.</summary>
        public static List<ReceivedMail> GetReceivedPagedForWorkTask(int workTaskId, int start, int length)
        {
            return ReceivedMailMap.SlicedSelectAllWhere("WHERE WorkTaskId = " + P("workTaskId") + " AND DeletedOn = " + P("deletedOn") + " ORDER BY TransferredOn DESC, Id DESC",
                new List<DbMapParameter> { Param("workTaskId", DbType.Int32, workTaskId), Param("deletedOn", DBManager.DbDateType, DateTime.MinValue) }, length, start);
        }

        public static List<ReceivedMail> GetReceivedPaged(int start, int length, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search, out int totalCount, out int filteredCount)
        {
            totalCount = 0;
            filteredCount = 0;
            return GetReceivedPaged(start, length, columns, order, search, ref totalCount, ref filteredCount, false);
        }

        /// <summary>
        /// One page of the received mails that are not deleted (nor archived, unless
        /// <paramref name="includeArchived"/>). The general search looks in the sender, recipients,
        /// subject and text; the order is the requested one, newest first when none is given.
        /// </summary>
        public static List<ReceivedMail> GetReceivedPaged(int start, int length, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search,
            ref int totalCount, ref int filteredCount, bool includeArchived)
        {
            string baseConditions = "WHERE DeletedOn = " + P("deletedOn") + (includeArchived ? string.Empty : " AND ArchivedOn = " + P("archivedOn"));
            List<DbMapParameter> BaseParameters() => includeArchived
                ? new List<DbMapParameter> { Param("deletedOn", DBManager.DbDateType, DateTime.MinValue) }
                : new List<DbMapParameter> { Param("deletedOn", DBManager.DbDateType, DateTime.MinValue), Param("archivedOn", DBManager.DbDateType, DateTime.MinValue) };

            var columnDictionary = ReceivedMailMap.SelectProperties.Split(',').Select(c => c.Trim()).Distinct().ToDictionary(c => c, c => c);
            var parameters = BaseParameters();
            string conditions = baseConditions + DBManager.GetWhereStringFromDatatablesRequest(columns, search, new List<string> { "COALESCE(Sender, '')", "COALESCE(MailTo, '')", "COALESCE(Subject, '')", "COALESCE(TextContent, '')" }, columnDictionary, parameters);

            string select = ReceivedMailMap.SelectProperties;
            string orderBy = order == null || order.Length == 0
                ? "\nORDER BY TransferredOn DESC, Id DESC"
                : "\n" + DBManager.GetOrderStringFromDatatablesRequest(columns, order, columnDictionary, ref select);

            totalCount = ReceivedMailMap.Count(baseConditions, BaseParameters());
            filteredCount = ReceivedMailMap.Count(conditions, parameters);
            return ReceivedMailMap.SlicedSelectAllWhere(conditions + orderBy, parameters, length, start);
        }

        /// <summary>Deletes the received mail with its attachments and folder; returns the number of mail rows removed.</summary>
        public static int DeleteReceived(ReceivedMail mail)
        {
            ReceivedMailAttachmentMap.DeleteAllWhere("WHERE ReceivedMailId = " + P("mailId"), new List<DbMapParameter> { Param("mailId", DbType.Int32, mail.Id) });
            int deleted = ReceivedMailMap.Delete(mail);
            DeleteFolder(mail);
            return deleted;
        }

        #endregion
    }
}
