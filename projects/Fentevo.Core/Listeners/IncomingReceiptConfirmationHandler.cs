#if NET
using MQTTnet;
#endif
using System.Collections.Concurrent;
using Fentevo.Models.Cloud;
using System.Text.Json;
using Fentevo.FentevoLib.Logger;
using Serilog;
using Serilog.Context;

namespace Fentevo.Listeners
{
    /// <summary>
    /// A class for processing response to sent out messages
    /// </summary>
    public class IncomingReceiptConfirmationHandler : IMqttMessageHandler
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(IncomingReceiptConfirmationHandler), "");
        public string ReceiptConfirmationTopic { get; private set; }

        private readonly ConcurrentDictionary<string, DateTime> _unconfirmedMessages;

        /// <summary>
        /// The value is in seconds and is applied through AddSeconds in GetUnconfirmedMessages.
        /// </summary>
        private readonly int maxAllowedConfirmationTime = 4;

        private readonly Action<bool> ShowSmartHubState;

        /// <summary>
        /// This value is replaced by the level given to the constructor.
        /// </summary>
        private readonly int logLevel = 2;

        /// <summary>
        /// Constructor for the sent out messages confirmations handler
        /// </summary>
        /// <param name="_receiptConfirmationTopic"></param>
        public IncomingReceiptConfirmationHandler(string _receiptConfirmationTopic, Action<bool> showSmartHubState, int selectedLogLevel)
        {
            log = MessageLogFactory.GetMessageLogger(typeof(IncomingReceiptConfirmationHandler), "");
            ReceiptConfirmationTopic = _receiptConfirmationTopic;
            // The dictionary maps message id to send time and is shared between the publishing
            // side and the receiving side, hence the concurrent type.
            _unconfirmedMessages = new ConcurrentDictionary<string, DateTime>();
            ShowSmartHubState = showSmartHubState;
            logLevel = selectedLogLevel;
        }

        /// <summary>
        /// Logging to Seri Logger
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="threadId"></param>
        /// <param name="logLevel"></param>
        /// <param name="errorMessage"></param>
        public void SeriLog(object sender, int threadId,  int logLevel, string errorMessage)
        {
            // A message is written only when the configured level is at least the level passed in.
            if (this.logLevel >= logLevel)
            using (LogContext.PushProperty("ClassName", sender))
            using (LogContext.PushProperty("ThreadId", threadId))
            {
                switch (this.logLevel)
                {
                    case LoggingLevels.Info:
                        Serilog.Log.Information(errorMessage);
                        break;
                    case LoggingLevels.Debug:
                        Serilog.Log.Debug(errorMessage);
                        break;
                    default:
                        Serilog.Log.Error(errorMessage);
                        break;
                }
            }
        }

        /// <summary>
        /// Upon successful unwrapping of sent out message confirmation received, process it.
        /// </summary>
        /// <param name="messageInfo"></param>
        /// <returns>true if processed successfully</returns>
        public async Task<bool> ProcessMessageAsync(MqttMsgHandlerParameters messageInfo)
        {
            // The status callback runs on the thread pool before any parsing, so the hub is shown
            // as active even when the message turns out to be bad.
            await Task.Run(() => { 
            
                // Indicate on status bar, that we've just recieved a receipt confirmation
                ShowSmartHubState?.Invoke(true);
            });

            // The listener has already read the payload as a CloudRequest.
            CloudRequest? request = messageInfo.Request;
            if (request == null)
            {
                var msg = "Unable to process request, bad request";

                // Seri log
                SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Debug, msg);

                log.LogMessage(Message.PARSING_SCAN_DATA_FAILED, msg, "", nameof(ProcessMessageAsync));
                return false;
            }
            log.LogMessage(Message.HOME_STATUS, "Request Type: " + request.MessageType.ToString(), "", nameof(ProcessMessageAsync));

            // Only receipt confirmations belong on this topic. Any other type is rejected with
            // false.
            if (request.MessageType != CloudMessageTypes.TxReceiptConfirmation)
            {
                string msg = $"Unexpected message type: {request.MessageType.ToString()}, bad request";

                // Seri log
                SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Debug, msg);
                
                log.LogMessage(Message.PARSING_SCAN_DATA_FAILED, msg, "", nameof(ProcessMessageAsync));
                return false;
            }

            // The inner Payload is itself JSON and is parsed a second time into the confirmation
            // type.
            ReceiptConfirmation? confirmationInfo = JsonSerializer.Deserialize<ReceiptConfirmation>(request.Payload);
            if (confirmationInfo == null)
            {
                string msg = "Missing confirmation info, bad request";

                // Seri log
                SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Debug, msg);
                
                log.LogMessage(Message.PARSING_SCAN_DATA_FAILED, msg, "", nameof(ProcessMessageAsync));
                return false;
            }

            // Do we really wait for this message
            if (_unconfirmedMessages.ContainsKey(confirmationInfo.ReceivedMessageId))
            {
                DateTime sentTime;
                if (!_unconfirmedMessages.TryRemove(confirmationInfo.ReceivedMessageId, out sentTime))
                {
                    string msg = "Unable to remove confirmed waiting message from queue";

                    // Seri log
                    SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Debug, msg);

                    log.LogMessage(Message.PARSING_SCAN_DATA_FAILED, msg, "", nameof(ProcessMessageAsync));
                }
                // Both timestamps come from DateTime.Now, so the difference is in the same local
                // clock. For example, sent at 12:00:00.000 and confirmed at 12:00:00.350 gives 350
                // ms.
                TimeSpan rtt = DateTime.Now - sentTime;

                // Seri log
                SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Info, "Receipt confirmation of message: " + confirmationInfo.ReceivedMessageId + " in " + rtt.TotalMilliseconds.ToString("F0") + " ms");
            }
            else
            {
                // An unknown id is only logged. The method still returns true, since the message
                // itself was well formed.
                string msg = "Receipt confirmation of unexpected message: " + confirmationInfo.ReceivedMessageId;

                // Seri log
                SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Debug, msg);

                log.LogMessage(Message.PARSING_SCAN_DATA_FAILED, msg, "", nameof(ProcessMessageAsync));
            }
            return true;
        }

        /// <summary>
        /// Keep track of sent out messages.  
        /// Confirm receipt messages from the Home Smart Cabinet
        /// </summary>
        /// <param name="messageId"></param>
        public void LogPublishedMessage(string messageId)
        {
            // TryAdd fails when the id is already tracked. The first send time is then kept, so a
            // resent id is timed from its first send.
            if (!_unconfirmedMessages.TryAdd(messageId, DateTime.Now))
            {
                var msg = $"Unable to add message to unconfirmed list";
                log.LogMessage(Message.MAINTENANCE_FAILED, msg, "", nameof(LogPublishedMessage));

                // Seri log
                SeriLog(typeof(IncomingReceiptConfirmationHandler), Environment.CurrentManagedThreadId, LoggingLevels.Debug, msg);
            }
        }

        /// <summary>
        /// Return a list of unconfirmed messages, over the max allowed confirmation time
        /// </summary>
        public List<KeyValuePair<string, DateTime>> GetUnconfirmedMessages()
        {
            List<KeyValuePair<string, DateTime>> _overdueMessages = new List<KeyValuePair<string, DateTime>>();
            // With nothing tracked, an empty list is returned rather than null.
            if (_unconfirmedMessages.Count() > 0)
            {
                // An entry is overdue once its send time plus maxAllowedConfirmationTime seconds
                // is earlier than now. For example, a message sent at 10:00:00 is listed from just
                // after 10:00:04 on. Listed entries are not removed, so they come back on every
                // call until a confirmation arrives.
                _overdueMessages = _unconfirmedMessages.Where(vp => vp.Value.AddSeconds(maxAllowedConfirmationTime) < DateTime.Now).ToList();
            }
            return _overdueMessages;
        }
    }
}
