using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.Hotel
{
    /// <summary>
    /// Hotel and front-desk reservations with their rooms, guests, guest cards, guest services and
    /// guest meals. These tables are not cached: every call reads the database through the maps.
    /// A stay lies in a period when it starts before the period's end and ends after its start.
    /// </summary>
    public class HotelReservationRepository
    {
        /// <summary>Statuses of reservations that no longer hold their rooms.</summary>
        private static readonly ReservationStatus[] closedStatuses = { ReservationStatus.Done, ReservationStatus.Canceled, ReservationStatus.Rejected };

        private static DbMapParameter Param(string name, DbType type, object value)
        {
            return new DbMapParameter { Name = name, ParamType = type, Value = value };
        }

        private static string P(string name) => DBManager.DbParamChar + name;

        #region Reservations

        /// <summary>The reservation with its rooms and guests (with their cards, services and meals), or null.</summary>
        public static HotelReservation GetHotelReservationById(int reservationId)
        {
            HotelReservation reservation = HotelReservationMap.Select(reservationId);
            if (reservation != null)
            {
                reservation.ReservedRooms = GetReservationRooms(reservation.Id);
                reservation.ReservationGuest = GetReservationGuests(reservation.Id);
            }
            return reservation;
        }

        /// <summary>The reservations whose stay lies in the period, by arrival, with their rooms.</summary>
        public static List<HotelReservation> GetHotelReservations(DateTime from, DateTime to)
        {
            List<HotelReservation> reservations = HotelReservationMap.SelectAllWhere(
                "WHERE TimeIn < " + P("dateTo") + " AND TimeOut > " + P("dateFrom") + " ORDER BY TimeIn",
                new List<DbMapParameter> { Param("dateTo", DBManager.DbDateType, to), Param("dateFrom", DBManager.DbDateType, from) });
            foreach (HotelReservation reservation in reservations)
                reservation.ReservedRooms = GetReservationRooms(reservation.Id);
            return reservations;
        }

        /// <summary>As GetHotelReservations, without the reservations that are done, canceled or rejected.</summary>
        public static List<HotelReservation> GetActiveHotelReservationsForPeriod(DateTime from, DateTime to)
        {
            return GetHotelReservations(from, to).Where(r => !closedStatuses.Contains(r.Status)).ToList();
        }

        /// <summary>The active reservations that hold a room on some part of this day.</summary>
        public static List<HotelReservation> GetActiveHotelReservationsForDay(DateTime day)
        {
            return GetActiveHotelReservationsForPeriod(day.Date, day.Date.AddDays(1));
        }

        /// <summary>
        /// The status that the reservation's check-ins give it: Pending before anyone checked in,
        /// CheckingIn while only some of its guests are in, CheckedIn when all are in, CheckingOut
        /// once some have left and Done when everyone who came has left.
        /// </summary>
        public static ReservationStatus GetHotelReservationStatus(int reservationId)
        {
            List<ActiveVisitor> visitors = GetHotelReservationActiveVisitors(reservationId);
            if (visitors.Count == 0)
                return ReservationStatus.Pending;
            int present = visitors.Count(v => v.PresentStatus);
            int left = visitors.Count - present;
            if (left == 0)
            {
                int guests = GetReservationGuests(reservationId).Count;
                return present < guests ? ReservationStatus.CheckingIn : ReservationStatus.CheckedIn;
            }
            return present > 0 ? ReservationStatus.CheckingOut : ReservationStatus.Done;
        }

        /// <summary>Deletes the reservation and its room rows (its guests are left to the caller).</summary>
        public static void DeleteHotelReservation(int reservationId)
        {
            foreach (HotelReservationRoom room in GetReservationRooms(reservationId))
                HotelReservationRoomMap.Delete(room);
            HotelReservation reservation = HotelReservationMap.Select(reservationId);
            if (reservation != null)
                HotelReservationMap.Delete(reservation);
        }

        /// <summary>The visitors that were checked in from the reservation (present or already left).</summary>
        public static List<ActiveVisitor> GetHotelReservationActiveVisitors(int reservationId)
        {
            return ActiveVisitorMap.SelectAllWhere("WHERE ReservationId = " + P("reservationId"),
                new List<DbMapParameter> { Param("reservationId", DbType.Int32, reservationId) });
        }

        #endregion

        #region Rooms

        public static List<HotelReservationRoom> GetReservationRooms(int reservationId)
        {
            return HotelReservationRoomMap.SelectAllWhere("WHERE ReservationId = " + P("reservationId"),
                new List<DbMapParameter> { Param("reservationId", DbType.Int32, reservationId) });
        }

        /// <summary>The room rows of active reservations that hold this room in the period.</summary>
        public static List<HotelReservationRoom> GetReservationsOnRoom(int roomId, DateTime from, DateTime to)
        {
            return GetActiveHotelReservationsForPeriod(from, to).SelectMany(r => r.ReservedRooms).Where(rr => rr.RoomId == roomId).ToList();
        }

        #endregion

        #region Guests

        /// <summary>The guest row, or null (its cards and services are read separately).</summary>
        public static HotelReservationGuest GetHotelReservationGuestById(int reservationGuestId)
        {
            return HotelReservationGuestMap.Select(reservationGuestId);
        }

        /// <summary>The reservation guest that was checked in as this visitor, or null.</summary>
        public static HotelReservationGuest GetReservationGuestByActiveVisitorId(int activeVisitorId)
        {
            if (activeVisitorId <= 0)
                return null;
            return HotelReservationGuestMap.SelectAllWhere("WHERE ActiveVisitorId = " + P("activeVisitorId"),
                new List<DbMapParameter> { Param("activeVisitorId", DbType.Int32, activeVisitorId) }).FirstOrDefault();
        }

        /// <summary>The reservation's guests by name, each with its cards, services and meals.</summary>
        public static List<HotelReservationGuest> GetReservationGuests(int reservationId)
        {
            List<HotelReservationGuest> guests = HotelReservationGuestMap.SelectAllWhere(
                "WHERE ReservationId = " + P("reservationId") + " ORDER BY Lastname, Firstname",
                new List<DbMapParameter> { Param("reservationId", DbType.Int32, reservationId) });
            foreach (HotelReservationGuest guest in guests)
            {
                guest.GuestCards = GetGuestCardsForReservationUser(guest.Id);
                guest.GuestAdditionalServices = GetGuestServicesForReservationUser(guest.Id);
                guest.SelectedMeals = HotelReservationGuestMealMap.SelectAllWhere("WHERE ReservationGuestId = " + P("guestId"),
                    new List<DbMapParameter> { Param("guestId", DbType.Int32, guest.Id) });
            }
            return guests;
        }

        /// <summary>The reservation guests whose stay lies in the period.</summary>
        public static List<HotelReservationGuest> GetHotelReservationGuestsForPeriod(DateTime from, DateTime to)
        {
            return HotelReservationGuestMap.SelectAllWhere("WHERE TimeIn < " + P("dateTo") + " AND TimeOut > " + P("dateFrom"),
                new List<DbMapParameter> { Param("dateTo", DBManager.DbDateType, to), Param("dateFrom", DBManager.DbDateType, from) });
        }

        /// <summary>Inserts a new guest (Id 0) or updates it; returns its id.</summary>
        public static int SaveHotelReservationGuest(HotelReservationGuest guest)
        {
            if (guest.Id == 0)
                return HotelReservationGuestMap.Insert(guest);
            HotelReservationGuestMap.Update(guest);
            return guest.Id;
        }

        /// <summary>Gives the reservation's guests the reservation's new arrival and departure.</summary>
        public static void UpdateHotelReservationGuestsData(int reservationId, DateTime timeIn, DateTime timeOut)
        {
            foreach (HotelReservationGuest guest in HotelReservationGuestMap.SelectAllWhere("WHERE ReservationId = " + P("reservationId"),
                new List<DbMapParameter> { Param("reservationId", DbType.Int32, reservationId) }))
            {
                guest.TimeIn = timeIn;
                guest.TimeOut = timeOut;
                HotelReservationGuestMap.Update(guest);
            }
        }

        public static void RemoveHotelReservationGuestById(int reservationGuestId)
        {
            HotelReservationGuest guest = HotelReservationGuestMap.Select(reservationGuestId);
            if (guest != null)
                HotelReservationGuestMap.Delete(guest);
        }

        public static void DeleteHotelReservationMealsForGuest(int reservationGuestId)
        {
            HotelReservationGuestMealMap.DeleteAllWhere("WHERE ReservationGuestId = " + P("guestId"),
                new List<DbMapParameter> { Param("guestId", DbType.Int32, reservationGuestId) });
        }

        #endregion

        #region Guest cards and services

        public static List<HotelReservationGuestCards> GetGuestCardsForReservationUser(int reservationGuestId)
        {
            return HotelReservationGuestCardsMap.SelectAllWhere("WHERE HotelReservationGuestId = " + P("guestId"),
                new List<DbMapParameter> { Param("guestId", DbType.Int32, reservationGuestId) });
        }

        public static List<HotelReservationGuestService> GetGuestServicesForReservationUser(int reservationGuestId)
        {
            return HotelReservationGuestServiceMap.SelectAllWhere("WHERE ReservationGuestId = " + P("guestId"),
                new List<DbMapParameter> { Param("guestId", DbType.Int32, reservationGuestId) });
        }

        public static int AddHotelReservationGuestCard(HotelReservationGuestCards card)
        {
            return HotelReservationGuestCardsMap.Insert(card);
        }

        public static int AddHotelReservationGuestService(HotelReservationGuestService service)
        {
            return HotelReservationGuestServiceMap.Insert(service);
        }

        public static void RemoveHotelReservationGuestCardById(int cardId)
        {
            HotelReservationGuestCards card = HotelReservationGuestCardsMap.Select(cardId);
            if (card != null)
                HotelReservationGuestCardsMap.Delete(card);
        }

        public static void RemoveHotelReservationGuestServiceById(int serviceId)
        {
            HotelReservationGuestService service = HotelReservationGuestServiceMap.Select(serviceId);
            if (service != null)
                HotelReservationGuestServiceMap.Delete(service);
        }

        #endregion
    }
}
