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
    /// skips them; it exchanges their text forms (DateFromJSON, ...) under their names instead.
    /// </summary>
    public DateTime DateFrom { get; set; }

    /// <summary>
    /// DateFrom on the WCF layer's (020) JSON wire: "DateFrom" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "DateFrom")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string DateFromJSON
    {
        get => DateFrom.ToString("s");
        set => DateFrom = DateTime.Parse(value);
    }

    public DateTime DateTo { get; set; }

    /// <summary>
    /// DateTo on the WCF layer's (020) JSON wire: "DateTo" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "DateTo")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string DateToJSON
    {
        get => DateTo.ToString("s");
        set => DateTo = DateTime.Parse(value);
    }

    [DataMember]
    public int StatisticId { get; set; }

    /// <summary>
    /// Action travels as its enum name through ActionJSON under System.Text.Json; a missing or
    /// invalid name throws on parse.
    /// </summary>
    [JsonIgnore]
    public AnnounceStatus Action { get; set; }

    /// <summary>
    /// ActionJSON is "Action" for both System.Text.Json and DataContract serialization.
    /// </summary>
    [JsonPropertyName("Action")]
    [DataMember(Name = "Action")]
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

    /// <summary>
    /// FilterDateRequested on the WCF layer's (020) JSON wire: "FilterDateRequested" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "FilterDateRequested")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string FilterDateRequestedJSON
    {
        get => FilterDateRequested?.ToString("s");
        set => FilterDateRequested = value == null ? (DateTime?)null : DateTime.Parse(value);
    }

    public DateTime? FilterDateFrom { get; set; }

    /// <summary>
    /// FilterDateFrom on the WCF layer's (020) JSON wire: "FilterDateFrom" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "FilterDateFrom")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string FilterDateFromJSON
    {
        get => FilterDateFrom?.ToString("s");
        set => FilterDateFrom = value == null ? (DateTime?)null : DateTime.Parse(value);
    }

    public DateTime? FilterDateTo { get; set; }

    /// <summary>
    /// FilterDateTo on the WCF layer's (020) JSON wire: "FilterDateTo" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "FilterDateTo")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string FilterDateToJSON
    {
        get => FilterDateTo?.ToString("s");
        set => FilterDateTo = value == null ? (DateTime?)null : DateTime.Parse(value);
    }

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
    [DataMember(Name = "FilterAction")]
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
