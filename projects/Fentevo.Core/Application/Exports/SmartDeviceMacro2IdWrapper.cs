/*
 * XML envelope for SmartDeviceMacro2Id records: a SmartDeviceMacro2Ids root with one
 * SmartDeviceMacro2Id element per item directly beneath it. The list starts empty.
 */
using Fentevo.Domain;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Application.Exports
{
    [XmlRoot("SmartDeviceMacro2Ids")]
    public class SmartDeviceMacro2IdWrapper
    {
        public SmartDeviceMacro2IdWrapper()
        {
            listSmartDeviceMacro2Ids = new List<SmartDeviceMacro2Id>();
        }

        [XmlElement("SmartDeviceMacro2Id")]
        public List<SmartDeviceMacro2Id> listSmartDeviceMacro2Ids { get; set; }
    }
}
