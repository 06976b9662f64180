/*
 * Base entity with an integer primary key and a soft-delete flag, serialized as XML attributes and
 * data-contract members; subclasses may switch on and override a load-time filter.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Castle.ActiveRecord;

namespace Fentevo.Domain
{
	[DataContract]		
    public class FentevoObject : IFentevoObject 
    {
	    public virtual bool OnLoadFilter()
	    {
	        return true;
	    }
	    
        [PrimaryKey]
        [XmlAttribute("id")]
        [DataMember]
        public int Id { get; set; }

        [XmlAttribute("deleted")]
        [DataMember]
        [Property(Default="0")]		
        public bool Deleted { get; set; }
        
        /// <summary>
        /// Excluded from both serializers; when true, Load caches the object only if OnLoadFilter
        /// returns true.
        /// </summary>
        [XmlIgnoreElement]
        [IgnoreDataMember]
        public bool EnableOnLoadFiltering = false;
    }
}
