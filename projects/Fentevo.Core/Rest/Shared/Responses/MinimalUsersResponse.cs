/*
 * XML and data-contract reply carrying a list of users; the constructor starts the list empty, so
 * callers can add to it without a null check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.Responses
{
    [XmlRoot]
    [DataContract]
    public class MinimalUsersResponse : ServiceResponseBase
    {
        public MinimalUsersResponse()
        {
            this.Users = new List<MinimalUser>();
        }

        [XmlElement]
        [DataMember]
        public List<MinimalUser> Users { set; get; }
    }
}
