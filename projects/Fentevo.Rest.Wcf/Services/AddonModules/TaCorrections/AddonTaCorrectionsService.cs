/*
 * Exposes web operations through which employees and department managers list users and approvers,
 * file a time-attendance correction for one day, and then approve, reject or cancel it. Every
 * public method first calls CheckLicenseAndSession, which builds the response, captures the
 * current time rounded to seconds, and stops the call when the license or the session type is
 * wrong. Read methods run under the shared upgradable read lock, while Request and Process take
 * the write lock because they insert or change corrections. Request checks each detail against the
 * employee's hardware events, cards, places and keypad buttons before inserting. Process applies a
 * status change inside a user lock and a database transaction, rebuilds work times around the day
 * unless the correction is rejected, and emails recipients grouped by language. Both Request and
 * Process store a trace entry through the private SaveTraceMessage overload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using static Fentevo.DAL.DBManager;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    /// <summary>
    /// Each public method returns an AddonTaCorrectionsResponse. Failures are reported by setting a
    /// status and message on that response and returning early, not by throwing.
    /// </summary>
    public class AddonTaCorrectionsService : ServiceBase, IAddonTaCorrectionsService
    {
        /// <summary>
        /// Logger used by SendEmail to record an empty recipient list and each email batch it
        /// sends.
        /// </summary>
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger();

        //
        // jTA Web
        //

        public AddonTaCorrectionsResponse GetUsers(AddonTaCorrectionsRequest request)
        {
            // The upgradable read lock lets this read-only method run alongside other readers, but
            // not while Request or Process holds the write lock.
            using (LockManager.Locker.UpgradableReadLock())
            {                
                // Only FentevoWeb sessions pass. On failure the out parameter already holds the
                // filled-in response, which is returned as is.
                if (!CheckLicenseAndSession(out var response, out _, SessionTypes.FentevoWeb)) return response;

                // Starts from the users the session user manages through the Department_management
                // right. It keeps only users marked for time attendance and reduces each one to
                // id, names and CardProtected.
                response.Users = UsersRepository.GetUsersForDepartmentManager(sessionData.User.Id, true, ObjectTypeEnum.Department_management)
                    .Where(u => u.IsTimeAttendance)
                    .Select(u => new MinimalUser(u.Id, u.Firstname, u.Lastname, u.CardProtected)).ToList();

                // The trace records the session user's id, not the ids of the listed users.
                SaveTraceMessage(ServiceIds.AddonTaCorrectionsService_GetUsers, TraceAction.SELECT, typeof(Domain.User), sessionData.User.Id);

                return response;
            }
        }

        public AddonTaCorrectionsResponse GetAddressees(AddonTaCorrectionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out var response, out _, SessionTypes.FentevoWeb)) return response;

                // This is the employee the correction is for. An unknown id ends the call with
                // OBJECT_NOT_FOUND.
                var user = UsersRepository.GetUser(request.UserId);
                if (user == null)
                {
                    response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(User), request.UserId);
                    return response;
                }

                // Employees may always look up their own approvers. Anyone else needs Read on
                // Department_management for the employee's department.
                if (!IsSessionUser(user.Id) &&
                    !userACL.HasRight(ObjectTypeEnum.Department_management, ActionsEnum.Read, user.DepartmentId.ToString()))
                {
                    response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, ObjectTypeEnum.Department_management.ToString(), ActionsEnum.Read.ToString(), user.DepartmentId.ToString());
                    return response;
                }

                // Approvers are users holding TA_approval for the employee's department. The
                // employee is removed from the list so they are never offered as their own
                // addressee.
                response.Addressees = UsersRepository.GetUsersWithDepartmentRight(ObjectTypeEnum.TA_approval, user.DepartmentId)
                    .Where(u => u.Id != user.Id)
                    .Select(u => new MinimalUser(u.Id, u.Firstname, u.Lastname)).ToList();

                SaveTraceMessage(ServiceIds.AddonTaCorrectionsService_GetAddressees, TraceAction.SELECT, typeof(Domain.User), user.Id);

                return response;
            }
        }

        public AddonTaCorrectionsResponse GetStatus(AddonTaCorrectionsRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out var response, out var now, SessionTypes.FentevoWeb)) return response;

                // Example: with now on the 20th of March and a history limit of 2 months, the
                // window runs from the 1st of January to the 20th of March. A limit of 0 gives
                // only the current month up to today.
                var startDate = now.GetFirstDayOfMonth().AddMonths(-TASettings.TaLimitUserTAHistory);
                var endDate = now.Date;
                // Returns only the session user's own corrections, with no status filter passed.
                response.TaCorrections = TaCorrectionsRepository.GetTaCorrections(sessionData.User.Id, startDate, endDate);

                SaveTraceMessage(ServiceIds.AddonTaCorrectionsService_GetStatus, TraceAction.SELECT, typeof(Domain.User), sessionData.User.Id);

                return response;                
            }
        }

        public AddonTaCorrectionsResponse GetPending(TaCorrectionFilters filters)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CheckLicenseAndSession(out var response, out _, SessionTypes.FentevoWeb)) return response;

                // Pending corrections are selected relative to the session user, and the caller's
                // filters are passed through unchanged.
                response.TaCorrections = TaCorrectionsRepository.GetPendingTaCorrections(sessionData.User.Id, filters);

                SaveTraceMessage(ServiceIds.AddonTaCorrectionsService_GetPending, TraceAction.SELECT, typeof(Domain.User), sessionData.User.Id);

                return response;
            }
        }

        public AddonTaCorrectionsResponse Request(AddonTaCorrectionsRequest request)
        {
            // The write lock keeps the checks below and the insert from interleaving with another
            // Request or Process, so the duplicate-day check and the insert act as one step.
            using (LockManager.Locker.WriteLock())
            {
                if (!CheckLicenseAndSession(out var response, out var now, SessionTypes.FentevoWeb)) return response;

                // The employee can differ from the session user when a manager files on their
                // behalf. The session user is stored separately as RequestedBy.
                var user = UsersRepository.GetUser(request.UserId);
                if (user == null)
                {
                    response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(User), request.UserId);
                    return response;
                }

                // Same access rule as GetAddressees: the employee themselves, or someone with
                // Department_management Read on the employee's department.
                if (!IsSessionUser(user.Id) && !userACL.HasRight(ObjectTypeEnum.Department_management, ActionsEnum.Read, user.DepartmentId.ToString()))
                {
                    response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, ObjectTypeEnum.Department_management.ToString(), ActionsEnum.Read.ToString(), user.DepartmentId.ToString());
                    return response;
                }

                // An optional third addressee must hold TA_approval Read for the employee's
                // department.
                if (request.ThirdAddresseeId != null && !UsersRepository.HasRight(request.ThirdAddresseeId.Value, ObjectTypeEnum.TA_approval, ActionsEnum.Read, user.DepartmentId))
                {
                    response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, ObjectTypeEnum.TA_approval.ToString(), ActionsEnum.Read.ToString(), user.DepartmentId.ToString());
                    return response;
                }
                
                // Recipients of the request notification are resolved from the department, the
                // requester, the employee and the third addressee, with 0 passed when there is
                // none. An empty list refuses the request before any detail is checked.
                var recipients = UsersRepository.GetRecipients(ObjectTypeEnum.TA_request_notification, user.DepartmentId, sessionData.User.Id, user.Id, request.ThirdAddresseeId ?? 0);
                if (recipients.Count == 0)
                {
                    response.SetMessage((int)ClockServiceStatus.NO_ADDRESSEE_SELECTED, "csm_no_addressee_selected");
                    return response;
                }

                // StartDay must be a midnight date that is outside a locked editing period and not
                // later than today. Example: with TaCorrectionsDaysInAdvance 1 and today the 10th,
                // the 11th fails both date tests and the 10th passes. With the setting at 0, the
                // 10th itself fails because it is not before today plus zero days.
                if (TAUtils.IsEditingLocked(user.Id, request.StartDay) || request.StartDay.TimeOfDay != TimeSpan.Zero ||
                    request.StartDay >= now.Date.AddDays(TASettings.TaCorrectionsDaysInAdvance) || request.StartDay > now.Date)
                {
                    response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(request.StartDay), request.StartDay);
                    return response;
                }

                // Allows one open or approved correction per employee and day. A New or Approved
                // correction for StartDay blocks another one; rejected or cancelled ones do not.
                var taCorrections = TaCorrectionsRepository.GetTaCorrections(user.Id, request.StartDay, request.StartDay, AnnounceStatus.New, AnnounceStatus.Approved);
                if (taCorrections.Count > 0)
                {
                    // The message is built from three parts: the translated correction word, the
                    // date in short format, and the translated "already exists" text.
                    response.Status = (int)ClockServiceStatus.APPROVE_REQUEST_EXIST;
                    response.AddMessagePart(new MessageToTranslate("ta_correction", false));
                    response.AddMessagePart(new MessageToTranslate(request.StartDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern), false));
                    response.AddMessagePart(new MessageToTranslate("csm_already_exist", false));
                    return response;
                }
                
                // A request without details has nothing to correct and is refused.
                if (request.Details == null || request.Details.Count == 0)
                {
                    response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, "Details");
                    return response;
                }

                // Validation stops at the first invalid detail. Earlier details may already have
                // had fields rewritten, but nothing is stored because the method returns before
                // Insert.
                foreach (var taCorrectionDetail in request.Details)
                {
                    // Every detail must carry the request's correction id, so details cannot point
                    // at another correction.
                    if (taCorrectionDetail.TaCorrectionId != request.Id)
                    {
                        response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.TaCorrectionId), taCorrectionDetail.TaCorrectionId);
                        return response;
                    }

                    // Kept outside the checks below so the Modify branch can copy values from the
                    // event the detail refers to.
                    HardwareEvent hardwareEvent = null;
                    if (taCorrectionDetail.OldHardwareEventId != null)
                    {
                        hardwareEvent = HardwareEventsRepository.Select(taCorrectionDetail.OldHardwareEventId.Value);
                        if (hardwareEvent == null)
                        {
                            response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(HardwareEvent), taCorrectionDetail.OldHardwareEventId);
                            return response;
                        }

                        // An existing event must belong to the employee.
                        if (hardwareEvent.UserId != user.Id)
                        {
                            response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.OldHardwareEventId), taCorrectionDetail.OldHardwareEventId);
                            return response;
                        }

                        // The event must fall in StartDay's working day. That day runs from
                        // StartDay plus NewDay up to, but not including, the next day plus
                        // NightWorkNewDay. Example: with NewDay 00:00 and NightWorkNewDay 06:00, a
                        // correction for the 10th accepts events from the 10th at 00:00 to the
                        // 11th at 05:59:59.
                        if (hardwareEvent.EventTime < request.StartDay.Add(TASettings.NewDay) || hardwareEvent.EventTime >= request.StartDay.AddDays(1).Add(TASettings.NightWorkNewDay))
                        {
                            response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.OldHardwareEventId), taCorrectionDetail.OldHardwareEventId);
                            return response;
                        }
                        
                        // An event already referenced by any correction detail cannot be corrected
                        // a second time.
                        var details = TaCorrectionsRepository.SelectDetails(hardwareEvent);
                        if (details.Count > 0)
                        {
                            response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.OldHardwareEventId), taCorrectionDetail.OldHardwareEventId);
                            return response;    
                        }
                    }

                    // Clients may not supply a new event id. Only OldHardwareEventId may point at
                    // stored events.
                    if (taCorrectionDetail.NewHardwareEventId != null)
                    {
                        response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.NewHardwareEventId), taCorrectionDetail.NewHardwareEventId);
                        return response;
                    }

                    // A given place must exist. Its full name is copied onto the detail.
                    if (taCorrectionDetail.PlaceId != null)
                    {
                        var place = PlacesRepository.GetPlace(taCorrectionDetail.PlaceId.Value);
                        if (place == null)
                        {
                            response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(Place), taCorrectionDetail.PlaceId);
                            return response;
                        }
                        taCorrectionDetail.PlaceName = place.GetFullName();
                    }

                    // KeyCode 0 means no keypad button. Any other code must match a known button.
                    if (taCorrectionDetail.KeyCode != 0)
                    {
                        var keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(taCorrectionDetail.KeyCode);
                        if (keypadButton == null)
                        {
                            response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(KeypadButton), taCorrectionDetail.KeyCode);
                            return response;
                        }
                    }

                    // A card number must be one the employee holds on StartDay, so a detail cannot
                    // book an event under a card that is not theirs.
                    if (!string.IsNullOrEmpty(taCorrectionDetail.CardNumber))
                    {
                        var userCards = UsersRepository.GetCardsForUser(user, request.StartDay, false);
                        if (!userCards.Any(uc => uc.Card == taCorrectionDetail.CardNumber))
                        {
                            response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.CardNumber), taCorrectionDetail.CardNumber);
                            return response;
                        }
                    }

                    // The action decides which fields are required and which are overwritten. Add
                    // needs an event time and no old event; Modify and Delete need an old event.
                    switch (taCorrectionDetail.Action)
                    {
                        case TaCorrectionDetailAction.Add:
                            if (taCorrectionDetail.OldHardwareEventId != null)
                            {
                                response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.OldHardwareEventId), taCorrectionDetail.OldHardwareEventId);
                                return response;
                            }
                            // A new event time must fall inside the same working-day window used
                            // for existing events above.
                            if (taCorrectionDetail.EventTime < request.StartDay.Add(TASettings.NewDay) || taCorrectionDetail.EventTime >= request.StartDay.AddDays(1).Add(TASettings.NightWorkNewDay))
                            {
                                response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.EventTime), taCorrectionDetail.EventTime);
                                return response;
                            }
                            break;
                        case TaCorrectionDetailAction.Modify:
                            // Past this check, hardwareEvent is non-null, because a non-null
                            // OldHardwareEventId was loaded and validated above. Modify then
                            // replaces the client's place, card and time with the values of the
                            // stored event.
                            if (taCorrectionDetail.OldHardwareEventId == null)
                            {
                                response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.OldHardwareEventId), taCorrectionDetail.OldHardwareEventId);
                                return response;
                            }
                            // PlaceId 0 on the event means no place, so the detail's place is
                            // cleared instead of being looked up.
                            if (hardwareEvent.PlaceId == 0)
                            {
                                taCorrectionDetail.PlaceId = null;
                                taCorrectionDetail.PlaceName = null;
                            }
                            else
                            {
                                var place = PlacesRepository.GetPlace(hardwareEvent.PlaceId);
                                if (place == null)
                                {
                                    response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(Place), hardwareEvent.PlaceId);
                                    return response;
                                }
                                taCorrectionDetail.PlaceId = hardwareEvent.PlaceId;
                                taCorrectionDetail.PlaceName = hardwareEvent.PlaceName;
                            }
                            // Card and time come from the stored event and override whatever the
                            // client sent.
                            taCorrectionDetail.CardNumber = hardwareEvent.UserToken;
                            taCorrectionDetail.EventTime = hardwareEvent.EventTime;
                            break;
                        case TaCorrectionDetailAction.Delete:
                            if (taCorrectionDetail.OldHardwareEventId == null)
                            {
                                response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.OldHardwareEventId), taCorrectionDetail.OldHardwareEventId);
                                return response;
                            }
                            // A deletion needs only the old event reference, so every descriptive
                            // field is reset and EventTime becomes DateTime.MinValue.
                            taCorrectionDetail.PlaceId = null;
                            taCorrectionDetail.PlaceName = null;
                            taCorrectionDetail.KeyCode = 0;
                            taCorrectionDetail.CardNumber = null;
                            taCorrectionDetail.EventTime = DateTime.MinValue;
                            break;
                        // Any other action value is refused.
                        default:
                            response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrectionDetail.Action), taCorrectionDetail.Action);
                            return response;
                    }
                }

                // RequestedRecipients is built from the distinct recipient emails, sorted, joined
                // with commas and passed through Truncate(255).
                var taCorrection = new TaCorrection
                {
                    UserId = user.Id,
                    Lastname = user.Lastname,
                    Firstname = user.Firstname,
                    ThirdAddresseeId = request.ThirdAddresseeId,
                    StartDay = request.StartDay,
                    Status = AnnounceStatus.New,
                    RequestedBy = sessionData.User.Id,
                    RequestedLastname = sessionData.User.Lastname,
                    RequestedFirstname = sessionData.User.Firstname,
                    RequestedAt = now,
                    RequestedComment = request.Comment,
                    RequestedRecipients = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(255),
                    Details = request.Details
                };

                // The recompute range covers StartDay and the day on each side. A neighbour that
                // is locked for editing is dropped by collapsing that bound to StartDay. Example:
                // StartDay the 10th with the 9th locked gives a range from the 10th to the 11th.
                var firstEditedDay = taCorrection.StartDay.AddDays(-1);
                var lastEditedDay = taCorrection.StartDay.AddDays(1);
                if (TAUtils.IsEditingLocked(taCorrection.UserId, firstEditedDay)) firstEditedDay = taCorrection.StartDay;
                if (TAUtils.IsEditingLocked(taCorrection.UserId, lastEditedDay)) lastEditedDay = taCorrection.StartDay;
                // The navigator loads work times for that range. A true result from
                // CheckEventsInUse ends the request with EVENTS_ALREADY_USED before anything is
                // inserted.
                var worktimesNavigator = new TAWorktimesNavigator(taCorrection.UserId, firstEditedDay, lastEditedDay, true, true);
                if (worktimesNavigator.CheckEventsInUse(taCorrection, firstEditedDay, lastEditedDay))
                {
                    response.SetMessage((int)ClockServiceStatus.EVENTS_ALREADY_USED, "ta_correction_events_in_use");
                    return response;
                }

                // Insert runs only after every check has passed. The email and trace follow it.
                TaCorrectionsRepository.Insert(taCorrection);

                // SentEmail reports SendEmail's result. A skipped or failed email does not undo
                // the insert.
                response.SentEmail = SendEmail(taCorrection, user, recipients);
                response.Recipients = taCorrection.RequestedRecipients;
                SaveTraceMessage(ServiceIds.AddonTaCorrectionsService_Request, taCorrection);

                return response;
            }
        }

        public AddonTaCorrectionsResponse Process(AddonTaCorrectionsRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                // Process also accepts administrator sessions, but further down those pass only
                // when cancelling an approved correction.
                if (!CheckLicenseAndSession(out var response, out var now, SessionTypes.FentevoWeb, SessionTypes.AdministratorWeb)) return response;
                                
                var taCorrection = TaCorrectionsRepository.Select(request.Id);
                if (taCorrection == null)
                {
                    response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(TaCorrection), request.Id);
                    return response;
                }

                // The employee is loaded from the stored correction, not from the request.
                var user = UsersRepository.GetUser(taCorrection.UserId);
                if (user == null)
                {
                    response.SetMessageObjectNotFound((int)ClockServiceStatus.OBJECT_NOT_FOUND, nameof(User), taCorrection.UserId);
                    return response;
                }
                
                // Same range rule as in Request. The navigator is built before the status checks
                // so that those checks and the later recompute share it.
                var firstEditedDay = taCorrection.StartDay.AddDays(-1);
                var lastEditedDay = taCorrection.StartDay.AddDays(1);
                if (TAUtils.IsEditingLocked(taCorrection.UserId, firstEditedDay)) firstEditedDay = taCorrection.StartDay;
                if (TAUtils.IsEditingLocked(taCorrection.UserId, lastEditedDay)) lastEditedDay = taCorrection.StartDay;
                var worktimesNavigator = new TAWorktimesNavigator(taCorrection.UserId, firstEditedDay, lastEditedDay, true, true);

                // Allowed transitions are New to Approved, Rejected or Canceled, and Approved to
                // Canceled. Any other stored or requested status returns OUT_OF_RANGE.
                switch (taCorrection.Status)
                {
                    case AnnounceStatus.New:
                        // Deciding a New correction is reserved for FentevoWeb sessions.
                        if (IsAdminSession())
                        {
                            response.SetMessageInvalidSession((int)ClockServiceStatus.INVALID_SESSION);
                            return response;
                        }
                        switch (request.Status)
                        {
                            case AnnounceStatus.Approved:
                            case AnnounceStatus.Rejected:
                                if (request.Status == AnnounceStatus.Approved)
                                {
                                    // Approval is refused if another correction for the same day
                                    // is already Approved, which keeps one approved correction per
                                    // employee and day.
                                    var taCorrections = TaCorrectionsRepository.GetTaCorrections(user.Id, taCorrection.StartDay, taCorrection.StartDay, AnnounceStatus.Approved);
                                    if (taCorrections.Count > 0)
                                    {
                                        response.Status = (int)ClockServiceStatus.APPROVE_REQUEST_EXIST;
                                        response.AddMessagePart(new MessageToTranslate("ta_correction", false));
                                        response.AddMessagePart(new MessageToTranslate(taCorrection.StartDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern), false));
                                        response.AddMessagePart(new MessageToTranslate("csm_already_exist", false));
                                        return response;
                                    }
                                    // The lock and event-use checks are repeated here because they
                                    // are evaluated again at decision time, not only when the
                                    // request was filed.
                                    if (TAUtils.IsEditingLocked(user.Id, taCorrection.StartDay))
                                    {
                                        response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrection.StartDay), taCorrection.StartDay);
                                        return response;
                                    }
                                    if (worktimesNavigator.CheckEventsInUse(taCorrection, firstEditedDay, lastEditedDay))
                                    {
                                        response.SetMessage((int)ClockServiceStatus.EVENTS_ALREADY_USED, "ta_correction_events_in_use");
                                        return response;
                                    }
                                }
                                // Employees may decide their own correction only when
                                // ProcessOwnTaCorrections is set on them.
                                if (IsSessionUser(user.Id) && !user.ProcessOwnTaCorrections)
                                {
                                    response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, user.LastAndFirstName, nameof(user.ProcessOwnTaCorrections), user.Id.ToString());
                                    return response;
                                }
                                // Anyone other than the employee must be the third addressee or
                                // hold TA_corrections Read for the employee's department.
                                if (!IsSessionUser(user.Id) && !IsSessionUser(taCorrection.ThirdAddresseeId ?? 0) && !userACL.HasRight(ObjectTypeEnum.TA_corrections, ActionsEnum.Read, user.DepartmentId.ToString()))
                                {
                                    response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, ObjectTypeEnum.TA_corrections.ToString(), ActionsEnum.Read.ToString(), user.DepartmentId.ToString());
                                    return response;
                                }
                                break;
                            case AnnounceStatus.Canceled:
                                // A New correction can be cancelled only by the employee or by
                                // whoever requested it.
                                if (taCorrection.UserId != sessionData.User.Id && taCorrection.RequestedBy != sessionData.User.Id)
                                {
                                    response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrection.UserId), taCorrection.UserId);
                                    return response;
                                }
                                break;
                            default:
                                response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(request.Status), request.Status);
                                return response;
                        }
                        break;
                    case AnnounceStatus.Approved:
                        switch (request.Status)
                        {
                            case AnnounceStatus.Canceled:
                                // Cancelling an approved correction triggers the recompute below,
                                // so the day must still be editable and its events unused.
                                if (TAUtils.IsEditingLocked(user.Id, taCorrection.StartDay))
                                {
                                    response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrection.StartDay), taCorrection.StartDay);
                                    return response;
                                }
                                if (worktimesNavigator.CheckEventsInUse(taCorrection, firstEditedDay, lastEditedDay))
                                {
                                    response.SetMessage((int)ClockServiceStatus.EVENTS_ALREADY_USED, "ta_correction_events_in_use");
                                    return response;
                                }
                                // Administrators need Department Update rights. FentevoWeb users
                                // must pass the same checks as when approving, and other session
                                // types are refused.
                                switch (sessionData.SessionType)
                                {
                                    case SessionTypes.AdministratorWeb:
                                        if (!ACL.HasRight(ObjectTypeEnum.Department, ActionsEnum.Update, user.DepartmentId.ToString()))
                                        {
                                            response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, ObjectTypeEnum.Department.ToString(), ActionsEnum.Update.ToString(), user.DepartmentId.ToString());
                                            return response;
                                        }
                                        break;
                                    case SessionTypes.FentevoWeb:
                                        if (IsSessionUser(user.Id) && !user.ProcessOwnTaCorrections)
                                        {
                                            response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, user.LastAndFirstName, nameof(user.ProcessOwnTaCorrections), user.Id.ToString());
                                            return response;
                                        }
                                        if (!IsSessionUser(user.Id) && !IsSessionUser(taCorrection.ThirdAddresseeId ?? 0) && !userACL.HasRight(ObjectTypeEnum.TA_corrections, ActionsEnum.Read, user.DepartmentId.ToString()))
                                        {
                                            response.SetMessageInsufficientRights((int)ClockServiceStatus.INSUFFICIENT_RIGHTS, ObjectTypeEnum.TA_corrections.ToString(), ActionsEnum.Read.ToString(), user.DepartmentId.ToString());
                                            return response;
                                        }
                                        break;
                                    default:
                                        response.SetMessageInvalidSession((int)ClockServiceStatus.INVALID_SESSION);
                                        return response;
                                }
                                break;
                            default:
                                response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(request.Status), request.Status);
                                return response;
                        }
                        break;
                    default:
                        response.SetMessageArgumentOutOfRange((int)ClockServiceStatus.OUT_OF_RANGE, nameof(taCorrection.Status), taCorrection.Status);
                        return response;
                }

                // The user's object lock, a connection and a transaction wrap the status change,
                // recompute, email and trace. An exception before Commit leaves the transaction
                // uncommitted.
                using (user.Locker.ObjectWriteLock())
                {
                    using (dbHelper.GetConnection())
                    {
                        using (var transaction = dbHelper.BeginTransaction())
                        {
                            // The null-conditional covers a session without a User, in which case
                            // 0 is passed as the processing user.
                            var recipients = UsersRepository.GetRecipients(ObjectTypeEnum.TA_processed_notification, user.DepartmentId, sessionData.User?.Id ?? 0, user.Id, taCorrection.ThirdAddresseeId ?? 0);
                            var processedRecipients = string.Join(", ", recipients.Select(u => u.Email).Distinct().OrderBy(m => m)).Truncate(255);

                            // Switches on the stored status, read before Approve, Reject or Cancel
                            // run. Processor fields are therefore filled only when a New
                            // correction is decided, and cancelling an Approved one keeps the
                            // earlier decision's data.
                            switch (taCorrection.Status)
                            {
                                case AnnounceStatus.New:
                                    taCorrection.ProcessedBy = sessionData.User.Id;
                                    taCorrection.ProcessedLastname = sessionData.User.Lastname;
                                    taCorrection.ProcessedFirstname = sessionData.User.Firstname;
                                    taCorrection.ProcessedAt = now;
                                    // A missing comment keeps any processed comment already
                                    // stored.
                                    taCorrection.ProcessedComment = request.Comment ?? taCorrection.ProcessedComment;
                                    taCorrection.ProcessedRecipients = processedRecipients;
                                    taCorrection.ProcessedIPAddress = GetRemoteIP();
                                    break;
                            }
                                                        
                            // request.Status has already been limited to these three values by the
                            // checks above.
                            switch (request.Status)
                            {
                                case AnnounceStatus.Approved:
                                    TaCorrectionsRepository.Approve(taCorrection);
                                    break;
                                case AnnounceStatus.Rejected:
                                    TaCorrectionsRepository.Reject(taCorrection);
                                    break;
                                case AnnounceStatus.Canceled:
                                    TaCorrectionsRepository.Cancel(taCorrection);
                                    break;
                            }

                            // Approval and cancellation rebuild work times; rejection skips this
                            // step.
                            if (request.Status != AnnounceStatus.Rejected)
                            {
                                // Reuses the navigator built earlier, over the range from
                                // firstEditedDay to lastEditedDay, which may have been narrowed.
                                var recomputeInput = new RecomputeInputInfo
                                {
                                    CallerSessionData = sessionData,
                                    UserId = taCorrection.UserId,
                                    StartDay = firstEditedDay,
                                    EndDay = lastEditedDay,
                                    SkipManual = true,
                                    OverwriteManual = false,
                                    DeleteManual = false,
                                    CheckMonthLocking = true,
                                    WorktimesNavigator = worktimesNavigator
                                };
                                // StartDay's work times are removed from the navigator before
                                // Recompute runs over the range.
                                recomputeInput.WorktimesNavigator.Delete(taCorrection.StartDay, taCorrection.StartDay, true);
                                TAUtils.Recompute(recomputeInput);
                            }

                            // The email and the trace both run inside the transaction, before
                            // Commit.
                            response.SentEmail = SendEmail(taCorrection, user, recipients);
                            response.Recipients = processedRecipients;
                            SaveTraceMessage(ServiceIds.AddonTaCorrectionsService_Process, taCorrection);

                            transaction.Commit();

                            return response;
                        }
                    }
                }
            }
        }

        private bool CheckLicenseAndSession(out AddonTaCorrectionsResponse response, out DateTime now, params SessionTypes[] sessionTypes)
        {
            response = new AddonTaCorrectionsResponse();
            // Local time rounded to seconds, which callers use for date limits and for RequestedAt
            // and ProcessedAt.
            now = DateTimeUtils.RoundTimeToSeconds(DateTime.Now);

            // The license check comes before the session check. Each failure returns false with
            // the matching status set on the response.
            if (!CodeksConfigManager.haveLicense(7, 3))
                return response.SetMessageInvalidLicense((int)ClockServiceStatus.INVALID_LICENSE);

            if (!sessionTypes.Contains(sessionData.SessionType))
                return response.SetMessageInvalidSession((int)ClockServiceStatus.INVALID_SESSION);

            
            // Filled only after both checks pass, and 0 when the session has no user.
            response.UserId = sessionData.User?.Id ?? 0;
            // Extends the configured days by any span between that horizon and the day after
            // EditingLockMonth, never going below the setting. Example: setting 1, today the 10th,
            // EditingLockMonth the 15th gives 16th minus 11th, which is 5 days, for a result of 6.
            // If EditingLockMonth were the 5th the difference would be negative and the result
            // would stay 1.
            response.DaysInAdvance = TASettings.TaCorrectionsDaysInAdvance + (int)Math.Max((TASettings.EditingLockMonth.AddDays(1) - now.Date.AddDays(TASettings.TaCorrectionsDaysInAdvance)).TotalDays, 0);
            
            return response.SetMessageSuccess();
        }

        private bool SendEmail(TaCorrection taCorrection, User user, List<User> recipients)
        {
            // When this setting disables these emails, the method returns true without sending
            // anything.
            if (!SettingsRepository.GetValue("mail_send_on_approval_or_rejection", true)) return true;

            // An empty recipient list is the only case that returns false.
            if (recipients.Count == 0)
            {
                log.LogMessage(Message.CODES_MODULE_NO_EMAIL_RECIPIENTS, $"No email recipients for {user}.", $"Id = {taCorrection.Id}", nameof(SendEmail));
                return false;
            }

            var doNotSendLinks = SettingsRepository.GetValue("mail_do_not_send_links", false);
            // Recipients are grouped by whether they are the employee and by language, so each
            // group receives one email in its language with the link suited to it.
            foreach (var r in recipients.GroupBy(u => Tuple.Create(u.Id == user.Id, u.Language)))
            {
                // Groups without a language fall back to the default language.
                var language = CodeksConfigManager.codeksDefaultLanguage;
                if (!string.IsNullOrEmpty(r.Key.Item2)) language = r.Key.Item2;
                
                var subject = TranslationManager.Translate("am_menu_request_ta_correction", language: language) + $" ({user.LastAndFirstName})";
                // Lines are joined with HTML breaks. The employee's name and the comments are
                // HTML-encoded before being inserted.
                var body = string.Join("<br>", new []
                {
                    TranslationManager.Translate("mm_user", language: language) + " " + System.Net.WebUtility.HtmlEncode(user.LastAndFirstName) + " " + TranslationManager.Translate("csm_has_requested_ta_correction", language: language) +".",
                    TranslationManager.Translate("am_permit_date_requested", language: language) + ": " + taCorrection.RequestedAt.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern),
                    TranslationManager.Translate("mm_date", language: language) + ": " + taCorrection.StartDay.ToString(CodeksConfigManager.defaultDateTimeFormats.ShortDatePattern),
                    TranslationManager.Translate("am_permit_status", language: language) + ": " + TranslationManager.Translate("am_stat_" + taCorrection.Status.DeclaredName().ToLowerInvariant(), language: language)
                });
                
                if (!string.IsNullOrWhiteSpace(taCorrection.RequestedComment)) 
                    body += "<br>" + TranslationManager.Translate("am_permit_comment", language: language) + ": " + System.Net.WebUtility.HtmlEncode(taCorrection.RequestedComment);
                if (!string.IsNullOrWhiteSpace(taCorrection.ProcessedComment))
                    body += "<br>" + TranslationManager.Translate("am_permit_notes", language: language) + ": " + System.Net.WebUtility.HtmlEncode(taCorrection.ProcessedComment);

                // Unless links are disabled by setting, the employee's group is linked to their
                // own corrections list and everyone else to the pending page with this
                // correction's id.
                if (doNotSendLinks) 
                    body += "<br>" + TranslationManager.Translate("csm_edit_absence_permission", language: language);
                else if (r.Key.Item1)
                    body += "<br><a href=\"" + TASettings.ServerURL + "/addons/tacorrections/showtacorrections.html\">" + TranslationManager.Translate("am_menu_request_ta_correction", language: language) + "</a>";
                else
                    body += "<br><a href=\"" + TASettings.ServerURL + "/addons/tacorrections/showpendingtacorrections.html?id=" + taCorrection.Id.ToString() +  "\">" + TranslationManager.Translate("am_menu_request_ta_correction", language: language) + "</a>";

                body += "<br><br>" + TranslationManager.Translate("csm_this_is_an_automated_message", language: language);

                log.LogMessage(Message.CODES_MODULE_SENDING_EMAIL, $"Sending email for {user}.", $"Id = {taCorrection.Id}", nameof(SendEmail));

                // One send per group, addressed to every email in that group.
                MailManager.Send(null, r.Select(u => u.Email), subject, body);
            }

            return true;
        }
        
        /// <summary>
        /// Writes a trace entry for a stored correction: an UPDATE on the employee, with StartDay
        /// used as both range bounds.
        /// </summary>
        private void SaveTraceMessage(ServiceIds serviceId, TaCorrection taCorrection)
        {
            // The message text is the translated status, the lowercased word for date, and
            // StartDay, all in the default language.
            var message = string.Join(" ", new[]
                {
                    TranslationManager.Translate("am_stat_" + taCorrection.Status.DeclaredName().ToLowerInvariant(), CodeksConfigManager.codeksDefaultLanguage),
                    TranslationManager.Translate("mm_date", CodeksConfigManager.codeksDefaultLanguage).ToLowerInvariant(),
                    taCorrection.StartDay.ToString(CodeksConfigManager.defaultDateTimeFormats.LongTimePattern)
                });
            SaveTraceMessage(serviceId, TraceAction.UPDATE, typeof(User), taCorrection.UserId, message, ServiceTraceTypes.TraceAcc, taCorrection.StartDay, taCorrection.StartDay);
        }
    }
}
