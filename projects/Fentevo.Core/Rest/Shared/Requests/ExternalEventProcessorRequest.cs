/*
 * Carries one external event (client, place, event time, button, event id, card and user) as a
 * flat object and turns it into JSON through System.Text.Json. The constructor fills every
 * property at once, and Serialize writes each property under its C# name because none carries a
 * name attribute.
 */
using System.Text.Json;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Rest.Shared.Requests
{
    public class ExternalEventProcessorRequest
    {
        private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ExternalEventProcessorRequest));

        public ExternalEventProcessorRequest(string clientId, string placeId, string eventTime, int eventButton,
            int eventId, string cardId, int cardType, string userId)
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

        /// <summary>
        /// Only code in the same assembly can call this. EventTime goes out exactly as the string
        /// that was passed in, with no date parsing or reformatting.
        /// </summary>
        internal string Serialize()
        {
            return JsonSerializer.Serialize(this);
        }

        public string ClientId { get; set; }
        public string PlaceId { get; set; }
        public string EventTime { get; set; }
        public int EventButton { get; set; }
        public int EventId { get; set; }
        public string CardId { get; set; }
        public int CardType { get; set; }
        public string UserId { get; set; }
    }
}
