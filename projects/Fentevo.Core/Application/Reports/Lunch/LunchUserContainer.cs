/*
 * Groups a period summary with per-entry lunch rows for one report.
 */
using System.Collections.Generic;

namespace Fentevo.Application.Reports.Lunch
{
    public class LunchUserContainer
    {
        public LunchData PeriodSummary { get; set; }
        public List<LunchUserReportEntry> Entries { get; set; }

        /// <summary>
        /// Both properties start non-null, an empty summary and an empty list, so callers can add
        /// entries right away.
        /// </summary>
        public LunchUserContainer()
        {
            PeriodSummary = new LunchData();
            Entries = new List<LunchUserReportEntry>();
        }
    }
}
