/*
 * Declares the XML endpoints for the TA user statistics addon: reading statistics, absence days
 * and the user list, and a leave-announce workflow of filing, cancelling, checking status, listing
 * pending items and processing them, with the same for replacement requests. Every operation
 * carries XmlSerializerFormat and a WebInvoke with no format set, so bodies are XML that
 * XmlSerializer shapes from public fields and read/write properties rather than from data-contract
 * members. Most operations take AddonTAUserStatsRequest; the cancelling and processing calls take
 * AddonsProcessLeaveAnnounceRequest instead.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.Rest.Services.Users;

namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{
    [ServiceContract]
    interface IAddonTAUserStatsService
    {
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/gettauserstats")]
        AddonTAUserStatsResponse GetTAUserStats(AddonTAUserStatsRequest request);

        /// <summary>
        /// Takes no body and answers with the shared users response type from the Users service
        /// namespace.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/gettauserlist")]
        UsersServiceResponse GetTAUserList();

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/leaveannounce")]
        AddonLeaveAnnounceResponse LeaveAnnounce(AddonTAUserStatsRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/cancelleaveannounce")]
        AddonLeaveAnnounceResponse CancelLeaveAnnounce(AddonsProcessLeaveAnnounceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/leaveannouncestatus")]
        AddonLeaveAnnounceResponse GetLeaveAnnounceStatus(AddonTAUserStatsRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/getpendingleaveannounces")]
        AddonLeaveAnnounceResponse GetPendingLeaveAnnounces(AddonTAUserStatsRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/getabsenceandpremitannounces")]
        AddonTAUserStatsResponse GetAbsenceAndPremitAnnounces(AddonTAUserStatsRequest request);

        /// <summary>
        /// The method name is plural while the route is processleaveannounce; callers reach it by
        /// the route string, not by the method name.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/processleaveannounce")]
        AddonLeaveAnnounceResponse ProcessLeaveAnnounces(AddonsProcessLeaveAnnounceRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/getthirdaddressees")]
        AddonLeaveAnnounceResponse GetThirdAddressees(AddonTAUserStatsRequest request);

        /// <summary>
        /// This route sits under /addons/tausers/ rather than /addons/tauserstats/ like its
        /// neighbours, and clients must call it by that path as written.
        /// </summary>
        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tausers/getabsencedays")]
        AddonAbsenceDaysResponse GetAbsenceDays(AddonTAUserStatsRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/getleavereplacementrequests")]
        AddonLeaveAnnounceResponse GetLeaveReplacementRequests(AddonTAUserStatsRequest request);

        [XmlSerializerFormat]
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/addons/tauserstats/processleavereplacementannounce")]
        AddonLeaveAnnounceResponse ProcessLeaveReplacementAnnounce(AddonsProcessLeaveAnnounceRequest request);
    }
}
