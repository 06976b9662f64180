/*
 * Gathers, for each access controller, the holidays, card and finger-template users and time
 * intervals that are to be loaded onto it. CollectHardwareDataForPlaces resets every shared
 * dictionary and loads visitor, replacement and hotel-guest data into fields. It then runs a
 * parallel loop over controllers that fills Holidays, Users and Intervals for each one, in that
 * order. Interval collection reads Users[controller], so it needs the user step to have finished
 * for that controller. Reservations are cut into per-day pieces, and the free gaps between them
 * become PlaceIntervalsWithoutReservation, which reservation timetables use in place of their own
 * intervals. Generated intervals and pieces take ids from tempIntervalListId through Interlocked,
 * since all controller threads share it.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.Hotel;
using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using Fentevo.Domain.Shared;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia;
using PelmeRia.Definitions;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fentevo.Application.Services
{
    public class HardwareDataCollector
    {
        /// <summary>
        /// Logger created in the constructor and shared by all parallel controller threads.
        /// </summary>
        private IMessageLog log;
        /// <summary>
        /// Present visitors keyed by card number. Only the first visitor per card is kept. FD card
        /// users are looked up here by their own card number to find the visitor they are lent to.
        /// </summary>
        private Dictionary<string, ActiveVisitor> visitors;
        /// <summary>
        /// VisitorId values of present Replacement visitors. A NORMAL-card user whose id is in this
        /// set is sent with LostCard set while the replacement is present.
        /// </summary>
        private HashSet<int> replacements;
        /// <summary>
        /// Users holding FD visitor cards. They are added to every controller that has an FD-type
        /// access group among its groups, whether or not they have accesses.
        /// </summary>
        private List<User> fdVisitorCardUsers;
        /// <summary>
        /// FD replacement and no-access card users. Both lists are added to every controller's
        /// users unconditionally, with empty accesses when no visitor entry gives them any.
        /// </summary>
        private List<User> fdReplacementCardUsers;
        private List<User> fdNoAccessUsers;
        /// <summary>
        /// Hotel guest card users, keyed by the guest card's Id (ActiveVisitorsAdditionalCards.Id),
        /// not by user id.
        /// </summary>
        private Dictionary<int, User> htGuestUsers;
        private List<ActiveVisitor> hotelActiveVisitorGuests;
        /// <summary>
        /// Cards of all active hotel guests, flattened across guests. It is filled once per run
        /// before the parallel loop and only read afterwards.
        /// </summary>
        private List<ActiveVisitorsAdditionalCards> hotelActiveVisitorGuestsCards;
        /// <summary>
        /// One ButtonAlwaysOpen validity interval per hotel guest user id, spanning check-in to
        /// check-out. It is shared across controllers so a guest gets the same interval id on every
        /// controller. Interval collection adds it for users marked RequiresValidation.
        /// </summary>
        private ConcurrentDictionary<int, Interval> UserValidityIntervals;
        /// <summary>
        /// Counter for temporary ids, seeded with the highest stored interval id at the start of
        /// each run and advanced only through Interlocked.Increment.
        /// </summary>
        private int tempIntervalListId;

        /// <summary>
        /// Results of the last run, keyed by controller instance. The property is replaced by a new
        /// dictionary at the start of every CollectHardwareDataForPlaces call.
        /// </summary>
        public ConcurrentDictionary<Controller, List<PelmeRiaHoliday>> Holidays { get; set; }

        public ConcurrentDictionary<Controller, List<CollectedUser>> Users { get; set; }

        public ConcurrentDictionary<Controller, List<CollectedInterval>> Intervals { get; set; }

        /// <summary>
        /// Default all-days interval per controller id, created the first time a hotel guest on
        /// that controller has accesses that all lack a timetable.
        /// </summary>
        public ConcurrentDictionary<int, Interval> HotelDefaultIntervals { get; set; }

        /// <summary>
        /// Key je ID kontrolera, vrijednost je lista rezervacija s mjesta vezanih na taj kontroler.
        /// </summary>
        public ConcurrentDictionary<int, List<PlaceReservation>> PlaceReservations { get; set; }

        /// <summary>
        ///  Key je ID mjesta, vrijednost je lista intervala u kojima mjesto nije rezervirano.
        /// </summary>
        public ConcurrentDictionary<int, List<CollectedInterval>> PlaceIntervalsWithoutReservation { get; set; } = new ConcurrentDictionary<int, List<CollectedInterval>>();

        /// <summary>
        /// Only the logger is set up here. Holidays, Users, Intervals and the other collections
        /// stay null until CollectHardwareDataForPlaces runs, except
        /// PlaceIntervalsWithoutReservation, which its initializer creates.
        /// </summary>
        public HardwareDataCollector()
        {
            log = MessageLogFactory.GetMessageLogger(typeof(HardwareDataCollector), "");
        }

        /// <summary>
        /// The order of the checks decides the result. Permit, overtime-announce and work-schedule
        /// flags reject an interval even if its type is ButtonAlwaysOpen. ButtonAlwaysOpen is then
        /// accepted before the parking and send-mode checks. With
        /// IntervalSendMode.OnlyAccessControlIntervals, every remaining type is rejected, so only
        /// ButtonAlwaysOpen passes. Example: a Standard interval with Button 2 on a parking station
        /// in any other mode falls through to CheckIntervalType and returns true.
        /// </summary>
        public static bool CheckIntervalForController(Interval interval, Controller controller)
        {
            if (interval.Permit)
            {
                return false;
            }
            else if (interval.OvertimeAnnounce)
            {
                return false;
            }
            else if (interval.WorkSchedule)
            {
                return false;
            }
            else if (interval.Type == IntervalTypes.ButtonAlwaysOpen)
            {
                return true;
            }
            else if (controller.Type == ControllerType.ParkingStation && interval.Button == 0)
            {
                return false;
            }
            else if (CodeksConfigManager.IntervalSendMode == IntervalSendMode.OnlyAccessControlIntervals)
            {
                return false;
            }

            return CheckIntervalType(interval.Type);
        }

        /// <summary>
        /// Decides by type alone whether an interval is sent. Any enum value not listed in either
        /// group throws ArgumentOutOfRangeException. A new interval type must therefore be added
        /// here, or interval collection fails for every controller holding such an interval.
        /// Parallel.ForEach surfaces that failure as an AggregateException.
        /// </summary>
        public static bool CheckIntervalType(IntervalTypes type)
        {
            switch (type)
            {
                case IntervalTypes.Access:
                case IntervalTypes.Standard:
                case IntervalTypes.ButtonActively:
                case IntervalTypes.ButtonActiveCallDetectInner:
                case IntervalTypes.ButtonActiveCallDetectOuter:
                case IntervalTypes.GuardianTour:
                case IntervalTypes.TimeAndAttendance:
                case IntervalTypes.ButtonAlwaysOpen:
                case IntervalTypes.Button4:
                case IntervalTypes.Union:
                case IntervalTypes.Send:
                case IntervalTypes.CallAlarm:
                case IntervalTypes.userInterval:
                // this version's interval types: those a terminal offers or acts on are sent
                case IntervalTypes.GeneralPurpose:
                case IntervalTypes.Entry:
                case IntervalTypes.Exit:
                case IntervalTypes.EntryExit:
                case IntervalTypes.Info:
                case IntervalTypes.Cancel:
                case IntervalTypes.TimeCut:
                case IntervalTypes.Automatic:
                case IntervalTypes.AutomaticInsert:
                case IntervalTypes.WorkObligation:
                case IntervalTypes.Lunch:
                case IntervalTypes.Business:
                case IntervalTypes.TimetableSelection:
                case IntervalTypes.AutomaticTimeCut:
                case IntervalTypes.SelectableTimeCut:
                case IntervalTypes.SmartHouse:
                    return true;
                case IntervalTypes.ButtonPassively:
                case IntervalTypes.RFTerminalPassively:
                case IntervalTypes.RFTerminalActively:
                case IntervalTypes.ButtonActiveCallDetectBoth:
                case IntervalTypes.Response:
                case IntervalTypes.SLKInner:
                case IntervalTypes.SLKOuter:
                case IntervalTypes.OrBoth:
                case IntervalTypes.Safe:
                case IntervalTypes.PairedStandard:
                case IntervalTypes.SafeUser:
                case IntervalTypes.Button5:
                case IntervalTypes.Button6:
                case IntervalTypes.InputCheck:
                case IntervalTypes.ButtonUnBlock:
                case IntervalTypes.ButtonBlock:
                // the server's own interval types
                case IntervalTypes.SysPrivate:
                case IntervalTypes.SysOvertime:
                case IntervalTypes.SysError:
                case IntervalTypes.SysEntryExit:
                case IntervalTypes.Undefined:
                case IntervalTypes.Permit:
                case IntervalTypes.Standby:
                case IntervalTypes.SysLunchUndefined:
                case IntervalTypes.Notification:
                case IntervalTypes.OvertimeAnnounce:
                    return false;
                // Reached only by values missing from both groups above.
                default:
                    throw new ArgumentOutOfRangeException("type", type, "Interval type is not supported!");
            }
        }

        /// <summary>
        /// Entry point for one run. It must complete before Holidays, Users and Intervals are read,
        /// and overlapping calls on one instance would overwrite each other's fields, since each
        /// call rebuilds them. sendAll is passed through to finger-template numbering.
        /// </summary>
        public void CollectHardwareDataForPlaces(List<Controller> controllers, DateTime now, bool sendAll)
        {
            // Every result dictionary is recreated, so a run never mixes in data from a previous
            // run.
            Holidays = new ConcurrentDictionary<Controller, List<PelmeRiaHoliday>>();
            Users = new ConcurrentDictionary<Controller, List<CollectedUser>>();
            Intervals = new ConcurrentDictionary<Controller, List<CollectedInterval>>();
            HotelDefaultIntervals = new ConcurrentDictionary<int, Interval>();
            UserValidityIntervals = new ConcurrentDictionary<int, Interval>();
            // Temporary ids start above every stored interval id, so generated intervals cannot
            // collide with interval ids read from timetables.
            tempIntervalListId = TimetablesRepository.GetMaxIntervalId();
            hotelActiveVisitorGuestsCards = new List<ActiveVisitorsAdditionalCards>();
            PlaceReservations = new ConcurrentDictionary<int, List<PlaceReservation>>(); // rezervacije sa mjesta na  kojim je vezan controller 
            PlaceIntervalsWithoutReservation = new ConcurrentDictionary<int, List<CollectedInterval>>();

            log.LogMessage(Message.INFORMATION, "Collecting hardware data for places...");

            // Visitors without access are dropped before anything else, so their cards are never
            // matched against FD card users.
            var activeVisitors = AddonFrontDeskRepository.GetPresentVisitors().Where(pv => pv.VisitorType != ActiveVisitorType.WithoutAccess).ToList();
            // Cards that are empty, null or "0" after trimming are skipped. GroupBy keeps the
            // first visitor of a duplicated card, which also stops ToDictionary from throwing on a
            // repeated key.
            visitors = activeVisitors
                                .Where(v => !string.IsNullOrEmpty(v.Card) && v.Card.Trim() != "0")
                                .GroupBy(v => v.Card)
                                .Select(g => g.First())
                                .ToDictionary(v => v.Card, v => v);

            var activeVisitorGuests = HotelGuestRepository.GetAllActiveGuests().OrderBy(ahv => ahv.TimeIn).ToList();
            hotelActiveVisitorGuests = activeVisitorGuests.ToList();
            // One repository call per active guest, collecting every card of every guest into a
            // single list for the hotel step in GetAllUsersOnController.
            foreach (var activeVisitor in activeVisitorGuests)
            {
                var avc = HotelGuestRepository.GetAllCardsForGuest(activeVisitor.Id);
                foreach (var card in avc)
                {
                    hotelActiveVisitorGuestsCards.Add(card);
                }
            }

            // Only present Replacement visitors with a positive VisitorId count. This id is the
            // user whose own card gets flagged as lost, and whose accesses the replacement card
            // borrows further down.
            replacements = new HashSet<int>(activeVisitors.Where(v => v.PresentStatus && v.VisitorId > 0 && v.VisitorType == ActiveVisitorType.Replacement).Select(v => v.VisitorId));
            fdVisitorCardUsers = UsersRepository.GetUsersByCardType(UserCardType.FDVisitor);
            fdReplacementCardUsers = UsersRepository.GetUsersByCardType(UserCardType.FDReplacement);
            fdNoAccessUsers = UsersRepository.GetUsersByCardType(UserCardType.NoAccessCard);
            htGuestUsers = HotelGuestRepository.GetActiveVisitorCardUsers();

            // Lets finger-template handling tell whether an external reader's controller is part
            // of this run.
            var controllerIds = new HashSet<int>(controllers.Select(c => c.Id));

            var parallelOperation = new OperationParallelData(CodeksConfigManager.MaxParallelThreads);

            // Controllers are processed concurrently, up to MaxParallelThreads at once. Within one
            // controller the three steps run in sequence. All threads share tempIntervalListId,
            // UserValidityIntervals, HotelDefaultIntervals, PlaceReservations and
            // PlaceIntervalsWithoutReservation.
            Parallel.ForEach(controllers,
                             parallelOperation.parallelOptions,
                             (controller =>
                             {
                                 log.LogMessage(Message.INFORMATION,"Collecting holidays on controller", controller.Name);

                                 var hardwareHolidays = GetAllHolidaysOnController(controller, now);
                                 // TryAdd on a controller key keeps the first result if the same
                                 // controller appears twice in the list. GetControllers removes
                                 // such duplicates with Distinct.
                                 Holidays.TryAdd(controller, hardwareHolidays);

                                 log.LogMessage(Message.INFORMATION,"Collecting users on controller", controller.Name);

                                 var hardwareUsers = GetAllUsersOnController(controllerIds, controller, now, sendAll);
                                 Users.TryAdd(controller, hardwareUsers);

                                 log.LogMessage(Message.INFORMATION, "Collecting intervals on controller", controller.Name);

                                 // Must follow the Users.TryAdd above, because interval collection
                                 // indexes Users[controller] and would throw KeyNotFoundException
                                 // otherwise.
                                 var hardwareIntervals = GetAllIntervalsOnController(controller);
                                 Intervals.TryAdd(controller, hardwareIntervals);
                             }));
        }

        /// <summary>
        /// Maps place ids to their controllers through place → ConnectedReader → reader.Parent. An
        /// empty list means every controller. A place, reader or controller that cannot be resolved
        /// is skipped silently, so the result may be shorter than the input or empty.
        /// </summary>
        public List<Controller> GetControllers(List<int> placeIds)
        {
            var controllers = new List<Controller>();
            if (placeIds.Count == 0)
            {
                controllers = FentevoObjectCollection<Controller>.GetAll();
            }
            else
            {
                foreach (var placeId in placeIds)
                {
                    var place = FentevoObjectCollection<Place>.GetIfSet(placeId);
                    if (place == null)
                    {
                        continue;
                    }

                    var reader = FentevoObjectCollection<Reader>.GetIfSet(place.ConnectedReader);
                    if (reader == null)
                    {
                        continue;
                    }

                    var controller = FentevoObjectCollection<Controller>.GetIfSet(reader.Parent);
                    if (controller == null)
                    {
                        continue;
                    }

                    controllers.Add(controller);
                }
            }

            // Several places on one controller yield it several times; Distinct (default equality
            // of Controller) removes repeats, and controllers not in use are dropped.
            var resultControllers = controllers.Distinct().Where(c => c.IsInUse).ToList();

            return resultControllers;
        }

        /// <summary>
        /// Returns one reader per distinct place in the accesses. A place is used only when it
        /// exists with a positive id and a connected reader, and that reader's ConnectedPlace
        /// points back to the same place. A one-way link is skipped.
        /// </summary>
        private List<Reader> GetReadersFromAccesses(List<Access> accesses)
        {
            var readers = new List<Reader>();
            foreach (var placeId in accesses.Select(a => a.Place).Distinct())
            {
                var place = FentevoObjectCollection<Place>.GetIfSet(placeId);

                if (place == null || place.Id <= 0 || place.ConnectedReader <= 0)
                {
                    continue;
                }

                var reader = FentevoObjectCollection<Reader>.GetIfSet(place.ConnectedReader);
                if (reader == null || reader.ConnectedPlace != place.Id)
                {
                    continue;
                }
                readers.Add(reader);
            }
            var distinctReaders = readers.Distinct().ToList();

            return distinctReaders;
        }

        /// <summary>
        /// Unions the holiday dates of the regions of all places connected to this controller's
        /// readers. Example: two readers in regions sharing a date yield that date once, and the
        /// list is sorted ascending before being wrapped.
        /// </summary>
        private List<PelmeRiaHoliday> GetAllHolidaysOnController(Controller controller, DateTime now)
        {
            var holidayDates = new List<DateTime>();

            foreach (var reader in controller.Readers)
            {
                // Readers with no connected place contribute no region.
                if (reader.ConnectedPlace == 0)
                {
                    continue;
                }

                var place = PlacesRepository.GetPlace(reader.ConnectedPlace);
                if (place == null)
                {
                    continue;
                }

                var dates = HolidayRepository.GetCurrentForHardware(now, place.RegionId);
                holidayDates.AddRange(dates);
            }

            var holidays = holidayDates.Distinct().OrderBy(d => d).Select(h => new PelmeRiaHoliday(h)).ToList();

            return holidays;
        }

        /// <summary>
        /// Builds the full user list for one controller in stages: reservation users and free-time
        /// gaps, then users reached by accesses or group memberships, then the FD lists. After
        /// de-duplicating by id, each user becomes a card entry, optional finger-template entries
        /// and extra-card entries. Hotel guests are merged in last.
        /// </summary>
        private List<CollectedUser> GetAllUsersOnController(HashSet<int> controllerIds, Controller controller, DateTime now, bool sendAll)
        {
            // May hold the same user several times until the GroupBy further down.
            var pullUsers = new List<User>();
            var users = new List<CollectedUser>();

            // key je ID mjesta citaca s fingerom.
            // value su Queue<int> koje sadrze slobodne brojeve templejta po redu.
            var templateNumbersPerReaderDictionary = new Dictionary<int, Queue<int>>();
            // Temporary ids for reservation pieces, free place intervals and hotel intervals start
            // above the highest stored interval id, so they cannot match an interval read from the
            // timetables. The counter is shared by all controllers of one run.

            // ID-evi mjesta spojenih na ovaj controller.
            var placeIds = new List<int>();

            // Day pieces of all reservations on this controller's reservation places. Users pick
            // theirs by user id.
            var placeReservations = new List<PlaceReservation>();

            foreach (var reader in controller.Readers)
            {
                log.LogMessage(Message.INFORMATION, "Collecting users on reader", reader.Name);

                // Za mjesta sa fingerom se uzimaju slobodni brojevi templejta po redu
                if (reader.ConnectedPlace > 0 && reader.IsFingerReader)
                {
                    var placeId = sendAll ? 0 : reader.ConnectedPlace;
                    var freeTemplateNumbers = FingerTemplatesRepository.GetFreeTemplateNumbers(placeId);

                    templateNumbersPerReaderDictionary.Add(reader.ConnectedPlace, new Queue<int>(freeTemplateNumbers));
                }

                // Runs after the finger queue is set up, so a finger reader with an unresolved
                // place still has a queue but adds no place id.
                var place = FentevoObjectCollection<Place>.GetIfSet(reader.ConnectedPlace);

                if (place == null)
                    continue;

                // placeIds bounds every later access, group and hotel-guest query to the places of
                // this controller.
                placeIds.Add(place.Id);

                // Reservation handling runs only when haveLicense(7, 10) returns true, and only
                // for reservation locations that have a valid reader.
                if (CodeksConfigManager.haveLicense(7, 10) )
                {
                    if (place.isReservationLocation && place.HasValidReader())
                    {
                        log.LogMessage(Message.DEBUG, "Collecting users with reservations on " + place.Name);
                        // Svim userima koji dolaze sa rezervacije dodajemo da mogu pristupati dok traje njihova rezervacija.
                        var dbReservations = AddonReservationsRepository.GetReservations(place.Id, now, now.Date
                            .AddDays(PlaceReservation.daysToSend));
                        // Keyed by controller id. When a controller has several reservation
                        // places, each later place's raw reservations are appended to the first
                        // place's list.
                        PlaceReservations.AddOrUpdate(controller.Id,
                            dbReservations,
                            (key, value) => value.Concat(dbReservations).ToList());

                        var reservations = AddonReservationsRepository.GetReservationsOptimised(dbReservations);

                        var splittedReservations = new List<PlaceReservation>();

                        //rastavljanje rezervacija koje prelaze u sljedeci dan na dijelove po danima.
                        foreach (var reservation in reservations)
                        {
                            var daterunner = reservation.reservationStart;
                            // ovu vrijednost uzima minimum. Uzima se prvi.
                            var nextDate = DateTimeUtils.MinOrDefault(reservation.reservationEnd, reservation.reservationStart.Date.AddDays(1));

                            while (nextDate < reservation.reservationEnd)
                            {
                                var split = reservation.Clone();
                                // Each piece gets a fresh temporary id, later used as its macro
                                // and interval key.
                                split.Id = Interlocked.Increment(ref tempIntervalListId);
                                split.reservationStart = daterunner;
                                split.reservationEnd = nextDate;
                                daterunner = nextDate;
                                splittedReservations.Add(split);
                                nextDate = DateTimeUtils.MinOrDefault(reservation.reservationEnd,
                                    nextDate.AddDays(1));
                            }

                            // The last (or only) piece, from the last cut to the reservation's
                            // end.
                            var dummy = reservation.Clone();
                            dummy.Id = Interlocked.Increment(ref tempIntervalListId);
                            dummy.reservationStart = daterunner;
                            dummy.reservationEnd = nextDate;
                            splittedReservations.Add(dummy);
                        }

                        placeReservations.AddRange(splittedReservations);

                        // Free-time intervals for this place, shared with every collected user
                        // through PlaceIntervalsWithoutReservation.
                        var cr = PlaceIntervalsWithoutReservation.GetOrAdd(place.Id, new List<CollectedInterval>());
                        //ubacuju se intervali koji nemaju rezervacije. 
                        for (DateTime day = now.Date; day <= now.Date.AddDays(PlaceReservation.daysToSend); day = day.AddDays(1))
                        {
                            var newmidnightd = day.Date;
                            // Only pieces starting on this day are considered. Day splitting above
                            // guarantees that no piece crosses midnight.
                            foreach (var res in splittedReservations.Where(r => r.reservationStart.Date == day).OrderBy(r => r.reservationStart))
                            {

                                var user = FentevoObjectCollection<User>.GetIfSet(res.userId);
                                // Pieces of a missing or deleted user neither pull a user nor move
                                // the cursor, so their time stays free.
                                if (user != null && !user.Deleted)
                                {
                                    log.LogMessage(Message.DEBUG_DETAILED,"Reservation user:" + user.LastAndFirstName + " " + res.reservationStart + " " + res.reservationStart);
                                    // Reservation users are pulled even without accesses. They are
                                    // still sent only if they pass the card and access check
                                    // below.
                                    pullUsers.Add(user);
                                    // razlika između novog interval i trenutnog intervala
                                    if ((res.reservationStart - newmidnightd).TotalMinutes > 1)
                                    {
                                        var justReservation = new PlaceReservation
                                        {
                                            Id = Interlocked.Increment(ref tempIntervalListId),
                                            locationId = place.Id,
                                            reservationStart = newmidnightd,
                                            reservationEnd = res.reservationStart.AddMinutes(-1)
                                        };
                                        //doda interval prije pocetka rezervacije.
                                        cr.Add(new CollectedInterval(justReservation, reader.ReaderNumber));
                                    }
                                    newmidnightd = res.reservationEnd.AddMinutes(1); //preskace se jedna minuta nakon kraja rezervacije
                                }
                            }

                            // Adds the tail from the cursor to 23:59:59.999. A piece ending at the
                            // next midnight puts the cursor at 00:01 next day, so no tail is
                            // added. A day without pieces gets one interval covering the whole
                            // day.
                            if (newmidnightd < day.Date.AddDays(1))
                            {

                                // dodaj interval uzduz cijelog dana, ili od zadnjeg intervala do ponoci
                                var justReservation = new PlaceReservation
                                {
                                    Id = Interlocked.Increment(ref tempIntervalListId),
                                    locationId = place.Id,
                                    reservationStart = newmidnightd,
                                    reservationEnd = day.Date.AddDays(1).AddMilliseconds(-1)
                                };
                                cr.Add(new CollectedInterval(justReservation,
                                    reader.ReaderNumber)); // Interval za novi dan ili za ostatak danasnjeg dana
                            }
                        }
                    }
                }
            }
            // Access rows for these places at time now, both direct user accesses and group
            // accesses.
            var controllerAccesses = AccessGroupsRepository.GetAccesses(now, placeIds);

            var userAccessGroups = AccessGroupsRepository.GetUserAccessGroups(now, placeIds);

            // Users reached by direct accesses or by group membership. Id 0 is removed from both
            // sets before lookup.
            var userIds = new HashSet<int>(controllerAccesses.Select(a => a.UserId));

            var groupIds = new HashSet<int>(userAccessGroups.Select(g => g.Aid));
            userIds.UnionWith(userAccessGroups.Select(ug => ug.Uid));

            userIds.Remove(0);
            groupIds.Remove(0);

            // True when any of these groups is an FD group. Only then are FD visitor card users
            // pulled for this controller.
            var frontDeskCards = AccessGroupsRepository.Read(false).Any(g => groupIds.Contains(g.Id) && g.Type == AccessCollectionType.FD);

            // Keyed by each card's UserReferenceId, not by user id. Lookups further down use the
            // UserReferenceId of the user, the card or the replaced user.
            var accessMapForUser = new Dictionary<int, List<Access>>();
            foreach (var userId in userIds)
            {
                // Missing or deleted users get no map entry, so any card or replacement that
                // refers to them ends up with no accesses.
                var user = UsersRepository.GetUser(userId);
                if (user == null || user.Deleted)
                {
                    continue;
                }

                pullUsers.Add(user);


                //mjesta na kojima je korisniku pristup onemogucen
                var disableAccessPlaceIds = new HashSet<int>();
                var userAccesses = new List<Access>();


                // Splits the user's direct accesses: DisableAccess rows only record blocked
                // places, and the rest are the user's own accesses.
                foreach (var access in controllerAccesses.Where(a => a.UserId == userId))
                {
                    if (access.DisableAccess)
                        disableAccessPlaceIds.Add(access.Place);
                    else
                        userAccesses.Add(access);
                }

                // Cards of type Disabled or NONE are ignored. The user's primary card, when set,
                // is put first as a card of its own.
                var userCards = UserCardsRepository.GetActiveByUserId(userId).Where(uc => uc.CardType != UserCardType.Disabled && uc.CardType != UserCardType.NONE).ToList();
                if (user.CardType != UserCardType.NONE && !string.IsNullOrEmpty(user.Card))
                {
                    userCards.Insert(0, user.ToUserCard());
                }
                //onda se prode kroz svaku od kartici.
                foreach (var userCard in userCards)
                {
                    // When the config flag is set or the card has no access group, the card
                    // inherits the user's direct accesses, and the user's blocked places remove
                    // matching group accesses. Otherwise the card gets only its group accesses,
                    // and blocked places are not applied.
                    var isAdditionalCardsUserPermissions = CodeksConfigManager.isAdditionalCardsUserPermissions || userCard.AccessGroupId == 0;

                    //svi pristupi koje korisnik ima s tom karticom.        
                    var cardAccesses = new List<Access>();
                    if (isAdditionalCardsUserPermissions)
                        cardAccesses.AddRange(userAccesses);
                    // Memberships match on both user id and card number, so a group grants access
                    // to one specific card.
                    foreach (var userGroup in userAccessGroups.Where(ug => ug.Uid == userCard.UserId && ug.CardNumber == userCard.Card))
                    {
                        cardAccesses.AddRange(controllerAccesses.Where(a => !a.DisableAccess
                                                                          && a.AccessGroup == userGroup.Aid
                                                                          && (!isAdditionalCardsUserPermissions ||
                                                                             !disableAccessPlaceIds.Contains(a.Place))));

                    }
                    // Plain assignment: if two cards share a UserReferenceId, the later card's
                    // list replaces the earlier one.
                    accessMapForUser[userCard.UserReferenceId] = cardAccesses;
                }
            }

            var accessMapForGroup = new Dictionary<int, List<Access>>();
            foreach (var groupId in groupIds)
            {
                // Only enabled accesses of each group. Visitors WithAccess draw their accesses
                // from here.
                accessMapForGroup[groupId] = controllerAccesses.FindAll(a => !a.DisableAccess && a.AccessGroup == groupId);
            }


            if (frontDeskCards)
            {
                pullUsers.AddRange(fdVisitorCardUsers);
            }
            // The replacement and no-access lists are system-wide and not filtered by place.
            pullUsers.AddRange(fdReplacementCardUsers);
            pullUsers.AddRange(fdNoAccessUsers);

            // Keeps the first occurrence of each user id. Reservation users come first, then
            // access users, then the FD lists.
            pullUsers = pullUsers.GroupBy(u => u.Id).Select(g => g.First()).ToList();

            foreach (var collectedUser in pullUsers)
            {

                // Defaults come from the user record. FD cases below may narrow the validity
                // window or swap the accesses.
                bool lostCard = collectedUser.LostCard;
                var validFrom = collectedUser.ValidFrom;
                var validTill = collectedUser.ValidTill;
                var readerAccesses = new List<Access>();
                var useUserAccesses = true;

                switch (collectedUser.CardType)
                {
                    case UserCardType.NORMAL:
                        // The regular card of a user currently covered by a replacement visitor is
                        // sent as lost.
                        if (replacements.Contains(collectedUser.Id))
                        {
                            lostCard = true;
                        }
                        break;
                    case UserCardType.FDVisitor:
                    case UserCardType.FDReplacement:
                    case UserCardType.FDGuest:
                        // The visitor is found by the FD card's own number. A found visitor
                        // replaces the card user's own accesses.
                        var activeVisitorFound = visitors.TryGetValue(collectedUser.Card, out var activeVisitor);
                        if (activeVisitorFound)
                        {
                            useUserAccesses = false;
                            switch (activeVisitor.VisitorType)
                            {
                                case ActiveVisitorType.WithAccess:
                                    // TryGetValue sets the out variable to null on a miss, hence
                                    // the reset to an empty list here and further down.
                                    if (!accessMapForGroup.TryGetValue(activeVisitor.AccessGroup, out readerAccesses))
                                        readerAccesses = new List<Access>();
                                    break;
                                case ActiveVisitorType.Replacement:
                                    // The replacement card borrows the accesses of the replaced
                                    // user, looked up by that user's UserReferenceId. A missing
                                    // replaced user leaves the empty list from above.
                                    var replacementUser =
                                        UsersRepository.GetUserIfSet(activeVisitor.VisitorId);
                                    if (replacementUser != null)
                                    {
                                        if (!accessMapForUser.TryGetValue(replacementUser.UserReferenceId, out readerAccesses))
                                            readerAccesses = new List<Access>();

                                        // The window is narrowed to overlap the replaced user's.
                                        // The start becomes the later of the two. In the end test
                                        // && binds before ||, and DateTime.MinValue means no end.
                                        // Example: visitor without end and replaced user till the
                                        // 30th gives the 30th; visitor till the 20th keeps the
                                        // 20th.
                                        if (validFrom < replacementUser.ValidFrom)
                                        {
                                            validFrom = replacementUser.ValidFrom;
                                        }
                                        if (validTill > replacementUser.ValidTill &&
                                            replacementUser.ValidTill > DateTime.MinValue || validTill == DateTime.MinValue)
                                        {
                                            validTill = replacementUser.ValidTill;
                                        }
                                    }
                                    break;
                            }

                            // Validity never starts before the visitor's check-in.
                            if (validFrom < activeVisitor.TimeIn)
                            {
                                validFrom = activeVisitor.TimeIn;
                            }
                            // Ends at the midnight after the check-out date. Example: check-out at
                            // 14:30 on the 5th gives validity till 00:00 on the 6th, unless an
                            // earlier end is already set.
                            var temp = activeVisitor.TimeOut.Date.AddDays(1);
                            if (validTill > temp &&
                                temp > DateTime.MinValue || validTill == DateTime.MinValue)
                            {
                                validTill = temp;
                            }
                        }
                        else if (collectedUser.CardType != UserCardType.FDGuest || collectedUser.Id <= 0)
                        {
                            useUserAccesses = false;
                        }
                        break;
                }

                // Default path for every other case: the user's own accesses by UserReferenceId.
                if (useUserAccesses && !accessMapForUser.TryGetValue(collectedUser.UserReferenceId, out readerAccesses))
                    readerAccesses = new List<Access>();

                // A user needs a card number and either accesses or an FD visitor, FD replacement
                // or no-access card type. This also applies to reservation users, who are left out
                // when they have no accesses here.
                if (!string.IsNullOrEmpty(collectedUser.Card)
                    && (readerAccesses.Count > 0 || collectedUser.CardType == UserCardType.FDVisitor || collectedUser.CardType == UserCardType.FDReplacement
                            || collectedUser.CardType == UserCardType.NoAccessCard))
                {
                    var readers = GetReadersFromAccesses(readerAccesses);

                    // The nested Accesses = { Capacity = ... } sets Capacity on the list
                    // CollectedUser already holds. It does not assign a new list, so CollectedUser
                    // must create those lists itself.
                    var userCollected = new CollectedUser()
                    {
                        User = collectedUser,
                        Card = collectedUser.Card,
                        LostCard = lostCard,
                        ValidFrom = validFrom,
                        ValidTill = validTill,
                        Accesses = { Capacity = readerAccesses.Count },
                        Readers = { Capacity = readers.Count },
                    };
                    userCollected.Accesses.AddRange(readerAccesses);
                    userCollected.Readers.AddRange(readers);
                    // Attaches this controller's reservation pieces belonging to the user.
                    // Interval collection turns them into per-reader intervals.
                    userCollected.Reservations = placeReservations.Where(
                        pr =>
                            pr.userId == collectedUser.Id).ToList();
                    userCollected.IDType = collectedUser.GetIDType();
                    // License-plate identification carries the plate number and clears the PIN on
                    // the entry's User object.
                    if (userCollected.IDType == UserIDType.LicensePlate)
                    {
                        userCollected.LicensePlateNumber = collectedUser.VehicleRegistrationPlate;
                        userCollected.LicensePlate = true;
                        userCollected.User.Pin = string.Empty;
                    }

                    // Reset explicitly here; the hotel step may later set both on the first entry
                    // that has the same card.
                    userCollected.RequiresValidation = false;
                    userCollected.HotelUser = false;
                    userCollected.PlaceIntervalsWithoutReservation = PlaceIntervalsWithoutReservation;
                    users.Add(userCollected);

                    // Template entries are built only when this controller has at least one finger
                    // reader with a queue of free numbers.
                    if (templateNumbersPerReaderDictionary.Count > 0)
                    {
                        // Only finger readers the user can access. Readers without a queue on this
                        // controller are skipped by the TryGetValue below.
                        foreach (var reader in readers.Where(r => r.ConnectedPlace > 0 && r.IsFingerReader))
                        {
                            var templateType = HardwareManager.Instance.GetFingerTemplateType(reader.ConnectedPlace);
                            var fingerTemplates = FingerTemplatesRepository.GetByUserId(collectedUser.Id, templateType, now);
                            foreach (var fingerTemplate in fingerTemplates)
                            {
                                if (templateNumbersPerReaderDictionary.TryGetValue(reader.ConnectedPlace, out var templateNumbers))
                                {
                                    // Each template gets its own clone of the user and an entry
                                    // that copies the card entry's accesses, readers and
                                    // reservations.
                                    var clonedUser = collectedUser.Clone();

                                    var templateUser = new CollectedUser
                                    {
                                        IDType = UserIDType.Steck,
                                        User = clonedUser,
                                        Card = clonedUser.Card,
                                        Accesses = { Capacity = readerAccesses.Count },
                                        Readers = { Capacity = readers.Count },
                                    };
                                    templateUser.Accesses.AddRange(readerAccesses);
                                    templateUser.Readers.AddRange(readers);
                                    templateUser.Reservations.AddRange(userCollected.Reservations);

                                    templateUser.PlaceIntervalsWithoutReservation = PlaceIntervalsWithoutReservation;
                                    templateUser.Template = fingerTemplate;
                                    templateUser.TemplateReader = reader;

                                    // An external reader whose controller is not in this run may
                                    // only reuse a stored template location. If none exists, a
                                    // warning is logged and the template is skipped, and no number
                                    // is taken from the queue.
                                    if (FentevoDevices.IsExternalReader(reader.Type) && !controllerIds.Contains(reader.ToExternalController().Id))
                                    {
                                        templateUser.TemplateLocation = FingerTemplatesRepository.GetLocationByTemplateId(fingerTemplate.Id, reader.ConnectedPlace, false);
                                        if (templateUser.TemplateLocation == null)
                                        {
                                            var place = PlacesRepository.GetPlace(reader.ConnectedPlace);
                                            log.LogMessage(Message.WARNING_DETAILED,
                                                "Failed to send new templates to", place?.ToString());
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // Otherwise an existing location is reused, looked up with
                                        // sendAll. Failing that, the next free number is dequeued.
                                        // Example: with queue [5, 6] and three templates without a
                                        // location, the first two get 5 and 6 and the third logs
                                        // "Too many finger templates".
                                        templateUser.TemplateLocation = FingerTemplatesRepository.GetLocationByTemplateId(fingerTemplate.Id, reader.ConnectedPlace, sendAll);
                                        if (templateUser.TemplateLocation == null)
                                        {
                                            if (templateNumbers.Count == 0)
                                            {
                                                var place = PlacesRepository.GetPlace(reader.ConnectedPlace);
                                                log.LogMessage(Message.WARNING_DETAILED, "Too many finger templates on", place?.ToString());
                                                continue;
                                            }
                                            templateUser.TemplateLocation = new FingerTemplateLocation(clonedUser.Id,
                                                                                                       reader.ConnectedPlace,
                                                                                                       fingerTemplate.Id,
                                                                                                       templateNumbers.Dequeue());
                                        }
                                    }
                                    users.Add(templateUser);
                                }
                            }
                        }
                    }
                }

                // Each active card of the user with its own non-empty access list becomes a
                // separate entry carrying that card's data. No card-type filter applies here. A
                // pass card without a card number, or one that carries a token, is skipped.
                foreach (var card in UserCardsRepository.GetActiveByUserId(collectedUser.Id))
                {
                    if (!accessMapForUser.TryGetValue(card.UserReferenceId, out var accessesForCard))
                        continue;

                    if (card.IsPassCard && (string.IsNullOrEmpty(card.Card) || !string.IsNullOrEmpty(card.CardToken)))
                    {
                        continue;
                    }

                    if (accessesForCard.Count == 0)
                    {
                        continue;
                    }

                    var readers = GetReadersFromAccesses(accessesForCard);

                    // A per-card clone of the user, so card-specific fields do not change the
                    // shared user object.
                    var userCollected = new CollectedUser()
                    {
                        User = copyUserCardDataToUser(collectedUser, card),
                        Card = card.Card,
                        LostCard = card.LostCard,
                        ValidFrom = card.ValidFrom,
                        ValidTill = card.ValidTill,
                        Accesses = { Capacity = accessesForCard.Count },
                        Readers = { Capacity = readers.Count },
                    };
                    userCollected.Accesses.AddRange(accessesForCard);
                    userCollected.Readers.AddRange(readers);
                    userCollected.Reservations = placeReservations.Where(pr => pr.userId == collectedUser.Id)
                        .ToList();
                    userCollected.PlaceIntervalsWithoutReservation = PlaceIntervalsWithoutReservation;
                    // The ID type is taken from the card rather than the user.
                    userCollected.IDType = card.GetIDType();
                    if (userCollected.IDType == UserIDType.LicensePlate)
                    {
                        userCollected.LicensePlate = true;
                        userCollected.LicensePlateNumber = card.VehicleRegistrationPlate;
                        userCollected.User.Pin = string.Empty;
                    }
                    users.Add(userCollected);
                }
            }
            // Hotel guests are handled last, so they can merge into entries already built. A guest
            // card is used only when its guest is active, its id maps to a user, and that user has
            // a card number.
            foreach (var hotelGuestCard in hotelActiveVisitorGuestsCards)
            {
                var hva = hotelActiveVisitorGuests.FirstOrDefault(havg => havg.Id == hotelGuestCard.ActiveVisitorId);
                if (hva != null)
                {
                    if (htGuestUsers.ContainsKey(hotelGuestCard.Id))
                    {
                        var user = htGuestUsers[hotelGuestCard.Id];
                        if (!string.IsNullOrEmpty(user.Card))
                        {
                            var standardAccessExists = false;
                            var hvaTimeIn = hva.TimeIn;
                            var hvaTimeOut = hva.TimeOut;
                            var hotelIntervals = new List<Interval>();
                            var hotelAccesses = new List<Access>();
                            // The guest's accesses limited to this controller's places. Without
                            // any, nothing is sent for this guest.
                            hotelAccesses = HotelGuestRepository.GetHotelGuestAccesses(hva.Id, placeIds);
                            // Created once per user across all controllers: ButtonAlwaysOpen on
                            // all days and holidays, with StartMin and StopMin 0, and a season
                            // from check-in to check-out. Two threads may both build one; TryAdd
                            // keeps the first, and reading it back from the dictionary makes both
                            // use the stored interval.
                            if (!UserValidityIntervals.ContainsKey(user.Id))
                            {
                                var interval = new Interval
                                {
                                    Id = Interlocked.Increment(ref tempIntervalListId),
                                    Type = IntervalTypes.ButtonAlwaysOpen,
                                    Monday = true,
                                    Tuesday = true,
                                    Wednesday = true,
                                    Thursday = true,
                                    Friday = true,
                                    Saturday = true,
                                    Sunday = true,
                                    Holiday = true,
                                    StartMin = 0,
                                    StopMin = 0,
                                    SeasonStartDate = hvaTimeIn,
                                    SeasonEndDate = hvaTimeOut,
                                    Action = 0,
                                    MacroId = 0,
                                    Button = 0
                                };
                                UserValidityIntervals.TryAdd(user.Id, interval);
                            }
                            hotelIntervals.Add(UserValidityIntervals[user.Id]);

                            // When every access lacks a timetable, the controller's default
                            // interval is created once and used. If any access has a timetable, no
                            // default is attached.
                            if (hotelAccesses.Count > 0 && hotelAccesses.All(a => a.Timetable == 0))
                            {
                                // pristupi bez vremenske tablice dobivaju hotelski default interval
                                if (!HotelDefaultIntervals.ContainsKey(controller.Id))
                                {
                                    var defaultInterval = new Interval
                                    {
                                        Id = Interlocked.Increment(ref tempIntervalListId),
                                        Monday = true,
                                        Tuesday = true,
                                        Wednesday = true,
                                        Thursday = true,
                                        Friday = true,
                                        Saturday = true,
                                        Sunday = true,
                                        Holiday = true,
                                        StartMin = 0,
                                        StopMin = 0,
                                        IntervalTypeId = (int)IntervalTypes.ButtonAlwaysOpen,
                                        Action = 1,
                                    };
                                    HotelDefaultIntervals.TryAdd(controller.Id, defaultInterval);
                                }
                                standardAccessExists = true;
                            }


                            if (hotelAccesses.Count() > 0)
                            {
                                // If an entry with the same card number already exists, the first
                                // such entry absorbs the guest's accesses, readers (de-duplicated)
                                // and validity interval, and is marked as a hotel user needing
                                // validation.
                                if (users.ToList().Where(cu => cu.Card == user.Card).ToList().Count > 0)
                                {
                                    var readersForUserAccessByCardNumber = new List<Reader>();
                                    readersForUserAccessByCardNumber = GetReadersFromAccesses(hotelAccesses);
                                    var existingGuestUser = users.FirstOrDefault(cu => cu.Card == user.Card);

                                    if (existingGuestUser != null)
                                    {
                                        existingGuestUser.Accesses.AddRange(hotelAccesses);
                                        existingGuestUser.Readers.AddRange(readersForUserAccessByCardNumber);
                                        existingGuestUser.Readers = existingGuestUser.Readers.Distinct().ToList();
                                        existingGuestUser.ValidityIntervals.Add(UserValidityIntervals[user.Id]);
                                        existingGuestUser.RequiresValidation = true;
                                        existingGuestUser.HotelUser = true;
                                        if (standardAccessExists && HotelDefaultIntervals.ContainsKey(controller.Id))
                                        {
                                            existingGuestUser.DefaultHotelInterval = HotelDefaultIntervals[controller.Id];
                                        }
                                    }
                                }
                                else
                                {
                                    // A new guest entry leaves ValidFrom and ValidTill at
                                    // DateTime.MinValue; the stay is carried by the validity
                                    // interval instead.
                                    var readersForUserAccess = GetReadersFromAccesses(hotelAccesses);
                                    var userCollected = new CollectedUser()
                                    {
                                        User = user,
                                        Card = user.Card,
                                        LostCard = false,
                                        ValidFrom = DateTime.MinValue,
                                        ValidTill = DateTime.MinValue,
                                        Accesses = { Capacity = hotelAccesses.Count() },
                                        Readers = { Capacity = readersForUserAccess.Count() }
                                    };
                                    userCollected.Accesses.AddRange(hotelAccesses);
                                    userCollected.Readers.AddRange(readersForUserAccess);
                                    userCollected.Reservations = new List<PlaceReservation>();
                                    userCollected.IDType = user.GetIDType();
                                    if (userCollected.IDType == UserIDType.LicensePlate)
                                    {
                                        userCollected.LicensePlateNumber = user.VehicleRegistrationPlate;
                                        userCollected.LicensePlate = true;
                                        userCollected.User.Pin = string.Empty;
                                    }
                                    userCollected.RequiresValidation = true;
                                    userCollected.HotelUser = true;
                                    if (hotelIntervals.Count > 0)
                                    {
                                        userCollected.ValidityIntervals = hotelIntervals;
                                    }
                                    if (standardAccessExists && HotelDefaultIntervals.ContainsKey(controller.Id))
                                    {
                                        userCollected.DefaultHotelInterval = HotelDefaultIntervals[controller.Id];
                                    }
                                    users.Add(userCollected);
                                }
                            }
                        }
                    }
                }
            }
            return users;
        }

        /// <summary>
        /// Turns the collected users' accesses and reservations into distinct intervals for one
        /// controller. Entries are keyed per user, interval, reader, action, macro and
        /// alternatives, then flattened. Reader 0 input-panel settings are merged onto reader
        /// entries, and the list is de-duplicated by interval id, actions, macros and overrides.
        /// </summary>
        private List<CollectedInterval> GetAllIntervalsOnController(Controller controller)
        {
            //Tuple<UserId, IntervalId, ReaderNumber, Action, Macro, AlternativeAction, AlternativeMacro>
            var userIntervals = new Dictionary<Tuple<int, int, int, int, int, int, int>, CollectedInterval>();

            // Throws KeyNotFoundException unless the users of this controller were stored first.
            foreach (var user in Users[controller])
            {
                //prode svako mjesto na koje korisnik ima pristup
                foreach (var accessGroup in user.Accesses.GroupBy(a => a.Place))
                {
                    var access = accessGroup.First();
                    //ako citaca za mjesto nema na kontroleru, continue
                    if (!controller.Readers.Any(r => r.ConnectedPlace == access.Place))
                    {
                        continue;
                    }
                    var place = PlacesRepository.GetPlace(access.Place);
                    if (place == null)
                    {
                        continue;
                    }
                    if (place.ConnectedReader == 0)
                    {
                        continue;
                    }
                    var reader = HardwareRepository.GetReaderById(place.ConnectedReader);
                    if (reader == null)
                    {
                        continue;
                    }
                    //da li je citac tipa input panel i reader number veći od nule?
                    var isInputPanel = reader.Type == ReaderType.InputPanel && reader.ReaderNumber > 0;

                    var readerNumber = isInputPanel ? 0 : reader.ReaderNumber;
                    var timetable = (TimetablesRepository.Get(access.Timetable));
                    // A missing timetable drops the place for ordinary users. Hotel users get a
                    // placeholder named "Always", and its intervals are resolved by the
                    // default-interval fallback below.
                    if (timetable == null && !user.HotelUser)
                    {
                        continue;
                    }
                    if (timetable == null && user.HotelUser)
                    {
                        timetable = new Timetable { Name = "Always" };//hotel user bez vremenske tablice dobiva Always
                    }


                    List<Interval> intervals;
                    // Merge mode gathers intervals from every distinct timetable of the place's
                    // accesses and keeps the first of each interval id. Otherwise only the first
                    // access's timetable counts.
                    if (CodeksConfigManager.MergeTimetablesFromOverlappingAccesses)//spoji vremenske tablice pristupa koji se preklapaju
                        intervals = (from timetables in accessGroup.GroupBy(a => a.Timetable).Select(g => TimetablesRepository.Get(g.Key))
                                    where timetables != null
                                    from interval in timetables.Intervals
                                    group interval by interval.Id into intervalGroups //grupiraj po id-u intervala
                                    select intervalGroups.First()).ToList(); //i uzmi prvi iz svake grupe
                    else
                        intervals = timetable.Intervals;


                    // A reservation timetable replaces its intervals with the place's free-time
                    // gaps. Access is dropped when AccessWhenNotReserved is off or the place has
                    // no gaps collected. The type check uses the first access's timetable even in
                    // merge mode.
                    if (timetable.Type == Timetable.TimetableType.Reservation)
                    {
                        //if user has accesWhenNotReserved turned off, he is never allowed on the place
                        if (!timetable.AccessWhenNotReserved)
                        {
                            continue;
                        }
                        if (!PlaceIntervalsWithoutReservation.ContainsKey(place.Id))
                        {
                            continue;
                        }
                        //uzimaju se intervali mjesta bez rezervacija
                        intervals =
                       new List<Interval>(PlaceIntervalsWithoutReservation[place.Id].Select(i => i.Interval));
                    }

                    // A hotel user left with no intervals gets the controller's hotel default
                    // interval, if one was created.
                    if ((intervals == null || intervals.Count == 0) && user.HotelUser)
                    {
                        intervals = new List<Interval>();
                        if (HotelDefaultIntervals.TryGetValue(controller.Id, out var hotelDefaultInterval))
                        {
                            intervals.Add(hotelDefaultInterval);
                        }
                    }


                    // Filtering can throw for an unsupported interval type; see CheckIntervalType.
                    foreach (var interval in intervals.Where(i => CheckIntervalForController(i, controller)))
                    {
                        var action = access.Action;
                        var macro = access.Macro;

                        // With the alternative action disabled, the alternative action and macro
                        // equal the main ones.
                        var alternativeAction = access.EnableAlternativeAction ? access.AlternativeAction : action;
                        var alternativeMacro = access.EnableAlternativeAction ? access.AlternativeMacro : macro;

                        if (isInputPanel)
                        {
                            action = 0;
                            macro = 0;
                            alternativeAction = 0;
                            alternativeMacro = 0;
                        }
                        var userIntervalKey =
                            Tuple.Create(user.User.Id, interval.Id, readerNumber, action, macro, alternativeAction,
                                alternativeMacro);
                        // Only the first occurrence of a key creates an entry; later ones only add
                        // panel bits. Example: one user on panels 1 and 2 with the same interval
                        // yields one reader-0 entry with OutputsOverride 3.
                        if (!userIntervals.TryGetValue(userIntervalKey, out var collectedInterval))
                        {
                            collectedInterval = new CollectedInterval(interval, readerNumber);
                            collectedInterval.Action = action;
                            collectedInterval.MacroId = macro;
                            collectedInterval.AlternativeAction = alternativeAction;
                            collectedInterval.AlternativeMacroId = alternativeMacro;
                            userIntervals.Add(userIntervalKey, collectedInterval);
                        }

                        if (isInputPanel)
                        {
                            collectedInterval.OutputsOverride |= (1 << (reader.ReaderNumber - 1));
                        }
                    }
                    //dodavanje intervala valjanosti
                    if (user.RequiresValidation)
                    {
                        // The validity interval is added per place with action and macro 0 and
                        // bypasses CheckIntervalForController.
                        if (UserValidityIntervals.Keys.Contains(user.User.Id))
                        {
                            var validityInterval = UserValidityIntervals[user.User.Id];
                            var userIntervalsKey =
                                    Tuple.Create(user.User.Id, validityInterval.Id, readerNumber, 0, 0, 0,
                                        0);
                            if (!userIntervals.TryGetValue(userIntervalsKey, out var collectedInterval))
                            {
                                collectedInterval = new CollectedInterval(validityInterval, readerNumber);
                                collectedInterval.Action = 0;
                                collectedInterval.MacroId = 0;
                                collectedInterval.AlternativeAction = 0;
                                collectedInterval.AlternativeMacroId = 0;
                                userIntervals.Add(userIntervalsKey, collectedInterval);
                            }
                        }
                    }
                }

                // When haveLicense(7, 10) returns true, each reservation piece becomes an interval
                // on its place's reader, built from the piece itself. Piece ids come from the
                // shared counter, so each piece gets its own key.
                if (CodeksConfigManager.haveLicense(7,10) )
                {
                    foreach (var res in user.Reservations)
                    {
                        var place = PlacesRepository.GetPlace(res.locationId);
                        if (place == null || place.ConnectedReader == 0)
                        {
                            continue;
                        }
                        var reader = HardwareRepository.GetReaderById((place.ConnectedReader));
                        if (reader == null)
                        {
                            continue;
                        }
                        var action = res.Action;
                        var macro = res.Id;
                        var alternativeAction = 0;
                        var userIntervalKey = Tuple.Create(reader.Parent, macro, reader.ReaderNumber, action, alternativeAction, action, alternativeAction);
                        if (!userIntervals.TryGetValue(userIntervalKey, out var collectedInterval))
                        {
                            collectedInterval = new CollectedInterval(res, reader.ReaderNumber);
                            userIntervals.Add(userIntervalKey, collectedInterval);
                        }
                    }
                }
            }

            var hardwareIntervals = new List<CollectedInterval>();
            // Every controller type except parking stations gets a parameterless CollectedInterval
            // first. The final GroupBy keeps the first of each key, so this one is never replaced.
            if (controller.Type != ControllerType.ParkingStation)
                hardwareIntervals.Add(new CollectedInterval());

            // When haveLicense(14, 0) returns true, intervals from the timetables of every enabled
            // smart device control in the system are added, once per interval id.
            if (CodeksConfigManager.haveLicense(14, 0))
            {
                //uzmu se svi smart control uredaji
                var smartDeviceControls = SmartDeviceControlRepository.GetAll();

                if (smartDeviceControls.Count > 0)
                {
                    foreach (var smartDevice in smartDeviceControls)
                    {
                        if (smartDevice.ControlTimetables.Count > 0 && !smartDevice.Disabled)
                        {
                            foreach (var controlTimetables in smartDevice.ControlTimetables)
                            {//za svaku vremensku tablicu se uzimaju njeni intervali
                                var timetableIntervals = TimetablesRepository.GetIntervalsForTimetable(controlTimetables.TimetableId);
                                foreach (var ttInterval in timetableIntervals)
                                {
                                    var interval = TimetablesRepository.GetInterval(ttInterval.IntervalId);
                                    if (!hardwareIntervals.Exists(ci => ci.Interval.Id == interval.Id))
                                    {
                                        var collectedInterval = new CollectedInterval(interval, controlTimetables);
                                        hardwareIntervals.Add(collectedInterval);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Groups entries by the key's first item, which is the user id for access intervals.
            // Only entries with a positive reader are emitted. A reader-0 entry with the same
            // interval id contributes its panel bits. Example: interval 12 on reader 2 plus panel
            // bits 3 gives the reader-2 entry OutputsOverride 3.
            foreach (var readerIntervalGroup in userIntervals.GroupBy(i => i.Key.Item1).Select(g => g.Select(i => i.Value).ToList()))
            {
                foreach (var readerInterval in readerIntervalGroup.Where(i => i.Reader > 0))
                {
                    var mergedInterval = readerIntervalGroup.Find(i => i.Reader == 0 && i.Interval.Id == readerInterval.Interval.Id);
                    if (mergedInterval != null)
                    {
                        readerInterval.OutputsOverride = mergedInterval.OutputsOverride; //merging input panel settings
                    }
                    hardwareIntervals.Add(readerInterval);
                }
            }

            // The reader number is not part of this key. The same interval with identical settings
            // on several readers or users becomes one hardware interval.
            hardwareIntervals = hardwareIntervals.GroupBy(i => Tuple.Create(i.Interval.Id, i.Action, i.MacroId, i.AlternativeAction, i.AlternativeMacroId, i.OutputsOverride)).Select(g => g.First()).ToList();

            log.LogMessage(Message.INFORMATION, "Found intervals", hardwareIntervals.Count.ToString());

            return hardwareIntervals;
        }

        /// <summary>
        /// Returns null if either argument is null. Otherwise it returns a clone of the user with
        /// the card's keypad, lost, validity, number, PIN and reference fields copied in. Pass
        /// cards are flagged as mobile too.
        /// </summary>
        private User copyUserCardDataToUser(User user, UserCard uc)
        {
            if (user == null || uc == null) return null;
            var u = user.Clone();
            u.UseKeypad = uc.UseKeypad;
            u.MobileCard = uc.MobileCard || uc.IsPassCard;
            u.LostCard = uc.LostCard;
            u.ValidFrom = uc.ValidFrom;
            u.ValidTill = uc.ValidTill;
            u.Card = uc.Card;
            u.Pin = uc.Pin;
            u.UserReferenceId = uc.UserReferenceId;
            return u;
        }
    }
}
