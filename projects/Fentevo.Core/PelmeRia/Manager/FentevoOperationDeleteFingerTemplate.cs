/*
 * Deletes either the template at the operation's position or all templates on the controller,
 * depending on a flag fixed at construction, and returns a status text.
 */
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
    public class FentevoOperationDeleteFingerTemplate : FentevoFingerOperations
    {
        /// <summary>
        /// When true, the position is ignored and every stored template is removed.
        /// </summary>
        private bool DeleteAll = false;
        public FentevoOperationDeleteFingerTemplate(int position, int controllerId, bool deleteAll, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
            : base(position, controllerId, controllerType, onProgress)
        {
            DeleteAll = deleteAll;
        }
        public override object Do(IFentevoController controller)
        {

            string Answer = "";
            switch (cType)
            {
                case ControllerType.K50:
                case ControllerType.K90:
                case ControllerType.iClock990:
                    if (DeleteAll == false)
                        controller.DeleteFingerTemplate(Position);
                    else controller.DeleteAllFingerTemplate();
                    Answer = "Delete finger template";
                    break;
                // Other controller types get this text, and the controller is never called.
                default:
                    Answer = "Not implemented";
                    break;
            }

            return Answer;
        }
    }
}
