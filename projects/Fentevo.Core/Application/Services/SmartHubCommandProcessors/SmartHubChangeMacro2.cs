/*
 * Applies a macro change from a cloud request to a controller and then publishes the resulting
 * device status. The JSON payload is deserialized, the controller is looked up, and the change is
 * sent to the hardware manager using the id of that controller's master. For one-color LED,
 * three-color LED or level-adjuster controls, a SetOutput status carrying the slider value goes
 * out for each output flagged in IndexFlagsB. A short pause follows, then all statuses are
 * republished; an unknown controller is only logged as an error.
 */
using System;
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Params;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Models.Cloud;


namespace Fentevo.Application.Services.SmartHubCommandProcessors
{
    public class SmartHubChangeMacro2:ISmartHubCommandProcessor
    {
        public async Task ProcessCommandAsync(CloudRequest request)
        {
            // A payload that deserializes to null, such as the JSON literal null, ends processing
            // without logging anything.
            var execRequest=JsonSerializer.Deserialize<ChangeMacro2Request>(request.Payload);
            if (execRequest == null)
               return;

            log.LogMessage(Message.XXX_YYY,UDCall.IN,"",nameof(SmartHubChangeMacro2.ProcessCommandAsync));
            Domain.Controller? controller = HardwareRepository.GetControllerById(execRequest.ControllerId);
            if (controller != null)
            {
                // The change is addressed to the master controller, not to the controller named in
                // the request.
                int masterControllerId = HardwareRepository.GetSmartMasterControllerId(execRequest.ControllerId);

                await HardwareManager.Instance.ChangeMacro2Async(
                    masterControllerId,
                    execRequest.Macro2Id,
                    execRequest.SliderValue,
                    execRequest.FieldToChange);

                    var sdc = SmartDeviceControlRepository.GetSmartControlById(execRequest.SmartDeviceControlId);
                    if (sdc.Type == SmartHouseControlTypes.SmartLed_OneColor || sdc.Type == SmartHouseControlTypes.SmartLed_ThreeColors || sdc.Type == SmartHouseControlTypes.SmartLevelAdjuster)
                    {
                        // Only the low 16 bits are checked; for example, IndexFlagsB = 5 (binary
                        // 101) publishes outputs 0 and 2.
                        for (int i = 0; i < 16; i++)
                        {
                            // Sprawdź, czy bit odpowiadający i jest ustawiony
                            if (((sdc.IndexFlagsB >> i) & 1) == 1)
                            {
                                // Wysyłamy aktualizację statusu tylko dla użytych wyjść
                                CloudRequest cloudRequest = new() { MessageType = CloudMessageTypes.SetOutput, Payload = execRequest.SliderValue.ToString() };
                                // The topic combines the controller's parent, the controller's own
                                // id and the output index.
                                string topic = $"/sh/u/hw/st/cl{controller.Parent}/c{controller.Id}/sh/u/out/{i}/sh/u/dmr";
                                SmartDeviceStatusPublisher.PublishIfChanged(topic, cloudRequest);
                            }
                        }
                    }

                    await Task.Delay(100);
                    SmartDeviceStatusPublisher statusPublisher = new SmartDeviceStatusPublisher();
                    await statusPublisher.PublishAll();
            }
            else
            {
                log.LogMessage(Message.XXX_YYY,"Failed to ChangeMacro2","",nameof(SmartHubChangeMacro2.ProcessCommandAsync),null,DLT.Error);
                return;
            }
        }
        /// <summary>
        /// Each processor instance gets its own logger, tagged with this class's type.
        /// </summary>
        private readonly IMessageLog log=MessageLogFactory.GetMessageLogger(typeof(SmartHubChangeMacro2));
    }
}
