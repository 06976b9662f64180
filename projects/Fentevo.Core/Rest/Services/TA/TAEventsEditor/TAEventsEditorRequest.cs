using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

/// <summary>
/// With the data contract serializer only ForUserId, and DateFrom and DateTo as text (DateFromJSON,
/// DateToJSON), travel; every other field travels only through XML.
/// </summary>
[XmlRoot("ta_tauser_stats_request")]
[DataContract]
public class TAEventsEditorRequest
{
  public TAEventsEditorRequest()
  {
  }

  [DataMember]
  [XmlAttribute("foruserid")]
  public int ForUserId{ get; set; }

  [XmlElement("datefrom")]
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

  [XmlElement("dateto")]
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

  /// <summary>
  /// Serialized as repeated WorktimeId elements; null or empty sends none.
  /// </summary>
  [XmlElement]
  public List<int> WorktimeId { get; set; }

  [XmlElement]
  public string Reason { get; set; }

  [XmlElement]
  public decimal TravelCost { get; set; }

  [XmlElement]
  public DateTime DateOfOrder { get; set; }

  [XmlElement]
  public WorktimeUserNote WorktimeUserNote { get; set; }
}
