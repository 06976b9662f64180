/*
 * Carries an interval edit as the ta_updateinterval_request element, on top of
 * TAEventsEditorRequestBase. It holds the user and date range, the interval's entry and exit
 * times, places and texts, HandTime and the counts, filters for batches over several users, daily
 * sums and nested ignore requests. Most fields are child elements, but the three is*Count flags
 * are attributes of the root element.
 */
using System;
using System.Collections.Generic;
using Fentevo.Rest.Shared.Requests;
using System.Xml.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Rest.Services.TA;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

[XmlRoot("ta_updateinterval_request")]
public class TAEventsEditorUpdateIntervalRequest : TAEventsEditorRequestBase
{
  public TAEventsEditorUpdateIntervalRequest()
  {
  }

  [XmlAttribute("foruserid")]
  public int ForUserId { get; set; }

  [XmlElement("datefrom")]
  public DateTime DateFrom { get; set; }

  [XmlElement("dateto")]
  public DateTime DateTo { get; set; }

  [XmlElement("worktimeid")]
  public int WorktimeId { get; set; }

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
  /// With XmlElement on a list, each id is a separate userid element directly under the root, with
  /// no wrapper.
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
  /// The count is a child element, while its isHandDriveCount flag is an attribute of the root;
  /// both lunch counts below follow the same split. A missing count reads as 0 and a missing flag
  /// as false.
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

  [XmlElement]
  public bool AddAutomaticInsertIntervals { get; set; }

  [XmlElement]
  public int TimetableId { get; set; }

  [XmlElement]
  public int UserDocumentId { get; set; }

  /// <summary>
  /// Wrapped in a TADailySums element whose children are named TADailySum by default.
  /// IgnoreEventRequests likewise wraps TAEventsEditorIgnoreRequest children, and each child gets a
  /// pre-created ChangeInfo from its constructor.
  /// </summary>
  [XmlArray]
  public List<TADailySum> TADailySums { get; set; }

  [XmlArray]
  public List< TAEventsEditorIgnoreRequest>  IgnoreEventRequests { get; set; }
}
