namespace Fentevo.Models.DTO;

using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Domain.Shared;
using System.Collections.Generic;
using PelmeRia;

/// <summary>
/// Request body for changing an existing smart house control, identified by Id. It has the same
/// flat set of settings as AddControlRequest except that it has no Position field. Reader is again
/// derived from the Reader* fields instead of being stored.
/// </summary>
public class EditControlRequest
{
	public int Id { get; set; }
	public string Name { get; set; }
	public SmartHouseControlTypes Type { get; set; }
	public int ControllerId { get; set; }
	public int PlaceId { get; set; }
	public int ReaderId { get; set; }
	public int ReaderParent { get; set; }
	public string ReaderName { get; set; }
	public ReaderType ReaderType { get; set; }
	public int ReaderNumber { get; set; }
	public List<ReaderParameter> ReaderParameters { get; set; }
	public bool Disabled { get; set; }
	public bool Hidden { get; set; }
	public bool IsFavorite { get; set; }
	public int ThermostatT0 { get; set; }
	public int ThermostatT1 { get; set; }
	public int ThermostatPartyTempTime { get; set; }
	public List<SmartDeviceMacro2Id> Macro2s { get; set; }
	public List<SmartControlTimetable> ControlTimetables { get; set; }
	public int ControllerIdB { get; set; }
	public int ShadesTime { get; set; }
	public int DoorOpenTime { get; set; }
	public int PreAlarmTime { get; set; }
	public DimmerTypes SelectedDimmerType { get; set; }
	public int DimmerValue { get; set; }
	public MacroActionTypes SelectedThermostatType { get; set; }
	public int IndexFlags { get; set; }
	public int IndexFlagsB { get; set; }
	public bool NCInput { get; set; }
	public SensorTypes SelectedSensorType { get; set; }
	public bool MaskedInputs { get; set; }
	public int SwitchDelay { get; set; }
	public int SwitchDelaySecond { get; set; }
	public int ExecuteControl { get; set; }
	public int ExecuteDelay { get; set; }
	public int ExecuteDelaySecond { get; set; }
	public bool StartMacro { get; set; }
	public List<SmartControlIoPlace> SmartControlIoPlaces { get; set; }
	public List<ViewObject> ViewObjects { get; set; }
	public string CustomControlIcon { get; set; }
	public int ExecuteNotification { get; set; }
	public string CameraIPAddress { get; set; }
	public int CameraChannel { get; set; }
	public string CameraUsername { get; set; }
	public string CameraPassword { get; set; }
	public SmartHouseCameraTypes SelectedCameraType { get; set; }
	public int MaximalDimmerValue { get; set; }
	public int MinimalDimmerValue { get; set; }
	public bool IsAvailableInAndroidAuto { get; set; }
	/// <summary>
	/// Returns a fresh Reader only when ReaderParent is greater than 0 and null otherwise. The
	/// Reader gets ReaderId, ReaderParent, ReaderName, ReaderType and ReaderNumber, but not
	/// ReaderParameters.
	/// </summary>
	public Reader Reader
	{
		get
		{
			if (ReaderParent > 0)
			{
				return new()
				{
					Id = ReaderId,
					Parent = ReaderParent,
					Name = ReaderName,
					Type = ReaderType,
					ReaderNumber = ReaderNumber,
				};
			}
			return null;
		}
	}
	public SensorConditions SelectedSensorCondition { get; set; }
	public int ConditionVariable { get; set; }
	public int SegmentValue1 { get; set; }
	public int SegmentValue2 { get; set; }
	public int SegmentValue3 { get; set; }
	public bool IsChartVisible { get; set; }
	public int VariabeOperation { get; set; }
	public int PaletteId { get; set; }
	public int GroupId { get; set; }
	public ContactorTypes ContactorType { get; set; }
	public int InputExt { get; set; }
}
