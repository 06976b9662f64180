/*
 * Carries one row of a hotel report for DataContract serialization: visitor, reservation, guest
 * and room fields, counts and a comment.
 */
using System;
using System.Runtime.Serialization;

namespace Fentevo.Application.Repositories.Hotel
{
    [DataContract]
    public class ReportDisplayData
    {
        [DataMember]
        public int ActiveVisitorId { get; set; }
        [DataMember]
        public string ReservationName { get; set; }
        [DataMember]
        public int ReservationType { get; set; }
        [DataMember]
        public string Firstname { get; set; }
        [DataMember]
        public string Lastname { get; set; }
        [DataMember]
        public string Company { get; set; }
        [DataMember]
        public int RoomId { get; set; }
        [DataMember]
        public string RoomName { get; set; }

        /// <summary>
        /// This value is ignored by the serializer; TimeInJSON carries it instead as a sortable "s"
        /// string (year-month-day, T, hours-minutes-seconds, no offset).
        /// </summary>
        [IgnoreDataMember]
        public DateTime TimeIn { get; set; }
        [DataMember(Name = "TimeIn")]
        public string TimeInJSON
        {
            get { return TimeIn.ToString("s"); }
            // DateTime.Parse throws on null or malformed text, so every incoming row needs a valid
            // TimeIn; this non-nullable date has no empty case.
            set { TimeIn = DateTime.Parse(value); }
        }

        [IgnoreDataMember]
        public DateTime TimeOut { get; set; }
        [DataMember(Name = "TimeOut")]
        public string TimeOutJSON
        {
            get { return TimeOut.ToString("s"); }
            // This follows the same round trip as TimeIn: an unset TimeOut is written as
            // DateTime.MinValue in "s" form, and a null or malformed value throws.
            set { TimeOut = DateTime.Parse(value); }
        }

        [DataMember]
        public int GuestStatus { get; set; }
        [DataMember]
        public int NumberOfRooms { get; set; }
        [DataMember]
        public int NumberOfAdults { get; set; }
        [DataMember]
        public int NumberOfChildren { get; set; }
        [DataMember]
        public string Comment { get; set; }
    }
}
