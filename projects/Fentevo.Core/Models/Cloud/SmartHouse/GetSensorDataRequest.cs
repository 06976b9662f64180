using PelmeRia;

namespace Fentevo.Models.Cloud.SmartHouse;

public class GetSensorDataRequest
{
    /// <summary>
    /// Kind of uid to identify custom device registered in the Server.
    /// </summary>

    public int SmartDeviceControlId { get; set; }

    /// <summary>
    /// Selects which measured quantity to return within the DateFrom to DateTo range.
    /// </summary>
    public MeasuringQuantities MeasuringQuantitie { get; set; }

    public int PlaceId { get; set; }

    public DateTime DateFrom { get; set; }

    public DateTime DateTo { get; set; }
}
