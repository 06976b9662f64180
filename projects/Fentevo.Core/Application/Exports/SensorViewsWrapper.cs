/*
 * Wraps SensorView items as repeated lowercase sensorview elements under a SensorViews root,
 * starting from an empty list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("SensorViews")]
  public class SensorViewsWrapper
  {
    [XmlElement("sensorview")]
    public List<SensorView> listSensorView { get; set; }

    public SensorViewsWrapper()
    {
      listSensorView = new List<SensorView>();
    }
  }
}
