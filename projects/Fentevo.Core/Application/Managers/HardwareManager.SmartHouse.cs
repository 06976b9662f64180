using System.Collections.Generic;
using System.Threading.Tasks;

using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Models;
using Fentevo.SDK.V9;

using PelmeRia;
using PelmeRia.Definitions;
using PelmeRia.FENVIRO.Operations;

namespace Fentevo.Application.Managers;

/// <summary>
/// Smart house calls that the MQTT command processors, the status publisher and the table
/// setup make on the controllers: each runs as an operation on the controller's line and
/// reports whether it completed within the wait.
/// </summary>
public sealed partial class HardwareManager
{
    private readonly object shTimetableGroupLock = new();

    public async Task<bool> ExecuteMacro2Async(int controllerId, int macro2Id)
    {
        var operation = new ExecuteMacro2(macro2Id);
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.IsCompleted;
    }

    public async Task<bool> ChangeMacro2Async(int controllerId, ChangeMacro2Options changeMacro2Options)
    {
        var operation = new ChangeMacro2(changeMacro2Options.Macro2Id, changeMacro2Options.SliderValue, changeMacro2Options.fieldToChange);
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.IsCompleted;
    }

    public async Task<bool> ClearTableAsync(int controllerId, SDKV9Table table, bool reset, bool silent)
    {
        var operation = new ClearTable(table, reset, silent);
        await FENVIRO.ExecuteOperation(controllerId, operation, 60000);
        return operation.IsCompleted;
    }

    /// <summary>
    /// The readings of one smart house variable; empty when the controller did not answer.
    /// </summary>
    public async Task<List<SensorDataValue>> GetSmartHouseSensorData(int controllerId, MeasuringQuantities table, int variableRow, int recOffset)
    {
        var operation = new GetSmartHouseSensorData(table, variableRow, recOffset);
        await FENVIRO.ExecuteOperation(controllerId, operation, 10000);
        return operation.IsCompleted ? operation.SensorData : new List<SensorDataValue>();
    }

    /// <summary>
    /// The id of the controller at the given address on the line (an extender answering through
    /// the polled controller), or 0 when the line holds none there.
    /// </summary>
    public int GetExtenderId(int commLineId, int controllerId, int controllerAddress)
    {
        Communication comm = FentevoObjectCollection<Communication>.Get(commLineId);
        if (comm == null)
            return 0;
        foreach (Controller c in comm.Controllers)
        {
            if (c.Id != controllerId && int.TryParse(c.GetParameterValue("Address"), out int address) && address == controllerAddress)
                return c.Id;
        }
        return 0;
    }

    /// <summary>
    /// The smart house timetable group of a timetable: the first call for a timetable gives it
    /// the next free group number (from 1), later calls the same one.
    /// </summary>
    public byte GetTintervalTimetableGroup(int timetableId)
    {
        lock (shTimetableGroupLock)
        {
            if (!shTimetableGroupDictionary.TryGetValue(timetableId, out byte group))
            {
                group = (byte)(shTimetableGroupDictionary.Count + 1);
                shTimetableGroupDictionary[timetableId] = group;
            }
            return group;
        }
    }
}
