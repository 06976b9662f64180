/*
 * Empty request type with only a parameterless constructor and no members.
 */
namespace Fentevo.Rest.Shared.Requests
{
    public class PhoneCallServiceRequest
    {
        public PhoneCallServiceRequest()
        {
        }
    }
}
