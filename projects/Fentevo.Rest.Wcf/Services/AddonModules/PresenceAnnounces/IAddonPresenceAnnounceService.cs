using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
    /// <summary>
    /// Unlike the permits contract, these operations take and return JSON bodies through the
    /// default serializer. All of them share one request type and one response type.
    /// </summary>
    [ServiceContract]
    interface IAddonPresenceAnnounceService
    {
        /// <summary>
        /// Announces a Presence Announcement, using a default Access Map.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Addon/PresenceAnnounce/PresenceAnnounce", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        AddonPresenceAnnounceResponse PresenceAnnounce(AddonPresenceAnnounceRequest request);

        /// <summary>
        /// Cancels a pending presence announce.
        /// </summary>
        /// <returns>Service response object.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Addon/PresenceAnnounce/CancelPresenceAnnounce", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        AddonPresenceAnnounceResponse CancelPresenceAnnounce(AddonPresenceAnnounceRequest request);

        /// <summary>
        /// Processes a permit ("accept" or "reject<br/>).
        /// </summary>
        /// <param name="request">Service request object, containing the parameters to be executed: permit ID and command</param>
        /// <returns>Service response object.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Addon/PresenceAnnounce/ProcessPresenceAnnounce", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        AddonPresenceAnnounceResponse ProcessPresenceAnnounce(AddonPresenceAnnounceRequest request);

        /// <summary>
        /// Returns all third addressees attending the PresenceAnnounce with the given Id.
        /// </summary>
        /// <returns></returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Addon/PresenceAnnounce/GetThirdAddresseesPresence", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        AddonPresenceAnnounceResponse GetThirdAddresseesPresence(AddonPresenceAnnounceRequest request);

        /// <summary>
        /// Returns all presence announcements for the given access map.
        /// </summary>
        /// <returns>A list of pending announcements</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Addon/PresenceAnnounce/GetPendingPresenceAnnounces", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        AddonPresenceAnnounceResponse GetPendingPresenceAnnounces(AddonPresenceAnnounceRequest request);

        /// <summary>
        /// Checks the status of the given Presence Announcement.
        /// </summary>
        /// <returns>Service response object.</returns>
        [OperationContract(Action = "POST"), WebInvoke(UriTemplate = "/Addon/PresenceAnnounce/PresenceAnnounceStatus", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        AddonPresenceAnnounceResponse GetPresenceAnnounceStatus(AddonPresenceAnnounceRequest request);
    }
}
