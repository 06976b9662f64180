using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain.TA;
using Fentevo.Rest.Services.AddonModules.TAUserStats;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces;

[DataContract]
public class AddonPresenceAnnounceRequest
{
    public AddonPresenceAnnounceRequest()
    {
        FilterActions = new List<AnnounceStatus>();
    }

    [DataMember]
    public int ForUserId { get; set; }

    [DataMember]
    public string Notes { get; set; }

    [DataMember]
    public string Comment { get; set; }

    [DataMember]
    public int PresenceAnnounceId { get; set; }

    [DataMember]
    public int ThirdAddresseeId { get; set; }

    /// <summary>
    /// DateFrom, DateTo and the date filters carry no DataMember, so DataContract serialization
    /// skips them; only serializers that ignore that contract see them.
    /// </summary>
    public DateTime DateFrom { get; set; }

    public DateTime DateTo { get; set; }

    [DataMember]
    public int StatisticId { get; set; }

    /// <summary>
    /// Action travels as its enum name through ActionJSON under System.Text.Json; a missing or
    /// invalid name throws on parse.
    /// </summary>
    [JsonIgnore]
    public AnnounceStatus Action { get; set; }

    /// <summary>
    /// ActionJSON carries no DataMember, so it is only exchanged by System.Text.Json, not
    /// DataContract serialization.
    /// </summary>
    [JsonPropertyName("Action")]
    public string ActionJSON
    {
        get => Action.ToString();
        set => Action = (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), value);
    }

    [DataMember]
    public AddonAbsenceConfirmation Confirm { get; set; }

    [DataMember]
    public int? FilterId { get; set; }

    [DataMember]
    public string FilterUser { get; set; }

    public DateTime? FilterDateRequested { get; set; }

    public DateTime? FilterDateFrom { get; set; }

    public DateTime? FilterDateTo { get; set; }

    [DataMember]
    public string FilterType { get; set; }

    [DataMember]
    public string FilterComment { get; set; }

    [DataMember]
    public string FilterNotes { get; set; }

    [JsonIgnore]
    public List<AnnounceStatus> FilterActions { get; set; }

    /// <summary>
    /// Exposed as "FilterAction" (singular) while the property is plural; clients must use the JSON
    /// name.
    /// </summary>
    [JsonPropertyName("FilterAction")]
    public List<string> FilterActionJSON
    {
        get => FilterActions.Select(a => a.ToString()).ToList();
        // A null list throws here, and any unknown status name aborts the whole filter.
        set => FilterActions = value.Select(a => (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), a)).ToList();
    }

    [DataMember]
    public string FilterPUser { get; set; }

    [DataMember]
    public string FilterRecipients { get; set; }
}
