// Stand-in for the client of the national eBOL web service (sick-leave documents fetched through
// the NDM web service with the company's eVem certificate). The service can't be had here, so
// this client never initializes: it reports the service as unavailable and returns no data, and
// eBolServices traces that for each configured company.
using System;
using System.Threading.Tasks;
using Fentevo.eVem.DTO;

namespace Fentevo.eVem
{
    public class eBolClient
    {
        /// <summary>
        /// Registration number of the company whose documents this client fetches.
        /// </summary>
        public string CompanyRegnum { get; }

        public bool IsInitialized { get; } = false;

        public NdmWSErrors LastNdmWsError { get; } = new NdmWSErrors() { wsErrorId = -1, opis = "eBOL web service not available" };

        public eBolClient(string companyRegnum)
        {
            CompanyRegnum = companyRegnum;
        }

        public Task<SoapEnvelope> getListMeseciAsync(DateTime from, DateTime to) => Task.FromResult<SoapEnvelope>(null);

        public Task<SoapEnvelope> getListEBOLAsync(DateTime from, DateTime to, int year, int month, int page) => Task.FromResult<SoapEnvelope>(null);

        public Task<SoapEnvelope> getEBOLAsync(eBolSeznam list) => Task.FromResult<SoapEnvelope>(null);
    }
}
