/*
 * Response listing MinimalUser entries for both XmlSerializer and data contract use; under XML the
 * users appear as repeated Users elements without a wrapper.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    [XmlRoot]
    [DataContract]
    public class LunchUsersResponse : ServiceResponseBase
    {
        public LunchUsersResponse()
        {
            Users = new List<MinimalUser>();
        }

        [XmlElement]
        [DataMember]
        public List<MinimalUser> Users { get; set; }
    }
}
