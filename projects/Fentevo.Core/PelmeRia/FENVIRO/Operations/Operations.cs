using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Models;
using Fentevo.SDK.V9;
using PelmeRia.Controllers;
using PelmeRia.Controllers.V9;
using PelmeRia.Definitions;
using PelmeRia.Manager;
using System.Collections.Generic;

namespace PelmeRia.FENVIRO.Operations
{
    /// <summary>
    /// Changes a field of the given Macro2
    /// </summary>
    public class ChangeMacro2 : FentevoOperationBase
    {
        private int Macro2Id;
        private int SliderValue;
        private ChangeMacro2Fields FieldToChange;
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ChangeMacro2), "");
        public ChangeMacro2(int macro2Id, int sliderValue, ChangeMacro2Fields fieldToChange)
        {
            Macro2Id = macro2Id;
            SliderValue = sliderValue;
            FieldToChange = fieldToChange;
        }
        /// <summary>
        /// Returns a fixed message; failures surface only as exceptions from the controller.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.IN, "");
            // SliderValue goes to the controller unchanged; any range check is the controller's.
            controller.ChangeMacro2(new ChangeMacro2Options { Macro2Id = Macro2Id, SliderValue = SliderValue, fieldToChange = FieldToChange });

            return "Changed Macro2";
        }
    }

    /// <summary>
    /// Clears the given table and commits the change
    /// </summary>
    public class ClearTable : FentevoOperationBase
    {
        private readonly SDKV9Table Table;
        private readonly bool Reset;
        private readonly bool Silent;
        public ClearTable(SDKV9Table table, bool reset, bool silent)
        {
            Table = table;
            Reset = reset;
            Silent = silent;
        }

        /// <summary>
        /// Only a FentevoV9Controller can be used here: any other controller makes the cast yield
        /// null, and the call throws NullReferenceException. The table is cleared before Commit, so
        /// the commit carries the emptied table with the Reset and Silent flags given at
        /// construction.
        /// </summary>
        public override object Do(IFentevoController controller)
        {
            (controller as FentevoV9Controller).ClearTable(Table);
            (controller as FentevoV9Controller).Commit(Reset, Silent, false);
            return "Cleared table";
        }
    }

    /// <summary>
    /// Executes the Macro2 with the given id.
    /// </summary>
    public class ExecuteMacro2 : FentevoOperationBase
    {
        /// <summary>
        /// Macro2 Id to be executed
        /// </summary>
        private int Macro2Id;
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ExecuteMacro2), "");
        public ExecuteMacro2(int macro2Id)
        {
            Macro2Id = macro2Id;
        }
        public override object Do(IFentevoController controller)
        {
            log.LogMessage(Fentevo.FentevoLib.Logger.Message.IN, "");
            controller.ExecuteMacro2(Macro2Id);
            return "Executed Macro2";
        }
    }

    /// <summary>
    /// Retrieves the statuses of smarthouse devices.
    /// </summary>
    public class GetSmartHouseStatuses : FentevoOperationBase
    {
        public readonly int CommLineId;
        public readonly byte ControllerAddress;
        public readonly List<SmartHouseDeviceStatus> SmartHouseStatuses;
        public GetSmartHouseStatuses(int commLineId, byte controllerAddress)
        {
            CommLineId = commLineId;
            ControllerAddress = controllerAddress;

            // The list is created once per operation and is readonly, so callers read the results
            // from this field after Do rather than from the return value.
            SmartHouseStatuses = new List<SmartHouseDeviceStatus>();
        }
        public override object Do(IFentevoController controller)
        {
            // AddRange appends rather than replaces, so running Do twice on the same instance
            // leaves each status in the list twice. The same V9-only cast rule applies as in
            // ClearTable.
            SmartHouseStatuses.AddRange((controller as FentevoV9Controller).GetSmartHouseStatuses());
            return "Got smart house statuses";
        }
    }
}
