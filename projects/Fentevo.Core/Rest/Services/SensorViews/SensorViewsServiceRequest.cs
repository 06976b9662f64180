/*
 * Defines the XML request that sends a set of sensor views, tagged with an `id` attribute.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.SensorViews
{
  [XmlRoot]
  public class SensorViewsServiceRequest
  {
    [XmlAttribute("id")]
    public int Id { get; set; }


    /// <summary>
    /// Each `SensorView` is written as a repeated sibling element, with no element wrapping the
    /// list.
    /// </summary>
    [XmlElement("SensorView")]
    public List<SensorView> SensorViews { get; set; }
  }
}
