/*
 * Asks the controller to delete every stored finger template in one call, then marks the
 * operation's progress complete.
 */
namespace PelmeRia.Manager
{
    public class FentevoOperationDeleteAllFingerTemplates : FentevoFingerOperations
    {
        public FentevoOperationDeleteAllFingerTemplates(int controllerId) : base(controllerId)
        {}

        public override object Do(IFentevoController controller)
        {
            controller.DeleteAllFingerTemplate();
            Progress.Complete();
            return ("Delete finger templates");
        }
    }
}
