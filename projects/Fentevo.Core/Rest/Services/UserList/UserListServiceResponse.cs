/*
 * Response returning user lists, each as its own "userlist" element under the "userlist_response"
 * root; the list stays null until set.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.UserList
{
    [XmlRootAttribute("userlist_response")]
    public class UserListServiceResponse : ServiceResponseBase
    {
        [XmlElement("userlist")]
        public List<Domain.UserList> UserListList { get; set; }
    }
}
