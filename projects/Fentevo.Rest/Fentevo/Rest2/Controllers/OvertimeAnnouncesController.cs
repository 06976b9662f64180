/*
 * Exposes POST endpoints that let operator sessions announce overtime work for users, list their
 * own and pending announces, cancel announces, and approve or reject them. Each endpoint first
 * checks the TA license with the Vacation_Request subtype and an operator session, and then works
 * inside the LockManager lock: a write lock for endpoints that change data and an upgradable read
 * lock for endpoints that only read. Changes are stored through OvertimeAnnouncesRepository.
 * Approving an announce, or cancelling an approved one, also recomputes worked time for the
 * affected days inside a database transaction held under the user's own object lock. Each change
 * then mails its recipients through SendEmail and writes a trace line built by GetTraceMessage.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.AddonModules.Permits;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;

namespace Fentevo.Rest2.Controllers
{
    /// <summary>
    /// Actions are routed by method name under Addons/Overtimeannounces, all accept POST only, and
    /// every one returns an OvertimeAnnounceResponse whose Status and Message carry any failure
    /// instead of an HTTP error.
    /// </summary>
    [ApiController]
    [Route("Addons/Overtimeannounces/[action]")]
    public class OvertimeAnnouncesController : FentevoWebApiControllerBase
    {
        #region Constructors
        /// <summary>
        /// Passes its own type and the context accessor to the base class, which supplies the
        /// sessionData, CurrentSessionType, log and SaveTraceMessage members that the actions use.
        /// </summary>
        public OvertimeAnnouncesController(IHttpContextAccessor httpContextAccessor)
            : base(typeof(OvertimeAnnouncesController), httpContextAccessor)
        {
        }
        #endregion

        #region Endpoints  
        [HttpPost]
        public OvertimeAnnounceResponse OvertimeAnnounce(OvertimeAnnounceRequest request)
        {
            #region Prepare response
            var response = new OvertimeAnnounceResponse();
            // Holds users skipped by the date checks, so that after the loop the code can tell a
            // full failure from a partial one by comparing counts.
            var invalidUsers = new List<User>();
            #endregion

            // The global write lock is held for all users in the request, so inserts and e-mails
            // happen in one exclusive pass.
            using (LockManager.Locker.WriteLock())
            {
                #region Check license
                // Without the license, nothing is read or written and the response carries
                // StatNoLicense with a message key and Translated set to false.
                if (!CodeksConfigManager.haveLicense((int)LicencedProducts.TA, (int)TALicenseSubtypes.Vacation_Request))
                {
                    response.Status = (int)RequestStatus.StatNoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                #endregion
                #region Check session
                // Only operator sessions get past this point. Other session types get
                // StatInvalidSession with a plain-text message.
                if (CurrentSessionType != SessionTypes.OperatorSession)
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                #endregion

                // Each target user is checked and stored on its own pass, so a failure partway
                // through leaves the earlier users already handled.
                foreach (var userId in request.ForUserIds)
                {
                    #region User checks
                    // An unknown id stops the whole request, not just this user, unlike the date
                    // checks below.
                    var user = UsersRepository.GetUser(userId);
                    if (user == null)
                    {
                        response.Status = (int)RequestStatus.InvalidUserId;
                        response.Message = "ta_user_doesnt_exist";
                        response.Translated = false;
                        return response;
                    }

                    // Check if session user is a manager of the dept of the user who will be assigned the overtime work
                    var userSession = sessionData;
                    // The announcer must manage the target user's department with this right, or
                    // the whole request stops here.
                    if (!UsersRepository.GetUsersForDepartmentManager(userSession.User.Id, true, AdminRight.ObjectTypeEnum.Group_A7).Any(u => u.Id == userId))
                    {
                        response.Status = (int)RequestStatus.FunctionalityIsNotAllowed;
                        response.Message = "User is not department manager.";
                        return response;
                    }
                    #endregion

                    #region Validations
                    // Now is rounded to whole seconds and used both as RequestedAt and as the base
                    // for the date checks.
                    var currentDateTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);
                    // The advance-days and one-year checks are measured from midnight today, so
                    // the time of day at which the request arrives does not change their outcome.
                    var currentDate = currentDateTime.Date;

                    // Are we trying to announce overtime in the future but not
                    // far enough in advance
                    // Is the editing month locked for announce date
                    // Do we have a valid time interval to announce the overtime
                    // fromDate has to be strictly less than toDate
                    // Is the announce date too far in the future
                    if (request.TimeFrom < currentDate.AddDays(TASettings.OvertimeAnnouncesDaysInAdvance) ||
                        TAUtils.IsEditingLocked(user.Id, request.TimeFrom) ||
                        request.TimeFrom >= request.TimeTo ||
                        request.TimeTo > request.TimeFrom.AddDays(1) ||
                        request.TimeFrom >= currentDate.AddYears(1))
                    {
                        // Failing any of the checks above only skips this user. Example: with
                        // OvertimeAnnouncesDaysInAdvance 2 and today 10 June, a TimeFrom of 11
                        // June 18:00 is too early, and an interval from 12 June 18:00 to 13 June
                        // 19:00 is longer than one day. Both cases land here.
                        invalidUsers.Add(user);
                        continue;
                    }

                    // Make sure the overtime duration is valid and non-negative
                    var announcedDuration = request.TimeTo - request.TimeFrom;
                    
                    // Duration is in minutes and must fit inside the interval. Example: 18:00 to
                    // 20:00 allows at most 120. A failure here returns for the whole request, even
                    // when users before this one were already inserted in earlier iterations.
                    if (announcedDuration.TotalMinutes < request.Duration)
                    {
                        // TotalMinutes is always positive at this point, because TimeFrom < TimeTo
                        // was checked above, so only an oversized Duration fails here.
                        response.Status = (int)RequestStatus.InvalidTimeIntervalError;
                        response.Message = "am_overtime_alert_invalid_interval";
                        response.Translated = false;
                        return response;
                    }

                    // A zero or negative Duration passes the interval check above and is caught
                    // here instead. This check also ends the whole request.
                    if (request.Duration <= 0)
                    {
                        response.Status = (int)RequestStatus.InvalidTimeIntervalError;
                        response.Message = "Please enter a valid duration for the overtime work!";
                        return response;
                    }

                    // Validate the key code
                    if (request.KeyCode != 0)
                    {
                        // Stays null unless the interval check below finds a match, so an
                        // unmatched key code ends in the error branch.
                        KeypadButton keypadButton = null;
                        // The key code is only accepted when some interval marks it for overtime
                        // announces and a keypad button exists for it. A key code of 0 skips this
                        // check.
                        if (TimetablesRepository.GetAllIntervals().Any(i => i.OvertimeAnnounce && i.Button == request.KeyCode))
                        {
                            keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
                        }

                        // This branch is reached both when no overtime interval uses the key code
                        // and when one does but no keypad button exists for it.
                        if (keypadButton is null)
                        {
                            response.Status = (int)RequestStatus.InvalidAbsenceType;
                            response.Message = "Key code is invalid.";
                            return response;
                        }
                    }
                    #endregion

                    // Get the users who need to receive an email
                    var recipients = UsersRepository.GetRecipients(AdminRight.ObjectTypeEnum.Group_A3, user.DepartmentId, userSession.User.Id, userId);

                    // Remove the announcer if they are the manager of the department
                    if (recipients.Count > 1)
                    {
                        // The announcer is only removed when someone else remains, so the list
                        // never becomes empty because of this step.
                        recipients.RemoveAll(user => user.Id == userSession.User.Id);
                    }

                    // The new announce records the session user as requester and Waiting as its
                    // status. RequestedRecipients holds the recipients' distinct e-mail addresses,
                    // sorted, joined with ", " and limited by Truncate(254). That stored text is
                    // also what the response reports back as Recipient.
                    var overtimeAnnounce = new OvertimeAnnounce()
                    {
                        UserId = userId,
                        FromTime = request.TimeFrom,
                        ToTime = request.TimeTo,
                        Duration = request.Duration,
                        KeyCode = request.KeyCode,
                        RequestedComment = request.Comment,
                        Status = AnnounceStatus.Waiting,
                        RequestedBy = userSession.User.Id,
                        RequestedAt = currentDateTime,
                        RequestedRecipients = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(254)
                    };

                    #region Database
                    // The insert happens before the mail. The mail is then sent with
                    // isOriginalAnnounceEmail set to true, which leaves the Processed by line out
                    // of its body.
                    OvertimeAnnouncesRepository.Insert(overtimeAnnounce);
                    #endregion

                    #region Email
                    // With several users in ForUserIds, SentEmail and Recipient are overwritten on
                    // each iteration, so the response reflects the last user processed.
                    response.SentEmail = SendEmail(overtimeAnnounce, user, userSession.User, recipients, true);
                    response.Recipient = overtimeAnnounce.RequestedRecipients;
                    #endregion

                    #region Trace
                    // A null deletedDays and the None action mean that the trace for a new
                    // announce names the status, key code and times, but never lists any days.
                    var traceMessage = GetTraceMessage(overtimeAnnounce, AbsenceConfirmationAction.None, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime, null);
                    // The trace is stored against the target user with the announce interval,
                    // under the Add_Overtime_Request service id.
                    SaveTraceMessage(ServiceIds.Add_Overtime_Request, TraceAction.Edit, typeof(User), overtimeAnnounce.UserId, traceMessage, ServiceTraceTypes.Error, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);
                    #endregion
                }
            }

            #region Prepare response


            // This runs after the lock has been released. When no user was skipped, the response
            // keeps whatever the loop set, and its Status is never assigned here.
            if (invalidUsers.Count > 0)
            {
                // Every requested user failed the date checks, so the whole request is reported as
                // locked. Otherwise only the failed users are named, while the others were already
                // inserted and e-mailed.
                if (request.ForUserIds.Count == invalidUsers.Count)
                {
                    // The message is a key, so Translated is false. No list of names is added,
                    // because every user is affected.
                    response.Message = "am_overtime_alert_announce_date_locked";
                    response.Translated = false;
                    response.Status = (int)RequestStatus.FunctionalityIsNotAllowed;
                }
                else
                {
                    //we need the invalid users on the response
                    var invalidUsersStr = string.Empty;
                    // Each skipped user adds "Lastname Firstname, " in the order the users were
                    // processed.
                    foreach (var invalidUser in invalidUsers)
                    {
                        invalidUsersStr += invalidUser.Lastname + " " + invalidUser.Firstname + ", ";
                    }

                    // This strips the trailing ", " left by the loop. It only runs when
                    // invalidUsers is non-empty, so the string is at least two characters long.
                    invalidUsersStr = invalidUsersStr.Substring(0, invalidUsersStr.Length - 2);
                    // Two line breaks on each side set the name list apart from the two translated
                    // parts around it.
                    invalidUsersStr = Environment.NewLine + Environment.NewLine + invalidUsersStr + Environment.NewLine + Environment.NewLine;

                    // ClientMessage is replaced with a new list before the three parts are added:
                    // two translation keys around the name list. The name list is built with an
                    // extra true argument.
                    response.ClientMessage = new List<MessageToTranslate>();
                    response.AddMessagePart(new MessageToTranslate("am_overtime_alert_announce_date_locked_forusers_part1"));
                    response.AddMessagePart(new MessageToTranslate(invalidUsersStr, true));
                    response.AddMessagePart(new MessageToTranslate("am_overtime_alert_announce_date_locked_forusers_part2"));

                    // A partial failure is reported as InvalidTimeIntervalError, while a full
                    // failure above uses FunctionalityIsNotAllowed.
                    response.Status = (int)RequestStatus.InvalidTimeIntervalError;
                }
            }
            #endregion

            return response;
        }


        [HttpPost]
        public OvertimeAnnounceResponse GetOvertimeAnnounceStatus(OvertimeAnnounceRequest request)
        {
            #region Prepare response
            var response = new OvertimeAnnounceResponse();
            #endregion

            // An upgradable read lock is enough here, since this endpoint only reads and traces.
            using (LockManager.Locker.UpgradableReadLock())
            {
                #region Check license
                if (!CodeksConfigManager.haveLicense((int)LicencedProducts.TA, (int)TALicenseSubtypes.Vacation_Request))
                {
                    response.Status = (int)RequestStatus.StatNoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                #endregion
                #region Check session
                if (CurrentSessionType != SessionTypes.OperatorSession)
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                #endregion

                var session = sessionData;
                // The whole User object from the session is passed, not only its id, unlike the
                // call made by the pending-list endpoint.
                response.OvertimeAnnounces = OvertimeAnnouncesRepository.GetUsersOvertimeAnnounces(session.User);
                response.CanCancelApprovedRequests = TASettings.OvertimeAnnouncesCancelApprovedRequests;
                response.UserId = session.User.Id;
                // The region is looked up for the current moment, so the buttons offered follow
                // the user's region on the day of the call.
                var regionId = RegionsRepository.GetCurrentByUserId(sessionData.User.Id, DateTime.Now);
                // The "OvertimeAnnounce" string picks the overtime-announce buttons from a call
                // that also serves permits.
                response.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, regionId, "OvertimeAnnounce");

                // Access is traced against the session user under the Get_Overtime_Announce_Status
                // service id.
                SaveTraceMessage(ServiceIds.OvertimeAnnounce_Get_Overtime_Announce_Status, TraceAction.Access, typeof(User), session.User.Id);
            }

            return response;
        }

        [HttpPost]
        public OvertimeAnnounceResponse GetOvertimeAnnounceFormData(OvertimeAnnounceRequest request)
        {
            #region Prepare response
            var response = new OvertimeAnnounceResponse();
            #endregion

            using (LockManager.Locker.UpgradableReadLock())
            {
                #region Check license
                if (!CodeksConfigManager.haveLicense((int)LicencedProducts.TA, (int)TALicenseSubtypes.Vacation_Request))
                {
                    response.Status = (int)RequestStatus.StatNoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                #endregion
                #region Check session
                if (CurrentSessionType != SessionTypes.OperatorSession)
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                #endregion

                var session = sessionData;
                response.UserId = session.User.Id;
                var regionId = RegionsRepository.GetCurrentByUserId(sessionData.User.Id, DateTime.Now);
                // Buttons come from the same language and region lookup used by the status and
                // pending endpoints.
                response.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, regionId, "OvertimeAnnounce");
                // The offered lead time is the configured advance days, extended past the editing
                // lock month when that lock reaches further. Example: 2 advance days, today 10
                // June, lock month 30 June gives 2 + (1 July − 12 June = 19) = 21 days. When the
                // lock ends before today plus the advance days, Math.Max keeps the extension at 0.
                response.DaysInAdvance = TASettings.OvertimeAnnouncesDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - DateTime.Today.AddDays(TASettings.OvertimeAnnouncesDaysInAdvance)).TotalDays, 0);

                // This uses the same service id as the status endpoint, so traces of the two
                // endpoints are not told apart by service id.
                SaveTraceMessage(ServiceIds.OvertimeAnnounce_Get_Overtime_Announce_Status, TraceAction.Access, typeof(User), session.User.Id);
            }

            return response;
        }

        [HttpPost]
        public OvertimeAnnounceResponse CancelOvertimeAnnounce(ProcessOvertimeAnnounceRequest request)
        {
            #region Prepare response
            var response = new OvertimeAnnounceResponse();
            #endregion

            using (LockManager.Locker.WriteLock())
            {
                #region Check license
                if (!CodeksConfigManager.haveLicense((int)LicencedProducts.TA, (int)TALicenseSubtypes.Vacation_Request))
                {
                    response.Status = (int)RequestStatus.StatNoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                #endregion
                #region Check session
                if (CurrentSessionType != SessionTypes.OperatorSession)
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                #endregion

                #region Fetch from DB
                var session = sessionData;
                // An id that does not exist and an announce that belongs to someone else both get
                // the same answer, so the caller cannot tell the two cases apart.
                var overtimeAnnounce = OvertimeAnnouncesRepository.Select(request.OvertimeAnnounceId);

                // Check if the overtime announce exits and if the user of the session is allowed to edit it
                if (overtimeAnnounce == null ||
                   (overtimeAnnounce.UserId != session.User.Id && overtimeAnnounce.RequestedBy != session.User.Id))
                {
                    response.Status = (int)RequestStatus.InvalidSearchParametersQuery;
                    response.Message = "Invalid overtime announce ID";
                    return response;
                }

                // The target user is needed for the object lock, the department used to find
                // recipients, and the mail text.
                var user = UsersRepository.GetUser(overtimeAnnounce.UserId);
                if (user == null)
                {
                    response.Status = (int)RequestStatus.InvalidUserId;
                    response.Message = "ta_user_doesnt_exist";
                    response.Translated = false;
                    return response;
                }
                #endregion

                #region User write lock
                // The object lock is taken inside the global write lock and before the
                // transaction, the same order that ProcessOvertimeAnnounce uses.
                using (user.Locker.ObjectWriteLock())
                {
                    // Status updates, recompute and trace share one transaction, and it is only
                    // committed at the end. An early return disposes it uncommitted.
                    using (var tran = DBManager.dbHelper.BeginTransaction())
                    {
                        // By default the trace range is the announce's own dates. Only the
                        // non-deferred Approved branch below widens it.
                        var fromDate = overtimeAnnounce.FromTime.Date;
                        var toDate = overtimeAnnounce.ToTime.Date;
                        // Stays null unless a recompute runs, which keeps the trace without a day
                        // list in every other branch.
                        HashSet<DateTime> deletedDays = null;

                        switch (overtimeAnnounce.Status)
                        {
                            case AnnounceStatus.Waiting:
                                // Announces can be cancelled as long as there is enough time left before the requested time
                                if (overtimeAnnounce.FromTime < DateTime.Today.AddDays(TASettings.OvertimeAnnouncesDaysInAdvanceToCancel))
                                {
                                    // Example: with OvertimeAnnouncesDaysInAdvanceToCancel 1 and
                                    // today 10 June, an announce starting 10 June 20:00 is before
                                    // 11 June 00:00 and is refused, while one starting 11 June
                                    // 08:00 may be cancelled.
                                    response.Status = (int)RequestStatus.RequestAlreadyApproved;
                                    response.Message = "am_overtime_alert_invalid_cancellation";
                                    response.Translated = false;
                                    return response;
                                }

                                // A waiting announce becomes Canceled with the canceller as
                                // processor, and the action flags stored on it are cleared.
                                overtimeAnnounce.Status = AnnounceStatus.Canceled;
                                overtimeAnnounce.ProcessedBy = session.User.Id;
                                overtimeAnnounce.CanCancel = false;
                                overtimeAnnounce.CanApprove = false;
                                overtimeAnnounce.CanReject = false;
                                OvertimeAnnouncesRepository.Update(overtimeAnnounce);
                                break;
                            case AnnounceStatus.Approved:
                                // Is the user allowed to cancel the approved requests?
                                if (!TASettings.OvertimeAnnouncesCancelApprovedRequests)
                                {
                                    // The processor's name comes from concatenating the User
                                    // object into the message, so its text follows that type's
                                    // string conversion.
                                    response.Status = (int)RequestStatus.FunctionalityIsNotAllowed;
                                    response.Message = $"This announce has already been processed by " + UsersRepository.GetUser(overtimeAnnounce.ProcessedBy.Value);
                                    return response;
                                }

                                // Approved announces use the same lead-time rule as waiting ones.
                                if (overtimeAnnounce.FromTime < DateTime.Today.AddDays(TASettings.OvertimeAnnouncesDaysInAdvanceToCancel))
                                {
                                    response.Status = (int)RequestStatus.RequestAlreadyApproved;
                                    response.Message = "am_overtime_alert_invalid_cancellation";
                                    response.Translated = false;
                                    return response;
                                }

                                // An approved announce whose start date falls in a locked editing
                                // period cannot be cancelled, since its worked time could not be
                                // recomputed.
                                if (TAUtils.IsEditingLocked(overtimeAnnounce.UserId, overtimeAnnounce.FromTime))
                                {
                                    response.Status = (int)RequestStatus.RequestAlreadyApproved;
                                    response.Message = "am_overtime_alert_date_locked";
                                    response.Translated = false;
                                    return response;
                                }

                                // When this setting is on, cancelling an approved announce only
                                // moves it to CancellationApproved. No recompute is run and
                                // ProcessedBy is left unchanged.
                                if (TASettings.OvertimeAnnouncesApproveCancellationOfApprovedRequests)
                                {
                                    overtimeAnnounce.Status = AnnounceStatus.CancellationApproved;
                                    OvertimeAnnouncesRepository.Update(overtimeAnnounce);
                                }
                                else
                                {
                                    // Without deferred approval the cancellation takes effect at
                                    // once and is followed by a recompute below.
                                    overtimeAnnounce.Status = AnnounceStatus.Canceled;
                                    overtimeAnnounce.ProcessedBy = session.User.Id;
                                    OvertimeAnnouncesRepository.Update(overtimeAnnounce);

                                    // Recompute the overtime work requests
                                    fromDate = overtimeAnnounce.FromTime.Date.AddDays(-1);
                                    // The recompute range is widened by one day on each side, and
                                    // a locked neighbouring day falls back to the announce's own
                                    // date, the same way as on approval.
                                    toDate = overtimeAnnounce.ToTime.Date.AddDays(1);

                                    if (TAUtils.IsEditingLocked(overtimeAnnounce.UserId, fromDate))
                                    {
                                        fromDate = overtimeAnnounce.FromTime.Date;
                                    }

                                    if (TAUtils.IsEditingLocked(overtimeAnnounce.UserId, toDate))
                                    {
                                        toDate = overtimeAnnounce.ToTime.Date;
                                    }

                                    // SkipManual is true and OverwriteManual and DeleteManual are
                                    // false. This matches the None action given to the trace,
                                    // which GetAbsenceConfirmationActionTranslation turns into the
                                    // skip-manual-changes text.
                                    var recomputeInputInfo = new RecomputeInputInfo
                                    {
                                        CallerSessionData = sessionData,
                                        UserId = overtimeAnnounce.UserId,
                                        StartDay = fromDate,
                                        EndDay = toDate,
                                        SkipManual = true,
                                        OverwriteManual = false,
                                        DeleteManual = false,
                                        CheckMonthLocking = true,
                                        WorktimesNavigator = new TAWorktimesNavigator(overtimeAnnounce.UserId, fromDate, toDate, true, true)
                                    };
                                    // Recompute runs inside the open transaction, so its changes
                                    // are committed or dropped together with the status update.
                                    TAUtils.Recompute(recomputeInputInfo);

                                    // We still have to fetch the overtime announce again since the recompute does not update this object
                                    overtimeAnnounce = OvertimeAnnouncesRepository.Select(overtimeAnnounce.Id);
                                    // The deleted days are read back from the input object after
                                    // Recompute, so that the trace can list only the days that
                                    // kept work time.
                                    deletedDays = recomputeInputInfo.DeletedDays;
                                }
                                break;
                            case AnnounceStatus.CancellationApproved:
                                // Cancelling while in CancellationApproved reverts the announce to
                                // Approved. No recompute runs because worked time was never
                                // recalculated for that state.
                                overtimeAnnounce.Status = AnnounceStatus.Approved;
                                OvertimeAnnouncesRepository.Update(overtimeAnnounce);
                                break;
                            default:
                                // Canceled, Rejected and any other status get the same answer as
                                // an unknown id, before any recipients are looked up or any mail
                                // is sent.
                                response.Status = (int)RequestStatus.InvalidSearchParametersQuery;
                                response.Message = "Invalid overtime announce ID";
                                return response;
                        }

                        // Get the users that need to receive the email
                        var requestedById = overtimeAnnounce.RequestedBy.GetValueOrDefault();
                        // An unset RequestedBy gives 0 here, and that id is passed to GetUser as
                        // it stands.
                        var announceBy = UsersRepository.GetUser(requestedById);

                        // The list is replaced in both branches below. The empty list only serves
                        // as the starting value.
                        var recipients = new List<User>();
                        // Self-announced requests drop the requester from the recipients, but only
                        // when more than one recipient remains. Otherwise the requester is kept so
                        // the list is not left empty.
                        if (requestedById != overtimeAnnounce.UserId)
                        {
                            // When someone else made the announce, the target user's id is passed
                            // as the extra argument, and the requester is not removed afterwards.
                            recipients = UsersRepository.GetRecipients(AdminRight.ObjectTypeEnum.Group_A4, user.DepartmentId, session.User.Id, user.Id);
                        }
                        else
                        {
                            // Here the recipients are looked up without the extra id, and the
                            // requester is removed only when others remain.
                            recipients = UsersRepository.GetRecipients(AdminRight.ObjectTypeEnum.Group_A4, user.DepartmentId, session.User.Id);

                            if (recipients.Count > 1)
                            {
                                recipients.RemoveAll(user => user.Id == requestedById);
                            }
                        }

                        #region Email
                        // Without the isOriginalAnnounceEmail flag, the mail includes a Processed
                        // by line naming the current caller. If recipients is empty, the mail goes
                        // to announceBy.
                        response.SentEmail = SendEmail(overtimeAnnounce, user, announceBy, recipients);
                        #endregion

                        #region Trace
                        // The trace uses the possibly widened range and any deleted days reported
                        // by the recompute.
                        var traceMessage = GetTraceMessage(overtimeAnnounce, AbsenceConfirmationAction.None, fromDate, toDate, deletedDays);
                        SaveTraceMessage(ServiceIds.OvertimeAnnounce_Cancel_Overtime_Announce, TraceAction.Edit, typeof(User), overtimeAnnounce.UserId, traceMessage, ServiceTraceTypes.Error, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);
                        #endregion

                        #region Commit
                        // Commit comes after the mail and the trace, so the stored changes persist
                        // only once both have returned.
                        tran.Commit();
                        #endregion
                    }
                }
                #endregion
            }

            return response;
        }

        [HttpPost]
        public OvertimeAnnounceResponse GetPendingOvertimeAnnounces(OvertimeAnnounceRequest request)
        {
            #region Prepare response
            var response = new OvertimeAnnounceResponse();
            #endregion

            using (LockManager.Locker.UpgradableReadLock())
            {
                #region Check license
                if (!CodeksConfigManager.haveLicense((int)LicencedProducts.TA, (int)TALicenseSubtypes.Vacation_Request))
                {
                    response.Status = (int)RequestStatus.StatNoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                #endregion
                #region Check session
                if (CurrentSessionType != SessionTypes.OperatorSession)
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                #endregion

                #region Fetch from DB
                var session = sessionData;
                // The filter fields are forwarded unchanged in this fixed order, and the filtering
                // itself happens in the repository.
                response.OvertimeAnnounces = OvertimeAnnouncesRepository.GetPendingOvertimeAnnounces(
                    session.User.Id,
                    request.FilterId,
                    request.FilterUser,
                    request.FilterDateRequested,
                    request.FilterDateFrom,
                    request.FilterDateTo,
                    request.FilterTimeFrom,
                    request.FilterTimeTo,
                    request.FilterDuration,
                    request.FilterType,
                    request.FilterRequestedComment,
                    request.FilterProcessedComment,
                    request.FilterNotes,
                    request.filterAnnouncedBy,
                    request.FilterRecipients,
                    request.FilterActions);
                // The response carries the caller's id next to the list.
                response.UserId = session.User.Id;
                var regionId = RegionsRepository.GetCurrentByUserId(sessionData.User.Id, DateTime.Now);
                response.Buttons = TimetablesRepository.GetPermitsOrOvertimeAnnouncesKeypadButtons(sessionData.User.Language, regionId, "OvertimeAnnounce");
                response.CanCancelApprovedRequests = TASettings.OvertimeAnnouncesCancelApprovedRequests;
                #endregion

                // Access is traced against the session user under the
                // Get_Pending_Overtime_Announces service id.
                SaveTraceMessage(ServiceIds.OvertimeAnnounce_Get_Pending_Overtime_Announces, TraceAction.Access, typeof(User), session.User.Id);
            }

            return response;
        }

        [HttpPost]
        public OvertimeAnnounceResponse ProcessOvertimeAnnounce(ProcessOvertimeAnnounceRequest request)
        {
            #region Prepare response
            var response = new OvertimeAnnounceResponse();
            #endregion

            using (LockManager.Locker.WriteLock())
            {
                #region Check license
                if (!CodeksConfigManager.haveLicense((int)LicencedProducts.TA, (int)TALicenseSubtypes.Vacation_Request))
                {
                    response.Status = (int)RequestStatus.StatNoLicense;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                #endregion
                #region Check session
                if (CurrentSessionType != SessionTypes.OperatorSession)
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Invalid session";
                    return response;
                }
                #endregion

                #region Fetch from DB
                var session = sessionData;
                // The announce is loaded without any ownership test. Who may act is decided by the
                // action check below.
                var overtimeAnnounce = OvertimeAnnouncesRepository.Select(request.OvertimeAnnounceId);
                if (overtimeAnnounce == null)
                {
                    response.Status = (int)RequestStatus.InvalidSearchParametersQuery;
                    response.Message = "Invalid overtime announce ID";
                    return response;
                }

                // The target user is needed for the object lock, the department used to find
                // recipients, and the mail text.
                var user = UsersRepository.GetUser(overtimeAnnounce.UserId);
                if (user == null)
                {
                    response.Status = (int)RequestStatus.InvalidUserId;
                    response.Message = "ta_user_doesnt_exist";
                    response.Translated = false;
                    return response;
                }
                #endregion

                // The requested action is compared with AnnounceStatus values, and for valid
                // actions it becomes the stored status.
                var annouceAction = request.Action;
                // Only the user the overtime is assigned to may approve or reject it. Any other
                // action is refused by the switch that follows.
                if (((session.User.Id != overtimeAnnounce.UserId) && (annouceAction == AnnounceStatus.Approved || annouceAction == AnnounceStatus.Rejected)))
                {
                    response.Status = (int)RequestStatus.StatInvalidSession;
                    response.Message = "Only the recepient of the Overtime work request can accept/reject the request";
                    return response;
                }

                switch (annouceAction)
                {
                    case AnnounceStatus.Approved:
                        // Approval is refused when the announce starts in a locked editing period.
                        // Rejection is allowed regardless of locking.
                        if (TAUtils.IsEditingLocked(overtimeAnnounce.UserId, overtimeAnnounce.FromTime))
                        {
                            response.Status = (int)RequestStatus.RequestAlreadyApproved;
                            response.Message = "am_overtime_alert_date_locked";
                            response.Translated = false;
                            return response;
                        }
                        break;
                    case AnnounceStatus.Rejected:
                        break;
                    default:
                        // Any action other than Approved or Rejected, such as Waiting or Canceled,
                        // ends here.
                        response.Status = (int)RequestStatus.InvalidSearchParametersQuery;
                        response.Message = "Invalid processing action";
                        return response;
                }

                // The status is checked after the action, so an invalid action is reported as such
                // even when the announce is no longer waiting.
                if (overtimeAnnounce.Status != AnnounceStatus.Waiting)
                {
                    response.Status = (int)RequestStatus.InvalidSearchParametersQuery;
                    response.Message = "Invalid processing action";
                    return response;
                }

                #region User write lock
                // The user's object lock is taken inside the global write lock, and the
                // transaction is opened inside both. Cancel follows the same order.
                using (user.Locker.ObjectWriteLock())
                {
                    using (var tran = DBManager.dbHelper.BeginTransaction())
                    {
                        #region Approve/Reject
                        // ProcessedAt uses the unrounded current time, unlike RequestedAt on
                        // creation.
                        overtimeAnnounce.ProcessedAt = DateTime.Now;
                        overtimeAnnounce.ProcessedBy = session.User.Id;
                        // The requested action becomes the stored status directly. The switch
                        // above limits it to Approved or Rejected.
                        overtimeAnnounce.Status = request.Action;
                        overtimeAnnounce.ProcessedComment = request.ProcessedComment;
                        OvertimeAnnouncesRepository.Update(overtimeAnnounce);
                        #endregion

                        // Recompute the overtime work requests
                        var fromDate = overtimeAnnounce.FromTime.Date;
                        // For a rejection the trace range stays at the announce's own dates.
                        var toDate = overtimeAnnounce.ToTime.Date;
                        // Stays null for a rejection, so its trace has no day list.
                        HashSet<DateTime> deletedDays = null;

                        // Only Approved has a case, so a rejection skips the recompute entirely.
                        switch (annouceAction)
                        {
                            case AnnounceStatus.Approved:
                                // One day on each side of the approved interval is recomputed, but
                                // a neighbouring day that is locked for editing is left out and
                                // the edge falls back to the announce's own date. Example: 10 May
                                // 22:00 to 11 May 02:00 recomputes 9 to 12 May when nothing is
                                // locked.
                                fromDate = overtimeAnnounce.FromTime.Date.AddDays(-1);
                                toDate = overtimeAnnounce.ToTime.Date.AddDays(1);
                                if (TAUtils.IsEditingLocked(overtimeAnnounce.UserId, fromDate))
                                {
                                    fromDate = overtimeAnnounce.FromTime.Date;
                                }

                                if (TAUtils.IsEditingLocked(overtimeAnnounce.UserId, toDate))
                                {
                                    toDate = overtimeAnnounce.ToTime.Date;
                                }

                                // The flags keep manual changes as they are, matching the None
                                // action passed to the trace.
                                var recomputeInputInfo = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = overtimeAnnounce.UserId,
                                    StartDay = fromDate,
                                    EndDay = toDate,
                                    SkipManual = true,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = true,
                                    WorktimesNavigator = new TAWorktimesNavigator(overtimeAnnounce.UserId, fromDate, toDate, true, true)
                                };
                                // Recompute runs inside the open transaction that already holds
                                // the status update.
                                TAUtils.Recompute(recomputeInputInfo);

                                // We still have to fetch the overtime announce again since the recompute does not update this object
                                overtimeAnnounce = OvertimeAnnouncesRepository.Select(overtimeAnnounce.Id);
                                // These are the days the recompute reports as deleted, which
                                // GetTraceMessage leaves out of its day list.
                                deletedDays = recomputeInputInfo.DeletedDays;
                                break;
                        }

                        // Get the users that need to receive the email
                        var requestedById = overtimeAnnounce.RequestedBy.GetValueOrDefault();
                        var announceBy = UsersRepository.GetUser(requestedById);

                        var recipients = new List<User>();
                        // When someone else made the announce, requestedById is passed as the
                        // extra argument and the list is not filtered.
                        if (requestedById != overtimeAnnounce.UserId)
                        {
                            recipients = UsersRepository.GetRecipients(AdminRight.ObjectTypeEnum.Group_A4, user.DepartmentId, session.User.Id, requestedById);
                        }
                        else
                        {
                            // For a self-made announce the recipients are looked up without an
                            // extra id, and the requester is dropped only when others remain.
                            recipients = UsersRepository.GetRecipients(AdminRight.ObjectTypeEnum.Group_A4, user.DepartmentId, session.User.Id);

                            if (recipients.Count > 1)
                            {
                                recipients.RemoveAll(user => user.Id == requestedById);
                            }
                        }

                        #region Email
                        // The mail states the new status and names the caller in its Processed by
                        // line.
                        response.SentEmail = SendEmail(overtimeAnnounce, user, announceBy, recipients);
                        #endregion

                        #region Trace
                        var traceMessage = GetTraceMessage(overtimeAnnounce, AbsenceConfirmationAction.None, fromDate, toDate, deletedDays);
                        SaveTraceMessage(ServiceIds.OvertimeAnnounce_Process_Overtime_Announce, TraceAction.Edit, typeof(User), overtimeAnnounce.UserId, traceMessage, ServiceTraceTypes.Error, overtimeAnnounce.FromTime, overtimeAnnounce.ToTime);
                        #endregion

                        // Commit comes after the mail and the trace, so the decision and the
                        // recompute persist only once both have returned.
                        tran.Commit();
                    }
                }
                #endregion
            }

            return response;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Builds an HTML mail about the announce for each group of recipients sharing both
        /// language and whether they are the target user, and sends each group one mail. The
        /// setting read first can turn mailing off. requestedBy receives the mail only when no
        /// other recipient is given. The return value is always true.
        /// </summary>
        private bool SendEmail(OvertimeAnnounce overtimeAnnounce, User user, User requestedBy, List<User> recipients, bool isOriginalAnnounceEmail = false)
        {
            // Check if e-mailing is enabled
            var doSendEmail = SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true);
            // The setting defaults to true when it is absent, so mail is sent unless the setting
            // is turned off.
            if (!doSendEmail)
            {
                // When mailing is disabled this still reports success, as does the normal path, so
                // the result never signals a failure.
                return true;
            }

            // With no recipients, the mail goes to the announcer instead. This adds to the
            // caller's list.
            if (recipients.Count == 0)
            {
                // Because this adds to the caller's list, the caller sees the added user in the
                // list afterwards.
                recipients.Add(requestedBy);
            }

            // Get the keypad button
            var keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(overtimeAnnounce.KeyCode);
            // The suffix is " - " plus the button text, or empty when the key code has no button.
            // It is used in both the subject and the key line.
            var keypadButtonStr = keypadButton is null ? string.Empty : " - " + keypadButton.ButtonText;

            // Check if we need to strip the links
            var doNotSendLinks = SettingsRepository.GetValue("mail_do_not_send_links", false);

            // Group recepients by language
            foreach (var recipientsByLanguage in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language)))
            {
                // The grouping key pairs "is the target user" with the language. This gives the
                // target user a mail of their own with a different link, even when a manager
                // shares their language. Example: a target user and two managers using the same
                // language give two mails.
                var language = CodeksConfigManager.codeksDefaultLanguage;
                // A recipient with no language falls back to the system default language.
                if (!string.IsNullOrEmpty(recipientsByLanguage.Key.Item2))
                {
                    language = recipientsByLanguage.Key.Item2;
                }

                // The subject is the translated title, the button suffix and the target user's
                // name in parentheses.
                var mailSubject = TranslationManager.Translate("am_overtime_request_overtime", "Request overtime work", language) + keypadButtonStr + " (" + user.LastAndFirstName + ")";
                // The opening line names the target user and requestedBy as the one who assigned
                // the work, and ends with two HTML line breaks.
                var mailMessage = $"{TranslationManager.Translate("mm_user", "user", language)} {user.LastAndFirstName} {TranslationManager.Translate("am_overtime_has_been_assigned", "has been assigned overtime work", language)} ({TranslationManager.Translate("am_overtime_assigned_by", "assigned by", language)} {requestedBy.LastAndFirstName}).<br><br>";

                // Minutes are split into hours and remainder. Example: 135 gives "2h 15min".
                var hours = overtimeAnnounce.Duration / 60;
                var minutes = overtimeAnnounce.Duration % 60;
                var durationFormatted = hours.ToString() + "h " + minutes.ToString() + "min";
                mailMessage += TranslationManager.Translate("am_overtime_work_duration", "Work duration", language) + ": " + durationFormatted + "<br>";
                // Both times use the "g" format of the thread's current culture, not the
                // recipient's language.
                mailMessage += TranslationManager.Translate("mm_from", "from", language) + " " + overtimeAnnounce.FromTime.ToString("g") + " " + TranslationManager.Translate("mm_to", "to", language) + " " + overtimeAnnounce.ToTime.ToString("g") + "<br>";
                
                // The key line appears only for a positive key code. Zero means no key code was
                // chosen.
                if (overtimeAnnounce.KeyCode > 0)
                {
                    mailMessage += TranslationManager.Translate("am_permit_exit_reason", "Type of absence", language) + ": " + overtimeAnnounce.KeyCode + keypadButtonStr + "<br>";
                }

                if (!string.IsNullOrWhiteSpace(overtimeAnnounce.RequestedComment))
                {
                    // Comments are HTML-encoded because the body is sent as HTML.
                    mailMessage += TranslationManager.Translate("am_permit_comment", "Comment", language) + ": " + WebUtility.HtmlEncode(overtimeAnnounce.RequestedComment) + "<br>";
                }

                // The Announced by name comes from the stored RequestedBy, looked up again here,
                // rather than from the requestedBy parameter.
                var announceBy = UsersRepository.GetUser((int)overtimeAnnounce.RequestedBy);
                if((int)overtimeAnnounce.RequestedBy == user.Id)
                {
                    mailMessage += TranslationManager.Translate("am_announced_by", "Announced by", language) + ": " + user.LastAndFirstName + "<br>";
                }
                else
                {
                    mailMessage += TranslationManager.Translate("am_announced_by", "Announced by", language) + ": " + announceBy.LastAndFirstName + "<br>";
                    mailMessage += TranslationManager.Translate("am_announced_for", "Announced for", language) + ": " + user.LastAndFirstName + "<br>";
                }

                mailMessage += "<br>";
                // The status label comes from a key built from the status's DeclaredName() in
                // lower case, with "?" as the fallback.
                mailMessage += TranslationManager.Translate("am_permit_status", "Status", language) + ": " + TranslationManager.Translate("am_stat_" + overtimeAnnounce.Status.DeclaredName().ToLower(), "?", language) + "<br>";
                
                if (!isOriginalAnnounceEmail)
                {
                    // The processor named here is always the current caller, read from the
                    // session.
                    mailMessage += TranslationManager.Translate("am_processed_by", "Processed by", language) + ": " + this.sessionData.LastAndFirstName + "<br>";
                }

                // The processor's comment is encoded like the requested comment and appears only
                // when it is not blank.
                if (!string.IsNullOrWhiteSpace(overtimeAnnounce.ProcessedComment))
                {
                    mailMessage += TranslationManager.Translate("am_permit_comment", "Comment", language) + ": " + WebUtility.HtmlEncode(overtimeAnnounce.ProcessedComment) + "<br>";
                }

                mailMessage += "<br>";

                // Add the link
                if (doNotSendLinks)
                {
                    // When links are turned off, a translated plain line replaces the link.
                    mailMessage += TranslationManager.Translate("csm_edit_absence_permission", "Edit absence permission in Codeks application.", language) + "<br>";
                }
                else if (recipientsByLanguage.Key.Item1)
                {
                    // The target user's group gets a link to their own overtime list on ServerURL.
                    // Every other group gets a link to the pending list carrying the announce id.
                    mailMessage += $"<a href=\"{TASettings.ServerURL}/addons/overtimeannounces/showovertimes.html\">{TranslationManager.Translate("am_menu_request_overtime", "Overtime work request", language)}</a><br>";
                }
                else
                {
                    mailMessage += $"<a href=\"{TASettings.ServerURL}/addons/overtimeannounces/showpendingovertimes.html?id={overtimeAnnounce.Id}\">" + TranslationManager.Translate("am_menu_request_overtime", "Overtime work request", language) + "</a><br>";
                }

                mailMessage += "<br>" +
                    TranslationManager.Translate("csm_this_is_an_automated_message", "This is an automated message, please do not reply to it.", language);

                // A debug-level log line records the target user and the announce id for each mail
                // sent.
                log.LogMessage(Message.Debug3, $"Sending email for {user}.", $"Id = {overtimeAnnounce.Id}");

                // All addresses in the group receive the same mail in one Send call.
                MailManager.Send(null, recipientsByLanguage.Select(u => u.Email), mailSubject, mailMessage, true);
            }

            // Assume the method always succeeds
            return true;
        }

        /// <summary>
        /// Builds the trace text: the status label, the keypad button text or the raw key code, and
        /// the start and end times, all joined with spaces. A list of the days that kept work time
        /// is appended only after a recompute that reported deleted days. Labels always use the
        /// system default language.
        /// </summary>
        private static string GetTraceMessage(OvertimeAnnounce overtimeAnnounce, AbsenceConfirmationAction confirmationAction, DateTime dateFrom, DateTime dateTo, HashSet<DateTime> deletedDays)
        {
            // A single space joins the parts. The day list added later uses commas instead.
            var traceSeparator = " ";
            // The status label is translated from the "am_permit_" key prefix, not the "am_stat_"
            // prefix used in mails.
            var traceMessage = string.Join(traceSeparator, new string[]
            {
                TranslationManager.Translate("am_permit_" + overtimeAnnounce.Status.DeclaredName().ToLower(), CodeksConfigManager.codeksDefaultLanguage),
                TimetablesRepository.GetKeypadButtonByKeyCode(overtimeAnnounce.KeyCode)?.ToString() ?? overtimeAnnounce.KeyCode.ToString(),
                TranslationManager.Translate("mm_from", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                overtimeAnnounce.FromTime.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern),
                TranslationManager.Translate("mm_to", CodeksConfigManager.codeksDefaultLanguage).ToLower(),
                overtimeAnnounce.ToTime.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern),                
            });

            // A null deletedDays makes this comparison false, so the day list is only appended
            // after a recompute that reported deleted days. When every day in the range was
            // deleted, Count equals the day span and nothing is appended. Example: dateFrom 1 May,
            // dateTo 3 May gives 3 days; with 1 deleted day, the two remaining days are listed.
            if (deletedDays?.Count < ((dateTo.Date - dateFrom.Date).Days + 1))
            {
                // Days run from dateFrom to dateTo inclusive, and deleted ones are skipped.
                var workTimeDays = new List<DateTime>();
                for (DateTime day = dateFrom.Date; day <= dateTo.Date; day = day.AddDays(1))
                    if (!deletedDays.Contains(day))
                        workTimeDays.Add(day);

                // The action text appears only together with the day list. None falls into the
                // default branch and gives the skip-manual-changes text.
                traceMessage += ", " + GetAbsenceConfirmationActionTranslation(confirmationAction);

                // Dates are formatted with the configured short date pattern, so the list shows
                // days without times.
                traceMessage += ": " + string.Join(", ", workTimeDays.Select(d => d.ToString(Fentevo.Application.Managers.CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
            }

            return traceMessage;
        }

        /// <summary>
        /// Maps the action to a translated label in the default language. SkipManualChanges and any
        /// action not listed, including None, share the skip-manual-changes text.
        /// </summary>
        private static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction)
        {
            switch (confirmationAction)
            {
                case AbsenceConfirmationAction.OverwriteManualChanges:
                    return TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage);

                case AbsenceConfirmationAction.ResetManualChanges:
                    return TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage);

                case AbsenceConfirmationAction.SkipManualChanges:
                default:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
            }
        }
        #endregion
    }
}
