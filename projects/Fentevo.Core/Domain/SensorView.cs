/*
 * Stores where one measuring quantity is shown for a place, at an X and Y position, with every
 * property written as an XML attribute named after its C# property.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using PelmeRia;      


namespace Fentevo.Domain
{
    [XmlRoot("sensorview")]
    [DBTable]
    public class SensorView : FentevoObject
    {
		[XmlAttribute]
        [Property]
        public MeasuringQuantities TableName { get; set;}

        [XmlAttribute]
        [Property]
        public int PlaceId { get; set;}

        [XmlAttribute]
        [Property]
        public int X { get; set;}

        [XmlAttribute]
        [Property]
        public int Y { get; set;}
    }
}
