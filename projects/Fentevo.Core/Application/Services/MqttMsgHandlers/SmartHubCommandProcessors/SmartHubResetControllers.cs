/*
 * Resets Smart Hub input controllers. From the hardware manager's controller list it takes each
 * FentevoV9Controller that is connected and has a discovery form. Among those, only controllers
 * whose discovery type is a smart-house controller and equals CT_INPUT_N_CONTROLLER are reset, one
 * after another. No progress status is published by this processor.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Services.MqttMsgHandlers;
using Fentevo.Domain;
using Fentevo.Listeners;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.Models.Cloud.SmartHouse;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Fentevo.Application.Repositories;
using PelmeRia.Controllers.V9;
using PelmeRia.Manager;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors
{
    public class SmartHubResetControllers : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubResetControllers), "");

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
        {
            Init(handlerParams, usersPublicKey);
            log.LogMessage(Message.LOG_INFO,"IN");

            var tasks = new List<Task>();
            var controllers = HardwareManager.Instance.FENVIRO.GetControllers();

            foreach (var controller in controllers.Where(c => c is FentevoV9Controller))
            {
                if (!controller.DeviceStatus.IsConnected)
                {
                    continue;
                }

                // Controllers without a discovery form cannot be typed, so they are skipped.
                PelmeRiaDiscoveryController discoveryController = controller.ToDiscovery();
                if (discoveryController == null)
                {
                    continue;
                }

                if (!FentevoDevices.IsSmartHouseController(discoveryController.Type))
                    continue;

                // Both sides are compared as int because they are separate enum types.
                if ((int)discoveryController.Type == (int)PelmeRia.ControllerType.CT_INPUT_N_CONTROLLER)
                {
                    controller.Reset();
                }
            }
        }   
    }
}
