/*
 * Writes a batch of finger templates to the controller, pairing each template with the position at
 * the same list index, and reports progress through the optional callback. The constructor keeps
 * the two lists it receives rather than copies. On every path, including unsupported types, a
 * final report with Progress 100 is sent after the switch.
 */
using System;
using System.Collections.Generic;
using Fentevo.FentevoLib.Utils;

namespace PelmeRia.Manager
{
    public class FentevoOperationSaveMultipleFingersTemplates : FentevoFingerOperations
    {
        private List<int> positionsList;
        private List<string> templatesList;

        public FentevoOperationSaveMultipleFingersTemplates(List<int> position, int controllerId, List<string> templates, ControllerType controllerType, OperationProgress.OnProgress onProgress = null)
                   : base(controllerId, controllerType, onProgress)
        {
            templatesList = templates;
            positionsList = position;
        }
        public override object Do(IFentevoController controller)
        {
            string Answer = "";
            OperationProgress op = new OperationProgress();
            switch (cType)
            {
                case ControllerType.K50:
                case ControllerType.K90:
                case ControllerType.iClock2960:
                case ControllerType.iClock990:
                    // With lists of different lengths nothing is saved and an empty string is
                    // returned, because templates could not be paired with positions by index.
                    if (templatesList.Count == positionsList.Count)
                    {
                        // This is the percentage per saved item. With 4 templates it is 25, so the
                        // reports read 0, 25, 50 and 75 after each save. With empty lists it is
                        // infinite, but the loop then never runs.
                        float schritt = (100f / ((float)templatesList.Count));
                        for (int a = 0; a < templatesList.Count; a++)
                        {

                            controller.SaveFingerTemplate((uint)positionsList[a], templatesList[a]);
                            if (OnProgress != null)
                            {
                                op.Progress = (int)(a * schritt);
                                OnProgress.Invoke(op);
                            }
                        }
                        if (OnProgress != null)
                        {
                            op.Progress = 100;
                            op.ExitCode = 0;
                            OnProgress.Invoke(op);
                        }
                        Answer = "Save finger template";
                    }
                    else
                        Answer = "";
                    break;
                default:
                    Answer = "Not implemented!";
                    break;
            }
            if (OnProgress != null)
            {
                op.Progress = 100;
                // Any non-zero exit code set earlier becomes -1 before this last report.
                if (op.ExitCode != 0)
                    op.ExitCode = -1;
                OnProgress.Invoke(op);
            }

            return Answer;
        }
    }
}
