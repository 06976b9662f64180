/*
 * Updates the position, type, object and parent of one layout object from an MQTT request. The
 * payload is copied into a memory stream. Deserialization and the database update then run inside
 * an awaited Task.Run, so the lock wait and the transaction happen on a thread-pool thread. The
 * fields are copied into a ViewObject and passed one by one to
 * ViewObjectsRepository.UpdateViewObject in a single transaction under the global write lock.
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
	public class SmartHubEditViewObject:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditViewObject), "");

		public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
		{
			Init(handlerParams, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Edit layout object operation started");
			
			var stream = new MemoryStream();
			var writer = new StreamWriter(stream);
			writer.Write(request?.Payload);
			writer.Flush();
			// Rewinding to 0 lets the deserializer read the payload from its start.
			stream.Position = 0;

			await Task.Run(() => {
				var editViewObjectRequest = JsonSerializer.Deserialize<EditViewObjectRequest>(stream);

				if (editViewObjectRequest == null) {
					PublishProgress(TaskProgressStatus.Failed, 100, @"Smart Hub: No layout object in request to edit");
					// This return and those below leave only the lambda; the awaited task then
					// completes and the method ends.
					return;
				}

				PublishProgress(TaskProgressStatus.Starting, 20, @"Smart Hub: Editing layout object");

				using (LockManager.Locker.WriteLock()) {
					using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction()) {
						try {
							ViewObject viewObject = new ViewObject {
								Id = editViewObjectRequest.Id,
								X = editViewObjectRequest.X,
								Y = editViewObjectRequest.Y,
								ObjectId = editViewObjectRequest.ObjectId,
								Parent = editViewObjectRequest.Parent,
								Type = editViewObjectRequest.Type
							};
							
							ViewObjectsRepository.UpdateViewObject(viewObject.Id, viewObject.Type, viewObject.X, viewObject.Y, viewObject.ObjectId, viewObject.Parent);
							transaction.Commit();
						}
						catch (System.Exception ex) {
							log.LogMessage(Message.DETAILED_LOG, "Failed to edit layout object: " + ex.Message, "", "ProcessCommandAsync", null, 1);
							PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit layout object");
							transaction.Rollback();
							return;
						}
						
						// Completed is published after Commit, while the transaction and write
						// lock are still held.
						PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit layout object completed");
					}
				}
			});
		}
	}
}
