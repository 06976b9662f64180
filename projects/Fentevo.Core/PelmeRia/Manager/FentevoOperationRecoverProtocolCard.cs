/*
 * Passes the byte-array keys given at construction to the controller's protocol card recovery. The
 * returned card data is stored in CardData for the caller.
 */
using Fentevo;
using Fentevo.Models;

namespace PelmeRia.Manager
{
    public class FentevoOperationRecoverProtocolCard : FentevoOperationBase
    {
        List<byte[]> Keys;
        public PelmeRiaProtocolCardData CardData;

        public FentevoOperationRecoverProtocolCard(List<byte[]> keys) : base()
        {
            Keys = keys;
        }

        public override object Do(IFentevoController controller)
        {
            CardData = controller.RecoverProtocolCard(Keys);
            return ("Protocol card recovered!");
        }
    }
}
