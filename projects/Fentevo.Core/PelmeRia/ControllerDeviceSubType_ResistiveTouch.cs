/*
 * Declares ten enum values, numbered 0 to 9 in declaration order.
 */
namespace PelmeRia
{
    public enum ControllerDeviceSubType_ResistiveTouch
    {
        /// <summary>
        /// Regis is 0, so it is this enum's default value.
        /// </summary>
        Regis,
        Status,
        CardHolder,
        Numeric1,
        Numeric2,
        SwitchPulse,
        SwitchToggle,
        Info,
        Alarm,
        Termostat
    }
}
