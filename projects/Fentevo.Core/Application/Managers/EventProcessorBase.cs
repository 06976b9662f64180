using System.Threading.Tasks;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Base of the event processors that every hardware event is run through (see
    /// HardwareManager.ProcessEvents). Each processor is a singleton (Instance); a disabled one
    /// (Enabled false) is skipped.
    /// </summary>
    public abstract class EventProcessorBase<T> where T : EventProcessorBase<T>, new()
    {
        private static readonly Lazy<T> instance = new Lazy<T>(() => new T());
        private static readonly IMessageLog processorLog = MessageLogFactory.GetMessageLogger(typeof(T), "");

        public static T Instance => instance.Value;

        public bool Enabled { get; set; } = true;

        public abstract void Process(EventContext ec);

        /// <summary>
        /// Processes the event; processors that work asynchronously override this. The default
        /// runs Process and reports success.
        /// </summary>
        public virtual Task<bool> TryProcessAsync(EventContext ec)
        {
            if (Enabled)
                Process(ec);
            return Task.FromResult(true);
        }

        protected void Log(Message messageType, string message)
        {
            processorLog.LogMessage(messageType, message, "", GetType().Name);
        }
    }
}
