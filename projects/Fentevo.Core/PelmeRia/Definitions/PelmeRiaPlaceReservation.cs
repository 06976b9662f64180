/*
 * Plain record of one reservation: user, location, a start and end time, and when it was made; the
 * class does no checking.
 */
using System;

namespace PelmeRia.Definitions
{
    public class PelmeRiaPlaceReservation
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int LocationId { get; set; }
        public DateTime ReservationStart { get; set; }
        public DateTime ReservationEnd { get; set; }
        public DateTime ReservedOn { get; set; }
    }
}
