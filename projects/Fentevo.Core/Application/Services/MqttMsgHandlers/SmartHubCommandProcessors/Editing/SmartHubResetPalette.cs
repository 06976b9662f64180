/*
 * Resets the smart house palette settings to seven fixed entries on request. ProcessCommandAsync
 * reports progress, then calls AddDefaultDatabaseValueForPalette and updates the hardware change
 * marker inside one try block. After that it publishes the last hardware change date over MQTT and
 * reports completion. Unlike the editing processors, it takes no write lock and opens no
 * transaction.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
	public class SmartHubResetPalette:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubResetPalette), "");

		public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
		{
			Init(message, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Reset palette operation started");

			try {
				PublishProgress(TaskProgressStatus.Starting, 50, @"Smart Hub: reseting palette");
				AddDefaultDatabaseValueForPalette();
				CodeksConfigManager.UpdateLastDbChangeForHardware();
			}
			catch (System.Exception ex) {
				log.LogMessage(Message.DETAILED_LOG, "Failed to reset palette: " + ex.Message, "", "ProcessCommandAsync", null, 1);
				PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to reset palette");
				return;
			}

			await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();

			PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: reset palette completed");
		}

		/// <summary>
		/// Public and static so it can be called without a processor instance; each call overwrites
		/// keys SmartHousePaletteName-1 to -7, each value holding a name and a code after '#'.
		/// </summary>
		public static void AddDefaultDatabaseValueForPalette() {
			SettingsRepository.SetValue("SmartHousePaletteName-1", "Red#FF000019");
			SettingsRepository.SetValue("SmartHousePaletteName-2", "Orange#FF400019");
			SettingsRepository.SetValue("SmartHousePaletteName-3", "Yellow#FF800019");
			SettingsRepository.SetValue("SmartHousePaletteName-4", "Green#00FF0019");
			SettingsRepository.SetValue("SmartHousePaletteName-5", "Cian#0080ff19");
			SettingsRepository.SetValue("SmartHousePaletteName-6", "Blue#0000ff19");
			SettingsRepository.SetValue("SmartHousePaletteName-7", "White#FFFFFF19");
		}
	}
}
