/*
 * Builds the data behind the hotel reports. GetHotelStructure copies the place tree and prunes
 * every branch that has no room under it. GetHotelRoomStatusForDay groups the reservations active
 * on a day by room and derives one status per room from how many reservations the room has and how
 * their times fall. GetActiveAndReservationGuestDataForPeriod queries active visitors and
 * reservation guests together for a date range. It then calls GetAndSetGuestStatuses to flag
 * arriving or departing guests according to the filters.
 */
using System.Text.Json;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Translations;
using Fentevo.Models;
using System.Text;
using Fentevo.Application.Reports;
using System.Web;
using System.Data.Common;
using giof = Fentevo.FentevoLib.Translations.TranslationManager.CommonTranslations;

namespace Fentevo.Application.Repositories.Hotel;

public static class HotelReportsRepository
{
	public static List<Place> GetHotelStructure()
	{
		List<Place> places = PlacesRepository.GetStructuredPlaces();

		// Pruning rewrites the Places lists, so it runs on copies and the lists returned by
		// PlacesRepository are left unchanged.
		List<Place> clonedPlaces = ClonePlaces(places);

		// Remove all empty parents
		List<Place> filteredPlaces = RemoveEmptyElements(clonedPlaces, PlaceTypes.Room);

		return filteredPlaces;
	}

	/// <summary>
	/// Deep-copies only Id, Name, Type, isHotelRoom, HotelRoomId and the child list, so any other
	/// property of a copy keeps its default. Every Places list must be non-null, because a null
	/// list throws when the loop iterates it.
	/// </summary>
	private static List<Place> ClonePlaces(List<Place> places)
	{
		List<Place> clonedPlaces = new List<Place>();
		foreach (Place place in places)
		{
			Place clonedPlace = new()
			{
				Id = place.Id,
				Name = place.Name,
				Type = place.Type,
				isHotelRoom = place.isHotelRoom,
				HotelRoomId = place.HotelRoomId,
				Places = ClonePlaces(place.Places)
			};
			clonedPlaces.Add(clonedPlace);
		}

		return clonedPlaces;
	}

	/// <summary>
	/// Works bottom-up: a node's children are filtered first, and the node is kept if it is of
	/// leafType or still has children. Example: a floor whose only child is an empty corridor loses
	/// the corridor and is then dropped itself.
	/// </summary>
	private static List<Place> RemoveEmptyElements(List<Place> original, PlaceTypes leafType)
	{
		List<Place> filtered = new List<Place>();
		foreach (Place node in original)
		{
			List<Place> children = RemoveEmptyElements(node.Places, leafType);
			node.Places = children;
			if (node.Type == leafType || node.Places.Count > 0)
			{
				filtered.Add(node);
			}
		}
		return filtered;
	}

	public static List<RoomStatus> GetHotelRoomStatusForDay(DateTime day)
	{
		List<RoomStatus> roomStatuses = new List<RoomStatus>();


		List<HotelRoom> hotelRooms = HotelRoomRepository.GetAllHotelRooms();//all rooms
		// Reservations are fetched for the day's midnight, but the comparisons below use day with
		// its time of day.
		List<HotelReservation> hotelReservations = HotelReservationRepository.GetActiveHotelReservationsForDay(day.Date);//all reservations for start of selected day

		DateTime dayStart = day; //Watch out if you want to show status at midnight

		//sort reservations by roomId
		Dictionary<int, List<HotelReservation>> roomReservations = new Dictionary<int, List<HotelReservation>>();
		// A reservation is added once for each reserved room, so a room's count is the number of
		// reservation-room entries for it.
		foreach (HotelReservation reservation in hotelReservations)
		{
			foreach (HotelReservationRoom room in reservation.ReservedRooms)
			{
				if (roomReservations.ContainsKey(room.RoomId))
				{
					roomReservations[room.RoomId].Add(reservation);
				}
				else
				{
					roomReservations.Add(room.RoomId, new List<HotelReservation> { reservation });
				}
			}
		}


		foreach (HotelRoom room in hotelRooms)
		{
			RoomStatus rStatus = new();
			rStatus.HotelRoomId = room.Id;

			// No reservations means Available, one is judged by its own times, two are judged
			// against each other, and three or more are always OverlappingReservation.
			List<HotelReservation> roomReservation = roomReservations.ContainsKey(room.Id) ? roomReservations[room.Id] : new List<HotelReservation>();
			if (roomReservation.Count > 0)
			{
				if (roomReservation.Count == 1)
				{
					HotelReservation res = roomReservation[0];
					// The checks are strict, so a single reservation that starts exactly at
					// dayStart or ends at or before it matches no branch. It keeps RoomStatus's
					// initial CurrentRoomStatus.
					if (res.TimeIn < dayStart && res.TimeOut > dayStart) // occupied
					{
						if (res.TimeOut.Date == dayStart.Date) // checkout in selected day
						{
							rStatus.CurrentRoomStatus = HotelRoomStatus.OccupiedDepartingToday;
						}
						else // TimeIn is in the past, TimeOut is in the future and present
						{
							rStatus.CurrentRoomStatus = HotelRoomStatus.Occupied;
						}
					}
					else if (res.TimeIn > dayStart) // Reserved
					{
						rStatus.CurrentRoomStatus = HotelRoomStatus.Reserved;
					}
				}
				else if (roomReservation.Count == 2)
				{
					// Once sorted, index 0 is the earlier arrival, which is treated as the
					// departing stay, and index 1 as the arriving one.
					roomReservation = roomReservation.OrderBy(rbr => rbr.TimeIn).ToList();
					HotelReservation checkOutRes = roomReservation[0];
					HotelReservation checkInRes = roomReservation[1];
					if (checkOutRes.TimeOut > checkInRes.TimeIn) // overlapping
					{
						rStatus.CurrentRoomStatus = HotelRoomStatus.OverlappingReservation;
					}
					else if (checkOutRes.TimeOut < dayStart && checkInRes.TimeIn > dayStart)
					{
						// Example: if day is noon, one stay ends at ten in the morning and the
						// next starts at two in the afternoon, the result is CleanReady. If day is
						// midnight, the first test fails and the result is DepartingAndArriving.
						rStatus.CurrentRoomStatus = HotelRoomStatus.CleanReady;
					}
					else
					{
						rStatus.CurrentRoomStatus = HotelRoomStatus.DepartingAndArriving;
					}
				}
				else
				{
					rStatus.CurrentRoomStatus = HotelRoomStatus.OverlappingReservation;
				}
			}
			else
			{
				rStatus.CurrentRoomStatus = HotelRoomStatus.Available;
			}
			roomStatuses.Add(rStatus);

		}
		return roomStatuses;
	}

	//method to determine visitor status
	public static void GetAndSetGuestStatuses(ref List<ReportDisplayData> displayData, HotelReportFilters filters)
	{
		// Counts how many of the three show options are set, from 0 to 3.
		int reportOptionsSelected = Convert.ToInt32(filters.ShowArrivingGuests) +
		                            Convert.ToInt32(filters.ShowCurrentGuests) +
		                            Convert.ToInt32(filters.ShowDepartingGuests);

		// when only one report option selected
		int guestStatus = 0;
		// If only the current-guests option is set, guestStatus stays 0, so every row is cleared.
		if (reportOptionsSelected == 1)
		{
			if (filters.ShowArrivingGuests)
				guestStatus = (int)GuestStatus.ArrivingGuest;
			else if (filters.ShowDepartingGuests)
				guestStatus = (int)GuestStatus.DepartingGuest;
		}

		// Both dates must be set, because .Value throws on a null date.
		DateTime fromDate = filters.DateFrom.Value;
		DateTime toDate = filters.DateTo.Value;
		bool withinSingleDay = (fromDate.Date == toDate.Date);
		// true if checking on the same day, false if over multiple days

		// Process data
		foreach (ReportDisplayData data in displayData)
		{
			// With no option set, no branch runs and every GuestStatus keeps its value.
			if (reportOptionsSelected > 1)
			{
				if (withinSingleDay)
				{
					guestStatus = 0; // Clear status data from previous
                    // On a single day, departing wins over arriving, so a guest who arrives and
                    // leaves that day is marked DepartingGuest.
                    if (toDate.Date == data.TimeOut.Date && filters.ShowDepartingGuests)
						guestStatus = (int)GuestStatus.DepartingGuest;
					else if (fromDate.Date == data.TimeIn.Date && filters.ShowArrivingGuests)
						guestStatus = (int)GuestStatus.ArrivingGuest;
					data.GuestStatus = guestStatus;
				}
				else // Over multiple days
				{
					// Over several days, only these two option pairs are handled. If all three are
					// set, only the first pair applies. Arriving plus departing without current
					// changes nothing.
					if (filters.ShowArrivingGuests && filters.ShowCurrentGuests)
					{
						// Only guests arriving on the last day of the range are marked. Arrivals
						// on earlier days get 0.
						if (toDate.Date == data.TimeIn.Date)
							guestStatus = (int)GuestStatus.ArrivingGuest;
						else guestStatus = 0;
						data.GuestStatus = guestStatus;
					}
					else if (filters.ShowCurrentGuests && filters.ShowDepartingGuests) {
						// Only guests leaving on the first day of the range are marked.
						if (fromDate.Date == data.TimeOut.Date)
							guestStatus = (int)GuestStatus.DepartingGuest;
						else guestStatus = 0;
						data.GuestStatus = guestStatus;
					}
				}
			}
			else if (reportOptionsSelected == 1)
			{
				data.GuestStatus = guestStatus;
			}
		}
	}

	/// <summary>
	/// Returns one row for each active visitor and/or reservation guest that matches the selected
	/// options, ordered by arrival, last name and first name. If DateFrom is after DateTo it
	/// returns an empty list. A null on either date makes that comparison false, so both dates must
	/// be set.
	/// </summary>
	public static List<ReportDisplayData> GetActiveAndReservationGuestDataForPeriod(HotelReportFilters filters)
	{
		// Check if we need to generate the report, return empty
		if (filters.DateFrom > filters.DateTo) return new List<ReportDisplayData>();

		List<ReportDisplayData> displayData = new List<ReportDisplayData>();

        using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
		{
			// The FULL JOIN keeps visitors without a guest row and guests without a visitor. Every
			// merged column prefers the ActiveVisitors value, and the reservation and room are
			// joined on whichever id is present. The column order matters because the reader below
			// reads columns by position 0 to 13.
			cmd.CommandText = String.Join("\n", new[] {
				"SELECT",
				"    av.Id AS ActiveVisitorId,",
				"    hr.Firstname AS ReservationName,",
				"    hr.GuestType AS ReservationType,",
				"    CASE WHEN av.Firstname IS NOT NULL THEN av.Firstname ELSE hrg.Firstname END AS Firstname,",
				"    CASE WHEN av.Lastname IS NOT NULL THEN av.Lastname ELSE hrg.Lastname END AS Lastname,",
				"    CASE WHEN av.Company IS NOT NULL THEN av.Company ELSE hrg.Company END AS Company,",
				"    hrm.Id AS RoomId,",
				"    hrm.Name AS RoomName,",
				"    CASE WHEN av.TimeIn IS NOT NULL THEN av.TimeIn ELSE hrg.TimeIn END AS TimeIn,",
				"    CASE WHEN av.TimeOut IS NOT NULL THEN av.TimeOut ELSE hrg.TimeOut END AS TimeOut,",
				"    hr.NumberOfRooms AS NumberOfRooms,",
				"    hr.NumberOfAdults AS NumberOfAdults,",
				"    hr.NumberOfChildren AS NumberOfChildren,",
				"    CASE WHEN av.Comments IS NOT NULL THEN av.Comments ELSE hrg.Comment END AS Comment",
				"FROM ActiveVisitors av",
				"FULL JOIN HotelReservationGuests hrg",
				"    ON hrg.ActiveVisitorId = av.Id",
				"LEFT JOIN HotelReservations hr",
				"    ON hr.Id = CASE WHEN av.ReservationId IS NOT NULL THEN av.ReservationId ELSE hrg.ReservationId END",
				"LEFT JOIN HotelRooms hrm",
				"    ON hrm.Id = CASE WHEN av.GuestRoomId IS NOT NULL THEN av.GuestRoomId ELSE hrg.HotelRoomId END"
			});

			List<string> whereClauses = new List<string>();

			// Arriving means TimeIn falls from midnight of DateFrom up to, but not including,
			// midnight after DateTo.
			if (filters.ShowArrivingGuests) whereClauses.Add(
				$"(hrg.TimeIn >= {DBManager.DbParamChar}minDateFrom AND hrg.TimeIn < {DBManager.DbParamChar}maxDateTo)" +
				$" OR (av.TimeIn >= {DBManager.DbParamChar}minDateFrom AND av.TimeIn < {DBManager.DbParamChar}maxDateTo)"
			);
			// Current means the stay starts before the end of the first day and lasts at least to
			// the start of the last day. Example: for a three-day range starting on day D, TimeIn
			// must be before D+1 and TimeOut must be on or after D+2.
			if (filters.ShowCurrentGuests) whereClauses.Add(
				$"(hrg.TimeIn < {DBManager.DbParamChar}maxDateFrom AND hrg.TimeOut >= {DBManager.DbParamChar}minDateTo)" +
				$" OR (av.TimeIn < {DBManager.DbParamChar}maxDateFrom AND av.TimeOut >= {DBManager.DbParamChar}minDateTo)"
			);
			// Departing means TimeOut falls inside the same half-open range used for arrivals.
			if (filters.ShowDepartingGuests) whereClauses.Add(
				$"(hrg.TimeOut >= {DBManager.DbParamChar}minDateFrom AND hrg.TimeOut < {DBManager.DbParamChar}maxDateTo)" +
				$" OR (av.TimeOut >= {DBManager.DbParamChar}minDateFrom AND av.TimeOut < {DBManager.DbParamChar}maxDateTo)"
			);

			// Each clause is itself two conditions joined by OR, and the clauses are also joined
			// by OR, so a row that matches any part is returned.
			if (whereClauses.Count > 0)
			{
				cmd.CommandText += "\nWHERE "+String.Join("\nOR ", whereClauses);
			}
			else // No filters selected
			{
				// With no option set, any stay that overlaps the range at all is returned.
				cmd.CommandText += $"\nWHERE (hrg.TimeIn < {DBManager.DbParamChar}maxDateTo AND hrg.TimeOut >= {DBManager.DbParamChar}minDateFrom) OR (av.TimeIn < {DBManager.DbParamChar}maxDateTo AND av.TimeOut >= {DBManager.DbParamChar}minDateFrom)";
			}

			cmd.CommandText += "\n" + String.Join("\n", new[] {
				"ORDER BY",
				"    CASE WHEN av.TimeIn IS NOT NULL THEN av.TimeIn ELSE hrg.TimeIn END,",
				"    CASE WHEN av.Lastname IS NOT NULL THEN av.Lastname ELSE hrg.Lastname END,",
				"    CASE WHEN av.Firstname IS NOT NULL THEN av.Firstname ELSE hrg.Firstname END"
			});

			// All four bounds are midnights: the start of DateFrom, the start of the day after
			// DateFrom, the start of DateTo, and the start of the day after DateTo.
			cmd.AddParameter("minDateFrom", DBManager.DbDateType, filters.DateFrom?.Date);
			cmd.AddParameter("maxDateFrom", DBManager.DbDateType, filters.DateFrom?.Date.AddDays(1));
			cmd.AddParameter("minDateTo", DBManager.DbDateType, filters.DateTo?.Date);
			cmd.AddParameter("maxDateTo", DBManager.DbDateType, filters.DateTo?.Date.AddDays(1));

			// Rows without a matching room show the mm_error text in codeksDefaultLanguage, not in
			// the current user's language.
			string untranslatedUnknownRoom = TranslationManager.Translate("mm_error", Fentevo.Application.Managers.CodeksConfigManager.codeksDefaultLanguage);

		    using (DbDataReader r = cmd.ExecuteReader())
		    {
		        while (r.HasRows && r.Read())
		        {
		            // NULL columns become 0, an empty string or DateTime.MinValue. A MinValue time
		            // never matches a range date in GetAndSetGuestStatuses, so such rows are left
		            // at status 0 or unchanged.
		            ReportDisplayData data = new()
		            {
		                ActiveVisitorId = r.IsDBNull(0) ? 0 : r.GetInt32(0),
		                ReservationName = r.IsDBNull(1) ? string.Empty : r.GetString(1),
		                ReservationType = r.IsDBNull(2) ? 0 : r.GetInt32(2),
		                Firstname = r.IsDBNull(3) ? string.Empty : r.GetString(3),
		                Lastname = r.IsDBNull(4) ? string.Empty : r.GetString(4),
		                Company = r.IsDBNull(5) ? string.Empty : r.GetString(5),
		                RoomId = r.IsDBNull(6) ? 0 : r.GetInt32(6),
		                RoomName = r.IsDBNull(7) ? untranslatedUnknownRoom : r.GetString(7),
		                TimeIn = r.IsDBNull(8) ? DateTime.MinValue : r.GetDateTime(8),
		                TimeOut = r.IsDBNull(9) ? DateTime.MinValue : r.GetDateTime(9),
		                NumberOfRooms = r.IsDBNull(10) ? 0 : r.GetInt32(10),
		                NumberOfAdults = r.IsDBNull(11) ? 0 : r.GetInt32(11),
		                NumberOfChildren = r.IsDBNull(12) ? 0 : r.GetInt32(12),
		                Comment = r.IsDBNull(13) ? string.Empty : r.GetString(13)
		            };
		            displayData.Add(data);
		        }
		    }
        }
		// Statuses are set afterwards, in memory, from the same filters and dates that built the
		// query.
		GetAndSetGuestStatuses(ref displayData, filters);

		return displayData;
	}
}
