using Fentevo.Domain.Crm;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Web;

namespace Fentevo.Rest.Services.Apps.Crm
{
    /// <summary>
    /// Описание интерфейса работы с сообщениями рабочей задачи
    /// </summary>
    [ServiceContract]
    internal interface IWorkTaskMessagesService
    {
        /// <summary>
        /// Сохранить черновик сообщения (создает вложенные объекты - RecordedTime)
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <param name="subject">Тема сообщения</param>
        /// <param name="message">Сообщение</param>
        /// <param name="recordedTime">Информация о затраченном времени</param>
        /// <returns>Результат</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/SaveWorkTaskMessageDraft")]
        WorkTaskMessagesServiceResponse SaveWorkTaskMessageDraft(int workTaskId, string subject, string message, RecordedTime recordedTime);

        /// <summary>
        /// Добавить в рабочую задачу комментарий/сообщение (создает вложенные объекты - RecordedTime)
        /// </summary>
        /// <param name="workTaskId">ID рабочей задачи</param>
        /// <param name="subject">Тема сообщения</param>
        /// <param name="message">Сообщение</param>
        /// <param name="to">Кому</param>
        /// <param name="cc">Копия</param>
        /// <param name="recordedTime">Информация о затраченном времени</param>
        /// <param name="attachedFiles">ID приаттаченых файлов</param>
        /// <returns>Результат</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/AddMessageToWorkTask")]
        WorkTaskMessagesServiceResponse AddMessageToWorkTask(int workTaskId, string subject, string message, List<string> to, List<string> cc, RecordedTime recordedTime, List<int> attachedFiles);

        /// <summary>
        /// Получить сообщение рабочей задачи
        /// </summary>
        /// <param name="workTaskMessageId">ID сообщения</param>
        /// <returns>Результат</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/GetWorkTaskMessage")]
        WorkTaskMessagesServiceResponse GetWorkTaskMessage(int workTaskMessageId);

        /// <summary>
        /// Редактировать сообщение рабочей задачи
        /// </summary>
        /// <param name="id">ID сообщения</param>
        /// <param name="message">Текст сообщения</param>
        /// <param name="recordedTimeId">ID записи о затраченом времени</param>
        /// <returns>Результат</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/WorkTaskMessage/Edit")]
        WorkTaskMessagesServiceResponse WorkTaskMessageEdit(int id, string message, int recordedTimeId);

        /// <summary>
        /// Удалить сообщение рабочей задачи
        /// </summary>
        /// <param name="id">ID сообщения</param>
        /// <returns>Результат</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/WorkTaskMessage/Delete")]
        WorkTaskMessagesServiceResponse WorkTaskMessageDelete(int id);

        /// <summary>
        /// Приаттачить файл к сообщению
        /// </summary>
        /// <param name="file">Файл</param>
        /// <param name="workTaskMessageId">ID сообщения</param>
        /// <param name="fileName">Имя файла</param>
        /// <returns>Результат</returns>
        [OperationContract(Action = "POST"),
        WebInvoke(ResponseFormat = WebMessageFormat.Json,
                  BodyStyle = WebMessageBodyStyle.WrappedRequest,
                  UriTemplate = "/Crm/WorkTasksService/AttachFileToMessage?MessageId={workTaskMessageId}&FileName={fileName}")]
        WorkTaskMessagesServiceResponse AttachFileToMessage(System.IO.Stream file, int workTaskMessageId, string fileName);
    }
}
