/*
 * A single timestamped float reading of one measuring quantity, tied to a place and a variable by
 * id, exposed through XmlSerializer, data contracts and the mapper. The place name is computed
 * from the place collection on every read and is never stored.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using System.Runtime.Serialization;
using PelmeRia;  

namespace Fentevo.Domain
{
    /// <summary>
    /// One sensor reading. It does not derive from FentevoObject, so it declares its own primary
    /// key, and it is exposed to data-contract serializers as well.
    /// </summary>
    [XmlRoot("sensordata")]
    [DataContract]
    [DBTable]    
    public class SensorData
    {
        [DataMember]
        [XmlAttribute]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property(Default = "0", Index = "IX_SensorData_Place", ForeignKey = typeof(Place))]
        public int ConnectedPlaceId { get; set; }

        [XmlAttribute]
        [DataMember]
        public string ConnectedPlaceName
        {
            get
            {
                // Ids of zero or below give an empty name without a lookup; for example the column
                // default of 0 yields an empty name.
                if (ConnectedPlaceId > 0)
                    return FentevoObjectCollection<Place>.Get(ConnectedPlaceId).GetFullName();
                else
                    return "";
            }
            // XmlSerializer only writes public properties that have a setter, so this empty setter
            // lets the computed name appear in XML, and any value assigned to it is dropped.
            set { }
        }

        /// <summary>
        /// This member and the ones below have no XmlAttribute, so XmlSerializer writes them as
        /// child elements, unlike Id and the place fields.
        /// </summary>
        [Property]
        [DataMember]
        public MeasuringQuantities MeasuringQuantity { get; set; }

        [Property(Index = "IX_SensorData_Timestamp")]
        [DataMember]
        public DateTime Timestamp { get; set; }

        [Property]
        [DataMember]
        public float Value { get; set; }

        [Property]
        [DataMember]
        public bool IsInterval { get; set; } = false;

        /// <summary>
        /// Stays at DateTime.MinValue unless set, which matches IsInterval starting false.
        /// </summary>
        [Property]
        [DataMember]
        public DateTime IntervalEnd { get; set; } = DateTime.MinValue;

        [DataMember]
        [Property(Default = "0", Index = "IX_SensorData_VariableId", ForeignKey = typeof(Shared.SmartVariable))]
        public int VariableId { get; set; }
    }
}
