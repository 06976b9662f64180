/*
 * A single flag, false by default, marking whether a timeout expired.
 */
namespace Fentevo.Rest.Shared
{
    public class RestResponseStatus
    {                      
        public RestResponseStatus()
        {
        }

        public bool TimeoutExpired { get; set; }
    }
}
