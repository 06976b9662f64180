/*
 * Wraps one controller together with its parameters, status and communication line, and decides
 * when that controller's events should next be fetched. The constructor reads a fetch interval and
 * an on-the-fly flag from the parameters. ShouldGetEvents combines those with state the caller
 * keeps current: GotEvents after each fetch, ControlerEventsSaved once the fetched events are
 * stored, and TempDisconnect/ReConnect around a pause. Dispose passes straight through to the
 * controller.
 */
using Fentevo.FentevoLib.Logger;
using System;

namespace PelmeRia.Manager
{
    public class ControllerContainer : IDisposable
    {
        private FentevoData Parameters;
        private IMessageLog logger = null;
        /// <summary>
        /// Minimum gap between fetches in milliseconds, since it is compared against
        /// TotalMilliseconds; it stays 40 unless EventsFetchDelay supplies a positive value.
        /// </summary>
        private int GetEventsFrequency = 40;
        /// <summary>
        /// Starts at construction time, so the first fetch waits one full interval.
        /// </summary>
        private DateTime LastGetEvents = DateTime.Now;
        private bool isOnTheFlyController = false;
        private bool savingEvents = false;
        private bool savingEventsDelayLogged = false;
        private bool isTemporarilyDisconnected = false;

        public ControllerContainer(IFentevoController c, FentevoData parameters)
        {
            logger = MessageLogFactory.GetMessageLogger();
            Controller = c;
            Parameters = parameters;

            if (Parameters.Get("EventsFetchDelay", true) != null)
            {
                try
                {
                    // If the conversion throws, the assignment never happens and the default 40
                    // stays; zero or negative values are also replaced by 40.
                    GetEventsFrequency = Convert.ToInt32(Parameters.Get("EventsFetchDelay", true));
                    if (!(GetEventsFrequency > 0))
                        GetEventsFrequency = 40;
                }
                catch (Exception e)
                {
                    logger.LogMessage(Fentevo.FentevoLib.Logger.Message.onException, "EventsFetchDelay invalid value for " + Controller.GetId(), string.Empty, "ControllerContainer", e);
                }
            }

            if (Parameters.Get("OnTheFlyController", true) != null)
            {
                // Only the value "true" turns on-the-fly mode on, and in that mode ShouldGetEvents
                // always returns false; any other value leaves it off.
                isOnTheFlyController = Parameters.Get("OnTheFlyController", true) == "true";
            }
        }

        public IFentevoController Controller { get; set; }
        public FentevoDeviceStatus DeviceStatus { get; set; }
        public IFentevoCommunicationLine CommunicationLine { get; set; }

        public void GotEvents(bool gotData)
        {
            // Passing true blocks further fetches until ControlerEventsSaved clears the flag.
            savingEvents = gotData;
            LastGetEvents = DateTime.Now;
        }

        public bool ShouldGetEvents()
        {
            DateTime Now = DateTime.Now;

            if (isTemporarilyDisconnected)
            {
                return false;
            }

            if (GetEventsFrequency == 0 || isOnTheFlyController || savingEvents)
            {
                // Logs once per unsaved batch, because the logged flag stops repeats until
                // ControlerEventsSaved resets it; the 10 seconds count from the last GotEvents
                // call.
                if (savingEvents && (LastGetEvents.AddSeconds(10) < Now) && !savingEventsDelayLogged)
                {
                    logger.LogMessage(Fentevo.FentevoLib.Logger.Message.UNKNOWN, "Events unsaved after 10sec. Database problem?", string.Empty, "ShouldGetEvents");
                    savingEventsDelayLogged = true;
                }

                return false;
            }

            // With an interval of 40, if the last fetch was at t, then now at t+50 ms gives 50 >
            // 40 and returns true, while t+30 ms returns false. A clock set backwards makes Now
            // earlier than LastGetEvents, which also returns true, so polling does not stall.
            return (Math.Abs((Now - LastGetEvents).TotalMilliseconds) > GetEventsFrequency || Now < LastGetEvents);
        }

        public void ControlerEventsSaved()
        {
            savingEvents = false;
            savingEventsDelayLogged = false;
        }

        public void TempDisconnect()
        {
            Controller.Disconnect();
            // The flag is set only after Disconnect returns, so if Disconnect throws, fetching
            // stays enabled.
            isTemporarilyDisconnected = true;
            logger.LogMessage(Fentevo.FentevoLib.Logger.Message.UNKNOWN, "Temporary disconnect controller", string.Empty, "TempDisconnect");
        }

        public void ReConnect()
        {
            Controller.Connect();
            isTemporarilyDisconnected = false;
            logger.LogMessage(Fentevo.FentevoLib.Logger.Message.UNKNOWN, "Reconnect controller", string.Empty, "ReConnect");
        }

        public void Dispose()
        {
            Controller.Dispose();
        }
    }
}
