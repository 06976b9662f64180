/*
 * Describes one ordered-menu entry with menu, menu group, schedule and interval ids, a date and a
 * status code.
 */
using System;

namespace Fentevo.Rest.Services.Apps.Lunch
{
    public class LunchGetOrderedMenuIdData
    {

        public LunchGetOrderedMenuIdData()
        {}

        /// <summary>
        /// Fills every property in one call, and the status argument lands in LunchStatus. The
        /// empty constructor above lets serializers create instances.
        /// </summary>
        public LunchGetOrderedMenuIdData(int menuId, int menuGroupId, DateTime date, int scheduleId,
            int intervalId, int status)
        {
            MenuId = menuId;
            MenuGroupId = menuGroupId;
            Date = date;
            ScheduleId = scheduleId;
            IntervalId = intervalId;
            LunchStatus = status;
        }

        public int MenuId { get; set; }
        public int MenuGroupId { get; set; }
        public DateTime Date { get; set; }
        public int ScheduleId { get; set; }
        public int IntervalId { get; set; }
        public int LunchStatus { get; set; }
    }
}
