using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Rest.Services.AddonModules.PresenceAnnounces;

namespace Fentevo.Rest
{
    /// <summary>
    /// Presence announce functions
    /// </summary>

    public partial class Access

  
    {
        #region Announce Presence


        /// <summary>
        /// Announce a presence
        /// </summary>
        /// <returns></returns>
        public AddonPresenceAnnounceResponse PresenceAnnounce(AddonPresenceAnnounceRequest request)
        {
            // One AddonPresenceAnnounceService per call, with the request passed on unchecked.
            // Unlike permits, every presence call takes the same request type.
            var service = new AddonPresenceAnnounceService();
            return service.PresenceAnnounce(request);
        }


        /// <summary>
        /// Cancel a presence
        /// </summary>
        /// <returns></returns>
        public AddonPresenceAnnounceResponse CancelPresenceAnnounce(AddonPresenceAnnounceRequest request)
        {
            // Cancelling uses the announce request, whereas permit cancelling takes a separate
            // process request.
            var service = new AddonPresenceAnnounceService();
            return service.CancelPresenceAnnounce(request);
        }


        /// <summary>
        /// Process an announced presence
        /// </summary>
        /// <returns></returns>
        public AddonPresenceAnnounceResponse ProcessPresenceAnnounce(AddonPresenceAnnounceRequest request)
        {
            // Approval goes through the same request type as the announce itself; only the service
            // method differs.
            var service = new AddonPresenceAnnounceService();
            return service.ProcessPresenceAnnounce(request);
        }



        /// <summary>
        /// Get the presence announce second addressee for third addresse addition
        /// </summary>
        /// <returns></returns>
        public AddonPresenceAnnounceResponse GetThirdAddresseesPresence(AddonPresenceAnnounceRequest request)
        {
            // Returns the second addressee of an announce so a third addressee can be added to it.
            var service = new AddonPresenceAnnounceService();
            return service.GetThirdAddresseesPresence(request);
        }


        /// <summary>
        /// Get the announced presences to be approved
        /// </summary>
        /// <returns></returns>
        public AddonPresenceAnnounceResponse GetPendingPresenceAnnounces(AddonPresenceAnnounceRequest request)
        {
            var service = new AddonPresenceAnnounceService();
            return service.GetPendingPresenceAnnounces(request);
        }


        /// <summary>
        /// Get the announced presences status
        /// </summary>
        /// <returns></returns>
        public AddonPresenceAnnounceResponse GetPresenceAnnounceStatus(AddonPresenceAnnounceRequest request)
        {
            var service = new AddonPresenceAnnounceService();
            return service.GetPresenceAnnounceStatus(request);
        }


        #endregion
    }
}
