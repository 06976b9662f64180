/*
 * Gathers per-user and per-interval data and turns it into PelmeRia hardware records for one
 * controller. CollectedInterval wraps a domain Interval with access action, macro ids and an
 * output mask, and converts it to one or two PelmeRiaTimeInterval records, splitting a span that
 * crosses midnight. CollectedUser holds a user's card, fingerprint, plate, accesses, reservations
 * and validity intervals; TransformToPelmeRiaUser copies them into a single PelmeRiaUser and
 * builds its reader interval list from accesses grouped by place, then from reservations. Both
 * paths map global macro ids to controller-local ids through MacrosRepository and derive the
 * after-midnight part's id by the same rule.
 */
using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using Fentevo.Domain.Shared;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using PelmeRia;
using PelmeRia.Definitions;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// Pairs an Interval with the functions to run in it: Action and MacroId feed Function, the
    /// alternative pair feeds AlternativeFunction, and Interval.Action with Interval.MacroId feed
    /// IntervalFunction.
    /// </summary>
    public class CollectedInterval
    {
        public Interval Interval;
        public int Action;
        /// <summary>
        /// Global macro id; when it maps to a local macro above zero on the target controller, it
        /// replaces Action in the converted record.
        /// </summary>
        public int MacroId;
        public int AlternativeAction;
        public int AlternativeMacroId;
        public int Reader;
        public int OutputsOverride;
        /// <summary>
        /// Read only for smart-control intervals, where its TimetableId selects the
        /// SmartHouseTimetableGroup; the other constructors leave it null.
        /// </summary>
        public SmartControlTimetable SmartControlTimetable;

        /// <summary>
        /// Konstruktor CollectedInterval.
        /// </summary>
        public CollectedInterval()
        {
            // Starts from a blank Interval typed as a user interval, so conversion gives it Button
            // 255 unless Type is changed.
            Interval = new Interval();
            Interval.Type = IntervalTypes.userInterval;
        }

        /// <summary>
        /// Konstruktor CollectedInterval
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="reader"></param>
        public CollectedInterval(Interval interval, int reader)
        {
            // Keeps the interval's own Type, which decides the Button or smart-house handling
            // during conversion.
            Interval = interval;
            Reader = reader;
        }

        /// <summary>
        /// Konstruktor CollectedInterval, konstruktor pro vytvoreni z jiz existujici rezervace.
        /// </summary>
        /// <param name="reservation"></param>
        /// <param name="reader"></param>
        public CollectedInterval(PlaceReservation reservation, int reader)
        {
            Interval = new Interval();
            // Uses the reservation id as the interval id, so it matches the user-interval entries
            // built from the same reservation in getPelmeRiaIntervalsFromAccessList.
            Interval.Id = reservation.Id;
            Interval.Type = IntervalTypes.userInterval;
            // Only the weekday of the reservation start is set, so exactly one day flag is true;
            // the end's date is ignored and only its time of day is kept.
            Interval.Monday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Monday);
            Interval.Tuesday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Tuesday);
            Interval.Wednesday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Wednesday);
            Interval.Thursday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Thursday);
            Interval.Friday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Friday);
            Interval.Saturday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Saturday);
            Interval.Sunday = (reservation.reservationStart.DayOfWeek == DayOfWeek.Sunday);
            Interval.Holiday = true;
            // Minutes since midnight: a start at 14:30 gives 14*60+30 = 870. An end earlier than
            // the start, such as 01:00 after 23:00, is later read as running past midnight.
            Interval.StartMin = reservation.reservationStart.Hour * 60 + reservation.reservationStart.Minute;
            Interval.StopMin = reservation.reservationEnd.Hour * 60 + reservation.reservationEnd.Minute;
            Action = reservation.Action;
            // A reservation has a single action, so it fills both the normal and the alternative
            // function.
            AlternativeAction = reservation.Action;
            Reader = reader;
        }

        /// <summary>
        /// Konstruktor CollectedInterval, konstruktor pro vytvoreni z SmartControl Timetable.
        /// </summary>
        /// <param name="interval"></param>
        /// <param name="smartControlTimetable"></param>
        public CollectedInterval(Interval interval, SmartControlTimetable smartControlTimetable)
        {
            Interval = interval;
            // Reader stays 0 here; SmartControlTimetable is only consulted when the interval's
            // Type is smartControlInterval.
            SmartControlTimetable = smartControlTimetable;
        }

        /// <summary>
        /// Prevede jantarove definice casovacich intervalu v hardwarovych definicich.
        /// </summary>
        /// <returns></returns>
        public List<PelmeRiaTimeInterval> ConvertToPelmeRiaTimeInterval(Controller controller)
        {
            // Builds one record and returns it alone, or as two records when the span crosses
            // midnight; Id and ReferenceId both take the interval id.
            PelmeRiaTimeInterval jhTimeInterval = new PelmeRiaTimeInterval();
            jhTimeInterval.Id = Interval.Id;
            jhTimeInterval.ReferenceId = Interval.Id;

            jhTimeInterval.Monday = Interval.Monday;
            jhTimeInterval.Tuesday = Interval.Tuesday;
            jhTimeInterval.Wednesday = Interval.Wednesday;
            jhTimeInterval.Thursday = Interval.Thursday;
            jhTimeInterval.Friday = Interval.Friday;
            jhTimeInterval.Saturday = Interval.Saturday;
            jhTimeInterval.Sunday = Interval.Sunday;
            jhTimeInterval.Holiday = Interval.Holiday;

            // Times are offsets from DateTime.MinValue, so only the minute of the day matters:
            // StartMin 1320 gives 22:00 on day one.
            jhTimeInterval.From = DateTime.MinValue.AddMinutes(Interval.StartMin);
            jhTimeInterval.To = DateTime.MinValue.AddMinutes(Interval.StopMin);

            // An end at or before the start means the span runs into the next day: 22:00 to 06:00
            // becomes day one 22:00 to day two 06:00, and equal start and stop such as 0 and 0
            // become a full 24 hours.
            if (jhTimeInterval.To <= jhTimeInterval.From)
            {
                jhTimeInterval.To = jhTimeInterval.To.AddDays(1);
            }

            jhTimeInterval.ValidFrom = Interval.SeasonStartDate;
            jhTimeInterval.ValidTo = Interval.SeasonEndDate;

            jhTimeInterval.Function = Action;

            // A macro replaces the plain action only if it exists locally on this controller; the
            // local id is offset by 64, so local macro 3 is sent as function 67, while an unmapped
            // macro leaves Action in place.
            if (MacroId > 0)
            {
                int localMacroId = MacrosRepository.MapGlobalMacroIdToLocalId(MacroId, controller.Id);

                if (localMacroId > 0)
                {
                    jhTimeInterval.Function = localMacroId + 64;
                }
            }

            jhTimeInterval.AlternativeFunction = AlternativeAction;

            if (AlternativeMacroId > 0)
            {
                int localMacroId = MacrosRepository.MapGlobalMacroIdToLocalId(AlternativeMacroId, controller.Id);

                if (localMacroId > 0)
                {
                    jhTimeInterval.AlternativeFunction = localMacroId + 64;
                }
            }

            // The interval's own action and macro go to IntervalFunction, separate from the
            // access-level Function and AlternativeFunction set above.
            jhTimeInterval.IntervalFunction = Interval.Action;

            if (Interval.MacroId > 0)
            {
                int localMacroId = MacrosRepository.MapGlobalMacroIdToLocalId(Interval.MacroId, controller.Id);

                if (localMacroId > 0)
                {
                    jhTimeInterval.IntervalFunction = localMacroId + 64;
                }
            }

            
            switch (Interval.Type)
            {
                case IntervalTypes.userInterval:
                    // User intervals get button 255, while other non-smart types carry the
                    // interval's own Button.
                    jhTimeInterval.Button = 255;
                    break;

                case IntervalTypes.smartControlInterval:
                    // Smart-control intervals carry their action as a byte in SmartHouseFunction
                    // instead, so IntervalFunction is reset to 0 after the macro mapping above;
                    // Convert.ToByte throws if Action is outside 0 to 255.
                    jhTimeInterval.isSmartHouseInterval = true;
                    jhTimeInterval.SmartHouseFunction = Convert.ToByte(Interval.Action);
                    jhTimeInterval.SmartHouseTimetableGroup = HardwareManager.Instance.GetTintervalTimetableGroup(SmartControlTimetable.TimetableId);
                    jhTimeInterval.IntervalFunction = 0;
                    break;

                default:
                    jhTimeInterval.Button = Interval.Button;
                    break;

                    
            }
            jhTimeInterval.OutputsOverride = OutputsOverride;

            // Records rejected by CheckIntervalForController are still returned, only flagged
            // DoNotSend.
            jhTimeInterval.DoNotSend = !HardwareDataCollector.CheckIntervalForController(Interval, controller);
            Console.WriteLine("* Intervals " + jhTimeInterval.Id.ToString());

            var intervals = new List<PelmeRiaTimeInterval> { jhTimeInterval };

            // Splits only when the span ends on a later day and not exactly at midnight: 22:00 to
            // 06:00 splits, while 22:00 to 00:00 and a full 0 to 0 day stay whole.
            if (jhTimeInterval.From.Date != jhTimeInterval.To.Date && jhTimeInterval.To.TimeOfDay != TimeSpan.Zero)
            {

                // The clone is taken before To is cut, so it keeps the original end; the first
                // part then ends at midnight and the second starts there, giving 22:00 to 00:00
                // and 00:00 to 06:00.
                var jhTimeIntervalPart2 = jhTimeInterval.Clone();
                jhTimeInterval.To = jhTimeInterval.To.Date;
                jhTimeIntervalPart2.From = jhTimeInterval.To;

                // Derives the second part's id. 7 becomes -7 and -5 becomes -4. The same rule is
                // used for user intervals at the end of
                // getPelmeRiaIntervalsFromAccessList, so the ids must stay in step.
                if (jhTimeIntervalPart2.Id < 0)
                {
                    jhTimeIntervalPart2.Id++;
                }
                else
                {
                    jhTimeIntervalPart2.Id = -jhTimeIntervalPart2.Id;
                }

                intervals.Add(jhTimeIntervalPart2);
            }

            return intervals;
        }

    }

    /// <summary>
    /// Collects what is known about one user for a controller; the fields are filled before
    /// TransformToPelmeRiaUser reads them.
    /// </summary>
    public class CollectedUser
    {
        public User User;
        public List<Access> Accesses { get; set; }
        public List<Reader> Readers { get; set; }
        public List<PlaceReservation> Reservations { get; set; }
        public string Card;
        public bool LostCard;
        public DateTime ValidFrom;
        public DateTime ValidTill;
        public UserIDType IDType { get; set; }
        /// <summary>
        /// Keyed by place id; for places whose timetable is of Reservation type, these intervals
        /// replace the timetable's own intervals when access entries are built.
        /// </summary>
        public ConcurrentDictionary<int, List<CollectedInterval>> PlaceIntervalsWithoutReservation { get; set; } = new ConcurrentDictionary<int, List<CollectedInterval>>();
        public FingerTemplate Template;
        public FingerTemplateLocation TemplateLocation;
        public Reader TemplateReader;
        public bool RequiresValidation;
        /// <summary>
        /// Each becomes an all-days validation record in TransformToPelmeRiaUser, collected into
        /// ValidityHardwareIntervals.
        /// </summary>
        public List<Interval> ValidityIntervals { get; set; }
        public List<PelmeRiaTimeInterval> ValidityHardwareIntervals { get; set; }
        public bool HotelUser;
        /// <summary>
        /// Supplies the id of the all-week fallback interval for hotel users; when null the id is
        /// 0.
        /// </summary>
        public Interval DefaultHotelInterval { get; set; }
        public bool LicensePlate;
        public string LicensePlateNumber;

        public CollectedUser()
        {
            // Lists start empty rather than null, so the conversion can count and iterate them
            // without checks; User stays null and must be set before conversion, which reads its
            // fields directly.
            Accesses = new List<Access>();
            Readers = new List<Reader>();
            Reservations = new List<PlaceReservation>();
            User = null;
            Card = "";
            LostCard = false;
            Template = null;
            TemplateLocation = null;
            RequiresValidation = false;
            ValidityIntervals = new List<Interval>();
            ValidityHardwareIntervals = new List<PelmeRiaTimeInterval>();
            HotelUser = false;
            LicensePlate = false;
            LicensePlateNumber = "";
        }

        public List<PelmeRiaUser> TransformToPelmeRiaUser(Controller controller, bool useOnlyChangedFingers = false)
        {
            // Produces a list holding exactly one PelmeRiaUser.
            PelmeRiaUser jhUser = new PelmeRiaUser();
            jhUser.CardID = Card;
            // Name is the last name, a space and the first name, or just the first name when the
            // last name is null or empty.
            jhUser.Name = (string.IsNullOrEmpty(User.Lastname) ? "" : User.Lastname + " ") + User.Firstname;
            jhUser.KeyManagerKeyTag = User.CardType == UserCardType.KeyManager;
            jhUser.Id = User.Id;
            jhUser.ReferenceId = User.UserReferenceId;
            jhUser.ValidFrom = ValidFrom;
            jhUser.ValidTill = ValidTill;
            jhUser.PIN = User.Pin;
            jhUser.Master = User.Master;
            jhUser.IsAlternativeActionActive = User.IsAlternativeActionActive;
            jhUser.Keypad = User.UseKeypad;
            jhUser.Mobile = User.MobileCard;
            jhUser.LinkCode = User.LinkCode;
            jhUser.LostCard = LostCard;
            jhUser.IDType = IDType;
            jhUser.Blocked = User.Blocked;
            
            // A blocked user never goes out as master, whatever User.Master says.
            if (jhUser.Master && jhUser.Blocked)
                jhUser.Master = false;

            // Fingerprint data is copied piece by piece; Template, TemplateLocation and
            // TemplateReader may each be null on its own.
            if (Template != null)
            {
                jhUser.Template = Template.Template;
                jhUser.TemplateId = Template.Id;
                jhUser.TemplateFinger = Template.Finger;
                jhUser.TemplateType = Template.TemplateType;
            }

            if (TemplateLocation != null)
            {
                jhUser.TemplateLocationId = TemplateLocation.Id;
                jhUser.TemplateNumber = TemplateLocation.FingerTemplateNumber;
            }
            
            if (TemplateReader != null)
            {
                jhUser.TemplatePlaceId = TemplateReader.ConnectedPlace;
                jhUser.TemplateReader = TemplateReader.ReaderNumber;
            }

            jhUser.RequiresValidation = this.RequiresValidation;

            jhUser.LicensePlate = this.LicensePlate;
            // Spaces and hyphens are removed, so "AB 12-3" is sent as "AB123"; a null or empty
            // number leaves the record's value untouched.
            if (!string.IsNullOrEmpty(this.LicensePlateNumber))
                jhUser.LicensePlateNumber = this.LicensePlateNumber.Replace(" ", string.Empty).Replace("-", string.Empty);

            List<PelmeRiaUserTimeInterval> accessList = getPelmeRiaIntervalsFromAccessList(Accesses, controller, HotelUser);

            // With no access entries, hotel, mobile hotel and Copersmart cards still get one
            // default-constructed interval entry, while other users get none.
            if (accessList != null && accessList.Count > 0)
                jhUser.Intervals.AddRange(accessList);
            else
                if ((this.User.CardType == UserCardType.Hotelcard || this.User.CardType == UserCardType.MobileHotelcard) || this.User.CardType == UserCardType.Copersmart)
                    jhUser.Intervals.Add(new PelmeRiaUserTimeInterval());

            if (ValidityIntervals.Count > 0)
            {
                // Validation intervals apply on every day including holidays and carry only
                // IntervalFunction; unlike ConvertToPelmeRiaTimeInterval they are never split at
                // midnight, though an end at or before the start still rolls to the next day.
                foreach (Interval interval in ValidityIntervals)
                {
                    PelmeRiaTimeInterval jhTimeInterval = new PelmeRiaTimeInterval();
                    jhTimeInterval.Id = interval.Id;
                    jhTimeInterval.ReferenceId = interval.Id;

                    jhTimeInterval.Monday = true;
                    jhTimeInterval.Tuesday = true;
                    jhTimeInterval.Wednesday = true;
                    jhTimeInterval.Thursday = true;
                    jhTimeInterval.Friday = true;
                    jhTimeInterval.Saturday = true;
                    jhTimeInterval.Sunday = true;
                    jhTimeInterval.Holiday = true;

                    jhTimeInterval.From = DateTime.MinValue.AddMinutes(interval.StartMin);
                    jhTimeInterval.To = DateTime.MinValue.AddMinutes(interval.StopMin);

                    if (jhTimeInterval.To <= jhTimeInterval.From)
                    {
                        jhTimeInterval.To = jhTimeInterval.To.AddDays(1);
                    }

                    jhTimeInterval.ValidFrom = interval.SeasonStartDate;
                    jhTimeInterval.ValidTo = interval.SeasonEndDate;

                    jhTimeInterval.Function = 0;
                    jhTimeInterval.AlternativeFunction = 0;
                    jhTimeInterval.IntervalFunction = interval.Action;

                    jhTimeInterval.Button = 0;
                    jhTimeInterval.OutputsOverride = 0;
                    jhTimeInterval.DoNotSend = false;

                    jhTimeInterval.isValidationInterval = true;

                    // Records are appended to the ValidityHardwareIntervals property, and that
                    // same list is then assigned to the user as ValidationInterval.
                    ValidityHardwareIntervals.Add(jhTimeInterval);
                }

                jhUser.ValidationInterval = ValidityHardwareIntervals;
            }

            
            var users = new List<PelmeRiaUser>();
            users.Add(jhUser);

            return users;
        }

        private List<PelmeRiaUserTimeInterval> getPelmeRiaIntervalsFromAccessList(List<Access> accessList, Controller controller, bool hotelUser)
        {
            // Works in three steps: access entries per place, reservation entries, then
            // per-controller expansion with overnight second parts. A null access list returns at
            // once, so reservations are skipped too.
            if (accessList == null)
                return new List<PelmeRiaUserTimeInterval>();

            // Key is reader.Parent, interval id, reader number, action, macro, alternative action
            // and alternative macro; equal keys share one entry, which is how relay-mode readers
            // on one controller merge their output bits.
            var intervals = new Dictionary<Tuple<int, int, int, int, int, int, int>, PelmeRiaUserTimeInterval>();

            foreach (var groupOfAccessByPlace in accessList.GroupBy(a => a.Place))
            {
                // Only the first access of each place supplies action, macros and timetable; other
                // accesses to the same place add only their timetables, and only when merging is
                // on.
                var access = groupOfAccessByPlace.First();

                var place = Repositories.PlacesRepository.GetPlace(access.Place);
                if (place == null)
                    continue;

                if (place.ConnectedReader == 0)
                    continue;

                var reader = HardwareRepository.GetReaderById(place.ConnectedReader);
                if (reader == null)
                    continue;

                // Macros are mapped for reader.Parent, not the controller passed in; when the
                // alternative action is off, the alternative macro copies the main one.
                int macroId = MacrosRepository.MapGlobalMacroIdToLocalId(access.Macro, reader.Parent);
                int alternativeMacroId;

                if (access.EnableAlternativeAction)
                {
                    alternativeMacroId = MacrosRepository.MapGlobalMacroIdToLocalId(access.AlternativeMacro, reader.Parent);
                }
                else
                {
                    alternativeMacroId = macroId;
                }

                // A ChipKeyPad reader with a non-zero number is in relay mode: its entry is keyed
                // with reader 0, and its number instead becomes an output bit below.
                bool isRelayMode = reader.Type == ReaderType.ChipKeyPad && reader.ReaderNumber > 0;
                int readerNum = isRelayMode ? 0 : reader.ReaderNumber;

                Timetable timetable = TimetablesRepository.Get(access.Timetable);

                // A missing timetable drops the place unless the user is a hotel user, who gets a
                // new empty timetable named Always instead.
                if (timetable == null && !hotelUser)
                    continue;
                else if (timetable == null && hotelUser)
                {
                    timetable = new Timetable() { Name = "Always" };
                }

                List<Interval> intervalList;
                // With merging on, intervals come from every distinct timetable among this place's
                // accesses, missing ones skipped, keeping the first interval seen for each id;
                // otherwise only the first access's timetable counts.
                if (CodeksConfigManager.MergeTimetablesFromOverlappingAccesses)
                {
                    intervalList = groupOfAccessByPlace
                        .GroupBy(a => a.Timetable)
                        .Select(g => Repositories.TimetablesRepository.Get(g.Key))
                        .Where(t => t != null)
                        .SelectMany(t => t.Intervals)
                        .GroupBy(i => i.Id)
                        .Select(g => g.First())
                        .ToList();
                }
                else
                {
                    intervalList = timetable.Intervals;
                }


                // Reservation timetables grant access only outside reservations, and only if the
                // place has entries in PlaceIntervalsWithoutReservation; those intervals replace
                // the list chosen above.
                if (timetable.Type == Timetable.TimetableType.Reservation)
                {
                    if (!timetable.AccessWhenNotReserved)
                        continue;
                    if (!PlaceIntervalsWithoutReservation.ContainsKey(place.Id))
                        continue;

                    intervalList = new List<Interval>(PlaceIntervalsWithoutReservation[place.Id].Select(i => i.Interval));
                }

                // A hotel user with no intervals gets one all-week interval with StartMin and
                // StopMin both 0 and the OpenDoor action, using DefaultHotelInterval's id.
                if ((intervalList == null || intervalList.Count == 0) && hotelUser)
                {
                    var hotelInterval = new Interval()
                    {
                        Id = DefaultHotelInterval?.Id ?? 0,
                        Name = "Always",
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
                        IntervalTypeId = (int)IntervalTypes.userInterval,
                        Action = (int)FENVIROFunction.OpenDoor
                    };

                    intervalList.Add(hotelInterval);
                }


                // Permit, overtime-announce and work-schedule intervals never produce access
                // entries.
                foreach (var interval in intervalList.Where(i=>!i.Permit && !i.OvertimeAnnounce && !i.WorkSchedule))
                {
                    int action = access.Action;
                    int alternativeAction = access.EnableAlternativeAction ? access.AlternativeAction : action;
                    int intervalAction = interval.Action;
                    int intervalMacro = MacrosRepository.MapGlobalMacroIdToLocalId(interval.MacroId, reader.Parent);

                    // In Relay Mode, the SBN object expects a 0 reader number. 
                    // The specific reader output is defined by the macro (Function) we assign below.
                    if (isRelayMode)
                    {
                        // These variables live outside the loop, so once zeroed they stay zero for
                        // this place's remaining intervals; relay-mode entries then differ only by
                        // controller and interval id.
                        action = 0;
                        macroId = 0;
                        alternativeAction = 0;
                        alternativeMacroId = 0;
                    }

                    var intervalTuple = Tuple.Create(reader.Parent, interval.Id, readerNum, action, macroId, alternativeAction, alternativeMacroId);
                    PelmeRiaUserTimeInterval jhInterval;
                    if (!intervals.TryGetValue(intervalTuple, out jhInterval))
                    {
                        // An entry the controller check rejects is built but not stored, so it
                        // never reaches the result.
                        var isDoNotSend = !HardwareDataCollector.CheckIntervalForController(interval, controller);

                        jhInterval = 
                            new PelmeRiaUserTimeInterval(
                                interval.Id,
                                readerNum,
                                action,
                                macroId,
                                alternativeAction,
                                alternativeMacroId,
                                intervalAction,
                                intervalMacro,
                                0, // outputsOverride
                                isDoNotSend
                            );

                        if (!isDoNotSend)
                            intervals.Add(intervalTuple, jhInterval);
                    }

                    // Because relay-mode keys ignore the reader, every relay reader of a
                    // controller sharing an interval sets its bit in the same entry: readers 1 and
                    // 3 give 1 | 4 = 5.
                    if (isRelayMode)
                    {
                        // Map the matching reader number to its corresponding output bit (index - 1)
                        jhInterval.OutputsOverride |= (1 << (reader.ReaderNumber - 1));
                    }
                }

            }

            // Reservations
            if (CodeksConfigManager.haveLicense(7, 10))
            {
                // Each reservation becomes an entry whose interval id is the reservation id, the
                // same id the reservation constructor of CollectedInterval gives its interval;
                // reservation.Action fills both the function and the alternative function, with no
                // macro.
                foreach (var reservation in Reservations)
                {
                    var place = Repositories.PlacesRepository.GetPlace(reservation.locationId);
                    if (place == null || place.ConnectedReader == 0)
                        continue;

                    var reader = HardwareRepository.GetReaderById(place.ConnectedReader);
                    if (reader == null)
                        continue;

                    int macroId = reservation.Action;
                    int intervalId = reservation.Id;
                    int intervalAction = 0;

                    // The key uses the real reader number even for relay-mode readers, and
                    // reservation entries are never flagged DoNotSend.
                    var intervalTuple = Tuple.Create(reader.Parent, intervalId, reader.ReaderNumber, macroId, intervalAction, macroId, intervalAction);
                    PelmeRiaUserTimeInterval jhInterval;
                    if (!intervals.TryGetValue(intervalTuple, out jhInterval))
                    {
                        jhInterval =
                            new PelmeRiaUserTimeInterval(
                                intervalId,
                                reader.ReaderNumber,
                                macroId,
                                intervalAction,
                                macroId,
                                intervalAction,
                                0, // intervalFunction
                                0,   // intervalMacro
                                0,   // outputsOverride
                                false
                            );

                        intervals.Add(intervalTuple, jhInterval);
                    }
                }
            }


            var readerIntervals = new List<PelmeRiaUserTimeInterval>();
            // Entries are regrouped per reader.Parent; only entries with a reader number above 0
            // are output, so relay-mode entries show up only through the OutputsOverride they lend
            // to a same-interval entry on that controller.
            foreach (var readerIntervalList in intervals.GroupBy(i=>i.Key.Item1).Select(i=>i.Select(p=>p.Value).ToList()))
            {
                foreach (var readerInterval in readerIntervalList.Where(i=>i.Reader>0))
                {
                    var genericInterval = readerIntervalList.Find(i => i.Reader == 0 && i.TimeInterval == readerInterval.TimeInterval);
                    if (genericInterval != null)
                    {
                        readerInterval.OutputsOverride = genericInterval.OutputsOverride;
                    }
                    
                    readerIntervals.Add(readerInterval);

                    // An interval whose start is at or after its stop, with a stop above 0,
                    // crosses midnight, so a second entry with the derived id is added, mirroring
                    // the split in ConvertToPelmeRiaTimeInterval: 1320 to 360 adds one, 0 to 0
                    // does not, and an id with no interval found adds none.
                    var interval =  Repositories.TimetablesRepository.GetInterval(readerInterval.TimeInterval);
                    if (interval?.StartMin >= interval?.StopMin && interval?.StopMin > 0)
                    {
                        var readerInterval2 = readerInterval.Clone();
                        if (readerInterval2.TimeInterval < 0)
                        {
                            readerInterval2.TimeInterval++;
                        }
                        else
                        {
                            readerInterval2.TimeInterval = -readerInterval2.TimeInterval;
                        }

                        readerIntervals.Add(readerInterval2);
                    }
                }
            }

            // The grouping key leaves out the controller, so entries equal in reader, interval id,
            // functions, macros and output mask collapse across controllers, keeping the first.
            readerIntervals = readerIntervals
                .GroupBy(i => Tuple.Create(i.Reader, i.TimeInterval, i.Function, i.Macro, i.AlternativeFunction, i.AlternativeMacro, i.OutputsOverride))
                .Select(g => g.First())
                .ToList();

            return readerIntervals;
        }

    }
}
