/*
 * Writes a text export of per-user attendance statistics for one period. For each selected user
 * with an export ID, it computes attendance data under the user's write lock and writes one
 * fixed-width row per qualifying statistic sum, followed by two rows carrying the lunch and drive
 * counts. The writer and the current user are kept in instance fields that the loop shares, and
 * the writer is closed in the finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Application.TA;
using Fentevo.Application.TA.DataTypes;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;

using Fentevo.eVem;
using Fentevo.eVem.DTO;
using static Fentevo.eVem.Sifranti;

namespace Fentevo.Application.Exports.TA
{
    class BAANExport
    {
        TextWriter exportFile = null;
        User currentUser;

        /// <summary>
        /// Returns null and writes nothing when the license check fails. On success it returns only
        /// the bare file name, not the full path.
        /// </summary>
        public string Generate(Session callerSessionData, ExportFormat format, List<int> UserIds, DateTime FromDate, DateTime ToDate)
        {
            if (!CodeksConfigManager.haveLicense(7, 8))
                return null;

            // The name depends only on the year and month of FromDate, and the writer opens with
            // append off, so a second run for the same month replaces the earlier file.
            string fileName = "BAANExport_" + FromDate.ToString("yyyy") + FromDate.ToString("MM") + ".csv";

            string FileNameFull = JDirectory.GetFullPath(callerSessionData.ReportCreator, CodeksConfigManager.GeneratedExportsDirectory, fileName);

            try
            {
                var exportEncoding = SettingsRepository.TAExportsCharSet;
                exportFile = new StreamWriter(FileNameFull, false, exportEncoding);

                String s;
                foreach (int UserId in UserIds)
                {
                    currentUser = UsersRepository.GetUserIfSet(UserId);
                    // Users without an export ID produce no rows at all, not even the lunch and
                    // drive rows.
                    if (String.IsNullOrWhiteSpace(currentUser.ExportId))
                        continue;

                    // compute data for given user
                    UserAttendanceData data;
                    using (currentUser.Locker.ObjectWriteLock())
                    {
                        data = TAUtils.GetUserAttendanceData(currentUser, FromDate, ToDate);
                    }

                    // go through all stats
                    foreach (UserStatisticSum uss in data.StatisticSums.Where(uss => (uss.Statistic.Id != TASettings.StatisticWeekend.Id &&
                        uss.Statistic.Id != TASettings.StatisticHoliday.Id && uss.Statistic.Export == true &&
                        uss.StatCount > 0) && String.IsNullOrEmpty(uss.Statistic.InfoType) == false))
                    {
                        // Only sums that pass the filter above reach here: weekend and holiday
                        // statistics are excluded, and the statistic must be marked for export,
                        // have a positive count and have a non-empty InfoType.
                        s = "";
                        s += currentUser.ExportId.PadLeft(5, '0').ToString();
                        // Only the last three characters of InfoType are kept, then zero-padded to
                        // four, so "12345" becomes "0345" and "7" becomes "0007". PadLeft never
                        // shortens, so an ExportId longer than five characters widens the row.
                        s += uss.Statistic.InfoType.Substring(Math.Max(0, uss.Statistic.InfoType.Length - 3)).PadLeft(4, '0').ToString();

                        int hours = uss.StatSum / 60;
                        int mins = uss.StatSum % 60;

                        s += hours.ToString().PadLeft(3, '0').ToString();
                        // Leftover minutes become a two-character flag: more than 30 gives "01",
                        // anything else gives "00". For a StatSum of 95, hours is 1, written
                        // "001", and 35 minutes gives "01"; for 90 the remainder of 30 gives "00".
                        s += mins > 30 ? "01" : "00";
                        s += uss.StatCount.ToString().PadLeft(4, '0').ToString();

                        exportFile.WriteLine(s);
                    }

                    // LunchCount & DriveCount
                    s = currentUser.ExportId.PadLeft(5, '0').ToString() + "003100000" + data.LunchCount.ToString().PadLeft(4, '0').ToString();
                    // Summary rows use the same padded ExportId, then a fixed nine-character
                    // literal in the columns where statistic rows carry InfoType, hours and the
                    // minute flag, then the count padded to four digits.
                    exportFile.WriteLine(s);
                    s = currentUser.ExportId.PadLeft(5, '0').ToString() + "003200000" + data.DriveCount.ToString().PadLeft(4, '0').ToString();
                    exportFile.WriteLine(s);
                }
            }
            catch (Exception e)
            {
                // Failures are printed to the console and rethrown, so the caller receives the
                // exception and no file name is returned.
                Console.WriteLine(e);
                throw e;
            }
            finally
            {
                if (exportFile != null)
                    exportFile.Close();
            }

            return fileName;
        }
    }
}
