/*
 * Extension methods that enter a ReaderWriterLockSlim mode and return an IDisposable whose Dispose
 * exits that same mode, so a using block releases the lock on normal exit and on exceptions. Each
 * method enters the lock before building the wrapper, so a failed enter returns nothing to
 * dispose.
 */
using System;
using System.Threading;

namespace Fentevo.Domain
{

    public static class RWLSExtensionObject
    {
        // Called in the using statement

        private struct Disposable : IDisposable
        {
            private readonly Action _action;

            public Disposable(Action action)
            {
                _action = action;
            }

            // Called at the end of using
            public void Dispose()
            {
                // A default-constructed struct has a null action, so disposing it does nothing.
                if (_action != null)
                    _action();
            }
        }

        public static IDisposable ObjectReadLock(this ReaderWriterLockSlim rwls)
        {
            rwls.EnterReadLock();
            return new Disposable(rwls.ExitReadLock);
        }

        public static IDisposable ObjectUpgradableReadLock(this ReaderWriterLockSlim rwls)
        {
            rwls.EnterUpgradeableReadLock();
            return new Disposable(rwls.ExitUpgradeableReadLock);
        }

        public static IDisposable ObjectWriteLock(this ReaderWriterLockSlim rwls)
        {
            rwls.EnterWriteLock();
            return new Disposable(rwls.ExitWriteLock);
        }
    }
}
