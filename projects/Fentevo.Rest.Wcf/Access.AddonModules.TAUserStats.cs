using System.ServiceModel.Web;
using Fentevo.Rest.Services.AddonModules.TAUserStats;

namespace Fentevo.Rest
{
    /// <summary>
    /// Leave replacement functions
    /// </summary>

    public partial class Access

  
    {
        #region Get available leaves

        /// <summary>
        /// Get the leave replacements to be approved
        /// </summary>
        /// <returns></returns>
        public AddonLeaveAnnounceResponse GetLeaveReplacementRequests(AddonTAUserStatsRequest request)
        {
            // Reads with AddonTAUserStatsRequest but answers with the leave announce response
            // type.
            var service = new AddonTAUserStatsService();
            return service.GetLeaveReplacementRequests(request);
        }


        /// <summary>
        /// Process leave announce acceptance
        /// </summary>
        /// <returns></returns>
        public AddonLeaveAnnounceResponse ProcessLeaveReplacementAnnounce(AddonsProcessLeaveAnnounceRequest request)
        {
            // Acceptance uses its own request type, while both calls share one response type, so
            // callers parse both replies alike.
            var service = new AddonTAUserStatsService();
            return service.ProcessLeaveReplacementAnnounce(request);
        }


        #endregion
    }
}
