/*
 * Static data-access helpers for place reservations, built over PlaceReservationMap. Queries build
 * SQL WHERE fragments with named DbMapParameter values and pass them to the map, which returns
 * PlaceReservation lists or counts. Reads leave out cancelled reservations and treat two periods
 * as overlapping when each starts before the other ends. Two in-memory routines then merge
 * back-to-back reservations of the same user into one entry: GetReservationsOptimised needs its
 * input already sorted the way GetReservations orders it, while MergePlaceReservation sorts by
 * itself. Writes go through Insert or Update on the same map.
 */
using Fentevo.Domain.AddonReservations;
using Fentevo.DomainMaps;
using System.Data;
using Fentevo.DAL;
using static Fentevo.Domain.AddonReservations.PlaceReservation;

namespace Fentevo.Application.Repositories
{
    public class AddonReservationsRepository
    {

        /// <summary>
        /// Loads one reservation by Id through the map; SetReservationStatus treats a null result
        /// as not found.
        /// </summary>
        public static PlaceReservation GetReservation(int id)
        {
            PlaceReservation pr = PlaceReservationMap.Select(id);

            return pr;
        }

        public static List<PlaceReservation> GetReservations(int locationId, DateTime reservationStart, DateTime reservationEnd)
        {
            // Wraps the single id in a one-element list so both overloads run the same query.
            return GetReservations(new List<int>() { locationId }, reservationStart, reservationEnd);
        }

        public static List<PlaceReservation> GetReservations(List<int> locationIds, DateTime reservationStart, DateTime reservationEnd)
        {
            // An empty list returns no rows without querying, while a null list skips the location
            // filter entirely and returns reservations for every location.
            if (locationIds != null && locationIds.Count == 0)
            {
                return new List<PlaceReservation>();
            }

            // Overlap test: a row is included when it starts before the period's end and ends
            // after its start, so touching edges don't count. For the period 10:00–12:00,
            // 08:00–10:00 is excluded and 11:00–13:00 is included.
            List<string> sqlLines = new List<string>()
            {
                // confirmed and pending
                "WHERE reservationState " + DBManager.NotEqualOperator + " :state",
                // dates
                "AND reservationStart < :toDate",
                "AND reservationEnd > :fromDate"
            };

            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name="state", ParamType=System.Data.DbType.Int32, Value= ReservationState.Cancelled },
                new DbMapParameter() { Name="fromDate", ParamType=DBManager.DbDateType, Value=reservationStart },
                new DbMapParameter() { Name="toDate", ParamType=DBManager.DbDateType, Value=reservationEnd },
            };

            if (locationIds != null)
            {
                // The integer ids are joined as text into the IN list, so [3, 7] gives "AND
                // locationId IN (3, 7)".
                sqlLines.Add("AND locationId IN (" + string.Join(", ", locationIds) + ")");
            }

            // This ordering puts each location's and user's reservations next to each other in
            // start order, which is the order GetReservationsOptimised needs to find adjacent
            // pieces.
            sqlLines.Add("ORDER BY locationId ASC, userId ASC, reservationStart ASC");

            List<PlaceReservation> rv = PlaceReservationMap.SelectAllWhere(string.Join("\n", sqlLines), parameters);
            return rv;
        }

        /// <summary>
        /// Only neighbouring entries are compared in one pass, so the input must already be grouped
        /// and sorted. Merged results are the input objects themselves, with reservationEnd
        /// extended in place.
        /// </summary>
        public static List<PlaceReservation> GetReservationsOptimised(List<PlaceReservation> tmpList)
        {
            // optimisation - reservations for the same user on the same place on the same day 
            // with reservationStart == previousReservationEnd are merged together
            List<PlaceReservation> rv = new List<PlaceReservation>();
            if (tmpList.Count > 0)
            {
                PlaceReservation lastPr = tmpList[0];

                for (int i = 1; i < tmpList.Count; i++)
                {
                    // Merge when the next piece starts exactly where the accumulated one ends, for
                    // the same user and location, and the accumulated start falls on the same day
                    // as the next end. 08:00–10:00 and 10:00–12:00 become 08:00–12:00, but
                    // 22:00–00:00 followed by 00:00–02:00 on the next day stays separate.
                    if (lastPr.reservationEnd == tmpList[i].reservationStart &&
                        lastPr.userId == tmpList[i].userId &&
                        lastPr.locationId == tmpList[i].locationId &&
                        lastPr.reservationStart.Date == tmpList[i].reservationEnd.Date)
                    {
                        lastPr.reservationEnd = tmpList[i].reservationEnd;
                    }
                    else
                    {
                        rv.Add(lastPr);
                        lastPr = tmpList[i];
                    }
                }
                // Adds the last accumulated reservation, which the loop never reaches in its else
                // branch.
                rv.Add(lastPr);
            }
            return rv;
        }

        /// <summary>
        /// Creates a reservation with reservationState left at its type default, inserts it through
        /// the map and returns the same object.
        /// </summary>
        public static PlaceReservation AddReservation(int userId, int locationId, DateTime reservationStart, DateTime reservationEnd, DateTime reservedOn)
        {
            PlaceReservation pr = new PlaceReservation();
            pr.userId = userId;
            pr.locationId = locationId;
            pr.reservationStart = reservationStart;
            pr.reservationEnd = reservationEnd;
            pr.reservedOn = reservedOn;

            PlaceReservationMap.Insert(pr);

            return pr;
        }

        /// <summary>
        /// Returns 0 when the reservation is missing or already in the requested state, otherwise
        /// the map's Update result. reservedOn is overwritten only when a value is supplied.
        /// </summary>
        public static int SetReservationStatus(int id, PlaceReservation.ReservationState reservationState, DateTime? reservedOn = null)
        {
            PlaceReservation res = GetReservation(id);
            if (res == null)
            {
                return 0;
            }
            if (res.reservationState == reservationState)
            {
                // nothing to do
                return 0;
            }
            if (reservedOn.HasValue)
            {
                res.reservedOn = reservedOn.Value;
            }
            res.reservationState = reservationState;
            return PlaceReservationMap.Update(res);
        }

        public static void SaveReservation(PlaceReservation pr)
        {
            // Id 0 marks an unsaved reservation, which is inserted; any other Id is updated.
            if (pr.Id == 0)
                PlaceReservationMap.Insert(pr);
            else
                PlaceReservationMap.Update(pr);
        }

        /// <summary>
        /// checks if a given range of dates are free to book on a given place
        /// </summary>
        /// <param name="reservationId">Id of saved reservation to be updated, 0 if new reservation</param>
        /// <param name="placeId">Id of the place</param>
        /// <param name="start">start of the period, inclusive</param>
        /// <param name="end">end of the period, exclusive</param>
        /// <returns></returns>
        public static bool CheckIfReservationPeriodAvailable(int reservationId, int placeId, DateTime start, DateTime end)
        {
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter() { Name = "placeId", ParamType = System.Data.DbType.Int32, Value = placeId },
                new DbMapParameter() { Name="reservationStart", ParamType=DBManager.DbDateType, Value=start },
                new DbMapParameter() { Name="reservationEnd", ParamType=DBManager.DbDateType, Value=end },
            };

            // The cancelled state is written into the SQL as an integer literal. The overlap test
            // matches GetReservations, with end exclusive: a reservation ending exactly at start
            // does not conflict.
            string sql = "WHERE reservationState " + DBManager.NotEqualOperator + " " + ((int)ReservationState.Cancelled).ToString() +
                            " " + "AND locationId =" + DBManager.DbParamChar + "placeId " +
                            "AND reservationEnd > " + DBManager.DbParamChar + "reservationStart " +
                            "AND reservationStart < " + DBManager.DbParamChar + "reservationEnd";

            // When an existing reservation is edited, its own row is left out so it does not clash
            // with its current period.
            if (reservationId > 0)
            {
                parameters.Add(new DbMapParameter() { Name = "reservationId", ParamType = System.Data.DbType.Int32, Value = reservationId });

                sql = sql + " AND Id " + DBManager.NotEqualOperator + " " + DBManager.DbParamChar + "reservationId";
            }

            int count = PlaceReservationMap.Count(sql, parameters);

            // The period is free only when no overlapping, non-cancelled reservation was counted.
            return count == 0;
        }

        /// <summary>
        /// Merge user's reservations for the same place and consecutive dates
        /// </summary>
        /// <param name="placeReservations"></param>
        /// <returns></returns>
        public static List<PlaceReservation> MergePlaceReservation(List<PlaceReservation> placeReservations)
        {
            List<PlaceReservation> rv = new List<PlaceReservation>();
            PlaceReservation current = null;

            // Sorts by start time only. Location is never compared, so reservations from different
            // places could be joined.
            foreach (PlaceReservation res in placeReservations.OrderBy(res => res.reservationStart))
            {
                if (current == null)
                {
                    current = res;
                    continue;
                }
                // For example, one user's 09:00–10:00 and 10:00–11:00 become 09:00–11:00. A
                // different user's reservation between them in start order breaks the chain.
                if (current.userId == res.userId &&
                    current.reservationEnd == res.reservationStart)
                {
                    current.reservationEnd = res.reservationEnd;
                    continue;
                }
                else
                {
                    rv.Add(current);
                    current = res;
                }
            }
            // current stays null only for an empty input, which then yields an empty list.
            if (current != null)
            {
                rv.Add(current);
            }
            return rv;
        }
    }
}
