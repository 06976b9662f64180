/*
 * Handles a request to change one value of a smart-hub macro. It deserializes a
 * ChangeMacro2Request from the MQTT payload and reports InProgress, Queued and Completed through
 * SmartDeviceStatusPublisher around a HardwareManager call on the controller's master controller.
 * It then stores the new value on the matching SmartDeviceControl and builds a dimmer-status list
 * for the changed field. That list goes to the requesting client's /app/ topic, and after a short
 * pause all device statuses are republished.
 */
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using PelmeRia;
using PelmeRia.Definitions;
using System.Text.Json;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  /// <summary>
  /// Command processor with ProcessCommandAsync as its single entry point; apart from its logger,
  /// the only state it uses is what Init stores in the base class.
  /// </summary>
  public class SmartHubChangeMacro2 : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
  {
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubChangeMacro2), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      // Init must run first: it fills the base fields with the request and key, and registers a
      // feedback topic when the request carries one.
      Init(handlerParams, usersPublicKey);

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);

      // A payload that deserializes to null, such as a JSON null, ends processing after logging,
      // and no status is published.
      ChangeMacro2Request? execRequest = JsonSerializer.Deserialize<ChangeMacro2Request?>(handlerParams.Request.Payload);

      if (execRequest == null)
      {
        log.LogMessage(Message.METHOD_IN, "Deserialize failed in SmartHubChangeMacro2", "ProcessCommandAsync", null, 1);
        return;
      }

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);
      // First of up to three status updates for this control; if the controller lookup below
      // fails, InProgress is the last status the client gets.
      await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, (int)TaskProgressStatus.InProgress, usersPublicKey, handlerParams);//saljemo ack
      if (execRequest.TraceMessage != null)
      {
        TraceRepository.CreateTrace(0, 0, ServiceCallerTypes.API, execRequest.TraceMessage.ServiceId, execRequest.TraceMessage.Action, typeof(Domain.SmartDeviceControl), 0, execRequest.TraceMessage.Message, ServiceTraceTypes.Info);
      }

      // The found controller serves only as an existence check; the hardware call goes to the
      // master controller resolved from the same id.
      var controller = HardwareRepository.GetControllerById(execRequest.ControllerId);
      if (controller != null)
      {
        log.LogMessage(Message.METHOD_IN, "Controller found in SmartHubChangeMacro2", "ProcessCommandAsync", null, 1);
        await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, (int)TaskProgressStatus.Queued, usersPublicKey, handlerParams);//saljemo ack

        ChangeMacro2Options changeMacro2Options = new ChangeMacro2Options
        {
          Macro2Id = execRequest.Macro2Id,
          SliderValue = execRequest.SliderValue,
          fieldToChange = execRequest.FieldToChange
        };

        var sdc = SmartDeviceControlRepository.GetSmartControlById(execRequest.SmartDeviceControlId);

        // For a virtual switch the four delay values come from the stored control rather than the
        // request, and the field sent to hardware is forced to SwitchType. Only the options
        // change: the stored-value updates and status entries further down still branch on the
        // request's original FieldToChange.
        if(sdc.Type == SmartHouseControlTypes.VirtualSwitch)//Moramo poslati sve vrijednosti za virtualni switch
        {
          changeMacro2Options.SwitchDelay = sdc.SwitchDelay;
          changeMacro2Options.SwitchDelaySecond = sdc.SwitchDelaySecond;
          changeMacro2Options.ExecuteDelay = sdc.ExecuteDelay;
          changeMacro2Options.ExecuteDelaySecond = sdc.ExecuteDelaySecond;
          changeMacro2Options.fieldToChange = ChangeMacro2Fields.SwitchType;//ovo je bitno
        }

        int masterControllerId = HardwareRepository.GetSmartMasterControllerId(execRequest.ControllerId);
        // The control's stored values are updated only after this call returns, so an exception
        // here leaves the stored control unchanged and the Completed status unsent.
        await Managers.HardwareManager.Instance.ChangeMacro2Async(masterControllerId, changeMacro2Options);
        await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, (int)TaskProgressStatus.Completed, usersPublicKey, handlerParams);//saljemo ack
        log.LogMessage(Message.METHOD_IN, "Command executed in SmartHubChangeMacro2", "ProcessCommandAsync", null, 1);

        // Each recognised field writes SliderValue into one property of the control, cast to an
        // enum for Macro3Action and Macro3Param. For Enabled, a slider value of exactly 1 stores
        // Disabled as true and any other value stores false. Fields not listed here leave the
        // control as it was loaded.
        if (execRequest.FieldToChange == ChangeMacro2Fields.Dimmer1)
        {
          sdc.DimmerValue = execRequest.SliderValue;
        }
        else if (execRequest.FieldToChange == ChangeMacro2Fields.Macro3Action)
        {
          sdc.SelectedThermostatType = (MacroActionTypes)execRequest.SliderValue;
        }
        else if (execRequest.FieldToChange == ChangeMacro2Fields.Macro3Param)
        {
          sdc.SelectedDimmerType = (DimmerTypes)execRequest.SliderValue;
        }
        else if (execRequest.FieldToChange == ChangeMacro2Fields.ThermostatT1)
        {
          sdc.ThermostatT1 = execRequest.SliderValue;
        }
        else if (execRequest.FieldToChange == ChangeMacro2Fields.Enabled)
        {
          sdc.Disabled = execRequest.SliderValue == 1;
        }
        else if (execRequest.FieldToChange == ChangeMacro2Fields.SegmentValue)
        {
          sdc.SegmentValue4 = execRequest.SliderValue;//Samo SG
        }
        // The control is persisted with the new value before the status list is built and sent.
        DomainMapper.FentevoObjectCollection<Domain.SmartDeviceControl>.Save(sdc);

        // The blocks below add entries by the request's field; Macro3Param adds none, and a
        // virtual switch adds one more SelectedMacro2 entry with value 0 whatever the field.
        var downloadedSmartHouseDeviceDimmersRequest = new Models.DTO.DownloadedSmartHouseDeviceDimmersRequest();

        //Slider value je za Dimmer1 a indexi su offseti
        if (execRequest.FieldToChange == ChangeMacro2Fields.Dimmer1)
        {
          // One entry is added per set bit among the low 16 bits of IndexFlagsB, all with the same
          // Id, value and Thermostatic type; for example IndexFlagsB = 5 (bits 0 and 2) adds two
          // identical entries, and 0 adds none.
          for (int i = 0; i < 16; i++)
          {
            if (((sdc.IndexFlagsB >> i) & 1) == 1)
            {
              downloadedSmartHouseDeviceDimmersRequest.AllDimmerStatuses.Add(new Models.DTO.SmartHouseDimmerStatus { Id = sdc.Id, DimmerValue = execRequest.SliderValue, ActionType = MacroActionTypes.Thermostatic });
            }
          }
        }

        if (execRequest.FieldToChange == ChangeMacro2Fields.ThermostatT1)
        {
          downloadedSmartHouseDeviceDimmersRequest.AllDimmerStatuses.Add(new Models.DTO.SmartHouseDimmerStatus { Id = sdc.Id, DimmerValue = execRequest.SliderValue, ActionType = MacroActionTypes.Thermostatic });
        }

        if (execRequest.FieldToChange == ChangeMacro2Fields.Macro3Action)
        {
          downloadedSmartHouseDeviceDimmersRequest.AllDimmerStatuses.Add(new Models.DTO.SmartHouseDimmerStatus { Id = sdc.Id, DimmerValue = execRequest.SliderValue, ActionType = MacroActionTypes.SelectedMacro3 });
        }

        if (execRequest.FieldToChange == ChangeMacro2Fields.Enabled)
        {
          downloadedSmartHouseDeviceDimmersRequest.AllDimmerStatuses.Add(new Models.DTO.SmartHouseDimmerStatus { Id = sdc.Id, DimmerValue = execRequest.SliderValue, ActionType = MacroActionTypes.M3SwitchEnable });
        }

        if (execRequest.FieldToChange == ChangeMacro2Fields.SegmentValue)
        {
          downloadedSmartHouseDeviceDimmersRequest.AllDimmerStatuses.Add(new Models.DTO.SmartHouseDimmerStatus { Id = sdc.Id, DimmerValue = execRequest.SliderValue, ActionType = MacroActionTypes.SegmentValue });
        }    

        if(sdc.Type == SmartHouseControlTypes.VirtualSwitch)
        {
          downloadedSmartHouseDeviceDimmersRequest.AllDimmerStatuses.Add(new Models.DTO.SmartHouseDimmerStatus { Id = sdc.Id, DimmerValue = 0, ActionType = MacroActionTypes.SelectedMacro2 });
        }

        string payloadData = JsonSerializer.Serialize(downloadedSmartHouseDeviceDimmersRequest);

        CloudRequest cloudRequestAll = new()
        {
          MessageType = CloudMessageTypes.DownloadSmartHouseAllDimmers,
          Payload = payloadData
        };

        // The list is sent only to the requesting client's reply topic, with the user's key passed
        // along.
        await MqttListener.Instance.PublishAsync("/app/" + handlerParams.MqttClientId, cloudRequestAll, usersPublicKey);

        // After a 100 ms pause, a fresh publisher sends all device statuses.
        await Task.Delay(100);

        SmartDeviceStatusPublisher smartDeviceStatusPublisher = new SmartDeviceStatusPublisher();

        await smartDeviceStatusPublisher.PublishAll(false);
      }
      else
      {
        // A missing controller ends processing after the InProgress status; nothing is sent to the
        // hardware or saved.
        log.LogMessage(Message.METHOD_IN, "Failed to ChangeMacro2", "ProcessCommandAsync", null, 1);
        return;
      }
    }
  }
}
