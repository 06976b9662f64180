/*
 * Reads protocol card status and card data from the controller in one call. The returned status
 * goes into Settings, and the out parameter fills CardData.
 */
using Fentevo;
using Fentevo.Models;

namespace PelmeRia.Manager
{
    public class FentevoOperationGetProtocolCardData : FentevoOperationBase
    {
        public PelmeRiaProtocolCardStatus Settings;                //not used for write
        public PelmeRiaProtocolCardData CardData;

        public override object Do(IFentevoController controller)
        {
            Settings = controller.GetProtocolCardData(0, out CardData);             //Use 0 for current MAD
            return ("Got protocol card data!");
        }

        public FentevoOperationGetProtocolCardData() : base()
        {
        }
    }
}
