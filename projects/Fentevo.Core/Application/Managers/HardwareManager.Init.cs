/*
 * Rebuilds the hardware configuration and pushes it to the communication layer in two phases.
 * First, under a read lock, it reloads communications, controllers and places from the
 * repositories. In that pass it registers FIFO and extended keymanager appliances with their
 * readers and slots, ANPR camera handlers and third-party licence counts, and merges each used
 * controller's settings into the map from FENVIRO.GetHardware, keyed by communication id and then
 * controller id. Second, it runs one task per communication that updates or recreates its comm
 * line, adds valid controllers and queues an initialize operation for each. Completed operations
 * reach OnInitDone, and FIFO appliances are finally sorted and put into normal mode.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;
using Fentevo.Application.Reports;
using Fentevo.Application.Services;
using Fentevo.Application.Services.AnprCamera;
using Fentevo.Domain;
using Fentevo.Domain.Shared.Fifo;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.ExtentionMethods;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Fifo;
using PelmeRia;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using LanneNex;
using Fentevo.Models;

namespace Fentevo.Application.Managers
{
    public sealed partial class HardwareManager
    {
        /// <summary>
        /// The three id lists select which communications get pushed to the hardware, and
        /// awaitOperations decides whether completion handling runs inline after waiting or later
        /// through each operation's done event. The returned map holds settings for every
        /// communication seen, not only the ones that were sent.
        /// </summary>
        public async Task<Dictionary<int, Dictionary<int, FentevoData>>> Init(IEnumerable<int> communicationIds, IEnumerable<int> controllerIds, IEnumerable<int> readerIds, Boolean awaitOperations)
        {
            // When communication is disabled, an empty map is returned before any collection is
            // cleared, so the appliance, slot and camera maps keep whatever an earlier call built.
            if (CodeksConfigManager.DisableCommunication)
                return new Dictionary<int, Dictionary<int, FentevoData>>();;

            log.LogMessage(Message.Information, "Initializing", "HardwareManager");
            // This map starts from what FENVIRO already holds; entries found below overwrite
            // matching controller ids, and other entries stay as they were.
            var hardware = FENVIRO.GetHardware();
            var sendCommunicationIds = new HashSet<int>();

            // This counts SmartExtenderV5 controllers, ThirdPartyHardware controllers and ANPR
            // readers against CodeksConfigManager.thirdPartyHardwareLicences. It keeps counting
            // past the limit, so the final log can report the overuse.
            var thirdPartyHardwareLicences = 0;

            // These two are reset outside the read lock, while the collections below are reset
            // inside it.
            SmartExtenderAddress2Id.Clear();
            SmartDeviceStatusPublisher.ClearPublishedStatuses();

            using (LockManager.Locker.ReadLock())
            {
                // All appliance, slot and camera maps are emptied first, so an appliance or camera
                // whose place was removed does not survive a reinit.
                AnprCameras.Clear();
                fifoAppliances.Clear();
                fifoSlot2Appliance.Clear();
                extendedFunKMAppliances.Clear();
                extendedSlot2Appliance.Clear();

                // This is re-read from settings on every Init and defaults to false when the
                // setting is absent.
                UseCustomV9CommKey = SettingsRepository.GetValue("UseCustomV9CommKey", false);
                log.LogMessage(Message.Information, "UseCustomV9CommKey = ", UseCustomV9CommKey.ToString().ToLowerInvariant());
                var communications = HardwareRepository.GetHardware();
                
                // Calculating timeout value for Keymanager Appliance inactivity
                var fifoStateTimeout = 10;
                // The inactivity timeout is the largest TimeMagnetTime among all keymanager
                // controllers plus 2. For example, values "5" and "8" give 10. With no keymanagers
                // the default of 10 stays, and Convert.ToInt32 turns a null parameter value into
                // 0.
                var keymanagers = communications
                    .SelectMany(c => c.Controllers)
                    .Where(c => c.Type == ControllerType.KeymanagerV9_KeymanagerV6)
                    .ToList();
                if (keymanagers.Count > 0)
                {
                    var keymanagerTimeMagnetTimeValues = new List<String>();
                    keymanagers.ForEach(km => keymanagerTimeMagnetTimeValues.Add(km.GetParameterValue("TimeMagnetTime")));
                    fifoStateTimeout = keymanagerTimeMagnetTimeValues.Max(v => Convert.ToInt32(v)) + 2;
                }
                
                // Detect all FIFO appliances
                var allPointsInTime = PlacesRepository.All();
                // Only two place kinds become appliances: FIFO dispensing units, and single
                // keymanagers with extended functions. Each appliance is keyed by its place id,
                // which later lookups of a parent place use.
                foreach (var p in allPointsInTime)
                {
                    if (p.Type == PlaceTypes.FifoDispensingUnit)
                    {
                        // TryAdd keeps the first holder for a place id. The holder receives
                        // FifoRepository.UpdateFifoState as its state callback, plus the same-key
                        // interval and the timeout computed above.
                        fifoAppliances.TryAdd(p.Id, new FifoApplianceStateHolder(p,
                            FifoRepository.UpdateFifoState,
                            CodeksConfigManager.FifoSameKeyInterval,
                            fifoStateTimeout,
                            ApplianceTypes.FifoDeliveryUnit));
                        log.LogMessage(Message.Event, $"Added Fifo appliance: [{p.Id}] {p.GetFullName()}", "");
                    } 
                    // Detect all Extended Keymanager appliances
                    else if (p.Type == PlaceTypes.SingleKeymanager && p.HasExtendedKMFunctions)
                    {
                        // Extended appliances get the same update callback and timeout, but no
                        // same-key interval.
                        extendedFunKMAppliances.TryAdd(p.Id,
                            new ExtendedKeymanagerAppliance(p,
                                FifoRepository.UpdateFifoState,
                                fifoStateTimeout));
                        log.LogMessage(Message.Event, $"Added Extended Keymanager appliance: [{p.Id}] {p.GetFullName()}", "");
                    }
                }

                foreach (var communication in communications)
                {
                    // We send data for communicationIds, but also if any readerId or controllerId from that particular communication
                    if (communicationIds?.Contains(communication.Id) ?? controllerIds == null && readerIds == null)
                        sendCommunicationIds.Add(communication.Id);

                    foreach (var controller in communication.Controllers)
                    {
                        // A selected controller marks its whole communication for sending, even if
                        // that communication was not in communicationIds.
                        if (controllerIds?.Contains(controller.Id) ?? false)
                            sendCommunicationIds.Add(communication.Id);

                        var readers = controller.Readers;

                        Place controllersConnectedPlace = null;
                        // This stays 0 unless the controller is a keymanager whose connected place
                        // sits under a registered appliance. The slot blocks below use a non-zero
                        // value as their gate.
                        var parentKeymanagerApplianceInfoId = 0;
                        
                        switch (controller.Type)
                        {
                            case ControllerType.SmartExtenderV5:
                                // Post-increment compares the old count. With a limit of 2, the
                                // first two smart extenders see 0 and 1 and are processed, and the
                                // third sees 2 and is skipped. The counter still reaches 3 either
                                // way. Here continue leaves the switch and moves on to the next
                                // controller.
                                if (thirdPartyHardwareLicences++ >= CodeksConfigManager.thirdPartyHardwareLicences)
                                    continue;
                                break;
                            case ControllerType.ThirdPartyHardware:
                                // ThirdPartyHardware controllers use a licence but are never
                                // configured here.
                                thirdPartyHardwareLicences++;
                                continue;
                            case ControllerType.ThirdPartyAssemblySubmition:
                                continue;
                        }
                        
                        // Unused controllers contribute no settings, readers, slots or cameras,
                        // yet a SmartExtenderV5 has already consumed a licence above.
                        if (!controller.IsInUse)
                        {
                            // Not using this controller.
                            continue;
                        }
                        
                        var controllerSettings = GetControllerSettings(communication, controller, readers, true);
                        if (controller.Type==ControllerType.KeymanagerV9_KeymanagerV6)
                        {
                            // The connected place's type picks which appliance map the controller
                            // belongs to. A KeymanagerController place links to a FIFO dispensing
                            // unit, and an ExtendedKeymanagerController place links to a single
                            // keymanager.
                            controllersConnectedPlace = controller.GetConnectedPlace();
                            if (controllersConnectedPlace != null && controllersConnectedPlace.Type == PlaceTypes.KeymanagerController)
                            {
                                var parentPlace = PlacesRepository.GetPlace(controllersConnectedPlace.Parent);
                                if (parentPlace != null && parentPlace.Type == PlaceTypes.FifoDispensingUnit)
                                {
                                    // The id is taken only when the parent was registered above.
                                    // That is why the fifoAppliances indexer used later for slots
                                    // cannot miss.
                                    if (fifoAppliances.Keys.Contains(parentPlace.Id))
                                    {
                                        parentKeymanagerApplianceInfoId = parentPlace.Id;
                                    }
                                }
                            }
                            // Pronalaženje zajedničkog Extended Keymanager appliance-a
                            else if (controllersConnectedPlace != null && controllersConnectedPlace.Type == PlaceTypes.ExtendedKeymanagerController)
                            {
                                var parentPlace = PlacesRepository.GetPlace(controllersConnectedPlace.Parent);
                                if (parentPlace != null && parentPlace.Type == PlaceTypes.SingleKeymanager)
                                {
                                    if (extendedFunKMAppliances.Keys.Contains(parentPlace.Id))
                                    {
                                        parentKeymanagerApplianceInfoId = parentPlace.Id;
                                    }
                                }
                            }
                        }
                        
                        // This merges the settings under communication id and controller id,
                        // creating the inner map the first time a communication is seen.
                        if (hardware.TryGetValue(communication.Id, out var controllerData))
                            controllerData[controller.Id] = controllerSettings;
                        else hardware.Add(communication.Id, new Dictionary<int, FentevoData>{{controller.Id, controllerSettings}});

                        foreach (var reader in readers)
                        {
                            // A selected reader also marks its communication. This check runs
                            // before the external-controller case below, which depends on the
                            // flag.
                            if (readerIds?.Contains(reader.Id) ?? false)
                                sendCommunicationIds.Add(communication.Id);

                            // Povezivanje readera sa slotovima na FIFO uređaju
                            var readerPlace = PlacesRepository.GetPlace(reader.ConnectedPlace);
                            // With a null readerPlace the lifted comparison is false, so places
                            // that cannot be resolved are skipped. When several readers sit under
                            // one appliance, the last one processed wins ReadersPlaceId.
                            if (readerPlace?.Parent > 0 && fifoAppliances.ContainsKey(readerPlace.Parent))
                            {
                                fifoAppliances[readerPlace.Parent].ReadersPlaceId = readerPlace.Id;
                                log.LogMessage(Message.Event, $"Added reader to FiFo appliance: [{readerPlace.Parent}], reader: [{readerPlace.Id}] {readerPlace.GetFullName()}", "");
                            }
                            
                            // Povezivanje readera sa slotovima na Extended Keymanager uređaju
                            if (readerPlace?.Parent > 0 && extendedFunKMAppliances.ContainsKey(readerPlace.Parent))
                            {
                                // Extended Keymanager je FIFO-like appliance, koristi ReadersPlaceId
                                extendedFunKMAppliances[readerPlace.Parent].ReadersPlaceId = readerPlace.Id;
                                log.LogMessage(Message.Event, $"Added reader to Extended Keymanager appliance: [{readerPlace.Parent}], reader: [{readerPlace.Id}] {readerPlace.GetFullName()}", "");
                            }
                            
                            // Slot info
                            if (controllersConnectedPlace != null
                                && controllersConnectedPlace.Type == PlaceTypes.KeymanagerController
                                && parentKeymanagerApplianceInfoId != 0
                                && readerPlace != null
                                && readerPlace.Type == PlaceTypes.Slot)
                            {
                                // The slot needs both a FIFO-linked controller and a reader place
                                // of type Slot. The stored slot row seeds the state holder, and
                                // live details come from the reader and controller.
                                var slotData = FifoRepository.GetSlotByPlaceId(readerPlace.Id);
                                if (slotData == null)
                                {
                                    // This should never happen but we can't proceed with the slot if it does
                                    log.LogMessage(Message.ApplicationError,$"Missing Fifo slot data for place [{readerPlace.Id}] {readerPlace.GetFullName()}", "");
                                }
                                else
                                {
                                    var slot = new FifoSlotStateHolder(slotData)
                                    {
                                        PlaceId = readerPlace.Id,
                                        Name = readerPlace.GetFullName(),
                                        SlotNumber = reader.ReaderNumber,
                                        ControllerId = controller.Id,
                                        ControllerPosition = controllersConnectedPlace.Position,
                                        ParentUnitPlaceId = controllersConnectedPlace.Id
                                    };

                                    // Only today's accesses on this one place count, narrowed to
                                    // key-tag accesses. The slot is registered only when at least
                                    // one exists, so a slot with no owner is logged and left out
                                    // of the appliance.
                                    var accesses = AccessGroupsRepository.GetAccesses(DateTime.Today, new List<int> {readerPlace.Id}, false);
                                    var slotAccesses = accesses.Where(a => a.AccessObjectType == ObjectType.KeyManagerKeyTag);

                                    if (slotAccesses.Count() == 0)
                                    {
                                        log.LogMessage(Message.Debug, "Fifo slot reader " + readerPlace.GetFullName() + " doesn't have any KeyManagerKeyTag accesses", "");
                                    }
                                    else
                                    {
                                        if (slotAccesses.Count() > 1)
                                        {
                                            log.LogMessage(Message.Debug, "Fifo slot reader " + readerPlace.GetFullName() + " has multiple KeyManagerKeyTag accesses, using the first one found", "");
                                            // This probably won't happen, but if it does, and we want to recreate all slot accesses later in code,
                                            // if we create new KeyManagerKeyTag access, sql procedure hard rule CheckKeymanagerKeyTagAccess is going to think we are creating
                                            // new different access and is going to throw concurrency expection each time the new access is confirmed,
                                            // because of concurrency check, even if we're trying to recreate the same access.
                                            // So we need to use first access found in any case.
                                            // Actual fallback to end user will be the same - only the first found access will take effect.
                                        }

                                        // The first access's user becomes the slot owner,
                                        // following the reasoning in the comment above.
                                        slot.BelongingKeyTagUserId = slotAccesses.First().UserId;

                                        fifoAppliances[parentKeymanagerApplianceInfoId].AddSlotInfo(slot);
                                        // This reverse map lets a slot's place id find its
                                        // appliance without searching every appliance.
                                        fifoSlot2Appliance[readerPlace.Id] = parentKeymanagerApplianceInfoId;
                                        log.LogMessage(Message.Event, $"Added Fifo slot to appliance: [{parentKeymanagerApplianceInfoId}], slot: [{readerPlace.Id}] {readerPlace.GetFullName()}", "");
                                    }
                                }
                            }
                            
                            // Extended Keymanager slot info
                            if (controllersConnectedPlace != null
                                && controllersConnectedPlace.Type == PlaceTypes.ExtendedKeymanagerController
                                && parentKeymanagerApplianceInfoId != 0
                                && readerPlace != null
                                && readerPlace.Type == PlaceTypes.KeymanagerKeyTagReader)
                            {
                                // This mirrors the FIFO slot block, but it reads from the extended
                                // keymanager repository and accepts KeymanagerKeyTagReader places.
                                // Results go into the extended maps.
                                var slotData = ExtendedKeymanagerRepository.GetSlotByPlaceId(readerPlace.Id);
                                if (slotData == null)
                                {
                                    // This should never happen but we can't proceed with the slot if it does
                                    log.LogMessage(Message.ApplicationError,$"Missing slot data for place [{readerPlace.Id}] {readerPlace.GetFullName()}", "");
                                }
                                else
                                {
                                    var slot = new FifoSlotStateHolder(slotData)
                                    {
                                        PlaceId = readerPlace.Id,
                                        Name = readerPlace.GetFullName(),
                                        SlotNumber = reader.ReaderNumber,
                                        ControllerId = controller.Id,
                                        ControllerPosition = controllersConnectedPlace.Position,
                                        ParentUnitPlaceId = controllersConnectedPlace.Id
                                    };

                                    var accesses = AccessGroupsRepository.GetAccesses(DateTime.Today, new List<int> {readerPlace.Id}, false);
                                    var slotAccesses = accesses.Where(a => a.AccessObjectType == ObjectType.KeyManagerKeyTag);

                                    if (slotAccesses.Count() == 0)
                                    {
                                        log.LogMessage(Message.Debug, "Slot " + readerPlace.GetFullName() + " doesn't have any KeyManagerKeyTag accesses", "");
                                    }
                                    else
                                    {
                                        if (slotAccesses.Count() > 1)
                                        {
                                            log.LogMessage(Message.Debug, "Slot " + readerPlace.GetFullName() + " has multiple KeyManagerKeyTag accesses, using the first one found", "");
                                        }

                                        // As with FIFO slots, the first key-tag access found
                                        // decides the owner.
                                        slot.BelongingKeyTagUserId = slotAccesses.First().UserId;

                                        extendedFunKMAppliances[parentKeymanagerApplianceInfoId].AddSlotInfo(slot);
                                        extendedSlot2Appliance[readerPlace.Id] = parentKeymanagerApplianceInfoId;
                                        log.LogMessage(Message.Event, $"Added slot to extended keymanager appliance: [{parentKeymanagerApplianceInfoId}], slot: [{readerPlace.Id}] {readerPlace.GetFullName()}", "");
                                    }
                                }
                            }

                            // The reader type adds extra work: readers on external controllers
                            // pull in that controller's settings, and ANPR readers register camera
                            // handlers.
                            switch (reader.Type)
                            {
                                case ReaderType.ExternalController_Wiegand:
                                case ReaderType.ExternalController_RS_232:
                                case ReaderType.ExternalController_RS_485:
                                case ReaderType.ExternalController_RS_485_RS_232_iLock_OSDP:
                                case ReaderType.ExternalController_RS_232_iLock_OSDP:
                                case ReaderType.ExternalController_RS_485_iLock_OSDP:
                                case ReaderType.ExternalController_iLock_OSDP:
                                    {
                                        if (!controller.IsInUse)
                                            break;

                                        // A reader without a connected place is not turned into an
                                        // external controller.
                                        if (reader.ConnectedPlace <= 0)
                                            break;

                                        var externalController = reader.ToExternalController();

                                        // The external controller's top-level communication must
                                        // exist. Without it nothing is added for this reader.
                                        var externalCommunication = externalController.GetTopLevel();
                                        if (externalCommunication == null)
                                            break;

                                        // The external communication is sent only when the
                                        // reader's own communication is being sent.
                                        if(sendCommunicationIds.Contains(communication.Id))
                                            sendCommunicationIds.Add(externalCommunication.Id);

                                        var defaultParameters = HardwareDefaultsRepository.GetDefaultControllerParameters(externalController.Id, externalController.Type, false);
                                        // Default parameters are appended only for keywords the
                                        // controller lacks, so values it already has win over the
                                        // defaults.
                                        externalController.Parameters.AddRange(defaultParameters.Except(externalController.Parameters, ControllerParameter.KeywordEqualityComparer));
                                        var externalControllerSettings = GetControllerSettings(externalCommunication, externalController, externalController.Readers, true);
                                        // The external controller's settings are stored under its
                                        // Parent id, beside the controllers of the communication
                                        // being scanned.
                                        if(hardware.TryGetValue(externalController.Parent, out var externalControllerData))
                                            externalControllerData[externalController.Id] = externalControllerSettings;
                                        else hardware.Add(externalController.Parent, new Dictionary<int, FentevoData>{{externalController.Id, externalControllerSettings}});
                                        break;
                                    }
                                case ReaderType.AnprCamera:
                                    {
                                        // Every ANPR reader uses a licence, including ones without
                                        // a resolved place. Readers within the limit get a
                                        // handler; the rest take the else branch.
                                        if (thirdPartyHardwareLicences++ < CodeksConfigManager.thirdPartyHardwareLicences)
                                        {
                                            if (readerPlace != null)
                                            {
                                                // A missing or unconvertible AnprType parameter
                                                // becomes Unknown, which falls to the warning in the
                                                // default case.
                                                var cameraType = reader.GetParameterValue("AnprType").ConvertOrDefault(AnprCameraTypes.Unknown);

                                                switch (cameraType)
                                                {
                                                    case AnprCameraTypes.Axis:
                                                    {
                                                        var parameters = reader.Parameters;
                                                        var anprUsername = string.Empty;
                                                        var anprPassword = string.Empty;
                                                        var encryptedAnprPasswordBase64String = string.Empty;

                                                        var anprUsernameParameter = parameters.FirstOrDefault(item => item.Keyword == "AnprUsername");
                                                        var anprPasswordParameter = parameters.FirstOrDefault(item => item.Keyword == "AnprPassword");

                                                        if (anprUsernameParameter != null)
                                                            anprUsername = anprUsernameParameter.Value;
                                                        if (anprPasswordParameter != null)
                                                            encryptedAnprPasswordBase64String = anprPasswordParameter.Value;
                                                        // The stored password parameter is decrypted only
                                                        // when present. Otherwise the handler gets an empty
                                                        // password, and a missing username parameter
                                                        // likewise leaves an empty username.
                                                        if (!string.IsNullOrEmpty(encryptedAnprPasswordBase64String))
                                                            anprPassword = Crypto.decryptBase64StringToPlainText(encryptedAnprPasswordBase64String);

                                                        if (!string.IsNullOrWhiteSpace(readerPlace.PlaceCode))
                                                        {
                                                            // Handlers are keyed by place code, which
                                                            // GetAnprHandlerForPlace looks up later. TryAdd
                                                            // fails on a duplicate code, so the first camera
                                                            // registered for that code is kept.
                                                            var handlerAdded = AnprCameras.TryAdd(readerPlace.PlaceCode, new AxisHandler(anprUsername, anprPassword));
                                                            if (handlerAdded)
                                                            {
                                                                log.LogMessage(Message.Information, "Added place connected to ANPR camera: " + readerPlace.GetFullName(), "");
                                                            }
                                                            else
                                                            {
                                                                log.LogMessage(Message.Warning, "Place connected to ANPR camera has duplicate place code: " + readerPlace.GetFullName(), "");
                                                            }

                                                        }
                                                        else
                                                        {
                                                            log.LogMessage(Message.Warning, "Place connected to ANPR camera is missing place code: " + readerPlace.GetFullName(), "");
                                                        }
                                                    }
                                                        break;
                                                    default:
                                                        log.LogMessage(Message.Warning, "Unknown Anpr camera type on reader " + reader.Id, "");
                                                        break;
                                                    }
                                            
                                            }
                                        }
                                        else
                                        {
                                            // Going over the limit drops this controller's whole
                                            // settings entry from the map, even though it was
                                            // added above. The controller then gets no comm-line
                                            // setup in the second phase.
                                            if (hardware.TryGetValue(communication.Id, out var communicationControllerData))
                                                communicationControllerData.Remove(controller.Id);
                                            log.LogMessage(Message.Warning, $"Not enough 3rd party hardware licences - ignore anpr camera type on reader {reader.Id}", "");
                                        }
                                    }
                                    
                                break;
                            }
                        }

                        controllersConnectedPlace = null;
                    }
                }
            }

            // The count can exceed the limit because skipped items still incremented it. Equal to
            // the limit is logged as information, and anything above is logged as an error.
            if(thirdPartyHardwareLicences <= CodeksConfigManager.thirdPartyHardwareLicences)
                log.LogMessage(Message.Information, "Number of ThirdPartyHardware licenses " + thirdPartyHardwareLicences + " / " + CodeksConfigManager.thirdPartyHardwareLicences, "");
            else
                log.LogMessage(Message.Error, "Number of ThirdPartyHardware licenses " + thirdPartyHardwareLicences + " / " + CodeksConfigManager.thirdPartyHardwareLicences, "");

            var tasks = new List<Task>();
            // Tasks run in parallel and each adds operations, so a concurrent bag collects them.
            var operations = new ConcurrentBag<FentevoOperationInitializeController>();

            foreach (var communicationPair in hardware)
                {
                    // Each communication gets its own thread-pool task. An exception thrown
                    // outside the try below faults that task and is rethrown by the WhenAll
                    // further down.
                    var task = new Task(() => {
                    var key = communicationPair.Key;
                    // Any non-null controller entry carries the communication-level settings such
                    // as Protocol, and the first one found is used.
                    var communicationData = communicationPair.Value.Values.FirstOrDefault(p => p != null);
                    if (communicationData == null)
                    {
                        // A communication with no usable controller settings has its comm line
                        // removed. This happens before the send check, so it applies even to
                        // communications that were not selected.
                        FENVIRO.RemoveCommLine(key);
                        return;
                    }
                    if(!sendCommunicationIds.Contains(key))
                        return;
                    
                    var communicationLine = FENVIRO.GetCommLine(key);
                    var currentProtocol = communicationLine?.Protocol;
                    var desiredProtocol = communicationData.Get<CommunicationProtocol>("Protocol", CommunicationProtocol.Unknown);
                    // With no existing line, currentProtocol is null and never equals
                    // desiredProtocol, so the else branch creates the line. A matching protocol is
                    // updated in place with processing stopped, and a changed protocol means the
                    // line is removed and rebuilt.
                    if (currentProtocol == desiredProtocol)
                    {
                        communicationLine.StopOperationProcessing();
                        communicationLine.Update(communicationData);
                    }
                    else
                    {
                        FENVIRO.RemoveCommLine(key);
                        communicationLine = FENVIRO.AddCommLine(key, communicationData);
                    }

                    foreach (var controllerPair in communicationPair.Value)
                    {
                        var controllerId = controllerPair.Key;
                        var controllerData = controllerPair.Value;
                        if (controllerData == null)
                            continue;

                        // A missing Address reads as 0 and is rejected below. Accepted addresses
                        // are 1 to 249 and 255; for example 250 and 0 are skipped without a log
                        // entry.
                        var controllerAddress = controllerData.Get("Address", 0);
                    
                        // Part of the protocol. Address can't be 0, 250-254 :-/
                        if (controllerAddress > 0 && (controllerAddress < 250 || controllerAddress > 254) && controllerAddress <= 255)
                        {
                            var controllerName = controllerData.Get("ControllerName");
                            log.LogMessage(Message.Information, "Adding controller", controllerName);
                            
                            
                            try
                            {
                                // A failure in adding the controller or queueing its operation is
                                // logged, and that controller is skipped. The loop continues with
                                // the rest of the communication's controllers.
                                communicationLine.AddController(controllerId, controllerData);

                                // Operation of type FentevoOperationInitializeController
                                var operation = new FentevoOperationInitializeController(controllerData);
                                // In fire-and-forget mode the done event drives OnInitDone. In
                                // awaiting mode the handler is not attached, because it is called
                                // directly once every operation has finished.
                                if(!awaitOperations) operation.OnOperationDone += OnInitDone;
                                FENVIRO.AddOperation(controllerId, operation);
                                operations.Add(operation);
                                
                            }
                            catch (Exception e)
                            {
                                log.LogMessage(Message.Warning, "Adding controller failed", controllerName, nameof(Init), e, -1);
                            }
                        }
                    }

                    // Processing restarts only after all controllers are added. This is needed
                    // because an updated line had its processing stopped above.
                    communicationLine.StartOperationProcessing();
                });
                    task.Start();
                    tasks.Add(task);
                }
            
            // Every communication's setup finishes before the optional wait or the appliance step
            // that follows.
            await Task.WhenAll(tasks).ConfigureAwait(false);
            
            if (awaitOperations)
            {
                // This waits on all initialize operations, then handles each one with the same
                // handler the event would have used. It covers only operations that were actually
                // queued.
                await Task.WhenAll(operations.Select(o => o.Wait())).ConfigureAwait(false);
                foreach (var operation in operations) OnInitDone(this, operation);
            }

            // FIFO appliance sort and go into normal mode
            fifoAppliances.Values
                .ToList()
                .ForEach(appliance =>
                {
                    // Slot order is fixed and normal mode set only after hardware setup. Extended
                    // keymanager appliances are not switched here.
                    appliance.SortSlots();
                    appliance.SetState(FifoApplianceStates.NormalMode);
                });

            // The map returned is the merged one from the first phase, including communications
            // that were never sent.
            return hardware;
        }

        /// <summary>
        /// This forwards a device status report to the session manager without filtering it.
        /// </summary>
        private void StatusChanged(object sender, FentevoDeviceStatus args)
        {
            SessionManager.SetFentevoDeviceStatus(args);
        }

        /// <summary>
        /// This returns the handler registered during Init for the place code, or null when none
        /// was added. A null code makes the ContainsKey lookup throw ArgumentNullException.
        /// </summary>
        internal IAnprEventHandler GetAnprHandlerForPlace(string placeCode)
        {
            if (AnprCameras.ContainsKey(placeCode))
                return AnprCameras[placeCode];
            return null;
        }
        
        /// <summary>
        /// Only finished initialize-controller operations are handled here. For the controller that
        /// FENVIRO still knows, a known finger template type is stored per controller id, and an
        /// Unknown type leaves any earlier entry unchanged.
        /// </summary>
        private void OnInitDone(object sender, FentevoOperationBase operationBase)
        {
            if (operationBase is not FentevoOperationInitializeController operation)
                return;
            if (!operation.IsCompleted)
                return;

            var controller = FENVIRO.GetController(operation.ControllerId);
            if (controller == null)
                return;
            var fingerType = controller.GetFingerTemplateType();
            if (fingerType == FingerTemplateType.Unknown)
                return;

            ControllerFingerTemplateTypes[controller.Id] = fingerType;
        }
    }
}
