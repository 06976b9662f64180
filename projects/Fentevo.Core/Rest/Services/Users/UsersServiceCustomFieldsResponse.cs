/*
 * Data-contract response listing user custom fields; only the insufficient-rights code is defined.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Fentevo.Rest.Services.Users
{
    [DataContract]
    public class UsersServiceCustomFieldsResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        public const int StatusInsufficientRights = -2;

        [DataMember]
        public List<UserCustomField> UserCustomFields { get; set; }
    }

    /// <summary>
    /// Without DataContract, the serializer writes all its public properties; the constructor keeps
    /// Name and Values non-null.
    /// </summary>
    public class UserCustomField
    {
        public bool IsSelectable { get; set; }
        public string Name { get; set; }
        public List<string> Values { get; set; }

        public UserCustomField()
        {
            Name = string.Empty;
            Values = new List<string>();
        }
    }
}
