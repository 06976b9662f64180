/*
 * Creates, edits and removes hotel room hardware and reads guest-card data for the hotel service:
 * a room controller on its communication line, the room place and its hotel room record, the
 * common places, a per-room access group and the guest-card users in that group. Every method that
 * changes data does all repository work inside the shared write lock and awaits
 * HardwareManager.Instance.InitController or InitCommunication only after the lock is released.
 * Records are linked by name and parameter: the controller's "Place" parameter holds the room
 * place id, the room's group is "HotelRoomGroup" plus that id, and all rooms share the
 * "HotelRoomTimetable" timetable. Any controller whose tables must change gets NeedTableSend set
 * and is saved.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Rest.Services.Hardware;
using PelmeRia;
using PelmeRia.Manager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using TaskProgress = Fentevo.FentevoLib.Utils.TaskProgress;

namespace Fentevo.Rest.Services.Apps.Hotel
{
    /// <summary>
    /// Service for managing Hotel Reservations App
    /// </summary>
    public partial class HotelService : ServiceBase, IHotelService
    {

        /// <summary>
        /// Add new hotel kit with room and controller
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<HotelHardwareResponse> AddUpdateHotelHardware(HotelHardwareRequest request)
        {
            // Two modes share this method. A positive request.ControllerId edits an existing room,
            // and any other value builds a new kit from request.HotelKitId. result keeps its
            // default status unless an early return sets -1, -3 or -5.
            HotelHardwareResponse result = new HotelHardwareResponse();

            // Both branches assign this so the controller can be initialised after the lock. It
            // stays null when the kit id matches no hotel kit, and the method then returns the
            // default result without initialising anything.
            Controller controller = null;

            // The lock covers every repository call. The await on InitController comes only after
            // this block ends, so hardware initialisation never runs while the write lock is held.
            using (LockManager.Locker.WriteLock())
            {

                // These three lists hold common place ids: links that stay, links removed and
                // links added. After either branch, their union decides which common-place
                // controllers get NeedTableSend.
                List<int> existingPlaces = new List<int>();
                List<int> placesToRemove = new List<int>();

                List<int> placesToAdd = new List<int>();

                // Edit branch: the controller already exists, so only its address, line, names,
                // common places, guest cards and passage accesses are reconciled with the request.
                if (request.ControllerId > 0)
                {
                    // This is an edit of a root controller - update controller address, communication, hotel room parameters
                    controller = HardwareRepository.GetController(request.ControllerId);

                    // Parameters are stored as strings, so the request's number is compared in
                    // text form and written only when it differs. For example, a stored "3" and a
                    // requested 3 cause no update.
                    var controllerAddress = controller.Parameters.FirstOrDefault(pa => pa.Keyword == "Address")?.Value;

                    if (controllerAddress != request.ControllerAddress.ToString())
                    {
                        HardwareRepository.UpdateControllerParameter(controller.Id, "Address", request.ControllerAddress.ToString());
                    }

                    // An embedded line is handled only when the flag is set and the address is not
                    // blank. A known line id gets just its Host rewritten, and otherwise a new
                    // line is created and the controller is moved onto it.
                    if (request.IsEmbeadedCommunication && !string.IsNullOrEmpty(request.CommunicationLineAddress.Trim()))
                    {
                        if (request.CommunicationLineId > 0)
                        {
                            // Keywords and Values are paired by index. Here only Host changes, so
                            // the line keeps its protocol and other parameters.
                            List<string> Keywords = new List<string>();
                            Keywords.Add("Host");
                            List<string> Values = new List<string>();
                            Values.Add(request.CommunicationLineAddress);

                            HardwareRepository.UpdateCommunicationParameters(request.CommunicationLineId, Keywords, Values);

                           

                        }
                        else
                        {
                            // This control does not have embeaded communcation, but request does have an address for one
                            Communication line = HardwareRepository.AddCommunicationLine("TcpIp " + request.CommunicationLineAddress, CommType.ETHERNET);

                            // HasEmbeadedCommunication "true" is the value
                            // RemoveHotelRoomAndHardware reads to decide whether the line is
                            // deleted together with the controller.
                            List<string> Keywords = new List<string>();
                            Keywords.Add("Protocol");
                            Keywords.Add("Host");
                            Keywords.Add("HasEmbeadedCommunication");

                            List<string> Values = new List<string>();
                            Values.Add("V9");
                            Values.Add(request.CommunicationLineAddress);
                            Values.Add("true");

                            HardwareRepository.UpdateCommunicationParameters(line.Id, Keywords, Values);

                            // The new line becomes the controller's parent, and the controller is
                            // saved so the move persists. The request is also updated to point at
                            // the new line.
                            request.CommunicationLineId = line.Id;
                            controller.Parent = line.Id;
                            FentevoObjectCollection<Controller>.Save(controller);
                        }
                    }

                    // The "Place" parameter links the controller to its room place. TryParse
                    // leaves 0 when the parameter is missing or not numeric.
                    int.TryParse(controller.Parameters.FirstOrDefault(p => p.Keyword == "Place")?.Value, out int PlaceId);


                    Place placeName = PlacesRepository.GetPlace(PlaceId);

                    // Renaming cascades to the room place, to every sub-place that has a connected
                    // reader, and to the hotel room record. Readers and sub-places become
                    // LocationName, a space and the reader number, e.g. "Room 12 2", whereas new
                    // kits use " - " as the separator.
                    if (request.LocationName != placeName.Name)
                    {
                        placeName.Name = request.LocationName;
                        PlacesRepository.UpdatePlace(placeName);

                        // Ordering by name only fixes the order of the updates. Each sub-place is
                        // re-read by id before it is changed.
                        foreach (var subPlaceId in placeName.Places.OrderBy(pn => pn.Name).Select(pn => pn.Id))
                        {
                            Place subPlace = PlacesRepository.GetPlace(subPlaceId);

                            Reader rdr = HardwareRepository.GetReader(subPlace.ConnectedReader);

                            // A sub-place with no connected reader keeps its old name.
                            if (rdr != null)
                            {
                                int readerNumber = rdr.ReaderNumber;

                                rdr.Name = request.LocationName + " " + readerNumber;

                                HardwareRepository.UpdateReader(rdr);

                                subPlace.Name = request.LocationName + " " + readerNumber;

                                PlacesRepository.UpdatePlace(subPlace);
                            }
                        }

                        // The hotel room record carries its own name, so it is renamed to match. A
                        // room place without a hotel room record is skipped.
                        HotelRoom hr = HotelRoomRepository.GetHotelRoomById(placeName.HotelRoomId);

                        if(hr != null)
                        {
                            hr.Name = request.LocationName;
                            HotelRoomRepository.SaveHotelRoomDescription(hr);
                        }

                    }

                    // No need to update hw protocol device

                    PlacesRepository.GetStructuredPlaces();

                    // See if changes were made to common places
                    List<HotelRoomAdditionalPlace> existingCommonPlaces = HotelRoomRepository.GetCommonPlacesForHotelRoom(placeName.HotelRoomId);

                    // Stored links are compared with the request. A link missing from the request
                    // is deleted and queued in placesToRemove, and one still present goes to
                    // existingPlaces. For example, stored {5,7} and requested {7,9} remove 5 and
                    // keep 7, and the next loop adds 9.
                    foreach (var hrap in existingCommonPlaces)
                    {
                        if (!request.CommonPlaceIds.Contains(hrap.AdditionalPlaceId))
                        {
                            HotelRoomRepository.RemoveHotelCommonRoom(hrap);
                            placesToRemove.Add(hrap.AdditionalPlaceId);
                        }
                        else
                            existingPlaces.Add(hrap.AdditionalPlaceId);
                    }

                    // Requested ids not already linked are linked now and queued in placesToAdd,
                    // so their passages get accesses further down.
                    foreach (var submitedPlace in request.CommonPlaceIds)
                    {
                        if (!existingPlaces.Contains(submitedPlace))
                        {
                            HotelRoomRepository.AddCommonPlaceToHotelRoom(placeName.HotelRoomId, submitedPlace);
                            placesToAdd.Add(submitedPlace);
                        }
                    }

                    // Update timetable

                    string groupName = "HotelRoomGroup" + placeName.Id;

                    // The room's group is found by its naming rule. revision is the group's
                    // current revision id, or 0 when there is no group or no current revision.
                    var group = AccessGroupsRepository.GetAccessCollectionsByName(groupName).FirstOrDefault();
                    var revision = group != null ? (AccessRevisionsRepository.GetCurrentByGroupId(group.Id, DateTime.Now)?.Id ?? 0) : 0;

                    // Guest-card reconciliation runs only when the room group exists.
                    if(group != null)
                    {
                        var currentAdditionalCards = UsersRepository.GetUsersForGroup(group.Id, DateTime.Now);

                        var savedIds = currentAdditionalCards.Select(cac => cac.Id).ToList();

                        // In the request, GuestCardId is the user id for cards that already exist,
                        // as returned by GetHotelRoomPermanentAccesses, and 0 for new cards. Users
                        // whose id is not listed here are treated as removed.
                        var clientCardIds = request.GuestCards.Select(gc => gc.GuestCardId).Distinct().ToList();

                        // New guest users are numbered through Firstname. This counter ends at the
                        // highest number among the users that are kept and is then incremented.
                        // For example, kept users "1" and "3" give 3, and the first new user
                        // becomes "4".
                        int guestCardId = 1; 

                        foreach(var u in currentAdditionalCards)
                        {
                            if(!clientCardIds.Contains(u.Id))
                            {
                                // This card has been removed - remove it access from the group

                                var userGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(u.Id, u.Card, DateTime.Now);
                                // A user with no group, or with only this room's group, is deleted
                                // outright. A user in other groups only loses this group.
                                if (userGroups.Count == 0 || (userGroups.Count == 1 && userGroups[0].Id == group.Id))
                                {
                                    // User is visible for this room only - delete
                                    UsersRepository.Update(u, new List<int>());
                                    UsersRepository.Delete(u.Id);

                                    // If the card record still exists after the user is deleted,
                                    // it is marked as a guest card with DeactivatedUISelected
                                    // status.
                                    if (UsersRepository.IsUserCardAlreadyPresent(u.Card))
                                    {
                                        UsersRepository.ChangeUserCardType(u.Card, UserCardType.GuestCard, AssignedStatus.DeactivatedUISelected);
                                    }
                                }
                                else
                                {
                                    // User has more groups - leave him and remove only this group
                                    var newGroupIds = userGroups.Select(ug => ug.Id).Distinct().ToList();
                                    // The list was made distinct, so Remove drops this group
                                    // completely. The user keeps every other group.
                                    newGroupIds.Remove(group.Id);
                                    UsersRepository.Update(u, newGroupIds);
                                }

                                
                            }
                            else
                            {
                                // A Firstname that is not numeric parses to 0 and does not raise
                                // the counter.
                                int.TryParse(u.Firstname, out int SeqNumber);
                                if(SeqNumber > guestCardId) guestCardId = SeqNumber;
                            }

                        }

                        // The next free number is one past the highest kept number. With no kept
                        // users the counter goes from 1 to 2, so the first new card is numbered 2
                        // here, while a new room starts at 1.
                        guestCardId++;

                        // Only cards with id 0 are new. Entries with an empty card number are
                        // skipped without consuming a sequence number.
                        foreach (var gc in request.GuestCards.Where(guestCrd => guestCrd.GuestCardId == 0))
                        {
                            if(string.IsNullOrEmpty(gc.Card)) { continue; }

                            // see if card with number already exists in DB

                            var check = UsersRepository.FindByCardNumber(gc.Card);
                            // An unknown card number creates a guest user in this room's group. A
                            // known card keeps its user, which only gains this group.
                            if(check == null)
                            {
                                User u = new User()
                                {
                                    Lastname = "Access" + request.LocationName,
                                    Firstname = guestCardId.ToString(),
                                    Card = gc.Card,
                                    UseKeypad = gc.CardType == GuestCardTypes.Keypad,
                                    CardType = UserCardType.GuestCard
                                };

                                UsersRepository.Add(u, new List<int>() { group.Id });

                                // A newly added card is marked with DeactivatedProgrammed status,
                                // while cards removed above get DeactivatedUISelected.
                                if(UsersRepository.IsUserCardAlreadyPresent(u.Card))
                                {
                                    UsersRepository.ChangeUserCardType(u.Card, UserCardType.GuestCard, AssignedStatus.DeactivatedProgrammed);
                                }

                                // The sequence advances only when a user was actually created.
                                guestCardId++;
                            }
                            else
                            {
                                // The user's current groups are read at the date of their current
                                // revision. This room's group is then appended and the whole list
                                // is written back.
                                AccessRevision userRevision = AccessRevisionsRepository.GetCurrentByUserId(check.Id, DateTime.Now);
                                var oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(check.Id, gc.Card, userRevision.RevisionDate);

                                var newGroups = new List<AccessesCollection>(oldGroups);

                                newGroups.Add(group);
                                UsersRepository.Update(check, newGroups.Select(ng => ng.Id).ToList());
                            }
                        }
                    }

                    // Without a group the list is empty, so the removal loop below deletes
                    // nothing.
                    var currentGroupAccesses = group != null ? AccessGroupsRepository.GetAccessesForGroup(group.Id, DateTime.Now) : new List<Domain.Access>();

                    // Remove deleted passages accesses
                    foreach(var place in placesToRemove)
                    {
                        // For every unlinked common place, the group's accesses on that place's
                        // Passage sub-places are deleted, and the local list is kept in step with
                        // them.
                        Place p = PlacesRepository.GetPlace(place);

                        foreach(var passage in p.Places.Where(pl => pl.Type == PlaceTypes.Passage))
                        {
                            var accessesToRemove = currentGroupAccesses.Where(cga => cga.PlaceId == passage.Id).ToList();

                            foreach(var remove in accessesToRemove)
                            {
                                currentGroupAccesses.Remove(remove);
                                AccessGroupsRepository.DeleteAccess(remove);
                            }
                        }
                    }

                    // The timetable found by name is the one the new-kit branch creates for the
                    // first room that gets accesses.
                    var timetableId = TimetablesRepository.All().FirstOrDefault(tt => tt.Name == "HotelRoomTimetable").Id;

                    // Add new passages to accesses
                    foreach (var place in placesToAdd)
                    {
                        // Accesses need a group, so without one no passage of the added places is
                        // granted.
                        if (group == null) break;
                        Place p = PlacesRepository.GetPlace(place);

                        foreach(var passage in p.Places.Where(pl => pl.Type == PlaceTypes.Passage))
                        {
                            // Each passage of a newly linked common place gets an open access
                            // under the room group, with the revision found above (0 when the
                            // group had no current revision).
                            Domain.Access newAccess = new Domain.Access()
                            {
                                AccessGroup = group.Id,
                                AccessRevisionId = revision,
                                Action = 1, // open
                                TimetableId = timetableId,
                                PlaceId = passage.Id
                            };

                            AccessGroupsRepository.AddAccess(newAccess);
                        }
                    }
                }
                else
                {

                    // New-kit branch: the kit is chosen by id from PelmeRiaKits.FentevoHotelKits.
                    int HotelKitId = request.HotelKitId;
                    HardwareKits kit = PelmeRia.PelmeRiaKits.FentevoHotelKits.FirstOrDefault(jhk => jhk.Id == HotelKitId);

                    if (kit != null)
                    {
                        // See if hotel kit needs a Protocol V8 master reader (will be in KitDevices)
                        bool hasProtocolDevices = false;

                        // Only a kit device whose descriptor has ControllerType V8 sets
                        // hasProtocolDevices. Devices without a descriptor are ignored here.
                        if (kit.KitDevices != null)
                        {
                            foreach (var hkd in kit.KitDevices)
                            {
                                if (hkd.ComNameDesc != null && hkd.ComNameDesc.ControllerType == ControllerType.V8)
                                {
                                    hasProtocolDevices = true;
                                    break;
                                }
                            }
                        }
                        // This list stays empty unless protocol devices are searched for. The
                        // reader loop then uses address 1 for protocol readers.
                        List<PelmeRiaDiscoveryController> devices = new List<PelmeRiaDiscoveryController>();

                        // search for connected  protocol devices
                        var findControllersCommLine = new PelmeRiaDiscoveryCommunicationLine();
                        findControllersCommLine.Transport = CommType.ETHERNET;
                        findControllersCommLine.IP = request.CommunicationLineAddress;
                        findControllersCommLine.Port = 1001;
                        findControllersCommLine.Timeout = 500;
                        // The controller address is cast to byte, so only its low byte is sent,
                        // e.g. 257 becomes 1.
                        findControllersCommLine.Address = (byte)request.ControllerAddress;
                        findControllersCommLine.Protocol = CommunicationProtocol.V9;

                        if (hasProtocolDevices)
                        {
                            // With the NET bus, discovery lists the devices behind the controller.
                            // The number of V8 devices found must reach the number of all kit
                            // devices. For example, two kit devices and one V8 found returns -3.
                            findControllersCommLine.Bus = CommunicationBus.NET;

                            devices = HardwareManager.Instance.FENVIRO.FindControllers(findControllersCommLine);

                            if (devices.Count(d => d.Type == ControllerType.V8) < kit.KitDevices.Count)
                            {
                                result.Status = -3;
                                result.Message = "No protocol readers found on controller !";
                                return result;
                            }
                        }
                        else
                        {

                            // With no bus, discovery only checks that the main controller answers
                            // on the line. An empty result returns -5.
                            findControllersCommLine.Bus = CommunicationBus.NONE;

                            var mainDevice = HardwareManager.Instance.FENVIRO.FindControllers(findControllersCommLine);
                            if (mainDevice.Count == 0)
                            {
                                result.Status = -5;
                                result.Message = "Controller not found on defined line";
                                return result;

                            }
                        }

                        // A new embedded line is created only when no existing line already has
                        // this Host. Otherwise the method returns -1 before any repository write
                        // is made.
                        if (request.IsEmbeadedCommunication && !string.IsNullOrEmpty(request.CommunicationLineAddress.Trim()))
                        {
                            if (!string.IsNullOrEmpty(request.CommunicationLineAddress.Trim()) && isCommunicationLineAvailable(request.CommunicationLineAddress))
                            {
                                // Besides protocol, host and the embedded flag, the new line
                                // stores Port "1001", the same port used for discovery above.
                                Communication line = HardwareRepository.AddCommunicationLine("TcpIp " + request.CommunicationLineAddress, CommType.ETHERNET);

                                List<string> Keywords = new List<string>();
                                Keywords.Add("Protocol");
                                Keywords.Add("Host");
                                Keywords.Add("HasEmbeadedCommunication");
                                Keywords.Add("Port");

                                List<string> Values = new List<string>();
                                Values.Add("V9");
                                Values.Add(request.CommunicationLineAddress);
                                Values.Add("true");
                                Values.Add("1001");

                                HardwareRepository.UpdateCommunicationParameters(line.Id, Keywords, Values);

                                // The new line becomes the parent of the controller created next.
                                // Without embedded communication, the request's existing line id
                                // is used as it stands.
                                request.CommunicationLineId = line.Id;
                            }
                            else
                            {
                                result.Message = "CommunicationLine address is empty or already exists !";
                                result.Status = -1;
                                return result;
                            }

                        }

                        // CN354 is the type used when the kit defines no master controller.
                        ControllerType type = ControllerType.CN354;

                        if (kit.MasterCtrl != null)
                        {
                            type = kit.MasterCtrl.ComNameDesc.ControllerType;
                        }

                        List<ControllerParameter> controllerParameters = new List<ControllerParameter>();
                        // The empty parameter list is passed again to UpdateControllerParameters
                        // below, together with the full keyword and value lists.
                        controller = HardwareRepository.AddController(request.CommunicationLineId, kit.Name, type, controllerParameters);

                        // get default values for controller properties
                        var defaultParams = HardwareDefaultsRepository.GetDefaultControllerParameters(controller.Id, type, false);

                        // The defaults are split into parallel keyword and value lists. Every
                        // later edit either replaces a value at a keyword's index or appends to
                        // both lists, so the pairs stay aligned.
                        List<string> keywords = defaultParams.Select(dp => dp.Keyword).ToList();
                        List<string> values = defaultParams.Select(dp => dp.Value).ToList();

                        // The place is saved first because the hotel room record needs p.Id. It is
                        // updated again once the hotel room id is known.
                        Place p = new Place();
                        p.Name = request.LocationName;
                        p.Type = PlaceTypes.Room;
                        p.isHotelRoom = true;
                        p.HotelKitId = HotelKitId;
                        p.IsCommonHotelLocation = request.IsCommonAccess;
                        PlacesRepository.Add(p);

                        int hotelRoomId = 0;

                        // A common-access location gets no hotel room record and no common places,
                        // and its HotelRoomId stays 0. A normal room links each requested common
                        // place, and the ids are queued so those controllers are flagged later.
                        if (!request.IsCommonAccess)
                        {
                            HotelRoom hr = new HotelRoom()
                            {
                                Name = request.LocationName,
                                PlaceId = p.Id
                            };
                            HotelRoomRepository.SaveHotelRoomDescription(hr);

                            hotelRoomId = hr.Id;

                            foreach (var commonPlace in request.CommonPlaceIds)
                            {
                                placesToAdd.Add(commonPlace);
                                HotelRoomRepository.AddCommonPlaceToHotelRoom(hotelRoomId, commonPlace);
                            }
                        }

                        p.HotelRoomId = hotelRoomId;
                        p.HotelRoomName = request.LocationName;

                        PlacesRepository.UpdatePlace(p);

                        // The controller's default address is replaced with the requested one.
                        int AddressIndex = keywords.IndexOf("Address");
                        values[AddressIndex] = request.ControllerAddress.ToString();

                        // "Place" ties the controller to the new room place. It is overwritten if
                        // the defaults contain it and appended otherwise, and the edit and remove
                        // methods read it back.
                        int PlaceIndex = keywords.IndexOf("Place");
                        if (PlaceIndex >= 0)
                        {
                            values[PlaceIndex] = p.Id.ToString();
                        }
                        else
                        {
                            keywords.Add("Place");
                            values.Add(p.Id.ToString());
                        }

                        // Only a master controller with the Power case type, the CN354 family and
                        // the CN354 type gets the three extra parameters.
                        if (kit.MasterCtrl != null)
                        {
                            // special case for controller that has power reader build - it needs shorted time last card
                            // for reader access door config, 
                            // also needs added "time for power" 
                            if (kit.MasterCtrl.ComNameDesc.CommercialType == CnCaseType.Power
                                 && kit.MasterCtrl.ComNameDesc.CommercialFamily == CnCommercialFamilies.CN354
                                 && kit.MasterCtrl.ComNameDesc.ControllerType == ControllerType.CN354
                                )
                            {
                                keywords.Add("DeviceSubtype");
                                values.Add("2");
                                keywords.Add("TimeLastCard");
                                values.Add("1");
                                keywords.Add("TimeEnergyFor");
                                values.Add("4");
                            }
                        }

                         
                        // All parameters, defaults and overrides alike, are written to the new
                        // controller in one call.
                        HardwareRepository.UpdateControllerParameters(controller.Id, keywords, values, false, controllerParameters);

                        // Place readers on controller
                        List<ConnectedPassage> passagesToConnect = new List<ConnectedPassage>();

                        // The reader count comes from the master controller's descriptor, or from
                        // the repository when the kit has no master.
                        int MaxReaders = kit.MasterCtrl != null
                                            ? kit.MasterCtrl.ComNameDesc.MaxReaders
                                            : HardwareRepository.GetControllerMaxReaders(controller);

                        // Each reader number from 1 to MaxReaders gets a passage named after the
                        // location, e.g. "Room 12 - 2". A number listed in KitDevices gets a V9
                        // protocol credential reader with Bluetooth, and any other number gets a
                        // wired reader.
                        for (int i = 1; i <= MaxReaders; i++)
                        {
                            ConnectedPassage pass = new ConnectedPassage();

                            if (kit.KitDevices != null && kit.KitDevices.Where(kd => kd.ReaderNo == i).ToList().Count > 0)
                            {
                                var readerToAdd = kit.KitDevices.Where(kd => kd.ReaderNo == i).FirstOrDefault();

                                pass.PassageAdd = true;
                                pass.ReaderNumber = i;
                                pass.ReaderType = ReaderType.PROTOCOL_V9_CREDENTIAL_READER;
                                pass.ReaderDirection = ReaderDirection.BOTH;
                                pass.ReaderDoor = i;
                                pass.ReaderInput = -1;
                                pass.ReaderName = request.LocationName + " - " + i;
                                pass.PassageName = request.LocationName + " - " + i;

                                // See if there is a protocol reader
                                int controllerAddress = 1;
                                if (devices != null)
                                {
                                    // Every protocol reader takes the address of the first V8
                                    // device found, or 1 if none was found. The Bluetooth name
                                    // follows it, e.g. "FentevoBT1".
                                    var protoDev = devices.Where(d => d.Type == ControllerType.V8).FirstOrDefault();
                                    if (protoDev != null)
                                        controllerAddress = protoDev.Address;
                                }

                                pass.hasBluetooth = true;
                                pass.BluetoothDeviceName = "FentevoBT" + controllerAddress;
                                pass.ReaderAddress = controllerAddress;
                            }
                            else
                            {
                                pass.PassageAdd = true;
                                pass.ReaderNumber = i;
                                pass.ReaderType = ReaderType.WIRE_NO_LED_NO_CURRENT;
                                pass.ReaderDirection = ReaderDirection.BOTH;
                                pass.ReaderDoor = i;
                                pass.ReaderInput = -1;
                                pass.ReaderName = request.LocationName + " - " + i;
                                pass.PassageName = request.LocationName + " - " + i;

                                // On kit1 and kit2, wired reader 1 also gets Bluetooth, named
                                // after the controller address.
                                if ((kit == PelmeRiaKits.kit1 || kit == PelmeRiaKits.kit2) && i == 1)
                                {
                                    pass.hasBluetooth = true;
                                    pass.BluetoothDeviceName = "FentevoBT" + request.ControllerAddress;
                                }
                            }

                            passagesToConnect.Add(pass);

                        }

                        // The passages are created and linked to the controller here. The access
                        // loop below grants accesses on them.
                        HardwareService.ConnectReadersWithPassages(controller, passagesToConnect, true);

                        // Add access for hotel room
                        DateTime currentTime = DateTime.Now;

                        // The group name uses the room place id, which is the name the edit branch
                        // and GetHotelRoomPermanentAccesses look up.
                        string groupName = "HotelRoomGroup" + p.Id;
                        var groupAccess = AccessGroupsRepository.Add(groupName, AccessCollectionType.DIRECT, 0, 0);

                        var revision = AccessRevisionsRepository.GetCurrentByGroupId(groupAccess.Id, currentTime)?.Id ?? 0;
                        // Accesses are added only when the new group has a current revision.
                        // Otherwise the group exists with no accesses, and the guest cards below
                        // are still added to it.
                        if (revision > 0)
                        {
                            int timetableId = 0;

                            // The shared timetable and its interval are created on first use and
                            // reused by every later room.
                            Timetable AccessTimetable = TimetablesRepository.All().FirstOrDefault(tt => tt.Name == "HotelRoomTimetable");

                            if (AccessTimetable == null)
                            {
                                int intervalId = 0;
                                Interval alwaysAccess = TimetablesRepository.GetAllIntervals().FirstOrDefault(i => i.Name == "HotelRoomInterval");

                                if (alwaysAccess == null)
                                {
                                    // An access interval on every weekday and holiday gives
                                    // round-the-clock access. Its 0/0 minutes are not used for
                                    // timing.
                                    Interval hotelAlwaysAccess = new Interval()
                                    {
                                        StartMin = 0,
                                        StopMin = 0,
                                        Name = "HotelRoomInterval",
                                        Memo = "HotelRoomInterval",
                                        Monday = true,
                                        Tuesday = true,
                                        Wednesday = true,
                                        Thursday = true,
                                        Friday = true,
                                        Saturday = true,
                                        Sunday = true,
                                        Holiday = true,
                                        IntervalTypeId = 8 // IntervalTypes.Access
                                    };

                                    intervalId = TimetablesRepository.CreateInterval(0, hotelAlwaysAccess);
                                }
                                else
                                {
                                    intervalId = alwaysAccess.Id;
                                }
                                Timetable accessTimetable = new Timetable()
                                {
                                    Name = "HotelRoomTimetable",
                                    Memo = "HotelRoomTimetable",
                                    Type = Timetable.TimetableType.TYPE_ACCESS
                                };

                                // Save returns the new timetable's id. The interval is then
                                // attached at position 0.
                                timetableId = TimetablesRepository.Save(accessTimetable);

                                TimetablesRepository.AddIntervalToTimetable(timetableId, intervalId, 0);
                            }
                            else
                            {
                                timetableId = AccessTimetable.Id;
                            }

                            // The new place is re-read after the structure is rebuilt, instead of
                            // using p, whose Places list is never filled by this method.
                            PlacesRepository.GetStructuredPlaces();
                            Place newPlace = PlacesRepository.GetPlace(p.Id);

                            // The room group gets an open access on every passage of the room and
                            // on every passage of each requested common place.
                            foreach(var subPlace in newPlace.Places.Where(pl => pl.Type == PlaceTypes.Passage))
                            {
                                Domain.Access newAccess = new Domain.Access()
                                {
                                    AccessGroup = groupAccess.Id,
                                    AccessRevisionId = revision,
                                    Action = 1, // open
                                    TimetableId = timetableId,
                                    PlaceId = subPlace.Id
                                };

                                AccessGroupsRepository.AddAccess(newAccess);
                            }

                            if (request.CommonPlaceIds.Count > 0)
                            {
                                foreach (var commonPlaceId in request.CommonPlaceIds)
                                {
                                    var plc = PlacesRepository.GetPlace(commonPlaceId);
                                    foreach (var subplace in plc.Places.Where(spl => spl.Type == PlaceTypes.Passage))
                                    {
                                        Domain.Access newAccess = new Domain.Access()
                                        {
                                            AccessGroup = groupAccess.Id,
                                            AccessRevisionId = revision,
                                            Action = 1, // open
                                            TimetableId = timetableId,
                                            PlaceId = subplace.Id
                                        };

                                        AccessGroupsRepository.AddAccess(newAccess);
                                    }
                                }
                            }
                        }

                        // A new room numbers its guest users from 1. Every request card is
                        // considered, and GuestCardId is not checked in this branch.
                        int guestCardId = 1;

                        // Empty card numbers are skipped. Unknown cards create a guest user in the
                        // room group, and known cards only gain the group.
                        foreach (var gc in request.GuestCards)
                        {
                            if (string.IsNullOrEmpty(gc.Card)) { continue; }

                            var check = UsersRepository.FindByCardNumber(gc.Card);
                            if (check == null)
                            {
                                // This will be a guest card user
                                User u = new User()
                                {
                                    Lastname = "Access" + request.LocationName,
                                    Firstname = guestCardId.ToString(),
                                    Card = gc.Card,
                                    UseKeypad = gc.CardType == GuestCardTypes.Keypad,
                                    CardType = UserCardType.GuestCard
                                };

                                UsersRepository.Add(u, new List<int>() { groupAccess.Id });
                                if (UsersRepository.IsUserCardAlreadyPresent(u.Card))
                                {
                                    UsersRepository.ChangeUserCardType(u.Card, UserCardType.GuestCard, AssignedStatus.DeactivatedProgrammed);
                                }

                                guestCardId++;
                            }
                            else
                            {
                                // User has card on another room - add access
                                AccessRevision userRevision = AccessRevisionsRepository.GetCurrentByUserId(check.Id, DateTime.Now);
                                var oldGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(check.Id, gc.Card, userRevision.RevisionDate);

                                var newGroups = new List<AccessesCollection>(oldGroups);

                                newGroups.Add(groupAccess);
                                UsersRepository.Update(check, newGroups.Select(ng => ng.Id).ToList());
                            }
                        }
                    }
                }

                // The controller is saved only when the flag actually changes from false to true.
                if (controller != null)
                {
                    if (!controller.NeedTableSend)
                    {
                        controller.NeedTableSend = true;
                        FentevoObjectCollection<Controller>.Save(controller);
                    }
                }

                // Union removes duplicate ids. Each common place whose links changed or stayed has
                // its controller flagged, and places with no controller are skipped.
                foreach (var placeId in existingPlaces.Union(placesToRemove).Union(placesToAdd))
                {
                    var commonController = HardwareRepository.GetControllerForPlace(placeId);

                    if (commonController == null) continue;

                    if (commonController.NeedTableSend) continue;
                    commonController.NeedTableSend = true;
                    FentevoObjectCollection<Controller>.Save(commonController);
                }

                // The place structure is rebuilt once more after all the changes above.
                PlacesRepository.GetStructuredPlaces();

                SaveTraceMessage(ServiceIds.HOTEL_ADD_EDIT_HOTEL_HARDWARE, TraceAction.ADD, typeof(Communication), 0, "Hotel kit hardware added");

            }

            // The controller is initialised after the lock is released, in both the edit and the
            // create case.
            if (controller != null)
                await HardwareManager.Instance.InitController(controller.Id);

            return result;
        }

        /// <summary>
        /// Remove whole kit with controller and room
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<HotelHardwareResponse> RemoveHotelRoomAndHardware(HotelHardwareRequest request)
        {
            // Removes one room: its hotel room or common-location links, its place, its controller
            // and, when the line was created as embedded, the line as well.
            HotelHardwareResponse result = new HotelHardwareResponse();

            using (LockManager.Locker.WriteLock())
            {
                Controller controllerToRemove = HardwareRepository.GetController(request.ControllerId);

                // The room place id comes from the controller's "Place" parameter. A value of 0
                // means no place is removed.
                int.TryParse(controllerToRemove.Parameters.FirstOrDefault(p => p.Keyword == "Place")?.Value, out int PlaceId);

                if (PlaceId > 0)
                {
                    Place room = PlacesRepository.GetPlace(PlaceId);

                    // A hotel room is deleted by its id. A common location is instead unlinked
                    // from every hotel room that uses it.
                    if (room.HotelRoomId > 0)
                    {

                        HotelRoomRepository.DeleteHotelRoom(room.HotelRoomId);
                    }
                    else if (room.IsCommonHotelLocation)
                    {
                        HotelRoomRepository.RemoveCommonRoomFromHotelRooms(room.Id);
                    }
                    PlacesRepository.RemovePlace(room);
                }

                HardwareRepository.DeleteController(controllerToRemove.Id);

                // The controller object read before deletion still holds Parent, so the line's
                // parameters can be read after the controller is gone.
                var commLineParams = HardwareRepository.ReadCommunicationParameters(controllerToRemove.Parent);

                bool hasEmbeadedComm = false;

                var param = commLineParams.Where(cl => cl.Keyword == "HasEmbeadedCommunication").FirstOrDefault();

                // A line counts as embedded only when its parameter is exactly "true". Such a line
                // is deleted together with its controller.
                if (param != null) hasEmbeadedComm = param.Value == "true";

                if (hasEmbeadedComm)
                {
                    HardwareRepository.DeleteCommunicationLine(controllerToRemove.Parent);
                }

                result.Message = "HOTEL ROOM REMOVED";

                SaveTraceMessage(ServiceIds.HOTEL_KIT_HARDWARE_REMOVE, TraceAction.DELETE, typeof(Controller), request.ControllerId, "Hotel kit removed");

            }

            // The removed controller's id is passed to the hardware manager after the lock is
            // released.
            await HardwareManager.Instance.InitController(request.ControllerId);

            return result;
        }

        /// <summary>
        /// Remove whole communication line with all kits and rooms
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task<HotelHardwareResponse> RemoveHotelCommunicationLine(HotelHardwareRequest request)
        {
            HotelHardwareResponse result = new HotelHardwareResponse();

            // A non-positive line id returns an empty result without taking the lock or
            // initialising anything.
            if(request.CommunicationLineId <= 0) return result;

            using (LockManager.Locker.WriteLock())
            {
                List<Controller> controllersOnLine = HardwareRepository.GetAllControllersOnCommunication(request.CommunicationLineId);

                if(controllersOnLine.Count > 0)
                {
                    foreach(var cont in controllersOnLine)
                    {
                        // Each controller is re-read by id to get its parameters. Rooms and places
                        // are removed per controller, and the line itself is deleted once
                        // afterwards.
                        Controller controllerToRemove = HardwareRepository.GetController(cont.Id);

                        int.TryParse(controllerToRemove.Parameters.FirstOrDefault(p => p.Keyword == "Place")?.Value, out int PlaceId);

                        if (PlaceId > 0)
                        {
                            Place room = PlacesRepository.GetPlace(PlaceId);

                            if (room.HotelRoomId > 0)
                            {
                                HotelRoomRepository.DeleteHotelRoom(room.HotelRoomId);
                            }
                            else if (room.IsCommonHotelLocation)
                            {
                                HotelRoomRepository.RemoveCommonRoomFromHotelRooms(room.Id);
                            }
                            PlacesRepository.RemovePlace(room);

                            SaveTraceMessage(ServiceIds.HOTEL_COMMUNICATION_LINE_REMOVE, TraceAction.DELETE, typeof(Controller), cont.Id, "Hotel kit and room removed");

                        }
                    }

                    // The message is set only when the line had controllers. An empty line is
                    // deleted with no message.
                    result.Message = "COMMUNICATION LINE REMOVED";
                }

                HardwareRepository.DeleteCommunicationLine(request.CommunicationLineId);

                SaveTraceMessage(ServiceIds.HOTEL_COMMUNICATION_LINE_REMOVE, TraceAction.DELETE, typeof(Communication), request.CommunicationLineId, "Removed communication line and all hotel kits on in");

            }

            // The communication line is initialised after the lock is released.
            await HardwareManager.Instance.InitCommunication(request.CommunicationLineId);

            return result;
        }

        public HotelHardwareResponse GetHotelRoomPermanentAccesses(HotelHardwareRequest request)
        {
            // This method only reads repositories, under the upgradable read lock.
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelHardwareResponse result = new HotelHardwareResponse();

                // Get room place - so that we can update passages
                Place p = PlacesRepository.GetPlace(request.PlaceId);

                // Find permanent guest group for this room
                var group = AccessGroupsRepository.GetAccessCollectionsByName("HotelRoomGroup" + p.Id).FirstOrDefault();

                if (group != null)
                {
                    List<User> users = UsersRepository.GetUsersForGroup(group.Id, DateTime.Now);

                    foreach(var u in users)
                    {
                        // GuestCardId carries the user id. AddUpdateHotelHardware matches these
                        // ids to decide which cards stay. RoomId is the room place id.
                        GuestCard gc = new GuestCard()
                        {
                            GuestCardId = u.Id,
                            CardType = u.UseKeypad ? GuestCardTypes.Keypad : GuestCardTypes.Card,
                            Card = u.Card,
                            RoomId = p.Id
                        };

                        result.GuestCards.Add(gc);
                    }
                }

                SaveTraceMessage(ServiceIds.HOTEL_GET_ROOM_PERMANENT_ACCESSES, TraceAction.READ, typeof(User), 0, "Got permanent users for hotel room");

                return result;
            }
        }

        public HotelReservationResponse FindCardOwnerIfActive(HotelReservationRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                HotelReservationResponse result = new HotelReservationResponse();

                // A request without cards returns -14.
                if (request.GuestCards == null || request.GuestCards.Count == 0)
                {
                    result.ClientMessage = new List<MessageToTranslate>() { new MessageToTranslate("No card entered for check", true) };
                    result.Status = -14;
                    return result;
                }

                // Only visitors active between today's midnight and the next midnight are checked.
                DateTime from = DateTime.Today;
                DateTime to = from.AddDays(1);

                List<ActiveVisitor> visitors = HotelGuestRepository.GetActiveVisitorsForPeriod(from, to, false);

                // Only the first card in the request is looked up.
                string checkableCard = request.GuestCards[0].Card;

                foreach(var av in visitors)
                {
                    var addCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);

                    // Only entries of type Card are compared, so a keypad entry with the same
                    // digits does not match.
                    if (addCards.Where(avc => avc.CardType == GuestCardTypes.Card).Select(avc => avc.Card).Contains(checkableCard))
                    {
                        // The first visitor found holding the card ends the search. The reply
                        // names the visitor and the reservation's first name, and the reservation
                        // may be null, in which case the name is left empty.
                        HotelReservation msgRes = HotelReservationRepository.GetHotelReservationById(av.ReservationId);

                        result.ClientMessage = new List<MessageToTranslate>();

                        // Translation keys are passed with false, while the card number, names and
                        // already translated text are passed with true.
                        result.AddMessagePart(new MessageToTranslate("mm_card", false));
                        result.AddMessagePart(new MessageToTranslate(checkableCard, true));
                        result.AddMessagePart(new MessageToTranslate("csm_is_already_used_by", false));
                        result.AddMessagePart(new MessageToTranslate(av.LastAndFirstName + ", ", true));
                        result.AddMessagePart(new MessageToTranslate(TranslationManager.Translate("hotel_reservation_name", "Reservation name", GetUsersLanguage()).ToLower(), true));
                        result.AddMessagePart(new MessageToTranslate(": " + msgRes?.Firstname, true));

                        result.SingleReservation = msgRes;
                        
                        return result;
                    }
                }

                // No active visitor holds the card, so the reply says it is not in use.
                result.ClientMessage = new List<MessageToTranslate>();
                result.AddMessagePart(new MessageToTranslate("mm_card", false));
                result.AddMessagePart(new MessageToTranslate(checkableCard, true));
                result.AddMessagePart(new MessageToTranslate(TranslationManager.Translate("csm_not_in_use", "Not in use", GetUsersLanguage()).ToLower(), true));

                return result;
            }
        }

        public async Task<HotelHardwareResponse> SetReaderProtocolAddress(HotelHardwareRequest request)
        {
            HotelHardwareResponse result = new HotelHardwareResponse();

            using (LockManager.Locker.WriteLock())
            {
                // An unknown controller returns -2 with its id in the message.
                var controller = HardwareRepository.GetControllerById(request.ControllerId);

                if(controller == null)
                {
                    result.Status = -2;
                    result.Message = "Controller with id: " + request.ControllerId + " was not found";

                    return result;
                }

                // With a reader number of 0 or less nothing changes, but the controller is still
                // initialised after the lock is released.
                if (request.ReaderNumber > 0)
                {
                    // Only V9 protocol credential readers carry a protocol address. A number that
                    // matches no such reader changes nothing.
                    List<Reader> readers = controller.Readers.Where(rdr => rdr.Type == ReaderType.PROTOCOL_V9_CREDENTIAL_READER).ToList();

                    if(readers.Count > 0)
                    {
                        Reader rdr = readers.FirstOrDefault(r => r.ReaderNumber == request.ReaderNumber);

                        if(rdr != null)
                        {
                            // The "Tag" values of every other protocol reader on this controller
                            // form the addresses that are in use. The reader being changed is
                            // excluded, so setting its current address again is allowed.
                            var existingAddresses = readers.Where(reader => !(reader.ReaderNumber == request.ReaderNumber)).SelectMany(reader => reader.Parameters).Where(rdrparams => rdrparams.Keyword.Equals("Tag")).Select(rdrparams => rdrparams.Value).ToList();
                           
                            if(existingAddresses.Contains(request.Address))
                            {
                                // A duplicate returns -4 with an untranslated message key.
                                result.Status = -4;
                                result.Message = "hw_protocol_reader_address_in_use";
                                result.Translated = false;

                                return result;
                            }

                            // The new address is written to the reader's "Tag" parameter, and the
                            // controller is flagged for a table send.
                            HardwareRepository.UpdateReaderParameter(rdr.Id, "Tag", request.Address);

                            if (!controller.NeedTableSend)
                            {
                                controller.NeedTableSend = true;
                                FentevoObjectCollection<Controller>.Save(controller);
                            }

                            SaveTraceMessage(ServiceIds.HOTEL_SET_READER_PROTOCOL_ADDRESS, TraceAction.MODIFY, typeof(Reader), rdr.Id, "Set protocol reader address to " + request.Address);

                        }
                    }
                }

            }

            await HardwareManager.Instance.InitController(request.ControllerId);

            return result;
        }

        private bool isCardAvailableInPeriod(string card, DateTime from, DateTime to, ActiveVisitor actV, HotelReservationGuest hGuest, out string name)
        {
            using (LockManager.Locker.ReadLock())
            {
                // name stays empty when the card is free. It receives the holder's name when the
                // method returns false.
                name = "";

                // Cards of the visitor and reservation guest passed in are collected so that a
                // match on one of their own cards is not reported as a conflict.
                List<string> selfCards = new List<string>();

                // Get Cards for ActiveVisitor
                if(actV != null)
                {
                    var addCards = HotelGuestRepository.GetAllCardsForGuest(actV.Id);

                    if(addCards.Count > 0)
                    {
                        selfCards.AddRange(addCards.Select(avc => avc.Card));
                    }
                }

                // Get cards for Reservation Guest
                if(hGuest != null)
                {
                    var guestCards = HotelReservationRepository.GetGuestCardsForReservationUser(hGuest.Id);
                    if(guestCards.Count > 0)
                    {
                        selfCards.AddRange(guestCards.Select(rgc => rgc.Card));
                    }
                }

                List<ActiveVisitorsAdditionalCards> existingCards = new List<ActiveVisitorsAdditionalCards>();

                // All cards of visitors active in the period are gathered first. The first match
                // that belongs to someone else returns false with that visitor's name.
                List<ActiveVisitor> checkInsInPeriod = HotelGuestRepository.GetActiveVisitorsForPeriod(from, to, false);

                foreach (var av in checkInsInPeriod)
                {
                    var visitorCards = HotelGuestRepository.GetAllCardsForGuest(av.Id);
                    existingCards.AddRange(visitorCards);
                }

                foreach (var card1 in existingCards)
                {
                    if (card1.Card == card)
                    {
                        if (!selfCards.Contains(card1.Card))
                        {
                            ActiveVisitor visitor = AddonFrontDeskRepository.GetActiveVisitor(card1.ActiveVisitorId);
                            name = visitor.LastAndFirstName;
                            return false;
                        }
                    }
                }

                // Reservation guests in the period are checked next, in the same way, and their
                // own cards are excluded by selfCards.
                List<HotelReservationGuestCards> resCards = new List<HotelReservationGuestCards>();
                List<HotelReservationGuest> resGuests = HotelReservationRepository.GetHotelReservationGuestsForPeriod(from, to);

                foreach (var rsG in resGuests)
                {
                    var guestResCards = HotelReservationRepository.GetGuestCardsForReservationUser(rsG.Id);
                    resCards.AddRange(guestResCards);
                }

                foreach (var rsCard in resCards)
                {
                    if (rsCard.Card == card)
                    {
                        if (!selfCards.Contains(rsCard.Card))
                        {
                            HotelReservationGuest resGuest = HotelReservationRepository.GetHotelReservationGuestById(rsCard.HotelReservationGuestId);
                            name = resGuest.LastAndFirstName;
                            return false;
                        }
                    }
                }

                // Neither an active visitor nor a reservation guest in the period holds the card.
                return true;
            }
        }

        /// <summary>
        /// The host is compared as an exact string, so whitespace or case differences count as
        /// different lines. No lock is taken here, and the caller in this file calls it while
        /// holding the write lock.
        /// </summary>
        private bool isCommunicationLineAvailable(string communicationLineAddress)
        {
            var accessableCommLines = HardwareRepository.GetAllCommunications();

            foreach(var line in accessableCommLines)
            {
                // A line without a Host parameter yields null, which differs from any address
                // passed in.
                if(line.Parameters.FirstOrDefault(p => p.Keyword == "Host")?.Value == communicationLineAddress)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
