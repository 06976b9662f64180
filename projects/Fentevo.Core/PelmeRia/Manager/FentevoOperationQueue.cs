/*
 * Thread-safe first-in first-out queue of pending operations that several threads can add to and
 * take from, with a way to count the queued operations for one controller and type.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Concurrent;

namespace PelmeRia.Manager
{
    public class FentevoOperationQueue
    {
        private IMessageLog logger = null;

        private ConcurrentQueue<FentevoOperationBase> Operations = new ConcurrentQueue<FentevoOperationBase>();

        public FentevoOperationQueue()
        {
            logger = MessageLogFactory.GetMessageLogger();
        }

        public void Add(FentevoOperationBase operation)
        {
            Operations.Enqueue(operation);
        }

        public bool TryDequeue(out FentevoOperationBase operation)
        {
            return Operations.TryDequeue(out operation);
        }

        /// <summary>
        /// Counts over a snapshot enumeration, so concurrent Add or TryDequeue calls do not throw;
        /// subclasses of type also match, and the result is 0 when nothing matches.
        /// </summary>
        public int ContainsOperationForController(int cId, Type type)
        {
            int count = 0;

            foreach (FentevoOperationBase operation in Operations)
            {
                if (operation.ControllerId == cId && type.IsAssignableFrom(operation.GetType()))
                {
                    count++;
                }
            }

            return count;
        }
    }
}
