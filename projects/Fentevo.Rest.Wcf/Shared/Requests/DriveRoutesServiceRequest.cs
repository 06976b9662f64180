/*
 * Data-contract request that describes a drive route: validity period, amount, public-transport
 * flag and route data. The two DateTime values are kept out of the contract and travel as strings
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.Requests
{
    [DataContract]
    public class DriveRoutesServiceRequest
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public int UserId { get; set; }
        [IgnoreDataMember]
        public DateTime ValidFrom { get; set; }
        /// <summary>
        /// Serialized under the name "ValidFrom". The getter writes the sortable "s" pattern
        /// (yyyy-MM-ddTHH:mm:ss, with no fraction or offset), and the setter reads it back through
        /// ValidFrom.
        /// </summary>
        [DataMember(Name = "ValidFrom")]
        public string ValidFromJSON
        {
            get
            {
                return ValidFrom.ToString("s");
            }
            set
            {
                // DateTime.Parse throws on a null or unparseable string, which fails
                // deserialization of the whole request.
                ValidFrom = DateTime.Parse(value);
            }
        }
        [IgnoreDataMember]
        public DateTime ValidTo { get; set; }
        /// <summary>
        /// Uses the same string round trip as ValidFromJSON, under the name "ValidTo".
        /// </summary>
        [DataMember(Name = "ValidTo")]
        public string ValidToJSON
        {
            get
            {
                return ValidTo.ToString("s");
            }
            set
            {
                ValidTo = DateTime.Parse(value);
            }
        }
        [DataMember]
        public decimal Amount { get; set; }
        [DataMember]
        public bool UsesPublicTransport { get; set; }
        [DataMember]
        public List<DriveRouteData> DriveRouteData { get; set; }
    }
}
