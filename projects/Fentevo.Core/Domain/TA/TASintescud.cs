/*
 * Per-user daily worktime records and user notes, mapped to tables and serialized to XML. A
 * Worktime holds in and out times with their text, error and hand-changed flags, the raw event
 * times and sources behind them, and many day totals and counters. DateTime.MinValue means a time
 * is not set. CompareTo sorts records by day, then by record type, then by time, which puts each
 * day's records in a fixed sequence. WorktimeUserNote holds a note for a day and its admin review
 * state.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Domain.TA
{
    [XmlRoot("worktime")]
    [DBTable]
    public class Worktime : IComparable<Worktime>
    {
        /// <summary>
        /// Sets the text fields to empty strings rather than null and clears the change and error
        /// flags. The DateTime fields stay at DateTime.MinValue, which HasInTime and HasOutTime
        /// read as unset.
        /// </summary>
        public Worktime()
        {
            InChanged = false;
            OutChanged = false;
            InTimeText = String.Empty;
            OutTimeText = String.Empty;
            InTimeError = false;
            OutTimeError = false;
            sumtime = 0;

            StatChanged = false;
            IntervalsChanged = false;
        }

        /// <summary>
        /// Runs the parameterless constructor first, so the defaults are in place before the two
        /// times are set.
        /// </summary>
        public Worktime(DateTime inTime, DateTime outTime)
            : this()
        {
            this.InTime = inTime;
            this.OutTime = outTime;
        }

        [XmlAttribute("id")]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute("userid")]
        [Property(Index = "IX_Worktimes_UserId")]
        public int UserId { get; set; }

        [XmlAttribute("startday")]
        [Property(Index = "IX_Worktimes_startDay")]
        public DateTime startDay { get; set; }

        [XmlAttribute("intime")]
        [Property]
        public DateTime InTime { get; set; }

        [XmlAttribute("intimetext")]
        [Property]
        public string InTimeText { get; set; }

        [XmlAttribute("intimeerror")]
        [Property]
        public bool InTimeError { get; set; }

        [XmlAttribute("inchanged")]
        [Property]
        public bool InChanged { get; set; }

        [XmlAttribute("outtime")]
        [Property]
        public DateTime OutTime { get; set; }
        [XmlAttribute("outtimetext")]
        [Property]
        public string OutTimeText { get; set; }

        [XmlAttribute("outtimeerror")]
        [Property]
        public bool OutTimeError { get; set; }

        [XmlAttribute("outchanged")]
        [Property]
        public bool OutChanged { get; set; }

        [XmlAttribute("eventintime")]
        [Property]
        public DateTime EventInTime { get; set; }

        [XmlAttribute("eventouttime")]
        [Property]
        public DateTime EventOutTime { get; set; }

        [XmlAttribute("eventinhweid")]
        [Property]
        public int EventInHweId { get; set; }

        [XmlAttribute("eventouthweid")]
        [Property]
        public int EventOutHweId { get; set; }

        [XmlAttribute("eventinplaceid")]
        [Property]
        public int EventInPlaceId { get; set; }

        /// <summary>
        /// XmlSerializer matches this attribute string exactly as written, so XML read in must
        /// spell it the same way.
        /// </summary>
        [XmlAttribute("eventoutpleceid")]
        [Property]
        public int EventOutPlaceId { get; set; }

        [XmlAttribute("intervalid")]
        [Property]
        public int IntervalId { get; set; }

        [XmlAttribute("timetableid")]
        [Property]
        public int TimetableId { get; set; }

        [XmlAttribute("sumtime")]
        [Property]
        public int sumtime { get; set; }

        /// <summary>
        /// Not part of the XML and not marked as a mapped property.
        /// </summary>
        [XmlIgnoreAttributeAttribute()]
        public int WoPercentSumTime { get; set; }

        [XmlAttribute("statid")]
        [Property]
        public int StatId { get; set; }

        [XmlAttribute("statchanged")]
        [Property]
        public bool StatChanged { get; set; }

        /// <summary>
        /// The record type that CompareTo uses, after the day, to place this record among the same
        /// day's other records.
        /// </summary>
        [XmlAttribute("master")]
        [Property]
        public WorktimesRecordType master { get; set; }

        [XmlAttribute("datasource")]
        [Property]
        public WorktimesDataSource datasource { get; set; }

        [XmlAttribute("daytotal")]
        [Property]
        public int DayTotal { get; set; }

        [XmlAttribute("presentsumtime")]
        [Property]
        public int PresentSumTime { get; set; }

        [XmlAttribute("handtime")]
        [Property]
        public int HandTime { get; set; }

        [XmlAttribute("drivecount")]
        [Property]
        public int DriveCount { get; set; }

        [XmlAttribute("handdrivecount")]
        [Property]
        public int HandDriveCount { get; set; }

        [XmlAttribute("ishanddrivecount")]
        [Property]
        public bool isHandDriveCount { get; set; }

        [XmlAttribute("lunchcount")]
        [Property]
        public int LunchCount { get; set; }

        [XmlAttribute("handlunchcount")]
        [Property]
        public int HandLunchCount { get; set; }

        [XmlAttribute("ishandlunchcount")]
        [Property]
        public bool isHandLunchCount { get; set; }

        [XmlAttribute("lunch2count")]
        [Property]
        public int Lunch2Count { get; set; }

        [XmlAttribute("handlunch2count")]
        [Property]
        public int HandLunch2Count { get; set; }

        [XmlAttribute("ishandlunch2count")]
        [Property]
        public bool isHandLunch2Count { get; set; }

        [XmlAttribute("lunch2minutes")]
        [Property]
        public int Lunch2Minutes { get; set; }

        [XmlAttribute("workobligation")]
        [Property]
        public int WorkObligation { get; set; }

        [XmlAttribute]
        [Property]
        public int SaldoOnDay { get; set; }

        [XmlAttribute]
        [Property]
        public DateTime LastChange { get; set; }

        [XmlAttribute]
        [Property]
        public bool hasConfirmedStatistic { get; set; }

        [XmlAttribute]
        [Property]
        public int ComparativeSaldoOnDay { get; set; }

        [XmlAttribute]
        [Property]
        public int ComparativeWorkObligation { get; set; }
        [XmlAttribute()]
        [Property()]
        public bool IntervalsChanged { get; set; }

        [XmlAttribute]
        [Property(BelongsTo = "Fentevo.Domain.UserDocument")]
        public int UserDocumentId { get; set; }

        public override string ToString()
        {
            return "uid: " + UserId.ToString() + " " + startDay.ToString();
        }

        /// <summary>
        /// An unset time is DateTime.MinValue, so any later value counts as present.
        /// </summary>
        public bool HasInTime { get { return InTime > DateTime.MinValue; } }
        public bool HasOutTime { get { return OutTime > DateTime.MinValue; } }

        /// <summary>
        /// Where the record starts: its in time, or its day when it has none (a day with no events).
        /// </summary>
        public DateTime StartTime { get { return HasInTime ? InTime : startDay; } }

        /// <summary>
        /// For each side, takes the event time unless that side was changed by hand or has no event
        /// time; in those cases it uses the entered InTime or OutTime. The two results then go to
        /// MaxOrDefault. Example: EventInTime 07:58 with InChanged false and InTime 08:00 gives
        /// 07:58 for the in side.
        /// </summary>
        public DateTime TALastEventTime
        {
            get
            {
                var inTime = !InChanged && EventInTime > DateTime.MinValue ? EventInTime : InTime;
                var outTime = !OutChanged && EventOutTime > DateTime.MinValue ? EventOutTime : OutTime;

                return (new DateTime?[] { inTime, outTime }).MaxOrDefault();
            }
        }

        /// <summary>
        /// Orders by the calendar day of startDay first. UserId is not compared, so records of
        /// different users on the same day mix together. other must not be null, since its startDay
        /// is read right away.
        /// </summary>
        public int CompareTo(Worktime other)
        {
            DateTime thisDay = startDay.Date;
            DateTime otherDay = other.startDay.Date;

            if (thisDay == otherDay)
            {
                WorktimesRecordType thisMaster = master;
                WorktimesRecordType otherMaster = other.master;

                // When the types differ, except for the pair SecondaryDayMaster and Interval,
                // which go by time: TimeCut sorts after everything, Standby after the rest, and
                // DayMaster before the rest. Example: on the same day, a DayMaster at 08:00 sorts
                // before an Interval at 07:00. Two differing types outside these three fall
                // through to the time comparison.
                if (thisMaster != otherMaster && !(thisMaster == WorktimesRecordType.SecondaryDayMaster && otherMaster == WorktimesRecordType.Interval) && !(thisMaster == WorktimesRecordType.Interval && otherMaster == WorktimesRecordType.SecondaryDayMaster))
                {
                    if (thisMaster == WorktimesRecordType.TimeCut && otherMaster != WorktimesRecordType.TimeCut)
                        return 1;
                    else if (thisMaster != WorktimesRecordType.TimeCut && otherMaster == WorktimesRecordType.TimeCut)
                        return -1;

                    if (thisMaster == WorktimesRecordType.Standby && otherMaster != WorktimesRecordType.Standby)
                        return 1;
                    else if (thisMaster != WorktimesRecordType.Standby && otherMaster == WorktimesRecordType.Standby)
                        return -1;

                    if (thisMaster == WorktimesRecordType.DayMaster && otherMaster != WorktimesRecordType.DayMaster)
                        return -1;
                    else if (thisMaster != WorktimesRecordType.DayMaster && otherMaster == WorktimesRecordType.DayMaster)
                        return 1;
                }

                // These are working copies, so a missing in time can be replaced by the out time
                // below without changing the record.
                DateTime thisTime = InTime;
                DateTime otherTime = other.InTime;
                DateTime thisOutTime = OutTime;
                DateTime otherOutTime = other.OutTime;

                //Puste rekordy na koniec
                if (thisTime == DateTime.MinValue && otherTime != DateTime.MinValue &&
                    thisOutTime == DateTime.MinValue && otherOutTime != DateTime.MinValue)
                    return 1;
                else if (otherTime == DateTime.MinValue && thisTime != DateTime.MinValue &&
                        otherOutTime == DateTime.MinValue && thisOutTime != DateTime.MinValue)
                    return -1;

                //Dopuszczenie przypadku braku podana Intime, gdy puste jest odbicie o to samo czasie
                if (thisTime == DateTime.MinValue)
                    thisTime = thisOutTime;
                if (otherTime == DateTime.MinValue)
                    otherTime = otherOutTime;

                //Tylko jeden pusty
                if (thisTime == DateTime.MinValue && otherTime != DateTime.MinValue)
                    return 1;
                else if (otherTime == DateTime.MinValue && thisTime != DateTime.MinValue)
                    return -1;

                // Example: this record has no in time and an out time of 10:00; the other has
                // 09:00 in and 12:00 out. The empty-record check does not fire, because this
                // record has an out time. So it compares as 10:00 against 09:00 and sorts after.
                int compareTime = thisTime.CompareTo(otherTime);

                if (compareTime == 0)
                {
                    // On equal start times, a SecondaryDayMaster goes first. Otherwise the out
                    // times decide, and an unset out time (MinValue) sorts before any set one.
                    if (thisMaster != otherMaster)
                    {
                        if (thisMaster == WorktimesRecordType.SecondaryDayMaster)
                            return -1;
                        else if (otherMaster == WorktimesRecordType.SecondaryDayMaster)
                            return 1;
                    }

                    return thisOutTime.CompareTo(otherOutTime);
                }
                else
                    return compareTime;
            }
            else
            {
                // Different days are decided by date alone, because .Date drops the time of day
                // from startDay.
                return thisDay.CompareTo(otherDay);
            }
        }

    }

    /// <summary>
    /// A note on a user's day with review fields: whether it needs an admin review, whether it was
    /// reviewed, by which admin ids and when.
    /// </summary>
    [XmlRoot()]
    [DBTable()]
    public class WorktimeUserNote
    {
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute]
        [Property(Index = "IX_WorktimeUserNotes_UserId")]
        public int UserId { get; set; }

        [XmlAttribute]
        [Property(Index = "IX_WorktimeStartDay_startDay")]
        public DateTime startDay { get; set; }

        [XmlAttribute]
        [Property()]
        public DateTime LastChanged { get; set; }

        [XmlAttribute]
        [Property()]
        public WorktimeUserNoteTypes NoteType { get; set; }

        [XmlAttribute]
        [Property()]
        public bool NeedsAdminReview { get; set; }

        [XmlAttribute]
        [Property()]
        public bool IsAdminReviewed { get; set; }

        [XmlAttribute]
        [Property()]
        public int AdminId { get; set; }

        [XmlAttribute]
        [Property()]
        public int UserAdminId { get; set; }

        [XmlAttribute]
        [Property()]
        public DateTime AdminReviedOn { get; set; }

        /// <summary>
        /// Unlike the other members, it is an XML element, so its text sits in element content; the
        /// mapping gives it a length of 1024.
        /// </summary>
        [XmlElement]
        [Property(Length = 1024)]
        public string Note { get; set; }

        [XmlAttribute]
        [Property()]
        public Fentevo.FentevoLib.Definitions.UserDocumentTitle UserNoteType { get; set; }
    }
}
