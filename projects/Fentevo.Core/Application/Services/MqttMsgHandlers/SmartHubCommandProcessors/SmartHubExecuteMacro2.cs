/*
 * Runs a smart-hub macro on request and keeps clients' status views current while its timed
 * effects play out. It deserializes an ExecuteMacro2Request, reports InProgress, Queued and
 * Completed around a HardwareManager call on the master controller, and republishes all statuses.
 * When the request names a stored control, it waits for that control's timed action. For a linked
 * routine it steps through each routine control's delay and time, republishing after every wait.
 * All waits run inside this method, so its task completes only after the last one.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Listeners;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System.Text.Json;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public class SmartHubExecuteMacro2 : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
  {
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubExecuteMacro2), "");

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      Init(handlerParams, usersPublicKey);

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);

      log.LogMessage(Message.METHOD_IN, "ProcessCommandAsync started in SmartHubExecuteMacro2", "ProcessCommandAsync", null, 1);

      ExecuteMacro2Request? execRequest;

      // Deserialization is wrapped so a malformed payload is logged and ends processing instead of
      // throwing out of the method; a null result also ends it, and neither case publishes a
      // status.
      try
      {

        execRequest = JsonSerializer.Deserialize<ExecuteMacro2Request?>(handlerParams.Request.Payload);

        if (execRequest == null)
        {
          log.LogMessage(Message.METHOD_IN, "Deserialize failed in SmartHubExecuteMacro2", "ProcessCommandAsync", null, 1);
          return;
        }
      }
      catch (Exception ex)
      {
        log.LogMessage(Message.METHOD_IN, "Failed to Deserialize ExecuteMacro2Request: " + ex.Message, "Publish", null, 1);
        return;
      }

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);
      await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, (int)TaskProgressStatus.InProgress, usersPublicKey, handlerParams);//saljemo ack
      if (execRequest.TraceMessage != null)
      {
        TraceRepository.CreateTrace(0, 0, ServiceCallerTypes.API, execRequest.TraceMessage.ServiceId, execRequest.TraceMessage.Action, typeof(Domain.SmartDeviceControl), 0, execRequest.TraceMessage.Message, ServiceTraceTypes.Info);
      }

      // A missing controller ends processing after InProgress; the else branch at the end only
      // logs.
      var controller = HardwareRepository.GetControllerById(execRequest.ControllerId);
      if (controller != null)
      {
        log.LogMessage(Message.METHOD_IN, "Controller found in SmartHubExecuteMacro2", "ProcessCommandAsync", null, 1);
        await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, (int)TaskProgressStatus.Queued, usersPublicKey, handlerParams);//saljemo ack
        // A failing hardware call is logged and ends processing, so the client's last status stays
        // Queued and no republish follows.
        try
        {
          var masterControllerId = HardwareRepository.GetSmartMasterControllerId(execRequest.ControllerId);
          await HardwareManager.Instance.ExecuteMacro2Async(masterControllerId, execRequest.Macro2Id);
          log.LogMessage(Message.METHOD_IN, "Command executed in SmartHubExecuteMacro2", "ProcessCommandAsync", null, 1);
        }
        catch (Exception ex)
        {
          log.LogMessage(Message.METHOD_IN, "Failed to ExecuteMacro2Async: " + ex.Message, "Publish", null, 1);
          return;
        }
        await SmartDeviceStatusPublisher.PublishOperationStatus(execRequest.SmartDeviceControlId, (int)TaskProgressStatus.Completed, usersPublicKey, handlerParams); //saljemo ack
        // 100 ms pause before the first full republish after completion.
        await Task.Delay(100);
        log.LogMessage(Message.METHOD_IN, "Publishing statuses in SmartHubExecuteMacro2", "ProcessCommandAsync", null, 1);
        var statusPublisher = new SmartDeviceStatusPublisher();
        await statusPublisher.PublishAll(false);
        int pickedDelayMilisec = 0;

        // A non-positive control id skips all follow-up republishes, so the method ends after the
        // one above.
        if (execRequest.SmartDeviceControlId > 0)
        {
          var sdc = SmartDeviceControlRepository.GetSmartControlById(execRequest.SmartDeviceControlId);

          if (sdc != null)
          {
            // Door and Gate use DoorOpenTime, VirtualSwitch uses ExecuteDelay and Shades uses
            // ShadesTime; the chosen value n gives a wait of n × DoorTimeScaleFactorMilisec +
            // DoorAlternaceUpdateTimeMilisec. Other types, or a value of 0 or less, leave the wait
            // at 0 and skip the republish below.
            if (sdc.Type == SmartHouseControlTypes.Door)
            {
              if (sdc.DoorOpenTime > 0)
              {
                pickedDelayMilisec = (sdc.DoorOpenTime * SmartControlConstants.DoorTimeScaleFactorMilisec) + SmartControlConstants.DoorAlternaceUpdateTimeMilisec; // TRENUTNO EXECUTOR OVAKO RADI
              }
            }
            else if (sdc.Type == SmartHouseControlTypes.VirtualSwitch)
            {
              if (sdc.ExecuteDelay > 0)
              {
                pickedDelayMilisec = (sdc.ExecuteDelay * SmartControlConstants.DoorTimeScaleFactorMilisec) + SmartControlConstants.DoorAlternaceUpdateTimeMilisec; // TRENUTNO EXECUTOR OVAKO RADI
              }
            }
            else if (sdc.Type == SmartHouseControlTypes.Shades)
            {
              if (sdc.ShadesTime > 0)
              {
                pickedDelayMilisec = (sdc.ShadesTime * SmartControlConstants.DoorTimeScaleFactorMilisec) + SmartControlConstants.DoorAlternaceUpdateTimeMilisec; // TRENUTNO EXECUTOR OVAKO RADI
              }
            }
            else if (sdc.Type == SmartHouseControlTypes.Gate)
            {
              if (sdc.DoorOpenTime > 0)
              {
                pickedDelayMilisec = (sdc.DoorOpenTime * SmartControlConstants.DoorTimeScaleFactorMilisec) + SmartControlConstants.DoorAlternaceUpdateTimeMilisec; // TRENUTNO EXECUTOR OVAKO RADI
              }
            }

            // Republishing after the wait sends the statuses as they stand once the control's
            // timed action has had that long.
            if (pickedDelayMilisec > 0)
            {
              await Task.Delay(pickedDelayMilisec);
              await statusPublisher.PublishAll(false);
            }

            // The routine is loaded by ExecuteControl even when only the type test passed; a
            // missing routine or an empty control list skips the loop.
            if (sdc.Type == SmartHouseControlTypes.SmartRoutine || sdc.ExecuteControl > 0)
            {
              var smartRoutine = FentevoObjectCollection<Domain.Shared.SmartRoutine>.Get(sdc.ExecuteControl);
              if (smartRoutine != null)
              {
                var existingRoutineControls = SmartRoutineControlRepository.AllByRoutineId(smartRoutine.Id);
                if (existingRoutineControls.Count > 0)
                {
                  // Routine controls are visited one after another in ascending Id order. Each
                  // step publishes up to three times: after a fixed 200 ms, after its Delay-based
                  // wait when Delay is positive, and after its Time-based wait. For example, Delay
                  // 2 and Time 3 give publishes after 200 ms, then after 2 × scale + update ms,
                  // then after 3 × scale + update ms.
                  foreach (var rc in existingRoutineControls.OrderBy(sr => sr.Id))
                  {
                    pickedDelayMilisec = 0;
                    // TRENUTNO EXECUTOR OVAKO RADI

                    if (rc.Delay > 0)//Prvo se izvrsi delay pa onda time
                    {
                      pickedDelayMilisec = (rc.Delay * SmartControlConstants.DoorTimeScaleFactorMilisec) + SmartControlConstants.DoorAlternaceUpdateTimeMilisec; // TRENUTNO EXECUTOR OVAKO RADI
                    }

                    await Task.Delay(200);
                    await statusPublisher.PublishAll(false);

                    if (pickedDelayMilisec > 0)
                    {
                      await Task.Delay(pickedDelayMilisec);//Delay
                      await statusPublisher.PublishAll(false);
                    }

                    pickedDelayMilisec = 0;

                    if (rc.Time > 0)
                    {
                      pickedDelayMilisec = (rc.Time * SmartControlConstants.DoorTimeScaleFactorMilisec) + SmartControlConstants.DoorAlternaceUpdateTimeMilisec; // TRENUTNO EXECUTOR OVAKO RADI
                    }

                    // With Time 0 or less the wait is 0 and completes at once, so this publish
                    // still happens on every step.
                    await Task.Delay(pickedDelayMilisec);
                    await statusPublisher.PublishAll(false);
                  }
                }
              }
            }
          }
        }
      }
      else
      {
        log.LogMessage(Message.METHOD_IN, "Failed to found controller in SmartHubExecuteMacro2", "ProcessCommandAsync", null, 1);
        return;
      }
    }
  }
}
