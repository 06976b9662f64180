/*
 * Holds one user's reservation of a location between a start and an end time. Properties marked
 * Property are stored columns and properties marked DataMember go into the data contract, so some
 * fields are stored only, some are sent only, and repeatUntil is neither. Clone copies the stored
 * fields into a new object with Id 0. ToPelmeRiaPlaceReservation maps the same fields, without the
 * state, onto the PelmeRia definition type.
 */
using System;
using System.Runtime.Serialization;

using Fentevo.DomainMapper;
using System.Text.Json.Serialization;

namespace Fentevo.Domain.AddonReservations
{
    [DBTable]
    [DataContract]
    public class PlaceReservation
    {
        [DataMember]
        [PrimaryKey]
        public int Id
        {
            get;
            set;
        }

        [DataMember]
        [Property]
        public int userId
        {
            get;
            set;
        }

        [DataMember]
        [Property]
        public int locationId
        {
            get;
            set;
        }

        [Property]
        public DateTime reservationStart
        {
            get;
            set;
        }

        [Property]
        public DateTime reservationEnd
        {
            get;
            set;
        }

        /// <summary>
        /// Sent to clients but carries no Property attribute, so it is never stored; the same holds
        /// for canEditReservation.
        /// </summary>
        [DataMember]
        public bool ownReservation
        {
            get;
            set;
        }

        [DataMember]
        public bool canEditReservation
        {
            get;
            set;
        }

        /// <summary>
        /// Has neither a Property nor a DataMember attribute, so it is neither stored nor part of
        /// the data contract.
        /// </summary>
        public DateTime repeatUntil { get; set; }

        [Property][JsonIgnore]
        public DateTime reservedOn
        {
            get;
            set;
        }

        [Property][JsonIgnore]
        public ReservationState reservationState { get; set; } = ReservationState.ADDED;

        //For the client side it's much easier if a changed or
        //deleted object has the same ID as a newly added one
        //But we still need to save the change/delete state in the DB
        [JsonIgnore]
        public int Action { get { return 1; } set { } }
        /// <summary>
        /// Several names share one value: Canceled, Cancelled and deleted all equal CANCELED (3),
        /// and Sent equals SENT (1), so any of these spellings parses to the same state.
        /// </summary>
        public enum ReservationState
        {
            ADDED = 0,
            SENT = 1,
            CHANGED = 2,
            CANCELED = 3,
            Canceled = CANCELED,
            Cancelled = CANCELED,
            deleted = CANCELED,
            Sent = SENT,
        }

        [DataMember] public string LastAndFirstName { get; set; }

        public PlaceReservation Clone()
        {
            // Copies the stored fields but sets Id to 0; ownReservation, canEditReservation,
            // repeatUntil and LastAndFirstName keep their defaults.
            return new PlaceReservation()
            {
                Id = 0,
                userId = userId,
                locationId = locationId,
                reservationStart = reservationStart,
                reservationEnd = reservationEnd,
                reservedOn = reservedOn,
                reservationState = reservationState
            };
        }

        public PelmeRia.Definitions.PelmeRiaPlaceReservation ToPelmeRiaPlaceReservation()
        {
            // Copies Id and the five stored values; reservationState is not carried over.
            return new PelmeRia.Definitions.PelmeRiaPlaceReservation()
            {
                Id = Id,
                UserId = userId,
                LocationId = locationId,
                ReservationStart = reservationStart,
                ReservationEnd = reservationEnd,
                ReservedOn = reservedOn
            };
        }

        /// <summary>
        /// Static and writable, so one value is shared by every reservation and a change applies
        /// across the whole process.
        /// </summary>
        public static int daysToSend = 3;
    }
}
