/*
 * Writes caller-supplied protocol card data to the controller and stores the status it returns in
 * Settings.
 */
using Fentevo;
using Fentevo.Models;

namespace PelmeRia.Manager
{
    public class FentevoOperationSetProtocolCardData : FentevoOperationBase
    {
        public PelmeRiaProtocolCardStatus Settings;
        public PelmeRiaProtocolCardData CardData;

        public FentevoOperationSetProtocolCardData(PelmeRiaProtocolCardData cardData) : base()
        {
            CardData = cardData;
        }

        public override object Do(IFentevoController controller)
        {
            // The 0 index matches the read operation, which comments it as the current MAD.
            Settings = controller.SetProtocolCardData(0, CardData);
            return ("Protocol card data set!");
        }
    }
}
