/*
 * Maps a reservation request's camel-case JSON fields onto a reservation id, a location, a date
 * range and a full PlaceReservation object.
 */
using System;
using Fentevo.Domain.AddonReservations;
using System.Text.Json.Serialization;

namespace Fentevo.Rest.Shared.Requests
{
    public class ReservationsRequest
    {
        [JsonPropertyName("id")]
        public int Id { get; set; }

        [JsonPropertyName("locationId")]
        public int LocationId { get; set; }

        [JsonPropertyName("dateFrom")]
        public DateTime DateFrom { get; set; }

        [JsonPropertyName("dateTo")]
        public DateTime DateTo { get; set; }

        [JsonPropertyName("placeReservation")]
        public PlaceReservation PlaceReservation { get; set; }
    }
}
