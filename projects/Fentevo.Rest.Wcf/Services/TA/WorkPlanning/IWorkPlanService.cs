/*
 * A WCF REST contract under /WorkPlan/ for work-plan templates and work plans. Every operation
 * answers in JSON, and none uses XmlSerializerFormat. Template and plan operations alike take
 * WorkPlanRequest and return WorkPlanResponse, so one request type carries the fields for both
 * families and the route picks the action. GetAllTemplates is the only operation without a request
 * body. PrintWorkPlan is the exception on output: it returns ReportServiceResponse, which is why
 * the Reports namespace is imported.
 */
using Fentevo.Rest.Services.Reports;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    [ServiceContract]
    internal interface IWorkPlanService
    {

        /// <summary>
        /// Parameterless, so the POST is sent with no body. Fetching a single template goes through
        /// GetTemplate with a WorkPlanRequest.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/GetAllTemplates",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse GetAllTemplates();

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/GetTemplate",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse GetTemplate(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/CreateTemplate",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse CreateTemplate(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/UpdateTemplate",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse UpdateTemplate(WorkPlanRequest request);

        /// <summary>
        /// RecalculateTemplate has the same signature as UpdateTemplate, so only the path separates
        /// the two calls.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/RecalculateTemplate",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse RecalculateTemplate(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/DeleteTemplate",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse DeleteTemplate(WorkPlanRequest request);

        /// <summary>
        /// Plan reads, whether for one plan, per-user plans or statistics across users, all come
        /// back in the same WorkPlanResponse type as the template operations.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/GetWorkPlan",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse GetWorkPlan(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/GetAllUsersWorkPlanStatistics",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse GetAllUsersWorkPlanStatistics(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/GetUsersWorkPlans",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse GetUsersWorkPlans(WorkPlanRequest request);

        /// <summary>
        /// Creating, updating and deleting plans mirror the template operations with the same
        /// request and response types, differing only in route.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/CreateWorkPlan",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse CreateWorkPlan(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/UpdateWorkPlan",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse UpdateWorkPlan(WorkPlanRequest request);

        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/DeleteWorkPlan",
            ResponseFormat = WebMessageFormat.Json)]
        WorkPlanResponse DeleteWorkPlan(WorkPlanRequest request);

        /// <summary>
        /// Returns ReportServiceResponse rather than WorkPlanResponse, still serialized as JSON
        /// like the rest of this contract.
        /// </summary>
        [OperationContract(Action = "POST")]
        [WebInvoke(UriTemplate = "/WorkPlan/PrintWorkPlan",
            ResponseFormat = WebMessageFormat.Json)]
        ReportServiceResponse PrintWorkPlan(WorkPlanRequest request);
    }
}
