/*
 * Moves stored mail content out of the database into files. For every received mail and then every
 * sent mail, it writes the message and HTML body through a MailFileHandler, saves each attachment,
 * and sets the storage path. Unless the arguments contain DoNotRemoveFromDatabase, the emptied
 * mail and attachment records are saved back, which removes the content from the database. With
 * that argument, the files are written and the records are left as they were. Each mail runs in
 * its own transaction and try block, so a failure is logged and processing moves on to the next
 * mail.
 */
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
    internal class MoveMailContentFromDbToFilesService : IDbMaintenanceService
    {
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(MoveMailContentFromDbToFilesService));

        /// <summary>
        /// Reassigned for each mail in both loops. It carries one mail's handler from the body step
        /// to the attachment step.
        /// </summary>
        MailFileHandler _mailFileHandler;

        public DbMaintenanceCommands GetProcessingCommandType()
        {
            return DbMaintenanceCommands.MoveMailContent;
        }

        public void Execute(string[] args)
        {
            log.LogMessage(Message.Unspecified, "IN");

            // Matches the exact token DoNotRemoveFromDatabase with no leading dashes, as passed by
            // the copy service.
            bool removeContentFromDatabase = !Array.Exists(args, p => p.Equals("DoNotRemoveFromDatabase"));
            ProcessReceivedMails(removeContentFromDatabase);
            ProcessSentMails(removeContentFromDatabase);
        }

        private void ProcessSentMails(bool removeContentFromDatabase)
        {
            var mails = MailRepository.GetAllSent();
            foreach (var mail in mails)
            {
                log.LogMessage(Message.Unspecified, "Processing sent mail: " + mail.Id.ToString());

                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The handler is built from the mail id and the mail itself. The path it
                        // returns is stored on the mail.
                        _mailFileHandler = new MailFileHandler(mail.Id, mail);
                        mail.MailStoragePath = _mailFileHandler.SaveFilesAndReturnStoragePath(mail.Message, mail.HtmlContent);
                        log.LogMessage(Message.Unspecified, "Set storage path to " + mail.MailStoragePath); ;
                        log.LogMessage(Message.Unspecified, "Saved Message and HtmlContent");

                        // Bodies are cleared on the in-memory object in both modes. Only the save
                        // below writes that, and the new storage path, to the database, so in copy
                        // mode the record keeps its content and its old path.
                        mail.Message = null;
                        mail.HtmlContent = null;
                        if (removeContentFromDatabase)
                        {
                            MailRepository.SaveSent(mail);
                            log.LogMessage(Message.Unspecified, "Removed Message and HtmlContent from database");
                        }                        

                        var attachments = MailRepository.GetSentMailAttachments(mail.Id);

                        foreach (var att in attachments)
                        {
                            // A name changed in the failure branch reaches the database only
                            // through the update in remove mode. In copy mode it stays in memory.
                            if (_mailFileHandler.TrySaveAttachment(att.FileName, att.Content, out string returnPath))
                            {
                                log.LogMessage(Message.Unspecified, "Saved attachment " + returnPath);
                            }
                            else
                            {
                                log.LogMessage(Message.Unspecified, "Failed to save attachment " + att.FileName + returnPath);

                                //update file name so the attachment can be found in the future
                                att.FileName += returnPath; 
                            }

                            if (removeContentFromDatabase)
                            {
                                att.Content = null;
                                SentMailAttachmentMap.Update(att);
                                log.LogMessage(Message.Unspecified, "Removed attachment content from database");
                            }
                        }

                        // Commit runs only after the body and every attachment of this mail are
                        // handled. An exception skips it and is logged in the catch.
                        transaction.Commit();
                        log.LogMessage(Message.Unspecified, $"Mail: {mail.Id} successfully processed");
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Unspecified, $"Failed to process mail {mail.Id}", ex);
                    }
                    finally
                    {
                        log.LogMessage(Message.Unspecified, $"---");
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same steps as the sent-mail path, but saves with SaveReceived and loads
        /// attachments through the local query below.
        /// </summary>
        private void ProcessReceivedMails(bool removeContentFromDatabase)
        {
            var mails = MailRepository.GetAllReceived();
            foreach (var mail in mails)
            {
                log.LogMessage(Message.Unspecified, "Processing received mail: " + mail.Id.ToString());

                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        _mailFileHandler = new MailFileHandler(mail.Id, mail); 
                        mail.MailStoragePath = _mailFileHandler.SaveFilesAndReturnStoragePath(mail.Message, mail.HtmlContent);
                        log.LogMessage(Message.Unspecified, "Set storage path to " + mail.MailStoragePath);;
                        log.LogMessage(Message.Unspecified, "Saved Message and HtmlContent");
                        
                        mail.Message = null;
                        mail.HtmlContent = null;
                        if (removeContentFromDatabase)
                        {
                            MailRepository.SaveReceived(mail);
                            log.LogMessage(Message.Unspecified, "Removed Message and HtmlContent from database");
                        }

                        var attachments = GetReceivedMailAttachments(mail.Id);

                        foreach (var att in attachments)
                        {
                            if (_mailFileHandler.TrySaveAttachment(att.FileName, att.Content, out string returnPath))
                            {
                                log.LogMessage(Message.Unspecified, "Saved attachment " + returnPath);
                            }
                            else
                            {
                                log.LogMessage(Message.Unspecified, "Failed to save attachment " + att.FileName + returnPath);

                                //update file name so the attachment can be found in the future
                                att.FileName += returnPath;
                            }

                            if (removeContentFromDatabase)
                            {
                                att.Content = null;
                                ReceivedMailAttachmentMap.Update(att);
                                log.LogMessage(Message.Unspecified, "Removed attachment content from database");
                            }
                        }

                        transaction.Commit();
                        log.LogMessage(Message.Unspecified, $"Mail: {mail.Id} successfully processed");
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Unspecified, $"Failed to process mail {mail.Id}", ex);
                    }
                    finally
                    {
                        log.LogMessage(Message.Unspecified, $"---");
                    }
                }
            }
        }

        /// <summary>
        /// Selects every attachment column, including Content, for one received mail, ordered by
        /// Id, with the mail id bound as an Int32 parameter. The WHERE text goes through
        /// PrepareWhereClause before it is appended to the SELECT.
        /// </summary>
        private List<Domain.Mail.ReceivedMailAttachment> GetReceivedMailAttachments(int mailId)
        {
            string sql = @"SELECT
 Id,
 ReceivedMailId,
 ContentId,
 FileName,
 MimeType,
 Content
 FROM ReceivedMailAttachments
";
            string whereClause = DBManager.dbHelper.PrepareWhereClause(@"WHERE ReceivedMailId = @mailId ORDER BY Id");
            List<DAL.DbMapParameter> dbMapParameters = new List<DAL.DbMapParameter>();
            dbMapParameters.Add(new DAL.DbMapParameter()
            {
                Name = "mailId",
                ParamType = System.Data.DbType.Int32,
                Value = mailId
            });
            var result = ReceivedMailAttachmentMap.SelectAllCustom(sql + whereClause, dbMapParameters);

            return result;
        }
    }
}
