/*
 * Deletes a caller-supplied list of finger templates one at a time by template position. It sets
 * Deleted on each template object and reports percentage progress after each delete.
 */
using PelmeRia.Definitions;

namespace PelmeRia.Manager
{
    public class FentevoOperationDeleteFingerTemplates : FentevoFingerOperations
    {
        public readonly List<PelmeRiaFingerTemplate> Templates;

        public FentevoOperationDeleteFingerTemplates(int controllerId, List<PelmeRiaFingerTemplate> templates)
            : base(controllerId)
        {
            Templates = templates;
        }

        public override object Do(IFentevoController controller)
        {
            for (int totalFound = 0; totalFound < Templates.Count; totalFound++)
            {
                var template = Templates[totalFound];
                controller.DeleteFingerTemplate(template.TemplatePosition);
                template.Deleted = true;
                // Integer percentage of templates done: with 3 templates this reports 33, 66, then
                // 100. An empty list skips the loop, so Count is never a divisor.
                Progress.Report(((100 * (totalFound + 1)) / Templates.Count));
            }
            Progress.Complete();
            return ("Delete finger templates");
        }
    }
}
