/*
 * Submits a set of operations, each paired with an int, to a PelmeRiaManager, then blocks the
 * calling thread until none is pending or active or a millisecond timeout passes. Both
 * constructors store their inputs and run this whole cycle before returning, so creating an
 * instance performs the work.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PelmeRia.Manager
{
    public class FentevoOperationGroup
    {
        /// <summary>
        /// Each operation maps to the int passed first to AddOperation.
        /// </summary>
        Dictionary<FentevoOperationBase, int> List;
        int Timeout;
        PelmeRiaManager FENVIRO;
        IMessageLog logger = null;

        public FentevoOperationGroup(Dictionary<FentevoOperationBase, int> list, int timeout, PelmeRiaManager fenviro)
        {
            logger = MessageLogFactory.GetMessageLogger();

            this.List = list;
            this.Timeout = timeout;
            this.FENVIRO = fenviro;
            this.Do();
        }

        public FentevoOperationGroup(FentevoOperationBase op, int cid, int timeout, PelmeRiaManager fenviro)
        {
            logger = MessageLogFactory.GetMessageLogger();

            List = new Dictionary<FentevoOperationBase, int>();
            this.List[op] = cid;
            this.Timeout = timeout;
            this.FENVIRO = fenviro;
            this.Do();
        }

        void Do()
        {
            logger.LogMessage(Message.CalledLevel10, "Do In", "", "FentevoOperationGroup");
            DateTime start = DateTime.Now;
            foreach (var operation in this.List)
            {
                try
                {
                    // A failing add is logged and skipped, so later operations are still submitted
                    // and the wait still polls the failed one.
                    FENVIRO.AddOperation(operation.Value, operation.Key);
                }
                catch (Exception e)
                {
                    logger.LogMessage(Message.Error, "FENVIRO.AddOperation exception", "", "FentevoOperationGroup", e, -1);
                }
            }

            // Time counts from before submission; with Timeout 1000 and 200 ms sleeps, the loop
            // gives up after about five polls even if operations stay active.
            while (this.List.Count > 0 && this.List.Any(o => o.Key.Status == FentevoOperationBase.STATUS_PENDING || o.Key.Status == FentevoOperationBase.STATUS_ACTIVE) && DateTime.Now.Subtract(start).TotalMilliseconds <= Timeout)
            {
                Thread.Sleep(200);
                foreach (var operation in this.List)
                {
                    logger.LogMessage(Message.CalledLevel10, "Operation: " + operation.Key.ToString() + "  status: " + operation.Key.Status, operation.Value.ToString(), "Do");
                }
            }
            logger.LogMessage(Message.CalledLevel10, "OperationGroup Done.", "", "Do");
        }
    }
}
