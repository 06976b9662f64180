/*
 * Drives a FIFO key cabinet from access events. A card pass at a FIFO reader does one of three
 * things: it releases keys to a user, it prepares a return for a user, or it opens a slot for a
 * returning key tag. The cabinet's later slot events then complete those operations. Card passes
 * act on the appliance state holder found for the reader place, command the slot controllers
 * through HardwareManager and show feedback on the controller's LCD. Slot events look the
 * appliance up by slot place and act only when it is in the state they expect (KeyOut for a freed
 * output, WaitingKeyInsert for an insert), filling in the event's user fields and notes. Button
 * codes and mail recipients are static, so SetButtons must run before events for the configured
 * codes to apply, and its values are shared by every instance.
 */
using FunctionTypes = Fentevo.Application.Managers.FunctionIds;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models.Fifo;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.EventProcessors
{
    public class EventProcessorFifoKeymanager : Managers.EventProcessorBase<EventProcessorFifoKeymanager>
    {
        /// <summary>
        /// Keypad button codes compared with Event.Button. The literals apply only until SetButtons
        /// overwrites them, and as statics they are shared by all processors and appliances.
        /// </summary>
        static int buttonNoButton = 0;
        static int buttonIssueKey = 1;
        static int buttonReturnKeyOk = 2;
        static int buttonReturnKeyForCleaning = 3;
        static int buttonReturnKeyForService = 4;
        static int buttonTakeKeyForCleaning = 5;
        static int buttonTakeKeyForMaintenance = 6;
        /// <summary>
        /// Mail addresses for cleaning and maintenance return notices. The list stays empty until
        /// SetButtons runs.
        /// </summary>
        static List<string> maintenanceRecipients = new List<string>();
        /// <summary>
        /// Display duration passed to FentevoDisplayText for every LCD message this processor
        /// writes.
        /// </summary>
        static int _lcdTime = 4;

        /// <summary>
        /// Must be called with all six Fifo* keys present: the Dictionary indexer throws
        /// KeyNotFoundException on a missing key, and the fields assigned before it keep their new
        /// values. Recipients are split on commas without trimming, so a space after a comma stays
        /// part of the next entry, and a null string throws.
        /// </summary>
        public static void SetButtons(Dictionary<string, int> fifoKeys, string _maintenanceRecipients)
        {
            buttonIssueKey = fifoKeys["FifoIssueKeyButton"];
            buttonReturnKeyOk = fifoKeys["FifoReturnKeyOkButton"];
            buttonReturnKeyForCleaning = fifoKeys["FifoCleaningButton"];
            buttonReturnKeyForService = fifoKeys["FifoMaintenanceButton"];
            buttonTakeKeyForCleaning = fifoKeys["FifoCleaningTakeButton"];
            buttonTakeKeyForMaintenance = fifoKeys["FifoMaintenanceTakeButton"];

            maintenanceRecipients = _maintenanceRecipients.Split(',').ToList();
        }

        public override void Process(Managers.EventContext ec)
        {
            // Only live events drive the cabinet. Events with IsLiveEvent false are ignored, so
            // reprocessing them cannot open slots again.
            if (!ec.Event.IsLiveEvent)
                return;

            if (ec.Event.EventId == EventTypes.EventCardPass)
            {
                // Card passes at readers that are not FIFO appliance readers are skipped after a
                // log line.
                if (!Managers.HardwareManager.Instance.IsFifoApplianceReader(ec.Place.Id))
                {
                    Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO, "Not FIFO reader, skip event");
                    return;
                }

                // A pass with no resolved user cannot be attributed, so nothing happens.
                if (ec.Event.User is null)
                    return;

                var fifoAppliance = Managers.HardwareManager.Instance.GetFifoApplianceByReaderPlaceId(ec.Place.Id);
                if (fifoAppliance is null)
                    return;

                // Branch order matters. Issue and take buttons are checked first, so a code
                // configured for both an issue and a return action is treated as an issue. A user
                // card with any other button matches no branch and is ignored, while key tags take
                // the third branch whatever button was pressed.
                if (ec.Event.User.CardType == UserCardType.UserCard &&
                    (ec.Event.Button == buttonIssueKey ||
                     ec.Event.Button == buttonTakeKeyForMaintenance ||
                     ec.Event.Button == buttonTakeKeyForCleaning))
                {
                    // Request new key
                    IssueKeyToUser(ec, fifoAppliance);
                }
                else if (ec.Event.User.CardType == UserCardType.UserCard &&
                    (ec.Event.Button == buttonReturnKeyOk ||
                     ec.Event.Button == buttonReturnKeyForService ||
                     ec.Event.Button == buttonReturnKeyForCleaning))

                {
                    // Request opening slot for key return

                    Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO,
                        $"Processing FIFO Keymanager Pass event for key tag {ec.Event.User.LastAndFirstName} at reader {ec.Reader.Name}");

                    // A still-pending earlier operation is discarded so the new return starts from
                    // Online.
                    if (fifoAppliance.State != FifoApplianceStates.Online)
                    {
                        Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO,
                            "Reseting appliance state, user returning key before previous state timeout");

                        fifoAppliance.ReSetState();
                    }

                    // No slot command is sent here. The slot is opened in OpenSlotForKeyReturn
                    // when a key tag is read at the reader.
                    fifoAppliance.ReturnKeyStart(ec.Event.User, ec.Event.Button);
                }
                else if (ec.Event.User.CardType == UserCardType.KeyTag)
                {
                    // Normal key read - open free slot
                    Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO,
                        $"Processing FIFO Keymanager Pass event for key tag {ec.Event.User.LastAndFirstName} at reader {ec.Reader.Name}");

                    OpenSlotForKeyReturn(ec, fifoAppliance);
                }
            }
            else if (ec.Event.EventId == EventTypes.EventSlotOutputFreed)
            {
                ProcessKeyOutEvent(ec);
            }
            else if (ec.Event.EventId == EventTypes.EventSlotKeyInserted)
            {
                ProcessKeyInsertedEvent(ec);
            }
            else if (ec.Event.EventId == EventTypes.EventCardNoAccess || ec.Event.EventId == EventTypes.EventCardInvalidKeyReader)
            {
                // No-access and wrong-reader results at a FIFO reader only show an LCD line chosen
                // by card type. Appliance state is left untouched.
                if (!Managers.HardwareManager.Instance.IsFifoApplianceReader(ec.Place.Id))
                {
                    return;
                }

                var fifoAppliance = Managers.HardwareManager.Instance.GetFifoApplianceByReaderPlaceId(ec.Place.Id);
                if (fifoAppliance is null)
                {
                    return;
                }

                if (ec.Event.User is null)
                {
                    return;
                }

                if (ec.Event.User.CardType == UserCardType.UserCard)
                {
                    var lines = new[] {
                        TranslationManager.Translate("fifo_no_access", Managers.CodeksConfigManager.codeksDefaultLanguage)
                    };

                    DisplayMessageOnLcd(ec, lines);
                }
                else if (ec.Event.User.CardType == UserCardType.KeyTag)
                {
                    var lines = new[] {
                        TranslationManager.Translate("fifo_wrong_device", Managers.CodeksConfigManager.codeksDefaultLanguage)
                    };

                    DisplayMessageOnLcd(ec, lines);
                }
            }
        }


        /// <summary>
        /// Resets a stale appliance and refuses a second key on the plain issue button. It then
        /// asks the appliance which keys to release for this user and button, and for each
        /// controller sends one FifoSlotActionStart with a bitmask of those slots and marks the key
        /// as opened for the user.
        /// </summary>
        private void IssueKeyToUser(Managers.EventContext ec, FifoApplianceStateHolder fifoAppliance)
        {
            Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO,
                $"Processing FIFO Keymanager Pass event for user {ec.Event.User.LastAndFirstName} at reader {ec.Reader.Name}");

            if (fifoAppliance.State != FifoApplianceStates.Online)
            {
                Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO,
                    $"Reseting Fifo state, user requesting key before previous timeout");
                fifoAppliance.ReSetState();
            }

            // Only the plain issue button limits a user to one key. Take-for-cleaning and
            // take-for-maintenance bypass this check.
            if (ec.Event.Button == buttonIssueKey && fifoAppliance.DoesUserAlreadyHaveKey(ec.Event.UserId))
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_INFO, "User already has key");
                // The reason is written into the event notes as well as shown on the LCD.
                ec.Event.Notes = TranslationManager.Translate("fifo_already_has_key","User already has key", Managers.CodeksConfigManager.codeksDefaultLanguage);

                var lines = new[] {
                    ec.Event.Notes
                };

                DisplayMessageOnLcd(ec, lines);
                return;
            }

            // Check if any key is available
            var availableKeys = fifoAppliance.GetNextFifoKey(ec.Event.User.Id, ec.Event.Button);
            // An empty list ends the request with a message and no hardware command.
            if (availableKeys.Count == 0)
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_INFO, "Unable to find next available slot");
                ec.Event.Notes = TranslationManager.Translate("fifo_no_more_slots", "Unable to find next available slot", Managers.CodeksConfigManager.codeksDefaultLanguage);

                var lines = new[] {
                    ec.Event.Notes
                };

                DisplayMessageOnLcd(ec, lines);
                return;
            }

            // Select all controller ids
            var allContrllerIds = availableKeys.Select(sh => sh.ControllerId).Distinct().ToList();

            // Iterate over controller ids
            foreach (int controllerId in allContrllerIds)
            {
                // Each set bit releases one slot. Slot numbers are 1-based, so slot N sets bit
                // N-1: slots 1 and 3 give 0b0000_0000_0000_0101. A ushort holds bits for slots 1
                // to 16.
                ushort combinedMask = 0x0000;

                // Select all state holders for this controller
                var stateHolders = availableKeys.Where(sh => sh.ControllerId == controllerId).ToList();
                if (stateHolders.Count > 0)
                {
                    foreach (var sh in stateHolders)
                    {
                        combinedMask |= (ushort)(1 << (sh.SlotNumber - 1));
                    }

                    // These count checks use the whole availableKeys list, not this controller's
                    // share. The key name is shown only when exactly one key is released overall,
                    // and the LCD is written again for each controller in the loop.
                    if (availableKeys.Count == 1)
                    {
                        // take single key
                        var lines = new[] {
                            TranslationManager.Translate("fifo_take_key","Take key", Managers.CodeksConfigManager.codeksDefaultLanguage),
                            availableKeys[0].Name
                        };

                        DisplayMessageOnLcd(ec, lines);
                    }
                    else if (availableKeys.Count > 1)
                    {
                        // take multiply keys
                        var lines = new[] {
                            TranslationManager.Translate("fifo_take_keys","Take keys", Managers.CodeksConfigManager.codeksDefaultLanguage)
                        };

                        DisplayMessageOnLcd(ec, lines);
                    }
                    // The mask is sent high byte first, so 0x0005 becomes { 0x00, 0x05 }.
                    byte[] bytes = new byte[] { (byte)(combinedMask >> 8), (byte)combinedMask };

                    Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO, $"Allowing keys: { Convert.ToString(combinedMask, 2) + Convert.ToString(bytes[1], 2) }");
                    // The command is addressed to the parent unit place of the first slot in this
                    // controller's batch.
                    Managers.HardwareManager.Instance.ExecuteFunction((short)FunctionTypes.FifoSlotActionStart, stateHolders[0].ParentUnitPlaceId, 0, controllerId, bytes);

                    // Called once per controller batch, after that batch's slots were commanded.
                    fifoAppliance.KeyOpened(ec.Event.User);
                }
            }
        }

        /// <summary>
        /// Asks the appliance which slot the presented key tag belongs in. When it returns null,
        /// nothing is shown or commanded and the state is unchanged. Otherwise the slot is unlocked
        /// for insertion and the appliance waits for EventSlotKeyInserted.
        /// </summary>
        private void OpenSlotForKeyReturn(Managers.EventContext ec, FifoApplianceStateHolder fifoAppliance)
        {
            var slot = fifoAppliance.GetReturnedKeySlot(ec.Event.User);
            if (slot != null)
            {
                Log(Message.JANT_GENERAL_EVENT_PROCESS_INFO,
                    $"Register returning key: {slot.Name} by {ec.Event.User.LastAndFirstName}");

                var lines = new[] {
                         TranslationManager.Translate("fifo_insert_key", "Insert key in slot", Managers.CodeksConfigManager.codeksDefaultLanguage),
                         slot.Name
                    };

                DisplayMessageOnLcd(ec, lines);

                // Insert takes a 0-based slot index in a single byte, unlike the bitmask used for
                // issuing, so slot 3 is sent as 2.
                byte[] bytes = new byte[] { (byte)(slot.SlotNumber - 1) };
                Managers.HardwareManager.Instance.ExecuteFunction((short)FunctionTypes.FifoSlotActionInsert, slot.PlaceId, 0, slot.ControllerId, bytes);
                // ProcessKeyInsertedEvent accepts an insert only while the appliance is in this
                // state.
                fifoAppliance.SetState(FifoApplianceStates.WaitingKeyInsert);
            }
        }

        /// <summary>
        /// Handles a key leaving its slot and requires the appliance found by slot place to be in
        /// KeyOut. It asks the appliance which user took the key at this place and rewrites the
        /// event's user fields to that user, so the slot event is recorded against the person
        /// rather than the slot.
        /// </summary>
        private void ProcessKeyOutEvent(Managers.EventContext ec)
        {
            var appliance = Managers.HardwareManager.Instance.GetFifoApplianceBySlotPlaceId(ec.Place.Id);
            if (appliance is null)
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR,
                    $"Unable to find FIFO Keymanager for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
                return;
            }

            if (appliance.State != FifoApplianceStates.KeyOut)
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR,
                    $"Invalid FIFO Keymanager state [{appliance.State.ToString()}] for KeyOut event on place  [{ec.Place.Id}] {ec.Place.GetFullName()}. Expected {FifoApplianceStates.KeyOut.ToString()}");
                return;
            }

            Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_INFO,
                $"Processing FIFO Keymanager Key Out event for place {ec.Reader.Name}");

            var userId = appliance.KeyTaken(ec.Place.Id);
            // A null or non-positive id means no user was returned for this slot. The event keeps
            // its original user fields and only an error is logged.
            if (userId is not null && userId > 0)
            {
                var user = UsersRepository.GetUser(userId.Value);
                if (user is not null)
                    PopulateEventContextWithUserData(ec, user);
                else
                    Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR,
                        $"Unable to find user for issued keytag for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
            }
            else
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR,
                    $"Unable to find user for issued keytag for place [{ec.Place.Id}] {ec.Place.GetFullName()}");

            var lastUser = appliance.GetLastUser();
            if (lastUser is not null)
            {
                // Notes are built from GetLastUser, separately from the id lookup above, and may
                // get the button text appended, e.g. "Key issued to: <name> [<button text>]".
                ec.Event.Notes = "Key issued to: " + lastUser.LastAndFirstName;
            }
            else
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR, $"Key issued for unknown user");
                ec.Event.Notes = "Key issued for unknown user";
            }

            var lastButton = appliance.GetLastButton();
            // Only positive button codes are looked up. When no keypad button definition exists,
            // the notes get no suffix.
            if (lastButton > 0)
            {
                var buttonDef = TimetablesRepository.GetKeypadButtonByKeyCode(lastButton);
                if (buttonDef != null)
                {
                    ec.Event.Notes += " [" + buttonDef.ButtonText + "]";
                }
            }
        }

        /// <summary>
        /// Handles a key arriving in a slot, mirroring the key-out flow but requiring
        /// WaitingKeyInsert. The event is attributed to the returning key's user record, and the
        /// notes name the last user and button. Cleaning or service returns trigger a mail, and
        /// finally the appliance is told the key is back.
        /// </summary>
        private void ProcessKeyInsertedEvent(Managers.EventContext ec)
        {
            var appliance = Managers.HardwareManager.Instance.GetFifoApplianceBySlotPlaceId(ec.Place.Id);
            if (appliance is null)
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR,
                    $"Unable to find FIFO Keymanager for place [{ec.Place.Id}] {ec.Place.GetFullName()}");
                return;
            }

            if (appliance.State != FifoApplianceStates.WaitingKeyInsert)
            {
                Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_ERROR,
                    $"Invalid FIFO Keymanager state [{appliance.State.ToString()}] for Inserted event for place  [{ec.Place.Id}] {ec.Place.GetFullName()}. Expected {FifoApplianceStates.WaitingKeyInsert.ToString()}");
                return;
            }

            Log(Message.JANT_FIFO_KEYMANAGER_PROCESS_INFO,
                $"Processing FIFO Keymanager Key Inserted event for place {ec.Reader.Name}");

            var returningKey = appliance.GetReturningKey();
            if (returningKey is not null)
            {
                PopulateEventContextWithUserData(ec, returningKey);
            }

            var lastUser = appliance.GetLastUser();

            if (lastUser is not null)
            {
                ec.Event.Notes = "Key returned by: " + lastUser.LastAndFirstName;
            }
            else
            {
                ec.Event.Notes = "Key returned by unknown user";
            }

            var lastButton = appliance.GetLastButton();
            if (lastButton > 0)
            {
                var buttonDef = TimetablesRepository.GetKeypadButtonByKeyCode(lastButton);
                if (buttonDef != null)
                {
                    ec.Event.Notes += " [" + buttonDef.ButtonText + "]";

                    // Mail is sent only when the button definition exists and the button matches
                    // the cleaning or service return code. An OK return sends none.
                    if (lastButton == buttonReturnKeyForCleaning)
                    {
                        var waitingKeys = appliance.GetKeysForCleaning();
                        SendMailNotificatrion(ec, buttonDef.ButtonText, waitingKeys);
                    }
                    else if (lastButton == buttonReturnKeyForService)
                    {
                        var waitingKeys = appliance.GetKeysForMaintenance();
                        SendMailNotificatrion(ec, buttonDef.ButtonText, waitingKeys);
                    }
                }
            }

            // Runs last, after the notes and the mail have read the appliance's last user, button
            // and waiting-key lists. A missing appliance or a state mismatch returns before
            // reaching this call.
            appliance.KeyReturned();
        }

        /// <summary>
        /// Overwrites only the id and name fields of the event; other event fields are left as they
        /// were.
        /// </summary>
        private void PopulateEventContextWithUserData(Managers.EventContext ec, User user)
        {
            ec.Event.UserId = user.Id;
            ec.Event.UserLastname = user.Lastname; //key user name...
            ec.Event.Username = user.Firstname;
        }

        /// <summary>
        /// The subject is "&lt;translated title&gt;: &lt;button text&gt;". The body starts with the
        /// event user's name and notes, then a translated heading and one "- &lt;key name&gt;" line
        /// per waiting key. Recipients come from SetButtons.
        /// </summary>
        private void SendMailNotificatrion(Managers.EventContext ec, string buttonText, List<FifoSlotStateHolder> waitingKeys)
        {
            var subject = TranslationManager.Translate("fifo_key_ret_info", Managers.CodeksConfigManager.codeksDefaultLanguage) + ": " + buttonText;

            string body = ec.Event.User.LastAndFirstName + " " + ec.Event.Notes + "\n\n";
            body += TranslationManager.Translate("fifo_keys_waiting", Managers.CodeksConfigManager.codeksDefaultLanguage) + "\n ";

            foreach (var key in waitingKeys)
                body += "- " + key.Name + "\n";

            Managers.MailManager.Send(null, maintenanceRecipients, subject, body, false);
        }

        /// <summary>
        /// Builds one display text on the controller's grid with no sound and a duration of
        /// _lcdTime, adding each message as its own line in order.
        /// </summary>
        private void DisplayMessageOnLcd(Managers.EventContext ec, params string[] messages)
        {
            FentevoDisplayGrid grid = ScreenKeypadsRepository.GetDisplayGrid(ec.Controller);
            FentevoDisplayText m = new FentevoDisplayText(grid, false, _lcdTime, ControllerSound.NoSound);

            foreach (string message in messages)
                m.AddLine(message, "");

            Managers.HardwareManager.Instance.WriteTextToLCD(ec.Controller.Id, m);
        }
    }
}
