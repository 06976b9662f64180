/*
 * Response for the TA corrections module. It carries result data such as user lists, corrections
 * and e-mail outcome, plus module-specific negative status codes. The constructor creates empty
 * lists, so a freshly built response serializes them as empty arrays rather than null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections
{
    [DataContract]
    public class AddonTaCorrectionsResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Status codes for this module, numbered downward from -4. Responses report them through
        /// the base response's status handling.
        /// </summary>
        public const int InsufficientRights = -4;
        public const int ObjectNotFound = -5;
        public const int ArgumentOutOfRange = -6;
        public const int StatusNoAddresseeSelected = -7;
        public const int StatusTaCorrectionAlreadyExists = -8;
        public const int StatusTaCorrectionEventsInUse = -9;

        /// <summary>
        /// DataContractSerializer does not run constructors when it deserializes. The lists are
        /// only guaranteed non-null on instances created in code.
        /// </summary>
        public AddonTaCorrectionsResponse()
        {
            Users = new List<MinimalUser>();
            Addressees = new List<MinimalUser>();
            TaCorrections = new List<TaCorrection>();
        }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public bool SentEmail { get; set; }

        [DataMember]
        public string Recipients { get; set; }

        [DataMember]
        public int DaysInAdvance { get; set; }

        [DataMember]
        public List<MinimalUser> Users { get; set; }

        [DataMember]
        public List<MinimalUser> Addressees { get; set; }

        [DataMember]
        public List<TaCorrection> TaCorrections { get; set; }
    }
}
