/*
 * Records one time-attendance event for a user and returns a TAEventsEditorResponse whose Status
 * and Message describe the first check that fails. It resolves the user, then checks the caller's
 * rights for the session type and event source, then the place and its location and geolocation
 * rules, the card, duplicates, month locking, the timetable, the button and the event type. The
 * checks and the write run under the global write lock, the user's write lock and a database
 * transaction, and every failure returns before Commit. A Manual event is inserted directly,
 * traced and recomputed for its day. Any other source is handed to HardwareManager after the
 * commit and awaited, and a copy of it is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using static Fentevo.Domain.AdminRight;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using UserCard = Fentevo.Domain.UserCard;

using PelmeRia;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

public partial class TAEventsEditorController : FentevoWebApiControllerBase
{
    // the body of the routed AddHardwareEvent (TAEventsEditorController.Recalculate.cs), not an action of its own
    [NonAction]
    public async Task<TAEventsEditorResponse> AddHardwareEvent(HardwareEventRequest request)
    {
        #region Check license and session

        // checkLicenseAndSession receives the response by ref and fills in a failure status when
        // it returns false, so the response is returned unchanged in that case.
        var result = new TAEventsEditorResponse();
        if (!checkLicenseAndSession(ref result))
            return result;

        #endregion

        #region Load data

        // The user is chosen in this order: the explicit UserId, then a card number in UserToken,
        // then the session's own user. For example, UserId 0 with an empty UserToken records the
        // event for the caller.
        Domain.User user;
        if (request.UserId != 0)
            user = UsersRepository.GetUser(request.UserId);
        else if (!string.IsNullOrEmpty(request.UserToken))
            user = UsersRepository.FindByCardNumber(request.UserToken);
        else
            user = sessionData.User;

        // A null user from either lookup, or a session without a user, ends here with -2 before
        // any lock is taken.
        if (user == null)
        {
            result.Message = "Failed, unknown user. Id=" + request.UserId + ", UserToken=" + request.UserToken;
            result.Status = -2;
            return result;
        }

        if (!user.IsTimeAttendance)
        {
            result.Message = "Failed, user " + user + " without time attendance.";
            result.Status = TAEventsEditorResponse.UserWithoutTimeAttendance;
            return result;
        }

        // dt is the requested time rounded to seconds; later steps may replace it with server
        // time. now is read once, so the event's creation time, the trace's ActionTime and those
        // replacements all share the same instant.
        var dt = DateTimeUtils.RoundTimeToSeconds(request.EventTime);
        var now = DateTime.Now;
        // How rights are checked depends on the session type. The WEB branch names
        // sessionData.Admin in its refusal and the WEB_CODEKS branch names sessionData.User. Any
        // other session type gets -1.
        switch (CurrentSessionType)
        {
            case SessionTypes.WEB:
                {
                    // In a WEB session only Manual and ManualIntegration can pass, and only with
                    // the edit right over the target user. Every other source, including Web and
                    // Mobile, falls to default and gets -8.
                    switch (request.EventSource)
                    {
                        case EventSource.Undefined:
                        case EventSource.AccessPluginAccept:
                            result.Message = "Failed, wrong event source. EventSource=" + request.EventSource;
                            result.Status = TAEventsEditorResponse.WrongEventSource;
                            return result;

                        case EventSource.Manual:
                        case EventSource.ManualIntegration:
                            if (sessionData.HasTimeAttendanceRight(user, ActionsEnum.edit, false, false))
                            {
                                break;
                            }
                            // Jumping to default reuses the single refusal message instead of
                            // repeating it.
                            goto default;

                        default:
                            // The client message is built from parts: a keyword, the admin's name
                            // marked as already translated, a second keyword and the target user's
                            // name.
                            result.ClientMessage = new List<MessageToTranslate>();
                            result.AddMessagePart(new MessageToTranslate("csm_administrator"));
                            result.AddMessagePart(new MessageToTranslate(sessionData.Admin.LastAndFirstname, isTranslated: true));
                            result.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
                            result.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, isTranslated: true));
                            result.Status = -8;
                            return result;
                    }
                }
                break;

            case SessionTypes.WEB_CODEKS:
                {
                    // In a WEB_CODEKS session, Web, Mobile and MobileIntegrationOffline are
                    // allowed only for the session's own user. Manual needs the edit right and
                    // MobileIntegration needs the developer right. ManualIntegration and any other
                    // source fall to default with -8.
                    switch (request.EventSource)
                    {
                        case EventSource.Undefined:
                        case EventSource.AccessPluginAccept:
                            result.Message = "Failed, wrong event source. EventSource=" + request.EventSource;
                            result.Status = TAEventsEditorResponse.WrongEventSource;
                            return result;

                        case EventSource.Web:
                            // A Web event ignores the client's time and takes the server's current
                            // time, then goes through the same own-user check as Mobile.
                            dt = DateTimeUtils.RoundTimeToSeconds(now);
                            goto case EventSource.Mobile;

                        case EventSource.Mobile:
                        case EventSource.MobileIntegrationOffline:
                            if (!sessionData.IsSessionUser(user.Id))
                            {
                                goto default;
                            }
                            break;

                        case EventSource.Manual:
                            if (!sessionData.HasTimeAttendanceRight(user, ActionsEnum.edit, false, false))
                            {
                                goto default;
                            }
                            break;

                        case EventSource.MobileIntegration:
                            if (!sessionData.HasTimeAttendanceRight(user, ActionsEnum.developer, false, false))
                            {
                                goto default;
                            }
                            break;

                        default:
                            result.ClientMessage = new List<MessageToTranslate>();
                            result.AddMessagePart(new MessageToTranslate("mm_user"));
                            result.AddMessagePart(new MessageToTranslate(sessionData.User.LastAndFirstName, isTranslated: true));
                            result.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events"));
                            result.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, isTranslated: true));
                            result.Status = -8;
                            return result;
                    }
                }
                break;

            default:
                result.Message = "Invalid session";
                result.Status = -1;
                return result;
        }

        // A change reason is required only for the Manual source, not for ManualIntegration, and
        // notes that are only whitespace count as missing. A null ChangeInfo also counts as
        // missing.
        if (TASettings.MandatoryReasonForChanges && string.IsNullOrWhiteSpace(request.ChangeInfo?.Notes) && request.EventSource == EventSource.Manual)
        {
            result.SetMessage(-52, "ta_missing_mandatory_change_reason");
            return result;
        }

        #endregion

        #region Load hardware event details

        HardwareEvent hardwareEvent;
        // The locks are taken before the transaction. This means the duplicate check against the
        // user's last event and the insert both happen while the locks are held. Every return
        // inside this block leaves without calling Commit.
        using (LockManager.Locker.WriteLock())
        using (user.Locker.ObjectWriteLock())
        using (var tr = DBManager.dbHelper.BeginTransaction())
        {
            // The place comes from PlaceId, then from LocationTag. Otherwise a Place that is not
            // saved is built with Id 0, named after the event source, marked as time attendance
            // and given the user's region at dt. The location checks below test for that Id 0.
            Place place;
            if (request.PlaceId != 0)
                place = PlacesRepository.GetPlace(request.PlaceId);
            else if (!string.IsNullOrEmpty(request.LocationTag))
                place = PlacesRepository.GetPlaceByLocationTag(request.LocationTag);
            else
                place = new Place { Name = request.EventSource.ToString(), isTimeAttendance = true, RegionId = RegionsRepository.GetCurrentByUserId(user.Id, dt) };

            // Only the two lookups can give null; the place built in the code is never null and
            // always passes the time-attendance check below.
            if (place == null)
            {
                result.Message = "Failed, unknown place or location tag. Id=" + request.PlaceId + ", LocationTag=" + request.LocationTag;
                result.Status = -22;
                return result;
            }

            if (!place.isTimeAttendance)
            {
                result.Message = "Failed, place " + place + " without time attendance.";
                result.Status = -47;
                return result;
            }

            // The place's time zone is used both to convert Web times and to fill in the event's
            // UTC offset and DST delta.
            var timeZoneInfo = TimeZonesRepository.GetTimeZoneInfo(place);

            // These checks depend on the source. A Web event can only arrive here from a
            // WEB_CODEKS session, so dt is the server time, which is now converted into the
            // place's time zone.
            switch (request.EventSource)
            {
                case EventSource.Web:
                    // For example, with this setting on, a request with neither PlaceId nor
                    // LocationTag gets the Place built in the code, whose Id is 0, so it fails
                    // with -31.
                    if (TASettings.WEBRegistrationRequiresLocation && place.Id == 0)
                    {
                        result.Message = "Failed, cannot register event without location";
                        result.Status = -31;
                        return result;
                    }
                    dt = TimeZoneInfo.ConvertTime(dt, timeZoneInfo);
                    break;

                case EventSource.Mobile:
                case EventSource.MobileIntegration:
                    if (TASettings.MobileRegistrationRequiresLocation && place.Id == 0)
                    {
                        result.Message = "Failed, cannot register event without location";
                        result.Status = -31;
                        return result;
                    }
                    // Geolocation rules apply only to places with EnableGeoLocation set, and only
                    // for the Mobile and MobileIntegration sources.
                    if (place.EnableGeoLocation)
                    {
                        // The geolocation license is found by its application number in the loaded licenses; when
                        // it is absent, or its limit is zero or less, the event is refused.
                        var currentLicense = CodeksConfigManager.allLicenses.FirstOrDefault(l => l.aNum == FentevoApplicationNumber.CodeksGeofencingController);
                        if (currentLicense == null)
                        {
                            result.Status = -7;
                            result.Message = "Invalid geolocation license";
                            return result;
                        }
                        if (currentLicense.itemsLimit <= 0)
                        {
                            result.Status = -7;
                            result.Message = "Geolocation license for invalid number of users";
                            return result;
                        }
                        // A limit from 1 to 1022 requires HardwareManager to confirm two things:
                        // that the license serial has reached the place, and that the user is
                        // allowed on that place. A limit of 1023 or more skips both checks.
                        if (currentLicense.itemsLimit < 1023)
                        {
                            // 1023 means unlimited, controllers are not sending tables in this case
                            if (!HardwareManager.Instance.IsLicenseOnGeoLocation(place.Id, currentLicense.serial))
                            {
                                result.Status = -51;
                                result.Message = "Failed, tables not sent after geolocation license change";
                                return result;
                            }
                            if (!HardwareManager.Instance.IsUserOnGeoLocation(place.Id, user.Id))
                            {
                                result.Message = "Failed, user does not have right to register on selected virtual controller";
                                result.Status = -8;
                                return result;
                            }
                        }
                    }
                    // With this setting on, a mobile event's time becomes the server time. Unlike
                    // Web, it is not converted into the place's time zone.
                    if (TASettings.MobileRegistrationRequiredActiveConnectionToServer)
                    {
                        dt = DateTimeUtils.RoundTimeToSeconds(now);
                    }
                    break;

                // An offline mobile integration event always needs a real place, whatever the
                // settings say.
                case EventSource.MobileIntegrationOffline:
                    if (place.Id == 0)
                    {
                        result.Message = "Failed, cannot register event without location";
                        result.Status = -31;
                        return result;
                    }
                    break;
            }

            // The cards are those returned for the user at dt. The card is picked by the explicit
            // card id, then by token; Manual, ManualIntegration and MobileIntegration take the
            // entry whose Id is 0, and any other source takes the first mobile card.
            var cardsForDateTime = UsersRepository.GetCardsForUser(user, dt, true);
            UserCard card;
            if (request.UserCardId != 0)
                card = cardsForDateTime.FirstOrDefault(c => c.Id == request.UserCardId);
            else if (!string.IsNullOrEmpty(request.UserToken))
                card = cardsForDateTime.FirstOrDefault(c => c.Card == request.UserToken);
            else if (request.EventSource == EventSource.Manual)
                card = cardsForDateTime.FirstOrDefault(uc => uc.Id == 0);
            else if (request.EventSource == EventSource.ManualIntegration)
                card = cardsForDateTime.FirstOrDefault(uc => uc.Id == 0);
            else if (request.EventSource == EventSource.MobileIntegration)
                card = cardsForDateTime.FirstOrDefault(uc => uc.Id == 0);
            else
                card = cardsForDateTime.FirstOrDefault(uc => uc.MobileCard);

            // -40 covers every case where nothing matched, for example a token that is not among
            // this user's cards at dt.
            if (card == null)
            {
                result.Message = "Selected card does not belong to user or is not TA card";
                result.Status = -40;
                return result;
            }

            // The card must suit the source. Web, Mobile and offline events need a mobile card of
            // type Card or Finger, because && binds tighter than ||, so a mobile Pin card fails.
            // MobileIntegration needs a card that is not mobile, of type Card, Pin or IP. The
            // manual sources accept Card, Pin, IP or Finger, whether or not the card is mobile.
            switch (request.EventSource)
            {
                case EventSource.Web:
                case EventSource.Mobile:
                case EventSource.MobileIntegrationOffline:
                    if (!card.MobileCard || card.CardMediaType != UserIDType.Card && card.CardMediaType != UserIDType.Finger)
                    {
                        result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                        result.Status = TAEventsEditorResponse.WrongEventSource;
                        return result;
                    }
                    break;

                case EventSource.MobileIntegration:
                    if (card.MobileCard || card.CardMediaType != UserIDType.Card && card.CardMediaType != UserIDType.Pin && card.CardMediaType != UserIDType.IP)
                    {
                        result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                        result.Status = TAEventsEditorResponse.WrongEventSource;
                        return result;
                    }
                    break;

                case EventSource.Manual:
                case EventSource.ManualIntegration:
                    if (card.CardMediaType != UserIDType.Card && card.CardMediaType != UserIDType.Pin && card.CardMediaType != UserIDType.IP && card.CardMediaType != UserIDType.Finger)
                    {
                        result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                        result.Status = TAEventsEditorResponse.WrongEventSource;
                        return result;
                    }
                    break;

                default:
                    result.Message = "Failed, wrong event source. EventSource=" + request.EventSource + ", MobileCard=" + card.MobileCard;
                    result.Status = TAEventsEditorResponse.WrongEventSource;
                    return result;
            }

            // An event counts as a duplicate only when its time equals the user's LastUserEvent
            // exactly. When the user has no stored status, this check passes.
            var taStatus = TAUserStatusRepository.GetForUserIfExists(user.Id, false);
            if (taStatus?.LastUserEvent == dt)
            {
                result.Message = "Failed, duplicated event. EventTime=" + dt;
                result.Status = -27;
                return result;
            }
            // Month locking is checked only when the session asks for it. The message is a
            // keyword, marked with Translated set to false.
            if (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, dt))
            {
                result.Message = "csm_editing_already_locked";
                result.Translated = false;
                result.Status = -37;
                return result;
            }

            // The timetable is looked up by user, time, card number and place; an Id of 0 means
            // none was found.
            var timetable = TimetablesRepository.GetTimetableForUser(user.Id, dt, card.Card, place.Id);
            if (timetable.Id == 0)
            {
                result.Message = "Failed, timetable not found. UserId=" + user.Id + ", PlaceId=" + place.Id + ", EventTime=" + dt;
                result.Status = -26;
                return result;
            }
            if (!timetable.IsTimeAttendance)
            {
                result.Message = "Failed, timetable " + timetable + " without time attendance.";
                result.Status = TAEventsEditorResponse.TimetableWithoutTimeAttendance;
                return result;
            }

            // KeyCode 0 means no button was pressed. A nonzero code must match a keypad button,
            // and it is stored in Button.
            if (request.KeyCode != 0)
            {
                var keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(request.KeyCode);
                if (keypadButton == null)
                {
                    result.Message = "Failed, unknown button. KeyCode=" + request.KeyCode;
                    result.Status = -23;
                    return result;
                }
            }

            // A Direction parameter on the place's connected reader overrides the requested type:
            // In gives 1, Out gives 2 and InOut gives 3. For example, a request with type 2 at an
            // "In" reader becomes 1. If the parameter is missing or does not parse, the requested
            // type is kept.
            var evtType = request.EventType;
            var directionParameter = HardwareRepository.GetReaderParameter(place.ConnectedReader, "Direction");
            if (Enum.TryParse<ReaderDirection>(directionParameter?.Value, out var readerDirection))
            {
                switch (readerDirection)
                {
                    case ReaderDirection.In:
                        evtType = 1;
                        break;
                    case ReaderDirection.Out:
                        evtType = 2;
                        break;
                    case ReaderDirection.InOut:
                        evtType = 3;
                        break;
                }
            }
            // Only the types 1, 2 and 3 get past this point. The type must then also be one of
            // TAEvents and exist in EventTypesRepository, whose Code becomes EventId.
            if (evtType is not 1 and not 2 and not 3)
            {
                result.Message = "Failed, event type out of range. EventType=" + evtType;
                result.Status = TAEventsEditorResponse.EventTypeOutOfRange;
                return result;
            }

            if (!TAEvents.Contains(evtType))
            {
                result.Message = "Failed, not a time attendance event. EventType=" + evtType;
                result.Status = -28;
                return result;
            }

            var eventType = EventTypesRepository.GetByCode(evtType);
            if (eventType == null)
            {
                result.Message = "Failed, unknown event type. EventType=" + evtType;
                result.Status = -24;
                return result;
            }

            // The event is created with now, controller 0 and reader 0. Its UTC offset and DST
            // delta are taken from the place's time zone at dt.
            hardwareEvent = new HardwareEvent(now)
            {
                UserId = user.Id,
                Username = user.Firstname,
                UserLastname = user.Lastname,
                UserToken = card.Card,
                UserTokenType = card.GetIDType(),
                Department = DepartmentsRepository.GetName(user.DepartmentId),
                PlaceId = place.Id,
                PlaceName = place.GetFullName(),
                ControllerId = 0,
                Reader = 0,
                Button = request.KeyCode,
                EventId = eventType.Code,
                EventTime = dt,
                EventSource = request.EventSource,
                HasTZOffset = true,
                UTCOffset = FentevoEvent.GetUTCOffset(timeZoneInfo, dt),
                DSTDelta = FentevoEvent.GetDSTDelta(timeZoneInfo, dt),
                IPAddress = RemoteIpAddress,
                LocationTag = request.LocationTag,
                GeoLatitude = request.GeoLatitude,
                GeoLongitude = request.GeoLongitude,
                GeoAltitude = request.GeoAltitude,
                GeoAccuracy = request.GeoAccuracy
            };
            // The request's notes are copied only when ReplaceNotes is set and the notes are not
            // empty.
            if (!string.IsNullOrEmpty(request.Notes) && request.ReplaceNotes)
                hardwareEvent.Notes = request.Notes;
            // The Original fields start out equal to the values just set.
            hardwareEvent.OriginalButton = hardwareEvent.Button;
            hardwareEvent.OriginalEventId = hardwareEvent.EventId;
            hardwareEvent.OriginalEventTime = hardwareEvent.EventTime;
            hardwareEvent.OriginalUserToken = hardwareEvent.UserToken;
            hardwareEvent.OriginalControllerId = hardwareEvent.ControllerId;
            hardwareEvent.OriginalReader = hardwareEvent.Reader;

            // If the place has a Contingent priority for this event type, the event is linked to
            // that priority, needs confirmation and starts unconfirmed. Any other status, or no
            // entry at all, leaves these fields unchanged.
            var evtPrioritiesAtPlaces = FentevoObjectCollection<EventPriorityAtPlace>.GetByPropertyIfSet("PlaceId", hardwareEvent.PlaceId);
            var evtPriorityAtPlace = evtPrioritiesAtPlaces.FirstOrDefault(epp => epp.EventTypeId == eventType.Code);
            if (evtPriorityAtPlace != null)
            {
                if (evtPriorityAtPlace.Status == PriorityAtPlaceStatus.Contingent)
                {
                    hardwareEvent.EventPriorityAtPlaceId = evtPriorityAtPlace.Id;
                    hardwareEvent.RequireConfirmation = true;
                    hardwareEvent.Confirmed = false;
                }
            }

            // Only Manual events are inserted here, inside the transaction. A change trace is
            // written, with a null old value and the event time in "s" format as the new value.
            // The user's data for the event's day is then recomputed, with DeleteManual set, and
            // the result is returned to the client.
            if (request.EventSource == EventSource.Manual)
            {
                HardwareEventsRepository.Insert(hardwareEvent);

                var changeInfo = new TAChangeInfo
                {
                    ChangeAction = TaChangeActions.CaseChangeManually,
                    Notes = request.ChangeInfo?.Notes,
                    EditorAdmin = sessionData.Admin?.Id ?? 0,
                    EditorUser = sessionData.User?.Id ?? 0,
                    CallerType = sessionData.CallerType,
                    ActionTime = now,
                    RemoteAddress = RemoteIpAddress,
                    UserId = hardwareEvent.UserId,
                    DateFrom = hardwareEvent.EventTime.Date,
                    DateTo = hardwareEvent.EventTime.Date,
                    Details = new List<TaChangeInfoDetail> { new TaChangeInfoDetail { ChangedProperty = TaChangeProperties.EventTime, OldValue = null, NewValue = hardwareEvent.EventTime.ToString("s") } }
                };
                TaTraceRerpository.Add(changeInfo);

                var recomputeInputInfo = new RecomputeInputInfo
                {
                    CallerSessionData = sessionData,
                    UserId = hardwareEvent.UserId,
                    StartDay = hardwareEvent.EventTime.Date,
                    EndDay = hardwareEvent.EventTime.Date,
                    SkipManual = false,
                    OverwriteManual = false,
                    DeleteManual = true,
                    CheckMonthLocking = sessionData.CheckMonthLocking,
                    WorktimesNavigator = new TAWorktimesNavigator(hardwareEvent.UserId, hardwareEvent.EventTime, hardwareEvent.EventTime, true, true)
                };
                TAUtils.Recompute(recomputeInputInfo);
                result.RecomputeResults = new List<RecomputeResult>(1) { recomputeInputInfo.ToRecomputeResult() };
            }

            // The trace message is written for every source, dated at the event time.
            SaveTraceMessage(ServiceIds.HardwareEvent, TraceAction.insert, typeof(Domain.User), user.Id, "",
                ServiceTraceTypes.NoTrace, dateParamFrom: dt);

            // The commit happens only after every check has passed and any Manual insert and
            // recompute are done; the locks are released after it.
            tr.Commit();

            Log("Added HardwareEvent", "for " + user + " at " + dt, nameof(AddHardwareEvent));
        }

        // Any source other than Manual goes to HardwareManager only after the commit and after the
        // locks are released. The wait task is taken before the handoff and awaited afterwards, so
        // the response is built only when that task completes.
        if (request.EventSource != EventSource.Manual)
        {
            var waitProcessing = hardwareEvent.WaitProcessing();

            HardwareManager.Instance.AddHardwareEvent(hardwareEvent);

            await waitProcessing;

            // The client receives a clone of the event, not the event itself, with the user's name
            // and " | " put in front of its notes. A Manual request returns no Events, only
            // RecomputeResults.
            var newtLocal = hardwareEvent.Clone();
            newtLocal.Notes = $@"{user.LastAndFirstName} | {newtLocal.Notes}";
            result.Events = new List<HardwareEvent> { newtLocal };
        }

        #endregion

        return result;
    }
}
