/*
 * Runs two UDP discovery rounds for the cloud manager service and logs every answer it receives.
 * Each round starts discovery, polls a flag every 100 ms until the callback clears it or five
 * seconds pass, then stops discovery. A five-second pause separates the two rounds. The
 * waitForDiscoverResult field is the only link between the callback and the polling loops.
 */
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Listeners.UdpDiscovery;
using System.Text.Json;
using static Fentevo.Listeners.UdpDiscovery.UdpDiscovery;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
    internal class CodeksFinderService : IDbMaintenanceService
    {
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CodeksFinderService));

        /// <summary>
        /// ServerDiscoveredCallback clears this on a message. It must be set back to true before
        /// the second polling loop, or that loop would end at once.
        /// </summary>
        bool waitForDiscoverResult = true;

        public DbMaintenanceCommands GetProcessingCommandType()
        {
            return DbMaintenanceCommands.FindCodeks;
        }

        public void Execute(string[] args)
        {
            log.LogMessage(Message.Unspecified, "IN"); 

            int discoveryMaxSeconds = 10;
            // 10 / 2 gives a five-second window for each round, not ten.
            TimeSpan timeoutWatchTimer = TimeSpan.FromSeconds(discoveryMaxSeconds / 2);

            var discovery = new UdpDiscovery(FentevoApplications.CloudManagerService, string.Empty);
            discovery.Discover(ServerDiscoveredCallback);

            log.LogMessage(Message.Unspecified, "Start waiting");

            var timeout = DateTime.Now.Add(timeoutWatchTimer);
            while (waitForDiscoverResult && (DateTime.Now.CompareTo(timeout) < 0))
            {
                Thread.Sleep(100);
            }

            log.LogMessage(Message.Unspecified, "Finished waiting");

            // A timeout is logged only when the deadline has passed. A round ended by the callback
            // before the deadline logs nothing extra.
            if (DateTime.Now.CompareTo(timeout) > 0)
            {
                log.LogMessage(Message.Unspecified, "Timed out");
            }

            discovery.Stop();

            Console.WriteLine("");
            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " Delay 5 sec");
            Thread.Sleep(5000);

            log.LogMessage(Message.Unspecified, "Discover 2");
            discovery.Discover(ServerDiscoveredCallback);
            log.LogMessage(Message.Unspecified, "Start waiting 2");

            waitForDiscoverResult = true;
            timeout = DateTime.Now.Add(timeoutWatchTimer);
            while (waitForDiscoverResult && (DateTime.Now.CompareTo(timeout) < 0))
            {
                Thread.Sleep(100);
            }

            log.LogMessage(Message.Unspecified, "Finished waiting 2");

            if (DateTime.Now.CompareTo(timeout) > 0)
            {
                log.LogMessage(Message.Unspecified, "Timed out 2");
            }

            discovery.Stop();
        }

        private void ServerDiscoveredCallback(UdpDiscoveryMessage? discoveryMessage)
        {
            // A null message throws instead of ending the wait, so the flag stays set and the loop
            // runs until its deadline.
            if (discoveryMessage == null)
            {
                throw new ArgumentNullException(nameof(discoveryMessage));
            }

            string discoveryMessageString = JsonSerializer.Serialize(discoveryMessage);
            log.LogMessage(Message.Unspecified, "Discovery message: \n" + discoveryMessageString);

            waitForDiscoverResult = false;
        }
    }
}
