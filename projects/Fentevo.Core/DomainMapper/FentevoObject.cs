/*
 * Base type for cached business objects, giving each an integer Id key and a Deleted flag that
 * FentevoObjectCollection uses for soft deletion.
 */
namespace Fentevo.DomainMapper
{
    using System.Xml.Serialization;
    using System.Runtime.Serialization;
    using System.Text.Json.Serialization;


    [DataContract]
    public class FentevoObject : IFentevoObject
    {
        [JsonIgnore]
        [XmlIgnore]
        public bool EnableOnLoadFiltering = false;

        public FentevoObject()
        { }

        // used on AddObject method of FentevoObjectCollection only if EnableOnLoadFiltering=true
        public virtual bool OnLoadFilter()
        {
            return true;
        }

        /// <summary>
        /// An Id of 0 makes Save insert rather than update.
        /// </summary>
        [PrimaryKey()]
        [XmlAttribute("id")]
        [DataMember]
        public int Id { get; set; }
        [XmlAttribute("deleted")]
        [DataMember]
        [Property(Default="0")]
        public bool Deleted { get; set; }
    }
}
