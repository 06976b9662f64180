using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.ChangedControllerMarkers;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using PelmeRia;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Application.Services
{
    /// <summary>
    /// Triggers automatic sending of tables to controllers
    /// when propper conditions are met.
    /// </summary>
    class AutomaticTableSender
    {
        /// <summary>
        /// All three times start at process start. Because of this, the first pending send sets
        /// LastAutomaticChange on its first call.
        /// </summary>
        static DateTime LastRevisionCheck = DateTime.Now;
        static DateTime LastAutomaticChange = LastRevisionCheck;
        static DateTime LastAutomaticSend = LastAutomaticChange;

        /// <summary>
        /// Sends tables to controllers if needed.
        /// </summary>
        /// <param name="now">when the function is called</param>
        /// <param name="owner">object wich will own the task</param>
        internal static void TriggerSend(DateTime now, object owner)
        {
            CheckRevisions(now);

            List<Fentevo.Domain.Controller> controllers =
                HardwareRepository.GetActiveControllers().FindAll(
                    c => c.NeedTableSend);
            if (controllers.Count == 0)
                return;

            // A change counts as new only when none has been recorded since the last send. Later
            // calls keep the first change time, so the waiting period does not restart while
            // controllers stay marked.
            if (LastAutomaticChange <= LastAutomaticSend)
                LastAutomaticChange = now;

            if (!CheckAutomaticTableSending(now))
            {
                return;
            }

            // This is set even if every controller is skipped below. The next call then records a
            // new change and starts a new wait.
            LastAutomaticSend = now;
            int id = SystemTraceRepository.SaveTraceMessage(SystemTraceAction.SendingTables, "Sending tables to controllers", 0, ServiceTraceTypes.General, 0);
            List<int> controllerIds = new List<int>();
            foreach (Fentevo.Domain.Controller controller in controllers)
            {
                // Virtual controllers bypass the connection check only with the geo-registration
                // license. Without it they are treated like physical controllers.
                if (CodeksConfigManager.hasGeoRegistationLicense && controller.Type == ControllerType.VirtualController)
                {
                    controllerIds.Add(controller.Id);
                    SystemTraceRepository.SaveTraceMessage(SystemTraceAction.SendingTables, "Sending tables to virtual controller", controller.Id, ServiceTraceTypes.AfterProcessing, id);
                    continue;
                }

                if (!HardwareManager.Instance.FENVIRO.IsControllerConnected(controller.Id))
                {
                    SystemTraceRepository.SaveTraceMessage(SystemTraceAction.SendingTables, "Skipping disconnected controller", controller.Id, ServiceTraceTypes.AfterProcessing, id);
                    continue;
                }

                controllerIds.Add(controller.Id);
                SystemTraceRepository.SaveTraceMessage(SystemTraceAction.SendingTables, "Sending tables to controller", controller.Id, ServiceTraceTypes.AfterProcessing, id);
            }

            if (controllerIds.Count == 0)
                return;

            HardwareManager.Instance.StartTask_SendUsersForPlaces(false,
                !SettingsRepository.AutomaticTableSendingSoundSignal,
                false, false, controllerIds, owner);
        }

        /// <summary>
        /// Finds controllers that need to be updated due to changed timeset
        /// controller access rights and controller access because of 
        /// expired requests for access. Controllers requests have to be updated,
        /// but tables don't have to be sent.
        /// </summary>
        /// <param name="now">time of check</param>
        private static void CheckRevisions(DateTime now)
        {
            // The last check time is persisted, so the once-per-day rule also holds across
            // restarts.
            LastRevisionCheck =
                SettingsRepository.GetValue("AutomaticTableSendingLastRevisionCheck", LastRevisionCheck);

            if (LastRevisionCheck.Date >= now.Date)
                return;

            // This is saved before marking, so a failure while marking is not repeated on the same
            // day.
            SettingsRepository.SetValue("AutomaticTableSendingLastRevisionCheck", now);

            AccessRevisionControllerMarker accessRevisionControllerMarker =
                new AccessRevisionControllerMarker(LastRevisionCheck, now);
            accessRevisionControllerMarker.MarkAffectedControllers();

            PlaceReservationsControllerMarker returnTimeExpirationControllerMarker =
                new PlaceReservationsControllerMarker(null, now);
            returnTimeExpirationControllerMarker.MarkAffectedControllers();
        }

        /// <summary>
        /// Checks if the automatic table sending should be triggered.
        /// </summary>
        /// <param name="now">when the check will happen</param>
        /// <returns>whether the sending should be triggered or not</returns>
        private static bool CheckAutomaticTableSending(DateTime now)
        {
            switch (SettingsRepository.AutomaticTableSendingMode)
            {
                case AutomaticTableSending.AfterChange:
                    // For example, with a period of 10 and a change first seen at 08:00, sending
                    // happens on the first call at or after 08:10.
                    return LastAutomaticChange.AddMinutes(
                        SettingsRepository.AutomaticTableSendingTriggerPeriod) <= now;

                case AutomaticTableSending.AtFixedPoints:
                    // Fixed times are minutes after midnight. A change left from an earlier day is
                    // sent at any time already passed today. A change from today waits for the
                    // next fixed time after it: with 360 and 1080, a change at 09:00 is sent at
                    // 18:00.
                    if (LastAutomaticChange.Date < now.Date)
                        return SettingsRepository.AutomaticTableSendingFixedTimes.Any(
                            t => t <= now.TimeOfDay.TotalMinutes);
                    else
                        return SettingsRepository.AutomaticTableSendingFixedTimes.Any(t =>
                            LastAutomaticChange.TimeOfDay.TotalMinutes < t
                            && t <= now.TimeOfDay.TotalMinutes);
            }

            // Any other mode never triggers automatic sending.
            return false;
        }
    }
}
