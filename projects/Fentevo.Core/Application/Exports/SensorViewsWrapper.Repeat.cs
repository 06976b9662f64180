/*
 * XML envelope for SensorView records: a SensorViews root with one sensorview element per item
 * directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SensorViews")]
    public class SensorViewsWrapper
    {
        public SensorViewsWrapper()
        {
            listSensorView = new List<SensorView>();
        }

        [XmlElement("sensorview")]
        public List<SensorView> listSensorView { get; set; }
    }
}
