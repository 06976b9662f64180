/*
 * Wraps SensorData items as repeated lowercase sensordata elements under a SensorDatas root,
 * starting from an empty list.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
  [XmlRoot("SensorDatas")]
  public class SensorDatasWrapper
  {
    [XmlElement("sensordata")]
    public List<SensorData> listSensorDatas { get; set; }

    public SensorDatasWrapper()
    {
      listSensorDatas = new List<SensorData>();
    }
  }
}
