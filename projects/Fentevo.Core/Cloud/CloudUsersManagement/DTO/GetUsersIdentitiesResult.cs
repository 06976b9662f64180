/*
 * Result of an identities lookup: a response code that stays Undefined unless set, and a list that
 * starts empty rather than null.
 */
namespace Fentevo.Cloud.CloudUsersManagement.DTO;

public class GetUsersIdentitiesResult
{
    public Responses ResponseCode { get; set; } = Responses.Undefined;

    public List<CloudUserInfo> FentevoCloudIdentities { get; set; } =
        new List<CloudUserInfo>();

    public GetUsersIdentitiesResult()
    {
    }

    public GetUsersIdentitiesResult(Responses responseCode)
    {
        ResponseCode = responseCode;
    }
}
