/*
 * XML body of a call that acts on one leave announce, named by LeaveAnnounceId. It carries an
 * AnnounceStatus action, notes, an optional absence confirmation and optional filter values.
 * Unlike the permit requests, it has no time filters and adds FilterRplUser.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats;

[XmlRoot("jam_process_leave_announce_request")]
public class AddonsProcessLeaveAnnounceRequest
{
    public AddonsProcessLeaveAnnounceRequest()
    {
        // Keeps the filter list non-null when no filteraction element is sent.
        FilterActions = new List<AnnounceStatus>();
    }

    /// <summary>
    /// The element is named Confirm, and its Action is read from an XML attribute. Confirm stays
    /// null when the element is absent.
    /// </summary>
    [XmlElement]
    public AddonAbsenceConfirmation Confirm { get; set; }

    [XmlElement("leaveannounceid")]
    public int LeaveAnnounceId { get; set; }

    [XmlElement("action")]
    public AnnounceStatus action { get; set; }

    [XmlElement("notes")]
    public string Notes { get; set; }

    [XmlElement("filterid")]
    public int? FilterId { get; set; }

    [XmlElement("filteruser")]
    public string FilterUser { get; set; }

    [XmlElement("filterdaterequested")]
    public DateTime? FilterDateRequested { get; set; }

    [XmlElement("filterdatefrom")]
    public DateTime? FilterDateFrom { get; set; }

    [XmlElement("filterdateto")]
    public DateTime? FilterDateTo { get; set; }

    [XmlElement("filtertype")]
    public string FilterType { get; set; }

    [XmlElement("filtercomment")]
    public string FilterComment { get; set; }

    [XmlElement("filternotes")]
    public string FilterNotes { get; set; }

    [XmlElement("filteraction")]
    public List<AnnounceStatus> FilterActions { get; set; }

    [XmlElement("filterpuser")]
    public string FilterPUser { get; set; }

    [XmlElement("filterrecipients")]
    public string FilterRecipients { get; set; }

    /// <summary>
    /// This XmlElement is unnamed, so the element is FilterRplUser as written, unlike the lowercase
    /// names above.
    /// </summary>
    [XmlElement]
    public string FilterRplUser { get; set; }
}
