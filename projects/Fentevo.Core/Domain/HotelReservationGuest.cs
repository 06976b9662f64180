/*
 * Describes one guest within a reservation, linked to it by ReservationId. It carries stay times,
 * contact and identity document details, and ids for the room, user and visitor. Cards, additional
 * services and selected meals hang off the guest as lists with no mapper tag. A new guest starts
 * as a HotelGuest with status Waiting. The nested enums give several names to the same underlying
 * values, so code that compares or stores a status sees only the base value.
 */
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DBTable]
    [XmlRoot()]
    public class HotelReservationGuest
    {
        [XmlAttribute()][PrimaryKey()] public int Id { get; set; }
        [XmlAttribute()][Property()] public int ReservationId { get; set; }
        
        [XmlAttribute()][Property()] public DateTime TimeIn { get; set; }
        [XmlAttribute()][Property()] public DateTime TimeOut { get; set; }

        [XmlAttribute()][Property()] public string? Firstname { get; set; }
        [XmlAttribute()][Property()] public string? Lastname { get; set; }
        [XmlAttribute()][Property()] public string? Company { get; set; }
        [XmlAttribute()][Property()] public string? Email { get; set; }
        [XmlAttribute()][Property()] public string? Phone { get; set; }
        [XmlAttribute()][Property()] public string? Address { get; set; }
        [XmlAttribute()][Property()] public string? PostalCode { get; set; }
        [XmlAttribute()][Property()] public string? Country { get; set; }
        [XmlAttribute()][Property()] public DocumentType Document { get; set; }
        [XmlAttribute()][Property()] public string? DocumentNumber { get; set; }
        [XmlAttribute()][Property()] public int HotelRoomId { get; set; }
        [XmlAttribute()][Property(Column = "Comment", ReservedKeyword = true)] public string? Comment { get; set; }
        /// <summary>
        /// This is a read-only display name built from the two name fields, with a space between
        /// them only when both are present. For example, Lastname "L" with Firstname "F" gives "L
        /// F". Lastname "L" with a null or empty Firstname gives "L". When both are null or empty,
        /// the result is string.Empty rather than null.
        /// </summary>
        [XmlElement()]
        public string? LastAndFirstName
        {
            get
            {
                bool lastname = !string.IsNullOrEmpty(Lastname);
                bool firstname = !string.IsNullOrEmpty(Firstname);
                if (lastname && firstname)
                {
                    return Lastname + " " + Firstname;
                }
                else if (lastname && !firstname)
                {
                    return Lastname;
                }
                else if (!lastname && firstname)
                {
                    return Firstname;
                }
                else return string.Empty;
            }
            // The setter discards its value, so deserializing this element has no effect. The name
            // is always recomputed from Lastname and Firstname.
            set
            {
            }
        }

        [XmlAttribute()][Property()] public string? City { get; set; }
        [XmlAttribute()][Property()] public int ActiveVisitorId { get; set; }

        [XmlAttribute()][Property()] public GuestType ReservationGuestType { get; set; } = GuestType.HotelGuest;
        [XmlAttribute()][Property()] public int UserId { get; set; }
        [XmlAttribute()][Property()] public GuestStatus Status { get; set; } = GuestStatus.Waiting;
        [XmlAttribute()][Property()] public int VisitorId { get; set; }
        
        [XmlElement()]
        public List<HotelReservationGuestCards>? GuestCards{ get; set; }
        [XmlElement()]
        public List<HotelReservationGuestService>? GuestAdditionalServices{ get; set; }
        /// <summary>
        /// XmlArray wraps the meals in a single container element, unlike the two XmlElement lists
        /// above, which repeat without a wrapper.
        /// </summary>
        [XmlArray()]
        public List<HotelReservationGuestMeal>? SelectedMeals{ get; set; }
        
        /// <summary>
        /// There are only two distinct values: HotelGuest is 0 and FrontDeskGuest is 1. Present and
        /// TravellerInGroup are aliases of 1.
        /// </summary>
        public enum GuestType 
        {
            HotelGuest,
            FrontDeskGuest,
            Present = FrontDeskGuest,
            TravellerInGroup = FrontDeskGuest,
        }
        /// <summary>
        /// The base values are Waiting 0, Active 1, Left 2 and Canceled 3, and every other name is
        /// an alias of one of them. For example, CheckedIn == Active, so the two cannot be told
        /// apart. Reordering the first four members would shift the numbers.
        /// </summary>
        public enum GuestStatus
        {
            Waiting,
            Active,
            Left,
            Canceled,
            ArrivalConfirmed = Active,
            CheckedIn = Active,
            New = Waiting,
            NotArrived = Canceled,
            NotArriving = Canceled,
            Proccessed = Left,
        }
    }
}
