/*
 * Fetches sensor records for one measuring-quantity table, starting at the record offset given at
 * construction. SensorData starts as an empty instance and is replaced by the controller's result.
 */
using Fentevo;
using PelmeRia.Manager;

namespace PelmeRia.Manager
{
    public class FentevoOperationGetSensorData : FentevoOperationBase
    {
        MeasuringQuantities Table;
        int RecOffset;

        public PelmeRiaSensorData SensorData = new PelmeRiaSensorData();

        public FentevoOperationGetSensorData(MeasuringQuantities table, int recOffset) : base()
        {
            Table = table;
            RecOffset = recOffset;
        }

        public override object Do(IFentevoController controller)
        {
            SensorData = controller.GetSensorData(Table, RecOffset);

            return ("Got sensor data.");
        }
    }
}
