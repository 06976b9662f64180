/*
 * Numbers the kinds of line: serial port, socket, socket controller, virtual.
 */
namespace Fentevo.SDK.V9
{
    public enum SDKV9CommLineTypes
    {
        SerialPort       = 0,
        Socket           = 1,
        SocketController = 2,
        VirtualLine      = 3,
    }
}
