/*
 * XML envelope for SmartDeviceControl records: a SmartDeviceControls root with one
 * smartDeviceControl element per item directly beneath it. The list starts empty, never null.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SmartDeviceControls")]
    public class SmartDeviceControlWrapper
    {
        public SmartDeviceControlWrapper()
        {
            listSmartDeviceControls = new List<SmartDeviceControl>();
        }

        [XmlElement("smartDeviceControl")]
        public List<SmartDeviceControl> listSmartDeviceControls { get; set; }
    }
}
