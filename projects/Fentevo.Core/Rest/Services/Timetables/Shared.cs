/*
 * Declares the timetable service's request and response shapes. Most carry XmlSerializer
 * attributes; LcdLinesContentRequest is a data contract instead. TimetablesServiceRequest is the
 * central type, and its Intervals list holds further instances of the same class. So one request
 * element can carry a timetable together with nested interval definitions, each using whichever of
 * the many fields apply. The using aliases bring three enum types in from Fentevo.Domain.Timetable
 * so their short names resolve here.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Services.TA;
using TimetableType = Fentevo.Domain.Timetable.TimetableType;
using LunchCountModeType = Fentevo.Domain.Timetable.LunchCountModeType;
using DriveCountModeType = Fentevo.Domain.Timetable.DriveCountModeType;

namespace Fentevo.Rest.Services.Timetables
{
  [XmlRoot("keypadbuttonrequest")]
  public class KeypadButtonRequest
  {
    [XmlElement("id")]
    public int Id { get; set; }
    [XmlElement("keycode")]
    public int KeyCode { get; set; }
    [XmlElement("buttontext")]
    public string ButtonText { get; set; }
    /// <summary>
    /// Each item is its own KeypadButtonTexts element directly under keypadbuttonrequest, with no
    /// wrapping list element.
    /// </summary>
    [XmlElement]
    public List<KeypadButtonText> KeypadButtonTexts { get; set; }
  }

  /// <summary>
  /// Marked as a data contract, so DataContractSerializer sees only the DataMember below; no XML
  /// attributes are declared on this type.
  /// </summary>
  [DataContract]
  public class LcdLinesContentRequest
  {
    [DataMember]
    public LcdLinesContent LcdLinesContent { get; set; }
  }

  [XmlRoot("request")]
  public class TimetablesServiceRequest
  {
    /// <summary>
    /// Explicitly false, which is the bool default anyway, so a request without a confirmdelete
    /// element reads as false.
    /// </summary>
    public TimetablesServiceRequest()
    {
      this.ConfirmDelete = false;
    }

    [XmlElement("id")]
    public int Id { get; set; }

    [XmlElement("name")]
    public string Name { get; set; }

    [XmlElement("memo")]
    public string Memo { get; set; }

    [XmlElement("button")]
    public int Button { get; set; }

    /// <summary>
    /// Repeated interval elements sit directly under this one. Each is parsed as a full
    /// TimetablesServiceRequest, so an interval can itself hold interval elements, to any depth.
    /// </summary>
    [XmlElement("interval")]
    public List<TimetablesServiceRequest> Intervals { get; set; }

    [XmlElement("confirmdelete")]
    public bool ConfirmDelete { get; set; }

    [XmlElement("intervaltypeid")]
    public int IntervalTypeId { get; set; }

    [XmlElement("parent")]
    public int ParentId { get; set; }

    /// <summary>
    /// The element names start and stop differ from the property names StartMin and StopMin, so
    /// search the XML by the element names.
    /// </summary>
    [XmlElement("start")]
    public int StartMin { get; set; }

    [XmlElement("stop")]
    public int StopMin { get; set; }



    /// <summary>
    /// One flag per weekday, then holiday, restday and plusday flags, with exclusive variants for
    /// holiday and restday. Element names are spelled out, while the property names use short
    /// forms.
    /// </summary>
    [XmlElement("monday")]
    public bool ValidMon { get; set; }

    [XmlElement("tuesday")]
    public bool ValidTue { get; set; }

    [XmlElement("wednesday")]
    public bool ValidWed { get; set; }

    [XmlElement("thursday")]
    public bool ValidThu { get; set; }

    [XmlElement("friday")]
    public bool ValidFri { get; set; }

    [XmlElement("saturday")]
    public bool ValidSat { get; set; }

    [XmlElement("sunday")]
    public bool ValidSun { get; set; }

    [XmlElement("holiday")]
    public bool ValidHol { get; set; }

    [XmlElement("holidayexclusive")]
    public bool ValidHolEx { get; set; }

    [XmlElement("restday")]
    public bool ValidRes { get; set; }

    [XmlElement("restdayexclusive")]
    public bool ValidResEx { get; set; }

    [XmlElement("plusday")]
    public bool ValidPlu { get; set; }


    /// <summary>
    /// Carries no attribute but is public and read-write, so XmlSerializer still writes it as a
    /// SplitTime element.
    /// </summary>
    public bool SplitTime { get; set; }

    /// <summary>
    /// IsNullable makes a null travel as an element with xsi:nil="true" instead of being left out,
    /// and such an element reads back as null.
    /// </summary>
    [XmlElement(IsNullable = true)]
    public int? StatisticsGroupId { get; set; }

    /// <summary>
    /// Elements declared without a name take the property name as written, so their casing differs
    /// from the lower-case names around them.
    /// </summary>
    [XmlElement]
    public int StatisticIdCondition { get; set; }

    [XmlElement("statisticid")]
    public int StatisticId { get; set; }

    [XmlElement]
    public int TimetableId { get; set; }

    [XmlElement]
    public int RestBetweenConsecutiveWorkDays { get; set; }

    [XmlElement("ista")]
    public bool IsTA { get; set; }

    [XmlElement("startat")]
    public int StartAt { get; set; }

    /// <summary>
    /// Enum elements such as this one travel as member names; XML text naming no member makes
    /// deserialization throw.
    /// </summary>
    [XmlElement("startatmodifier")]
    public StartAtModifierType StartAtModifier { get; set; }

    [XmlElement("stopat")]
    public int StopAt { get; set; }

    [XmlElement("stopatmodifier")]
    public StopAtModifierType StopAtModifier { get; set; }

    [XmlElement("autofrom")]
    public int AutoFrom { get; set; }

    [XmlElement("autoto")]
    public int AutoTo { get; set; }

    [XmlElement("autofrommodifier")]
    public AutoFromModifierType AutoFromModifier { get; set; }

    [XmlElement("autotomodifier")]
    public AutoToModifierType AutoToModifier { get; set; }

    [XmlElement("maxduration")]
    public int MaxDuration { get; set; }

    [XmlElement("maxcount")]
    public int MaxCount { get; set; }

    [XmlElement("maxdurationmodifier")]
    public MaxDurationModifierType MaxDurationModifier { get; set; }

    [XmlElement("latenessinterval")]
    public int LatenessInterval { get; set; }

    [XmlElement("repeatlate")]
    public bool RepeatLate { get; set; }

    [XmlElement("alwayslate")]
    public bool AlwaysLate { get; set; }

    [XmlElement]
    public bool AllowLatenessCount { get; set; }

    [XmlElement("wopercent")]
    public float WoPercent { get; set; }

    [XmlElement]
    public WoPercentType WoPercentType { get; set; }

    [XmlElement]
    public int WoPercentStartCondition { get; set; }

    [XmlElement]
    public int WoPercentStopCondition { get; set; }

    [XmlElement]
    public int EntryStartCondition { get; set; }

    [XmlElement]
    public int EntryStopCondition { get; set; }

    [XmlElement]
    public int ExitStartCondition { get; set; }

    [XmlElement]
    public int ExitStopCondition { get; set; }

    [XmlElement("addentry")]
    public bool AddEntry { get; set; }

    [XmlElement("addexit")]
    public bool AddExit { get; set; }

    [XmlElement("addentryinterval")]
    public int AddEntryInterval { get; set; }

    [XmlElement("addexitinterval")]
    public int AddExitInterval { get; set; }

    [XmlElement("addentrytime")]
    public int AddEntryTime { get; set; }

    [XmlElement("addexittime")]
    public int AddExitTime { get; set; }

    [XmlElement("color")]
    public int Color { get; set; }

    [XmlElement("rgbcolor")]
    public string RgbColor { get; set; }

    /// <summary>
    /// Eight int elements, womo through woho; each reads as 0 when its element is absent.
    /// </summary>
    [XmlElement("womo")]
    public int WoMo { get; set; }

    [XmlElement("wotu")]
    public int WoTu { get; set; }

    [XmlElement("wowe")]
    public int WoWe { get; set; }

    [XmlElement("woth")]
    public int WoTh { get; set; }

    [XmlElement("wofr")]
    public int WoFr { get; set; }

    [XmlElement("wosa")]
    public int WoSa { get; set; }

    [XmlElement("wosu")]
    public int WoSu { get; set; }

    [XmlElement("woho")]
    public int WoHo { get; set; }

    [XmlElement("averageworkobligation")]
    public int AverageWorkObligation { get; set; }

    /// <summary>
    /// The property name CoutLeaveByHours stands as spelled, and the element is countleavebyhours,
    /// so renaming the property alone leaves the wire format unchanged.
    /// </summary>
    [XmlElement("countleavebyhours")]
    public bool CoutLeaveByHours { get; set; }

    [XmlElement("calendarid")]
    public int CalendarId { get; set; }

    [XmlElement("showsaldotext")]
    public bool ShowSaldoText { get; set; }

    [XmlElement("showsumtext")]
    public bool ShowSumText { get; set; }

    [XmlElement("showeventtext")]
    public bool ShowEventText { get; set; }

    [XmlElement]
    public bool ShowHourFundText { get; set; }

    [XmlElement("ismultiday")]
    public bool isMultiDay { get; set; }

    [XmlElement("nowostatid")]
    public int NoWOStatId { get; set; }

    [XmlElement("wo0ignorehd")]
    public bool Wo0IgnoreHd { get; set; }

    [XmlElement]
    public bool IgnoreWeekends { get; set; }

    /// <summary>
    /// LunchCountMode and DriveCountMode use the aliased Domain.Timetable enums and travel by
    /// member name.
    /// </summary>
    [XmlElement("lunchcountmode")]
    public LunchCountModeType LunchCountMode { get; set; }

    [XmlElement("drivecountmode")]
    public DriveCountModeType DriveCountMode { get; set; }

    [XmlElement("action")]
    public int Action { get; set; }

    [XmlElement]
    public int MacroId { get; set; }

    [XmlElement("permit")]
    public bool Permit { get; set; }

    /// <summary>
    /// Season dates are written as xs:dateTime text; an absent element leaves DateTime.MinValue.
    /// </summary>
    [XmlElement("seasonstartdate")]
    public System.DateTime SeasonStartDate { get; set; }

    [XmlElement("seasonenddate")]
    public System.DateTime SeasonEndDate { get; set; }

    [XmlElement]
    public int MinDaySumCondition { get; set; }

    [XmlElement]
    public int MaxDaySumCondition { get; set; }

    /// <summary>
    /// The older clients (020) name a lunch or reservation timetable by these flags when Type is None.
    /// </summary>
    [XmlElement]
    public bool isLunchTimetable { get; set; }

    [XmlElement]
    public bool isReservationTimetable { get; set; }

    [XmlElement]
    public TimetableType Type { get; set; }

    [XmlElement]
    public bool StrictMode { get; set; }

    [XmlElement]
    public int DayOffset { get; set; }

    [XmlElement]
    public bool AddEntryInsteadOfOverwrite { get; set; }

    [XmlElement]
    public bool CloseOpenInterval { get; set; }

    [XmlElement]
    public int LcdLinesContentId { get; set; }

    [XmlElement]
    public string Code { get; set; }

    [XmlElement]
    public bool AccessWhenNotReserved { get; set; }

    [XmlElement]
    public bool OvertimeAnnounce { get; set; }

    [XmlElement]
    public bool WorkSchedule { get; set; }
  }

  /// <summary>
  /// TimetableIntervals items repeat as intervalsposition elements directly under
  /// intervalsintimetable, with no wrapper.
  /// </summary>
  [XmlRoot("intervalsintimetable")]
  public class IntervalsInTimetable
  {
    [XmlElement("timetableid")]
    public int TimetableId { get; set; }
    [XmlElement("intervalsposition")]
    public List<TimetableInterval> TimetableIntervals { get; set; }
  }

  /// <summary>
  /// One type serves as both request and reply, holding repeated intervalsintimetable elements,
  /// each with its own timetableid.
  /// </summary>
  [XmlRoot("interval_position_request_response")]
  public class IntervalPositionRequestAndResponse
  {
    [XmlElement("intervalsintimetable")]
    public List<IntervalsInTimetable> IntervalsInTimetables { get; set; }
  }


  /// <summary>
  /// This constructor creates an empty Intervals list but does not touch Status or Message, unlike
  /// IntervalsListServiceResponse.
  /// </summary>
  public class IntervalsListLunchServiceResponse : ServiceResponseBase, IServiceResponse
  {
    public IntervalsListLunchServiceResponse() 
    {
      this.Intervals = new List<Domain.Interval>();
    }

    /// <summary>
    /// Having no XML attributes, this list is written by XmlSerializer as an Intervals wrapper with
    /// one Interval child per item.
    /// </summary>
    public List<Domain.Interval> Intervals { get; set; }
  }

  [XmlRoot("intervalsList_response")]
  public class IntervalsListServiceResponse : ServiceResponseBase, IServiceResponse
  {
    /// <summary>
    /// Sets Status 0 and "Success" but leaves Intervals null, in which case XmlSerializer writes no
    /// item elements.
    /// </summary>
    public IntervalsListServiceResponse()
    {
      this.Status = 0;
      this.Message = "Success";
    }
    /// <summary>
    /// Each interval is a repeated item element directly under intervalsList_response.
    /// </summary>
    [XmlElement("item")]
    public List<Domain.Interval> Intervals { get; set; }
  }
}
