using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Shared.Cloud
{
    public class GetPublicKeyResponse : ServiceResponseBase
    {
        /// <summary>
        /// Negative statuses mark failures; these two extend the codes in ServiceResponseBase and
        /// must not collide with them.
        /// </summary>
        public const int ReadingCloudResponseFailed = -4;       // Failed to read response from Fentevo Cloud
        public const int CloudResponseFailed = -5;              // Response from Fentevo Cloud is not ok

        public string PublicKey { get; set; } = string.Empty;
		public FentevoApplications Application { get; set; } = FentevoApplications.Unknown;
    }

}
