/*
 * Lists, saves and deletes CRM work task types. Every call first passes CheckCRMRights, which
 * checks the license, a user session and CRM full access. Writes run under the global write lock,
 * a database connection and a transaction, commit only after the trace call, and roll back on any
 * exception. Failures are reported as negative Status codes: -1 session, -2 license, -3 rights, -4
 * database failure, -5 not found, -6 empty name and -7 type in use.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DAL;
using Fentevo.Domain.Crm;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class WorkTaskTypesService : ServiceBase, IWorkTaskTypesService
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger();
        /// <summary>
        /// The rights check runs before any lock is taken; the trace uses id 0 because it covers
        /// every type.
        /// </summary>
        public WorkTaskTypesServiceResponse GetWorkTaskTypes()
        {
            var response = new WorkTaskTypesServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.PREVIEW))
            {
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                response.WorkTaskTypes = WorkTaskTypesRepository.GetAllWorkTaskTypes();
                SaveTraceMessage(ServiceIds.TaskTypes, TraceAction.Preview, typeof(WorkTaskType), 0, "Get all WorkTaskTypes");
                return response;
            }
        }

        public WorkTaskTypesServiceResponse SaveWorkTaskType(WorkTaskType workTaskType)
        {
            var response = new WorkTaskTypesServiceResponse();

            // Id above zero means an existing row and needs CHANGE, any other Id means a new row and
            // needs CREATE.
            bool missingChangeRights = workTaskType.Id > 0 && !CheckCRMRights(ref response, AdminRight.ActionsEnum.CHANGE);
            bool missingCreateRights = workTaskType.Id <= 0 && !CheckCRMRights(ref response, AdminRight.ActionsEnum.CREATE);
            if (missingChangeRights || missingCreateRights)
            {
                return response;
            }
            // A null or empty name is rejected with -6, while a name of only spaces passes.
            if (string.IsNullOrEmpty(workTaskType.Name))
            {
                response.Status = -6;
                response.Message = "WorkTask type name must have a value";
                return response;
            }

            // The lock is taken before the connection and the transaction, so writers are
            // serialised before touching the database.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // The trace below records workTaskType.Id as it stands after Save.
                    WorkTaskTypesRepository.Save(workTaskType);
                    response.WorkTaskTypes = new List<WorkTaskType> { workTaskType };
                    SaveTraceMessage(ServiceIds.TaskType, TraceAction.Modify, typeof(WorkTaskType), workTaskType.Id, "Saved work task type with id: " + workTaskType.Id.ToString());
                    // Commit comes after the trace call, so an exception from either one skips the
                    // commit and goes to the rollback.
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to save worktask type";
                    log.LogMessage(Message.C1002, "Failed to save worktask type. Trying to do rollback", ex);

                    // A rollback failure is only logged, and the response keeps Status -4.
                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex1)
                    {
                        log.LogMessage(Message.C1002, "Failed to do rollback for save worktask type", ex1);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Delete a worktask type from the database
        /// </summary>
        /// <param name="WorkTaskTypeId"></param>
        /// <returns></returns>
        public WorkTaskTypesServiceResponse DeleteWorkTaskType(int WorkTaskTypeId)
        {
            var response = new WorkTaskTypesServiceResponse();

            // Overwrites whatever CheckCRMRights set, so license and session failures also come
            // back here as -3 with this message.
            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.REMOVE))
            {
                response.Status = -3;
                response.Message = "No right to delete worktask type";
                return response;
            }
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // The lookup runs inside the transaction under the write lock, so nothing else
                    // changes the type between this check and the delete.
                    var workTaskTypeToDelete = WorkTaskTypesRepository.Get(WorkTaskTypeId);

                    if (workTaskTypeToDelete == null)
                    {
                        response.Status = -5;
                        response.Message = "WorkTask type with id: " + WorkTaskTypeId.ToString() + " not found";
                        // Returning here leaves the using blocks without calling Commit.
                        return response;
                    }

                    // A type still used by any task is kept; for example, three tasks give "in use
                    // on 3 tasks" with Status -7.
                    var allTasksUsingType = WorkTasksRepository.GetWorkTasksByTypeId(WorkTaskTypeId);

                    if(allTasksUsingType == null || allTasksUsingType.Count > 0)
                    {
                        response.Status = -7;
                        response.Message = "Cannot delete selected worktask type that is in use on " + allTasksUsingType.Count.ToString() + " tasks";
                        return response;
                    }

                    WorkTaskTypesRepository.Delete(WorkTaskTypeId);
                    SaveTraceMessage(ServiceIds.TaskTypeDelete, TraceAction.Remove, typeof(WorkTaskType), WorkTaskTypeId);
                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to delete worktask type !";
                    log.LogMessage(Message.C1002, "Failed to delete delete worktask. Trying to do rollback", ex);

                    try
                    {
                        transaction.Rollback();
                    }
                    catch (Exception ex1)
                    {
                        log.LogMessage(Message.C1002, "Failed to do rollback for delete delete worktask", ex1);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Check the CRM license, the session type and the CRM access of the connected user
        /// </summary>
        /// <param name="response"></param>
        /// <returns>State of CheckRights</returns>
        private bool CheckCRMRights(ref WorkTaskTypesServiceResponse response, AdminRight.ActionsEnum action)
        {
            // The license check comes first, so -2 takes precedence over session and rights
            // errors.
            if (!CodeksConfigManager.haveLicense(8, 7)) 
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }
            // Only user sessions pass; administrator sessions get -1.
            if (sessionData.SessionType != SessionTypes.USER)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }
            // Access depends on the CRMFullAccess flag alone; a session without a user falls
            // through to -3.
            if ((sessionData.User != null) && (sessionData.User.CRMFullAccess))
            {
                return true;
            }
            response.Status = -3;
            response.Message = "User does not have right for WorkTaskTypes";
            return false;
        }
    }
}
