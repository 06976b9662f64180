/*
 * Handles an MQTT edit-color command whose EditPaletteRequest Setting carries a palette key and a
 * color value. Under the global write lock and a transaction, the key's numeric suffix is checked
 * and the setting is stored. Every smart device control with that palette id then gets its three
 * segment values from the color's hex digits. Progress goes from Started at 10 to Running at 50,
 * then ends as Completed or Failed at 100. The hardware change date is published after the lock is
 * released, and only when the commit succeeded.
 */
using AngleSharp.Text;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Definitions;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using MimeKit.Encodings;
using System;
using System.IO;
using System.Globalization;
using System.Text.Json;
using System.Threading.Tasks;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
    public class SmartHubEditPalette : SmartHubCommandProcessorBase, ISmartHubCommandProcessor
    {
        private readonly IMessageLog log =
            MessageLogFactory.GetMessageLogger(typeof(SmartHubEditPalette));
        public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
        {
            Init(message, usersPublicKey);
            log.LogMessage(Message.MessageInfoIn,
                "IN", "", nameof(ProcessCommandAsync), null, -1);

            PublishProgress(TaskProgressStatus.Started, 10, "Smart Hub: Edit color operation started");

            MemoryStream stream = new MemoryStream();

            StreamWriter writer = new StreamWriter(stream);
            writer.Write(request?.Payload);
            writer.Flush();
            stream.Position = 0;
            // Empty input makes Deserialize throw outside the try, whereas a JSON null takes the
            // Failed branch below.
            EditPaletteRequest? paletteRequest = JsonSerializer.Deserialize<EditPaletteRequest>(stream);
            if (paletteRequest == null)
            {
                PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: No color in request to edit");
                return;
            }
            PublishProgress(TaskProgressStatus.Running, 50, "Smart Hub: Editing color");
            using (LockManager.Locker.WriteLock())
            {
                using (var transaction = DBManager.dbHelper.BeginTransaction())
                {
                    try
                    {
                        // Removes the prefix and converts the rest, with -1 as the fallback, so
                        // "SmartHousePaletteName-7" gives 7. Replace strips that text wherever it
                        // appears, which is why the key is also tested with StartsWith.
                        var paletteId = paletteRequest.Setting.Key.Replace("SmartHousePaletteName-", "").ToString().ToInteger(-1);
                        // Ids above 30 throw into the catch, so nothing is stored. Ids of 30 and
                        // below pass this check; a key without the prefix, or one that does not
                        // parse, is refused.
                        if (!paletteRequest.Setting.Key.StartsWith("SmartHousePaletteName-", StringComparison.Ordinal) || paletteId < 0)
                        {
                            throw new Exception("Invalid color key.");
                        }
                        if (paletteId > 30)
                        {
                            throw new Exception("Only 30 colors are allowed.");
                        }

                        // The setting is written before any control is touched, so a color that
                        // fails to parse below sends the method to the rollback after this call
                        // has already run.
                        Repositories.SettingsRepository.SetValue(paletteRequest.Setting.Key, paletteRequest.Setting.Value);

                        // All controls are loaded and filtered in memory by PaletteId, so each
                        // edit scans the whole set.
                        var smartDeviceControls = SmartDeviceControlRepository.GetAll();
                        foreach (var smartDeviceControl in smartDeviceControls)
                        {
                            if (smartDeviceControl.PaletteId == paletteId)
                            {
                                // Only the text after the first '#' is used; a value with no '#'
                                // is still stored as the setting but changes no control.
                                int hashIndex = paletteRequest.Setting.Value.IndexOf('#');

                                if (hashIndex >= 0)
                                {
                                    string hexColor = paletteRequest.Setting.Value.Substring(hashIndex + 1);

                                    // Worked example: "#1A2B3C" gives hexColor "1A2B3C", so
                                    // SegmentValue1 = 0x1A = 26, SegmentValue2 = 0x2B = 43 and
                                    // SegmentValue3 = 0x3C = 60. Fewer than six characters after
                                    // '#', or a non-hex pair, throws into the catch; characters
                                    // past the sixth are ignored.
                                    int rdeca = int.Parse(hexColor.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
                                    int modra = int.Parse(hexColor.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
                                    int zelena = int.Parse(hexColor.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);

                                    smartDeviceControl.SegmentValue1 = rdeca;
                                    smartDeviceControl.SegmentValue2 = modra;
                                    smartDeviceControl.SegmentValue3 = zelena;

                                    FentevoObjectCollection<Fentevo.Domain.SmartDeviceControl>.Save(smartDeviceControl);
                                }
                            }

                        }

                        // Reached only when the setting and every matching control were saved,
                        // before Commit.
                        CodeksConfigManager.UpdateLastDbChangeForHardware();


                        transaction.Commit();
                    }
                    catch (Exception e)
                    {
                        log.LogMessage(Message.MessageInfoIn,
                            "Failed to edit color: " + e.Message, "", nameof(ProcessCommandAsync), null, 1);
                        PublishProgress(TaskProgressStatus.Failed, 100,
                            "Smart Hub: unable to edit color");
                        transaction.Rollback();
                        return;
                    }
                }
            }

            // Runs after the lock and the transaction are released, and only when the catch did
            // not return.
            await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
            PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit color completed");
        }
    }
}
