/*
 * Carries the XML body of a permit announce call under root jam_permit_announce_request: the
 * announcement values (user, third addressee, key code, time range, comment) and a set of optional
 * filter values. The nullable filter fields stay null when their element is absent, so a filter
 * that was not sent can be told apart from a zero or default value.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.Permits;

[XmlRoot("jam_permit_announce_request")]
public class AddonPermitAnnounceRequest
{
    public AddonPermitAnnounceRequest()
    {
        // Starts FilterActions as an empty list, so a body without any filteraction element still
        // yields a non-null list. XmlSerializer appends one item to this list for each
        // filteraction element it reads.
        FilterActions = new List<AnnounceStatus>();
    }

    [XmlElement("foruserid")]
    public int ForUserId { get; set; }

    [XmlElement("thirdaddresseeid")]
    public int ThirdAddresseeId { get; set; }

    [XmlElement("keycode")]
    public int KeyCode { get; set; }

    [XmlElement("timefrom")]
    public DateTime TimeFrom { get; set; }

    [XmlElement("timeto")]
    public DateTime TimeTo { get; set; }

    [XmlElement("comment")]
    public string Comment { get; set; }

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

    /// <summary>
    /// XmlElement on a list means repeated filteraction elements directly under the root, with no
    /// wrapper element.
    /// </summary>
    [XmlElement("filteraction")]
    public List<AnnounceStatus> FilterActions { get; set; }

    [XmlElement("filterpuser")]
    public string FilterPUser { get; set; }

    [XmlElement("filterrecipients")]
    public string FilterRecipients { get; set; }
}
