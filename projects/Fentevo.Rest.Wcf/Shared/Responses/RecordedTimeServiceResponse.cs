using System.Collections.Generic;
using System.ServiceModel;
using Fentevo.Domain.AddonReservations;
using Fentevo.Domain;
using Fentevo.Domain.Crm;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// StatusInvalidLicense here is -2 and hides the base value -3, which in this type means
    /// StatusNoRight.
    /// </summary>
    public class RecordedTimeServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// No license rights
        /// </summary>
        public const int StatusInvalidLicense = -2;
        /// <summary>
        /// Current user do not have rights for this action
        /// </summary>
        public const int StatusNoRight = -3;
        public const int StatusTransactionError = -4;


        public List<RecordedTime> RecordedTimes { get; set; }
    }
}
