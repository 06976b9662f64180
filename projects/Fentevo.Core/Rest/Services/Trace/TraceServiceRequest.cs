using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Application.Services.DataTypes;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Trace
{
  /// <summary>
  /// DateFrom and DateTo lack DataMember; the data contract serializer carries them as text through
  /// DateFromJSON and DateToJSON.
  /// </summary>
  [DataContract]
  public class TraceServiceRequest
  {
    [DataMember]
    public int TraceMasterId { get; set; }

    [DataMember]
    public int Echo { get; set; }

    [DataMember]
    public int Offset { get; set; }

    [DataMember]
    public int Limit { get; set; }

    [DataMember]
    public TraceType Type { get; set; }

    [DataMember]
    public List<TraceAction> Action { get; set; }

    /// <summary>
    /// Null means no bound on that side of the range.
    /// </summary>
    public DateTime? DateFrom { get; set; }

    /// <summary>
    /// DateFrom on the WCF layer's (020) JSON wire: "DateFrom" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "DateFrom")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string DateFromJSON
    {
        get => DateFrom?.ToString("s");
        set => DateFrom = value == null ? (DateTime?)null : DateTime.Parse(value);
    }
    public DateTime? DateTo { get; set; }

    /// <summary>
    /// DateTo on the WCF layer's (020) JSON wire: "DateTo" as text ("s" form) for DataContractJsonSerializer.
    /// </summary>
    [DataMember(Name = "DateTo")]
    [System.Text.Json.Serialization.JsonIgnore]
    [System.Xml.Serialization.XmlIgnore]
    public string DateToJSON
    {
        get => DateTo?.ToString("s");
        set => DateTo = value == null ? (DateTime?)null : DateTime.Parse(value);
    }

    [DataMember]
    public List<int> AdminChanging { get; set; }

    [DataMember]
    public List<int> UserChanging { get; set; }

    /// <summary>
    /// Type of object can be just one ("User", "Access", "UserDetail ...).<br/>
    /// When searching for one objectId, list of objects should contain one object<br/>
    /// When searching for multiple objects list should contain the number of objects<br/>
    /// </summary>
    [DataMember]
    public List<TraceObjects> ChangedObjects { get; set; }

    [DataMember]
    public List<ServiceIds> Service { get; set; }

    [DataMember]
    public TraceFilters DatatableFilters { get; set; }
  }
  /// <summary>
  /// Not a DataContract, so every public property is serialized under its own name.
  /// </summary>
  public class TraceObjects
  {
    public string ObjectType { get; set; }
    public List<int> ObjectId { get; set; }
  }
}
