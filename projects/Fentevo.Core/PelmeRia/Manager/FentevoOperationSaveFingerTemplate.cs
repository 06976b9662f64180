/*
 * Stores one finger template string at a position on the controller for supported models, returns
 * a status text, and exposes the held template and its length through the base class's overrides.
 */
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
    public class FentevoOperationSaveFingerTemplate : FentevoFingerOperations
    {
        public FentevoOperationSaveFingerTemplate(int position, int controllerId, string template, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
                            : base(position, controllerId, controllerType, onProgress)
        {
            Template = template;
        }
        public override object Do(IFentevoController controller)
        {
            string Answer = "";
            switch (cType)
            {
                case ControllerType.K50:
                case ControllerType.K90:
                case ControllerType.iClock2960:
                case ControllerType.iClock990:
                    // K50, K90, iClock2960 and iClock990 all use this one call; any other type
                    // falls to the default branch and nothing is written.
                    controller.SaveFingerTemplate(Position, Template);
                    Answer = "Save finger template";
                    break;
                default:
                    Answer = "Not implemented!";
                    break;
            }

            return Answer;
        }

        public override string GetTemplate()
        {
            return Template;
        }
        public override int GetTemplateSize()
        {
            // This counts the string's characters, not decoded bytes.
            return Template.Length;
        }
    }
}
