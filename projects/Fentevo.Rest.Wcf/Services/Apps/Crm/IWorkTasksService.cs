using Fentevo.Rest.Shared.Responses;
using System.ServiceModel;
using System.ServiceModel.Web;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.Crm;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Описание интерфейса работы с рабочими задачами
    /// </summary>
    [ServiceContract]
    internal interface IWorkTasksService
    {
        /// <summary>
        /// Постраничный поиск рабочих задач
        /// </summary>
        /// <param name="draw">Номер дро таблицы данных</param>
        /// <param name="columns">Массив колонок</param>
        /// <param name="order">Массив сортировки</param>
        /// <param name="start">Начальная позиция выборки</param>
        /// <param name="length">Кол-во данных для выборки</param>
        /// <param name="search">Поиск</param>
        /// <param name="searchTables">В каких таблицах искать</param>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/PagedSearch")]
        WorkTaskServiceResponse WorkTaskPagedSearch(int draw,
                                                     DataTablesColumn[] columns,
                                                     DataTablesOrder[] order,
                                                     int start,
                                                     int length,
                                                     DataTablesSearch search,
                                                     string[] searchTables);

        /// <summary>
        /// Получить рабочую задачу 
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <returns>Результат получения</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/GetWorkTask")]
        WorkTaskServiceResponse GetWorkTask(int workTaskId);

        /// <summary>
        /// Получить таймлайн рабочей задачи 
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <param name="length">Длина выборки</param>
        /// <param name="start">Начало выборки</param>
        /// <returns>Таймлайн рабочей задачи</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/GetWorkTaskTimeline")]
        WorkTaskServiceResponse GetWorkTaskTimeline(int workTaskId, int length, int start);

        /// <summary>
        /// Сохранить/Создать рабочую задачу
        /// </summary>
        /// <param name="workTask">Рабочая задача для сохранения</param>
        /// <returns>Результат сохранения</returns>
        [OperationContract(Action = "POST", Name = "SaveWorkTask"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTasksService/SaveWorkTask")]
        WorkTaskServiceResponse SaveWorkTask(WorkTask workTask);

        /// <summary>
        /// Архивировать рабочую задачу
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <returns>Результат сохранения</returns>
        [OperationContract(Action = "POST", Name = "ArchiveWorkTask"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTasksService/ArchiveWorkTask")]
        WorkTaskServiceResponse ArchiveWorkTask(int workTaskId);

        /// <summary>
        /// Удалить рабочая задача
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <returns>Результат удаления</returns>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTasksService/DeleteWorkTask")]
        WorkTaskServiceResponse DeleteWorkTask(int workTaskId);

        /// <summary>
        /// Восстановить рабочая задача
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <returns>Результат восстановления</returns>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json, UriTemplate = "/Crm/WorkTasksService/RestoreWorkTask")]
        WorkTaskServiceResponse RestoreWorkTask(int workTaskId);

        /// <summary>
        /// Добавить тег к рабочей задаче
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <param name="tagId">ID тега</param>
        /// <returns>Результат выполнения</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/AddTagToWorkTask")]
        WorkTaskServiceResponse AddTagToWorkTask(int workTaskId, int tagId);

        /// <summary>
        /// Добавить связь/Отсоединить рабочую задачу
        /// </summary>
        /// <param name="workTaskId">ID текущей рабочей задачи</param>
        /// <param name="subWorkTaskId">ID дочернего/отсоединяемого обьекта (рабочей задачи)</param>
        /// <param name="phoneCallId">ID дочернего/отсоединяемого обьекта (звонка)</param>
        /// <param name="userDocumentId">ID дочернего/отсоединяемого обьекта (документа)</param>
        /// <param name="receivedMailId">ID дочернего/отсоединяемого обьекта (письма)</param>
        /// <param name="disconectFromPreviusTask">Отключить от предыдущей рабочей задачи</param>
        /// <returns>Результат выполнения</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/AddWorkTaskConnection")]
        WorkTaskServiceResponse AddWorkTaskConnection(int workTaskId, int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId, bool disconectFromPreviusTask);

        /// <summary>
        /// Отсоединить рабочую задачу от родительской рабочей задачи 
        /// </summary>
        /// <param name="workTaskId">ID текущей рабочей задачи</param>
        /// <param name="subWorkTaskId">ID дочернего/отсоединяемого обьекта (рабочей задачи)</param>
        /// <param name="phoneCallId">ID дочернего/отсоединяемого обьекта (звонка)</param>
        /// <param name="userDocumentId">ID дочернего/отсоединяемого обьекта (документа)</param>
        /// <param name="receivedMailId">ID дочернего/отсоединяемого обьекта (письма)</param>
        /// <returns>Результат выполнения</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/RemoveWorkTaskConnection")]
        WorkTaskServiceResponse RemoveWorkTaskConnection(int workTaskId, int? subWorkTaskId, int? phoneCallId, int? userDocumentId, int? receivedMailId);
    }
}
