/*
 * Exposes CRM recorded-time entries over the service: listing them per user or per work task,
 * creating, editing, pausing, ending and deleting them. Every public operation runs
 * CheckCRMRights, which fills the response status and message on failure. Each operation then
 * works inside a LockManager lock and a DBManager connection: reads take an upgradable read lock,
 * and writes take a write lock plus a transaction that is committed at the end or rolled back on a
 * caught exception. SaveRecordedTime sends an existing entry to the private Pause, End or Update
 * helpers, which work within the caller's transaction and use the session user. Status -1 marks
 * invalid input or state, -2 a license failure, -3 a missing right and -4 an exception caught
 * during a save or delete.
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
using System.ServiceModel;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class RecordedTimesService : ServiceBase, IRecordedTimesService
    {
        /// <summary>
        /// Logger used by the catch blocks of the write operations to record the failure and any
        /// failed rollback.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Returns the given user's recorded times, optionally only the ongoing ones, each with its
        /// WorkTask attached. On a rights failure the response carries only the status and message
        /// set by CheckCRMRights.
        /// </summary>
        public RecordedTimeServiceResponse GetRecordedTimesForUser(int userId, bool ongoing)
        {
            RecordedTimeServiceResponse response = new RecordedTimeServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.View))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // For userId 42 and ongoing true the filter becomes "WHERE UserId = 42 AND Ongoing
                // = 1". With ongoing false, every entry of the user is returned.
                string where = "WHERE UserId = " + userId.ToString();
                if (ongoing)
                    where += " AND Ongoing = 1";

                response.RecordedTimes = Fentevo.DomainMaps.RecordedTimeMap.SelectAllWhere(where);
                // Each entry's WorkTask is loaded with a separate repository call, so N entries
                // cost N extra lookups. The trace is written after the list is complete.
                foreach (RecordedTime rt in response.RecordedTimes)
                    rt.WorkTask = WorkTasksRepository.Get(rt.WorkTaskId);

                SaveTraceMessage(ServiceIds.getRecordedTimesForUser, TraceAction.Other, typeof(User), userId, "Get recorded time for user with id: " + userId.ToString());
                return response;
            }
        }

        public RecordedTimeServiceResponse GetRecordedTimesForWorkTask(int workTaskId)
        {
            RecordedTimeServiceResponse response = new RecordedTimeServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.View))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            using (DBManager.dbHelper.GetConnection())
            {
                // Unlike GetRecordedTimesForUser, the entries here come back without their
                // WorkTask filled in.
                response.RecordedTimes = Fentevo.DomainMaps.RecordedTimeMap.SelectAllWhere("WHERE WorkTaskId = " + workTaskId.ToString());

                SaveTraceMessage(ServiceIds.getRecordedTimesForWorkTask, TraceAction.Other, typeof(WorkTask), workTaskId, "Get recorded times for work task with id: " + workTaskId.ToString());
                return response;
            }
        }

        /// <summary>
        /// Creates an entry when Id is 0 and otherwise edits it. The input checks run before any
        /// lock is taken. The right needed, Add or Edit, is checked later inside the transaction,
        /// once the Id decides which case applies.
        /// </summary>
        public RecordedTimeServiceResponse SaveRecordedTime(RecordedTime recordedTime)
        {
            RecordedTimeServiceResponse response = new RecordedTimeServiceResponse();
            if (recordedTime == null)
            {
                response.Status = -1;
                response.Message = "Recorded time missing!";
                return response;
            }

            // A WorkTaskId of 0 is rejected without a query. Any other value must match an
            // existing work task row.
            if (recordedTime.WorkTaskId == 0 || Fentevo.DomainMaps.WorkTaskMap.Count("WHERE Id = " + recordedTime.WorkTaskId.ToString()) == 0)
            {
                response.Status = -1;
                response.Message = "Unknown work task";
                return response;
            }

            // A RecordedEnd equal to DateTime.MinValue means no end is set, so only a set end is
            // compared. For example, start 10:00 with end 09:30 is rejected, while an unset end
            // passes.
            if (recordedTime.RecordedEnd > DateTime.MinValue && recordedTime.RecordedEnd < recordedTime.RecordedStart)
            {
                response.Status = -1;
                response.Message = "End of recorded time cannot be before the start";
                return response;
            }

            // The write lock, connection and transaction are held for the whole create or edit. As
            // a result, the ongoing-entry check and the insert below happen under the same lock.
            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction jt = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    if (recordedTime.Id == 0)
                    {
                        if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Add))
                            return response;

                        // A new entry without an end counts as running. It is refused if the
                        // session user already has a row whose RecordedEnd is DateTime.MinValue,
                        // so a user cannot start a second one this way.
                        if (recordedTime.RecordedEnd == DateTime.MinValue)
                        {
                            // Check Limit 1 ONGOING per user
                            List<DbMapParameter> param = new List<DbMapParameter>() { new DbMapParameter() { Name = "undefinedTime", ParamType = DBManager.DbDateType, Value = DateTime.MinValue } };
                            bool hasOngoing = Fentevo.DomainMaps.RecordedTimeMap.Count("WHERE UserId = " + sessionData.User.Id.ToString() + " AND RecordedEnd = :undefinedTime", param) > 0;
                            if (hasOngoing)
                            {
                                response.Status = -1;
                                response.Message = "User already has active RecordedTime";
                                return response;
                            }
                        }

                        // The owner is set to the session user, whatever UserId the client sent.
                        recordedTime.UserId = sessionData.User.Id;

                        // A missing start means the timer starts now.
                        if (recordedTime.RecordedStart == default(DateTime))
                            recordedTime.RecordedStart = DateTime.Now; // ONGOING 

                        // Insert returns the new Id, which is copied back so that the response and
                        // the trace refer to the stored row.
                        recordedTime.Id = Fentevo.DomainMaps.RecordedTimeMap.Insert(recordedTime);
                        SaveTraceMessage(ServiceIds.saveRecordedTime, TraceAction.Add, typeof(RecordedTime), recordedTime.Id, "");
                    }
                    else
                    {
                        if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Edit))
                            return response;

                        // The stored row is read only to check that it exists and to compare its
                        // Ongoing flag. The values written are the ones the client sent.
                        RecordedTime existing = Fentevo.DomainMaps.RecordedTimeMap.Select(recordedTime.Id);
                        if (existing == null)
                        {
                            response.Status = -1;
                            response.Message = "RecordedTime not found";
                            return response;
                        }

                        // Pause is checked first: the sent entry is ended and a fresh ongoing one
                        // is returned. Without Pause, a stored ongoing entry sent as not ongoing
                        // is ended, and any other combination is a plain update.
                        if (recordedTime.Pause)
                        {
                            recordedTime = Pause(recordedTime);
                        }
                        else
                        {
                            if (existing.Ongoing && !recordedTime.Ongoing)
                            {
                                recordedTime = End(recordedTime);
                            }
                            else
                            {
                                Update(recordedTime);
                            }
                        }
                    }

                    // recordedTime is null when End deleted an entry that had no start. The
                    // response then has no RecordedTimes, yet the transaction is still committed.
                    if (recordedTime != null)
                    {
                        recordedTime.WorkTask = WorkTasksRepository.Get(recordedTime.WorkTaskId);
                        response.RecordedTimes = new List<RecordedTime>() { recordedTime };
                    }

                    jt.Commit();
                }

                catch (Exception ex)
                {
                    // Status -4 marks a failure during the write itself, after which a rollback is
                    // attempted. A failing rollback is only logged, so the caller still gets this
                    // response.
                    response.Status = -4;
                    response.Message = "Failed to save recorded time";

                    log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to save recorded time. Trying to do rollback", ex);

                    try
                    {
                        jt.Rollback();
                    }
                    catch (Exception innerEx)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to do rollback for save recorded time", innerEx);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Deletes an entry together with its linked WorkTaskMessage in one transaction. An unknown
        /// Id gives Status -1.
        /// </summary>
        public RecordedTimeServiceResponse DeleteRecordedTime(int recordedTimeId)
        {
            RecordedTimeServiceResponse response = new RecordedTimeServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Delete))
                return response;

            using (LockManager.Locker.WriteLock())
            using (DBManager.dbHelper.GetConnection())
            using (FentevoTransaction jt = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    RecordedTime existing = Fentevo.DomainMaps.RecordedTimeMap.Select(recordedTimeId);
                    if (existing == null)
                    {
                        response.Status = -1;
                        response.Message = "Recorded time missing!";
                        return response;
                    }

                    // Delete existing message associated with this RecordedTime
                    WorkTaskMessage existingMessage = WorkTaskMessagesRepository.Get(existing.WorkTaskMessageId);
                    // When a message is found for the stored WorkTaskMessageId, it is deleted
                    // before the entry, within the same transaction.
                    if (existingMessage != null)
                    {
                        WorkTaskMessagesRepository.Delete(existingMessage);
                    }

                    // Delete RecordedTime
                    Fentevo.DomainMaps.RecordedTimeMap.Delete(existing);
                    SaveTraceMessage(ServiceIds.deleteRecordedTime, TraceAction.Delete, typeof(RecordedTime), existing.Id, "");

                    jt.Commit();
                }

                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to save recorded time";

                    log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to save recorded time. Trying to do rollback", ex);

                    try
                    {
                        jt.Rollback();
                    }
                    catch (Exception innerEx)
                    {
                        log.LogMessage(FentevoLib.Logger.Message.GeneralException, "Failed to do rollback for save recorded time", innerEx);
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Splits a running entry at the present moment. It ends the entry via End, then inserts a
        /// new ongoing entry for the same work task and source and returns that one, so the client
        /// continues with the new Id.
        /// </summary>
        private RecordedTime Pause(RecordedTime recordedTime)
        {
            // End's return value is not used. If the paused entry had no start, End deletes it and
            // only the new entry remains.
            End(recordedTime);

            RecordedTime newOngoing = new RecordedTime();
            newOngoing.UserId = sessionData.User.Id;
            newOngoing.WorkTaskId = recordedTime.WorkTaskId;
            newOngoing.RecordedTimeSource = recordedTime.RecordedTimeSource;
            newOngoing.Ongoing = true;
            newOngoing.RecordedStart = DateTime.Now;

            // The new entry starts now, sets no RecordedEnd and takes the Id the insert returns.
            // The trace below refers to the paused entry's Id.
            newOngoing.Id = Fentevo.DomainMaps.RecordedTimeMap.Insert(newOngoing);
            SaveTraceMessage(ServiceIds.saveRecordedTime, TraceAction.Update, typeof(RecordedTime), recordedTime.Id, "Paused recorded time with id: " + recordedTime.Id.ToString());
            return newOngoing;
        }

        /// <summary>
        /// Finishes an entry. An entry whose RecordedStart is DateTime.MinValue is deleted and null
        /// is returned. Otherwise the end defaults to now, Ongoing is cleared and the row is
        /// updated, so an entry sent without an end at 11:15 is stored with RecordedEnd 11:15.
        /// </summary>
        private RecordedTime End(RecordedTime recordedTime)
        {
            if (recordedTime.RecordedStart == DateTime.MinValue)
            {
                Fentevo.DomainMaps.RecordedTimeMap.Delete(recordedTime);
                SaveTraceMessage(ServiceIds.saveRecordedTime, TraceAction.Delete, typeof(RecordedTime), recordedTime.Id, "Deleted recorded time with id: " + recordedTime.Id.ToString());

                recordedTime = null;
            }
            else
            {
                if (recordedTime.RecordedEnd == default(DateTime))
                    recordedTime.RecordedEnd = DateTime.Now;

                recordedTime.Ongoing = false;
                Fentevo.DomainMaps.RecordedTimeMap.Update(recordedTime);
                SaveTraceMessage(ServiceIds.saveRecordedTime, TraceAction.Update, typeof(RecordedTime), recordedTime.Id, "Completed recorded time with id: " + recordedTime.Id.ToString());
            }

            return recordedTime;
        }

        /// <summary>
        /// Plain edit: fills a missing start with now, writes the sent values over the stored row
        /// and returns the same object.
        /// </summary>
        private RecordedTime Update(RecordedTime recordedTime)
        {
            if (recordedTime.RecordedStart == DateTime.MinValue)
            {
                recordedTime.RecordedStart = DateTime.Now;
            }

            Fentevo.DomainMaps.RecordedTimeMap.Update(recordedTime);
            SaveTraceMessage(ServiceIds.saveRecordedTime, TraceAction.Update, typeof(RecordedTime), recordedTime.Id, "Updated recorded time with id: " + recordedTime.Id.ToString());
            return recordedTime;
        }

        /// <summary>
        /// Gate used by every operation, checked in this order: a license check (-2), then a
        /// Service session (-1), then a user with CRMFullAccess. Everyone else gets -3. A license
        /// failure is therefore reported even for a user who would otherwise pass.
        /// </summary>
        private bool CheckCRMRights(ref RecordedTimeServiceResponse response, AdminRight.ActionsEnum action)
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

            // A null session user falls through to -3 instead of being dereferenced.
            if (sessionData.User != null && sessionData.User.CRMFullAccess == true)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for Recorded time";
            return false;
        }
    }
}
