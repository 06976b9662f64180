// Plain stand-in for WPF's System.Windows.Threading.Dispatcher (WindowsBase, a Windows-only framework
// part). ReportBase shuts down the thread's WPF dispatcher before saving a report; where WPF is not
// there, no thread has a dispatcher to shut down.
namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        [ThreadStatic] private static Dispatcher current;

        private Dispatcher() { }

        /// <summary>The dispatcher of the calling thread (made on first use).</summary>
        public static Dispatcher CurrentDispatcher => current ?? (current = new Dispatcher());

        public bool HasShutdownStarted { get; private set; }

        public void InvokeShutdown() => HasShutdownStarted = true;
    }
}
