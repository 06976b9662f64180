/*
 * Applies a TARule to time-attendance events by checking its weekday and holiday flags.
 * ProcessEvent calls ShouldProcessEvent, which in turn calls IsEventOnActiveDay, and Do runs only
 * when that check passes. ProcessEvent returns true in every case, so the return value does not
 * tell a caller whether the rule matched.
 */
using Fentevo.Domain;
using System;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Application.Managers;

namespace Fentevo.Application.TA.Rules
{
    class TARuleBase
    {
        TARule RuleModel;

        /// <summary>
        /// This constructor leaves RuleModel null, so IsEventOnActiveDay throws
        /// NullReferenceException until a model is supplied.
        /// </summary>
        public TARuleBase()
        {

        }

        public TARuleBase(TARule model)
        {
            RuleModel = model;
        }

        public bool ProcessEvent(TAEvent e, TAWorktimesNavigator intervalNavigator)
        {
            if (ShouldProcessEvent(e, intervalNavigator))
            {
                Do(e, intervalNavigator);
            }

            return true;
        }

        public bool Do(TAEvent e, TAWorktimesNavigator intervalNavigator)
        {
            return true;
        }

        public bool ShouldProcessEvent(TAEvent e, TAWorktimesNavigator intervalNavigator)
        {
            if (!IsEventOnActiveDay(e, intervalNavigator))
                return false;

            return true;
        }

        public bool IsEventOnActiveDay(TAEvent e, TAWorktimesNavigator intervalNavigator)
        {

            // The region is looked up for every event, even when a weekday flag decides the
            // result, but it is used only by the holiday check.
            int empRegionId = intervalNavigator.GetRegionId(0, e.EventTime, null);

            // Returns at the first flag that matches the event's weekday, so Holiday is consulted
            // only when no weekday flag matched. For example, with only Holiday set, a Tuesday
            // event returns true exactly when HolidayRepository reports that date as a holiday for
            // the region.
            if (RuleModel.Monday && e.IsDayOfWeek(DayOfWeek.Monday))
                return true;
            else if (RuleModel.Tuesday && e.IsDayOfWeek(DayOfWeek.Tuesday))
                return true;
            else if (RuleModel.Wednesday && e.IsDayOfWeek(DayOfWeek.Wednesday))
                return true;
            else if (RuleModel.Thursday && e.IsDayOfWeek(DayOfWeek.Thursday))
                return true;
            else if (RuleModel.Friday && e.IsDayOfWeek(DayOfWeek.Friday))
                return true;
            else if (RuleModel.Saturday && e.IsDayOfWeek(DayOfWeek.Saturday))
                return true;
            else if (RuleModel.Sunday && e.IsDayOfWeek(DayOfWeek.Sunday))
                return true;
            else if (RuleModel.Holiday && HolidayRepository.IsHoliday(e.EventTime.Date, empRegionId))
                return true;
            else
                return false;
        }
    }
}
