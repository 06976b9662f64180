/*
 * Sends live access-granted events at scale trap passages to one state box per configured trap,
 * and gives callers trap resetting and state listing. InitSettings must run first. It finds each
 * scale trap place and its passage subplaces. It sorts each passage as entry, exit or ok by its
 * reader's Direction parameter, then builds a box only when all three are present. With no traps
 * at all it turns the processor off. Process then gives each matching event to the first box that
 * claims the event's place.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.EventProcessors {

    public class EventProcessorScaleTrap : EventProcessorBase<EventProcessorScaleTrap> {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(EventProcessorScaleTrap));

        /// <summary>
        /// Only these reason ids reach a trap box; all other events are ignored without logging.
        /// </summary>
        private List<int> scaleTrapEvents = new List<int>() { (int)EventsMapper.ReasonIds.granted, (int)EventsMapper.ReasonIds.access, (int)EventsMapper.ReasonIds.valid_pass, (int)EventsMapper.ReasonIds.token_entry_yes, (int)EventsMapper.ReasonIds.token_exit_yes, (int)EventsMapper.ReasonIds.token_valid, (int)EventsMapper.ReasonIds.valid_pin, (int)EventsMapper.ReasonIds.remote_granted };
        private List<ScaleTrapStateBox> scaleTrapStateBoxes = new List<ScaleTrapStateBox>();

        internal bool InitSettings(Dictionary<string, string> scaleTrapConfig) {
            // Cleared on every call, so a new configuration replaces the old boxes and never adds
            // to them.
            scaleTrapStateBoxes = new List<ScaleTrapStateBox>();
            List<Place> scaleTraps = Fentevo.Application.Repositories.PlacesRepository.GetPlaceByType(PlaceTypes.ScaleTrap);
            if (scaleTraps.Count == 0) {
                log.LogMessage(Message.CMD_EXEC, "Disabling scale trap processor - no traps defined");
                Enabled = false;
                return false;
            }

            foreach (Place scaleTrap in scaleTraps) {   // configure all scale traps
                int trapEntryPlaceId = 0;
                string trapEntryPlaceName = string.Empty;
                int trapOkPlaceId = 0;
                string trapOkPlaceName = string.Empty;
                int trapeExitPlaceId = 0;
                string trapeExitPlaceName = string.Empty;

                scaleTrap.Places = Fentevo.Application.Repositories.PlacesRepository.FindSubPlaces(scaleTrap.Id, PlaceTypes.Passage);
                log.LogMessage(Message.CMD_PROCESSING, "Configureing trap: " + scaleTrap.Name);
                // A count other than three is only logged; setup goes on and the direction check
                // below decides.
                if (scaleTrap.Places.Count != 3) {
                    log.LogMessage(Message.CMD_EXEC_FAILURE, "Scale trap expoect 3 passages, found: " + scaleTrap.Places.Count);
                }

                foreach (Place place in scaleTrap.Places.Where(p => p.Type == PlaceTypes.Passage).ToList()) {
                    Reader? reader = Fentevo.Application.Repositories.HardwareRepository.GetReader(place.ConnectedReader);
                    if (reader == null) continue;
                    string readerDirection = reader.GetParameterValue("Direction");

                    // The parameter is compared as text with the enum's integer value in decimal,
                    // so Direction must hold that number and not the name. If two passages give
                    // the same direction, the later one in the list wins.
                    if (readerDirection == ((int)ScaleTrapStateBox.DirectionTypes.Entry).ToString()) { 
                        trapEntryPlaceId = place.Id;
                        trapEntryPlaceName = place.GetFullName();

                    }

                    if (readerDirection == ((int)ScaleTrapStateBox.DirectionTypes.Exit).ToString()) {
                        trapeExitPlaceId = place.Id;
                        trapeExitPlaceName = place.GetFullName();
                    }

                    if (readerDirection == ((int)ScaleTrapStateBox.DirectionTypes.Ok).ToString()) {
                        trapOkPlaceId = place.Id;
                        trapOkPlaceName = place.GetFullName();
                    }
                }
                // A trap lacking any of the three directions gets no box, so its events are later
                // logged as not a trap place.
                if (trapEntryPlaceId == 0 || trapeExitPlaceId == 0 || trapOkPlaceId == 0) {
                    log.LogMessage(Message.CMD_EXEC_FAILURE, "Scale trap requires Entry, Exit and Pass reader - one or more are missing");
                    continue;
                }

                scaleTrapStateBoxes.Add(new ScaleTrapStateBox(scaleTrap.Id, scaleTrap.Name, trapEntryPlaceId, trapEntryPlaceName, trapeExitPlaceId, trapeExitPlaceName, trapOkPlaceId, trapOkPlaceName, scaleTrapConfig));
            }

            // Returns true once traps exist, even if every trap was skipped above.
            return true;
        }

        public bool ResetTrap(int placeId) {
            log.LogMessage(Message.CMD_PROCESSING, "IN");
            // Looks up by the trap place id, not by a passage id; an unknown id is logged and
            // gives false.
            ScaleTrapStateBox? box = scaleTrapStateBoxes.Where(sb => sb.TrapId == placeId).FirstOrDefault();
            if (box != null) return box.ResetTrapState();
            else {
                log.LogMessage(Message.CMD_EXEC_FAILURE, "Don't have scale trap with id " + placeId);
                return false;
            }
        }

        public List<ScaleTrapInfo> GetScaleTrapStates() {
            List<ScaleTrapInfo> trapInfo = new List<ScaleTrapInfo>();

            foreach (ScaleTrapStateBox box in scaleTrapStateBoxes) {
                trapInfo.Add(new ScaleTrapInfo(box.GetState(), box.TrapId, box.Name));

            }
            return trapInfo;
        }

        public override void Process(EventContext ec) {
            if (!scaleTrapEvents.Contains(ec.Event.EventId)) return;
            if (!ec.Event.IsLiveEvent) {
                log.LogMessage(Message.CMD_EXEC, "Not live event - ignoring");
                return;
            }
            // Matches on passage place ids; when several boxes claim a place, only the first gets
            // the event.
            ScaleTrapStateBox? box = scaleTrapStateBoxes.Where(sb => sb.IsTrapPassage(ec.Event.PlaceId)).FirstOrDefault();
            if (box != null) box.ProcessEvent(ec);
            else log.LogMessage(Message.CMD_EXEC_FAILURE, "Not a scale trap place: [" + ec.Event.PlaceId + "] " + ec.Event.PlaceName);
        }
    }
}
