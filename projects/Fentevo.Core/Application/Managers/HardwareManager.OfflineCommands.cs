/*
 * Prepares data for offline controllers. It packs a new set of keys into XML, AES-encrypts it and
 * wraps the AES key with a caller-supplied RSA public key. It also queues add and delete user
 * offline commands, then picks and converts up to 100 pending commands per controller, collecting
 * their time intervals into a dictionary shared across calls. After a set-data job completes, it
 * records what was sent. Commands flow from SetupOfflineCommands, through PrepareOfflineCommands,
 * to SetDataOperationDone, which marks them done. The shared state used here is keyV9Current, the
 * static log and LockManager's write lock.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Linq;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Collections.Generic;
using PelmeRia.Manager;
using PelmeRia.Definitions;
using CloudUsersManagement.DTO;

using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Definitions;
using Fentevo.CustomCryptoKeys;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using LogMessage = Fentevo.FentevoLib.Logger.Message;

namespace Fentevo.Application.Managers;

public sealed partial class HardwareManager
{
    /// <summary>
    /// PublicKeyXML must be Base64 of UTF-8 RSA key XML. The return value is Base64 of the
    /// AES-encrypted key XML, and EncryptionKey is Base64 of the RSA-encrypted AES key. On any
    /// failure both are empty strings, so callers must treat an empty result as an error.
    /// </summary>
    public string GetBase64EncryptedCommunicationKey(string PublicKeyXML, out string EncryptionKey)
    {
        // Without a configured V9 key nothing is built, and the failure is logged as a
        // configuration problem rather than thrown.
        if (keyV9Current == null)
        {
            EncryptionKey = string.Empty;
            log.LogMessage(LogMessage.InvalidConfig, "Custom V9 communication key not defined", "");
            return string.Empty;

        }

        try
        {
            //Generate AES key
            byte[] key = Crypto.GetRandomBytes(32);

            //Encrypt AES key with public RSA key
            RSACryptoServiceProvider csp = new();
            // Malformed Base64, or key XML that FromXmlString rejects, throws here and ends in the
            // catch, which returns empty values.
            byte[] bytePublicKeyXML = Convert.FromBase64String(PublicKeyXML);
            string publicKeyXML = Encoding.UTF8.GetString(bytePublicKeyXML);
            csp.FromXmlString(publicKeyXML);

            // The AllKeys root collects three keys in this order: random Undefined, DatabaseKey,
            // V9CommKey.
            XmlDocument doc = new();
            XmlElement keysElement = doc.CreateElement("AllKeys");
            doc.AppendChild(keysElement);

            // Add random generated key
            byte[] newKeyData = Crypto.GetRandomBytes(32);
            // The key bytes are new random data on every call, so no two calls produce the same
            // document.
            var newKey = new FentevoCryptoKey()
            {
                Type = KeyTypes.Undefined,
                Name = "RandomUndefinedKey",
                Status = KeyStatus.CurrentKey,
                TimeCreated = DateTime.Now,
                keyData = newKeyData
            };
            KeysHandling.AddUpdateKeyToDocument(doc, keysElement, newKey);

            // Add random generated key
            newKeyData = Crypto.GetRandomBytes(32);
            // The database key is also freshly generated per call, so each returned package
            // carries a different database key.
            var dbKey = new FentevoCryptoKey()
            {
                Type = KeyTypes.DatabaseKey,
                Name = "DatabaseKey",
                Status = KeyStatus.CurrentKey,
                TimeCreated = DateTime.Now,
                keyData = newKeyData
            };
            KeysHandling.AddUpdateKeyToDocument(doc, keysElement, dbKey);

            // Only this entry carries the configured keyV9Current bytes. TimeCreated is not set,
            // so it keeps its default value.
            var v9Key = new FentevoCryptoKey()
            {
                Type = KeyTypes.V9CommKey,
                Name = "V9CommKey",
                Status = KeyStatus.CurrentKey,
                keyData = keyV9Current
            };
            KeysHandling.AddUpdateKeyToDocument(doc, keysElement, v9Key);

            string xmlKeys = string.Empty;
            // Flush must run before the StringBuilder is read, or buffered XML could be missing
            // from xmlKeys.
            using (StringWriter sw = new())
            using (XmlWriter xw = XmlWriter.Create(sw))
            {
                doc.WriteTo(xw);
                xw.Flush();
                xmlKeys = sw.GetStringBuilder().ToString();
            }

            // The XML is UTF-8 encoded and encrypted with the 32-byte random key, which leaves
            // only through its RSA-wrapped form.
            byte[] aesEncryptedKeys = Crypto.JEncryptAES(Encoding.UTF8.GetBytes(xmlKeys), key);
            // The false argument selects PKCS#1 v1.5 padding instead of OAEP, so the receiver must
            // decrypt with the same padding.
            EncryptionKey= Convert.ToBase64String(csp.Encrypt(key, false));
            return Convert.ToBase64String(aesEncryptedKeys);
        }
        catch (Exception ex)
        {
            EncryptionKey = string.Empty;
            log.LogMessage(LogMessage.InvalidArgument, "Failed to prepare V9 Communication Key", ex);
        }

        return string.Empty;
    }

    /// <summary>
    /// Handles the end of a set-data job and persists what reached the device: finger template
    /// locations, offline commands marked Done, place reservations marked Sent, and the send time
    /// on the controller or reader. Jobs that are not completed leave every record unchanged.
    /// </summary>
    static void SetDataOperationDone(object sender, FentevoOperationBase job)
    {
        // Everything below runs under the write lock, including the cast, which throws if the job
        // is not a FentevoOperationSetData.
        using (LockManager.Locker.WriteLock())
        {
            var jos = (FentevoOperationSetData)job;
            log.LogMessage(LogMessage.CustomOrUnknownInfoMessage, $"FentevoOperationSetData finished with status: {job.Status}", "", nameof(SetDataOperationDone));
            // Can only handle completed ones
            if(!jos.IsCompleted) return;

            #region Fingerprint templates
            // Each option list may be null, and a null list is skipped rather than treated as
            // empty.
            if (jos.Options.FingerTemplates != null)
                foreach (var template in jos.Options.FingerTemplates)
                {
                    FingerTemplateLocation fl = new(template.UserId, template.PlaceId, template.TemplateId, template.TemplatePosition);
                    FingerTemplatesRepository.SaveLocation(fl);
                }
            #endregion

            #region Offline commands
            // Done is stamped with Options.Now, the same timestamp written to LastTableSend below.
            if (jos.Options.OfflineCommands != null)
                foreach (var processedOfflineCommand in jos.Options.OfflineCommands)
                    OfflineCommandsRepository.SetCommandStatus(processedOfflineCommand.Id, OfflineCommandStatus.Done, jos.Options.Now);
            #endregion

            #region PlaceReservations
            if (jos.Options.PlaceReservations != null)
                foreach (var processedPlaceReservation in jos.Options.PlaceReservations)
                    AddonReservationsRepository.SetReservationStatus(processedPlaceReservation.Id, PlaceReservation.ReservationState.Sent);
            #endregion

            #region Update sent time
            // Update sent time for connections
            if (job.ControllerId > 0)
            {
                // A positive ControllerId selects a controller, and a negative one selects the
                // reader by ExternalReaderId. With zero, neither send time is updated.
                Controller controller = HardwareRepository.GetControllerById(job.ControllerId);
                if (controller != null)
                {
                    controller.LastTableSend = jos.Options.Now;
                    // Clearing NeedTableSend records that this controller's tables were just sent.
                    controller.NeedTableSend = false;
                    FentevoObjectCollection<Controller>.Save(controller);

                    // Normalisation
                    if (jos.Options.Keypad != null)
                        HardwareRepository.UpdateControllerParameter(controller.Id, "KeypadModified", "false");
                }
            }
            // Update sent time for readers
            if (job.ControllerId < 0)
            {
                // A reader that cannot be found is skipped without logging.
                Reader reader = HardwareRepository.GetReader(job.ExternalReaderId);
                if (reader != null)
                {
                    reader.LastTableSend = jos.Options.Now;
                    FentevoObjectCollection<Reader>.Save(reader);
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// For every offline controller that has a top-level connection and a nonzero Address
    /// parameter, this queues adds and deletes and then returns all pending commands in the
    /// repository. Example: if the last add commands for (0,5) held cards A and B and the current
    /// access holds A and C, it adds A and C and deletes B.
    /// </summary>
    List<OfflineCommand> SetupOfflineCommands(HardwareDataCollector setup)
    {
        #region Remove duplicated AddCommands
        // The keys are addresses cast to ushort. The lookup below uses communication address 0, so
        // only previous commands stored at 0 can trigger deletes.
        Dictionary<Tuple<ushort, ushort>, HashSet<string>> adduserCommands = OfflineCommandsRepository
            .GetLastAddUserCommands()
            .GroupBy(c => Tuple.Create((ushort)c.CommunicationAddress, (ushort)c.ControllerAddress))
            .ToDictionary(g => g.Key, g => new HashSet<string>(g.Select(c => c.CardNumber)));
        #endregion

        log.LogMessage(LogMessage.FentevoManagerMessage, "Generating offline commands for offline controllers...", string.Empty);
        #region Add and remove users
        // Ordering by Id queues commands in a stable controller order from run to run.
        foreach (var controller in setup.Users.Keys.OrderBy(c => c.Id))
        {
            if (!controller.IsOffline)
                continue;

            // Get the top level connection (RS or IP)
            Communication topLevelConnection = controller.GetTopLevel();
            // Controllers without a top-level RS or IP connection get no commands.
            if (topLevelConnection == null)
                continue;

            // All offline commands are for address 0 since each communication is from PC to one controller
            ushort communicationAddress = 0;

            // Discard controllers with unset address
            if (!ushort.TryParse(controller.GetParameterValue("Address"), out var controllerAddress) || controllerAddress == 0)
                continue;

            // Fill add user commands
            var userAccess = setup.Users[controller]
                                   .GroupBy(u => u.Card)
                                   .SelectMany(g => g.SelectMany(u => u.Accesses)
                                            .Select(a => Tuple.Create(g.Key, a.Timetable, a.Action)))
                                            .Distinct()
                                            .ToList();
            // userAccess holds distinct (card, timetable, action) tuples, so a card with two
            // timetables produces two AddUser commands.
            foreach (var user in userAccess)
            {
                string cardNumber = user.Item1;
                int timetable = user.Item2;
                int action = user.Item3;
                OfflineCommandsRepository.AddUser(communicationAddress, controllerAddress, timetable, action, cardNumber);
            }

            // With no previous add commands for this address pair, the empty set means no deletes
            // are queued.
            if (!adduserCommands.TryGetValue(Tuple.Create(communicationAddress, controllerAddress), out HashSet<string> users))
                users = [];
            // Except compares card strings, so each card that was previously added but is no
            // longer in this controller's access is deleted.
            foreach (var rl in users.Except(userAccess.Select(u => u.Item1)))
                OfflineCommandsRepository.DeleteUser(communicationAddress, controllerAddress, rl);
        }
        #endregion
        // Load all commands
        List<OfflineCommand> pendingOfflineCommands = OfflineCommandsRepository.GetPending();

        // The list includes the commands queued above along with any that were already pending.
        return pendingOfflineCommands;
    }

    /// <summary>
    /// Takes up to 100 pending commands with the lowest CommandId (as uint), keeping those whose
    /// card belongs to users and every DeleteUser at communication address 0. It converts them, and
    /// for AddUser it links the intervals allowed on c, adding each new interval to the shared
    /// intervals map.
    /// </summary>
    List<PelmeRiaOfflineCommand> PrepareOfflineCommands(Controller c,
        List<PelmeRiaUser> users, List<OfflineCommand> pendingOfflineCommands,
        Dictionary<Tuple<int, int, int, int, int>, PelmeRiaTimeInterval> intervals)
    {
        List<PelmeRiaOfflineCommand> jtc = [];

        log.LogMessage(LogMessage.FentevoManagerMessage, "Preparing offline commands for controller", c.Name);

        // Commands must only be made for existing users
        HashSet<string> controllerCardNumbers = new HashSet<string>(users.Select(u => u.CardID));

        // Take only 100 offline commands for this turn
        foreach (OfflineCommand offlineCommand in pendingOfflineCommands
            .Where(oc => (oc.Type == OfflineCommandType.DeleteUser && oc.CommunicationAddress == 0) || controllerCardNumbers.Any(cn => cn == oc.CardNumber))
            .OrderBy(oc => (uint)oc.CommandId).Take(100))
        {

            // In case incorrect Card Number (should never happen)
            if (!ulong.TryParse(offlineCommand.CardNumber, out ulong _))
                continue;

            // A command skipped for an unparsable card number still counts toward the 100 already
            // taken.
            PelmeRiaOfflineCommand jhoc = HardwareRepository.OfflineCommandToPelmeRiaOfflineCommand(offlineCommand);
            jtc.Add(jhoc);

            // Include interval on "Add" commands
            if (offlineCommand.Type == OfflineCommandType.AddUser)
            {
                // If the timetable is missing, the command is still sent, just without intervals.
                Timetable timetable = TimetablesRepository.Get(offlineCommand.TimetableId);
                if (timetable == null)
                    continue;
                // CheckIntervalForController decides which of the timetable's intervals apply to
                // this controller.
                foreach (var interval in timetable.Intervals.Where(i => HardwareDataCollector.CheckIntervalForController(i, c)))
                {
                    // The macro mapping or the interval's action affects only the dictionary key.
                    // The converted interval itself uses FunctionNumber.
                    int action;
                    if (interval.MacroId > 0)
                        action = MacrosRepository.MapGlobalMacroIdToLocalId(interval.MacroId, c.Id);
                    else
                        action = interval.Action;

                    // Both Action and AlternativeAction are overwritten with the command's
                    // FunctionNumber before conversion.
                    CollectedInterval collectedInterval = new CollectedInterval(interval, 0);
                    collectedInterval.Action = offlineCommand.FunctionNumber;
                    collectedInterval.AlternativeAction = offlineCommand.FunctionNumber;

                    foreach (PelmeRiaTimeInterval jhti in collectedInterval.ConvertToPelmeRiaTimeInterval(c))
                    {
                        // The key is (interval id, function, function, action, 0). Commands that
                        // share it reference the same single interval entry.
                        var timetableIntervalKey = Tuple.Create(jhti.Id, offlineCommand.FunctionNumber, offlineCommand.FunctionNumber, action, 0);
                        jhoc.Intervals.Add(timetableIntervalKey);

                        // TryAdd keeps the first interval stored under a key, and later duplicates
                        // are only referenced through jhoc.Intervals.
                        if (intervals.TryAdd(timetableIntervalKey, jhti))
                            log.LogMessage(LogMessage.CustomOrUnknownInfoMessage, "Adding interval to the interval list - " + interval.Name, "");

                    }
                }
            }
        }

        // Commands follow the CommandId order established by the query.
        return jtc;
    }

}
