/*
 * Handles CRM phone calls in a users' app session: a DataTables search, reading one call or a
 * user's calls, and saving a call. Every method passes through CheckCRMRights, which requires the
 * license, a UsersAppSession and a user with CRMFullAccess; unlike the partner services, it does
 * not admit a super admin in an admin session. SavePhoneCall keeps the rules for call records. New
 * calls belong to the session user and may get a start time, the owner of an existing call cannot
 * change, ending a call stamps its end time, and a user may have at most one ongoing call. Reads
 * and the save run under an upgradable read lock and an open connection, and the save also runs
 * inside a transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;
using System.ServiceModel;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest.Services.Apps.Crm
{
    public class PhoneCallsService : ServiceBase, IPhoneCallsService
    {
        public PhoneCallServiceResponse PhoneCallPagedSearch(int draw, DataTablesColumn[] columns, DataTablesOrder[] order, int start, int length, DataTablesSearch search)
        {
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                var response = new PhoneCallServiceResponse();
                if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                    return response;

                int totalData;
                int totalFiltered;
                var calls = PhoneCallsRepository.GetPaged(start, length, columns, order, search, out totalData, out totalFiltered);

                // As with the other paged lists, draw comes back as sEcho, and the totals from
                // GetPaged's out parameters fill iTotalRecords and iTotalDisplayRecords.
                response.sEcho = draw;
                response.iTotalRecords = totalData;
                response.iTotalDisplayRecords = totalFiltered;

                response.PhoneCalls = calls;
                SaveTraceMessage(ServiceIds.PhoneCallPagedSearch_56001, TraceAction.Read, typeof(PhoneCall), 0, "Get phone calls");

                return response;
            }
        }

        public PhoneCallServiceResponse GetCall(int id)
        {
            var response = new PhoneCallServiceResponse();

            // Rights are checked before the lock and connection are taken, so a refused call opens
            // nothing.
            if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                response.PhoneCalls = new List<PhoneCall>();
                // An id of 0 or below skips the lookup. That case and an unknown id both give an
                // empty PhoneCalls list with no error status set, and the trace is written in
                // every case.
                if (id > 0)
                {
                    var c = PhoneCallsRepository.Get(id);

                    if (c != null)
                        response.PhoneCalls.Add(c);
                }

                SaveTraceMessage(ServiceIds.GetCall_56002, TraceAction.Read, typeof(PhoneCall), id, $"Get Call by id: {id}");
            }

            return response;
        }

        public PhoneCallServiceResponse GetCalls(int forUser, bool ongoing)
        {
            var response = new PhoneCallServiceResponse();

            if (!CheckCRMRights(ref response, ActionsEnum.VIEW))
                return response;

            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            {
                response.PhoneCalls = PhoneCallsRepository.GetForUser(forUser, ongoing);

                // The trace records the requested user id as its object id, with type User rather
                // than PhoneCall.
                SaveTraceMessage(ServiceIds.GetCalls_56003, TraceAction.Read, typeof(User),forUser, $"Get call for user with id: {forUser}");
            }

            return response;
        }

        /// <summary>
        /// Creates or updates a call in a fixed order: fill in a missing call, apply the new-call
        /// or existing-call rules with the matching ADD or EDIT rights check, enforce the single
        /// ongoing call, then save, trace and commit. Any early return leaves before Commit.
        /// </summary>
        public PhoneCallServiceResponse SavePhoneCall(PhoneCall call)
        {

            var response = new PhoneCallServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            using (var conn = DBManager.dbHelper.GetConnection())
            using (var transaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    // A null body starts a call that belongs to the session user, starts now and
                    // is ongoing; because its Id is 0, it then follows the new-call path below.
                    if (call == null)
                    {
                        call = new PhoneCall
                        {
                            UserId = sessionData.User.Id,
                            CallStart = DateTime.Now,
                            Ongoing = true
                        };
                    }

                    if (call.Id == 0)
                    {
                        // ADD rights are checked only for new calls, after a null body has been
                        // filled in.
                        if (!CheckCRMRights(ref response, ActionsEnum.ADD))
                            return response;

                        //set user id for new calls
                        call.UserId = sessionData.User.Id;

                        //optionally set start time
                        if (call.CallStart == DateTime.MinValue)
                        {
                            // Ongoing is forced on only when the client sent neither a start nor
                            // an end time. For example, with both times unset the call starts now
                            // and becomes Ongoing; if a CallStart was sent, Ongoing stays as the
                            // client set it.
                            call.CallStart = DateTime.Now;
                            if (call.CallEnd == DateTime.MinValue)
                                call.Ongoing = true;
                        }
                    }
                    else
                    {
                        //check if call is valid
                        var oldCall = PhoneCallsRepository.Get(call.Id);

                        // An unknown id is refused with -1 before the EDIT rights check runs.
                        if (oldCall == null)
                        {
                            response.Status = -1;
                            response.Message = "Unknown call";
                            return response;
                        }

                        if (!CheckCRMRights(ref response, ActionsEnum.EDIT))
                            return response;

                        // if call has been ended set CallEnd
                        if (oldCall.Ongoing && !call.Ongoing)
                        {
                            // CallEnd is stamped only on the ongoing-to-ended transition, and only
                            // when the client sent no end time (default(DateTime) equals
                            // DateTime.MinValue). Re-saving a call that had already ended leaves
                            // CallEnd as sent.
                            if (call.CallEnd == default(DateTime))
                                call.CallEnd = DateTime.Now;
                        }

                        //set user id to old value, don't allow user change
                        call.UserId = oldCall.UserId;
                    }

                    // This check covers new and existing calls alike. For example, if the user
                    // already has ongoing call 5, saving a new ongoing call (Id 0) finds call 5
                    // and is refused with -1, while re-saving call 5 itself excludes it by id and
                    // passes.
                    if (call.Ongoing)
                    {
                        //check if the user doesn't have ongoing phone call, only one is allowed at a time
                        if (PhoneCallsRepository.GetForUser(call.UserId, true)
                            .Where(c => c.Id != call.Id)
                            .Count() > 0)
                        {
                            response.Status = -1;
                            response.Message = "Only one call can be active at a time.";
                            return response;
                        }
                    }

                    PhoneCallsRepository.Save(call);

                    response.PhoneCalls = new List<PhoneCall> { call };

                    SaveTraceMessage(ServiceIds.SavePhoneCall_56004, TraceAction.Edited, typeof(PhoneCall), call.Id, $"Saved phone call with id: {call.Id}");

                    transaction.Commit();
                }
                catch (Exception ex)
                {
                    response.Status = -4;
                    response.Message = "Failed to save phone call";
                    log.LogMessage(Message.Error_Unexpected, $"Failed to save phone call. Trying to do rollback", ex);
                    try
                    {
                        // A rollback failure is logged and swallowed, so the caller still gets the
                        // -4 response.
                        transaction.Rollback();
                    }
                    catch (Exception rex)
                    {
                        log.LogMessage(Message.Error_Unexpected, $"Failed to do rollback for phone call", rex);
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Checks in a fixed order, each writing its own status: first the license (-2), then the
        /// session type, which must be UsersAppSession (-1), then a user that must exist and have
        /// CRMFullAccess (-3).
        /// </summary>
        private bool CheckCRMRights(ref PhoneCallServiceResponse response, ActionsEnum action)
        {
            if (!CodeksConfigManager.haveLicense(8, 7))
            {
                response.Status = -2;
                response.Message = "Invalid license";

                return false;
            }

            if (sessionData.SessionType != SessionTypes.UsersAppSession)
            {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            if ((sessionData.User != null) && sessionData.User.CRMFullAccess)
                return true;

            response.Status = -3;
            response.Message = "User does not have right for PhoneCall";

            return false;
        }

        /// <summary>
        /// Per-instance logger, used only by SavePhoneCall's failure handling.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger(); 
    }
}
