/*
 * Wraps one controller commit as an operation; the reset flag, true unless the constructor is
 * given false, is passed straight to Commit.
 */
using Fentevo;
using PelmeRia.Manager;

namespace PelmeRia.Manager
{
    public class FentevoOperationCommit : FentevoOperationBase
    {
        bool Reset;
        public FentevoOperationCommit(bool reset = true) : base()
        {
            Reset = reset;
        }

        public override object Do(IFentevoController controller)
        {
            controller.Commit(Reset);
            return ("Commited changes");
        }
    }

}
