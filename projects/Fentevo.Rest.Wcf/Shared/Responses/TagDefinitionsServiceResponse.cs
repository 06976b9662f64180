using System.Collections.Generic;
using System.ServiceModel;
using Fentevo.Domain.AddonReservations;
using Fentevo.Domain.Crm;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// Codes -2 to -4 match RecordedTimeServiceResponse. Here -2 is the value the base class uses
    /// for UnexpectedError, and -5 applies only to tag lookup by id.
    /// </summary>
    public class TagDefinitionsServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// No license rights
        /// </summary>
        public const int StatusInvalidLicense = -2;
        /// <summary>
        /// Current user do not have rights for this action
        /// </summary>
        public const int StatusNoRight = -3;
        /// <summary>
        /// Fail in commit transaction
        /// </summary>
        public const int StatusTransactionError = -4;
        /// <summary>
        /// Tag defined by id does not exist 
        /// </summary>
        public const int StatusTagNotFound = -5;

        public List<TagDefinition> Tags { get; set; }
    }
}
