/*
 * Exposes HTTP endpoints through which a manager-session user announces exit permits, cancels
 * them, lists their own and pending announcements, and approves or rejects them. Every endpoint
 * checks the product license and the session type under the global lock, with a write lock for
 * changes and an upgradable read lock for queries, and answers with a status code and message in a
 * shared response type instead of throwing. Status changes that affect recorded time run a
 * recompute over the permit's days, plus one day on each side, inside a database transaction and
 * under the affected user's object lock. Each change then e-mails recipients grouped by language,
 * optionally with a calendar attachment whose sequence number is kept on the permit, and writes a
 * trace entry summarising the permit and the recomputed days.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using System.IO;
using Fentevo.DAL;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Logger;
using Fentevo.Domain.TA;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Translations;
using Fentevo.Application.Services;
using MimeKit;


namespace Fentevo.Rest.Services.AddonModules.Permits {
    /// <summary>
    /// Permit endpoints under the "addons/permits" route, inheriting session data, the logger and
    /// trace saving from the shared web API controller base.
    /// </summary>
    [ApiController]
    [Route("addons/permits")]
    public class PermitController : FentevoWebApiControllerBase {

        /// <summary>
        /// Passes its own type to the base, together with the HTTP context accessor used for
        /// session lookup.
        /// </summary>
        public PermitController(IHttpContextAccessor httpContextAccessor) : base(typeof(PermitController), httpContextAccessor) {
        }

        /// <summary>
        /// Creates a new PENDING permit for a user the caller manages, after checking that the
        /// period is valid and that there is someone to notify. It then stores the permit, mails
        /// the recipients and saves a trace entry. Each failed check returns at once with its own
        /// status code, so the checks' order decides which error the caller sees.
        /// </summary>
        [HttpPost]
        [Route("permitannounce")]
        public AddonPermitsAnnounceResponse PermitAnnounce(AddonPermitAnnounceRequest request) {
            AddonPermitsAnnounceResponse result = new AddonPermitsAnnounceResponse();
            // The global write lock stays held until the trace is saved, so no other write
            // endpoint can change users or permits between validation and insert.
            using (LockManager.Locker.WriteLock()) {
                // Messages starting with "csm_" are translation keys, so Translated is set to
                // false for the client to translate them; plain-text messages leave it untouched.
                if (!CodeksConfigManager.haveLicense(7, 3)) {
                    result.Status = (int)FentevoResponses.NO_LICENSE;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.MANAGER) {
                    result.Status = (int)FentevoResponses.INVALID_SESSION;
                    result.Message = "Invalid session";
                    return result;
                }
                // The request's target user must exist before the department and recipient checks,
                // which read its id and department.
                User forUser = UsersRepository.GetUser(request.ForUserId);
                if (forUser == null) {
                    result.Status = (int)FentevoResponses.COULD_NOT_FIND_REQUESTED_USER;
                    result.Message = "User does not exist.";
                    return result;
                }
                Session userSession = sessionData;
                // The caller may announce only for users in their own managed list for permit
                // entry; passing true here keeps the caller themselves in scope only as far as
                // that repository call includes them.
                if (!UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, ObjectTypeEnum.TAPERMITENTERY).Any(u => u.Id == request.ForUserId)) {
                    result.Status = (int)FentevoResponses.USER_NOT_DEPARTMENT_MANAGER;
                    result.Message = "User is not department manager.";
                    return result;
                }
                // With no third addressee chosen (id 0), the default recipient lookup for the
                // user's department must return at least one user, otherwise the announcement
                // would reach nobody.
                if (request.ThirdAddresseeId == 0 && !UsersRepository.GetRecipients(ObjectTypeEnum.TAPERMITREQUEST_USER, forUser.DepartmentId, userSession.User.Id, forUser.Id, request.ThirdAddresseeId).Any()) {
                    result.Status = (int)FentevoResponses.NO_ADDRESSEE_SELECTED;
                    result.Message = "csm_no_addressee_selected";
                    result.Translated = false;
                    return result;
                }
                // A chosen third addressee must be among the users who hold the permit-request
                // manager right for the target user's department.
                if (request.ThirdAddresseeId != 0 && !UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TAPERMITREQUEST_MANAGER, forUser.DepartmentId).Any(u => u.Id == request.ThirdAddresseeId)) {
                    result.Status = (int)FentevoResponses.USER_NOT_THIRD_ADDRESSEE;
                    result.Message = "User is not third addressee.";
                    return result;
                }
                // Rounding to whole seconds keeps DateRequested free of sub-second noise; the day
                // boundary derived from it is local midnight.
                DateTime now = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
                DateTime today = now.Date;
                // The period is rejected when it starts before today plus the advance-days
                // setting, or falls in a locked editing period, or is empty or reversed. It is
                // also rejected when it lasts more than one day or starts a year or more ahead.
                // With an advance of 0, a 09:00 start is accepted at 14:00 on the same day,
                // because the comparison is with midnight rather than the current time. Likewise
                // 22:00 to 22:00 the next day passes, but 22:00 to 22:01 the next day fails.
                if (request.TimeFrom < today.AddDays(TASettings.PermitsDaysInAdvance)
                    || TAUtils.IsEditingLocked(forUser.Id, request.TimeFrom)
                    || request.TimeFrom >= request.TimeTo
                    || request.TimeTo > request.TimeFrom.AddDays(1)
                    || request.TimeFrom >= today.AddYears(1)) {
                    result.Status = (int)FentevoResponses.INVALID_PERIOD;
                    result.Message = "Period announced is invalid.";
                    return result;
                }
                // A key code of 0 means no absence type. Any other code must be the button of an
                // interval flagged as a permit and must also resolve to a keypad button.
                if (request.KeyCode != 0) {
                    KeypadButton keyCode = null;
                    if (TimetablesRepository.GetAllIntervals().Any(i => i.Permit && i.Button == request.KeyCode)) {
                        keyCode = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
                    }
                    if (keyCode == null) {
                        result.Status = (int)FentevoResponses.INVALID_KEY_CODE;
                        result.Message = "Key code is invalid.";
                        return result;
                    }
                }

                // A calendar attachment is considered only when the caller announces for
                // themselves and the global calendar-attachment setting, on by default, is
                // enabled.
                bool includeIcs = request.ForUserId == userSession.User.Id && SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_include_ics_calendar_attachement.ToString(), true);
                // The third argument is the caller's id unless the caller announces for themselves
                // with both calendar settings on, in which case 0 is passed; the
                // pending-announcement calendar setting defaults to off.
                List<User> recipients = UsersRepository.GetRecipients(
                    ObjectTypeEnum.TAPERMITREQUEST_USER,
                    forUser.DepartmentId,
                    includeIcs && SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_ics_notify_pending_announcements.ToString(), false) ? 0 : userSession.User.Id,
                    request.ForUserId, request.ThirdAddresseeId);

                // IcsSequence starts at 0 and a fresh GUID identifies the calendar event across
                // later updates. Recipients holds the distinct e-mails of all recipients except
                // the caller, sorted and joined, so "B, A, B" becomes "A, B", cut to 254
                // characters.
                Permit permit = new Permit {
                    UserId = request.ForUserId,
                    ThirdAddresseeId = request.ThirdAddresseeId,
                    fromTime = request.TimeFrom,
                    toTime = request.TimeTo,
                    KeyCode = request.KeyCode,
                    PermitComment = request.Comment,
                    Status = AnnounceStatus.PENDING,
                    RequestedBy = userSession.User.Id,
                    DateRequested = now,
                    Recipients = string.Join(", ", recipients.Where(u => u.Id != userSession.User.Id).Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(254),
                    IcsGuid = Guid.NewGuid().ToString(),
                    IcsSequence = 0,
                };
                // The permit is inserted before mailing, so SendEmail sees a stored permit whose
                // id goes into the links and log.
                PermitsRepository.Insert(permit);

                // SendEmail is told this is the original announcement, so the mail has no
                // "Processed by" line; a false result means no recipients were found, not that the
                // insert failed.
                result.SentEmail = SendEmail(permit, forUser, recipients, true);
                result.Recipient = permit.Recipients;

                // No day set is passed, so the trace holds only the permit summary without a list
                // of recomputed days.
                string traceMessage = GetTraceMessage(permit, AbsenceConfirmationAction.NONE, permit.fromTime, permit.toTime, null);
                SaveTraceMessage(ServiceIds.PERMITANNOUNCE, TraceAction.ADD, typeof(User), permit.UserId, traceMessage, default(ServiceTraceTypes), permit.fromTime, permit.toTime);
            }
            return result;
        }

        /// <summary>
        /// Lets the permit's subject user or its requester withdraw it. A pending permit is
        /// cancelled outright, provided it starts far enough ahead. An approved permit is either
        /// marked as awaiting cancellation approval or cancelled with a recompute, depending on
        /// settings. An outstanding cancellation request is reverted to APPROVED. The mail and
        /// trace follow inside the same transaction.
        /// </summary>
        [HttpPost]
        [Route("cancelpermitannounce")]
        public AddonPermitsAnnounceResponse CancelPermitAnnounce(AddonProcessPermitRequest request) {
            AddonPermitsAnnounceResponse result = new AddonPermitsAnnounceResponse();
            using (LockManager.Locker.WriteLock()) {
                if (!CodeksConfigManager.haveLicense(7, 3)) {
                    result.Status = (int)FentevoResponses.NO_LICENSE;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.MANAGER) {
                    result.Status = (int)FentevoResponses.INVALID_SESSION;
                    result.Message = "Invalid session";
                    return result;
                }
                Session userSession = sessionData;
                Permit permit = PermitsRepository.Select(request.PermitAnnounceId);
                // A missing permit and a permit that belongs to someone else give the same
                // invalid-id answer.
                if (permit == null || (permit.UserId != userSession.User.Id && permit.RequestedBy != userSession.User.Id)) {
                    result.Status = (int)FentevoResponses.INVALID_PERMIT_ID;
                    result.Message = "Invalid permit announce ID";
                    return result;
                }
                User user = UsersRepository.GetUser(permit.UserId);
                if (user == null) {
                    result.Status = (int)FentevoResponses.COULD_NOT_FIND_REQUESTED_USER;
                    result.Message = "User does not exist.";
                    return result;
                }
                // The user's object lock is taken before the transaction so that the recompute and
                // the permit updates for this user are not interleaved with other writers.
                using (user.Locker.ObjectWriteLock()) {
                    // The returns inside this block leave the transaction uncommitted; Commit is
                    // reached only after mail and trace succeed.
                    using (var transaction = DBManager.dbHelper.BeginTransaction()) {
                        // The defaults cover only the permit's own days; they are widened only
                        // when a recompute runs, and are then passed on to the trace.
                        DateTime dateFrom = permit.fromTime.Date, dateTo = permit.toTime.Date;
                        HashSet<DateTime> deletedDays = null;
                        bool announceStatusChanged = false;
                        switch (permit.Status) {
                            case AnnounceStatus.PENDING:
                                // Cancellation must happen at least the cancel-advance days before
                                // the start, for example with 2 days a permit starting in one day
                                // is refused.
                                if (permit.fromTime < DateTime.Today.AddDays(TASettings.PermitsDaysInAdvanceToCancel)) {
                                    result.Status = (int)FentevoResponses.INVALID_PERIOD;
                                    result.Message = "Period announced is invalid.";
                                    return result;
                                }
                                // A withdrawn pending permit goes to REJECTED_CANCELLED and
                                // records the caller as the processor; no recompute is needed
                                // because pending permits have not yet been applied to time data.
                                permit.Status = AnnounceStatus.REJECTED_CANCELLED;
                                permit.ProcessedBy = userSession.User.Id;
                                PermitsRepository.Update(permit);
                                break;
                            case AnnounceStatus.APPROVED:
                                // Approved permits can be withdrawn only when the setting allows
                                // it; otherwise the reply names the user who processed the permit.
                                if (!TASettings.PermitsCancelApprovedRequests) {
                                    result.Status = (int)FentevoResponses.PERMIT_REQUEST_ALREADY_PROCESSED_BY_SOMEONE;
                                    result.Message = $"This announce has already been processed by {UsersRepository.GetUser(permit.ProcessedBy).ToString()}";
                                    return result;
                                }
                                if (permit.fromTime < DateTime.Today.AddDays(TASettings.PermitsDaysInAdvanceToCancel)) {
                                    result.Status = (int)FentevoResponses.INVALID_PERIOD;
                                    result.Message = "Period announced is invalid.";
                                    return result;
                                }
                                if (TAUtils.IsEditingLocked(permit.UserId, permit.fromTime)) {
                                    result.Status = (int)FentevoResponses.INVALID_PERIOD;
                                    result.Message = "csm_editing_already_locked";
                                    result.Translated = false;
                                    return result;
                                }
                                // With cancellation approval required, only the status changes and
                                // a manager must later accept or refuse it through
                                // ProcessPermitAnnounce.
                                if (TASettings.PermitsApproveCancellationOfApprovedRequests) {
                                    permit.Status = AnnounceStatus.REQUEST_FOR_CANCELLING_APPROVED;
                                    PermitsRepository.Update(permit);
                                }
                                else {
                                    // announceStatusChanged lets the calendar check below treat
                                    // this as a final change, so the user can receive a calendar
                                    // update even with pending-announcement calendar mail turned
                                    // off.
                                    permit.Status = AnnounceStatus.REJECTED_CANCELLED;
                                    permit.ProcessedBy = userSession.User.Id;
                                    announceStatusChanged = true;
                                    PermitsRepository.Update(permit);
                                    // The recompute window is widened by one day on each side, but
                                    // each side falls back to the permit's own date if that
                                    // neighbouring day is locked. For example, a permit from the
                                    // 5th to the 6th gives the 4th to the 7th, or the 5th to the
                                    // 7th when the 4th is locked.
                                    dateFrom = permit.fromTime.Date.AddDays(-1);
                                    dateTo = permit.toTime.Date.AddDays(1);
                                    if (TAUtils.IsEditingLocked(permit.UserId, dateFrom)) dateFrom = permit.fromTime.Date;
                                    if (TAUtils.IsEditingLocked(permit.UserId, dateTo)) dateTo = permit.toTime.Date;
                                    RecomputeInputInfo recomputeInfo = new RecomputeInputInfo {
                                        CallerSessionData = sessionData,
                                        UserId = permit.UserId,
                                        StartDay = dateFrom,
                                        EndDay = dateTo,
                                        SkipManual = true,
                                        OverwriteManual = false,
                                        DeleteManual = false,
                                        CheckMonthLocking = true,
                                        WorktimesNavigator = new TAWorktimesNavigator(permit.UserId, dateFrom, dateTo, true, true),
                                    };
                                    // Manual edits are kept (SkipManual) and month locking is
                                    // checked; the recompute fills DeletedDays, which the trace
                                    // uses afterwards.
                                    TAUtils.Recompute(recomputeInfo);
                                    // The permit is read again so that the mail and trace use the
                                    // row as stored after the recompute rather than the in-memory
                                    // copy.
                                    permit = PermitsRepository.Select(permit.Id);
                                    deletedDays = recomputeInfo.DeletedDays;
                                }
                                break;
                            // Withdrawing an outstanding cancellation request restores the
                            // approved state.
                            case AnnounceStatus.REQUEST_FOR_CANCELLING_APPROVED:
                                permit.Status = AnnounceStatus.APPROVED;
                                PermitsRepository.Update(permit);
                                break;
                            default:
                                result.Status = (int)FentevoResponses.INVALID_PERMIT_ID;
                                result.Message = "Invalid permit announce ID";
                                return result;
                        }
                        // A calendar attachment is considered only for the caller's own permit. It
                        // also needs the attachment setting, plus either a direct cancellation of
                        // an approved permit or the pending-announcement calendar setting. The
                        // outcome decides whether 0 or the caller's id goes into the recipient
                        // lookup.
                        bool includeIcs = permit.UserId == userSession.User.Id && SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_include_ics_calendar_attachement.ToString(), true) && (announceStatusChanged || SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_ics_notify_pending_announcements.ToString(), false));
                        List<User> recipients = UsersRepository.GetRecipients(
                            ObjectTypeEnum.TAPERMITSTATUS,
                            user.DepartmentId,
                            includeIcs ? 0 : userSession.User.Id,
                            user.Id, permit.ThirdAddresseeId);

                        // The default isOriginalAnnounceEmail of false adds a "Processed by" line
                        // with the caller's name.
                        result.SentEmail = SendEmail(permit, user, recipients);

                        string traceMessage = GetTraceMessage(permit, AbsenceConfirmationAction.NONE, dateFrom, dateTo, deletedDays);
                        SaveTraceMessage(ServiceIds.PERMITCANCEL, TraceAction.ADD, typeof(User), permit.UserId, traceMessage, default(ServiceTraceTypes), permit.fromTime, permit.toTime);
                        // The commit comes after the mail is sent and after SendEmail may have
                        // updated IcsSequence, so those updates belong to the same transaction.
                        transaction.Commit();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the caller's permits together with the data a permit form needs. That is the
        /// managed users with their time-attendance data, the possible third addressees from the
        /// caller's department, the permit keypad buttons for the caller's current region and the
        /// earliest allowed start offset. The request body is not read.
        /// </summary>
        [HttpPost]
        [Route("permitsannouncestatus")]
        public AddonPermitsAnnounceResponse GetPermitAnnounceStatus(AddonPermitAnnounceRequest request) {
            AddonPermitsAnnounceResponse result = new AddonPermitsAnnounceResponse();
            // An upgradable read lock lets read endpoints run together while still excluding the
            // write endpoints.
            using (LockManager.Locker.UpgradableReadLock()) {
                if (!CodeksConfigManager.haveLicense(7, 3)) {
                    result.Status = (int)FentevoResponses.NO_LICENSE;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.MANAGER) {
                    result.Status = (int)FentevoResponses.INVALID_SESSION;
                    result.Message = "Invalid session";
                    return result;
                }
                Session userSession = sessionData;
                // Permits returned here are those of the session user, whatever user the request
                // names.
                result.Permits = PermitsRepository.GetUsersPermits(userSession.User);
                ConcurrentBag<PermitUser> permitUsers = new ConcurrentBag<PermitUser>();
                List<User> knownusers = UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, ObjectTypeEnum.TAPERMITENTERY);
                if (knownusers != null && knownusers.Count > 0) {
                    OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                    // Users are filled in parallel up to the configured thread limit, and each one
                    // is locked while its data is read. The ConcurrentBag makes the adds
                    // thread-safe, but the order of PermitUsers is not that of knownusers.
                    Parallel.ForEach(knownusers, operationData.parallelOptions, u => {
                        using (u.Locker.ObjectWriteLock()) {
                            PermitUser pu = new PermitUser(u.Id, u.Firstname, u.Lastname);
                            if (u.IsTimeAttendance) {
                                pu = PermitsRepository.FillPermitUserTAData(pu);
                            }
                            permitUsers.Add(pu);
                        }
                    });
                    // When the caller manages nobody, PermitUsers is not assigned and keeps the
                    // response's default.
                    result.PermitUsers = permitUsers.ToList();
                }

                // The caller is left out of their own addressee list, since a third addressee must
                // be someone else.
                result.PermitAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TAPERMITREQUEST_MANAGER, userSession.User.DepartmentId)
                    .Where(u => u.Id != userSession.User.Id)
                    .Select(u => new PermitAddressee(u.Id, u.Firstname, u.Lastname))
                    .ToList();
                int userId = userSession.User.Id;
                result.UserId = userId;
                // The region valid now chooses which permit keypad buttons and texts are offered,
                // in the caller's language.
                int currentRegionId = RegionsRepository.GetCurrentByUserId(userId, DateTime.Now);
                result.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, currentRegionId, "Permit");

                // DaysInAdvance is the advance setting, raised until the first day after the
                // locked month is reached. With 2 advance days, today the 10th and the lock ending
                // on the 15th, 16th minus 12th gives 4, so the answer is 6; once the lock date is
                // behind the advance date, the Max keeps the extra part at 0.
                result.DaysInAdvance = TASettings.PermitsDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.PermitsDaysInAdvance)).TotalDays, 0);

                SaveTraceMessage(ServiceIds.PERMITANNOUNCESTATUS, TraceAction.GET, typeof(User), userSession.User.Id);
            }
            return result;
        }

        /// <summary>
        /// Returns the pending permits the caller can process, filtered by the request's column
        /// filters, plus the same form data as the status endpoint. The requested-date filter is
        /// passed twice, once for each of two adjacent parameters.
        /// </summary>
        [HttpPost]
        [Route("getpendingpermitsannounces")]
        public AddonPermitsAnnounceResponse GetPendingPermitAnnounces(AddonPermitAnnounceRequest request) {
            AddonPermitsAnnounceResponse result = new AddonPermitsAnnounceResponse();
            using (LockManager.Locker.UpgradableReadLock()) {
                if (!CodeksConfigManager.haveLicense(7, 3)) {
                    result.Status = (int)FentevoResponses.NO_LICENSE;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.MANAGER) {
                    result.Status = (int)FentevoResponses.INVALID_SESSION;
                    result.Message = "Invalid session";
                    return result;
                }
                Session userSession = sessionData;
                // All filtering is left to the repository; null or empty filters pass through
                // unchanged.
                result.Permits = PermitsRepository.GetPendingPermits(
                    userSession.User.Id,
                    request.FilterId,
                    request.FilterUser,
                    request.FilterDateRequested,
                    request.FilterDateRequested,
                    request.FilterDateFrom,
                    request.FilterDateTo,
                    request.FilterTimeFrom,
                    request.FilterTimeTo,
                    request.FilterType,
                    request.FilterComment,
                    request.FilterNotes,
                    request.FilterPUser,
                    request.FilterRecipients,
                    request.FilterActions);

                // Built the same way as in GetPermitAnnounceStatus, so both lists present managed
                // users alike.
                List<User> knownusers = UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, ObjectTypeEnum.TAPERMITENTERY);
                if (knownusers != null && knownusers.Count > 0) {
                    ConcurrentBag<PermitUser> permitUsers = new ConcurrentBag<PermitUser>();
                    OperationParallelData operationData = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);
                    Parallel.ForEach(knownusers, operationData.parallelOptions, u => {
                        using (u.Locker.ObjectWriteLock()) {
                            PermitUser pu = new PermitUser(u.Id, u.Firstname, u.Lastname);
                            if (u.IsTimeAttendance) {
                                pu = PermitsRepository.FillPermitUserTAData(pu);
                            }
                            permitUsers.Add(pu);
                        }
                    });
                    result.PermitUsers = permitUsers.ToList();
                }

                result.PermitAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TAPERMITREQUEST_MANAGER, userSession.User.DepartmentId)
                    .Where(u => u.Id != userSession.User.Id)
                    .Select(u => new PermitAddressee(u.Id, u.Firstname, u.Lastname))
                    .ToList();
                int userId = userSession.User.Id;
                result.UserId = userId;
                int currentRegionId = RegionsRepository.GetCurrentByUserId(userId, DateTime.Now);
                result.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, currentRegionId, "Permit");

                // Same earliest-start calculation as in GetPermitAnnounceStatus; the two must stay
                // in step so both screens allow the same dates.
                result.DaysInAdvance = TASettings.PermitsDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.PermitsDaysInAdvance)).TotalDays, 0);

                SaveTraceMessage(ServiceIds.PERMITPENDINGANNOUNCES, TraceAction.GET, typeof(User), userSession.User.Id);
            }
            return result;
        }

        /// <summary>
        /// Applies a manager's decision to a permit. The action must fit the permit's current
        /// status, and the caller must be allowed to process it. The permit is then updated and,
        /// for approvals, recomputed, before the recipients are mailed and a trace is saved.
        /// </summary>
        [HttpPost]
        [Route("processpermitannounce")]
        public AddonPermitsAnnounceResponse ProcessPermitAnnounce(AddonProcessPermitRequest request) {
            AddonPermitsAnnounceResponse result = new AddonPermitsAnnounceResponse();
            using (LockManager.Locker.WriteLock()) {
                if (!CodeksConfigManager.haveLicense(7, 3)) {
                    result.Status = (int)FentevoResponses.NO_LICENSE;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.MANAGER) {
                    result.Status = (int)FentevoResponses.INVALID_SESSION;
                    result.Message = "Invalid session";
                    return result;
                }
                Session userSession = sessionData;
                Permit permit = PermitsRepository.Select(request.PermitAnnounceId);
                if (permit == null) {
                    result.Status = (int)FentevoResponses.INVALID_PERMIT_ID;
                    result.Message = "Invalid permit announce ID";
                    return result;
                }
                User user = UsersRepository.GetUser(permit.UserId);
                if (user == null) {
                    result.Status = (int)FentevoResponses.COULD_NOT_FIND_REQUESTED_USER;
                    result.Message = "User does not exist.";
                    return result;
                }
                // Approve and reject apply only to PENDING permits, and the cancellation actions
                // only to REQUEST_FOR_CANCELLING_APPROVED ones. Any other requested status is
                // refused.
                switch (request.action) {
                    // Approval also needs an unlocked editing period at the start, because
                    // approval writes time data through the recompute.
                    case AnnounceStatus.APPROVED:
                        if (TAUtils.IsEditingLocked(permit.UserId, permit.fromTime)) {
                            result.Status = (int)FentevoResponses.INVALID_PERIOD;
                            result.Message = "csm_editing_already_locked";
                            result.Translated = false;
                            return result;
                        }
                        if (permit.Status != AnnounceStatus.PENDING) {
                            result.Status = (int)FentevoResponses.INVALID_PROCESSING_ACTION;
                            result.Message = "Invalid processing action";
                            return result;
                        }
                        break;
                    case AnnounceStatus.REJECTED:
                        if (permit.Status != AnnounceStatus.PENDING) {
                            result.Status = (int)FentevoResponses.INVALID_PROCESSING_ACTION;
                            result.Message = "Invalid processing action";
                            return result;
                        }
                        break;
                    // Approving a cancellation also recomputes time data, so it too needs an
                    // unlocked editing period; rejecting a cancellation skips this check because
                    // it recomputes nothing.
                    case AnnounceStatus.CANCELLATION_APPROVED:
                        if (TAUtils.IsEditingLocked(permit.UserId, permit.fromTime)) {
                            result.Status = (int)FentevoResponses.INVALID_PERIOD;
                            result.Message = "csm_editing_already_locked";
                            result.Translated = false;
                            return result;
                        }
                        if (permit.Status != AnnounceStatus.REQUEST_FOR_CANCELLING_APPROVED) {
                            result.Status = (int)FentevoResponses.INVALID_PROCESSING_ACTION;
                            result.Message = "Invalid processing action";
                            return result;
                        }
                        break;
                    case AnnounceStatus.CANCELLATION_REJECTED:
                        if (permit.Status != AnnounceStatus.REQUEST_FOR_CANCELLING_APPROVED) {
                            result.Status = (int)FentevoResponses.INVALID_PROCESSING_ACTION;
                            result.Message = "Invalid processing action";
                            return result;
                        }
                        break;
                    default:
                        result.Status = (int)FentevoResponses.INVALID_PROCESSING_ACTION;
                        result.Message = "Invalid processing action";
                        return result;
                }
                // A caller handling their own permit needs ProcessOwnPermits. Any other caller
                // must be the permit's third addressee or manage the user through the
                // pending-permit right, where false asks the repository to leave the caller out of
                // the list.
                if ((userSession.User.Id == permit.UserId && !userSession.User.ProcessOwnPermits)
                    || (userSession.User.Id != permit.UserId
                        && userSession.User.Id != permit.ThirdAddresseeId
                        && !UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, false, ObjectTypeEnum.TAPERMITPENDING).Any(u => u.Id == permit.UserId))) {
                    result.Status = (int)FentevoResponses.USER_NOT_DEPARTMENT_MANAGER;
                    result.Message = "User is not department manager.";
                    return result;
                }

                // As in CancelPermitAnnounce, the user's lock is taken before the transaction, and
                // mail and trace precede the commit.
                using (user.Locker.ObjectWriteLock()) {
                    using (var transaction = DBManager.dbHelper.BeginTransaction()) {
                        // Processing time, processor, new status and notes are stored before any
                        // recompute, so the recompute sees the permit's new status.
                        permit.DateProcesed = DateTime.Now;
                        permit.ProcessedBy = userSession.User.Id;
                        permit.Status = request.action;
                        permit.Notes = request.Notes;
                        PermitsRepository.Update(permit);
                        DateTime dateFrom = permit.fromTime.Date, dateTo = permit.toTime.Date;
                        HashSet<DateTime> deletedDays = null;
                        // Only the two approvals recompute, over the same widened window as a
                        // direct cancellation. Rejections keep the permit's own dates for the
                        // trace and have no deleted days.
                        switch (request.action) {
                            case AnnounceStatus.APPROVED:
                            case AnnounceStatus.CANCELLATION_APPROVED:
                                dateFrom = permit.fromTime.Date.AddDays(-1);
                                dateTo = permit.toTime.Date.AddDays(1);
                                if (TAUtils.IsEditingLocked(permit.UserId, dateFrom)) dateFrom = permit.fromTime.Date;
                                if (TAUtils.IsEditingLocked(permit.UserId, dateTo)) dateTo = permit.toTime.Date;
                                RecomputeInputInfo recomputeInfo = new RecomputeInputInfo {
                                    CallerSessionData = sessionData,
                                    UserId = permit.UserId,
                                    StartDay = dateFrom,
                                    EndDay = dateTo,
                                    SkipManual = true,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = true,
                                    WorktimesNavigator = new TAWorktimesNavigator(permit.UserId, dateFrom, dateTo, true, true),
                                };
                                TAUtils.Recompute(recomputeInfo);
                                permit = PermitsRepository.Select(permit.Id);
                                deletedDays = recomputeInfo.DeletedDays;
                                break;
                        }
                        // As in cancellation, a calendar attachment is considered only for the
                        // caller's own permit. It is always allowed for the two approvals and
                        // otherwise only with the pending-announcement calendar setting.
                        bool includeIcs = permit.UserId == userSession.User.Id && SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_include_ics_calendar_attachement.ToString(), true) && (permit.Status == AnnounceStatus.APPROVED || permit.Status == AnnounceStatus.CANCELLATION_APPROVED || SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_ics_notify_pending_announcements.ToString(), false));
                        List<User> recipients = UsersRepository.GetRecipients(
                            ObjectTypeEnum.TAPERMITSTATUS,
                            user.DepartmentId,
                            includeIcs ? 0 : userSession.User.Id,
                            user.Id, permit.ThirdAddresseeId);

                        result.SentEmail = SendEmail(permit, user, recipients);

                        string traceMessage = GetTraceMessage(permit, AbsenceConfirmationAction.NONE, dateFrom, dateTo, deletedDays);
                        SaveTraceMessage(ServiceIds.PERMITCHANGESTATUS, TraceAction.ADD, typeof(User), permit.UserId, traceMessage, default(ServiceTraceTypes), permit.fromTime, permit.toTime);
                        transaction.Commit();
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Lists the possible third addressees for the requested user, or for the caller when
        /// ForUserId is 0 or negative. They are the holders of the permit-request manager right in
        /// that user's department, without the user themselves.
        /// </summary>
        [HttpPost]
        [Route("getpermitthirdaddressees")]
        public AddonPermitsAnnounceResponse GetPermitThirdAddressees(AddonPermitAnnounceRequest request) {
            using (LockManager.Locker.UpgradableReadLock()) {
                AddonPermitsAnnounceResponse result = new AddonPermitsAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 3)) {
                    result.Status = (int)FentevoResponses.NO_LICENSE;
                    result.Message = "csm_you_do_not_have_license_for_this_product";
                    result.Translated = false;
                    return result;
                }
                if (CurrentSessionType != SessionTypes.MANAGER) {
                    result.Status = (int)FentevoResponses.INVALID_SESSION;
                    result.Message = "Invalid session";
                    return result;
                }
                Session userSession = sessionData;
                // Any positive ForUserId is used as given; this endpoint does not check whether
                // the caller manages that user.
                int userId = request.ForUserId > 0 ? request.ForUserId : userSession.User.Id;
                User usr = UsersRepository.GetUser(userId);
                // The user is left out of their own list, matching the rule in PermitAnnounce that
                // a third addressee differs from the subject.
                result.PermitAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TAPERMITREQUEST_MANAGER, usr.DepartmentId)
                    .Where(u => u.Id != usr.Id)
                    .Select(u => new PermitAddressee(u.Id, u.Firstname, u.Lastname))
                    .ToList();
                // The trace uses object id 0 because the list is not tied to one permit.
                SaveTraceMessage(ServiceIds.PERMITTHIRDADDRESSEELIST, TraceAction.GET, typeof(Permit), 0);
                return result;
            }
        }


        /// <summary>
        /// Builds and sends the permit mail, one message per group of recipients that share a
        /// language and the same answer to "is the permit's user". It returns true when mail is
        /// disabled or was sent, and false only when there are no recipients. When a calendar
        /// attachment is sent, IcsSequence is raised once after all groups, so every group in one
        /// call gets the same sequence.
        /// </summary>
        private bool SendEmail(Permit permit, User user, List<User> recipients, bool isOriginalAnnounceEmail = false) {
            // With approval/rejection mail switched off (it defaults to on), the call reports
            // success without sending or raising IcsSequence.
            if (!SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_send_on_approval_or_rejection.ToString(), true)) return true;

            // An empty recipient list is logged and reported as false; callers pass this on to the
            // client as SentEmail.
            if (recipients.Count == 0) {
                log.LogMessage(Message.NO_MAIL_RECIPIENTS, $"No email recipients for {user}.", "Id = " + permit.Id, "SendEmail");
                return false;
            }
            // The key code's button text goes into the subject and body as " - text"; an unknown
            // code, including 0, leaves it empty.
            KeypadButton keyCodeDefinition = TimetablesRepository.GetKeypadButtonByKeyCode(permit.KeyCode);
            string keyCode = (keyCodeDefinition == null) ? string.Empty : $" - {keyCodeDefinition.ButtonText}";
            bool noLinks = SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_do_not_send_links.ToString(), false);
            // The permit needs an event GUID and a non-null sequence for an attachment, and the
            // global attachment setting must be on.
            bool includeIcs = SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_include_ics_calendar_attachement.ToString(), true) && !string.IsNullOrEmpty(permit.IcsGuid) && permit.IcsSequence != null;
            // With pending-announcement calendar mail off, only final decisions get an attachment.
            // A rejection or cancellation with IcsSequence 0 gets none, since no event was sent
            // before. An approval gets one unless the sequence is above 1. A cancellation approval
            // always gets one. Pending and other statuses get none.
            if (includeIcs && !SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_ics_notify_pending_announcements.ToString(), false)) {
                switch (permit.Status) {
                    case AnnounceStatus.REJECTED:
                    case AnnounceStatus.REJECTED_CANCELLED:
                        if (permit.IcsSequence == 0) includeIcs = false;
                        break;
                    case AnnounceStatus.APPROVED:
                        if (permit.IcsSequence > 1) includeIcs = false;
                        break;
                    case AnnounceStatus.CANCELLATION_APPROVED:
                        break;
                    default:
                        includeIcs = false;
                        break;
                }
            }
            // Grouping by (is the subject user, language) lets the subject get a link to their own
            // list while others get a link to the pending page, each in their language.
            foreach (var recipientGroup in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language))) {
                // A group with no language set falls back to the default language.
                string codeksLanguage = CodeksConfigManager.codeksDefaultLanguage;
                if (!string.IsNullOrEmpty(recipientGroup.Key.Item2)) {
                    codeksLanguage = recipientGroup.Key.Item2;
                }
                string emailSubject = TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", codeksLanguage)
                    + keyCode + $" ({user.LastAndFirstName})";

                string icsSummary = user.LastAndFirstName + " - " + TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", codeksLanguage);
                string icsUrl = string.Empty;

                string messageProces = TranslationManager.Translate("mm_user", "user", codeksLanguage) + " " + user.LastAndFirstName + " " +
                    TranslationManager.Translate("csm_has_requested_exit_permit", "has requested exit permit", codeksLanguage);

                // The body is HTML, so the writer's NewLine is "<br>" and every WriteLine ends an
                // HTML line.
                StringBuilder emailMessage = new StringBuilder(messageProces, 768);
                StringBuilder icsDescription = includeIcs ? new StringBuilder(messageProces, 512) : null;
                StringWriter emailMessageWriter = new StringWriter(emailMessage) { NewLine = "<br>" };
                // The calendar description uses a backslash followed by n as its line break, which
                // the description text needs instead of a real newline; when no attachment is sent
                // the writer is null and the ?. calls skip it.
                StringWriter icsDescriptionWriter = includeIcs ? new StringWriter(icsDescription) { NewLine = @"\n" } : null;

                // Together with the writer's NewLine this ends the opening sentence with a period
                // and one blank line in both texts.
                emailMessageWriter.WriteLine(".<br>");
                icsDescriptionWriter?.WriteLine(".\\n");

                string timeInterval = TranslationManager.Translate("mm_from", "from", codeksLanguage) + " " + permit.fromTime.ToString("g") +
                   " " + TranslationManager.Translate("mm_to", "to", codeksLanguage) + " " + permit.toTime.ToString("g");
                emailMessageWriter.WriteLine(timeInterval);
                icsDescriptionWriter?.WriteLine(timeInterval);

                if (keyCodeDefinition != null) {
                    string timeType = TranslationManager.Translate("am_permit_exit_reason", "Type of absence", codeksLanguage) + ": " + keyCodeDefinition.KeyCode + keyCode;
                    emailMessageWriter.WriteLine(timeType);
                    icsDescriptionWriter?.WriteLine(timeType);
                }
                if (!string.IsNullOrWhiteSpace(permit.PermitComment)) {
                    string permitCommentLabel = TranslationManager.Translate("am_permit_comment", "Comment", codeksLanguage) + ": ";
                    // User text is HTML-encoded only in the mail body; the calendar description
                    // takes it raw because it is not HTML.
                    emailMessageWriter.WriteLine(permitCommentLabel + System.Net.WebUtility.HtmlEncode(permit.PermitComment));
                    icsDescriptionWriter?.WriteLine(permitCommentLabel + permit.PermitComment);
                }
                // When the requester differs from the subject user, the body names both; a
                // requester that cannot be found would make the name lookup fail.
                User userRequestedBy = UsersRepository.GetUser(permit.RequestedBy);
                if (permit.RequestedBy == user.Id) {
                    string announce = TranslationManager.Translate("am_announced_by", "Announced by", codeksLanguage) + ": " + user.LastAndFirstName;
                    emailMessageWriter.WriteLine(announce);
                    icsDescriptionWriter?.WriteLine(announce);
                }
                else {
                    string announceByWho = TranslationManager.Translate("am_announced_by", "Announced by", codeksLanguage) + ": " + userRequestedBy.LastAndFirstName;
                    emailMessageWriter.WriteLine(announceByWho);
                    icsDescriptionWriter?.WriteLine(announceByWho);
                    string announceForWho = TranslationManager.Translate("am_announced_for", "Announced for", codeksLanguage) + ": " + user.LastAndFirstName;
                    emailMessageWriter.WriteLine(announceForWho);
                    icsDescriptionWriter?.WriteLine(announceForWho);
                }
                emailMessageWriter.WriteLine();
                icsDescriptionWriter?.WriteLine();
                // The status label key is "am_stat_" plus the lowercase status name, with "?"
                // shown when no translation exists.
                string statusTranslation = TranslationManager.Translate("am_permit_status", "Status", codeksLanguage) + ": " + TranslationManager.Translate("am_stat_" + permit.Status.DeclaredName().ToLower(), "?", codeksLanguage);
                emailMessageWriter.WriteLine(statusTranslation);
                icsDescriptionWriter?.WriteLine(statusTranslation);

                // Status-change mails add the name of the current session user as processor; the
                // first announcement mail does not.
                if (!isOriginalAnnounceEmail) {
                    string processedBy = TranslationManager.Translate("am_processed_by", "Processed by", codeksLanguage) + ": " + sessionData.LastAndFirstName;
                    emailMessageWriter.WriteLine(processedBy);
                    icsDescriptionWriter?.WriteLine(processedBy);
                }

                if (!string.IsNullOrWhiteSpace(permit.Notes)) {
                    string notesLabel = TranslationManager.Translate("am_permit_notes", "Notes", codeksLanguage) + ": ";
                    emailMessageWriter.WriteLine(notesLabel + System.Net.WebUtility.HtmlEncode(permit.Notes));
                    icsDescriptionWriter?.WriteLine(notesLabel + permit.Notes);
                }
                emailMessageWriter.WriteLine();
                icsDescriptionWriter?.WriteLine();

                // With links turned off the mail only tells the reader to edit the permit in the
                // application, and icsUrl stays empty.
                if (noLinks) {
                    string editPermision = TranslationManager.Translate("csm_edit_absence_permission", "Edit absence permission in Codeks application.", codeksLanguage);
                    emailMessageWriter.WriteLine(editPermision);
                    icsDescriptionWriter?.WriteLine(editPermision);
                }
                else {
                    // The subject user's group links to their own permit list; other groups link
                    // to the pending page with the permit id, so the attachment's URL differs
                    // between groups.
                    if (recipientGroup.Key.Item1) { // for initiator
                        icsUrl = $"{TASettings.ServerURL}/addons/permits/showpermits.html";
                        emailMessageWriter.WriteLine($@"<a href=""{icsUrl}"">{TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", codeksLanguage)}</a>");
                        icsDescriptionWriter?.WriteLine($"{TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", codeksLanguage)}: {icsUrl}");
                    }
                    else {
                        icsUrl = $"{TASettings.ServerURL}/addons/permits/showpendingpermits.html?id={permit.Id}";
                        emailMessageWriter.WriteLine($@"<a href=""{icsUrl}"">{TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", codeksLanguage)}</a>");
                        icsDescriptionWriter?.WriteLine($"{TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", codeksLanguage)}: {icsUrl}");
                    }
                }
                // The HTML body up to this point becomes the calendar's HTML description, so the
                // footer written next appears only in the mail.
                string icsDescriptionString = includeIcs ? emailMessage.ToString() : string.Empty;
                emailMessageWriter.WriteLine();
                emailMessageWriter.Write(TranslationManager.Translate("csm_this_is_an_automated_message",
                    "This is an automated message, please do not reply to it.", codeksLanguage));

                log.LogMessage(Message.SENDING_MAIL, $"Sending email for {user}.", "Id = " + permit.Id, "SendEmail");
                // The attachment is built per group because its summary, URL and descriptions
                // depend on the group's language and link.
                if (includeIcs) {
                    MailResource icsAttachement = CreateIcsAttachment(permit, user, icsSummary, icsUrl, icsDescription.ToString(), icsDescriptionString);
                    var ics = new List<MailResource>() { icsAttachement };
                    MailManager.Send(fromName: null, to: recipientGroup.Select(u => u.Email),
                                     subject: emailSubject,
                                     body: emailMessage.ToString(),
                                     isHtml: true,
                                     mailResources: ics);
                }
                else {
                    MailManager.Send(fromName: null, to: recipientGroup.Select(u => u.Email),
                                     subject: emailSubject,
                                     body: emailMessage.ToString(),
                                     isHtml: true);
                }
            }
            // The sequence is raised once per call after all groups, so the next calendar mail for
            // this permit carries a higher number, for example 0 becomes 1 after the approval
            // mail.
            if (includeIcs) {
                permit.IcsSequence += 1;
                PermitsRepository.Update(permit);
            }
            return true;
        }

        /// <summary>
        /// Builds the trace text: status, key code, "from", start time, "to" and end time, in the
        /// default language and joined by spaces. When a recompute left some days of the window
        /// unmarked, it appends the action label and those days.
        /// </summary>
        private static string GetTraceMessage(Permit permit, AbsenceConfirmationAction confirmationAction, DateTime dateFrom, DateTime dateTo, HashSet<DateTime> deletedDays) {
            string seperator = " ";
            // A key code that resolves to no button is written as its number. Both times use the
            // long time pattern, so the dates of the period appear only in the appended day list.
            string traceMessage = string.Join(seperator,
                TranslationManager.Translate("am_permit_" + permit.Status.DeclaredName().ToLower(), CodeksConfigManager.codeksDefaultLanguage),
                Fentevo.Application.Repositories.TimetablesRepository.GetKeypadButtonByKeyCode(permit.KeyCode)?.ToString() ?? permit.KeyCode.ToString(),
                TranslationManager.Translate("mm_from", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                permit.fromTime.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern),
                TranslationManager.Translate("mm_to", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                permit.toTime.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern));

            // A null set compares as false, so calls without a recompute add nothing. For a window
            // from the 4th to the 7th (4 days) with deleted days {5th, 6th}, 2 < 4 holds and the
            // 4th and 7th are listed; if all 4 days are in the set, nothing is appended.
            if (deletedDays?.Count < (dateTo.Date - dateFrom.Date).Days + 1) {
                var recomputedDeletedDays = new List<DateTime>();
                // The loop walks every day of the inclusive window and keeps those the recompute
                // did not report, keeping the dates in order.
                for (DateTime currentDay = dateFrom.Date; currentDay <= dateTo.Date; currentDay = currentDay.AddDays(1)) {
                    if (!deletedDays.Contains(currentDay)) recomputedDeletedDays.Add(currentDay);
                }
                traceMessage += ", " + GetAbsenceConfirmationActionTranslation(confirmationAction);
                traceMessage += ": " + string.Join(", ", recomputedDeletedDays.Select(d => d.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
            }

            return traceMessage;
        }

        /// <summary>
        /// Maps a confirmation action to its label in the default language. Every call in this
        /// controller passes NONE, which reaches the default branch and so gives the
        /// skip-manual-changes label.
        /// </summary>
        private static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction) {
            switch (confirmationAction) {
                case AbsenceConfirmationAction.SKIP_MANUAL_CHANGES:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.OVERWRITE_MANUAL_CHANGES:
                    return TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.RESET_MANUAL_CHANGES:
                    return TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                // Unknown actions, NONE among them, share the skip-manual-changes label, which
                // matches the SkipManual recompute the controller runs.
                default:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
            }
        }

        /// <summary>
        /// Builds the calendar attachment for a permit. Its status chooses a method string and an
        /// event status, and the times are converted to UTC in the user's time zone. The content is
        /// then wrapped in a UTF-8 text/calendar part named calendar.ics.
        /// </summary>
        private static MailResource CreateIcsAttachment(Permit permit, User user, string summary, string url, string description, string htmlDescription) {
            string senderName = SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_name.ToString(), string.Empty);
            string sender = SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_sender.ToString(), string.Empty);
            string icsStatus = string.Empty;
            string icsTransparency = string.Empty;
            // Only when the setting is on and an earlier calendar mail exists (sequence above 0)
            // is a change sent as "REQUEST" rather than "PUBLISH".
            bool sendOutlookUpdatedEvent = permit.IcsSequence > 0 && SettingsRepository.GetValue(SettingsRepository.SettingsEnum.mail_ics_use_method_request_for_changes.ToString(), false);
            // Rejections and cancellations produce "CANCEL", pending states produce a tentative
            // event and approvals a confirmed one. A status not listed leaves both strings empty.
            switch (permit.Status) {
                case AnnounceStatus.REJECTED:
                case AnnounceStatus.REJECTED_CANCELLED:
                case AnnounceStatus.CANCELLATION_APPROVED:
                    icsStatus = "CANCEL";
                    icsTransparency = "CANCELLED";
                    break;
                case AnnounceStatus.PENDING:
                case AnnounceStatus.REQUEST_FOR_CANCELLING_APPROVED:
                    icsStatus = sendOutlookUpdatedEvent ? "REQUEST" : "PUBLISH";
                    icsTransparency = "TENTATIVE";
                    break;
                case AnnounceStatus.APPROVED:
                case AnnounceStatus.CANCELLATION_REJECTED:
                    icsStatus = sendOutlookUpdatedEvent ? "REQUEST" : "PUBLISH";
                    icsTransparency = "CONFIRMED";
                    break;
            }

            // Each end is converted with the time zone valid at that moment, so a period that
            // crosses a daylight-saving change is still converted correctly.
            DateTime fromUtc = TimeZoneInfo.ConvertTimeToUtc(permit.fromTime, TimeZonesRepository.GetTimeZoneInfo(user, permit.fromTime));
            DateTime toUtc = TimeZoneInfo.ConvertTimeToUtc(permit.toTime, TimeZonesRepository.GetTimeZoneInfo(user, permit.toTime));
            // The event GUID and current sequence tie this attachment to earlier ones for the same
            // permit, so the receiving calendar can update or cancel the event it already has.
            byte[] bytes = IcsUtils.CreateIcsContent(icsStatus, permit.IcsGuid, permit.IcsSequence, icsTransparency, fromUtc, toUtc, senderName, sender, summary, url, description, htmlDescription);
            // The content type is text/calendar with the UTF-8 web name as its charset, matching
            // the encoded bytes.
            ContentType ct = new ContentType("text", "calendar") {
                Charset = Encoding.UTF8.WebName
            };
            // The method parameter repeats the method chosen above, so the MIME part and its
            // calendar content agree.
            ct.Parameters.Add("method", icsStatus);
            return new MailResource("calendar.ics", null, ct, bytes, false, false);
        }
    }
}
