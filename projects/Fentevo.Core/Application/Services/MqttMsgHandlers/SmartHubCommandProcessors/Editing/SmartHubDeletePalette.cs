/*
 * Handles a Smart Hub command that deletes one palette colour stored as a setting. The payload
 * must be the full setting key, and it is accepted only if it equals one of thirty generated keys.
 * The matching key is then deleted under the global write lock, inside a transaction that also
 * updates the hardware change timestamp. On success the hardware change date is published and
 * COMPLETED is reported; an unmatched key ends as FAILED.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using System;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubDeletePalette : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubDeletePalette));

        public SmartHubDeletePalette() : base() { }

        public async System.Threading.Tasks.Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.SMART_HUB_COMMAND, "IN");

            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Delete color operation started");

            bool paletteFound = false;
            string settingKey = string.Empty;
            // Keys run from SmartHousePaletteName-1 to SmartHousePaletteName-30 and are compared
            // to the payload with an exact, case-sensitive match: a payload of
            // SmartHousePaletteName-7 matches at i = 7, while a bare 7 or a null payload matches
            // nothing.
            for (int i = 1; i <= 30; i++)
            {
                settingKey = "SmartHousePaletteName-" + i;
                if (settingKey == request?.Payload)
                {
                    paletteFound = true;
                    // Breaking here leaves settingKey holding the matched key, which the delete
                    // below relies on.
                    break;
                }
            }
            if (paletteFound)
            {
                PublishProgress(TaskProgressStatus.PROGRESS, 50, "Smart Hub: deleting color");
                using (LockManager.Locker.WriteLock())
                {
                    using (FentevoTransaction dBTransaction = DBManager.dbHelper.BeginTransaction())
                    {
                        try
                        {
                            // The setting delete and the timestamp update either commit together
                            // or are rolled back together.
                            SettingsRepository.DeleteSetting(settingKey);
                            CodeksConfigManager.UpdateLastDbChangeForHardware();
                            dBTransaction.Commit();
                        }
                        catch (Exception exc)
                        {
                            log.LogMessage(Message.SMART_HUB_COMMAND, "Failed to delete color: " + exc.Message, "", nameof(ProcessCommandAsync), null, 1);
                            PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to delete color");
                            dBTransaction.Rollback();
                            return;
                        }
                    }
                }
                await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
                PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: delete color completed");
            }
            else
            {
                PublishProgress(TaskProgressStatus.FAILED, 100, "Smart Hub: unable to parse color Id to delete");
            }
        }
    }
}
