using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Описание интерфейса работы с типами рабочих задач
    /// </summary>
    [ServiceContract]
    internal interface IWorkTaskTypesService
    {
        /// <summary>
        /// Получить типы рабочих задач
        /// </summary>
        /// <returns>Результат получения</returns>
        [OperationContract(Action = "POST", Name = "GetWorkTaskTypes"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTaskTypesService/GetWorkTaskTypes")]
        WorkTaskTypesServiceResponse GetWorkTaskTypes();

        /// <summary>
        /// Сохранить/Создать тип рабочей задачи
        /// </summary>
        /// <param name="workTaskType">Тип рабочей задачи для сохранения</param>
        /// <returns>Результат сохранения</returns>
        [OperationContract(Action = "POST", Name = "SaveWorkTaskType"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTaskTypesService/SaveWorkTaskType")]
        WorkTaskTypesServiceResponse SaveWorkTaskType(WorkTaskType workTaskType);

        /// <summary>
        /// Удалить тип рабочей задачи
        /// </summary>
        /// <param name="WorkTaskTypeId">ID типа рабочей задачи</param>
        [OperationContract(Action = "POST", Name = "DeleteWorkTaskType"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTaskTypesService/DeleteWorkTaskType")]
        WorkTaskTypesServiceResponse DeleteWorkTaskType(int WorkTaskTypeId);
    }
}
