/*
 * Static data-access layer for timetables, their intervals, keypad buttons with per-region texts,
 * and LCD line contents, built on the generic FentevoObjectCollection store plus a few direct map
 * calls. Writes that change what hardware sees are mostly followed by
 * CodeksConfigManager.UpdateLastDbChangeForHardware. Timetables reach intervals through
 * TimetableInterval link rows that carry a 1-based Position, and the remove, move and rearrange
 * methods shift or renumber those positions. The chain IsInTimetable, IsInInterval, then the day,
 * season, time-of-day and announce checks decides whether an event falls inside a timetable, with
 * permits, overtime announces and work schedules taken from the EventContext. User timetable
 * resolution walks access revisions, user groups and accesses in a fixed precedence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.Services;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Only static methods and no fields, so every caller works through the same shared stores and
    /// there is no instance to construct.
    /// </summary>
    public class TimetablesRepository
    {
        /// <summary>
        /// Removes a timetable and what points at it: the timetable record, Access rows whose
        /// Timetable column equals the id, the TA daily-sum timetable settings, and AutoOpen
        /// references on places. The hardware change marker is bumped last, after every dependent
        /// has been cleaned.
        /// </summary>
        public static void Delete(int id)
        {
            Console.WriteLine("Deleting timetable with id: " + id);

            var timetable = FentevoObjectCollection<Timetable>.Get(id);

            FentevoObjectCollection<Timetable>.Delete(timetable);

            var whereClause = "WHERE Timetable = " + id;
            AccessMap.DeleteAllWhere(whereClause);
            TADailySumRepository.DeleteTimetableSettingsByTimetableId(id);

            // Places whose AutoOpen is the deleted timetable would otherwise keep a reference to a
            // missing record, so each one is detached and saved through
            // PlacesRepository.UpdatePlace one at a time.
            var places = FentevoObjectCollection<Place>
                .GetAll()
                .Where(p => p.AutoOpen != null && p.AutoOpen.Id == id)
                .ToList();

            foreach (var p in places)
            {
                p.AutoOpen = null;
                PlacesRepository.UpdatePlace(p);
            }
            
            CodeksConfigManager.UpdateLastDbChangeForHardware();

        }

        /// <summary>
        /// The marker is bumped before saving, so it moves even if the save then fails; the result
        /// is the id Save returns.
        /// </summary>
        public static int Save(Timetable timetable)
        {
            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return FentevoObjectCollection<Timetable>.Save(timetable);
        }

        /// <summary>
        /// Only the request's name and validity window are set; every other setting keeps the
        /// Timetable constructor default. The marker is bumped after the save and the id from Save
        /// is returned.
        /// </summary>
        public static int AddTimetable(AddTimetableRequest addTimetableRequest)
        {
            Console.WriteLine("Adding timetable with name = " + addTimetableRequest.Name);

            Timetable timetable = new Timetable();

            timetable.Name = addTimetableRequest.Name;
            timetable.DateValidFrom = addTimetableRequest.DateValidFrom;
            timetable.DateValidTo = addTimetableRequest.DateValidTo;

            int id = FentevoObjectCollection<Timetable>.Save(timetable);

            CodeksConfigManager.UpdateLastDbChangeForHardware();

            return id;

        }

        /// <summary>
        /// Seeds a timetable with intervals from a template. WorkNoBreakOnly adds nothing and
        /// leaves the marker alone; any other value not handled below adds nothing but still bumps
        /// the marker. Each created interval is active on every weekday and on holidays, takes the
        /// timetable's validity dates as its season, and is linked through a TimetableInterval row.
        /// </summary>
        public static void AddIntervalsToTimetableByTemplate(int intervalTemplate, int timetableId)
        {
            Timetable table = Get(timetableId);
            Interval interval;
            int intervalId;
            TimetableInterval timetableInteval;

            if (intervalTemplate != (int)TimetableIntervalTemplateType.WorkNoBreakOnly)
            {
                if (intervalTemplate == (int)TimetableIntervalTemplateType.WorkNoBreakFollowedByAbsenceFramed)
                {
                    // StartMin and StopMin are minutes since midnight (IsInIntervalTime compares
                    // them with Hour * 60 + Minute), so 360 to 1320 is one interval from 06:00 to
                    // 22:00.
                    interval = new Interval
                    {
                        TimetableId = table.Id,
                        Name = table.Name + "(" + DateTimeUtils.FormatTime(360) + " - " + DateTimeUtils.FormatTime(1320) + ")",
                        StartMin = 360,
                        StopMin = 1320,
                        IntervalTypeId = 25,
                        Monday = true,
                        Tuesday = true,
                        Wednesday = true,
                        Thursday = true,
                        Friday = true,
                        Saturday = true,
                        Sunday = true,
                        Holiday = true,
                        Action = 1,
                        SeasonStartDate = table.DateValidFrom,
                        SeasonEndDate = table.DateValidTo
                    };

                    intervalId = FentevoObjectCollection<Interval>.Save(interval);

                    timetableInteval = new TimetableInterval
                    {
                        TimetableId = table.Id,
                        IntervalId = intervalId,
                        Deleted = false
                    };

                    FentevoObjectCollection<TimetableInterval>.Save(timetableInteval);
                }
                else if (intervalTemplate == (int)TimetableIntervalTemplateType.WorkBreakWorkFramed)
                {
                    // One short interval per hour: i = 0 spans minutes 0 to 15 (00:00 to 00:15)
                    // and i = 23 spans 1380 to 1395 (23:00 to 23:15). None crosses midnight, since
                    // the last stops at 1395, below 1440.
                    for (int i = 0; i < 24; i++)
                    {
                        interval = new Interval
                        {
                            TimetableId = table.Id,
                            Name = table.Name + "("
                                + DateTimeUtils.FormatTime(i * 60) + " - "
                                + DateTimeUtils.FormatTime(i * 60 + 15) + ")",
                            StartMin = i * 60,
                            StopMin = i * 60 + 15,
                            IntervalTypeId = 25,
                            Monday = true,
                            Tuesday = true,
                            Wednesday = true,
                            Thursday = true,
                            Friday = true,
                            Saturday = true,
                            Sunday = true,
                            Holiday = true,
                            Action = 1,
                            SeasonStartDate = table.DateValidFrom,
                            SeasonEndDate = table.DateValidTo
                        };

                        intervalId = FentevoObjectCollection<Interval>.Save(interval);

                        timetableInteval = new TimetableInterval
                        {
                            TimetableId = table.Id,
                            IntervalId = intervalId,
                            Deleted = false
                        };

                        FentevoObjectCollection<TimetableInterval>.Save(timetableInteval);
                    }
                }
                CodeksConfigManager.UpdateLastDbChangeForHardware();
            }
        }

        
        /// <summary>
        /// Copies a timetable: the record is cloned with " (Duplicated)" appended to its name and
        /// saved, then every interval is cloned, saved under a new id and linked to the copy at
        /// that interval's Position. The copy gets its own intervals, so later edits to one
        /// timetable's intervals do not reach the other.
        /// </summary>
        public static int Duplicate(Timetable timetable)
        {
            Timetable newTimetable = timetable.Clone();
            // Id is zeroed before Save and then replaced by Save's return value, so the links
            // built below point at the copy rather than the source timetable.
            newTimetable.Id = 0;
            newTimetable.Name += " (Duplicated)";
            newTimetable.Id = FentevoObjectCollection<Timetable>.Save(newTimetable);

            var intervalsIds = new Dictionary<int, int>();
            // Copies of the source's intervals, so the cached originals keep their ids.
            var intervals = timetable.Intervals.Select(i => i.Clone()).ToList();
            foreach (var i in intervals)
            {
                // The old id is read before zeroing; intervalsIds.Add throws ArgumentException if
                // two source intervals share an id.
                var oldId = i.Id;

                i.Id = 0;
                i.Id = FentevoObjectCollection<Interval>.Save(i);

                intervalsIds.Add(oldId, i.Id);
            }

            // Links are made in a second pass, once every interval copy has its new id.
            foreach (var i in intervals)
            {
                TimetableInterval ti = new TimetableInterval
                {
                    IntervalId = i.Id,
                    TimetableId = newTimetable.Id,
                    Position = i.Position,
                    Deleted = false
                };

                FentevoObjectCollection<TimetableInterval>.Save(ti);
            }

            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return newTimetable.Id;
        }


        /// <summary>
        /// Builds and saves a timetable from name, memo and the settings of timetableData, passing
        /// Type through the constructor instead of assigning it. Id and validity dates are not
        /// taken from timetableData. Returns the object itself rather than the id from Save, and
        /// does not bump the hardware marker.
        /// </summary>
        public static Timetable Create(string name, string memo, Timetable timetableData)
        {
            Console.WriteLine("Adding new timetable with name = " + name + "; " + memo);
            
            Timetable timetable = new Timetable(timetableData.Type);
            timetable.Name = name;
            timetable.Memo = memo;
            timetable.WorkMonday = timetableData.WorkMonday;
            timetable.WorkTuesday = timetableData.WorkTuesday;
            timetable.WorkWensday = timetableData.WorkWensday;
            timetable.WorkThursday = timetableData.WorkThursday;
            timetable.WorkFriday = timetableData.WorkFriday;
            timetable.WorkSaturday = timetableData.WorkSaturday;
            timetable.WorkSunday = timetableData.WorkSunday;
            timetable.WorkHoliday = timetableData.WorkHoliday;
            timetable.AverageWorkObligation = timetableData.AverageWorkObligation;
            timetable.CoutLeaveByHours = timetableData.CoutLeaveByHours;
            timetable.CalendarId = timetableData.CalendarId;
            timetable.ShowSaldoText = timetableData.ShowSaldoText;
            timetable.ShowSumText = timetableData.ShowSumText;
            timetable.ShowEventText = timetableData.ShowEventText;
            timetable.ShowHourFundText = timetableData.ShowHourFundText;
            timetable.isMultiDay = timetableData.isMultiDay;
            timetable.NoWOStatId = timetableData.NoWOStatId;
            timetable.Wo0IgnoreHd = timetableData.Wo0IgnoreHd;
            timetable.IgnoreWeekends = timetableData.IgnoreWeekends;
            timetable.LunchCountMode = timetableData.LunchCountMode;
            timetable.DriveCountMode = timetableData.DriveCountMode;
            timetable.LcdLinesContentId = timetableData.LcdLinesContentId;
            timetable.Code = timetableData.Code;
            timetable.Color = timetableData.Color;
            timetable.ComparativeTimetableId = timetableData.ComparativeTimetableId;
            timetable.AccessWhenNotReserved = timetableData.AccessWhenNotReserved;
            timetable.RestBetweenConsecutiveWorkDays = timetableData.RestBetweenConsecutiveWorkDays;

            FentevoObjectCollection<Timetable>.Save(timetable);

            return timetable;
        }

        /// <summary>
        /// Loads the stored timetable by id, overwrites name, memo, the settings Create copies and
        /// also Type, then saves. The result carries no failure information: it is true whenever
        /// the method finishes.
        /// </summary>
        public static bool Update(int id, string name, string memo, Timetable timetableData)
        {
            Console.WriteLine("Updating timetable with name = " + name + "; " + memo);
            Timetable timetable = FentevoObjectCollection<Timetable>.Get(id);
            timetable.Name = name;
            timetable.Memo = memo;
            timetable.WorkMonday = timetableData.WorkMonday;
            timetable.WorkTuesday = timetableData.WorkTuesday;
            timetable.WorkWensday = timetableData.WorkWensday;
            timetable.WorkThursday = timetableData.WorkThursday;
            timetable.WorkFriday = timetableData.WorkFriday;
            timetable.WorkSaturday = timetableData.WorkSaturday;
            timetable.WorkSunday = timetableData.WorkSunday;
            timetable.WorkHoliday = timetableData.WorkHoliday;
            timetable.AverageWorkObligation = timetableData.AverageWorkObligation;
            timetable.CoutLeaveByHours = timetableData.CoutLeaveByHours;
            timetable.CalendarId = timetableData.CalendarId;
            timetable.ShowSaldoText = timetableData.ShowSaldoText;
            timetable.ShowSumText = timetableData.ShowSumText;
            timetable.ShowEventText = timetableData.ShowEventText;
            timetable.ShowHourFundText = timetableData.ShowHourFundText;
            timetable.isMultiDay = timetableData.isMultiDay;
            timetable.NoWOStatId = timetableData.NoWOStatId;
            timetable.Wo0IgnoreHd = timetableData.Wo0IgnoreHd;
            timetable.IgnoreWeekends = timetableData.IgnoreWeekends;
            timetable.LunchCountMode = timetableData.LunchCountMode;
            timetable.DriveCountMode = timetableData.DriveCountMode;
            timetable.Type = timetableData.Type;
            timetable.LcdLinesContentId = timetableData.LcdLinesContentId;
            timetable.Code = timetableData.Code;
            timetable.Color = timetableData.Color;
            timetable.ComparativeTimetableId = timetableData.ComparativeTimetableId;
            timetable.AccessWhenNotReserved = timetableData.AccessWhenNotReserved;
            timetable.RestBetweenConsecutiveWorkDays = timetableData.RestBetweenConsecutiveWorkDays;

            FentevoObjectCollection<Timetable>.Save(timetable);

            return true;
        }

        /// <summary>
        /// Changes only name and validity window, keeping every other stored setting, then saves
        /// and bumps the hardware marker; true whenever it finishes.
        /// </summary>
        public static bool UpdateTimetable(EditTimetableRequest edittimetablerequest)
        {
            Console.WriteLine("Updating timetable with name = " + edittimetablerequest.Name);
            Timetable timetable = FentevoObjectCollection<Timetable>.Get(edittimetablerequest.Id);
            timetable.Name = edittimetablerequest.Name;
            timetable.DateValidFrom = edittimetablerequest.DateValidFrom;
            timetable.DateValidTo = edittimetablerequest.DateValidTo;

            FentevoObjectCollection<Timetable>.Save(timetable);
            CodeksConfigManager.UpdateLastDbChangeForHardware();

            return true;
        }

        /// <summary>
        /// Lookups across this class go through here, and callers such as IsTimeAttendance and
        /// GetTimetableOrDefault treat a null result as no timetable.
        /// </summary>
        public static Timetable Get(int id)
        {
            return FentevoObjectCollection<Timetable>.GetIfSet(id);
        }

        /// <summary>
        /// Normal needs no license; TimeAttendanceBasic passes if either of its two checks holds;
        /// the Flexi, Schedule and Tasks types each need one check; any other enum value is
        /// refused.
        /// </summary>
        public static bool CheckTimetableTypeLicense(Timetable.TimetableType type)
        {
            switch (type)
            {
                case Timetable.TimetableType.Normal:
                    return true;
                case Timetable.TimetableType.TimeAttendanceBasic:
                    return CodeksConfigManager.haveLicense(5, 0)
                        || CodeksConfigManager.haveLicense(6, 0);
                case Timetable.TimetableType.TimeAttendanceFlexi:
                    return CodeksConfigManager.haveLicense(7, 6);
                case Timetable.TimetableType.TimeAttendanceSchedule:
                    return CodeksConfigManager.haveLicense(8, 5);
                case Timetable.TimetableType.TimeAttendanceTasks:
                    return CodeksConfigManager.haveLicense(7, 10);
                default:
                    return false;
            }
        }


        public static List<Timetable> All()
        {
            Console.WriteLine("Retreiving all timetables");

            return FentevoObjectCollection<Timetable>.GetAll();
        }

        public static List<Interval> GetAllIntervals()
        {
            return FentevoObjectCollection<Interval>.GetAll();
        }

        /// <summary>
        /// Filters by IntervalTypeId equal to the enum's integer value, so the IntervalTypes values
        /// must match the stored type ids.
        /// </summary>
        public static List<Interval> GetIntervalsByType(Domain.IntervalTypes type)
        {
            List<Interval> intervals = FentevoObjectCollection<Interval>.GetByPropertyIfSet("IntervalTypeId", (int)type);

            return intervals;
        }

        /// <summary>
        /// Walks this timetable's links in Position order and keeps intervals whose Type matches,
        /// so the result follows the timetable's ordering; links to intervals that GetInterval does
        /// not find are skipped.
        /// </summary>
        public static List<Interval> GetIntervalsByType(Domain.IntervalTypes type, int timetableId)
        {
            List<Interval> intervals = new List<Interval>();

            List<TimetableInterval> tIntervals = GetIntervalsForTimetable(timetableId);

            foreach (TimetableInterval interval in tIntervals)
            {
                Interval i = TimetablesRepository.GetInterval(interval.IntervalId);
                if (i != null && i.Type == type)
                {
                    intervals.Add(i);
                }
            }
            return intervals;
        }
        
        /// <summary>
        /// Returns the chain that starts at intervalId and follows each interval's LatenessInterval
        /// reference, in chain order. For A to B to C back to A it yields A, B, C and stops when A
        /// comes up again; a next id that resolves to nothing ends the chain.
        /// </summary>
        public static List<Interval> GetLatenessIntervals(int intervalId)
        {
            var interval = GetInterval(intervalId);
            return GetLatenessIntervals(interval, new HashSet<int>())
                .ToList();
        }

        /// <summary>
        /// Recursive iterator: the shared HashSet holds visited ids, and Add returning false on a
        /// repeat is what stops cycles. Each step nests one more iterator, so the cost grows with
        /// chain length.
        /// </summary>
        private static IEnumerable<Interval> GetLatenessIntervals(Interval interval, HashSet<int> intervalIds)
        {
            if (interval == null) yield break;
            if (!intervalIds.Add(interval.Id)) yield break;

            yield return interval;

            var nextLatenessInterval = GetInterval(interval.LatenessInterval);
            foreach (var latenessInterval in GetLatenessIntervals(nextLatenessInterval, intervalIds))
            {
                yield return latenessInterval;
            }
        }

        /// <summary>
        /// Linear scan over this timetable's links comparing IntervalId with interval.Id; interval
        /// must not be null.
        /// </summary>
        public static bool IsIntervalInTimetable(int timetableId, Interval interval)
        {
            List<TimetableInterval> intervals = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", timetableId);

            foreach (var item in intervals)
            {
                if (item.IntervalId == interval.Id)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// For each interval linked to this timetable, looks for links from other timetables to the
        /// same interval. Intervals that only this timetable uses are reloaded and re-saved. The
        /// return value is those other links, one entry per link, so an interval shared with two
        /// other timetables appears twice.
        /// </summary>
        public static List<TimetableInterval> HideTimetableIntervals(int timetableId)
        {
            var timetableIntervals = GetIntervalsForTimetable(timetableId);

            var otherTimetableIntervals = FentevoObjectCollection<TimetableInterval>.GetAll()
                .Where(ti => ti.TimetableId != timetableId && timetableIntervals.Select(l => l.IntervalId).Contains(ti.IntervalId)).ToList();

            foreach (var interval in timetableIntervals)
            {
                if (!otherTimetableIntervals.Any(d => d.IntervalId == interval.IntervalId))
                {
                    var i = FentevoObjectCollection<Interval>
                        .GetOneByPropertyIfSet("Id", interval.IntervalId);

                    FentevoObjectCollection<Interval>.Save(i);
                }
            }

            return otherTimetableIntervals;
        }

        /// <summary>
        /// Reloads and re-saves every interval linked to the timetable, in Position order.
        /// </summary>
        public static void UnhideIntervalsOfATimetable(int timetableId)
        {
            var intervals = GetIntervalsForTimetable(timetableId);

            foreach (var i in intervals)
            {
                Interval interval = GetInterval(i.IntervalId);

                FentevoObjectCollection<Interval>.Save(interval);
            }
        }

        /// <summary>
        /// Links to the interval across every timetable.
        /// </summary>
        public static List<TimetableInterval> GetTimetableIntervalsByIntervalId(int intervalid)
        {
            List<TimetableInterval> tis = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("IntervalId", intervalid);

            return tis;
        }

        /// <summary>
        /// A timetable appears once even if it links the interval twice, because the filter runs
        /// over timetables rather than over links.
        /// </summary>
        public static List<Timetable> GetTimetablesWithInterval(int intervalId)
        {
            List<int> timetableIds = GetTimetableIntervalsByIntervalId(intervalId).Select(ti => ti.TimetableId).ToList();

            List<Timetable> timetables = FentevoObjectCollection<Timetable>.GetAll().Where(t => timetableIds.Contains(t.Id)).ToList();

            return timetables;
        }

        /// <summary>
        /// Normalises, validates, saves and then links the interval. Button -1 becomes 0. An
        /// unknown type throws unless isSysAllowed. When HardwareDataCollector rejects the type,
        /// the action, macro, permit, overtime-announce and work-schedule settings are cleared
        /// before saving. An empty memo takes the name. The marker is bumped and interval.Id is
        /// returned as it stands after Save.
        /// </summary>
        public static int CreateInterval(int timetableId, Interval interval, bool isSysAllowed = false)
        {
            Console.WriteLine("Creating with interval = " + interval.Name);

            Timetable table = FentevoObjectCollection<Timetable>.Get(timetableId);

            if (interval.Button == -1)
            {
                interval.Button = 0;
            }

            IntervalType type = IntervalTypesCollection.Instance.GetType(interval.Type);
            if (type == null && !isSysAllowed)
            {
                throw new Exception("Unsuppported interval type: " + interval.Type);
            }
            if (!HardwareDataCollector.CheckIntervalType(interval.Type))
            {
                interval.Action = (int)IntervalAFunctions.AFI_NONE;
                interval.MacroId = 0;
                interval.Permit = false;
                interval.OvertimeAnnounce = false;
                interval.WorkSchedule = false;
            }

            if (interval.Memo == null || interval.Memo == string.Empty)
            {
                interval.Memo = interval.Name;
            }

            FentevoObjectCollection<Interval>.Save(interval);

            // check starts as true, so when the timetable is not found no link is made, although
            // the interval is still saved.
            Boolean check = true;
            if (table != null)
            {
                check = IsIntervalInTimetable(timetableId, interval);
            }
            if (!check)
            {
                
                AddIntervalToTimetable(timetableId, interval.Id);
            }

            CodeksConfigManager.UpdateLastDbChangeForHardware();
            return interval.Id;
        }
        /// <summary>
        /// Does nothing if the pair is already linked. Position 0 means append: with existing
        /// positions 1, 2 and 5 the new link gets 6, and in an empty timetable it gets 1. A nonzero
        /// position is stored as given, without shifting other links.
        /// </summary>
        public static void AddIntervalToTimetable(int timetableId, int intervalId, int position = 0)
        {
            List<TimetableInterval> exist = FentevoObjectCollection<TimetableInterval>.GetAll()
                .Where(ti => ti.TimetableId == timetableId && ti.IntervalId == intervalId).ToList();

            if (exist.Count == 0)
            {
                TimetableInterval ti = new TimetableInterval();
                ti.TimetableId = timetableId;
                ti.IntervalId = intervalId;
                if (position == 0)
                {
                    int maxPosition = getMaxIntervalPosition(timetableId);
                    ti.Position = maxPosition + 1;
                }
                else
                {
                    ti.Position = position;
                }
                
                FentevoObjectCollection<TimetableInterval>.Save(ti);
            }
        }

        /// <summary>
        /// Same type check and hardware clearing as CreateInterval, but with no system override for
        /// an unknown type. The clearing is done on the incoming object before the copy, so the
        /// cleared values are what get stored. The stored interval is loaded by interval.Id and
        /// receives every listed field. The hardware marker is not bumped here.
        /// </summary>
        public static bool UpdateInterval(int timetableId, Interval interval)
        {
            if (IntervalTypesCollection.Instance.GetType(interval.Type) == null)
            {
                throw new Exception("Unsuppported interval type: " + interval.Type);
            }

            Console.WriteLine("Updating interval = " + interval.Name);

            if (!HardwareDataCollector.CheckIntervalType(interval.Type))
            {
                interval.Action = (int)IntervalAFunctions.AFI_NONE;
                interval.MacroId = 0;
                interval.Permit = false;
                interval.OvertimeAnnounce = false;
                interval.WorkSchedule = false;
            }


            Interval updateInterval = FentevoObjectCollection<Interval>.Get(interval.Id);
            updateInterval.Name = interval.Name;
            updateInterval.Button = interval.Button;
            updateInterval.Memo = interval.Memo;
            updateInterval.StartMin = interval.StartMin;
            updateInterval.StopMin = interval.StopMin;
            updateInterval.Monday = interval.Monday;
            updateInterval.Tuesday = interval.Tuesday;
            updateInterval.Wednesday = interval.Wednesday;
            updateInterval.Thursday = interval.Thursday;
            updateInterval.Friday = interval.Friday;
            updateInterval.Saturday = interval.Saturday;
            updateInterval.Sunday = interval.Sunday;
            updateInterval.Holiday = interval.Holiday;
            updateInterval.HolidayExclusive = interval.HolidayExclusive;
            updateInterval.Restday = interval.Restday;
            updateInterval.RestdayExclusive = interval.RestdayExclusive;
            updateInterval.Plusday = interval.Plusday;
            updateInterval.SplitTime = interval.SplitTime;
            updateInterval.IsTA = interval.IsTA;
            updateInterval.Color = interval.Color;
            updateInterval.IntervalTypeId = interval.IntervalTypeId;
            updateInterval.StatisticsGroupId = interval.StatisticsGroupId;
            updateInterval.StatisticIdCondition = interval.StatisticIdCondition;
            updateInterval.StatisticId = interval.StatisticId;
            updateInterval.StartAt = interval.StartAt;
            updateInterval.StopAt = interval.StopAt;
            updateInterval.AutoFrom = interval.AutoFrom;
            updateInterval.AutoTo = interval.AutoTo;
            updateInterval.AddEntry = interval.AddEntry;
            updateInterval.AddExit = interval.AddExit;
            updateInterval.AddEntryInterval = interval.AddEntryInterval;
            updateInterval.AddExitInterval = interval.AddExitInterval;
            updateInterval.AddEntryTime = interval.AddEntryTime;
            updateInterval.AddExitTime = interval.AddExitTime;
            updateInterval.MaxDuration = interval.MaxDuration;
            updateInterval.MaxCount = interval.MaxCount;
            updateInterval.LatenessInterval = interval.LatenessInterval;
            updateInterval.AlwaysLate = interval.AlwaysLate;
            updateInterval.WoPercent = interval.WoPercent;
            updateInterval.WoPercentType = interval.WoPercentType;
            updateInterval.WoPercentStartCondition = interval.WoPercentStartCondition;
            updateInterval.WoPercentStopCondition = interval.WoPercentStopCondition;
            updateInterval.EntryStartCondition = interval.EntryStartCondition;
            updateInterval.EntryStopCondition = interval.EntryStopCondition;
            updateInterval.ExitStartCondition = interval.ExitStartCondition;
            updateInterval.ExitStopCondition = interval.ExitStopCondition;
            updateInterval.StartAtModifier = interval.StartAtModifier;
            updateInterval.StopAtModifier = interval.StopAtModifier;
            updateInterval.AutoFromModifier = interval.AutoFromModifier;
            updateInterval.AutoToModifier = interval.AutoToModifier;
            updateInterval.Action = interval.Action;
            updateInterval.MacroId = interval.MacroId;
            updateInterval.Permit = interval.Permit;
            updateInterval.OvertimeAnnounce = interval.OvertimeAnnounce;
            updateInterval.WorkSchedule = interval.WorkSchedule;
            updateInterval.SeasonStartDate = interval.SeasonStartDate;
            updateInterval.SeasonEndDate = interval.SeasonEndDate;
            updateInterval.MinDaySumCondition = interval.MinDaySumCondition;
            updateInterval.MaxDaySumCondition = interval.MaxDaySumCondition;
            updateInterval.CloseOpenInterval = interval.CloseOpenInterval;
            updateInterval.AddEntryInsteadOfOverwrite = interval.AddEntryInsteadOfOverwrite;

            // The memo fallback runs after the copy, so an emptied memo is replaced by the new
            // name.
            if (updateInterval.Memo == null || updateInterval.Memo == string.Empty)
            {
                updateInterval.Memo = updateInterval.Name;
            }

            FentevoObjectCollection<Interval>.Save(updateInterval);

            return true;
        }

        /// <summary>
        /// System intervals raise FentevoObjectException. Otherwise every link to the interval, in
        /// every timetable, is removed first, then the interval, then the marker is bumped. The
        /// remaining links in the affected timetables keep their positions, so a gap can stay where
        /// the removed link sat.
        /// </summary>
        public static void DeleteInterval(Interval i)
        {
            if (i.system)
            {
                throw new FentevoObjectException("Can't delete system interval. Interval:" + i.Name);
            }

            // Links are deleted through the map with a raw WHERE clause, outside the collection,
            // so ClearAll follows to reset the collection's TimetableInterval contents before
            // anything reads them again.
            TimetableIntervalMap.DeleteAllWhere("WHERE IntervalId = " + i.Id);
            FentevoObjectCollection<TimetableInterval>.ClearAll();

            FentevoObjectCollection<Interval>.Delete(i);
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }

        /// <summary>
        /// Unlinks one interval from one timetable inside a database transaction and closes the
        /// position gap: removing position 3 from 1..5 deletes that row and moves 4 to 3 and 5 to
        /// 4. When no link matches, the thrown FentevoObjectException passes through the catch,
        /// which rolls back and rethrows, as it does for any other failure.
        /// </summary>
        public static bool RemoveInterval(int timetableId, Interval interval)
        {
            using (var t = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    string whereClause = "WHERE TimetableId = " + timetableId + " AND IntervalId = " + interval.Id;
                    List<TimetableInterval> timetableIntervals = TimetableIntervalMap.SelectAllWhere(whereClause);

                    if (timetableIntervals.Count > 0)
                    {
                        // Only the first matching row's position drives the shift, although every
                        // matching row is deleted.
                        int removePos = timetableIntervals[0].Position;
                        TimetableIntervalMap.DeleteAllWhere(whereClause);

                        timetableIntervals = TimetableIntervalMap.SelectAllWhere("WHERE TimetableId = " + timetableId
                            + " AND Position > " + removePos);
                        foreach (var ti in timetableIntervals)
                        {
                            ti.Position--;
                            TimetableIntervalMap.Update(ti);
                        }
                        // Commit comes before ClearAll, so the collection is reset only once the
                        // database changes are final.
                        t.Commit();
                        FentevoObjectCollection<TimetableInterval>.ClearAll();
                        return true;
                    }
                    throw new FentevoObjectException(
                        "Remove interval: Timetable with Id =" + timetableId + " doesn't exist.");
                }
                catch (Exception)
                {
                    t.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// True when the event falls in at least one of the timetable's intervals; false for a
        /// timetable without intervals.
        /// </summary>
        public static bool IsInTimetable(Timetable t, EventContext ec)
        {
            return t.Intervals.Any(i => IsInInterval(i, ec));
        }

        /// <summary>
        /// Checks run in order: day and season, then time of day, then the permit, announce and
        /// schedule requirements. &amp;&amp; stops at the first failure, so the lookups in
        /// IsAnnounceValid run only for intervals that already match by date and time.
        /// </summary>
        public static bool IsInInterval(Interval i, EventContext ec)
        {
            return IsIntervalActiveOnDate(i, ec.Event.EventTime, ec.StartDay, ec.IsHoliday, ec.IsHolidayStart, ec.IsRestday, ec.IsRestdayStart)
                && IsInIntervalTime(i, ec.Event.EventTime) 
                && IsAnnounceValid(i, ec);
        }

        /// <summary>
        /// A Plusday interval belongs to the working day that began on startDay. When the event's
        /// date differs from startDay, the day and season checks use startDay with the start-day
        /// holiday and restday flags. Example: with a shift starting Monday evening and an event
        /// after midnight, a Plusday interval is judged as Monday and any other interval as
        /// Tuesday.
        /// </summary>
        public static bool IsIntervalActiveOnDate(Interval i, DateTime d, DateTime startDay, bool isHoliday, bool isHolidayStart, bool isRestday, bool isRestdayStart)
        {
            if (i.Plusday && d.Date != startDay.Date)
                return IsIntervalActiveOnDate(i, startDay, isHolidayStart, isRestdayStart);
            else
                return IsIntervalActiveOnDate(i, d, isHoliday, isRestday);
        }

        /// <summary>
        /// Both the weekday, holiday and restday rule and the season window must hold.
        /// </summary>
        public static bool IsIntervalActiveOnDate(Interval i, DateTime d, bool isHoliday, bool isRestday)
        {
            return IsInIntervalDay(i, d, isHoliday, isRestday)
                && IsInIntervalDate(i, d);
        }

        /// <summary>
        /// Exclusive flags filter: with HolidayExclusive, Holiday must equal isHoliday, so Holiday
        /// true admits only holidays and Holiday false rejects them; RestdayExclusive works the
        /// same way. A non-exclusive Holiday or Restday matches that kind of day on any weekday.
        /// After that a weekday flag must match, so an exclusive holiday interval on a holiday
        /// Tuesday still needs Tuesday set. With no flag set the result is false.
        /// </summary>
        private static bool IsInIntervalDay(Interval i, DateTime d, bool isHoliday, bool isRestday)
        {
            if (i.HolidayExclusive && i.Holiday != isHoliday) return false;
            if (i.RestdayExclusive && i.Restday != isRestday) return false;
            if (!i.HolidayExclusive && i.Holiday && isHoliday) return true;
            if (!i.RestdayExclusive && i.Restday && isRestday) return true;
            if (i.Monday && d.DayOfWeek == DayOfWeek.Monday) return true;
            if (i.Tuesday && d.DayOfWeek == DayOfWeek.Tuesday) return true;
            if (i.Wednesday && d.DayOfWeek == DayOfWeek.Wednesday) return true;
            if (i.Thursday && d.DayOfWeek == DayOfWeek.Thursday) return true;
            if (i.Friday && d.DayOfWeek == DayOfWeek.Friday) return true;
            if (i.Saturday && d.DayOfWeek == DayOfWeek.Saturday) return true;
            if (i.Sunday && d.DayOfWeek == DayOfWeek.Sunday) return true;
            return false;
        }

        /// <summary>
        /// A season bound earlier than the fixed threshold date counts as unset and leaves that
        /// side open. On dates the start is inclusive and the end exclusive, so an end date equal
        /// to the event's date already excludes that day. Times of day are ignored.
        /// </summary>
        private static bool IsInIntervalDate(Interval i, DateTime d)
        {
            DateTime defaultDate = new DateTime(2001, 1, 1);

            if (i.SeasonStartDate.Date < defaultDate || i.SeasonStartDate.Date <= d.Date)
                if (i.SeasonEndDate.Date < defaultDate || i.SeasonEndDate.Date > d.Date)
                    return true;

            return false;
        }

        /// <summary>
        /// A single instant is a zero-length span, which makes the start minute inclusive and the
        /// stop minute exclusive: with StartMin 360 and StopMin 1320, 06:00 matches and 22:00 does
        /// not.
        /// </summary>
        private static bool IsInIntervalTime(Interval i, DateTime d)
        {
            return IsInIntervalTime(i, d, d);
        }

        /// <summary>
        /// Tests whether the span fromTime..toTime overlaps the interval's minute range. A reversed
        /// span is false and a span of a full day or more overlaps everything. Otherwise both ends
        /// become minutes since midnight, and either side may wrap: the interval wraps when
        /// StartMin is not below StopMin, the span when its start minute is above its end minute.
        /// </summary>
        private static bool IsInIntervalTime(Interval i, DateTime fromTime, DateTime toTime)
        {
            if (fromTime > toTime)
            {
                return false;
            }

            // (from - to).Days is negative only when to is at least a whole day after from once
            // rounded: 08:00 to 08:00 next day gives -1, while 08:00 to 07:59 next day gives 0 and
            // goes on to the minute checks.
            if ((DateTimeUtils.RoundTimeToMinutes(fromTime) - DateTimeUtils.RoundTimeToMinutes(toTime)).Days < 0)
            {
                return true;
            }

            int fromTimeInMinutes = fromTime.Hour * 60 + fromTime.Minute;
            int toTimeInMinutes = toTime.Hour * 60 + toTime.Minute;
            // Neither side wraps, so this is the plain overlap test: interval 360 to 1320 with
            // span 1300 to 1400 gives 360 <= 1400 and 1320 > 1300, so true.
            if (i.StartMin < i.StopMin)
            {
                if (fromTimeInMinutes <= toTimeInMinutes)
                {
                    return (i.StartMin <= toTimeInMinutes && i.StopMin > fromTimeInMinutes);
                }
                else
                {
                    // The span crosses midnight and covers the late part of one day and the early
                    // part of the next, so touching either part is enough.
                    return (i.StartMin <= toTimeInMinutes || i.StopMin > fromTimeInMinutes);
                }
            }
            else
            {
                // The interval wraps. With StartMin equal to StopMin, for example both 480, every
                // minute t satisfies 480 <= t or 480 > t, so such an interval covers the whole
                // day.
                if (fromTimeInMinutes <= toTimeInMinutes)
                {
                    return (i.StartMin <= toTimeInMinutes || i.StopMin > fromTimeInMinutes);
                }
                else
                {
                    // Both wrap, so both contain midnight and overlap there.
                    return true;
                }
            }
        }

        /// <summary>
        /// An interval with none of Permit, OvertimeAnnounce or WorkSchedule set needs nothing
        /// more; otherwise one set flag whose record is found is enough.
        /// </summary>
        private static bool IsAnnounceValid(Interval i, EventContext ec)
        {
            return ((!i.Permit && !i.OvertimeAnnounce && !i.WorkSchedule)
                || (i.Permit && IsPermitValid(i, ec))
                || (i.OvertimeAnnounce && IsOvertimeAnnounceValid(i, ec))
                || (i.WorkSchedule && IsWorkScheduleValid(i, ec)));
        }

        private static bool IsPermitValid(Interval i, EventContext ec)
        {
            return GetPermitByInterval(i, ec) != null;
        }

        private static bool IsOvertimeAnnounceValid(Interval i, EventContext ec)
        {
            return GetOvertimeAnnounceByInterval(i, ec) != null;
        }

        private static bool IsWorkScheduleValid(Interval i, EventContext ec)
        {
            return GetWorkScheduleByInterval(i, ec) != null;
        }

        /// <summary>
        /// First permit in the context whose from-to span overlaps the interval's minutes and that
        /// reports itself valid at the event time.
        /// </summary>
        public static Permit GetPermitByInterval(Interval i, EventContext ec)
        {
            return ec.Permits.Find(p => IsInIntervalTime(i, p.fromTime, p.toTime) && p.IsValid(ec.Event.EventTime));
        }

        /// <summary>
        /// Finds the overtime announce for this interval around the event. The window starts at
        /// midnight of the event date, or at NightWork on the previous date when the event is
        /// earlier in its day than NightWorkNewDay. It ends at the next midnight, or at
        /// NightWorkNewDay on the next date when the event is at or after NightWork. Every case
        /// also needs the announce's span to overlap the interval's minutes.
        /// </summary>
        public static OvertimeAnnounce GetOvertimeAnnounceByInterval(Interval i, EventContext ec)
        {
            DateTime fromTime = ec.Event.EventTime.TimeOfDay >= TASettings.NightWorkNewDay ?
                ec.Event.EventTime.Date :
                ec.Event.EventTime.Date.AddDays(-1).Add(TASettings.NightWork);

            DateTime toTime = ec.Event.EventTime.TimeOfDay >= TASettings.NightWork ?
                ec.Event.EventTime.Date.AddDays(1).Add(TASettings.NightWorkNewDay) :
                ec.Event.EventTime.Date.AddDays(1);

            switch (i.Type)
            {
                // WorkingTime wants an announce that is still running or still to come: it must
                // end after the event and begin no later than the window end.
                case IntervalTypes.WorkingTime:
                    return ec.OvertimeAnnounces.Find(oa => IsInIntervalTime(i, oa.FromTime, oa.ToTime)
                        && toTime >= oa.FromTime && ec.Event.EventTime < oa.ToTime);
                // LeavingWork wants one that has already begun: it must start at or before the
                // event and end after the window start.
                case IntervalTypes.LeavingWork:
                    return ec.OvertimeAnnounces.Find(oa => IsInIntervalTime(i, oa.FromTime, oa.ToTime)
                        && ec.Event.EventTime >= oa.FromTime && fromTime < oa.ToTime);
                // For a present user whose last entry of the day was in this interval, the
                // announce tied to that entry's hardware event is preferred if it still overlaps
                // the window and the interval; otherwise the general window match below is used.
                case IntervalTypes.LeavingWorkPlace:
                    if (ec.TANavigator != null && ec.UserStatus.IsPresent
                        && i.Id == ec.UserStatus.DayLastEntryIntervalId)
                    {
                        Worktime dayInt = ec.TANavigator.GetLastDayInterval(ec.UserStatus.StartDay);

                        // Only a positive EventInHweId is looked up.
                        if (dayInt.EventInHweId > 0)
                        {
                            int? otaId = HardwareEventsRepository.Select(dayInt.EventInHweId)?.OvertimeAnnounceId;

                            if (otaId != null)
                            {
                                var oa = OvertimeAnnouncesRepository.Select(otaId.Value);
                                if (oa != null && IsInIntervalTime(i, oa.FromTime, oa.ToTime)
                                        && toTime >= oa.FromTime && fromTime < oa.ToTime)
                                {
                                    return oa;
                                }
                            }
                        }
                    }
                    return ec.OvertimeAnnounces.Find(oa => IsInIntervalTime(i, oa.FromTime, oa.ToTime)
                        && toTime >= oa.FromTime && fromTime < oa.ToTime);
                default:
                    return ec.OvertimeAnnounces.Find(oa => IsInIntervalTime(i, oa.FromTime, oa.ToTime)
                        && toTime >= oa.FromTime && fromTime < oa.ToTime);
            }
        }

        /// <summary>
        /// Uses the same window as GetOvertimeAnnounceByInterval, but over the navigator's work
        /// schedules, which must also sit at a place in the parent id list of the event's place.
        /// Returns null without a TANavigator.
        /// </summary>
        public static WorkSchedule GetWorkScheduleByInterval(Interval i, EventContext ec)
        {
            if (ec.TANavigator == null) return null;
            DateTime startTime = ec.Event.EventTime.TimeOfDay >= TASettings.NightWorkNewDay ?
                ec.Event.EventTime.Date :
                ec.Event.EventTime.Date.AddDays(-1).Add(TASettings.NightWork);

            DateTime endTime = ec.Event.EventTime.TimeOfDay >= TASettings.NightWork ?
                ec.Event.EventTime.Date.AddDays(1).Add(TASettings.NightWorkNewDay) :
                ec.Event.EventTime.Date.AddDays(1);

            List<int> parentIds = PlacesRepository.GetParentIds(ec.Event.PlaceId);
            
            switch (i.Type)
            {
                case IntervalTypes.WorkingTime:
                    // WorkingTime: among schedules not yet ended that start by the window end, the
                    // one ending soonest.
                    return ec.TANavigator.WorkSchedules.OrderBy(ws => ws.EndTime).FirstOrDefault(ws => IsInIntervalTime(i, ws.StartTime, ws.EndTime) 
                        && endTime >= ws.StartTime && ec.Event.EventTime < ws.EndTime && parentIds.Contains(ws.PlaceId));
                case IntervalTypes.LeavingWork:
                    // LeavingWork: among schedules already started that end after the window
                    // start, the one starting latest, since LastOrDefault runs over ascending
                    // StartTime.
                    return ec.TANavigator.WorkSchedules.OrderBy(ws => ws.StartTime).LastOrDefault(ws => IsInIntervalTime(i, ws.StartTime, ws.EndTime) 
                        && ec.Event.EventTime >= ws.StartTime && startTime < ws.EndTime && parentIds.Contains(ws.PlaceId));
                case IntervalTypes.LeavingWorkPlace:
                    // LeavingWorkPlace reuses the other two rules: an absent user is handled as
                    // WorkingTime, a present one as LeavingWork.
                    if (!ec.UserStatus.IsPresent) goto case IntervalTypes.WorkingTime;
                    goto case IntervalTypes.LeavingWork;
                default:
                    // Any other type needs a schedule that contains the event time itself; the
                    // first in list order wins.
                    return ec.TANavigator.WorkSchedules.Find(ws => IsInIntervalTime(i, ws.StartTime, ws.EndTime) 
                        && ec.Event.EventTime >= ws.StartTime && ec.Event.EventTime < ws.EndTime && parentIds.Contains(ws.PlaceId));
            }
        }

        /// <summary>
        /// First interval whose Type equals the given value.
        /// </summary>
        public static Interval GetIntervalByType(IntervalTypes intervalType)
        {
            return FentevoObjectCollection<Interval>.GetOneByPropertyIfSet("Type", intervalType);
        }

        /// <summary>
        /// Sorting by Position gives the timetable's display order, which the add, remove and move
        /// methods maintain.
        /// </summary>
        public static List<TimetableInterval> GetIntervalsForTimetable(int timetableId)
        {
            return FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", timetableId)
                .OrderBy(t => t.Position).ToList();
        }
        /// <summary>
        /// Renumbers the timetable's links from 1 by interval type id, then start minute, then
        /// button. Example: two type-1 intervals starting at 480 and 360 and one type-2 interval
        /// get positions 1 (360), 2 (480) and 3. A link whose interval is not found is not
        /// renumbered and keeps its old Position.
        /// </summary>
        public static void RearangeTimetableIntervals(int timetableId)
        {
            var ttIntervals = GetIntervalsForTimetable(timetableId);
            var listTTIntervals = ttIntervals.Select(interval => interval.IntervalId).ToList();
            List<Interval> intervals = FentevoObjectCollection<Interval>.GetAll().Where(inter => listTTIntervals.Contains(inter.Id)).ToList();
            var ordreredListIntervals = intervals.OrderBy(i => i.IntervalTypeId)
                                        .ThenBy(i => i.StartMin)
                                        .ThenBy(i => i.Button)
                                        .ToList();
            int position = 1;
            foreach (var interval in ordreredListIntervals)
            {
                var timettableInterval = ttIntervals.Where(i => i.IntervalId == interval.Id).FirstOrDefault();
                timettableInterval.Position = position++;
                FentevoObjectCollection<TimetableInterval>.Save(timettableInterval);
            }

        }
        /// <summary>
        /// Moves one link by shifting the links between its old and new positions, after clamping
        /// the target to 1..current maximum. Moving from 5 to 2 adds one to positions 2, 3 and 4;
        /// moving from 2 to 5 subtracts one from 3, 4 and 5; an unchanged position shifts nothing.
        /// The moved link lies outside both shifted ranges and is not saved here; only its clamped
        /// Position is left on the passed object. First throws InvalidOperationException if the
        /// interval is not linked.
        /// </summary>
        public static void ChangeIntervalPositionInTimetable(TimetableInterval timatableInterval)
        {
            int Mincurpos;
            int Maxcurpos;
            int oldpos;

            int maxPossiblePosition = getMaxIntervalPosition(timatableInterval.TimetableId);
            if (timatableInterval.Position > maxPossiblePosition) timatableInterval.Position = maxPossiblePosition;
            if (timatableInterval.Position < 1) timatableInterval.Position = 1;

            var intTimetable = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", timatableInterval.TimetableId);
            oldpos = intTimetable.First(t => t.IntervalId == timatableInterval.IntervalId).Position;
            Mincurpos = Math.Min(oldpos, timatableInterval.Position);
            Maxcurpos = Math.Max(oldpos, timatableInterval.Position);
            if (timatableInterval.Position < oldpos)
            {
                foreach (TimetableInterval ttIt in intTimetable)
                {
                    if (ttIt.Position >= Mincurpos && ttIt.Position < Maxcurpos)
                    {
                        ttIt.Position = ttIt.Position + 1;
                        FentevoObjectCollection<TimetableInterval>.Save(ttIt);
                    }
                }
            }
            else
            {
                foreach (TimetableInterval ttIt in intTimetable)
                {
                    if (ttIt.Position > Mincurpos && ttIt.Position <= Maxcurpos)
                    {
                        ttIt.Position = ttIt.Position - 1;
                        FentevoObjectCollection<TimetableInterval>.Save(ttIt);
                    }
                }
            }
        }
        /// <summary>
        /// Saves each given link as sent, first filling a missing Id from the stored link with the
        /// same timetable and interval; a link with no stored match keeps Id 0. Null or empty input
        /// does nothing.
        /// </summary>
        public static void SetIntervalPositionInTimetable(List<TimetableInterval> timetableIntervalsList)
        {
            if (timetableIntervalsList != null && timetableIntervalsList.Count > 0)
            {
                foreach (TimetableInterval ttiToSave in timetableIntervalsList)
                {
                    //Get the timetable interval id
                    if (ttiToSave.Id == 0)
                    {
                        var ttiFromDb = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", ttiToSave.TimetableId);
                        foreach (TimetableInterval ttit in ttiFromDb)
                        {
                            if (ttit.IntervalId == ttiToSave.IntervalId)
                            {
                                ttiToSave.Id = ttit.Id;
                                break;
                            }
                        }
                    }
                    FentevoObjectCollection<TimetableInterval>.Save(ttiToSave);
                }
            }
        }

        /// <summary>
        /// Highest Position among the timetable's links, or 0 when there are none, which makes the
        /// first appended link position 1.
        /// </summary>
        private static int getMaxIntervalPosition(int timetableId)
        {
            int maxPosition;
            var interList = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", timetableId);
            maxPosition = 0;
            if (interList != null)
            {
                for (int i = 0; i < interList.Count; i++)
                {
                    if (interList[i].Position > maxPosition) maxPosition = interList[i].Position;
                }
            }
            return maxPosition;
        }

        /// <summary>
        /// Id 0 or an id with no stored timetable gives a new, unsaved Timetable, so callers get an
        /// object rather than null.
        /// </summary>
        public static Timetable GetTimetableOrDefault(int timetableId)
        {
            if (timetableId == 0)
            {
                return new Timetable();
            }
            else
            {
                Timetable table = Get(timetableId);
                if (table == null)
                {
                    return new Timetable();
                }
                return table;
            }
        }

        /// <summary>
        /// With a place, the timetable comes from the user's access for that card at that place,
        /// and no access gives the default; placeId 0 switches to the revision-based lookup.
        /// </summary>
        public static Timetable GetTimetableForUser(int userId, DateTime revisionDate, string cardNumber, int placeId)
        {
            if (placeId == 0) return GetTimetableForUser(userId, revisionDate);
            else
            {
                Access access = AccessGroupsRepository.GetAccessForUser(userId, cardNumber, revisionDate, placeId);
                if (access == null) return GetTimetableOrDefault(0);
                else return GetTimetableOrDefault(access.Timetable);
            }
        }

        /// <summary>
        /// Picks one timetable by precedence. No user revision gives the default; a time-attendance
        /// timetable on the user's revision wins. Then each user group in turn: a group with no
        /// current revision ends the search with the default, a time-attendance group timetable
        /// wins, and a positive group access timetable wins. Next comes the user's own access
        /// timetable, and otherwise the default. Group accesses therefore outrank the user's
        /// personal access.
        /// </summary>
        public static Timetable GetTimetableForUser(int userId, DateTime revisionDate)
        {
            AccessRevision accessRevision = AccessRevisionsRepository.GetCurrentByUserId(userId, revisionDate);

            if (accessRevision == null)
            {
                return GetTimetableOrDefault(0);
            }
            else if (IsTimeAttendance(accessRevision.TimetableId))
            {
                return GetTimetableOrDefault(accessRevision.TimetableId);
            }

            // Accesses are loaded once and searched per group and then for the user.
            List<Access> accesses = AccessGroupsRepository.GetAccessesForUserTA(userId, revisionDate);
            List<UserAccessGroup> userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(accessRevision.Id);

            foreach (var userGroup in userAccessGroups)
            {
                AccessRevision groupAccessRevision = AccessRevisionsRepository.GetCurrentByGroupId(userGroup.Aid, revisionDate);
                if (groupAccessRevision == null)
                {
                    return GetTimetableOrDefault(0);
                }

                if (IsTimeAttendance(groupAccessRevision.TimetableId))
                {
                    return GetTimetableOrDefault(groupAccessRevision.TimetableId);
                }

                Access groupAccess = accesses.FirstOrDefault(a => a.AccessGroup == userGroup.Aid);

                if (groupAccess != null && groupAccess.TimetableId > 0)
                {
                    return GetTimetableOrDefault(groupAccess.TimetableId);
                }
            }

            Access userAccess = accesses.FirstOrDefault(a => a.UserId == userId);
            if (userAccess != null && userAccess.TimetableId > 0)
            {
                return GetTimetableOrDefault(userAccess.TimetableId);
            }

            return GetTimetableOrDefault(0);
        }

        /// <summary>
        /// Gathers every candidate instead of picking one: the user revision's time-attendance
        /// timetable, the user's own accesses, and for each group its time-attendance timetable and
        /// access timetables. Unlike GetTimetableForUser, a group with no current revision is
        /// skipped rather than ending the search. No user revision gives an empty list.
        /// </summary>
        public static List<Timetable> GetTimetablesForUser(int userId, DateTime revisionDate)
        {
            List<int> timetableIds = new List<int>();

            AccessRevision accessRevision = AccessRevisionsRepository.GetCurrentByUserId(userId, revisionDate);

            if (accessRevision == null)
            {
                return new List<Timetable>();
            }

            List<Access> accesses = AccessGroupsRepository.GetAccessesForUserTA(userId, revisionDate);

            if (IsTimeAttendance(accessRevision.TimetableId))
            {
                timetableIds.Add(accessRevision.TimetableId);
            }

            timetableIds.AddRange(accesses.Where(a => a.UserId == userId).Select(a => a.Timetable));

            List<UserAccessGroup> userAccessGroups = AccessGroupsRepository.GetUserAccessGroupsByRevisionId(accessRevision.Id);

            foreach (var userGroup in userAccessGroups)
            {

                AccessRevision groupAccessRevision = AccessRevisionsRepository.GetCurrentByGroupId(userGroup.Aid, revisionDate);
                if (groupAccessRevision == null)
                {
                    continue;
                }

                if (IsTimeAttendance(groupAccessRevision.TimetableId))
                {
                    timetableIds.Add(groupAccessRevision.TimetableId);
                }

                timetableIds.AddRange(accesses.Where(a => a.AccessGroup == userGroup.Aid)
                                              .Select(a => a.Timetable));
            }

            // Zero and negative ids are dropped, duplicates collapse to their first occurrence,
            // and ids with no stored timetable are left out.
            List<Timetable> result = timetableIds.Where(id => id > 0)
                          .Distinct()
                          .Select(id => Get(id))
                          .Where(t => t != null)
                          .ToList();

            return result;
        }

        /// <summary>
        /// False for a non-positive id or a timetable that is not found; otherwise the timetable's
        /// own IsTimeAttendance.
        /// </summary>
        public static bool IsTimeAttendance(int timetableId)
        {
            if (timetableId <= 0)
            {
                return false;
            }

            Timetable timetable = TimetablesRepository.Get(timetableId);

            if (timetable == null)
            {
                return false;
            }

            return timetable.IsTimeAttendance;
        }

        public static Interval GetInterval(int id)
        {
            return FentevoObjectCollection<Interval>.GetIfSet(id);
        }

        /// <summary>
        /// True when the global lunch mode is HoursAndMinutes or any stored timetable uses it.
        /// </summary>
        public static bool ShowTwoTypesOfLunch()
        {
            return (TASettings.LunchCountMode == Timetable.LunchCountModeType.HoursAndMinutes
                || FentevoObjectCollection<Timetable>.GetByPropertyIfSet("LunchCountMode", Timetable.LunchCountModeType.HoursAndMinutes).Count > 0);
        }

        /// <summary>
        /// True when the global mode or any stored timetable uses Minutes or Percent; the
        /// parentheses do not change the result, since all four terms are joined by ||. The
        /// timetable queries run only when the global checks fail.
        /// </summary>
        public static bool ShowSecondLunchInMinutes()
        {
            return (TASettings.LunchCountMode == Timetable.LunchCountModeType.Minutes
                    || TASettings.LunchCountMode == Timetable.LunchCountModeType.Percent
                    || FentevoObjectCollection<Timetable>.GetByPropertyIfSet("LunchCountMode", Timetable.LunchCountModeType.Minutes).Count > 0)
                   || FentevoObjectCollection<Timetable>.GetByPropertyIfSet("LunchCountMode", Timetable.LunchCountModeType.Percent).Count > 0;
        }

        /// <summary>
        /// The Count guard covers an empty collection, where Enumerable.Max would throw
        /// InvalidOperationException; 0 is returned instead.
        /// </summary>
        public static int GetMaxIntervalId()
        {
            if (FentevoObjectCollection<Interval>.Count() > 0)
                return FentevoObjectCollection<Interval>.GetAll().Max(i => i.Id);
            return 0;
        }

        public static List<Timetable> GetTimetablesWithLcdLinesContent(int linesContentId)
        {
            List<Timetable> timetables = FentevoObjectCollection<Timetable>.GetAll().Where(t => t.LcdLinesContentId == linesContentId).ToList();

            return timetables;
        }

        public static List<KeypadButton> GetKeypadButtons()
        {
            return FentevoObjectCollection<KeypadButton>.GetAll();
        }

        public static KeypadButton GetKeypadButton(int id)
        {
            return FentevoObjectCollection<KeypadButton>.GetIfSet(id);
        }

        public static KeypadButton GetKeypadButtonByKeyCode(int keyCode)
        {
            return FentevoObjectCollection<KeypadButton>.GetOneByPropertyIfSet("KeyCode", keyCode);
        }

        /// <summary>
        /// intervalOnlyForCheckbox names a boolean Interval property. Each interval with it true
        /// contributes the translated buttons whose KeyCode equals its Button, each button once, in
        /// the order first matched.
        /// </summary>
        public static List<KeypadButton> GetPermitsOrOvertimeAnnouncesKeypadButtons(string language, int regionId,
            string intervalOnlyForCheckbox)
        {
            var buttons = new List<KeypadButton>();

            var translatedButtons = GetTranslatedKeypadButtons(language, regionId);
            var intervals = FentevoObjectCollection<Interval>.GetByPropertyIfSet(intervalOnlyForCheckbox, true);

            foreach (var interval in intervals)
            {
                foreach (var button in translatedButtons)
                {
                    if (!buttons.Contains(button) && interval.Button == button.KeyCode)
                    {
                        buttons.Add(button);
                    }
                }
            }

            return buttons;
        }

        public static int AddKeypadButton(int keyCode, string buttonText)
        {
            var button = new KeypadButton(keyCode, buttonText);

            return FentevoObjectCollection<KeypadButton>.Save(button);
        }

        /// <summary>
        /// 0 when no button has this id, otherwise Save's result.
        /// </summary>
        public static int UpdateKeypadButton(int id, int keyCode, string buttonText)
        {
            int e = 0;
            KeypadButton button = GetKeypadButton(id);
            if (button != null)
            {
                button.KeyCode = keyCode;
                button.ButtonText = buttonText;
                e=  FentevoObjectCollection<KeypadButton>.Save(button);
            }
            return e;
        }

        /// <summary>
        /// An id with no button is ignored.
        /// </summary>
        public static void DeleteKeypadButton(int id)
        {
            KeypadButton button = GetKeypadButton(id);
            if (button != null)
            {
                FentevoObjectCollection<KeypadButton>.Delete(button);
            }
        }

        public static List<KeypadButtonText> GetKeypadButtonTexts()
        {
            return FentevoObjectCollection<KeypadButtonText>.GetAll();
        }

        public static KeypadButtonText GetKeypadButtonTextById(int id)
        {
            return FentevoObjectCollection<KeypadButtonText>.GetIfSet(id);
        }

        public static List<KeypadButtonText> GetKeypadButtonTextsForButton(int keypadButtonId)
        {
            return FentevoObjectCollection<KeypadButtonText>.GetByPropertyIfSet("KeypadButtonId", keypadButtonId);
        }

        public static List<KeypadButtonText> GetKeypadButtonTextsForRegion(int regionId)
        {
            return FentevoObjectCollection<KeypadButtonText>.GetByPropertyIfSet("RegionId", regionId);
        }

        /// <summary>
        /// True when a stored text exists for this button and region pair; an empty store gives
        /// false.
        /// </summary>
        public static bool IsKeypadButtonTextAlreadyPresent(int keypadButtonId, int regionId)
        {
            var kbts = GetKeypadButtonTexts();

            if (kbts != null && kbts.Count > 0)
            {
                return kbts.FirstOrDefault(kbt => kbt.KeypadButtonId == keypadButtonId && kbt.RegionId == regionId) != null;
            }

            return false;
        }

        /// <summary>
        /// An id with no text is ignored.
        /// </summary>
        public static void DeleteKeypadButtonText(int keypadButtonTextId)
        {
            KeypadButtonText kbt = FentevoObjectCollection<KeypadButtonText>.GetIfSet(keypadButtonTextId);
            if (kbt != null)
            {
                FentevoObjectCollection<KeypadButtonText>.Delete(kbt);
            }
        }

        /// <summary>
        /// Syncs a button's stored texts with the given list. A stored text whose region appears in
        /// the list takes the new text; one whose region is missing from the list is deleted. List
        /// entries whose button and region pair has no stored text are saved as new. Deletions run
        /// last, after the insert pass, and each id is fetched again with a null check first.
        /// </summary>
        public static void UpdateKeypadButtonTexts(int keypadButtonId, List<KeypadButtonText> texts)
        {
            List<int> idsToDelete = new List<int>();

            var kbts = GetKeypadButtonTextsForButton(keypadButtonId);
            if (kbts != null && kbts.Count > 0)
            {
                foreach (var kbt in kbts)
                {
                    // Matching uses the stored text's button and region ids, so list entries for
                    // other buttons never update these.
                    var kbtText = texts.FirstOrDefault(t => t.KeypadButtonId == kbt.KeypadButtonId && t.RegionId == kbt.RegionId);
                    if (kbtText != null)
                    {
                        kbt.ButtonText = kbtText.ButtonText;
                        FentevoObjectCollection<KeypadButtonText>.Save(kbt);
                    }
                    else
                    {
                        idsToDelete.Add(kbt.Id);
                    }
                }
            }

            foreach (var text in texts)
            {
                if (!IsKeypadButtonTextAlreadyPresent(text.KeypadButtonId, text.RegionId))
                {
                    FentevoObjectCollection<KeypadButtonText>.Save(text);
                }
            }

            if (idsToDelete.Count > 0)
            {
                foreach (var id in idsToDelete)
                {
                    KeypadButtonText kbt = FentevoObjectCollection<KeypadButtonText>.GetIfSet(id);
                    if (kbt != null)
                    {
                        FentevoObjectCollection<KeypadButtonText>.Delete(kbt);
                    }
                }
            }
        }

        /// <summary>
        /// The default region serves as the preferred one.
        /// </summary>
        public static List<KeypadButton> GetTranslatedKeypadButtons(string language)
        {
            return GetTranslatedKeypadButtons(language, CodeksConfigManager.DefaultRegionId);
        }

        /// <summary>
        /// With regions disabled the stored buttons come back untranslated. Otherwise regions of
        /// the language are ranked preferred first, default second, the rest in GetAll order, since
        /// false sorts before true and OrderBy is stable. Empty texts are dropped, and for each
        /// button the first text in that ranking wins. Example: if the preferred region has no text
        /// for a button but the default region does, the default's text is used.
        /// </summary>
        public static List<KeypadButton> GetTranslatedKeypadButtons(string language, int prefferedRegionId)
        {
            if (!CodeksConfigManager.EnableRegions) return GetKeypadButtons(); 

            Dictionary<int, string> translationsByButtonId = RegionsRepository.GetAll()
                .Where(r => r.Language == language)
                .OrderBy(r => r.Id != prefferedRegionId)
                .ThenBy(r => r.Id != CodeksConfigManager.DefaultRegionId)
                .SelectMany(r => GetKeypadButtonTextsForRegion(r.Id))
                .Where(kbt => !string.IsNullOrEmpty(kbt.ButtonText))
                .GroupBy(kbt => kbt.KeypadButtonId)
                .ToDictionary(g => g.Key, g => g.First().ButtonText);

            var translatedButtons = new List<KeypadButton>();
            foreach (var button in GetKeypadButtons())
            {
                // Each button is cloned so setting the translation leaves the stored button
                // unchanged; a button with no translation keeps its own text.
                var copy = button.Clone();
                if (translationsByButtonId.TryGetValue(button.Id, out var translation))
                    copy.ButtonText = translation;
                translatedButtons.Add(copy);
            }
            return translatedButtons;
        }

        /// <summary>
        /// Loads every content header and attaches its lines, with one GetAllByProperty call per
        /// header.
        /// </summary>
        public static List<LcdLinesContent> GetLcdLinesContents()
        {
            List<LcdLinesContent> lcdLinesContents = FentevoObjectCollection<LcdLinesContent>.GetAll();

            foreach (var lcdLinesContent in lcdLinesContents)
                lcdLinesContent.LinesData = FentevoObjectCollection<LcdLinesContentData>.GetAllByProperty("LcdLinesContentId", lcdLinesContent.Id);

            return lcdLinesContents;
        }

        /// <summary>
        /// Replaces the lines wholesale: for an existing header (Id &gt; 0) all stored lines are
        /// deleted, then the header is saved and each given line is saved under the header's Id. A
        /// new header has no lines to delete. Returns the header Id as it stands after Save.
        /// </summary>
        public static int SaveLcdLinesContent(LcdLinesContent lcdLinesContent)
        {
            if (lcdLinesContent.Id > 0)
                DeleteLcdLinesContentData(lcdLinesContent.Id);

            FentevoObjectCollection<LcdLinesContent>.Save(lcdLinesContent);

            foreach (LcdLinesContentData lcdLinesContentData in lcdLinesContent.LinesData)
            {
                // Lines take the header's Id after its save, so for a new header they depend on
                // Save having given lcdLinesContent its Id.
                lcdLinesContentData.LcdLinesContentId = lcdLinesContent.Id;
                FentevoObjectCollection<LcdLinesContentData>.Save(lcdLinesContentData);
            }

            return lcdLinesContent.Id;
        }

        /// <summary>
        /// Deletes the header first, then its lines.
        /// </summary>
        public static void DeleteLcdLinesContent(int id)
        {
            LcdLinesContent lcdLinesContent = FentevoObjectCollection<LcdLinesContent>.Get(id);
            FentevoObjectCollection<LcdLinesContent>.Delete(lcdLinesContent);
            DeleteLcdLinesContentData(id);
        }

        private static void DeleteLcdLinesContentData(int lcdLinesContentId)
        {
            List<LcdLinesContentData> lcdLinesContentData = FentevoObjectCollection<LcdLinesContentData>.GetAllByProperty("LcdLinesContentId", lcdLinesContentId);

            FentevoObjectCollection<LcdLinesContentData>.Delete(lcdLinesContentData);
        }

        /// <summary>
        /// Lines for one interval kind, ordered by LineNumber. Gaps in LineNumber leave no empty
        /// entries, so an array index can differ from the line number.
        /// </summary>
        public static LcdLineContent[] GetLcdLineContentForDisplay(int lcdLinesContentId, LcdLineContentInterval interval)
        {
            List<LcdLinesContentData> dbLinesDatas = FentevoObjectCollection<LcdLinesContentData>.GetAllByProperty("LcdLinesContentId", lcdLinesContentId);

            LcdLineContent[] lcdLineConents = dbLinesDatas.Where(d => d.ForInterval == interval)
                                                            .OrderBy(d => d.LineNumber)
                                                            .Select(d => d.Content)
                                                            .ToArray();

            return lcdLineConents;
        }
    }
}
