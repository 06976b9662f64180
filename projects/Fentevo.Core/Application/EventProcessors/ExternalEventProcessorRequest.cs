/*
 * Holds one event's data as a request object and turns it into JSON with System.Text.Json. A
 * static settings class reads the external processor's client id from SettingsRepository each time
 * it is used, with string.Empty passed as the default. An enum gives the states an alarm device
 * can report.
 */
using Fentevo.FentevoLib.Logger;
using System.Text.Json;

namespace Fentevo.Application.EventProcessors
{
  internal class ExternalEventProcessorRequest
  {
    internal ExternalEventProcessorRequest(string clientId, string placeId, string eventTime, int eventButton, int eventId,
      string cardId, int cardType, string userId)
    {
      ClientId = clientId;
      PlaceId = placeId;
      EventTime = eventTime;
      EventButton = eventButton;
      EventId = eventId;
      CardId = cardId;
      CardType = cardType;
      UserId = userId;
    }

    /// <summary> Service log </summary>
    private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ExternalEventProcessorRequest), "");

    public string ClientId { get; set; }
    public string PlaceId { get; set; }
    public string EventTime { get; set; }
    public int EventButton { get; set; }
    public int EventId { get; set; }
    public string CardId { get; set; }
    public int CardType { get; set; }
    public string UserId { get; set; }


    /// <summary>
    /// Writes the public properties by name. The private static log field is not a public instance
    /// property, so it is never part of the output.
    /// </summary>
    internal string Serialize()
    {
      return JsonSerializer.Serialize(this);
    }

  }
}

namespace Fentevo.Application.EventProcessors
{
  /// <summary>
  /// The external event processor's settings.
  /// </summary>
  internal static class EventProcessorExternalService
  {
    /// <summary>
    /// This is an expression-bodied property, so the setting is fetched again on every access
    /// rather than cached.
    /// </summary>
    internal static string apiClientId => Fentevo.Application.Repositories.SettingsRepository.GetValue("ExternalEventProcessorClientId", string.Empty);
  }

  /// <summary>
  /// State of an alarm device as an alarm event reports it.
  /// </summary>
  public enum AlarmStates
  {
    Disarmed = 0,
    Armed = 1,
  }
}
