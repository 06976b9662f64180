/*
 * Exposes absence report generation on Access by passing the request to a new ReportService and
 * returning its response unchanged.
 */
using Fentevo.Rest.Services.Reports;

namespace Fentevo.Rest
{
    public partial class Access
    {
        /// <summary>
        /// Generate absence report
        /// </summary>
        /// <returns></returns>
        public ReportServiceResponse GenerateAbsenceReport(AddonAbsenceReportRequest request)
        {
            var service = new ReportService();
            return service.GenerateAbsenceReport(request);
        }
    }
}
