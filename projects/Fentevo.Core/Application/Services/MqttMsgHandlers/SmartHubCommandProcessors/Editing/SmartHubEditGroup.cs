/*
 * Renames one of the control groups by storing a setting whose key names the group number. The
 * JSON payload is read into a request carrying one key and value pair. The group number is taken
 * from the key and checked against the allowed range. The setting is then written and the last
 * database change time for hardware is updated in one transaction, after which the change date is
 * published over MQTT.
 */
using AngleSharp.Text;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    [ExcludeFromCodeCoverage]
    public class SmartHubEditGroup : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditGroup));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.IN, "");
            PublishProgress(TaskProgressStatus.started, 10, "Smart Hub: Edit group operation started");
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;
            // This deserialization is outside any try block, so invalid JSON throws out of this
            // method instead of reaching the fatal-error message.
            var groupRequest = JsonSerializer.Deserialize<EditGroupsRequest>(stream);
            if (groupRequest == null)
            {
                PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: No group in request to edit");
                return;
            }


            PublishProgress(TaskProgressStatus.inProgress, 50, "Smart Hub: Editing group");
            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The group number is the key with its prefix removed. For example,
                        // "SmartHouseGroupsName-3" becomes "3", which converts to 3. 0 is passed
                        // as the fallback value for the conversion.
                        var groupId = groupRequest.Setting.Key.Replace("SmartHouseGroupsName-", "").ToString().ToInteger(0);
                        // With 4 as the upper bound, a key ending in "5" throws here. The catch
                        // below then rolls back and reports the failure.
                        if (groupId > 4)
                        {
                        throw new Exception("Only " + 4 + " groups are allowed.");
                        }
                        // Group 1 is refused, so with the bound above only groups 2, 3 and 4 can
                        // be renamed by a key of this form.
                        if (groupId == 1)
                        {
                            throw new Exception("Editing first group is not allowed");
                        }

                        // The full key, including its prefix, is used as the setting name, with
                        // the new name as its value.
                        SettingsRepository.SetValue(groupRequest.Setting.Key, groupRequest.Setting.Value);
                        // The hardware change time is updated inside the same transaction as the
                        // setting, so a rollback leaves both as they were.
                        CodeksConfigManager.UpdateLastDbChangeForHardware();
                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        log.LogMessage(Message.EXCEPTION, "Failed to edit group: " + ex.Message);
                        PublishProgress(TaskProgressStatus.stoppedFatalError, 100, "Smart Hub: unable to edit group");
                        transaction.Rollback();
                        return;
                    }
                }
            }
            // Publishes the new change date only after the commit and after the lock is released.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.completed, 100, "Smart Hub: Edit group completed");
        }
    }
}
