/*
 * Maps a sensor-data query's camel-case JSON fields onto a controller id, the measured quantity
 * table to read and a record offset.
 */
using PelmeRia;
using System.Text.Json.Serialization;

namespace Fentevo.Rest.Shared.Requests;

public class GetSensorDataRequest
{
    [JsonPropertyName("controllerId")]
    public int ControllerId { get; set; }
    [JsonPropertyName("table")]
    public MeasuringQuantities Table { get; set; }
    [JsonPropertyName("recOffset")]
    public int RecOffset { get; set; }
}
