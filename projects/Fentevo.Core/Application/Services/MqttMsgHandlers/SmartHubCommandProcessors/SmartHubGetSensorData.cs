/*
 * Answers a Smart Hub request for sensor history of one smart control and publishes the result to
 * the request's response topic. The control is looked up by id. A thermostat reads its main series
 * from an automatically linked temperature sensor control and an extra series from the control
 * selected by its ConditionVariable. Any other control reads from its own place, and only when its
 * ConditionVariable is positive. The static helper finds the linked sensor by matching controller
 * and input bits.
 */
using Fentevo.Application.Services.MqttMsgHandlers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Listeners;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.Cloud.SmartHouse;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System.Text.Json;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
    public class SmartHubGetSensorData : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubGetSensorData), "");

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.LOG_IN, "IN");

            // Deserialization sits before the try block, so a JSON error here leaves the method as
            // an exception instead of being logged by the catch below.
            GetSensorDataRequest getDataRequest = JsonSerializer.Deserialize<GetSensorDataRequest>(handlerParams.Request.Payload);

            if (getDataRequest is null)
            {
                log.LogMessage(Message.LOG_INFO, "No Sensor Data request was present");
                return;
            }

            try
            {
                // Both lists start empty, so a case that finds no sensor data still sends empty
                // Data and AdditionalData rather than nulls.
                SmartDeviceControl smartControl = SmartDeviceControlRepository.GetSmartControlById(getDataRequest.SmartDeviceControlId);
                List<SensorData> sensorData = new List<SensorData>();
                List<SensorData> sensorAdditionalData = new List<SensorData>();
                if (smartControl is null)
                {
                    // When the control id is unknown, only a log entry is written and the
                    // requester receives no response at all.
                    log.LogMessage(Message.LOG_INFO, "No Smart Control found");
                }
                else
                {
                    if(smartControl.Type == SmartHouseControlTypes.T_Thermostat)
                    {
                        var AllControls = SmartDeviceControlRepository.GetAll();
                        // The thermostat's own ControllerId and IndexFlags select the linked
                        // sensor control. Its PlaceId and ConditionVariable, not the thermostat's,
                        // are then used for the main query.
                        SmartDeviceControl ThermostatTemperatureSensorSmartControl = GetThermostatAutomaticLinkedTemperatureSensorControlName(AllControls, smartControl.ControllerId, smartControl.IndexFlags);
                        if (ThermostatTemperatureSensorSmartControl != null)
                        {
                            sensorData = SensorDataRepository.GetData(getDataRequest.MeasuringQuantitie, ThermostatTemperatureSensorSmartControl.PlaceId, getDataRequest.DateFrom, getDataRequest.DateTo,ThermostatTemperatureSensorSmartControl.ConditionVariable);
                        }
                        // A ConditionVariable of zero or below means no additional series, so
                        // AdditionalData stays empty.
                        if (smartControl.ConditionVariable > 0)
                        {
                            SmartDeviceControl ConditionVariableSmartControl = SmartDeviceControlRepository.GetSmartControlSensorTypeByConditionVariable(smartControl.ConditionVariable);
                            if (ConditionVariableSmartControl != null)
                            {
                                sensorAdditionalData = SensorDataRepository.GetData(getDataRequest.MeasuringQuantitie, ConditionVariableSmartControl.PlaceId, getDataRequest.DateFrom, getDataRequest.DateTo, ConditionVariableSmartControl.ConditionVariable);
                            }
                        }
                    }
                    else
                    {
                       // For a control that is not a thermostat, a ConditionVariable of zero or
                       // below skips the query and Data stays empty.
                       if(smartControl.ConditionVariable > 0)
                       {
                            sensorData = SensorDataRepository.GetData(getDataRequest.MeasuringQuantitie, smartControl.PlaceId, getDataRequest.DateFrom, getDataRequest.DateTo, smartControl.ConditionVariable);
                        }
                    }

                    // PlaceId in the response echoes the request, not the PlaceId of the control
                    // whose data was actually read.
                    GetSensorDataResponse response = new GetSensorDataResponse
                    {
                        Data = sensorData,
                        AdditionalData = sensorAdditionalData,
                        PlaceId = getDataRequest.PlaceId,
                        SmartDeviceControlId = getDataRequest.SmartDeviceControlId
                    };

                    using MemoryStream stream = new MemoryStream();
                    // The response is serialized into memory, rewound, and read back as a string,
                    // because CloudRequest carries its payload as text.
                    await JsonSerializer.SerializeAsync(stream, response);
                    stream.Position = 0;
                    StreamReader reader = new StreamReader(stream);
                    CloudRequest cloudRequest = new CloudRequest
                    {
                        MessageType = CloudMessageTypes.SmartHubGetSensorDataResponse,
                        Payload = reader.ReadToEnd()
                    };

                    log.LogMessage(Message.LOG_INFO, "Sending all sensor data to mobile application");
                    // The reply goes to the topic named in the incoming request and is passed the
                    // user's public key given to this processor.
                    await MqttListener.Instance.PublishAsync(handlerParams.Request.ResponseTopic, cloudRequest, usersPublicKey);
                    log.LogMessage(Message.LOG_INFO, "Sending sensor data to mobile application is completed");
                }
            }
            catch (Exception ex)
            {
                // Any failure in the lookups, serialization, or publish is only logged, so the
                // requester gets no reply.
                log.LogMessage(Message.LOG_INFO, $"Failed to download sensor data: {ex.Message}");
            }
        }


        /// <summary>
        /// Returns the first control in list order that is a thermostat temperature sensor on the
        /// same controller and shares at least one of the low 16 index bits with indexFlags. For
        /// example, a sensor with IndexFlags 4 (bit 2) matches a thermostat with indexFlags 6 (bits
        /// 1 and 2) at i = j = 2. If nothing matches, the method returns null.
        /// </summary>
        public static SmartDeviceControl GetThermostatAutomaticLinkedTemperatureSensorControlName(List<SmartDeviceControl> AllControls, int controllerId, int indexFlags)
        {
            foreach (SmartDeviceControl control in AllControls)
            {
                if (control.SelectedTemperatureSensorLocation == SensorTypes.ST_ThermostatTemperatureSensor && control.ControllerId == controllerId)
                {
                    // The nested loops amount to testing whether the two flag words share a set
                    // bit among bits 0 to 15. Bits above 15 never take part in the match.
                    for (int i = 0; i < 16; i++)
                    {
                        if (((control.IndexFlags >> i) & 1) == 1)
                        {
                            for (int j = 0; j < 16; j++)
                            {
                                if (((indexFlags >> j) & 1) == 1)
                                {
                                    if (j == i)
                                    {
                                        return control;
                                    }
                                }
                            }
                        }
                    }

                }
            }
            return null;
        }
    }
}
