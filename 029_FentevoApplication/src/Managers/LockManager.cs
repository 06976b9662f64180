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
        public static readonly ReaderWriterLockSlim Locker = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
    }

    /// <summary>
    /// Enters a ReaderWriterLockSlim and returns an IDisposable that leaves it, for use in a using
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

        public static IDisposable ReadLock(this ReaderWriterLockSlim rwls)
        {
            rwls.EnterReadLock();
            return new Disposable(rwls.ExitReadLock);
        }

        public static IDisposable UpgradableReadLock(this ReaderWriterLockSlim rwls)
        {
            rwls.EnterUpgradeableReadLock();
            return new Disposable(rwls.ExitUpgradeableReadLock);
        }

        public static IDisposable WriteLock(this ReaderWriterLockSlim rwls)
        {
            rwls.EnterWriteLock();
            return new Disposable(rwls.ExitWriteLock);
        }
    }
}
