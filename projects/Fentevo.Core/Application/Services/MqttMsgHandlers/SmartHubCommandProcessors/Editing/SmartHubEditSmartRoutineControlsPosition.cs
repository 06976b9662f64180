/*
 * Applies new display positions to smart routines sent in an MQTT request. The JSON payload is
 * deserialized. Then, under the global write lock and one database transaction, each listed
 * routine is loaded, given its new Position and saved, and the hardware change marker is updated
 * before commit. Progress is published at 10, 20 and 100 percent. Only on success is the last
 * hardware change date published over MQTT, after the lock is released.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain.Shared;


namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
	public class SmartHubEditSmartRoutineControlsPosition:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditSmartRoutineControlsPosition), "");

		public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
		{
			Init(handlerParams, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Edit routines position operation started");

			var editSmartRoutinePositionRequest = JsonSerializer.Deserialize<EditSmartRoutinePositionRequest>(handlerParams.Request.Payload);
			
			// A payload of the JSON literal null deserializes to null and ends here with a Failed
			// report.
			if (editSmartRoutinePositionRequest == null)
			{
				log.LogMessage(Message.UNEXPECTED_ERROR, "Unexpected error: editSmartRoutinePositionRequest is null", "", "ProcessCommandAsync");  
				PublishProgress(TaskProgressStatus.Failed, 100, "Unexpected error: editSmartRoutinePositionRequest is null");
				return;
			}

			PublishProgress(TaskProgressStatus.Starting, 20, "Smart Hub: Editing routines position");
		    
		    using (LockManager.Locker.WriteLock())
			{
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						// Any exception in this loop rolls back every position saved so far, so
						// the request is applied in full or not at all.
						foreach (var routine in editSmartRoutinePositionRequest.EditSmartRoutinePositions)
						{
							var smartRoutine = SmartRoutineRepository.GetRoutine(routine.Id);
							smartRoutine.Position = routine.Position;
							FentevoObjectCollection<SmartRoutine>.Save(smartRoutine);
						}
						
						CodeksConfigManager.UpdateLastDbChangeForHardware();
						transaction.Commit();
					}
					catch (System.Exception ex)
					{
						log.LogMessage(Message.DETAILED_LOG, "Failed to edit routines position: " + ex.Message, "", "ProcessCommandAsync", null, 1);
						PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit routines position");
						transaction.Rollback();
						return;
					}
				}
			}

			// Reached only after a commit; the publish runs outside the lock.
			await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
			PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit routines position completed");
		}
	}
}
