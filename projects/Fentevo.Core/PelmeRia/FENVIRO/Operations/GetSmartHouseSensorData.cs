/*
 * Wraps one controller request for smart house sensor data: the constructor stores table, row and
 * offset, and Do forwards them and keeps the returned list in SensorData.
 */
using System.Collections.Generic;
using Fentevo.Models;
using PelmeRia.Manager;

namespace PelmeRia.FENVIRO.Operations
{
    public class GetSmartHouseSensorData : FentevoOperationBase
    {
        private MeasuringQuantities Table;
        private int VariableRow;
        private int RecOffset;

        public List<SensorDataValue> SensorData;
        
        public GetSmartHouseSensorData(MeasuringQuantities table, int variableRow, int recOffset)
        {
            Table = table;
            VariableRow = variableRow;
            RecOffset = recOffset;
            // Empty until Do runs; Do replaces the list rather than appending to it.
            SensorData = [];
        }

        public override object Do(IFentevoController controller)
        {
            SensorData = controller.GetSmartHouseSensorData(Table, VariableRow, RecOffset);
            return "Got smart house sensor data.";
        }
    }
}
