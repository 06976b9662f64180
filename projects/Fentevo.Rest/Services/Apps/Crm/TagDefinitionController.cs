/*
 * Exposes CRM tag-definition endpoints to list, save and delete tag definitions, with each route
 * taken from the method name through the [action] token. Access goes through CheckCRMRights, which
 * checks license, admin session type and full CRM access and writes Status and Message on failure.
 * Listing reads the collection under the shared upgradable read lock; saving and deleting take the
 * write lock and a database transaction, rolling back and returning status -4 on any exception.
 * Deleting a tag that task tags still use takes two calls: the first asks for confirmation, and a
 * second call with Confirm set removes the definition and those task tags.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ApiController]
    [Route("Crm/TagDefinitionsService/[action]")]
    public class TagDefinitionController : FentevoWebApiControllerBase
    {
        public TagDefinitionController(IHttpContextAccessor httpContextAccessor) : base(typeof(TagDefinitionController), httpContextAccessor)
        {
        }

        [HttpPost]
        public TagDefinitionsServiceResponse GetTagDefinitions()
        {
            TagDefinitionsServiceResponse result = new();
            if (!CheckCRMRights(ref result, ActionsEnum.Select))
                return result;

            using (LockManager.Locker.UpgradableReadLock())
            {
                // All tag definitions come from FentevoObjectCollection, and the trace uses id 0
                // since no single tag is involved.
                result.Tags = FentevoObjectCollection<TagDefinition>.GetAll();
                SaveTraceMessage(ServiceIds.GetTagDefinitions, FentevoLib.Definitions.TraceAction.SELECT, typeof(TagDefinition), 0, "Get all tags");
                return result;
            }
        }

        [HttpPost]
        public TagDefinitionsServiceResponse SaveTagDefinition(TagDefinition tag)
        {
            TagDefinitionsServiceResponse result = new();
            // An Id above 0 marks an existing tag and needs the update right; 0 or below marks a
            // new tag and needs the insert right.
            if ((tag.Id > 0 && !CheckCRMRights(ref result, ActionsEnum.Update)) || (tag.Id <= 0 && !CheckCRMRights(ref result, ActionsEnum.Insert)))
                return result;

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // A blank or whitespace colour is replaced by the default hex value before
                        // saving.
                        if (string.IsNullOrWhiteSpace(tag.ColorHex))
                            tag.ColorHex = "cccccc";

                        // The tag object is saved and returned as the single item of Tags; the
                        // trace records UPDATE for both new and existing tags.
                        FentevoObjectCollection<TagDefinition>.Save(tag);
                        result.Tags = new List<TagDefinition> { tag };
                        SaveTraceMessage(ServiceIds.SaveTagDefinition, FentevoLib.Definitions.TraceAction.UPDATE, typeof(TagDefinition), tag.Id, "Saved tag with id: " + tag.Id.ToString());

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        result.Status = -4;
                        result.Message = "Failed to save tag definition";
                        log.LogMessage(Message.EXCEPTION, "Failed to save worktask tag. Trying to do rollback", ex);

                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception exRollback)
                        {
                            log.LogMessage(Message.EXCEPTION, "Failed to do rollback for save worktask tag", exRollback);
                        }
                    }
                    return result;
                }
            }
        }

        [HttpPost]
        public TagDefinitionsServiceResponse DeleteTagDefinition(TagDefinitionsServiceRequest request)
        {
            TagDefinitionsServiceResponse result = new();
            // Whatever CheckCRMRights set, the response is overwritten with status -3 and this
            // message, so license and session failures are also reported as -3 here.
            if (!CheckCRMRights(ref result, ActionsEnum.Delete ))
            {
                result.Status = -3;
                result.Message = "No right to delete Tag definition";
                return result;
            }

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // A null result means no tag with that id exists, reported as status -5.
                        TagDefinition tagToDelete = FentevoObjectCollection<TagDefinition>.GetIfSet(request.TagDefinitionId);
                        if (tagToDelete == null)
                        {
                            result.Status = -5;
                            result.Message = "Tag with id: " + request.TagDefinitionId.ToString() + " not found";
                            return result;
                        }

                        List<WorkTaskTag> workTaskTags = WorkTasksRepository.GetWorkTaskTagsByDefinitionId(tagToDelete.Id);
                        // When the tag is still used and Confirm is not set, nothing is deleted;
                        // the response asks the client to confirm and the same request must be
                        // sent again with Confirm.
                        if (workTaskTags != null && workTaskTags.Count > 0 && !request.Confirm)
                        {
                            result.ConfirmationNeeded = true;
                            // ClientMessage is reset to an empty list before the parts are added;
                            // for 3 uses the first part reads "Tag is being used on 3 tasks."
                            result.ClientMessage = [];
                            result.AddMessagePart(new MessageToTranslate("Tag is being used on " + workTaskTags.Count.ToString() + " tasks.", true));
                            result.AddMessagePart(new MessageToTranslate(Environment.NewLine, true));
                            result.AddMessagePart(new MessageToTranslate("Do you wish to remove this tag from existing tasks ?", true));
                            return result;
                        }

                        // The definition is removed before its task tags; both steps share the
                        // transaction, so a failure in either rolls back both.
                        TagDefinitionsRepository.Delete(request.TagDefinitionId);

                        // Reaching this point with task tags present means Confirm was set, so
                        // each referencing task tag is removed by its id.
                        if (workTaskTags != null && workTaskTags.Count > 0 && request.Confirm)
                        {
                            foreach (WorkTaskTag wt in workTaskTags)
                            {
                                WorkTasksRepository.RemoveWorkTaskTagById(wt.Id);
                            }
                        }

                        SaveTraceMessage(ServiceIds.DeleteTagDefinition, FentevoLib.Definitions.TraceAction.DELETE, typeof(TagDefinition), tagToDelete.Id, null);
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        result.Status = -4;
                        result.Message = "Failed to delete tag definition !";
                        log.LogMessage(Message.EXCEPTION, "Failed to delete tag definition. Trying to do rollback", ex);

                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception exRollback)
                        {
                            log.LogMessage(Message.EXCEPTION, "Failed to do rollback for delete tag definition", exRollback);
                        }
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Checks run in order and the first failure decides: license gives -2, a non-admin session
        /// gives -1, and a user without CRMFullAccess, or no user, gives -3.
        /// </summary>
        private bool CheckCRMRights(ref TagDefinitionsServiceResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.Admin)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            if (sessionData.User != null && sessionData.User.CRMFullAccess)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for TagDefinitions";
            return false;
        }
    }
}
