using PelmeRia;

namespace Fentevo.Models;

// Data class holding measured value from sensor and time it was measured
public class SensorDataValue
{
    // Time measured
    public DateTime Time { get; set; }
    // Value measured
    public double Value { get; set; }
    // Mapped value - Sensors measures various values, this is int enum value for mapped values
    public MeasuringQuantities MeasuringQuantity { get; set; }

    // Map sensor measured value to enum value
    public static bool TryConvertSensorTypesToMeasuringQuantities(SensorTypes sensor, out MeasuringQuantities quantity)
    {
        // Returns false and leaves quantity at its default for any sensor type not in the map.
        return MapSensorToQuantity.TryGetValue(sensor, out quantity);
    }

    /// <summary>
    /// Only these four sensor types have a measuring quantity; add an entry here for any new one.
    /// </summary>
    private static readonly Dictionary<SensorTypes, MeasuringQuantities> MapSensorToQuantity = new Dictionary<SensorTypes, MeasuringQuantities>
    {
        { SensorTypes.Humidity, MeasuringQuantities.SAMPLE_HUMIDITY },
        { SensorTypes.Temperature, MeasuringQuantities.SAMPLE_AIR_TEMPERATURE },
        { SensorTypes.CO2, MeasuringQuantities.SAMPLE_CO2 },
        { SensorTypes.AirQuality, MeasuringQuantities.SAMPLE_AIR_QUALITY }
    };
}
