/*
 * Carries a list of dimmer statuses that starts empty. Each status holds an id, a dimmer value and
 * an action type that defaults to MacroNoAction.
 */
namespace Fentevo.Models.DTO;

using PelmeRia;
using System.Collections.Generic;

public class DownloadedSmartHouseDeviceDimmersRequest
{
    public List<SmartHouseDimmerStatus> AllDimmerStatuses { get; set; } = [];
}

public class SmartHouseDimmerStatus
{
    public int Id { get; set; }
    public int DimmerValue { get; set; }
    public MacroActionTypes ActionType { get; set; } = MacroActionTypes.MacroNoAction;
}
