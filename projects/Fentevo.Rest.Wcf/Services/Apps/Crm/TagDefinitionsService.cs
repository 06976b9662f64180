/*
 * Lists, saves and deletes CRM tag definitions over the service. Each operation is gated by
 * CheckCRMRights and then runs inside a LockManager lock and a DBManager connection. Writes are
 * also wrapped in a transaction that is committed at the end or rolled back on a caught exception.
 * Deleting a tag that work tasks still use takes two calls: the first returns a confirmation
 * request with a usage count, and a second call with Confirm set deletes the definition and
 * removes its uses from those tasks.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using static Fentevo.DAL.DBManager;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class TagDefinitionsService : ServiceBase, ITagDefinitionsService
    {
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        public TagDefinitionsServiceResponse GetTagDefinitions()
        {
            TagDefinitionsServiceResponse response = new TagDefinitionsServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.View))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // All tag definitions are returned unfiltered. The trace uses 0 as the object id
                // because no single tag is involved.
                response.Tags = Fentevo.DomainMapper.FentevoObjectCollection<TagDefinition>.GetAll();
                SaveTraceMessage(ServiceIds.getTagDefinitions, TraceAction.Other, typeof(TagDefinition), 0, "Get all tags");

                return response;
            }
        }

        /// <summary>
        /// Id above 0 is an edit and needs Edit. Id 0 or below is new and needs Add.
        /// </summary>
        public TagDefinitionsServiceResponse SaveTagDefinition(TagDefinition tag)
        {
            TagDefinitionsServiceResponse response = new TagDefinitionsServiceResponse();

            // Check if this is edit or new:
            if (
                (tag.Id > 0 && !CheckCRMRights(ref response, AdminRight.ActionsEnum.Edit)) || 
                (tag.Id <= 0 && !CheckCRMRights(ref response, AdminRight.ActionsEnum.Add))
            )
                return response;

            // Both the insert and the edit case run under the write lock and one transaction,
            // which is committed only after the trace is saved.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction jt = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // A null, empty or whitespace-only ColorHex is stored as "cccccc", so every
                    // tag saved here has a color value.
                    if (string.IsNullOrWhiteSpace(tag.ColorHex))
                        tag.ColorHex = "cccccc";
                    
                    // Save is called for both new and existing tags. The response returns the same
                    // tag object, and the trace is logged as an Update in both cases.
                    Fentevo.DomainMapper.FentevoObjectCollection<TagDefinition>.Save(tag);

                    response.Tags = new List<TagDefinition>() { tag };
                    SaveTraceMessage(ServiceIds.saveTagDefinition, TraceAction.Update, typeof(TagDefinition), tag.Id, "Saved tag with id: " + tag.Id.ToString());

                    jt.Commit();
                }

                catch (Exception ex)
                {
                    // Status -4 marks an exception during the save. A failing rollback is only
                    // logged.
                    response.Status = -4;
                    response.Message = "Failed to save tag definition";

                    log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to save worktask tag. Trying to do rollback", ex);

                    try
                    {
                        jt.Rollback();
                    }
                    catch (Exception innerEx)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to do rollback for save worktask tag", innerEx);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Deletes the definition named in the request. request.Confirm decides what happens when
        /// work tasks still carry the tag.
        /// </summary>
        public TagDefinitionsServiceResponse DeleteTagDefinition(TagDefinitionsServiceRequest request)
        {
            TagDefinitionsServiceResponse response = new TagDefinitionsServiceResponse();

            // Whatever CheckCRMRights reported, including a license or session failure, is
            // replaced here by -3 and this message.
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Delete))
            {
                response.Status = -3;
                response.Message = "No right to delete Tag definition";
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction jt = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // An unknown id ends with Status -5 before anything is changed.
                    TagDefinition tag = Fentevo.DomainMapper.FentevoObjectCollection<TagDefinition>.GetIfSet(request.TagDefinitionId);
                    if (tag == null)
                    {
                        response.Status = -5;
                        response.Message = "Tag with id: " + request.TagDefinitionId.ToString() + " not found";
                        return response;
                    }

                    // Check for echoings
                    List<WorkTaskTag> usageOfTag = WorkTasksRepository.GetWorkTaskTagsByDefinitionId(tag.Id);

                    // For example, a tag used on 3 tasks with Confirm false yields
                    // ConfirmationNeeded, the text "Tag is being used on 3 tasks." and the
                    // question, and nothing is deleted. An unused tag is deleted whatever Confirm
                    // says.
                    if (usageOfTag != null && usageOfTag.Count > 0 && !request.Confirm)
                    {
                        response.ConfirmationNeeded = true;
                        response.ClientMessage = new List<MessageToTranslate>();
                        response.AddMessagePart(new MessageToTranslate("Tag is being used on " + usageOfTag.Count.ToString() + " tasks.", true));
                        response.AddMessagePart(new MessageToTranslate(Environment.NewLine, true));
                        response.AddMessagePart(new MessageToTranslate("Do you wish to remove this tag from existing tasks ?", true));
                        return response;
                    }

                    // The definition is removed first and its uses after it. Both happen within
                    // one transaction, and an exception in either leads to the rollback below.
                    TagDefinitionsRepository.Delete(request.TagDefinitionId);

                    if (usageOfTag != null && usageOfTag.Count > 0 && request.Confirm)
                    {
                        // Each WorkTaskTag link is removed by its own Id, one call per task usage.
                        foreach (WorkTaskTag tagUsage in usageOfTag)
                        {
                            WorkTasksRepository.RemoveWorkTaskTagById(tagUsage.Id);
                        }
                    }

                    SaveTraceMessage(ServiceIds.deleteTagDefinition, TraceAction.Delete, typeof(TagDefinition), tag.Id);
                    jt.Commit();
                }

                catch (Exception ex)
                {
                    // Status -4 marks an exception during the delete. A failing rollback is only
                    // logged.
                    response.Status = -4;
                    response.Message = "Failed to delete tag definition !";

                    log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to delete tag definition. Trying to do rollback", ex);

                    try
                    {
                        jt.Rollback();
                    }
                    catch (Exception innerEx)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to do rollback for delete tag definition", innerEx);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Same gate as for recorded times, checked in order: license (-2), Service session (-1),
        /// then CRMFullAccess. Any other user gets -3 with a tag-specific message.
        /// </summary>
        private bool CheckCRMRights(ref TagDefinitionsServiceResponse response, AdminRight.ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.Service)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            if (sessionData.User != null && sessionData.User.CRMFullAccess == true)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for TagDefinitions";
            return false;
        }
    }
}
