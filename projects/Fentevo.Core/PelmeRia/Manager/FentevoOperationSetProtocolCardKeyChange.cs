/*
 * Sets the controller's protocol card key-change flag to the boolean given at construction. The
 * reset is a separate operation that takes no argument.
 */
using Fentevo;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetProtocolCardKeyChange : FentevoOperationBase
    {
        bool Value;
        public FentevoOperationSetProtocolCardKeyChange(bool value) : base()
        {
            Value = value;
        }

        public override object Do(IFentevoController controller)
        {
            controller.SetProtocolCardKeyChange(Value);
            return ("Protocol card key change set!");
        }
    }
}
