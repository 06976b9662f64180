/*
 * Exposes the CRM phone-call service as POST endpoints that search, read, save and record
 * telephony events for phone calls, all backed by PhoneCallsRepository. Session-based endpoints
 * first pass CheckCRMRights, which writes a negative Status and a Message into the response when
 * the caller may not proceed. Every repository access runs under the shared LockManager upgradable
 * read lock, and the two writing endpoints also open a database transaction that is committed only
 * after the save and trace message succeed. LogPhoneCallEvent accepts anonymous calls and moves
 * one call record through its lifecycle according to the incoming CallState.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.Crm;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.Crm;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.Apps.Crm {
    /// <summary>
    /// Responses report failures through Status and Message rather than HTTP codes, except
    /// LogPhoneCallEvent: -1 for wrong session type, unknown call or a second ongoing call, -2 for
    /// licensing, -3 for missing rights and -4 for a failed save.
    /// </summary>
    [ApiController]
    [Route("Crm/PhoneCallService")]
    public class PhoneCallController : FentevoWebApiControllerBase {
        public PhoneCallController(IHttpContextAccessor httpContextAccessor) : base(typeof(PhoneCallController), httpContextAccessor) { }

        [HttpPost]
        [Route("PagedSearch")]
        public PhoneCallServiceResponse PhoneCallPagedSearch(DataTablesRequest request) {
            int draw = request.draw;
            DataTablesColumn[] columns = request.columns;
            DataTablesOrder[] order = request.order;
            int start = request.start;
            int length = request.length;
            DataTablesSearch search = request.search;

            // The using block releases the shared lock when the method returns, including on the
            // early return after a failed rights check.
            using (LockManager.Locker.UpgradableReadLock()) {
                PhoneCallServiceResponse response = new PhoneCallServiceResponse();

                if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Read)) {
                    return response;
                }

                int recordsTotal = 0, recordsFiltered = 0;
                // The repository applies DataTables paging, ordering and search, returning the
                // page plus the unfiltered and filtered counts through the out parameters.
                List<PhoneCall> phoneCalls = PhoneCallsRepository.GetPaged(start, length, columns, order, search, out recordsTotal, out recordsFiltered);

                // Echoing draw lets the DataTables client match this reply to its request; the two
                // counts drive its pager, for example 120 total and 15 matching the search.
                response.sEcho = draw;
                response.iTotalRecords = recordsTotal;
                response.iTotalDisplayRecords = recordsFiltered;
                response.PhoneCalls = phoneCalls;

                // The trace uses id 0 because the read covers a whole page rather than one record.
                SaveTraceMessage(ServiceIds.PhoneCallPagedSearchGet, TraceAction.Read
                  , typeof(PhoneCall), 0, "Get phone calls");

                return response;
            }
        }

        [HttpPost]
        [Route("GetCall")]
        public PhoneCallServiceResponse GetCall(int id) {
            PhoneCallServiceResponse response = new PhoneCallServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Read)) {
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock()) {
                response.PhoneCalls = new List<PhoneCall>();

                // Ids of 0 or below skip the repository lookup entirely, but the read is still
                // traced.
                if (id > 0) {
                    PhoneCall phoneCall = PhoneCallsRepository.Get(id);

                    if (phoneCall != null) {
                        response.PhoneCalls.Add(phoneCall);
                    }
                }

                SaveTraceMessage(ServiceIds.PhoneCallGetById, TraceAction.Read
                  , typeof(PhoneCall), id, "Get Call by id: " + id);
            }

            return response;
        }

        [HttpPost]
        [Route("GetCalls")]
        public PhoneCallServiceResponse GetCalls(int forUser, bool ongoing) {
            PhoneCallServiceResponse response = new PhoneCallServiceResponse();

            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Read)) {
                return response;
            }

            using (LockManager.Locker.UpgradableReadLock()) {
                response.PhoneCalls = PhoneCallsRepository.GetForUser(forUser, ongoing);

                // The trace is recorded against the User type and the requested user id rather
                // than a phone call id.
                SaveTraceMessage(ServiceIds.PhoneCallGetForUser, TraceAction.Read
                  , typeof(User), forUser, "Get call for user with id: " + forUser);
            }

            return response;
        }

        [HttpPost]
        [Route("SavePhoneCall")]
        public PhoneCallServiceResponse SavePhoneCall(PhoneCall call) {
            PhoneCallServiceResponse response = new PhoneCallServiceResponse();

            using (LockManager.Locker.UpgradableReadLock()) {
                using (FentevoTransaction trans = DBManager.dbHelper.BeginTransaction()) {
                    try {
                        // A null body becomes an ongoing call for the session user that starts
                        // now, which then follows the create path because its Id is 0.
                        if (call == null) {
                            call = new PhoneCall() {
                                UserId = sessionData.User.Id,
                                CallStart = DateTime.Now,
                                Ongoing = true,
                            };
                        }

                        if (call.Id == 0) {
                            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Create)) {
                                return response;
                            }

                            // New calls always belong to the session user, whatever UserId the
                            // client sent.
                            call.UserId = sessionData.User.Id;

                            // Only a call with no start time gets one; a supplied CallEnd with no
                            // start still gets CallStart now but stays with the Ongoing value the
                            // client sent.
                            if (call.CallStart == DateTime.MinValue) {
                                call.CallStart = DateTime.Now;

                                if (call.CallEnd == DateTime.MinValue) {
                                    call.Ongoing = true;
                                }
                            }
                        } else {
                            // The stored call is loaded before the rights check, so an unknown id
                            // reports -1 even to a user without update rights.
                            PhoneCall presentCall = PhoneCallsRepository.Get(call.Id);

                            if (presentCall == null) {
                                response.Status = -1;
                                response.Message = "Unknown call";

                                return response;
                            }

                            if (!CheckCRMRights(ref response, AdminRight.ActionsEnum.Update)) {
                                return response;
                            }

                            // Ending a call by switching Ongoing from true to false stamps CallEnd
                            // with the current time unless the client already supplied an end.
                            if (presentCall.Ongoing && (!call.Ongoing)) {
                                if (call.CallEnd == DateTime.MinValue) {
                                    call.CallEnd = DateTime.Now;
                                }
                            }
                            // Keeping the stored owner means an update can never move a call to
                            // another user.
                            call.UserId = presentCall.UserId;
                        }

                        // The call being saved is excluded by Id, so re-saving the same ongoing
                        // call passes while any other ongoing call of that user blocks the save
                        // with -1.
                        if (call.Ongoing) {
                            // only one ongoing call per user

                            if (PhoneCallsRepository.GetForUser(call.UserId, ongoingOnly: true).Where(c => c.Id != call.Id).Count() > 0) {
                                response.Status = -1;
                                response.Message = "Only one call can be active at a time.";

                                return response;
                            }
                        }

                        // This check and save run in one transaction, and the early returns above
                        // leave the method before Commit is reached.
                        PhoneCallsRepository.Save(call);

                        response.PhoneCalls = new List<PhoneCall>() { call };

                        SaveTraceMessage(ServiceIds.PhoneCallSave, TraceAction.Update
                            , typeof(PhoneCall), call.Id, "Saved phone call with id: " + call.Id);
                        // Commit comes last so the saved call and its trace message persist
                        // together or not at all.
                        trans.Commit();
                    } catch (Exception ex) {
                        // Any exception from lookup, save or trace turns into status -4 and a
                        // rollback; a rollback failure is only logged so the response still
                        // returns.
                        response.Status = -4;
                        response.Message = "Failed to save phone call";

                        log.LogMessage(Message.Error, "Failed to save phone call. Trying to do rollback", ex);
                        try {
                            trans.Rollback();
                        } catch (Exception exr) {
                            log.LogMessage(Message.Error, "Failed to do rollback for phone call", exr);
                        }
                    }
                }
            }

            return response;
        }

        [HttpPost]
        [AllowAnonymous]
        [Route("LogPhoneCallEvent")]
        public ActionResult<string> LogPhoneCallEvent(PhoneCallEventInfo callInfo) {
            if (callInfo == null) {
                log.LogMessage(Message.Error, "No callInfo data received.", "");
                return BadRequest("No data received.");
            }

            // EventTime arrives as text; an unparseable value is rejected with 400 before any lock
            // or transaction is taken.
            if (!DateTime.TryParse(callInfo.EventTime, out DateTime eventTime)) {
                log.LogMessage(Message.Error, "Invalid EventTime format, failed to log phone call.", "");
                return BadRequest("Invalid EventTime format, failed to log phone call.");
            }

            log.LogMessage(Message.Debug, "Received phone call event", "", "LogPhoneCallEvent");

            using (LockManager.Locker.UpgradableReadLock()) {
                using (FentevoTransaction trans = DBManager.dbHelper.BeginTransaction()) {
                    // The contact is looked up by the caller number before the try, so a failure
                    // here is not caught by the rollback handler below.
                    PartnerContact phoneContact = PartnerContactsRepository.GetPartnerContactByPhoneNumber(callInfo.CallerNumber);

                    try {
                        log.LogMessage(Message.Debug, $"Trying to log phone call event. CallId: {callInfo.CallId}; CallerNumber: {callInfo.CallerNumber}; AgentNumber: {callInfo.AgentNumber}; CallType: {callInfo.CallType}; CallState: {callInfo.CallState} ({(int)callInfo.CallState})", "", "LogPhoneCallEvent");

                        PhoneCall phoneCall = null;

                        // Ringing updates the record found for this CallId and time, or creates
                        // one, and fills in type, numbers, start time and the matched contact.
                        if (callInfo.CallState == PhoneCallStates.Ringing) {
                            bool newCall = false;
                            phoneCall = PhoneCallsRepository.GetByCallId(callInfo.CallId, eventTime);

                            if (phoneCall == null) {
                                phoneCall = new PhoneCall();
                                phoneCall.CallId = callInfo.CallId;
                                newCall = true;
                            }

                            // Both new and existing records get the Custom state before Save or
                            // Update.
                            phoneCall.State = DbRecordState.Custom;
                            phoneCall.CallType = callInfo.CallType;
                            phoneCall.PartnerContactNumber = callInfo.CallerNumber;
                            phoneCall.UserNumber = callInfo.AgentNumber;

                            phoneCall.CallStart = eventTime;

                            if (phoneContact != null) {
                                phoneCall.PartnerContactId = phoneContact.Id;
                            }

                            // New records go through Save and existing ones through Update.
                            if (newCall) PhoneCallsRepository.Save(phoneCall);
                            else PhoneCallsRepository.Update(phoneCall);

                        } else if (callInfo.CallState == PhoneCallStates.Terminated) {
                            phoneCall = PhoneCallsRepository.GetByCallId(callInfo.CallId, eventTime);

                            if (phoneCall != null) {
                                phoneCall.CallEnd = eventTime;

                                // A call that never received a Ringing event has no CallStart; for
                                // example an Unknown event at 10:00 then Terminated at 10:05
                                // yields CallStart 10:00 from RingingStart and CallEnd 10:05,
                                // provided GetByCallId returns that record.
                                if (phoneCall.CallStart == DateTime.MinValue) {
                                    phoneCall.CallStart = phoneCall.RingingStart;
                                }

                                PhoneCallsRepository.Update(phoneCall);
                            } else {
                                log.LogMessage(Message.Warning, "Missing phone call record, unable to write terminated time", "", "LogPhoneCallEvent", null, 1);
                            }

                        } else if (callInfo.CallState == PhoneCallStates.Unknown) {
                            // An Unknown state always inserts a fresh record marked New, storing
                            // only the ringing time, type and caller number.
                            phoneCall = new PhoneCall();
                            phoneCall.CallId = callInfo.CallId;
                            phoneCall.State = DbRecordState.New;

                            phoneCall.RingingStart = eventTime;
                            phoneCall.CallType = callInfo.CallType;
                            phoneCall.PartnerContactNumber = callInfo.CallerNumber;

                            PhoneCallsRepository.Save(phoneCall);

                        } else if (callInfo.CallState == PhoneCallStates.Missed) {
                            phoneCall = PhoneCallsRepository.GetByCallId(callInfo.CallId, eventTime);

                            if (phoneCall != null) {
                                phoneCall.CallEnd = eventTime;
                                // A missed call keeps its record but is retyped as Missed, with
                                // the event time as its end.
                                phoneCall.CallType = PhoneCallTypes.Missed;

                                PhoneCallsRepository.Update(phoneCall);
                            } else {
                                log.LogMessage(Message.Warning, "Missing phone call record, unable to write missed call time", "", "LogPhoneCallEvent", null, 1);
                            }
                        } else {
                            // Unsupported states write nothing and leave phoneCall null.
                            log.LogMessage(Message.Information, "Unsupported CallState", "", "LogPhoneCallEvent", null, 3);
                        }

                        // When no record was touched, as for an unsupported state or a missing
                        // record on Terminated or Missed, no trace is written and the transaction
                        // is not committed, yet the method still returns Ok.
                        if (phoneCall != null) {
                            SaveTraceMessage(ServiceIds.LogPhoneCall, TraceAction.Update
                                , typeof(PhoneCall), phoneCall.Id, "Saved phone call with id: " + phoneCall.Id);
                            trans.Commit();
                        }

                    } catch (Exception ex) {
                        log.LogMessage(Message.Error, "Failed to log phone call. Trying to do rollback", ex);
                        try {
                            trans.Rollback();
                        } catch (Exception exr) {
                            log.LogMessage(Message.Error, "Failed to do rollback for phone call", exr);
                        }

                        // After rollback the caller gets 500, the only path that reports a failure
                        // once the input has been accepted.
                        return StatusCode(500, "Internal server error, failed to log phone call");
                    }
                }

                return Ok("Success");
            }
        }

        /// <summary>
        /// The checks run in a fixed order, licence then session type then user, so the first
        /// failing one sets the reported Status and Message.
        /// </summary>
        private bool CheckCRMRights(ref PhoneCallServiceResponse response, AdminRight.ActionsEnum action) {
            // A missing licence yields -2 before the session is inspected.
            if (!CodeksConfigManager.haveLicense(8, 7)) {
                response.Status = -2;
                response.Message = "Invalid license";
                return false;
            }

            // Only web application sessions are accepted; any other session type gets -1.
            if (sessionData.SessionType != SessionTypes.WebAppSession) {
                response.Status = -1;
                response.Message = "Invalid session type";
                return false;
            }

            // A null user and a user without CRMFullAccess both get -3.
            if (sessionData.User != null && sessionData.User.CRMFullAccess) {
                return true;
            } else {
                response.Status = -3;
                response.Message = "User does not have right for PhoneCall";
                return false;
            }
        }
    }
}
