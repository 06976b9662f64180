using Fentevo.Domain;
using Fentevo.Rest.Services.TA.TAEventsEditor;
using PelmeRia;

namespace Fentevo.Models;

/// <summary>
/// A hardware event to register for a user (the events editor's AddHardwareEvent): who (user
/// id, or card id or token), where (place, location tag, geolocation), when and what (event type,
/// key code), from which source, with the notes and the change reason.
/// </summary>
public class HardwareEventRequest
{
    public int UserId { get; set; }
    public int UserCardId { get; set; }
    public string UserToken { get; set; }
    public int PlaceId { get; set; }
    public string LocationTag { get; set; }
    public int KeyCode { get; set; }
    public int EventType { get; set; }
    public DateTime EventTime { get; set; }
    public EventSource EventSource { get; set; }
    public string Notes { get; set; }
    public bool ReplaceNotes { get; set; }
    public double GeoLatitude { get; set; }
    public double GeoLongitude { get; set; }
    public double GeoAltitude { get; set; }
    public double GeoAccuracy { get; set; }
    public TAChangeInfo ChangeInfo { get; set; }
}

public static class HardwareEventRequestExtensions
{
    /// <summary>
    /// The events editor's request as the hardware event to add.
    /// </summary>
    public static HardwareEventRequest ToEventAddFENVIRORequest(this TAEventsEditorUpdateHardwareEventRequest request) => new()
    {
        UserId = request.UserId,
        UserCardId = request.UserCardId,
        UserToken = request.UserToken,
        PlaceId = request.PlaceId,
        LocationTag = request.LocationTag,
        KeyCode = request.KeyCode,
        EventType = request.EventType,
        EventTime = request.EventTime,
        EventSource = request.EventSource,
        Notes = request.Notes,
        ReplaceNotes = request.ReplaceNotes,
        GeoLatitude = request.GeoLatitude,
        GeoLongitude = request.GeoLongitude,
        GeoAltitude = request.GeoAltitude,
        GeoAccuracy = request.GeoAccuracy,
        ChangeInfo = request.ChangeInfo,
    };
}
