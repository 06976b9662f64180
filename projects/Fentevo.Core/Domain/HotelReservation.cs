/*
 * Holds one hotel reservation: stay times, guest counts, room and place ids, its status, and the
 * user ids for who requested it, who it is for and who processed it. Properties tagged with the
 * mapper's Property attribute are the ones marked for the table. Recipients, the two Can flags,
 * the two child lists and the ForUser names carry only XML attributes, so they must be filled and
 * read by other code. XmlSerializer writes the scalar values as attributes and each list as
 * repeated child elements with no wrapper element.
 */
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
    [DBTable()]
    [XmlRoot()]
    public class HotelReservation
    {
        public HotelReservation()
        {
        }        

        [XmlAttribute()] [PrimaryKey()] public int Id { get; set; }
        [XmlAttribute()] [Property()] public DateTime TimeIn { get; set; }
        [XmlAttribute()] [Property()] public DateTime TimeOut { get; set; }

        [XmlAttribute()] [Property()] public ReservationGuestType GuestType { get; set; }
        [XmlAttribute()] [Property()] public string? Firstname { get; set; }
        [XmlAttribute()] [Property()] public string? Lastname { get; set; }
        [XmlAttribute()] [Property()] public int NumberOfRooms { get; set; }
        [XmlAttribute()] [Property()] public int NumberOfAdults { get; set; }
        [XmlAttribute()] [Property()] public int NumberOfChildren { get; set; }
        [XmlAttribute()] [Property()] public string? City { get; set; }
        [XmlAttribute()] [Property()] public int HotelRoomId { get; set; }
        /// <summary>
        /// Comment names its column explicitly and flags it to the mapper as a reserved keyword.
        /// </summary>
        [XmlAttribute()] [Property(Column = "Comment", ReservedKeyword = true)] public string? Comment { get; set; }
        [XmlAttribute()] [Property()] public ReservationStatus Status { get; set; }
        [XmlAttribute()] [Property()] public int PlaceId { get; set; }        
        [XmlAttribute()] [Property()] public int RequestedBy { get; set; }
        [XmlAttribute()] [Property()] public int ForUserId { get; set; }
        [XmlAttribute()] [Property()] public int ProcessedBy { get; set; }
        /// <summary>
        /// These two carry XmlIgnoreElement instead of XmlAttribute. Until they are assigned,
        /// LastSendingTime is DateTime.MinValue and SendCounter is 0.
        /// </summary>
        [XmlIgnoreElement()][Property()] public DateTime LastSendingTime { get; set; }
        [XmlIgnoreElement()][Property()] public int SendCounter { get; set; } = 0;
        [XmlAttribute()] [Property()] public int GroupReasonId { get; set; } = 0;
        /// <summary>
        /// From here on, only XML attributes are applied, with no mapper Property tag. CanEdit and
        /// CanConfirm start false on every new instance.
        /// </summary>
        [XmlAttribute()]
        public string? Recipients { get; set; }
        [XmlAttribute()]
        public bool CanEdit { get; set; } = false;
        [XmlAttribute()]
        public bool CanConfirm { get; set; } = false;
        [XmlElement()]
        public List<HotelReservationRoom>? ReservedRooms { get; set; }
        [XmlElement()]
        public List<HotelReservationGuest>? ReservationGuest { get; set; }
        [XmlAttribute()]
        public string? ForUserFirstname{ get; set; }
        [XmlAttribute()]
        public string? ForUserLastname { get; set; }
    }

}
