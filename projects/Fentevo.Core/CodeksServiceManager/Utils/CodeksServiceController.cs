/*
 * Controls one Windows service, found by a fixed name, through
 * System.ServiceProcess.ServiceController: it reads status, stops, starts, restarts and waits for
 * a status. Each method makes its own controller, so the methods share only the name, the wait
 * timeout and the logger. RestartService calls StopService, and only if that reports success does
 * it pause two seconds and call StartService. Stop and start wait up to 100 seconds for the target
 * status and log timeouts and other errors instead of rethrowing them. StartService returns
 * nothing, so a failed start shows only in the log.
 */
using Fentevo.FentevoLib.Logger;
using System;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;

namespace Fentevo.CodeksServiceManager.Utils
{
    public class CodeksServiceController
    {
        public const string CodeksServiceName = "CodeksService";
        /// <summary>
        /// StopService and StartService both use this as their WaitForStatus limit: 100 * 1000 ms
        /// becomes a TimeSpan of 100 seconds.
        /// </summary>
        const int serviceWaitStatusTimeout = 100 * 1000; // 100 secs        
        #region log instance
        static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CodeksServiceController));
        #endregion

        public static bool IsServiceStopped()
        {
            using var sc = new ServiceController(CodeksServiceName);
            // Any other state returns false, including StopPending.
            if (sc.Status == ServiceControllerStatus.Stopped) return true;

            return false;
        }

        public static void RestartService()
        {
            log.LogMessage(Message.DEBUG, "IN");
            // StopService returns true when the service was already stopped and when a stop
            // finishes within the timeout. After a timeout or an error it returns false, and the
            // start is skipped.
            var stopped = StopService();
            if (stopped)
            {
                Thread.Sleep(2000);
                StartService();
            }
        }

        public static bool StopService()
        {
            log.LogMessage(Message.DEBUG, "IN");
            var service = new ServiceController(CodeksServiceName);

            if (service == null)
            {
                log.LogMessage(Message.WARNING, "Can't find Codeks service ");
                return false;
            }

            // Already stopped counts as success, so RestartService goes on to start the service.
            if (service.Status == ServiceControllerStatus.Stopped)
            {
                log.LogMessage(Message.INFORMATION, "Service already stopped");
                return true;
            }

            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(serviceWaitStatusTimeout);

                // If a stop is already pending, Stop is not called again and the method only waits
                // for that stop to finish.
                if (service.Status != ServiceControllerStatus.StopPending)
                {
                    log.LogMessage(Message.INFORMATION, "Stopping Codeks service");
                    service.Stop();
                }
                else
                    log.LogMessage(Message.INFORMATION, "Codeks service already stopping");

                service.Refresh();
                // If Stopped is not reached within 100 seconds, this throws
                // System.ServiceProcess.TimeoutException, which the first catch below handles.
                service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                service.Refresh();

                log.LogMessage(Message.DEBUG, "Codeks service stopped");
                return true;
            }
            catch (System.ServiceProcess.TimeoutException tEx)
            {
                // This catch comes before the general one so that timeouts get their own log
                // message.
                log.LogMessage(Message.WARNING, "Timeout stopping Codeks service ", ex: tEx);
            }
            catch(Exception ex)
            {
                log.LogMessage(Message.WARNING, "Error stopping Codeks service ", ex: ex);
            }

            return false;
        }

        public static void StartService()
        {
            log.LogMessage(Message.DEBUG, "IN");
            ServiceController service = new ServiceController(CodeksServiceName);

            if (service == null)
            {
                log.LogMessage(Message.WARNING, "Can't find Codeks service ");
                return;
            }

            // Only Running returns early. Every other status, including StartPending, goes on to
            // the Start call.
            if (service.Status == ServiceControllerStatus.Running)
            {
                log.LogMessage(Message.INFORMATION, "Service already running");
                return;
            }

            try
            {
                TimeSpan timeout = TimeSpan.FromMilliseconds(serviceWaitStatusTimeout);

                log.LogMessage(Message.INFORMATION, "Starting Codeks service");
                service.Start();
                service.Refresh();
                service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                service.Refresh();

                log.LogMessage(Message.DEBUG, "Codeks service running");
            }
            catch (System.ServiceProcess.TimeoutException tEx)
            {
                log.LogMessage(Message.WARNING, "Timeout starting Codeks service ", ex: tEx);
            }
            catch(Exception ex)
            {
                log.LogMessage(Message.WARNING, "Error starting Codeks service ", ex: ex);
            }
        }

        public static ServiceControllerStatus GetStatus()
        {
            // Each call uses a fresh controller, so the status is read at that moment and not from
            // an earlier cache.
            using var service = new ServiceController(CodeksServiceName);
            return service.Status;
        }

        /// <summary>
        /// Wait for the service to be the same with the given status
        /// </summary>
        /// <param name="status">wait until this status is achieved</param>
        /// <param name="timeoutMS">timeout waiting for the status</param>
        public static void WaitForStatus(ServiceControllerStatus status, int timeoutMS)
        {
            using var Service = new ServiceController(CodeksServiceName);
            TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutMS);
            // Unlike WaitForStatusAsync, this throws System.ServiceProcess.TimeoutException when
            // the status is not reached in time.
            Service.WaitForStatus(status, timeout);
        }

        /// <summary>
        /// Polls the status instead of blocking a thread. On timeout the loop just exits and the
        /// task completes normally, so callers must check GetStatus to learn whether the status was
        /// reached.
        /// </summary>
        public static async Task WaitForStatusAsync(ServiceControllerStatus desiredStatus, int timeoutMS)
        {
            var timeout = TimeSpan.FromMilliseconds(timeoutMS);
            var startUtc = DateTime.UtcNow;

            using ServiceController service = new ServiceController(CodeksServiceName);
            service.Refresh();
            while (service.Status != desiredStatus)
            {
                // With timeoutMS 1000, checks happen about every 250 ms. The loop stops at the
                // first check where more than one second has passed, so the total wait can run
                // slightly past the timeout.
                if (DateTime.UtcNow - startUtc > timeout)
                    break;

                await Task.Delay(250).ConfigureAwait(false);
                service.Refresh();
            }
        }
    }
}
