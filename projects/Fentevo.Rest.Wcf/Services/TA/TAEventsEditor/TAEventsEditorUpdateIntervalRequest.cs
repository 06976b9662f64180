/*
 * Describes the XML request that updates time-attendance intervals in the events editor;
 * XmlSerializer reads it into the properties below. Besides the fields inherited from
 * TAEventsEditorRequestBase, it names the target user or users and a date range. It also names the
 * worktime, interval, statistic, timetable and user document involved, along with entry and exit
 * times, places, texts and error flags. Further switches limit which days are changed and how
 * manual entries are handled. A few values arrive as attributes on the root element and the rest
 * as child elements.
 */
using System;
using System.Collections.Generic;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Domain.TA;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor
{
    [XmlRoot("ta_updateinterval_request")]
    public class TAEventsEditorUpdateIntervalRequest : TAEventsEditorRequestBase
    {
        public TAEventsEditorUpdateIntervalRequest() : base() { }

        /// <summary>
        /// This value is read from an attribute of the root element, unlike most values here, which
        /// are child elements.
        /// </summary>
        [XmlAttribute("foruserid")]
        public int ForUserId { get; set; }
        /// <summary>
        /// Nothing sets defaults, so a missing element leaves DateTime.MinValue here, and missing
        /// numeric or boolean elements leave 0 or false.
        /// </summary>
        [XmlElement("datefrom")]
        public DateTime DateFrom { get; set; }
        [XmlElement("dateto")]
        public DateTime DateTo { get; set; }
        [XmlElement("worktimeid")]
        public int WorktimeId { get; set; }
        /// <summary>
        /// The XML tag is set explicitly, so renaming this lowercase-initial property, or the
        /// similar ones below, keeps the wire format unchanged.
        /// </summary>
        [XmlElement("startdate")]
        public DateTime startDate { get; set; }
        [XmlElement("entrytime")]
        public DateTime EntryTime { get; set; }
        [XmlElement("exittime")]
        public DateTime ExitTime { get; set; }
        [XmlElement("statid")]
        public int StatId { get; set; }
        [XmlElement("intervalid")]
        public int IntervalId { get; set; }
        [XmlElement("addlateness")]
        public bool AddLateness { get; set; }
        [XmlElement("handtime")]
        public int HandTime { get; set; }
        [XmlElement("addsecondarystatistic")]
        public bool AddSecondaryStatistic { get; set; }
        [XmlElement("entryplaceid")]
        public int EntryPlaceId { get; set; }
        [XmlElement("exitplaceid")]
        public int ExitPlaceId { get; set; }
        [XmlElement("entrytext")]
        public string EntryText { get; set; }
        [XmlElement("exittext")]
        public string ExitText { get; set; }
        [XmlElement("isentryerror")]
        public bool isEntryError { get; set; }
        [XmlElement("isexiterror")]
        public bool isExitError { get; set; }
        /// <summary>
        /// Each userid child element adds one id to this list with no wrapper element, so a request
        /// can repeat the tag to name several users.
        /// </summary>
        [XmlElement("userid")]
        public List<int> UserIds { get; set; }
        [XmlElement("onlyifworkobligation")]
        public bool onlyIfWorkObligation { get; set; }
        [XmlElement("onlyifnotholiday")]
        public bool onlyIfNotHoliday { get; set; }
        [XmlElement("onlyifnotweekend")]
        public bool onlyIfNotWeekend { get; set; }
        [XmlElement("skipmanual")]
        public bool skipManual { get; set; }
        [XmlElement("overwritemanual")]
        public bool overwriteManual { get; set; }
        [XmlElement("deletemanual")]
        public bool deleteManual { get; set; }
        [XmlElement("confirm")]
        public bool Confirm { get; set; }
        [XmlElement("confirmed")]
        public bool Confirmed { get; set; }
        /// <summary>
        /// Each hand count element is paired with a boolean root attribute that is read separately
        /// and stays false when the attribute is absent.
        /// </summary>
        [XmlElement("handdrivecount")]
        public int HandDriveCount { get; set; }
        [XmlAttribute("ishanddrivecount")]
        public bool isHandDriveCount { get; set; }
        [XmlElement("handlunchcount")]
        public int HandLunchCount { get; set; }
        [XmlAttribute("ishandlunchcount")]
        public bool isHandLunchCount { get; set; }
        [XmlElement("handlunch2count")]
        public int HandLunch2Count { get; set; }
        [XmlAttribute("ishandlunch2count")]
        public bool isHandLunch2Count { get; set; }
        [XmlElement("ismultipledays")]
        public bool IsMultipleDays { get; set; }
        [XmlElement("coverworkobligation")]
        public bool CoverWorkObligation { get; set; }
        /// <summary>
        /// Without a name, the tag is the property name with its exact casing, here
        /// AddAutomaticInsertIntervals, unlike the lowercase tags above.
        /// </summary>
        [XmlElement]
        public bool AddAutomaticInsertIntervals { get; set; }
        [XmlElement]
        public int TimetableId { get; set; }
        [XmlElement]
        public int UserDocumentId { get; set; }
        /// <summary>
        /// XmlArray expects a TADailySums wrapper element that holds one element per item, each
        /// named after its type.
        /// </summary>
        [XmlArray]
        public List<TADailySum> TADailySums { get; set; }
        [XmlArray]
        public List<TAEventsEditorIgnoreRequest> IgnoreEventRequests { get; set; }
    }
}
