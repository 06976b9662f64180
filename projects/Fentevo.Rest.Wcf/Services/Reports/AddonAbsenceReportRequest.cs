/*
 * Describes, as XML, the filters and output settings for an absence report. XmlSerializer fills
 * each property from its matching attribute or element. Members left out of the XML keep their
 * defaults: the nullable dates and times stay null, and the ints and bools stay zero and false.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Domain.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Reports {
    [XmlRoot("addon_absence_request")]
  public class AddonAbsenceReportRequest {
    public AddonAbsenceReportRequest() {
      // Created here so the list is never null. XmlSerializer adds one entry for each repeated
      // filteraction element, and with none the list stays empty.
      FilterActions = new List<AnnounceStatus>();
    }

    [XmlAttribute("type")] public int ReportType { get; set; }
    [XmlAttribute("name")] public string DocumentName { get; set; }
    [XmlElement("outputformat")] public FileFormat OutputFormat { get; set; }
    [XmlElement("filteruser")] public string FilterUser { get; set; }
    [XmlElement("filterleavedays")] public int FilterLeaveDays { get; set; }
    [XmlElement("filterdaterequested")] public DateTime? FilterDateRequested { get; set; }
    [XmlElement("filterdatefrom")] public DateTime? FilterDateFrom { get; set; }
    [XmlElement("filterdateto")] public DateTime? FilterDateTo { get; set; }
    [XmlElement("filtertimefrom")] public int? FilterTimeFrom { get; set; }
    [XmlElement("filtertimeto")] public int? FilterTimeTo { get; set; }
    [XmlElement("filtertype")] public string FilterType { get; set; }
    [XmlElement("filtercomment")] public string FilterComment { get; set; }
    [XmlElement("filternotes")] public string FilterNotes { get; set; }
    [XmlElement("filterrecipients")] public string FilterRecipients { get; set; }
    [XmlElement("filteraction")] public List<AnnounceStatus> FilterActions { get; set; }
    [XmlElement("filterpuser")] public string FilterPUser { get; set; }
    /// <summary>
    /// A bare XmlElement takes the property name, so this and the members below are read from
    /// elements spelled exactly FilterRplUser, OrderBy and so on.
    /// </summary>
    [XmlElement] public string FilterRplUser { get; set; }
    [XmlElement] public bool OnlyUsersWithAnnounces { get; set; }
    [XmlElement] public bool OnlyConfirmedAnnounces { get; set; }
    [XmlElement] public string FilterDepartment { get; set; }
    [XmlElement] public string OrderBy { get; set; }
    [XmlElement] public bool Desc { get; set; }
    }
}
