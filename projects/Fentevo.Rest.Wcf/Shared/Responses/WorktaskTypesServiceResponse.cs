using Fentevo.Domain.Crm;
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// -5 to -7 cover type lookup, a missing name and deleting a type still in use. Here -2 means
    /// invalid license, not the base UnexpectedError.
    /// </summary>
    public class WorkTaskTypesServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// The list starts empty, so an unfilled response carries an empty list, not null.
        /// </summary>
        public WorkTaskTypesServiceResponse()
        {
            WorkTaskTypes = new List<WorkTaskType>();
        }

        /// <summary>
        /// No license rights
        /// </summary>
        public const int StatusInvalidLicense = -2;
        /// <summary>
        /// Current user do not have rights for this action
        /// </summary>
        public const int StatusNoRight = -3;
        /// <summary>
        /// Can not commit transaction
        /// </summary>
        public const int StatusTransactionError = -4;
        /// <summary>
        /// Can not find worktask type in database with given Id
        /// </summary>
        public const int StatusWorktaskTypeNotFound = -5;
        /// <summary>
        /// Worktask type must hav name
        /// </summary>
        public const int StatusNoTypeName = -6;
        /// <summary>
        /// Couldn't delete type because it is used in some work tasks
        /// </summary>
        public const int StatusCannotDeleteType = -7;

        public List<WorkTaskType> WorkTaskTypes { get; set; }
    }
}
