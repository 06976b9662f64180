/*
 * Updates a timetable from an MQTT request, then moves the season dates of all its linked
 * intervals to the timetable's validity range. The payload is copied into a memory stream and
 * deserialized. The timetable update and the interval update then run in two separate
 * lock-and-transaction blocks. A failure in either block publishes Failed and returns; after both
 * succeed, the last hardware change date is published over MQTT and Completed is reported.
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
using Fentevo.Domain;
using System.Collections.Generic;

namespace Fentevo.Application.Services.MqttMsgHandlers.SmartHubCommandProcessors.Editing
{
	public class SmartHubEditTimetable:SmartHubCommandProcessorBase, ISmartHubCommandProcessor
	{
		private readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(SmartHubEditTimetable), "");

	    public async Task ProcessCommandAsync(MqttMsgHandlerParameters handlerParams, RSAHelper usersPublicKey)
	    {
			Init(handlerParams, usersPublicKey);
			log.LogMessage(Message.DETAILED_LOG, "IN", "", "ProcessCommandAsync");

			PublishProgress(TaskProgressStatus.Started, 10, @"Smart Hub: Edit timetable operation started");
			
			// The payload is written through a StreamWriter with its default UTF-8 encoding and
			// the stream is rewound to 0, since the deserializer reads from the current position.
			var stream = new MemoryStream();
			var writer = new StreamWriter(stream);
			writer.Write(request?.Payload);
			writer.Flush();
			stream.Position = 0;
			
			var timetableRequest = JsonSerializer.Deserialize<EditTimetableRequest>(stream);

			if (timetableRequest == null)
			{
				PublishProgress(TaskProgressStatus.Failed, 100, @"Smart Hub: No timetable in request to edit");
				return;
			}

			PublishProgress(TaskProgressStatus.Starting, 20, @"Smart Hub: Editing timetable");

			using (LockManager.Locker.WriteLock())
			{
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						TimetablesRepository.UpdateTimetable(timetableRequest);
						transaction.Commit();
					}
					catch (System.Exception ex)
					{
						log.LogMessage(Message.DETAILED_LOG, "Failed to edit timetable: " + ex.Message, "", "ProcessCommandAsync", null, 1);
						PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to edit timetable");
						transaction.Rollback();
						return;
					}
				}
			}
			
			// The first transaction is already committed here, so a failure in the interval block
			// below leaves the edited timetable in place while its intervals keep their old dates.
			PublishProgress(TaskProgressStatus.Starting, 50, @"Smart Hub: Editing timetable intervals");
			
			using (LockManager.Locker.WriteLock())
			{
				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					try
					{
						List<Interval> AllIntervals = new List<Interval>();
						// The TimetableInterval links give the interval ids; a link whose Interval
						// lookup returns null is skipped, so three links with one missing interval
						// update two intervals.
						List<TimetableInterval> tiList = FentevoObjectCollection<TimetableInterval>.GetByPropertyIfSet("TimetableId", timetableRequest.Id);
						foreach (TimetableInterval ti in tiList)
						{
							Interval interval = FentevoObjectCollection<Interval>.GetOneByPropertyIfSet("Id", ti.IntervalId);
							if (interval != null) AllIntervals.Add(interval);
						}

						foreach (Interval tmpInterval in AllIntervals)
						{
							// Every collected interval gets the same season range: DateValidFrom
							// as start and DateValidTo as end.
							tmpInterval.SeasonStartDate = timetableRequest.DateValidFrom;
							tmpInterval.SeasonEndDate = timetableRequest.DateValidTo;
							IntervalsRepository.Save(tmpInterval);
						}
						
						transaction.Commit();
					}
					catch (System.Exception ex)
					{
						log.LogMessage(Message.DETAILED_LOG, "Failed to update timetable intervals: " + ex.Message, "", "ProcessCommandAsync", null, 1);
						PublishProgress(TaskProgressStatus.Failed, 100, "Smart Hub: unable to update timetable intervals");
						transaction.Rollback();
						return;
					}
				}
			}
			
			await HardwareRepository.MqttPublishLastHardwareChangeDateAsync();
			PublishProgress(TaskProgressStatus.Completed, 100, "Smart Hub: Edit timetable completed");
		}
	}
}
