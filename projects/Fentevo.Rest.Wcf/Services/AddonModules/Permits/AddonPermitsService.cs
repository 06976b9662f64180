/*
 * Lets users announce exit permits, cancel them, list them and have them approved or rejected.
 * Each service operation first takes the global lock: a write lock for changes and an upgradable
 * read lock for queries. It then checks the license and that the session is a service session, and
 * reports every failure as a negative Status in the response instead of throwing. Announcing
 * validates the target user, manager rights, addressees, period and key code, then inserts an
 * OnGoing Permit. Cancelling and processing move a permit between statuses under the user's own
 * lock and a database transaction, recomputing time-attendance days around it when an approval or
 * cancellation takes effect. Every change ends by emailing recipients through SendEmail and
 * writing an audit line built by GetTraceMessage.
 */
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using MailKit.Net.Smtp;
using Fentevo.Rest.Services.AddonModules.Permits;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using static Fentevo.FentevoLib.Definitions.Constants;

namespace Fentevo.Rest.Services.AddonModules.Permits
{
    /// <summary>
    /// Status codes used below: -1 invalid session, -2 not department manager, -3 invalid action,
    /// -4 no license, -5 unknown or inaccessible permit, -6 invalid period or editing locked, -7
    /// already processed, -8 invalid key code, -9 missing user, -11 invalid third addressee, -12 no
    /// addressee. Messages set together with Translated = false are translation keys rather than
    /// finished text.
    /// </summary>
    [ErrorHandler]
    internal class AddonPermitsService : ServiceBase, IAddonPermitsService
    {
        /// <summary>
        /// Logger that SendEmail uses to record a missing-recipient case and each batch of mails it
        /// sends.
        /// </summary>
        IMessageLog log = MessageLogFactory.GetMessageLogger();

        public AddonPermitsService()
            : base()
        {
        }

        /// <summary>
        /// The session user announces a permit for request.ForUserId, who may be themselves if they
        /// appear in their own managed list. The checks run in order and the first failure returns
        /// at once, so nothing is stored unless every check passes. On success the permit is
        /// inserted with status OnGoing, recipients are mailed and a trace entry is saved.
        /// </summary>
        public AddonPermitsAnnounceResponse PermitAnnounce(AddonPermitAnnounceRequest request)
        {
            AddonPermitsAnnounceResponse response = new AddonPermitsAnnounceResponse();

            // The write lock is held from the first check to the insert, so other writers on this
            // lock cannot interleave between validation and storage.
            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -4;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                    return response;
                }

                if (CurrentSessionType != SessionTypes.Service)
                {
                    response.Status = -1;
                    response.Message = "Invalid session";

                    return response;
                }

                // The target user is loaded first because its DepartmentId drives the addressee
                // checks below.
                Domain.User user = UsersRepository.GetUser(request.ForUserId);
                if (user == null)
                {
                    response.Status = -9;
                    response.Message = "User does not exist.";

                    return response;
                }

                Session userSession = sessionData;

                // The target must be among the users the session user manages for the
                // TAPERMITENTERY right; otherwise the request is refused with -2.
                if (!UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, false, AdminRight.ObjectTypeEnum.TAPERMITENTERY).Any(u => u.Id == request.ForUserId))
                {
                    response.Status = -2;
                    response.Message = "User is not department manager.";

                    return response;
                }

                // With no third addressee chosen, the ProcessAbsence recipient list for the user's
                // department must not be empty, otherwise nobody would be notified of the request.
                if (request.ThirdAddresseeId == 0 && !UsersRepository.GetRecipients(ObjectTypeEnum.ProcessAbsence, user.DepartmentId, userSession.User.Id, user.Id, request.ThirdAddresseeId).Any())
                {
                    response.Status = -12;
                    response.Message = "csm_no_addressee_selected";
                    response.Translated = false;

                    return response;
                }

                // A chosen third addressee must hold the AnnounceAbsence right in the target
                // user's department.
                if (request.ThirdAddresseeId != 0 && !UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.AnnounceAbsence, user.DepartmentId).Any(u => u.Id == request.ThirdAddresseeId))
                {
                    response.Status = -11;
                    response.Message = "User is not third addressee.";

                    return response;
                }

                // The current time is rounded to whole seconds and later stored as DateRequested;
                // currentDate is midnight of today and is the base for the day-based limits.
                DateTime currentTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
                DateTime currentDate = currentTime.Date;

                // Example with PermitsDaysInAdvance = 2 on the 10th: TimeFrom must be on or after
                // the 12th at 00:00 and before the same date next year. The day must not be
                // editing-locked, TimeTo must be later than TimeFrom, and the span may be at most
                // 24 hours, so 12th 22:00 to 13th 23:00 fails.
                if ((request.TimeFrom < currentDate.AddDays(TASettings.PermitsDaysInAdvance))
                    || TAUtils.IsEditingLocked(user.Id, request.TimeFrom)
                    || (request.TimeFrom >= request.TimeTo)
                    || (request.TimeTo > request.TimeFrom.AddDays(1))
                    || (request.TimeFrom >= currentDate.AddYears(1)))
                {
                    response.Status = -6;
                    response.Message = "Period announced is invalid.";

                    return response;
                }

                // KeyCode 0 means no absence type; any other code must belong to a timetable
                // interval marked as a permit and must resolve to a keypad button.
                if (request.KeyCode != 0)
                {
                    KeypadButton keypadButton = null;

                    if (TimetablesRepository.GetAllIntervals().Any(i => i.Permit && i.Button == request.KeyCode))
                        keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);

                    if (keypadButton == null)
                    {
                        response.Status = -8;
                        response.Message = "Key code is invalid.";

                        return response;
                    }
                }

                // Recipients are loaded once here and reused both for the stored Recipients text
                // and for the mail.
                var recipients = UsersRepository.GetRecipients(ObjectTypeEnum.ProcessAbsence, user.DepartmentId, userSession.User.Id, request.ForUserId, request.ThirdAddresseeId);

                // Recipients holds the distinct addresses in sorted order, joined by ", " and cut
                // to 254 characters; for example b@x, a@x, a@x becomes "a@x, b@x".
                var permit = new Permit 
                {
                    UserId = request.ForUserId,
                    ThirdAddresseeId = request.ThirdAddresseeId,
                    fromTime = request.TimeFrom,
                    toTime = request.TimeTo,
                    KeyCode = request.KeyCode,
                    PermitComment = request.Comment,
                    Status = AnnounceStatus.OnGoing,
                    RequestedBy = userSession.User.Id,
                    DateRequested = currentTime,
                    Recipients = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(254)
                };

                // The permit is stored before mailing. SentEmail is false only when there are no
                // recipients; it is true when mail is sent and also when approval mail is switched
                // off in settings.
                PermitsRepository.Insert(permit);
                response.SentEmail = SendEmail(permit, user, recipients);
                response.Recipient = permit.Recipients;

                // With deletedDays null, GetTraceMessage adds no list of modified days to the
                // trace.
                string traceMessage = GetTraceMessage(
                    permit,
                    AbsenceConfirmationAction.None,
                    permit.fromTime,
                    permit.toTime,
                    null);

                SaveTraceMessage(
                    ServiceIds.AM_ANNOUNCE_PERMIT_REQUEST, 
                    TraceAction.Insert, 
                    typeof(User),
                    permit.UserId, 
                    traceMessage, 
                    ServiceTraceTypes.None, 
                    permit.fromTime, 
                    permit.toTime);

                return response;
            }
        }

        /// <summary>
        /// Either the permit's user or whoever requested it may cancel. An OnGoing permit is simply
        /// cancelled, while an Approved one is cancelled outright or put into CancellationOngoing
        /// depending on settings. A pending cancellation (CancellationOngoing) is withdrawn back to
        /// Approved, and any other status is answered with -5.
        /// </summary>
        public AddonPermitsAnnounceResponse CancelPermitAnnounce(AddonProcessPermitRequest request)
        {
            AddonPermitsAnnounceResponse response = new AddonPermitsAnnounceResponse();
            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -4;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                    return response;
                }

                if (CurrentSessionType != SessionTypes.Service)
                {
                    response.Status = -1;
                    response.Message = "Invalid session";

                    return response;
                }

                Session userSession = sessionData;

                Permit permit = PermitsRepository.Select(request.PermitAnnounceId);

                // Because && binds tighter than ||, this refuses a missing permit or a session
                // user who is neither the permit's user nor its requester.
                if ((permit == null) || (permit.UserId != userSession.User.Id) && (permit.RequestedBy != userSession.User.Id))
                {
                    response.Status = -5;
                    response.Message = "Invalid permit announce ID";

                    return response;
                }

                User user = UsersRepository.GetUser(permit.UserId);
                if (user == null)
                {
                    response.Status = -9;
                    response.Message = "User does not exist.";

                    return response;
                }

                // from and to start as the permit's own days and only widen when a recompute runs;
                // they also bound the day list in the trace.
                DateTime from = permit.fromTime.Date;
                DateTime to = permit.toTime.Date;
                HashSet<DateTime> deletedDays = null;

                // Locks are taken in the order global, then user object, then connection and
                // transaction; an early return inside this block leaves without calling Commit.
                using (user.Locker.ObjectWriteLock())
                using (DBManager.dbHelper.GetConnection())
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    switch (permit.Status)
                    {
                        case AnnounceStatus.OnGoing:
                            // The cancellation deadline is day-based. With
                            // PermitsDaysInAdvanceToCancel = 1 on the 10th, a permit starting on
                            // the 11th at 08:00 may be cancelled, one starting on the 10th at
                            // 23:00 may not.
                            if (permit.fromTime < DateTime.Today.AddDays(TASettings.PermitsDaysInAdvanceToCancel))
                            {
                                response.Status = -6;
                                response.Message = "Period announced is invalid.";

                                return response;
                            }
                            permit.Status = AnnounceStatus.Cancelled;
                            permit.ProcessedBy = userSession.User.Id;
                            PermitsRepository.Update(permit);
                            break;

                        case AnnounceStatus.Approved:
                            // When approved permits may not be cancelled, the reply names the user
                            // stored in ProcessedBy.
                            if (!TASettings.PermitsCancelApprovedRequests)
                            {
                                response.Status = -7;
                                response.Message = "This announce has already been processed by " + UsersRepository.GetUser(permit.ProcessedBy).ToString();

                                return response;
                            }

                            if (permit.fromTime < DateTime.Today.AddDays(TASettings.PermitsDaysInAdvanceToCancel))
                            {
                                response.Status = -6;
                                response.Message = "Period announced is invalid.";

                                return response;
                            }

                            // Cancelling an approved permit would change recorded days, so it is
                            // refused once the start day is editing-locked.
                            if (TAUtils.IsEditingLocked(permit.UserId, permit.fromTime))
                            {
                                response.Status = -6;
                                response.Message = "csm_editing_already_locked";
                                response.Translated = false;

                                return response;
                            }

                            // If cancellation needs approval, the permit only waits in
                            // CancellationOngoing and ProcessedBy stays as it was; otherwise it is
                            // cancelled now and days are recomputed.
                            if (TASettings.PermitsApproveCancellationOfApprovedRequests)
                            {
                                permit.Status = AnnounceStatus.CancellationOngoing;
                                PermitsRepository.Update(permit);
                            }
                            else
                            {
                                permit.Status = AnnounceStatus.Cancelled;
                                permit.ProcessedBy = userSession.User.Id;
                                PermitsRepository.Update(permit);

                                // The recompute range is widened by one day on each side. Example:
                                // a permit from the 12th 22:00 to the 13th 06:00 gives the 11th to
                                // the 14th, and if the 11th is locked, from falls back to the
                                // 12th.
                                from = permit.fromTime.Date.AddDays(-1);
                                to = permit.toTime.Date.AddDays(1);

                                if (TAUtils.IsEditingLocked(permit.UserId, from))
                                    from = permit.fromTime.Date;

                                if (TAUtils.IsEditingLocked(permit.UserId, to))
                                    to = permit.toTime.Date;

                                // Manual day edits are skipped rather than overwritten or deleted,
                                // month locking is checked, and the navigator covers the same
                                // from..to range.
                                var recalculateInput = new RecomputeInputInfo()
                                {
                                    CallerSessionData = sessionData,
                                    UserId = permit.UserId,
                                    StartDay = from,
                                    EndDay = to,
                                    SkipManual = true,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = true,
                                    WorktimesNavigator = new TAWorktimesNavigator(permit.UserId, from, to, true, true),
                                };

                                TAUtils.Recompute(recalculateInput);
                                // The days the recompute reports as deleted are kept so the trace
                                // lists only the remaining days of the range.
                                deletedDays = recalculateInput.DeletedDays;
                            }
                            break;

                        // Withdraws a pending cancellation: the permit returns to Approved without
                        // any recompute.
                        case AnnounceStatus.CancellationOngoing:
                            permit.Status = AnnounceStatus.Approved;
                            PermitsRepository.Update(permit);
                            break;

                        default:
                            response.Status = -5;
                            response.Message = "Invalid permit announce ID";
                            return response;
                    }

                    // Cancellation uses the ProcessAbsenceCancellation recipient set, including
                    // the third addressee stored on the permit.
                    var recipients = UsersRepository.GetRecipients(ObjectTypeEnum.ProcessAbsenceCancellation, user.DepartmentId, userSession.User.Id, user.Id, permit.ThirdAddresseeId);
                    response.SentEmail = SendEmail(permit, user, recipients);

                    string traceMessage = GetTraceMessage(permit, AbsenceConfirmationAction.None, from, to, deletedDays);
                    SaveTraceMessage(
                        ServiceIds.AM_ANNOUNCE_CANCEL_PERMIT_REQUEST,
                        TraceAction.Insert,
                        typeof(User),
                        permit.UserId,
                        traceMessage,
                        ServiceTraceTypes.None,
                        permit.fromTime,
                        permit.toTime);

                    // The commit comes last, after mailing and tracing, so the status change and
                    // recompute are committed only when all earlier steps returned normally.
                    transaction.Commit();
                }
            }

            return response;
        }

        /// <summary>
        /// Returns data for the session user's own permit page. This includes their permits, the
        /// users they manage for TAPERMITENTERY, addressees in their department other than
        /// themselves, and the permit keypad buttons for their language and current region.
        /// </summary>
        public AddonPermitsAnnounceResponse GetPermitAnnounceStatus(AddonPermitAnnounceRequest request)
        {
            AddonPermitsAnnounceResponse response = new AddonPermitsAnnounceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -4;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                    return response;
                }

                if (CurrentSessionType != SessionTypes.Service)
                {
                    response.Status = -1;
                    response.Message = "Invalid session";

                    return response;
                }

                Session userSession = sessionData;

                response.Permits = PermitsRepository.GetUsersPermits(userSession.User);
                response.PermitUsers = UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, false, AdminRight.ObjectTypeEnum.TAPERMITENTERY).Select(u => new PermitUser(u.Id, u.Firstname, u.Lastname, u.IsTimeAttendance)).ToList();
                response.PermitAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.AnnounceAbsence, userSession.User.DepartmentId).Where(u => u.Id != userSession.User.Id).Select(u => new PermitAddressee(u.Id, u.Firstname, u.Lastname)).ToList();

                int userId = userSession.User.Id;
                response.UserId = userId;
                int regionId = RegionsRepository.GetCurrentByUserId(userId, DateTime.Now);
                response.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, regionId, "Permit");

                // DaysInAdvance is PermitsDaysInAdvance plus any days by which the editing lock
                // reaches past that date. Example: 2 days on the 10th gives the 12th; with
                // EditingLockMonth on the 20th it adds 21 - 12 = 9 for 11. If the lock ends before
                // the 11th, Math.Max clamps the extra to 0, giving 2.
                response.DaysInAdvance = TASettings.PermitsDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.PermitsDaysInAdvance)).TotalDays, 0);

                SaveTraceMessage(ServiceIds.AM_GET_ADDITIONAL_INFO_PERMIT_REQUEST, TraceAction.Select, typeof(User), userSession.User.Id);
            }

            return response;
        }
        
        /// <summary>
        /// Same reply shape as GetPermitAnnounceStatus, but Permits holds the pending permits
        /// visible to the session user, filtered by the request's filter fields. The managed-user
        /// list is also fetched with true instead of false.
        /// </summary>
        public AddonPermitsAnnounceResponse GetPendingPermitAnnounces(AddonPermitAnnounceRequest request)
        {
            AddonPermitsAnnounceResponse response = new AddonPermitsAnnounceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -4;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                    return response;
                }

                if (CurrentSessionType != SessionTypes.Service)
                {
                    response.Status = -1;
                    response.Message = "Invalid session";

                    return response;
                }

                Session userSession = sessionData;

                // The filter values are passed to the repository by position in the order shown.
                response.Permits = PermitsRepository.GetPendingPermits(userSession.User.Id, request.FilterId, request.FilterUser, request.FilterDateRequested, request.FilterDateRequested, request.FilterDateFrom, request.FilterDateTo, request.FilterTimeFrom, request.FilterTimeTo, request.FilterType, request.FilterComment, request.FilterNotes, request.FilterPUser, request.FilterRecipients, request.FilterActions);

                response.PermitUsers = UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, AdminRight.ObjectTypeEnum.TAPERMITENTERY).Select(u => new PermitUser(u.Id, u.Firstname, u.Lastname, u.IsTimeAttendance)).ToList();
                response.PermitAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.AnnounceAbsence, userSession.User.DepartmentId).Where(u => u.Id != userSession.User.Id).Select(u => new PermitAddressee(u.Id, u.Firstname, u.Lastname)).ToList();

                int userId = userSession.User.Id;
                response.UserId = userId;
                int regionId = RegionsRepository.GetCurrentByUserId(userId, DateTime.Now);
                response.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, regionId, "Permit");

                response.DaysInAdvance = TASettings.PermitsDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.PermitsDaysInAdvance)).TotalDays, 0);

                SaveTraceMessage(ServiceIds.AM_GET_ADDITIONAL_INFO_PENDING_PERMIT_REQUESTS, TraceAction.Select, typeof(User), userSession.User.Id);
            }

            return response;
        }


        /// <summary>
        /// Applies one of Approved, Rejected, CancellationApproved or CancellationRejected to a
        /// permit. The action, the permit's current status, the editing lock and the caller's
        /// rights are all validated before anything changes. Approvals of either kind recompute
        /// days, while rejections only store the new status.
        /// </summary>
        public AddonPermitsAnnounceResponse ProcessPermitAnnounce(AddonProcessPermitRequest request)
        {
            AddonPermitsAnnounceResponse response = new AddonPermitsAnnounceResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -4;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                    return response;
                }

                if (CurrentSessionType != SessionTypes.Service)
                {
                    response.Status = -1;
                    response.Message = "Invalid session";

                    return response;
                }

                Session userSession = sessionData;

                Permit permit = PermitsRepository.Select(request.PermitAnnounceId);

                if (permit == null)
                {
                    response.Status = -5;
                    response.Message = "Invalid permit announce ID";

                    return response;
                }

                Domain.User user = UsersRepository.GetUser(permit.UserId);
                if (user == null)
                {
                    response.Status = -9;
                    response.Message = "User does not exist.";

                    return response;
                }

                // Any action outside these four is refused with -3 before the permit's state is
                // looked at.
                switch (request.action)
                {
                    case AnnounceStatus.Approved:
                    case AnnounceStatus.Rejected:
                    case AnnounceStatus.CancellationApproved:
                    case AnnounceStatus.CancellationRejected:
                        // Only the two approving actions change recorded days, so only they are
                        // blocked by the editing lock on the start day.
                        if ((request.action == AnnounceStatus.Approved || request.action == AnnounceStatus.CancellationApproved)
                            && TAUtils.IsEditingLocked(permit.UserId, permit.fromTime))
                        {
                            response.Status = -6;
                            response.Message = "csm_editing_already_locked";
                            response.Translated = false;

                            return response;
                        }

                        // Approved and Rejected are allowed only from OnGoing;
                        // CancellationApproved and CancellationRejected only from
                        // CancellationOngoing.
                        if ((request.action == AnnounceStatus.Approved || request.action == AnnounceStatus.Rejected) && (permit.Status != AnnounceStatus.OnGoing))
                        {
                            response.Status = -3;
                            response.Message = "Invalid processing action";

                            return response;
                        }

                        if ((request.action == AnnounceStatus.CancellationApproved || request.action == AnnounceStatus.CancellationRejected) && (permit.Status != AnnounceStatus.CancellationOngoing))
                        {
                            response.Status = -3;
                            response.Message = "Invalid processing action";

                            return response;
                        }

                        break;
                    default:
                        response.Status = -3;
                        response.Message = "Invalid processing action";

                        return response;
                }

                // This fails in two cases. The first is a processor acting on their own permit
                // without the ProcessOwnPermits flag. The second is a processor who is neither the
                // permit's user nor its third addressee and does not manage that user under the
                // ProcessOwnPermits right. A third addressee is therefore accepted without a
                // manager check.
                if (!(userSession.User.Id != permit.UserId || userSession.User.ProcessOwnPermits)
                    || (userSession.User.Id != permit.UserId && userSession.User.Id != permit.ThirdAddresseeId && !UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, false, ObjectTypeEnum.ProcessOwnPermits).Any(u => u.Id == permit.UserId)))
                {
                    response.Status = -2;
                    response.Message = "User is not department manager.";

                    return response;
                }

                using (user.Locker.ObjectWriteLock())
                using (DBManager.dbHelper.GetConnection())
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    // The requested action is stored directly as the new status, along with the
                    // processor, time and notes, before any recompute runs.
                    permit.DateProcesed = DateTime.Now;
                    permit.ProcessedBy = userSession.User.Id;
                    permit.Status = request.action;
                    permit.Notes = request.Notes;

                    PermitsRepository.Update(permit);

                    DateTime from = permit.fromTime.Date;
                    DateTime to = permit.toTime.Date;
                    HashSet<DateTime> deletedDays = null;

                    // Rejected and CancellationRejected match no case, so from and to stay the
                    // permit's days and deletedDays stays null.
                    switch (request.action)
                    {
                        case AnnounceStatus.Approved:
                        case AnnounceStatus.CancellationApproved:
                            // The range is widened by one day each side and narrowed back at any
                            // locked end, the same as when cancelling an approved permit.
                            from = permit.fromTime.Date.AddDays(-1);
                            to = permit.toTime.Date.AddDays(1);

                            if (TAUtils.IsEditingLocked(permit.UserId, from))
                                from = permit.fromTime.Date;

                            if (TAUtils.IsEditingLocked(permit.UserId, to))
                                to = permit.toTime.Date;

                            var recalculateInput = new RecomputeInputInfo()
                            {
                                CallerSessionData = sessionData,
                                UserId = permit.UserId,
                                StartDay = from,
                                EndDay = to,
                                SkipManual = true,
                                OverwriteManual = false,
                                DeleteManual = false,
                                CheckMonthLocking = true,
                                WorktimesNavigator = new TAWorktimesNavigator(permit.UserId, from, to, true, true),
                            };

                            TAUtils.Recompute(recalculateInput);
                            deletedDays = recalculateInput.DeletedDays;
                            break;
                    }

                    // All four actions mail the ProcessAbsenceCancellation recipient set.
                    var recipients = UsersRepository.GetRecipients(ObjectTypeEnum.ProcessAbsenceCancellation, user.DepartmentId, userSession.User.Id, user.Id, permit.ThirdAddresseeId);
                    response.SentEmail = SendEmail(permit, user, recipients);

                    string traceMessage = GetTraceMessage(permit, AbsenceConfirmationAction.None, from, to, deletedDays);
                    SaveTraceMessage(
                        ServiceIds.AM_SET_ADDITIONAL_INFO_PERMIT_REQUEST,
                        TraceAction.Insert,
                        typeof(User),
                        permit.UserId,
                        traceMessage,
                        ServiceTraceTypes.None,
                        permit.fromTime,
                        permit.toTime);

                    transaction.Commit();
                }
            }

            return response;
        }

        /// <summary>
        /// Lists possible third addressees for request.ForUserId, or for the session user when
        /// ForUserId is 0 or negative. The list holds users with AnnounceAbsence in that user's
        /// department, excluding that user.
        /// </summary>
        public AddonPermitsAnnounceResponse GetPermitThirdAddressees(AddonPermitAnnounceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                AddonPermitsAnnounceResponse response = new AddonPermitsAnnounceResponse();
                if (!CodeksConfigManager.haveLicense(7, 3))
                {
                    response.Status = -4;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;

                    return response;
                }

                if (CurrentSessionType != SessionTypes.Service)
                {
                    response.Status = -1;
                    response.Message = "Invalid session";

                    return response;
                }

                Session userSession = sessionData;
                int userId = request.ForUserId > 0 ? request.ForUserId : userSession.User.Id;
                Domain.User usr = UsersRepository.GetUser(userId);
                response.PermitAddressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.AnnounceAbsence, usr.DepartmentId).Where(u => u.Id != usr.Id).Select(u => new PermitAddressee(u.Id, u.Firstname, u.Lastname)).ToList();

                SaveTraceMessage(ServiceIds.AM_GET_THIRD_ADDRESSEES, TraceAction.Select, typeof(Permit));

                return response;
            }
        }

        /// <summary>
        /// Returns true without sending when approval-or-rejection mail is switched off (the
        /// setting defaults to on) and false when there are no recipients. Otherwise it sends one
        /// mail per group of recipients sharing the same language and the same answer to whether
        /// they are the permit's user, then returns true.
        /// </summary>
        public bool SendEmail(Permit permit, User user, List<User> recipients)
        {
            if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true))
                return true;

            if (recipients.Count == 0)
            {
                log.LogMessage(
                    Message.NO_EMAIL_RECIPIENTS,
                    "No email recipients for " + user?.ToString() + ".",
                    "Id = " + permit.Id.ToString(),
                    "SendEmail");

                return false;
            }

            KeypadButton typeOfAbsence = TimetablesRepository.GetKeypadButtonByKeyCode(permit.KeyCode);
            // Holds " - " plus the button text, or is empty when the key code matches no button;
            // it is used in both subject and body.
            string typeOfAbsenceString = typeOfAbsence == null ? string.Empty : " - " + typeOfAbsence.ButtonText;
            bool doNotSendLinks = SettingsRepository.GetValue("mail_do_not_send_links", false);

            // Example: the permit's user with language "en" and two others with "de" form two
            // groups, so two mails are sent.
            foreach (var recipientsGroup in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language)))
            {
                string language = CodeksConfigManager.codeksDefaultLanguage;

                // A recipient group with a null or empty language falls back to the configured
                // default language.
                if (!string.IsNullOrEmpty(recipientsGroup.Key.Item2))
                    language = recipientsGroup.Key.Item2;

                string subject = TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", language)
                    + typeOfAbsenceString
                    + " (" + user.LastAndFirstName + ")";

                string text = TranslationManager.Translate("mm_user", "user", language) + " " + user.LastAndFirstName + " " + TranslationManager.Translate("csm_has_requested_exit_permit", "has requested exit permit", language) + ".<br>";
                text += TranslationManager.Translate("mm_from", "from", language) + " " + permit.fromTime.ToString("g") + " " + TranslationManager.Translate("mm_to", "to", language) + " " + permit.toTime.ToString("g") + "<br>";

                if (typeOfAbsence != null)
                    text += TranslationManager.Translate("am_permit_exit_reason", "Type of absence", language) + ": " + typeOfAbsence.KeyCode.ToString() + typeOfAbsenceString + "<br>";

                // The status label is looked up under "am_stat_" plus the lowercased enum name,
                // with "?" as the fallback text.
                text += TranslationManager.Translate("am_permit_status", "Status", language) + ": " + TranslationManager.Translate("am_stat_" + permit.Status.DeclaredName().ToLower(), "?", language) + "<br>";

                // The body is built as HTML with <br> and anchors, so the free-text comment and
                // notes are HTML-encoded before being inserted.
                if (!string.IsNullOrWhiteSpace(permit.PermitComment))
                    text += TranslationManager.Translate("am_permit_comment", "Comment", language) + ": " + System.Net.WebUtility.HtmlEncode(permit.PermitComment) + "<br>";

                if (!string.IsNullOrWhiteSpace(permit.Notes))
                    text += TranslationManager.Translate("am_permit_notes", "Notes", language) + ": " + System.Net.WebUtility.HtmlEncode(permit.Notes) + "<br>";

                // The permit's user gets a link to their own permit list, other recipients a link
                // to the pending list with this permit's id; with links disabled, both get a plain
                // sentence instead.
                if (doNotSendLinks)
                    text += TranslationManager.Translate("csm_edit_absence_permission", "Edit absence permission in Codeks application.", language) + "<br>";
                else if (recipientsGroup.Key.Item1)
                    text += "<a href=\"" + TASettings.ServerURL + "/addons/permits/showpermits.html\">" + TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", language) + "</a><br>";
                else
                    text += "<a href=\"" + TASettings.ServerURL + "/addons/permits/showpendingpermits.html?id=" + permit.Id.ToString() + "\">" + TranslationManager.Translate("am_menu_request_exit_permit", "Request exit permit", language) + "</a><br>";

                text += "<br>" + TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", language);

                log.LogMessage(
                    Message.SENDING_EMAILS,
                    "Sending email for " + user?.ToString() + ".",
                    "Id = " + permit.Id.ToString(),
                    "SendEmail");

                // Each mail goes to all addresses of the current group at once.
                MailManager.Send(null, recipientsGroup.Select(u => u.Email), subject, text, true);
            }

            return true;
        }

        /// <summary>
        /// Builds the audit text from these parts, joined by spaces: the translated status, the key
        /// button text (or the raw key code when no button matches), then from and the start time,
        /// then to and the end time. A list of modified days is appended only when deletedDays is
        /// known and covers fewer days than dateFrom..dateTo.
        /// </summary>
        static string GetTraceMessage(Permit permit, AbsenceConfirmationAction confirmationAction, DateTime dateFrom, DateTime dateTo, HashSet<DateTime> deletedDays)
        {
            string traceMessage = string.Join(
                " ",
                TranslationManager.Translate("am_permit_" + permit.Status.DeclaredName().ToLower(), CodeksConfigManager.codeksDefaultLanguage),
                TimetablesRepository.GetKeypadButtonByKeyCode(permit.KeyCode) ?.ToString() ?? permit.KeyCode.ToString(),
                TranslationManager.Translate("mm_from", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                permit.fromTime.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern),
                TranslationManager.Translate("mm_to", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                permit.toTime.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern));

            int? deletedCount = deletedDays?.Count;

            // A null count makes this lifted comparison false, so no day list is added. Example:
            // the 11th to the 14th spans 4 days; with only the 12th deleted, 1 < 4 and the 11th,
            // 13th and 14th are listed.
            if (deletedCount < (dateTo.Date - dateFrom.Date).Days + 1)
            {
                List<DateTime> modifiedDays = new List<DateTime>();
                for (DateTime tmp = dateFrom.Date; tmp <= dateTo.Date; tmp = tmp.AddDays(1))
                    if (!deletedDays.Contains(tmp))
                        modifiedDays.Add(tmp);

                // Every caller in this class passes AbsenceConfirmationAction.None, so the label
                // added here is the skip-manual-changes text, matching SkipManual = true in the
                // recomputes.
                traceMessage += ", " + GetAbsenceConfirmationActionTranslation(confirmationAction);
                traceMessage += ": " + string.Join(", ", modifiedDays.Select(d => d.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
            }

            return traceMessage;
        }

        /// <summary>
        /// Maps a confirmation action to its translated label in the default language; any action
        /// not listed gets the same label as None.
        /// </summary>
        static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction)
        {
            switch (confirmationAction)
            {
                case AbsenceConfirmationAction.None:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.KeepDaysAndRecomputeManual:
                    return TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.RecomputeManualDays:
                    return TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                default:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
            }
        }
    }
}
