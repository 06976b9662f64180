/*
 * Fans each message out to a fixed-size pool of per-poller message queues addressed by integer id.
 * Callers take an id from AssignObserver and then poll it with GetMessages, while AddMessage
 * offers every message to all queues; a queue that is expired or full drops it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Fentevo.Application.Managers {
    internal class SessionObserverQueue<T> : IDisposable {
        private readonly int ObserverCapacity;
        private readonly int MessageCapacity;
        private readonly ConcurrentDictionary<int, SessionMessageQueue<T>> Observers = new ConcurrentDictionary<int, SessionMessageQueue<T>>();

        public SessionObserverQueue(int observerCapacity, int messageCapacity) {
            ObserverCapacity = observerCapacity;
            MessageCapacity = messageCapacity;
        }

        public int AssignObserver(int timeout) {
            // An expired observer is reclaimed before a new one is created.
            foreach (var observer in Observers)
                if (observer.Value.TryRestart(timeout))
                    return observer.Key;

            lock (Observers) {
                if (Observers.Count < ObserverCapacity) {
                    // Ids start at 1 and observers are removed only by Dispose, so Count + 1 is an
                    // unused id; the lock keeps two callers from picking the same one.
                    var id = Observers.Count + 1;
                    if (Observers.TryAdd(id, new SessionMessageQueue<T>(MessageCapacity)))
                        return id;
                }
            }

            throw new InvalidOperationException("Too many active session observers.");
        }

        public void AddMessage(T message) {
            foreach (var observer in Observers.Values)
                observer.TryAdd(message);
        }

        public List<T> GetMessages(int observerId, int timeout, int count) {
            SessionMessageQueue<T> observer;
            // An id not handed out by AssignObserver throws.
            if (!Observers.TryGetValue(observerId, out observer))
                throw new ArgumentException("Unknown session observer id.");
            return observer.TakeAll(timeout, count);
        }

        public void Dispose() {
            foreach (var observerId in Observers.Keys) {
                SessionMessageQueue<T> observer;
                if (Observers.TryRemove(observerId, out observer))
                    observer.Dispose();
            }
        }
    }
}
