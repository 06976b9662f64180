/*
 * Responses for statistic calls. One carries a single statistic's main settings, and the other
 * lists statistics together with their calculation settings. Both constructors set Status 0 with
 * Message Success, and the negative constants give the failure codes a caller can set instead.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Statistics {
    [XmlRoot("statistics_response")]
  public class StatisticsServiceResponse : ServiceResponseBase, IServiceResponse {
    /// <summary>
    /// The same insufficient-rights case is -2 here and -1 in the list response.
    /// </summary>
    public const int InsufficientRights = -2; // NO RIGHTS
    public const int StatisticReferenced = -3;
    public const int StatisticCodeNotUnique = -4;
    public const int StatisticUserEditableNotAskHours = -5;

    public StatisticsServiceResponse() {
      Status = 0;
      Message = "Success";
    }

    /// <summary>
    /// Id is a string here, although the request's id is an int.
    /// </summary>
    [XmlAttribute("id")] public string Id { get; set; }
    [XmlAttribute("name")] public string Name { get; set; }
    [XmlAttribute("description")] public string Description { get; set; }
    [XmlAttribute("hourcountmode")] public StatHoursCountType HourCountMode { get; set; }
    [XmlElement("fixedhours")] public int FixedHours { get; set; }
    [XmlElement("printposition")] public int PrintPosition { get; set; }
    [XmlElement("addtostatid")] public int AddToStatistic { get; set; }
    [XmlElement("export")] public bool Export { get; set; }
    [XmlElement("copy")] public bool Copy { get; set; }
    [XmlElement("statcalctype")] public string StatCalcType { get; set; }
    }

    public class StatisticsListServiceResponse : ServiceResponseBase, IServiceResponse {
    public const int InsufficientRights = -1; // NO RIGHTS
    public StatisticsListServiceResponse() {
      Status = 0;
      Message = "Success";
    }
    /// <summary>
    /// The constructor creates neither list, so both stay null unless filled.
    /// </summary>
    [XmlElement("item")] public List<Statistic> Statistics { get; set; }
    [XmlElement("statcalcsettings")] public List<StatCalcSettings> StatCalcSettings { get; set; } // statistics calc settings
    }
}
