/*
 * Shared base for smart-hub command processors. Init stores the MQTT parameters, the user's key
 * and the cloud request in protected fields that derived processors read, and registers progress
 * feedback when the request names a feedback topic. PublishProgress sends TaskState messages to
 * that topic and advances a sequence number on each call. Without a registered topic it only logs.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public abstract class SmartHubCommandProcessorBase
  {
    private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubCommandProcessorBase), "");

    protected RSAHelper? _usersPublicKey;

    protected MqttMsgHandlerParameters _parameters
     { get; set; }

    protected string _feedbackTopic = String.Empty;
    protected string _operationId = String.Empty;
    protected int _messageSequence = 0;

    protected CloudRequest? request = null;

    /// <summary>
    /// handlerParams.Request is dereferenced here, so it must not be null.
    /// </summary>
    public void Init(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      _parameters = handlerParams;
      _usersPublicKey = usersPublicKey;
      request = handlerParams.Request;
      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);

      if (!String.IsNullOrEmpty(request.FeedbackTopic))
      {
        RegisterProgress(request);
      }
    }

    protected async void PublishProgress(TaskProgressStatus status, int progress, string message)
    {
      if (String.IsNullOrEmpty(_feedbackTopic))
      {
        log.LogMessage(Message.LOGIC_ERROR, $"Unable to publish progress - {status.ToString()}, no feedback topic defined in request call.", "PublishProgress");
        return;
      }

      TaskState taskState = new TaskState(status, progress, message);
      string? payload = JsonSerializer.Serialize(taskState);

      // The current sequence number is used and then incremented, so consecutive progress messages
      // carry rising numbers from the value RegisterProgress copied.
      CloudRequest progressMessage = new CloudRequest(CloudMessageTypes.AsyncTaskProgress, _operationId, _messageSequence++, payload);

      await MqttListener.Instance.PublishAsync(_feedbackTopic, progressMessage, _usersPublicKey);
    }


    /// <summary>
    /// Copies the feedback topic, thread id and sequence number from the request; Init calls it
    /// only when FeedbackTopic is non-empty.
    /// </summary>
    protected void RegisterProgress(CloudRequest request)
    {
      _feedbackTopic = request.FeedbackTopic;
      _operationId = request.MessageThreadId;
      _messageSequence = request.MessageSequence++;
    }
  }
}
