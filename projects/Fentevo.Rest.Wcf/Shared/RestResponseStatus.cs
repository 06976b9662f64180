/*
 * Response status holding only a flag telling whether a timeout expired.
 */
using Fentevo.Domain;

namespace Fentevo.Rest.Shared
{
    public class RestResponseStatus
    {
        public bool TimeoutExpired { get; set; }
    }
}
