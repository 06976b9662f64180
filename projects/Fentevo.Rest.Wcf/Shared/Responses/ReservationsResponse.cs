using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using static Fentevo.Domain.Enums;

namespace Fentevo.Rest.Shared.Responses
{
    /// <summary>
    /// The codes below hide base constants of the same name with other values: StatusInvalidSession
    /// is -2 here but -1 in ServiceResponseBase, where -2 means UnexpectedError, and -1 here means
    /// no license. Take Status values from this type's constants. allowedIntervals holds one inner
    /// list per requested place, in request order. Each Tuple gives start as Item1 and end as
    /// Item2. A list may also include reservations lying before or after the requested interval.
    /// </summary>
    public class ReservationsResponse : ServiceResponseBase
    {
        /// <summary>
        /// No license rights
        /// </summary>
        public const int StatusNoLicense = -1;
        /// <summary>
        /// Invalid session
        /// </summary>
        public const int StatusInvalidSession = -2;
        /// <summary>
        /// Current user do not have rights for this action
        /// </summary>
        public const int StatusNoAccess = -3;
        /// <summary>
        /// Wrong interval duration in prepared reservations
        /// </summary>
        public const int StatusWrongIntervalDuration = -4;
        /// <summary>
        /// Can not reserve given location
        /// </summary>
        public const int StatusCannotReserveLocation = -5;
        /// <summary>
        /// Reservation can not be cancelled
        /// </summary>
        public const int StatusCannotCancelReservation = -6;
        /// <summary>
        /// Missing reservationid for update or delete
        /// </summary>
        public const int StatusNoReservation = -7;
        /// <summary>
        /// Unknown error, some parameters are missing or are incorrect
        /// </summary>
        public const int StatusUnknownError = -8;
        /// <summary>
        /// Wrong userid
        /// </summary>
        public const int StatusUnknownUser = -9;
        /// <summary>
        /// Reservation try to use location in another department than adminitrator have rights to
        /// </summary>
        public const int StatusNoRightForDepartment = -10;
        /// <summary>
        /// Can not find given reservation place
        /// </summary>
        public const int StatusPlaceNotFound = -11;

        /// <summary>
        /// Reservation detail
        /// Contains detail of reservation defined by <paramref name="reservations"/>
        /// Set for reservationget call
        /// </summary>
        [DataMember]
        public Place[] reservationPlaces { get; set; }
        
        /// <summary>
        /// Reservation list
        /// </summary>
        [DataMember]
        public List<PlaceReservation> reservations { get; set; }
        
        /// <summary>
        /// Allowed intervals in other reservations
        /// </summary>
        /// <remarks>
        /// <para>Lists of all reservation intervals in requested day for all requested places</para>
        /// <para>Balancer is divided to the single lists for each requested place (the same list order as in request)</para>
        /// <para>Each place list contains list of pairs (1. start day fraction 2. end day fraction) of all reservations for the single place (including informations for reservation placed before or after requested time interval)</para>
        /// </remarks> 
        [DataMember]
        public List<List<Tuple<int, int>>> allowedIntervals { get; set; }
    }
}
