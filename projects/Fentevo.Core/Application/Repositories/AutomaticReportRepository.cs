using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// The automatic reports: report definitions that AutomaticReportGenerator runs on their schedule
    /// and mails to their recipients.
    /// </summary>
    public class AutomaticReportRepository
    {
        public static List<AutomaticReport> GetAll()
        {
            return FentevoObjectCollection<AutomaticReport>.GetAll().OrderBy(r => r.Id).ToList();
        }

        /// <summary>The automatic report, or null when there is none or it was deleted.</summary>
        public static AutomaticReport Get(int id)
        {
            var report = FentevoObjectCollection<AutomaticReport>.GetIfSet(id);
            return report == null || report.Deleted ? null : report;
        }

        public static int Save(AutomaticReport report)
        {
            return FentevoObjectCollection<AutomaticReport>.Save(report);
        }

        public static void Delete(AutomaticReport report)
        {
            FentevoObjectCollection<AutomaticReport>.Delete(report);
        }
    }
}
