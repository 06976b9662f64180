using Fentevo.Domain.TA;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.TA.TAEventsEditor;

/// <summary>
/// Only ForUserId is a DataMember; with the data contract serializer every other field is dropped,
/// and they travel only through XML.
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

  [XmlElement("dateto")]
  public DateTime DateTo { get; set; }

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
