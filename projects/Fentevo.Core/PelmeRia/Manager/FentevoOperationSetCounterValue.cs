/*
 * Sets one controller counter, chosen by a ushort id, to the given int value. Both are fixed at
 * construction, and the operation returns only a confirmation message.
 */
using Fentevo;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetCounterValue : FentevoOperationBase
    {
        readonly ushort CounterId;

        readonly int CounterValue;

        public FentevoOperationSetCounterValue(ushort counterId, int counterValue)
        {
            CounterId = counterId;
            CounterValue = counterValue;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetCounterValue(CounterId,CounterValue);

            return "Counter value has been set!";
        }
    }
}
