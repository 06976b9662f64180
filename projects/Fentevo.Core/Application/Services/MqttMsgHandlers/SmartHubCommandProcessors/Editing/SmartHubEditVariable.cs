/*
 * Saves one smart variable from an MQTT request, enforcing a cap of 30 active variables. The
 * payload is deserialized from a memory stream. Under the global write lock and one transaction,
 * the variable is checked against the cap and saved, the internal ids of all variables are
 * reindexed, and the hardware change marker is updated before commit. Progress goes 10, then 50,
 * then Completed after the last hardware change date is published.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using System.IO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using System;
using Fentevo.Models.DTO;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
	public class SmartHubEditVariable:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditVariable), "");

	    public async Task ProcessCommandAsync(MqttMsgHandlerParameters message, RSAHelper usersPublicKey)
		{
			Init(message, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Edit variable operation started");
			
			var stream = new MemoryStream();
			var writer = new StreamWriter(stream);
			writer.Write(request?.Payload);
			writer.Flush();
			stream.Position = 0;
			
			var variableRequest = JsonSerializer.Deserialize<EditVariableRequest>(stream);

			if (variableRequest == null)
			{
				PublishProgress(TaskProgressStatus.Failed, 100, @"Smart Hub: No variable in request to edit");
				return;
			}

			PublishProgress(TaskProgressStatus.Starting, 50, @"Smart Hub: Editing variable");

			using (LockManager.Locker.WriteLock())
			{
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						// The edited variable itself is not counted, so an edit that keeps the count is allowed.
						if (variableRequest.SmartVariable.IsActive && SmartVariableRepository.GetAllActiveVariables().Count(v => v.Id != variableRequest.SmartVariable.Id) >= 30)
						{
							// Throwing inside the try sends the limit through the same log, Failed
							// report and rollback as any other error.
							throw new Exception("Only 30 variables are allowed.");
						}

						FentevoObjectCollection<Domain.Shared.SmartVariable>.Save(variableRequest.SmartVariable);
						// Reindexing comes after Save so the saved variable is part of the
						// renumbering.
						SmartVariableRepository.ReIndexVariableInternalId();
						
						CodeksConfigManager.UpdateLastDbChangeForHardware();
						transaction.Commit();
					}
					catch (System.Exception ex)
					{
						log.LogMessage(Message.DETAILED_LOG, "Failed to edit variable: " + ex.Message, "", "ProcessCommandAsync", null, 1);
						PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit variable");
						transaction.Rollback();
						return;
					}
				}
			}

			await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
			PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit variable completed");
		}
	}
}
