using System.Threading;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Holds the one lock that every repository, service and timer job shares around the domain
    /// data. Readers take ReadLock, a reader that may go on to write takes UpgradableReadLock, and
    /// writers take WriteLock (see RWLSExtension). The lock is recursive, because repository calls
    /// that lock nest inside callers that already hold it.
    /// </summary>
    public static class LockManager
    {
        public static readonly FlowLock Locker = new FlowLock();
    }

    /// <summary>
    /// A reader-writer lock held by a flow of work (a request, a timer job) and by the tasks that
    /// flow starts while it holds the lock, such as the workers of a Parallel.ForEach, rather than
    /// by one thread. Many flows read at once, beside one upgradeable reader; a writer holds it
    /// alone, and an upgradeable reader that goes on to write waits for the readers to leave.
    /// A flow that holds it enters again at once in the same or a weaker mode; a reader that goes
    /// on to an upgradeable read or a write gives its read up while it waits, so two readers that
    /// both write take turns.
    /// </summary>
    public sealed class FlowLock
    {
        internal const int Read = 0, Upgradeable = 1, Write = 2;

        private sealed class Hold
        {
            public int Mode;
            public volatile bool Released;
        }

        private readonly AsyncLocal<Hold> flow = new AsyncLocal<Hold>();
        private readonly object gate = new object();
        private Hold upgrader;
        private Hold writer;
        private int readers;
        private int waitingWriters;

        /// <summary>
        /// Enters the lock for the current flow and returns what leaves it, or null when the flow
        /// holds it already.
        /// </summary>
        internal Action Enter(int mode)
        {
            Hold held = flow.Value;
            if (held != null && held.Released)
                held = null;
            if (held != null && held.Mode >= mode)
                return null;

            Hold entered = new Hold { Mode = mode };
            lock (gate)
            {
                if (held != null && held.Mode == Read)
                    readers--;
                if (mode == Write)
                    waitingWriters++;
                while (writer != null || (mode == Read ? waitingWriters > 0 : mode == Upgradeable ? upgrader != null : (upgrader != null && upgrader != held) || readers > 0))
                    Monitor.Wait(gate);
                if (mode == Read)
                    readers++;
                else if (mode == Upgradeable)
                    upgrader = entered;
                else
                {
                    waitingWriters--;
                    writer = entered;
                }
            }
            flow.Value = entered;

            return () =>
            {
                lock (gate)
                {
                    entered.Released = true;
                    if (mode == Read)
                        readers--;
                    else if (mode == Upgradeable)
                        upgrader = null;
                    else
                        writer = null;
                    if (held != null && held.Mode == Read)
                        readers++;
                    Monitor.PulseAll(gate);
                }
                flow.Value = held;
            };
        }
    }

    /// <summary>
    /// Enters the lock and returns an IDisposable that leaves it, for use in a using
    /// statement; the exit runs when the block ends, even on exceptions.
    /// </summary>
    public static class RWLSExtension
    {
        private readonly struct Disposable : IDisposable
        {
            private readonly Action _action;

            public Disposable(Action action)
            {
                _action = action;
            }

            public void Dispose()
            {
                _action?.Invoke();
            }
        }

        public static IDisposable ReadLock(this FlowLock rwls)
        {
            return new Disposable(rwls.Enter(FlowLock.Read));
        }

        public static IDisposable UpgradableReadLock(this FlowLock rwls)
        {
            return new Disposable(rwls.Enter(FlowLock.Upgradeable));
        }

        public static IDisposable WriteLock(this FlowLock rwls)
        {
            return new Disposable(rwls.Enter(FlowLock.Write));
        }
    }
}
