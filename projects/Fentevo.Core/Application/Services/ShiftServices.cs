/*
 * Emails each time-attendance user a table of their planned timetables for a date range, as a
 * background task. SendNotificationsState filters the users when it is built. SendNotifications
 * holds the global write lock for the whole run, then locks each user and opens a transaction. It
 * skips users with no shift in the range and builds one HTML row per day. The rows go into a
 * table, optionally wrapped in the configured mail template, and the mail is sent. Progress is
 * reported after each user that is not skipped.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.TA;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;
using Fentevo.FentevoLib.Translations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Fentevo.Application.Services
{
    public class ShiftServices
    {
        public class SendNotificationsState
        {
            public List<User> Users;
            public DateTime DateFrom;
            public DateTime DateTo;

            public SendNotificationsState(List<User> users, DateTime dateFrom, DateTime dateTo)
            {
                // Only users flagged for time attendance and with a mail address that passes
                // validation are kept, so no later step checks the address.
                Users = users.FindAll(u => u.IsTimeAttendance && Validators.IsValidMailAddress(u.Email));
                DateFrom = dateFrom;
                DateTo = dateTo;
            }
        }

        public static async Task SendNotifications(BackgroundTask task)
        {
            SendNotificationsState state = (SendNotificationsState)task.State;

            using (LockManager.Locker.WriteLock())
            {
                // The loop runs over the filtered list, and the progress math divides by its
                // count.
                for (int i=0; i<state.Users.Count; i++)
                {
                    User user = state.Users[i];

                    using (user.Locker.ObjectWriteLock())
                    {
                        using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                        {
                            var navigator = new TAWorktimesNavigator(user.Id, state.DateFrom, state.DateTo);

                            // A user with no shift on any day of the range gets no mail. The
                            // continue leaves the transaction without committing and skips the
                            // progress report for that user.
                            if (!CheckShiftSchedule(navigator, state.DateFrom, state.DateTo))
                            {
                                continue;
                            }

                            string subject = string.Join(" ", new string[]
                            {
                                TranslationManager.Translate("ta_planned_shift_work", language: user.Language),
                                TranslationManager.Translate("mm_from", language: user.Language).ToLower(),
                                state.DateFrom.ToString("d"),
                                TranslationManager.Translate("mm_to", language: user.Language).ToLower(),
                                state.DateTo.ToString("d"),
                                $"({user.LastAndFirstName})"
                            });
                            string tbody = string.Empty;

                            // The range is inclusive at both ends. If DateFrom is after DateTo
                            // there are no rows, and CheckShiftSchedule has already skipped the
                            // user.
                            for (DateTime date = state.DateFrom; date <= state.DateTo; date = date.AddDays(1))
                            {
                                Timetable timetable = navigator.GetTimetable(0, date);
                                int regionId = navigator.GetRegionId(0, date);
                                List<Holiday> holidays = HolidayRepository.GetForRegion(regionId, date);

                                string rowStyle, rowTitle;

                                // A holiday outranks a weekend for the row colour. The holiday
                                // names, one per line, become the row's title tooltip.
                                if (holidays.Count > 0)
                                {
                                    rowStyle = "background-color: #edd; color: #000;";
                                    rowTitle = $" title=\"{string.Join("\n", holidays.Select(static h => h.Name))}\"";
                                }
                                else if (date.IsWeekend())
                                {
                                    rowStyle = "background-color: #eee; color: #000;";
                                    rowTitle = string.Empty;
                                }
                                else
                                {
                                    rowStyle = "background-color: #fff; color: #000;";
                                    rowTitle = string.Empty;
                                }

                                // Only one border is added, with the longest period winning. For
                                // example, 31 December gets only the 3px magenta year border, not
                                // the month or week ones.
                                if (date == date.GetLastDayOfYear())
                                {
                                    rowStyle += " border-bottom: 3px solid; border-color: #f0f;";
                                }
                                else if (date == date.GetLastDayOfMonth())
                                {
                                    rowStyle += " border-bottom: 2px solid; border-color: #f00;";
                                }
                                else if (date == date.GetLastDayOfWeek())
                                {
                                    rowStyle += " border-bottom: 1px solid; border-color: #000;";
                                }

                                string timetableStyle = string.Empty;

                                // A colour of 0 or less leaves the cell unstyled. Otherwise, text
                                // turns white on colours with brightness below 0.5 and black on
                                // the rest.
                                if (timetable.Color > 0)
                                {
                                    float brightness = JUtils.CalculateBrightnessFromRgb(timetable.Color);
                                    if (brightness < 0.5)
                                    {
                                        timetableStyle = $" background-color: #{timetable.RgbColor}; color: #fff;";
                                    }
                                    else
                                    {
                                        timetableStyle = $" background-color: #{timetable.RgbColor}; color: #000;";
                                    }
                                }

                                tbody += string.Join(string.Empty, new string[]
                                {
                                    $"<tr style=\"{rowStyle}\"{rowTitle}>",
                                        $"<td style=\"padding: 0 0.5em;\">{date.GetDayOfWeekTranslated(user.Language)}</td>",
                                        $"<td style=\"padding: 0 0.5em;\">{date.ToShortDateString()}</td>",
                                        $"<td style=\"padding: 0 0.5em;{timetableStyle}\">{timetable.Name}</td>",
                                    "</tr>"
                                });
                            }

                            var table = string.Join(string.Empty, new string[]
                            {
                                "<table style=\"border-collapse: collapse;\">",
                                    "<thead>",
                                        "<tr style=\"border-bottom: 1px solid; text-align: left;\">",
                                            $"<th style=\"padding: 0 0.5em; width: 6em;\">{TranslationManager.Translate("takit_day", language: user.Language)}</th>",
                                            $"<th style=\"padding: 0 0.5em; width: 6em;\">{TranslationManager.Translate("mm_date", language: user.Language)}</th>",
                                            $"<th style=\"padding: 0 0.5em; width: 12em;\">{TranslationManager.Translate("takit_timetable", language: user.Language)}</th>",
                                        "</tr>",
                                    "</thead>",
                                    $"<tbody>{tbody}</tbody>",
                                "</table>"
                            });

                            string body = table;
                            // With a template, %s1 and %s2 become the start and end dates and %s3
                            // the table. Without one, the bare table is the whole body.
                            if (!string.IsNullOrEmpty(CodeksConfigManager.taPlannedShiftWorkMailTemplate))
                                body = CodeksConfigManager.taPlannedShiftWorkMailTemplate
                                    .Replace("%s1", state.DateFrom.ToString("d"))
                                    .Replace("%s2", state.DateTo.ToString("d"))
                                    .Replace("%s3", table);

                            MailManager.Send(null, new string[] { user.Email }, subject, body, true);

                            transaction.Commit();
                        }
                    }

                    // Integer percentage: with 3 users this reports 33, 66 and 100.
                    task.Progress.Report(100 * (i + 1) / state.Users.Count);
                }
            }

            task.Progress.Complete();
        }

        /// <summary>
        /// Returns true on the first day in the inclusive range whose shift id is positive, so
        /// later days are not checked.
        /// </summary>
        private static bool CheckShiftSchedule(TAWorktimesNavigator navigator, DateTime dateFrom, DateTime dateTo)
        {
            for (DateTime date = dateFrom; date <= dateTo; date = date.AddDays(1))
            {
                int shiftId = navigator.GetShiftId(0, date);
                if (shiftId > 0)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
