/*
 * Handles live hardware events for an extended key cabinet and its FIFO readers: card-plus-button
 * presses, key-out, key-inserted, and plain pass or password events. Process dispatches on the
 * event id, and the helpers move a per-appliance FifoApplianceStateHolder, fetched from
 * HardwareManager by reader or slot place, through the Waiting, KeyOpened and KeyReturnFirstStage
 * states. An issue runs through IssueKeyToUser and later ProcessKeyOutEvent; a key-tag pass runs
 * OpenSlotForKeyReturn, which sets the state that ProcessKeyInsertedEvent requires. Button codes
 * and mail recipients are static, so one SetButtons call configures every instance.
 */
using FunctionType = Fentevo.Application.Managers.FunctionIds;
using ActionType = Fentevo.Domain.Access.Actions;
using PelmeRia;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Logger;
using PelmeRia.Definitions;
using Fentevo.Application.Repositories;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.Models;
using Fentevo.Models.Fifo;
using Fentevo.DomainMapper;

namespace Fentevo.Application.EventProcessors
{
    public class EventProcessorExtrendedKeymanager : EventProcessorBase<EventProcessorExtrendedKeymanager>
    {
        /// <summary>
        /// Default button codes, kept until SetButtons replaces them; being static, they are shared
        /// by all processors.
        /// </summary>
        private static int buttonNoButton = 0;
        private static int buttonIssueKey = 1;
        private static int buttonReturnKeyOk = 2;
        private static int buttonReturnKeyForCleaning = 3;
        private static int buttonReturnKeyForService = 4;
        private static int buttonTakeKeyForCleaning = 5;
        private static int buttonTakeKeyForMaintenance = 6;
        /// <summary>
        /// Empty until SetButtons runs, so cleaning or service mails sent before then have no
        /// recipients.
        /// </summary>
        private static List<String> maintenanceRecipients = new List<String>();
        
        /// <summary>
        /// Display time handed to every FentevoDisplayText built in DisplayMessageOnLcd.
        /// </summary>
        private static int _lcdTime = 4;
                
        /// <summary>
        /// Each key is read with the indexer, so a missing key throws KeyNotFoundException and
        /// leaves the fields assigned before it already changed. Recipients are split on commas
        /// without trimming, so "a,b" gives "a" and "b", but "a, b" gives "a" and " b"; a null
        /// string throws.
        /// </summary>
        public static void SetButtons(Dictionary<string, int> fifoKeys, string _maintenanceRecipients)
        {
            buttonIssueKey = fifoKeys["FifoIssueKeyButton"];
            buttonReturnKeyOk = fifoKeys["FifoReturnKeyOkButton"];
            buttonReturnKeyForCleaning = fifoKeys["FifoCleaningButton"];
            buttonReturnKeyForService = fifoKeys["FifoMaintenanceButton"];
            buttonTakeKeyForCleaning = fifoKeys["FifoCleaningTakeButton"];
            buttonTakeKeyForMaintenance = fifoKeys["FifoMaintenanceTakeButton"];
            maintenanceRecipients = _maintenanceRecipients.Split(',').ToList<string>();
        }


        public override void Process(EventContext ec)
        {
            // Non-live events return at once and leave every appliance state untouched.
            if (!ec.Event.IsLiveEvent)
                return;

            // A card read together with a button press at an extended reader; each guard below
            // returns silently, with no log or LCD message.
            if(ec.Event.EventId == HardwareEventsRepository.BUTTON_WITH_PASS)
            {
                if (!HardwareManager.Instance.IsExtendedKMApplianceReader(ec.Place.Id))
                {
                    return;
                }

                if (ec.Event.User == null)
                {
                    return;
                }

                var extendedAppliance = HardwareManager.Instance.GetExtendedKMApplianceByReaderPlaceId(ec.Place.Id);

                if (extendedAppliance == null)
                {
                    return;
                }

                // User cards with an issue or take button issue keys; user cards with a return
                // button start a return; key tags open a slot whatever the button. Any other card
                // type or button does nothing. Because the issue test runs first, it wins if a
                // configured code appears in both groups.
                if (ec.Event.User.CardType == UserCardType.User && (ec.Event.Button == buttonIssueKey 
                    || ec.Event.Button == buttonTakeKeyForMaintenance || ec.Event.Button == buttonTakeKeyForCleaning))
                {
                    IssueKeyToUser(ec, extendedAppliance);
                }
                else if (ec.Event.User.CardType == UserCardType.User 
                    && (ec.Event.Button == buttonReturnKeyOk || ec.Event.Button == buttonReturnKeyForService || ec.Event.Button == buttonReturnKeyForCleaning))
                {
                    Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Processing extended Keymanager Pass event for user " + ec.Event.User.LastAndFirstName + " at reader " + ec.Reader.Name);

                    // A state left over from an unfinished cycle is cleared so the new return can
                    // start from Waiting.
                    if (extendedAppliance.State != FifoApplianceStates.Waiting)
                    {
                        Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Reseting appliance state, user returning key before previous state timeout");
                        extendedAppliance.ReSetState();
                    }

                    // The pressed button is passed on because it separates OK, cleaning and
                    // service returns, which later decide whether ProcessKeyInsertedEvent sends
                    // mail.
                    extendedAppliance.ReturnKeyStart(ec.Event.User, ec.Event.Button);

                }
                else if (ec.Event.User.CardType == UserCardType.Keytag)
                {
                    Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Processing extended Keymanager Pass event for key tag " + ec.Event.User.LastAndFirstName + " at reader " + ec.Reader.Name);
                    OpenSlotForKeyReturn(ec, extendedAppliance);
                }

            }
            else if (ec.Event.EventId == HardwareEventsRepository.KEY_OUT)
            {
                ProcessKeyOutEvent(ec);
            }
            else if (ec.Event.EventId == HardwareEventsRepository.KEY_INSERTED)
            {
                ProcessKeyInsertedEvent(ec);
            }
            else if (ec.Event.EventId == HardwareEventsRepository.PASS || ec.Event.EventId == HardwareEventsRepository.PASSWORD)
            {
                if (!HardwareManager.Instance.IsFifoApplianceReader(ec.Place.Id))
                {
                    return;
                }

                var fifoAppliance = HardwareManager.Instance.GetFifoApplianceByReaderPlaceId(ec.Place.Id);

                if (fifoAppliance == null)
                {
                    return;
                }

                if (ec.Event.User == null)
                {
                    return;
                }

                if (ec.Event.User.CardType == UserCardType.User)
                {
                    DisplayMessageOnLcd(ec, TranslationManager.Translate("fifo_no_access", CodeksConfigManager.codeksDefaultLanguage));
                }
                else if (ec.Event.User.CardType == UserCardType.Keytag)
                {
                    DisplayMessageOnLcd(ec, TranslationManager.Translate("fifo_wrong_device", CodeksConfigManager.codeksDefaultLanguage));
                }
            }

        }

        /// <summary>
        /// Finds candidate slots for the user and button, keeps those the user may open now, then
        /// opens them on each controller with one bitmask command.
        /// </summary>
        private void IssueKeyToUser(EventContext ec, FifoApplianceStateHolder extendedAppliance)
        {
            Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Processing extended Keymanager Pass event for user " + ec.Event.User.LastAndFirstName + " at reader " + ec.Reader.Name);

            if (extendedAppliance.State != FifoApplianceStates.Waiting)
            {
                Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Reseting appliance state, user requesting key before previous timeout");
                extendedAppliance.ReSetState();
            }

            List<FifoSlotStateHolder> nextKeys = extendedAppliance.GetNextKeys(ec.Event.User.Id, ec.Event.Button);

            // The no-slot and no-access cases set the same translated note and show it on the LCD,
            // so the user sees one message for both.
            if (nextKeys.Count == 0)
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, "Unable to find next available slot");
                ec.Event.Notes = TranslationManager.Translate("fifo_no_more_slots", "Unable to find next available slot", CodeksConfigManager.codeksDefaultLanguage);
                DisplayMessageOnLcd(ec, ec.Event.Notes);
                return;
            }

            var placeIds = nextKeys.Select(k => k.PlaceId).ToList();
            // Access rights are queried only for the candidate places, at the event time and with
            // the presented token.
            List<Access> accesses = AccessGroupsRepository.GetAccessesForUser(ec.Event.User.Id, ec.Event.UserToken, ec.Event.EventTime, placeIds);

            if (accesses.Count == 0)
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, "User doesn't have access to any of the available slots");
                ec.Event.Notes = TranslationManager.Translate("fifo_no_more_slots", "Unable to find next available slot", CodeksConfigManager.codeksDefaultLanguage);
                DisplayMessageOnLcd(ec, ec.Event.Notes);
                return;
            }

            var allowedSlots = new List<FifoSlotStateHolder>();
            // An access counts only if its timetable exists, the event falls inside it and its
            // action is GRANTING; it is then matched to the first candidate with the same PlaceId.
            // Two accesses for one place add that slot twice, which leaves the OR-built mask
            // unchanged.
            foreach(var access in accesses)
            {
                Timetable timetable = TimetablesRepository.Get(access.TimetableId);
                if (timetable == null)
                {
                    continue;
                }

                if (TimetablesRepository.IsInTimetable(timetable, ec) && access.Action == (int)ActionType.GRANTING)
                {
                    var fs = nextKeys.FirstOrDefault(k=>k.PlaceId == access.PlaceId);
                    if (fs == null)
                    {
                        continue;
                    }
                    allowedSlots.Add(fs);
                }
            }

            // Slots are grouped by controller because each controller receives its own open
            // command and mask.
            var slotsControllers = allowedSlots.Select(sh => sh.ControllerId).Distinct().ToList();
            foreach (var controllerId in slotsControllers)
            {
                UInt16 openMask = 0x0;
                var controllerFifoSlotStateHolders = allowedSlots.Where(sh => sh.ControllerId == controllerId).ToList();
                if (controllerFifoSlotStateHolders.Count > 0)
                {
                    foreach (var controllerFifoSlotStateHolder in controllerFifoSlotStateHolders)
                    {
                        // Slot numbers start at 1, so slot N sets bit N-1: slots 1 and 3 give
                        // 0x0001 | 0x0004 = 0x0005. Only slots 1 to 16 fit in the 16-bit mask.
                        openMask = (UInt16)(openMask | (1 << (controllerFifoSlotStateHolder.SlotNumber - 1)));
                    }

                    // The message depends on the candidate count in nextKeys, not on the allowed
                    // slots; a single candidate also shows its name. It is written once per
                    // controller group.
                    if (nextKeys.Count == 1)
                    {
                        DisplayMessageOnLcd(ec, TranslationManager.Translate("fifo_take_key", "Take key", CodeksConfigManager.codeksDefaultLanguage), nextKeys[0].Name);
                    }
                    else if (nextKeys.Count > 1)
                    {
                        DisplayMessageOnLcd(ec, TranslationManager.Translate("fifo_take_keys", "Take keys", CodeksConfigManager.codeksDefaultLanguage));
                    }

                    // The mask is sent high byte first: 0x0005 becomes {0x00, 0x05}.
                    byte[] slotMask = new byte[] { (byte)(openMask >> 8), (byte)(openMask << 0) };

                    // The log appends the low byte in binary to the whole mask in binary, so
                    // 0x0005 is logged as "101101".
                    Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Allowing keys: " + Convert.ToString(openMask, 2) + Convert.ToString(slotMask[1], 2));
                    // The command goes to the parent unit place of the group's first slot, with
                    // the controller id and the two-byte mask.
                    HardwareManager.Instance.ExecuteFunction((int)FunctionType.FIFO_KEYMANAGER_SLOT_OPEN, controllerFifoSlotStateHolders[0].ParentUnitPlaceId, 0, controllerId, slotMask, 0);

                    // Called once per controller group, so slots spread over two controllers call
                    // it twice. ProcessKeyOutEvent proceeds only when the holder reports
                    // KeyOpened.
                    extendedAppliance.KeyOpened(ec.Event.User);
                }

            }
        }

        /// <summary>
        /// Finds the slot that belongs to the presented key tag; if none is found nothing happens,
        /// not even an LCD message.
        /// </summary>
        private void OpenSlotForKeyReturn(EventContext ec, FifoApplianceStateHolder fifoAppliance)
        {
            var fifoSlotState = fifoAppliance.GetReturnedKeySlot(ec.Event.User);

            if (fifoSlotState != null)
            {
                Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Register returning key: " + fifoSlotState.Name + " by " + ec.Event.User.LastAndFirstName);


                DisplayMessageOnLcd(ec, TranslationManager.Translate("fifo_insert_key", "Insert key in slot", CodeksConfigManager.codeksDefaultLanguage), fifoSlotState.Name);

                // Blink takes a single zero-based slot index, unlike the bitmask used for opening:
                // slot 3 is sent as 2.
                byte[] slotMask = new byte[] { (byte)(fifoSlotState.SlotNumber - 1) };

                Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Show slot for returning key: " + Convert.ToString(slotMask[0]));
                HardwareManager.Instance.ExecuteFunction((int)FunctionType.FIFO_KEYMANAGER_SLOT_BLINK, fifoSlotState.PlaceId, 0, fifoSlotState.ControllerId, slotMask, 0);


                // KeyReturnFirstStage is the only state in which ProcessKeyInsertedEvent accepts
                // an inserted key.
                fifoAppliance.SetState(FifoApplianceStates.KeyReturnFirstStage);
                
            }
        }

        private void ProcessKeyOutEvent(EventContext ec)
        {
            // The appliance is found by the slot's place, because key-out events come from a slot
            // and not from a reader.
            var extendedAppliance = HardwareManager.Instance.GetExtendedKMApplianceBySlotPlaceId(ec.Place.Id);
            if (extendedAppliance == null)
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, $"Unable to find extended Keymanager for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
                return;

            }

            // A key removed outside the KeyOpened state is only logged: the event keeps its
            // original user and notes, and the holder is not changed.
            if (extendedAppliance.State != FifoApplianceStates.KeyOpened)
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, $"Invalid extended Keymanager state [{extendedAppliance.State.ToString()}] for KeyOut event on place  [{ec.Place.Id}] {ec.Place.GetFullName()}. Expected {FifoApplianceStates.KeyOpened.ToString()}");
                return;
            }

            Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Processing extended Keymanager Key Out event for place " + ec.Reader.Name);
            // KeyTaken returns the user the key was issued to; a null or non-positive id is
            // treated as unknown.
            int? userId = extendedAppliance.KeyTaken(ec.Place.Id);
            if (userId != null && userId > 0)
            {
                var user = UsersRepository.GetUser((int)userId);
                if (user != null)
                {
                    // The event is re-attributed to the person who took the key, so the log entry
                    // names them rather than the slot.
                    PopulateEventContextWithUserData(ec, user);
                }
                else
                {
                    Log(Message.EXTENDED_KM_RELATED_ERROR, $"Unable to find user for issued keytag for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
                }
            }
            else
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, $"Unable to find user for issued keytag for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
            }

            // The note comes from GetLastUser, separately from the id lookup above, so it can name
            // a user even when that lookup failed.
            var lastUser = extendedAppliance.GetLastUser();

            if (lastUser != null)
            {
                ec.Event.Notes = "Key issued to: " + lastUser.LastAndFirstName;
            }
            else
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, "Key issued for unknown user");
                ec.Event.Notes = "Key issued for unknown user";
            }

            var button = extendedAppliance.GetLastButton();

            // A button code of 0 means no button. Otherwise its text is appended, giving "Key
            // issued to: <name> [<button text>]"; an unknown code adds nothing.
            if (button > 0)
            {
                KeypadButton keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(button);
                if (keypadButton != null)
                {
                    ec.Event.Notes += " [" + keypadButton.ButtonText + "]";
                }

            }
        }

        private void ProcessKeyInsertedEvent(EventContext ec)
        {
            var extendedAppliance = HardwareManager.Instance.GetExtendedKMApplianceBySlotPlaceId(ec.Place.Id);
            if (extendedAppliance == null)
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, $"Unable to find extended Keymanager for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
                return;
            }

            // An insert outside KeyReturnFirstStage is logged and ignored, and KeyReturned is not
            // called.
            if (extendedAppliance.State != FifoApplianceStates.KeyReturnFirstStage)
            {
                Log(Message.EXTENDED_KM_RELATED_ERROR, $"Invalid extended Keymanager state [{extendedAppliance.State.ToString()}] for Inserted event for place  [{ec.Place.Id}] {ec.Place.GetFullName()}. Expected {FifoApplianceStates.KeyReturnFirstStage.ToString()}");
                return;
            }

            Log(Message.EXTENDED_KM_RELATED_INFORMATION, "Processing extended Keymanager Key Inserted event for place " + ec.Reader.Name);

            // The user attached to the returning key, if any, becomes the event's user.
            var user = extendedAppliance.GetReturningKey();
            if (user != null)
            {
                PopulateEventContextWithUserData(ec, user);
            }

            var lastUser = extendedAppliance.GetLastUser();

            if (lastUser != null)
            {
                ec.Event.Notes = "Key returned by: " + lastUser.LastAndFirstName;
            }
            else
            {
                ec.Event.Notes = "Key returned by unknown user";
            }

            var button = extendedAppliance.GetLastButton();

            if (button > 0)
            {
                KeypadButton keypadButton = TimetablesRepository.GetKeypadButtonByKeyCode(button);
                if (keypadButton != null)
                {
                    ec.Event.Notes += " [" + keypadButton.ButtonText + "]";
                    // Mail goes out only when the button text was found and the code matches the
                    // configured cleaning or service return; an OK return sends none. The note
                    // already holds the button text when the mail body is built.
                    if (button == buttonReturnKeyForCleaning)
                    {
                        var waitingKeys = extendedAppliance.GetKeysForCleaning();
                        SendMailNotificatrion(ec, keypadButton.ButtonText, waitingKeys);
                    }
                    else if (button == buttonReturnKeyForService)
                    {
                        var waitingKeys = extendedAppliance.GetKeysForMaintenance();
                        SendMailNotificatrion(ec, keypadButton.ButtonText, waitingKeys);
                    }
                }
            }

            // Runs after notes and mail, so the lists of waiting keys above are read before the
            // holder records the return.
            extendedAppliance.KeyReturned();
        }

        /// <summary>
        /// Overwrites only the id and the two name fields of the event; the rest of the event stays
        /// as it was.
        /// </summary>
        private void PopulateEventContextWithUserData(EventContext ec, User user)
        {
            ec.Event.UserId = user.Id;
            ec.Event.UserLastname = user.Lastname;
            ec.Event.Username = user.Firstname;
        }

        /// <summary>
        /// The body is the card holder's name and the event note, a blank line, a translated
        /// heading and one "- name" line per waiting key, with the button text in the subject.
        /// </summary>
        private void SendMailNotificatrion(EventContext ec, string buttonText, List<FifoSlotStateHolder> waitingKeys)
        {
            string subject = TranslationManager.Translate("fifo_key_ret_info", CodeksConfigManager.codeksDefaultLanguage) + ": " + buttonText;
            string body = ec.Event.User.LastAndFirstName + " " + ec.Event.Notes + "\n\n";
            body += TranslationManager.Translate("fifo_keys_waiting", CodeksConfigManager.codeksDefaultLanguage) + "\n ";
            foreach (var waitingKey in waitingKeys)
            {
                body += "- " + waitingKey.Name + "\n";
            }
            MailManager.Send(null, maintenanceRecipients, subject, body, false);

        }

        /// <summary>
        /// Each message string becomes one LCD line on the controller that raised the event, with
        /// the grid taken from that controller's keypad layout, the shared display time and no
        /// sound.
        /// </summary>
        private void DisplayMessageOnLcd(EventContext ec, params string[] messages)
        {

            FentevoDisplayGrid fentevoDisplayGrid = ScreenKeypadsRepository.GetDisplayGrid(ec.Controller);

            FentevoDisplayText fentevoDisplayText = new FentevoDisplayText(fentevoDisplayGrid, false, _lcdTime, ControllerSound.None);

            foreach (String message in messages)
            {
                fentevoDisplayText.AddLine(message, "");
            }

            HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, fentevoDisplayText);
        }
    }
}
