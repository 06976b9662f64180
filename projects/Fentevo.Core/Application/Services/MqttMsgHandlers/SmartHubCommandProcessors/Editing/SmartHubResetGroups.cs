/*
 * Resets the Smart Hub group names by clearing the groups first-run flag and rerunning the
 * first-run group setup. It then records a hardware database change and publishes the last
 * hardware change date, reporting progress at 10, 50 and 100 percent.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.SmartHubServices;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing;

public class SmartHubResetGroups : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
{
    readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubResetGroups));

    public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
    {
        Init(message, usersPublicKey);
        log.LogMessage(Message.BeginFunctionInvoke, "IN", "", nameof(ProcessCommandAsync));

        PublishProgress(TaskProgressStatus.Processing, 10, "Smart Hub: Reset groups operation started");

        try
        {
            PublishProgress(TaskProgressStatus.Ongoing, 50, "Smart Hub: reseting groups");
            // Clearing the flag is what makes EnsureInitialGroups run its body. That body only
            // writes group names whose setting is missing, so existing names stay as they are. It
            // also sets the flag itself, which makes the next line a repeat.
            SettingsRepository.SetValue("SmartHouseGroupsFirstRun", false);
            FirstRunInitializer.EnsureInitialGroups();
            SettingsRepository.SetValue("SmartHouseGroupsFirstRun", true);
            CodeksConfigManager.UpdateLastDbChangeForHardware();
        }
        catch (Exception e) 
        {
            log.LogMessage(Message.BeginFunctionInvoke, "Failed to reset groups: " + e.Message, "", nameof(ProcessCommandAsync), null, msgDebugLevel: 1);
            PublishProgress(TaskProgressStatus.Error, 100, "Smart Hub: unable to reset groups");
            return;
        }
        
        // Reached only when the try block succeeded, because every failure path in the catch
        // returns first.
        await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
        PublishProgress(TaskProgressStatus.Success, 100, "Smart Hub: reset groups completed");
        
    }
}
