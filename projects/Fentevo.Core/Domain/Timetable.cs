/*
 * Describes a timetable: its type, work obligation per weekday and holiday, display and lunch or
 * drive counting options, color and validity dates. Its intervals are loaded through
 * TimetableInterval link rows and ordered by Position. Static helpers decide whether a type counts
 * as time attendance, which interval types it accepts and which text keyword names it; the
 * instance members pass the timetable's own Type to them. Many enum members are aliases sharing
 * another member's value, so every switch here treats an alias like its base member.
 */
using Fentevo.DomainMapper;
using System;
using System.Data.Common;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using Fentevo.FentevoLib;

namespace Fentevo.Domain
{
    [XmlRoot("timetable")]
    [DBTable(UsedInMobile = true)]
    public class Timetable : FentevoObject
    {
        /// <summary>
        /// Chains through the parameterless constructor, so Type is already AC when Id is assigned.
        /// </summary>
        public Timetable(int id) : this()
        {
            Id = id;
        }
        
        /// <summary>
        /// A timetable created without a type gets Type AC.
        /// </summary>
        public Timetable() : this(TimetableType.AC) { }
        
        public Timetable(TimetableType type)
        {
            Type = type;
        }

        [XmlAttribute("name"), Property()]
        public string Name { get; set; }

        [XmlAttribute("memo"), Property()]
        public string Memo { get; set; }

        #region Work oblligation properties

        [XmlAttribute("womo"), Property()]
        public int WorkMonday { get; set; }

        [XmlAttribute("wotu"), Property()]
        public int WorkTuesday { get; set; }

        [XmlAttribute("wowe"), Property()]
        public int WorkWensday { get; set; }

        [XmlAttribute("woth"), Property()]
        public int WorkThursday { get; set; }

        [XmlAttribute("wofr"), Property()]
        public int WorkFriday { get; set; }

        [XmlAttribute("wosa"), Property()]
        public int WorkSaturday { get; set; }

        [XmlAttribute("wosu"), Property()]
        public int WorkSunday { get; set; }

        [XmlAttribute("woho"), Property()]
        public int WorkHoliday { get; set; }

        #endregion

        [XmlAttribute("calendarid"), Property()]
        public int CalendarId { get; set; }

        [XmlAttribute("showsaldotext"), Property(Default = "1")]
        public bool ShowSaldoText { get; set; }

        [XmlAttribute("showsumtext"), Property(Default = "1")]
        public bool ShowSumText { get; set; }

        [XmlAttribute("showeventtext"), Property(Default = "1")]
        public bool ShowEventText { get; set; }

        [XmlAttribute("ismultiday"), Property(Default = "0")]
        public bool isMultiDay { get; set; }

        [XmlAttribute("nowostatid"), Property()]
        public int NoWOStatId { get; set; }

        [XmlAttribute("wo0ignorehd"), Property(Default = "0")]
        public bool Wo0IgnoreHd { get; set; }

        public const int DefaultAverageWorkObligation = 480;

        [XmlAttribute("averageworkobligation"), Property(Default = "0")]
        public int AverageWorkObligation { get; set; }

        /// <summary>
        /// Falls back to the constant whenever AverageWorkObligation is zero or negative. For
        /// example, 0 gives 480 and 450 gives 450.
        /// </summary>
        [XmlIgnoreIgnore]
        public int LeaveDayHours => AverageWorkObligation > 0 ? AverageWorkObligation : DefaultAverageWorkObligation;

        [XmlAttribute("countleavebyhours"), Property(Default = "0")]
        public bool CoutLeaveByHours { get; set; }

        #region Lunch count mode

        /// <summary>
        /// Several names are aliases of others: MINUTES and Minutes equal SecondLunchInHours, and
        /// OFF and StandardCounting equal Standard. Comparing against any alias therefore matches
        /// its base member, and a stored value cannot tell aliases apart. The values 8, 12 to 14,
        /// 17 and 19 have no member.
        /// </summary>
        public enum LunchCountModeType
        {
            Default = -1,
            Standard = 0,
            TwoTypes = 1,
            SecondLunchInHours = 2,
            NoLunch = 3,
            SecondLunchInHoursOrStandard = 4,
            SecondLunchFromSurplusHours = 5,
            BothCalculateTimeCountSheduled = 6,
            DaysWithAccumulated = 7,
            DEPARTMENTDEFAULT = Default,
            HoursAndMinutes = 9,
            LunchSheduled = 10,
            LunchSheduledCalculateTime = 11,
            Minutes = SecondLunchInHours,
            MINUTES = Minutes,
            NEVER = NoLunch,
            OFF = Standard,
            ONCE = 15,
            Percent = 16,
            PRIORITYSECOND = TwoTypes,
            SecondLunchSheduled = 18,
            TIMEINTERVALYES = SecondLunchInHoursOrStandard,
            WITHOUTSECOND = 20,
            StandardCounting = Standard,
        }

        [XmlAttribute("lunchcountmode"), Property(Default = "0")]
        public LunchCountModeType LunchCountMode { get; set; }

        #endregion

        #region Drive count mode

        /// <summary>
        /// ONCE and StandardCounting share Standard's 0, TWICE shares DoubleDrive's 1, DRIVEROUTE
        /// shares StandardMultiCount's 2 and NEVER shares NoDrive's 3, so only five distinct values
        /// exist.
        /// </summary>
        public enum DriveCountModeType
        {
            Default = -1,
            Standard = 0,
            DoubleDrive = 1,
            StandardMultiCount = 2,
            NoDrive = 3,
            DEPARTMENTDEFAULT = Default,
            DRIVEROUTE = StandardMultiCount,
            NEVER = NoDrive,
            ONCE = Standard,
            TWICE = DoubleDrive,
            StandardCounting = Standard,
        }

        [XmlAttribute("drivecountmode"), Property(Default = "0")]
        public DriveCountModeType DriveCountMode { get; set; }

        #endregion

        [JsonIgnore, Property(Default = "0"), XmlIgnoreIgnore()]
        public bool ShiftPlanning { get; set; }

        [JsonIgnore, Property(Default = "0"), XmlIgnoreIgnore]
        public bool isLunchTimetable { get; set; }

        [JsonIgnore, Property(Default = "0"), XmlIgnoreIgnore]
        public bool isReservationTimetable { get; set; }
		
		#region Timetable type

        /// <summary>
        /// The worktime approval periods the settings page offers (taWorktimeApprovalType), stored
        /// as the PeriodModes values TASettings reads the setting as.
        /// </summary>
        public enum PeriodType
        {
            Month = (int)FentevoLib.Definitions.PeriodModes.month,
            Period = (int)FentevoLib.Definitions.PeriodModes.Periodic,
        }

        /// <summary>
        /// Only the values 0 to 5 are distinct; every other member is an alias. For example, Cycle,
        /// ShiftPlanning and TimeAttendanceFlexi all equal Shifts (3), so any test for Shifts also
        /// accepts them.
        /// </summary>
        public enum TimetableType
        {
            Unknown			= 0,
            AC				= 1,
            TA				= 2,
            Shifts			= 3,
            Lunch			= 4,
            Reservations	= 5,
            Access = AC,
            AllPresent = AC,
            ComparativeTable = Shifts,
            Custom = TA,
            Cycle = Shifts,
            DayAndNightShifts = Shifts,
            LunchTimetable = Lunch,
            None = Unknown,
            NONE = None,
            Normal = AC,
            Reservation = Reservations,
            ScheduleWorkTime = TA,
            ShiftPlanning = Shifts,
            TimeAttendanceBasic = TA,
            TimeAttendanceFlexi = Shifts,
            TimeAttendanceSchedule = Lunch,
            TimeAttendanceTasks = Reservations,
            TYPE_ACCESS = AC,
        }

        [XmlAttribute, Property(Default = "0")]
        public TimetableType Type { get; set; }

        #endregion
		
		
        [XmlAttribute, Property(Default = "0")]
        public bool ShowHourFundText { get; set; }

        [XmlAttribute, Property(Default = "0", BelongsTo = "Fentevo.Domain.TA.LcdLinesContent")]
        public int LcdLinesContentId { get; set; }

        [XmlAttribute, Property()]
        public string Code { get; set; }

        [XmlAttribute, Property()]
        public int Color { get; set; }

        [XmlAttribute]
        public string RgbColor
        {
            get
            {
                // The getter emits the low three bytes of Color as six hex digits, highest byte
                // first. The top byte is dropped. On big-endian machines the array is reversed so
                // that index 0 is always the lowest byte. Example: Color 0x00FF8040 gives
                // "FF8040".
                byte[] intBytes = BitConverter.GetBytes(Color);
                if (!BitConverter.IsLittleEndian) Array.Reverse(intBytes);
                byte blue = intBytes[2];
                byte green = intBytes[1];
                byte red = intBytes[0];
                return blue.ToString("X2") + green.ToString("X2") + red.ToString("X2");
            }
            set
            {
                // Parses the text as hexadecimal, so it round-trips with the getter: "FF8040" sets
                // Color to 16744512. Text that is not hex throws FormatException.
                this.Color = Convert.ToInt32(value, 16);
            }
        }

        [XmlAttribute, Property()]
        public int ComparativeTimetableId { get; set; }

        [XmlAttribute, Property(Default = "0")]
        public bool AccessWhenNotReserved { get; set; }

        [XmlAttribute, Property]
        public DateTime DateValidFrom { get; set; }
        
        [XmlAttribute, Property]
        public DateTime DateValidTo { get; set; }
        
        [XmlAttribute, Property]
        public int RestBetweenConsecutiveWorkDays { get; set; }

        [XmlAttribute, Property]
        public bool IgnoreWeekends { get; set; }

        /// <summary>
        /// Copies Intervals into a new list for XML output. The setter discards what it receives,
        /// so interval elements read from XML are not kept.
        /// </summary>
        [XmlElement("interval")]
        public List<Interval> IntervalsArray
        {
            get
            {
                if (Intervals != null) return Intervals.ToList();
                else return null;
            }
            set
            {
            }
        }

        [XmlIgnoreIgnore]
        public List<Interval> Intervals
        {
            get
            {
                // Each read queries again. It finds the link rows for this Id, loads each interval
                // by IntervalId and skips links whose interval is not found. The result is always
                // a list, empty when there are no links.
                List<Interval> result = new List<Interval>();
                List<TimetableInterval> tims = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", Id);
                foreach (TimetableInterval tim in tims)
                {
                    var interval = FentevoObjectCollection<Interval>.GetOneByPropertyIfSet("Id", tim.IntervalId);
                    if (interval != null)
                    {
                        // The link's Position overwrites the interval object's own Position, so
                        // the order reflects this timetable's links.
                        interval.Position = tim.Position;
                        result.Add(interval);
                    }
                }
                // OrderBy is stable, so intervals with equal Position keep the order in which
                // their links were returned.
                result = result.OrderBy(x => x.Position).ToList();
                return result;
            }
            // Assignment has no effect. Intervals change only through TimetableInterval rows.
            set
            {

            }
        }

        [XmlIgnoreIgnore, JsonIgnore]
        public bool IsTimeAttendance
        {
            get
            {
                return IsTimeAttendanceType(Type);
            }
        }

        /// <summary>
        /// True only for TA and Shifts, including aliases such as Custom, ScheduleWorkTime and
        /// TimeAttendanceFlexi. AC, Lunch, Reservations, Unknown and undefined values give false.
        /// </summary>
        public static bool IsTimeAttendanceType(TimetableType type)
        {
            switch (type)
            {
                case TimetableType.TA:
                case TimetableType.Shifts:
                    return true;
            }
            return false;
        }

        public bool CheckIntervalType(IntervalTypes type)
        {
            return CheckIntervalType(Type, type);
        }
        
        /// <summary>
        /// AC accepts only Access intervals and Lunch only GeneralPurpose. Reservations accepts the
        /// zero value of IntervalTypes or Access. TA, Shifts, Unknown and any undefined value
        /// accept every interval type.
        /// </summary>
        public static bool CheckIntervalType(TimetableType timetableType, IntervalTypes intervalType)
        {
            switch (timetableType)
            {
                case TimetableType.AC:
                    return intervalType == IntervalTypes.Access;
                case TimetableType.Lunch:
                    return intervalType == IntervalTypes.GeneralPurpose;
                case TimetableType.Reservations:
                    return intervalType == default(IntervalTypes) || intervalType == IntervalTypes.Access;
            }
            return true;
        }
        
        public override string ToString()
        {
            // A null Name is concatenated as empty text. For example, Id 12 with no Name gives "
            // [12]".
            return this.Name + " [" + this.Id.ToString() + "]";
        }

        public Timetable Clone()
        {
            // Shallow copy that keeps Id and shares any reference members, unlike
            // TimetableTADailySumSetting.Clone, which resets Id to 0.
            return (Timetable)this.MemberwiseClone();
        }

        /// <summary>
        /// Maps each of the six distinct types to a text keyword, and aliases reach the same cases.
        /// A value outside 0 to 5 falls through to ToString, which for an undefined value is its
        /// number, so 7 gives "7".
        /// </summary>
        public static string TimetableTypeKeyword(TimetableType type)
        {
            string keyword = type.ToString();
            switch (type)
            {
                case TimetableType.Unknown:
                    keyword = "mm_unknown";
                    break;
                case TimetableType.AC:
                    keyword = "ta_timetable_onlyaccesstimetable";
                    break;
                case TimetableType.TA:
                    keyword = "ta_timetable_for_ta";
                    break;
                case TimetableType.Shifts:
                    keyword = "ta_timetable_for_shift_planning";
                    break;
                case TimetableType.Lunch:
                    keyword = "takit_timetable_for_codeks_lunch";
                    break;
                case TimetableType.Reservations:
                    keyword = "ta_timetable_for_reservations";
                    break;
            }
            return keyword;
        }
    }
}
