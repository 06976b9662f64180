/*
 * Serialises writers with a one-slot semaphore: ObjectWriteLock blocks until the slot is free and
 * returns a handle whose Dispose releases it, for use in a using block. The lock is not reentrant,
 * so a nested call on the same instance blocks.
 */
namespace Fentevo.DomainMapper
{
    using System;
    using System.Threading;


    public class ObjectLocker
    {
        private readonly SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);

        public bool IsLocked
        {
            get { return Semaphore.CurrentCount == 0; }
        }

        public IDisposable ObjectWriteLock()
        {
            Semaphore.Wait();
            return new Disposable(() => Semaphore.Release()); // Disposable will work as Release after the using(){.. is done.
        }

        struct Disposable : IDisposable
        {
            readonly Func<int> Release;

            public Disposable(Func<int> release)
            {
                Release = release;
            }

            public void Dispose()
            {
                Release();
            }
        }
    }
}
