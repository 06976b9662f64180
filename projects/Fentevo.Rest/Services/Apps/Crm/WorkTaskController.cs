/*
 * Serves CRM work tasks over HTTP POST: paged search, fetching one task with its linked data, a
 * paged activity timeline, saving, archiving, deleting and restoring, adding tags, linking and
 * unlinking sub-tasks, phone calls and received mails, and reading and saving per-user
 * preferences. Each endpoint builds its response object, runs a rights check that fills Status and
 * Message on failure, and reports expected failures through that object. Task reads, tagging and
 * connection changes hold the lock manager's upgradable read lock. Saves, archive, delete, restore
 * and both preference endpoints hold its write lock. Every write path that opens a database
 * transaction commits only after its audit trace is written. The private Load helpers refill a
 * task's lists from link tables, so responses show stored rows rather than what the client sent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Metrics;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.Crm;
using Fentevo.Domain.Mail;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Macross.Json.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using static Fentevo.Rest.Controllers.FentevoWebApiControllerBase;


namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Endpoints live under the Crm/WorkTasksService route, and each action adds its own segment,
    /// for example Crm/WorkTasksService/SaveWorkTask. sessionData, log and SaveTraceMessage are
    /// used here but are not declared in this class.
    /// </summary>
    [ApiController]
    [Route("Crm/WorkTasksService")]
    public class WorkTaskController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Passes this controller's type and the HTTP context accessor to the base constructor. The
        /// controller keeps no state of its own between requests.
        /// </summary>
        public WorkTaskController(IHttpContextAccessor httpContextAccessor) : base(typeof(WorkTaskController), httpContextAccessor)
        {
        }

        /// <summary>
        /// Returns one page of tasks for a table view. The request's start and length become skip
        /// and take. Its columns, order, search text and searchTables are handed unchanged to the
        /// repository, which builds the page. The controller adds no filter of its own.
        /// </summary>
        [HttpPost]
        [Route("PagedSearch")]
        public WorkTaskServiceResponse WorkTaskPagedSearch(DataTablesRequest request)
        {
            // draw is echoed back as sEcho, so the client can match this response to the request
            // that produced it.
            int draw = request.draw;
            var cols = request.columns;
            var order = request.order;
            // start is a row offset and length a page size, not a page number. For example, the
            // third page of ten rows arrives as start 20 and length 10.
            var skip = request.start;
            var take = request.length;
            var search = request.search;
            var searchTables = request.searchTables;


            // The lock is taken before the rights check, so a request that is then refused still
            // waits for the lock first.
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();
                if (!CheckCRMRights(ref taskService, ActionsEnum.View))
                {
                    return taskService;
                }
                // The repository result is placed in the response as it is, with no further
                // sorting or trimming in this method.
                List<WorkTask> tasks = WorkTasksRepository.GetPaged(skip, take, cols, order, search, searchTables);

                #region 
                // The total is not a real count: it is always one page past the current window, so
                // a DataTables client keeps offering a next page. Example: start 20, length 10
                // gives 31.
                taskService.iTotalDisplayRecords = skip + take + 1;
                taskService.sEcho = draw;
                taskService.WorkTasks = tasks;
                #endregion



                SaveTraceMessage(ServiceIds.CrmTaskController_Paged, TraceAction.View, typeof(PartnerContact), 0, "Get all PartnerContacts");

                return taskService;
            }

        }

        /// <summary>
        /// Returns a single task, chosen by the id sent as the raw JSON body. The task comes with
        /// its assignee, tags, participants, recorded times, first phone calls and mails, partners,
        /// attachments, messages, the caller's draft and its parent task filled in. An unknown id
        /// gives Status -1 and no task.
        /// </summary>
        [HttpPost]
        [Route("GetWorkTask")]
        public WorkTaskServiceResponse GetWorkTask([FromBody] int id)
        {
            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();
            if (!CheckCRMRights(ref taskService, ActionsEnum.View))
            {
                return taskService;
            }
            // The task is read before the lock is taken. Only the loading of its related data runs
            // under the lock.
            WorkTask task = WorkTasksRepository.Get(id);
            if (task == null)
            {
                taskService.Status = -1;
                taskService.Message = "unknown task!";
                return taskService;
            } else
            {
                using (LockManager.Locker.UpgradableReadLock())
                {
                    // Each private Load helper sets a different property of the task, so their
                    // order among themselves does not change the result. This is the same set of
                    // loads SaveWorkTask runs after a save.
                    LoadAssignedUserForWorkTask(task);
                    LoadTagsForWorkTask(task);
                    LoadParticipantsForWorkTask(task);
                    WorkTasksRepository.LoadRecordedTimesForWorkTask(task);
                    LoadPhoneCallsForWorkTask(task);
                    LoadUserDocumentsForWorkTask(task);
                    LoadReceivedEmailsForWorkTask(task);
                    LoadPartnersForWorkTask(task);
                    LoadWorkTaskAttachmentsForWorkTask(task);

                    // Messages are loaded for every viewer. The draft, however, is the calling
                    // user's own, looked up by task id together with the session user's id.
                    WorkTaskMessagesRepository.LoadWorkTaskMessagesForWorkTask(task);
                    task.UserMessageDraft = WorkTaskMessagesRepository.GetDraft(task.Id, sessionData.User.Id);
                    // Draft attachments are fetched only when that user has a draft. Otherwise
                    // DraftAttachments keeps whatever the task had when the repository returned
                    // it.
                    if (task.UserMessageDraft != null)
                        task.DraftAttachments = WorkTaskAttachmentsRepository.GetMinDraftAttachments(task.UserMessageDraft.Id);

                    // A ParentTaskId of 0 means no parent, the value RemoveWorkTaskConnection
                    // writes. The parent is fetched with a plain Get, and none of the Load helpers
                    // run on it.
                    if (task.ParentTaskId > 0)
                        task.ParentWorkTask = WorkTasksRepository.Get(task.ParentTaskId);

                    // The response carries tasks as a list, so even a single task is wrapped in a
                    // one-element list.
                    taskService.WorkTasks = new List<WorkTask> { task };

                    SaveTraceMessage(ServiceIds.CrmTaskController_Get, TraceAction.View, typeof(WorkTask), id, "Get work task with id:" + id);

                    return taskService;
                }
            }
        }

        /// <summary>
        /// Returns one page of a task's activity entries, using start and length from the request,
        /// and sets HasMore to say whether another page exists. The task itself is not placed in
        /// the response.
        /// </summary>
        [HttpPost]
        [Route("GetWorkTaskTimeline")]
        public WorkTaskServiceResponse GetWorkTaskTimeline(WorkTasksRequest request)
        {
            int id = request.workTaskId;
            // With a length of 0, one row is still read. If that row comes back, Count 1 is
            // greater than 0, so HasMore is true and the row is dropped, leaving an empty list.
            int take = request.length;
            int skip = request.start;

            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();
            if (!CheckCRMRights(ref taskService, ActionsEnum.View))
            {
                return taskService;
            }

            // An id of 0 returns an empty response with the default status rather than an error.
            if (id == 0)
                return taskService;

            // The task is looked up only to confirm that it exists. Activities are then read by
            // its id.
            WorkTask task = WorkTasksRepository.Get(id);
            if (task == null)
            {
                taskService.Status = -1;
                taskService.Message = "unknown task!";
                return taskService;
            }
            else
            {
                using (LockManager.Locker.UpgradableReadLock())
                {
                    // One activity more than the page size is read so HasMore can be set without a
                    // count query. Example: take 10 reads up to 11 rows; if 11 come back, HasMore
                    // is true and the eleventh is dropped.
                    taskService.WorkTaskActivities = WorkTaskActivityRepository.GetPagedForWorkTask(task.Id, skip, take + 1);
                    if (taskService.WorkTaskActivities.Count > take)
                    {
                        taskService.HasMore = true;
                        taskService.WorkTaskActivities.RemoveAt(taskService.WorkTaskActivities.Count - 1);
                    }

                    // The timeline trace records object id 0 and an empty message, not the task
                    // id.
                    SaveTraceMessage(ServiceIds.CrmTaskController_GetWorkTaskTimeline, TraceAction.View, typeof(WorkTask), 0, "");
                    return taskService;
                }
            }
        }

        /// <summary>
        /// Inserts or updates a task from the JSON body and rebuilds its assignee, tag, participant
        /// and partner link rows, all in one transaction under the write lock. On insert, the
        /// creator fields and the Opened status come from the session. On update, a task stored as
        /// archived or deleted is refused. The response holds the task with its lists reloaded from
        /// the database.
        /// </summary>
        [HttpPost]
        [Route("SaveWorkTask")]
        public WorkTaskServiceResponse SaveWorkTask([FromBody] WorkTask task)
        {
            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();


            // A null body is rejected before the rights check, so it gets Status -1 even for a
            // caller without rights.
            if (task == null)
            {
                taskService.Status = -1;
                taskService.Message = "Task is required!";
                return taskService;
            }

            // An id of 0 means insert; any other id is an edit of an existing row, and the rights
            // check below asks for Insert or Edit accordingly.
            bool newTask = task.Id == 0;

            if (!CheckCRMRights(ref taskService, newTask ? ActionsEnum.Insert : ActionsEnum.Edit))
            {
                return taskService;
            }

            // A name made only of whitespace counts as missing, the same as null or empty.
            if (string.IsNullOrWhiteSpace(task?.Name))
            {
                taskService.Status = -1;
                taskService.Message = "Name is required!";
                return taskService;
            }

            // The write lock is held across the whole transaction, including the reload of link
            // data and the commit.
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // For a new task, the owning user id, creation time, creator e-mail and
                        // creator name come from the session, not from the body. The status is
                        // forced to Opened whatever the client sent.
                        if (newTask)
                        {
                            task.CodeksUserId = sessionData.User.Id;
                            task.CreatedOn = DateTime.Now;
                            task.CreatedByEmailAddress = sessionData.User.Email;
                            task.CreatedByEmailSender = sessionData.User.LastAndFirstName;
                            task.TaskStatus = WorkTaskStatus.Opened;
                        }
                        else
                        {
                            // The stored row, not the request body, is what is checked for the
                            // archived and deleted states.
                            var dbTask = WorkTasksRepository.Get(task.Id);
                            if (dbTask == null)
                            {
                                // This return leaves both using blocks, so the transaction is
                                // disposed without Commit being called.
                                taskService.Status = -1;
                                taskService.Message = "Task does not exist";
                                return taskService;
                            }

                            // Archived and deleted are both marked by a date later than
                            // DateTime.MinValue; MinValue means the state is not set.
                            if (dbTask.ArchivedOn > DateTime.MinValue)
                            {
                                taskService.Status = -1;
                                taskService.Message = "Archived task can not be edited";
                                return taskService;
                            }

                            // The archive test comes first, so a task that is both archived and
                            // deleted reports the archive message.
                            if (dbTask.DeletedOn > DateTime.MinValue)
                            {
                                taskService.Status = -1;
                                taskService.Message = "Deleted task can not be edited";
                                return taskService;
                            }
                        }
                        // Save handles both insert and update. After an insert, the code below
                        // relies on task.Id holding the new row's id, because every link row
                        // written afterwards uses it.
                        WorkTasksRepository.Save(task);

                        if (newTask)
                        {
                            // Only the first phone call in the request is linked to the new task;
                            // any further entries are ignored.
                            if (task.PhoneCalls?.Count > 0)
                            {
                                // The call is read again by its id, so only the Id of the sent
                                // entry matters. An id that matches no call is skipped without an
                                // error.
                                var connectedPhoneCall = PhoneCallsRepository.Get(task.PhoneCalls[0].Id);
                                if (connectedPhoneCall != null)
                                {
                                    connectedPhoneCall.WorkTaskId = task.Id;
                                    // Linking the call happens inside the same transaction as the
                                    // insert, so a later failure undoes both.
                                    PhoneCallsRepository.Save(connectedPhoneCall);
                                    SaveTraceMessage(ServiceIds.CrmTaskController_AddWorkTaskConnection, TraceAction.Edit, typeof(PhoneCall), connectedPhoneCall.Id, "Connected PhoneCall id: " + connectedPhoneCall.Id + " to WorkTask id: " + task.Id);
                                }
                            }
                        }
                        else
                        {
                            // Tags, participants and partners are replaced as a whole on edit: all
                            // existing link rows are deleted here and rebuilt from the request
                            // below, so a list the client leaves out or sends as null ends up
                            // empty.
                            WorkTaskTagMap.DeleteAllWhere("WHERE WorkTaskId = " + task.Id);
                            WorkTaskParticipantMap.DeleteAllWhere("WHERE WorkTaskId = " + task.Id);
                            WorkTaskPartnerMap.DeleteAllWhere("WHERE WorkTaskId = " + task.Id);

                            //if status is completed, mark ongoing recorded time as ended
                            if (task.TaskStatus == WorkTaskStatus.Completed)
                            {
                                // An open time record is one whose RecordedEnd is still
                                // DateTime.MinValue; completing the task closes each of them at
                                // the current time.
                                var ongoingRecordedTimes = RecordedTimeMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id).Where(rt => rt.RecordedEnd == DateTime.MinValue);
                                // Records are closed only on an edit that sends Completed. An
                                // insert cannot reach this, because new tasks are forced to Opened
                                // above.
                                foreach (var recordedTime in ongoingRecordedTimes)
                                {
                                    recordedTime.RecordedEnd = DateTime.Now;
                                    // Ongoing is cleared together with setting the end time, so
                                    // the two fields agree.
                                    recordedTime.Ongoing = false;
                                    RecordedTimeMap.Update(recordedTime);
                                }
                            }
                        }
                        // The assignee is stored as a participant row with type Assignee, and
                        // LoadParticipantsForWorkTask skips those rows, so the assignee appears
                        // only as AssignedUser.
                        if (task.AssignedUserId > 0)
                        {
                            // On edit, this row replaces the assignee row that the delete of all
                            // participant rows removed above. With an AssignedUserId of 0, no
                            // assignee row is written.
                            WorkTaskParticipantMap.Insert(new WorkTaskParticipant { WorkTaskId = task.Id, UserId = task.AssignedUserId, UserType = WorkTaskParticipantType.Assignee });
                        }
                        if (task.Tags != null)
                        {
                            // Distinct keeps a repeated tag or participant id from producing
                            // duplicate link rows.
                            foreach (var tag in task.Tags.Select(t => t.Id).Distinct())
                                WorkTaskTagMap.Insert(new WorkTaskTag { WorkTaskId = task.Id, TagDefinitionId = tag });

                        }
                        // Participants arrive as user summaries. Only their Id is stored, as
                        // UserId, and no UserType is set, unlike the assignee row.
                        if (task.WorkTaskParticipants != null)
                        {
                            foreach (var participants in task.WorkTaskParticipants.Select(wtp => wtp.Id).Distinct())
                                WorkTaskParticipantMap.Insert(new WorkTaskParticipant { WorkTaskId = task.Id, UserId = participants });
                        }
                        // Partners arrive as plain partner ids, so Distinct works on the ids
                        // directly.
                        if (task.WorkTaskPartners != null)
                        {
                            foreach (var partner in task.WorkTaskPartners.Distinct())
                                WorkTaskPartnerMap.Insert(new WorkTaskPartner { WorkTaskId = task.Id, PartnerId = partner });
                        }
                        // The links are read back from the database inside the transaction, so the
                        // response shows what was stored rather than what was sent.
                        LoadAssignedUserForWorkTask(task);
                        LoadTagsForWorkTask(task);
                        LoadParticipantsForWorkTask(task);
                        WorkTasksRepository.LoadRecordedTimesForWorkTask(task);
                        // Phone calls and mails are reloaded as well, so a call linked during an
                        // insert appears in the response.
                        LoadPhoneCallsForWorkTask(task);
                        LoadUserDocumentsForWorkTask(task);
                        LoadReceivedEmailsForWorkTask(task);
                        LoadPartnersForWorkTask(task);
                        LoadWorkTaskAttachmentsForWorkTask(task);
                        taskService.WorkTasks = new List<WorkTask> { task };
                        // The trace action is Edit for inserts as well as updates.
                        SaveTraceMessage(ServiceIds.CrmTaskController_SaveWorkTask, TraceAction.Edit, typeof(WorkTask), task.Id, "Saved work task with id: " + task.Id);
                        // The commit comes last, after the audit trace, so a failure in any step
                        // above rolls back the task save and all link changes together.
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        // Status -4 marks a failure during the database work, as opposed to -1 for
                        // bad input, -2 for the licence and -3 for rights.
                        taskService.Status = -4;
                        taskService.Message = "Failed to save work task";
                        // The exception is logged and then swallowed. The client sees only the
                        // generic message and Status -4.
                        log.LogMessage(Message.ExceptionWS, "Exception while saving work task data. Trying to do rollback", e);
                        // A failing rollback is only logged, so the response keeps the original
                        // error.
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Save work task rollback exception", outerEx);
                        }
                    }
                }

            }
            ;
            // Reached after a commit, or after a caught failure with Status -4. The early returns
            // inside the try leave before this point.
            return taskService;
        }

        /// <summary>
        /// Marks a task as archived by stamping ArchivedOn and ArchivedBy, then saves it in a
        /// transaction under the write lock. The row stays in the database, and the Edit right is
        /// the one asked for.
        /// </summary>
        [HttpPost]
        [Route("ArchiveWorkTask")]
        public WorkTaskServiceResponse ArchiveWorkTask([FromBody] int taskId)
        {
            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();
            if (!CheckCRMRights(ref taskService, ActionsEnum.Edit))
            {
                return taskService;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Unlike in SaveWorkTask, this lookup runs inside the try, so an exception
                        // from the repository is reported as -4.
                        var task = WorkTasksRepository.Get(taskId);
                        if (task == null)
                        {
                            taskService.Status = -1;
                            taskService.Message = "Task is required!";
                            return taskService;
                        }

                        // Archiving an already archived task is refused. A deleted task, however,
                        // can be archived, which clears its delete stamp below.
                        if (task.ArchivedOn > DateTime.MinValue)
                        {
                            taskService.Status = -1;
                            taskService.Message = "Task is already archived!";
                            return taskService;
                        }

                        // Mark as archived (keep record in DB)
                        task.DeletedOn = DateTime.MinValue;
                        // After this call the task is archived and not deleted. DeleteWorkTask
                        // does the reverse, so the two states are not set together by these
                        // endpoints.
                        task.DeletedBy = 0;

                        // DateTime.Now is local server time, like the other timestamps this class
                        // writes.
                        task.ArchivedOn = DateTime.Now;
                        task.ArchivedBy = sessionData.User.Id;
                        WorkTasksRepository.Save(task);
                        // The response carries the task as Get returned it, plus the new archive
                        // fields. No Load helpers run here, so its lists are whatever Get filled
                        // in.
                        taskService.WorkTasks = new List<WorkTask> { task };
                        SaveTraceMessage(ServiceIds.CrmTaskController_ArchiveWorkTask, TraceAction.Edit, typeof(WorkTask), task.Id, "Archived work task with id: " + task.Id);
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        taskService.Status = -4;
                        taskService.Message = "Failed to archive work task";
                        log.LogMessage(Message.ExceptionWS, "Exception while archiving work task data. Trying to do rollback", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Archive work task rollback exception", outerEx);
                        }
                    }
                }

            }
            return taskService;
        }

        /// <summary>
        /// Soft-deletes a task, mirroring ArchiveWorkTask: it clears the archive fields and stamps
        /// DeletedOn and DeletedBy, under the Delete right. The row is kept, and RestoreWorkTask
        /// can bring it back.
        /// </summary>
        [HttpPost]
        [Route("DeleteWorkTask")]
        public WorkTaskServiceResponse DeleteWorkTask([FromBody] int taskId)
        {
            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();
            if (!CheckCRMRights(ref taskService, ActionsEnum.Delete))
            {
                return taskService;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        var task = WorkTasksRepository.Get(taskId);
                        if (task == null)
                        {
                            taskService.Status = -1;
                            taskService.Message = "Task is required!";
                            return taskService;
                        }

                        // A task already deleted is refused. An archived task can still be
                        // deleted, which clears its archive stamp.
                        if (task.DeletedOn > DateTime.MinValue)
                        {
                            taskService.Status = -1;
                            taskService.Message = "Task is already deleted!";
                            return taskService;
                        }

                        // Mark as deleted (keep record in DB)
                        task.ArchivedOn = DateTime.MinValue;
                        task.ArchivedBy = 0;

                        task.DeletedOn = DateTime.Now;
                        task.DeletedBy = sessionData.User.Id;
                        WorkTasksRepository.Save(task);
                        taskService.WorkTasks = new List<WorkTask> { task };
                        // The trace action here is Delete, while archive and restore record Edit.
                        SaveTraceMessage(ServiceIds.CrmTaskController_DeleteWorkTask, TraceAction.Delete, typeof(WorkTask), task.Id, "Deleted work task with id: " + task.Id);
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        taskService.Status = -4;
                        taskService.Message = "Failed to delete work task";
                        log.LogMessage(Message.ExceptionWS, "Exception while deleting work task data. Trying to do rollback", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Delete work task rollback exception", outerEx);
                        }
                    }
                }

            }
            return taskService;
        }

        /// <summary>
        /// Clears both the archive and delete stamps so the task is active again, saving it in a
        /// transaction under the write lock.
        /// </summary>
        [HttpPost]
        [Route("RestoreWorkTask")]
        public WorkTaskServiceResponse RestoreWorkTask([FromBody] int taskId)
        {
            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();

            // Restoring needs the Delete right, the same as deleting.
            if (!CheckCRMRights(ref taskService, ActionsEnum.Delete))
            {
                return taskService;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        var task = WorkTasksRepository.Get(taskId);
                        if (task == null)
                        {
                            taskService.Status = -1;
                            taskService.Message = "Task is required!";
                            return taskService;
                        }

                        // Restore is refused unless the task is archived, deleted, or both.
                        if (task.ArchivedOn == DateTime.MinValue && task.DeletedOn == DateTime.MinValue)
                        {
                            taskService.Status = -1;
                            taskService.Message = "Task is not archived or deleted!";
                            return taskService;
                        }

                        // Restore so it appears in tasks
                        task.ArchivedOn = DateTime.MinValue;
                        task.ArchivedBy = 0;

                        task.DeletedOn = DateTime.MinValue;
                        task.DeletedBy = 0;
                        WorkTasksRepository.Save(task);
                        // As with archive and delete, the response carries the task as Get
                        // returned it, with no lists reloaded.
                        taskService.WorkTasks = new List<WorkTask> { task };
                        SaveTraceMessage(ServiceIds.CrmTaskController_RestoreWorkTask, TraceAction.Edit, typeof(WorkTask), task.Id, "Restored work task with id: " + task.Id);
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        taskService.Status = -4;
                        taskService.Message = "Failed to restore work task";
                        log.LogMessage(Message.ExceptionWS, "Exception while restoring work task data. Trying to do rollback", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Restore work task rollback exception", outerEx);
                        }
                    }
                }

            }
            return taskService;
        }

        /// <summary>
        /// Links one tag definition to a task and returns the task with its tags and participants
        /// reloaded. Both ids come from the request body.
        /// </summary>
        [HttpPost]
        [Route("AddTagToWorkTask")]
        public WorkTaskServiceResponse AddTagToWorkTask(WorkTasksRequest request)
        {
            int taskId = request.workTaskId;
            int tagId = request.tagId;

            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();
            // No transaction is opened, because the single insert is the only write this method
            // makes.
            using (LockManager.Locker.UpgradableReadLock())
            {
                WorkTask task = WorkTasksRepository.Get(taskId);
                // Both lookups run before either result is checked, so the tag is read even when
                // the task turns out to be unknown.
                TagDefinition tag = TagDefinitionMap.Select(tagId);

                if (task == null)
                {
                    taskService.Status = -1;
                    taskService.Message = "unknown task!";
                    return taskService;
                }
                if (tag == null)
                {
                    taskService.Status = -1;
                    taskService.Message = "unknown tag!";
                    return taskService;
                }

                // Here the rights check runs after the lookups, so an unknown task or tag is
                // reported before a missing right.
                if (!CheckCRMRights(ref taskService, ActionsEnum.Insert))
                {
                    return taskService;
                }

                WorkTaskTag workTaskTag = new WorkTaskTag
                {
                    TagDefinitionId = tag.Id,
                    WorkTaskId = task.Id
                };

                // No check is made for a tag already linked, so adding the same tag twice inserts
                // a second link row.
                WorkTaskTagMap.Insert(workTaskTag);

                // Only tags and participants are reloaded. The other lists in the response are as
                // Get returned them.
                LoadTagsForWorkTask(task);
                LoadParticipantsForWorkTask(task);

                taskService.WorkTasks = new List<WorkTask> { task };

                // The trace records the tag id as the object id, not the task id.
                SaveTraceMessage(ServiceIds.CrmTaskController_AddTagToWorkTask, TraceAction.Edit, typeof(WorkTask), tagId, "Added tag with id:" + tagId + " to task with id: " + taskId);

                return taskService;
            }
        }

        /// <summary>
        /// Links existing items to a task by writing the task's id into each item. Any mix of the
        /// optional sub-task, phone call and received mail ids may be sent in one request. Items
        /// that are already linked anywhere require a second request that carries the confirmation
        /// flag.
        /// </summary>
        [HttpPost]
        [Route("AddWorkTaskConnection")]
        public WorkTaskServiceResponse AddWorkTaskConnection(WorkTasksRequest request)
        {
            int workTaskId = request.workTaskId;
            int? subWorkTaskId = request.subWorkTaskId;
            int? phoneCallId = request.phoneCallId;
            int? userDocumentId = request.userDocumentId;
            int? receivedMailId = request.receivedMailId;
            // The flag matters only when CheckConnections reports existing links. Otherwise the
            // items are linked whether it is set or not.
            bool disconectFromPreviusTask = request.disconectFromPreviusTask;

            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();


            // A non-admin session gets back an empty response with the default status and no
            // message.
            if (CurrentSessionType != SessionTypes.AdminSession) return taskService;

            // Linking asks for the Insert right.
            if (!CheckCRMRights(ref taskService, ActionsEnum.Insert))
            {
                return taskService;
            }


            // The upgradable read lock is held across the transaction, including the saves of the
            // linked items.
            using (LockManager.Locker.UpgradableReadLock())
            {
                // The transaction groups the saves of all linked items, so they commit or roll
                // back together.
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        WorkTask task = WorkTasksRepository.Get(workTaskId);
                        if (task == null)
                        {
                            // An unknown task gives Status -1 with no message.
                            taskService.Status = -1;
                            return taskService;
                        }

                        // CheckConnections reports items that already belong to some task. Unless
                        // the caller confirms with disconectFromPreviusTask, the request stops and
                        // ConfirmationNeeded asks the client to repeat it with that flag set.
                        CheckConnections(subWorkTaskId, phoneCallId, userDocumentId, receivedMailId, out WorkTask subWorkTask, out PhoneCall phoneCall, out UserDocument userDocument, out ReceivedMail receivedMail, out string message);

                        // message is empty only when none of the requested items is linked yet.
                        // When the flag is set, this stop is skipped and the items are relinked.
                        if (message != "" && !disconectFromPreviusTask)
                        {
                            taskService.Status = -1;
                            // The notes are joined with no separator. For example, a linked phone
                            // call and a linked mail give "PhoneCall connectedReceivedMail
                            // connected".
                            taskService.Message = "Connections exist. Remove all?" + Environment.NewLine + message;
                            taskService.ConfirmationNeeded = true;
                            return taskService;
                        }
                        // logMessage collects the ids of the linked items for the summary trace at
                        // the end. If nothing was linked, it stays empty.
                        var logMessage = "";
                        // Linking sets the link field on the item to this task, which replaces any
                        // link it had before; this is what the confirmation above is about.
                        if (subWorkTask != null)
                        {
                            // The sub-task points up to its parent through ParentTaskId. Setting
                            // it moves the sub-task under this task.
                            subWorkTask.ParentTaskId = task.Id;
                            WorkTasksRepository.Save(subWorkTask);
                            SaveTraceMessage(ServiceIds.CrmTaskController_AddWorkTaskConnection, TraceAction.Edit, typeof(WorkTask), subWorkTask.Id, "Connected SubWorkTask id: " + subWorkTask.Id + " to WorkTask id: " + task.Id);
                            logMessage += " SubWorkTask id: " + subWorkTask.Id;
                        }
                        if (phoneCall != null)
                        {
                            // WorkTaskId holds a single task, so a call that was linked elsewhere
                            // is moved here, not shared.
                            phoneCall.WorkTaskId = task.Id;
                            PhoneCallsRepository.Save(phoneCall);
                            SaveTraceMessage(ServiceIds.CrmTaskController_AddWorkTaskConnection, TraceAction.Edit, typeof(PhoneCall), phoneCall.Id, "Connected PhoneCall id: " + phoneCall.Id + " to WorkTask id: " + task.Id);
                            logMessage += " PhoneCall id: " + phoneCall.Id;
                        }
                        if (receivedMail != null)
                        {
                            receivedMail.WorkTaskId = task.Id;
                            MailRepository.SaveReceived(receivedMail);
                            SaveTraceMessage(ServiceIds.CrmTaskController_AddWorkTaskConnection, TraceAction.Edit, typeof(ReceivedMail), receivedMail.Id, "Connected ReceivedMail id: " + receivedMail.Id + " to WorkTask id: " + task.Id);
                            logMessage += " ReceivedMail id: " + receivedMail.Id;
                        }

                        // Only phone calls and received mails are reloaded for the response. A
                        // linked sub-task is visible only through its own ParentTaskId.
                        LoadPhoneCallsForWorkTask(task);
                        LoadReceivedEmailsForWorkTask(task);
                        taskService.WorkTasks = new List<WorkTask> { task };

                        // One summary trace follows the per-item traces and lists every id that
                        // was linked.
                        SaveTraceMessage(ServiceIds.CrmTaskController_AddWorkTaskConnection, TraceAction.Edit, typeof(WorkTask), task.Id, "Items connected to WorkTask id: " + task.Id + " - " + logMessage);

                        transaction.Commit();

                    }
                    catch (Exception e)
                    {
                        taskService.Status = -4;
                        taskService.Message = "Failed to connect received mail to work task";
                        log.LogMessage(Message.ExceptionWS, "Failed to connect received mail to work task. Trying to do rollback", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Failed to do rollback for phone call", outerEx);
                        }
                    }

                    // This return is reached on success and after a caught failure alike; Status
                    // tells them apart.
                    return taskService;
                }
            }
        }

        /// <summary>
        /// Unlinks a sub-task, phone call or received mail from a task by resetting the item's link
        /// field to 0. Every item is validated before any change is written, so one bad id stops
        /// the whole request without any partial unlinking.
        /// </summary>
        [HttpPost]
        [Route("RemoveWorkTaskConnection")]
        public WorkTaskServiceResponse RemoveWorkTaskConnection(WorkTasksRequest request)
        {
            int workTaskId = request.workTaskId;
            int? subWorkTaskId = request.subWorkTaskId;
            int? phoneCallId = request.phoneCallId;
            int? userDocumentId = request.userDocumentId;
            int? receivedMailId = request.receivedMailId;
            


            WorkTaskServiceResponse taskService = new WorkTaskServiceResponse();


            if (CurrentSessionType != SessionTypes.AdminSession) return taskService;

            // Removing a link asks for the Insert right, the same as adding one.
            if (!CheckCRMRights(ref taskService, ActionsEnum.Insert))
            {
                return taskService;
            }


            using (LockManager.Locker.UpgradableReadLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        WorkTask task = WorkTasksRepository.Get(workTaskId);
                        if (task == null)
                        {
                            taskService.Status = -1;
                            return taskService;
                        }

                        WorkTask subWorkTask = null;
                        if (subWorkTaskId.HasValue)
                        {
                            subWorkTask = WorkTasksRepository.Get(subWorkTaskId.Value);
                            if (subWorkTask == null)
                            {
                                taskService.Status = -1;
                                taskService.Message = "WorkTask does not exist";
                                return taskService;
                            }
                            // An item is unlinked only when it points at this task, so the request
                            // cannot detach an item from another task.
                            if (subWorkTask.ParentTaskId != task.Id)
                            {
                                taskService.Status = -1;
                                taskService.Message = "Connection does not exist";
                                return taskService;
                            }
                        }


                        PhoneCall phoneCall = null;
                        // Each optional id is checked only when it is sent. An absent id leaves
                        // its item null and untouched.
                        if (phoneCallId.HasValue)
                        {
                            phoneCall = PhoneCallsRepository.Get(phoneCallId.Value);
                            if (phoneCall == null)
                            {
                                taskService.Status = -1;
                                taskService.Message = "PhoneCall does not exist";
                                return taskService;
                            }
                            if (phoneCall.WorkTaskId != task.Id)
                            {
                                taskService.Status = -1;
                                taskService.Message = "Connection does not exist";
                                return taskService;
                            }
                        }

                        // A user document is looked up but never unlinked below.
                        UserDocument userDocument = null;
                        if (userDocumentId.HasValue)
                        {
                            userDocument = UserDocumentsRepository.Get(userDocumentId.Value);
                        }

                        ReceivedMail receivedMail = null;
                        if (receivedMailId.HasValue)
                        {
                            receivedMail = MailRepository.GetReceived(receivedMailId.Value);
                            if (receivedMail == null)
                            {
                                taskService.Status = -1;
                                taskService.Message = "ReceivedMail does not exist";
                                return taskService;
                            }
                            if (receivedMail.WorkTaskId != task.Id)
                            {
                                taskService.Status = -1;
                                taskService.Message = "Connection does not exist";
                                return taskService;
                            }
                        }

                        var logMessage = "";
                        if (subWorkTask != null)
                        {
                            // An id of 0 means no link, the same convention the connection checks
                            // test with > 0.
                            subWorkTask.ParentTaskId = 0;
                            WorkTasksRepository.Save(subWorkTask);
                            SaveTraceMessage(ServiceIds.CrmTaskController_RemoveWorkTaskConnection, TraceAction.Edit, typeof(WorkTask), subWorkTask.Id, "Removed SubWorkTask with id: " + subWorkTask.Id + " from WorkTask id: " + task.Id);
                            logMessage += " SubWorkTask id: " + subWorkTask.Id;
                        }
                        if (phoneCall != null)
                        {
                            phoneCall.WorkTaskId = 0;
                            PhoneCallsRepository.Save(phoneCall);
                            SaveTraceMessage(ServiceIds.CrmTaskController_RemoveWorkTaskConnection, TraceAction.Edit, typeof(WorkTask), phoneCall.Id, "Removed PhoneCall with id: " + phoneCall.Id + " from WorkTask id: " + task.Id);
                            logMessage += " PhoneCall id: " + phoneCall.Id;
                        }
                        if (receivedMail != null)
                        {
                            receivedMail.WorkTaskId = 0;
                            MailRepository.SaveReceived(receivedMail);
                            SaveTraceMessage(ServiceIds.CrmTaskController_RemoveWorkTaskConnection, TraceAction.Edit, typeof(ReceivedMail), receivedMail.Id, "Removed ReceivedMail with id: " + receivedMail.Id + " from WorkTask id: " + task.Id);
                            logMessage += " ReceivedMail id: " + receivedMail.Id;
                        }
                        // This summary trace is written even when no optional id was sent, in
                        // which case the listed ids are empty.
                        SaveTraceMessage(ServiceIds.CrmTaskController_RemoveWorkTaskConnection, TraceAction.Edit, typeof(WorkTask), task.Id, "Removed connected items from  WorkTask id: " + task.Id + " - " + logMessage);

                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        taskService.Status = -4;
                        taskService.Message = "Failed to connect received mail to work task";
                        log.LogMessage(Message.ExceptionWS, "Failed to connect received mail to work task. Trying to do rollback", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Failed to do rollback for phone call", outerEx);
                        }
                    }

                    // Reached on success and after a caught failure alike. Status tells them
                    // apart, as in AddWorkTaskConnection.
                    return taskService;
                }
            }
        }

        /// <summary>
        /// Returns the calling user's stored value for one preference key. A key with no row is not
        /// an error: it leaves PreferenceValue unset and Status at its default.
        /// </summary>
        [HttpPost]
        [Route("GetUserPreference")]
        public UserPreferenceServiceResponse GetUserPreference([FromBody] UserPreferenceRequest userPreference)
        {
            UserPreferenceServiceResponse taskService = new UserPreferenceServiceResponse();

            // The body, UserId and PreferenceKey are checked in that order, before any rights
            // check, and each gets its own -1 message.
            if (userPreference == null)
            {
                taskService.Status = -1;
                taskService.Message = "User preference is required!";
                return taskService;
            }
            if (userPreference?.UserId == null)
            {
                taskService.Status = -1;
                taskService.Message = "User ID is required!";
                return taskService;
            }
            if (userPreference?.PreferenceKey == null)
            {
                taskService.Status = -1;
                taskService.Message = "PreferenceKey is required!";
                return taskService;
            }

            // This read holds the write lock, not the upgradable read lock that the task reads
            // use.
            using (LockManager.Locker.WriteLock())
            {
                try
                    {
                    // The rights check runs inside the try, so an exception thrown by it is
                    // reported as -4 rather than escaping.
                    if (!CheckCRMRights(ref taskService, ActionsEnum.View))
                    {
                        return taskService;
                    }

                    // The preference is read for the session user; the UserId in the request is
                    // only checked for presence.
                    int userId = sessionData.User.Id;
                    // Preferences are found by user id and key together, so the same key can hold
                    // a different value for each user.
                    var pref = UserPreferencesRepository.Get(userId, userPreference.PreferenceKey);

                    taskService.PreferenceValue = pref?.PreferenceValue;

                    if (pref == null)
                    {
                        // The trace is written whether or not a row was found, with object id 0
                        // when nothing exists.
                        SaveTraceMessage(ServiceIds.CrmTaskController_GetUserPreference, TraceAction.Edit, typeof(WorkTask), 0, $"User preference with UserId: {userId} and Key: {userPreference.PreferenceKey} does not exist.");
                    }
                    else
                    {
                        SaveTraceMessage(ServiceIds.CrmTaskController_GetUserPreference, TraceAction.Edit, typeof(WorkTask), pref.Id, $"Retrieved user preference with UserId: {userId} and Key: {userPreference.PreferenceKey}");
                    }


                }
                    catch (Exception e)
                    {
                        // No transaction is opened for this read, so there is nothing to roll
                        // back.
                        taskService.Status = -4;
                        taskService.Message = "Failed to get user preference";
                        log.LogMessage(Message.ExceptionWS, "Exception while getting user preference data", e);
                    }

                return taskService;
            }
        }

        /// <summary>
        /// Creates or updates the calling user's value for one key, inside a transaction under the
        /// write lock. An existing row keeps its id and gets the new value; otherwise a new row is
        /// built.
        /// </summary>
        [HttpPost]
        [Route("SaveUserPreference")]
        public UserPreferenceServiceResponse SaveUserPreference([FromBody] UserPreferenceRequest userPreference)
        {
            UserPreferenceServiceResponse taskService = new UserPreferenceServiceResponse();
            // These are the same three input checks as in GetUserPreference, and they run before
            // the lock is taken.
            if (userPreference == null)
            {
                taskService.Status = -1;
                taskService.Message = "User preference is required!";
                return taskService;
            }
            if (userPreference?.UserId == null)
            {
                taskService.Status = -1;
                taskService.Message = "User ID is required!";
                return taskService;
            }
            if (userPreference?.PreferenceKey == null)
            {
                taskService.Status = -1;
                taskService.Message = "PreferenceKey is required!";
                return taskService;
            }
            
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // With no session user the id falls back to 0, but CheckCRMRights below
                        // fails in that case before anything is saved.
                        int userId = sessionData.User?.Id ?? 0;
                        var pref = UserPreferencesRepository.Get(userId, userPreference.PreferenceKey);

                        // Whether Insert or Edit rights are needed depends on whether the key
                        // already exists for this user.
                        if (!CheckCRMRights(ref taskService, pref == null ? ActionsEnum.Insert : ActionsEnum.Edit))
                        {
                            return taskService;
                        }

                        if (pref == null)
                        {
                            // Id 0 makes the repository insert a new row; otherwise the existing
                            // row is updated with the new value.
                            pref = new UserPreference()
                            {
                                Id = 0,
                                Deleted = false,
                                UserId = userId,
                                PreferenceKey = userPreference.PreferenceKey,
                                PreferenceValue = userPreference.PreferenceValue
                            };
                        }
                        else
                        {
                            // Only the value changes on update. The other fields of the stored row
                            // are saved as they were read.
                            pref.PreferenceValue = userPreference.PreferenceValue;
                        }
                        UserPreferencesRepository.Save(pref);
                        SaveTraceMessage(ServiceIds.CrmTaskController_SaveUserPreference, TraceAction.Edit, typeof(WorkTask), pref.Id, $"Saved user preference with id: {pref.Id}");
                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        taskService.Status = -4;
                        taskService.Message = "Failed to save user preference";
                        log.LogMessage(Message.ExceptionWS, "Exception while saving user preference data. Trying to do rollback", e);
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception outerEx)
                        {
                            log.LogMessage(Message.ExceptionWS, "Save user preference rollback exception", outerEx);
                        }
                    }
                    // Returned inside the using block, so the transaction is disposed after the
                    // response is chosen. On success, Status stays at its default.
                    return taskService;
                }
                ;
            }
        }

        /// <summary>
        /// Loads each requested item and, for those already linked to a task, appends a note to
        /// message and returns false. Items whose id is null stay null.
        /// </summary>
        private bool CheckConnections(int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId,
        out WorkTask subWorkTask, out PhoneCall phoneCall, out UserDocument userDocument, out ReceivedMail receivedMail,
        out string message)
        {

            
            bool retVal = true;
            // message starts empty so the caller can compare it with "" to learn whether any item
            // is already linked.
            message = string.Empty;

            // All outputs are set to null first, because out parameters must be assigned on every
            // path, and an id that is not sent leaves its output null.
            subWorkTask = null;
            phoneCall = null;
            userDocument = null;
            receivedMail = null;

            // The repository result is used without a null check, so an unknown id throws here and
            // the caller's catch turns it into a -4 failure.
            if (subWorkTaskId.HasValue)
            {
                subWorkTask = WorkTasksRepository.Get(subWorkTaskId.Value);
                // Any ParentTaskId above 0 is reported, even when the parent is the same task the
                // caller is linking to.
                if (subWorkTask.ParentTaskId > 0)
                {
                    message += "WorkTask connected";
                    retVal = false;
                }
            }
            if (phoneCallId.HasValue)
            {
                phoneCall = PhoneCallsRepository.Get(phoneCallId.Value); ;
                // A call already linked to the very task being targeted is still reported as
                // connected.
                if (phoneCall.WorkTaskId > 0)
                {
                    message += "PhoneCall connected";
                    retVal = false;
                }
            }
            if (userDocumentId.HasValue)
            {
                // No link test is made for user documents, so they add nothing to message.
                userDocument = UserDocumentsRepository.Get(userDocumentId.Value);
            }
            if (receivedMailId.HasValue)
            {
                receivedMail = MailRepository.GetReceived(receivedMailId.Value);
                if (receivedMail.WorkTaskId > 0)
                {
                    message += "ReceivedMail connected";
                    retVal = false;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Fills AssignedUser with a short summary of the assignee, including the department's full
        /// name when that department exists.
        /// </summary>
        private void LoadAssignedUserForWorkTask(WorkTask task)
        {
            // Cleared first so a task without an assignee, or whose assignee no longer exists,
            // returns no stale user.
            task.AssignedUser = null;
            if (task.AssignedUserId > 0)
            {
                User assignedUser = UsersRepository.GetUser(task.AssignedUserId);
                if (assignedUser != null)
                {
                    // DepartmentName is null when the department lookup returns null, and the user
                    // summary is still set.
                    task.AssignedUser = new BasicUserInfo
                    {
                        Id = assignedUser.Id,
                        Firstname = assignedUser.Firstname,
                        Lastname = assignedUser.Lastname,
                        DepartmentName = DepartmentsRepository.Get(assignedUser.DepartmentId)?.FullName,
                        Email = assignedUser.Email
                    };
                }
            }
        }

        /// <summary>
        /// Replaces task.Tags with the tag definitions linked to the task, using two queries: first
        /// the link rows, then the definitions by id.
        /// </summary>
        private void LoadTagsForWorkTask(WorkTask task)
        {
            // For link rows with TagDefinitionId 3, 3 and 5, the second query reads WHERE Id IN
            // (3,3,5), which returns tags 3 and 5 once each. A tag added twice by AddTagToWorkTask
            // therefore appears once here.
            var workTaskTags = WorkTaskTagMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id);
            List<TagDefinition> tags = new List<TagDefinition>();
            // The IN query is skipped when there are no links, since an empty IN list is not valid
            // SQL.
            if (workTaskTags.Count > 0)
                tags = TagDefinitionMap.SelectAllWhere("WHERE Id IN (" + string.Join(",", workTaskTags.Select(wtt => wtt.TagDefinitionId)) + ")");
            // An untagged task gets an empty list, not null.
            task.Tags = tags;
        }

        /// <summary>
        /// Rebuilds WorkTaskParticipants from the link rows, with one user lookup and one
        /// department lookup per row.
        /// </summary>
        private void LoadParticipantsForWorkTask(WorkTask task)
        {
            var workTaskParticipants = WorkTaskParticipantMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id);
            task.WorkTaskParticipants = new List<BasicUserInfo>();
            foreach (var wtp in workTaskParticipants)
            {
                if (wtp.UserType == WorkTaskParticipantType.Assignee) continue;
                var user = UsersRepository.GetUser(wtp.UserId);
                // A link row whose user no longer exists is left out of the list, but the row
                // itself stays in the database.
                if (user == null) continue;
                var department = DepartmentsRepository.Get(user.DepartmentId);
                task.WorkTaskParticipants.Add(new BasicUserInfo { Id = user.Id, Firstname = user.Firstname, Lastname = user.Lastname, Email = user.Email, DepartmentName = department?.FullName });
            }
        }

        private void LoadPhoneCallsForWorkTask(WorkTask task)
        {
            // Only the first ten phone calls are loaded with the task; more need a paged call.
            task.PhoneCalls = PhoneCallsRepository.GetPagedForWorkTask(task.Id, 0, 10);
        }

        private void LoadUserDocumentsForWorkTask(WorkTask task)
        {

        }

        private void LoadReceivedEmailsForWorkTask(WorkTask task)
        {
            // Like phone calls, only the first ten received mails are loaded.
            task.ReceivedMails = MailRepository.GetReceivedPagedForWorkTask(task.Id, 0, 10);
        }

        /// <summary>
        /// Replaces WorkTaskPartners with the distinct partner ids from the link rows. No partner
        /// records are read.
        /// </summary>
        private void LoadPartnersForWorkTask(WorkTask task)
        {
            var workTaskPartners = WorkTaskPartnerMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id);
            // A null result and an empty result both leave the task with an empty list.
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
        /// Only Id and FileName are copied into new attachment objects, so no other attachment
        /// fields are sent with the task.
        /// </summary>
        private void LoadWorkTaskAttachmentsForWorkTask(WorkTask task)
        {
            // Only attachments of the task itself are loaded; those on messages have a
            // WorkTaskMessageId.
            var workTaskAttachments = WorkTaskAttachmentMap.SelectAllWhere("WHERE WorkTaskId = " + task.Id + " AND WorkTaskMessageId IS NULL");
            if (workTaskAttachments != null && workTaskAttachments.Count > 0)
            {
                task.WorkTaskAttachments = workTaskAttachments.Select(att => new WorkTaskAttachment { Id = att.Id, FileName = att.FileName }).Distinct().ToList();
            }
            else
            {
                task.WorkTaskAttachments = new List<WorkTaskAttachment>();
            }

        }

        #region Token

        /// <summary>
        /// Checks run in a fixed order: licence, then session type, then the CRM flag. The first
        /// failure sets the status (-2, -1 or -3) and message. The action argument is not
        /// consulted, so full CRM access allows every action.
        /// </summary>
        private bool CheckCRMRights(ref WorkTaskServiceResponse response, ActionsEnum action)
        {
            // Services work only if license is ok
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.AdminSession)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // only people with CRM user rights can use these services
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
            {
                return true;
            }


            // A null session user falls through to -3, the same as a user without CRM access.
            response.Status = -3;
            response.Message = "User does not have right for WorkTask";
            return false;
        }

        #endregion

        /// <summary>
        /// Same checks and status codes as the WorkTaskServiceResponse overload, for preference
        /// responses.
        /// </summary>
        private bool CheckCRMRights(ref UserPreferenceServiceResponse response, ActionsEnum action)
        {
            // Services work only if license is ok
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.AdminSession)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // only people with CRM user rights can use these services
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
            {
                return true;
            }


            // These checks mirror the other overload line for line, so a change to one set of
            // checks needs the same change in the other.
            response.Status = -3;
            response.Message = "User does not have right for WorkTask";
            return false;
        }
    }
}
