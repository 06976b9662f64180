using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AddonModules.Permits
{
    /// <summary>
    /// All operations use XmlSerializerFormat. Cancel and process take AddonProcessPermitRequest,
    /// while the other operations take AddonPermitAnnounceRequest.
    /// </summary>
    [ServiceContract]
    interface IAddonPermitsService
    {
        /// <summary>
        /// Announces a permit announcement, using the default Access Map (i.e. PA no. 1)
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/permits/permitannounce")]
        AddonPermitsAnnounceResponse PermitAnnounce(AddonPermitAnnounceRequest request);

        /// <summary>
        /// Cancels a pending permit announce.
        /// </summary>
        /// <param name="request">Service request object, containing the parameters to be executed: permit announce ID</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/permits/cancelpermitannounce")]
        AddonPermitsAnnounceResponse CancelPermitAnnounce(AddonProcessPermitRequest request);

        /// <summary>
        /// Returns the status of a single Permit Announce
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/permits/permitsannouncestatus")]
        AddonPermitsAnnounceResponse GetPermitAnnounceStatus(AddonPermitAnnounceRequest request);

        /// <summary>
        /// Returns all Permit Announces for a given access map, which are still pending.
        /// </summary>
        /// <returns>A list of pending permits</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/permits/getpendingpermitsannounces")]
        AddonPermitsAnnounceResponse GetPendingPermitAnnounces(AddonPermitAnnounceRequest request);

        /// <summary>
        /// Processes a permit ("accept" or "reject<br/>).
        /// </summary>
        /// <param name="request">Service request object, containing the parameters to be executed: permit ID and command</param>
        /// <returns>Service response object.</returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/permits/processpermitannounce")]
        AddonPermitsAnnounceResponse ProcessPermitAnnounce(AddonProcessPermitRequest request);

        /// <summary>
        /// Returns the third addressees who were addressed to by a given permit
        /// </summary>
        /// <returns></returns>
        [XmlSerializerFormat, OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/addons/permits/getpermitthirdaddressees")]
        AddonPermitsAnnounceResponse GetPermitThirdAddressees(AddonPermitAnnounceRequest request);
    }
}
