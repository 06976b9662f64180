/*
 * Works out where a user's time-attendance recalculation starts, flags incoming hardware events as
 * duplicates or as too old, and decides whether editing a user's date range is locked. The lock
 * check applies ordered rules: a reversed range first, then the global lock month, the
 * worktime-approval switches, and finally the user's last approved saldo under the configured
 * approval mode. Every path sets an unlock date through an out parameter. All checks read shared
 * TASettings values, and lock decisions are logged through the class-wide logger.
 */
using System;
using System.Linq;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.eVem.DTO;


namespace Fentevo.Application.TA;

public partial class TAUtils
{
    private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(TAUtils));

    /// <summary>
    /// izracuna od kdaj je potrebno ponovno izracunati TA
    /// </summary>
    public static DateTime GetUserRecalculateFromDate(User user, TAUserStatus userStatus, DateTime recalculateDate)
    {
        //izracuna TA od nazadnje izracunanega dne
        DateTime from = GetLastStartDay(userStatus);

        //ne izracunava nazaj čez user.TAStartDate niti davnik in ne čez recalculateDate
        DateTime minDate = DateTimeUtils.Clamp(user.TAStartDate, AccessRevision.InitialRevisionDate, recalculateDate.Date);

        // Example: StartDay on the 1st, TAStartDate on the 10th, recalculateDate on the 20th gives
        // minDate the 10th, so recalculation starts on the 10th.
        return DateTimeUtils.Clamp(from, minDate, recalculateDate.Date).Date;
    }

    private static DateTime GetLastStartDay(TAUserStatus userStatus)
    {
        // DateTime.MinValue means no start day is recorded, so it falls back to the settings' two
        // new-day dates.
        if (userStatus.StartDay > DateTime.MinValue)
            return userStatus.StartDay;

        return DateTimeUtils.MaxOrDefault(TASettings.LastNewDay, TASettings.LastNightWorkNewDay).Date;
    }

    public static bool IsEventDuplicated(HardwareEvent hardwareEvent, TAUserStatus userStatus)
    {
        // Only an exact match with the last user event counts, and events from the three listed
        // sources are never treated as duplicates.
        return hardwareEvent.EventTime == userStatus.LastUserEvent
               && hardwareEvent.EventSource != PelmeRia.EventSource.ExternalSuper
               && hardwareEvent.EventSource != PelmeRia.EventSource.WebAppEditor
               && hardwareEvent.EventSource != PelmeRia.EventSource.WebAppEmployee;
    }

    public static bool IsEventOld(HardwareEvent hardwareEvent, TAUserStatus userStatus)
    {
        // The settings hold local times, so they are converted to UTC to compare with the event's
        // UTC time.
        DateTime utcLastNewDay = TimeZoneInfo.ConvertTimeToUtc(TASettings.LastNewDay, TimeZoneInfo.Local);
        DateTime utcLastNightWorkNewDay = TimeZoneInfo.ConvertTimeToUtc(TASettings.LastNightWorkNewDay, TimeZoneInfo.Local);

        return (hardwareEvent.EventTime < userStatus.LastUserEvent) ||
               (hardwareEvent.UtcEventTime < utcLastNewDay) ||
               (hardwareEvent.UtcEventTime < utcLastNightWorkNewDay);
    }

    public static bool IsEditingLocked(int userId, DateTime eventTime)
    {
        // A single instant is checked as a one-day range.
        return IsEditingLocked(userId, eventTime, eventTime, out _);
    }

    public static bool IsEditingLocked(int userId, DateTime dateFrom, DateTime dateTo)
    {
        return IsEditingLocked(userId, dateFrom, dateTo, out _);
    }

    public static bool IsEditingLocked(int userId, DateTime dateFrom, DateTime dateTo, out DateTime dateUnlocked)
    {
        //negativno obdobje
        if (dateTo.Date < dateFrom.Date)
        {
            // A reversed range is always locked, whatever the settings say.
            dateUnlocked = dateFrom.Date.AddDays(1);

            log.LogMessage(
                Message.TA_EditingLocked,
                "Time attendance editing locked: negative period"
            );

            return true;
        }

        //zaklenjeno obdobje
        if (dateTo.Date <= TASettings.EditingLockMonth.Date)
        {
            // A range ending on or before the lock date is locked. Example: if the lock date is
            // the 31st, the range unlocks from the next day.
            dateUnlocked = TASettings.EditingLockMonth.Date.AddDays(1);

            log.LogMessage(
                Message.TA_EditingLocked,
                "Time attendance editing locked"
            );

            return true;
        }

        //odobritev delovnih dni ni omogocena
        if (!TASettings.EnableWorktimeApproval)
        {
            // With approval disabled, only the lock month limits the unlock date, and the range is
            // reported editable.
            dateUnlocked = DateTimeUtils.MaxOrDefault(dateFrom.Date, TASettings.EditingLockMonth.Date.AddDays(1));

            return false;
        }

        //odobritev delovnih dni ne zaklepa urejanja
        if (!TASettings.WorktimeApprovalLocksEditing)
        {
            dateUnlocked = DateTimeUtils.MaxOrDefault(dateFrom.Date, TASettings.EditingLockMonth.Date.AddDays(1));

            return false;
        }

        //ni odobrenega salda
        UserSaldo saldo = UserSaldoRepository.GetLastApproved(userId);
        if (saldo == null)
        {
            // With no approved saldo, nothing beyond the lock-month check applies, so the unlock
            // date is the range start.
            dateUnlocked = dateFrom.Date;

            return false;
        }

        switch (TASettings.WorktimeApprovalType)
        {
            //zaklenjeno v celoti
            case PeriodModes.MonthlyPeriod:
                // Example: a saldo for month 3 unlocks from the first day of month 4.
                dateUnlocked = DateTimeUtils.MaxOrDefault(dateFrom.Date, new DateTime(saldo.ForYear, saldo.Month, 1).AddMonths(1));
                break;

            //zaklenjeno glede na datum odobritve - zaklenjeno do odobritve
            case PeriodModes.ApprovalDate:
                dateUnlocked = DateTimeUtils.MaxOrDefault(dateFrom.Date, saldo.ApprovalDate.Date.AddDays(1));
                break;

            //vse drugo je zaklenjeno
            default:
                // An unknown approval mode locks the whole range.
                dateUnlocked = dateTo.Date.AddDays(1);

                log.LogMessage(
                    Message.TA_EditingLocked,
                    "Time attendance editing locked: worktime approval type not supported"
                );

                return true;
        }

        // Only the range end is compared, so a range that ends on or after the unlock date passes
        // even when its start is earlier.
        if (dateTo.Date < dateUnlocked)
        {
            log.LogMessage(
                Message.TA_EditingLocked,
                "Time attendance editing locked"
            );

            return true;
        }

        return false;
    }
}
