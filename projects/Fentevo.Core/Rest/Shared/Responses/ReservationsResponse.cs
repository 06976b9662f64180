/*
 * Extends the common response with reservation status codes, the places and reservations to show,
 * and the allowed intervals for each group. The intervals are stored as int tuples, but JSON reads
 * and writes them through allowedIntervalsOldJSON. That wrapper turns each Tuple into an object
 * with m_Item1 and m_Item2 properties and back again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using System.Data;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using Fentevo.Domain.AddonReservations;

namespace Fentevo.Rest.Shared.Responses
{
	public class ReservationsResponse : ServiceResponseBase
	{
        /// <summary>
        /// These codes reuse negative values that ServiceResponseBase gives other meanings. For
        /// example, -1 means invalid session there but no license here, so read Status against the
        /// concrete response type.
        /// </summary>
        public const int StatusNoLicense = -1;
        public const int StatusInvalidSession = -2;
        public const int StatusNoAccess = -3;
        public const int StatusWrongIntervalDuration = -4;
        public const int StatusCannotReserveLocation = -5;
        public const int StatusCannotCancelReservation = -6;
        public const int StatusNoReservation = -7;
        public const int StatusUnknownError = -8;
        public const int StatusUnknownUser = -9;
        public const int StatusNoRightForDepartment = -10;
        public const int StatusPlaceNotFound = -11;

        [DataMember]
        public Place[] reservationPlaces { get; set; }

        [DataMember]
        public List<PlaceReservation> reservations { get; set; }
       
        /// <summary>
        /// System.Text.Json skips this property. The JSON name allowedIntervals belongs to the
        /// wrapper property below.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public List<List<Tuple<int, int>>> allowedIntervals { get; set; }


        [JsonPropertyName("allowedIntervals")]
        public List<List<OldJsonTuple<int, int>>> allowedIntervalsOldJSON
        {
            // A null list stays null. Otherwise each inner list is copied, so [[(8,12)]] becomes
            // [[{m_Item1:8, m_Item2:12}]].
            get => allowedIntervals?.Select(outsideList => outsideList.Select(secondary => new OldJsonTuple<int, int>{m_Item1 = secondary.Item1, m_Item2 =  secondary.Item2}).ToList()).ToList();
            // Rebuilds the tuples from incoming pair objects, and a null value clears the stored
            // intervals.
            set => allowedIntervals = value?.Select(v=> v.Select(v2 => Tuple.Create(v2.m_Item1, v2.m_Item2)).ToList()).ToList() ;
        }
        
        public class OldJsonTuple<T1, T2>
        {
        
            public T1 m_Item1 { get; set; }
            public T2 m_Item2 { get; set; }
        }

	}
}
