/*
 * Stores, queries and links Place records, plus a few related records, through the generic
 * FentevoObjectCollection store and occasional SQL filters on the map classes. Creating a place
 * copies the input into a fresh object. Fields are copied only when their license is held, the
 * parent's type is checked, and after saving, hardware is told the database changed and a FIFO
 * slot is added when the type needs one. Tree helpers turn the flat Parent ids into each place's
 * Places list, and the recursive walks only see what has been put into that list. Other members
 * link places to readers, controllers and communications, resolve access-based location lists, and
 * manage event priorities and device status views.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.Domain.Shared.Fifo;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories;

/// <summary>
/// Every member is static and keeps no state of its own; all persistent state lives in the object
/// store, the maps and the other repositories called here.
/// </summary>
public class PlacesRepository
{
    /// <summary>
    /// Saves the object as given, with no license filtering, parent check or FIFO handling; the
    /// returned id is read from the object after Save.
    /// </summary>
    public static Int32 Add(Place p)
    {
        FentevoObjectCollection<Place>.Save(p);
        return p.Id;
    }

    /// <summary>
    /// An autoOpenId of 0 means no auto-open timetable. The caller's object is changed before it is
    /// handed to the copying overload.
    /// </summary>
    public static Int32 AddPlace(Place newPlace, Int32 parentId, Int32 autoOpenId)
    {
        newPlace.AutoOpen = autoOpenId != 0 ? new Timetable(autoOpenId) : null;

        newPlace.Parent = parentId;

        return AddPlace(newPlace);
    }

    /// <summary>
    /// Builds a new Place from the input's Name and copies fields onto it. Any field skipped by a
    /// license or flag check keeps the constructor's default. Returns the new id, or 0 when the
    /// parent's type does not allow this place's type.
    /// </summary>
    public static Int32 AddPlace(Place newPlace)
    {
        Place place = new Place(newPlace.Name);
        // Stays true unless the parent type check below fails.
        bool flag = true;
        place.Type = newPlace.Type;
        place.AutoOpen = newPlace.AutoOpen;
        place.RegionId = newPlace.RegionId;
        place.LocationTag = newPlace.LocationTag;
        place.hasExternalLcdMessages = newPlace.hasExternalLcdMessages;
        place.Hidden = newPlace.Hidden;

        // Each license-gated block copies its fields only when that license is held; otherwise the
        // input values are silently dropped.
        if (CodeksConfigManager.haveLicense(7, 1))
        {
            place.CameraUrl = newPlace.CameraUrl;
            place.CameraUsername = newPlace.CameraUsername;
            place.CameraPassword = newPlace.CameraPassword;
        }

        if (CodeksConfigManager.haveLicense(7, 4))
        {
            place.removeOnExit = newPlace.removeOnExit;
            place.IsFrontDeskLocation = newPlace.IsFrontDeskLocation;
        }

        if (CodeksConfigManager.haveLicense(7, 10))
        {
            place.isReservationLocation = newPlace.isReservationLocation;
            // Reservation tuning values are copied only for reservation locations, so other places
            // keep the defaults even if the input carried values.
            if (place.isReservationLocation)
            {
                place.reservationIntervalDuration = newPlace.reservationIntervalDuration;
                place.reservationMinIntervalCount = newPlace.reservationMinIntervalCount;
                place.reservationMinTimeBefore = newPlace.reservationMinTimeBefore;
                place.reservationMaxTimeBefore = newPlace.reservationMaxTimeBefore;
                place.reservationAction = newPlace.reservationAction;
            }
        }
        if (CodeksConfigManager.haveLicense(7, 12))
            place.Parking = newPlace.Parking;

        if (CodeksConfigManager.haveLicense(8, 5))
            place.isLunchLocation = newPlace.isLunchLocation;

        if (CodeksConfigManager.haveLicense(8, 6))
        {
            place.isHotelRoom = newPlace.isHotelRoom;
            place.IsHotelAdditionalService = newPlace.IsHotelAdditionalService;
            place.HotelAdditionalServiceGroupId = newPlace.HotelAdditionalServiceGroupId;
        }

        // This writes into the caller's object, forcing the input flag on when this license is
        // held, before the line below decides the stored value.
        if (CodeksConfigManager.haveLicense(6, 0))
        {
            newPlace.isTimeAttendance = true;
        }

        // Only passages keep the time-attendance flag. Example: a Passage input with the license
        // above held is stored with true; a Parking input is stored with false whatever it
        // carried.
        place.isTimeAttendance = newPlace.Type == PlaceTypes.Passage ? newPlace.isTimeAttendance : false;

        place.HasBluetooth = newPlace.HasBluetooth;
        place.BluetoothDeviceName = newPlace.BluetoothDeviceName;
        place.BluetoothMACAddress = newPlace.BluetoothMACAddress;
        place.HasWiFi = newPlace.HasWiFi;
        place.AllowedSSID = newPlace.AllowedSSID;
        place.ProtocolCardRecovery = newPlace.ProtocolCardRecovery;
        place.PlaceCode = newPlace.PlaceCode;
        place.AllowedIntervalDuration = newPlace.AllowedIntervalDuration;
        place.AllowedIntervalCount = newPlace.AllowedIntervalCount;
        place.PassageToPlaceId = newPlace.PassageToPlaceId;
        place.EnableSoftwareCounters = newPlace.EnableSoftwareCounters;
        place.HasExtendedKMFunctions = newPlace.HasExtendedKMFunctions;
        place.Parent = newPlace.Parent;

        // Geo fields are copied only when geolocation is enabled on the input, so a disabled input
        // never stores stale coordinates.
        if (newPlace.EnableGeoLocation)
        {
            place.EnableGeoLocation = newPlace.EnableGeoLocation;
            place.GeoLatitude = newPlace.GeoLatitude;
            place.GeoLongitude = newPlace.GeoLongitude;
            place.GeoRadius = newPlace.GeoRadius;
            place.GeoLocationLicense = newPlace.GeoLocationLicense;
            place.UnlimitedGeoLocation = newPlace.UnlimitedGeoLocation;
        }

        // Either of the two licenses is enough for this block.
        if (CodeksConfigManager.haveLicense(4, 0) || CodeksConfigManager.haveLicense(5, 0))
        {
            place.DeviceStatusViewId = newPlace.DeviceStatusViewId;
            place.IsAssemblyPoint = newPlace.IsAssemblyPoint;
        }

        if (CodeksConfigManager.haveLicense(8, 11))
        {
            place.IsWorkSchedulable = newPlace.IsWorkSchedulable;
        }

        // When the parent id is 0 or not found, GetPlace gives null and the type check is skipped,
        // so a place without a resolvable parent is always accepted.
        Place parent = GetPlace(place.Parent);
        if (parent != null)
        {
            if (!PlaceTypesList.IsAllowedParent(place.Type, parent.Type))
            {
                flag = false;
            }
        }

        if (flag)
        {
            // Save comes first because the FIFO slot below is keyed by place.Id.
            FentevoObjectCollection<Place>.Save(place);
            CodeksConfigManager.UpdateLastDbChangeForHardware();

            Place eventParent = GetPlace(place.Parent);
            // A passage directly under a Parking place that has extended KM functions gets a FIFO
            // slot just like a Fifo-type place; the same rule is applied in UpdatePlace.
            bool kmParkingPassage = place.Type == PlaceTypes.Passage && eventParent != null && eventParent.Type == PlaceTypes.Parking && eventParent.HasExtendedKMFunctions;
            if (place.Type == PlaceTypes.Fifo || kmParkingPassage)
            {
                FifoRepository.AddFifoSlot(place.Id);
            }

            return place.Id;
        }

        // 0 tells the caller the place was rejected and nothing was saved.
        return 0;
    }

    public static List<Place> All()
    {
        var places = FentevoObjectCollection<Place>.GetAll();

        return places;
    }

    /// <summary>
    /// Returns top-level places sorted by Position, each non-passage one carrying its direct
    /// children. A place counts as top-level when Parent is 0 or its parent id is not among the
    /// stored places, so orphans are promoted to roots.
    /// </summary>
    public static List<Place> GetStructuredPlaces()
    {
        List<Place> allPlaces = All();
        var ids = allPlaces.Select(p => p.Id).ToList();
        var structuredPlaces = new List<Place>();
        foreach (var p in allPlaces)
        {
            // Every place starts with an empty Places list, so passage roots end up with no
            // children.
            p.Places = new List<Place>();
            if (p.Parent == 0 || !ids.Contains(p.Parent))
                structuredPlaces.Add(p);
        }

        structuredPlaces = structuredPlaces.OrderBy(p => p.Position).ToList();

        foreach (var p in structuredPlaces)
        {
            if (p.Type != PlaceTypes.Passage)
            {
                // Type 0 asks FindSubPlaces for the direct children, which arrive with their own
                // subtrees already attached.
                p.Places = FindSubPlaces(p.Id, 0);
            }
        }

        return structuredPlaces;
    }

    /// <summary>
    /// Rebuilds the whole tree from a fresh read of all places and then answers for pid. With type
    /// 0 it returns pid's direct children, sorted by Position. With a positive type it returns
    /// matching places found by a depth-first search. It returns null when pid is not a stored
    /// place.
    /// </summary>
    public static List<Place> FindSubPlaces(Int32 pid, PlaceTypes type)
    {
        List<Place> allPlaces = FentevoObjectCollection<Place>.GetAll();
        var structuredPlaces = new List<Place>();
        var ppl = new Dictionary<int, Place>();
        foreach (var p in allPlaces)
        {
            // Indexing by id lets each child be attached in one pass, whatever order the records
            // arrive in.
            ppl[p.Id] = p;
            p.Places = new List<Place>();
            if (p.Parent == 0)
                structuredPlaces.Add(p);
        }

        foreach (var p in allPlaces)
        {
            // Places whose parent id is 0 or missing are not attached to anything.
            if (p.Parent > 0 && ppl.ContainsKey(p.Parent))
            {
                ppl[p.Parent].Places.Add(p);
            }
        }

        foreach (var p in ppl)
        {
            // Sorting each children list by Position fixes display order. Example: children 7 at
            // Position 2 and 9 at Position 1 come out as [9, 7].
            p.Value.Places = p.Value.Places.OrderBy(p => p.Position).ToList();
        }

        if (ppl.ContainsKey(pid))
        {
            // Enum values are compared as numbers here, so only types above 0 trigger the filtered
            // search.
            if (type > 0)
                return _FindSubPlaces(ppl[pid], type);
            else
                return ppl[pid].Places;
        }

        return null;
    }

    /// <summary>
    /// Depth-first search over the filled Places lists. A matching place is returned without
    /// searching below it, so nested matches under a match are not collected. The starting place
    /// itself is returned alone when it matches.
    /// </summary>
    private static List<Place> _FindSubPlaces(Place p, PlaceTypes type)
    {
        var result = new List<Place>();

        // If the place has the requested type, add it to the list
        if (p.Type == type)
        {
            result.Add(p);
            return result;
        }

        // Check if it has any places
        if (p.Places != null)
        {

            // Loop places
            foreach (var subplace in p.Places)
            {
                // For each place returned...
                result.AddRange(_FindSubPlaces(subplace, type));
            }
        }

        return result;
    }

    // Gets all subplaces
    public static List<int> GetSubplacesIds(Place p)
    {
        var ids = new List<int>();
        ids.Add(p.Id);
        // Check if it has any places
        if (p.Places != null)
        {
            // Loop places
            foreach (var subplace in p.Places)
            {
                // For each place returned...
                ids.AddRange(GetSubplacesIds(subplace));
            }
        }
        return ids;
    }

    // Get all the locations a group has acccess to
    public static List<Place> GetGroupLocations(int groupId, DateTime revisionDate)
    {
        List<Place> locations = new List<Place>();
        var groupaccesses = AccessGroupsRepository.GetAccessesForGroup(groupId, revisionDate);
        foreach (var access in groupaccesses)
        {
            if (access.Place == 0)
            {
                // global access... locations are irrelevant
                continue;
            }
            var location = GetPlace(access.Place);
            if (location == null)
            {
                // weird limit...
                continue;
            }
            locations.Add(location);
        }

        return locations.Distinct().ToList();
    }

    // Get all the locations a user has access to
    public static List<Place> GetTAUserLocations(int userId, DateTime revisionDate)
    {
        List<int> placeIds = GetTAPlaceIds();
        var locations = GetUserLocations(userId, revisionDate, placeIds);
        return locations;
    }

    /// <summary>
    /// Place 0 is excluded and ids are deduplicated before lookup, so each existing place appears
    /// once. A null placeIds is passed straight to the access query.
    /// </summary>
    public static List<Place> GetUserLocations(int userId, DateTime revisionDate, List<int> placeIds = null)
    {
        List<Place> locations = new List<Place>();
        var useraccesses = AccessGroupsRepository.GetAccessesForUser(userId, null, revisionDate, placeIds);
        foreach (int placeId in useraccesses.Where(a => a.Place > 0).Select(a => a.Place).Distinct().ToList())
        {
            var location = GetPlace(placeId);
            if (location == null)
            {
                // weird limit...
                continue;
            }
            locations.Add(location);
        }

        return locations;
    }

    /// <summary>
    /// Reads directly through PlaceMap with an SQL filter for non-deleted reservation places. Each
    /// returned object has Name replaced by its full name from GetFullName.
    /// </summary>
    public static List<Place> GetReservationLocations()
    {
        var ss = "WHERE Deleted = 0 AND isReservationLocation = 1";
        List<Place> places = PlaceMap.SelectAllWhere(ss);
        places = places.Select(p =>
        {
            p.Name = p.GetFullName();
            return p;
        }).ToList();
        return places;
    }

    /// <summary>
    /// Takes place ids from the user's current accesses. With none, it returns an empty list
    /// without querying. Otherwise the ids are joined into an SQL IN list, where duplicates are
    /// harmless.
    /// </summary>
    public static List<Place> GetReservationLocationsForUser(Int32 userId)
    {
        var places = new List<Place>();
        var accesses = AccessGroupsRepository.GetAccessesForUser(userId, null, DateTime.Now);
        var availPlacesIds = accesses.Select(a => a.PlaceId).ToList();
        if (availPlacesIds.Count > 0)
        {
            var ss = "WHERE Deleted = 0 AND isReservationLocation = 1 AND Id IN (" + String.Join(", ", availPlacesIds) + ")";
            places = PlaceMap.SelectAllWhere(ss).Select(p =>
            {
                p.Name = p.GetFullName();
                return p;
            }).ToList();
        }
        return places;
    }

    /// <summary>
    /// Pushes the place's time-attendance flag onto its connected reader, loading the reader when
    /// none is passed. Then it removes the FIFO slot when the place no longer qualifies, or adds
    /// one when it does, saves the place and signals hardware. It always returns true.
    /// </summary>
    public static bool UpdatePlace(Place place, Reader reader = null)
    {
        if (place.ConnectedReader > 0)
        {
            if (reader == null)
            {
                reader = HardwareRepository.GetReader(place.ConnectedReader);
            }
            if (reader != null)
            {
                reader.isTimeAttendance = place.isTimeAttendance;
                HardwareRepository.UpdateReader(reader);
            }
        }

        // The parent is read from the store, so the FIFO rule uses whatever parent the stored
        // record currently has.
        Place parent = GetPlace(place.Parent);
        bool kmParkingPassage = place.Type == PlaceTypes.Passage && parent != null && parent.Type == PlaceTypes.Parking && parent.HasExtendedKMFunctions;
        if (place.Type != PlaceTypes.Fifo && !kmParkingPassage)
        {
            var epd = FifoRepository.GetSlotByPlaceId(place.Id);
            if (epd != null)
            {
                FifoRepository.DeleteFifoSlot(epd);
            }
        }

        if (place.Type == PlaceTypes.Fifo || kmParkingPassage)
        {
            FifoRepository.AddFifoSlot(place.Id);
        }

        FentevoObjectCollection<Place>.Save(place);
        CodeksConfigManager.UpdateLastDbChangeForHardware();
        return true;
    }

    /// <summary>
    /// Reloads the place by id so the recursive delete works on the stored record, not the caller's
    /// copy; it always returns true.
    /// </summary>
    public static bool RemovePlace(Place place)
    {
        Console.WriteLine("Removing place " + place.Name);
        var p = FentevoObjectCollection<Place>.Get(place.Id);
        DeletePlaceAndChildren(p);
        return true;
    }

    /// <summary>
    /// Returns null when no place with that id is stored; callers throughout this class rely on
    /// that null.
    /// </summary>
    public static Place GetPlace(int id)
    {
        var place = FentevoObjectCollection<Place>.GetIfSet(id);
        return place;
    }

    /// <summary>
    /// Places with an empty tag are dropped first, so a null or empty locationTag never matches and
    /// yields null. The first match wins when tags repeat.
    /// </summary>
    public static Place GetPlaceByLocationTag(string locationTag)
    {
        var places = All().Where(p => !String.IsNullOrEmpty(p.LocationTag)).ToList();
        if (places != null && places.Count > 0)
        {
            return places.FirstOrDefault(p => p.LocationTag == locationTag);
        }
        return null;
    }

    /// <summary>
    /// Uses string equality, so a null placeCode matches the first place whose PlaceCode is also
    /// null.
    /// </summary>
    public static Place GetPlaceByCode(string placeCode)
    {
        return All().FirstOrDefault(p => p.PlaceCode == placeCode);
    }

    /// <summary>
    /// Moves a place under a new parent at the given position and renumbers siblings. It returns
    /// false when the place is missing or the parent type is not allowed. An unknown parent id
    /// leaves Parent set to 0.
    /// </summary>
    public static Boolean ChangePlaceParent(Int32 placeId, Int32 placeParentId, Int32 position)
    {
        Boolean Result = false;
        var p = FentevoObjectCollection<Place>.GetIfSet(placeId);
        if (p != null)
        {
            var previusParentId = p.Parent;

            var pp = FentevoObjectCollection<Place>.GetIfSet(placeParentId);
            if (pp == null || PlaceTypesList.IsAllowedParent(p.Type, pp.Type))
            {
                p.Parent = pp?.Id ?? 0;
                p.Position = position;
                //Ajustar posições dos que ficam para trás
                if (placeParentId != previusParentId)
                {
                    // Only when the parent changes, the old siblings are renumbered 0, 1, 2 in
                    // their existing order, closing the gap left by the moved place.
                    var placesToDescendOrder = FentevoObjectCollection<Place>.GetAll().Where(p => p.Id != placeId && p.Parent == previusParentId).OrderBy(p => p.Position).ToList();
                    var previuosOrder = 0;
                    foreach (var pplace in placesToDescendOrder)
                    {
                        pplace.Position = previuosOrder++;
                        FentevoObjectCollection<Place>.Save(pplace);
                    }
                }

                // ThenBy(Id != placeId) sorts the moved place first among equal positions.
                // Example: siblings X0, Y1, Z2 plus the moved place at 1 order as X, moved, Y, Z
                // and are renumbered 0 to 3.
                var newParentchildrens = FentevoObjectCollection<Place>.GetAll().Where(p => p.Parent == placeParentId).OrderBy(p => p.Position).ThenBy(p => p.Id != placeId).ToList();

                // Reorganizar todos os itens do novo pai, incluindo o que chegou, para organizar as duplicações.
                var stackOrder = 0;
                foreach (var pplace in newParentchildrens)
                {
                    pplace.Position = stackOrder++;
                    FentevoObjectCollection<Place>.Save(pplace);
                }
                Result = true;

            }

        }

        return Result;
    }

    /// <summary>
    /// Deletes the place, its FIFO slot (Fifo type only) and every access pointing at it, then
    /// frees its reader. It then recurses into children found by Parent id, signalling a hardware
    /// change at each level.
    /// </summary>
    public static void DeletePlaceAndChildren(Place p)
    {
        if (p.Type == PlaceTypes.Fifo)
        {
            var epd = FifoRepository.GetSlotByPlaceId(p.Id);
            if (epd != null)
            {
                FifoRepository.DeleteFifoSlot(epd);
            }
        }

        FentevoObjectCollection<Place>.Delete(p);

        // Accesses are removed with an SQL delete keyed on the place foreign key column.
        AccessMap.DeleteAllWhere("WHERE " + Access.FK_PLACE + " = " + p.Id.ToString());

        if (p.ConnectedReader != 0)
        {
            var reader = FentevoObjectCollection<Reader>.Get(p.ConnectedReader);
            if (reader != null)
            {
                // The freed reader loses both its place link and its time-attendance flag, and its
                // hardware change stamp is updated.
                reader.ConnectedPlace = 0;
                reader.isTimeAttendance = false;
                FentevoObjectCollection<Reader>.Save(reader);
                HardwareRepository.UpdateLastHardwareChange(reader.Id, 0, 0);
            }
        }

        List<Place> places = FentevoObjectCollection<Place>.GetByPropertyIfSet("Parent", p.Id);
        foreach (var place in places)
            DeletePlaceAndChildren(place);

        CodeksConfigManager.UpdateLastDbChangeForHardware();
    }

    /// <summary>
    /// Keeps the one-to-one link between places and readers in both directions. A placeId of 0
    /// disconnects the reader from every place. Otherwise both old links are cleared, then the
    /// reader and the place are linked to each other. It always returns true.
    /// </summary>
    public static bool UpdateReaders(int placeId, int readerId)
    {
        if (placeId == 0)
        {
            // Obter os places que contém o Reader que está a ser guardado
            var places = FentevoObjectCollection<Place>.GetByPropertyIfSet("ConnectedReader", readerId);

            foreach (var place in places)
            {
                place.ConnectedReader = 0;
                FentevoObjectCollection<Place>.Save(place);
            }

            // Get is used here without a null check, so the reader is expected to exist.
            var reader = FentevoObjectCollection<Reader>.Get(readerId);

            reader.ConnectedPlace = 0;
            reader.isTimeAttendance = false;
            FentevoObjectCollection<Reader>.Save(reader);
            HardwareRepository.UpdateLastHardwareChange(reader.Id, 0, 0);
        }
        else
        {
            // Obter os readers que contém o place que está a ser guardado
            var readers = FentevoObjectCollection<Reader>.GetByPropertyIfSet("ConnectedPlace", placeId);
            foreach (var reader in readers)
            {
                reader.ConnectedPlace = 0;
                FentevoObjectCollection<Reader>.Save(reader);
                HardwareRepository.UpdateLastHardwareChange(reader.Id, 0, 0);
            }

            // Obter os places que contém o Reader que está a ser guardado
            var places = FentevoObjectCollection<Place>.GetByPropertyIfSet("ConnectedReader", readerId);

            foreach (var place in places)
            {
                place.ConnectedReader = 0;
                FentevoObjectCollection<Place>.Save(place);
            }

            // Guardar nas propriedades dos readers o ID do place
            var r = FentevoObjectCollection<Reader>.Get(readerId);
            var p = FentevoObjectCollection<Place>.Get(placeId);

            r.ConnectedPlace = placeId;

            // Same rule as AddPlace: only a passage passes its time-attendance flag to the reader.
            r.isTimeAttendance = p.Type == PlaceTypes.Passage ? p.isTimeAttendance : false;

            FentevoObjectCollection<Reader>.Save(r);
            HardwareRepository.UpdateLastHardwareChange(r.Id, 0, 0);
            p.ConnectedReader = r.Id;
            FentevoObjectCollection<Place>.Save(p);
        }

        return true;
    }

    /// <summary>
    /// Root ids in Position order whose presence list from GetChildrenPlacesForPresence is
    /// non-empty.
    /// </summary>
    public static List<int> GetRootPlacesForPresence()
    {
        var result = new List<int>();
        var rootIds = All().Where(p => p.Parent == 0).OrderBy(p => p.Position).Select(p => p.Id).ToList();
        foreach (var rootId in rootIds)
        {
            if (GetChildrenPlacesForPresence([rootId]).Count > 0)
            {
                result.Add(rootId);
            }
        }
        return result;
    }

    /// <summary>
    /// For each id, it adds the place's id and then all its descendants flattened and sorted by
    /// Position across levels. Distinct keeps the first occurrence, so overlapping subtrees add
    /// nothing twice.
    /// </summary>
    public static List<int> GetChildrenPlacesForPresence(List<int> placeIds)
    {
        var result = new List<int>();
        foreach (var placeId in placeIds)
        {
            var place = GetPlace(placeId);
            var children = GetAllPlaceChildren(place);
            result.Add(place.Id);
            result.AddRange(children.OrderBy(p => p.Position).Select(p => p.Id).ToList());
        }
        return result.Distinct().ToList();
    }

    /// <summary>
    /// A place counts as configured for presence only when both an entry and an exit reader are
    /// found at or below it; null gives false.
    /// </summary>
    public static bool CheckPresenceConfigured(Place pl)
    {
        if (pl == null)
        { return false; }
        var entry = CheckEntryExit(pl, ReaderDirection.Entry);
        var exit = CheckEntryExit(pl, ReaderDirection.Exit);
        return entry && exit;
    }

    /// <summary>
    /// A passage checks its connected reader's Direction parameter, which must equal the enum's
    /// numeric value written as text. Any other place searches PlacesList recursively and stops at
    /// the first hit.
    /// </summary>
    private static bool CheckEntryExit(Place place, ReaderDirection direction)
    {
        if (place.Type == PlaceTypes.Passage)
        {
            var readerCfg = FentevoObjectCollection<Reader>.GetIfSet(place.ConnectedReader);
            if (readerCfg != null && readerCfg.GetParameterValue("Direction") == ((int)direction).ToString())
            {
                return true;
            }
        }
        else
        {
            foreach (var childPlace in place.PlacesList)
            {
                if (CheckEntryExit(childPlace, direction))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns null for an unknown place; otherwise it returns whatever HardwareRepository gives
    /// for the place's ConnectedReader id.
    /// </summary>
    public static Reader GetConnectedReader(Int32 placeId)
    {
        var place = GetPlace(placeId);
        if (place == null) return null;

        var reader = HardwareRepository.GetReader(place.ConnectedReader);
        return reader;
    }

    /// <summary>
    /// Inserts or updates the controller's "Place" parameter with the place id as text. A placeId
    /// of 0 is accepted and stores "0". A positive id must exist, and a negative id always gives
    /// false, as does an unknown controller.
    /// </summary>
    public static bool UpdateControllers(Int32 placeId, Int32 controllerId)
    {
        var response = false;
        Console.WriteLine("Setting controller to place");
        Place place = null;
        if (placeId > 0)
            place = FentevoObjectCollection<Place>.GetIfSet(placeId);
        if (placeId == 0 || place != null)
        {
            var controller = FentevoObjectCollection<Controller>.GetIfSet(controllerId);
            if (controller != null)
            {
                var controllerparameter = FentevoObjectCollection<ControllerParameter>.GetByPropertyIfSet("Parent", controllerId).FirstOrDefault(cp => cp.Keyword == "Place");
                if (controllerparameter == null)
                {
                    controllerparameter = new ControllerParameter(controllerId, "Place", placeId.ToString());
                }
                else
                {
                    controllerparameter.Value = placeId.ToString();
                }
                FentevoObjectCollection<ControllerParameter>.Save(controllerparameter);
                response = true;
            }
        }
        return response;
    }

    /// <summary>
    /// Same insert-or-update pattern as UpdateControllers, applied to the communication's "Place"
    /// parameter.
    /// </summary>
    public static bool UpdateCommunications(Int32 placeId, Int32 communicationId)
    {
        var response = false;
        Console.WriteLine("Setting communication to place");
        Place place = null;
        if (placeId > 0)
            place = FentevoObjectCollection<Place>.GetIfSet(placeId);
        if (placeId == 0 || place != null)
        {
            var commparam = FentevoObjectCollection<Communication>.GetIfSet(communicationId);
            if (commparam != null)
            {
                var communicationparameter = FentevoObjectCollection<CommunicationParameter>.GetByPropertyIfSet("Parent", communicationId).FirstOrDefault(cp => cp.Keyword == "Place");
                if (communicationparameter == null)
                {
                    communicationparameter = new CommunicationParameter(communicationId, "Place", placeId.ToString());
                }
                else
                {
                    communicationparameter.Value = placeId.ToString();
                }
                FentevoObjectCollection<CommunicationParameter>.Save(communicationparameter);
                response = true;
            }
        }
        return response;
    }

    /// <summary>
    /// Passage places that have a finger reader attached. With all false, only places whose
    /// reader's controller is in use are kept.
    /// </summary>
    public static List<Place> GetFingerEnrollmentPlaces(bool all)
    {
        var places = new List<Place>();
        foreach (var reader in HardwareRepository.GetReaders().Where(r => r.ConnectedPlaceId > 0 && r.IsFingerReader))
        {
            var place = GetPlace(reader.ConnectedPlaceId);
            if (place != null && place.Type == PlaceTypes.Passage)
            {
                var controller = HardwareRepository.GetControllerById(reader.Parent);
                if (controller != null && (all || controller.IsInUse))
                {
                    places.Add(place);
                }
            }
        }
        return places;
    }

    /// <summary>
    /// Gives an empty string, not null, when the place does not exist.
    /// </summary>
    public static String GetFullPlaceName(Int32 placeId)
    {
        var placeName = "";
        var place = GetPlace(placeId);
        if (place != null)
        {
            placeName = place.GetFullName();
        }
        return placeName;
    }

    public static List<Place> GetGeoLocations()
    {
        return FentevoObjectCollection<Place>.GetByPropertyIfSet(nameof(Place.EnableGeoLocation), true);
    }

    public static List<Place> GetPlaceByType(PlaceTypes type)
    {
        return FentevoObjectCollection<Place>.GetByPropertyIfSet(nameof(Place.Type), type);
    }

    /// <summary>
    /// Matches on AutoOpenId, so this finds places whose auto-open timetable has the given id.
    /// </summary>
    public static List<Place> GetPlaceByTimeTableId(Int32 timetableID)
    {
        return FentevoObjectCollection<Place>.GetByPropertyIfSet(nameof(Place.AutoOpenId), timetableID);

    }
    public static List<Place> GetPlaceByRegionId(Int32 regionId)
    {
        return FentevoObjectCollection<Place>.GetByPropertyIfSet(nameof(Place.RegionId), regionId);
    }

    /// <summary>
    /// Rebuilds the subtree under place from the given flat list, with children sorted by Position.
    /// It changes the objects in placeList in place and expects their Parent links to form a tree.
    /// </summary>
    public static Place BuildCorrentPlaceArchitecture(Place place, List<Place> placeList)
    {
        var ParentId = place.Id;
        var places = placeList.Where(pl => pl.Parent == ParentId).OrderBy(pl => pl.Position).ToList();
        place.Places = places;
        var correntPlaces = new List<Place>();

        foreach (var newPlace in place.Places)
        {
            var correntPlace = BuildCorrentPlaceArchitecture(newPlace, placeList);
            if (correntPlace != null)
                correntPlaces.Add(correntPlace);
        }

        place.Places = correntPlaces;

        return place;
    }

    /// Returns the list of passage locations id inside a location
    public static List<Int32> GetAllPassageIds(Int32 placeId = 0)
    {
        var result = new List<Int32>();

        if (placeId == 0)
        {
            var places = All();
            return places.Where(p => p.Type == PlaceTypes.Passage).Select(p => p.Id).ToList();
        }

        var place = GetPlace(placeId);

        if (place == null)
        {
            return result;
        }

        if (place.Type == PlaceTypes.Passage)
        {
            result.Add(place.Id);
            return result;
        }

        var subPlaces = GetAllPlaceChildren(place);

        return subPlaces.Where(p => p.Type == PlaceTypes.Passage).Select(p => p.Id).ToList();
    }

    /// <summary>
    /// The place's id followed by its ancestors up to the root. Example: 9 under 4 under 1 gives
    /// [9, 4, 1]. The walk stops at a missing parent or a repeated id, so a Parent cycle ends it.
    /// </summary>
    public static List<Int32> GetParentIds(Int32 placeId)
    {
        var result = new List<Int32>();
        var place = GetPlace(placeId);
        while (place != null && !result.Contains(place.Id))
        {
            result.Add(place.Id);
            place = GetPlace(place.Parent);
        }

        return result;
    }

    /// <summary>
    /// 0 is appended after the time-attendance ids; elsewhere in this class an access whose Place
    /// is 0 is the global one.
    /// </summary>
    public static List<Int32> GetTAPlaceIds()
    {
        var result = GetTAPlaces().Select(p => p.Id).ToList();
        result.Add(0);
        return result;
    }

    public static List<Place> GetTAPlaces()
    {
        var result = FentevoObjectCollection<Place>.GetByPropertyIfSet("isTimeAttendance", true);

        return result;
    }

    public static List<Place> GetWorkSchedulePlaces()
    {
        var result = FentevoObjectCollection<Place>.GetByPropertyIfSet("IsWorkSchedulable", true);
        return result;
    }

    /// <summary>
    /// Keeps the input order and any duplicates. Ids of unknown places are dropped because they are
    /// not in the type's id list.
    /// </summary>
    public static List<Int32> FilterPlacesByType(List<int> placeIds, PlaceTypes allowedType)
    {
        var PlaceIdsForType = All().Where(p => p.Type == allowedType).Select(p => p.Id).ToList();
        var FilteredPlaceIds = placeIds.Where(pi => PlaceIdsForType.Contains(pi)).ToList();
        return FilteredPlaceIds;
    }

    /// <summary>
    /// Passages are always excluded whatever their assembly-point flag. A null or empty input gives
    /// an empty list.
    /// </summary>
    public static List<Int32> FilterPlaceIdsByIsAssemblyPoint(List<Int32> placeIds, bool isAssemblyPoint)
    {
        var allPlaceIdsFiltered = new List<Int32>();

        if (placeIds != null && placeIds.Count > 0)
        {
            foreach (var pId in placeIds)
            {
                var place = PlacesRepository.GetPlace(pId);
                if (place.IsAssemblyPoint == isAssemblyPoint && place.Type != PlaceTypes.Passage)
                {
                    allPlaceIdsFiltered.Add(place.Id);
                }
            }
        }

        return allPlaceIdsFiltered;
    }

    /// <summary>
    /// Post-order list of every descendant, excluding the place itself; each place comes after its
    /// own children. Example: A with B (which has C) and D gives [C, B, D].
    /// </summary>
    public static List<Place> GetAllPlaceChildren(Place p)
    {
        List<Place> fullList = new List<Place>();
        foreach (var p2 in p.Places)
        {
            _GetAllPlaceChildren(p2, ref fullList);
        }
        return fullList;
    }

    private static void _GetAllPlaceChildren(Place p, ref List<Place> fullList)
    {
        if (p != null)
        {
            foreach (var p2 in p.Places)
            {
                _GetAllPlaceChildren(p2, ref fullList);
            }
            fullList.Add(p);
        }
    }

    /// <summary>
    /// Direct children only. A type cast to -1 returns the place's own Places list itself rather
    /// than a copy; any other type returns a filtered new list.
    /// </summary>
    public static List<Place> GetPlaceChildren(Place place, PlaceTypes type)
    {
        List<Place> children = new List<Place>();
        if (place.Places != null)
        {
            if ((int)type == -1)
            {
                children = place.Places;
            }
            else
            {
                children = place.Places.Where(p => p.Type == type).ToList();
            }
        }
        return children;
    }

    /// <summary>
    /// Walks up from the place's parent, never testing the place itself, and returns the first
    /// ancestor with an interval count or duration above 0. It returns null when the root is
    /// reached or a parent is missing.
    /// </summary>
    public static Place GetPlaceParentWithUseLimitation(int placeId)
    {
        var place = PlacesRepository.GetPlace(placeId);
        if (place == null)
        {
            return null;
        }

        do
        {
            place = PlacesRepository.GetPlace(place.Parent);
            if (place == null)
            {
                break;
            }
            if (place.AllowedIntervalCount > 0 || place.AllowedIntervalDuration > 0)
            {
                return place;
            }
        } while (place.Parent > 0);

        return null;
    }


    public static List<EventPriorityAtPlace> GetAllEventPriorities()
    {
        var eventPriorities = FentevoObjectCollection<EventPriorityAtPlace>.GetAll();
        return eventPriorities;
    }

    /// <summary>
    /// Disabled priorities are hidden, which is how RemoveEventPriorityAtPlace takes effect.
    /// </summary>
    public static List<EventPriorityAtPlace> GetEventPrioritiesAtPlace(int placeId)
    {
        List<EventPriorityAtPlace> eventPriorities = FentevoObjectCollection<EventPriorityAtPlace>.GetByPropertyIfSet(nameof(EventPriorityAtPlace.PlaceId), placeId);
        eventPriorities = eventPriorities.Where(p => p.Status == PriorityAtPlaceStatus.Enabled).ToList();
        return eventPriorities;
    }

    /// <summary>
    /// One priority per event type and place: an existing match lends its Id so Save updates it
    /// instead of adding a row. Saving always sets Enabled, so it also revives a removed one.
    /// </summary>
    public static int SaveEventPriorityAtPlace(EventPriorityAtPlace newEventPriorityAtPlace, int placeId)
    {
        var response = -1;
        newEventPriorityAtPlace.Status = PriorityAtPlaceStatus.Enabled;

        var eventPriorities = FentevoObjectCollection<EventPriorityAtPlace>.GetByPropertyIfSet(nameof(EventPriorityAtPlace.PlaceId), placeId);
        var eventPriority = eventPriorities.FirstOrDefault(ep => ep.EventTypeId == newEventPriorityAtPlace.EventTypeId);
        if (eventPriority != null)
        {
            newEventPriorityAtPlace.Id = eventPriority.Id;
        }

        response = FentevoObjectCollection<EventPriorityAtPlace>.Save(newEventPriorityAtPlace);

        return response;
    }

    /// <summary>
    /// Soft removal: the record stays stored with Disabled status and is returned to the caller.
    /// </summary>
    public static EventPriorityAtPlace RemoveEventPriorityAtPlace(int id)
    {
        var toRemove = FentevoObjectCollection<EventPriorityAtPlace>.GetOneByPropertyIfSet(nameof(EventPriorityAtPlace.Id), id);
        toRemove.Status = PriorityAtPlaceStatus.Disabled;
        FentevoObjectCollection<EventPriorityAtPlace>.Save(toRemove);
        return toRemove;
    }

    /// <summary>
    /// Each view is returned with its data rows attached from a per-view query.
    /// </summary>
    public static List<DeviceStatusView> GetDeviceStatusViews()
    {
        var views = FentevoObjectCollection<DeviceStatusView>.GetAll();
        foreach (var v in views)
            v.DeviceStatusViewDatas = GetDeviceStatusViewDatas(v.Id);
        return views;
    }

    /// <summary>
    /// A negative Id is clamped to 0 and the view is un-deleted. Its data rows are then fully
    /// replaced: old rows are deleted and each given row is saved as new, linked to view.Id as read
    /// after Save. Saving the same view twice therefore leaves one set of rows, not two.
    /// </summary>
    public static int SaveDeviceStatusView(DeviceStatusView view)
    {
        view.Id = Math.Max(view.Id, 0);
        view.Deleted = false;
        FentevoObjectCollection<DeviceStatusView>.Save(view);

        DeleteDeviceStatusViewData(view.Id);

        foreach (var data in view.DeviceStatusViewDatas)
        {
            data.Id = 0;
            data.Deleted = false;
            data.DeviceStatusViewId = view.Id;
            FentevoObjectCollection<DeviceStatusViewData>.Save(data);
        }

        return view.Id;
    }

    /// <summary>
    /// Deletes the view and its data rows, then resets DeviceStatusViewId to 0 on every place that
    /// pointed at it.
    /// </summary>
    public static void DeleteDeviceStatusView(int id)
    {
        var view = FentevoObjectCollection<DeviceStatusView>.Get(id);
        FentevoObjectCollection<DeviceStatusView>.Delete(view);

        DeleteDeviceStatusViewData(id);

        var places = FentevoObjectCollection<Place>.GetByPropertyIfSet("DeviceStatusViewId", id);
        foreach (var place in places)
        {
            place.DeviceStatusViewId = 0;
            FentevoObjectCollection<Place>.Save(place);
        }
    }

    private static List<DeviceStatusViewData> GetDeviceStatusViewDatas(int deviceStatusViewId)
    {
        var datas = FentevoObjectCollection<DeviceStatusViewData>.GetByPropertyIfSet("DeviceStatusViewId", deviceStatusViewId);

        return datas;
    }

    /// <summary>
    /// All rows of the view are deleted in one call to the collection's list overload of Delete.
    /// </summary>
    private static void DeleteDeviceStatusViewData(int deviceStatusViewId)
    {
        var datas = GetDeviceStatusViewDatas(deviceStatusViewId);
        FentevoObjectCollection<DeviceStatusViewData>.Delete(datas);
    }
}
