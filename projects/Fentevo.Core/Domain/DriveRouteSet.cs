/*
 * Route set record for a user, written both as XML and through DataContract serialization.
 */
using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Runtime.Serialization;

namespace Fentevo.Domain
{
    /// <summary>
    /// Route set for a user. Not a FentevoObject, so it declares its own primary key.
    /// </summary>
    [XmlRoot]
    [DBTable]
    [DataContract]
    public class DriveRouteSet
    {
        [XmlAttribute]
        [DataMember]
        [PrimaryKey]
        public int Id { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public String Name { get; set; }

        /// <summary>
        /// BelongsTo names the User type, so the mapper treats this int as a reference to a user
        /// row.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        [Property(BelongsTo = "Fentevo.Domain.User")]
        public int UserId { get; set; }

        /// <summary>
        /// ValidFrom has no DataMember, so data contract serialization leaves it out while XML
        /// keeps it.
        /// </summary>
        [XmlAttribute]
        [Property]
        public DateTime ValidFrom { get; set; }

        /// <summary>
        /// RouteType and RouteStatus both default to 0 in their column definitions.
        /// </summary>
        [XmlAttribute]
        [DataMember]
        [Property(Default = "0")]
        public DriveRouteTypes RouteType { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property(Default = "0")]
        public DriveRouteStatuses RouteStatus { get; set; }

        [XmlAttribute]
        [DataMember]
        [Property]
        public Boolean UsesPublicTransport { get; set; }
    }
}
