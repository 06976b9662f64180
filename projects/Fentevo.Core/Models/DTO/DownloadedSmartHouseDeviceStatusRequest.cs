/*
 * Carries a list of SmartHouseDeviceStatus entries and the ids of active routines, and both lists
 * start null.
 */
namespace Fentevo.Models.DTO;

using System.Collections.Generic;

public class DownloadedSmartHouseDeviceStatusRequest
{
    public List<SmartHouseDeviceStatus> AllControllerStatuses { get; set; }
    public List<int> ActiveRoutinesIds { get; set; }
}
