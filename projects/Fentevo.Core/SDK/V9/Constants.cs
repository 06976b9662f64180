/*
 * Byte sizes used by SDKCommunication: the communication key length and the largest table-transfer
 * packet.
 */
namespace Fentevo.SDK.V9
{
    public class Constants
    {
        public const int V9_COMM_KEY_LEN = 32;
        public const int MAX_PACKET_LEN = 256;
    }
}
