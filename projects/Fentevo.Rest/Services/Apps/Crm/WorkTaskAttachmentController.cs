/*
 * An ASP.NET Core controller that lets a user with full CRM access download, delete and upload
 * attachments of work tasks and work task messages. Every action first calls CheckRights. Reads
 * hold the LockManager read lock, and writes hold its write lock plus a database transaction that
 * is committed on success and rolled back after an exception. Delete and upload report failure
 * through negative Status codes in a WorkTaskAttachmentServiceResponse, while download sets HTTP
 * 403 or 404 directly. Metadata goes through WorkTaskAttachmentsRepository and file content
 * through WorkTaskFileHandler.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Application.Services;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.Apps.Crm;

[ApiController]
[Route("Crm/WorkTaskAttachments")]
public class WorkTaskAttachmentController(IHttpContextAccessor httpContextAccessor) : FentevoWebApiControllerBase(typeof(WorkTaskAttachmentController), httpContextAccessor)
{

    [HttpGet("{id}")]
    public FileStreamResult DownloadAttachment(int id)
    {
        // A denied caller gets a cleared response with status 403 and an empty stream body.
        if (!CheckRights())
        {
            Response.Clear();
            Response.StatusCode = 403;
            return new FileStreamResult(Stream.Null, "application/octet-stream");
        }

        // The lookup and the content read both run under one read lock, so neither can interleave
        // with the write-locked delete or attach paths below.
        using (LockManager.Locker.ReadLock())
        {
            // First, get the file information
            var attachment = WorkTaskAttachmentsRepository.GetAttachment(id);
            if(attachment!=null)
            {
                // The whole content comes back as a byte array and is wrapped in a MemoryStream,
                // so the entire file sits in memory while it is served.
                var attachmentContent=WorkTaskFileHandler.GetAttachmentContent(attachment);

                FileStreamResult fileStreamResult = new(new MemoryStream(attachmentContent), "application/octet-stream")
                {
                    FileDownloadName = attachment.FileName
                };
                // The disposition header is also set explicitly, using the stored file name.
                Response.Headers.Append("content-disposition", $"attachment; filename={attachment.FileName}");

                return fileStreamResult;
            }
            // An unknown id gives status 404 with an empty body.
            Response.Clear();
            Response.StatusCode = 404;
            return new FileStreamResult(Stream.Null, "application/octet-stream");
        }
    }

    /// <summary>
    /// Access is granted only when the license check passes, the session type is codeks, a user is
    /// present and that user has CRMFullAccess. Testing User for null before reading CRMFullAccess
    /// keeps the last line from dereferencing null.
    /// </summary>
    private bool CheckRights()
    {
        if (!CodeksConfigManager.haveLicense(8, 7))
            return false;

        if (sessionData.SessionType != SessionTypes.codeks)
            return false;

        if (sessionData.User == null)
            return false;

        return sessionData.User.CRMFullAccess;
    }

    [HttpPost]
    [Route("DeleteWorkTaskAttachment")]
    public WorkTaskAttachmentServiceResponse DeleteWorkTaskAttachment([FromBody] int attachmentId)
    {
        var response = new WorkTaskAttachmentServiceResponse();

        if (!CheckRights())
        {
            response.Status = -4;
            response.Message = "No rights";
            return response;
        }

        // The write lock is taken before the transaction, the same order AttachFile uses.
        using (LockManager.Locker.WriteLock())
        {
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var attachments = WorkTaskAttachmentsRepository.GetAttachment(attachmentId);
                    if (attachments is null)
                    {
                        response.Status = -5;
                        response.Message = "WorkTaskAttachment with id: " + attachmentId + " not found";
                        // Status -5 is returned before the handler is called, so nothing has been
                        // deleted.
                        return response;
                    }

                    WorkTaskFileHandler.DeleteAttachment(attachments);

                    // The trace is written before Commit, so an exception here takes the rollback
                    // path like a failed delete.
                    SaveTraceMessage(ServiceIds.DeleteWorkTaskAttachment, TraceAction.R, typeof(WorkTaskAttachment), attachmentId, "Deleted WorkTaskAttachment");
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Status -6 is reported even if the rollback itself throws. The rollback error
                    // is only logged.
                    response.Status = -6;
                    response.Message = "Failed to delete attachment";
                    log.LogMessage(Message.Error, $"Exception while deleting workTaskAttachment. Trying to do rollback", ex);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rollbackException)
                    {
                        log.LogMessage(Message.Error, $"Delete workTaskAttachment rollback exception", rollbackException);
                    }

                }
            }
        }


        return response;
    }


    [HttpPost]
    [Route("AttachFile")]
    public async Task<ActionResult<WorkTaskAttachmentServiceResponse>> AttachFile(IFormFile fileField, [FromQuery] int messageId, [FromQuery] int taskId)
    {
        WorkTaskAttachmentServiceResponse response = new WorkTaskAttachmentServiceResponse();

        if (!CheckRights())
        {
            response.Status = -4;
            response.Message = "No rights";
            return response;
        }

        // Validation runs in a fixed order, and the first failure wins: file name (-7), extension
        // (-11), both ids set (-9), neither id set (-10).
        if(!JDirectory.IsValidFileName(fileField.FileName))
        {
            response.SetMessage(-7, $"Attachment file name is not valid");
            return response;
        }

        if (!MailFileHandler.IsAttachmentAllowed(fileField.FileName))
        {
            response.SetMessage(-11, $"File extension not allowed");
            return response;
        }

        // Exactly one target is allowed. For example, messageId=3 with taskId=5 gives -9, and both
        // at 0 give -10.
        if ((messageId>0)&&(taskId>0))
        {
            response.Status = -9;
            response.Message = $"Too many arguments";
            return response;
        }

        if ((messageId == 0) && (taskId == 0))
        {
            response.Status = -10;
            response.Message = $"Arguments not previded";
            return response;
        }

        var attachment = new WorkTaskAttachment();

        try
        {
            // The upload is buffered and size-checked before any lock is taken, so slow client I/O
            // never holds the write lock.
            using (Stream stream = fileField.OpenReadStream())
            {
                using (var ms = new MemoryStream())
                {
                    await stream.CopyToAsync(ms);

                    // The limit is inclusive. A file of 5,000,000 bytes is accepted, and one of
                    // 5,000,001 bytes returns -8.
                    if (ms.Length > 5000000)
                    {
                        response.Status = -8;
                        response.Message = "File too large.";
                        return response;
                    }

                    attachment.Content = ms.ToArray();
                }
            }
        }
        catch(Exception ex) 
        {
            // Any read failure becomes status -2, and no lock or transaction has been opened yet.
            log.LogMessage(Message.Error, "Exception while reading attachment", ex);
            response.Status = -2;
            response.Message = "Error while reading attachment.";
            return response;
        }

        using (LockManager.Locker.WriteLock())
        {
            using (var transaction = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // A message attachment needs an existing message whose Type is Draft. A
                    // missing or non-draft message returns -1.
                    if(messageId > 0)
                    {
                        var message = WorkTaskMessagesRepository.Get(messageId);
                        if(message is null || message.Type is not WorkTaskMessageType.Draft)
                        {
                            response.Status = -1;
                            response.Message = $"Attachments can only be added to a draft.";
                            return response;
                        }
                    }

                    attachment.FileName = fileField.FileName;
                    // CheckRights has already ensured that sessionData.User is not null.
                    attachment.CodeksUserId = sessionData.User.Id;
                    attachment.UploadTime = DateTime.Now;
                    attachment.MimeType = fileField.ContentType;

                    // Message attachments are stored through the repository only. Task attachments
                    // go through WorkTaskFileHandler, and the object it returns replaces
                    // attachment, so its Id feeds the response and the trace.
                    if (messageId > 0)
                    {
                        attachment.WorkTaskMessageId = messageId;
                        WorkTaskAttachmentsRepository.Save(attachment);
                    }
                    if (taskId > 0)
                    {
                        attachment.WorkTaskId = taskId;
                        attachment = WorkTaskFileHandler.SaveAttachment(attachment);
                    }

                        response.WorkTaskAttachments = new List<WorkTaskAttachment>() { attachment };

                    // attachment.Id is read after saving, so the trace refers to the stored
                    // record.
                    SaveTraceMessage(ServiceIds.WorkTaskAttachments, TraceAction.U, typeof(WorkTaskAttachment), attachment.Id, "Updated workTaskAttachment");
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // On failure, status -6 replaces any earlier value, and the rollback outcome
                    // is only logged.
                    response.Status = -6;
                    response.Message = "Failed to attach file to workTaskMessage";
                    log.LogMessage(Message.Error, $"Exception while attaching file to workTaskMessage. Trying to do rollback", ex);
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception rollbackException)
                    {
                        log.LogMessage(Message.Error, $"Attaching file to workTaskMessage rollback exception", rollbackException);
                    }

                }
            }
        }

        return response;
    }
}
