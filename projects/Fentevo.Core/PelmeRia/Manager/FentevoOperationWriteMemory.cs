/*
 * Stores a byte block and an address, and when run passes them to the controller's WriteData along
 * with Progress, returning a status message.
 */
using PelmeRia;
namespace PelmeRia.Manager

{
    #region "Rx Messages"
    public class FentevoOperationWriteMemory : FentevoOperationBase
    {
       private byte[] Data;
        private int Address;

        public FentevoOperationWriteMemory(byte[] data, int address)
        {
            Data = data;
            Address = address;
        }

        public override object Do(IFentevoController controller)
        {
            controller.WriteData(Data, Address, Progress);
            return "Memory write";
        }

    }
    #endregion
}
