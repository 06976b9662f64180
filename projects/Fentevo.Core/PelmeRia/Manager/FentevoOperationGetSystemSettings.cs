/*
 * Asks the controller for the system settings when run and stores them in the public Settings
 * field, which callers read after Do returns.
 */
using PelmeRia;
namespace PelmeRia.Manager {
    #region "Rx Messages"
    public class FentevoOperationGetSystemSettings : FentevoOperationBase {
        public FentevoData Settings = null;

        public FentevoOperationGetSystemSettings()
        {
        }

        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetSystemSettings();
            return "Got net settings";

        }

    }
    #endregion
}
