/*
 * Carries the XML body of a call that acts on one permit announce, named by PermitAnnounceId, with
 * an AnnounceStatus action and notes. It also carries the same optional filter values as
 * AddonPermitAnnounceRequest.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.Permits;

[XmlRoot("jam_process_permit_request")]
public class AddonProcessPermitRequest
{
    public AddonProcessPermitRequest()
    {
        // Keeps the filter list non-null even when no filteraction element arrives.
        FilterActions = new List<AnnounceStatus>();
    }

    [XmlElement("permitannounceid")]
    public int PermitAnnounceId { get; set; }

    /// <summary>
    /// The action element must hold an AnnounceStatus member name, because XmlSerializer throws on
    /// an unknown name and the whole body fails to deserialize.
    /// </summary>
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

    /// <summary>
    /// FilterTimeFrom and FilterTimeTo are plain integers, not times, and are null when their
    /// elements are absent.
    /// </summary>
    [XmlElement("filtertimefrom")]
    public int? FilterTimeFrom { get; set; }

    [XmlElement("filtertimeto")]
    public int? FilterTimeTo { get; set; }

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
}
