/*
 * Holds timestamped integer measurements for one measured quantity, with interval and min and max
 * values, as public fields for both DataContract and System.Text.Json serialization.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace PelmeRia;

/// <summary>
/// Kolekce údajů ze senzorů jednotlivých TA
/// </summary>
[DataContract]
public class PelmeRiaSensorData
{
	[DataMember]
	[JsonInclude]
	public DateTime DateCreated;
	[DataMember]
	[JsonInclude]
	public int MeasurementInterval;
	[DataMember]
	[JsonInclude]
	public int MinValue;
	[DataMember]
	[JsonInclude]
	public int MaxValue;
	[DataMember]
	[JsonInclude]
	public MeasuringQuantities TableName;
	[DataMember]
	[JsonInclude]
	public List<KeyValuePair<DateTime,int>> Measurements;

	public PelmeRiaSensorData()
	{
		// Defaults to the Unix epoch in UTC and an empty list, so a new instance never has null
		// Measurements.
		DateCreated = new DateTime(1970,1,1, 0,0,0, DateTimeKind.Utc);
		Measurements = new List<KeyValuePair<DateTime,int>>();
	}
}
