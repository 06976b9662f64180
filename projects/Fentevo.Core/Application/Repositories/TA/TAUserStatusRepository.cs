/*
 * Loads, resets, saves and counts per-user time-attendance status records kept in the generic
 * object collection, and pushes the count of users inside to hardware controllers. GetForUser
 * looks up a stored record for a user and temp flag and resolves its statistic and intervals from
 * their stored ids. When no record exists, it falls back to a status reset by InitUserDayStatus.
 * SetCounterOnTAControllers finds the controllers behind time-attendance readers and writes the
 * total from GetCurrentInHouseUsers to each of them once.
 */
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Repositories.TA
{
    public class TAUserStatusRepository
    {
        /// <summary>
        /// Obtiene el estado de un usuario o, en caso de no existir el registro actual, devuelve un Status nuevo generado para el día actual
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="isTemp"></param>
        /// <returns></returns>
        public static TAUserStatus GetForUser(int userId, bool isTemp)
        {
            // The fallback status is only built and reset here, not saved, so a caller must pass
            // it to Save to keep it.
            return GetForUserIfExists(userId, isTemp) ?? InitUserDayStatus(new TAUserStatus(userId, isTemp));
        }

        public static TAUserStatus GetForUserIfExists(int userId, bool isTemp)
        {
            // If several records match both the user id and the temp flag, only the first is used.
            // When none match, FirstOrDefault gives null, and the method returns that null
            // unchanged.
            TAUserStatus userStatus = FentevoObjectCollection<TAUserStatus>.GetByPropertyIfSet("userId", userId).FirstOrDefault(us => us.isTemp == isTemp);

            if (userStatus != null)
            {
                Statistic statistic = StatisticsRepository.GetById(userStatus.StatisticId);
                Interval interval = TimetablesRepository.GetInterval(userStatus.IntervalId);
                Interval permitInterval = TimetablesRepository.GetInterval(userStatus.PermitIntervalId);
                Interval overtimeAnnounceInterval = TimetablesRepository.GetInterval(userStatus.OvertimeAnnounceIntervalId);
                Interval dayEntryInterval = TimetablesRepository.GetInterval(userStatus.DayEntryIntervalId);
                Interval dayLastEntryInterval = TimetablesRepository.GetInterval(userStatus.DayLastEntryIntervalId);
                Interval dayExitInterval = TimetablesRepository.GetInterval(userStatus.DayExitIntervalId);
                Interval pairInterval = TimetablesRepository.GetInterval(userStatus.PairIntervalId);

                userStatus.SetStatistic(statistic);
                // An interval lookup that gives null is replaced with IntervalUndefined, so later
                // code always receives an interval object. The statistic has no such fallback and
                // may be set to null.
                userStatus.SetInterval(interval ?? TASettings.IntervalUndefined);
                userStatus.SetPermitInterval(permitInterval ?? TASettings.IntervalUndefined);
                userStatus.SetOvertimeAnnounceInterval(overtimeAnnounceInterval ?? TASettings.IntervalUndefined);
                userStatus.SetDayEntryInterval(dayEntryInterval ?? TASettings.IntervalUndefined);
                userStatus.SetDayLastEntryInterval(dayLastEntryInterval ?? TASettings.IntervalUndefined);
                userStatus.SetDayExitInterval(dayExitInterval ?? TASettings.IntervalUndefined);
                userStatus.SetPairInterval(pairInterval ?? TASettings.IntervalUndefined);
            }

            return userStatus;
        }

        /// <summary>
        /// Inicializa el estado de un día determinado para un usuario
        /// </summary>
        /// <param name="userStatus"></param>
        public static TAUserStatus InitUserDayStatus(TAUserStatus userStatus)
        {
            userStatus.IsFirstEvent = true;
            userStatus.IsPresent = false;
            userStatus.IsInHouse = false;

            userStatus.isInMultiDay = false;
            userStatus.isInNightShift = false;
            userStatus.IsDaySumCondition = false;
            // Clearing the statistic reference here and setting StatisticId to -1 further down
            // keeps the object and its stored id in agreement.
            userStatus.SetStatistic(null);

            userStatus.SetInterval(TASettings.IntervalUndefined);
            userStatus.SetPermitInterval(TASettings.IntervalUndefined);
            userStatus.SetOvertimeAnnounceInterval(TASettings.IntervalUndefined);

            userStatus.SetDayEntryInterval(TASettings.IntervalUndefined);
            userStatus.SetDayExitInterval(TASettings.IntervalUndefined);
            userStatus.SetDayLastEntryInterval(TASettings.IntervalUndefined);

            // DateTime.MinValue marks each timestamp as not yet recorded for the day, just as -1
            // does for the place and statistic ids below.
            userStatus.StartDay = DateTime.MinValue;

            userStatus.DayEntry = DateTime.MinValue;
            userStatus.DayExit = DateTime.MinValue;
            userStatus.DayLastEntry = DateTime.MinValue;

            userStatus.DayEntryEvent = DateTime.MinValue;
            userStatus.DayExitEvent = DateTime.MinValue;
            userStatus.DayLastEntryEvent = DateTime.MinValue;

            userStatus.LastUserEvent = DateTime.MinValue;
            userStatus.InTime = DateTime.MinValue;

            userStatus.DayEntryCardNumber = null;
            userStatus.DayExitCardNumber = null;
            userStatus.DayLastEntryCardNumber = null;

            userStatus.DayEntryText = string.Empty;
            userStatus.DayExitText = string.Empty;
            userStatus.DayLastEntryText = string.Empty;

            userStatus.isDayEntryError = false;
            userStatus.isExitError = false;
            userStatus.isDayLastEntryError = false;

            userStatus.DayEntryPlaceId = -1;
            userStatus.DayExitPlaceId = -1;
            userStatus.DayLastEntryPlaceId = -1;
            userStatus.DayQuotaPlaceId = -1;

            userStatus.StatisticId = -1;

            userStatus.SetPairInterval(TASettings.IntervalUndefined);

            userStatus.PairInTime = DateTime.MinValue;
            userStatus.PairOutTime = DateTime.MinValue;

            userStatus.PairEntryEvent = DateTime.MinValue;
            userStatus.PairExitEvent = DateTime.MinValue;

            userStatus.PairEventText = string.Empty;
            userStatus.PairEntryPlaceId = -1;
            userStatus.PairExitPlaceId = -1;
            userStatus.PairStatisticId = -1;

            return userStatus;
        }

        /// <summary>
        /// Passes the status straight to the collection. Unlike GetForUserIfExists, it does not
        /// touch the related statistic or interval objects.
        /// </summary>
        public static int Save(TAUserStatus userStatus)
        {
            return FentevoObjectCollection<TAUserStatus>.Save(userStatus);
        }

        public static List<TAUserStatus> GetAllCurrent()
        {
            // Records count as current only when isTemp is false, so temporary statuses are left
            // out of every count built on this list.
            List<TAUserStatus> toReturn = FentevoObjectCollection<TAUserStatus>.GetByPropertyIfSet("isTemp", false);

            return toReturn;
        }

        public static int GetCurrentInHouseUsers()
        {
            int toReturn = 0;

            // A status counts only if it is in house, its user can still be found, and that user
            // is flagged for time attendance. For example, three in-house records where one user
            // is missing and one is not time-attendance give 1.
            foreach (TAUserStatus userStatus in GetAllCurrent().Where(u => u.IsInHouse))
            {
                User user = UsersRepository.GetUser(userStatus.userId);

                if (user == null) continue;

                if (!user.IsTimeAttendance) continue;

                toReturn++;
            }

            return toReturn;
        }

        public static void SetCounterOnTAControllers()
        {
            List<int> taControllers = new List<int>();

            // Only time-attendance IN_OUT places with a connected reader qualify. The reader's
            // Parent is treated as the controller id, and a parent of 0 or one the hardware
            // manager does not know is skipped.
            foreach (Place terminal in PlacesRepository.All().Where(p => p.isTimeAttendance && p.Type == PlaceTypes.IN_OUT && p.ConnectedReader > 0))
            {
                Reader termianlReader = HardwareRepository.GetReaderById(terminal.ConnectedReader);

                if (termianlReader == null) continue;

                if (termianlReader.Parent == 0) continue;

                if (!HardwareManager.Instance.FENVIRO.HasController(termianlReader.Parent)) continue;

                taControllers.Add(termianlReader.Parent);
            }

            // Returning early avoids counting users inside when there is no controller to update.
            if (taControllers.Count == 0)
                return;

            int totalUsersInside = GetCurrentInHouseUsers();

            // Distinct makes sure a controller shared by several terminals is written only once.
            // The total is computed once before the loop, so every controller receives the same
            // value.
            foreach (int taController in taControllers.Distinct())
                HardwareManager.Instance.SetCounterValue(3, totalUsersInside, taController);
        }
    }
}
