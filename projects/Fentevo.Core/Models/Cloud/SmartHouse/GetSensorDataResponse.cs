/*
 * Sensor readings for a place and a device control; both data lists must be set at initialization.
 */
using Fentevo.Domain;

namespace Fentevo.Models.Cloud.SmartHouse;

public class GetSensorDataResponse
{
    public required List<SensorData>  Data { get; set; }

    public required List<SensorData> AdditionalData { get; set; }

    public int PlaceId { get; set; }

    public int SmartDeviceControlId { get; set; }
}
