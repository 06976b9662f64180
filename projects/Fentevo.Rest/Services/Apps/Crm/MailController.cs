/*
 * Serves CRM received-mail endpoints: reading one mail, streaming or downloading attachments,
 * paging the mail list for a DataTables grid, and updating a mail's owner, archive, delete,
 * restore and partner/work-task links. Every action first calls CheckCRMRights, which writes a
 * status code and message into a MailServiceResponse and reports whether to go on. Read actions
 * run inside a read lock or an upgradable read lock from LockManager.Locker. Write actions take
 * the write lock, then open a database transaction, save through MailRepository, record a trace
 * entry and commit. On an exception they roll back and return status -2.
 */
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain;
using Fentevo.Domain.Mail;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Repositories = Fentevo.Application.Repositories;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Each action resolves to Crm/MailService/{action name}; the two download actions add their id
    /// as a further path segment from their HttpGet template.
    /// </summary>
    [ApiController]
    [Route("Crm/MailService/[action]")]
    public class MailController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// sessionData, log and SaveTraceMessage are used below but not declared here, so they come
        /// from the base class this constructor initialises.
        /// </summary>
        public MailController(
            IHttpContextAccessor httpContextAccessor
            ) : base(typeof(MailController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Because of [FromBody] on an int, the request body is a bare JSON number such as 42, not
        /// an object.
        /// </summary>
        [HttpPost]
        public MailServiceResponse GetReceivedMail(
            [FromBody]
            int mailId
            )
        {
            var response = new MailServiceResponse();
            // On failure the response carries only the status and message CheckCRMRights set, with
            // no mail list.
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Select))
            {
                return response;
            }
            // One lock covers the mail lookup, its attachments, its work task and the trace write.
            using (LockManager.Locker.UpgradableReadLock())
            {
                ReceivedMail mail = Repositories.MailRepository.GetReceived(mailId);
                // An unknown id returns the response with no mails and no error status set, unlike
                // the write actions, which report -3.
                if (mail == null)
                {
                    return response;
                }
                // Attachments are fetched only when AttachmentCount is positive; a count of 0
                // skips the second repository call.
                if (mail.AttachmentCount > 0)
                {
                    mail.Attachments = Repositories.MailRepository.GetReceivedMailAttachments(mail.Id);
                }
                // Zero or a negative WorkTaskId is treated as no linked task, so no lookup is
                // made.
                if (mail.WorkTaskId > 0)
                {
                    mail.WorkTask = WorkTasksRepository.Get(mail.WorkTaskId);
                }
                // The single mail is still returned in a list, the same shape the paged action
                // uses.
                response.ReceivedEmails = new List<ReceivedMail> { mail };
                SaveTraceMessage(ServiceIds.MailServiceGetReceivedMail, TraceAction.Refresh, typeof(ReceivedMail), mailId, "Got mail with id: " + mailId);
            }
            return response;
        }


        /// <summary>
        /// With [ApiController], the complex MailsRequest parameter is bound from the JSON body
        /// without an explicit [FromBody].
        /// </summary>
        [HttpPost]
        public Stream GetReceivedMailAttachment(
            MailsRequest request
            )
        {
            int mailId = request.mailId;
            string cid = request.cid;
            // parsed is only passed on to the repository unchanged.
            bool parsed = request.parsed;

            var response = new MailServiceResponse();
            // The rights response is discarded, so a denied caller gets an empty stream with no
            // status or message.
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Select))
            {
                return new MemoryStream();
            }
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The lock covers only getting the stream from the repository; it is released when
                // the method returns, before the framework writes the stream out.
                var stream = Repositories.MailRepository.GetReceivedMailAttachment(mailId, cid, parsed);
                SaveTraceMessage(ServiceIds.MailServiceGetReceivedMailAttachment, TraceAction.Refresh, typeof(ReceivedMail), mailId, "Got mail with id: " + mailId);
                return stream;
            }
        }

        /// <summary>
        /// Serves DataTables server-side paging: draw is echoed back as sEcho, and the grid's
        /// start, length, column, order and search settings go straight to the repository.
        /// </summary>
        [HttpPost]
        public MailServiceResponse PagedGetReceivedMail(
            DataTablesRequest request
            )
        {
            int sEcho = request.draw;
            DataTablesColumn[] dataColumns = request.columns;
            DataTablesOrder[] orders = request.order;
            int start = request.start;
            int length = request.length;
            DataTablesSearch search = request.search;

            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Select))
            {
                return response;
            }
            using (LockManager.Locker.UpgradableReadLock())
            {
                int totalCount = 0;
                int displayingCount = 0;

                // totalCount and displayingCount start at 0 and are filled by the repository
                // through ref; they become iTotalRecords and iTotalDisplayRecords. The trailing
                // false is passed as is.
                List<ReceivedMail> mails = Repositories.MailRepository.GetReceivedPaged(start, length, dataColumns, orders, search, ref totalCount, ref displayingCount, false);
                foreach (var receivedMail in mails)
                {
                    // Trims each row to a short text preview. HtmlContent is dropped only for
                    // mails that have TextContent, so a mail with HTML alone keeps its HTML in the
                    // list.
                    if (receivedMail.TextContent != null)
                    {
                        receivedMail.HtmlContent = null;
                        // Truncation comes before whitespace collapsing, so the preview can end up
                        // shorter than 200 characters. A 500-character body is first cut to its
                        // first 200.
                        if (receivedMail.TextContent.Length > 200)
                        {
                            receivedMail.TextContent = receivedMail.TextContent.Substring(0, 200);
                        }
                        // Split() with no arguments splits on every whitespace character. Empty
                        // pieces are removed and the rest are joined with single spaces, so
                        // "Hi\r\n\r\n   there" becomes "Hi there".
                        receivedMail.TextContent = string.Join(" ", receivedMail.TextContent.Split().Where(x => !string.IsNullOrEmpty(x)).Select(x => x.Trim()));
                    }
                    // This lookup runs for every row, including rows whose WorkTaskId is 0, unlike
                    // the guarded lookup in GetReceivedMail.
                    receivedMail.WorkTask = WorkTasksRepository.Get(receivedMail.WorkTaskId);
                    if (receivedMail.Subject != null && receivedMail.WorkTaskId != 0)
                    {
                        // Removes the task tag from the subject. For WorkTaskId 42, "Re: offer
                        // {ID:42}" becomes "Re: offer " with the trailing space kept. Tags
                        // carrying another id are left in place.
                        receivedMail.Subject = receivedMail.Subject.Replace("{ID:" + receivedMail.WorkTaskId + "}", "");
                    }
                }
                
                response.ReceivedEmails = mails;
                response.sEcho = sEcho;
                response.iTotalRecords = totalCount;
                response.iTotalDisplayRecords = displayingCount;
                // A list request is traced with object id 0 and an empty message, since no single
                // mail is involved.
                SaveTraceMessage(ServiceIds.MailServicePagedGetReceivedMail, TraceAction.Refresh, typeof(ReceivedMail), 0, string.Empty);
                return response;
            }
        }
       
        /// <summary>
        /// Sets the mail's CodeksUserId to the user id taken from the request.
        /// </summary>
        [HttpPost]
        public MailServiceResponse ClaimReceivedMail(
            MailsRequest request
            )
        {
            int mailId = request.mailId;
            int codeksUserId = request.codeksUserId;
            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Insert))
            {
                return response;
            }
            // The write lock is taken before the transaction. The usings dispose in reverse order,
            // so the transaction ends before the lock is released.
            using (LockManager.Locker.WriteLock())
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    ReceivedMail mail = Repositories.MailRepository.GetReceived(mailId);
                    if (mail == null)
                    {
                        // Status -3 means the mail was not found. The method returns before Commit
                        // is reached.
                        response.Status = -3;
                        response.Message = "Mail with id: " + mailId + " not found";
                        return response;
                    }
                    mail.CodeksUserId = codeksUserId;
                    Repositories.MailRepository.SaveReceived(mail);
                    response.ReceivedEmails = new List<ReceivedMail> { mail };
                    // The trace message names the session user's id, which may differ from the
                    // codeksUserId written to the mail.
                    SaveTraceMessage(ServiceIds.MailServiceClaimReceivedMail, TraceAction.Update, typeof(ReceivedMail), mailId, "Email with id: " + mailId + " claimed by user with id: " + sessionData.User.Id);
                    // Commit runs last, after the save and the trace call. An exception from any
                    // step before it lands in the catch instead of committing.
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    // -2 is also the code CheckCRMRights uses for an invalid license, so only
                    // Message tells the two failures apart.
                    response.Status = -2;
                    response.Message = "Failed to claim received mail";
                    log.LogMessage(FentevoLib.Logger.Message.Error, "Exception while claiming received mail. Trying to do rollback", e);
                    // The rollback sits in its own try, so a failing rollback is only logged and
                    // the method still returns the -2 response.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception e2)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.Error, "Claim received mail rollback exception", e2);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Archiving only stamps ArchivedOn and saves the mail; the record itself stays in place.
        /// </summary>
        [HttpPost]
        public MailServiceResponse ArchiveReceivedMail(
            [FromBody]
            int emailId
            )
        {
            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Insert))
            {
                return response;
            }
            using (LockManager.Locker.WriteLock())
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                // The lookup runs before the try here. An exception from GetReceived leaves the
                // action instead of producing a -2 response.
                var mail = Repositories.MailRepository.GetReceived(emailId);
                if (mail == null)
                {
                    response.Status = -3;
                    response.Message = "Mail with id: " + emailId + " not found";
                    return response;
                }
                try
                {
                    // DateTime.Now stores local server time.
                    mail.ArchivedOn = DateTime.Now;
                    Repositories.MailRepository.SaveReceived(mail);
                    response.ReceivedEmails = new List<ReceivedMail> { mail };
                    SaveTraceMessage(ServiceIds.MailServiceArchiveReceivedMail, TraceAction.Update, typeof(ReceivedMail), emailId, "Archived email with id: " + emailId);
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to archive received mail";
                    log.LogMessage(FentevoLib.Logger.Message.Error, "Exception while archiving email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception e2)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.Error, "Archive email rollback exception", e2);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Deletion stamps DeletedOn rather than removing the row, which is why RestoreReceivedMail
        /// can bring the mail back.
        /// </summary>
        [HttpPost]
        public MailServiceResponse DeleteReceivedMail(
            [FromBody]
            int emailId
            )
        {
            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Delete))
            {
                return response;
            }
            using (LockManager.Locker.WriteLock())
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                var mail = Repositories.MailRepository.GetReceived(emailId);
                if (mail == null)
                {
                    response.Status = -3;
                    response.Message = "Mail with id: " + emailId + " not found";
                    return response;
                }
                try
                {
                    mail.DeletedOn = DateTime.Now;
                    Repositories.MailRepository.SaveReceived(mail);
                    response.ReceivedEmails = new List<ReceivedMail> { mail };
                    SaveTraceMessage(ServiceIds.MailServiceDeleteReceivedMail, TraceAction.Delete, typeof(ReceivedMail), emailId, "Deleted email with id: " + emailId);
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to delete received mail";
                    log.LogMessage(FentevoLib.Logger.Message.Error, "Exception while deleting email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception e2)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.Error, "Delete email rollback exception", e2);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// A single restore undoes both the delete and the archive state.
        /// </summary>
        [HttpPost]
        public MailServiceResponse RestoreReceivedMail(
            [FromBody]
            int emailId
            )
        {
            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Insert))
            {
                return response;
            }
            using (LockManager.Locker.WriteLock())
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var mail = Repositories.MailRepository.GetReceived(emailId);
                    if (mail == null)
                    {
                        response.Status = -3;
                        response.Message = "Mail with id: " + emailId + " not found";
                        return response;
                    }
                    // Both timestamps are reset to DateTime.MinValue, whichever of Archive or
                    // Delete set them.
                    mail.DeletedOn = DateTime.MinValue;
                    mail.ArchivedOn = DateTime.MinValue;
                    Repositories.MailRepository.SaveReceived(mail);
                    response.ReceivedEmails = new List<ReceivedMail> { mail };
                    SaveTraceMessage(ServiceIds.MailServiceRestoreReceivedMail, TraceAction.Update, typeof(ReceivedMail), emailId, "Restored email with id: " + emailId);
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to restore received mail";
                    log.LogMessage(FentevoLib.Logger.Message.Error, "Exception while restoring email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception e2)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.Error, "Restore email rollback exception", e2);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// PartnerId and WorkTaskId are both overwritten from the request, so a 0 in either is
        /// stored as sent. The WorkTaskId saved here is what GetReceivedMail and the paged subject
        /// cleanup later read.
        /// </summary>
        [HttpPost]
        public MailServiceResponse ConnectReceivedMail(
            MailsRequest request
            )
        {
            int mailId = request.mailId;
            int partnerId = request.partnerId;
            int workTaskId = request.workTaskId;

            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Insert))
            {
                return response;
            }
            using (LockManager.Locker.WriteLock())
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // Unlike Archive and Delete, the lookup is inside the try, so a failing lookup
                    // yields the -2 response.
                    var mail = Repositories.MailRepository.GetReceived(mailId);
                    if (mail == null)
                    {
                        response.Status = -3;
                        response.Message = "Mail with id: " + mailId + " not found";
                        return response;
                    }
                    mail.PartnerId = partnerId;
                    mail.WorkTaskId = workTaskId;
                    Repositories.MailRepository.SaveReceived(mail);
                    response.ReceivedEmails = new List<ReceivedMail> { mail };
                    SaveTraceMessage(ServiceIds.MailServiceConnectReceivedMail, TraceAction.Update, typeof(ReceivedMail), mailId, "Connected email with id: " + mailId + " to partnerId: " + partnerId + " and workTaskId: " + workTaskId);
                    transaction.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -2;
                    response.Message = "Failed to connect received mail";
                    log.LogMessage(FentevoLib.Logger.Message.Error, "Exception while connecting email. Trying to do rollback", e);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception e2)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.Error, "Connect email rollback exception", e2);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// The id comes from the URL path, and this action always returns a binary result,
        /// signalling errors through the HTTP status code.
        /// </summary>
        [HttpGet("{id}")]
        public FileStreamResult DownloadReceivedMailAttachment(int id)
        {
            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Select))
            {
                // Clearing the response before setting 403 drops anything already written. The
                // body is an empty octet-stream.
                Response.Clear();
                Response.StatusCode = 403;
                return new FileStreamResult(new MemoryStream(), "application/octet-stream");
            }

            // A plain read lock is used here, not the upgradable one the other read actions take.
            using (LockManager.Locker.ReadLock())
            {
                var attachment = Repositories.MailRepository.GetReceivedMailAttachmentById(id);
                if (attachment != null)
                {
                    // The stored byte content is wrapped in a MemoryStream, and FileDownloadName
                    // supplies the suggested file name to the client.
                    FileStreamResult fileStreamResult = new FileStreamResult(new MemoryStream(attachment.Content), "application/octet-stream");
                    fileStreamResult.FileDownloadName = attachment.FileName;
                    Response.Headers.Append("content-disposition", "attachment; filename=" + attachment.FileName);
                    return fileStreamResult;
                }
            }
            // Reached only when no attachment exists for the id, producing an empty 404 response.
            Response.Clear();
            Response.StatusCode = 404;
            return new FileStreamResult(new MemoryStream(), "application/octet-stream");
        }

        /// <summary>
        /// Mirrors DownloadReceivedMailAttachment, but reads attachments of sent mail through
        /// GetSentMailAttachmentById.
        /// </summary>
        [HttpGet("{id}")]
        public FileStreamResult DownloadSentMailAttachment(int id)
        {
            var response = new MailServiceResponse();
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Select))
            {
                Response.Clear();
                Response.StatusCode = 403;
                return new FileStreamResult(new MemoryStream(), "application/octet-stream");
            }

            using (LockManager.Locker.ReadLock())
            {
                var attachment = Repositories.MailRepository.GetSentMailAttachmentById(id);
                if (attachment != null)
                {
                    FileStreamResult fileStreamResult = new FileStreamResult(new MemoryStream(attachment.Content), "application/octet-stream");
                    fileStreamResult.FileDownloadName = attachment.FileName;
                    Response.Headers.Append("content-disposition", "attachment; filename=" + attachment.FileName);
                    return fileStreamResult;
                }
            }
            Response.Clear();
            Response.StatusCode = 404;
            return new FileStreamResult(new MemoryStream(), "application/octet-stream");
        }

        #region Private

        /// <summary>
        /// Checks run in a fixed order, and the first failure decides the code: license (-2), then
        /// session type (-1), then user access (-3). The action argument is passed in by every
        /// caller.
        /// </summary>
        private bool CheckCRMRights(ref MailServiceResponse response, AdminRight.ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }
            // Only sessions whose type is SessionTypes.UserSessionId pass this check.
            if (sessionData.SessionType != SessionTypes.UserSessionId)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }
            // A null User falls through to the -3 response, just like a user without
            // CRMFullAccess.
            if (sessionData.User != null && sessionData.User.CRMFullAccess) return true;
            response.Status = -3;
            response.Message = "User does not have right for Received mails";
            return false;
        }

        #endregion
    }
}
