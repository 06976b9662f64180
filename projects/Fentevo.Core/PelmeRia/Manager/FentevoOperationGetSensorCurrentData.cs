/*
 * Reads the controller's current sensor values into SensorValues. That field holds an empty
 * FentevoData until Do runs, then the controller's result replaces it.
 */
using Fentevo;
using PelmeRia.Manager;

namespace PelmeRia.Manager
{
    public class FentevoOperationGetSensorCurrentData : FentevoOperationBase
    {
        public override object Do(IFentevoController controller)
        {
            SensorValues = controller.GetSensorCurrentData();

            return ("Got  current sensor data.");
        }

        public FentevoOperationGetSensorCurrentData() : base()
        {

        }
        public FentevoData SensorValues = new FentevoData();
    }
}
