/*
 * Serves the JSON endpoints for place reservations. They list the locations a user may reserve,
 * build per-day minute ranges in which booking is allowed, and read, add, cancel and bulk-create
 * or edit reservations. They also list the users a manager may book for. Every action checks a
 * license and that the session is a user session, and replies with a negative Status and a message
 * when a check fails. Reads run under the global LockManager upgradable read lock, and changes run
 * under its write lock, plus a user object lock and a database transaction that is committed only
 * at the end of a successful path. Two private helpers are shared: AllIntervalsForUserOnLocation
 * picks the reservation timetable intervals granted to a user at a location, and MergeIntervals
 * joins overlapping minute ranges.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.Application.Services;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Extensions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest.Services.AddonModules.Reservations
{
    using Access = Fentevo.Domain.Access;
    /// <summary>
    /// Each action is reached at json/ followed by its method name, so renaming a public method
    /// changes its URL.
    /// </summary>
    [ApiController]
    [Route("json/[action]")]
    public class PlaceReservationController : FentevoWebApiControllerBase
    {        
        /// <summary>
        /// Passes its own type and the HTTP context accessor to FentevoWebApiControllerBase; the
        /// constructor holds no state of its own.
        /// </summary>
        public PlaceReservationController(IHttpContextAccessor httpContextAccessor) : base(typeof(PlaceReservationController), httpContextAccessor) { }

        [HttpPost]
        public JsonResult GetReservationLocations()
        {
            // Returns the places the session user may reserve. Unlike most actions below, it
            // checks only the license and the session type, not AllowPlaceReservations.
            ReservationsResponse response = new ReservationsResponse();

            // The early returns inside this using block leave it, so the lock is released on every
            // path.
            using (LockManager.Locker.UpgradableReadLock()) {

                // Translated is set to false only for this license message; the other failure
                // messages leave it at its default.
                if (!CodeksConfigManager.haveLicense(7, 10)) {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response.JsonResultWrapped();
                }

                // Any session type other than STUser stops here with Status -2, before any
                // repository is read.
                if (CurrentSessionType != SessionTypes.STUser) {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response.JsonResultWrapped();
                }

                // ToArray takes the result once, so the trace loop below and the serialized
                // response see the same places.
                response.reservationPlaces = PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id).ToArray();

                //trace
                SaveTraceMessage(ServiceIds.LanvatoReservations, TraceAction.Get, typeof(Place));
                // One summary trace is written, then one Detail trace per place Id, so the trace
                // volume grows with the number of returned places.
                foreach (Place p in response.reservationPlaces)
                {
                    SaveTraceMessage(ServiceIds.LanvatoReservations, TraceAction.Get, typeof(Place), p.Id, "", ServiceTraceTypes.Detail);
                }
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult GetAllowedIntervals(ReservationsRequest request)
        {
            // The request values are copied before any check; only dateFrom and locationId take
            // part in the result below.
            var dateFrom = request.DateFrom;
            var dateTo = request.DateTo;
            var locationId = request.LocationId;

            ReservationsResponse response = new ReservationsResponse();

            // These checks run before any lock is taken, unlike GetReservationLocations, which
            // checks inside its lock.
            if (!CodeksConfigManager.haveLicense(7, 10))
            {
                response.Status = -1;
                response.Message = "csm_you_do_not_have_license_for_this_product";
                response.Translated = false;
                return response.JsonResultWrapped();
            }

            if (CurrentSessionType != SessionTypes.STUser)
            {
                response.Status = -2;
                response.Message = "Invalid session";
                return response.JsonResultWrapped();
            }

            // A user with the AllowPlaceReservations flag cleared gets the same -3 reply as a user
            // without access to the location below, so the client cannot tell the two apart.
            if (!sessionData.User.AllowPlaceReservations)
            {
                response.Status = -3;
                response.Message = "Error! No access!";
                return response.JsonResultWrapped();
            }

            // The global write lock is held for the whole computation, including the transaction
            // around the worktime navigator.
            using (LockManager.Locker.WriteLock())
            {
                // The location must be one of the user's reservable places; this is the same list
                // that GetReservationLocations returns.
                if (!PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id).Select(p => p.Id).Contains(locationId))
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response.JsonResultWrapped();
                }

                // Index i holds the ranges for day dateFrom + i. The capacity of 7 only
                // preallocates space, so the loop below is what creates the seven empty day lists.
                List<List<Tuple<int, int>>> workIntervals = new List<List<Tuple<int, int>>>(7);

                for (int j = 0; j < 7; j++)
                {
                    workIntervals.Add(new List<Tuple<int, int>>());
                }

                // taNav stays null when construction throws, and that null later selects the -8
                // reply instead of an exception reaching the client.
                TAWorktimesNavigator taNav = null;
                // The navigator is built under the user's object write lock and inside a
                // transaction. The transaction is committed once construction succeeds, and rolled
                // back and logged when it fails, without rethrowing.
                using (sessionData.User.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction trans = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The navigator spans dateFrom through dateFrom + 6, the same seven
                            // days that the day loop below walks.
                            taNav = new TAWorktimesNavigator(sessionData.User.Id, dateFrom, dateFrom.AddDays(6));
                            trans.Commit();
                        }
                        catch (Exception e)
                        {
                            // A failing rollback is logged as a second entry, so the first
                            // exception is still recorded before the rollback is attempted.
                            log.LogMessage(FentevoLib.Logger.Message.Error, "Exception initializing TAWorktimesNavigator. Trying rollback.", e);
                            try {
                                trans.Rollback();
                            }
                            catch (Exception e2) {
                                log.LogMessage(FentevoLib.Logger.Message.Error, "Initializing TAWorktimesNavigator rollback exception", e2);
                            }
                        }
                    }
                }
                

                if (taNav != null)
                {
                    // The intervals come from the first reservation-type timetable in the access
                    // rules that matches this user; see AllIntervalsForUserOnLocation.
                    List<Interval> intervals = AllIntervalsForUserOnLocation(sessionData.User.Id, locationId);
                    foreach (Interval interval in intervals)
                    {
                        // The region, holiday and rest-day lookups are repeated for each interval
                        // on each of the seven days. For example, 3 intervals cause 21 rounds of
                        // lookups.
                        DateTime date = dateFrom;
                        for (int i = 0; i < 7; i++)
                        {
                            // The region Id for the date decides which holiday calendar IsHoliday
                            // checks, so the same date can count as a holiday at one location and
                            // not at another.
                            int regionId = taNav.GetRegionId(locationId, date);
                            bool isHoliday = HolidayRepository.IsHoliday(date, regionId);
                            bool isRestDay = taNav.IsRestday(locationId, date);
                            // IsIntervalActiveOnDate receives the holiday and rest-day flags, so
                            // an interval can be switched off on such days even when its weekday
                            // would match.
                            if (TimetablesRepository.IsIntervalActiveOnDate(interval, date, isHoliday, isRestDay))
                            {
                                // A StopMin of 0 is stored as 1440, meaning the range runs to
                                // midnight. For example, an interval 1080 to 0 becomes the range
                                // (1080, 1440).
                                workIntervals[i].Add(new Tuple<int, int>(interval.StartMin, interval.StopMin > 0 ? interval.StopMin : 1440));
                            }

                            date = date.AddDays(1);
                        }
                    }

                    // The merged lists keep the day order, so allowedIntervals[i] belongs to
                    // dateFrom + i. A day with no active interval stays an empty list, because
                    // MergeIntervals returns an empty input unchanged.
                    response.allowedIntervals = new List<List<Tuple<int, int>>>();
                    foreach (var workInt in workIntervals)
                    {
                        response.allowedIntervals.Add(MergeIntervals(workInt));
                    }
                    
                    // Only a summary trace is written here, with no per-day or per-interval detail
                    // entries.
                    SaveTraceMessage(ServiceIds.LanvatoReservationsGetAllowedIntervals, TraceAction.Get, typeof(PlaceReservation));
                }
                else {
                    // This branch is reached only when the navigator could not be built.
                    // allowedIntervals is left unset and the client is asked to reload.
                    response.Status = -8;
                    response.Message = "There was a problem processing your request. Please refresh the page and try again.";
                }


                
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult GetReservations(ReservationsRequest request)
        {
            // The location and date range are passed straight to the repository, which decides
            // which reservations fall inside the range.
            int locationId = request.LocationId;
            DateTime dateFrom = request.DateFrom;
            DateTime dateTo = request.DateTo;

            ReservationsResponse response = new ReservationsResponse();

            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 10))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response.JsonResultWrapped();
                }

                if (CurrentSessionType != SessionTypes.STUser)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response.JsonResultWrapped();
                }

                // Reading reservations requires the user's AllowPlaceReservations flag, just as
                // adding one does.
                if (!sessionData.User.AllowPlaceReservations)
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response.JsonResultWrapped();
                }

                // All states are returned here. AddReservation, by contrast, drops Cancelled
                // reservations before it tests for conflicts.
                response.reservations = AddonReservationsRepository.GetReservations(locationId, dateFrom, dateTo);
                
                //trace
                SaveTraceMessage(ServiceIds.LanvatoReservationsGetReservations, TraceAction.Get, typeof(PlaceReservation));
                // One summary trace is written, then one Detail trace per reservation Id, all
                // while the read lock is still held.
                foreach (PlaceReservation r in response.reservations)
                {
                    SaveTraceMessage(ServiceIds.LanvatoReservationsGetReservations, TraceAction.Get, typeof(PlaceReservation), r.Id, "", ServiceTraceTypes.Detail);
                }
            }

            // Runs after the lock is released. Other users' reservations keep their times but get
            // Id 0, so the client sees that the slot is taken without receiving the Id that
            // CancelReservation looks up.
            foreach (PlaceReservation r in response.reservations)
            {
                if (r.userId == sessionData.User.Id)
                {
                    r.ownReservation = true;
                }
                else
                {
                    r.Id = 0;
                }
            }

            return response.JsonResultWrapped(false);
        }

        //priskybi jeigu nuo vieno intervalo stopo praleisti iki kito pradzios maziau nei 1 minutute (60 sek)
        private List<Tuple<int, int>> MergeIntervals(List<Tuple<int, int>> source)
        {
            // An empty input is returned as the same list instance, not as a new list, and the
            // loop below assumes at least one element.
            if (source.Count == 0)
            {
                return source;
            }

            var mergedIntervals = new List<Tuple<int, int>>();
            // Sorting by start allows a single forward pass. OrderBy builds a new list, so the
            // caller's list keeps its order.
            source = source.OrderBy(i => i.Item1).ToList();
            // i1_start and i1_end hold the range currently being grown. It is written out only
            // when a gap is found, or after the loop ends.
            int i1_start = source[0].Item1;
            int i1_end = source[0].Item2;
            for (int i = 1; i < source.Count; i++)
            {
                int i2_start = source[i].Item1;
                int i2_end = source[i].Item2;
                // Ranges join when the next start is at most one minute after the current end. For
                // example, (480,720) and (721,900) become (480,900), while (480,720) and (722,900)
                // stay separate.
                if (i2_start <= i1_end + 1)
                {
                    // The larger end is kept, so a range nested inside another does not shorten
                    // it. For example, (480,900) and (600,700) stay (480,900).
                    i1_end = i2_end > i1_end ? i2_end : i1_end;
                }
                else
                {
                    mergedIntervals.Add(new Tuple<int, int>(i1_start, i1_end));
                    i1_start = i2_start;
                    i1_end = i2_end;
                }
            }

            // The last open range is never written inside the loop, so it is added here; without
            // this line the final range would be lost.
            mergedIntervals.Add(new Tuple<int, int>(i1_start, i1_end));

            return mergedIntervals;
        }

        //grazina visus intervalus, galiojancius tam vartotojui: per jo prieigos grupes bei per jo tiesiogine prieiga
        private List<Interval> AllIntervalsForUserOnLocation(int userId, int locationId)
        {
            // Returns the intervals of one timetable at most, or an empty list when no rule
            // matches.
            List<Interval> allIntervals = new List<Interval>();

            // Group membership and access rules are both read at the current time, not at the
            // dates being booked, so the result follows today's rules even for future days.
            var now = DateTime.Now;
            // Only the group Ids are kept, because the rule check below compares them with
            // route.AccessGroup.
            var userAGids = AccessGroupsRepository.GetUserAccessGroupsByUserId(userId, now).Select(g => g.Aid).ToList();

            // Rules are tried in the order that GetAccesses returns them, and that order decides
            // which timetable wins.
            foreach (Access route in AccessGroupsRepository.GetAccesses(now, locationId, false))
            {
                //jei prieigos taisykle taikoma grupei, o userio grupiu sarase nera tos grupes - toliau
                if (route.AccessGroup > 0)
                {
                    // A rule bound to a group the user is not in is skipped. A rule with
                    // AccessGroup 0 or less passes this check.
                    if (!userAGids.Contains(route.AccessGroup))
                    {
                        continue;
                    }
                }

                //jei prieigos taisykle taikoma vartotojui, o ne jo grupei - toliau
                if (route.UserId > 0)
                {
                    // A rule bound to a different user is skipped. A rule with both AccessGroup
                    // and UserId at 0 or less passes both checks and applies to every user.
                    if (route.UserId != userId)
                    {
                        continue;
                    }
                }

                var tt = TimetablesRepository.Get(route.TimetableId);
                // With the null-conditional, a missing timetable compares as not equal to
                // Reservations, so it is skipped like any other timetable type.
                if (tt?.Type != Timetable.TimetableType.Reservations)
                {
                    continue;
                }
                else
                {
                    // The first matching reservation timetable supplies all intervals, and break
                    // stops the loop, so intervals from later matching rules are never combined
                    // with it.
                    allIntervals.AddRange(tt.Intervals);

                    break;
                }
            }

            return allIntervals;
        }

        [HttpPost]
        public JsonResult AddReservation(ReservationsRequest request)
        {
            // placeRes carries the location and the single slot the session user wants to book.
            var placeRes = request.PlaceReservation;

            ReservationsResponse response = new ReservationsResponse();
            
            // The write lock spans the conflict check and the insert below, so no other action
            // that takes this lock can add a reservation in between.
            using (LockManager.Locker.WriteLock()) {

                if (!CodeksConfigManager.haveLicense(7, 10)) {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response.JsonResultWrapped();
                }

                if (CurrentSessionType != SessionTypes.STUser) {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response.JsonResultWrapped();
                }

                if (!sessionData.User.AllowPlaceReservations) {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response.JsonResultWrapped();
                }

                // The location is read from the request object, and its access is checked against
                // the user's reservable places just below.
                var locationId = placeRes.locationId;
                var reservationStart = placeRes.reservationStart;
                var reservationEnd = placeRes.reservationEnd;

                if (!PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id).Select(p => p.Id).Contains(locationId)) {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response.JsonResultWrapped();
                }

                var location = PlacesRepository.GetPlace(locationId);
                // The requested span must equal exactly one reservation interval. For example,
                // with a duration of 30, a request from 10:00 to 10:20 is rejected with -4.
                if ((reservationEnd - reservationStart).TotalMinutes != location.reservationIntervalDuration)
                {
                    response.Status = -4;
                    response.Message = "Error! Wrong interval duration!";
                    return response.JsonResultWrapped();
                }

                // The end is pushed out to cover the location's minimum number of intervals. For
                // example, with a duration of 30, a minimum count of 3 and a request from 10:00 to
                // 10:30, the end becomes 11:30.
                reservationEnd = reservationEnd.AddMinutes(location.reservationIntervalDuration * (location.reservationMinIntervalCount - 1));
                var now = DateTime.Now;
                // The earliest allowed start is now plus reservationMinTimeBefore, and the latest
                // allowed end is now plus reservationMaxTimeBefore. The latest end is compared
                // with the extended end, not with the requested one.
                var minRes = now.AddMinutes(location.reservationMinTimeBefore);
                var maxRes = now.AddMinutes(location.reservationMaxTimeBefore); // at most fixed period far
                if (reservationStart < minRes || reservationEnd > maxRes)
                {
                    response.Status = -5;
                    response.Message = "Error! Location can not be reserved at given time.";
                    return response.JsonResultWrapped();
                }

                // The user's object lock is taken inside the global write lock and before the
                // transaction, the same order used in GetAllowedIntervals.
                using (sessionData.User.Locker.ObjectWriteLock()) {
                    using (FentevoTransaction trans = DBManager.dbHelper.BeginTransaction()) {

                        try {
                            // Keeps the intervals whose minute-of-day range covers the extended
                            // slot, with StopMin 0 meaning open to midnight. For example, a slot
                            // from 10:00 to 11:30 (600 to 690) passes an interval from 480 to
                            // 1020.
                            var intervals = AllIntervalsForUserOnLocation(sessionData.User.Id, locationId).Where(i =>
                                        i.StartMin <= reservationStart.Hour * 60 + reservationStart.Minute &&
                                        (i.StopMin >= reservationEnd.Hour * 60 + reservationEnd.Minute || i.StopMin == 0)).ToList();

                            bool hasRightsToReserve = false;
                            // The navigator and the holiday and rest-day flags cover only the date
                            // of the start.
                            TAWorktimesNavigator taNav = new TAWorktimesNavigator(sessionData.User.Id, reservationStart.Date);
                            int regionId = taNav.GetRegionId(locationId, reservationStart.Date);
                            bool isHoliday = HolidayRepository.IsHoliday(reservationStart.Date, regionId);
                            bool isRestDay = taNav.IsRestday(locationId, reservationStart.Date);
                            // One active interval is enough to grant the right; the loop does not
                            // stop early, but extra matches do not change the result.
                            foreach (Interval interval in intervals)
                            {
                                if (TimetablesRepository.IsIntervalActiveOnDate(interval, reservationStart.Date, isHoliday, isRestDay))
                                {
                                    hasRightsToReserve = true;
                                }
                            }

                            if (!hasRightsToReserve)
                            {
                                response.Status = -3;
                                response.Message = "Error! No access!";
                                return response.JsonResultWrapped();
                            }

                            // The conflict check uses the extended end, so every slot added for
                            // the minimum count must also be free.
                            var reservationsInPeriod = AddonReservationsRepository
                                                       .GetReservations(locationId, reservationStart, reservationEnd)
                                                       .Where(pr => pr.reservationState != PlaceReservation.ReservationState.Cancelled).ToList();
                            
                            if (reservationsInPeriod.Count == 0)
                            {
                                // When the location is not marked as a reservation location,
                                // nothing is written, no commit happens, and the response carries
                                // neither reservations nor a failure status.
                                if (location.isReservationLocation)
                                {
                                    var reservation = AddonReservationsRepository.AddReservation(sessionData.User.Id, locationId, reservationStart, reservationEnd, now);
                                    // The marker is built from the stored reservation with the
                                    // same timestamp used for the insert, and it marks controllers
                                    // before the commit.
                                    PlaceReservationsControllerMarker marker = new PlaceReservationsControllerMarker(reservation, now);
                                    marker.MarkAffectedControllers();
                                    
                                    response.reservations = new List<PlaceReservation> { reservation };

                                    //trace
                                    SaveTraceMessage(ServiceIds.LanvatoReservationsAdd, TraceAction.Add, typeof(PlaceReservation), reservation.Id);
                                    // The commit comes last, after the trace message, so an
                                    // exception in any earlier step is rolled back in the catch
                                    // block.
                                    trans.Commit();
                                }
                            }
                            else
                            {
                                // On a conflict the response returns the reservations that overlap
                                // and sets Message to ErrorTaken, leaving Status at its default.
                                // Reservations of other users get Id 0, as in GetReservations.
                                response.reservations = reservationsInPeriod;
                                foreach (PlaceReservation r in response.reservations)
                                {
                                    if (r.userId == sessionData.User.Id)
                                    {
                                        r.ownReservation = true;
                                    }
                                    else
                                    {
                                        r.Id = 0;
                                    }
                                }
                                response.Message = "ErrorTaken";
                            }
                        }
                        catch (Exception e) {
                            log.LogMessage(FentevoLib.Logger.Message.Error, "Exception adding place reservation. Trying rollback.", e);
                            try
                            {
                                trans.Rollback();
                            }
                            catch (Exception e2)
                            {
                                log.LogMessage(FentevoLib.Logger.Message.Error, "Adding place reservation rollback exception", e2);
                            }
                            // Every exception inside the transaction ends with -8, whichever step
                            // threw.
                            response.Status = -8;
                            response.Message = "There was a problem processing your request. Please refresh the page and try again.";
                        }
                    }
                }
            }

            return response.JsonResultWrapped(false);
        }

        //CancelReservation
        [HttpPost]
        public JsonResult CancelReservation(ReservationsRequest request)
        {
            // id is the reservation Id that GetReservations and GetAllReservations return for
            // reservations the caller may act on.
            var id = request.Id;

            ReservationsResponse response = new ReservationsResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 10))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response.JsonResultWrapped();
                }

                if (CurrentSessionType != SessionTypes.STUser)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response.JsonResultWrapped();
                }

                if (!sessionData.User.AllowPlaceReservations)
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response.JsonResultWrapped();
                }
                
                // Cancelling takes only the global write lock and a transaction, with no user
                // object lock.
                using (FentevoTransaction trans = DBManager.dbHelper.BeginTransaction())
                {
                    try {
                        // An unknown Id leads to -7 and writes nothing.
                        var reservation = AddonReservationsRepository.GetReservation(id);
                        if (reservation != null)
                        {
                            // The owner may always cancel. Anyone else needs the EDIT right on
                            // ReservationsPlace for the department of the reservation's owner.
                            bool hasRightsToCancel = reservation.userId == sessionData.User.Id;
                            if (!hasRightsToCancel)
                            {
                                var reservationUser = UsersRepository.GetUser(reservation.userId);
                                hasRightsToCancel = userACL
                                                     .HasRight(AdminRight.ObjectTypeEnum.ReservationsPlace, AdminRight.ActionsEnum.EDIT, reservationUser.DepartmentId.ToString());
                            }

                            if (hasRightsToCancel)
                            {
                                DateTime now = DateTime.Now;
                                // The marker is created before the status change and triggered
                                // after it, with the same timestamp that is passed to
                                // SetReservationStatus.
                                PlaceReservationsControllerMarker marker = new PlaceReservationsControllerMarker(reservation, now);
                                // Cancelling sets the state to Cancelled rather than removing the
                                // record, which is why AddReservation filters Cancelled
                                // reservations out of its conflict check.
                                AddonReservationsRepository.SetReservationStatus(reservation.Id, PlaceReservation.ReservationState.Cancelled, now);
                                marker.MarkAffectedControllers();
                                
                                //trace
                                SaveTraceMessage(ServiceIds.LanvatoReservationsCancel, TraceAction.Cancel, typeof(PlaceReservation), reservation.Id);
                                trans.Commit();
                            }
                            else
                            {
                                // When the right is missing, the transaction is left without a
                                // commit and nothing has been written.
                                response.Status = -6;
                                response.Message = "Error! Not allowed to cancel";
                            }
                        }
                        else
                        {
                            response.Status = -7;
                            response.Message = "ErrorNoReservation";
                        }
                    }
                    catch (Exception e) {
                        log.LogMessage(FentevoLib.Logger.Message.Error, "Exception canceling place reservation. Trying rollback.", e);
                        try
                        {
                            trans.Rollback();
                        }
                        catch (Exception e2)
                        {
                            log.LogMessage(FentevoLib.Logger.Message.Error, "Canceling place reservation rollback exception", e2);
                        }
                        response.Status = -8;
                        response.Message = "There was a problem processing your request. Please refresh the page and try again.";
                    }
                }
            }

            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult GetAllReservations(ReservationsRequest request)
        {
            // Returns reservations at every place the caller can reserve, plus the place list,
            // marking which reservations the caller may edit.
            var dateFrom = request.DateFrom;
            var dateTo = request.DateTo;

            ReservationsResponse response = new ReservationsResponse();
            
            using (LockManager.Locker.UpgradableReadLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 10))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response.JsonResultWrapped();
                }

                if (CurrentSessionType != SessionTypes.STUser)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response.JsonResultWrapped();
                }

                // The caller needs a ReservationsPlace right in at least one department, not the
                // AllowPlaceReservations flag.
                if (!UsersRepository.HasRightOnAnyDepartment(sessionData.User, new AdminRight.ObjectTypeEnum[] { AdminRight.ObjectTypeEnum.ReservationsPlace }))
                {
                    response.Status = -3;
                    response.Message = "Error! No access!";
                    return response.JsonResultWrapped();
                }

                // Only places reservable by the caller are scanned, even when the caller has
                // rights over other users.
                var reservationPlaces = PlacesRepository.GetReservationLocationsForUser(sessionData.User.Id);
                List<PlaceReservation> reservationsForPlaces = new List<PlaceReservation>();

                // fullReservationRights is the EDIT right with no department given.
                // allowedDepartments holds the department Ids that EDIT is limited to, and may be
                // null.
                bool fullReservationRights = userACL.HasRight(AdminRight.ObjectTypeEnum.ReservationsPlace, AdminRight.ActionsEnum.EDIT);
                List<int> allowedDepartments = userACL.GetObjectFilterFromRights<Department>(
                                                AdminRight.ObjectTypeEnum.ReservationsPlace, AdminRight.ActionsEnum.EDIT);

                foreach (Place place in reservationPlaces)
                {
                    var reservations = AddonReservationsRepository.GetReservations(place.Id, dateFrom, dateTo);
                    // A null or empty result for a place adds nothing.
                    if (reservations != null)
                    {
                        if (reservations.Count > 0)
                        {
                            // Reservations are grouped by owner within each place. An owner with
                            // two or more reservations there has them passed together to
                            // MergePlaceReservation, and an owner with one keeps it as it is.
                            var reservedIds = reservations.Select(pres => pres.userId).Distinct().ToList();
                            foreach (var userId in reservedIds)
                            {
                                var userReservations = reservations.Where(rfp => rfp.userId == userId).ToList();
                                if (userReservations.Count > 1)
                                {
                                    //Merge if there are several intervals
                                    var mergedList = AddonReservationsRepository.MergePlaceReservation(userReservations);
                                    reservationsForPlaces.AddRange(mergedList);
                                }
                                else
                                {
                                    reservationsForPlaces.AddRange(userReservations);
                                }
                            }
                        }
                    }
                }

                //Check for user fill departments where user has rights to see reservations
                var allUsers = UsersRepository.GetAllUsers();
                // The Ids in this list decide which other users' reservations the caller may edit.
                // It stays empty when there is neither full right nor a department filter.
                List<int> allowedUserIdsList = new List<int>();
                if (fullReservationRights)
                {
                    // With the full right, every user counts as editable.
                    allowedUserIdsList = allUsers.Select(au => au.Id).ToList();
                }
                else
                {
                    if (allowedDepartments != null)
                    {
                        // Otherwise only users whose DepartmentId appears in allowedDepartments
                        // count as editable.
                        var usersForDepartments = allUsers.Where(au => allowedDepartments.Contains(au.DepartmentId)).ToList();
                        if (usersForDepartments != null)
                        {
                            allowedUserIdsList = usersForDepartments.Select(fu => fu.Id).ToList();
                        }
                    }
                }

                foreach (var reservation in reservationsForPlaces)
                {
                    // The name is looked up per reservation. An unknown owner leaves
                    // LastAndFirstName unset, but the reservation is still returned.
                    User u = UsersRepository.GetUser(reservation.userId);
                    if (u != null)
                    {
                        reservation.LastAndFirstName = u.LastAndFirstName;
                    }

                    // Own reservations are always editable. Others are editable only when their
                    // owner is in allowedUserIdsList, and otherwise lose their Id, as in
                    // GetReservations.
                    if (reservation.userId == sessionData.User.Id)
                    {
                        reservation.ownReservation = true;
                        reservation.canEditReservation = true;
                    }
                    else
                    {
                        if (allowedUserIdsList.Contains(reservation.userId))
                        {
                            reservation.canEditReservation = true;
                        }
                        else
                        {
                            reservation.canEditReservation = false;
                            reservation.Id = 0;
                        }
                    }
                }

                response.reservations = reservationsForPlaces;
                // The places are returned alongside the reservations, so the client gets both
                // lists from one call.
                response.reservationPlaces = reservationPlaces.ToArray();
            }

            return response.JsonResultWrapped(false);
        }

        [HttpPost]
        public JsonResult AddEditReservationForPeriod(ReservationsRequest request)
        {
            // placeRes names the target user, the location and the times. An Id above 0 edits an
            // existing reservation, and a repeatUntil other than MinValue repeats the booking
            // every day.
            var placeRes = request.PlaceReservation;

            ReservationsResponse response = new ReservationsResponse();

            using (LockManager.Locker.WriteLock())
            {
                if (!CodeksConfigManager.haveLicense(7, 10))
                {
                    response.Status = -1;
                    response.Message = "csm_you_do_not_have_license_for_this_product";
                    response.Translated = false;
                    return response.JsonResultWrapped();
                }

                if (CurrentSessionType != SessionTypes.STUser)
                {
                    response.Status = -2;
                    response.Message = "Invalid session";
                    return response.JsonResultWrapped();
                }

                // The AllowPlaceReservations flag is checked only when booking for oneself.
                // Booking for someone else depends on the department right below instead.
                if (placeRes.userId == sessionData.User.Id)
                {
                    if (!sessionData.User.AllowPlaceReservations)
                    {
                        response.Status = -3;
                        response.Message = "Error! No access!";
                        return response.JsonResultWrapped();
                    }
                }

                // The target user must exist; otherwise the reply is -9.
                var placeResUser = UsersRepository.GetUser(placeRes.userId);
                if (placeResUser == null) {
                    response.Status = -9;
                    response.Message = "Unknown user";
                    return response.JsonResultWrapped();
                }

                // Booking for another user needs the EDIT right on RESPLACE for that user's
                // department; otherwise the reply is -10, naming the department Id.
                if ((sessionData.User.Id != placeResUser.Id) && (!userACL.HasRight(Domain.AdminRight.ObjectTypeEnum.RESPLACE,
                                                                              Domain.AdminRight.ActionsEnum.EDIT,
                                                                              placeResUser.DepartmentId.ToString()))) {
                    response.Status = -10;
                    response.Message = "User doesn't have right to edit for users from department with id: " + placeResUser.DepartmentId.ToString();
                    return response.JsonResultWrapped();
                }

                // The lock taken is that of the target user, not of the caller, so it follows
                // whose reservations are being changed.
                using (placeResUser.Locker.ObjectWriteLock())
                {
                    using (FentevoTransaction trans = DBManager.dbHelper.BeginTransaction())
                    {
                        try {
                            // get reservation location
                            Place placeRL = PlacesRepository.GetPlace(placeRes.locationId);
                            // The returns inside this try leave the using blocks without a commit,
                            // so nothing written in the transaction is kept.
                            if (placeRL == null) {
                                response.Status = -11;
                                response.Message = "Reservation location not found.";
                                return response.JsonResultWrapped();
                            }

                            // When editing, the stored reservation must exist (-7). If someone
                            // else owns it, the caller also needs the EDIT right for the owner's
                            // department, even when the target user in the request is the caller.
                            if (placeRes.Id > 0) {
                                var pr = AddonReservationsRepository.GetReservation(placeRes.Id);
                                if (pr == null) {
                                    response.Status = -7;
                                    response.Message = "Reservation with id: " + placeRes.Id.ToString() + " not found";
                                    return response.JsonResultWrapped();
                                }

                                if (pr.userId != sessionData.User.Id) {
                                    var prUser = UsersRepository.GetUser(pr.userId);
                                    if (prUser == null || !userACL.HasRight(Domain.AdminRight.ObjectTypeEnum.RESPLACE,
                                                                            Domain.AdminRight.ActionsEnum.EDIT,
                                                                            prUser.DepartmentId.ToString())) {
                                        response.Status = -10;
                                        response.Message = "User doesn't have right to edit reservation with id: " + placeRes.Id.ToString();
                                        return response.JsonResultWrapped();
                                    }
                                }
                            }

                            //start processing new or changed reservation
                            int intervalDuration = placeRL.reservationIntervalDuration;
                            int minIntervalCount = placeRL.reservationMinIntervalCount;
                            int minResTimeMins = placeRL.reservationMinTimeBefore;
                            int maxResTimeMins = placeRL.reservationMaxTimeBefore;

                            DateTime now = DateTime.Now;
                            // The earliest start is rounded down to an interval boundary using
                            // only the minute of the hour. For example, at 10:17 with a duration
                            // of 15 and 60 minutes before, 17 % 15 is 2, so minResTime is 11:15.
                            DateTime minResTime = now.AddMinutes(minResTimeMins - now.Minute % intervalDuration);
                            // The latest end is rounded up to the next boundary. For example, at
                            // 10:17 with a duration of 15 and a maximum of 1440, 15 - 2 adds 13
                            // minutes, so maxResTime is 10:30 on the next day.
                            DateTime maxResTime = now.AddMinutes(maxResTimeMins + (intervalDuration - now.Minute % intervalDuration));

                            DateTime startTime = placeRes.reservationStart;
                            DateTime endTime = placeRes.reservationEnd;
                            DateTime repeatUntil = placeRes.repeatUntil;
                            // The start is rounded down to a boundary of minutes since midnight.
                            // For example, 10:07 with a duration of 15 becomes 10:00.
                            var startSpan = (int)(startTime.TimeOfDay.TotalMinutes) % (intervalDuration);
                            if (startSpan > 0) 
                                startTime = startTime.AddMinutes(-startSpan);
                            // The end is rounded up to the next boundary, and a time already on a
                            // boundary stays as it is. For example, 10:50 with a duration of 15
                            // becomes 11:00.
                            var endSpan = (int)(endTime.TimeOfDay.TotalMinutes) % (intervalDuration);
                            if (endSpan > 0) 
                                endTime = endTime.AddMinutes(intervalDuration - endSpan);

                            int minResMins = intervalDuration * minIntervalCount;

                            // A period shorter than the minimum is extended from the start. For
                            // example, with a duration of 15 and a minimum count of 4, 10:00 to
                            // 10:30 becomes 10:00 to 11:00.
                            if ((endTime - startTime).TotalMinutes < minResMins) {
                                // add at least the minimum number of intervals
                                endTime = startTime.AddMinutes(minResMins);
                            }
                            //check if possible slots are available
                            List<DateTime> timesReserved = new List<DateTime>();
                            // A default repeatUntil (DateTime.MinValue) means a single booking.
                            // Any other value repeats the same times daily until the date of the
                            // end passes the date of repeatUntil.
                            bool isRepeat = placeRes.repeatUntil != DateTime.MinValue;

                            // Every daily copy is checked before anything is written, and one
                            // taken day rejects the whole series with -5. For example, a series
                            // from the 3rd to the 5th checks three periods.
                            if (isRepeat) {
                                DateTime checkFrom = startTime;
                                DateTime checkTo = endTime;
                                while (checkTo.Date <= placeRes.repeatUntil.Date) {
                                    // placeRes.Id is passed along with the location and the
                                    // period, so the repository knows which reservation is being
                                    // edited when it checks availability.
                                    if (!AddonReservationsRepository.CheckIfReservationPeriodAvailable(placeRes.Id, placeRes.locationId, checkFrom, checkTo)) {
                                        response.Status = -5;
                                        response.Message = "Error! Location can not be reserved at given time.";
                                        return response.JsonResultWrapped();
                                    }

                                    checkFrom = checkFrom.AddDays(1);
                                    checkTo = checkTo.AddDays(1);
                                }
                            }
                            else {
                                if (!AddonReservationsRepository.CheckIfReservationPeriodAvailable(placeRes.Id, placeRes.locationId, startTime, endTime)) {
                                    response.Status = -5;
                                    response.Message = "Error! Location can not be reserved at given time.";
                                    return response.JsonResultWrapped();
                                }
                            }
                            //check user workinterval who is making reservation
                            List<Interval> intervals = AllIntervalsForUserOnLocation(placeRes.userId, placeRes.locationId).Where(i =>
                                        i.StartMin <= startTime.TimeOfDay.TotalMinutes &&
                                        (i.StopMin >= endTime.TimeOfDay.TotalMinutes || i.StopMin == 0)).ToList();

                            // The navigator is built from the request's unrounded start and runs
                            // to repeatUntil for a series, or to the request's end for a single
                            // booking.
                            TAWorktimesNavigator taNav;
                            if (isRepeat) {
                                taNav = new TAWorktimesNavigator(placeRes.userId, placeRes.reservationStart, placeRes.repeatUntil);
                            }
                            else {
                                taNav = new TAWorktimesNavigator(placeRes.userId, placeRes.reservationStart, placeRes.reservationEnd);
                            }

                            // The region is taken once, for the first date, and reused for every
                            // day of a series.
                            int regionId = taNav.GetRegionId(placeRes.locationId, placeRes.reservationStart.Date);

                            // The rounded start must not be before minResTime, and the last end
                            // must not be after maxResTime. For a series, the last end is
                            // repeatUntil shifted by the end's minutes of the day; a failure gives
                            // -4 with both limits formatted as dd.MM.yyyy HH:mm.
                            if ((minResTime > startTime) || 
                                (isRepeat && maxResTime < placeRes.repeatUntil.AddMinutes(endTime.TimeOfDay.TotalMinutes)) ||
                                (!isRepeat && maxResTime < endTime))
                            {
                                response.Status = -4;
                                response.Message = "Reservation period invalid. Reservations can only be made between " + 
                                    minResTime.ToString("dd.MM.yyyy HH:mm") + " and " + maxResTime.ToString("dd.MM.yyyy HH:mm");
                                return response.JsonResultWrapped();
                            }
                            
                            // For a series, each day is checked on its own, and timesReserved
                            // collects the starts of the days with an active interval. A day
                            // without one is skipped later rather than rejecting the series.
                            if (isRepeat)
                            {
                                DateTime checkStart = startTime;
                                DateTime checkEnd = endTime;
                                
                                while (checkEnd.Date <= repeatUntil.Date)
                                {
                                    bool isHoliday = HolidayRepository.IsHoliday(checkStart.Date, regionId);
                                    bool isRestDay = taNav.IsRestday(placeRes.locationId, checkStart.Date);
                                    foreach (Interval interval in intervals)
                                    {   
                                        // Several active intervals can add the same start more
                                        // than once; the Contains check below treats these
                                        // duplicates as a single entry.
                                        if (TimetablesRepository.IsIntervalActiveOnDate(interval, checkStart, isHoliday, isRestDay))
                                        {
                                            timesReserved.Add(checkStart);
                                        }
                                    }
                                    checkStart = checkStart.AddDays(1);
                                    checkEnd = checkEnd.AddDays(1);
                                }
                            }
                            else
                            {
                                // For a single booking, at least one active interval on the start
                                // date is required; otherwise the reply is -3.
                                bool isHoliday = HolidayRepository.IsHoliday(placeRes.reservationStart.Date, regionId);
                                bool isRestDay = taNav.IsRestday(placeRes.locationId, placeRes.reservationStart.Date);
                                bool hasRightsToReserve = false;
                                foreach (Interval interval in intervals)
                                {
                                    if (TimetablesRepository.IsIntervalActiveOnDate(interval, placeRes.reservationStart.Date, isHoliday, isRestDay))
                                    {
                                        hasRightsToReserve = true;
                                    }
                                }

                                if (!hasRightsToReserve)
                                {
                                    response.Status = -3;
                                    response.Message = "Error! No access!";
                                    return response.JsonResultWrapped();
                                }
                            }

                            // The marker is built from the request object before the writes, and
                            // is triggered only after all writes succeed.
                            PlaceReservationsControllerMarker marker = new PlaceReservationsControllerMarker(placeRes, now);
                            // The write loop walks the same days as the check loop, using the
                            // rounded times, and writes only the days recorded in timesReserved.
                            if (isRepeat)
                            {
                                while (endTime.Date <= repeatUntil.Date)
                                {
                                    if (timesReserved.Contains(startTime))
                                    {
                                        if (placeRes.Id == 0) {
                                            AddonReservationsRepository.AddReservation(placeResUser.Id, placeRL.Id, startTime, endTime, now);
                                        }
                                        else {
                                            // When editing a series, the first day that is written
                                            // overwrites the existing reservation.
                                            placeRes.reservationStart = startTime;
                                            placeRes.reservationEnd = endTime;
                                            placeRes.reservedOn = now;
                                            AddonReservationsRepository.SaveReservation(placeRes);
                                            // Id is set to 0 after the first save, so the later
                                            // days are added as new reservations. For example,
                                            // editing reservation 42 over three days updates 42
                                            // and creates two new reservations.
                                            placeRes.Id = 0;
                                        }
                                    }
                                    startTime = startTime.AddDays(1);
                                    endTime = endTime.AddDays(1);
                                }
                            }
                            else
                            {
                                // A single booking is added when Id is 0, and otherwise saves the
                                // rounded times and the new reservedOn into the existing record.
                                if (placeRes.Id == 0) {
                                    AddonReservationsRepository.AddReservation(placeResUser.Id, placeRL.Id, startTime, endTime, now);
                                }
                                else {
                                    placeRes.reservationStart = startTime;
                                    placeRes.reservationEnd = endTime;
                                    placeRes.reservedOn = now;
                                    AddonReservationsRepository.SaveReservation(placeRes);
                                }
                            }
                            // Controllers are marked before the commit, in the same order as in
                            // AddReservation.
                            marker.MarkAffectedControllers();
                            trans.Commit();
                        }
                        catch (Exception e) {
                            log.LogMessage(FentevoLib.Logger.Message.Error, "Exception " + (placeRes.Id > 0 ? "editing" : "adding") + " reservation for period. Trying rollback.", e);
                            try
                            {
                                // A rollback that throws is logged as its own entry after the
                                // first error.
                                trans.Rollback();
                            }
                            catch (Exception e2)
                            {
                                log.LogMessage(FentevoLib.Logger.Message.Error,
                                               (placeRes.Id > 0 ? "Editing" : "Adding") + " reservation for period rollback exception.", e2);
                            }                            
                        }
                    }
                }
            }
            
            return response.JsonResultWrapped();
        }

        [HttpPost]
        public JsonResult GetAllowedReservationUsers()
        {
            // Lists the users the caller may book for. Only users with AllowPlaceReservations set
            // are included.
            UsersServiceMinimalGetResponse response = new UsersServiceMinimalGetResponse();

            // The license and session checks run before the lock is taken.
            if (!CodeksConfigManager.haveLicense(7, 10))
            {
                response.Status = -1;
                response.Message = "csm_you_do_not_have_license_for_this_product";
                response.Translated = false;
                return response.JsonResultWrapped();
            }

            if (CurrentSessionType != SessionTypes.STUser)
            {
                response.Status = -2;
                response.Message = "Invalid session";
               return response.JsonResultWrapped();
            }

            using (LockManager.Locker.UpgradableReadLock())
            {
                // The full EDIT right includes every user. Otherwise, only users in the
                // departments allowed by the filter are included.
                bool fullReservationRights = userACL.HasRight(AdminRight.ObjectTypeEnum.ReservationsPlace, AdminRight.ActionsEnum.EDIT);
                List<int> allowedDepartments = userACL.GetObjectFilterFromRights<Department>(
                                                AdminRight.ObjectTypeEnum.ReservationsPlace, AdminRight.ActionsEnum.EDIT);

                // When the caller has neither the full right nor any department, the list stays
                // empty and the reply still succeeds with no users.
                var dbUsers = new List<User>();
                if (fullReservationRights)
                {
                    dbUsers = UsersRepository.GetAllUsers();
                }
                else if (allowedDepartments != null && allowedDepartments.Count > 0)
                {
                    dbUsers = UsersRepository.GetAllUsers();
                    dbUsers = dbUsers.FindAll(usr => allowedDepartments.Contains(usr.DepartmentId));
                }

                if (dbUsers.Count > 0)
                {
                    foreach (var usr in dbUsers)
                    {
                        if (usr.AllowPlaceReservations)
                        {
                            // Only the basic user information is returned, not the full User
                            // objects.
                            response.BasicUsers.Add(UsersRepository.GetBasicUserInfoFromUser(usr));
                        }
                    }
                }

                //trace
                SaveTraceMessage(ServiceIds.LanvatoReservationsGetUsers, TraceAction.Get, typeof(User), 0, "Get users for reservations");
            }
            
            return response.JsonResultWrapped();
        }
    }
}
