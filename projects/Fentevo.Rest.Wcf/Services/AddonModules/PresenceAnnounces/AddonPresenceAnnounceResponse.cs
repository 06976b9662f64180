/*
 * Carries the outcome of presence-announce service calls back to the caller, extending the shared
 * response base with outcome codes, mail details and the user, announce and statistic lists a call
 * may fill.
 */
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Web;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces
{
    [DataContract]
    public class AddonPresenceAnnounceResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// The positive codes here are non-failure outcomes and the negative ones are failures. The
        /// values 0 and -1 to -3 are not defined in this class.
        /// </summary>
        public const int StatusConfirmation = 1;
        public const int StatusLunchesInPeriod = 2;
        public const int StatusInvalidModuleLicense = -4;
        public const int StatusInvalidPresenceAnnounceId = -5;
        public const int StatusUserNotExist = -6;
        public const int StatusUserNotManager = -7;
        public const int StatusNoAddresseeSelected = -8;
        public const int StatusUserNotThirdAddressee = -9;
        public const int StatusInvalidStatistic = -10;
        public const int StatusInvalidPresencePeriod = -11;
        public const int StatusDailyStatAlreadyPresent = -12;
        public const int StatusInvalidProcessingAction = -13;
        public const int StatusAlreadyProcessed = -14;

        /// <summary>
        /// All four lists start empty, so a response built in code serializes empty arrays instead
        /// of null when a call fills only some of them.
        /// </summary>
        public AddonPresenceAnnounceResponse()
        {
            PresenceUsers = new List<MinimalUser>();
            PresenceAnnounceAddressees = new List<MinimalUser>();
            PresenceAnnounces = new List<PresenceAnnounce>();
            Statistics = new List<Statistic>();
        }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public bool SentEmail { get; set; }

        [DataMember]
        public string Recipient { get; set; }

        /// <summary>
        /// Plain count with no unit conversion. Zero is a valid value and is also what an unset
        /// response carries.
        /// </summary>
        [DataMember]
        public int DaysInAdvance { get; set; }

        [DataMember]
        public List<MinimalUser> PresenceUsers { get; set; }

        [DataMember]
        public List<MinimalUser> PresenceAnnounceAddressees { get; set; }

        [DataMember]
        public List<PresenceAnnounce> PresenceAnnounces { get; set; }

        [DataMember]
        public List<Statistic> Statistics { get; set; }
    }
}
