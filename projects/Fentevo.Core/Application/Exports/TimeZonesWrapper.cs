using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;
using TimeZone = Fentevo.Domain.TimeZone;

namespace Fentevo.Application.Exports
{
  /// <summary>
  /// TimeZone here resolves through the Fentevo.Domain using, written timezone under TimeZones.
  /// </summary>
  [System.Xml.Serialization.XmlRoot("TimeZones")]
  public class TimeZonesWrapper
  {
    [XmlElement("timezone")]
    public List<TimeZone> listTimeZones { get; set; }

    public TimeZonesWrapper()
    {
      listTimeZones = new List<TimeZone>();
    }
  }
}
