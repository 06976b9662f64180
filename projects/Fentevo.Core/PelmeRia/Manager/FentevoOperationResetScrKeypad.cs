/*
 * Runs the controller's keypad reset. It reports through a TaskProgress supplied at construction
 * instead of the inherited Progress.
 */
using Fentevo;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using PelmeRia.Manager;

namespace PelmeRia.Manager
{
    public class FentevoOperationResetScrKeypad : FentevoOperationBase
    {
        readonly TaskProgress _progress;
       

        public FentevoOperationResetScrKeypad(TaskProgress progress):base()
        {
            _progress = progress;
        }

        public override object Do(IFentevoController controller)
        {       
            controller.ResetScrKeypad(_progress);
            return ("AV files have been uploaded");
        }
    }
}
