/*
 * Exposes the CRM work-task operations as service endpoints: paged search, loading one task with
 * its related data, paging its activity timeline, saving, archiving, deleting, restoring, tagging,
 * and linking or unlinking sub-tasks, phone calls and received mails. Each public method builds an
 * empty WorkTaskServiceResponse and passes it to CheckCRMRights, which fills Status and Message
 * when access is refused. Most of the work runs inside a LockManager lock and a DBManager
 * connection. The multi-row write paths also open a transaction that is committed at the end of
 * the try block and rolled back on any exception, which is reported as Status -4. The private Load
 * helpers fill a WorkTask's related collections after it is read or saved, so callers get a
 * populated task back.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DomainMapper;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Managers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Fentevo.Utils;
using Fentevo.Application;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain.Mail;
using Fentevo.DAL;
using Fentevo.DomainMaps;
using Fentevo.Domain.Crm;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class WorkTasksService : ServiceBase, IWorkTasksService
    {
        /// <summary>
        /// Shared logger, used only in the catch blocks to record the original exception and any
        /// failure of the rollback that follows it.
        /// </summary>
        private FentevoLib.Logger.IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Serves a DataTables-style grid request: start and length select the page, and columns,
        /// order, search and searchTables are passed unchanged to the repository, which builds the
        /// query.
        /// </summary>
        public WorkTaskServiceResponse WorkTaskPagedSearch(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start, int length, DataTablesSearch search, string[] searchTables)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                var response = new WorkTaskServiceResponse();

                if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Read))
                {
                    return response;
                }

                int totalCount;
                int filteredCount;

                // The repository reports two counts: totalCount is the number of rows before the
                // search filter is applied, and filteredCount is the number after it. The grid
                // uses both to show paging information.
                var workTasks = WorkTasksRepository.GetPaged(start, length, columns, order, search, searchTables, out totalCount, out filteredCount);

                // Echoing draw back as sEcho lets the client match this response to the request
                // that produced it when several requests are in flight.
                response.sEcho = draw;
                response.iTotalRecords = totalCount;
                response.iTotalDisplayRecords = filteredCount;

                response.WorkTasks = workTasks;

                SaveTraceMessage(ServiceIds.workTasksServiceWorkTaskPagedSearch, TraceAction.Read, typeof(PartnerContact), 0, "Get all PartnerContacts");

                return response;
            }
        }

        /// <summary>
        /// Returns a one-element list holding the task with every related collection loaded, plus
        /// the calling user's unsent message draft and that draft's attachments when a draft
        /// exists.
        /// </summary>
        public WorkTaskServiceResponse GetWorkTask(int id)
        {
            var response = new WorkTaskServiceResponse();

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Read))
            {
                return response;
            }

            var workTask = WorkTasksRepository.Get(id);
            // An unknown id is reported as Status -1 and the response carries no task list.
            if (workTask == null)
            {
                response.Status = -1;
                response.Message = "unknown task!";
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // These loads each fill a separate property of the same task and do not depend on
                // one another. The draft lookup below uses workTask.Id and the current session
                // user.
                LoadAssignedUserForWorkTask(workTask);
                LoadTagsForWorkTask(workTask);
                LoadParticipantsForWorkTask(workTask);
                WorkTasksRepository.LoadRecordedTimesForWorkTask(workTask);
                LoadPhoneCallsForWorkTask(workTask);
                LoadUserDocumentsForWorkTask(workTask);
                LoadReceivedEmailsForWorkTask(workTask);
                LoadPartnersForWorkTask(workTask);
                WorkTaskMessagesRepository.LoadWorkTaskMessagesForWorkTask(workTask);
                // Drafts are kept per user, so two users opening the same task each see only their
                // own draft.
                workTask.UserMessageDraft = WorkTaskMessagesRepository.GetDraft(workTask.Id, sessionData.User.Id);

                // Attachments hang off the draft's Id, so they can be fetched only after a draft
                // has been found.
                if (workTask.UserMessageDraft != null)
                {
                    workTask.DraftAttachments = WorkTaskAttachmentsRepository.GetMinDraftAttachments(workTask.UserMessageDraft.Id);
                }

                response.WorkTasks = new List<WorkTask>(){ workTask };

                SaveTraceMessage(ServiceIds.workTasksServiceGetWorkTask, TraceAction.Read, typeof(WorkTask), id, "Get work task with id:"  + id.ToString());

                return response;
            }
        }

        /// <summary>
        /// Returns one page of the task's activity list. HasMore tells the client whether another
        /// page follows, without a separate count query.
        /// </summary>
        public WorkTaskServiceResponse GetWorkTaskTimeline(int workTaskId, int length, int start)
        {
            var response = new WorkTaskServiceResponse();

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Read))
            {
                return response;
            }

            var workTask = WorkTasksRepository.Get(workTaskId);
            if (workTask == null)
            {
                response.Status = -1;
                response.Message = "unknown task!";
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // Requests one row more than the page size as a probe. For example, length 20 asks
                // for 21 rows. If 21 arrive, a 21st exists, so HasMore is set and the extra row is
                // dropped. If 15 arrive, the list is returned as is and HasMore is not touched.
                response.WorkTaskActivities = WorkTaskActivityRepository.GetPagedForWorkTask(workTask.Id, start, length + 1);
                if (response.WorkTaskActivities.Count > length)
                {
                    response.HasMore = true;
                    response.WorkTaskActivities.RemoveAt(response.WorkTaskActivities.Count - 1);
                }

                SaveTraceMessage(ServiceIds.workTasksServiceGetWorkTaskTimeline, TraceAction.Read, typeof(WorkTask), 0, "");
            }

            return response;
        }

        /// <summary>
        /// Creates a task when Id is 0 and otherwise updates an existing one. It then rewrites the
        /// tag, participant and partner link rows from the incoming lists and returns the task as
        /// read back from storage.
        /// </summary>
        public WorkTaskServiceResponse SaveWorkTask(WorkTask task)
        {
            var response = new WorkTaskServiceResponse();

            // The null check must come before the rights check, because choosing between the add
            // and edit rights reads task.Id.
            if (task == null)
            {
                response.Status = -1;
                response.Message = "Task is required!";
                return response;
            }

            var isNew = task.Id == 0;

            // New tasks need Crm_Add and existing ones need Crm_Edit. Both go through the same
            // rights check.
            if (!CheckCRMRights(ref response, isNew ? Fentevo.Domain.AdminRight.ActionsEnum.Crm_Add : Fentevo.Domain.AdminRight.ActionsEnum.Crm_Edit))
            {
                return response;
            }

            if (string.IsNullOrWhiteSpace(task?.Name))
            {
                response.Status = -1;
                response.Message = "Name is required!";
                return response;
            }

            // A write lock and a transaction cover the task row, its link rows and any
            // recorded-time updates, so they are committed or rolled back together.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    if (isNew)
                    {
                        task.CodeksUserId = sessionData.User.Id;
                        task.CreatedOn = DateTime.Now;
                        task.CreatedByEmailAddress = sessionData.User.Email;
                        task.CreatedByEmailSender = sessionData.User.LastAndFirstName;
                        task.TaskStatus = WorkTaskStatus.TODO;
                    }
                    else
                    {
                        // The stored copy, not the incoming one, decides whether the task may be
                        // edited. A task is treated as archived or deleted when the matching date
                        // is later than DateTime.MinValue.
                        var existing = WorkTasksRepository.Get(task.Id);
                        if (existing == null)
                        {
                            response.Status = -1;
                            response.Message = "Task does not exist";
                            // These early returns leave the using blocks without calling Commit.
                            return response;
                        }

                        if (existing.ArchivedOn > DateTime.MinValue)
                        {
                            response.Status = -1;
                            response.Message = "Archived task can not be edited";
                            return response;
                        }

                        if (existing.DeletedOn > DateTime.MinValue)
                        {
                            response.Status = -1;
                            response.Message = "Deleted task can not be edited";
                            return response;
                        }
                    }

                    // The link rows below are written with task.Id, so the task row is saved
                    // first.
                    WorkTasksRepository.Save(task);

                    if (isNew)
                    {
                        // Only the first phone call in the incoming list is linked to a new task,
                        // and only if that call still exists.
                        if (task.PhoneCalls?.Count > 0)
                        {
                            var st = PhoneCallsRepository.Get(task.PhoneCalls[0].Id);
                            if (st != null)
                            {
                                st.WorkTaskId = task.Id;
                                PhoneCallsRepository.Save(st);

                                SaveTraceMessage(ServiceIds.workTasksServiceAddWorkTaskConnection, TraceAction.Update, typeof(PhoneCall), st.Id,
                                   "Connected PhoneCall id: " + st.Id.ToString() + " to WorkTask id: " + task.Id.ToString());
                            }
                        }
                    }
                    else
                    {
                        // An update replaces links rather than merging them. All tag, participant
                        // and partner rows for the task are deleted here and re-inserted from the
                        // incoming lists. If a list is null, the task ends up with no links of
                        // that kind. For example, sending Tags as null removes every tag.
                        WorkTaskTagMap.DeleteAllWhere("WHERE WorkTaskId = " + task.Id.ToString());
                        WorkTaskParticipantMap.DeleteAllWhere("WHERE WorkTaskId = " + task.Id.ToString());
                        WorkTaskPartnerMap.DeleteAllWhere("WHERE WorkTaskId = " + task.Id.ToString());

                        // Marking a task DONE stops its running timers. A recorded time whose
                        // RecordedEnd is still DateTime.MinValue is treated as open, so it gets
                        // the current time as its end and Ongoing is set to false.
                        if (task.TaskStatus == WorkTaskStatus.DONE)
                        {
                            var rts = RecordedTimeMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id.ToString()).Where(rt => rt.RecordedEnd == DateTime.MinValue);
                            foreach (var rt in rts)
                            {
                                rt.RecordedEnd = DateTime.Now;
                                rt.Ongoing = false;
                                RecordedTimeMap.Update(rt);
                            }
                        }
                    }

                    if (task.Tags != null)
                    {
                        // Distinct keeps a tag that is listed twice from producing two identical
                        // link rows.
                        foreach (var tagId in task.Tags.Select(t => t.Id).Distinct())
                            WorkTaskTagMap.Insert(new WorkTaskTag()
                            {
                                WorkTaskId = task.Id,
                                TagDefinitionId = tagId
                            });
                    }

                    if (task.WorkTaskParticipants != null)
                    {
                        // Participants arrive as BasicUserInfo objects, and only their Id is
                        // stored, as the UserId of the link row.
                        foreach (var wtp in task.WorkTaskParticipants.Select(wtp => wtp.Id).Distinct())
                         WorkTaskParticipantMap.Insert(new WorkTaskParticipant()
                         {
                             WorkTaskId = task.Id,
                             UserId = wtp
                         });
                    }

                    if (task.WorkTaskPartners != null)
                    {
                        // WorkTaskPartners is a plain list of partner ids, the same shape that
                        // LoadPartnersForWorkTask produces.
                        foreach (var prd in task.WorkTaskPartners.Distinct())
                        WorkTaskPartnerMap.Insert(new WorkTaskPartner()
                        {
                            WorkTaskId = task.Id,
                            PartnerId = prd
                        });
                    }

                    // Reloading replaces the client-supplied collections with what is actually
                    // stored, so the response shows the deduplicated links and the closed timers.
                    LoadAssignedUserForWorkTask(task);
                    LoadTagsForWorkTask(task);
                    LoadParticipantsForWorkTask(task);
                    WorkTasksRepository.LoadRecordedTimesForWorkTask(task);
                    LoadPhoneCallsForWorkTask(task);
                    LoadUserDocumentsForWorkTask(task);
                    LoadReceivedEmailsForWorkTask(task);
                    LoadPartnersForWorkTask(task);

                    response.WorkTasks = new List<WorkTask> { task };

                    SaveTraceMessage(ServiceIds.workTasksServiceSaveWorkTask, TraceAction.Update, typeof(WorkTask), task.Id,
                        "Saved work task with id: " + task.Id.ToString());

                    // Commit is the last step of the try block. Any exception before it skips the
                    // commit and lands in the catch block below.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    // Status -4 marks an unexpected exception, as opposed to the -1 validation
                    // failures above. A failing rollback is only logged, and the same -4 response
                    // is still returned.
                    response.Status = -4;
                    response.Message = "Failed to save work task";

                    log.LogMessage(Message.notice, "Exception while saving work task data. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.notice, "Save work task rollback exception", ex2);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Stamps the task as archived by the current user and clears any deletion stamp. This
        /// keeps archived and deleted mutually exclusive. The operation needs the Crm_Edit right.
        /// </summary>
        public WorkTaskServiceResponse ArchiveWorkTask(int taskId)
        {
            var response = new WorkTaskServiceResponse();

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Edit))
            {
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var task = WorkTasksRepository.Get(taskId);
                    if (task == null)
                    {
                        response.Status = -1;
                        response.Message = "Task is required!";
                        return response;
                    }

                    // Archiving twice is refused, so the original ArchivedOn and ArchivedBy values
                    // are kept.
                    if (task.ArchivedOn > DateTime.MinValue)
                    {
                        response.Status = -1;
                        response.Message = "Task is already archived!";
                        return response;
                    }

                    // Clearing the deletion fields lets a deleted task be moved straight to
                    // archived. Afterwards only ArchivedOn is set.
                    task.DeletedOn = DateTime.MinValue;
                    task.DeletedBy = 0;
                    task.ArchivedOn = DateTime.Now;
                    task.ArchivedBy = sessionData.User.Id;

                    WorkTasksRepository.Save(task);

                    response.WorkTasks = new List<WorkTask> { task };

                    SaveTraceMessage(ServiceIds.workTasksServiceArchiveWorkTask, TraceAction.Update, typeof(WorkTask), task.Id,
                        "Archived work task with id: " + task.Id.ToString());

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to archive work task";

                    log.LogMessage(Message.notice, "Exception while archiving work task data. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.notice, "Archive work task rollback exception", ex2);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Soft-deletes the task by stamping DeletedOn and DeletedBy. The row stays in place, which
        /// is what allows RestoreWorkTask to bring it back. The operation needs the Crm_Delete
        /// right.
        /// </summary>
        public WorkTaskServiceResponse DeleteWorkTask(int taskId)
        {
            var response = new WorkTaskServiceResponse();

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Delete))
            {
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var task = WorkTasksRepository.Get(taskId);
                    if (task == null)
                    {
                        response.Status = -1;
                        response.Message = "Task is required!";
                        return response;
                    }

                    // Deleting twice is refused, so the original deletion stamp is kept.
                    if (task.DeletedOn > DateTime.MinValue)
                    {
                        response.Status = -1;
                        response.Message = "Task is already deleted!";
                        return response;
                    }

                    // The archive fields are cleared so that a task is never left both archived
                    // and deleted.
                    task.ArchivedOn = DateTime.MinValue;
                    task.ArchivedBy = 0;
                    task.DeletedOn = DateTime.Now;
                    task.DeletedBy = sessionData.User.Id;

                    WorkTasksRepository.Save(task);

                    response.WorkTasks = new List<WorkTask> { task };

                    SaveTraceMessage(ServiceIds.workTasksServiceDeleteWorkTask, TraceAction.Delete, typeof(WorkTask), task.Id,
                        "Deleted work task with id: " + task.Id.ToString());

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to delete work task";

                    log.LogMessage(Message.notice, "Exception while deleting work task data. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.notice, "Delete work task rollback exception", ex2);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Undoes either an archive or a delete by clearing both stamps. It is checked against the
        /// same Crm_Delete right as deletion.
        /// </summary>
        public WorkTaskServiceResponse RestoreWorkTask(int taskId)
        {
            var response = new WorkTaskServiceResponse();

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Delete))
            {
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var task = WorkTasksRepository.Get(taskId);
                    if (task == null)
                    {
                        response.Status = -1;
                        response.Message = "Task is required!";
                        return response;
                    }

                    // Refused only when neither stamp is set. A task with either date set can be
                    // restored.
                    if (task.ArchivedOn == DateTime.MinValue &&
                        task.DeletedOn == DateTime.MinValue)
                    {
                        response.Status = -1;
                        response.Message = "Task is not archived or deleted!";
                        return response;
                    }

                    task.ArchivedOn = DateTime.MinValue;
                    task.ArchivedBy = 0;
                    task.DeletedOn = DateTime.MinValue;
                    task.DeletedBy = 0;

                    WorkTasksRepository.Save(task);

                    response.WorkTasks = new List<WorkTask> { task };

                    SaveTraceMessage(ServiceIds.workTasksServiceRestoreWorkTask, TraceAction.Update, typeof(WorkTask), task.Id,
                        "Restored work task with id: " + task.Id.ToString());

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to restore work task";

                    log.LogMessage(Message.notice, "Exception while restoring work task data. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.notice, "Restore work task rollback exception", ex2);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Links one existing tag definition to one existing task. Both lookups run before the
        /// rights check, and there is no transaction because only a single row is inserted.
        /// </summary>
        public WorkTaskServiceResponse AddTagToWorkTask(int taskId, int tagId)
        {
            var response = new WorkTaskServiceResponse();

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                var workTask = WorkTasksRepository.Get(taskId);
                var tag = TagDefinitionMap.Select(tagId);

                // The task is checked before the tag. If both ids are unknown, the response says
                // "unknown task!".
                if (workTask == null)
                {
                    response.Status = -1;
                    response.Message = "unknown task!";
                    return response;
                }

                if (tag == null)
                {
                    response.Status = -1;
                    response.Message = "unknown tag!";
                    return response;
                }

                if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Add))
                {
                    return response;
                }

                var workTaskTag = new WorkTaskTag()
                {
                    TagDefinitionId = tag.Id,
                    WorkTaskId = workTask.Id
                };

                WorkTaskTagMap.Insert(workTaskTag);

                // Only tags and participants are reloaded, so the returned task does not have its
                // other collections filled in.
                LoadTagsForWorkTask(workTask);
                LoadParticipantsForWorkTask(workTask);

                response.WorkTasks = new List<WorkTask> { workTask };

                SaveTraceMessage(ServiceIds.workTasksServiceAddTagToWorkTask, TraceAction.Update, typeof(WorkTask), tagId,
                    "Added tag with id:" + tagId.ToString() + " to task with id: " + taskId.ToString());

                return response;
            }
        }

        /// <summary>
        /// Points a sub-task, phone call or received mail at this task. Each nullable id selects
        /// one item to link, and items that are already linked elsewhere need the caller's
        /// confirmation first.
        /// </summary>
        public WorkTaskServiceResponse AddWorkTaskConnection(int workTaskId, int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId, bool disconectFromPreviusTask)
        {
            var response = new WorkTaskServiceResponse();

            // For a non-server session, this returns the blank response without setting a status
            // or message.
            if (CurrentSessionType != SessionTypes.Server)
            {
                return response;
            }

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Add))
            {
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // An unknown task id returns Status -1 with no message.
                    var workTask = WorkTasksRepository.Get(workTaskId);

                    if (workTask == null)
                    {
                        response.Status = -1;
                        return response;
                    }

                    WorkTask subWorkTask;
                    PhoneCall phoneCall;
                    UserDocument userDocument;
                    ReceivedMail receivedMail;
                    string connectionsString;
                    // CheckConnections returns false when any requested item already has a parent
                    // task. Without disconectFromPreviusTask, the caller gets ConfirmationNeeded
                    // and a list of the conflicts, and nothing is changed. With the flag set, the
                    // code below overwrites the old link by assigning this task's id.
                    if (!CheckConnections(subWorkTaskId, phoneCallId, userDocumentId, receivedMailId, out subWorkTask, out phoneCall, out userDocument, out receivedMail, out connectionsString))
                    {
                        if (!disconectFromPreviusTask)
                        {
                            response.Status = -1;
                            response.Message = "Connections exist. Remove all?" + Environment.NewLine + connectionsString;
                            response.ConfirmationNeeded = true;
                            return response;
                        }
                    }

                    // Collects a short label for each item linked, so one summary trace at the end
                    // lists everything that changed.
                    var changes = "";

                    if (subWorkTask != null)
                    {
                        // A sub-task is linked by storing the parent's id on the child row. This
                        // task's own row is not modified.
                        subWorkTask.ParentTaskId = workTask.Id;
                        WorkTasksRepository.Save(subWorkTask);

                        SaveTraceMessage(ServiceIds.workTasksServiceAddWorkTaskConnection, TraceAction.Update, typeof(WorkTask), subWorkTask.Id,
                           "Connected SubWorkTask id: " + subWorkTask.Id.ToString() + " to WorkTask id: " + workTask.Id.ToString());

                        changes += " SubWorkTask id: " + subWorkTask.Id.ToString();
                    }

                    if (phoneCall != null)
                    {
                        phoneCall.WorkTaskId = workTask.Id;
                        PhoneCallsRepository.Save(phoneCall);

                        SaveTraceMessage(ServiceIds.workTasksServiceAddWorkTaskConnection, TraceAction.Update, typeof(PhoneCall), phoneCall.Id,
                           "Connected PhoneCall id: " + phoneCall.Id.ToString() + " to WorkTask id: " + workTask.Id.ToString());

                        changes += " PhoneCall id: " + phoneCall.Id.ToString();
                    }

                    if (receivedMail != null)
                    {
                        receivedMail.WorkTaskId = workTask.Id;
                        MailRepository.SaveReceived(receivedMail);

                        SaveTraceMessage(ServiceIds.workTasksServiceAddWorkTaskConnection, TraceAction.Update, typeof(ReceivedMail), receivedMail.Id,
                           "Connected ReceivedMail id: " + receivedMail.Id.ToString() + " to WorkTask id: " + workTask.Id.ToString());

                        changes += " ReceivedMail id: " + receivedMail.Id.ToString();
                    }

                    // Only phone calls and mails are reloaded for the response. Both are limited
                    // to the first ten rows.
                    LoadPhoneCallsForWorkTask(workTask);
                    LoadReceivedEmailsForWorkTask(workTask);

                    response.WorkTasks = new List<WorkTask> { workTask };

                    SaveTraceMessage(ServiceIds.workTasksServiceAddWorkTaskConnection, TraceAction.Update, typeof(WorkTask), workTask.Id,
                        "Items connected to WorkTask id: " + workTask.Id.ToString() + " - " + changes);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to connect received mail to work task";

                    log.LogMessage(Message.notice, "Failed to connect received mail to work task. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.notice, "Failed to do rollback for phone call", ex2);
                    }
                }

                return response;
            }
        }        

        /// <summary>
        /// Detaches the given sub-task, phone call or received mail from this task by setting its
        /// link back to 0. It returns before any save if one of the requested items is missing or
        /// is linked to a different task.
        /// </summary>
        public WorkTaskServiceResponse RemoveWorkTaskConnection(int workTaskId, int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId)
        {
            var response = new WorkTaskServiceResponse();

            if (CurrentSessionType != SessionTypes.Server)
            {
                return response;
            }

            if (!CheckCRMRights(ref response, Fentevo.Domain.AdminRight.ActionsEnum.Crm_Add))
            {
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    var workTask = WorkTasksRepository.Get(workTaskId);

                    if (workTask == null)
                    {
                        response.Status = -1;
                        return response;
                    }

                    // Each requested item is validated first, so a "does not exist" or "Connection
                    // does not exist" answer leaves every link unchanged.
                    WorkTask subWorkTask = null;
                    if (subWorkTaskId != null)
                    {
                        subWorkTask = WorkTasksRepository.Get(subWorkTaskId.Value);

                        if (subWorkTask == null)
                        {
                            response.Status = -1;
                            response.Message = "WorkTask does not exist";
                            return response;
                        }

                        // Comparing against this task's id keeps a caller from detaching an item
                        // that belongs to another task.
                        if (subWorkTask.ParentTaskId != workTask.Id)
                        {
                            response.Status = -1;
                            response.Message = "Connection does not exist";
                            return response;
                        }
                    }
                    
                    PhoneCall phoneCall = null;
                    if (phoneCallId != null)
                    {
                        phoneCall = PhoneCallsRepository.Get(phoneCallId.Value);

                        if (phoneCall == null)
                        {
                            response.Status = -1;
                            response.Message = "PhoneCall does not exist";
                            return response;
                        }

                        if (phoneCall.WorkTaskId != workTask.Id)
                        {
                            response.Status = -1;
                            response.Message = "Connection does not exist";
                            return response;
                        }
                    }

                    UserDocument userDocument = null;
                    if (userDocumentId != null)
                    {
                        userDocument = UserDocumentsRepository.Get(userDocumentId.Value);
                    }

                    ReceivedMail receivedMail = null;
                    if (receivedMailId != null)
                    {
                        receivedMail = MailRepository.GetReceived(receivedMailId.Value);

                        if (receivedMail == null)
                        {
                            response.Status = -1;
                            response.Message = "ReceivedMail does not exist";
                            return response;
                        }

                        if (receivedMail.WorkTaskId != workTask.Id)
                        {
                            response.Status = -1;
                            response.Message = "Connection does not exist";
                            return response;
                        }
                    }

                    // Saves start only after all validation has passed. From here on, failures
                    // come from the repositories and go to the catch block.
                    var changes = "";

                    if (subWorkTask != null)
                    {
                        // A ParentTaskId of 0 is the unlinked state that CheckConnections tests
                        // for with "> 0".
                        subWorkTask.ParentTaskId = 0;
                        WorkTasksRepository.Save(subWorkTask);

                        SaveTraceMessage(ServiceIds.workTasksServiceRemoveWorkTaskConnection, TraceAction.Update, typeof(WorkTask), subWorkTask.Id,
                           "Removed SubWorkTask with id: " + subWorkTask.Id.ToString() + " from WorkTask id: " + workTask.Id.ToString());

                        changes += " SubWorkTask id: " + subWorkTask.Id.ToString();
                    }

                    if (phoneCall != null)
                    {
                        phoneCall.WorkTaskId = 0;
                        PhoneCallsRepository.Save(phoneCall);

                        SaveTraceMessage(ServiceIds.workTasksServiceRemoveWorkTaskConnection, TraceAction.Update, typeof(WorkTask), phoneCall.Id,
                           "Removed PhoneCall with id: " + phoneCall.Id.ToString() + " from WorkTask id: " + workTask.Id.ToString());

                        changes += " PhoneCall id: " + phoneCall.Id.ToString();
                    }

                    if (receivedMail != null)
                    {
                        receivedMail.WorkTaskId = 0;
                        MailRepository.SaveReceived(receivedMail);

                        SaveTraceMessage(ServiceIds.workTasksServiceRemoveWorkTaskConnection, TraceAction.Update, typeof(ReceivedMail), receivedMail.Id,
                           "Removed ReceivedMail with id: " + receivedMail.Id.ToString() + " from WorkTask id: " + workTask.Id.ToString());

                        changes += " ReceivedMail id: " + receivedMail.Id.ToString();
                    }

                    SaveTraceMessage(ServiceIds.workTasksServiceRemoveWorkTaskConnection, TraceAction.Update, typeof(WorkTask), workTask.Id,
                        "Removed connected items from  WorkTask id: " + workTask.Id.ToString() + " - " + changes);

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to connect received mail to work task";

                    log.LogMessage(Message.notice, "Failed to connect received mail to work task. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex2)
                    {
                        log.LogMessage(Message.notice, "Failed to do rollback for phone call", ex2);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Loads each requested item into its out parameter and reports whether all of them are
        /// free to link. It returns false and appends a label to message for each item whose parent
        /// task id is already above 0. The out values are assigned even when the result is true,
        /// because AddWorkTaskConnection uses them as the items to link.
        /// </summary>
        private bool CheckConnections(int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId, out WorkTask subWorkTask, out PhoneCall phoneCall, out UserDocument userDocument, out ReceivedMail receivedMail, out string message)
        {
            var result = true;
            // Every out parameter is set to a default first, so an id that was not supplied comes
            // back as null and the caller skips it.
            message = string.Empty;

            subWorkTask = null;
            phoneCall = null;
            userDocument = null;
            receivedMail = null;

            if (subWorkTaskId != null)
            {
                subWorkTask = WorkTasksRepository.Get(subWorkTaskId.Value);

                if (subWorkTask.ParentTaskId > 0)
                {
                    message += "WorkTask connected";
                    result = false;
                }
            }

            if (phoneCallId != null)
            {
                phoneCall = PhoneCallsRepository.Get(phoneCallId.Value);

                if (phoneCall.WorkTaskId > 0)
                {
                    message += "PhoneCall connected";
                    result = false;
                }
            }

            // A document is only loaded. No link check is made for it.
            if (userDocumentId != null)
            {
                userDocument = UserDocumentsRepository.Get(userDocumentId.Value);
            }

            if (receivedMailId != null)
            {
                receivedMail = MailRepository.GetReceived(receivedMailId.Value);

                if (receivedMail.WorkTaskId > 0)
                {
                    message += "ReceivedMail connected";
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets AssignedUser to a compact summary of the assigned user, or to null when no user is
        /// assigned or the user cannot be found.
        /// </summary>
        private void LoadAssignedUserForWorkTask(WorkTask task)
        {
            // Reset first so that a summary left on the object from an earlier load cannot outlive
            // a removed or missing assignment.
            task.AssignedUser = null;

            if (task.AssignedUserId > 0)
            {
                // An AssignedUserId of 0 or less means unassigned and skips the lookup.
                var user = UsersRepository.GetUser(task.AssignedUserId);

                if (user != null)
                {
                    task.AssignedUser = new BasicUserInfo()
                    {
                        Id = user.Id,
                        Firstname = user.Firstname,
                        Lastname = user.Lastname,
                        DepartmentName = DepartmentsRepository.Get(user.DepartmentId)?.FullName,
                        Email = user.Email,
                    };
                }
            }
        }

        /// <summary>
        /// Replaces task.Tags with the tag definitions linked to the task. This takes one query for
        /// the link rows and one for the definitions.
        /// </summary>
        private void LoadTagsForWorkTask(WorkTask task)
        {
            var workTaskTags = WorkTaskTagMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id.ToString());

            var tags = new List<TagDefinition>();
            // The second query is skipped when there are no link rows, which avoids an empty IN
            // list. For example, link rows pointing at definitions 3 and 5 give "WHERE Id IN
            // (3,5)". With no rows, Tags becomes an empty list, not null.
            if (workTaskTags.Count > 0)
                tags = TagDefinitionMap.SelectAllWhere("WHERE Id IN (" + string.Join(",", workTaskTags.Select(wtt => wtt.TagDefinitionId)) + ")");

            task.Tags = tags;
        }

        /// <summary>
        /// Rebuilds the participant list from the link rows. This takes one user lookup and one
        /// department lookup per participant.
        /// </summary>
        private void LoadParticipantsForWorkTask(WorkTask task)
        {
            var workTaskParticipants = WorkTaskParticipantMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id.ToString());

            task.WorkTaskParticipants = new List<BasicUserInfo>();

            foreach (var wtp in workTaskParticipants)
            {
                var participant = UsersRepository.GetUser(wtp.UserId);
                // A link row whose user no longer exists is skipped instead of failing the whole
                // load.
                if (participant == null)
                    continue;

                // A missing department leaves DepartmentName as null through the null-conditional
                // access below.
                var department = DepartmentsRepository.Get(participant.DepartmentId);

                task.WorkTaskParticipants.Add(new BasicUserInfo()
                {
                    Id = participant.Id,
                    Firstname = participant.Firstname,
                    Lastname = participant.Lastname,
                    Email = participant.Email,
                    DepartmentName = department?.FullName,
                });
            }
        }

        private void LoadPhoneCallsForWorkTask(WorkTask task)
        {
            // Only the first page of ten calls is attached, starting at offset 0. Calls beyond
            // that are not attached.
            task.PhoneCalls = PhoneCallsRepository.GetPagedForWorkTask(task.Id, 0, 10);
        }

        private void LoadUserDocumentsForWorkTask(WorkTask task)
        {

        }

        private void LoadReceivedEmailsForWorkTask(WorkTask task)
        {
            // Like the phone calls, only the first ten received mails are attached.
            task.ReceivedMails = MailRepository.GetReceivedPagedForWorkTask(task.Id, 0, 10);
        }

        /// <summary>
        /// Sets WorkTaskPartners to the distinct partner ids linked to the task. The result is
        /// always a list and never null, so SaveWorkTask can iterate it when the same task object
        /// is sent back.
        /// </summary>
        private void LoadPartnersForWorkTask(WorkTask task)
        {
            var workTaskPartners = WorkTaskPartnerMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id.ToString());

            if (workTaskPartners != null && workTaskPartners.Count > 0)
            {
                task.WorkTaskPartners = workTaskPartners.Select(prt => prt.PartnerId).Distinct().ToList();
            }
            else
            {
                task.WorkTaskPartners = new List<int>();
            }
        }
        
        /// <summary>
        /// Checks access in a fixed order, and the first failure decides the code. A missing
        /// license gives -2, a non-server session gives -1, and a user without CRM full access, or
        /// no user at all, gives -3. It returns true only when all three checks pass. The response
        /// is passed by ref so the status and message can be written into the caller's object.
        /// </summary>
        private bool CheckCRMRights(ref WorkTaskServiceResponse response, Fentevo.Domain.AdminRight.ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.Server)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // Access is granted only when CRMFullAccess is set. The null check sends a session
            // with no user to the -3 refusal instead of throwing.
            if (sessionData.User != null &&
                sessionData.User.CRMFullAccess)
            {
                return true;
            }

            response.Status = -3;
            response.Message = "User does not have right for WorkTask";
            return false;
        }
    }
}
