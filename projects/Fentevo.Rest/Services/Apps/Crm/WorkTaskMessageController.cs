/*
 * Serves POST endpoints under Crm/WorkTasksService to read, draft, post, edit and delete messages
 * on CRM work tasks, and links them to recorded time entries and attachments. Each endpoint first
 * calls CheckCRMRights. Each endpoint that writes then takes the global write lock from
 * LockManager, opens a database transaction and calls Commit only as the last step of its try
 * block; an exception logs and attempts Rollback. A draft is looked up by task and current user,
 * and AddMessageToWorkTask either turns it into a saved message or mails its content and clears
 * it. Recorded times point at messages through WorkTaskMessageId, and messages point back through
 * RecordedTimeId.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Rest.Services.Apps.Crm
{
	[ApiController]
	[Route("Crm/WorkTasksService")]
	public class WorkTaskMessageController(IHttpContextAccessor httpContextAccessor) : FentevoWebApiControllerBase(typeof(WorkTaskMessageController), httpContextAccessor)
	{
		// GetWorkTaskMessage
		[HttpPost]
		[Route("GetWorkTaskMessage")]

		public WorkTaskMessagesServiceResponse GetWorkTaskMessage([FromBody] int workTaskMessageId)
		{
			// Failures are reported through Status and Message on this response, never by throwing
			// to the caller.
			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();

			if (CurrentSessionType != SessionTypes.AdminSession)
			{
				response.Status = ServiceStatuses.Error;
				response.Message = "Wrong session type";
				return response;
			}

			// When the check fails, the status and message that CheckCRMRights wrote are
			// overwritten with this more generic pair.
			if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.READ))
			{
				response.Status = ServiceStatuses.Error;
				response.Message = "User does not have the rights for this call";
				return response;
			}

			// An upgradable read lock is enough here because this endpoint only reads and writes a
			// trace record.
			using (LockManager.Locker.UpgradableReadLock())
			{
				WorkTaskMessage message = WorkTaskMessagesRepository.Get(workTaskMessageId);
				if (message == null)
				{
					response.Status = ServiceStatuses.Error;
					response.Message = "Message with id does not exist";
					return response;
				}

				// A single message is still returned as a one-element list, because the response
				// type carries a collection.
				response.WorkTaskMessages = [message];
				SaveTraceMessage(ServiceIds.WorkTaskMessageService, TraceAction.Read, typeof(WorkTaskMessage), message.Id);
				return response;
			}
		}

		// SaveWorkTaskMessageDraft
		[HttpPost]
		[Route("SaveWorkTaskMessageDraft")]
		public WorkTaskMessagesServiceResponse SaveWorkTaskMessageDraft(WorkTaskMessagesRequest request)
		{
			// These request fields are copied up front so the rest of the method works on plain
			// locals.
			var workTaskId = request.workTaskId;
			var subject = request.subject;
			var message = request.message;
			var recordedTime = request.recordedTime;

			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();

			if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.READ))
				return response;

			// Lock first, then transaction: every write endpoint here nests them in this order,
			// and early returns inside leave through both usings without calling Commit.
			using (LockManager.Locker.WriteLock())
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				try
				{
					WorkTask task = WorkTasksRepository.Get(workTaskId);
					if (task == null)
					{
						response.Status = ServiceStatuses.Error;
						response.Message = "unknown task!";
						return response;
					}

					// The trace action starts as Write and switches to Create only when no draft
					// exists yet for this task and user.
					TraceAction traceAction = TraceAction.Write;
					WorkTaskMessage draft = WorkTaskMessagesRepository.GetDraft(workTaskId, sessionData.User.Id);

					List<RecordedTime> oldRecordedtimes = [];
					if (draft == null)
					{
						traceAction = TraceAction.Create;
						draft = new WorkTaskMessage
						{
							WorkTaskId = workTaskId,
							UserId = sessionData.User.Id,
							Type = WorkTaskMessageType.Draft
						};
					}
					else
					{
						// An existing draft's recorded times are removed before saving, so the
						// draft ends up with only the time entry sent in this request, if any.
						RecordedTimesRepository.DeleteForWorkTaskMessageDraft(draft.Id);
					}

					draft.EmailSubject = subject;
					draft.Content = message;
					// The draft is saved before the time entry so that draft.Id exists when the
					// entry is linked to it below.
					WorkTaskMessagesRepository.Save(draft);

					if (recordedTime != null)
					{
						// A client-supplied id is kept only if that entry belongs to the current
						// user and is unlinked or linked to this same draft. Otherwise the id is
						// reset to 0 rather than reusing the other record.
						if (recordedTime.Id != 0)
						{
							RecordedTime existingTime = RecordedTimesRepository.Get(recordedTime.Id);
							if (existingTime != null && (existingTime.UserId != sessionData.User.Id || (existingTime.WorkTaskMessageId > 0 && existingTime.WorkTaskMessageId != draft.Id)))
								recordedTime.Id = 0;
						}
						// Task, user and draft link are always set from the server side, whatever
						// the client sent in these fields.
						recordedTime.WorkTaskMessageId = draft.Id;
						recordedTime.WorkTaskId = workTaskId;
						recordedTime.UserId = sessionData.User.Id;
						RecordedTimesRepository.Save(recordedTime);
					}

					response.WorkTaskMessages = [draft];

					transaction.Commit();
				}
				catch (Exception e)
				{
					response.Status = ServiceStatuses.ErrorDuringServiceRealization;
					response.Message = "Failed to save worktask message draft";
					log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Exception while saving worktask message draft. Trying to do rollback", e);
					try
					{
						transaction.Rollback();
					}
					catch (Exception exc)
					{
						log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Save worktask message draft rollback exception", exc);
					}
				}
			}

			return response;
		}

		// AddMessageToWorkTask
		[HttpPost]
		[Route("AddMessageToWorkTask")]
		public WorkTaskMessagesServiceResponse AddMessageToWorkTask(WorkTaskMessagesRequest request)
		{
			var workTaskId = request.workTaskId;
			var subject = request.subject;
			var message = request.message;
			var to = request.to;
			var cc = request.cc;
			var recordedTime = request.recordedTime;
			// An explicit recordedTimeId takes precedence over the embedded object's Id. For
			// example, 5 and 9 give 5, while 0 and 9 give 9, and 0 with no object gives 0.
			int recordedTimeId = request.recordedTimeId != 0 ? request.recordedTimeId : recordedTime?.Id ?? 0;
			var attachedFileIds = request.attachedFileIds;

			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();

			if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.READ))
				return response;

			// Content is required even when no mail is sent; the subject is required only when
			// there are recipients.
			if (string.IsNullOrWhiteSpace(message))
			{
				response.Status = ServiceStatuses.Error;
				response.Message = "Message must not be empty!";
				return response;
			}

			if (to != null && to.Count > 0 && string.IsNullOrWhiteSpace(subject))
			{
				response.Status = ServiceStatuses.Error;
				response.Message = "Subject must not be empty!";
				return response;
			}

			if (to != null)
			{
				response.ClientMessage = [.. to.Where(a => !Validators.IsValidMailAddress(a)).Select(a => new MessageToTranslate(a + " is not a valid mail adress", true, 0))];
				if (response.ClientMessage.Count > 0)
				{
					response.Status = ServiceStatuses.Error;
					return response;
				}
			}
			// An empty list is turned into null so that later steps only need a null check, and
			// AttachmentCount then becomes 0.
			if (attachedFileIds?.Count == 0)
				attachedFileIds = null;

			using (Fentevo.Application.Managers.LockManager.Locker.WriteLock())
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				try
				{
					WorkTask task = WorkTasksRepository.Get(workTaskId);
					if (task == null)
					{
						response.Status = ServiceStatuses.Error;
						response.Message = "unknown task!";
						return response;
					}
					// Check validity of attachments
					WorkTaskMessage draft = WorkTaskMessagesRepository.GetDraft(task.Id, sessionData.User.Id);
					// Every attachment id passed in must already be saved on the current draft.
					// For example, passed [4, 7] against saved [4] leaves 7 as inconsistent; it is
					// returned as KeywordText "7" and nothing is written.
					if (attachedFileIds != null)
					{
						// Get currently saved ids (minimal, no content)
						var saved = WorkTaskAttachmentsRepository.GetMinDraftAttachments(draft.Id).Select(a => a.Id);
						// Get all passed ids that are not saved
						var inconsistent = attachedFileIds.Except(saved);
						// If non matched - something has changed, abort message
						if (inconsistent.Any())
						{
							response.Status = ServiceStatuses.Error;
							response.Message = "Draft has been modified. Please refresh the page.";
							response.ClientMessage = [];
							response.ClientMessage.AddRange(inconsistent.Select(i => new MessageToTranslate { KeywordText = i.ToString() }));
							return response;
						}
					}

					// A referenced existing time entry must exist and must not be linked to any
					// message yet.
					if (recordedTimeId != 0)
					{
						recordedTime = RecordedTimesRepository.Get(recordedTimeId);
						if (recordedTime == null)
						{
							response.Status = ServiceStatuses.Error;
							response.Message = "Unknown recorded time!";
							return response;
						}
						if (recordedTime.WorkTaskMessageId > 0)
						{
							response.Status = ServiceStatuses.Error;
							response.Message = "Recorded time already connected to a WorkTaskMessage";
							return response;
						}
					}
					else
					{
						// A new time entry sent in the body is bound to this task and user. An
						// unset RecordedStart, which has the default DateTime.MinValue, is
						// rejected.
						if (recordedTime != null)
						{
							recordedTime.WorkTaskId = workTaskId;
							recordedTime.UserId = sessionData.User.Id;
							if (recordedTime.RecordedStart == DateTime.MinValue)
							{
								response.Status = ServiceStatuses.Error;
								response.Message = "Start must be defined!";
								return response;
							}
							// The entry replaces any time entries held by the draft, and it is
							// saved here so its Id is available when the message is filled below.
							if (draft != null)
								RecordedTimesRepository.DeleteForWorkTaskMessageDraft(draft.Id);
							RecordedTimesRepository.Save(recordedTime);
						}
					}

					// Reusing the draft object keeps the draft's id, so posting turns the draft
					// into the real message instead of leaving a second record.
					WorkTaskMessage workTaskMessage = draft ?? new WorkTaskMessage();
					workTaskMessage.WorkTaskId = workTaskId;
					workTaskMessage.Type = WorkTaskMessageType.WithContent;
					workTaskMessage.UserId = sessionData.User.Id;
					workTaskMessage.Created = DateTime.Now;
					// Content is stored only after MailManager.Sanitize, and that sanitized text
					// is also what gets mailed.
					workTaskMessage.Content = MailManager.Sanitize(message);
					// The entry's own Id wins; the id from the request is used only when no entry
					// object is at hand.
					workTaskMessage.RecordedTimeId = recordedTime?.Id ?? recordedTimeId;
					workTaskMessage.AttachmentCount = attachedFileIds?.Count ?? 0;

					// Check if mail should be sent
					if (to != null && to.Count > 0)
					{
						List<MailResource> attachments = null;
						if (attachedFileIds != null)
						{
							List<WorkTaskAttachment> fullAttachments = WorkTaskAttachmentsRepository.GetFullAttachments(attachedFileIds);
							// Attachments are loaded with full content here, because the mail
							// needs the file bytes.
							attachments = [.. fullAttachments.Select(a => new MailResource(a.FileName, null, null, a.Content, false))];
						}

						// The task id is appended to the subject. For example, subject "Offer" on
						// task 42 becomes "Offer {ID:42}".
						subject = subject + " {ID:" + workTaskId.ToString() + "}";

						MailManager.Send(null, to, subject, workTaskMessage.Content, true, attachments, workTaskId, sessionData.User.Id);

						// Clear draft when sending (hard saved message has no draft)
						WorkTaskMessagesRepository.ClearDraft(task.Id, sessionData.User.Id);

						// The draft attachment rows are deleted only after Send, because the mail
						// was built from their content.
						if (attachedFileIds != null)
							// Dispose of draft attachments
							WorkTaskAttachmentMap.DeleteAllWhere("WHERE Id IN (" + string.Join(", ", attachedFileIds) + ")");
					}
					else
					{
						// The message is saved before linking so that workTaskMessage.Id is known
						// for the attachments and the time entry.
						WorkTaskMessagesRepository.Save(workTaskMessage);
						// Eventual attachments
						if (attachedFileIds != null)
						{
							// Draft attachments are connected to the task and then handed to the
							// file handler by id.
							WorkTaskAttachmentsRepository.ConnectToWorkTask(task.Id, attachedFileIds);
							WorkTaskFileHandler.SaveAttachmentsByIdList(attachedFileIds);
						}
						if (recordedTime != null)
						{
							recordedTime.WorkTaskMessageId = workTaskMessage.Id;
							RecordedTimesRepository.Save(recordedTime);
						}
					}
					// The task's messages and recorded times are reloaded so that the response
					// shows the state after this change.
					WorkTaskMessagesRepository.LoadWorkTaskMessagesForWorkTask(task);
					WorkTasksRepository.LoadRecordedTimesForWorkTask(task);
					response.WorkTasks = [task];
					SaveTraceMessage(ServiceIds.WorkTaskService, TraceAction.Create, typeof(WorkTaskMessage), workTaskId, "Added message with id: " + workTaskMessage.Id.ToString() + " to task with id: " + workTaskId.ToString());

					transaction.Commit();
				}
				catch (Exception e)
				{
					response.Status = ServiceStatuses.ErrorDuringServiceRealization;
					response.Message = "Failed to add message to work task";
					log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Exception while adding message to work task. Trying to do rollback", e);
					try
					{
						transaction.Rollback();
					}
					catch (Exception exc)
					{
						log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Add message to work task rollback exception", exc);
					}
				}

			}

			return response;
		}

		// WorkTaskMessageEdit
		[HttpPost]
		[Route("WorkTaskMessage/Edit")]
		public WorkTaskMessagesServiceResponse WorkTaskMessageEdit(WorkTaskMessagesRequest request)
		{
			// Only id, message and recordedTimeId are read from the request; the subject and
			// recipients are not used when editing.
			var id = request.id;
			var message = request.message;
			var recordedTimeId = request.recordedTimeId;

			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();

			if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.UPDATE))
				return response;

			if (string.IsNullOrWhiteSpace(message))
			{
				response.Status = ServiceStatuses.Error;
				response.Message = "Message must not be empty!";
				return response;
			}
			
			using (LockManager.Locker.WriteLock())
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				try
				{
					WorkTaskMessage workTaskMessage = WorkTaskMessagesRepository.Get(id);
					if (workTaskMessage == null)
					{
						response.Status = ServiceStatuses.Error;
						response.Message = "unknown WorkTaskMessage!";
						return response;
					}

					RecordedTime recordedTime = null;

					// A non-zero id links that entry to this message. The entry may already be
					// linked, but only to this same message.
					if (recordedTimeId != 0)
					{
						recordedTime = RecordedTimesRepository.Get(recordedTimeId);
						if (recordedTime == null)
						{
							response.Status = ServiceStatuses.Error;
							response.Message = "Unknown recorded time!";
							return response;
						}
						if (recordedTime.WorkTaskMessageId > 0 && recordedTime.WorkTaskMessageId != workTaskMessage.Id)
						{
							response.Status = ServiceStatuses.Error;
							response.Message = "Recorded time already connected to a WorkTaskMessage";
							return response;
						}
						// A different entry that was linked before is released by setting its
						// WorkTaskMessageId back to 0, so only one entry points at the message.
						if (workTaskMessage.RecordedTimeId > 0 && workTaskMessage.RecordedTimeId != recordedTimeId)
						{
							RecordedTime previousTime = RecordedTimesRepository.Get(workTaskMessage.RecordedTimeId);
							if (previousTime != null)
							{
								previousTime.WorkTaskMessageId = 0;
								RecordedTimesRepository.Save(previousTime);
							}
						}
						// Both sides of the link are written: the entry points at the message, and
						// the message's RecordedTimeId points at the entry.
						recordedTime.WorkTaskMessageId = workTaskMessage.Id;
						RecordedTimesRepository.Save(recordedTime);
						workTaskMessage.RecordedTimeId = recordedTimeId;
					}
					else
					{
						// A recordedTimeId of 0 means detach: the old entry is released and the
						// message's RecordedTimeId is cleared.
						if (workTaskMessage.RecordedTimeId > 0)
						{
							RecordedTime oldRecordedTime = RecordedTimesRepository.Get(workTaskMessage.RecordedTimeId);
							if (oldRecordedTime != null)
							{
								oldRecordedTime.WorkTaskMessageId = 0;
								RecordedTimesRepository.Save(oldRecordedTime);
							}

							workTaskMessage.RecordedTimeId = 0;
						}
					}

					workTaskMessage.Content = MailManager.Sanitize(message);
					WorkTaskMessagesRepository.Save(workTaskMessage);
					response.WorkTaskMessages = [workTaskMessage];

					// The owning task is reloaded only to fill the response, and a missing task
					// just leaves WorkTasks unset.
					WorkTask updatedTask = WorkTasksRepository.Get(workTaskMessage.WorkTaskId);
					if (updatedTask != null)
                    {
						WorkTaskMessagesRepository.LoadWorkTaskMessagesForWorkTask(updatedTask);
						WorkTasksRepository.LoadRecordedTimesForWorkTask(updatedTask);
						response.WorkTasks = [updatedTask];
					}

					SaveTraceMessage(ServiceIds.WorkTaskMessageEditService, TraceAction.Write, typeof(WorkTaskMessage), workTaskMessage.Id, "Updated workTimeMessage");

					transaction.Commit();
				}
				catch (Exception e)
				{
					response.Status = ServiceStatuses.ErrorDuringServiceRealization;
					response.Message = "Failed to update workTaskMessage";
					log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Exception while updating workTaskMessage. Trying to do rollback", e);
					try
					{
						transaction.Rollback();
					}
					catch (Exception exc)
					{
						log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Edit workTaskMessage rollback exception", exc);
					}
				}

			}

			return response;
		}

		// WorkTaskMessageDelete
		[HttpPost]
		[Route("WorkTaskMessage/Delete")]
		public WorkTaskMessagesServiceResponse WorkTaskMessageDelete([FromBody]int id)
		{
			WorkTaskMessagesServiceResponse response = new WorkTaskMessagesServiceResponse();

			if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.DELETE))
				return response;

			using (LockManager.Locker.WriteLock())
			using (var transaction = DBManager.dbHelper.BeginTransaction())
			{
				try
				{
					WorkTaskMessage workTaskMessage = WorkTaskMessagesRepository.Get(id);
					if (workTaskMessage == null)
					{
						response.Status = ServiceStatuses.Error;
						response.Message = "unknown WorkTaskMessage!";
						return response;
					}

					// Deleting is limited to the message's author, even for users who pass the CRM
					// rights check.
					if (workTaskMessage.UserId != sessionData.User.Id)
					{
						response.Status = ServiceStatuses.Error;
						response.Message = "You can only delete your own messages";
						return response;
					}

					// A linked time entry is kept but unlinked, so the recorded time survives the
					// message.
					RecordedTime recordedTime = RecordedTimesRepository.Get(workTaskMessage.RecordedTimeId);
					if (recordedTime != null)
					{
						recordedTime.WorkTaskMessageId = 0;
						RecordedTimesRepository.Save(recordedTime);
					}

					// Dispose of eventual attacments
					if (workTaskMessage.AttachmentCount > 0)
					{
						WorkTaskFileHandler.DeleteAllAttachments(workTaskMessage);
					}

					WorkTaskMessagesRepository.Delete(workTaskMessage);

					transaction.Commit();
				}
				catch (Exception e)
				{
					response.Status = ServiceStatuses.ErrorDuringServiceRealization;
					response.Message = "Failed to update workTaskMessage";
					log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Exception while updating workTaskMessage. Trying to do rollback", e);
					try
					{
						transaction.Rollback();
					}
					catch (Exception exc)
					{
						log.LogMessage(Fentevo.FentevoLib.Logger.Message.scExceptionOccured, "Edit workTaskMessage rollback exception", exc);
					}
				}

			}

			return response;
		}

		/// <summary>
		/// Runs three checks in order and writes the failure into response: license, then admin
		/// session, then CRM full access. A failed license gives ErrorNotAnEnterprise, a wrong
		/// session type gives Error, and a null user or a user without CRMFullAccess gives
		/// ErrorUnauthorized.
		/// </summary>
		private bool CheckCRMRights(ref WorkTaskMessagesServiceResponse response, AdminRight.ActionsEnum action)
		{
			if (!CodeksConfigManager.haveLicense(8, 7))
			{
				response.Status = ServiceStatuses.ErrorNotAnEnterprise;
				response.Message = "Invalid license";
				return false;
			}
			if (sessionData.SessionType != SessionTypes.AdminSession)
			{
				response.Status = ServiceStatuses.Error;
				response.Message = "Invalid session type";
				return false;
			}
			// Passing depends only on CRMFullAccess; the action argument is not consulted in this
			// body.
			if (sessionData.User != null && sessionData.User.CRMFullAccess)
			{
				return true;
			}
			response.Status = ServiceStatuses.ErrorUnauthorized;
			response.Message = "User does not have right for WorkTask";
			return false;
		}
	}
}
