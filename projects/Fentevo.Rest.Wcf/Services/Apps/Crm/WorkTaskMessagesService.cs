/*
 * Serves CRM work-task messages to client sessions: reading one message, keeping a draft per task
 * and user, posting a message that may also be mailed, editing, deleting, and uploading draft
 * attachments. Every operation first passes CheckCRMRights, then takes the shared LockManager lock
 * (an upgradable read lock for the read, a write lock otherwise) and a database connection. Writes
 * run in one transaction, committed at the end or rolled back on exception with status -4. A draft
 * gathers attachments and a recorded time, and AddMessageToWorkTask turns that draft into the
 * posted message. Recorded times and messages point at each other, so both sides are saved
 * together.
 */
using Fentevo.Rest.Shared.Responses;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Logger;
using System.ServiceModel;
using Fentevo.Application.Managers;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Utils;
using MimeKit.Utils;
using System.Linq;
using Fentevo.Domain.Crm;
using System.ServiceModel.Web;
using System.IO;
using Fentevo.Application.Repositories.Crm;

namespace Fentevo.Rest.Services.Apps.Crm
{

	/// <summary>
	/// Status codes used by the operations: -1 for rejected input or state, -2 for an invalid
	/// license, -3 for missing CRM access, -4 for an exception; successful calls do not set Status.
	/// </summary>
	public class WorkTaskMessagesService : ServiceBase, IWorkTaskMessagesService
	{
		/// <summary>
		/// Logger used only in the catch blocks, for the failure itself and for any failed
		/// rollback.
		/// </summary>
		private IMessageLog log = MessageLogFactory.GetMessageLogger();

		/// <summary>
		/// Returns the message wrapped in a one-item list and records a View trace; an unknown id
		/// gives status -1 and no trace.
		/// </summary>
		public WorkTaskMessagesServiceResponse GetWorkTaskMessage(int workTaskMessageId)
		{
            WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();
            // CheckCRMRights repeats this session test, but this check runs first and answers
            // before any license test.
            if (CurrentSessionType != SessionTypes.ClientSession)
            {
                response.Status = -1;
                response.Message = "Wrong session type";
                return response;
            }

            // RIGHTS CHECK
            if (!CheckCRMRights(ref response, ActionsEnum.ADD))
            {
                // When CheckCRMRights fails, the status and message it set, for example -2 for a
                // missing license, are replaced here by -1 and this generic text.
                response.Status = -1;
                response.Message = "User does not have the rights for this call";
                return response;
            }

            // ACTION
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // Only a read, so an upgradable read lock is taken and no transaction is opened.
                var message = Application.Repositories.Crm.WorkTaskMessagesRepository.Get(workTaskMessageId);
                if (message == null)
                {
                    response.Status = -1;
                    response.Message = "Message with id does not exist";
                    return response;
                }
                response.WorkTaskMessages = new List<WorkTaskMessage>() { message };

                // The trace is written only once the message was found, keyed by the message id.
                SaveTraceMessage(ServiceIds.CrmWorkTaskMessageRead, TraceAction.View, typeof(WorkTaskMessage), message.Id);
                return response;
            }
		}

        /// <summary>
        /// Creates or overwrites the caller's draft for the task, replacing its subject and content
        /// and, when given, its recorded time; returns the saved draft.
        /// </summary>
        public WorkTaskMessagesServiceResponse SaveWorkTaskMessageDraft(int taskId, string subject, string message, RecordedTime recordedTime)
		{
            WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();

            // right check
            if (!CheckCRMRights(ref response, ActionsEnum.ADD))
                return response;

            // The write lock and transaction cover the draft and recorded-time saves, which are
            // committed together by the single Commit at the end.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var task = Application.Repositories.Crm.WorkTasksRepository.Get(taskId);
                    if(task == null)
                    {
                        response.Status = -1;
                        response.Message = "unknown task!";
                        // Returns inside the transaction without committing; nothing has been
                        // written yet.
                        return response;
                    }

                    // GetDraft looks up by task and user, so each user keeps a separate draft per
                    // task.
                    var workTaskMessage = WorkTaskMessagesRepository.GetDraft(taskId, sessionData.User.Id);

                    if (workTaskMessage == null)
                    {
                        workTaskMessage = new WorkTaskMessage()
                        {
                            WorkTaskId = taskId,
                            UserId = sessionData.User.Id,
                            Type = WorkTaskMessageType.Draft,
                        };
                    }
                    else
                    {
                        // Recorded times already tied to this existing draft are cleared through
                        // DeleteForWorkTaskMessageDraft before the new one, if any, is saved
                        // below.
                        RecordedTimesRepository.DeleteForWorkTaskMessageDraft(workTaskMessage.Id);
                    }

                    workTaskMessage.EmailSubject = subject;
                    workTaskMessage.Content = message;
					// Saved before the recorded time so that a new draft has an Id to link the
					// time to.
					WorkTaskMessagesRepository.Save(workTaskMessage);

                    if (recordedTime != null)
                    {
						// A nonzero Id from the client may name a record that belongs elsewhere.
						if (recordedTime.Id != 0)
						{
							var existingTime = Application.Repositories.Crm.RecordedTimesRepository.Get(recordedTime.Id);
							// If that record belongs to another user, or is already linked to a
							// different message, the Id is reset to 0 so the save below does not
							// reuse that record's id; e.g. a time owned by user 3 sent by user 5
							// is saved with a cleared id.
							if (existingTime != null && (existingTime.UserId != sessionData.User.Id || (existingTime.WorkTaskMessageId > 0 && existingTime.WorkTaskMessageId != workTaskMessage.Id)))
								recordedTime.Id = 0;
						}
						// Message, task and user links are set from the server side, overriding
						// whatever the client object carried.
						recordedTime.WorkTaskMessageId = workTaskMessage.Id;
						recordedTime.WorkTaskId = taskId;
						recordedTime.UserId = sessionData.User.Id;

						Application.Repositories.Crm.RecordedTimesRepository.Save(recordedTime);
                    }

                    response.WorkTaskMessages = new List<WorkTaskMessage> { workTaskMessage };
                    // Committed only after the response is filled; an exception before this line
                    // leaves the response with status -4.
                    tran.Commit();
				}
                catch (Exception ex)
                {
                    // The exception is logged, not returned; the client only sees this fixed text.
                    response.Status = -4;
                    response.Message = "Failed to save worktask message draft";
                    log.LogMessage(Message.Generic, "Exception while saving worktask message draft. Trying to do rollback", ex);
                    try
                    {
                        // A failing rollback is logged separately and does not change the -4
                        // response.
                        tran.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.Generic, "Save worktask message draft rollback exception", ex2);
                    }
                }
            }
            return response;
		}

        /// <summary>
        /// Posts a message on a task, reusing the caller's draft if one exists; with recipients in
        /// to it is also mailed and typed AddEmail. Returns the task with its messages and recorded
        /// times reloaded.
        /// </summary>
        public WorkTaskMessagesServiceResponse AddMessageToWorkTask(int taskId, string subject, string message, List<string> to, List<string> cc, RecordedTime recordedTime, List<int> attachedFileIds)
        {
            WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();
            // right check
            if (!CheckCRMRights(ref response, ActionsEnum.ADD))
                return response;

            // validation
            if (string.IsNullOrWhiteSpace(message))
            {
                response.Status = -1;
                response.Message = "Message must not be empty!";
                return response;
            }
            // A subject is required only when the message will be mailed; without recipients an
            // empty subject is accepted.
            if (to != null && to.Count > 0 && string.IsNullOrWhiteSpace(subject))
            {
                response.Status = -1;
                response.Message = "Subject must not be empty!";
                return response;
            }
            if (to != null)
            {
                // Each invalid address becomes its own client message, so two bad addresses yield
                // two entries; Status is -1 and Message stays unset.
                response.ClientMessage = to.Where(a => !Validators.IsValidMailAddress(a)).Select(a => new MessageToTranslate(a + " is not a valid mail adress", true, 0)).ToList();
                if (response.ClientMessage.Count > 0)
                {
                    response.Status = -1;
                    return response;
                }
            }

            // action
            if (attachedFileIds?.Count == 0) attachedFileIds = null;
            // attachedFileIds was normalized just above, so from here it is either null or a
            // non-empty list and each null check means no attachments.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var task = Application.Repositories.Crm.WorkTasksRepository.Get(taskId);
                    if(task == null)
                    {
                        response.Status = -1;
                        response.Message = "unknown task!";
                        return response;
                    }
                    // test: has draft attachments changed since we last saw them?
                    var draft = WorkTaskMessagesRepository.GetDraft(task.Id, sessionData.User.Id);
                    // Guards against a stale page: every id the client sent must still be one of
                    // the draft's attachments.
                    if (attachedFileIds != null)
                    {
                        var draftAttachmentIds = WorkTaskAttachmentsRepository.GetMinDraftAttachments(draft.Id).Select(a => a.Id);
                        // Except yields requested ids absent from the draft; e.g. sent {4, 7}
                        // against draft attachments {4} gives {7}, returned below as a KeywordText
                        // client message.
                        var missingIds = attachedFileIds.Except(draftAttachmentIds);
                        if (missingIds.Any())
                        {
                            response.Status = -1;
                            response.Message = "Draft has been modified. Please refresh the page.";
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.ClientMessage.AddRange(missingIds.Select(i => new MessageToTranslate() { KeywordText = i.ToString() }));
                            return response;
                        }
                    }

                    if (recordedTime != null)
                    {
                        // A nonzero Id refers to an existing recorded time; the client object is
                        // replaced by the stored record, so client-side field values are dropped.
                        if(recordedTime.Id != 0)
                        {
                            recordedTime = Application.Repositories.Crm.RecordedTimesRepository.Get(recordedTime.Id);
                            if(recordedTime == null)
                            {
                                response.Status = -1;
                                response.Message = "Unknown recorded time!";
                                return response;
                            }
                            // A recorded time may belong to one message only, so a time already
                            // linked is refused.
                            if(recordedTime.WorkTaskMessageId > 0)
                            {
                                response.Status = -1;
                                response.Message = "Recorded time already connected to a WorkTaskMessage";
                                return response;
                            }
                        }
                        else
                        {
                            // A new recorded time gets its task and user from the server and must
                            // have a start; DateTime.MinValue is the unset default.
                            recordedTime.WorkTaskId = taskId;
                            recordedTime.UserId = sessionData.User.Id;
                            if (recordedTime.RecordedStart == DateTime.MinValue)
                            {
                                response.Status = -1;
                                response.Message = "Start must be defined!";
                                return response;
                            }
                            // Saved now so it has an Id for the message's RecordedTimeId below;
                            // its WorkTaskMessageId is filled in after the message is saved.
                            Application.Repositories.Crm.RecordedTimesRepository.Save(recordedTime);
                        }
                    }

					// Reusing the draft keeps its Id, so attachments uploaded to the draft stay
					// with the posted message; its type switches from Draft to WorkTaskMessage.
					WorkTaskMessage newWorkTaskMessage = draft ?? new WorkTaskMessage();
                    newWorkTaskMessage.WorkTaskId = taskId;
                    newWorkTaskMessage.Type = WorkTaskMessageType.WorkTaskMessage;
                    newWorkTaskMessage.UserId = sessionData.User.Id;
                    newWorkTaskMessage.Created = DateTime.Now;
                    // The content passes through MailManager.Sanitize before it is stored and
                    // mailed.
                    newWorkTaskMessage.Content = MailManager.Sanitize(message);
                    // 0 stands for no recorded time, matching the > 0 checks used elsewhere.
                    newWorkTaskMessage.RecordedTimeId = recordedTime?.Id ?? 0;
                    // AttachmentCount is the number of checked ids sent by the client, not a count
                    // read from storage.
                    newWorkTaskMessage.AttachmentCount = attachedFileIds?.Count ?? 0;

                    // Without recipients EmailSubject is not set here, so a reused draft keeps the
                    // subject it had.
                    if (to != null && to.Count > 0)
                    {
                        newWorkTaskMessage.Type = WorkTaskMessageType.AddEmail;
                        newWorkTaskMessage.EmailSubject = subject;
                        newWorkTaskMessage.EmailRecipients = string.Join(", ", to);
                        // The Message-Id domain is the text after the first '@' of the configured
                        // sender address.
                        string domain = MailManager.Sender.Address.Split(new char[] { '@' })[1];
                        newWorkTaskMessage.EmailMessageId = MimeUtils.GenerateMessageId(domain);
                        List<MailResource> resources = null;
                        if (attachedFileIds != null)
                        {
                            IEnumerable<WorkTaskAttachment> fullAttachment = WorkTaskAttachmentsRepository.GetFullAttachments(attachedFileIds);
                            // Attachment contents are loaded in full and handed to the mail as
                            // resources under their stored file names.
                            resources = fullAttachment.Select(a=>new MailResource(a.FileName, null, null, a.Content, false)).ToList();
                        }
                        // The mailed body is the same sanitized text stored on the message.
                        MailManager.Send(null, to, subject, newWorkTaskMessage.Content, true, resources);
                    }
                    // The message Id read after this save links the recorded time below and
                    // appears in the trace text.
                    WorkTaskMessagesRepository.Save(newWorkTaskMessage);
                    if(attachedFileIds != null)
                    {
                        // ConnectToWorkTask receives the task id and the attachment ids checked
                        // against the draft.
                        WorkTaskAttachmentsRepository.ConnectToWorkTask(task.Id, attachedFileIds);
                    }
                    if (recordedTime != null)
                    {
                        // The second save of the recorded time completes the two-way link: the
                        // time now points to the message, which already points to the time.
                        recordedTime.WorkTaskMessageId = newWorkTaskMessage.Id;
                        Application.Repositories.Crm.RecordedTimesRepository.Save(recordedTime);
                    }

                    // The task is reloaded with its messages and recorded times so the client gets
                    // the state including the new message.
                    Application.Repositories.Crm.WorkTaskMessagesRepository.LoadWorkTaskMessagesForWorkTask(task);
                    Application.Repositories.Crm.WorkTasksRepository.LoadRecordedTimesForWorkTask(task);
                    response.WorkTasks = new List<WorkTask>() { task};

                    // Traced against the task id, with the new message id only in the text.
                    SaveTraceMessage(ServiceIds.CrmWorkTaskMessageCreate, TraceAction.Add, typeof(WorkTaskMessage), taskId, "Added message with id: " + newWorkTaskMessage.Id.ToString() + " to task with id: " + taskId.ToString());

                    tran.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to add message to work task";
                    log.LogMessage(Message.Generic, "Exception while adding message to work task. Trying to do rollback", ex);
                    try
                    {
                        tran.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.Generic, "Add message to work task rollback exception", ex2);
                    }
                }
                // Reached on success, after an early rejection and after a caught exception alike.
                return response;
            }
        }

        /// <summary>
        /// Replaces a message's content and re-links its recorded time: a nonzero recordedTimeId
        /// attaches that time, 0 detaches any current one. Only the author may edit.
        /// </summary>
        public WorkTaskMessagesServiceResponse WorkTaskMessageEdit(int id, string message, int recordedTimeId)
        {
            WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();
            // right check
            if (!CheckCRMRights(ref response, ActionsEnum.EDIT))
                return response;

            // validation
            if (string.IsNullOrWhiteSpace(message))
            {
                response.Status = -1;
                response.Message = "Message must not be empty!";
                return response;
            }

            // action
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var tran = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var workTaskMessage = Application.Repositories.Crm.WorkTaskMessagesRepository.Get(id);
                    if (workTaskMessage == null)
                    {
                        response.Status = -1;
                        response.Message = "unknown WorkTaskMessage!";
                        return response;
                    }
                    // Ownership is checked against the session user, in addition to the rights
                    // check.
                    if (workTaskMessage.UserId != sessionData.User.Id)
                    {
                        response.Status = -1;
                        response.Message = "You can only edit your own messages";
                        return response;
                    }

                    if (recordedTimeId != 0)
                    {
                        var recordedTime = Application.Repositories.Crm.RecordedTimesRepository.Get(recordedTimeId);
                        if (recordedTime == null)
                        {
                            response.Status = -1;
                            response.Message = "Unknown recorded time!";
                            return response;
                        }
                        // A time already linked to this same message is allowed, so re-sending the
                        // current id keeps the link.
                        if (recordedTime.WorkTaskMessageId > 0 && recordedTime.WorkTaskMessageId != workTaskMessage.Id)
                        {
                            response.Status = -1;
                            response.Message = "Recorded time already connected to a WorkTaskMessage";
                            return response;
                        }
                        // Moving to a different time first unlinks the old one; e.g. a message
                        // with time 5 edited with 9 sets time 5's WorkTaskMessageId to 0, links
                        // time 9 and stores 9 on the message.
                        if (workTaskMessage.RecordedTimeId > 0 && workTaskMessage.RecordedTimeId != recordedTimeId)
                        {
                            var previousTime = Application.Repositories.Crm.RecordedTimesRepository.Get(workTaskMessage.RecordedTimeId);
                            if (previousTime != null)
                            {
                                previousTime.WorkTaskMessageId = 0;
                                Application.Repositories.Crm.RecordedTimesRepository.Save(previousTime);
                            }
                        }
                        recordedTime.WorkTaskMessageId = workTaskMessage.Id;
                        Application.Repositories.Crm.RecordedTimesRepository.Save(recordedTime);
                        workTaskMessage.RecordedTimeId = recordedTimeId;
					}
                    else if (workTaskMessage.RecordedTimeId > 0)
                    {
                        // recordedTimeId 0 detaches the current time from both sides; if the
                        // stored time no longer exists, the message link is still cleared.
                        var currentTimeRecording = Application.Repositories.Crm.RecordedTimesRepository.Get(workTaskMessage.RecordedTimeId);
                        if(currentTimeRecording != null)
                        {
                            currentTimeRecording.WorkTaskMessageId = 0;
                            Application.Repositories.Crm.RecordedTimesRepository.Save(currentTimeRecording);
                        }

                        workTaskMessage.RecordedTimeId = 0;
                    }

                    // Sanitized the same way as when posting.
                    workTaskMessage.Content = MailManager.Sanitize(message);
                    Application.Repositories.Crm.WorkTaskMessagesRepository.Save(workTaskMessage);
                    response.WorkTaskMessages = new List<WorkTaskMessage>() { workTaskMessage };

                    // The owning task is returned too when it still exists, reloaded with messages
                    // and recorded times.
                    var workTask = Application.Repositories.Crm.WorkTasksRepository.Get(workTaskMessage.WorkTaskId);
                    if(workTask != null)
                    {
                        Application.Repositories.Crm.WorkTaskMessagesRepository.LoadWorkTaskMessagesForWorkTask(workTask);
                        Application.Repositories.Crm.WorkTasksRepository.LoadRecordedTimesForWorkTask(workTask);
                        response.WorkTasks = new List<WorkTask>() { workTask };
                    }

                    // Traced against the message id.
                    SaveTraceMessage(ServiceIds.CrmWorkTaskMessageUpdate, TraceAction.Update, typeof(WorkTaskMessage), workTaskMessage.Id, "Updated workTimeMessage");

                    tran.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to update workTaskMessage";
                    log.LogMessage(Message.Generic, "Exception while updating workTaskMessage. Trying to do rollback", ex);
                    try
                    {
                        tran.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.Generic, "Edit workTaskMessage rollback exception", ex2);
                    }
                }
                return response;
            }
        }

		/// <summary>
		/// Deletes one of the caller's own messages after clearing the back link from its recorded
		/// time.
		/// </summary>
		public WorkTaskMessagesServiceResponse WorkTaskMessageDelete(int id)
		{
			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();
			// right check
			if (!CheckCRMRights(ref response, ActionsEnum.DELETE))
				return response;

			// action
			using (LockManager.Locker.WriteLock())
			using (DBManager.dbHelper.GetConnection())
			using (var tran = DBManager.dbHelper.BeginTransaction())
			{
				try
				{
					var workTaskMessage = Application.Repositories.Crm.WorkTaskMessagesRepository.Get(id);
					if (workTaskMessage == null)
					{
						response.Status = -1;
						response.Message = "unknown WorkTaskMessage!";
						return response;
					}
					if (workTaskMessage.UserId != sessionData.User.Id)
					{
						response.Status = -1;
						response.Message = "You can only delete your own messages";
						return response;
					}
                    // Looked up even when RecordedTimeId is 0; the link is cleared only if a
                    // record comes back.
                    var recordedTime = Application.Repositories.Crm.RecordedTimesRepository.Get(workTaskMessage.RecordedTimeId);
                    if(recordedTime != null)
                    {
                        // Unlinked rather than deleted, so the recorded time itself remains.
                        recordedTime.WorkTaskMessageId = 0;
                        Application.Repositories.Crm.RecordedTimesRepository.Save(recordedTime);
                    }

					// Deleted after the unlink, both inside the same transaction.
					Application.Repositories.Crm.WorkTaskMessagesRepository.Delete(workTaskMessage);

					tran.Commit();
				}
				catch (Exception ex)
				{
					response.Status = -4;
					response.Message = "Failed to update workTaskMessage";
					log.LogMessage(Message.Generic, "Exception while updating workTaskMessage. Trying to do rollback", ex);
					try
					{
						tran.Rollback();
					}
					catch (Exception ex2)
					{
						log.LogMessage(Message.Generic, "Edit workTaskMessage rollback exception", ex2);
					}
				}
				return response;
			}
		}

		/// <summary>
		/// Stores an uploaded file as an attachment of the caller's own draft, up to 5,000,000
		/// bytes.
		/// </summary>
		public WorkTaskMessagesServiceResponse AttachFileToMessage(Stream file, int workTaskMessageId, string fileName)
		{
			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();
			// right check
			if (!CheckCRMRights(ref response, ActionsEnum.ADD))
				return response;

			// action
			using (LockManager.Locker.WriteLock())
			using (DBManager.dbHelper.GetConnection())
			using (var tran = DBManager.dbHelper.BeginTransaction())
			{
				try
				{
					var workTaskMessage = Application.Repositories.Crm.WorkTaskMessagesRepository.Get(workTaskMessageId);
					// A missing message and a non-draft message get the same answer; posted
					// messages cannot gain attachments here.
					if (workTaskMessage == null || workTaskMessage.Type != WorkTaskMessageType.Draft)
					{
						response.Status = -1;
						response.Message = "Attachments can only be added to a draft.";
						return response;
					}
					if (workTaskMessage.UserId != sessionData.User.Id)
					{
						response.Status = -1;
						response.Message = "Attachments can only be added to your own draft.";
						return response;
					}
                    // The upload time and uploading user come from the server, not the client.
                    WorkTaskAttachment attachment = new WorkTaskAttachment()
                    {
						FileName = fileName,
						WorkTaskMessageId = workTaskMessageId,
						CodeksUserId = sessionData.User.Id,
						UploadTime = DateTime.Now
					};

                    using (MemoryStream ms = new MemoryStream())
					{
						// The whole stream is copied into memory before its size is known, so the
						// limit is checked after reading; e.g. 5,000,000 bytes pass and 5,000,001
						// are refused.
						file.CopyTo(ms);
						if (ms.Length > 5000000)
                        {
							response.Status = -1;
							response.Message = "File too large.";
							return response;
						}
						attachment.Content = ms.ToArray();
					}

            		WorkTaskAttachmentsRepository.Save(attachment);

					// The response wraps the saved attachment in a new, unsaved WorkTask only to
					// carry it in DraftAttachments.
					response.WorkTasks = new List<WorkTask>() { new WorkTask() { DraftAttachments = new List<WorkTaskAttachment>() { attachment } } };
					tran.Commit();
				}
				catch (Exception ex)
				{
					response.Status = -4;
					response.Message = "Failed to attach file to workTaskMessage";
					log.LogMessage(Message.Generic, "Exception while attaching file to workTaskMessage. Trying to do rollback", ex);
					try
					{
						tran.Rollback();
					}
					catch (Exception ex2)
					{
						log.LogMessage(Message.Generic, "Attaching file to workTaskMessage rollback exception", ex2);
					}
				}
			}
			return response;
		}

		/// <summary>
		/// Shared gate for every operation: license first (-2), then client session (-1), then full
		/// CRM access (-3).
		/// </summary>
		private bool CheckCRMRights(ref WorkTaskMessagesServiceResponse response, ActionsEnum action)
        {
            // The license test comes first, so an unlicensed call fails with -2 before the session
            // is examined.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }
            if(sessionData.SessionType != SessionTypes.ClientSession)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }
            // Only full CRM access passes; a null user or a user without it ends with -3.
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for WorkTask";
            return false;
        }
    }
}
