using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Trace
{
  [XmlRoot]
  public class TraceServiceResponse : ServiceResponseBase, IServiceResponse
  {
    #region Statuses

    /// <summary>
    /// Only -2 is defined here; other codes come from the base response.
    /// </summary>
    public const int StatusInsufficientRights = -2;

    #endregion

    /// <summary>
    /// Default element name is "ObjectTypes", repeated once per entry.
    /// </summary>
    [XmlElement]
    public List<string> ObjectTypes { get; set; }

    /// <summary>
    /// Lista traceMessage koje čine TraceMaster
    /// </summary>
    [XmlElement("tracemessage")]
    public List<TraceMessage> TraceMessages { get; set; }

    /// <summary>
    /// U self sadrzi objekat, a u toObj noviji objekat nakon izmjene
    /// </summary>
    [XmlElement("objectdiff")]
    public ObjectDiff ObjectDiff { get; set; }
  }
}
