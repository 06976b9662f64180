using System.Xml.Serialization;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
    /// <summary>
    /// Class for operation
    /// </summary>
    [XmlRoot("operation")]
    public class FentevoOperationBase : IDisposable
    {
        /// <summary>
        /// Starts with no permits and allows at most one, so Wait blocks until ExecuteOn releases
        /// it once at the end. A second ExecuteOn on the same instance would release again and
        /// throw SemaphoreFullException, because the count is already at its maximum of 1.
        /// </summary>
        private readonly SemaphoreSlim Semaphore = new(0, 1);

        /// <summary>
        /// Default Wait(int millisecondsTimeout) parameter value
        /// </summary>
        private const int MaxMillisecondsTimeout = 1800000;

        /// <summary>
        /// Name
        /// </summary>
        [XmlIgnore] public string Name = string.Empty;

        /// <summary>
        /// Controller Id parameter
        /// </summary>
        [XmlAttribute("controllerid")] public int ControllerId = 0;

        /// <summary>
        /// External Reader Id parameter
        /// </summary>
        [XmlIgnore] public int ExternalReaderId = 0;

        public IFentevoController? Controller;

        /// <summary>
        /// Operation progress parameter
        /// </summary>
        [XmlElement("progress")] public TaskProgress Progress = new();

        /// <summary>
        /// Messages
        /// </summary>
        [XmlAttribute("message")]
        public string? Message
        {
            // The value is read only from Progress. The empty setter lets XmlSerializer handle the
            // attribute, and anything written to it during deserialization is dropped.
            get => Progress.State.Message;

            set { }
        }

        /// <summary>
        /// Values of <see cref="Status"/>.
        /// </summary>
        public const string STATUS_PENDING = "PENDING";
        public const string STATUS_ACTIVE = "ACTIVE";
        public const string STATUS_OK = "OK";
        public const string STATUS_ERROR = "ERROR";

        /// <summary>
        /// Operation status
        /// </summary>
        [XmlAttribute("status")]
        public string? Status
        {
            // Known states map to fixed upper-case names so the serialized attribute keeps the
            // same text. Any other enum value falls back to its ToString name.
            get => Progress.State.Status switch
            {
                TaskProgressStatus.PENDING => "PENDING",
                TaskProgressStatus.ACTIVE => "ACTIVE",
                TaskProgressStatus.OK => "OK",
                TaskProgressStatus.ERROR => "ERROR",
                TaskProgressStatus.ABORTED => "ABORTED",
                _ => Progress.State.Status.ToString(),
            };

            // The empty setter exists only so the property can be serialized; a status read from
            // XML is discarded.
            set { }
        }

        /// <summary>
        /// Completed condition (without errors)
        /// </summary>
        [XmlIgnore]
        public bool IsCompleted => Progress.State.Status == TaskProgressStatus.OK;

        /// <summary>
        /// Fail condition (with errors)
        /// </summary>
        [XmlIgnore]
        public bool IsFailed => Progress.State.Status == TaskProgressStatus.ERROR;

        /// <summary>
        /// Done condition (without or with errors)
        /// </summary>
        [XmlIgnore]
        public bool IsDone => Progress.State.Status
            is not (TaskProgressStatus.PENDING
            or TaskProgressStatus.ACTIVE);

        /// <summary>
        /// Done event
        /// </summary>
        public event EventHandler<FentevoOperationBase>? OnOperationDone;

        private static readonly IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoOperationBase), "");

        /// <summary>
        /// Standard constructor
        /// </summary>
        public FentevoOperationBase() { }

        /// <summary>
        /// Execute operation on controller
        /// </summary>
        /// <param name="controller"></param>
        public void ExecuteOn(IFentevoController controller)
        {
            // Resets progress to zero before the work starts, so observers never see the state
            // left by an earlier run.
            Progress.Report(0);

            try
            {
                // The return value of Do is ignored; the outcome is reported only through Progress
                // and DeviceStatus.
                Do(controller);
                controller.DeviceStatus.Success();

                // A Do override may already have completed or failed the progress itself. Calling
                // Complete only when the state is still pending or active keeps that result from
                // being overwritten.
                if (!IsDone) Progress.Complete("csm_success");
            }
            catch (FentevoExceptionCommunication e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.CSM_TIBBO_COM_ERROR, "Communication error on controller", "[" + controller.Id + "]", "ExecuteOn", e, -1);
            }
            catch (FentevoExceptionBadData e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.CSM_TIBBO_COM_ERROR, "Protocol error on controller", "[" + controller.Id + "]", "ExecuteOn", e, -1);
            }
            catch (TimeoutException e)
            {
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.GEN_INFO_MESSAGE, "Timeout error on controller", "[" + controller.Id + "]", "ExecuteOn", e, -1);
            }
            catch (Exception e)
            {
                // This is the catch-all for any other exception, so ExecuteOn does not throw.
                // Callers learn about failures only from IsFailed and Message.
                controller.DeviceStatus.Failure(e.Message);
                Progress.Fail(e.Message);
                Logger.LogMessage(Fentevo.FentevoLib.Logger.Message.CSM_TIBBO_GENERAL_ERROR, "General error on controller", "[" + controller.Id + "]", "ExecuteOn", e, -1);
            }

            // Released after every path, success or failure, so a waiter always wakes up. It comes
            // before the event, so handlers that call Wait return at once.
            Semaphore.Release();
            OnOperationDone?.Invoke(this, this);
        }

        /// <summary>
        /// Perform basic Operation on controller
        /// </summary>
        /// <param name="controller"></param>
        public virtual object Do(IFentevoController controller)
        {
            // The base implementation does no device work, so ExecuteOn on it ends as completed.
            return "DONE! - " + Message;
        }

        /// <summary>
        /// Sets wait state for operation completed.
        /// </summary>
        /// <returns></returns>
        public async Task Wait()
        {
            await Wait(CancellationToken.None);
        }

        /// <summary>
        /// Sets wait state for operation completed.
        /// </summary>
        /// <returns></returns>
        public async Task Wait(CancellationToken cancellationToken)
        {
            // The default limit is 1800000 ms, which is 30 minutes.
            await Wait(MaxMillisecondsTimeout, cancellationToken);
        }

        /// <summary>
        /// Sets wait state for operation completed.
        /// </summary>
        /// <param name="millisecondsTimeout">Maximal time in miliseconds that can be awaited</param>
        /// <returns>Awaits for operation and return after it ends or after timeout elapsed</returns>
        public async Task Wait(int millisecondsTimeout)
        {
            await Wait(millisecondsTimeout, CancellationToken.None);
        }
        /// <summary>
        /// Sets wait state for operation completed.
        /// </summary>
        /// <param name="millisecondsTimeout">Maximal time in miliseconds that can be awaited</param>
        /// <returns>Awaits for operation and return after it ends or after timeout elapsed</returns>
        public async Task Wait(int millisecondsTimeout, CancellationToken cancellationToken)
        {
            // WaitAsync takes the only permit. After one successful Wait, a second Wait on the
            // same operation blocks until it times out, since nothing releases the permit again. A
            // cancelled token throws OperationCanceledException instead of TimeoutException.
            if (!await Semaphore.WaitAsync(millisecondsTimeout, cancellationToken))
                throw new TimeoutException($"The operation has timed out after {millisecondsTimeout}ms.");
        }
        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Only the event handlers are cleared. The semaphore is not disposed here.
            OnOperationDone = null;
        }
    }
}
