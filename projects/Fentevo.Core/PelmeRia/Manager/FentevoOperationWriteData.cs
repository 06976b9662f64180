/*
 * Holds a byte block and a target address, and when run hands both to the controller's WriteData
 * with Progress, then returns a short status text.
 */
using PelmeRia;
namespace PelmeRia.Manager

{
    #region "Rx Messages"
    public class FentevoOperationWriteData : FentevoOperationBase
    {
       private byte[] Data;
        private int Address;

        public FentevoOperationWriteData(byte[] data, int address)
        {
            Data = data;
            Address = address;
        }

        public override object Do(IFentevoController controller)
        {
            controller.WriteData(Data, Address, Progress);
            return "Data written";
        }


    }
    #endregion
}
