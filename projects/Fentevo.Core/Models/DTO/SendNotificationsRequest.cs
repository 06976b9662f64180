/*
 * Carries the hardware events to send notifications for; the list must be set at creation.
 */
using Fentevo.Domain;
using System.Collections.Generic;

namespace Fentevo.Models.DTO
{
    public class SendNotificationsRequest
    {
        public required List<HardwareEvent> HardwareEvents { get; set; }
    }
}
