/*
 * Reply listing user custom fields, each with a name, its values and whether it is selectable. The
 * reply uses status 0 for success and negative codes for an invalid session or missing rights.
 */
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.Users
{
  [DataContract]
  public class UsersServiceCustomFieldsResponse : ServiceResponseBase
  {
    public const int StatusSuccess = 0;
    public const int StatusInvalidSession = -1;
    public const int StatusInsufficientRights = -2;

    [DataMember]
    public List<UserCustomField> UserCustomFields { set; get; }
  }

  public class UserCustomField
  {
    public bool IsSelectable { set; get; }
    public string Name { set; get; }
    public List<string> Values { set; get; }

    public UserCustomField()
    {
      // Name and Values start non-empty-safe, so a new instance never holds nulls there.
      Name = string.Empty;
      Values = new List<string>();
    }
  }
}
