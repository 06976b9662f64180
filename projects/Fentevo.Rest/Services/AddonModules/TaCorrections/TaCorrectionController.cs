/*
 * Serves a time-attendance correction workflow over HTTP: employees or their managers list users
 * and possible addressees, file a request that adds, changes or removes clock events on one day,
 * and approvers approve, reject or cancel it. Every action first runs CheckLicenseAndSession under
 * a lock from LockManager, which is a shared lock for the read actions and an exclusive lock for
 * Request and Process. Request validates each detail line, stores the correction as waiting and
 * mails the recipients. Process moves a stored correction to a new status, stamps who processed it
 * and recomputes worktimes around the day inside one transaction. Both write paths then mail the
 * recipients through SendEmail and log a trace through the SaveTraceMessage overloads.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using static Fentevo.Domain.Timetable;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLibEX;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.TA;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Fentevo.DAL;
using Fentevo.Application;
using Fentevo.Application.TA.DataTypes;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    /// <summary>
    /// Each public action is reached by POST at Addon/TaCorrections/ followed by the method name.
    /// On every failure path the action sets a status and message on the response object and
    /// returns it, so callers must read the response status rather than rely on HTTP errors.
    /// </summary>
    [ApiController]
    [Route("Addon/TaCorrections/[action]")]
    public class TaCorrectionController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Passes this controller's type and the context accessor to the base class, which supplies
        /// sessionData, userACL, the repositories and the trace helper used below.
        /// </summary>
        public TaCorrectionController(IHttpContextAccessor httpContextAccessor) : base(typeof(TaCorrectionController), httpContextAccessor) { }



        /// <summary>
        /// Lists the employees whose corrections the session user may file, each trimmed to id,
        /// names and the card-protected flag.
        /// </summary>
        [HttpPost]
        public AddonTaCorrectionsResponse GetUsers(AddonTaCorrectionsRequest request)
        {
            // The read lock is held for the whole call, so the license check, the query and the
            // trace all see one consistent state.
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now,
                    SessionTypes.User))
                    return response;

                // ReSharper disable once PossibleInvalidOperationException
                response.Users = UsersRepository
                    .GetUsersForDepartmentManager(
                        sessionData.User.Id,
                        true,
                        ObjectTypeEnum.UserTimeAttendance)
                    .Where(u => u.IsTimeAttendance)
                    .Select(u => new MinimalUser(
                        u.Id,
                        u.Firstname,
                        u.Lastname,
                        u.CardProtected))
                    .ToList();

                // The trace records the session user as the subject, since no single employee is
                // being read.
                SaveTraceMessage(ServiceIds.PreloadTaCorrectionsGetUsers, TraceAction.Show, typeof(User),
                    sessionData.User.Id);
                return response;
            }
        }



        /// <summary>
        /// Lists the people a correction for request.UserId can be addressed to, so a client can
        /// offer a third addressee before calling Request.
        /// </summary>
        [HttpPost]
        public AddonTaCorrectionsResponse GetAddressees(AddonTaCorrectionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now,
                    SessionTypes.User))
                    return response;

                // An unknown id gives an object-not-found response instead of an exception further
                // down.
                User user = UsersRepository.GetUser(request.UserId);

                if (user == null)
                {
                    response.SetMessageObjectNotFound((int) ServiceResponseCodes.ObjectNotFound, nameof(User),
                        request.UserId);
                    return response;
                }

                // The caller may look up addressees for their own record, or for anyone in a
                // department where they hold Manage on time attendance.
                if (!IsSessionUser(user.Id) &&
                    !userACL.HasRight(ObjectTypeEnum.UserTimeAttendance, ActionsEnum.Manage, user.DepartmentId.ToString()
                    ))
                {
                    response.SetMessageInsufficientRights((int) ServiceResponseCodes.InsufficientRights,
                        ObjectTypeEnum.UserTimeAttendance.ToString(), ActionsEnum.Manage.ToString(),
                        user.DepartmentId.ToString());
                    return response;
                }

                // Candidates are the users with the correction-process right for the employee's
                // department; the employee is removed so they cannot be their own approver.
                response.Addressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TaCorrectionProcess,
                        user.DepartmentId)
                    .Where(u => u.Id != user.Id)
                    .Select(u => new MinimalUser(
                        u.Id,
                        u.Firstname,
                        u.Lastname))
                    .ToList();

                SaveTraceMessage(ServiceIds.PreloadTaCorrectionsGetAddressees, TraceAction.Show, typeof(User),
                    user.Id);
                return response;
            }
        }



        /// <summary>
        /// Returns the session user's own corrections from a history window that ends today.
        /// </summary>
        [HttpPost]
        public AddonTaCorrectionsResponse GetStatus(AddonTaCorrectionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now,
                        SessionTypes.User)) return response;

                // The window starts on the first day of the current month, moved back by the
                // history setting. Example: today on 15 April with the setting at 2 gives 1
                // February through 15 April.
                DateTime fromDate = DateTimeUtils.GetFirstDayOfMonth(now)
                    .AddMonths(-TASettings.TaLimitUserTAHistory);
                DateTime toDate = now.Date;

                response.TaCorrections =
                    TaCorrectionsRepository.GetTaCorrections(sessionData.User.Id, fromDate, toDate);
                SaveTraceMessage(ServiceIds.PreloadTaCorrectionsGetStatus, TraceAction.Show, typeof(User),
                    sessionData.User.Id);
                return response;
            }
        }

        /// <summary>
        /// Returns corrections waiting for the session user to act on, narrowed by the client's
        /// filters; the repository decides which rows count as pending.
        /// </summary>
        [HttpPost]
        public AddonTaCorrectionsResponse GetPending(TaCorrectionFilters filters)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now,
                    SessionTypes.User))
                    return response;

                response.TaCorrections =
                    TaCorrectionsRepository.GetPendingTaCorrections(sessionData.User.Id, filters);
                SaveTraceMessage(ServiceIds.PreloadTaCorrectionsGetPending, TraceAction.Show, typeof(User),
                    sessionData.User.Id);
                return response;
            }
        }
        
        /// <summary>
        /// Files a new correction for one day under the exclusive lock, then sends the notification
        /// mails. The checks run in a fixed order: employee, rights, third addressee, recipients,
        /// day, duplicates and then each detail line. The first failure returns at once and nothing
        /// is stored.
        /// </summary>
        [HttpPost]
        public AddonTaCorrectionsResponse Request(AddonTaCorrectionsRequest request)
        {
            // The write lock spans validation and insert, so two requests for the same day cannot
            // both pass the duplicate check below.
            using (LockManager.Locker.WriteLock())
            {
                if (!CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now,
                    SessionTypes.User))
                    return response;

                // Resolves the employee the correction is for; the caller may file for themselves
                // or for a managed employee.
                User user = UsersRepository.GetUser(request.UserId);

                if (user == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound, nameof(User),
                        request.UserId);
                    return response;
                }

                // Same rule as in GetAddressees: filing for oneself needs no right, filing for
                // someone else needs Manage on time attendance in that person's department.
                if (!IsSessionUser(user.Id) &&
                    !userACL.HasRight(ObjectTypeEnum.UserTimeAttendance, ActionsEnum.Manage, user.DepartmentId.ToString()
                    ))
                {
                    response.SetMessageInsufficientRights((int)ServiceResponseCodes.InsufficientRights,
                        ObjectTypeEnum.UserTimeAttendance.ToString(), ActionsEnum.Manage.ToString(),
                        user.DepartmentId.ToString());
                    return response;
                }
                
                // An optional third addressee must hold Manage on the correction process in the
                // employee's department, or the request is refused before anything is read about
                // the day.
                if (request.ThirdAddresseeId != null && !UsersRepository.HasRight(request.ThirdAddresseeId.Value, ObjectTypeEnum.TaCorrectionProcess, ActionsEnum.Manage, user.DepartmentId))
                {
                    response.SetMessageInsufficientRights((int)ServiceResponseCodes.InsufficientRights,
                        ObjectTypeEnum.TaCorrectionProcess.ToString(), ActionsEnum.Manage.ToString(),
                        user.DepartmentId.ToString());
                    return response;
                }

                
                // Gathers the users who will be mailed about the new request; 0 is passed as the
                // third addressee when none was given.
                List<User> recipients =
                    UsersRepository.GetRecipients(ObjectTypeEnum.TaParameterDefine, user.DepartmentId, sessionData.User.Id,
                        user.Id, request.ThirdAddresseeId ?? 0);

                // With nobody to mail, the request is refused with the untranslated key and code
                // -7 instead of being stored unseen.
                if (recipients.Count == 0)
                {
                    response.SetMessage(-7, "csm_no_addressee_selected", false);
                    return response;
                }
                
                // The day must be editable, must be a pure date at midnight, and must fall between
                // today shifted by the days-in-advance setting and today itself. The setting is
                // added to today, so only a zero or negative value leaves any day open. Example: a
                // setting of -5 and today on the 20th accepts days 15 through 20.
                if (TAUtils.IsEditingLocked(user.Id, request.StartDay) ||
                    request.StartDay.TimeOfDay != TimeSpan.Zero ||
                    request.StartDay < now.Date.AddDays(TASettings.TaCorrectionsDaysInAdvance) ||
                    request.StartDay > now.Date)
                {
                    response.SetMessageArgumentOutOfRange((int) ServiceResponseCodes.InvalidArgument, nameof(request.StartDay),
                        request.StartDay);

                    return response;
                }
                
                // Any correction already waiting or approved for this employee on this day blocks
                // a new one; rejected or cancelled ones do not.
                List<TaCorrection> taCorrections = TaCorrectionsRepository.GetTaCorrections(user.Id,
                    request.StartDay, request.StartDay, AnnounceStatus.WaitingForConfirmation, AnnounceStatus.Approved);

                if (taCorrections.Count > 0)
                {
                    // The message is built from three translated parts, the correction word, the
                    // date in short format and the already-exists phrase, rather than from a
                    // single key.
                    response.Status = (int) ServiceResponseCodes.TaCorrectionRequestAlreadyExits;
                    response.AddMessagePart(new MessageToTranslate("ta_correction"));
                    response.AddMessagePart(new MessageToTranslate(request.StartDay.ToString(
                        CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
                    response.AddMessagePart(new MessageToTranslate("csm_already_exist"));
                    return response;
                }
                
                // A request with no detail lines is treated as missing its details.
                if (request.Details == null || request.Details.Count == 0)
                {
                    response.SetMessageObjectNotFound((int) ServiceResponseCodes.ObjectNotFound,
                        nameof(request.Details), null);
                    return response;
                }
                
                // Each detail is checked and partly filled in on the server; fields set here are
                // stored as they are when the correction is inserted.
                foreach (var taCorrectionDetail in request.Details)
                {
                    // Each detail line must carry the same correction id as the request itself.
                    if (taCorrectionDetail.TaCorrectionId != request.Id)
                    {
                        response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                            nameof(taCorrectionDetail.TaCorrectionId),
                            taCorrectionDetail.TaCorrectionId);
                        return response;
                    }

                    // Stays null unless the line refers to an existing event; the Update branch
                    // below reads it only after requiring OldHardwareEventId, so it is set by
                    // then.
                    HardwareEvent hardwareEvent = null;

                    if (taCorrectionDetail.OldHardwareEventId != null)
                    {
                        hardwareEvent = HardwareEventsRepository.Select(taCorrectionDetail.OldHardwareEventId.Value);
                        
                        if (hardwareEvent == null)
                        {
                            response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound,
                                nameof(HardwareEvent),
                                taCorrectionDetail.OldHardwareEventId);
                            return response;
                        }

                        // An existing event must belong to the employee.
                        if (hardwareEvent.UserId != user.Id)
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(taCorrectionDetail.OldHardwareEventId),
                                taCorrectionDetail.OldHardwareEventId);
                            return response;
                        }
                        
                        // The event must lie in the working day for StartDay: from StartDay plus
                        // NewDay, inclusive, to the next day plus NightWorkNewDay, exclusive.
                        // Example: NewDay 00:00 and NightWorkNewDay 06:00 for 5 March accept 5
                        // March 00:00 up to, but not including, 6 March 06:00.
                        if (hardwareEvent.EventTime < request.StartDay.Add(TASettings.NewDay) ||
                            hardwareEvent.EventTime >= request.StartDay.AddDays(1)
                                .Add(TASettings.NightWorkNewDay))
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(taCorrectionDetail.OldHardwareEventId),
                                taCorrectionDetail.OldHardwareEventId);
                            
                            return response;
                        }

                        // An event already named by any stored correction detail cannot be named
                        // again, so two corrections never act on the same clock event.
                        List<TaCorrectionDetail> hardwareEventDetails = TaCorrectionsRepository.SelectDetails(hardwareEvent);

                        if (hardwareEventDetails.Count > 0)
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(taCorrectionDetail.OldHardwareEventId),
                                taCorrectionDetail.OldHardwareEventId);
                            return response;
                        }
                    }

                    // New event ids are filled in later by the approval step, so a request may not
                    // set one.
                    if (taCorrectionDetail.NewHardwareEventId != null)
                    {
                        response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                            nameof(taCorrectionDetail.NewHardwareEventId),
                            taCorrectionDetail.NewHardwareEventId);
                        return response;
                    }

                    // A given place must exist; its full name is copied onto the line so the
                    // stored correction can show it without a lookup.
                    if (taCorrectionDetail.PlaceId != null)
                    {
                        Place place = PlacesRepository.GetPlace(taCorrectionDetail.PlaceId.Value);

                        if (place == null)
                        {
                            response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound,
                                nameof(Place),
                                taCorrectionDetail.PlaceId);
                            return response;
                        }
                        
                        taCorrectionDetail.PlaceName = place.GetFullName();
                    }

                    // A key code of 0 means no keypad button; any other code must match a known
                    // button.
                    if (taCorrectionDetail.KeyCode != 0)
                    {
                        KeypadButton keypadButton =
                            TimetablesRepository.GetKeypadButtonByKeyCode(taCorrectionDetail.KeyCode);

                        if (keypadButton == null)
                        {
                            response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound,
                                nameof(KeypadButton),
                                taCorrectionDetail.KeyCode);
                            return response;
                        }
                    }

                    // A card number must be one of the employee's cards for StartDay as returned
                    // by GetCardsForUser, so a correction cannot book an event on a card the
                    // employee does not hold.
                    if (!string.IsNullOrEmpty(taCorrectionDetail.CardNumber))
                    {
                        List<UserCard> userCards = UsersRepository.GetCardsForUser(user, request.StartDay, true);

                        if (!userCards.Any(uc => uc.Card == taCorrectionDetail.CardNumber))
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(taCorrectionDetail.CardNumber),
                                taCorrectionDetail.CardNumber);
                            return response;
                        }
                    }

                    // The action decides which fields the line needs and which ones the server
                    // overwrites; an unknown action rejects the request.
                    switch (taCorrectionDetail.Action)
                    {
                        // An insert creates a new event, so it must not point at an old one, and
                        // its time must fall in the same working-day window used for existing
                        // events above.
                        case TaCorrectionDetailAction.Insert:
                            if (taCorrectionDetail.OldHardwareEventId != null)
                            {
                                response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                    nameof(taCorrectionDetail.OldHardwareEventId),
                                    taCorrectionDetail.OldHardwareEventId);
                                return response;
                            }

                            if (taCorrectionDetail.EventTime < request.StartDay.Add(TASettings.NewDay) ||
                                taCorrectionDetail.EventTime >= request.StartDay.AddDays(1).Add(TASettings.NightWorkNewDay))
                            {
                                response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                    nameof(taCorrectionDetail.EventTime),
                                    taCorrectionDetail.EventTime);
                                return response;
                            }
                            break;

                        // An update must point at an existing event. Its place, card and time are
                        // then copied from that event, which replaces any values the client sent
                        // for them; only the key code and other fields remain from the client.
                        case TaCorrectionDetailAction.Update:
                            if (taCorrectionDetail.OldHardwareEventId == null)
                            {
                                response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                    nameof(taCorrectionDetail.OldHardwareEventId),
                                    null);
                                return response;
                            }

                            // A place id of 0 on the event means it has no place, so the line's
                            // place is cleared and not looked up.
                            if (hardwareEvent.PlaceId == 0)
                            {
                                taCorrectionDetail.PlaceId = null;
                                taCorrectionDetail.PlaceName = null;
                            }
                            else
                            {
                                Place place = PlacesRepository.GetPlace(hardwareEvent.PlaceId);

                                // The event's place must still exist, so the copied place id
                                // always refers to a real place.
                                if (place == null)
                                {
                                    response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound, 
                                        nameof(Place),
                                        hardwareEvent.PlaceId);
                                    return response;
                                }
                                
                                taCorrectionDetail.PlaceId = hardwareEvent.PlaceId;
                                taCorrectionDetail.PlaceName = hardwareEvent.PlaceName;
                            }
                            
                            taCorrectionDetail.CardNumber = hardwareEvent.UserToken;
                            taCorrectionDetail.EventTime = hardwareEvent.EventTime;
                            break;

                        // A delete only needs the old event id; all descriptive fields are cleared
                        // and the time is set to DateTime.MinValue, so nothing from the client is
                        // stored for them.
                        case TaCorrectionDetailAction.Delete:
                            if (taCorrectionDetail.OldHardwareEventId == null)
                            {
                                response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                    nameof(taCorrectionDetail.OldHardwareEventId),
                                    null);
                                return response;
                            }

                            taCorrectionDetail.PlaceId = null;
                            taCorrectionDetail.PlaceName = null;
                            taCorrectionDetail.KeyCode = 0;
                            taCorrectionDetail.CardNumber = null;
                            taCorrectionDetail.EventTime = DateTime.MinValue;
                            break;

                        // Any action value outside the three handled cases is refused.
                        default:
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(taCorrectionDetail.Action),
                                taCorrectionDetail.Action);
                            return response;
                    }
                }

                // The correction starts as waiting for confirmation. Employee and requester names
                // are copied onto it, so the record still shows them later without looking the
                // users up again.
                TaCorrection taCorrection = new TaCorrection()
                {
                    UserId = user.Id,
                    Lastname = user.Lastname,
                    Firstname = user.Firstname,
                    ThirdAddresseeId = request.ThirdAddresseeId,
                    StartDay = request.StartDay,
                    Status = AnnounceStatus.WaitingForConfirmation,

                    RequestedBy = sessionData.User.Id,
                    RequestedLastname = sessionData.User.Lastname,
                    RequestedFirstname = sessionData.User.Firstname,
                    RequestedAt = now,
                    RequestedComment = request.Comment,
                    RequestedRecipients = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m))
                        .Truncate(255),

                    Details = request.Details
                };

                // The check spans the day before and the day after, because work on a night shift
                // can cross into the neighbouring days.
                DateTime overlappingDatesBefore = taCorrection.StartDay.AddDays(-1);
                DateTime overlappingDatesAfter = taCorrection.StartDay.AddDays(1);

                // A neighbouring day whose editing is locked is dropped from the span by
                // collapsing that end onto StartDay; the same applies to the day after.
                if (TAUtils.IsEditingLocked(taCorrection.UserId, overlappingDatesBefore))
                    overlappingDatesBefore = taCorrection.StartDay;

                if (TAUtils.IsEditingLocked(taCorrection.UserId, overlappingDatesAfter))
                    overlappingDatesAfter = taCorrection.StartDay;

                // The navigator loads worktimes for the span; the same instance answers whether
                // any event named by this correction is already used there.
                TAWorktimesNavigator worktimesNavigator = new TAWorktimesNavigator(taCorrection.UserId,
                    overlappingDatesBefore,
                    overlappingDatesAfter, true, true);
                
                // When events named by the correction are already in use in those worktimes, the
                // request is refused before it is stored.
                if (worktimesNavigator.CheckEventsInUse(taCorrection, overlappingDatesBefore,
                    overlappingDatesAfter))
                {
                    response.SetMessage((int) ServiceResponseCodes.TaCorrectionEventsAreInUse,
                        "ta_correction_events_in_use",
                        false);
                    return response;
                }
                
                // The correction is stored before mailing, so the mail can include its id in the
                // link.
                TaCorrectionsRepository.Insert(taCorrection);
                // The last argument marks this as the first announcement, which leaves out the
                // processed-by line in the mail.
                response.SentEmail = SendEmail(taCorrection, user, recipients, true);
                response.Recipients = taCorrection.RequestedRecipients;

                // Uses the overload below, which writes status and date into the trace notes.
                SaveTraceMessage(ServiceIds.PreloadTaCorrectionsRequest, taCorrection);
                return response;
            }
        }



        /// <summary>
        /// Moves a stored correction to the status in request.Status. Waiting corrections may be
        /// approved, rejected or cancelled. Approved ones may only be cancelled, and corrections in
        /// any other state are refused. All checks finish before the transaction starts, so a
        /// refused call changes nothing.
        /// </summary>
        [HttpPost]
        public AddonTaCorrectionsResponse Process(AddonTaCorrectionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                // Unlike the other actions, admin sessions are accepted here, but the branches
                // below only let them cancel approved corrections.
                if (!CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now,
                    SessionTypes.User, SessionTypes.Admin))
                    return response;

                TaCorrection taCorrection = TaCorrectionsRepository.Select(request.Id);

                if (taCorrection == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound,
                        nameof(TaCorrection),
                        request.Id);
                    return response;
                }

                User user = UsersRepository.GetUser(taCorrection.UserId);

                if (user == null)
                {
                    response.SetMessageObjectNotFound((int)ServiceResponseCodes.ObjectNotFound, nameof(User),
                        taCorrection.UserId);
                    return response;
                }

                // Same span as in Request: the day before and the day after, with each end
                // collapsed onto StartDay when that day is locked. The span drives both the in-use
                // checks and the recompute range below.
                DateTime overlappingDatesBefore = taCorrection.StartDay.AddDays(-1);
                DateTime overlappingDatesAfter = taCorrection.StartDay.AddDays(1);

                if (TAUtils.IsEditingLocked(taCorrection.UserId, overlappingDatesBefore))
                    overlappingDatesBefore = taCorrection.StartDay;

                if (TAUtils.IsEditingLocked(taCorrection.UserId, overlappingDatesAfter))
                    overlappingDatesAfter = taCorrection.StartDay;

                TAWorktimesNavigator worktimesNavigator = new TAWorktimesNavigator(taCorrection.UserId,
                    overlappingDatesBefore,
                    overlappingDatesAfter, true, true);
                
                switch (taCorrection.Status)
                {
                    case AnnounceStatus.WaitingForConfirmation:
                        // Admin sessions may not decide waiting corrections; only user sessions
                        // can.
                        if (IsAdminSession())
                        {
                            response.SetMessageInvalidSession((int)ServiceResponseCodes.InvalidSession);
                            return response;
                        }

                        switch (request.Status)
                        {
                            case AnnounceStatus.Approved:
                            case AnnounceStatus.Rejected:
                                // These checks only apply to approval; a rejection changes no
                                // worktimes and needs none of them.
                                if (request.Status == AnnounceStatus.Approved)
                                {
                                    // At most one approved correction may exist per employee and
                                    // day. The correction being processed is still waiting, so it
                                    // is not among the rows found here.
                                    List<TaCorrection> taCorrections = TaCorrectionsRepository.GetTaCorrections(user.Id,
                                        taCorrection.StartDay, taCorrection.StartDay, AnnounceStatus.Approved);

                                    if (taCorrections.Count > 0)
                                    {
                                        response.Status = (int)ServiceResponseCodes.TaCorrectionRequestAlreadyExits;
                                        response.AddMessagePart(new MessageToTranslate("ta_correction"));
                                        response.AddMessagePart(new MessageToTranslate(taCorrection.StartDay.ToString(
                                            CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)));
                                        response.AddMessagePart(new MessageToTranslate("csm_already_exist"));
                                        return response;
                                    }

                                    // The day may have been locked after the request was filed, so
                                    // the lock is checked again here.
                                    if (TAUtils.IsEditingLocked(user.Id, taCorrection.StartDay))
                                    {
                                        response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument, 
                                            nameof(taCorrection.StartDay),
                                            taCorrection.StartDay);
                                        return response;
                                    }

                                    if (worktimesNavigator.CheckEventsInUse(taCorrection, overlappingDatesBefore, overlappingDatesAfter))
                                    {
                                        response.SetMessage((int)ServiceResponseCodes.TaCorrectionEventsAreInUse,
                                            "ta_correction_events_in_use",
                                            false);
                                        return response;
                                    }
                                }

                                /*
                                 * Kontrola práv zpracovávajícího uživatele.
                                 */
                                if (IsSessionUser(user.Id) && !user.ProcessOwnTaCorrections)
                                {
                                    // Approving or rejecting one's own correction is only allowed
                                    // when the employee has the ProcessOwnTaCorrections flag.
                                    response.SetMessageInsufficientRights((int)ServiceResponseCodes.InsufficientRights,
                                        user.LastAndFirstName,
                                        "ProcessOwnTaCorrections",
                                        user.Id.ToString());
                                    return response;
                                }

                                // Someone other than the employee may decide only as the chosen
                                // third addressee or with Manage on correction management in the
                                // employee's department.
                                if (!IsSessionUser(user.Id) && !IsSessionUser(taCorrection.ThirdAddresseeId ?? 0) &&
                                    !userACL.HasRight(ObjectTypeEnum.TaCorrectionManagement, ActionsEnum.Manage, user.DepartmentId.ToString()))
                                {
                                    response.SetMessageInsufficientRights((int)ServiceResponseCodes.InsufficientRights,
                                        ObjectTypeEnum.TaCorrectionManagement.ToString(), ActionsEnum.Manage.ToString(),
                                        user.DepartmentId.ToString());
                                    return response;
                                }

                                break;

                            // Withdrawing a waiting correction is limited to the employee or
                            // whoever filed it.
                            case AnnounceStatus.Cancelled:
                                if (taCorrection.UserId != sessionData.User.Id &&
                                    taCorrection.RequestedBy != sessionData.User.Id)
                                {
                                    response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                        nameof(taCorrection.UserId),
                                        taCorrection.UserId);
                                    return response;
                                }

                                break;

                            // Any other target status for a waiting correction, including waiting
                            // itself, is refused.
                            default:
                                response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                    nameof(request.Status),
                                    request.Status);
                                return response;
                        }

                        break;

                    case AnnounceStatus.Approved:
                        // An approved correction can only be cancelled; approving or rejecting it
                        // again is refused.
                        if (request.Status != AnnounceStatus.Cancelled)
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(request.Status),
                                request.Status);
                            return response;
                        }

                        // Cancelling undoes booked events, so the day must still be editable and
                        // none of the correction's events may be in use.
                        if (TAUtils.IsEditingLocked(user.Id, taCorrection.StartDay))
                        {
                            response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                                nameof(taCorrection.StartDay),
                                taCorrection.StartDay);
                            return response;
                        }

                        if (worktimesNavigator.CheckEventsInUse(taCorrection, overlappingDatesBefore, overlappingDatesAfter))
                        {
                            response.SetMessage((int)ServiceResponseCodes.TaCorrectionEventsAreInUse,
                                "ta_correction_events_in_use",
                                false);
                            return response;
                        }

                        // For admins, cancelling requires Delete on activity configuration in the
                        // employee's department, checked through ACL rather than userACL. User
                        // sessions face the same self and third-addressee rules as when deciding a
                        // waiting correction.
                        switch (sessionData.SessionType)
                        {
                            case SessionTypes.Admin:
                                if (!ACL.HasRight(ObjectTypeEnum.ActivityConfiguration, ActionsEnum.Delete,
                                    user.DepartmentId.ToString()))
                                {
                                    response.SetMessageInsufficientRights(
                                        (int)ServiceResponseCodes.InsufficientRights,
                                        ObjectTypeEnum.ActivityConfiguration.ToString(),
                                        ActionsEnum.Delete.ToString(),
                                        user.DepartmentId.ToString());
                                    return response;
                                }

                                break;

                            case SessionTypes.User:
                                if (IsSessionUser(user.Id) && !user.ProcessOwnTaCorrections)
                                {
                                    response.SetMessageInsufficientRights(
                                        (int)ServiceResponseCodes.InsufficientRights,
                                        user.LastAndFirstName,
                                        "ProcessOwnTaCorrections",
                                        user.Id.ToString());
                                    return response;
                                }

                                if (!IsSessionUser(user.Id) && !IsSessionUser(taCorrection.ThirdAddresseeId ?? 0) &&
                                    !userACL.HasRight(ObjectTypeEnum.TaCorrectionManagement, ActionsEnum.Manage, user.DepartmentId.ToString()))
                                {
                                    response.SetMessageInsufficientRights(
                                        (int)ServiceResponseCodes.InsufficientRights,
                                        ObjectTypeEnum.TaCorrectionManagement.ToString(),
                                        ActionsEnum.Manage.ToString(),
                                        user.DepartmentId.ToString());
                                    return response;
                                }

                                break;

                            default:
                                response.SetMessageInvalidSession((int)ServiceResponseCodes.InvalidSession);
                                return response;
                        }

                        break;

                    // Corrections already rejected or cancelled are final; any request on them is
                    // refused.
                    default:
                        response.SetMessageArgumentOutOfRange((int)ServiceResponseCodes.InvalidArgument,
                            nameof(taCorrection.Status),
                            taCorrection.Status);
                        return response;
                }
                
                // The employee's object lock and a database transaction cover every write, the
                // recompute and the trace. The transaction is committed only at the end.
                using (user.Locker.ObjectWriteLock())
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    // Processing mails the notification recipients, which are looked up under a
                    // different object type than the recipients mailed by Request.
                    List<User> recipients =
                       UsersRepository.GetRecipients(ObjectTypeEnum.TaCorrectionNotification,
                           user.DepartmentId,
                           sessionData?.User?.Id ?? 0,
                           user.Id,
                           taCorrection.ThirdAddresseeId ?? 0);
                    string recipientsEmails = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(255);
                    
                    // Processor details are only stamped when leaving the waiting state.
                    // Cancelling an approved correction keeps the original approver's name, time,
                    // comment and recipients.
                    switch (taCorrection.Status)
                    {
                        case AnnounceStatus.WaitingForConfirmation:
                            taCorrection.ProcessedBy = sessionData.User.Id;
                            taCorrection.ProcessedLastname = sessionData.User.Lastname;
                            taCorrection.ProcessedFirstname = sessionData.User.Firstname;
                            taCorrection.ProcessedAt = now;
                            // A missing comment keeps the stored one instead of clearing it.
                            taCorrection.ProcessedComment = request.Comment ?? taCorrection.ProcessedComment;
                            taCorrection.ProcessedRecipients = recipientsEmails;
                            taCorrection.ProcessedIPAddress = RemoteIpAddress;
                            break;
                    }

                    // The switch is exhaustive for the statuses that got past the checks above, so
                    // exactly one repository call runs.
                    switch (request.Status)
                    {
                        case AnnounceStatus.Approved:
                            TaCorrectionsRepository.Approve(taCorrection);
                            break;

                        case AnnounceStatus.Rejected:
                            TaCorrectionsRepository.Reject(taCorrection);
                            break;

                        case AnnounceStatus.Cancelled:
                            TaCorrectionsRepository.Cancel(taCorrection);
                            break;
                    }

                    // Rejection touches no worktimes. Approval and cancellation both change which
                    // events count, so the worktimes are rebuilt.
                    if (request.Status != AnnounceStatus.Rejected)
                    {
                        /*
                         * Přepočet
                         */
                        RecomputeInputInfo recomputeInfo = new RecomputeInputInfo()
                        {
                            CallerSessionData = sessionData,
                            UserId = taCorrection.UserId,
                            StartDay = overlappingDatesBefore,
                            EndDay = overlappingDatesAfter,
                            SkipManual = true,
                            OverwriteManual = false,
                            DeleteManual = false,
                            CheckMonthLocking = true,
                            WorktimesNavigator = worktimesNavigator
                        };
                        
                        // Worktimes for StartDay are deleted first, then the recompute rebuilds
                        // the whole span. SkipManual tells it to keep manual entries, and it
                        // honours month locking.
                        recomputeInfo.WorktimesNavigator.Delete(taCorrection.StartDay, taCorrection.StartDay, true);
                        TAUtils.Recompute(recomputeInfo);
                    }

                    /*
                     * Email
                     */
                    response.SentEmail = SendEmail(taCorrection, user, recipients);
                    // The reported recipients are the new notification list, not the list stored
                    // when the request was filed.
                    response.Recipients = recipientsEmails;

                    // The trace is written inside the transaction, just before commit.
                    SaveTraceMessage(ServiceIds.PreloadTaCorrectionsProcess, taCorrection);
                    transaction.Commit();
                    return response;
                }
            }
        }


        /// <summary>
        /// Builds a fresh response and the call's timestamp, then checks the license and that the
        /// session type is one of those allowed. The value returned by the message setter is passed
        /// back as the outcome, so callers stop on false and go on with a success message already
        /// set.
        /// </summary>
        private bool CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now, params SessionTypes[] sessionTypes)
        {
            response = new AddonTaCorrectionsResponse();
            // Rounded to whole seconds; every timestamp and date check in one call uses this
            // single value.
            now = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);

            if (!CodeksConfigManager.haveLicense(7, 3))
                return response.SetMessageInvalidLicense((int)ServiceResponseCodes.InvalidLicense);

            if (!sessionTypes.Contains(sessionData.SessionType))
                return response.SetMessageInvalidSession((int)ServiceResponseCodes.InvalidSession);

            // An admin session may have no user, in which case 0 is reported.
            response.UserId = sessionData.User?.Id ?? 0;
            // Reports to the client how far back a correction may reach: the days-in-advance
            // setting, shrunk when the editing lock would cut into that window. Example: a setting
            // of -30, today 20 March and a lock date of 28 February give today plus setting of 19
            // February. The lock plus one day is 1 March, 10 days later, so the result is -20, the
            // first open day.
            response.DaysInAdvance = TASettings.TaCorrectionsDaysInAdvance +
                                     (int) Math.Max((TASettings.EditingLockMonth.AddDays(1) - now.Date
                                         .AddDays(TASettings.TaCorrectionsDaysInAdvance))
                                     .TotalDays, 0);

            return response.SetMessageSuccess();
        }


        /// <summary>
        /// Sends one mail per group of recipients and reports whether mailing was handled. When
        /// mailing is switched off by setting, it reports true without sending; when the list is
        /// empty, it logs a warning and reports false.
        /// </summary>
        private bool SendEmail(TaCorrection taCorrection, User user, List<User> recipients,
            bool isOriginalAnnounceEmail = false)
        {
            if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true))
            {
                return true;
            }

            if (recipients.Count == 0)
            {
                log.LogMessage(Message.LogWarningMessage,
                    $"No email recipients for {user}.",
                    $"Id = {taCorrection.Id}",
                    nameof(SendEmail));
                return false;
            }

            bool doNotSendLinks = SettingsRepository.GetValue("mail_do_not_send_links", false);

            // Recipients are grouped by whether they are the employee and by language, so each
            // group gets one text in its own language and the right link.
            foreach (var group in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language)))
            {
                // A group with no language set falls back to the system default language.
                string recipientsLanguage = CodeksConfigManager.codeksDefaultLanguage;

                if (!string.IsNullOrEmpty(group.Key.Item2))
                {
                    recipientsLanguage = group.Key.Item2;
                }

                // The subject is translated into the employee's language, while the body uses each
                // group's language.
                string subject = $"{TranslationManager.Translate("am_menu_request_ta_correction", null, user.Language)} ({user.LastAndFirstName})";
                string message = $"{TranslationManager.Translate("mm_user", null, recipientsLanguage)} {user.LastAndFirstName} {TranslationManager.Translate("csm_has_requested_ta_correction", null, recipientsLanguage)}.<br><br>";
                message += $"{TranslationManager.Translate("am_permit_date_requested", null, recipientsLanguage)}: {taCorrection.RequestedAt.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern)}<br>";
                message += $"{TranslationManager.Translate("mm_date", null, recipientsLanguage)}: {taCorrection.StartDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern)}<br>";

                if (!string.IsNullOrWhiteSpace(taCorrection.RequestedComment))
                {
                    // Comments are HTML-encoded because the body is sent as HTML.
                    message += $"<br>{TranslationManager.Translate("am_permit_comment", null, recipientsLanguage)}: {WebUtility.HtmlEncode(taCorrection.RequestedComment)}";
                }

                // The requester is looked up by id; if that user is gone, the names copied onto
                // the correction are shown instead.
                User requestedByUser = UsersRepository.GetUser((int)taCorrection.RequestedBy);

                // When the employee filed for themselves, only one name is shown; otherwise the
                // mail names both the requester and the employee.
                if (taCorrection.RequestedBy == user.Id)
                {
                    message += $"{TranslationManager.Translate("am_announced_by", "Announced by", recipientsLanguage)}: {user.LastAndFirstName}<br>";
                }
                else
                {
                    message += $"{TranslationManager.Translate("am_announced_by", "Announced by", recipientsLanguage)}: {requestedByUser?.LastAndFirstName ?? $"{taCorrection.RequestedLastname} {taCorrection.RequestedFirstname}"}<br>";
                    message += $"{TranslationManager.Translate("am_announced_for", "Announced for", recipientsLanguage)}: {user.LastAndFirstName}<br>";
                }
                message += $"<br>";
                // The status label comes from a translation key built as am_stat_ plus the
                // lowercase declared name of the status.
                message += $"{TranslationManager.Translate("am_permit_status", null, recipientsLanguage)}: {TranslationManager.Translate("am_stat_" + taCorrection.Status.DeclaredName().ToLowerInvariant(), null, recipientsLanguage)}<br>";

                // The first announcement has no processor yet, so the processed-by line only
                // appears on later mails.
                if (!isOriginalAnnounceEmail)
                {
                    message += $"{TranslationManager.Translate("am_processed_by", "Processed by", recipientsLanguage)}: {sessionData.LastAndFirstName}<br>";
                }
                if (!string.IsNullOrWhiteSpace(taCorrection.ProcessedComment))
                {
                    message += $"<br>{TranslationManager.Translate("am_permit_notes", null, recipientsLanguage)}: {WebUtility.HtmlEncode(taCorrection.ProcessedComment)}<br>";
                }
                message += $"<br>";

                // With links disabled, a plain hint replaces the link. Otherwise the employee gets
                // the page listing their own corrections, and others get the pending page opened
                // at this correction's id.
                if (doNotSendLinks)
                {
                    message += $"<br>{TranslationManager.Translate("csm_edit_absence_permission", null, recipientsLanguage)}";
                }
                else if (group.Key.Item1)
                {
                    message += $"<br><a href=\"{TASettings.ServerURL}/addons/tacorrections/showtacorrections.html\">{TranslationManager.Translate("am_menu_request_ta_correction", null, recipientsLanguage)}</a>";
                }
                else
                {
                    message += $"<br><a href=\"{TASettings.ServerURL}/addons/tacorrections/showpendingtacorrections.html?id={taCorrection.Id}\">{TranslationManager.Translate("am_menu_request_ta_correction", null, recipientsLanguage)}</a>";
                }

                message += $"<br><br>{TranslationManager.Translate("csm_this_is_an_automated_message", null, recipientsLanguage)}";
                log.LogMessage(Message.LogInfoMessage, 
                    $"Sending email for {user}.", 
                    $"Id = {taCorrection.Id}",
                    nameof(SendEmail));
                // Each group gets one send with all its addresses together.
                MailManager.Send(null, group.Select(u => u.Email), subject, message, true);
            }
            return true;
        }


        /// <summary>
        /// Writes an update trace for the employee covering StartDay. The notes hold the translated
        /// status, the lowercase date word and StartDay, all in the default language.
        /// </summary>
        private void SaveTraceMessage(ServiceIds serviceId, TaCorrection taCorrection)
        {
            string notes = $"{string.Join(" ", 
                        TranslationManager.Translate("am_stat_" + taCorrection.Status.DeclaredName().ToLowerInvariant(), CodeksConfigManager.codeksDefaultLanguage), 
                        TranslationManager.Translate("mm_date", CodeksConfigManager.codeksDefaultLanguage).ToLowerInvariant(),
                        taCorrection.StartDay.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern))}";

            SaveTraceMessage(serviceId, TraceAction.Update, typeof(User), taCorrection.UserId, notes,
                ServiceTraceTypes.Employees, taCorrection.StartDay, taCorrection.StartDay);
        }
        
        
        /// <summary>
        /// Maps a confirmation action to its translated label in the default language;
        /// SkipManualValues and any value not listed share the skip label.
        /// </summary>
        private static string GetAbsenceConfirmationActionTranslation(AbsenceConfirmationAction confirmationAction)
        {
            switch (confirmationAction)
            {
                case AbsenceConfirmationAction.OverwriteManualValues:
                    return TranslationManager.Translate("am_stat_overwrite_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.RequestReset:
                    return TranslationManager.Translate("am_stat_reset_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
                case AbsenceConfirmationAction.SkipManualValues:
                default:
                    return TranslationManager.Translate("am_stat_skip_manual_changes", CodeksConfigManager.codeksDefaultLanguage);
            }
        }
    }
}
