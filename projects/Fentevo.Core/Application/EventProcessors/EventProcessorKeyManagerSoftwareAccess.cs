/*
 * Turns a key manager controller's card events into key slot commands, and links the key moves
 * that follow back to the card holder. Process filters each event and keeps, per controller id,
 * the last allowed user in a static dictionary shared by all instances. A standard card either is
 * recorded straight away or has its permitted slots sent to the unit as a bitmask. A key return
 * card opens one slot. Key inserted or key out events with no user take that stored user within a
 * ten second window. The helpers read the context, readers and accesses that Process sets on the
 * instance just before calling them.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.EventProcessors {
    public class EventProcessorKeyManagerSoftwareAccess : EventProcessorBase<EventProcessorKeyManagerSoftwareAccess> {
        /// <summary>
        /// Window length in seconds, used both for attributing key events and for accepting key
        /// return cards.
        /// </summary>
        private static int maxKeyTakeTime = 10;
        /// <summary>
        /// Keyed by controller id, so each key manager has only its latest allowed user; a new
        /// grant replaces the entry.
        /// </summary>
        private static Dictionary<int, LastAllowedEventInfo> lastAllowedEventInfos = new Dictionary<int, LastAllowedEventInfo>();

        private class LastAllowedEventInfo {
            internal User User = null;
            /// <summary>
            /// True when the controller granted the card itself and no slot command was sent; false
            /// when ShowAllwedSlots sent one.
            /// </summary>
            internal bool UserIsKnownToKM = false;
            internal int EventId = 0;
            internal DateTime TimeStamp = DateTime.MinValue;
            /// <summary>
            /// Moved forward by each key event or slot opening, so key returns can go on while
            /// actions keep coming within the window.
            /// </summary>
            internal DateTime LastKeyAction = DateTime.MinValue;
        }
        private List<Access> accesses;
        private List<int> places;
        private List<Reader> readers;

        private EventContext eventContext;

        public override void Process(EventContext ec) {
            eventContext = ec;
            if (eventContext.Controller.Type != ControllerType.KeyManager) return;
            if (eventContext.Place.Type == PlaceTypes.SoftwareDevice) return;  // systemowy dostrp programowy nie podlega naszej (tej) logice

            // Key movement events are handled here and never fall through to the access checks
            // below; ones that already carry a user are left as they are.
            if (eventContext.Event.EventId == EventNumbers.KMKeyInserted || eventContext.Event.EventId == EventNumbers.KMKeyOut) {
                if (eventContext.User == null) {
                    ProcessKeyEventProcessing();
                }
                return;
            }

            if (eventContext.User == null) return;  
            if (!eventContext.Event.IsLiveEvent) return;
            // Auto events skip this block. A granted event from a standard card is only recorded,
            // with no slot command. A key return card is stopped here only when an entry for this
            // controller exists with no user.
            if (eventContext.Event.EventId != (int) EventsMapper.ReasonIds.Auto) {
                if (eventContext.Event.EventId != (int) EventsMapper.ReasonIds.granted) return;
                if (eventContext.User.CardType == UserCardType.Standard) {
                    lastAllowedEventInfos[eventContext.Controller.Id] = new LastAllowedEventInfo() { User = eventContext.User, UserIsKnownToKM = true, EventId = eventContext.Event.EventId, TimeStamp = eventContext.Event.EventTime, LastKeyAction = eventContext.Event.EventTime };

                    return;
                }
                else if (eventContext.User.CardType == UserCardType.KeyReturn) {
                    if (lastAllowedEventInfos.ContainsKey(eventContext.Controller.Id) && lastAllowedEventInfos[eventContext.Controller.Id].User == null) {
                        return;

                    }
                }
            }

            readers = eventContext.Controller.Readers;
            if (readers == null) return;

            // Each reader's connected place is a key slot, so accesses are looked up only for this
            // controller's slots at the event time.
            places = readers.Select(r => r.ConnectedPlace).ToList();
            accesses = AccessGroupsRepository.GetAccessesForUser(eventContext.User.Id, eventContext.Event.UserToken, eventContext.Event.EventTime, places);
            if (accesses.Count == 0) return;


            if (eventContext.User.CardType == UserCardType.KeyReturn) ProcessKeyReturn();
            else ShowAllwedSlots();
        }

        /// <summary>
        /// Builds one bit per allowed slot. Reader number n sets bit n-1: readers 1 and 3 give code
        /// 5 (binary 101), sent as bytes 0x00 and 0x05, high byte first.
        /// </summary>
        private void ShowAllwedSlots() {
            ushort code = 0;
            foreach (Access access in accesses) {
                Timetable timetable = TimetablesRepository.Get(access.TimetableId);
                if (timetable == null) continue;
                // Only Allow rules whose timetable covers this event count; other access actions
                // leave their slot's bit unset.
                if (TimetablesRepository.IsInTimetable(timetable, eventContext) && (access.Action == (int)Access.Actions.Allow)) {
                    Reader reader = readers.FirstOrDefault(r => r.ConnectedPlace == access.PlaceId);
                    if (reader == null) continue;
                    // Reader number 0 has no slot bit and is skipped.
                    if (reader.ReaderNumber > 0) code = (ushort)(code | (1 << (reader.ReaderNumber - 1)));
                }
            }
            // No allowed slot means no command, no change to the event and no stored entry.
            if (code == 0) return;

            byte[] cmd = new byte[] { (byte)(code >> 8), (byte)(code & 0xff) };
            Log(Message.CMD_PROCESSING, "Allowing keys: " + System.Convert.ToString(cmd[0], 2) + System.Convert.ToString(cmd[1], 2));
            HardwareManager.Instance.ExecuteFunction((int)FunctionIds.AllowKeyTake, eventContext.Event.PlaceId, 0, eventContext.Controller.Id, cmd, 0);
            // The event is rewritten as granted, and a later key move can be attributed to this
            // user.
            eventContext.Event.EventId = (int) EventsMapper.ReasonIds.granted;
            lastAllowedEventInfos[eventContext.Controller.Id] = new LastAllowedEventInfo() { User = eventContext.User, UserIsKnownToKM = false, EventId = eventContext.Event.EventId, TimeStamp = eventContext.Event.EventTime, LastKeyAction = eventContext.Event.EventTime };
        }

        private void ProcessKeyReturn() {
            if ((!lastAllowedEventInfos.ContainsKey(eventContext.Controller.Id)) || (lastAllowedEventInfos[eventContext.Controller.Id].User == null)) {
                Log(Message.CMD_PROCESSING, "Unauthorised key return attempt, no user card registered");
                return;
            }
            // Example: last action 12:00:00 gives a window up to 12:00:10, so a return card at
            // 12:00:08 passes and one at 12:00:11 is rejected.
            if (lastAllowedEventInfos[eventContext.Controller.Id].LastKeyAction.AddSeconds(maxKeyTakeTime) < eventContext.Event.EventTime) {
                Log(Message.CMD_PROCESSING, "Unauthorised key return attempt, timeout after user registration or last key event");
                return;
            }

            // Only the first access found for the user decides which slot opens.
            Access access = accesses[0];
            Timetable timetable = TimetablesRepository.Get(access.TimetableId);
            if (timetable == null) return;

            if (TimetablesRepository.IsInTimetable(timetable, eventContext) && access.Action == (int)Access.Actions.Allow) {
                Reader reader = readers.FirstOrDefault(r => r.ConnectedPlace == access.PlaceId);
                if (reader == null) return;
                if (reader.ReaderNumber > 0) {
                    Log(Message.CMD_PROCESSING, "Opening slot [" + reader.ReaderNumber.ToString() + "] for key " + PlacesRepository.GetFullPlaceName(access.PlaceId));
                    // The slot index sent to the unit is zero based: reader 3 opens slot 2.
                    byte[] cmd = new byte[] { (byte)(reader.ReaderNumber - 1) };
                    HardwareManager.Instance.ExecuteFunction((int)FunctionIds.OpenKeyManagerSlot, eventContext.Event.PlaceId, 0, eventContext.Controller.Id, cmd, 0);
                    eventContext.Event.EventId = (int) EventsMapper.ReasonIds.granted;

                    lastAllowedEventInfos[eventContext.Controller.Id].LastKeyAction = eventContext.Event.EventTime;
                }
            }
        }

        private void ProcessKeyEventProcessing() {
            if (!lastAllowedEventInfos.ContainsKey(eventContext.Controller.Id)) return;
            // This window runs from the grant's TimeStamp, not from LastKeyAction, so later key
            // moves do not extend it.
            if (lastAllowedEventInfos[eventContext.Controller.Id].TimeStamp.AddSeconds(maxKeyTakeTime) < eventContext.Event.EventTime) return;

            eventContext.Event.UserToken = lastAllowedEventInfos[eventContext.Controller.Id].User.Card;
            eventContext.Event.UserId = lastAllowedEventInfos[eventContext.Controller.Id].User.Id;
            eventContext.Event.Username = lastAllowedEventInfos[eventContext.Controller.Id].User.Firstname;
            eventContext.Event.UserLastname = lastAllowedEventInfos[eventContext.Controller.Id].User.Lastname;
            // A department id of 0 gives an empty department name without a lookup.
            eventContext.Event.Department = lastAllowedEventInfos[eventContext.Controller.Id].User.DepartmentId != 0 ? FentevoObjectCollection<Department>.Get(lastAllowedEventInfos[eventContext.Controller.Id].User.DepartmentId).Name : "";
            lastAllowedEventInfos[eventContext.Controller.Id].LastKeyAction = eventContext.Event.EventTime;

            Log(Message.CMD_PROCESSING, "Software added token");
        }
    }
}
