/*
 * Buffers messages for one poller in a bounded queue whose liveness window is reset by each poll.
 * A queue not polled within twice its timeout, or never polled, refuses new messages and can be
 * reclaimed through TryRestart, which first discards what it still holds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Fentevo.Application.Managers {
    internal class SessionMessageQueue<T> : IDisposable {
        private int Timeout;
        private readonly int Capacity;
        private readonly Stopwatch Stopwatch;
        private readonly BlockingCollection<T> Messages;

        public SessionMessageQueue(int capacity) {
            Capacity = capacity;
            Stopwatch = Stopwatch.StartNew();
            Messages = new BlockingCollection<T>(capacity);
        }

        private bool IsRunning {
            get {
                // Timeout starts at 0, so a new queue accepts nothing until its first poll; a 5000
                // ms timeout keeps the queue live for 10000 ms after each poll.
                return Stopwatch.IsRunning && Stopwatch.ElapsedMilliseconds < Timeout * 2;
            }
        }

        public bool TryAdd(T message) {
            if (!IsRunning)
                return false;
            return Messages.TryAdd(message);
        }

        public bool TryRestart(int timeout) {
            // Locking makes the expiry check and the restart one step, so two callers cannot both
            // reclaim the same queue.
            lock (Stopwatch) {
                if (IsRunning)
                    return false;
                TakeAll(Capacity);
                Timeout = timeout;
                Stopwatch.Restart();
                return true;
            }
        }

        private List<T> TakeAll(int count) {
            var messages = new List<T>();
            T message;
            while (messages.Count < count && Messages.TryTake(out message))
                messages.Add(message);
            return messages.Distinct().ToList();
        }

        public List<T> TakeAll(int timeout, int count) {
            Timeout = timeout;
            Stopwatch.Restart();
            var messages = TakeAll(count);
            T message;
            // Blocks for up to timeout ms only when nothing was waiting, and returns at most one
            // message.
            if (messages.Count == 0 && Messages.TryTake(out message, timeout))
                messages.Add(message);
            return messages.Distinct().ToList();
        }

        public void Dispose() {
            Messages.Dispose();
        }
    }
}
