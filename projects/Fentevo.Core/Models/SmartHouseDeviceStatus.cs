/*
 * Holds a snapshot of one controller's inputs, outputs, climate and alarm readings, serialised to
 * JSON with System.Text.Json. The constructor stamps the creation time in UTC. Nothing in the
 * class derives the numbered flags from Inputs or Outputs, so callers fill both.
 */
using System;
using System.Text.Json;

namespace Fentevo.Models
{
    public class SmartHouseDeviceStatus
    {
        public SmartHouseDeviceStatus()
        {
            TimeStamp = DateTime.UtcNow;
        }

        public int CommunicationLineId { get; set; }
        public int ControllerId { get; set; }
        public int ControllerAddress { get; set; }
        public int ControllerIdB { get; set; }
        public byte ControllerType { get; set; }
        public DateTime TimeStamp { get; set; }

        /// <summary>
        /// Round-trip "O" format. As a public get-only property it is also written by
        /// JsonSerialize.
        /// </summary>
        public string TimeStampS { get { return TimeStamp.ToString("O"); } }

        /// <summary>
        /// Inputs 
        /// </summary>
        public UInt16 Inputs { get; set; }

        public bool Input1Active { get; set; }

        public bool Input2Active { get; set; }

        public bool Input3Active { get; set; }

        public bool Input4Active { get; set; }

        public bool Input5Active { get; set; }

        public bool Input6Active { get; set; }

        public bool Input7Active { get; set; }

        public bool Input8Active { get; set; }

        public bool Input9Active { get; set; }

        public bool Input10Active { get; set; }

        public bool Input11Active { get; set; }

        public bool Input12Active { get; set; }

        public bool Input13Active { get; set; }

        public bool Input14Active { get; set; }

        public bool Input15Active { get; set; }

        public bool Input16Active { get; set; }

        /// <summary>
        /// Starts true and stays true unless a caller clears it.
        /// </summary>
        public bool CommunicationStatus { get; set; } = true;

        /// <summary>
        /// Starts false, so a fresh instance reads as not yet read.
        /// </summary>
        public bool StatusesReadSuccessful { get; set; } = false;

        /// <summary>
        /// Outputs 
        /// </summary>
        public UInt16 Outputs { get; set; }

        public bool Output1Active { get; set; }

        public bool Output2Active { get; set; }

        public bool Output3Active { get; set; }

        public bool Output4Active { get; set; }

        public bool Output5Active { get; set; }

        public bool Output6Active { get; set; }

        public bool Output7Active { get; set; }

        public bool Output8Active { get; set; }

        public bool Output9Active { get; set; }

        public bool Output10Active { get; set; }

        public bool Output11Active { get; set; }

        public bool Output12Active { get; set; }

        public bool Output13Active { get; set; }

        public bool Output14Active { get; set; }

        public bool Output15Active { get; set; }

        public bool Output16Active { get; set; }

        public double TemperatureSet { get; set; }

        public double TemperatureMeasured { get; set; }

        public double Humidity { get; set; }

        public bool IsDeviceActive { get; set; }

        public bool AlarmArmed { get; set; }

        public bool FireAlarmArmed { get; set; }

        public int ThermostatPartyTempTime { get; set; }

        public bool AlarmActive { get; set; }

        public bool FireActive { get; set; }

        public bool ThermostatActive { get; set; }

        public bool PartyMode { get; set; }

        public int PartyTimeLeft { get; set; }

        public int AlarmStatusTriggeredInput { get; set; }

        public int FireAlarmStatusTriggeredInput { get; set; }

        public int ActiveRoutine { get; set; }

        public double PowerLoad { get; set; }

        public double LightMeasured { get; set; }

        public double LevelMeasured { get; set; }

        /// <summary>
        /// Uses the default serializer options, so every public property, including TimeStampS, is
        /// written under its C# name.
        /// </summary>
        public string JsonSerialize()
        {
            var json = JsonSerializer.Serialize(this);
            return json;
        }
    }
}
