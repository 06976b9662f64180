// Stand-in for .NET 6's System.Threading.PeriodicTimer in the net48 (Mono) build of Fentevo.Core, which
// .NET Framework lacks: 035's communication line base waits on it for its timed event fetch. Only the
// members that code calls. Ticks that come while nobody waits are kept as one, as the real timer does.
namespace System.Threading
{
    internal sealed class PeriodicTimer : IDisposable
    {
        private readonly object sync = new object();
        private readonly Timer timer;
        private TimeSpan period;
        private bool ticked;
        private bool disposed;
        private TaskCompletionSource<bool> waiter;

        public PeriodicTimer(TimeSpan period)
        {
            timer = new Timer(_ => Tick());
            Period = period;
        }

        public TimeSpan Period
        {
            get => period;
            set
            {
                period = value;
                timer.Change(value, value);
            }
        }

        /// <summary>True at the next tick (at once if one came since the last wait), false once disposed.</summary>
        public Task<bool> WaitForNextTickAsync()
        {
            lock (sync)
            {
                if (disposed)
                    return Task.FromResult(false);
                if (ticked)
                {
                    ticked = false;
                    return Task.FromResult(true);
                }
                waiter = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                return waiter.Task;
            }
        }

        private void Tick()
        {
            TaskCompletionSource<bool> current;
            lock (sync)
            {
                current = waiter;
                waiter = null;
                ticked = current == null;
            }
            current?.TrySetResult(true);
        }

        public void Dispose()
        {
            TaskCompletionSource<bool> current;
            lock (sync)
            {
                if (disposed)
                    return;
                disposed = true;
                current = waiter;
                waiter = null;
            }
            timer.Dispose();
            current?.TrySetResult(false);
        }
    }
}
