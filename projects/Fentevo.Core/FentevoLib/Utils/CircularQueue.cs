/*
 * Fixed-size queue that drops its oldest item to make room for a new one.
 */
using System.Collections.Generic;

namespace Fentevo.FentevoLib.Utils
{
    public class CircularQueue<T> : Queue<T>
    {
        private int capacity = int.MaxValue;

        public CircularQueue(int capacity) : base(capacity)
        {
            this.capacity = capacity;
        }

        public void Enqueue(T item)
        {
            // At the limit, the oldest item is removed first; calls through a Queue<T> reference
            // skip this check.
            if (Count == capacity)
            {
                Dequeue();
            }

            base.Enqueue(item);
        }

        public void TrimExcess()
        {
            base.TrimExcess();
            // The limit shrinks to the current count, so 3 items make it 3; an empty queue keeps
            // its limit.
            if (Count > 0)
            {
                capacity = Count;
            }
        }
    }
}
