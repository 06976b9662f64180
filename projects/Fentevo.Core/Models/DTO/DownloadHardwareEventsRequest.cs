/*
 * Filter for downloading hardware events by controller, place, event id and a time range.
 */
using PelmeRia;
using System;

namespace Fentevo.Models.DTO
{
    public class DownloadHardwareEventsRequest
    {
        public int ControllerId { get; set; } = 0;
        public int PlaceId { get; set; } = 0;
        public EventId EventId { get; set; }
        /// <summary>
        /// The two ids default to zero and both times default to DateTime.MinValue.
        /// </summary>
        public DateTime EventTimeFrom { get; set; } = DateTime.MinValue;
        public DateTime EventTimeTo { get; set; } = DateTime.MinValue;
    }
}
