using System.ServiceModel.Web;
using Fentevo.Rest.Services.AddonModules.Permits;

namespace Fentevo.Rest
{
    /// <summary>
    /// Permit announce functions
    /// </summary>

    public partial class Access

  
    {
        
        #region Announce permit


        /// <summary>
        /// Announce a permit
        /// </summary>
        /// <returns></returns>
        public AddonPermitsAnnounceResponse PermitAnnounce(AddonPermitAnnounceRequest request)
        {
            // A fresh service is built per call, so nothing is held between requests at this
            // level. The request goes on as received, including null.
            var service = new AddonPermitsService();
            return service.PermitAnnounce(request);
        }


        /// <summary>
        /// Cancel a permit
        /// </summary>
        /// <returns></returns>
        public AddonPermitsAnnounceResponse CancelPermitAnnounce(AddonProcessPermitRequest request)
        {
            // Cancelling takes the process request type, not the announce type used to create the
            // permit, so clients must send the processing shape here.
            var service = new AddonPermitsService();
            return service.CancelPermitAnnounce(request);
        }


        /// <summary>
        /// Get the announced permits status
        /// </summary>
        /// <returns></returns>
        public AddonPermitsAnnounceResponse GetPermitAnnounceStatus(AddonPermitAnnounceRequest request)
        {
            var service = new AddonPermitsService();
            return service.GetPermitAnnounceStatus(request);
        }


        /// <summary>
        /// Get the announced permits to be approved
        /// </summary>
        /// <returns></returns>
        public AddonPermitsAnnounceResponse GetPendingPermitAnnounces(AddonPermitAnnounceRequest request)
        {
            var service = new AddonPermitsService();
            return service.GetPendingPermitAnnounces(request);
        }

        /// <summary>
        /// Process an announced permit
        /// </summary>
        /// <returns></returns>
        public AddonPermitsAnnounceResponse ProcessPermitAnnounce(AddonProcessPermitRequest request)
        {
            // Shares its request type with cancelling; only the service method called tells the
            // two actions apart.
            var service = new AddonPermitsService();
            return service.ProcessPermitAnnounce(request);
        }

        /// <summary>
        /// Get the permit announce second addressee for third addressee addition
        /// </summary>
        /// <returns></returns>
        public AddonPermitsAnnounceResponse GetPermitThirdAddressees(AddonPermitAnnounceRequest request)
        {
            var service = new AddonPermitsService();
            return service.GetPermitThirdAddressees(request);
        }

        #endregion

       
    }
}
