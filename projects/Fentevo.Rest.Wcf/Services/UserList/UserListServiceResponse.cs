/*
 * XML response carrying user lists, each written as a repeated "userlist" element without a
 * wrapper.
 */
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.UserList
{
    [XmlRoot("userlist_response")]
    public class UserListServiceResponse : ServiceResponseBase
    {
        [XmlElement("userlist")]
        public List<Fentevo.Domain.UserList> UserListList { get; set; }
    }
}
