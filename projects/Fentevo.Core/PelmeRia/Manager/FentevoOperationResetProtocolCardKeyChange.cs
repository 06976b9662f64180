/*
 * Calls the controller's protocol card key-change reset and returns a fixed confirmation message.
 */
using Fentevo;

namespace PelmeRia.Manager
{
    public class FentevoOperationResetProtocolCardKeyChange : FentevoOperationBase
    {
        public override object Do(IFentevoController controller)
        {
            controller.ResetProtocolCardKeyChange();
            return ("Protocol card key change reset!");
        }
    }
}
