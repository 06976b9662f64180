/*
 * Clears the DuettoDevices table on each connected V9 controller whose discovery type is a
 * smart-house controller. It walks the controllers known to HardwareManager and skips those that
 * are disconnected, have no discovery form, or are not smart-house controllers. For each remaining
 * controller it starts a ClearTableAsync call and awaits all of them together, so the clears run
 * concurrently.
 */
using Fentevo.Application.Managers;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.SDK.V9;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using PelmeRia;
using PelmeRia.Controllers.V9;
using PelmeRia.Manager;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
  public class SmartHubClearTable : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
  {
    private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubClearTable), "");

    public async Task ProcessCommandAsync(Models.Cloud.MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
    {
      Init(handlerParams, usersPublicKey);

      log.LogMessage(Message.METHOD_IN, "", "ProcessCommandAsync", null, -1);


      var tasks = new List<Task>();
      var controllers = HardwareManager.Instance.FENVIRO.GetControllers();

      foreach (var controller in controllers.Where(c => c is FentevoV9Controller))
      {
        if (!controller.DeviceStatus.IsConnected)
        {
          continue;
        }

        var discoveryController = controller.ToDiscovery();

        if (discoveryController == null)
        {
          continue;
        }
        
        if (!FentevoDevices.IsSmartHouseController(discoveryController.Type))
        {
          continue;
        }

        // The call is started here but awaited only through Task.WhenAll below.
        Task? ctrPromise = HardwareManager.Instance.ClearTableAsync(controller.Id, SDKV9Table.DuettoDevices, true, false);

        tasks.Add(ctrPromise);
      }

      // With no matching controllers the list is empty and WhenAll completes at once; if any clear
      // fails, the exception surfaces here after every task has finished.
      await Task.WhenAll(tasks);

    }
  }
}
