/*
 * Runs the key-handling state machine of one FIFO key appliance built from slots. A return goes
 * Ready → WaitingKeyCard, and a take goes to WaitingKeyOut. Slots are stored in slotInfos by place
 * id, while slotsQueue holds Ready slots in the order GetNextFifoKey offers them. SortSlots builds
 * slotsQueue, KeyReturned appends to it and KeyTaken removes from it. Every state other than Ready
 * arms a one-shot timer that calls ReSetState, so an abandoned interaction falls back to Ready.
 * KeyReturned and KeyTaken push the changed slot's data to StateUpdater.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Fentevo.Models.Fifo
{
    /// <summary>
    /// Represements base FIFO appliance that controls slot.
    /// </summary>
    public class FifoApplianceStateHolder
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(FifoApplianceStateHolder), "");

        /// <summary>
        /// Guards State, lastUser, lastUserButton and returningKey. C# lock is reentrant, so
        /// ReSetState and the public methods can call SetState while already holding it.
        /// </summary>
        private readonly object stateMutex = new object();

        /// <summary>
        /// Key card read during a return. GetReturnedKeySlot sets it, KeyReturned uses it and
        /// ReSetState clears it.
        /// </summary>
        private User returningKey = null;
        /// <summary>
        /// Button of the current interaction. It is -1 right after construction because the
        /// constructor calls ReSetState. ReturnKeyStart, GetNextKeys and GetNextFifoKey overwrite
        /// it, and KeyTaken and KeyReturned read it.
        /// </summary>
        private int lastUserButton = 0;
        private User lastUser = null;

        /// <summary>
        /// Ready slots in offer order. Only SortSlots, KeyReturned and KeyTaken change it, so it
        /// stays empty until SortSlots runs.
        /// </summary>
        private ConcurrentQueue<FifoSlotStateHolder> slotsQueue;

        /// <summary>
        /// Minutes during which a user who returned a key is offered that same key again. A value
        /// of 0 or less turns the rule off.
        /// </summary>
        private int _sameKeyInterval = 10;
        private Timer stateTimeoutTimer = null;
        /// <summary>
        /// Serialises creating and disposing stateTimeoutTimer. It is a Mutex, so each ReleaseMutex
        /// must run on the thread that called WaitOne.
        /// </summary>
        private Mutex timerMutex = new Mutex();

        /// <summary>
        /// Static, so one SetReturnButtons call changes the buttons for every appliance instance.
        /// </summary>
        private static int MaintenanceTakeButton = 6;
        private static int CleaningTakeButton = 5;
        private static int KeyIssueButton = 1;

        /// <summary>
        /// Milliseconds. The constructor overwrites the default from its stateTimeout argument.
        /// </summary>
        private int _stateTimeout = 5000;

        public FifoApplianceStateHolder(Place place, FifoStateUpdaterFunc stateUpdater, int sameKeyInterval, int stateTimeout, ApplianceTypes applianceType)
        {
            slotInfos = new();
            State = FifoApplianceStates.Undefined;

            this._place = place;
            this.PlaceId = place.Id;
            this.ApplianceType = applianceType;
            StateUpdater = stateUpdater;
            _sameKeyInterval = sameKeyInterval;
            // The argument is in seconds, e.g. stateTimeout 5 gives a 5000 ms timer.
            _stateTimeout = stateTimeout * 1000;

            slotsQueue = new ConcurrentQueue<FifoSlotStateHolder>();

            // Leaves the appliance in Ready with no timer running.
            ReSetState();
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for a missing name. Assignments made
        /// before the failing one stay in effect.
        /// </summary>
        public static void SetReturnButtons(Dictionary<string, int> fifoKeys)
        {
            MaintenanceTakeButton = fifoKeys["FifoMaintenanceTakeButton"];
            CleaningTakeButton = fifoKeys["FifoCleaningTakeButton"];
            KeyIssueButton = fifoKeys["FifoIssueKeyButton"];
        }

        public FifoStateUpdaterFunc StateUpdater { get; set; }

        public FifoApplianceStates State { get; private set; }

        /// <summary>
        /// Place of appliance
        /// </summary>
        public int PlaceId { get; set; }

        public int ReadersPlaceId { get; set; }

        private ApplianceTypes ApplianceType { get; set; }

        private Place _place { get; set; }

        private ConcurrentDictionary<int, FifoSlotStateHolder> slotInfos { get; set; }

        /// <summary>
        /// Disables, disposes and forgets the timer. A timer that was already disposed is only
        /// logged.
        /// </summary>
        private void StopStateTimeoutTimer()
        {
            timerMutex.WaitOne();
            try
            {
                if (stateTimeoutTimer != null)
                {
                    log.LogMessage(Message.ServerDebug, "Clear state timer", "", "StopStateTimeoutTimer", null, 10);
                    stateTimeoutTimer.Change(Timeout.Infinite, Timeout.Infinite);
                    stateTimeoutTimer.Dispose();
                    stateTimeoutTimer = null;
                }
            }
            catch (ObjectDisposedException)
            {
                log.LogMessage(Message.ServerDebug, "State timer already disposed", "", "StopStateTimeoutTimer", null, 10);
            }
            timerMutex.ReleaseMutex();
        }

        /// <summary>
        /// Because the old timer is stopped first, each call starts a fresh one-shot timer (period
        /// -1) with the full timeout. In Ready no timer is started.
        /// </summary>
        private void SetStateTimeoutTimer()
        {
            StopStateTimeoutTimer();

            timerMutex.WaitOne();
            if (State != FifoApplianceStates.Ready)
            {
                if (stateTimeoutTimer == null)
                {
                    string test = "Timer started: " + DateTime.Now.ToString("HH:mm:ss.fff");
                    stateTimeoutTimer = new Timer(OnStateTimeout, test, _stateTimeout, -1);
                }
                else
                {
                    stateTimeoutTimer.Change(_stateTimeout, -1);
                }

                log.LogMessage(Message.ServerDebug, "Set state timer after " + _stateTimeout, "", "SetStateTimeoutTimer", null, 10);
            }
            timerMutex.ReleaseMutex();
        }

        /// <summary>
        /// Runs on a thread-pool thread. ReSetState takes stateMutex, so the reset waits for any
        /// call in progress.
        /// </summary>
        private void OnStateTimeout(object stateInfo)
        {
            log.LogMessage(Message.ServerDebug, "State timeout while " + State.ToString() + ". Timer info: " + stateInfo, "", "OnStateTimeout", null, 3);
            ReSetState();
        }

        /// <summary>
        /// Replaces an entry with the same PlaceId. The slot is not queued, so SortSlots must run
        /// before GetNextFifoKey can offer it.
        /// </summary>
        public void AddSlotInfo(FifoSlotStateHolder slotInfo)
        {
            slotInfos[slotInfo.PlaceId] = slotInfo;
        }

        public FifoSlotStateHolder GetSlotInfoByPlaceId(int placeId)
        {
            return slotInfos.ContainsKey(placeId) ? slotInfos[placeId] : null;
        }

        /// <summary>
        /// Oldest LastChange comes first. Ties go to the lower ControllerPosition, then the lower
        /// SlotNumber, e.g. two Ready slots changed at the same moment at positions 2 and 1 queue
        /// as 1, then 2.
        /// </summary>
        public void SortSlots()
        {
            var slotList = slotInfos.Values.Where(s => s.Status == FifoSlotStatuses.Ready)
                .OrderBy(slot => slot.LastChange)
                .ThenBy(slot => slot.ControllerPosition)
                .ThenBy(slot => slot.SlotNumber)
                .ToList();

            // Replaces the whole queue, so slots not Ready at this moment drop out of it.
            slotsQueue = new ConcurrentQueue<FifoSlotStateHolder>(slotList);
        }

        public void ReSetState()
        {
            lock (stateMutex)
            {
                log.LogMessage(Message.ServerDebug, "Reset state", "", "ReSetState", null, 10);
                StopStateTimeoutTimer();
                lastUser = null;
                lastUserButton = -1;
                returningKey = null;
                SetState(FifoApplianceStates.Ready);
            }
        }

        /// <summary>
        /// Every call restarts the timeout, even when the state does not change, which extends the
        /// window for the next step.
        /// </summary>
        public void SetState(FifoApplianceStates newState)
        {
            lock (stateMutex)
            {
                log.LogMessage(Message.ServerDebug, $"Set state to {newState}, old state {this.State}", "", "SetState", null, 10);
                State = newState;
                SetStateTimeoutTimer();
            }
        }

        /// <summary>
        /// Only works from Ready. In any other state the call is logged and ignored, and lastUser
        /// stays unchanged.
        /// </summary>
        public void ReturnKeyStart(User user, int button)
        {
            lock (stateMutex)
            {
                if (State == FifoApplianceStates.Ready)
                {
                    log.LogMessage(Message.ServerDebug, $"User {user.LastAndFirstName} started returning key with button {button}", "", "ReturnKeyStart", null, 10);
                    SetState(FifoApplianceStates.WaitingKeyCard);
                    lastUser = user;
                    lastUserButton = button;
                }
                else
                {
                    log.LogMessage(Message.ServerError, $"Wrong state for starting return key process: {State}", "", "ReturnKeyStart", null, 10);
                }
            }
        }

        /// <summary>
        /// Returns the slot whose BelongingKeyTagUserId equals key.Id, or null when none matches.
        /// The key is recorded even without a match, and the state is left unchanged.
        /// </summary>
        public FifoSlotStateHolder GetReturnedKeySlot(User key)
        {
            lock (stateMutex)
            {
                if (State == FifoApplianceStates.WaitingKeyCard)
                {
                    var returnedKeySlot = slotInfos.Values.FirstOrDefault(slot => slot.BelongingKeyTagUserId == key.Id);
                    returningKey = key;
                    return returnedKeySlot;
                }
                else
                {
                    log.LogMessage(Message.ServerDebug, $"Wrong state for returning key: {State}", "", "GetReturnedKeySlot", null, 10);
                    return null;
                }
            }
        }

        public User GetLastUser()
        {
            lock (stateMutex)
            {
                return lastUser;
            }
        }

        public User GetReturningKey()
        {
            lock (stateMutex)
            {
                return returningKey;
            }
        }

        public int GetLastButton()
        {
            lock (stateMutex)
            {
                return lastUserButton;
            }
        }

        /// <summary>
        /// Does nothing unless GetReturnedKeySlot recorded a key that still matches a slot. Without
        /// a lastUser, the slot is returned with user id 0.
        /// </summary>
        public void KeyReturned()
        {
            lock (stateMutex)
            {
                if (this.returningKey == null)
                {
                    return;
                }

                FifoSlotStateHolder returnedKeySlot = slotInfos.Values
                    .FirstOrDefault(slot => slot.BelongingKeyTagUserId == returningKey.Id);

                if (returnedKeySlot == null)
                {
                    return;
                }

                if (lastUser != null)
                {
                    log.LogMessage(Message.ServerDebug, $"User {lastUser.LastAndFirstName} returned key {this.returningKey.LastAndFirstName}", "", "KeyReturned", null, 10);
                    returnedKeySlot.ReturnKey(lastUser.Id, this.lastUserButton);
                }
                else
                {
                    log.LogMessage(Message.ServerError, $"Unkonwn user returning key {returningKey.LastAndFirstName}", "", "KeyReturned", null, 10);
                    returnedKeySlot.ReturnKey(0, lastUserButton);
                }

                // Stays in WaitingKeyCard with a restarted timer, so further keys can be returned
                // in the same session.
                SetState(FifoApplianceStates.WaitingKeyCard);

                StateUpdater(returnedKeySlot.SlotData);

                // Only a slot that ReturnKey left Ready is appended at the tail, so the most
                // recently returned key is offered last.
                if (returnedKeySlot.Status == FifoSlotStatuses.Ready)
                {
                    slotsQueue.Enqueue(returnedKeySlot);
                }
            }
        }

        /// <summary>
        /// True if any slot has this user as IssuedToUserId and is still in Issued status.
        /// </summary>
        public bool DoesUserAlreadyHaveKey(int userId)
        {
            return (from si in slotInfos.Values
                    where si.IssuedToUserId == userId && si.Status == FifoSlotStatuses.Issued
                    select si).Any();
        }

        public List<FifoSlotStateHolder> GetKeysForCleaning()
        {
            return slotInfos.Values.Where(si => si.Status == FifoSlotStatuses.ReadyForCleaning).ToList();
        }

        public List<FifoSlotStateHolder> GetKeysForMaintenance()
        {
            return slotInfos.Values.Where(si => si.Status == FifoSlotStatuses.ReadyForMaintenance).ToList();
        }

        /// <summary>
        /// Returns every Ready slot, whatever userId is.
        /// </summary>
        public List<FifoSlotStateHolder> GetAvailableKeys(int userId)
        {
            return slotInfos.Values.Where(si => si.Status == FifoSlotStatuses.Ready).ToList();
        }

        /// <summary>
        /// Get list of available keys for taking
        /// if maintenance or cleaning key buttons is pushed: keys only for these buttons
        /// otherwise: all available keys in appliance
        /// </summary>
        public List<FifoSlotStateHolder> GetNextKeys(int userId, int button)
        {
            lock (stateMutex)
            {
                var nextSlotInfos = new List<FifoSlotStateHolder>();

                // Recorded for KeyTaken, which issues with this button and picks the next state
                // from it.
                lastUserButton = button;
                if (button == MaintenanceTakeButton)
                {
                    //getting keys for maintenance
                    nextSlotInfos = GetKeysForMaintenance();
                }
                else if (button == CleaningTakeButton)
                {
                    //getting keys for cleaning
                    nextSlotInfos = GetKeysForCleaning();
                }
                else
                {
                    nextSlotInfos = GetAvailableKeys(userId);
                }

                return nextSlotInfos;
            }
        }

        /// <summary>
        /// Get list of available keys for taking
        /// if returned by the most recently and within the same key interval: one key for same user
        /// if maintenance or cleaning key buttons is pushed: keys only for these buttons
        /// otherwise: fifo for available keys in appliance
        /// </summary>
        public List<FifoSlotStateHolder> GetNextFifoKey(int userId, int button)
        {
            lock (stateMutex)
            {
                var nextSlotInfos = new List<FifoSlotStateHolder>();

                // Recorded for KeyTaken. The maintenance and cleaning buttons return all matching
                // slots and skip the FIFO rules.
                lastUserButton = button;
                if (button == MaintenanceTakeButton)
                //getting keys for maintenance
                {
                    nextSlotInfos = GetKeysForMaintenance();
                    return nextSlotInfos;
                }
                else if (button == CleaningTakeButton)
                {
                    //getting keys for cleaning
                    nextSlotInfos = GetKeysForCleaning();
                    return nextSlotInfos;
                }

                // An empty queue yields an empty list before the same-key rule is tried.
                if (slotsQueue.IsEmpty)
                    return nextSlotInfos;

                if (_sameKeyInterval > 0)
                {
                    // Example with an interval of 10: a slot this user returned 4 minutes ago
                    // satisfies LastChange + 10 min > now and is offered alone. At 11 minutes it
                    // no longer qualifies.
                    var sameKey = slotInfos.Values.Where(si => si.ReturnedByUserId == userId && (si.LastChange.AddMinutes(_sameKeyInterval) > DateTime.Now))
                                    .FirstOrDefault();

                    if (sameKey != null)
                    {
                        return new List<FifoSlotStateHolder>() { sameKey };
                    }
                }

                // With no Ready slot at all, an empty list is returned even if the queue still
                // holds entries.
                if (!slotInfos.Values.Any(si => si.Status == FifoSlotStatuses.Ready))
                    return nextSlotInfos;

                // Peek only at the first Ready slot; the slot leaves the queue when KeyTaken runs.
                FifoSlotStateHolder? slotHolder = slotsQueue.FirstOrDefault(si => si.Status == FifoSlotStatuses.Ready);
                // The queue may hold no Ready entry, in which case an empty list is returned.
                if (slotHolder == null)
                    nextSlotInfos = new List<FifoSlotStateHolder>();
                else
                {
                    nextSlotInfos = new List<FifoSlotStateHolder>();
                    nextSlotInfos.Add(slotHolder);
                }

                return nextSlotInfos;
            }
        }

        /// <summary>
        /// Sets the user that KeyTaken issues to. A take without this call returns null from
        /// KeyTaken.
        /// </summary>
        public void KeyOpened(User user)
        {
            lock (stateMutex)
            {
                lastUser = user;
                this.SetState(FifoApplianceStates.WaitingKeyOut);
            }
        }

        /// <summary>
        /// Return tag id of booked key 
        /// </summary>
        public int? KeyTaken(int placeId)
        {
            lock (stateMutex)
            {
                // An unknown place or a missing lastUser returns null and leaves state and slots
                // untouched.
                if (!slotInfos.ContainsKey(placeId))
                    return null;

                if (lastUser == null)
                    return null;

                // The condition is true for the cleaning or maintenance button, or on an
                // ExtendedKeyManager. Those stay in WaitingKeyOut with a fresh timer, so more keys
                // can be taken. Example with the default buttons: button 5 stays in WaitingKeyOut,
                // while button 1 on a plain appliance returns to Ready.
                if (!(lastUserButton != CleaningTakeButton && lastUserButton != MaintenanceTakeButton) || ApplianceType == ApplianceTypes.ExtendedKeyManager)
                {
                    SetState(FifoApplianceStates.WaitingKeyOut);
                }
                else
                {
                    SetState(FifoApplianceStates.Ready);
                }

                // Issues the slot with the button recorded by GetNextKeys or GetNextFifoKey.
                slotInfos[placeId].IssueToUser(lastUser.Id, lastUserButton);

                StateUpdater(slotInfos[placeId].SlotData);

                // Removes the slot just taken from the queue, keeping the order of the rest; a slot
                // not in the queue is only logged.
                FifoSlotStateHolder takenSlot = slotInfos[placeId];
                if (!slotsQueue.Contains(takenSlot))
                {
                    log.LogMessage(Message.ServerError, $"Failed to dequeue slot after key taken for place {placeId}", "", "KeyTaken", null, 10);
                }
                else
                {
                    slotsQueue = new ConcurrentQueue<FifoSlotStateHolder>(slotsQueue.Where(s => s != takenSlot));
                }

                // The tag user id that KeyReturned and GetReturnedKeySlot later match against a
                // read key card.
                return slotInfos[placeId].BelongingKeyTagUserId;
            }
        }
    }

    /// <summary>
    /// Fixes sameKeyInterval at 0, which turns off the same-key rule in GetNextFifoKey. Its
    /// ExtendedKeyManager type keeps KeyTaken in WaitingKeyOut whatever the button. stateTimeout is
    /// still in seconds.
    /// </summary>
    public class ExtendedKeymanagerAppliance : FifoApplianceStateHolder
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ExtendedKeymanagerAppliance), "");

        public ExtendedKeymanagerAppliance(Place place, FifoStateUpdaterFunc stateUpdater, int stateTimeout) : base(place, stateUpdater, 0, stateTimeout, ApplianceTypes.ExtendedKeyManager)
        {

        }

    }
}
