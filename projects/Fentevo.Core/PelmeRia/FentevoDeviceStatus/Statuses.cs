/*
 * Four device status codes with fixed integer values; INIT is zero, so it is the enum's default.
 */
namespace PelmeRia.FentevoDeviceStatus
{
    public enum Statuses
    {
        INIT = 0,
        OK = 1,
        ERROR = 2,
        FAILED = 3,
    }
}
