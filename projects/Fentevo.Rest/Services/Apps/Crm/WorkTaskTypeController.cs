/*
 * Serves the CRM list, save and delete calls for work task types as POST actions. Each action
 * first runs CheckCRMRights, which checks the license, requires an app session and requires CRM
 * full access, setting a negative Status and a Message when a check fails. The list call reads
 * under an upgradable read lock. Save and delete take the write lock, then open a database
 * transaction, and commit only after the repository work and the trace message succeed. Any
 * exception gives Status -4, is logged, and leads to a rollback attempt.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// The [action] token makes each method name the last URL segment, e.g. POST
    /// Crm/WorkTaskTypesService/DeleteWorkTaskType.
    /// </summary>
    [ApiController]
    [Route("Crm/WorkTaskTypesService/[action]")]
    public class WorkTaskTypeController : FentevoWebApiControllerBase
    {
        public WorkTaskTypeController(IHttpContextAccessor httpContextAccessor) : base(typeof(WorkTaskTypeController), httpContextAccessor)
        {
        }

        [HttpPost]
        public WorkTaskTypesServiceResponse GetWorkTaskTypes()
        {
            WorkTaskTypesServiceResponse response = new WorkTaskTypesServiceResponse();
            // On failure the response already holds the Status and Message set by CheckCRMRights.
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.View))
            {
                return response;
            }

            // A shared read lock here, against the WriteLock taken by save and delete, keeps the
            // list read from interleaving with those writes.
            using (LockManager.Locker.UpgradableReadLock())
            {
                response.WorkTaskTypes = WorkTaskTypesRepository.GetAllWorkTaskTypes();
                // Trace id 0 because the call covers all types, not one entity.
                SaveTraceMessage(ServiceIds.CRM_WorkTaskType_View, TraceAction.View, typeof(WorkTaskType), 0, "Get all WorkTaskTypes");

                return response;
            }
        }

        [HttpPost]
        public WorkTaskTypesServiceResponse SaveWorkTaskType([FromBody] WorkTaskType workTaskType)
        {
            WorkTaskTypesServiceResponse response = new WorkTaskTypesServiceResponse();

            // Id > 0 means an existing row and asks for Update, otherwise Insert; e.g. Id 0 gives
            // Insert.
            if (!CheckCRMRights(ref response, workTaskType.Id > 0 ? AdminRight.ActionsEnum.Update : AdminRight.ActionsEnum.Insert))
            {
                return response;
            }

            // Name is validated only after the rights check, so an unauthorized caller gets -1, -2
            // or -3 rather than -6.
            if (String.IsNullOrEmpty(workTaskType.Name))
            {
                response.Status = -6;
                response.Message = "WorkTask type name must have a value";
                return response;
            }

            // The lock is acquired before the transaction opens, and the usings dispose in reverse
            // order, so the transaction is disposed while the lock is still held.
            using (LockManager.Locker.WriteLock())
            using (DAL.FentevoTransaction trans = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    WorkTaskTypesRepository.Save(workTaskType);
                    // Returns the same instance that was passed to Save, wrapped in a one-element
                    // list.
                    response.WorkTaskTypes = new System.Collections.Generic.List<WorkTaskType> { workTaskType };

                    SaveTraceMessage(ServiceIds.CRM_WorkTaskType_Save, TraceAction.Update, typeof(WorkTaskType), workTaskType.Id, "Saved work task type with id: " + workTaskType.Id);

                    // Commit is the last step, so an exception from Save or the trace skips it and
                    // goes to the rollback path.
                    trans.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -4;
                    response.Message = "Failed to save worktask type";
                    log.LogMessage(Message.DAL_CannotSaveMessage, "Failed to save worktask type. Trying to do rollback", e);

                    try
                    {
                        // A rollback failure is logged and swallowed, so the caller still receives
                        // the -4 response.
                        trans.Rollback();
                    }
                    catch (Exception e1)
                    {
                        log.LogMessage(Message.DAL_CannotSaveMessage, "Failed to do rollback for save worktask type", e1);
                    }
                }

                return response;
            }
        }

        [HttpPost]
        public WorkTaskTypesServiceResponse DeleteWorkTaskType(int WorkTaskTypeId)
        {
            WorkTaskTypesServiceResponse response = new WorkTaskTypesServiceResponse();

            // Status -3 and this message overwrite whatever CheckCRMRights set, so license and
            // session failures also report -3 here.
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Delete))
            {
                response.Status = -3;
                response.Message = "No right to delete worktask type";
                return response;
            }

            using (LockManager.Locker.WriteLock())
            using (DAL.FentevoTransaction trans = DAL.DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    WorkTaskType wtt = WorkTaskTypesRepository.Get(WorkTaskTypeId);
                    if (wtt == null)
                    {
                        response.Status = -5;
                        response.Message = "WorkTask type with id: " + WorkTaskTypeId + " not found";
                        // Returns without committing; the using block still disposes the
                        // transaction and releases the lock.
                        return response;
                    }

                    var wts = WorkTasksRepository.GetWorkTasksByTypeId(WorkTaskTypeId);
                    // Deletion is refused while any task uses this type; e.g. 3 tasks gives -7
                    // with "in use on 3 tasks".
                    if (wts == null || wts.Count > 0)
                    {
                        response.Status = -7;
                        response.Message = "Cannot delete selected worktask type that is in use on "+wts.Count+" tasks";
                        return response;
                    }


                    WorkTaskTypesRepository.Delete(WorkTaskTypeId);

                    SaveTraceMessage(ServiceIds.CRM_WorkTaskType_Delete, TraceAction.Delete, typeof(WorkTaskType), WorkTaskTypeId);

                    trans.Commit();
                }
                catch (Exception e)
                {
                    response.Status = -4;
                    response.Message = "Failed to delete worktask type !";
                    log.LogMessage(Message.DAL_CannotSaveMessage, "Failed to delete delete worktask. Trying to do rollback", e);

                    try
                    {
                        trans.Rollback();
                    }
                    catch (Exception e1)
                    {
                        log.LogMessage(Message.DAL_CannotSaveMessage, "Failed to do rollback for delete delete worktask", e1);
                    }
                }

                return response;
            }
        }

        private bool CheckCRMRights(ref WorkTaskTypesServiceResponse response, Fentevo.Domain.AdminRight.ActionsEnum action)
        {
            // Checks run in order license, session type, user flag, and the first failure decides
            // the status: -2, -1 or -3.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.App)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // The action value is not consulted here, so every action requires the same
            // CRMFullAccess flag on a non-null user.
            if (sessionData.User != null && sessionData.User.CRMFullAccess)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for WorkTaskTypes";
            return false;
        }
    }
}
