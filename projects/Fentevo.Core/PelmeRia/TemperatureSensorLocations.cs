/*
 * Sensor locations are stored as character codes, with zero meaning undefined.
 */
namespace PelmeRia
{
    public enum TemperatureSensorLocations
    {
        Undefined = 0,
        /// <summary>
        /// Character literals become the enum's integer values.
        /// </summary>
        External = 'E',
        Interal = 'I',
    }
}
