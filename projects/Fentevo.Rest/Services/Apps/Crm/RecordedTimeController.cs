/*
 * Serves CRM time-tracking endpoints that list, create, update, pause, end and delete
 * recorded-time entries for the session user. Each endpoint reports its outcome through Status and
 * Message on a RecordedTimeServiceResponse, and access is checked by CheckCRMRights, which tests
 * license, admin session type and full CRM access. Reads run under the shared LockManager
 * upgradable read lock. Writes take its write lock, then open a database transaction that is
 * committed at the end or rolled back with status -4 when anything throws. SaveRecordedTime
 * validates input, inserts new entries itself, and routes existing ones to Pause, End or Update.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.DAL;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Rest.Services.Apps.Crm
{
    [ApiController]
    [Route("Crm/RecordedTimesService")]
    public class RecordedTimeController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// The base class receives this controller type and the HTTP context accessor; sessionData,
        /// log and SaveTraceMessage used below come from it.
        /// </summary>
        public RecordedTimeController(IHttpContextAccessor httpContextAccessor) : base(typeof(RecordedTimeController), httpContextAccessor)
        {
        }

        [HttpPost]
        [Route("GetForUser")]
        public RecordedTimeServiceResponse GetRecordedTimesForUser(int userId, bool ongoing)
        {
            var result = new RecordedTimeServiceResponse();
            // On failure CheckCRMRights has already filled Status and Message, so the response is
            // returned as it is, with RecordedTimes left unset.
            if (!CheckCRMRights(ref result, ActionsEnum.Select))
                return result;

            using (LockManager.Locker.UpgradableReadLock())
            {
                // For example, userId 5 with ongoing true gives "WHERE UserId = 5 AND Ongoing =
                // 1"; with ongoing false every entry of that user is returned.
                string condition = "WHERE UserId = " + userId.ToString();
                if (ongoing)
                    condition += " AND Ongoing = 1";

                result.RecordedTimes = RecordedTimeMap.SelectAllWhere(condition);
                // Each entry gets its WorkTask filled in, which costs one repository lookup per
                // returned entry.
                foreach (RecordedTime rt in result.RecordedTimes)
                    rt.WorkTask = WorkTasksRepository.Get(rt.WorkTaskId);

                // The trace is recorded against the User type and the requested user id, not
                // against the individual entries.
                SaveTraceMessage(ServiceIds.GetRecordedTimesForUser, TraceAction.SELECT, typeof(User), userId, "Get recorded time for user with id: " + userId.ToString());
                return result;
            }
        }
        
        [HttpPost]
        [Route("GetForWorkTaks")]
        public RecordedTimeServiceResponse GetRecordedTimesForWorkTask(int workTaskId)
        {
            var result = new RecordedTimeServiceResponse();
            if (!CheckCRMRights(ref result, ActionsEnum.Select))
                return result;

            using (LockManager.Locker.UpgradableReadLock())
            {
                // Unlike GetRecordedTimesForUser, the entries returned here do not have WorkTask
                // filled in.
                result.RecordedTimes = RecordedTimeMap.SelectAllWhere("WHERE WorkTaskId = " + workTaskId.ToString());
                SaveTraceMessage(ServiceIds.GetRecordedTimesForWorkTask, TraceAction.SELECT, typeof(WorkTask), workTaskId, "Get recorded times for work task with id: " + workTaskId.ToString());
                return result;
            }
        }

        [HttpPost]
        [Route("SaveRecordedTime")]
        public RecordedTimeServiceResponse SaveRecordedTime(RecordedTime recordedTime)
        {
            var result = new RecordedTimeServiceResponse();
            // These input checks run before any rights check, lock or transaction, so a bad
            // request fails fast with status -1.
            if (recordedTime == null)
            {
                result.Status = -1;
                result.Message = "Recorded time missing!";
                return result;
            }

            // An Id of 0 short-circuits to the error without querying; otherwise the work task
            // must exist as a row.
            if (recordedTime.WorkTaskId == 0 || WorkTaskMap.Count("WHERE Id = " + recordedTime.WorkTaskId.ToString()) == 0)
            {
                result.Status = -1;
                result.Message = "Unknown work task";
                return result;
            }

            // RecordedEnd equal to DateTime.MinValue means no end yet and skips this check; for
            // example start 10:00 with end 09:30 is rejected, while an unset end passes.
            if (recordedTime.RecordedEnd > DateTime.MinValue && recordedTime.RecordedEnd < recordedTime.RecordedStart)
            {
                result.Status = -1;
                result.Message = "End of recorded time cannot be before the start";
                return result;
            }

            // The write lock is taken before the transaction opens, so no other locked request
            // runs between the open-entry check and the insert or update.
            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Id 0 marks a new entry; any other Id is treated as an update of a stored
                        // entry, and each branch checks its own right.
                        if (recordedTime.Id == 0)
                        {
                            if (!CheckCRMRights(ref result, ActionsEnum.Insert))
                                return result;

                            // An entry without an end counts as still running, and a user may hold
                            // only one such entry; the MinValue comparison is passed as the
                            // :undefinedTime parameter.
                            if (recordedTime.RecordedEnd == DateTime.MinValue)
                            {
                                List<DAL.DbMapParameter> queryParams = new() {
                                  new() {
                                      Name = "undefinedTime",
                                      ParamType = DAL.DBManager.DbDateType,
                                      Value = DateTime.MinValue
                                  }
                                };

                                bool userAlreadyHaveRecordedTime = RecordedTimeMap.Count("WHERE UserId = " + sessionData.User.Id.ToString() + " AND RecordedEnd = :undefinedTime", queryParams) > 0;
                                if (userAlreadyHaveRecordedTime) {
                                    result.Status = -1;
                                    result.Message = "User already has active RecordedTime";
                                    return result;
                                }
                            }


                            // The owner of a new entry is always the session user, whatever UserId
                            // the client sent.
                            recordedTime.UserId = sessionData.User.Id;

                            // A missing start becomes the current local time with its kind set to
                            // Unspecified.
                            if (recordedTime.RecordedStart == default)
                                recordedTime.RecordedStart = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

                            // Insert returns the new row id, which is written back so the response
                            // and trace carry it.
                            recordedTime.Id = RecordedTimeMap.Insert(recordedTime);
                            SaveTraceMessage(ServiceIds.SaveRecordedTime, TraceAction.INSERT, typeof(RecordedTime), recordedTime.Id, "");
                        }
                        else
                        {
                            if (!CheckCRMRights(ref result, ActionsEnum.Update))
                                return result;

                            // The stored row is read only to confirm it exists and to learn its
                            // previous Ongoing state; the values written come from the incoming
                            // object.
                            RecordedTime existingRecordedTime = RecordedTimeMap.Select(recordedTime.Id);
                            if (existingRecordedTime == null)
                            {
                                result.Status = -1;
                                result.Message = "RecordedTime not found";
                                return result;
                            }

                            // The Pause flag takes precedence over any change of Ongoing.
                            if (recordedTime.Pause)
                            {
                                recordedTime = Pause(recordedTime);
                            }
                            else
                            {
                                // Only the transition from a stored ongoing entry to an incoming
                                // non-ongoing one ends the entry; for example stored true and
                                // incoming false calls End, while true/true or false/false goes to
                                // Update.
                                if (existingRecordedTime.Ongoing && !recordedTime.Ongoing)
                                {
                                    recordedTime = End(recordedTime);
                                }
                                else
                                {
                                    Update(recordedTime);
                                }
                            }
                        }

                        // End returns null when it deleted an entry that had no start, and Pause
                        // returns its new entry; on null, RecordedTimes is left unset.
                        if (recordedTime != null) {
                            recordedTime.WorkTask = WorkTasksRepository.Get(recordedTime.WorkTaskId);
                            result.RecordedTimes = new List<RecordedTime> { recordedTime };
                        }

                        // Returns earlier in this block exit without Commit; each of them happens
                        // before this request has written anything.
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        result.Status = -4;
                        result.Message = "Failed to save recorded time";
                        log.LogMessage(Message.EXCEPTION, "Failed to save recorded time. Trying to do rollback", ex);

                        // The rollback has its own try so a failing rollback is only logged and
                        // the -4 response is still returned.
                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception exRollback)
                        {
                            log.LogMessage(Message.EXCEPTION, "Failed to do rollback for save recorded time", exRollback);
                        }
                    }
                    return result;
                }
            }
        }

        [HttpPost]
        [Route("DeleteRecordedTime")]
        public RecordedTimeServiceResponse DeleteRecordedTime([Microsoft.AspNetCore.Mvc.FromBody] int recordedTimeId)
        {
            var result = new RecordedTimeServiceResponse();
            // Deletion needs the CRM rights before any lock is taken.
            if (!CheckCRMRights(ref result, ActionsEnum.Delete))
                return result;

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        RecordedTime recordedTime = RecordedTimeMap.Select(recordedTimeId);
                        if (recordedTime == null)
                        {
                            // A missing entry ends the request with status -1 and nothing deleted.
                            result.Status = -1;
                            result.Message = "Recorded time missing!";
                            return result;
                        }

                        // A WorkTaskMessage linked through WorkTaskMessageId is deleted first, in
                        // the same transaction as the entry itself.
                        WorkTaskMessage task = WorkTaskMessagesRepository.Get(recordedTime.WorkTaskMessageId);
                        if (task != null)
                        {
                            WorkTaskMessagesRepository.Delete(task);
                        }

                        RecordedTimeMap.Delete(recordedTime);
                        SaveTraceMessage(ServiceIds.DeleteRecordedTime, TraceAction.DELETE, typeof(RecordedTime), recordedTime.Id, "");
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        result.Status = -4;
                        result.Message = "Failed to save recorded time";
                        log.LogMessage(Message.EXCEPTION, "Failed to save recorded time. Trying to do rollback", ex);

                        try
                        {
                            transaction.Rollback();
                        }
                        catch (Exception exRollback)
                        {
                            log.LogMessage(Message.EXCEPTION, "Failed to do rollback for save recorded time", exRollback);
                        }
                    }
                    return result;
                }
            }
        }

        /// <summary>
        /// Pausing splits the time: the current entry is closed (or deleted if it has no start),
        /// and a new ongoing entry, starting now, is created on the same task.
        /// </summary>
        private RecordedTime Pause(RecordedTime recordedTime)
        {
            // End closes the current entry, or deletes it when it has no start; in both cases a
            // new ongoing entry is inserted after it.
            End(recordedTime);

            RecordedTime newRecordedTime = new()
            {
                UserId = sessionData.User.Id,
                WorkTaskId = recordedTime.WorkTaskId,
                RecordedTimeSource = recordedTime.RecordedTimeSource,
                Ongoing = true,
                RecordedStart = DateTime.Now
            };

            // The Id returned by Insert is assigned to newRecordedTime here.
            newRecordedTime.Id = RecordedTimeMap.Insert(newRecordedTime);
            // The trace refers to the id of the entry that was paused, not the id of the new
            // entry.
            SaveTraceMessage(ServiceIds.SaveRecordedTime, TraceAction.UPDATE, typeof(RecordedTime), recordedTime.Id, "Paused recorded time with id: " + recordedTime.Id.ToString());
            return newRecordedTime;
        }

        private RecordedTime End(RecordedTime recordedTime)
        {
            // An entry with no start has no duration to keep, so it is deleted and null is
            // returned to the caller.
            if (recordedTime.RecordedStart == DateTime.MinValue)
            {
                RecordedTimeMap.Delete(recordedTime);
                SaveTraceMessage(ServiceIds.SaveRecordedTime, TraceAction.DELETE, typeof(RecordedTime), recordedTime.Id, "Deleted recorded time with id: " + recordedTime.Id.ToString());
                recordedTime = null;
            }
            else
            {
                // An end sent by the client is kept; only a missing end is set to the current
                // local time.
                if (recordedTime.RecordedEnd == default)
                    recordedTime.RecordedEnd = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Unspecified);

                recordedTime.Ongoing = false;
                RecordedTimeMap.Update(recordedTime);
                SaveTraceMessage(ServiceIds.SaveRecordedTime, TraceAction.UPDATE, typeof(RecordedTime), recordedTime.Id, "Completed recorded time with id: " + recordedTime.Id.ToString());
            }

            return recordedTime;
        }

        private RecordedTime Update(RecordedTime recordedTime)
        {
            // A missing start is filled with the current time before the row is written.
            if(recordedTime.RecordedStart == DateTime.MinValue)
            {
                recordedTime.RecordedStart= DateTime.Now;
            }
            RecordedTimeMap.Update(recordedTime);    
            SaveTraceMessage(ServiceIds.SaveRecordedTime, TraceAction.UPDATE, typeof(RecordedTime), recordedTime.Id, "Updated recorded time with id: " + recordedTime.Id.ToString());
            return recordedTime;
        }

        private bool CheckCRMRights(ref RecordedTimeServiceResponse response, ActionsEnum action)
        {
            // Checks run in order and the first failure decides: license gives -2, a non-admin
            // session gives -1, and a user without CRMFullAccess, or no user, gives -3.
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            if (sessionData.SessionType != SessionTypes.Admin) {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            if (sessionData.User != null && sessionData.User.CRMFullAccess)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for Recorded time";
            return false;
        }
    }

}
