/*
 * Stores one palette colour setting from a JSON Smart Hub request, after checking that its key
 * names a colour slot. The key must be the fixed prefix followed by a number. The value is written
 * through SettingsRepository under the full key, inside the write lock and a transaction. A
 * refused key and a storage failure both roll back, log the reason and report ERROR; success
 * publishes the hardware change date.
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
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubAddPalette : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubAddPalette));

        public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.enDEBUG9001, LibResourceString.IN, "", "ProcessCommandAsync");
            PublishProgress(TaskProgressStatus.STARTED, 10, "Smart Hub: Add color operation started");

            // Deserialization sits outside the try block, so malformed JSON propagates to the
            // caller; the JSON literal null gives a null request and the ERROR below.
            var stream = new MemoryStream();
            var writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;

            AddPaletteRequest paletteRequest = JsonSerializer.Deserialize<AddPaletteRequest>(stream);

            if (paletteRequest == null)
            {
                PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: No color in request to add");
                return;
            }

            PublishProgress(TaskProgressStatus.IN_PROGRESS, 50, "Smart Hub: Adding color");

            using (LockManager.Locker.WriteLock())
            {
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // The prefix is removed and the rest is parsed with -1 as the fallback:
                        // the key SmartHousePaletteName-7 gives 7, while SmartHousePaletteName-x
                        // gives -1 and is refused by the check below.
                        int variableId = paletteRequest.Setting.Key.Replace("SmartHousePaletteName-", "").ToString().ToInteger(-1);
                        // Numbers above 30 are refused, so "-31" fails while "-30" is stored.
                        // A key without the prefix, or one that does not parse, is refused.
                        if (!paletteRequest.Setting.Key.StartsWith("SmartHousePaletteName-", StringComparison.Ordinal) || variableId < 0)
                            throw new Exception("Invalid color key.");
                        if (variableId > 30)
                            throw new Exception("Only 30 colors are allowed.");

                        // The full key, prefix included, is stored rather than the parsed number,
                        // so the same slot is always addressed by the same key.
                        SettingsRepository.SetValue(paletteRequest.Setting.Key, paletteRequest.Setting.Value);
                        CodeksConfigManager.UpdateLastDbChangeForHardware();

                        transaction.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Only the log holds the specific reason, such as the colour limit; the
                        // progress message is the same for every failure.
                        log.LogMessage(Message.enDEBUG9001, "Failed to add color: " + ex.Message);
                        PublishProgress(TaskProgressStatus.ERROR, 100, "Smart Hub: unable to add color");
                        transaction.Rollback();

                        return;
                    }
                }
            }

            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.COMPLETED, 100, "Smart Hub: Add color completed");
        }
    }
}
