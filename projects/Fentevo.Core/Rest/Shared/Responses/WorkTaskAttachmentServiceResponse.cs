/*
 * Returns work task attachments with their own status codes on top of the common response fields,
 * and a new response starts with an empty attachment list.
 */
using Fentevo.Domain.Crm;
using System.Collections.Generic;

namespace Fentevo.Rest.Shared.Responses
{
    public class WorkTaskAttachmentServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// -4 and -5 match InsufficientRights and ObjectNotFound in the base class, but -6 here
        /// means a transaction error rather than ArgumentOutOfRange.
        /// </summary>
        public const int StatusNoRight = -4;
        public const int StatusWorkTaskAttachmentNotFound = -5;
        public const int StatusTransactionError = -6;
        public const int StatusInvalidFileName = -7;
        public const int StatusFileTooLarge = -8;
        public const int StatusTooManyArguments = -9;
        public const int StatusArgumentsNotProvided = -10;
        public const int StatusInvalidFileExtension = -11;

        public WorkTaskAttachmentServiceResponse()
        {
            WorkTaskAttachments = new List<WorkTaskAttachment>();
        }

        public List<WorkTaskAttachment> WorkTaskAttachments { get; set; }
    }
}
