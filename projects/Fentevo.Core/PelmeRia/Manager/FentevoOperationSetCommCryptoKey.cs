/*
 * Sends a communication crypto key to the controller together with the operation's progress. It
 * returns the controller's result directly rather than a fixed message.
 */
using Fentevo;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetCommCryptoKey: FentevoOperationBase
    {
        readonly byte[] Key;

        public FentevoOperationSetCommCryptoKey(byte[] key) : base()
        {
            Key = key;
        }

        public override object Do(IFentevoController controller)
        {
            return controller.SetCommCryptoKey(Key, Progress);
        }
    }
}
