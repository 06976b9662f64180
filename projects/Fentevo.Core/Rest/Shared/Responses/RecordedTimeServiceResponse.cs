/*
 * Returns recorded times with codes -2 to -4; the RecordedTimes list has no initializer and is
 * null until set.
 */
using System.Collections.Generic;
using Fentevo.Domain.Crm;

namespace Fentevo.Rest.Shared.Responses
{
    public class RecordedTimeServiceResponse : ServiceResponseBase
    {
        public const int StatusInvalidLicense = -2;

        public const int StatusNoRight = -3;

        public const int StatusTransactionError = -4;

        public List<RecordedTime> RecordedTimes { get; set; }
    }
}
