/*
 * Holds one measured quantity's timeline of timestamped integer values, with its sampling interval
 * and value bounds. It is serializable by both DataContract and System.Text.Json, which needs
 * JsonInclude to pick up public fields.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace PelmeRia;

/// <summary>
/// Sensor measurements timeline
/// </summary>
[DataContract]
public class PelmeRiaSensorData
{
    [JsonInclude]
    [DataMember]
    public DateTime DateCreated;

    [JsonInclude]
    [DataMember]
    public int MeasurementInterval;

    [JsonInclude]
    [DataMember]
    public int MinValue;

    [JsonInclude]
    [DataMember]
    public int MaxValue;

    [JsonInclude]
    [DataMember]
    public MeasuringQuantities TableName;

    [JsonInclude]
    [DataMember]
    public List<KeyValuePair<DateTime, int>> Measurements;

    public PelmeRiaSensorData()
    {
        // Starts at the Unix epoch in UTC rather than DateTime.MinValue.
        DateCreated = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        Measurements = new List<KeyValuePair<DateTime, int>>();
    }
}
