/*
 * Builds, for one access controller, the user and time-interval data to load into its hardware,
 * along with a per-user summary of granted doors. ControllerData walks the controller's readers
 * and finds each reader's connected place. It reads the user accesses for that place and,
 * depending on the access type, adds or removes hardware intervals and door rows for the affected
 * user. Hardware users, controller users and intervals are kept in lists and found or created by
 * Id, so each person and interval appears only once. Users() fills this shared state and must run
 * before ControllerUsers() or Intervals() return anything.
 */
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using PelmeRia;
using PelmeRia.Definitions;
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.DAL;

namespace Fentevo.Application.Services {
    /// <summary>
    /// Per-controller working state; the three output lists start empty and are filled only by
    /// Users() through the find-or-create helpers below.
    /// </summary>
    public class ControllerData {
        private Controller controller;
        private List<Reader> readers;
        private List<Place> places;
        private List<Access> accesses;
        private List<User> users;
        private List<PelmeRiaUser> hwusers;
        private List<ControllerUser> cusers;
        private List<PelmeRiaTimeInterval> hwintervals;

        /// <summary>
        /// Takes a snapshot of the controller's readers at construction time, so readers added to
        /// the controller later are not seen.
        /// </summary>
        public ControllerData(Controller c) {
            controller = c;
            readers = controller.Readers.ToList();
            // Create hardware users //
            hwusers = new List<PelmeRiaUser>();
            // Create controller-specific users //
            cusers = new List<ControllerUser>();
            // Create hardware intervals //
            hwintervals = new List<PelmeRiaTimeInterval>();
        }

        /// <summary>
        /// Iterates reader, then place, then access, and updates the shared lists in place. A
        /// second call reuses the same lists rather than starting empty, so intervals from the
        /// first call stay on the users.
        /// </summary>
        public List<PelmeRiaUser> Users() {

            Console.ForegroundColor = ConsoleColor.Yellow;

            users = new List<User>();
            foreach (Reader reader in readers) {
                // Rebuilt for each reader and holds at most one place; a ConnectedPlace of 0 means
                // the reader has no place and contributes nothing.
                places = new List<Place>();
                if (reader.ConnectedPlace != 0)
                    places.Add(FentevoObjectCollection<Place>.Get(reader.ConnectedPlace));
                foreach (Place place in places) {
                    // Access rows are handled in the order returned, so a removal (type 1 or 2)
                    // only undoes door rows and intervals added earlier for the same user.
                    var useraccesses = UserAccessMap.SelectAllWhere("WHERE Place = " + ((FentevoObject)place).Id.ToString(), null);
                    foreach (var access in useraccesses) {
                        var user = UsersRepository.GetUser(access.Parent);
                        var hwuser = GetHardwareUser(user);
                        var cuser = GetControllerUser(user);
                        var timetable = TimetablesRepository.Get(access.Timetable);
                        switch (access.Type) {
                            // Type 1 drops every interval of this user bound to this reader
                            // number, plus the first door row whose name matches the place.
                            case 1:
                                // Door - user access remove ... //
                                // Hardware: remove reader from user //
                                hwuser.Intervals.RemoveAll(tmpinterval => { return tmpinterval.Reader == reader.ReaderNumber; });
                                // Controller: remove door //
                                int rem = cuser.Doors.FindIndex(s => { return s == place.Name; });
                                // The four ControllerUser lists are removed at the same index so
                                // they stay aligned row by row.
                                if (rem > -1) {
                                    cuser.Doors.RemoveAt(rem);
                                    cuser.Actions.RemoveAt(rem);
                                    cuser.Readers.RemoveAt(rem);
                                    cuser.Timetables.RemoveAt(rem);
                                }
                                break;
                            // Type 2 clears the existing grant first and then re-adds it, so
                            // granting the same place again through type 2 leaves a single door
                            // row.
                            case 2:
                                // Door - timetable access remove ... //
                                hwuser.Intervals.RemoveAll(tmpinterval => { return tmpinterval.Reader == reader.ReaderNumber; });
                                // Remove door //
                                int rem2 = cuser.Doors.FindIndex(s => { return s == place.Name; });
                                if (rem2 > -1) {
                                    cuser.Doors.RemoveAt(rem2);
                                    cuser.Actions.RemoveAt(rem2);
                                    cuser.Readers.RemoveAt(rem2);
                                    cuser.Timetables.RemoveAt(rem2);
                                }
                                // Only intervals accepted by CheckIntervalForController are sent.
                                // Each becomes a user interval that pairs the interval's Id with
                                // this reader number, and the shared interval definition is
                                // registered once through AddHardwareInterval.
                                foreach (var interval in timetable.Intervals.Where(i => HardwareDataCollector.CheckIntervalForController(i, controller))) {
                                    hwuser.Intervals.Add(new PelmeRiaUserTimeInterval(((FentevoObject)interval).Id, reader.ReaderNumber, access.Action, 0, access.Action, 0, interval.Action, 0, 0, false));
                                    AddHardwareInterval(interval);
                                }
                                // Door - timetable access ... //
                                cuser.Doors.Add(place.Name);
                                // For example, a reader named Main with number 2 is shown as "Main
                                // (Reader2)".
                                cuser.Readers.Add(reader.Name + " (Reader" + reader.ReaderNumber.ToString() + ")");
                                cuser.Actions.Add(access.Action.ToString());
                                cuser.Timetables.Add(timetable.Name);
                                break;
                            // Type 3 appends without removing anything first, so repeated type-3
                            // rows for the same place produce duplicate door rows and user
                            // intervals.
                            case 3:
                                // Door - any time access ... //
                                cuser.Doors.Add(place.Name);
                                cuser.Readers.Add(reader.Name + " (Reader" + reader.ReaderNumber.ToString() + ")");
                                cuser.Actions.Add(access.Action.ToString());
                                cuser.Timetables.Add(timetable.Name);
                                foreach (var interval in timetable.Intervals.Where(i => HardwareDataCollector.CheckIntervalForController(i, controller))) {
                                    hwuser.Intervals.Add(new PelmeRiaUserTimeInterval(((FentevoObject)interval).Id, reader.ReaderNumber, access.Action, 0, access.Action, 0, interval.Action, 0, 0, false));
                                    AddHardwareInterval(interval);
                                }
                                break;
                            // Any other access type leaves the user unchanged.
                            default:
                                break;
                        }
                    }
                }
            }

            // Console dump in yellow: one line per hardware user listing reader, interval,
            // function and override for each interval, then each interval definition. The colour
            // is set back to white afterwards.
            Console.WriteLine("\r\nController " + controller.Name);
            foreach (var user in hwusers) {
                string line = "";
                foreach (var interval in user.Intervals)
                    line += "R: " + interval.Reader + " I: " + interval.TimeInterval + " A: " + interval.Function + " O: " + interval.OutputsOverride.ToString() + " ";
                Console.WriteLine(user.Name + " " + line);
            }
            foreach (var interval in hwintervals) {
                Console.WriteLine(interval.ToString());
            }

            Console.ForegroundColor = ConsoleColor.White;

            return hwusers;
        }

        public List<ControllerUser> ControllerUsers() {
            return cusers;
        }

        /// <summary>
        /// Keys are interval Ids. Add would throw on a duplicate key, but AddHardwareInterval never
        /// stores the same Id twice. The result is empty if Users() has not run.
        /// </summary>
        public Dictionary<int, PelmeRiaTimeInterval> Intervals() {
            Dictionary<int, PelmeRiaTimeInterval> dict
                 = new Dictionary<int, PelmeRiaTimeInterval>();
            foreach (var interval in hwintervals) {
                dict.Add(interval.Id, interval);
            }

            return dict;
        }

        /// <summary>
        /// Linear search by user Id. A new entry copies the card and uses "Lastname Firstname" as
        /// its name, and is added to hwusers so later accesses reuse it.
        /// </summary>
        private PelmeRiaUser GetHardwareUser(User user) {
            PelmeRiaUser thisuser = null;
            foreach (var hwuser in hwusers) {
                if (hwuser.Id == ((FentevoObject)user).Id) {
                    thisuser = hwuser;
                    break;
                }
            }
            if (thisuser == null) {
                thisuser = new PelmeRiaUser();
                thisuser.Id = ((FentevoObject)user).Id;
                thisuser.CardID = user.Card;
                thisuser.Name = user.Lastname + " " + user.Firstname;
                hwusers.Add(thisuser);
            }
            return thisuser;
        }

        /// <summary>
        /// Same find-or-create pattern as GetHardwareUser, but on the cusers list, which
        /// ControllerUsers() returns.
        /// </summary>
        private ControllerUser GetControllerUser(User user) {
            ControllerUser thisuser = null;
            foreach (var cuser in cusers) {
                if (cuser.Id == ((FentevoObject)user).Id) {
                    thisuser = cuser;
                    break;
                }
            }
            if (thisuser == null) {
                thisuser = new ControllerUser();
                thisuser.Id = ((FentevoObject)user).Id;
                thisuser.User = user.Lastname + " " + user.Firstname;
                thisuser.Department = "tmp";
                cusers.Add(thisuser);
            }
            return thisuser;
        }

        /// <summary>
        /// Creates an interval definition only the first time its Id is seen, copying the holiday
        /// flag, the seven day flags and the button from the domain interval; the function fields
        /// start at 0.
        /// </summary>
        private void AddHardwareInterval(Interval interval) {
            PelmeRiaTimeInterval loadinterval = null;
            foreach (var tmpinterval in hwintervals) {
                if (tmpinterval.Id == ((FentevoObject)interval).Id) {
                    loadinterval = tmpinterval;
                    break;
                }
            }
            if (loadinterval == null) {
                loadinterval = new PelmeRiaTimeInterval();
                loadinterval.Id = ((FentevoObject)interval).Id;
                loadinterval.Function = 0;
                loadinterval.AlternativeFunction = 0;
                loadinterval.IntervalFunction = 0;
                loadinterval.Holiday = interval.Holiday;
                loadinterval.Monday = interval.Monday;
                loadinterval.Tuesday = interval.Tuesday;
                loadinterval.Wednesday = interval.Wednesday;
                loadinterval.Thursday = interval.Thursday;
                loadinterval.Friday = interval.Friday;
                loadinterval.Saturday = interval.Saturday;
                loadinterval.Sunday = interval.Sunday;
                // Times are stored as minutes after midnight on DateTime's default date, so only
                // the time of day matters: StartMin 480 gives From 08:00 and StopMin 1020 gives To
                // 17:00.
                loadinterval.To = new DateTime().AddMinutes(interval.StopMin);
                loadinterval.From = new DateTime().AddMinutes(interval.StartMin);
                loadinterval.Button = interval.Button;
                hwintervals.Add(loadinterval);
            }
        }
    }

    /// <summary>
    /// One summary row set per user. Entry i of Doors, Readers, Actions and Timetables describes
    /// the same grant, so callers must add to and remove from all four together.
    /// </summary>
    public class ControllerUser {
        public int Id { get; set; }
        public string User { get; set; }
        public string Department { get; set; }
        public List<string> Doors { get; set; }
        public List<string> Readers { get; set; }
        public List<string> Timetables { get; set; }
        public List<string> Actions { get; set; }

        /// <summary>
        /// Initialises the lists so callers can add to them straight away without null checks.
        /// </summary>
        public ControllerUser() {
            Doors = new List<string>();
            Readers = new List<string>();
            Timetables = new List<string>();
            Actions = new List<string>();
        }
    }
}
