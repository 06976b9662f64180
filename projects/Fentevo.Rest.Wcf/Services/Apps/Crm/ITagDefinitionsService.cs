using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Responses;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Описание интерфейса работы с определениями тегов
    /// </summary>
    [ServiceContract]
    internal interface ITagDefinitionsService
    {
        /// <summary>
        /// Получить все определения тегов
        /// </summary>
        /// <returns>Результат получения</returns>
        [OperationContract(Action = "POST", Name = "GetTagDefinitions"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/TagDefinitionsService/GetTagDefinitions")]
        TagDefinitionsServiceResponse GetTagDefinitions();

        /// <summary>
        /// Сохранить/Создать определение тега
        /// </summary>
        /// <param name="workTask">Определение тега для сохранения</param>
        /// <returns>Результат сохранения</returns>
        [OperationContract(Action = "POST", Name = "SaveTagDefinition"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/TagDefinitionsService/SaveTagDefinition")]
        TagDefinitionsServiceResponse SaveTagDefinition(TagDefinition workTask);

        /// <summary>
        /// Удалить определение тега
        /// </summary>
        /// <param name="TagId">ID определения тега</param>
        [OperationContract(Action = "POST", Name = "DeleteTagDefinition"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/TagDefinitionsService/DeleteTagDefinition")]
        TagDefinitionsServiceResponse DeleteTagDefinition(TagDefinitionsServiceRequest TagId);
    }
}
