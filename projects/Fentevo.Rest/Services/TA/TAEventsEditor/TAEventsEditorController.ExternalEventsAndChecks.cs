/*
 * Handles the attendance-editor endpoints that switch the ignore-in-attendance flag on a presence
 * announcement or an imported command, confirm a stored hardware event, and take in a hardware
 * event posted by an external system. Each ignore endpoint takes the global write lock, checks
 * license, session and per-user rights, then holds the affected user's object lock and one
 * database transaction. Inside that transaction it updates the record, recomputes the covered
 * days, writes a change record and a trace, and commits. An external event gets a priority rule
 * for its place and event type, and a matching active rule marks it as needing confirmation, which
 * ConfirmHardwareEvent later sets. The private helpers fill the shared response with a status and
 * message on the first failed check, or build and store change-info records.
 */
using PelmeRia;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Fentevo.SDK.V9;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Shared.Requests;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    public partial class TAEventsEditorController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Ignoriranje odsotnosti (prejavljene najave) v evidencah TA, tako da se ne upoštevajo pri prikazu lestvice in izračunu vračanja ur
        /// </summary>
        /// <key>fa4b97e885f5e8b8ddaa9199afda6b10</key>
        [HttpPost]
        [Route("TA/TAEventsEditor/IgnorePresenceAnnounce")]
        public TAEventsEditorResponse IgnorePresenceAnnounce(TAEventsEditorIgnoreRequest request)
        {
            // The global write lock is held for the whole request, including the rights checks, so
            // no other locked request can change the announcement between being read here and
            // being updated below.
            using (LockManager.Locker.WriteLock())
            {
                // Status starts at 0 and RecomputeResults stays unset unless the update reaches
                // the commit at the end.
                TAEventsEditorResponse response = new TAEventsEditorResponse(null, 0);

                // The lookup comes first because its user and start date feed the rights check.
                PresenceAnnounce presenceAnnounce = PresenceAnnounceRepository.Select(request.Id);
                if (presenceAnnounce == null)
                {
                    response.Status = (int)ResultStatus.UnknownPresenceAnnounce;
                    response.Message = "Unknown PresenceAnnounce: " + request.Id;
                    return response;
                }

                // This license check, with its own arguments, comes on top of the general license
                // test in checkLicenseAndSession, and either one can reject the request on its
                // own.
                if (!CodeksConfigManager.haveLicense(7, 2))
                {
                    response.Status = (int)ResultStatus.UnauthorizedLicense;
                    response.Message = "Invalid license";
                    return response;
                }

                // The two checks use short-circuit &&, so rights are not checked when license or
                // session fail. Either failure leaves its status on the response and drops through
                // to the final return without changing anything.
                if ((checkLicenseAndSession(ref response))
                && (checkRights(ref response, AdminRight.ActionsEnum.Write, presenceAnnounce.DateFrom.Date, presenceAnnounce.UserId)))
                {
                    // When the setting demands a reason, a blank or whitespace-only note rejects
                    // the request before any lock or transaction is opened.
                    if (TASettings.MandatoryReasonForChanges)
                    {
                        if (string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                        {
                            response.SetMessage((int)ResultStatus.InvalidRequestData, "ta_missing_mandatory_change_reason", false);
                            return response;
                        }
                    }

                    User attendanceUser = UsersRepository.GetUser(presenceAnnounce.UserId);

                    // The user's object lock is taken after the global lock and before the
                    // transaction. ProcessExternalEvents below takes them in the same order.
                    using (attendanceUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            Log("TAEventsEditorService.UpdateLeaveAnnounce: UserId=" + presenceAnnounce.UserId + ", Id=" + presenceAnnounce.Id +
                                ", DateFrom=" + presenceAnnounce.DateFrom + ", DateTo=" + presenceAnnounce.DateTo);

                            // The announcement's type name goes into the audit text. Statistic id
                            // 0 means a plain leave with a translated label. Any other id uses the
                            // statistic's own text, or the bare id when the statistic cannot be
                            // found, so id 14 with no statistic gives "14".
                            string oldPresenceTypeName;
                            if (presenceAnnounce.StatisticId == 0)
                            {
                                oldPresenceTypeName = TranslationManager.Translate("mm_leave", null, CodeksConfigManager.codeksDefaultLanguage);
                            }
                            else
                            {
                                Statistic leaveStatistic = StatisticsRepository.GetById(presenceAnnounce.StatisticId);
                                oldPresenceTypeName = leaveStatistic?.ToString() ?? presenceAnnounce.StatisticId.ToString();
                            }

                            // Old and new texts share the same type name and differ only in the
                            // ignore/do-not-ignore prefix, so the change record shows only the
                            // flag flip, for example "ignore X" to "do not ignore X".
                            string oldValue = TranslationManager.Translate(presenceAnnounce.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + " " + oldPresenceTypeName;
                            string newValue = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + " " + oldPresenceTypeName;

                            // Both texts are built before this assignment because the old one
                            // reads the flag value that is about to be replaced.
                            presenceAnnounce.IgnoreInTA = request.IgnoreInTA;

                            PresenceAnnounceRepository.Update(presenceAnnounce);

                            // The recompute covers the whole days from the announcement's start
                            // date to its end date, both included. It passes the caller's session
                            // and its month-locking choice along, and sets DeleteManual while the
                            // other two manual flags stay false.
                            var recomputeInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,

                                UserId = presenceAnnounce.UserId,
                                StartDay = presenceAnnounce.DateFrom.Date,
                                EndDay = presenceAnnounce.DateTo.Date,

                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,

                                CheckMonthLocking = sessionData.CheckMonthLocking,

                                WorktimesNavigator = new TAWorktimesNavigator(presenceAnnounce.UserId, presenceAnnounce.DateFrom, presenceAnnounce.DateTo, true, true)
                            };

                            // The recompute runs inside the open transaction, after the update and
                            // before the change record. If it throws, Commit below is never
                            // reached.
                            TAUtils.Recompute(recomputeInfo);

                            // The change record carries the caller's note and the two texts built
                            // above, and AddChangeInfo trims its dates to whole days.
                            AddChangeInfo(attendanceUser, TaChangeActions.UpdateLeaveAnnounce, TaChangeProperties.Type, request.ChangeInfo.Notes, oldValue, newValue, presenceAnnounce.DateFrom, presenceAnnounce.DateTo);

                            SaveTraceMessage(ServiceIds.TAEventsEditorIgnorePresenceAnnounce, TraceAction.Change, typeof(User), presenceAnnounce.UserId, newValue, ServiceTraceTypes.Info, presenceAnnounce.DateFrom, presenceAnnounce.DateTo);

                            // Commit is reached only when every earlier step returned without
                            // throwing, so the update, recompute, change record and trace either
                            // all pass this point or none do.
                            transaction.Commit();

                            // Only a committed request returns recompute results. Every early
                            // return leaves this property unset.
                            response.RecomputeResults = new List<RecomputeResult> { recomputeInfo.ToRecomputeResult() };
                        }
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Ignoriranje ukaza
        /// </summary>
        /// <key>6473d9379ab07a5774754f462a121e1f</key>
        [HttpPost]
        [Route("TA/TAEventsEditor/IgnoreCommand")]
        public TAEventsEditorResponse IgnoreCommand(TAEventsEditorIgnoreRequest request)
        {
            // Same flow as IgnorePresenceAnnounce, applied to an imported command. This endpoint
            // checks no extra license beyond checkLicenseAndSession.
            using (LockManager.Locker.WriteLock())
            {
                TAEventsEditorResponse response = new TAEventsEditorResponse(null, 0);

                // The command's parsed user and date range drive the rights check, the recompute
                // window and the change record.
                Fentevo.Domain.TA.Command command = ImportCommandsRepository.Get(request.Id);
                if (command == null)
                {
                    response.Status = (int)ResultStatus.UnknownCommand;
                    response.Message = "Unknown Command Rec: " + request.Id;
                    return response;
                }

                // The rights check uses the command's parsed start date, so the month lock is
                // tested against the month in which the command begins.
                if ((checkLicenseAndSession(ref response))
                && (checkRights(ref response, AdminRight.ActionsEnum.Write, command.ParsedDateFrom.Date, command.ParsedUserId)))
                {
                    if (TASettings.MandatoryReasonForChanges)
                    {
                        if (string.IsNullOrWhiteSpace(request.ChangeInfo.Notes))
                        {
                            response.SetMessage((int)ResultStatus.InvalidRequestData, "ta_missing_mandatory_change_reason", false);
                            return response;
                        }
                    }
                    User attendanceUser = UsersRepository.GetUser(command.ParsedUserId);

                    using (attendanceUser.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            log.LogMessage(Fentevo.FentevoLib.Logger.Message.IgnoreCommand, "UserId=" + command.ParsedUserId + ", Rec=" +
                                command.Rec + ", fromTime=" + command.ParsedDateFrom + ", toTime=" + command.ParsedDateTo, "", "IgnoreCommand");

                            // The command's Rec value is the fallback label, used when the
                            // operation text does not resolve to an operation handled below.
                            string oldCommandTypeName = command.Rec.ToString();
                            // TryParse also accepts numeric strings that match no member, and
                            // IsDefined rejects those. Operation "99" would therefore leave the
                            // Rec label in place, and only AddLeave and AttendanceOpenClose
                            // replace it.
                            if (Enum.TryParse(command.Operation, out ImportCommandOperation operation)
                                && Enum.IsDefined(operation))
                            {
                                switch (operation)
                                {
                                    case ImportCommandOperation.AddLeave:
                                        if (command.ParsedStatId == 0)
                                        {
                                            oldCommandTypeName = TranslationManager.Translate("mm_leave", null, CodeksConfigManager.codeksDefaultLanguage);
                                        }
                                        else
                                        {
                                            var statName = StatisticsRepository.GetById(command.ParsedStatId)?.ToString();
                                            oldCommandTypeName = statName ?? command.ParsedStatId.ToString();
                                        }
                                        break;
                                    case ImportCommandOperation.AttendanceOpenClose:
                                        oldCommandTypeName = TranslationManager.Translate("mm_entry_exit", CodeksConfigManager.codeksDefaultLanguage);
                                        break;
                                }
                            }

                            // As with announcements, the old and new texts share one type label
                            // and differ only in the translated ignore prefix.
                            string oldValue = TranslationManager.Translate(command.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + " " + oldCommandTypeName;
                            string newValue = TranslationManager.Translate(request.IgnoreInTA ? "takit_ignore" : "takit_do_not_ignore", CodeksConfigManager.codeksDefaultLanguage) + " " + oldCommandTypeName;

                            command.IgnoreInTA = request.IgnoreInTA;

                            // Save persists the changed flag before the recompute reads the user's
                            // data for the affected days.
                            ImportCommandsRepository.Save(command);

                            var recomputeInfo = new RecomputeInputInfo
                            {
                                CallerSessionData = sessionData,

                                UserId = command.ParsedUserId,
                                StartDay = command.ParsedDateFrom.Date,
                                EndDay = command.ParsedDateTo.Date,

                                SkipManual = false,
                                OverwriteManual = false,
                                DeleteManual = true,

                                CheckMonthLocking = sessionData.CheckMonthLocking,

                                WorktimesNavigator = new TAWorktimesNavigator(command.ParsedUserId, command.ParsedDateFrom, command.ParsedDateTo, true, true)
                            };

                            TAUtils.Recompute(recomputeInfo);

                            // The change is logged as an IgnoreInTA property change under the
                            // IgnoreCommand action. IgnorePresenceAnnounce logs its change as a
                            // Type change under UpdateLeaveAnnounce.
                            AddChangeInfo(attendanceUser, TaChangeActions.IgnoreCommand, TaChangeProperties.IgnoreInTA, request.ChangeInfo.Notes, oldValue, newValue, command.ParsedDateFrom, command.ParsedDateTo);

                            SaveTraceMessage(ServiceIds.TAEventsEditorIgnoreCommand, TraceAction.Change, typeof(User), command.ParsedUserId, newValue, ServiceTraceTypes.Info, command.ParsedDateFrom, command.ParsedDateTo);

                            transaction.Commit();

                            response.RecomputeResults = new List<RecomputeResult> { recomputeInfo.ToRecomputeResult() };
                        }
                    }
                }

                return response;
            }
        }

        /// <summary>
        /// Označevanje dogodkov iz strojne opreme kot potrjenih
        /// </summary>
        /// <key>ba05ff9f2e1afb0c3baec9b352c7c421</key>
        /// <key>a421d87644ed77552c9b2aa8d0ed67ab</key>
        [HttpPost]
        [Route("TA/TAEventsEditor/ConfirmHardwareEvent")]
        public ConfirmHardwareEventResponse ConfirmHardwareEvent(ConfirmHardwareEventRequest request)
        {
            // This endpoint checks no license, session or rights. It only needs the event to
            // exist.
            using (LockManager.Locker.UpgradableReadLock())
            {
                ConfirmHardwareEventResponse response = new ConfirmHardwareEventResponse();

                HardwareEvent hardwareEvent = HardwareEventsRepository.Select(request.HardwareEventId);

                // The event id is echoed before the existence check, so every response names the
                // event it was about, including failures.
                response.HardwareEventId = request.HardwareEventId;

                if (hardwareEvent == null)
                {
                    response.Status = (int)ResultStatus.InvalidRequestData;
                    response.Message = "Unknown HardwareEvent: " + request.HardwareEventId;
                    return response;
                }

                // The confirmation comment goes in front of any existing notes. Comment "ok" over
                // notes "late" gives "ok | late", and empty notes give just "ok".
                if (request.RequiresComment)
                {
                    if (string.IsNullOrEmpty(hardwareEvent.Notes))
                    {
                        hardwareEvent.Notes = request.ConfirmationComment;
                    }
                    else
                    {
                        hardwareEvent.Notes = request.ConfirmationComment + " | " + hardwareEvent.Notes;
                    }

                    // ConfirmationComment is filled only on this path and returns the whole
                    // combined note, not just the new comment.
                    response.ConfirmationComment = hardwareEvent.Notes;
                }

                // These fields undo the unconfirmed state that ProcessExternalEvents sets when an
                // active priority rule matches. They record the admin id taken from the request
                // and the server's local time.
                hardwareEvent.Confirmed = true;
                hardwareEvent.ConfirmedOn = DateTime.Now;
                hardwareEvent.ConfirmedByAdminId = request.AdminId;

                int affectedCount = HardwareEventsRepository.Update(hardwareEvent);

                // An update that changes no rows is reported as an error, but the in-memory event
                // is already marked confirmed and the echoed id is kept.
                if (affectedCount == 0)
                {
                    response.Status = (int)ResultStatus.GeneralIUDError;
                    response.Message = "HardwareEvent not marked as confirmed";
                }

                return response;
            }
        }

        /// <summary>
        /// Sprejemanje HW dogodkov iz eksternega sistema
        /// </summary>
        /// <key>b3497f55bb35c1612e941de2b13e8fa0</key>
        [HttpPost]
        [AllowAnonymous]
        [Route("TA/TAEventsEditor/ProcessExternalEvents")]
        public async Task<ExternalEventProcessorResponse> ProcessExternalEvents(ExternalEventProcessorRequest request)
        {
            // The full request is serialized into the log before any check, so rejected calls are
            // logged as well.
            Log("Start", JsonSerializer.Serialize(request), "ProcessExternalEvents");

            var processorResponse = new ExternalEventProcessorResponse();
            // The endpoint allows anonymous calls, so this license check and the setting check
            // below are the only gates before the event is recorded. Status values here are
            // numeric codes turned into strings, while success later returns "ok".
            if (!CodeksConfigManager.haveLicense(7, 15))
            {
                Log("License", "Invalid license", "ProcessExternalEvents");
                processorResponse.Status = ((int)ResultStatus.UnauthorizedLicense).ToString();
                processorResponse.ErrorMsg = "Invalid license";
                return processorResponse;
            }

            // The setting defaults to false when absent, so the endpoint stays closed until it is
            // switched on explicitly.
            if (!SettingsRepository.GetValue("ExternalEventProcessorEndPoint", false))
            {
                Log("Setting", "ExternalEventProcessorEndPoint Setting turned off", "ProcessExternalEvents");
                processorResponse.Status = ((int)ResultStatus.IllegalState).ToString();
                processorResponse.ErrorMsg = "ExternalEventProcessorEndPoint setting is turned off";
                return processorResponse;
            }

            User target = null;
            // The personal id is tried first, and an empty id or "0" skips it. UserId "0" with
            // CardId "A1" resolves by card alone, and a personal id that matches no one also falls
            // back to the card.
            if (!string.IsNullOrEmpty(request.UserId) && request.UserId != "0")
            {
                target = UsersRepository.FindByPersonalId(request.UserId);
            }
            if (target == null)
            {
                target = UsersRepository.FindByCardNumber(request.CardId);
            }
            if (target == null)
            {
                processorResponse.Status = ((int)ResultStatus.UnknownUser).ToString();
                processorResponse.ErrorMsg = "User doesn't exist. Id = " + request.UserId + ", UserToken=" + request.CardId;
                Log("User", processorResponse.ErrorMsg, "ProcessExternalEvents");
                return processorResponse;
            }

            // DateTime.Parse throws on text it cannot read. That happens before any lock or
            // transaction is opened, so a bad time changes nothing. Receive time is server local
            // time.
            DateTime eventTime = DateTimeUtils.RoundTimeToSeconds(DateTime.Parse(request.EventTime));
            DateTime receivedTime = DateTime.Now;
            HardwareEvent hwevent;
            // The lock order is the same as in the ignore endpoints: global write lock, then the
            // user's object lock, then the transaction.
            using (LockManager.Locker.WriteLock())
            {
                using (target.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // An unknown place code does not reject the event. It gets PlaceId 0 and a
                        // name made from the code, so code "B7" gives "PlaceCode_B7".
                        var place = PlacesRepository.GetPlaceByCode(request.PlaceId);
                        string placeFullName = "PlaceCode_" + request.PlaceId;
                        if (place != null)
                        {
                            placeFullName = place.GetFullName();
                        }

                        // The event is built in memory here and handed to the hardware manager
                        // after the locks are released. Inside the transaction, only the trace
                        // message is written.
                        hwevent = new HardwareEvent(receivedTime);
                        hwevent.UserId = target.Id;
                        hwevent.Username = target.Firstname;
                        hwevent.UserLastname = target.Lastname;
                        hwevent.UserToken = request.CardId;
                        hwevent.UserTokenType = UserIDType.Card;
                        hwevent.Department = DepartmentsRepository.GetName(target.DepartmentId);
                        hwevent.PlaceId = place == null ? 0 : place.Id;
                        hwevent.PlaceName = placeFullName;
                        // Controller and reader are fixed at 0, and the token type is always Card,
                        // because external events come with no physical device.
                        hwevent.ControllerId = 0;
                        hwevent.Reader = 0;
                        hwevent.Button = request.EventButton;
                        hwevent.EventId = request.EventId;
                        hwevent.EventTime = eventTime;
                        // The offset and daylight-saving delta are computed for the configured
                        // default time zone at the event's own time, not at receive time.
                        hwevent.HasTZOffset = true;
                        hwevent.UTCOffset = FentevoEvent.GetUTCOffset(CodeksConfigManager.DefaultTimeZone, eventTime);
                        hwevent.DSTDelta = FentevoEvent.GetDSTDelta(CodeksConfigManager.DefaultTimeZone, eventTime);
                        hwevent.IPAddress = RemoteIpAddress;
                        // The Original* fields copy the values just set, so they start out equal
                        // to the current ones.
                        hwevent.OriginalButton = hwevent.Button;
                        hwevent.OriginalEventId = hwevent.EventId;
                        hwevent.OriginalEventTime = hwevent.EventTime;
                        hwevent.OriginalUserToken = hwevent.UserToken;
                        hwevent.OriginalControllerId = hwevent.ControllerId;
                        hwevent.OriginalReader = hwevent.Reader;

                        // Priority rules are fetched by the event's place id, which is 0 when the
                        // place code was unknown.
                        var eventPrioritiesAtPlace =
                            FentevoObjectCollection<EventPriorityAtPlace>.GetByPropertyIfSet(nameof(hwevent.PlaceId),
                                hwevent.PlaceId);

                        // Only the first rule whose event type equals the posted event id counts,
                        // and further matches are ignored.
                        var eventPriorityAtPlace = eventPrioritiesAtPlace.FirstOrDefault(eventPriority => eventPriority.EventTypeId == request.EventId);

                        if (eventPriorityAtPlace != null)
                        {
                            // A matching rule that is not Active leaves the event's confirmation
                            // fields at their defaults.
                            if (eventPriorityAtPlace.Status == PriorityAtPlaceStatus.Active)
                            {
                                hwevent.EventPriorityAtPlaceId = eventPriorityAtPlace.Id;
                                hwevent.RequireConfirmation = true;
                                hwevent.Confirmed = false;
                            }
                        }

                        // The trace carries an empty text and only the event time, with no end
                        // time.
                        SaveTraceMessage(ServiceIds.TAEventsEditorProcessExternalEvents, TraceAction.Change, typeof(User), target.Id, "", ServiceTraceTypes.Info, eventTime);

                        transaction.Commit();

                        Log("Added ProcessExternalEvents", "for " + target.LastAndFirstName + " at " + eventTime.ToString(), "ProcessExternalEvents");
                    }

                }
            }

            // The wait task is obtained before the event is queued, so it exists before any
            // processing of the event begins. The locks have already been released at this point.
            var processingTask = hwevent.WaitProcessing();
            HardwareManager.Instance.AddHardwareEvent(hwevent);
            // The request does not finish until the hardware manager has processed the event, so
            // the reply reflects processing that has already happened.
            await processingTask;

            // The reply action depends on a setting. Any value other than AccessesForUser, or no
            // access found, returns the Nothing action.
            SettingsRepository.ExternalEventProcessorEndpointResponseContent responseContent =
                SettingsRepository.GetValue<SettingsRepository.ExternalEventProcessorEndpointResponseContent>("ExternalEventProcessorEndpointResponseContent");
            string action = SDKV9Functions.Nothing.ToString();
            if (responseContent == SettingsRepository.ExternalEventProcessorEndpointResponseContent.AccessesForUser) 
            {
                // Access is looked up for the resolved user and card, at the event time, at the
                // event's place only, and at place 0 when the place code was unknown.
                List<Fentevo.Domain.Access> userAccesses = AccessGroupsRepository.GetAccessesForUser(
                    target.Id, request.CardId, eventTime,
                    new List<int>() { hwevent.PlaceId });
                // One or more accesses is enough to reply with OpenLock, whatever the accesses
                // contain.
                if (userAccesses.Count > 0) action = SDKV9Functions.OpenLock.ToString();
            }

            processorResponse.Status = "ok";
            processorResponse.ErrorMsg = "";
            processorResponse.Action = action;
            processorResponse.Sound = "None";
            processorResponse.ShowMessage = false;
            processorResponse.Message1L = "Completed";
            processorResponse.Message2L = "Success";
            // The right-hand text is the receive time, so a request received at 14:05:09 shows
            // "14:05:09".
            processorResponse.Message2R = receivedTime.ToString("HH:mm:ss");
            processorResponse.LcdMessageDuration = 2;
            return processorResponse;
        }

        /// <summary>
        /// Passes when either of the two licenses is present and the request's session is valid, in
        /// that order. A failure writes status and message into the caller's response and returns
        /// false.
        /// </summary>
        private bool checkLicenseAndSession(ref TAEventsEditorResponse response)
        {
            if ((!CodeksConfigManager.haveLicense(5, 0))
            && (!CodeksConfigManager.haveLicense(6, 0)))
            {
                response.Status = (int)ResultStatus.UnauthorizedLicense;
                response.Message = "Invalid license";
                return false;
            }

            if (SessionManager.CheckAnySessionStatus(GetSessionId()) != Application.Managers.SessionStatus.Valid)
            {
                response.Status = (int)ResultStatus.UnauthorizedSession;
                response.Message = "Invalid session";
                return false;
            }

            return true;
        }

        /// <summary>
        /// The single-user overloads wrap the id in a one-element list. Overloads without
        /// checkStatisticEdit pass false, and all of them end in the list version below.
        /// </summary>
        private bool checkRights(ref TAEventsEditorResponse response, AdminRight.ActionsEnum action, DateTime requestDate, int userId)
        {
            return checkRights(ref response, action, requestDate, new List<int> { userId });
        }

        private bool checkRights(ref TAEventsEditorResponse response, AdminRight.ActionsEnum action, DateTime requestDate, int userId, bool checkStatisticEdit)
        {
            return checkRights(ref response, action, requestDate, new List<int> { userId }, checkStatisticEdit);
        }

        private bool checkRights(ref TAEventsEditorResponse response, AdminRight.ActionsEnum action, DateTime requestDate, List<int> userIds)
        {
            return checkRights(ref response, action, requestDate, userIds, false);
        }

        /// <summary>
        /// Users are checked in list order, and the first failure stops the loop with that user's
        /// status on the response. With ids [5, 9], a missing user 9 gives "Unknown user. Id=9"
        /// even though user 5 passed. An empty list returns true.
        /// </summary>
        private bool checkRights(ref TAEventsEditorResponse response, AdminRight.ActionsEnum action, DateTime requestDate, List<int> userIds, bool checkStatisticEdit)
        {
            foreach (int userId in userIds)
            {
                User user = UsersRepository.GetUser(userId);
                if (user == null)
                {
                    response.Status = (int)ResultStatus.UnknownUser;
                    response.Message = "Unknown user. Id=" + userId;
                    return false;
                }

                // The month lock is tested only for actions other than Reading, and only when the
                // session enables month-locking checks.
                if ((action != AdminRight.ActionsEnum.Reading)
                    && (sessionData.CheckMonthLocking && TAUtils.IsEditingLocked(user.Id, requestDate)))
                {
                    response.Status = (int)ResultStatus.MonthAlreadyLocked;
                    response.Message = "csm_editing_already_locked";
                    // Translated is set to false because the message is a translation key, not
                    // display text.
                    response.Translated = false;
                    return false;
                }

                // The refusal message is built from parts, mixing translation keys with literal
                // names, naming the session's own name and then the target user.
                if (!sessionData.HasTimeAttendanceRight(user, action, false, checkStatisticEdit))
                {
                    response.Status = (int)ResultStatus.UnauthorizedAccess;

                    response.AddMessagePart(new MessageToTranslate("mm_user", false));
                    response.AddMessagePart(new MessageToTranslate(sessionData.LastAndFirstName, true));
                    response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events", false));
                    response.AddMessagePart(new MessageToTranslate(user.LastAndFirstName, true));

                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Grants a self-edit of a statistic interval only when every gate passes, and returns
        /// false on the first that fails. Unlike checkRights it writes nothing to a response. The
        /// gates are the license, the session user being the target user, that user's
        /// EditOwnUserEditableStatistics flag and an unlocked month.
        /// </summary>
        private bool checkUserEditableStatistics(TAEventsEditorUpdateIntervalRequest request)
        {
            if (!CodeksConfigManager.haveLicense(7, 11))
            {
                return false;
            }

            bool isSessionUser = IsSessionUser(request.ForUserId);
            if (!isSessionUser)
            {
                return false;
            }

            if (!sessionData.User.EditOwnUserEditableStatistics)
            {
                return false;
            }

            if (sessionData.CheckMonthLocking &&
                    TAUtils.IsEditingLocked(request.ForUserId, request.startDate))
            {
                return false;
            }

            // The final check uses this id. It is the requested statistic for new intervals, and
            // it is replaced by the existing worktime's statistic below when a worktime is edited.
            int statId = request.StatId;

            // When an existing worktime is edited, a requested statistic above 0 must itself be
            // user-editable. The worktime must belong to the target user and start on the
            // requested date.
            if (request.WorktimeId > 0)
            {
                if (request.StatId > 0)
                {
                    Statistic selectedLeave = StatisticsRepository.GetById(request.StatId);
                    if (selectedLeave == null)
                    {
                        return false;
                    }

                    if (!selectedLeave.UserEditableInWeeklyView)
                    {
                        return false;
                    }
                }

                Worktime worktime = WorktimesRepository.GetWorktime(request.WorktimeId);
                if (worktime == null)
                {
                    return false;
                }

                if (worktime.UserId != request.ForUserId)
                {
                    return false;
                }

                if (worktime.startDay != request.startDate)
                {
                    return false;
                }

                // For WorktimeId 12, StatId 3 and a worktime holding statistic 7, statistic 3
                // passes the check above and statistic 7 must also pass the check below.
                statId = worktime.StatId;
            }

            Statistic stat = StatisticsRepository.GetById(statId);
            if (stat == null)
            {
                return false;
            }

            return stat.UserEditableInWeeklyView;
        }

        /// <summary>
        /// Builds a change record for a single-day interval edit from the request's action and
        /// notes, stamped with the current time, the editors and the caller's address.
        /// </summary>
        private TAChangeInfo FillBasicChangeInfo(TAEventsEditorUpdateIntervalRequest request, User user)
        {
            TAChangeInfo changeInfo = new TAChangeInfo
            {
                ChangeAction = request.ChangeInfo.ChangeAction,
                Notes = request.ChangeInfo.Notes
            };

            changeInfo.ActionTime = DateTime.Now;
            changeInfo.UserId = user.Id;
            // Both dates are the request's start date, so the record always covers exactly one
            // day.
            changeInfo.DateFrom = request.startDate;
            changeInfo.DateTo = request.startDate;
            changeInfo.EditorAdmin = (sessionData.Admin != null) ? sessionData.Admin.Id : 0;
            changeInfo.EditorUser = (sessionData.User != null) ? sessionData.User.Id : 0;

            // Any session type other than Admin is recorded as a User caller. AddChangeInfo
            // instead leaves CallerType unset for types other than Admin and User.
            changeInfo.CallerType = (sessionData.SessionType == SessionTypes.Admin)
                ? ServiceCallerTypes.Admin
                : ServiceCallerTypes.User;
            changeInfo.RemoteAddress = RemoteIpAddress;

            return changeInfo;
        }

        /// <summary>
        /// Stores one change record with a single detail line for one property, with its dates cut
        /// to whole days. It returns whatever the repository's Add returns.
        /// </summary>
        private int AddChangeInfo(Domain.User user, TaChangeActions changeAction, TaChangeProperties changedProperty, string notes, string oldValue, string newValue, DateTime dateFrom, DateTime dateTo)
        {
            // A missing admin or user on the session is recorded as id 0.
            TAChangeInfo changeInfo = new TAChangeInfo
            {
                UserId = user.Id,
                ChangeAction = changeAction,
                Notes = notes,

                DateFrom = dateFrom.Date,
                DateTo = dateTo.Date,

                EditorAdmin = sessionData.Admin?.Id ?? 0,
                EditorUser = sessionData.User?.Id ?? 0,

                RemoteAddress = RemoteIpAddress
            };

            switch (sessionData.SessionType)
            {
                case SessionTypes.Admin:
                    changeInfo.CallerType = ServiceCallerTypes.Admin;
                    break;
                case SessionTypes.User:
                    changeInfo.CallerType = ServiceCallerTypes.User;
                    break;
            }

            TaChangeInfoDetail changeInfoDetail = new TaChangeInfoDetail
            {
                ChangedProperty = changedProperty,
                OldValue = oldValue,
                NewValue = newValue
            };

            // Each record made here holds exactly one detail.
            changeInfo.Details.Add(changeInfoDetail);

            return TaTraceRerpository.Add(changeInfo);
        }
    }
}
