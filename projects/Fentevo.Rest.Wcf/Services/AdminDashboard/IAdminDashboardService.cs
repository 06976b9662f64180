/*
 * Declares admin dashboard endpoints: an asynchronous protocol card recovery, reading dashboard
 * items and license data as JSON, and downloading an upgrade request as a raw stream.
 */
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.AdminDashboard
{
    [ServiceContract]
    interface IAdminDashboardService
    {
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/AdminDashboard/RecoverProtocolCard", ResponseFormat = WebMessageFormat.Json)]
        System.Threading.Tasks.Task<AdminDashboardResponse> RecoverProtocolCard(AdminDashboardRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/AdminDashboard/GetAdminDashboardItems", ResponseFormat = WebMessageFormat.Json)]
        AdminDashboardResponse GetAdminDashboardItems();

        /// <summary>
        /// The route names Dalsanor while the method names Codeks; only the route is visible to
        /// callers.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/AdminDashboard/GetDalsanorLicenseData", ResponseFormat = WebMessageFormat.Json)]
        AdminDashboardResponse GetCodeksLicenseData();

        /// <summary>
        /// Returns a Stream, so its bytes go out as the raw response body instead of serialized
        /// JSON or XML.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/AdminDashboard/GetDalsanorUpgradeRequest")]
        Stream GetCodeksUpgradeRequest();
    }
}
