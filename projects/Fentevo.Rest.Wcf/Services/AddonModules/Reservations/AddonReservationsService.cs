/*
 * A WCF service that lets a signed-in user list reservation locations, see which times are
 * bookable, and add, edit, list or cancel place reservations. Each public method starts with the
 * same gates: a hardware licence check (status -1), a user-session check (status -2), and usually
 * the user's AllowPlaceReservations flag (status -3). Work then runs under the global LockManager
 * lock, taken as an upgradable read lock for queries and a write lock for changes, inside a DAL
 * connection. Bookable time comes from the first reservation timetable reachable through the
 * user's accesses on the location, as returned by AllIntervalsForUserOnLocation. That time is then
 * filtered per day by holiday and rest-day status from a TAWorktimesNavigator. Writes run in a
 * FentevoTransaction that is committed only after controller markers are set, and is rolled back
 * and logged on an exception.
 */
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.ServiceModel;
using PR = Fentevo.Application.Repositories;
using PT = Fentevo.Application.TA;
using PS = Fentevo.Application.Services;
using Fentevo.Domain.AddonReservations;
using System.Linq;
using static Fentevo.Domain.AdminRight;
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.DAL;
using Fentevo.Rest.Shared.Requests;

namespace Fentevo.Rest.Services.AddonModules.Reservations
{
    /// <summary>
    /// WCF creates a new instance for each call (PerCall), so the log field and any per-request
    /// state are not shared between requests; Reentrant lets the instance accept calls back into
    /// itself while it is waiting on an outgoing call.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerCall, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    internal class AddonReservationsService : ServiceBase, IAddonReservationsService
    {
        /// <summary>
        /// One logger per service instance, used only in the catch blocks to record exceptions
        /// during navigator setup or reservation writes, and any exceptions from the rollback that
        /// follows.
        /// </summary>
        private IMessageLog log = MessageLogFactory.GetMessageLogger();

        /// <summary>
        /// Returns the locations the current user may reserve. Unlike the other methods, it does
        /// not check AllowPlaceReservations, so any licensed user session gets its list. All checks
        /// and the query run under the global upgradable read lock.
        /// </summary>
        public ReservationsResponse GetReservationLocations()
        {
            ReservationsResponse response = new ReservationsResponse();
            using(LockManager.Locker.UpgradableReadLock())
            {
                // Status codes in this service are negative numbers matched to a message: -1
                // licence, -2 session, -3 no access, -4 bad interval or period, -5 time not
                // available, -6 not allowed, -7 not found, -8 processing error, -9 unknown user,
                // -10 missing department right, -11 unknown location. For the licence case,
                // Translated is set to false together with the message.
                if (!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                else if (CurrentSessionType != SessionTypes.User_Session)
                {
                    // Only real user sessions get past this point, because every later step reads
                    // sessionData.User.
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response;
                }
                else
                {
                    using(DAL.DBManager.dbHelper.GetConnection())
                    {
                        // The location list is materialised into an array while the connection is
                        // still open.
                        response.reservationPlaces = PR.PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id).ToArray();

                        // One summary trace for the whole read, then one Debug-level trace per
                        // returned place id.
                        SaveTraceMessage(ServiceIds.PlaceReservationsService, TraceAction.GetAll, typeof(Place));
                        foreach(var place in response.reservationPlaces)
                            SaveTraceMessage(ServiceIds.PlaceReservationsService, TraceAction.GetAll, typeof(Place), place.Id, "", ServiceTraceTypes.Debug);
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Builds a 7-day table of bookable minute ranges at one location, starting at dateFrom.
        /// Entry i is the day dateFrom plus i days, and each entry is a merged list of
        /// (startMinute, endMinute) pairs measured from midnight. Only dateFrom sets the window;
        /// the navigator spans dateFrom to dateFrom plus six days.
        /// </summary>
        public ReservationsResponse GetAllowedIntervals(int locationId, DateTime dateFrom, DateTime dateTo)
        {
            ReservationsResponse response = new ReservationsResponse();

            if (!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
            {
                response.Status = -1;
                response.Message = "csm_you_do_not_have_license_for_this_product";
                response.Translated = false;
                return response;
            }
            else if (CurrentSessionType != SessionTypes.User_Session)
            {
                response.Status = -2;
                response.Message = "Invalid session";
                return response;
            }
            else if(!sessionData.User.AllowPlaceReservations)
            {
                response.Status = -3;
                response.Message = "Error! No access!";
                return response;
            }
            else
            {
                // This method takes the global write lock, not the read lock that the other query
                // methods use, and holds it for the whole computation.
                using(LockManager.Locker.WriteLock())
                {
                    using(DAL.DBManager.dbHelper.GetConnection())
                    {
                        // Gives the same -3 as a missing AllowPlaceReservations flag when the
                        // location is not among the user's reservation locations, so the caller
                        // cannot tell the two cases apart.
                        var allowedLocations = PR.PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id).Select(p => p.Id);
                        if(!allowedLocations.Contains(locationId))
                        {
                            response.Status = -3;
                            response.Message = "Error! No access!";
                            return response;
                        }

                        // Seven empty day buckets are created up front, so the index i in the loop
                        // below always has a list to add to, even for days with no active
                        // interval.
                        List<List<Tuple<int, int>>> intervals = new List<List<Tuple<int, int>>>(7);

                        //result prep
                        for(int i = 0; i < 7; i++)
                        {
                            intervals.Add(new List<Tuple<int, int>>());
                        }

                        PT.TAWorktimesNavigator navigator = null;

                        //Navigator initialization
                        using(sessionData.User.Locker.ObjectWriteLock())
                        {
                            using(FentevoTransaction transaction = DAL.DBManager.dbHelper.BeginTransaction())
                            {
                                try
                                {
                                    // Construction happens inside a transaction under the user's
                                    // object write lock. On success the transaction is committed;
                                    // if construction throws, navigator stays null.
                                    navigator = new PT.TAWorktimesNavigator(sessionData.User.Id, dateFrom, dateFrom.AddDays(6.0));
                                    transaction.Commit();
                                }
                                catch(Exception e)
                                {
                                    // A failed navigator setup is logged and rolled back but not
                                    // rethrown; the null navigator check below turns it into
                                    // status -8.
                                    log.LogMessage(Message.ServerError, "Exception initializing TAWorktimesNavigator. Trying rollback.", e);
                                    try { transaction.Rollback(); }
                                    catch(Exception e1) { log.LogMessage(Message.ServerError, "Initializing TAWorktimesNavigator rollback exception", e1); }
                                }
                            }
                        }

                        // The interval filtering needs the navigator for region and rest-day
                        // lookups, so without it no intervals are returned.
                        if(navigator != null)
                        {
                            // Outer loop is per timetable interval and inner loop is per day, so
                            // each interval is tested against each of the 7 dates and lands in
                            // that date's bucket.
                            foreach(var interval in AllIntervalsForUserOnLocation(sessionData.User.Id, locationId))
                            {
                                var currentDate = dateFrom;
                                for(int i = 0; i < 7; i++)
                                {
                                    //Intervalid on paevadele
                                    int regionId = navigator.GetRegionId(locationId, currentDate);
                                    // Region, holiday and rest-day status are looked up again for
                                    // every interval-day pair, and the region comes from the
                                    // navigator for this location and date.
                                    bool isHoliday = PR.HolidayRepository.IsHoliday(currentDate, regionId);
                                    bool isRestday = navigator.IsRestday(locationId, currentDate);
                                    // The repository decides whether the interval applies on this
                                    // date, given its holiday and rest-day flags.
                                    if(PR.TimetablesRepository.IsIntervalActiveOnDate(interval, currentDate, isHoliday, isRestday))
                                    {
                                        // A StopMin of 0 is read as end of day. For example, an
                                        // interval with StartMin 480 and StopMin 0 becomes (480,
                                        // 1440), that is 08:00 to midnight.
                                        intervals[i].Add(new Tuple<int, int>(interval.StartMin, interval.StopMin > 0 ? interval.StopMin : 24 * 60));
                                    }

                                    currentDate = currentDate.AddDays(1.0);
                                }
                            }

                            response.allowedIntervals = new List<List<Tuple<int, int>>>();
                            // Each day's raw list can hold overlapping or touching ranges from
                            // several intervals; MergeIntervals collapses them, so the response
                            // has one entry per continuous block.
                            foreach(var day in intervals)
                            {
                                response.allowedIntervals.Add(MergeIntervals(day));
                            }

                            SaveTraceMessage(ServiceIds.PlaceReservationsGetAllowedIntervals, TraceAction.GetAll, typeof(PlaceReservation));
                        }
                        else
                        {
                            // Reached only when navigator construction failed above;
                            // allowedIntervals is left unset.
                            response.Status = -8;
                            response.Message = "There was a problem processing your request. Please refresh the page and try again.";
                        }
                    }
                }
                return response;
            }
        }

        /// <summary>
        /// Lists reservations at one location between two instants. The fetch runs under the global
        /// read lock; afterwards the returned objects are marked as the caller's own, or have their
        /// ids hidden.
        /// </summary>
        public ReservationsResponse GetReservations(int locationId, DateTime reservationStart, DateTime reservationEnd)
        {
            ReservationsResponse response = new ReservationsResponse();

            using(LockManager.Locker.UpgradableReadLock())
            {
                if(!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                else if(CurrentSessionType != SessionTypes.User_Session)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response;
                }
                // Unlike the licence and session checks, this is a separate if, but it returns in
                // the same way, so the order of the three checks still decides which status is
                // reported.
                if(!sessionData.User.AllowPlaceReservations)
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response;
                }

                using(DAL.DBManager.dbHelper.GetConnection())
                {
                    // Reservations are fetched for the requested location and time range as the
                    // repository returns them; any state filtering is up to the repository.
                    response.reservations = PR.AddonReservationsRepository.GetReservations(locationId, reservationStart, reservationEnd);

                    SaveTraceMessage(ServiceIds.PlaceReservationsGetReservations, TraceAction.GetAll, typeof(PlaceReservation));
                    foreach(var placeReservation in response.reservations)
                        SaveTraceMessage(ServiceIds.PlaceReservationsGetReservations, TraceAction.GetAll, typeof(PlaceReservation), placeReservation.Id, "", ServiceTraceTypes.Debug);
                }
            }

            // The caller's own reservations are flagged ownReservation. Every other reservation
            // has its Id set to 0, so the caller gets the time slot but not the id of another
            // user's booking.
            foreach(var placeReservation in response.reservations)
            {
                if(placeReservation.userId == sessionData.User.Id)
                {
                    placeReservation.ownReservation = true;
                }
                else
                {
                    placeReservation.Id = 0;
                }
            }

            return response;
        }

        /// <summary>
        /// Merges intervals, that overlap or end/begin at the same time, into larger intervals
        /// </summary>
        private List<Tuple<int, int>> MergeIntervals(List<Tuple<int, int>> source)
        {
            // An empty input is returned as the same list instance rather than a new one.
            if(source.Count == 0)
                return source;

            List<Tuple<int, int>> result = new List<Tuple<int, int>>();
            // Sorting by start makes a single forward pass enough. For example,
            // [(600,720),(480,600),(721,900),(1000,1100)] sorts to
            // (480,600),(600,720),(721,900),(1000,1100). The first two merge to (480,720); 721 is
            // not more than 720+1, so that merges to (480,900); (1000,1100) starts a new block.
            // The result is [(480,900),(1000,1100)].
            source = source.OrderBy(i => i.Item1).ToList();

            int currentStart = source[0].Item1;
            int currentEnd = source[0].Item2;
            for(int i = 1; i < source.Count; i++)
            {
                int nextStart = source[i].Item1;
                int nextEnd = source[i].Item2;

                //Arvestusinterval kattub jargmisega v i is juba konsekutiivne
                if(nextStart <= currentEnd + 1)
                {
                    // The end only grows. A range fully inside the current one, such as (500,550)
                    // inside (480,900), leaves currentEnd at 900.
                    currentEnd = nextEnd > currentEnd ? nextEnd : currentEnd;
                }
                else
                {
                    //Praeguse arvestusintervalli lopp, lisame intervalli listi ja loome uue
                    result.Add(new Tuple<int, int>(currentStart, currentEnd));
                    //Uus arvestusinterval
                    currentStart = nextStart;
                    currentEnd = nextEnd;
                }
            }
            //Lisa viimane arvestusinterval
            result.Add(new Tuple<int, int>(currentStart, currentEnd));

            return result;
        }

        /// <summary>
        /// Returns the intervals of the first reservation timetable that the user can reach through
        /// an access on this location, or an empty list if there is none. Group membership and
        /// accesses are both taken at the current time, not at the time of the reservation being
        /// checked.
        /// </summary>
        private List<Interval> AllIntervalsForUserOnLocation(int userId, int locationId)
        {
            List<Interval> list = new List<Interval>();

            DateTime now = DateTime.Now;
            // Group ids are collected once and then checked for each access.
            List<int> userGroups = PR.AccessGroupsRepository.GetUserAccessGroupsByUserId(userId, now).Select(g => g.Aid).ToList();

            foreach(var access in PR.AccessGroupsRepository.GetAccesses(now, locationId, false))
            {
                // An access tied to an access group (AccessGroup > 0) applies only if the user is
                // in that group; a value of 0 or less means no group restriction.
                if(access.AccessGroup > 0)
                {
                    if(!userGroups.Contains(access.AccessGroup))
                        continue;
                }
                // An access tied to a user (UserId > 0) applies only to that user. An access with
                // neither group nor user set applies to everyone.
                if(access.UserId > 0)
                {
                    if(access.UserId != userId)
                        continue;
                }

                var timetable = PR.TimetablesRepository.Get(access.TimetableId);

                // Accesses with a missing timetable, or a timetable not marked as a reservation
                // timetable, are skipped, so the search moves on to the next access.
                if(timetable == null || !timetable.isReservationTimetable)
                    continue;

                list.AddRange(timetable.Intervals);

                // The search stops at the first usable timetable, so intervals from later accesses
                // are never combined with it; the order of GetAccesses decides which timetable
                // wins.
                break;
            }

            return list;
        }

        /// <summary>
        /// Books exactly one interval-length slot, which is then stretched to the location's
        /// minimum interval count. Access is checked at four levels: the location list, the time
        /// window, the timetable and a free-slot check. Everything after the window check runs
        /// under the user's object write lock in a single transaction.
        /// </summary>
        public ReservationsResponse AddReservation(PlaceReservation placeReservation)
        {
            ReservationsResponse response = new ReservationsResponse();

            using(LockManager.Locker.WriteLock())
            {
                if(!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                else if(CurrentSessionType != SessionTypes.User_Session)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response;
                }
                if(!sessionData.User.AllowPlaceReservations)
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response;
                }

                using(DAL.DBManager.dbHelper.GetConnection())
                {
                    // These are copied out because reservationEnd is extended below, and the
                    // extended value, not the requested one, is used for the window check, the
                    // timetable filter, the conflict check and the insert.
                    int locationId = placeReservation.locationId;
                    DateTime reservationStart = placeReservation.reservationStart;
                    DateTime reservationEnd = placeReservation.reservationEnd;

                    // The location must be one the user may reserve; otherwise the status is -3,
                    // the same as a missing flag.
                    var allowedLocations = PR.PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id).Select(p => p.Id);
                    if(!allowedLocations.Contains(locationId))
                    {
                        response.Status = -3;
                        response.Message = "Error! No access!";
                        return response;
                    }

                    Place place = PR.PlacesRepository.GetPlace(locationId);

                    // The requested span must equal exactly one interval. With
                    // reservationIntervalDuration 30, 10:00 to 10:30 passes, while 10:00 to 11:00
                    // gives -4 even though it is a whole number of intervals.
                    if((reservationEnd - reservationStart).TotalMinutes != place.reservationIntervalDuration)
                    {
                        response.Status = -4;
                        response.Message = "Error! Wrong interval duration!";
                        return response;
                    }
                    // The end is pushed out to cover the minimum number of intervals. With
                    // duration 30 and reservationMinIntervalCount 2, 10:00 to 10:30 becomes 10:00
                    // to 11:00; with a count of 1 the end is unchanged.
                    reservationEnd = reservationEnd.AddMinutes(place.reservationIntervalDuration * (place.reservationMinIntervalCount - 1));

                    DateTime now = DateTime.Now;
                    // The start must be at least reservationMinTimeBefore minutes from now, and
                    // the extended end at most reservationMaxTimeBefore minutes from now, both
                    // measured from the same instant, now.
                    DateTime minTime = now.AddMinutes(place.reservationMinTimeBefore);
                    DateTime maxTime = now.AddMinutes(place.reservationMaxTimeBefore);

                    if(reservationStart < minTime || reservationEnd > maxTime)
                    {
                        response.Status = -5;
                        response.Message = "Error! Location can not be reserved at given time.";
                        return response;
                    }

                    using(sessionData.User.Locker.ObjectWriteLock())
                    {
                        using(FentevoTransaction transaction = DAL.DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // Only intervals that cover the slot's time of day are kept:
                                // StartMin at or before the start minute, and StopMin at or after
                                // the end minute, or 0 for end of day. For example, 480 to 1020
                                // (08:00 to 17:00) covers 10:00 to 11:00 (600 to 660).
                                List<Interval> intervals = AllIntervalsForUserOnLocation(sessionData.User.Id, locationId).Where(i => i.StartMin <= reservationStart.Hour * 60 + reservationStart.Minute && (i.StopMin >= reservationEnd.Hour * 60 + reservationEnd.Minute || i.StopMin == 0)).ToList();

                                // The navigator is built only for the reservation's start date,
                                // which is also the only date checked here.
                                PT.TAWorktimesNavigator navigator = new PT.TAWorktimesNavigator(sessionData.User.Id, reservationStart.Date);
                                int regionId = navigator.GetRegionId(locationId, reservationStart.Date);
                                bool isHoliday = PR.HolidayRepository.IsHoliday(reservationStart.Date, regionId);
                                bool isRestday = navigator.IsRestday(locationId, reservationStart.Date);

                                bool activeTTFound = false;
                                foreach(var interval in intervals)
                                {
                                    if(PR.TimetablesRepository.IsIntervalActiveOnDate(interval, reservationStart.Date, isHoliday, isRestday))
                                    {
                                        activeTTFound = true;
                                    }
                                }
                                // Returning here exits the using block without calling Commit; at
                                // this point nothing has been written in the transaction.
                                if(!activeTTFound)
                                {
                                    response.Status = -3;
                                    response.Message = "Error! No access!";
                                    return response;
                                }

                                // Any reservation that is not canceled and overlaps the extended
                                // period, as returned by the repository, blocks the booking,
                                // including the caller's own earlier bookings.
                                var takenPlaces = PR.AddonReservationsRepository.GetReservations(locationId, reservationStart, reservationEnd).Where(pr => pr.reservationState != PlaceReservation.ReservationState.Canceled).ToList();

                                if(takenPlaces.Count == 0)
                                {
                                    // The insert, marker and commit happen only for a place
                                    // flagged isReservationLocation; otherwise
                                    // response.reservations stays unset and no status is assigned.
                                    if(place.isReservationLocation)
                                    {
                                        PlaceReservation newPlaceReservation = PR.AddonReservationsRepository.AddReservation(sessionData.User.Id, locationId,
                                                                                                            reservationStart, reservationEnd, now);

                                        // The marker is built from the new reservation and the
                                        // same now timestamp that was stored on it, then marks the
                                        // affected controllers before the commit.
                                        var markerPlace = new PS.ChangedControllerMarkers.PlaceReservationsControllerMarker(newPlaceReservation, now);
                                        markerPlace.MarkAffectedControllers();

                                        response.reservations = new List<PlaceReservation>() { newPlaceReservation };

                                        SaveTraceMessage(ServiceIds.PlaceReservationsAddReservation, TraceAction.Insert, typeof(PlaceReservation), newPlaceReservation.Id);

                                        transaction.Commit();
                                    }
                                }
                                else
                                {
                                    // When the slot is taken, the conflicting reservations are
                                    // returned, with the caller's own flagged and the ids of all
                                    // others set to 0, as in GetReservations.
                                    response.reservations = takenPlaces;

                                    foreach(var reservation in response.reservations)
                                    {
                                        if(reservation.userId == sessionData.User.Id)
                                        {
                                            reservation.ownReservation = true;
                                        }
                                        else
                                        {
                                            reservation.Id = 0;
                                        }
                                    }

                                    // A conflict is reported only through this message; Status is
                                    // not set on this path.
                                    response.Message = "ErrorTaken";
                                }
                            }
                            catch(Exception e)
                            {
                                // Any exception from the timetable lookup, the navigator or the
                                // writes is logged, the transaction is rolled back (a rollback
                                // failure is logged separately), and the caller gets -8.
                                log.LogMessage(Message.ServerError, "Exception adding place reservation. Trying rollback.", e);
                                try { transaction.Rollback(); }
                                catch(Exception e1) { log.LogMessage(Message.ServerError, "Adding place reservation rollback exception", e1); }

                                response.Status = -8;
                                response.Message = "There was a problem processing your request. Please refresh the page and try again.";
                            }
                        }
                    }
                }
            }
            return response;
        }

        /// <summary>
        /// Marks a reservation as canceled rather than deleting it. Allowed for the owner, or for a
        /// caller with the edit right on other users' reservations in the owner's department.
        /// </summary>
        public ReservationsResponse CancelReservation(int id)
        {
            ReservationsResponse response = new ReservationsResponse();

            using(LockManager.Locker.WriteLock())
            {
                if(!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                else if(CurrentSessionType != SessionTypes.User_Session)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response;
                }
                else if(!sessionData.User.AllowPlaceReservations)
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response;
                }

                using(DAL.DBManager.dbHelper.GetConnection())
                {
                    using(FentevoTransaction transaction = DAL.DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The lookup runs inside the transaction, so the read and the status
                            // change share it.
                            var reservation = PR.AddonReservationsRepository.GetReservation(id);
                            if(reservation != null)
                            {
                                // The owner is always allowed; the department right is checked
                                // only for someone else's reservation.
                                bool haveRight = reservation.userId == sessionData.User.Id;
                                if(!haveRight)
                                {
                                    var user = PR.UsersRepository.GetUser(reservation.userId);

                                    // The right is checked against the owner's department id as a
                                    // string; user is the reservation's owner, not the caller.
                                    haveRight = userACL.HasRight(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit, user.DepartmentId.ToString());
                                }
                                if(haveRight)
                                {
                                    DateTime now = DateTime.Now;
                                    // The marker is built from the reservation as it was fetched,
                                    // before its status is set to Canceled, and uses the same now
                                    // as the status change.
                                    var reservationMarker = new PS.ChangedControllerMarkers.PlaceReservationsControllerMarker(reservation, now);

                                    //status on 3 ehk cancel
                                    PR.AddonReservationsRepository.SetReservationStatus(reservation.Id, PlaceReservation.ReservationState.Canceled, now);
                                    reservationMarker.MarkAffectedControllers();

                                    SaveTraceMessage(ServiceIds.PlaceReservationsCancelReservation, TraceAction.Update, typeof(PlaceReservation), reservation.Id);

                                    // Committed only after the status change, the controller
                                    // marking and the trace have all succeeded; the -6 and -7
                                    // branches return nothing and do not commit.
                                    transaction.Commit();
                                }
                                else
                                {
                                    response.Status = -6;
                                    response.Message = "Error! Not allowed to cancel";
                                }
                            }
                            else
                            {
                                // An unknown id gives -7 with a message key; no transaction work
                                // has been done at this point.
                                response.Status = -7;
                                response.Message = "ErrorNoReservation";
                            }

                        }
                        catch(Exception e)
                        {
                            log.LogMessage(Message.ServerError, "Exception canceling place reservation. Trying rollback.", e);
                            try { transaction.Rollback(); }
                            catch(Exception e1) { log.LogMessage(Message.ServerError, "Canceling place reservation rollback exception", e1); }

                            response.Status = -8;
                            response.Message = "There was a problem processing your request. Please refresh the page and try again.";
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Lists reservations across all the caller's reservation locations in a time range. Each
        /// user's reservations per place are merged, and each result is marked with the owner's
        /// name and whether the caller may edit it. Callers without AllowPlaceReservations still
        /// pass if they hold the other-reservations right on at least one department.
        /// </summary>
        public ReservationsResponse GetAllReservations(DateTime reservationStart, DateTime reservationEnd)
        {
            ReservationsResponse response = new ReservationsResponse();

            using(LockManager.Locker.UpgradableReadLock())
            {
                if(!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                else if(CurrentSessionType != SessionTypes.User_Session)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response;
                }
                else if(!sessionData.User.AllowPlaceReservations && !PR.UsersRepository.HasRightOnAnyDepartment(sessionData.User, AdminRight.ObjectTypeEnum.aotOtherPlaceReservations))
                {
                    // Rejected only when both conditions fail: the caller has no reservation flag
                    // and no department-level right over other users' reservations.
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response;
                }

                // Places come from the caller's own reservation locations, even for callers who
                // pass only through the department right.
                var listPlace = PR.PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id);
                var placeReservations = new List<PlaceReservation>();
                // Without a department argument this checks the right globally. allowedDepartments
                // lists the department ids that the right covers, and is used only when the global
                // right is missing.
                bool haveRightToSeeAll = userACL.HasRight(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit);
                var allowedDepartments = userACL.GetObjectFilterFromRights<Department>(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit);

                foreach(var place in listPlace)
                {
                    // A null or empty list for a place adds nothing.
                    var listPlaceReservation = PR.AddonReservationsRepository.GetReservations(place.Id, reservationStart, reservationEnd);
                    if(listPlaceReservation != null && listPlaceReservation.Count > 0)
                    {
                        // Reservations are grouped by user within one place, so merging never
                        // combines two users or two places.
                        var adIdForFilteredPlaceRes = listPlaceReservation.Select(pres => pres.userId).Distinct().ToList();

                        foreach(var userId in adIdForFilteredPlaceRes)
                        {
                            var filteredPlaceRes = listPlaceReservation.Where(rfp => rfp.userId == userId).ToList();
                            // MergePlaceReservation runs only when a user has more than one
                            // reservation at the place; a single reservation is passed through as
                            // it is.
                            if(filteredPlaceRes.Count > 1)
                            {
                                List<PlaceReservation> mergedPR = PR.AddonReservationsRepository.MergePlaceReservation(filteredPlaceRes);
                                placeReservations.AddRange(mergedPR);
                            }
                            else
                            {
                                placeReservations.AddRange(filteredPlaceRes);
                            }
                        }
                    }
                }

                // userFilter holds the ids of users whose reservations the caller may edit: every
                // user with the global right, users in the allowed departments otherwise, and an
                // empty list if neither applies.
                var allUsers = PR.UsersRepository.GetAllUsers();
                List<int> userFilter = new List<int>();
                if(haveRightToSeeAll)
                {
                    userFilter = allUsers.Select(au => au.Id).ToList();
                }
                else
                {
                    if(allowedDepartments != null)
                    {
                        var filteredUsers = allUsers.Where(au => allowedDepartments.Contains(au.DepartmentId)).ToList();
                        if(filteredUsers != null)
                        {
                            userFilter = filteredUsers.Select(fu => fu.Id).ToList();
                        }
                    }
                }
                // Each reservation gets its owner's display name when the user still exists. The
                // caller's own reservations are always editable; others are editable when the
                // owner is in userFilter.
                foreach(var placeRes in placeReservations)
                {
                    var userRes = PR.UsersRepository.GetUser(placeRes.userId);
                    if(userRes != null)
                    {
                        placeRes.LastAndFirstName = userRes.LastAndFirstName;
                    }
                    if(placeRes.userId == sessionData.User.Id)
                    {
                        placeRes.ownReservation = true;
                        placeRes.canEditReservation = true;
                    }
                    else if(userFilter.Contains(placeRes.userId))
                    {
                        placeRes.canEditReservation = true;
                    }
                    else
                    {
                        // Reservations the caller may not edit keep their time slot but lose their
                        // Id, as in GetReservations.
                        placeRes.canEditReservation = false;
                        placeRes.Id = 0;
                    }
                }

                response.reservations = placeReservations;
                response.reservationPlaces = listPlace.ToArray();
            }

            return response;
        }

        /// <summary>
        /// Creates a reservation (Id 0) or edits one (Id &gt; 0) for any user the caller may
        /// manage, either as a single booking or repeated daily until repeatUntil. Times are
        /// snapped to the location's interval grid and stretched to the minimum length. Every
        /// occurrence is checked for availability, and the whole period must fall inside the
        /// booking window. In repeat mode, only days on which a timetable interval is active are
        /// written.
        /// </summary>
        public ReservationsResponse AddEditReservationForPeriod(PlaceReservation placeReservation)
        {
            ReservationsResponse response = new ReservationsResponse();

            using(LockManager.Locker.WriteLock())
            {
                if(!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response;
                }
                else if(CurrentSessionType != SessionTypes.User_Session)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response;
                }
                // The AllowPlaceReservations flag is required only when booking for oneself;
                // booking for another user is controlled by the department right below instead.
                if(placeReservation.userId == sessionData.User.Id && !sessionData.User.AllowPlaceReservations)
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response;
                }
                // placeReservation.userId names the user the reservation is for; an unknown id
                // stops with -9.
                User user = PR.UsersRepository.GetUser(placeReservation.userId);
                if(user == null)
                {
                    response.Status = -9;
                    response.Message = "Unknown user";
                    return response;
                }

                // Acting for another user requires the edit right over that user's department,
                // otherwise -10.
                if(sessionData.User.Id != user.Id)
                {
                    if(!userACL.HasRight(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit, user.DepartmentId.ToString()))
                    {
                        response.Status = -10;
                        response.Message = "User doesn't have right to edit for users from department with id: " + user.DepartmentId.ToString();
                        return response;
                    }
                }

                // The lock is on the target user's object, not the caller's, because the
                // reservations are written for that user.
                using(user.Locker.ObjectWriteLock())
                {
                    using(var conn = DAL.DBManager.dbHelper.GetConnection())
                    {
                        using(FentevoTransaction transaction = DAL.DBManager.dbHelper.BeginTransaction())
                        {
                            try
                            {
                                // The place is read inside the transaction; the early returns
                                // below leave the block without calling Commit.
                                Place place = PR.PlacesRepository.GetPlace(placeReservation.locationId);
                                if(place == null)
                                {
                                    response.Status = -11;
                                    response.Message = "Reservation location not found.";
                                    return response;
                                }

                                // For an edit, the stored reservation's owner is checked as well,
                                // because it may differ from placeReservation.userId in the
                                // request.
                                if(placeReservation.Id > 0)
                                {
                                    var emReservation = PR.AddonReservationsRepository.GetReservation(placeReservation.Id);

                                    if(emReservation == null)
                                    {
                                        response.Status = -7;
                                        response.Message = "Reservation with id: " + placeReservation.Id.ToString() + " not found";
                                        return response;
                                    }

                                    // Editing someone else's stored reservation needs the
                                    // department right over its current owner; a missing owner
                                    // also gives -6.
                                    if(emReservation.userId != sessionData.User.Id)
                                    {
                                        var owner = PR.UsersRepository.GetUser(emReservation.userId);
                                        if(owner == null || !userACL.HasRight(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit, owner.DepartmentId.ToString()))
                                        {
                                            response.Status = -6;
                                            response.Message = "Error! Not allowed to edit";
                                            return response;
                                        }
                                    }
                                }

                                int intervalDuration = place.reservationIntervalDuration;
                                int minIntervalCount = place.reservationMinIntervalCount;
                                int minTimeBefore = place.reservationMinTimeBefore;
                                int maxTimeBefore = place.reservationMaxTimeBefore;

                                //init
                                DateTime now = DateTime.Now;

                                // The window limits are aligned to the interval grid using only
                                // the minute of the hour. With now 10:17:00, intervalDuration 15
                                // and minTimeBefore 60: 17 % 15 = 2, so minTime = now + 58 =
                                // 11:15.
                                DateTime minTime = now.AddMinutes(minTimeBefore - now.Minute % intervalDuration);
                                // With the same now 10:17:00 and maxTimeBefore 1440: 1440 + (15 -
                                // 2) = 1453 minutes, so maxTime = next day 10:30. A minute already
                                // on the grid still adds a full interval, for example 10:15 gives
                                // next day 10:30.
                                DateTime maxTime = now.AddMinutes(maxTimeBefore + (intervalDuration - now.Minute % intervalDuration));

                                //Calculate rest of the things
                                DateTime startTime = placeReservation.reservationStart;
                                DateTime endTime = placeReservation.reservationEnd;
                                DateTime repeatUntil = placeReservation.repeatUntil;

                                //adjust for interval start and end times
                                int offset = (int)(startTime.TimeOfDay.TotalMinutes % intervalDuration);
                                // The start is rounded down to the grid. With a 15-minute
                                // interval, 09:07 becomes 09:00.
                                if(offset > 0)
                                    startTime = startTime.AddMinutes(-offset);

                                // The end is rounded up to the grid. With a 15-minute interval,
                                // 09:50 has offset 5 and becomes 09:50 + 10 = 10:00; an end
                                // already on the grid is left as it is.
                                offset = (int)(endTime.TimeOfDay.TotalMinutes % intervalDuration);
                                if(offset > 0)
                                    endTime = endTime.AddMinutes(intervalDuration - offset);

                                //adjust for minimal interval count
                                int minDurationMin = intervalDuration * minIntervalCount;
                                // A booking shorter than intervalDuration times minIntervalCount
                                // is extended from its start. With 15 and 4, 09:00 to 09:30
                                // becomes 09:00 to 10:00; longer bookings are left as they are.
                                if((endTime - startTime).TotalMinutes < minDurationMin)
                                {
                                    //pikendab end bajtime'i nii, et vahe suureks saada
                                    endTime = startTime.AddMinutes(minDurationMin);
                                }

                                List<DateTime> dtFilteredDate = new List<DateTime>();
                                // DateTime.MinValue in repeatUntil means a single booking; any
                                // other value turns on daily repetition.
                                bool bRepeatEnabled = placeReservation.repeatUntil != DateTime.MinValue;
                                if(bRepeatEnabled)//repeat daily multiple days
                                {
                                    // The aligned period is moved forward one day at a time while
                                    // its end date is on or before repeatUntil's date. Monday
                                    // 09:00 to 10:00 with repeatUntil Wednesday checks Monday,
                                    // Tuesday and Wednesday. The first unavailable day stops
                                    // everything with -5, before anything is written.
                                    for(DateTime dtRepeatStart = startTime, dtRepeatEnd = endTime; dtRepeatEnd.Date <= placeReservation.repeatUntil.Date; dtRepeatStart = dtRepeatStart.AddDays(1), dtRepeatEnd = dtRepeatEnd.AddDays(1))
                                    {
                                        if(!PR.AddonReservationsRepository.CheckIfReservationPeriodAvailable(placeReservation.Id, placeReservation.locationId, dtRepeatStart, dtRepeatEnd))
                                        {
                                            response.Status = -5;
                                            response.Message = "Error! Location can not be reserved at given time.";
                                            return response;
                                        }
                                    }
                                }
                                else//single reservation
                                {
                                    // The reservation's own Id is passed along with the period,
                                    // both for a new reservation and for an edit.
                                    if(!PR.AddonReservationsRepository.CheckIfReservationPeriodAvailable(placeReservation.Id, placeReservation.locationId, startTime, endTime))
                                    {
                                        response.Status = -5;
                                        response.Message = "Error! Location can not be reserved at given time.";
                                        return response;
                                    }
                                }

                                // As in AddReservation, only intervals that cover the aligned
                                // start and end time of day are kept, with StopMin 0 meaning end
                                // of day. The same filtered list is used for every repeated day.
                                List<Interval> timetable = AllIntervalsForUserOnLocation(placeReservation.userId, placeReservation.locationId).Where(i => i.StartMin <= startTime.TimeOfDay.TotalMinutes && (i.StopMin >= endTime.TimeOfDay.TotalMinutes || i.StopMin == 0)).ToList();
                                PT.TAWorktimesNavigator navigator;
                                // The navigator spans the raw requested start through repeatUntil
                                // in repeat mode, or through the requested end for a single
                                // booking.
                                if(bRepeatEnabled)
                                {
                                    navigator = new PT.TAWorktimesNavigator(placeReservation.userId, placeReservation.reservationStart, placeReservation.repeatUntil);
                                }
                                else
                                {
                                    navigator = new PT.TAWorktimesNavigator(placeReservation.userId, placeReservation.reservationStart, placeReservation.reservationEnd);
                                }
                                // The region is resolved once, for the first requested date, and
                                // reused for the holiday checks on every repeated day.
                                int regionId = navigator.GetRegionId(placeReservation.locationId, placeReservation.reservationStart.Date);
                                // The start must not be before minTime. In repeat mode the last
                                // occurrence's end is repeatUntil plus the end's time of day; for
                                // example, repeatUntil Wednesday 00:00 and end 10:00 give
                                // Wednesday 10:00, which must not be after maxTime.
                                if(minTime > startTime || (bRepeatEnabled ? maxTime < placeReservation.repeatUntil.AddMinutes(endTime.TimeOfDay.TotalMinutes) : maxTime < endTime))
                                {
                                    response.Status = -4;
                                    response.Message = "Reservation period invalid. Reservations can only be made between " + minTime.ToString("dd.MM.yyyy HH:mm") + " and " + maxTime.ToString("dd.MM.yyyy HH:mm");
                                    return response;
                                }

                                //Right checking
                                if(bRepeatEnabled)
                                {
                                    // In repeat mode a day without an active interval is skipped
                                    // instead of rejected. cycleStart moves in step with cycleEnd,
                                    // so each recorded start matches the startTime that the write
                                    // loop computes for the same day.
                                    DateTime cycleStart = startTime;
                                    //check only start day, enddate starts dates end day is contained in checked dates
                                    for(DateTime cycleEnd = endTime; cycleEnd.Date <= repeatUntil.Date; cycleEnd = cycleEnd.AddDays(1))
                                    {
                                        bool isHoliday = PR.HolidayRepository.IsHoliday(cycleStart.Date, regionId);
                                        bool isRestday = navigator.IsRestday(placeReservation.locationId, cycleStart.Date);
                                        foreach(var interval in timetable)
                                        {
                                            if(PR.TimetablesRepository.IsIntervalActiveOnDate(interval, cycleStart, isHoliday, isRestday))
                                            {
                                                // A date is added once for each active interval, so
                                                // it can appear more than once; the write loop only
                                                // asks whether it is present.
                                                dtFilteredDate.Add(cycleStart);
                                            }
                                        }
                                        cycleStart = cycleStart.AddDays(1);
                                    }
                                }
                                else
                                {
                                    //single day repeat
                                    bool isHoliday = PR.HolidayRepository.IsHoliday(placeReservation.reservationStart.Date, regionId);
                                    bool isRestday = navigator.IsRestday(placeReservation.locationId, placeReservation.reservationStart.Date);
                                    bool haveRight = false;

                                    foreach(var interval in timetable)
                                    {
                                        if(PR.TimetablesRepository.IsIntervalActiveOnDate(interval, placeReservation.reservationStart.Date, isHoliday, isRestday))
                                        {
                                            haveRight = true;
                                        }
                                    }

                                    // For a single booking, no active interval on the start date
                                    // gives -3, before anything is written.
                                    if(!haveRight)
                                    {
                                        response.Status = -3;
                                        response.Message = "Error! No access!";
                                        return response;
                                    }
                                }

                                // The marker is built from the request object before the write
                                // loops change its times and Id.
                                PS.ChangedControllerMarkers.PlaceReservationsControllerMarker marker = new PS.ChangedControllerMarkers.PlaceReservationsControllerMarker(placeReservation, now);

                                if(bRepeatEnabled)
                                {
                                    // The same daily stepping as the availability loop, starting
                                    // again from the aligned startTime and endTime; only days
                                    // recorded in dtFilteredDate are written.
                                    for(; endTime.Date <= repeatUntil.Date; endTime = endTime.AddDays(1))
                                    {
                                        if(dtFilteredDate.Contains(startTime))
                                        {
                                            //If Id is 0 then add reservation if not 0 Edit reservation
                                            if(placeReservation.Id == 0)
                                            {
                                                // A new reservation is stored for the target user,
                                                // not the caller.
                                                PR.AddonReservationsRepository.AddReservation(user.Id, place.Id, startTime, endTime, now);
                                            }
                                            else
                                            {
                                                placeReservation.reservationStart = startTime;
                                                placeReservation.reservationEnd = endTime;
                                                placeReservation.reservedOn = now;
                                                // For an edit, the first written day updates the
                                                // stored reservation. Id is then set to 0, so each
                                                // later active day in the loop is inserted as a new
                                                // reservation.
                                                PR.AddonReservationsRepository.SaveReservation(placeReservation);
                                                placeReservation.Id = 0;
                                            }
                                        }
                                        startTime = startTime.AddDays(1);
                                    }
                                }
                                else
                                {
                                    //If Id is 0 then add reservation if not 0 Edit reservation
                                    if(placeReservation.Id == 0)
                                    {
                                        // A single booking with Id 0 is inserted with the aligned
                                        // and extended times.
                                        PR.AddonReservationsRepository.AddReservation(user.Id, place.Id, startTime, endTime, now);
                                    }
                                    else
                                    {
                                        placeReservation.reservationStart = startTime;
                                        placeReservation.reservationEnd = endTime;
                                        placeReservation.reservedOn = now;
                                        PR.AddonReservationsRepository.SaveReservation(placeReservation);
                                    }
                                }

                                marker.MarkAffectedControllers();

                                transaction.Commit();
                            }
                            catch(Exception e)
                            {
                                // The log text says editing or adding, depending on whether the
                                // request carried an Id; the transaction is rolled back, and a
                                // rollback failure is logged separately.
                                log.LogMessage(Message.ServerError, "Exception " + (placeReservation.Id > 0 ? "editing" : "adding") + " reservation for period. Trying rollback.", e);
                                try { transaction.Rollback(); }
                                catch(Exception e1) { log.LogMessage(Message.ServerError, (placeReservation.Id > 0 ? "Editing" : "Adding") + " reservation for period rollback exception.", e1); }
                            }
                        }
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Lists the users the caller may book for: everyone with the global edit right on other
        /// users' reservations, users in the right's departments otherwise, and nobody when neither
        /// applies. Only users with AllowPlaceReservations set are returned.
        /// </summary>
        public UsersServiceMinimalGetResponse GetAllowedReservationUsers()
        {
            UsersServiceMinimalGetResponse response = new UsersServiceMinimalGetResponse();

            if(!CodeksConfigManager.haveLicense(HardwareLicences.BIT_AccessControl, HardwareLicences.BIT_TANotServer))
            {
                response.Status = -1;
                response.Message = "csm_you_do_not_have_license_for_this_product";
                response.Translated = false;
                return response;
            }
            else if(CurrentSessionType != SessionTypes.User_Session)
            {
                response.Status = -2;
                response.Message = "Invalid session";
                return response;
            }
            else
            {
                using(LockManager.Locker.UpgradableReadLock())
                {
                    bool hasRightToAll = userACL.HasRight(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit);
                    List<int> allowedDepartments = userACL.GetObjectFilterFromRights<Department>(AdminRight.ObjectTypeEnum.aotOtherPlaceReservations, AdminRight.ActionsEnum.aeEdit);

                    var users = new List<User>();
                    // An empty or null department filter without the global right leaves users as
                    // an empty list, so the response carries no users.
                    if(hasRightToAll)
                    {
                        users = PR.UsersRepository.GetAllUsers();
                    }
                    else if(allowedDepartments != null && allowedDepartments.Count > 0)
                    {
                        users = PR.UsersRepository.GetAllUsers();
                        users = users.FindAll(usr => allowedDepartments.Contains(usr.DepartmentId));
                    }

                    if(users.Count > 0)
                    {
                        foreach(var user in users)
                        {
                            // Users without the reservation flag are left out, even when they are
                            // in an allowed department.
                            if(user.AllowPlaceReservations)
                            {
                                response.BasicUsers.Add(PR.UsersRepository.GetBasicUserInfoFromUser(user));
                            }
                        }
                    }

                    // A single summary trace is written with object id 0, whether or not any users
                    // were returned.
                    SaveTraceMessage(ServiceIds.PlaceReservationsGetAllowedUsers, TraceAction.GetAll, typeof(User), 0, "Get users for reservations");
                }
            }
            return response;
        }
    }
}
