/*
 * Runs one unit of work against a controller and records the outcome in a TaskProgress, which XML
 * serialization exposes along with the controller id, message and status. Subclasses override Do.
 * ExecuteOn runs it, maps success or each exception type onto DeviceStatus and Progress, then
 * releases a semaphore and raises OnOperationDone. Wait lets another task block until that release
 * or until a timeout.
 */
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using System.Xml.Serialization;

namespace PelmeRia.Manager
{
    [XmlRoot("operation")]
    public class FentevoOperationBase : IDisposable
    {
        private static readonly IMessageLog Logger =
            MessageLogFactory.GetMessageLogger(typeof(FentevoOperationBase));

        /// <summary>
        /// Starts at 0 with a maximum of 1, so Wait blocks until ExecuteOn releases it. One release
        /// lets one Wait through, and releasing again while the count is still 1 throws
        /// SemaphoreFullException.
        /// </summary>
        private readonly SemaphoreSlim Semaphore = new(0, 1);
        /// <summary>
        /// 1000 * 60 * 30 = 1,800,000 ms, used by the Wait overloads that take no timeout.
        /// </summary>
        private const int MaxMillisecondsTimeout = 1000 * 60 * 30; // 30 minutes default TimeOut
        public IFentevoController Controller;

        [XmlIgnore] public string Name = string.Empty;

        [XmlAttribute("controllerid")] public int ControllerId;

        [XmlIgnore] public int ExternalReaderId = 0;

        [XmlAttribute("message")]
        public string Message
        {
            get => Progress.State.Message;
            // The empty setters let XmlSerializer treat Message and Status as read-write so they
            // are written out; values read back during deserialization are discarded.
            set { }
        }

        [XmlAttribute("status")]
        public string Status
        {
            // COMPLETE is written as OK, and statuses without a case fall back to their enum name.
            get => Progress.State.Status switch
            {
                TaskProgressStatus.PENDING => "PENDING",
                TaskProgressStatus.ACTIVE => "ACTIVE",
                TaskProgressStatus.COMPLETE => "OK",
                TaskProgressStatus.ERROR => "ERROR",
                TaskProgressStatus.ABORTED => "ABORTED",
                _ => Progress.State.Status.ToString()
            };
            set { }
        }

        [XmlIgnore]
        public bool IsCompleted => Progress.State.Status == TaskProgressStatus.COMPLETE;

        [XmlIgnore]
        public bool IsFailed => Progress.State.Status == TaskProgressStatus.ERROR;

        /// <summary>
        /// Any of the three terminal states counts, so ABORTED is done but neither completed nor
        /// failed.
        /// </summary>
        [XmlIgnore]
        public bool IsDone => Progress.State.Status is TaskProgressStatus.COMPLETE or TaskProgressStatus.ERROR or TaskProgressStatus.ABORTED;

        [XmlElement("progress")] public TaskProgress Progress = new();
        public event EventHandler<FentevoOperationBase>? OnOperationDone;

        public void ExecuteOn(IFentevoController controller)
        {
            Progress.Report(0);
            try
            {
                // The value Do returns is ignored here.
                Do(controller);
                controller.DeviceStatus.Success();
                // Completes only if Do left Progress in a non-terminal state, so a Do that already
                // completed, failed or aborted keeps its own state and message.
                if (!IsDone)
                    Progress.Complete("csm_success");
            }
            catch (FentevoExceptionCommunication e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.MSG_ERROR, "Communication error on controller",
                    "[" + controller.Id + "]", nameof(ExecuteOn), e);
            }
            catch (FentevoExceptionBadData e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.MSG_ERROR, "Protocol error on controller",
                    "[" + controller.Id + "]", nameof(ExecuteOn), e);
            }
            catch (TimeoutException e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                // Timeouts are logged at debug level, general errors at warning, and communication
                // and protocol errors at error.
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.MSG_DEBUG, "Timeout error on controller",
                    "[" + controller.Id + "]", nameof(ExecuteOn), e);
            }
            catch (Exception e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.MSG_WARNING, "General error on controller",
                    "[" + controller.Id + "]", nameof(ExecuteOn), e);
            }
            // Reached after success or any caught exception, so a waiter is woken before
            // OnOperationDone subscribers run.
            Semaphore.Release();
            OnOperationDone?.Invoke(this, this);
        }

        public virtual object Do(IFentevoController controller)
        {
            return "DONE! - " + Message;
        }

        public async Task Wait()
        {
            await Wait(CancellationToken.None);
        }

        public async Task Wait(CancellationToken cancellationToken)
        {
            await Wait(MaxMillisecondsTimeout, cancellationToken);
        }

        public async Task Wait(int millisecondsTimeout)
        {
            await Wait(millisecondsTimeout, CancellationToken.None);
        }

        public async Task Wait(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            // WaitAsync returns false on timeout, which becomes a TimeoutException; a cancelled
            // token throws OperationCanceledException instead.
            if (!await Semaphore.WaitAsync(millisecondsTimeout, cancellationToken))
                throw new TimeoutException("The operation has timed out after " + millisecondsTimeout +
                                           "ms.");
        }

        public void Dispose()
        {
            // Only detaches subscribers; a later ExecuteOn still runs and releases the semaphore,
            // but notifies no one.
            OnOperationDone = null;
        }
    }
}
