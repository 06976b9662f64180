using System;
using Fentevo.Domain;
using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Logger;


namespace Fentevo.Application.EventProcessors {
    /// <summary>
    /// Maps controller offline-command events 70, 71 and 72 to a stored command status. Every other
    /// event id leaves the repository untouched.
    /// </summary>
    public class EventProcessorOfflineCommand : EventProcessorBase<EventProcessorOfflineCommand> {

        // 70 Offline request sent from controller
        // 71 Offline result sent from controller
        // 72 Offline result canceled by client (queue full or other critical problem)

        public override void Process(EventContext ec) {
            OfflineCommandStatus newStatus;
            if (ec.Event.EventId == (int)EventsMapper.ReasonIds.offline_command_started) { //70 Offline request sent from controller
                newStatus = OfflineCommandStatus.Sent;       //4
            } else if (ec.Event.EventId == (int)EventsMapper.ReasonIds.offline_command_reply_success) { //71 Offline result sent from controller
                newStatus = OfflineCommandStatus.Finished;   //3
            } else if (ec.Event.EventId == (int)EventsMapper.ReasonIds.offline_command_reply_cancel) { //72 Offline result canceled by client (queue full or other critical problem)
                newStatus = OfflineCommandStatus.Canceled;   //6
            } else {
                return;
            }

            // The status time is the server's local clock at processing, not the event's own time.
            // Button is passed through unchanged.
            OfflineCommandsRepository.SetCommandStatusByCommandId(ec.Event.OfflineCommandId, newStatus, DateTime.Now, ec.Event.Button);
        }
    }
}
