/*
 * XML envelope for SensorData records: a SensorDatas root with one sensordata element per item
 * directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SensorDatas")]
    public class SensorDatasWrapper
    {
        public SensorDatasWrapper()
        {
            listSensorDatas = new List<SensorData>();
        }

        [XmlElement("sensordata")]
        public List<SensorData> listSensorDatas { get; set; }
    }
}
