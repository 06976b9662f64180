/*
 * Runs one two-door weighing trap as a state machine. A passage starts with a DoorOpen at the
 * public passage or a DoorClose at the secure passage. The person then presents a card at the
 * inner reader, the scale reading is compared with the weight stored for the user, and either the
 * far door or the door they came through is unlocked. ProcessEvent is the entry for controller
 * events: it dispatches on the current state to one handler, which checks event type and place,
 * sends unlock and reader commands through HardwareManager, may rewrite the event's id and notes,
 * and calls SetTrapState. SetTrapState re-arms a one-shot timeout on each non-Waiting state; on
 * expiry, or on an unexpected event, recovery reads the scale and reopens doors until the trap is
 * found empty and ResetTrapState clears the passage fields and returns it to Waiting.
 */
using Function = Fentevo.Application.Managers.FENVIROFunction;
namespace Fentevo.Application.EventProcessors
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading;

    using Fentevo.Application.Managers;
    using Fentevo.Application.Repositories;
    using Fentevo.Domain;
    using Fentevo.Domain.Shared;
    using Fentevo.FentevoLib.Definitions;
    using Fentevo.FentevoLib.Logger;
    using Fentevo.FentevoLib.Utils;
    using Fentevo.ScaleManager;

    using PelmeRia;
    /// <summary>
    /// One instance per trap, built from its three passage ids and a string settings dictionary.
    /// All passage state lives in instance fields, while doors, readers, repositories and logging
    /// are reached through HardwareManager.Instance and static classes.
    /// </summary>
    class ScaleTrapStateBox
    {
        /// <summary>
        /// The "Direction" parameter of a trap's readers: the entry, the exit and the pass into
        /// the secured side.
        /// </summary>
        public enum DirectionTypes
        {
            Entry = 1,
            Exit = 2,
            Ok = 3,
        }

        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ScaleTrapStateBox), "");

        internal string Name => this.name;
        internal int TrapId => this.trapId;

        /// <summary>
        /// States treated as error handling: SetTrapState does not apply a new ErrorOccured request
        /// in them, and a timeout in them re-runs recovery instead of raising a fresh error.
        /// ErrorOccured is listed, though entering it hands over to WaitErrorResolved within the
        /// same call.
        /// </summary>
        private static List<ScaleTrapStates> TrapErrorStates = new List<ScaleTrapStates>() { ScaleTrapStates.ErrorOccured, ScaleTrapStates.WaitErrorResolved, ScaleTrapStates.WaitOpenDoorInErrorHandling, ScaleTrapStates.WaitCloseDoorInErrorHandling};

        /// <summary>
        /// Number format that carries the configured decimal separator; the weight tolerance is
        /// parsed with it.
        /// </summary>
        private System.Globalization.NumberFormatInfo nfi;
        private ScaleManager scaleManager;
        private string name = string.Empty;
        private ScaleTrapStates state = ScaleTrapStates.Waiting;
        private User? passingUser = null;
        /// <summary>
        /// One-shot timer created by SetStateTimeoutTimer. It is null until the first non-Waiting
        /// state, and only the two DoorLock handlers set it back to null.
        /// </summary>
        private System.Threading.Timer? stateTimeoutTimer;
        /// <summary>
        /// Taken around stopping and replacing the timer, which happens both on the event thread
        /// and inside the timer callback through SetTrapState; disposed in the finalizer.
        /// </summary>
        private System.Threading.Mutex timerMutex = new System.Threading.Mutex();
        /// <summary>
        /// Milliseconds allowed in any non-Waiting state: 30000, so a trap left mid-sequence for 30
        /// s falls into error handling.
        /// </summary>
        private int stateTimeout = 30000;
        private int trapId = 0;
        private int publicPassageId = 0;
        private string publicPassageName = string.Empty;
        private int securePassageId = 0;
        private string securePassageName = string.Empty;
        private int innerPassageId = 0;
        private string innerPassageName = string.Empty;
        /// <summary>
        /// Allowed deviation either way from the stored user weight, and also the largest reading
        /// still taken as an empty scale. The 2.5 default is replaced in the constructor.
        /// </summary>
        private decimal userWeightTolerance = 2.5m;
        /// <summary>
        /// Access group whose members skip weighing; 0 turns the check off, as both free-pass tests
        /// require an id above 0.
        /// </summary>
        private int freePassageGroupId = 0;
        private string freePassageGroupName = string.Empty;
        /// <summary>
        /// Passage id of the door most recently unlocked in the current passage; 0 means unknown,
        /// and recovery then unlocks the inner and public passages instead.
        /// </summary>
        private int lastOpenedPassage = 0;
        /// <summary>
        /// Card token of the event that started the passage; compared with the inner reader's token
        /// when the scale cannot be read.
        /// </summary>
        private string lastUsedCard = string.Empty;
        /// <summary>
        /// Event currently being handled; SendMailOnAllowedPassAfterScaleError takes the event time
        /// for its subject from here.
        /// </summary>
        private EventContext? currentEventContext;
        /// <summary>
        /// Addresses for the scale-error mail; stays empty when the optional setting is missing or
        /// blank.
        /// </summary>
        private List<string> scaleTrapErrorMailRecipients = new List<string>();

        /// <summary>
        /// Reads three required settings through the dictionary indexer, so a missing
        /// ScaleTrapDecimalSeparator, ScaleTrapWeightTolerance or ScaleTrapFreepassGroup key throws
        /// KeyNotFoundException before the scale manager is built. The mail recipients setting is
        /// optional.
        /// </summary>
        internal ScaleTrapStateBox(int trapId, string name, int trapPublicPassageId, string publicPassageName, int trapSecurePassageId, string securePassageName, int trapInnerPassageId, string innerPassageName, Dictionary<string, string> scaleTrapConfig)
        {
            this.trapId = trapId;
            this.name = name;
            this.publicPassageId = trapPublicPassageId;
            this.publicPassageName = publicPassageName;
            this.securePassageId = trapSecurePassageId;
            this.securePassageName = securePassageName;
            this.innerPassageId = trapInnerPassageId;
            this.innerPassageName = innerPassageName;

            this.nfi = new NumberFormatInfo();
            this.nfi.NumberDecimalSeparator = scaleTrapConfig["ScaleTrapDecimalSeparator"];

            // Example: with separator "," and a tolerance setting of "2,5" the tolerance becomes
            // 2.5m.
            userWeightTolerance = Convert.ToDecimal(scaleTrapConfig["ScaleTrapWeightTolerance"], this.nfi);
            // Parsed with the current culture, unlike the tolerance; a non-numeric value throws
            // FormatException.
            freePassageGroupId = Convert.ToInt32(scaleTrapConfig["ScaleTrapFreepassGroup"]);

            // The group is looked up here only for its display name; membership is tested per
            // passage later. A missing group only logs and leaves the name empty, and construction
            // continues.
            AccessesCollection? freeGroup = AccessGroupsRepository.GetAccessCollection(freePassageGroupId);
            if (freeGroup != null)
                freePassageGroupName = freeGroup.Name;
            else
                log.LogMessage(Message.OPERATION_FAILED, "Unable to find free passage group as defined in settings. ScaleTrapFreepassGroup = " + freePassageGroupId.ToString());


            // Recipients are optional: without this key, or with a blank value, the list stays
            // empty.
            if (scaleTrapConfig.ContainsKey("ScaleTrapErrorMailRecipients"))
            {
                string address = scaleTrapConfig["ScaleTrapErrorMailRecipients"].ToString();
                if (!string.IsNullOrEmpty(address))
                {
                    // Trim applies to the whole setting, not to each piece, so each piece reaches
                    // the validator with whatever spaces sit next to its comma.
                    List<string> mailList = address.Trim().Split(',').ToList<string>();
                    this.scaleTrapErrorMailRecipients = new List<string>();
                    foreach (string mailAddress in mailList)
                    {
                        // Pieces the validator rejects are dropped without a log entry.
                        if (Validators.IsValidMailAddress(mailAddress))
                        {
                            this.scaleTrapErrorMailRecipients.Add(mailAddress);
                        }
                    }
                }
            }


            // Built from the same settings dictionary; every weight read in this class goes
            // through it.
            this.scaleManager = new ScaleManager(scaleTrapConfig);

            // Puts the trap into Waiting, writes a reset trace and sets the readers to their idle
            // pattern, so hardware and state agree from the start.
            ResetTrapState();

            log.LogMessage(Message.GENERAL_INFORMATION, "Configure trap " + name, "", "ScaleTrapStateBox", null, 10);
        }

        /// <summary>
        /// Finalizer that releases the mutex handle.
        /// </summary>
        ~ScaleTrapStateBox()
        {
            this.timerMutex.Dispose();
        }

        /// <summary>
        /// Matches a place id against the public, secure and inner passage ids.
        /// </summary>
        internal bool IsTrapPassage(int placeId)
        {
            if ((this.publicPassageId == placeId) || (this.securePassageId == placeId) || (this.innerPassageId == placeId))
                return true;
            return false;
        }

        /// <summary>
        /// Returns the trap to Waiting and clears the passage fields. Entering Waiting stops the
        /// timer instead of arming it. Afterwards card registration is on at the public and secure
        /// readers and off at the inner reader. Returns true in every case.
        /// </summary>
        internal bool ResetTrapState()
        {
            log.LogMessage(Message.GENERAL_INFORMATION, "Resetting trap: " + name, "", "ResetTrapState", null, 3);
            // The state is set before the fields are cleared; SetTrapState(Waiting) does not read
            // them.
            SetTrapState(ScaleTrapStates.Waiting);
            SystemTraceRepository.SaveTraceMessage(SystemTraceAction.ScaleTrapReset, "", TrapId);

            this.passingUser = null;
            this.lastUsedCard = string.Empty;
            this.lastOpenedPassage = 0;
            this.currentEventContext = null;

            // Recovery-style calls with controller id 0, unlike the event handlers, which pass the
            // event's ControllerId.
            HardwareManager.Instance.ExecuteFunction(Function.EnableCreditRegistration, this.publicPassageId, 0, 0, 0);
            HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, 0, 0);
            HardwareManager.Instance.ExecuteFunction(Function.EnableCreditRegistration, this.securePassageId, 0, 0, 0);
            return true;
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread once stateTimeout ms have passed since the
        /// last non-Waiting state change. Its state argument is the start-time string built in
        /// SetStateTimeoutTimer, so the log shows when the timer was armed.
        /// </summary>
        private void OnTrapStateTimeout(object? stateInfo)
        {
            log.LogMessage(Message.PROTOCOLAR_DISCONNECTION, "Trap timeout while " + this.state.ToString() + ". Timer info: " + stateInfo?.ToString(), "", "OnTrapStateTimeout");

            // The trace records the state in which the timeout happened.
            SystemTraceRepository.SaveTraceMessage(SystemTraceAction.ScaleTrapError, this.state.ToString(), TrapId);

            /* in error - do nothing but open last door, tryin to resolve error */
            if (TrapErrorStates.Contains(state))
            {
                // OnErrorStateEntered first sets WaitErrorResolved, which re-arms the timer, so
                // recovery repeats every 30 s until a reset stops it.
                OnErrorStateEntered();

            }
            else
            {
                // SetTrapState hands ErrorOccured straight to OnErrorStateEntered within this
                // call.
                SetTrapState(ScaleTrapStates.ErrorOccured);
            }
        }

        /// <summary>
        /// Decides from one scale reading how to release a possibly trapped person. On a scale
        /// failure the last opened door is unlocked if known; otherwise nothing is unlocked and the
        /// next timeout retries. Any reading above 0 counts as occupied here, without the
        /// tolerance: for example, 1.2 kg with tolerance 2.5 still unlocks a door. A reading of 0
        /// or less resets the trap.
        /// </summary>
        private void OnErrorStateEntered()
        {
            SetTrapState(ScaleTrapStates.WaitErrorResolved);

            ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();

            if (weightResponse.CommunicationError || weightResponse.ScaleErrorCode != ScaleErrorCodes.OK)
            {
                if (lastOpenedPassage > 0)
                {
                    // The door is unlocked and the trap waits for a DoorSwitchOn in
                    // WaitOpenDoorInErrorHandling.
                    log.LogMessage(Message.OPERATION_FAILED, "Error response from scale, system doesn't know if user is in. Open last used door to avoid leaving user in trap.", "", "OnErrorStateEntered");
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.lastOpenedPassage, 0, 0, 0);
                    SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
                } else
                {
                    // The state stays WaitErrorResolved; the timer armed on entering it brings the
                    // next attempt.
                    log.LogMessage(Message.INTERNAL_ERROR, "Unknown last passage, scale communication error, unable to resolv");
                }
            }
            else if (weightResponse.Gross > 0.0m)
            {
                if (lastOpenedPassage > 0)
                {
                    log.LogMessage(Message.OPERATION_FAILED, "User present in trap: " + weightResponse.Gross.ToString() + "kg. Open last used door, for user to exit trap", "", "OnErrorStateEntered");
                    SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.lastOpenedPassage, 0, 0, 0);
                } else
                {
                    // With no known last door, the inner and public passages are unlocked; the
                    // secure passage is not.
                    log.LogMessage(Message.INTERNAL_ERROR, "User present in trap: " + weightResponse.Gross.ToString() + "kg.Unknown last passage, open all doors to release traped user");
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.innerPassageId, 0, 0, 0);
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, 0, 0);
                }

                // Reached from both branches above, so the state ends as
                // WaitOpenDoorInErrorHandling even when two doors were unlocked.
                SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
            }
            else
            {
                /* trap empty - scale error is not a problem */
                ResetTrapState();
            }
        }

        internal ScaleTrapStates GetState()
        {
            return this.state;
        }

        /// <summary>
        /// Entry for controller events. The context is stored before dispatch so later steps of the
        /// same event can reach it. Each handler reads the numeric event id as the event enum and
        /// may overwrite Event.EventId and Event.Notes; those changes stay on the object the caller
        /// passed in.
        /// </summary>
        internal void ProcessEvent(EventContext eventContext)
        {
            log.LogMessage(Message.GENERAL_INFORMATION, "IN " + this.name + ", [" + eventContext.Event.EventId + "] " + eventContext.Event.EventName + " on " + eventContext.Event.PlaceName, "", "ProcessEvent", null, 10);
            currentEventContext = eventContext;

            switch (state)
            {
                case ScaleTrapStates.Waiting:
                    ProcesEventWhileWaiting(eventContext);
                    break;
                case ScaleTrapStates.WaitOpenPublicDoorForEntry:
                    ProcesEventWhileWaitOpenPublicDoorForEntry(eventContext);
                    break;
                case ScaleTrapStates.WaitClosePublicDoorForEntry:
                    ProcesEventWhileWaitClosePublicDoorForEntry(eventContext);
                    break;
                case ScaleTrapStates.EnteredForEntry:
                    ProcesEventWhileEnteredForEntry(eventContext);
                    break;
                case ScaleTrapStates.WeightingForEntry:
                    ProcesEventWhileWeightingForEntry(eventContext);
                    break;
                case ScaleTrapStates.WaitOpenSecureDoorForEntry:
                    ProcesEventWhileWaitOpenSecureDoorForEntry(eventContext);
                    break;
                case ScaleTrapStates.WaitCloseSecureDoorForEntry:
                    ProcesEventWhileWaitCloseSecureDoorForEntry(eventContext);
                    break;
                case ScaleTrapStates.CheckingTrapEmptyAftertEntryToSecure:
                    ProcesEventWhileCheckingTrapEmptyAfterEntryToSecure(eventContext);
                    break;
                case ScaleTrapStates.WaitOpenSecureDoorForExit:
                    ProcesEventWhileWaitOpenSecureDoorForExit(eventContext);
                    break;
                case ScaleTrapStates.WaitCloseSecureDoorForExit:
                    ProcesEventWhileWaitCloseSecureDoorForExit(eventContext);
                    break;
                case ScaleTrapStates.EnteredForExit:
                    ProcesEventWhileEnteredForExit(eventContext);
                    break;
                case ScaleTrapStates.WeightingForExit:
                    ProcesEventWhileWeightingForExit(eventContext);
                    break;
                case ScaleTrapStates.WaitOpenPublicDoorForExit:
                    ProcesEventWhileWaitOpenPublicDoorForExit(eventContext);
                    break;
                case ScaleTrapStates.WaitClosePublicDoorForExit:
                    ProcesEventWhileWaitClosePublicDoorForExit(eventContext);
                    break;
                case ScaleTrapStates.CheckingTrapEmptyAfterExitToPublic:
                    ProcesEventWhileCheckingTrapEmptyAfterExitToPublic(eventContext);
                    break;
                case ScaleTrapStates.WaitOpenDoorInErrorHandling:
                    ProcesEventWhileWaitOpenDoorInErrorHandling(eventContext);
                    break;
                case ScaleTrapStates.WaitCloseDoorInErrorHandling:
                    ProcesEventWhileWaitCloseDoorInErrorHandling(eventContext);
                    break;
                    // ErrorOccured and WaitErrorResolved share one handler. SetTrapState normally
                    // leaves ErrorOccured within the same call, since entering it runs
                    // OnErrorStateEntered.
                    case ScaleTrapStates.ErrorOccured:
                case ScaleTrapStates.WaitErrorResolved:
                    ProcessEventWhileInError(eventContext);
                    break;
            }
        }

        /// <summary>
        /// Changes state: logs, writes a trace record, re-arms or stops the timeout, and starts
        /// recovery on ErrorOccured. Each change to a non-Waiting state restarts the 30 s
        /// countdown, so the timeout measures time since the last state change, not since the
        /// passage began.
        /// </summary>
        private void SetTrapState(ScaleTrapStates newState)
        {
            // A new error request during error handling does not change the state; it only
            // restarts the timer, so recovery in progress is not entered again.
            if ((newState == ScaleTrapStates.ErrorOccured) && (TrapErrorStates.Contains(state)))
            {
                /* trap already in error or error recovery, don't set error state again */
                log.LogMessage(Message.GENERAL_INFORMATION, "Trap " + this.name + " already handling error. Requested: " + newState.ToString(), "", "SetTrapState", null, 3);
                SetStateTimeoutTimer();
                return;
            }

            ScaleTrapStates oldState = state;
            state = newState;
            log.LogMessage(Message.GENERAL_INFORMATION, "Trap state on: " + this.name + " set to " + newState.ToString() + " from " + oldState.ToString(), "", "SetTrapState", null, 3);
            // Every applied change leaves a trace with the new state name and the trap id.
            SystemTraceRepository.SaveTraceMessage(SystemTraceAction.ScaleTrapStateSetTo, newState.ToString(), TrapId);


            if (state == ScaleTrapStates.Waiting)
            {
                StopStateTimeoutTimer();
            }
            else
            {
                SetStateTimeoutTimer();
            }

            // Recovery runs inside this call. OnErrorStateEntered calls SetTrapState again, so
            // once this returns the state is a recovery state or Waiting.
            if (state == ScaleTrapStates.ErrorOccured)
                OnErrorStateEntered();
        }

        /// <summary>
        /// Change(-1, -1) halts the timer before Dispose. The field keeps the disposed timer, so a
        /// later call reaches Change on it, which throws ObjectDisposedException; the catch turns
        /// that into a log line and the mutex is still released.
        /// </summary>
        private void StopStateTimeoutTimer()
        {
            timerMutex.WaitOne();
            try
            {
                if (this.stateTimeoutTimer != null)
                {
                    log.LogMessage(Message.PROTOCOLAR_DISCONNECTION, "Clear state timer", "", "StopStateTimeoutTimer", null, 10);
                    stateTimeoutTimer.Change(-1, -1);
                    stateTimeoutTimer.Dispose();
                }
            }
            catch (ObjectDisposedException)
            {
                log.LogMessage(Message.PROTOCOLAR_DISCONNECTION, "State timer already disposed", "", "StopStateTimeoutTimer", null, 10);
            }
            timerMutex.ReleaseMutex();
        }

        /// <summary>
        /// Stops any running timer, then under the mutex creates a new one that fires once after
        /// stateTimeout ms, because its period is Timeout.Infinite. No timer is created while the
        /// state is Waiting.
        /// </summary>
        private void SetStateTimeoutTimer()
        {
            StopStateTimeoutTimer();

            timerMutex.WaitOne();
            if (state != ScaleTrapStates.Waiting)
            {
                // The start time becomes the callback's state object and is printed by
                // OnTrapStateTimeout.
                string timerData = "Timer started: " + DateTime.Now.ToString("HH:mm:ss.fff");
                this.stateTimeoutTimer = new Timer(OnTrapStateTimeout, timerData, stateTimeout, System.Threading.Timeout.Infinite);
                log.LogMessage(Message.PROTOCOLAR_DISCONNECTION, "Set state timer after " + stateTimeout.ToString(), "", "SetStateTimeoutTimer", null, 10);
            }
            timerMutex.ReleaseMutex();
        }

        /// <summary>
        /// Handles events while recovery has not yet opened a door. Only door or reader events on
        /// the inner passage are taken as a sign that someone is inside; they unlock the last door,
        /// or the inner and public passages, and move to WaitOpenDoorInErrorHandling. Events on
        /// other passages are only logged.
        /// </summary>
        private void ProcessEventWhileInError(EventContext eventContext)
        {
            string comment = "Scale trap in " + state.ToString() + " state";
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            if ((eventContext.Event.PlaceId == innerPassageId) && ((eventId == PelmeRia.EventId.DoorOpen) || (eventId == PelmeRia.EventId.DoorClose) || (eventId == PelmeRia.EventId.DoorLock) || (eventId == PelmeRia.EventId.CreditDisable) || (eventId == PelmeRia.EventId.CardRegistering) || (eventId == PelmeRia.EventId.CreditEnable)))
            {
                /* something wrong with controllers state - user can be inside */
                comment += ", possible user in trap";
                log.LogMessage(Message.OPERATION_FAILED, comment, "", "ProcessEventWhileInError");

                if (this.lastOpenedPassage > 0)
                {
                    log.LogMessage(Message.OPERATION_FAILED, "Open last used door, for user to exit trap", "", "ProcessEventWhileInError");
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.lastOpenedPassage, 0, 0, 0);
                }
                else
                {
                    log.LogMessage(Message.INTERNAL_ERROR, "Unknown last passage, openning all doors");
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.innerPassageId, 0, 0, 0);
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, 0, 0);
                }

                // This state change re-arms the timer, so if no door opens within 30 s the timeout
                // runs OnErrorStateEntered again.
                SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
            }

            comment += ", ignoring event";
            log.LogMessage(Message.OPERATION_FAILED, comment);
            // Every event in this state gets the comment in its notes, whether or not doors were
            // unlocked.
            eventContext.Event.Notes = comment;
        }

        /// <summary>
        /// Starts a passage from Waiting: a DoorOpen at the public passage begins entry and a
        /// DoorClose at the secure passage begins exit, each storing the user, card token and first
        /// door. The same event at another place is rewritten to OperationFailed and sends the trap
        /// to error; unlisted event types send it to error without rewriting.
        /// </summary>
        private void ProcesEventWhileWaiting(EventContext eventContext)
        {
            string comment = string.Empty;
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorOpen:
                    if (eventContext.Event.PlaceId != this.publicPassageId)
                    {
                        comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.publicPassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForEntry);
                        // The user and card stored here are later compared with the inner reader
                        // event and used in the free-pass test.
                        passingUser = eventContext.User;
                        lastUsedCard = eventContext.Event.UserToken;
                        lastOpenedPassage = this.publicPassageId;
                    }
                    break;
                case PelmeRia.EventId.DoorClose:
                    if (eventContext.Event.PlaceId != this.securePassageId)
                    {
                        comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.securePassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        // Exit reuses the door order of entry with the doors swapped: the secure
                        // door is opened and closed first, then the inner reader and weighing
                        // decide on the public door.
                        SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForExit);
                        passingUser = eventContext.User;
                        lastUsedCard = eventContext.Event.UserToken;
                        lastOpenedPassage = this.securePassageId;
                    }
                    break;
                // An inner-passage DoorLock with no passage under way is handled as an occupied
                // trap. The public door is unlocked directly and the state goes to
                // WaitOpenDoorInErrorHandling, skipping the scale reading in OnErrorStateEntered.
                // At another place the event is only annotated and the trap stays in Waiting.
                case PelmeRia.EventId.DoorLock:
                    if (eventContext.Event.PlaceId == this.innerPassageId)
                    {

                        comment = "Unexpected event " + eventId.ToString() + ", somebody in trap, open public door";
                        eventContext.Event.Notes = comment;
                        log.LogMessage(Message.INTERNAL_ERROR, comment);
                        HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, 0, 0);
                        SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
                    } else
                    {
                        comment = "Unexpected event " + eventId.ToString() + ", wrong trap configuration. Ignoring event.";
                        eventContext.Event.Notes = comment;
                        log.LogMessage(Message.INTERNAL_ERROR, comment);
                    }
                    break;
                // A card read at an outer reader only resets the trap, which sends the reader
                // enable commands again. A read at the inner reader is handled as an occupied trap
                // and unlocks doors.
                case PelmeRia.EventId.CardRegistering:
                    comment = "Unexpected event " + eventId.ToString();
                    if (eventContext.Event.PlaceId != this.innerPassageId)
                    {
                        comment += ", resetting trap";
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        ResetTrapState();
                    }else
                    {
                        if (this.lastOpenedPassage > 0)
                        {
                            log.LogMessage(Message.OPERATION_FAILED, "Open last used door, for user to exit trap", "", "ProcesEventWhileWaiting");
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.lastOpenedPassage, 0, 0, 0);
                        }
                        else
                        {
                            log.LogMessage(Message.INTERNAL_ERROR, "Unknown last passage, openning all doors");
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.innerPassageId, 0, 0, 0);
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, 0, 0);
                        }

                        SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
                    }
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString(), "", "ProcesEventWhileWaiting");
                    // Unlike the wrong-place branches above, the event id and notes are left as
                    // they are.
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// The passage has started at the public side and the trap waits for that door to open.
        /// Repeated DoorOpen, DoorClose and card events are ignored, so a second read during the
        /// wait does not abort the passage. A DoorSwitchOn at the public passage is taken as the
        /// door opening.
        /// </summary>
        private void ProcesEventWhileWaitOpenPublicDoorForEntry(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorOpen: /* too early card register case */
                case PelmeRia.EventId.DoorClose: /* too early card register case */
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register - ignore event.");
                    break;
                case PelmeRia.EventId.DoorSwitchOn:
                    if (eventContext.Event.PlaceId != this.publicPassageId){
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.publicPassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    }else{
                    SetTrapState(ScaleTrapStates.WaitClosePublicDoorForEntry);
                    // All three readers are turned off while the person is at the public door, so
                    // no new card starts or interferes with another passage.
                    HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                    HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                    HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                    }
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// On DoorSwitchOff at the public passage the door is taken as closed behind the person.
        /// Free-pass members get the secure door unlocked at once, skipping the inner reader and
        /// the weight check; everyone else gets the inner reader turned on, and its DoorLock drives
        /// the weighing in EnteredForEntry.
        /// </summary>
        private void ProcesEventWhileWaitClosePublicDoorForEntry(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorOpenTooLong:
                    /* Door was closed to late...event logger may not work correctly for this sequence */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", door closed to late - ignore event and wait for DoorSwitchOff");
                    break;
                case PelmeRia.EventId.DoorSwitchOff:
                    if (eventContext.Event.PlaceId != this.publicPassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.publicPassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        /* Check if user of current trap traversing is a free pass through member. If yes pass her through trap without weight check */
                        if (this.freePassageGroupId > 0 && AccessGroupsRepository.IsUserMemberOfAccessGroup(this.passingUser.Id, this.freePassageGroupId, DateTime.Today))
                        {
                            // The membership test above uses the user stored at the first door and
                            // today's date. The scale is read only to record the weight in the
                            // notes; its success flag is not checked, and the door opens whatever
                            // it returns.
                            log.LogMessage(Message.OPERATION_INFO, this.freePassageGroupName + " group member, open secure door without middle register");
                            ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();
                            eventContext.Event.Notes = freePassageGroupName + " group member, direct pass through trap. User weight: " + weightResponse.Gross.ToString();
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                            // Recorded so that recovery knows which door to reopen if the passage
                            // stalls after this point.
                            lastOpenedPassage = this.securePassageId;
                            SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForEntry);
                        }
                        else
                        {
                            SetTrapState(ScaleTrapStates.EnteredForEntry);
                            HardwareManager.Instance.ExecuteFunction(Function.EnableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                        }
                    }
                    break;
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register inside trap - ignore event.");
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// The inner reader's DoorLock triggers the entry decision. After the place check, the
        /// reader is turned off, the card holder is compared with the user from the first door, and
        /// the stored weight is looked up. A different user, a missing or zero weight, or a reading
        /// out of tolerance unlocks the public door and sends the person back out through
        /// WaitOpenPublicDoorForExit.
        /// </summary>
        private void ProcesEventWhileEnteredForEntry(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorLock:
                    /* cancel timeout */
                    if (this.stateTimeoutTimer != null)
                    {
                        // The timer is dropped here; the next SetTrapState, in any branch below,
                        // arms a fresh one.
                        this.stateTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        this.stateTimeoutTimer.Dispose();
                        this.stateTimeoutTimer = null;
                    }

                    /* weight check, then open passage to secure, or send user back to public */
                    if (eventContext.Event.PlaceId != this.innerPassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.innerPassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        // A DoorLock at the wrong place on entry is an error, with the event
                        // rewritten to OperationFailed.
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                        break;
                    }

                    // The inner reader is turned off before any outcome, so a second card there
                    // cannot trigger another decision.
                    HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);

                    // Users are compared by Id; a different person at the inner reader is sent
                    // back to the public side without weighing.
                    if (passingUser.Id != eventContext.User.Id)
                    {
                        log.LogMessage(Message.OPERATION_FAILED, "User on scale not the same as on trap public entry.");
                        eventContext.Event.EventId = (int)PelmeRia.EventId.ScaleWeighingError;
                        eventContext.Event.Notes = "User on scale not the same as on trap public entry.";
                        HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                        lastOpenedPassage = this.publicPassageId;
                        SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForExit);
                        break;
                    }

                    // The weighing state is held only during the checks below; every branch sets
                    // another state before returning.
                    SetTrapState(ScaleTrapStates.WeightingForEntry);

                    // The stored weight is looked up by the event's UserId; a missing record and a
                    // stored weight of 0 are treated alike.
                    UserDetail detail = UserDetailsRepository.GetForUser(eventContext.Event.UserId);
                    decimal expectedWeight = (detail != null) ? detail.Weight : 0.0m;

                    if (detail == null || expectedWeight == 0.0m)
                    {
                        log.LogMessage(Message.OPERATION_FAILED, "Missing Users weight data");
                        eventContext.Event.EventId = (int)PelmeRia.EventId.ScaleWeighingError;
                        eventContext.Event.Notes = "Missing Users weight information";
                        HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                        lastOpenedPassage = this.publicPassageId;
                        SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForExit);
                        break;
                    }

                    bool passDespiteScaleError = false;

                    ScaleResponseReadWeight scaleResponse = scaleManager.GetWeight();
                    if (!scaleResponse.IsSuccessfull)
                    {
                        log.LogMessage(Message.OPERATION_FAILED, "Unable to communicate with scale");
                        eventContext.Event.Notes = "Unable to communicate with scale";
                        // On a failed read the pass is allowed only when the inner reader saw the
                        // same card token as the first door; the same user with another card does
                        // not qualify and the reading is still checked.
                        passDespiteScaleError = (eventContext.Event.UserToken == lastUsedCard);
                    }

                    // Example: stored 80 kg, tolerance 2.5: readings from 77.5 to 82.5 inclusive
                    // pass, 77.4 or 82.6 fail, and a reading of 0 fails whatever the stored
                    // weight. When passDespiteScaleError is true the reading is not checked.
                    decimal measuredWeight = scaleResponse.Gross;
                    bool outOfTolerance = (measuredWeight == 0.0m) || (measuredWeight < (expectedWeight - this.userWeightTolerance)) || (measuredWeight > (expectedWeight + this.userWeightTolerance));

                    if (!passDespiteScaleError && outOfTolerance)
                    {
                        log.LogMessage(Message.OPERATION_FAILED, "Users weight not in tolerance, got " + measuredWeight.ToString() + " expected " + expectedWeight.ToString());
                        eventContext.Event.EventId = (int)PelmeRia.EventId.ScaleWeighingError;
                        // Appended rather than assigned, so after a failed read the scale message
                        // set above is followed by the reading.
                        eventContext.Event.Notes += " " + measuredWeight.ToString() + " kg";
                        HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                        lastOpenedPassage = this.publicPassageId;
                        SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForExit);
                        break;
                    }

                    if (passDespiteScaleError)
                        log.LogMessage(Message.INTERNAL_ERROR, "Failed to get weight from scale, allowed pass to secure anyway", "", "ProcesEventWhileEnteredForEntry", null, 3);
                    else
                        log.LogMessage(Message.GENERAL_INFORMATION, "Users weight in tolerance, allowed pass to secure.");

                    // The event is rewritten as an allowed pass for whoever consumes it after this
                    // handler.
                    eventContext.Event.EventId = (int)PelmeRia.EventId.CardAllowingPass;
                    // At debug level 10 the notes are replaced by the reading, which also
                    // overwrites any scale-failure message set above.
                    if (CodeksConfigManager.DebugLevel == 10)
                        eventContext.Event.Notes = measuredWeight.ToString() + " kg";

                    // The door is unlocked before the state change, and the mail about a pass
                    // despite a scale error is sent last, after the door is already open.
                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                    lastOpenedPassage = this.securePassageId;
                    SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForEntry);

                    if (passDespiteScaleError)
                        SendMailOnAllowedPassAfterScaleError();
                    break;
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register inside trap - ignore event.");
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Every branch of the entry DoorLock handler leaves WeightingForEntry before it returns;
        /// any event handled in this state sends the trap to error.
        /// </summary>
        private void ProcesEventWhileWeightingForEntry(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
            SetTrapState(ScaleTrapStates.ErrorOccured);
        }

        /// <summary>
        /// Reached by a passed weighing, by free-pass entry, by a rejected exit sending the person
        /// back to the secure side, and when the scale shows the trap still occupied after the
        /// secure door closed. A DoorSwitchOn at the secure passage moves on; any other event is an
        /// error.
        /// </summary>
        private void ProcesEventWhileWaitOpenSecureDoorForEntry(EventContext eventContext)
        {

            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
#pragma warning disable CS8509 // The switch expression does not handle all possible values of its input type (it is not exhaustive).
            switch (eventId)
            {
                case PelmeRia.EventId.DoorSwitchOn:
                    if (eventContext.Event.PlaceId != this.securePassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.securePassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    }
                    else
                    {
                        SetTrapState(ScaleTrapStates.WaitCloseSecureDoorForEntry);
                        // Only the inner reader is turned off here; the outer readers are already
                        // off from the first door.
                        HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                    }
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
#pragma warning restore CS8509 // The switch expression does not handle all possible values of its input type (it is not exhaustive).
        }

        /// <summary>
        /// DoorSwitchOff at the secure passage ends the entry, and the scale is read to confirm the
        /// trap is empty. A failed read is noted and the trap is reset anyway. Example with
        /// tolerance 2.5: 1.8 kg logs a warning and resets, 3.0 kg reopens the secure door and
        /// waits again, 0 resets.
        /// </summary>
        private void ProcesEventWhileWaitCloseSecureDoorForEntry(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorOpenTooLong:
                    /* Door was closed to late...event logger may not work correctly for this sequence */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", door closed to late - ignore event and wait for DoorSwitchOff");
                    break;
                case PelmeRia.EventId.DoorSwitchOff:
                    if (eventContext.Event.PlaceId != this.securePassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.securePassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        SetTrapState(ScaleTrapStates.CheckingTrapEmptyAftertEntryToSecure);
                        ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();
                        if (!weightResponse.IsSuccessfull)
                        {
                            log.LogMessage(Message.OPERATION_FAILED, "Unable to communicate with scale");
                            log.LogMessage(Message.OPERATION_FAILED, "Unable to check if trap is empty");
                            eventContext.Event.Notes = "Unable to communicate with scale, can't check if trap is empty";
                        } else
                        {
                            decimal weight = weightResponse.Gross;
                            if (weight > 0.0m && weight <= this.userWeightTolerance)
                                log.LogMessage(Message.INTERNAL_WARNING, "Scale not empty after door close, but below tollerance. Expected empty scale.");
                            else if (weight > 0.0m && weight > this.userWeightTolerance)
                            {
                                log.LogMessage(Message.OPERATION_FAILED, "Scale not empty after door close. Reopen door to secure.");
                                HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                                lastOpenedPassage = this.securePassageId;
                                SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForEntry);
                                break;
                            }
                        }
                        // Reached on a failed read, on a reading of 0 or less, and on readings up
                        // to the tolerance.
                        ResetTrapState();
                    }
                    break;
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register - ignore event.");
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Transient: the secure-side DoorSwitchOff handler leaves this state in every branch
        /// before returning. Events met here are only logged, and neither the state nor the event
        /// changes.
        /// </summary>
        private void ProcesEventWhileCheckingTrapEmptyAfterEntryToSecure(EventContext eventContext)
        {
            /* Can't leave state on this event - scale communication errors would leave systema in this state for too long... */
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", ignore event...");
                    break;
            }
        }

        /// <summary>
        /// Exit counterpart of WaitOpenPublicDoorForEntry: the passage started at the secure side,
        /// repeated card events are ignored, and DoorSwitchOn at the secure passage turns all three
        /// readers off while the person enters.
        /// </summary>
        private void ProcesEventWhileWaitOpenSecureDoorForExit(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorOpen: /* too early card register case */
                case PelmeRia.EventId.DoorClose: /* too early card register case */
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register - ignore event.");
                    break;
                case PelmeRia.EventId.DoorSwitchOn:
                    if (eventContext.Event.PlaceId != this.securePassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.securePassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        SetTrapState(ScaleTrapStates.WaitCloseSecureDoorForExit);
                        HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                        HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                        HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                    }
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Exit counterpart of the public-door close on entry. After DoorSwitchOff at the secure
        /// passage, free-pass members get the public door unlocked directly and everyone else gets
        /// the inner reader. DoorOpenTooLong is not tolerated here and falls to the default error
        /// branch.
        /// </summary>
        private void ProcesEventWhileWaitCloseSecureDoorForExit(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorSwitchOff:
                    if (eventContext.Event.PlaceId != this.securePassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.securePassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        /* Check if user of current trap traversing is a free pass through member. If yes pass her through trap without weight check */
                        if (this.freePassageGroupId > 0 && AccessGroupsRepository.IsUserMemberOfAccessGroup(this.passingUser.Id, this.freePassageGroupId, DateTime.Today))
                        {
                            log.LogMessage(Message.OPERATION_INFO, this.freePassageGroupName + " group member, open secure door without middle register");
                            ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();
                            eventContext.Event.Notes = freePassageGroupName + " group member, direct pass through trap. User weight: " + weightResponse.Gross.ToString();
                            // For free-pass exit the public door is unlocked, and the trap then
                            // finishes through the same public-side states as a weighed exit.
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                            lastOpenedPassage = this.publicPassageId;
                            SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForExit);
                        }
                        else
                        {
                            SetTrapState(ScaleTrapStates.EnteredForExit);
                            HardwareManager.Instance.ExecuteFunction(Function.EnableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                        }
                    }
                    break;
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register inside trap - ignore event.");
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// The same weighing as EnteredForEntry with the doors swapped: a pass unlocks the public
        /// door, while a different user, a missing weight or a reading out of tolerance unlocks the
        /// secure door and reuses WaitOpenSecureDoorForEntry to let the person back in.
        /// </summary>
        private void ProcesEventWhileEnteredForExit(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorLock:
                    /* cancel timeout */
                    if (this.stateTimeoutTimer != null)
                    {
                        this.stateTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
                        this.stateTimeoutTimer.Dispose();
                        this.stateTimeoutTimer = null;
                    }

                    /* weight check, then open passages to public, or send user back to secure */
                    if (eventContext.Event.PlaceId != this.innerPassageId)
                    {
                        // Unlike entry, a DoorLock at the wrong place raises no error. No
                        // SetTrapState is called, so the trap stays in EnteredForExit and the
                        // timer cancelled above is not re-armed until another event changes the
                        // state.
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.innerPassageName + ". Ignoring event.";
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    }else
                    {
                        // The inner reader is turned off before the user comparison, as on entry.
                        HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);

                        if (passingUser.Id != eventContext.User.Id)
                        {
                            log.LogMessage(Message.OPERATION_FAILED, "User on scale not the same as on trap secure entry.");
                            eventContext.Event.EventId = (int)PelmeRia.EventId.ScaleWeighingError;
                            eventContext.Event.Notes = "User on scale not the same as on trap secure entry.";
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                            lastOpenedPassage = this.securePassageId;
                            SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForEntry);
                        }
                        else
                        {

                            // Every branch below sets another state before returning, as in the
                            // entry handler.
                            SetTrapState(ScaleTrapStates.WeightingForExit);

                            UserDetail u = UserDetailsRepository.GetForUser(eventContext.Event.UserId);
                            decimal userWeight = 0.0m;
                            if (u != null)
                                userWeight = u.Weight;


                            if (u == null || userWeight == 0.0m)
                            {
                                log.LogMessage(Message.OPERATION_FAILED, "Missing Users weight data");
                                eventContext.Event.EventId = (int)PelmeRia.EventId.ScaleWeighingError;
                                eventContext.Event.Notes = "Missing users weight information.";
                                HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                                lastOpenedPassage = this.securePassageId;
                                SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForEntry);
                            }else
                            {
                                // Set only when the read fails and the inner reader saw the card
                                // token from the first door; it then bypasses the tolerance test.
                                // Example: stored 70 kg, tolerance 2.5: readings from 67.5 to 72.5
                                // pass, and 0 fails.
                                bool isLastCardUse = false;

                                ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();
                                if (!weightResponse.IsSuccessfull)
                                {
                                    log.LogMessage(Message.OPERATION_FAILED, "Unable to communicate with scale");
                                    eventContext.Event.Notes = "Unable to communicate with scale";
                                    if (eventContext.Event.UserToken == lastUsedCard)
                                    {
                                        isLastCardUse = true;
                                    }
                                };

                                decimal weight = weightResponse.Gross;
                                if ( !isLastCardUse && ((weight == 0.0m) || (weight < (userWeight - this.userWeightTolerance)) || (weight > (userWeight + this.userWeightTolerance))))
                                {
                                    log.LogMessage(Message.OPERATION_FAILED, "Users weight not in tolerance, got " + weight.ToString() + " expected " + userWeight.ToString());
                                    eventContext.Event.EventId = (int)PelmeRia.EventId.ScaleWeighingError;
                                    if (!isLastCardUse)
                                    {
                                        eventContext.Event.Notes += " " + weight.ToString() + " kg";
                                    }
                                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.securePassageId, 0, eventContext.Event.ControllerId, 0);
                                    lastOpenedPassage = this.securePassageId;
                                    SetTrapState(ScaleTrapStates.WaitOpenSecureDoorForEntry);
                                }else
                                {
                                    if (!isLastCardUse)
                                    {
                                        log.LogMessage(Message.GENERAL_INFORMATION, "Users weight in tolerance, allowed pass to public.");
                                    }else
                                    {
                                        log.LogMessage(Message.INTERNAL_ERROR, "Failed to get weight from scale, allowed pass to public anyway", "", "ProcesEventWhileEnteredForExit", null, 3);
                                    }

                                    // At debug level 10 the notes below are replaced by the
                                    // reading, as on entry.
                                    eventContext.Event.EventId = (int)PelmeRia.EventId.CardAllowingPass;
                                    if (CodeksConfigManager.DebugLevel == 10)
                                        eventContext.Event.Notes = weight.ToString() + " kg";

                                    // The door is unlocked before the state change, and any mail
                                    // is sent after both.
                                    HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                                    lastOpenedPassage = this.publicPassageId;
                                    SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForExit);

                                    if (isLastCardUse)
                                    {
                                        SendMailOnAllowedPassAfterScaleError();
                                    }
                                }
                            }
                        }
                    }
                    break;
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register - ignore event.");
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Every branch of the exit DoorLock handler leaves WeightingForExit before it returns; any
        /// event handled in this state sends the trap to error.
        /// </summary>
        private void ProcesEventWhileWeightingForExit(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Shared by weighed and free-pass exits, rejected entries sent back out, and the reopen
        /// after a non-empty check. A DoorSwitchOn at the public passage moves on and turns the
        /// inner reader off.
        /// </summary>
        private void ProcesEventWhileWaitOpenPublicDoorForExit(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorSwitchOn:
                    if (eventContext.Event.PlaceId != this.publicPassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.publicPassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    } else
                    {
                        SetTrapState(ScaleTrapStates.WaitClosePublicDoorForExit);
                        HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                    }
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Ends the passage at the public side. On DoorSwitchOff the scale is read: a reading above
        /// the tolerance reopens the public door, and anything else, including a failed read,
        /// resets the trap. The under-tolerance warning is also written into the event notes here.
        /// </summary>
        private void ProcesEventWhileWaitClosePublicDoorForExit(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorSwitchOff:
                    if (eventContext.Event.PlaceId != this.publicPassageId)
                    {
                        string comment = "Unexpected " + eventId.ToString() + " place. Expected on " + this.publicPassageName;
                        log.LogMessage(Message.OPERATION_FAILED, comment);
                        SetTrapState(ScaleTrapStates.ErrorOccured);
                        eventContext.Event.EventId = (int)PelmeRia.EventId.OperationFailed;
                        eventContext.Event.Notes = comment;
                    }
                    else
                    {
                        SetTrapState(ScaleTrapStates.CheckingTrapEmptyAfterExitToPublic);
                        ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();
                        if (!weightResponse.IsSuccessfull)
                        {
                            log.LogMessage(Message.OPERATION_FAILED, "Unable to communicate with scale");
                            log.LogMessage(Message.OPERATION_FAILED, "Unable to check if trap is empty");
                            eventContext.Event.Notes = "Unable to communicate with scale, can't check if trap is empty";
                        } else
                        {
                            string comment = "";
                            decimal weight = weightResponse.Gross;
                            if (weight > 0.0m && weight <= this.userWeightTolerance)
                            {
                                comment = "Scale not empty after public door close, but below tollerance. Presumed empty scale.";
                                log.LogMessage(Message.INTERNAL_WARNING, comment);
                                eventContext.Event.Notes = comment;
                            }
                            else if (weight > 0.0m && weight > this.userWeightTolerance)
                            {
                                comment = "Scale not empty after public door close. Reopen door to public.";
                                log.LogMessage(Message.OPERATION_FAILED, comment);
                                eventContext.Event.Notes = comment;
                                HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.publicPassageId, 0, eventContext.Event.ControllerId, 0);
                                lastOpenedPassage = this.publicPassageId;
                                SetTrapState(ScaleTrapStates.WaitOpenPublicDoorForExit);
                                break;
                            }
                        }

                        // Reached on a failed read, on 0 or less, and on readings up to the
                        // tolerance; for example, 2.0 kg with tolerance 2.5 resets.
                        ResetTrapState();
                    }
                    break;
                case PelmeRia.EventId.DoorOpenTooLong:
                    /* Door was closed to late...event logger may not work correctly for this sequence */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", door closed to late - ignore event and wait for DoorSwitchOff");
                    break;
                case PelmeRia.EventId.CardRegistering: /* too early card register case */
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", assume too early card register - ignore event.");
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Also transient, but unlike its entry-side counterpart an event handled here sends the
        /// trap to error.
        /// </summary>
        private void ProcesEventWhileCheckingTrapEmptyAfterExitToPublic(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString());
                    SetTrapState(ScaleTrapStates.ErrorOccured);
                    break;
            }
        }

        /// <summary>
        /// Any DoorSwitchOn at any passage is taken as the released person opening a door; the
        /// place is not checked. Other events are ignored, while the timer armed on entering this
        /// state keeps running and on expiry re-runs OnErrorStateEntered.
        /// </summary>
        private void ProcesEventWhileWaitOpenDoorInErrorHandling(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorSwitchOn:
                    SetTrapState(ScaleTrapStates.WaitCloseDoorInErrorHandling);
                    HardwareManager.Instance.ExecuteFunction(Function.DisableCreditRegistration, this.innerPassageId, 0, eventContext.Event.ControllerId, 0);
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", ignoring event...");
                    break;
            }
        }

        /// <summary>
        /// On any DoorSwitchOff the scale decides. Above the tolerance, the last opened door is
        /// unlocked again and the open-and-close cycle repeats; from 0 up to the tolerance the trap
        /// resets. A failed read leaves the state unchanged, so the next timeout re-runs
        /// OnErrorStateEntered.
        /// </summary>
        private void ProcesEventWhileWaitCloseDoorInErrorHandling(EventContext eventContext)
        {
            PelmeRia.EventId eventId = (PelmeRia.EventId)eventContext.Event.EventId;
            switch (eventId)
            {
                case PelmeRia.EventId.DoorSwitchOff:
                    /* check if empty - if yes reset trap */
                    ScaleResponseReadWeight weightResponse = scaleManager.GetWeight();
                    if (weightResponse.CommunicationError || weightResponse.ScaleErrorCode != ScaleErrorCodes.OK)
                    {
                        log.LogMessage(Message.OPERATION_FAILED, "Unable to communicate with scale");
                        eventContext.Event.Notes = "Unable to communicate with scale";
                    } else
                    {
                        decimal weight = weightResponse.Gross;
                        if (weight > 0.0m && weight <= this.userWeightTolerance)
                            log.LogMessage(Message.INTERNAL_WARNING, "Scale not empty after public door close, but below tollerance. Expected empty scale.");
                        else if (weight > 0.0m && weight > this.userWeightTolerance)
                        {
                            log.LogMessage(Message.OPERATION_FAILED, "Scale not empty after public door close. Reopen last door.");
                            // This uses the door recorded before recovery began and sends
                            // controller id 0.
                            HardwareManager.Instance.ExecuteFunction(Function.UnlockPassage, this.lastOpenedPassage, 0, 0, 0);
                            SetTrapState(ScaleTrapStates.WaitOpenDoorInErrorHandling);
                            break;
                        }
                        ResetTrapState();
                    }
                    break;
                default:
                    log.LogMessage(Message.OPERATION_FAILED, "Unexpected event " + eventId.ToString() + ", ignoring event...");
                    break;
            }
        }

        /// <summary>
        /// Builds the scale-error notice from the stored context and passing user. The subject
        /// holds the trap name in brackets and the event time in the sortable "s" format, and the
        /// body holds the user's LastAndFirstName. Both callers run after ProcessEvent has set the
        /// context and the first door event has set the user.
        /// </summary>
        private void SendMailOnAllowedPassAfterScaleError()
        {
            string subject = "Napaka tehtnice, [" + this.name + "] " + this.currentEventContext.Event.EventTime.ToString("s");
            string body = "Dovoljen prehod uporabniku " + this.passingUser.LastAndFirstName + " navkljub napaki pri tehtanju.";

            // The recipient list goes as collected in the constructor and may be empty; the first
            // argument is passed as null.
            MailManager.Send(null, scaleTrapErrorMailRecipients, subject, body);

        }
    }
}
