/*
 * Asks the controller for its key manager status; the call's result is not kept, only a fixed
 * message is returned.
 */
using Fentevo;
using PelmeRia.Manager;

namespace PelmeRia.Manager
{
    public class FentevoOperationGetKeyManagerStatus : FentevoOperationBase
    {
        public FentevoOperationGetKeyManagerStatus() : base() { }

        public override object Do(IFentevoController controller)
        {
                controller.GetKeyManagerStatus();
                return ("Got Keymanager data");
        }
    }

}
