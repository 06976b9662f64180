/*
 * Overwrites existing intervals with the versions sent in an MQTT request. After the payload is
 * deserialized from a memory stream, every listed interval whose id is already stored is saved
 * under the global write lock in one transaction. The hardware change marker update and the commit
 * follow. On success the last hardware change date is published over MQTT and Completed is
 * reported.
 */
using System.Text.Json;
using System.Threading.Tasks;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Utils;
using Fentevo.Models.Cloud;
using System.IO;
using Fentevo.Models.DTO;
using Fentevo.SmartHub.Services.SmartHubCommandProcessors;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
	public class SmartHubUpdateIntervals:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubUpdateIntervals), "");

	    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
		{
			Init(handlerParams, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Update intervals operation started");
			
			var stream = new MemoryStream();
			var writer = new StreamWriter(stream);
			writer.Write(request?.Payload);
			writer.Flush();
			stream.Position = 0;
			
			var intervalRequest = JsonSerializer.Deserialize<UpdateIntervalsRequest>(stream);

			// A request with an empty interval list is treated like a missing one and reported as
			// Failed.
			if (intervalRequest == null || intervalRequest.IntervalsToUpdate.Count == 0)
			{
				PublishProgress(TaskProgressStatus.Failed, 100, @"Smart Hub: No intervals in request to update");
				return;
			}

			PublishProgress(TaskProgressStatus.Starting, 20, @"Smart Hub: updating intervals");

			using (LockManager.Locker.WriteLock())
			{
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						foreach (Interval interval in intervalRequest.IntervalsToUpdate) {
							// The loaded interval serves only as an existence check; the request's
							// own object is what gets saved, so an unknown id is skipped rather
							// than inserted. For three intervals with one unknown id, two are
							// saved and the run still reports Completed.
							Interval newinterval = IntervalsRepository.GetInterval(interval.Id);
							if (newinterval != null) {
								IntervalsRepository.Save(interval);
							}
						}
						
						CodeksConfigManager.UpdateLastDbChangeForHardware();
						transaction.Commit();
					}
					catch (System.Exception ex)
					{
						log.LogMessage(Message.DETAILED_LOG, "Failed to update intervals: " + ex.Message, "", "ProcessCommandAsync", null, 1);
						PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to update intervals");
						transaction.Rollback();
						return;
					}
				}
			}
			
			await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
			PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: update intervals operation completed");
		}
	}
}
