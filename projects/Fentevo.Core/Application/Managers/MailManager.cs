/*
 * Sends and receives mail through MailKit. Send builds a MimeMessage and stores it as a database
 * row plus files, and SyncSent later reloads each stored file and delivers it over SMTP.
 * SyncReceived pulls POP3 messages in batches and saves each one with its attachments inside its
 * own transaction. Server settings, sender, batch size and the OAuth switch are static properties
 * that callers must set before these calls, and two semaphores keep each sync to one running
 * instance. When OAuth is enabled, authentication uses Google credentials that are stored
 * encrypted in settings and refreshed after an authentication failure.
 */
#nullable disable warnings

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using MailKit;
using MailKit.Net.Pop3;
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MimeKit.Utils;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.Domain.Mail;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Ganss.Xss;
using System.Net.Security;
using System.Net.Sockets;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Auth.OAuth2.Flows;
using System.Threading;
using Google.Apis.Auth.OAuth2.Responses;
using Fentevo.Application.Repositories.TA;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// All state here is static and shared by every caller, so changing a property affects every
    /// later send or sync in the process.
    /// </summary>
    public static class MailManager
    {
        /// <summary>
        /// Shared by every Sanitize call; the static constructor configures it once and it is never
        /// replaced.
        /// </summary>
        private static readonly HtmlSanitizer sanitizer;

        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(MailManager), "");
        /// <summary>
        /// Capacity of one: SyncReceived returns early when the count is 0 and otherwise holds it
        /// until its finally block releases it.
        /// </summary>
        private static SemaphoreSlim SyncReceivedSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Same single-instance guard as above, used by SyncSent.
        /// </summary>
        private static SemaphoreSlim SyncSentSemaphore = new SemaphoreSlim(1, 1);

        #region Properties

        /// <summary>
        /// The POP3 server for SyncReceived, which can be set but not read from outside; a null
        /// value or a blank Host makes SyncReceived return without doing anything.
        /// </summary>
        public static MailServerInfo Pop3 { private get; set; }
        /// <summary>
        /// The default SMTP server for SyncSent and for SendImmediately when no server is passed;
        /// its Username is the one passed to OAuth authentication in Test, SendImmediately and
        /// SyncSent.
        /// </summary>
        public static MailServerInfo Smtp { private get; set; }
        /// <summary>
        /// The default From address: SendImmediately adds it when a message has none, Send clones
        /// it for each new message, and GenerateContentId uses its domain.
        /// </summary>
        public static MailboxAddress Sender { get; set; }
        /// <summary>
        /// When set, this address is added as Bcc to every message built by Send; null adds none.
        /// </summary>
        public static InternetAddress SentMailBcc { get; set; } = null;
        /// <summary>
        /// Upper limit on messages fetched per POP3 connection; with 250 waiting and a size of 100,
        /// one pass fetches indexes 0 to 99, and a size of 0 fetches nothing, which ends the loop.
        /// </summary>
        public static int SyncReceivedBatchSize { get; set; }
        /// <summary>
        /// When true, SyncReceived deletes each fetched batch and reconnects for the next; when
        /// false, a single batch is read per call and messages stay on the server.
        /// </summary>
        public static bool DeleteFromServer { get; set; }
        /// <summary>
        /// 10485760 is 10 × 1024 × 1024 bytes.
        /// </summary>
        public static int MaxAttachmentSize { get; set; } = 10485760;
        /// <summary>
        /// Switches every connect path here from username and password to OAuth;
        /// OAuthGmail_isEnabled sets it from the settings.
        /// </summary>
        public static bool OAuthGmail_AuthenticationEnabled { get; set; }

        // email adress used when authenticating with OAuth2 in Gmail.
        // this email will determine what account will be used for sending/receiving emails.
        public static string OAuthGmail_username { get; set; }

        #endregion

        /// <summary>
        /// Runs once before the class is first used, so the sanitizer is configured before any
        /// Sanitize call.
        /// </summary>
        static MailManager()
        {
            sanitizer = new HtmlSanitizer();
            sanitizer.RemovingAttribute += OnSanitize_RemovingAttribute;
            sanitizer.AllowedAttributes.Remove("action");
            sanitizer.AllowedAttributes.Remove("background");
            sanitizer.AllowedAttributes.Remove("dynsrc");
            sanitizer.AllowedAttributes.Remove("lowsrc");
            // Taking src off the allowed list makes the sanitizer remove every src attribute and
            // raise RemovingAttribute for it, which lets OnSanitize_RemovingAttribute keep some of
            // them.
            sanitizer.AllowedAttributes.Remove("src");
        }
        /// <summary>
        /// Cancels the removal only when a src attribute's value starts with data:image, so
        /// embedded images survive while other src values, such as http URLs, are dropped. The
        /// comparison is case-sensitive, so a value starting with DATA:image is still removed.
        /// Removals of other attributes go ahead unchanged.
        /// </summary>
        private static void OnSanitize_RemovingAttribute(object sender, RemovingAttributeEventArgs removingAttributeEventArgs)
        {
            if (removingAttributeEventArgs.Attribute.Name == "src")
            {
                if (removingAttributeEventArgs.Attribute.Value.StartsWith("data:image"))
                {
                    removingAttributeEventArgs.Cancel = true;
                }
            }
        }

        #region Logging

        /// <summary>
        /// Each message goes both to the logger and to the system trace table; objectId ties the
        /// trace row to a mail record, with 0 when there is none.
        /// </summary>
        private static void Log(Message messageType, SystemTraceAction action, string message, int objectId = 0, Exception ex = null)
        {
            log.LogMessage(messageType, message, ex);
            SystemTraceRepository.SaveTraceMessage(action, message, objectId);
        }

        #endregion
        #region Send / SendImmediately / Test

        /// <summary>
        /// Uses a fresh client on each call to connect, authenticate if required, send the given
        /// message and disconnect. Returns true on success; any exception, including a server that
        /// lacks authentication support, is logged with the server and turned into false instead of
        /// propagating.
        /// </summary>
        public static async Task<bool> Test(MailServerInfo server, MimeMessage message)
        {   
            try
            {
                using (var client = new SmtpClient())
                {
                    await client.ConnectAsync(server.Host, server.Port, server.Options);

                    if (server.HasAuthentication)
                    {
                        // When the server needs credentials but did not advertise AUTH after
                        // connecting, sending is refused with NotSupportedException, and the catch
                        // turns that into a false result.
                        if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                        {
                            // The POP3 client argument is null because clientProtocol is smtp, so
                            // only the SMTP client is authenticated.
                            if (OAuthGmail_AuthenticationEnabled)
                            { await OAuthGmail_AuthenticateAsync(Smtp.Username, "smtp", client, null); }
                            else
                            { await client.AuthenticateAsync(server.Username, server.Password); }
                        }
                        else
                        { throw new NotSupportedException("The SMTP server does not support authentication."); }
                    }

                    await client.SendAsync(message);
                    // Passing true sends QUIT before the connection closes.
                    await client.DisconnectAsync(true);
                }

                // The write lock covers Log because SaveTraceMessage writes a row to the database.
                using (LockManager.Locker.WriteLock())
                {
                    Log(Message.Info, FentevoLib.Definitions.SystemTraceAction.EMail, "Sent test message using SMTP server " + server);
                }

                return true;
            }
            catch (Exception ex)
            {
                using (LockManager.Locker.WriteLock())
                {
                    Log(Message.Error, FentevoLib.Definitions.SystemTraceAction.EMail, "Error sending test message using SMTP server " + server, 0, ex);
                }

                return false;
            }
        }

        /// <summary>
        /// Delivers over the network at once and skips the database queue that Send and SyncSent
        /// use; smtpServer defaults to the static Smtp. Unlike Test, failures are not logged and
        /// show up only as a false result.
        /// </summary>
        public static async Task<bool> SendImmediately(MimeMessage message, MailServerInfo? smtpServer = null)
        {
            MailServerInfo server = smtpServer ?? Smtp;
            try
            {
                using (var client = new SmtpClient())
                {
                    // Sender is filled in only when the caller left From empty; this changes the
                    // caller's message object.
                    if (!message.From.Any())
                    {
                        message.From.Add(Sender);
                    }

                    await client.ConnectAsync(server.Host, server.Port, server.Options);
                    // Same authentication rule as Test: credentials are required only when
                    // HasAuthentication is set, and a server without AUTH support makes the call
                    // return false.
                    if (server.HasAuthentication)
                    {
                        if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                        {
                            if (OAuthGmail_AuthenticationEnabled)
                            { await OAuthGmail_AuthenticateAsync(Smtp.Username, "smtp", client, null); }
                            else
                            { await client.AuthenticateAsync(server.Username, server.Password); }
                        }
                        else
                        { throw new NotSupportedException("The SMTP server does not support authentication."); }
                    }

                    await client.SendAsync(message);
                    await client.DisconnectAsync(true);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Each path in attachments becomes a MailResource, and the message is queued through the
        /// list overload with no task or user link; with no attachments, params gives an empty
        /// array and so an empty list.
        /// </summary>
        public static void Send(string fromName, IEnumerable<string> to, string subject, string body, bool isHtml = false, params string[] attachments)
        {
            var mailResources = attachments.Select(file => new MailResource(file)).ToList();
            Send(fromName, to, subject, body, isHtml, mailResources);
        }

        /// <summary>
        /// Builds a MimeMessage from Sender, the recipient strings and the body, adds the
        /// resources, then passes it to the private Send, which stores it for SyncSent to deliver;
        /// nothing goes over the network here.
        /// </summary>
        public static void Send(string fromName, IEnumerable<string> to, string subject, string body, bool isHtml, List<MailResource> mailResources, int? workTaskId = null, int? userId = null)
        {
            // The clone keeps a name override from changing the shared static Sender.
            InternetAddress fromAddress = Sender.Clone();
            if (fromName != null) fromAddress.Name = fromName;

            List<InternetAddress> toAddresses = new List<InternetAddress>();
            // Recipients are de-duplicated by exact string and sorted, and strings that fail to
            // parse are dropped silently. For example, b@x, a@x, a@x and an unparseable string
            // give a To list of a@x then b@x, while A@x and a@x would both stay because Distinct
            // is case-sensitive.
            foreach (string item in to.Distinct().OrderBy(a => a))
            {
                if (InternetAddress.TryParse(item, out InternetAddress address))
                    toAddresses.Add(address);
            }

            BodyBuilder builder = new BodyBuilder();
            // Only one body part is set: isHtml chooses HTML or plain text, never both.
            if (isHtml) builder.HtmlBody = body;
            else builder.TextBody = body;

            // add attachments
            if (mailResources != null)
            {
                // A resource goes into LinkedResources when Linked, so the HTML body can refer to
                // it by cid, and into Attachments otherwise.
                foreach (MailResource mailResource in mailResources)
                {
                    AttachmentCollection attachments;
                    if (mailResource.Linked) attachments = builder.LinkedResources;
                    else attachments = builder.Attachments;

                    MimeEntity attachment = null;
                    // Content sources are tried in a fixed order (stream, bytes, ready-made MIME
                    // entity, file path), and the first one that is not null is used; the
                    // attachment name falls back to ContentId when FileName is null.
                    if (mailResource.ContentStream != null)
                    {
                        if (mailResource.ContentType != null)
                        {
                            attachment = attachments.Add(mailResource.FileName ?? mailResource.ContentId, mailResource.ContentStream, mailResource.ContentType);
                        }
                        else
                        {
                            attachment = attachments.Add(mailResource.FileName ?? mailResource.ContentId, mailResource.ContentStream);
                        }
                    }
                    else if (mailResource.ContentBytes != null)
                    {
                        if (mailResource.ContentType != null)
                        {
                            attachment = attachments.Add(mailResource.FileName ?? mailResource.ContentId, mailResource.ContentBytes, mailResource.ContentType);
                        }
                        else
                        {
                            attachment = attachments.Add(mailResource.FileName ?? mailResource.ContentId, mailResource.ContentBytes);
                        }
                    }
                    else if (mailResource.ContentEntity != null)
                    {
                        // A supplied entity is added as it is, so its own headers stay apart from
                        // ContentId and disposition, which are set below.
                        attachment = mailResource.ContentEntity;
                        attachments.Add(attachment);
                    }
                    else if (mailResource.FileName != null)
                    {
                        if (mailResource.ContentType != null)
                        {
                            // This overload loads the file from disk by its path, so the file must
                            // exist when Send runs.
                            attachment = attachments.Add(mailResource.FileName, mailResource.ContentType);
                        }
                        else
                        {
                            attachment = attachments.Add(mailResource.FileName);
                        }
                    }

                    // A resource with no content source and no FileName leaves attachment null and
                    // adds nothing to the message.
                    if (attachment != null)
                    {
                        // ContentId is always overwritten, even with null, and IsAttachment false
                        // marks the part as inline in its Content-Disposition.
                        attachment.ContentId = mailResource.ContentId;
                        attachment.IsAttachment = !mailResource.Inline;
                    }
                }
            }

            MimeMessage message = new MimeMessage();
            message.From.Add(fromAddress);
            message.To.AddRange(toAddresses);
            if (SentMailBcc != null) message.Bcc.Add(SentMailBcc);
            message.Subject = subject;
            // ToMessageBody builds the multipart structure from whichever body and resources were
            // set above.
            message.Body = builder.ToMessageBody();

            Send(message, workTaskId, userId);
        }

        /// <summary>
        /// Returns a new unique id in Sender's domain, for use as a MailResource ContentId that an
        /// HTML body can reference; Sender must be set before calling it.
        /// </summary>
        public static string GenerateContentId()
        {
            return MimeUtils.GenerateMessageId(Sender.Domain);
        }

        /// <summary>
        /// Queues a message under the write lock: saves a SentMail row, writes the serialized MIME
        /// and the HTML to storage through MailFileHandler, and inserts attachment rows. SyncSent
        /// later selects rows with status New and reloads the stored message file.
        /// </summary>
        private static void Send(MimeMessage message, int? workTaskId = null, int? userId = null)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    // The message is serialized first because these bytes, not the database row,
                    // are what SyncSent loads and sends.
                    message.WriteTo(memoryStream);

                    SentMail mail = MailRepository.CreateFromMimeMessage<SentMail>(message);

                    byte[] mimeMsg = memoryStream.ToArray();
                    string htmlContent = mail.HtmlContent;

                    if (workTaskId.HasValue) mail.WorkTaskId = workTaskId.Value;

                    if (userId.HasValue) mail.CodeksUserId = userId.Value;

                    // Message bytes and HTML are cleared before saving so the row is stored
                    // without them; the locals keep them for MailFileHandler.
                    mail.Message = null;
                    mail.HtmlContent = null;

                    // Two saves are needed: the first produces the id passed to MailFileHandler,
                    // and the second stores the resulting MailStoragePath on the same row.
                    int objectId = MailRepository.SaveSent(mail);

                    var mailFileHandler = new MailFileHandler(objectId, mail);
                    mail.MailStoragePath = mailFileHandler.SaveFilesAndReturnStoragePath(mimeMsg, htmlContent);

                    MailRepository.SaveSent(mail);

                    foreach (var attachment in mail.Attachments)
                    {
                        var entity = new SentMailAttachment()
                        {
                            SentMailId = objectId,
                            ContentId = attachment.ContentId,
                            FileName = attachment.FileName,
                            MimeType = attachment.MimeType
                        };

                        // A failed file save does not stop queuing: the returned text is appended
                        // to the stored FileName, and the attachment row is still inserted.
                        if (mailFileHandler.TrySaveAttachment(attachment.FileName, attachment.Content, out var result))
                        {
                            Log(Message.Info, SystemTraceAction.EMail, result + " saved successfully.");
                        }
                        else
                        {
                            entity.FileName += result;
                            Log(Message.Info, SystemTraceAction.EMail, "Failed to save attachment " + attachment.FileName + result);
                        }

                        SentMailAttachmentMap.Insert(entity);
                    }

                    Log(Message.Info, SystemTraceAction.EMail, "Prepared message " + objectId + " for sending", objectId);
                }
            }
        }
       
        #endregion

        #region SyncReceived

        /// <summary>
        /// Connects, authenticates, fetches up to SyncReceivedBatchSize messages from index 0,
        /// stores each one, deletes them if asked and disconnects. Errors while connecting or
        /// fetching are logged and end the sync. An error while saving one message becomes a
        /// placeholder mail and does not stop the others.
        /// </summary>
        public static async Task SyncReceived()
        {
            // we do not have POP3 server
            if (string.IsNullOrWhiteSpace(Pop3?.Host))
            {
                return;
            }

            // only one SyncReceived at a time is allowed.
            // skip if there is already another running instance of SyncReceived.
            if (SyncReceivedSemaphore.CurrentCount == 0)
            {
                return;
            }

            // The CurrentCount check and WaitAsync are separate steps, so a caller arriving
            // between them waits here until the running sync finishes instead of returning.
            await SyncReceivedSemaphore.WaitAsync();

            try
            {
                // The Pop3Client class is not thread-safe.
                // Any given thread should be using its own instance instead of sharing
                using (var client = new Pop3Client())
                {
                    try
                    {
                        int received, total;

                        // Example with DeleteFromServer true, a batch size of 100 and 250
                        // messages: pass 1 takes 100 of 250 and deletes them, pass 2 sees 150 and
                        // takes 100, pass 3 sees 50 and takes 50; since 50 is not less than 50,
                        // the loop stops. Without deletion the condition is false after the first
                        // pass.
                        do
                        {
                            // Each pass opens a new session because POP3 removes deleted messages
                            // only when the session ends with QUIT, and the message count is fixed
                            // for a session.
                            await client.ConnectAsync(Pop3.Host, Pop3.Port, Pop3.Options);
                            // POP3 always authenticates; there is no HasAuthentication check as in
                            // the SMTP paths.
                            if (OAuthGmail_AuthenticationEnabled)
                            { await OAuthGmail_AuthenticateAsync(Pop3.Username, "pop3", null, client); }
                            else
                            { await client.AuthenticateAsync(Pop3.Username, Pop3.Password); }

                            received = 0;
                            total = client.Count;

                            if (total > 0)
                            {
                                // Indexes are zero-based, and Math.Min keeps the requested count
                                // within the mailbox.
                                IList<MimeMessage> messages = await client.GetMessagesAsync(0, Math.Min(total, SyncReceivedBatchSize));
                                received = messages.Count;

                                using (LockManager.Locker.WriteLock())
                                {
                                    Log(Message.Info, SystemTraceAction.EMailReceived, $"Received {received} / {total} messages");
                                }

                                foreach (MimeMessage message in messages)
                                {
                                    Exception messageSavingException = null;

                                    // Each message gets its own write lock and transaction, so a
                                    // failing message rolls back only its own rows.
                                    using (LockManager.Locker.WriteLock())
                                    {
                                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                                        {
                                            try
                                            {
                                                Log(Message.Info, SystemTraceAction.EMailReceived, "Parsing received message recieved on: " + message.Date.ToString() + " from: " + message.From);
                                                ReceivedMail mail = MailRepository.CreateFromMimeMessage<ReceivedMail>(message);
                                                Log(Message.Info, SystemTraceAction.EMailReceived, "Mail parsed. Saving to database.");

                                                if (mail.Subject != null)
                                                {
                                                    // A subject such as Re: report {ID:42} links the
                                                    // mail to work task 42, and only the first match
                                                    // counts; digits too large for int make TryParse
                                                    // yield 0, so WorkTaskId becomes 0.
                                                    Match match = Regex.Match(mail.Subject, @"\{ID:(\d+)\}");
                                                    if (match.Success)
                                                    {
                                                        int.TryParse(match.Groups[1].Value, out var subjectWorkTaskId);
                                                        mail.WorkTaskId = subjectWorkTaskId;
                                                        Log(Message.Info, SystemTraceAction.EMailReceived, "Mail linked with task ID found in subject.");
                                                    }
                                                }

                                                // The bytes come from the parsed mail object here,
                                                // while Send serializes the MimeMessage itself;
                                                // after that, the same clear, save, store files and
                                                // save again steps as in Send follow.
                                                byte[] mailMessage = mail.Message;
                                                string mailHtmlContent = mail.HtmlContent;

                                                mail.Message = null;
                                                mail.HtmlContent = null;

                                                int objectId = MailRepository.SaveReceived(mail);

                                                var mailFileHandler = new MailFileHandler(objectId, mail);
                                                mail.MailStoragePath = mailFileHandler.SaveFilesAndReturnStoragePath(mailMessage, mailHtmlContent);

                                                MailRepository.SaveReceived(mail);

                                                Log(Message.Info, SystemTraceAction.EMailReceived, "Saved received message " + objectId, objectId);
                                                Log(Message.Info, SystemTraceAction.EMailReceived, "Got " + mail.Attachments.Count + " attachments.");

                                                // Content is cleared once its file is written so the
                                                // inserted row holds only metadata; a failed save
                                                // appends the returned text to FileName, and the row
                                                // is still inserted.
                                                foreach (ReceivedMailAttachment attachment in mail.Attachments)
                                                {
                                                    bool success = mailFileHandler.TrySaveAttachment(attachment.FileName, attachment.Content, out string result);
                                                    attachment.Content = null;
                                                    attachment.ReceivedMailId = objectId;

                                                    if (success)
                                                    {
                                                        Log(Message.Info, SystemTraceAction.EMailReceived, result + " saved successfully.");
                                                    }
                                                    else
                                                    {
                                                        attachment.FileName += result;
                                                        Log(Message.Info, SystemTraceAction.EMailReceived, "Failed to save attachment " + attachment.FileName + result);
                                                    }

                                                    ReceivedMailAttachmentMap.Insert(attachment);
                                                }

                                                transaction.Commit();
                                            }
                                            catch (Exception e)
                                            {
                                                // Rollback errors are logged and swallowed so that
                                                // the loop goes on to the next message.
                                                log.LogMessage(FentevoLib.Logger.Message.Critical, "Saving received message failed. Trying rollback. " + e.Message, e);

                                                // Kept so that the placeholder mail can be created
                                                // after the rolled-back transaction has been
                                                // disposed.
                                                messageSavingException = e;

                                                try
                                                {
                                                    transaction.Rollback();
                                                }
                                                catch (Exception rollbackException)
                                                {
                                                    log.LogMessage(FentevoLib.Logger.Message.Critical, "Received message saving rollback exception. " + rollbackException.Message, rollbackException);
                                                }
                                            }
                                        }
                                    }

                                    // Stores a short text mail with the original From and To, the
                                    // date and the exception message, so the failure appears among
                                    // received mail. This runs outside any transaction, and if it
                                    // throws, the outer catch ends the sync before the batch is
                                    // deleted.
                                    if (messageSavingException != null)
                                    {
                                        Log(Message.Error, SystemTraceAction.EMailReceived, "Creating received mail with error data");

                                        using (LockManager.Locker.WriteLock())
                                        {
                                            BodyBuilder infoMailBodyBuilder = new BodyBuilder();
                                            infoMailBodyBuilder.TextBody = $"Problem saving mail.\nFrom: {message.From}\nDate: {message.Date.LocalDateTime}\n\nException:\n{messageSavingException.Message}";
                                            MimeMessage infoMailMimeMessage = new MimeMessage(message.From, message.To, "Problem saving mail", infoMailBodyBuilder.ToMessageBody());

                                            ReceivedMail infoMail = MailRepository.CreateFromMimeMessage<ReceivedMail>(infoMailMimeMessage);
                                            MailRepository.SaveReceived(infoMail);
                                        }
                                    }
                                    messageSavingException = null;
                                }
                                
                                if (DeleteFromServer)
                                {
                                    // Deletes indexes 0 to received-1, which is exactly the
                                    // fetched batch, including messages that only got a
                                    // placeholder; the server removes them when the disconnect
                                    // below sends QUIT.
                                    await client.DeleteMessagesAsync(Enumerable.Range(0, received).ToList());
                                }
                            }

                            await client.DisconnectAsync(true);
                        } while (DeleteFromServer && received > 0 && received < total);
                    }
                    catch (Exception ex)
                    {
                        using (LockManager.Locker.WriteLock())
                        {
                            // Failures here skip the deletion and disconnect steps, so the
                            // messages stay on the server for the next sync.
                            Log(Message.Error, SystemTraceAction.EMailReceived, "Error receiving messages from POP3 server " + Pop3, 0, ex);
                        }
                    }
                }
            }
            finally
            {
                // Released in finally so that any exit after WaitAsync lets later syncs run.
                SyncReceivedSemaphore.Release();
            }
        }

        #endregion
        #region SyncSent

        /// <summary>
        /// Reads every New SentMail row under a read lock, opens one SMTP connection, and sends
        /// each stored message file in turn. A success marks the row Success with TransferredOn; a
        /// permanent failure marks it Error; any other failure leaves it New, so the next SyncSent
        /// tries it again.
        /// </summary>
        public static async Task SyncSent()
        {
            // we do not have SMTP server
            if (string.IsNullOrWhiteSpace(Smtp?.Host))
            {
                return;
            }

            // only one SyncSent at a time is allowed.
            // skip if there is already another running instance of SyncSent.
            if (SyncSentSemaphore.CurrentCount == 0)
            {
                return;
            }

            await SyncSentSemaphore.WaitAsync();

            try
            {
                List<SentMail> mails;

                using (LockManager.Locker.ReadLock())
                {
                    mails = MailRepository.GetSentByStatus(MailStatus.New);
                }

                // No connection is opened when nothing is queued.
                if (mails.Count > 0)
                {
                    using (var client = new SmtpClient())
                    {
                        try
                        {
                            await client.ConnectAsync(Smtp.Host, Smtp.Port, Smtp.Options);
                            if (Smtp.HasAuthentication)
                            {
                                if (client.Capabilities.HasFlag(SmtpCapabilities.Authentication))
                                {
                                    if (OAuthGmail_AuthenticationEnabled)
                                    { await OAuthGmail_AuthenticateAsync(Smtp.Username, "smtp", client, null); }
                                    else
                                    { await client.AuthenticateAsync(Smtp.Username, Smtp.Password); }
                                }
                                else
                                { throw new NotSupportedException("The SMTP server does not support authentication."); }
                            }

                            foreach (SentMail mail in mails)
                            {
                                try
                                {
                                    // The message is rebuilt from the file written by Send, not
                                    // from the row; a missing file throws a plain Exception, which
                                    // the general catch logs without changing the status, so the
                                    // row stays New.
                                    var fileName = MailFileHandler.GetMessageFileName(mail);
                                    if (!File.Exists(fileName))
                                    {
                                        throw new Exception("Message file not found: " + fileName);
                                    }

                                    MimeMessage message = MimeMessage.Load(fileName);
                                    await client.SendAsync(message);

                                    using (LockManager.Locker.WriteLock())
                                    {
                                        Log(Message.Info, SystemTraceAction.EMail, "Sent message " + mail.Id, mail.Id);
                                        mail.Status = MailStatus.Success;
                                        mail.TransferredOn = DateTime.Now;
                                        MailRepository.SaveSent(mail);
                                    }
                                }
                                catch (SmtpCommandException ex)
                                {
                                    using (LockManager.Locker.WriteLock())
                                    {
                                        Log(Message.Error, SystemTraceAction.EMail, "Error sending message " + mail.Id, mail.Id, ex);

                                        // SMTP 5xx replies are permanent, so a reply such as 550
                                        // marks the mail Error and it is not retried, while a 4xx
                                        // reply such as 451 leaves it New for the next run.
                                        int statusCode = (int)ex.StatusCode;
                                        if (statusCode >= 500 && statusCode <= 599)
                                        {
                                            mail.Status = MailStatus.Error;
                                            MailRepository.SaveSent(mail);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    using (LockManager.Locker.WriteLock())
                                    {
                                        Log(Message.Error, SystemTraceAction.EMail, "Error sending message " + mail.Id, mail.Id, ex);

                                        // Only these two exception types set Error and stamp
                                        // ProcessedOn; other exceptions, such as IO failures,
                                        // leave the row New.
                                        if (ex is ArgumentNullException || ex is InvalidOperationException)
                                        {
                                            mail.Status = MailStatus.Error;
                                            mail.ProcessedOn = DateTime.Now;
                                            MailRepository.SaveSent(mail);
                                        }
                                    }
                                }
                            }

                            await client.DisconnectAsync(true);
                        }
                        catch (Exception ex)
                        {
                            // Connection and authentication failures end up here; no row status
                            // changes, so all queued mail stays New.
                            using (LockManager.Locker.WriteLock())
                            {
                                Log(Message.Error, SystemTraceAction.EMail, "Error sending message to SMTP server " + Smtp, 0, ex);
                            }
                        }
                    }
                }
            }
            finally
            {
                SyncSentSemaphore.Release();
            }
        }

        #endregion

        /// <summary>
        /// Runs the shared sanitizer, whose attribute rules were set in the static constructor.
        /// </summary>
        public static string Sanitize(string html)
        {
            return sanitizer.Sanitize(html);
        }

        #region OAuthGmail

        /// <summary>
        /// Reads mail_authentication_method: only the exact, case-sensitive value oauth enables
        /// OAuth, and a missing or empty setting disables it. The flag affects only calls made
        /// after this runs.
        /// </summary>
        public static void OAuthGmail_isEnabled()
        {
            string authenticationMethod = SettingsRepository.GetValue("mail_authentication_method", string.Empty);

            if (
                (string.IsNullOrEmpty(authenticationMethod))
                || (authenticationMethod != "oauth")
                )
            {
                OAuthGmail_AuthenticationEnabled = false;
            }
            else
            {
                OAuthGmail_AuthenticationEnabled = true;
            }
        }


        /// <summary>
        /// Loads stored credentials or runs the interactive flow, then authenticates with the
        /// stored access token. On AuthenticationException it refreshes the token with the refresh
        /// token, stores the new credentials encrypted and tries once more. clientProtocol chooses
        /// the client, the matching client argument must not be null, and any other value
        /// authenticates nothing.
        /// </summary>
        public static async Task OAuthGmail_AuthenticateAsync(string username, string clientProtocol, SmtpClient? smtpClient, Pop3Client? pop3Client)
        {
            var credentials = OAuthGmail_LoadStoredCredentials();

            if (credentials == null)
            {
                credentials = await OAuthGmail_GetCredentialsAsync();
            }

            // An expired access token is not detected here; it shows up as the
            // AuthenticationException handled below.
            var oauth2 = new SaslMechanismOAuth2(username, credentials.Token.AccessToken);

            try
            {
                if (clientProtocol == "smtp")
                {
                    await smtpClient.AuthenticateAsync(oauth2);
                }
                else if (clientProtocol == "pop3")
                {
                    await pop3Client.AuthenticateAsync(oauth2);
                }
            }
            catch (AuthenticationException)
            {
                credentials = await OAuthGmail_GetNewAccessTokenAsync(credentials.Token.RefreshToken);

                // refreshing OAuthGoogle access token and saving it to "Settings" table.
                string accessTokenJson = Newtonsoft.Json.JsonConvert.SerializeObject(credentials.Token.AccessToken);
                string newEncryptedOAuthAccessToken = Fentevo.FentevoLib.Utils.Crypto.encryptPlainTextToBase64String(accessTokenJson);

                // The secrets are loaded again so the stored JSON holds both the new token and the
                // secrets, in the shape OAuthGmail_LoadStoredCredentials reads back.
                ClientSecrets clientSecrets = OAuthGmail_LoadStoredClientSecrets();
                string serializedCredentials = OAuthGmail_SerializeCredentials(credentials, clientSecrets);
                string encryptedSerializedCredentials = Fentevo.FentevoLib.Utils.Crypto.encryptPlainTextToBase64String(serializedCredentials);
                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("GoogleOAuthAccessToken", null!, encryptedSerializedCredentials);
                }

                // A failure on this second attempt is not caught here and reaches the caller's own
                // catch.
                oauth2 = new SaslMechanismOAuth2(username, credentials.Token.AccessToken);

                if (clientProtocol == "smtp")
                {
                    await smtpClient.AuthenticateAsync(oauth2);
                }
                else if (clientProtocol == "pop3")
                {
                    await pop3Client.AuthenticateAsync(oauth2);
                }
            }
        }

        /// <summary>
        /// The flow is used both to refresh tokens and to wrap stored tokens in a UserCredential;
        /// it asks for the single full mail scope.
        /// </summary>
        private static GoogleAuthorizationCodeFlow OAuthGmail_CreateGoogleAuthorizationFlow(ClientSecrets secrets)
        {
            var initializer = new GoogleAuthorizationCodeFlow.Initializer
            {
                ClientSecrets = secrets,
                Scopes = new[] { "https://mail.google.com/" },
            };

            return new GoogleAuthorizationCodeFlow(initializer);
        }

        /// <summary>
        /// Exchanges the refresh token for a new token for OAuthGmail_username; nothing is stored
        /// here, since OAuthGmail_AuthenticateAsync saves the result.
        /// </summary>
        public static async Task<UserCredential> OAuthGmail_GetNewAccessTokenAsync(string refreshToken)
        {
            var secrets = OAuthGmail_LoadStoredClientSecrets();
            var flow = OAuthGmail_CreateGoogleAuthorizationFlow(secrets);

            TokenResponse token = await flow.RefreshTokenAsync(OAuthGmail_username, refreshToken, CancellationToken.None);
            var newCred = new UserCredential(flow, OAuthGmail_username, token);

            return newCred;
        }

        /// <summary>
        /// The GoogleOAuthRefreshToken setting is decrypted and parsed as a Google client secrets
        /// JSON document, so it must hold that document for parsing to succeed.
        /// </summary>
        private static ClientSecrets OAuthGmail_LoadStoredClientSecrets()
        {
            string encryptedOAuthRefreshToken = TASettings.GoogleOAuthRefreshToken;
            string OAuthRefreshToken = Fentevo.FentevoLib.Utils.Crypto.decryptBase64StringToPlainText(encryptedOAuthRefreshToken);

            using var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(OAuthRefreshToken));
            ClientSecrets secrets = (GoogleClientSecrets.FromStream(stream)).Secrets;

            return secrets;
        }

        /// <summary>
        /// Packs the token response and the client secrets into one JSON object; this is the format
        /// kept in settings and read back by OAuthGmail_LoadStoredCredentials.
        /// </summary>
        public static string OAuthGmail_SerializeCredentials(UserCredential credentials, ClientSecrets clientSecrets)
        {
            var deserializedCredentialsProperties = new DeserializedCredentials
            {
                TokenResponse = credentials.Token,
                ClientSecrets = clientSecrets
            };

            return Newtonsoft.Json.JsonConvert.SerializeObject(deserializedCredentialsProperties);
        }

        /// <summary>
        /// Returns null when nothing is stored, which makes OAuthGmail_AuthenticateAsync run the
        /// interactive flow; otherwise the stored JSON is decrypted and deserialized, and a flow
        /// built from its secrets is paired with its token.
        /// </summary>
        public static UserCredential? OAuthGmail_LoadStoredCredentials()
        {
            // get google OAuth credentials from Settings table
            // token is encrypted and need to be decrypted
            string existingEncryptedAccessToken = SettingsRepository.GetExtendedValue("GoogleOAuthAccessToken", string.Empty);
            
            if (string.IsNullOrEmpty(existingEncryptedAccessToken))
            { return null; }
            else
            {
                string decryptedAccessToken = Fentevo.FentevoLib.Utils.Crypto.decryptBase64StringToPlainText(existingEncryptedAccessToken);
                var deserializedCredentials = Newtonsoft.Json.JsonConvert.DeserializeObject<DeserializedCredentials>(decryptedAccessToken);

                // The user name comes from OAuthGmail_username, not from the stored data.
                var credentials = new UserCredential(OAuthGmail_CreateGoogleAuthorizationFlow(deserializedCredentials!.ClientSecrets), OAuthGmail_username, deserializedCredentials.TokenResponse);
                return credentials;
            }
        }

        /// <summary>
        /// First-time authorization: GoogleWebAuthorizationBroker uses the secrets from the
        /// refresh-token setting and may need a user to grant consent in a browser, after which the
        /// token and secrets are stored encrypted for later calls.
        /// </summary>
        public static async Task<UserCredential> OAuthGmail_GetCredentialsAsync()
        {
            string encryptedOAuthRefreshToken = TASettings.GoogleOAuthRefreshToken;
            string OAuthRefreshToken = Fentevo.FentevoLib.Utils.Crypto.decryptBase64StringToPlainText(encryptedOAuthRefreshToken);

            using (var stream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(OAuthRefreshToken)))
            {
                ClientSecrets clientSecrets = (GoogleClientSecrets.FromStream(stream)).Secrets;

                var credentials = await GoogleWebAuthorizationBroker.AuthorizeAsync(
                    clientSecrets,
                    new[] { "https://mail.google.com/" },
                    OAuthGmail_username,
                    CancellationToken.None
                );

                string serializedCredentials = OAuthGmail_SerializeCredentials(credentials, clientSecrets);

                // then encoding the serialized credential
                string encryptedSerializedCredentials = Fentevo.FentevoLib.Utils.Crypto.encryptPlainTextToBase64String(serializedCredentials);

                // and then updating the GoogleOAuthAccessToken combining both the access token and client secrets
                using (LockManager.Locker.WriteLock())
                {
                    SettingsRepository.SetValue("GoogleOAuthAccessToken", null!, encryptedSerializedCredentials);
                }

                return credentials;
            }
        }
        #endregion
    }
}
