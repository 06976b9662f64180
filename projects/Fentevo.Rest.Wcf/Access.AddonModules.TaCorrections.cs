using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Rest.Services.AddonModules.TaCorrections;

namespace Fentevo.Rest
{
    /// <summary>
    /// Work presence data correction signature
    /// </summary>

    public partial class Access
        
    {
        #region Work presence Correction

        /// <summary>
        /// Retrieve Users
        /// </summary>
        /// <returns></returns>
        public AddonTaCorrectionsResponse GetUsers(AddonTaCorrectionsRequest request)
        {
            // A new AddonTaCorrectionsService serves each call, and the request goes on without
            // checks.
            var service = new AddonTaCorrectionsService();
            return service.GetUsers(request);
        }

        /// <summary>
        /// Retrieve list of addressees for the presence data correction request
        /// </summary>
        /// <returns></returns>
        public AddonTaCorrectionsResponse GetAddressees(AddonTaCorrectionsRequest request)
        {
            var service = new AddonTaCorrectionsService();
            return service.GetAddressees(request);
        }        

        /// <summary>
        /// Get the status of all requests
        /// </summary>
        /// <returns></returns>
        public AddonTaCorrectionsResponse GetStatus(AddonTaCorrectionsRequest request)
        {
            // The status of all requests is asked for with the same request type used to file one.
            var service = new AddonTaCorrectionsService();
            return service.GetStatus(request);
        }

        /// <summary>
        /// Get the pending requests
        /// </summary>
        /// <returns></returns>
        public AddonTaCorrectionsResponse GetPending(TaCorrectionFilters filters)
        {
            // The only call here that takes TaCorrectionFilters instead of the shared request
            // type.
            var service = new AddonTaCorrectionsService();
            return service.GetPending(filters);
        }

        /// <summary>
        /// Request correction
        /// </summary>
        /// <returns></returns>
        public AddonTaCorrectionsResponse Request(AddonTaCorrectionsRequest request)
        {
            // Request and Process share one request type; the service method chosen decides
            // whether a correction is filed or decided.
            var service = new AddonTaCorrectionsService();
            return service.Request(request);
        }

        /// <summary>
        /// Process correction
        /// </summary>
        /// <returns></returns>
        public AddonTaCorrectionsResponse Process(AddonTaCorrectionsRequest request)
        {
            var service = new AddonTaCorrectionsService();
            return service.Process(request);
        }        

        #endregion
    }
}
