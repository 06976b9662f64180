using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.EventProcessors;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using PelmeRia;
using PelmeRia.Base;
using PelmeRia.Manager;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// The event side of the hardware manager: events fetched from the controllers (GetEvents) and
    /// events made by the server itself (AddHardwareEvent) are queued, stored and run through the
    /// event processors one at a time (ProcessEvents); lost and restored communication with a
    /// controller is turned into events (CheckCommunicationWithController); functions and texts are
    /// sent to the controllers.
    /// </summary>
    public sealed partial class HardwareManager
    {
        /// <summary>
        /// Fetched events waiting to be stored, with the operation that must be told once each is
        /// saved (the communication line waits for that before it releases the controller's copy).
        /// </summary>
        readonly ConcurrentDictionary<FentevoEvent, FentevoOperationGetEvents> unsavedEvents = new ConcurrentDictionary<FentevoEvent, FentevoOperationGetEvents>();

        /// <summary>
        /// Controllers whose communication is lost, with the time the last lost event was made.
        /// </summary>
        readonly ConcurrentDictionary<int, DateTime> lostControllers = new ConcurrentDictionary<int, DateTime>();
        readonly ConcurrentDictionary<int, DateTime> lastControllerCommunication = new ConcurrentDictionary<int, DateTime>();

        /// <summary>
        /// Queues an event for processing, e.g. one entered in the web client or made by a
        /// camera. The caller may wait for it with WaitProcessing.
        /// </summary>
        public void AddHardwareEvent(HardwareEvent hardwareEvent)
        {
            Events.Add(hardwareEvent);
        }

        /// <summary>
        /// Queues a server-made event with the given event id, text and administrator.
        /// </summary>
        public void GenerateEvent(int eventId, string description, int adminId)
        {
            DateTime now = DateTime.Now;
            HardwareEvent hardwareEvent = new HardwareEvent(now)
            {
                EventId = eventId,
                EventTime = now,
                Notes = description,
                ConfirmedByAdminId = adminId,
                EventSource = EventSource.CodeksService,
                HasTZOffset = true,
                UTCOffset = FentevoEvent.GetUTCOffset(CodeksConfigManager.DefaultTimeZone, now),
                DSTDelta = FentevoEvent.GetDSTDelta(CodeksConfigManager.DefaultTimeZone, now),
            };
            AddHardwareEvent(hardwareEvent);
        }

        /// <summary>
        /// Handler of the communication lines' fetched events.
        /// </summary>
        private void GetEvents(object sender, FentevoOperationBase operationBase)
        {
            if (operationBase is not FentevoOperationGetEvents operation)
                return;

            foreach (FentevoEvent fentevoEvent in operation.Events)
            {
                if (fentevoEvent.IsSaved)
                    continue;
                unsavedEvents[fentevoEvent] = operation;
                AddHardwareEvent(ToHardwareEvent(fentevoEvent));
            }
        }

        /// <summary>
        /// A hardware event from a fetched controller event: the reader's place and the user of
        /// the reference id or card are looked up.
        /// </summary>
        private static HardwareEvent ToHardwareEvent(FentevoEvent fentevoEvent)
        {
            HardwareEvent hardwareEvent = new HardwareEvent(fentevoEvent)
            {
                ControllerId = fentevoEvent.ControllerId,
                Reader = fentevoEvent.Reader,
                EventId = fentevoEvent.EventId,
                Button = fentevoEvent.Key,
                EventTime = fentevoEvent.Time,
                HasTZOffset = true,
                UTCOffset = fentevoEvent.UTCOffset,
                DSTDelta = fentevoEvent.DSTDelta,
                UserToken = fentevoEvent.UserToken ?? string.Empty,
                UserTokenType = (UserIDType)fentevoEvent.CardIdType,
                HwEventType = fentevoEvent.HwEventType,
                Notes = fentevoEvent.Description,
                ConfirmedByAdminId = fentevoEvent.AdminId,
                EventSource = EventSource.Hardware,
            };
            hardwareEvent.OriginalControllerId = hardwareEvent.ControllerId;
            hardwareEvent.OriginalReader = hardwareEvent.Reader;
            hardwareEvent.OriginalEventId = hardwareEvent.EventId;
            hardwareEvent.OriginalButton = hardwareEvent.Button;
            hardwareEvent.OriginalEventTime = hardwareEvent.EventTime;
            hardwareEvent.OriginalUserToken = hardwareEvent.UserToken;
            return hardwareEvent;
        }

        /// <summary>
        /// The consumer of the event queue, started by the constructor; a null event (queued by
        /// Shutdown) ends it.
        /// </summary>
        private void ProcessEvents()
        {
            foreach (HardwareEvent hardwareEvent in Events.GetConsumingEnumerable())
            {
                if (hardwareEvent == null)
                    break;
                try
                {
                    ProcessEventAsync(hardwareEvent).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.Error, "Processing of event failed: " + hardwareEvent, "", "ProcessEvents", ex);
                }
                finally
                {
                    hardwareEvent.ReleaseProcessing();
                }
            }
        }

        private bool eventProcessorsConfigured;

        /// <summary>
        /// Stores the event, runs it through the event processors and hands it to the sessions
        /// that watch its place.
        /// </summary>
        internal async Task ProcessEventAsync(HardwareEvent hardwareEvent)
        {
            EventContext ec;
            using (LockManager.Locker.WriteLock())
            {
                if (!eventProcessorsConfigured)
                {
                    ConfigureEventProcessors();
                    eventProcessorsConfigured = true;
                }

                CompleteEvent(hardwareEvent);
                if (hardwareEvent.Id == 0)
                    HardwareEventsRepository.Insert(hardwareEvent);
                if (hardwareEvent.FentevoEvent != null && unsavedEvents.TryRemove(hardwareEvent.FentevoEvent, out FentevoOperationGetEvents operation))
                    operation.SetEventSaved(hardwareEvent.FentevoEvent);

                User user = hardwareEvent.UserId > 0 ? UsersRepository.GetUser(hardwareEvent.UserId) : null;
                if (user != null)
                {
                    using (user.Locker.ObjectWriteLock())
                    {
                        ec = CreateEventContext(hardwareEvent, user);
                        RunEventProcessors(ec);
                    }
                }
                else
                {
                    ec = CreateEventContext(hardwareEvent, null);
                    RunEventProcessors(ec);
                }

                HardwareEventsRepository.Update(hardwareEvent);
            }

            await RunEventProcessorAsync(EventProcessorIPCamera.Instance, ec);
            if (CodeksConfigManager.isMqttListenerEnabled)
                await RunEventProcessorAsync(EventProcessorMqttPublisher.Instance, ec);

            SessionManager.SetHardwareEvent(hardwareEvent);
        }

        /// <summary>
        /// Fills what a fetched event lacks: the place of its reader and its user.
        /// </summary>
        private static void CompleteEvent(HardwareEvent hardwareEvent)
        {
            if (hardwareEvent.PlaceId == 0 && hardwareEvent.ControllerId > 0)
            {
                Reader reader = HardwareRepository.GetReaderOnController(hardwareEvent.ControllerId, hardwareEvent.Reader);
                if (reader != null && reader.ConnectedPlace > 0)
                    hardwareEvent.PlaceId = reader.ConnectedPlace;
            }
            if (string.IsNullOrEmpty(hardwareEvent.PlaceName) && hardwareEvent.PlaceId > 0)
                hardwareEvent.PlaceName = PlacesRepository.GetPlace(hardwareEvent.PlaceId)?.GetFullName();

            if (hardwareEvent.UserId == 0)
            {
                User user = null;
                if (hardwareEvent.FentevoEvent != null && hardwareEvent.FentevoEvent.UserReferenceId > 0)
                    user = UsersRepository.FindByReferenceId(hardwareEvent.FentevoEvent.UserReferenceId);
                user ??= UsersRepository.FindByCardNumber(hardwareEvent.UserToken);
                if (user != null)
                {
                    hardwareEvent.UserId = user.Id;
                    hardwareEvent.Username = user.Firstname;
                    hardwareEvent.UserLastname = user.Lastname;
                }
            }
            if (hardwareEvent.UserId > 0)
                hardwareEvent.TokenUser ??= UsersRepository.GetUser(hardwareEvent.UserId);
        }

        /// <summary>
        /// The context of an event. For a time and attendance clocking (TA user, TA place, TA
        /// event) it carries the user's TA status, worktimes and the permits and overtime
        /// announcements around the event.
        /// </summary>
        private static EventContext CreateEventContext(HardwareEvent hardwareEvent, User user)
        {
            if (user == null)
                return new EventContext(hardwareEvent, null, null, null, new List<Permit>(), new List<OvertimeAnnounce>(), 0, false);

            Place place = hardwareEvent.PlaceId > 0 ? PlacesRepository.GetPlace(hardwareEvent.PlaceId) : null;
            DateTime from = hardwareEvent.EventTime.Date.AddDays(-2);
            DateTime to = hardwareEvent.EventTime.Date.AddDays(2);
            List<Permit> permits = PermitsRepository.GetPermits(new List<int> { user.Id }, from, to, false).FindAll(p => !p.IgnoreInTA && !p.Used);
            List<OvertimeAnnounce> overtimeAnnounces = OvertimeAnnouncesRepository.GetOvertimeAnnounces(user.Id, from, to, false).FindAll(oa => !oa.IgnoreInTA);

            bool isTimeAttendance = user.IsTimeAttendance && place != null && place.isTimeAttendance && hardwareEvent.IsTimeAttendance;
            if (!isTimeAttendance)
                return new EventContext(hardwareEvent, user, null, null, permits, overtimeAnnounces, 0, false, true, null, null, place);

            TAUserStatus userStatus = TAUserStatusRepository.GetForUser(user.Id, false);
            DateTime startDay = userStatus.StartDay > DateTime.MinValue ? userStatus.StartDay.Date : hardwareEvent.EventTime.Date;
            TAWorktimesNavigator navigator = new TAWorktimesNavigator(user.Id, startDay.AddDays(-1), hardwareEvent.EventTime.Date);
            int daySum = navigator.GetDayInterval(startDay).PresentSumTime;
            return new EventContext(hardwareEvent, user, navigator, userStatus, permits, overtimeAnnounces, daySum, true, true, null, null, place);
        }

        /// <summary>
        /// The processors that run under the data lock, in this order; the camera and MQTT
        /// publisher run after the lock is released.
        /// </summary>
        private static IEnumerable<Func<EventContext, Task<bool>>> EventProcessors()
        {
            yield return EventProcessorTimeAttendance.Instance.TryProcessAsync;
            yield return EventProcessorCounter.Instance.TryProcessAsync;
            yield return EventProcessorGlobalAntiPassBack.Instance.TryProcessAsync;
            yield return EventProcessorScaleTrap.Instance.TryProcessAsync;
            yield return EventProcessorKeyManagerSoftwareAccess.Instance.TryProcessAsync;
            yield return EventProcessorFifoKeymanager.Instance.TryProcessAsync;
            yield return EventProcessorExtrendedKeymanager.Instance.TryProcessAsync;
            yield return EventProcessorOfflineCommand.Instance.TryProcessAsync;
            yield return EventProcessorTimetableSelection.Instance.TryProcessAsync;
            yield return EventProcessorSoftwareDoorControl.Instance.TryProcessAsync;
            yield return EventProcessorDynamicAccess.Instance.TryProcessAsync;
        }

        private static void RunEventProcessors(EventContext ec)
        {
            foreach (Func<EventContext, Task<bool>> processor in EventProcessors())
            {
                try
                {
                    processor(ec).GetAwaiter().GetResult();
                }
                catch (Exception ex)
                {
                    log.LogMessage(Message.Error, processor.Target?.GetType().Name + " failed on event " + ec.Event, "", "RunEventProcessors", ex);
                }
            }
        }

        private static async Task RunEventProcessorAsync<T>(EventProcessorBase<T> processor, EventContext ec) where T : EventProcessorBase<T>, new()
        {
            try
            {
                await processor.TryProcessAsync(ec);
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, typeof(T).Name + " failed on event " + ec.Event, "", "RunEventProcessorAsync", ex);
            }
        }

        /// <summary>
        /// Reads the settings of the processors that have any.
        /// </summary>
        private static void ConfigureEventProcessors()
        {
            Dictionary<string, string> scaleTrapConfig = new Dictionary<string, string>()
            {
                { "ScaleTrapHostname", SettingsRepository.GetValue("ScaleTrapHostname", string.Empty) },
                { "ScaleTrapPort", SettingsRepository.GetValue("ScaleTrapPort", "1234") },
                { "ScaleTrapDecimalSeparator", SettingsRepository.GetValue("ScaleTrapDecimalSeparator", ".") },
                { "ScaleTrapDateFormat", SettingsRepository.GetValue("ScaleTrapDateFormat", "dd.MM.yy") },
                { "ScaleTrapWeightTolerance", SettingsRepository.GetValue("ScaleTrapWeightTolerance", "0.5") },
                { "ScaleTrapFreepassGroup", SettingsRepository.GetValue("ScaleTrapFreepassGroup", "0") },
                { "ScaleTrapErrorMailRecipients", SettingsRepository.GetValue("ScaleTrapErrorMailRecipients", string.Empty) },
            };
            EventProcessorScaleTrap.Instance.InitSettings(scaleTrapConfig);
            EventProcessorKeyManagerSoftwareAccess.Instance.Enabled = SettingsRepository.GetValue("KeyManagerEnableSoftwareAccess", false);
        }

        /// <summary>
        /// Handler of every finished controller operation. An operation that fails marks the
        /// controller's communication as lost once nothing has got through for
        /// "lost_controller_communication_time" seconds, and a "Communication lost with controller"
        /// event is made (again every "lost_controller_communication_warning_repeat_period"
        /// minutes when repeating is on); the next operation that gets through makes a
        /// "Communication with controller reestablished" event.
        /// </summary>
        private void CheckCommunicationWithController(object sender, FentevoOperationBase operation)
        {
            int controllerId = operation.ControllerId;
            if (controllerId == 0)
                return;

            DateTime now = DateTime.Now;
            if (operation.IsCompleted)
            {
                lastControllerCommunication[controllerId] = now;
                if (lostControllers.TryRemove(controllerId, out _))
                    AddControllerEvent(controllerId, EventNumbers.CommunicationWithControllerReestablished, now);
                return;
            }

            if (!operation.IsFailed)
                return;
            if (!SettingsRepository.GetValue("lost_controller_communication_warning_enabled", false))
                return;

            DateTime lastCommunication = lastControllerCommunication.GetOrAdd(controllerId, now);
            if (now - lastCommunication < TimeSpan.FromSeconds(SettingsRepository.GetValue("lost_controller_communication_time", 10)))
                return;

            if (lostControllers.TryGetValue(controllerId, out DateTime lastLostEvent))
            {
                if (!SettingsRepository.GetValue("lost_controller_communication_warning_repeat", false))
                    return;
                if (now - lastLostEvent < TimeSpan.FromMinutes(SettingsRepository.GetValue("lost_controller_communication_warning_repeat_period", 1)))
                    return;
            }
            lostControllers[controllerId] = now;
            AddControllerEvent(controllerId, EventNumbers.CommunicationLostWithController, now);
        }

        private void AddControllerEvent(int controllerId, int eventId, DateTime now)
        {
            AddHardwareEvent(new HardwareEvent(now)
            {
                ControllerId = controllerId,
                EventId = eventId,
                EventTime = now,
                EventSource = EventSource.CodeksService,
                HasTZOffset = true,
                UTCOffset = FentevoEvent.GetUTCOffset(CodeksConfigManager.DefaultTimeZone, now),
                DSTDelta = FentevoEvent.GetDSTDelta(CodeksConfigManager.DefaultTimeZone, now),
            });
        }

        #region Functions and texts sent to the controllers

        /// <summary>
        /// Runs a function at a place: on the controller given, else on the controller of the
        /// place's reader. With a macro that the controller holds, the macro's function (64 plus
        /// its number there) runs instead. Returns an error text, empty on success.
        /// </summary>
        public string ExecuteFunction(FENVIROFunction function, int placeId, int macroId = 0, int controllerId = 0, int adminId = 0)
        {
            return ExecuteFunction((int)function, placeId, macroId, controllerId, null, adminId);
        }

        public string ExecuteFunction(int function, int placeId, int macroId, int controllerId, int adminId)
        {
            return ExecuteFunction(function, placeId, macroId, controllerId, null, adminId);
        }

        public string ExecuteFunction(int function, int placeId, int macroId = 0, int controllerId = 0, byte[] data = null, int adminId = 0)
        {
            int readerNumber = 0;
            Place place = placeId > 0 ? PlacesRepository.GetPlace(placeId) : null;
            Reader reader = place != null && place.ConnectedReader > 0 ? HardwareRepository.GetReader(place.ConnectedReader) : null;
            if (reader != null)
            {
                readerNumber = reader.ReaderNumber;
                if (controllerId == 0)
                    controllerId = reader.Parent;
            }
            if (controllerId == 0)
            {
                string error = $"No controller for function {function} at place {placeId}";
                log.LogMessage(Message.Error, error, "", "ExecuteFunction");
                return error;
            }

            if (macroId > 0)
            {
                int localMacroId = MacrosRepository.MapGlobalMacroIdToLocalId(macroId, controllerId);
                if (localMacroId > 0)
                    function = localMacroId + (int)FENVIROFunction.ExecuteMacro;
            }

            if (!FENVIRO.AddOperation(controllerId, new FentevoOperationExecuteFunction(function, 0, readerNumber, data ?? Array.Empty<byte>(), adminId)))
                return $"Controller {controllerId} is not connected";
            return string.Empty;
        }

        /// <summary>
        /// Shows the texts on the controller's display one after the other.
        /// </summary>
        public void WriteTextToLCD(int controllerId, params FentevoDisplayText[] texts)
        {
            foreach (FentevoDisplayText text in texts)
                FENVIRO.AddOperation(controllerId, new FentevoOperationDisplayText(text));
        }

        public void SetCounterValue(int counterId, int value, int controllerId)
        {
            FENVIRO.AddOperation(controllerId, new FentevoOperationSetCounterValue((ushort)counterId, value));
        }

        #endregion
    }
}
