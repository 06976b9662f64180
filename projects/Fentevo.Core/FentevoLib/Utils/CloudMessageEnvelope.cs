/*
 * Holds a single message string, empty by default, and nothing else.
 */
namespace Fentevo.FentevoLib.Utils
{
    public class CloudMessageEnvelope
    {
        public string Message { get; set; } = string.Empty;

        public CloudMessageEnvelope()
        {

        }
    }
}
