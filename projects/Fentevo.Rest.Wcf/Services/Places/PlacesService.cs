/*
 * Exposes the place hierarchy (the tree of places, with their hardware, lunch, hotel,
 * assembly-point and geo-location settings) as service operations on top of ServiceBase. Most
 * operations run under the shared LockManager lock, open a DAL connection and transaction, check
 * the caller's admin rights, call the repositories, write a trace entry and commit. A failed
 * rights check, a validation failure or an early error return exits before Commit is reached.
 * Admin reads and the add and re-parent operations rebuild the visible tree through
 * getPlacesForAdmin. Session users get their own tree from getPlacesForUser, and checkPlaceUpdate
 * validates both add and update requests before anything is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Web;
using System.Web.Hosting;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Application.Repositories;
using Fentevo.Rest.Shared.Responses;
using Fentevo.DAL;
using Fentevo.Application.Repositories.Lunch;
using Fentevo.Application.Managers;
using Fentevo.Domain.Lunch;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.Places
{
    /// <summary>
    /// Each public operation fills a response object and returns it, and it reports failures
    /// through Status, Message and ClientMessage instead of throwing. The Status values used here
    /// are 1 to 7, plus -1 and 6 on the device status view responses.
    /// </summary>
    public class PlacesService : ServiceBase, IPlacesService
    {
        /// <summary>
        /// Returns the place tree the current session may see. Admin sessions get the ACL-filtered
        /// admin tree, user sessions get the places they are currently assigned to, and any other
        /// session type gets an empty response.
        /// </summary>
        public PlacesServiceResponse Places()
        {
            // An upgradable read lock is enough because this path only reads. It still lets the
            // nested helpers take their own locks.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // The response is created before the try block so that the catch handler
                        // can still return it with an empty list.
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        try
                        {
                            if (this.sessionData.SessionType == FentevoLib.Definitions.SessionTypes.Admin)
                            {

                                // The admin passes if they hold READ on any one of these 14 menus
                                // (places, visitors, visits, time and attendance, patrols,
                                // control, roll calls, front desk, reservations, counters,
                                // attendance list, lunch live, fleet, hotel). The place list feeds
                                // all of those screens, so holding READ on any one of them is
                                // enough to load it.
                                List<AdminRight> placeRights = new List<AdminRight>();
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_PLACES.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_VISITORS.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_VISITS.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_TIME_AND_ATTENDANCE.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_PATROLS.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_CONTROL.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_ROLLCALLS.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_FRONT_DESK.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_RESERVATIONS.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_COUNTERS.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_ATTENDANCE_LIST.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_LUNCH_LIVE.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_FLEET_MANAGE.ToString()));
                                placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_HOTEL.ToString()));
                                // checkAdminAnyRights needs only one match in the list. Compare
                                // checkAdminAllRights, which UpdatePlace and RemovePlace use.
                                if (!checkAdminAnyRights(placeRights))
                                {
                                    // The error always names MENU_PLACES, even though any one of
                                    // the listed menus would have been enough.
                                    InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_PLACES.ToString());
                                    return response;
                                }
                                //get places where admin have read rights on places or any of subplaces
                                response.Places = getPlacesForAdmin();
                                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.PLACES, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Place), 0, "Got all places");
                            }
                            //for user get all places where the user is present
                            else if (sessionData.SessionType == FentevoLib.Definitions.SessionTypes.User)
                            {
                                response.Places = getPlacesForUser();
                                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.PLACES, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Place), 0, "Got all places");
                            }
                            else
                            {
                                //for other session types return an empty response
                                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.PLACES, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Place), 0, "Got all places");
                                // This path returns before Commit, so sessions that are neither
                                // admin nor user get an empty response with Places left unset, and
                                // their transaction is never committed.
                                return response;
                            }
                            // The commit runs only on the admin and user paths, after the place
                            // list has been built.
                            dbTransaction.Commit();
                        }
                        catch (CodeksACLException)
                        {
                            // If an ACL check inside the helpers throws CodeksACLException, the
                            // caller gets an empty list instead of an error, and Commit is
                            // skipped.
                            response.Places = new List<Domain.Place>();
                        }
                        return response;
                    }
                }
            }

        }

        /// <summary>
        /// Builds the tree an admin may see. A super-hero admin gets the full structured tree. Any
        /// other admin gets every place they hold LOCATION READ on, plus all ancestors of those
        /// places, so each allowed place can still be shown in its tree position.
        /// </summary>
        private List<Domain.Place> getPlacesForAdmin()
        {
            List<Domain.Place> resultPlaces = new List<Domain.Place>();
            // The full list is loaded first. The ACL filter takes its candidates from it, and the
            // marking pass below works on it.
            List<Domain.Place> allPlaces = PlacesRepository.All();
            List<Domain.Place> aclFilteredFromSuperHero = new List<Domain.Place>();
            //get all places where admin has read rigths or where admin has any permision to any subplace
            aclFilteredFromSuperHero = ACL.FilterList<Domain.Place>(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.READ, allPlaces);
            // fuckingSchoolPlaces ends up holding the marked places, and the tree is built from
            // it. The places dictionary is never filled or read.
            List<Domain.Place> fuckingSchoolPlaces = new List<Domain.Place>();
            Dictionary<int, Domain.Place> places = new Dictionary<int, Domain.Place>();

            // The ACL-filtered list is computed even on this branch, but only the non-super-hero
            // branch uses it.
            if (sessionData.Admin.SuperHero)
            {
                //vrati strukturu za super heroja
                resultPlaces = PlacesRepository.GetStructuredPlaces();
            }
            else
            {
                // Each tuple pairs a place with a flag that says whether it belongs in the result.
                // Tuple items are read-only, so marking a place means removing its tuple and
                // adding a new one with true. As a side effect, marked entries move to the end of
                // the list.
                List<Tuple<Domain.Place, bool>> localPlaces = new List<Tuple<Domain.Place, bool>>();
                foreach (Domain.Place place in allPlaces)
                {
                    localPlaces.Add(new Tuple<Domain.Place, bool>(place, false));
                }

                //iterate over filtered places whithou superhero and check if admin has permision to this struct
                foreach (Domain.Place place in aclFilteredFromSuperHero)
                {
                    // Places that are missing from the full list are skipped. So are places
                    // already marked, which covers places that were marked earlier as an ancestor
                    // during another place's walk.
                    var placeInStruct = localPlaces.FirstOrDefault(tup => tup.Item1.Id == place.Id);
                    if (placeInStruct == null || placeInStruct.Item2)
                        continue;
                    localPlaces.Remove(placeInStruct);
                    localPlaces.Add(new Tuple<Domain.Place, bool>(placeInStruct.Item1, true));
                    //this place is in the struckt so check parents as well
                    Domain.Place parent = PlacesRepository.GetPlace(place.Parent);
                    while(parent != null)
                    {
                        var parentInStruct = localPlaces.FirstOrDefault(tup => tup.Item1.Id == parent.Id);
                        //if it's in struct and struct contains parent then all parents are added already no need to carry on
                        if (parentInStruct == null || parentInStruct.Item2)
                        {
                            break;
                        }
                        localPlaces.Remove(parentInStruct);
                        localPlaces.Add(new Tuple<Domain.Place, bool>(parentInStruct.Item1, true));

                        // The next ancestor is looked up through the repository, not through the
                        // local list, so the walk follows the stored Parent ids.
                        parent = PlacesRepository.GetPlace(parent.Parent);
                    }                    
                }
                List<Domain.Place> toreturn = new List<Domain.Place>();
                foreach(Tuple<Domain.Place, bool> tup in localPlaces)
                {
                    if (tup.Item2)
                        toreturn.Add(tup.Item1);
                }

                fuckingSchoolPlaces = toreturn;
                // A place counts as a tree root when its Parent is 0, when its parent cannot be
                // found, or when its parent is marked Deleted. So a place under a deleted parent
                // is shown at the top level. Roots are ordered by Position.
                foreach (Domain.Place topPlace in fuckingSchoolPlaces.Where(p => p.Parent == 0 || (PlacesRepository.GetPlace(p.Parent)?.Deleted ?? true)).OrderBy(p => p.Position))
                    resultPlaces.Add(PlacesRepository.BuildCorrentPlaceArchitecture(topPlace, fuckingSchoolPlaces.Where(p=>p.Parent > 0 && !(PlacesRepository.GetPlace(p.Parent)?.Deleted??true)).ToList()));
            }
            return resultPlaces;
        }

        /// <summary>
        /// Builds a tree that holds only the places the session user is assigned to at this moment,
        /// together with the ancestors needed to connect each one to its top-level place.
        /// </summary>
        private List<Domain.Place> getPlacesForUser()
        {
            List<Domain.Place> returnList = new List<Domain.Place>();
            // The assignments are evaluated at DateTime.Now, so the result can change over time
            // even when the stored data does not.
            List<Domain.Place> userPlaces = PlacesRepository.GetUserLocations(sessionData.User.Id, DateTime.Now);
            List<Domain.Place> results = new List<Domain.Place>();

            foreach (var place in userPlaces)
            {
                // Places with the same top-level ancestor share one root entry in results. The
                // match is made by Id, not by reference.
                Domain.Place topParent = place.GetTopLevel();
                Domain.Place structParrent = results.Find(x => x.Id == topParent.Id);
                if (structParrent == null)
                {
                    // The root's Places list is replaced by an empty list when the root is first
                    // added, so only children reached through the user's own places are attached
                    // beneath it.
                    topParent.Places = new List<Domain.Place>();
                    results.Add(topParent);
                    structParrent = topParent;
                }
                // Collects the chain from the assigned place up to the highest ancestor that
                // GetPlace can find. For A > B > C with the user in C, the list becomes [C, B, A].
                List<Domain.Place> tmpParents = new List<Domain.Place>();
                tmpParents.Add(place);
                Domain.Place parent = PlacesRepository.GetPlace(place.Parent);

                while (parent != null)
                {
                    tmpParents.Add(parent);
                    parent = PlacesRepository.GetPlace(parent.Parent);
                }               
                // Goes down from the root end of the chain. Entries with Parent 0 (the root
                // itself) are skipped, and every other entry is attached under the current node if
                // no child with the same Id is there yet, then becomes the current node. For [C,
                // B, A] this adds B under A and C under B.
                for (int i = tmpParents.Count - 1; i >= 0; i--)
                {
                    if(tmpParents[i].Parent > 0)
                    {
                        if (structParrent.Places == null)
                            structParrent.Places = new List<Domain.Place>();
                        // The duplicate check by Id stops a shared ancestor from being added twice
                        // when the user is assigned to two places under it.
                        if (structParrent.Places.Find(x => x.Id == tmpParents[i].Id) == null)
                        {
                            structParrent.Places.Add(tmpParents[i]);
                        }
                        structParrent = tmpParents[i];
                    }
                }
            }
            // The roots come back in the order the user's places first reached them, with no
            // sorting.
            returnList = results;
            return returnList;
        }

        /// <summary>
        /// Creates a place. Before anything is written, the caller needs CREATE on the places menu,
        /// plus UPDATE on the top-level place when request.Id is non-zero, and the request must
        /// pass checkPlaceUpdate. The response always carries the refreshed admin tree.
        /// </summary>
        public PlacesServiceResponse AddPlace(PlacesServiceRequest request)
        {
            // A write lock is taken because the tree changes. It serialises this call against
            // every other operation that locks on LockManager.Locker.
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.CREATE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        if (!checkAdminAnyRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.CREATE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        if (request.Id != 0)
                        {
                            placeRights = new List<AdminRight>();
                            // GetTopLevelById resolves request.Id to its top-level place, so the
                            // UPDATE right is checked on the root of that tree and not on the
                            // place itself.
                            placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.UPDATE, Domain.Place.GetTopLevelById(request.Id).Id.ToString()));
                            if (!checkAdminAnyRights(placeRights))
                            {
                                InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.LOCATION, AdminRight.ActionsEnum.UPDATE, Domain.Place.GetTopLevelById(request.Id).Id.ToString());
                                return response;
                            }
                        }
                        // If validation fails, nothing is written, but the code still falls
                        // through to refresh the tree and commit. The response keeps the error set
                        // by checkPlaceUpdate.
                        if (checkPlaceUpdate(ref response, request))
                        {

                            Domain.Place request_parent = PlacesRepository.GetPlace(request.ParrentId);
                            // When the chosen parent has the same type as the new place, the new
                            // place is created as a sibling of that parent instead of as its
                            // child.
                            bool change_parent = request_parent != null && request_parent.Type == request.Type;
                            // Example: a requested parent id 10 whose Parent is 3 and whose type
                            // matches the request. The place is inserted under 3 and then moved,
                            // further down, to the position just after place 10.
                            int parent = change_parent ? request_parent.Parent : request.ParrentId;
                            Domain.Place p = new Domain.Place
                            {
                                Name = request.Name,
                                Type = request.Type,
                                RegionId = request.RegionId,
                                LocationTag = request.LocationTag,
                                CameraUrl = request.CameraUrl,
                                isTimeAttendance = request.isTimeAttendance,
                                removeOnExit = request.removeOnExit,
                                IsFrontDeskLocation = request.IsFrontDeskLocation,
                                isLunchLocation = request.isLunchLocation,
                                isReservationLocation = request.isReservationLocation,
                                reservationIntervalDuration = request.reservationIntervalDuration,
                                reservationMinIntervalCount = request.reservationMinIntervalCount,
                                reservationMinTimeBefore = request.reservationMinTimeBefore,
                                reservationMaxTimeBefore = request.reservationMaxTimeBefore,
                                reservationAction = request.reservationAction,
                                HasBluetooth = request.HasBluetooth,
                                BluetoothDeviceName = request.BluetoothDeviceName,
                                BluetoothMACAddress = request.BluetoothMACAddress,
                                HasWiFi = request.HasWiFi,
                                AllowedSSID = request.AllowedSSID,
                                Parking = request.Parking,
                                isHotelRoom = request.isHotelRoom,
                                ProtocolCardRecovery = request.ProtocolCardRecovery,
                                PlaceCode = request.PlaceCode,
                                IsHotelAdditionalService = request.IsHotelAdditionalService,
                                HotelAdditionalServiceGroupId = request.HotelAdditionalServiceGroupId,
                                AllowedIntervalDuration = request.AllowedIntervalDuration,
                                AllowedIntervalCount = request.AllowedIntervalCount
                                ,
                                PassageToPlaceId = request.PassageToPlaceId
                                ,
                                EnableSoftwareCounters = request.EnableSoftwareCounters
                                ,
                                EnableGeoLocation = request.EnableGeoLocation,
                                GeoLatitude = request.GeoLatitude,
                                GeoLongitude = request.GeoLongitude,
                                GeoRadius = request.GeoRadius,
                                GeoLocationLicense = request.GeoLocationLicense,
                                UnlimitedGeoLocation = request.UnlimitedGeoLocation,
                                DeviceStatusViewId = request.DeviceStatusViewId,
                                hasExternalAccessCheck = request.ExternalAccess,
                                hasExternalLcdMessages = request.ExternalLCDMessages,
                                IsAssemblyPoint = request.IsAssemblyPoint
                            };
                            // The repository assigns and returns the new id. AutoOpenId is passed
                            // straight through here, while UpdatePlace looks the timetable up and
                            // checks that it exists.
                            int id = PlacesRepository.AddPlace(p, parent, request.AutoOpenId);

                            // Counters are written after the insert because they need the new id.
                            PlaceCountersRepository.UpdatePlaceCounters(id, request.PlaceCounters);

                            if (change_parent)
                            {
                                // request.Id is overwritten with the new id, so any later read of
                                // request in this call sees the created place and not the id the
                                // caller sent.
                                request.Id = id;
                                // The position is the parent's Position plus 1, which places the
                                // new sibling directly after the requested parent. The Position
                                // being read is the one loaded before the insert.
                                PlacesRepository.ChangePlaceParent(request.Id, parent, request_parent.Position + 1);
                            }

                            if (p.IsAssemblyPoint && request.AssemblyPointSettings != null && request.AssemblyPointSettings.Count > 0)
                            {
                                foreach (Domain.Setting setting in request.AssemblyPointSettings)
                                {
                                    // Settings are keyed as "AssemblyPoint" + id + "_" + key. For
                                    // id 12 and key "X" the key is "AssemblyPoint12_X", which is
                                    // the same prefix that UpdatePlace and RemovePlace use when
                                    // they delete these settings.
                                    SettingsRepository.SetValue("AssemblyPoint" + id.ToString() + "_" + setting.Key, setting.Value, setting.ExtendedValue);
                                }
                            }


                            response.Id = id;
                            SaveTraceMessage(FentevoLib.Definitions.ServiceIds.ADD_PLACE, FentevoLib.Definitions.TraceAction.Set, typeof(Domain.Place), id, "Created place with id: " + id.ToString());
                        }
                        // The tree is rebuilt inside the same transaction, so it already includes
                        // the new place before the commit.
                        response.Places = getPlacesForAdmin();
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }

        }

        /// <summary>
        /// Overwrites an existing place with the request values. Several groups of fields are
        /// copied only when the matching license check passes; without that license, the stored
        /// values stay as they are. Both rights must be held, and checkPlaceUpdate must pass.
        /// </summary>
        public PlacesServiceResponse UpdatePlace(PlacesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                        // checkAdminAllRights needs every listed right, meaning the menu UPDATE
                        // right and UPDATE on this specific place.
                        if (!checkAdminAllRights(placeRights))
                        {
                            // The error names the menu right, even when the missing right was the
                            // LOCATION right.
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        
                        if (checkPlaceUpdate(ref response, request))
                        {
                            // The place is loaded after validation. If checkPlaceUpdate found no
                            // place for this id, it skipped the checks that depend on the current
                            // place, and the null check that follows returns Status 4.
                            Domain.Place updatePlace = PlacesRepository.GetPlace(request.Id);

                            if (updatePlace == null)
                            {
                                response.Message = "UnknownPlace";
                                response.Status = 4;
                                // This return, and the Status 5 one below, happen after validation
                                // but before Commit, so nothing that was changed in this call is
                                // committed.
                                return response;
                            }
                            updatePlace.Name = request.Name;
                            updatePlace.Type = request.Type;
                            updatePlace.PlaceCode = request.PlaceCode;
                            updatePlace.LocationTag = request.LocationTag;
                            updatePlace.isTimeAttendance = request.isTimeAttendance;                            
                            // The final value of isTimeAttendance depends on these steps in order.
                            // It starts as the request value, the license check can force it to
                            // true, and the type check that follows forces it to false for every
                            // type except Exterminator.
                            if (CodeksConfigManager.haveLicense(6, 0))
                            {
                                updatePlace.isTimeAttendance = true;
                            }
                                //if Time and attendance is not exterminator set it to false
                            if(updatePlace.Type != Domain.PlaceTypes.Exterminator)
                            {
                                updatePlace.isTimeAttendance = false;
                            }
                            // An AutoOpenId of 0 or less clears the auto-open timetable. A
                            // positive id must resolve to an existing timetable, or the update is
                            // rejected with Status 5.
                            if (request.AutoOpenId > 0)
                            {
                                Domain.Timetable tmr = TimetablesRepository.Get(request.AutoOpenId);
                                if (tmr == null)
                                {
                                    response.Message = "UnknownTimetable";
                                    response.Status = 5;
                                    return response;
                                }
                                updatePlace.AutoOpen = tmr;
                            }
                            else
                                updatePlace.AutoOpen = null;

                            updatePlace.RegionId = request.RegionId;
                            if (CodeksConfigManager.haveLicense(7, 1))
                            {
                                updatePlace.CameraUrl = request.CameraUrl;
                            }
                            if (CodeksConfigManager.haveLicense(7, 4))
                            {
                                updatePlace.removeOnExit = request.removeOnExit;
                                updatePlace.IsFrontDeskLocation = request.IsFrontDeskLocation;
                            }
                            if (CodeksConfigManager.haveLicense(7, 10))
                            {
                                // The reservation parameters are copied only while the place is a
                                // reservation location. Turning the flag off leaves the old
                                // parameters stored.
                                updatePlace.isReservationLocation = request.isReservationLocation;
                                if (updatePlace.isReservationLocation)
                                {
                                    updatePlace.reservationIntervalDuration = request.reservationIntervalDuration;
                                    updatePlace.reservationMinIntervalCount = request.reservationMinIntervalCount;
                                    updatePlace.reservationMinTimeBefore = request.reservationMinTimeBefore;
                                    updatePlace.reservationMaxTimeBefore = request.reservationMaxTimeBefore;
                                    updatePlace.reservationAction = request.reservationAction;
                                }
                            }

                            if (CodeksConfigManager.haveLicense(7, 12))
                            {
                                updatePlace.Parking = request.Parking;
                            }                            

                            if (CodeksConfigManager.haveLicense(8, 5))
                            {
                                updatePlace.isLunchLocation = request.isLunchLocation;
                                if (updatePlace.isLunchLocation)
                                {
                                    foreach (LunchPlaceSetting lunchSetting in request.placeSettings)
                                    {
                                        // Each lunch setting is stored under "LunchPlace" + id +
                                        // "-" + SettingType, for example "LunchPlace7-" followed
                                        // by the setting type name. These settings are only added
                                        // or updated here; turning isLunchLocation off does not
                                        // remove them.
                                        string setId = "LunchPlace" + updatePlace.Id.ToString() + "-" + lunchSetting.SettingType.ToString();
                                        string val = lunchSetting.Value.ToString();
                                        LunchLocationRepository.AddUpdatePlaceSetting(setId, val);
                                    }
                                }
                            }
                            if (CodeksConfigManager.haveLicense(8, 6))
                            {
                                updatePlace.isHotelRoom = request.isHotelRoom;
                                updatePlace.IsHotelAdditionalService = request.IsHotelAdditionalService;
                                updatePlace.HotelAdditionalServiceGroupId = request.HotelAdditionalServiceGroupId;

                            }
                            
                            // The fields from here down are copied without a license check.
                            updatePlace.HasBluetooth = request.HasBluetooth;
                            updatePlace.BluetoothDeviceName = request.BluetoothDeviceName;
                            updatePlace.BluetoothMACAddress = request.BluetoothMACAddress;
                            updatePlace.HasWiFi = request.HasWiFi;
                            updatePlace.AllowedSSID = request.AllowedSSID;
                            updatePlace.ProtocolCardRecovery = request.ProtocolCardRecovery;
                            updatePlace.AllowedIntervalDuration = request.AllowedIntervalDuration;
                            updatePlace.AllowedIntervalCount = request.AllowedIntervalCount;
                            updatePlace.PassageToPlaceId = request.PassageToPlaceId;
                            updatePlace.EnableSoftwareCounters = request.EnableSoftwareCounters;
                            updatePlace.EnableGeoLocation = request.EnableGeoLocation;
                            updatePlace.GeoLatitude = request.GeoLatitude;
                            updatePlace.GeoLongitude = request.GeoLongitude;
                            updatePlace.GeoRadius = request.GeoRadius;
                            updatePlace.GeoLocationLicense = request.GeoLocationLicense;
                            updatePlace.UnlimitedGeoLocation = request.UnlimitedGeoLocation;
                            // Either of the two license checks is enough to unlock the device
                            // status view, external access, LCD message and assembly-point fields.
                            if (CodeksConfigManager.haveLicense(4, 0) || CodeksConfigManager.haveLicense(5, 0))
                            {
                                updatePlace.DeviceStatusViewId = request.DeviceStatusViewId;
                                updatePlace.hasExternalAccessCheck = request.ExternalAccess;
                                updatePlace.hasExternalLcdMessages = request.ExternalLCDMessages;
                                updatePlace.IsAssemblyPoint = request.IsAssemblyPoint;
                                if (updatePlace.IsAssemblyPoint)
                                {
                                    if (request.AssemblyPointSettings != null && request.AssemblyPointSettings.Count > 0)
                                    {
                                        foreach (Domain.Setting setting in request.AssemblyPointSettings)
                                        {
                                            SettingsRepository.SetValue("AssemblyPoint" + updatePlace.Id.ToString() + "_" + setting.Key, setting.Value, setting.ExtendedValue);
                                        }
                                    }
                                }
                                else
                                {
                                    // The trailing underscore in the prefix keeps the settings of
                                    // other places out of the match. For place 1 the prefix is
                                    // "AssemblyPoint1_", which does not match keys of place 12
                                    // such as "AssemblyPoint12_X".
                                    List<Domain.Setting> oldSettings = SettingsRepository.All().Where(s => s.Key.StartsWith("AssemblyPoint" + updatePlace.Id.ToString() + "_")).ToList();
                                    if (oldSettings != null && oldSettings.Count > 0)
                                    {
                                        //delete settings
                                        foreach (Domain.Setting setting in oldSettings)
                                        {
                                            SettingsRepository.DeleteSetting(setting.Key);
                                        }
                                    }
                                }

                            }
                            
                            // The place and its counters are saved only after all license-gated
                            // assignments are done, so a single UpdatePlace call stores the final
                            // state.
                            PlacesRepository.UpdatePlace(updatePlace);
                            PlaceCountersRepository.UpdatePlaceCounters(updatePlace.Id, request.PlaceCounters);
                            SaveTraceMessage(FentevoLib.Definitions.ServiceIds.UPDATE_PLACE, FentevoLib.Definitions.TraceAction.Update, typeof(Domain.Place), request.Id, "Updated place with id: " + request.Id.ToString());
                        }
                        // Commit also runs when checkPlaceUpdate failed. No write was made in that
                        // case, and the response holds the validation error.
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes a place, but only a place with no reader attached and no child places. An
        /// unknown id does nothing and returns an empty, successful response.
        /// </summary>
        public PlacesServiceResponse RemovePlace(PlacesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.DELETE, request.Id.ToString()));
                        // Both the menu DELETE right and DELETE on this place are required.
                        if (!checkAdminAllRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        
                        Domain.Place removePlace = PlacesRepository.GetPlace(request.Id);
                        // A place wired to a reader is refused with Status 1. The message lists
                        // the hardware path as communication/controller/reader, found by following
                        // the reader's and the controller's Parent ids.
                        if (removePlace != null && removePlace.ReaderId != 0)
                        {
                            Domain.Reader connectionToReader = HardwareRepository.GetReaderById(removePlace.ReaderId);
                            Domain.Controller connectionToController = HardwareRepository.GetControllerById(connectionToReader.Parent);
                            Domain.Communication connectionToCommunication = HardwareRepository.GetCommunicationById(connectionToController.Parent);
                            response.ClientMessage = new List<MessageToTranslate>();
                            response.AddMessagePart(new MessageToTranslate("takit_place_connected_to_hardware"));
                            // The true flag on this message part appears to mark the hardware path
                            // as literal text, while the other parts are translation keys.
                            response.AddMessagePart(new MessageToTranslate(" ("+connectionToCommunication.Name+"/"+ connectionToController.Name+"/"+connectionToReader.Name+")",true));                            
                            response.Status = 1;
                            // This return happens before Commit.
                            return response;
                        }
                        if(removePlace != null)
                        {
                            // A place with children is refused, so a whole subtree cannot be
                            // deleted in one call; the leaves have to be removed first.
                            if (removePlace.Places.Count == 0)
                            {
                                if (removePlace.IsAssemblyPoint)
                                {
                                    // Assembly-point settings use the same "AssemblyPoint{id}_"
                                    // prefix that AddPlace and UpdatePlace write. They are removed
                                    // only while the place is still flagged as an assembly point.
                                    List<Domain.Setting> removeSettings = SettingsRepository.All().Where(s=>s.Key.StartsWith("AssemblyPoint" + removePlace.Id.ToString() + "_")).ToList();
                                    if (removeSettings.Count > 0)
                                    {
                                        foreach (Domain.Setting setting in removeSettings)
                                        {
                                            SettingsRepository.DeleteSetting(setting.Key);
                                        }
                                    }
                                }

                                // Counters are removed before the place itself, so the counter
                                // rows are gone before the place record.
                                PlaceCountersRepository.RemovePlaceCountersForLocation(removePlace.Id);
                                PlacesRepository.RemovePlace(removePlace);
                                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.REMOVE_PLACE, FentevoLib.Definitions.TraceAction.Delete, typeof(Domain.Place), request.Id, "Removed place with id: " + request.Id.ToString());
                            }
                            else
                            {
                                response.ClientMessage = new List<MessageToTranslate>();
                                response.AddMessagePart(new MessageToTranslate(removePlace.Name, true));
                                response.AddMessagePart(new MessageToTranslate("csh_have_subplaces_you_can_not_delete_place_if_place_have_subplaces"));
                                // The child-places refusal falls through to Commit, which is
                                // harmless because nothing was written on this path.
                                response.Status = 1;
                            }
                        }
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }

        }

        /// <summary>
        /// Links a place to a reader through PlacesRepository.UpdateReaders. A non-zero place id
        /// needs UPDATE on that place, and a non-zero reader needs UPDATE on the controller that
        /// the reader belongs to.
        /// </summary>
        public PlacesServiceResponse SetReaders(PlacesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        if (!checkAdminAnyRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        if (request.Id != 0)
                        {
                            placeRights = new List<AdminRight>();
                            placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                            if (!checkAdminAnyRights(placeRights))
                            {
                                InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.LOCATION, AdminRight.ActionsEnum.UPDATE, request.Id.ToString());
                                return response;
                            }
                        }
                        // A reader id of 0 skips the hardware rights check and is passed straight
                        // to UpdateReaders.
                        if (request.Reader != 0)
                        {
                            Domain.Reader reader = DomainMapper.FentevoObjectCollection<Domain.Reader>.Get(request.Reader);
                            // The reader's Parent is taken as its controller id. Rights on
                            // hardware are checked at controller level.
                            Domain.Controller controller = DomainMapper.FentevoObjectCollection<Domain.Controller>.Get(reader.Parent);
                            placeRights = new List<AdminRight>();
                            placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.CONTROLLER, AdminRight.ActionsEnum.UPDATE, controller.Id.ToString()));
                            if (!checkAdminAnyRights(placeRights))
                            {
                                InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.CONTROLLER, AdminRight.ActionsEnum.UPDATE, controller.Id.ToString());
                                return response;
                            }
                        }
                        // The update runs even when request.Id is 0. In that case only the menu
                        // right was checked.
                        PlacesRepository.UpdateReaders(request.Id, request.Reader);
                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.REMOVE_PLACE, FentevoLib.Definitions.TraceAction.Update, typeof(Domain.Reader), request.Id, "Connected place with id: " + request.Id.ToString()+ " to reader with id: " + request.Reader.ToString());
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the reader connected to a place, as a list with zero or one entries.
        /// </summary>
        public PlacesServiceResponse ReadReaders(PlacesServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        if (!checkAdminAnyRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        // Readers is always set to a list, even an empty one, so callers do not
                        // have to handle null when no reader is connected.
                        response.Readers = new List<Reader>();
                        Reader reader = PlacesRepository.GetConnectedReader(request.Id);
                        if (reader != null) response.Readers.Add(reader);
                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.READ_READERS, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Reader), 0, "Read raders for place with id: " + request.Id.ToString());
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }

        }

        /// <summary>
        /// Links a place to a controller. It follows the same rights pattern as SetReaders, except
        /// that the controller is given directly in the request.
        /// </summary>
        public PlacesServiceResponse SetControllers(PlacesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        if (!checkAdminAnyRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        if (request.Id != 0)
                        {
                            placeRights = new List<AdminRight>();
                            placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                            if (!checkAdminAnyRights(placeRights))
                            {
                                InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.LOCATION, AdminRight.ActionsEnum.UPDATE, request.Id.ToString());
                                return response;
                            }
                        }
                        // A controller id of 0 skips the controller rights check.
                        if (request.Controller != 0)
                        {
                            // Taking Id from the loaded controller means the right is checked
                            // against the stored object, not the raw request value.
                            Domain.Controller controller = DomainMapper.FentevoObjectCollection<Domain.Controller>.Get(request.Controller);
                            placeRights = new List<AdminRight>();
                            placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.CONTROLLER, AdminRight.ActionsEnum.UPDATE, controller.Id.ToString()));
                            if (!checkAdminAnyRights(placeRights))
                            {
                                InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.CONTROLLER, AdminRight.ActionsEnum.UPDATE, controller.Id.ToString());
                                return response;
                            }
                        }
                        PlacesRepository.UpdateControllers(request.Id, request.Controller);
                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.SET_CONTROLLERS, FentevoLib.Definitions.TraceAction.Update, typeof(Domain.Controller), request.Controller, "Set controller with id:" + request.Controller.ToString() + " to place with id: " + request.Id.ToString());
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }
        }

        /// <summary>
        /// Links a place to a communication. Only the menu right and, for a non-zero place id, the
        /// place UPDATE right are checked; there is no rights check on the communication itself.
        /// </summary>
        public PlacesServiceResponse SetCommunications(PlacesServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        PlacesServiceResponse response = new PlacesServiceResponse();
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS,AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        if (!checkAdminAnyRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        if (request.Id != 0)
                        {
                            placeRights = new List<AdminRight>();
                            placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION,AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                            if (!checkAdminAnyRights(placeRights))
                            {
                                InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.LOCATION, AdminRight.ActionsEnum.UPDATE, request.Id.ToString());
                                return response;
                            }
                        }
                        PlacesRepository.UpdateCommunications(request.Id, request.Communication);
                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.SET_COMMUNICATIONS, FentevoLib.Definitions.TraceAction.Update, typeof(Domain.Communication), request.Communication, "Set communication with id:" + request.Communication.ToString() + " to place with id: " + request.Id.ToString());
                        dbTransaction.Commit();
                        return response;
                    }
                }
            }
        }

        /// <summary>
        /// Moves a place under a new parent at a given position. Only admin sessions may call it,
        /// and the response always carries the refreshed admin tree.
        /// </summary>
        public PlacesServiceResponse ChangePlaceParent(PlacesServiceRequest request)
        {
            PlacesServiceResponse response = new PlacesServiceResponse();
            // The session check runs before any lock or connection is taken, so a non-admin caller
            // is turned away with Status 6 without touching the database.
            if (sessionData == null || sessionData.SessionType != FentevoLib.Definitions.SessionTypes.Admin)
            {
                response.Status = 6;
                response.Message = "Error";
                response.ClientMessage = new List<MessageToTranslate>();               
                response.ClientMessage.Add(new MessageToTranslate("csm_insufficient_rights"));
                return response;
            }
            using (LockManager.Locker.WriteLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        List<AdminRight> placeRights = new List<AdminRight>();
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString()));
                        placeRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.LOCATION, AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                        // Both the menu UPDATE right and UPDATE on the place being moved are
                        // required. No right is checked on the target parent.
                        if (!checkAdminAllRights(placeRights))
                        {
                            InsufficientPlaceRights(ref response, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MENU_PLACES.ToString());
                            return response;
                        }
                        Domain.Place place = PlacesRepository.GetPlace(request.Id);
                        if (place != null)
                        {
                            // The repository returns false when the move is refused. The else
                            // branch below treats that as a parent-type conflict and builds a
                            // message that names both types.
                            if (PlacesRepository.ChangePlaceParent(request.Id, request.ParrentId,request.Position))
                            {

                                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.CHANGE_PLACE_PARENT, FentevoLib.Definitions.TraceAction.Update, typeof(Domain.Place), 0, "Changed location parent to location with id:" + request.ParrentId.ToString() + " for location with id: " + request.Id.ToString());
                            }
                            else
                            {
                                Domain.Place parrent = PlacesRepository.GetPlace(request.ParrentId);
                                if (parrent != null)
                                {
                                    response.Message = "Error";
                                    response.Status = 2;
                                    response.ClientMessage = new List<MessageToTranslate>();
                                    response.AddMessagePart(new MessageToTranslate(place.Name,true));                                    
                                    response.AddMessagePart(new MessageToTranslate("csm_can_not_have_parrent_with_type"));
                                    response.AddMessagePart(new MessageToTranslate(Domain.PlaceTypesList.GetTypeNameKeyword(parrent.Type)));
                                    response.AddMessagePart(new MessageToTranslate("csm_because"));
                                    response.AddMessagePart(new MessageToTranslate(place.Name, true));                                    
                                    response.AddMessagePart(new MessageToTranslate("csm_is_type"));
                                    response.AddMessagePart(new MessageToTranslate(Domain.PlaceTypesList.GetTypeNameKeyword(place.Type)));
                                }
                                else
                                {
                                    response.Message = "Error";
                                    response.Status = 2;
                                }

                            }
                        }
                        // The tree is rebuilt whether or not the move succeeded, so the client can
                        // redraw from the actual state.
                        response.Places = getPlacesForAdmin();
                        dbTransaction.Commit();
                    }
                }
            }
            // This return sits outside the lock. The response was filled inside it, so returning
            // here only hands the object back.
            return response;
        }

        /// <summary>
        /// Lists the places available for fingerprint enrollment, each with its full name and the
        /// fingerprint template type the hardware manager reports for it.
        /// </summary>
        public PlacesServiceResponse GetFingerEnrollmentPlaces(PlacesServiceRequest request)
        {
            PlacesServiceResponse response = new PlacesServiceResponse();
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (Fentevo.DAL.DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction dbTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        // The default place id falls back to 0 when the setting does not exist.
                        response.DefaultFingerEnrollmentPlaceId = SettingsRepository.GetValue("DefaultFingerEnrollmentPlace", 0);
                        response.FingerEnrollmentPlaces = new List<FingerEnrollmentPlace>();

                        // The false argument is passed to GetFingerEnrollmentPlaces unchanged.
                        List<Domain.Place> places = PlacesRepository.GetFingerEnrollmentPlaces(false);
                        foreach (Domain.Place pl in places)
                        {
                            // The template type is looked up one place at a time through
                            // HardwareManager.Instance, so the cost grows with the number of
                            // enrollment places.
                            PelmeRia.FingerTemplateType fingertemplateType = HardwareManager.Instance.GetFingerTemplateType(pl.Id);
                            FingerEnrollmentPlace fingerEnrollmentPlace = new FingerEnrollmentPlace(pl.Id, pl.GetFullName(), fingertemplateType);
                            response.FingerEnrollmentPlaces.Add(fingerEnrollmentPlace);
                        }

                        SaveTraceMessage(FentevoLib.Definitions.ServiceIds.FINGER_ENROLLMENT_PLACES, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Place), 0, "Got finger enrolment places");
                        dbTransaction.Commit(); 
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Returns every lunch location. This method only takes the read lock and opens no
        /// connection or transaction of its own, and it makes no rights check.
        /// </summary>
        public LunchPlacesResponse GetAllLunchLocations(PlacesServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                LunchPlacesResponse response = new LunchPlacesResponse();

                List<Domain.Place> locs = LunchLocationRepository.GetAllLunchLocations();
                response.Places = locs;

                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.ALL_LUNCH_LOCATIONS, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Place), 0, "Got all lunch places");
                return response;

            }
        }

        /// <summary>
        /// Returns the lunch locations for the session user. Any other session type queries with
        /// user id 0.
        /// </summary>
        public LunchPlacesResponse GetUserLunchLocations(PlacesServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                LunchPlacesResponse response = new LunchPlacesResponse();

                // userId keeps its value of 0 unless the session is a user session, and the trace
                // message records 0 in that case too.
                int userId = 0;
                //if session corresponds to logged in user get user places
                if (sessionData.SessionType == FentevoLib.Definitions.SessionTypes.User)
                {
                    userId = sessionData.User.Id;
                }

                response.Places = LunchLocationRepository.GetUserLunchLocations(userId);

                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.USER_LUNCH_LOCATIONS, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.Place), 0, "Got all lunch places for user with id: " + userId.ToString());
                return response;

            }
        }

        /// <summary>
        /// Returns the places that are either common hotel locations or hotel rooms. This runs
        /// without a lock, a transaction or a rights check.
        /// </summary>
        public PlacesServiceResponse GetAllHotelLocations(PlacesServiceRequest request)
        {
            PlacesServiceResponse response = new PlacesServiceResponse();
            response.Places = PlacesRepository.All().Where(p => p.IsCommonHotelLocation || p.isHotelRoom).ToList();
            return response;
        }

        /// <summary>
        /// Lists the geo-location licenses that are still free, each with its item limit. The
        /// license assigned to the place with request.Id counts as free, so that place's editor can
        /// keep or re-select its current license.
        /// </summary>
        public PlacesServiceResponse GetAvailableGeoLocationLicenses(PlacesServiceRequest request)
        {
            PlacesServiceResponse response = new PlacesServiceResponse();
            if (CodeksConfigManager.hasGeoRegistationLicense)
            {
                // The check starts from every configured license key and removes the ones that
                // places already hold.
                List<string> availableLicenses = CodeksConfigManager.GeoLocationLicenses.Keys.ToList();


                List<Domain.Place> geoPlaces = PlacesRepository.GetGeoLocations();
                //take out all licenses that are already used by current places
                foreach(Domain.Place g in geoPlaces)
                {
                    // Example: licenses L1, L2 and L3 are configured, place 5 holds L1 and place 8
                    // holds L2. With request.Id 8, L1 is removed, and the result is L2 and L3.
                    if (!string.IsNullOrEmpty(g.GeoLocationLicense) && availableLicenses.Contains(g.GeoLocationLicense) && !(g.Id == request.Id))
                    {
                        availableLicenses.Remove(g.GeoLocationLicense);
                    }
                }

                //what should remain are all available licenses
                foreach (string l in availableLicenses)
                {
                    // Each remaining license is sent with the limit configured for it.
                    if (CodeksConfigManager.GeoLocationLicenses.ContainsKey(l))
                    {
                        response.AvailableGeoLocationLicenses.Add(new LicenseAndLimit() { License = l, ItemLimit = CodeksConfigManager.GeoLocationLicenses[l] });
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Returns every setting whose key starts with "AssemblyPoint", covering all places, so the
        /// caller has to split them by the id in the key.
        /// </summary>
        public PlacesServiceResponse GetAssemblyLocationSettings(PlacesServiceRequest request)
        {
            PlacesServiceResponse response = new PlacesServiceResponse();
            response.AssemblyPointSettings = SettingsRepository.All().Where(s=>s.Key.StartsWith("AssemblyPoint")).ToList();
            return response;
        }

        /// <summary>
        /// Lists the device status views. Either of the two license checks is enough, and the
        /// caller needs READ on the counters menu.
        /// </summary>
        public DeviceStatusViewResponse GetDeviceStatusViews()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                DeviceStatusViewResponse response = new DeviceStatusViewResponse();
                if (!CodeksConfigManager.haveLicense(4, 0) && !CodeksConfigManager.haveLicense(5, 0))
                {
                    // A missing license is reported with status -1 and is checked before rights,
                    // so an unlicensed install never reaches the rights check.
                    response.SetMessageInvalidLicense(-1);
                    return response;
                }
                if (!HasRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.READ, AdminRight.MenuActions.MENU_COUNTERS.ToString()))
                {
                    response.SetMessageInsufficientRights(6, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS.ToString(), AdminRight.ActionsEnum.READ.ToString(), AdminRight.MenuActions.MENU_COUNTERS.ToString());
                    return response;
                }
                response.DeviceStatusViews = PlacesRepository.GetDeviceStatusViews();
                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.DEVICE_STATUS_VIEW, FentevoLib.Definitions.TraceAction.Get, typeof(Domain.DeviceStatusView), 0);
                return response;
            }
        }

        /// <summary>
        /// Creates or updates a device status view. An Id of 0 means create, and the required right
        /// and the trace action follow from that choice.
        /// </summary>
        public DeviceStatusViewResponse SaveDeviceStatusView(DeviceStatusViewRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                DeviceStatusViewResponse response = new DeviceStatusViewResponse(); 
                if (!CodeksConfigManager.haveLicense(4, 0) && !CodeksConfigManager.haveLicense(5, 0))
                {
                    response.SetMessageInvalidLicense(-1);
                    return response;
                }
                AdminRight.ActionsEnum action;
                FentevoLib.Definitions.TraceAction traceAction;
                // Example: Id 0 requires CREATE and is traced as Set, while Id 14 requires UPDATE
                // and is traced as Update.
                if (request.DeviceStatusView.Id == 0)
                {
                    action = AdminRight.ActionsEnum.CREATE;
                    traceAction = FentevoLib.Definitions.TraceAction.Set;
                }
                else
                {
                    action = AdminRight.ActionsEnum.UPDATE;
                    traceAction = FentevoLib.Definitions.TraceAction.Update;
                }
                if (!HasRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, action, AdminRight.MenuActions.MENU_COUNTERS.ToString()))
                {
                    response.SetMessageInsufficientRights(6, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS.ToString(), action.ToString(), AdminRight.MenuActions.MENU_COUNTERS.ToString());
                    return response;
                }
                PlacesRepository.SaveDeviceStatusView(request.DeviceStatusView);
                // The response returns the request's own object after the save. The trace entry
                // that follows logs that object's Id as it stands after SaveDeviceStatusView.
                response.DeviceStatusViews = new List<DeviceStatusView>() { request.DeviceStatusView };
                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.SAVE_DEVICE_STATUS_VIEW, traceAction, typeof(Domain.DeviceStatusView), request.DeviceStatusView.Id);
                return response;
            }
        }

        /// <summary>
        /// Deletes a device status view by Id. It requires the same license as the other device
        /// status view operations and DELETE on the counters menu.
        /// </summary>
        public DeviceStatusViewResponse DeleteDeviceStatusView(DeviceStatusViewRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                DeviceStatusViewResponse response = new DeviceStatusViewResponse();
                if (!CodeksConfigManager.haveLicense(4, 0) && !CodeksConfigManager.haveLicense(5, 0))
                {
                    response.SetMessageInvalidLicense(-1);
                    return response;
                }
                if (!HasRight(AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.MENU_COUNTERS.ToString()))
                {
                    response.SetMessageInsufficientRights(6, AdminRight.ObjectTypeEnum.SPECIAL_RIGHTS.ToString(), AdminRight.ActionsEnum.DELETE.ToString(), AdminRight.MenuActions.MENU_COUNTERS.ToString());
                    return response;
                }

                PlacesRepository.DeleteDeviceStatusView(request.DeviceStatusView.Id);
                SaveTraceMessage(FentevoLib.Definitions.ServiceIds.DELETE_DEVICE_STATUS_VIEW, FentevoLib.Definitions.TraceAction.Delete, typeof(Domain.DeviceStatusView), request.DeviceStatusView.Id);
                return response;
            }
        }

        #region checkForUpdate

        /// <summary>
        /// Validates an add or update request. It returns false if any check fails, and it writes
        /// that check's message into the response. All the checks run, so when several fail, the
        /// last one decides Message, Status and ClientMessage. When request.Id finds no place, as
        /// for a new place, the checks on the current place are skipped.
        /// </summary>
        private bool checkPlaceUpdate(ref PlacesServiceResponse r, PlacesServiceRequest request)
        {
            // This read lock nests inside the write lock held by AddPlace and UpdatePlace.
            using (LockManager.Locker.ReadLock())
            {
                bool state = true;
                Domain.Place curent = PlacesRepository.GetPlace(request.Id);
                if (curent != null)
                {
                    Domain.Place currentParent = PlacesRepository.GetPlace(curent.Parent);
                    // Two type rules are checked. The requested type must be allowed under the
                    // current parent's type, and every existing child's type must be allowed under
                    // the requested type.
                    if ((currentParent != null && !Domain.PlaceTypesList.IsAllowedParent(request.Type, currentParent.Type))
                        || (curent.Places != null && curent.Places.Any(p=> !Domain.PlaceTypesList.IsAllowedParent(p.Type, request.Type))))
                    {
                        state = false;
                        r.Message = "This place have subplaces. You can't change type of place with subplaces";
                        r.Status = 1;
                        r.ClientMessage = new List<MessageToTranslate>();
                        r.AddMessagePart(new MessageToTranslate(curent.Name, true));
                        r.AddMessagePart(new MessageToTranslate("csh_have_subplaces_you_can_not_change_type_if_place_have_subplaces"));
                    }
                }
                // The requested parent is checked separately from the current parent, because a
                // request can name a different parent than the stored one.
                Domain.Place requestParent = PlacesRepository.GetPlace(request.ParrentId);

                // IsAllowedParent takes the child type first and the parent type second, the same
                // argument order as the check above.
                if (requestParent != null && !Domain.PlaceTypesList.IsAllowedParent(request.Type, requestParent.Type))
                {
                    state = false;
                    r.Message = "Error";
                    r.Status = 2;
                    r.ClientMessage = new List<MessageToTranslate>();                    
                    r.AddMessagePart(new MessageToTranslate(request.Name, true));
                    r.AddMessagePart(new MessageToTranslate("csh_can_not_be_type"));
                    r.AddMessagePart(new MessageToTranslate(Domain.PlaceTypesList.GetTypeNameKeyword(request.Type)));
                    r.AddMessagePart(new MessageToTranslate("csh_because_parent_type_is"));                    
                    r.AddMessagePart(new MessageToTranslate(Domain.PlaceTypesList.GetTypeNameKeyword(requestParent.Type)));                    
                }

                if (curent != null)
                {
                    // Changing the time-attendance flag is refused while any access collection
                    // that is current at DateTime.Now references this place. The message lists
                    // those collections, one name per line.
                    if (curent.isTimeAttendance != request.isTimeAttendance)
                    {
                        //pogledaj dali postoje u redu Pristupne kolekcije
                        List<Domain.AccessesCollection> acls = AccessGroupsRepository.GetAccessCollectionsByPlaceId(curent.Id, DateTime.Now);
                        if (acls.Count > 0)
                        {
                            state = false;
                            r.Message = "LocationHasAssignedAccessInGroups";
                            r.Status = 2;
                            r.ClientMessage = new List<MessageToTranslate>();                            
                            r.AddMessagePart(new MessageToTranslate("csh_has_assigned_access_in_groups"));
                            r.AddMessagePart(new MessageToTranslate("\n" + string.Join("\n", acls.Select(g => g.Name))));
                        }
                    }
                }

                // A location tag must be unique. An empty tag skips the check, and a tag that is
                // already on this same place is allowed.
                if (!string.IsNullOrEmpty(request.LocationTag))
                {
                    Domain.Place tmp = PlacesRepository.GetPlaceByLocationTag(request.LocationTag);
                    if (tmp != null && (curent == null || (curent != null && tmp.Id != curent.Id)))
                    {
                        state = false;
                        r.Message = "LocationTagExist";
                        // The response Id is set to the place that already holds the tag, which
                        // tells the caller where the conflict is.
                        r.Id = tmp.Id;
                        r.Status = 3;
                        r.ClientMessage = new List<MessageToTranslate>();                        
                        r.AddMessagePart(new MessageToTranslate("takit_location_tag"));
                        r.AddMessagePart(new MessageToTranslate(request.LocationTag, true,2));
                        r.AddMessagePart(new MessageToTranslate("csm_already_exist"));                        
                    }
                }
                if (CodeksConfigManager.haveLicense(8, 6))
                {
                    // An existing place can be saved as a hotel room only when it already has a
                    // HotelRoomId. A new place skips this check.
                    if (request.isHotelRoom)
                    {
                        if (curent != null && curent.HotelRoomId == 0)
                        {
                            state = false;
                            r.Message = "HotelRoom not found";
                            r.Id = curent.Id;
                            r.Status = 7;
                        }

                    }
                }

                return state;
            }
        }
        #endregion
        #region InsufficientRights
        /// <summary>
        /// Fills the response with Status 6 and an untranslated English text that names the action,
        /// the object type and the object id. Translated is set to true so the client shows the
        /// text as it is.
        /// </summary>
        public void InsufficientPlaceRights(ref PlacesServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {

            r.Status = 6;
            string tmp = "User does not have required right " + action.ToString() + " on object " + type.ToString()+" ["+id+"]";
            r.Message = tmp;
            r.Translated = true;
        }
        #endregion
    }
}
