/*
 * Serves received CRM mail to clients. It reads a single mail, streams an attachment, or returns a
 * paged, trimmed list for a DataTables grid. It also changes one mail: claiming it, archiving it,
 * deleting it, restoring it, or linking it to a partner and work task. Every public method first
 * calls CheckCRMRights, then holds LockManager.Locker for the rest of its body together with a
 * database connection: upgradable-read mode for reads, write mode for changes. Changing methods
 * also open a FentevoTransaction, save through MailRepository.SaveReceived, write a trace message
 * and commit. Archive and delete only stamp ArchivedOn or DeletedOn, and restore resets both, so
 * no received mail row is removed here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Mail;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using RWLSExtension = Fentevo.Application.Managers.RWLSExtension;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class MailService : ServiceBase, IMailService
    {

        /// <summary>
        /// Used only by the catch blocks, to record the original exception and any exception thrown
        /// by the rollback that follows it.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Builds a one-element ReceivedEmails list, loading attachments and the work task only
        /// when the mail's own counters say they exist.
        /// </summary>
        public MailServiceResponse GetReceivedMail(int mailId)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Read))
                return response;

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            {
                ReceivedMail mail = MailRepository.GetReceived(mailId);
                // An unknown id returns the response as constructed: no Status, Message or list is
                // set and no trace is written.
                if (mail == null)
                    return response;
                // Attachments are fetched in a second query only when AttachmentCount is positive,
                // so a mail with a count of 0 keeps whatever Attachments GetReceived produced.
                if (mail.AttachmentCount > 0)
                    mail.Attachments = MailRepository.GetMailAttachments(mail.Id);

                if (mail.WorkTaskId > 0)
                    mail.WorkTask = WorkTasksRepository.Get(mail.WorkTaskId);

                response.ReceivedEmails = new List<ReceivedMail> {mail};
                this.SaveTraceMessage(ServiceIds.MailService_GetReceivedMail,TraceAction.Read,typeof(ReceivedMail),mailId,"Got mail with id: "+mailId);
                return response;
            }
        }

        /// <summary>
        /// Returns one attachment of the mail, picked by cid; parsed is handed to the repository
        /// unchanged.
        /// </summary>
        public Stream GetReceivedMailAttachment(int mailId, string cid, bool parsed)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Read))
                return new MemoryStream();

            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            {
                Stream stream = MailRepository.GetMailAttachment(mailId, cid, parsed);

                this.SaveTraceMessage(ServiceIds.MailService_GetReceivedMailAttachment, TraceAction.Read, typeof (ReceivedMail), mailId, "Got mail with id: " + mailId);
                // Both using scopes end at this return, so the caller reads the stream only after
                // the lock and connection objects have been disposed.
                return stream;
            }
        }

        /// <summary>
        /// Pages received mail for a DataTables grid: start and length select the page, and the
        /// repository reports total and filtered counts through the out parameters.
        /// </summary>
        public MailServiceResponse PagedGetReceivedMail(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start, int length, DataTablesSearch search)
        {
            int totalRecords, totalDisplayRecords;
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Read))
                return response;
            using (RWLSExtension.UpgradableReadLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            {
                List<ReceivedMail> mails = MailRepository.GetReceivedPaged(start, length, columns, order, search, out totalRecords, out totalDisplayRecords);
                foreach (ReceivedMail mail in mails)
                {
                    // Rows without a text body are left as they are, including their HtmlContent.
                    if (mail.TextContent != null)
                    {
                        // Whenever a text body exists, HtmlContent is dropped from the list row,
                        // so callers needing HTML must use GetReceivedMail.
                        mail.HtmlContent = null;
                        if (mail.TextContent.Length > 200)
                        {
                            // The cut comes before whitespace collapsing, so a 250-character body
                            // is first cut to 200 characters and may end up shorter after the next
                            // step.
                            mail.TextContent = mail.TextContent.Substring(0, 200);
                        }

                        // Splits on spaces only and drops empty pieces, so "Hi   there  all"
                        // becomes "Hi there all"; Trim then strips other whitespace, such as a
                        // newline, from the ends of each piece.
                        mail.TextContent = string.Join(" ", mail.TextContent.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Trim()));
                    }
                    // Unlike GetReceivedMail, this runs for every row without checking WorkTaskId
                    // first, adding one repository call per mail on the page.
                    mail.WorkTask = WorkTasksRepository.Get(mail.WorkTaskId);
                }
                response.ReceivedEmails = mails;
                // Echoes the DataTables draw counter back, which lets the grid match this reply to
                // its request.
                response.sEcho = draw;
                response.iTotalRecords = totalRecords;
                response.iTotalDisplayRecords = totalDisplayRecords;
                this.SaveTraceMessage(ServiceIds.MailService_PagedGetReceivedMail, TraceAction.Read, typeof(ReceivedMail), 0,string.Empty);
                return response;
            }
        }

        /// <summary>
        /// Assigns the mail to the calling user by storing the session user's id on it.
        /// </summary>
        public MailServiceResponse ClaimReceivedMail(int emailId)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Update))
                return response;
            using (RWLSExtension.WriteLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                // The lookup sits inside the try, so an exception from GetReceived is reported as
                // Status -2 and rolled back.
                try
                {
                    ReceivedMail email = MailRepository.GetReceived(emailId);
                    if (email == null)
                    {
                        response.Status = -3;
                        response.Message = string.Format("Mail with id: {0} not found", emailId);
                        // Returning here skips Commit and leaves the using blocks with the
                        // transaction still open.
                        return response;
                    }
                    // sessionData.User is non-null here, because CheckCRMRights returns true only
                    // when User is set.
                    email.CodeksUserId = sessionData.User.Id;
                    MailRepository.SaveReceived(email);
                    response.ReceivedEmails = new List<ReceivedMail>() { email };
                    // The trace is written before Commit, so if it throws, Commit is skipped and
                    // the catch rolls back.
                    this.SaveTraceMessage(ServiceIds.MailService_ClaimReceivedMail, TraceAction.Update, typeof(ReceivedMail),emailId , string.Format("Email with id: {0} claimed by user with id: {1}", emailId, sessionData.User.Id));
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to claim received mail";
                    log.LogMessage(Message.Lever10, "Exception while claiming received mail. Trying to do rollback", e);
                    try
                    {
                        // A rollback failure is only logged, so the caller still receives the
                        // Status -2 response rather than an exception.
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Lever10, "Claim received mail rollback exception", ex);
                    }
                }
                return response;
            }
        }
        public MailServiceResponse ArchiveReceivedMail(int emailId)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Update))
                return response;
            using (RWLSExtension.WriteLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                // Here the lookup sits before the try, so an exception from GetReceived escapes
                // this method instead of producing Status -2 and a rollback.
                ReceivedMail email = MailRepository.GetReceived(emailId);
                if (email == null)
                {
                    response.Status = -3;
                    response.Message = string.Format("Mail with id: {0} not found", emailId);
                    return response;
                }
                try
                {
                    // The archive mark is a local-time timestamp; RestoreReceivedMail clears it
                    // again with DateTime.MinValue.
                    email.ArchivedOn = DateTime.Now;
                    MailRepository.SaveReceived(email);
                    response.ReceivedEmails = new List<ReceivedMail>() {email};
                    this.SaveTraceMessage(ServiceIds.MailService_ArchiveReceivedMail, TraceAction.Update, typeof (ReceivedMail), emailId, string.Format("Archived email with id: {0}", emailId));
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to archive received mail";
                    log.LogMessage(Message.Lever10, "Exception while archiving email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Lever10, "Archive email rollback exception", ex);
                    }
                }
                return response;
            }
        }
        public MailServiceResponse DeleteReceivedMail(int emailId)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Delete))
                return response;
            using (RWLSExtension.WriteLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                // As in ArchiveReceivedMail, this lookup is outside the try and its exceptions are
                // not handled below.
                ReceivedMail email = MailRepository.GetReceived(emailId);
                if (email == null)
                {
                    response.Status = -3;
                    response.Message = string.Format("Mail with id: {0} not found", emailId);
                    return response;
                }
                try
                {
                    // A soft delete: the row is saved with a DeletedOn stamp and is kept, which is
                    // what lets RestoreReceivedMail bring it back.
                    email.DeletedOn = DateTime.Now;
                    MailRepository.SaveReceived(email);
                    response.ReceivedEmails = new List<ReceivedMail>() {email};
                    this.SaveTraceMessage(ServiceIds.MailService_DeleteReceivedMail, TraceAction.Delete, typeof (ReceivedMail), emailId, string.Format("Deleted email with id: {0}", emailId));
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to delete received mail";
                    log.LogMessage(Message.Lever10, "Exception while deleting email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Lever10, "Delete email rollback exception", ex);
                    }
                }
                return response;
            }
        }
        /// <summary>
        /// Needs only the Update right, even though it undoes a delete.
        /// </summary>
        public MailServiceResponse RestoreReceivedMail(int emailId)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Update))
                return response;
            using (RWLSExtension.WriteLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    ReceivedMail email = MailRepository.GetReceived(emailId);
                    if (email == null)
                    {
                        response.Status = -3;
                        response.Message = string.Format("Mail with id: {0} not found", emailId);
                        return response;
                    }
                    // Restore resets DeletedOn and ArchivedOn together, so a mail that was both
                    // archived and deleted comes back fully in one call.
                    email.DeletedOn = DateTime.MinValue;
                    email.ArchivedOn = DateTime.MinValue;
                    MailRepository.SaveReceived(email);
                    response.ReceivedEmails = new List<ReceivedMail>() {email};
                    this.SaveTraceMessage(ServiceIds.MailService_RestoreReceivedMail, TraceAction.Update, typeof (ReceivedMail), emailId, string.Format("Restored email with id: {0}", emailId));
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to restore received mail";
                    log.LogMessage(Message.Lever10, "Exception while restoring email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Lever10, "Restore email rollback exception", ex);
                    }
                }
                return response;
            }
        }

        public MailServiceResponse ConnectReceivedMail(int emailId, int partnerId, int workTaskId)
        {
            MailServiceResponse response = new MailServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.Update))
                return response;
            using (RWLSExtension.WriteLock(LockManager.Locker))
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    ReceivedMail email = MailRepository.GetReceived(emailId);
                    if (email == null)
                    {
                        response.Status = -3;
                        response.Message = string.Format("Mail with id: {0} not found", emailId);
                        return response;
                    }
                    // Both links are overwritten with the caller's values without checking that
                    // the partner or work task exists.
                    email.PartnerId = partnerId;
                    email.WorkTaskId = workTaskId;
                    MailRepository.SaveReceived(email);
                    response.ReceivedEmails = new List<ReceivedMail>() {email};
                    this.SaveTraceMessage(ServiceIds.MailService_ConnectReceivedMail, TraceAction.Update, typeof (ReceivedMail),emailId , string.Format("Connected email with id: {0} to partnerId: {1} and workTaskId: {2}", emailId, partnerId, workTaskId));
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to connect received mail";
                    log.LogMessage(Message.Lever10, "Exception while connecting email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.Lever10, "Connect email rollback exception", ex);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Runs three checks in order (license, session type, then the user's CRMFullAccess flag),
        /// and the first failure sets Status to -2, -1 or -3 with a Message. Callers reuse -2 for
        /// exceptions and -3 for missing mail, so only Message separates those cases.
        /// </summary>
        private bool CheckCRMRights(ref MailServiceResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }
            if (sessionData.SessionType != SessionTypes.Codeks)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // A missing session user falls through to the -3 result, the same as a user without
            // full CRM access.
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
                return true;
            response.Status = -3;
            response.Message = "User does not have right for Received mails";
            return false;
        }

    }
}
