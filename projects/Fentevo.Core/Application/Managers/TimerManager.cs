/*
 * Runs the application's recurring background jobs as two cancellable loops: one for the
 * per-minute jobs and one for the command import. Each loop is started fire-and-forget through
 * RunPeriodicallyAsync. Each owns a CancellationTokenSource kept in a static field, so StopTimers
 * or a repeated setup call can end it. Every job goes through Run, RunAsync or RunLocked, which
 * log a thrown exception under the job's name instead of letting it escape, so a failing job does
 * not end its loop. Jobs wrapped by RunLocked take LockManager.Locker's write lock one at a time.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Fentevo.Application._2FAProviders;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Application.Services.ImportCommands;
using Fentevo.Application.TA;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Starts the server's periodic jobs. Every minute (on the minute, see MinuteTimer) the TA new
    /// day, automatic reports, automatic table sending, front desk check-out, mail sending and
    /// fetching and the clean-up of sessions, login tokens and 2FA requests run; the command import
    /// runs every "import_commands_interval" minutes while it is enabled.
    /// </summary>
    public static class TimerManager
    {
        private static readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(TimerManager), "");
        /// <summary>
        /// Passed to AutomaticTableSender.TriggerSend on every tick; it is the same object for the
        /// whole life of the process.
        /// </summary>
        private static readonly object owner = new object();
        private static CancellationTokenSource minuteTimer;
        private static CancellationTokenSource importCommandsTimer;

        public static void SetupTimers()
        {
            // Cancelling the previous source first means a second call replaces the running minute
            // loop rather than starting a parallel one.
            minuteTimer?.Cancel();
            minuteTimer = new CancellationTokenSource();
            // The returned task is discarded, so the loop runs in the background and this method
            // returns at once.
            _ = RunPeriodicallyAsync(TimeSpan.FromMinutes(1), MinuteTickAsync, minuteTimer.Token);

            SetupImportCommandsTimer();
        }

        /// <summary>
        /// (Re)starts the command import with the current settings; settings changes call it.
        /// </summary>
        public static void SetupImportCommandsTimer()
        {
            importCommandsTimer?.Cancel();
            // Cleared before the enabled check, so a disabled import leaves the field null.
            importCommandsTimer = null;
            if (!CodeksConfigManager.isImportCommandsEnabled)
                return;

            importCommandsTimer = new CancellationTokenSource();
            // Intervals below one minute are raised to one: a setting of 15 gives a 15-minute
            // period, while 0 or a negative value gives 1 minute.
            TimeSpan period = TimeSpan.FromMinutes(Math.Max(CodeksConfigManager.ImportCommandsInterval, 1));
            _ = RunPeriodicallyAsync(period, ImportCommandsTickAsync, importCommandsTimer.Token);
        }

        public static void StopTimers()
        {
            minuteTimer?.Cancel();
            importCommandsTimer?.Cancel();
        }

        private static async Task RunPeriodicallyAsync(TimeSpan period, Func<DateTime, Task> tick, CancellationToken cancellationToken)
        {
            MinuteTimer timer = new MinuteTimer(period);
            // Each tick is awaited before the next wait, so ticks of one loop never overlap; the
            // loop ends when WaitForNextTickAsync returns false.
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                await tick(DateTime.Now);
            }
        }

        /// <summary>
        /// The jobs of one minute; each runs on its own, so one failing does not stop the others.
        /// </summary>
        public static async Task MinuteTickAsync(DateTime now)
        {
            // now is read once per tick, so every job of that tick sees the same time. Locked jobs
            // run one after another, each taking and releasing the write lock on its own.
            RunLocked(nameof(TAUtils.CheckNewDayEvent), () => TAUtils.CheckNewDayEvent(now));
            RunLocked(nameof(AutomaticReportGenerator.TriggerGeneration), () => AutomaticReportGenerator.TriggerGeneration(now));
            RunLocked(nameof(AutomaticTableSender.TriggerSend), () => AutomaticTableSender.TriggerSend(now, owner));
            if (CodeksConfigManager.FrontDeskAutomaticVisitorRemoval)
                RunLocked(nameof(AddonFrontDeskRepository.CheckOutExpiredVisitors), () => AddonFrontDeskRepository.CheckOutExpiredVisitors(now));

            // These clean-ups run without the shared write lock.
            Run(nameof(SessionManager.ClearInactiveSessions), SessionManager.ClearInactiveSessions);
            Run(nameof(SessionManager.ClearLoginTokens), SessionManager.ClearLoginTokens);
            // The 2FA clean-up runs only when the configured provider is the email one.
            if (TwoFactorAuthenticationManager.Provider is EmailAuthenticationProvider emailProvider)
                Run(nameof(EmailAuthenticationProvider.Cleanup2FARequests), emailProvider.Cleanup2FARequests);

            // The mail syncs run after all synchronous jobs, sent first, each awaited before the
            // next.
            await RunAsync(nameof(MailManager.SyncSent), MailManager.SyncSent);
            await RunAsync(nameof(MailManager.SyncReceived), MailManager.SyncReceived);
        }

        private static Task ImportCommandsTickAsync(DateTime now)
        {
            RunLocked(nameof(CommandImporter.ImportNewCommands), () => new CommandImporter().ImportNewCommands());
            return Task.CompletedTask;
        }

        private static void RunLocked(string job, Action action)
        {
            Run(job, () =>
            {
                using (LockManager.Locker.WriteLock())
                {
                    action();
                }
            });
        }

        /// <summary>
        /// An exception thrown by the job is logged as an error under the job name and swallowed,
        /// so callers continue with the next job.
        /// </summary>
        private static void Run(string job, Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Timer job " + job + " failed", "", job, ex);
            }
        }

        /// <summary>
        /// The await sits inside the try, so a task that faults later is logged the same way as one
        /// that throws at once.
        /// </summary>
        private static async Task RunAsync(string job, Func<Task> action)
        {
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                log.LogMessage(Message.Error, "Timer job " + job + " failed", "", job, ex);
            }
        }
    }
}
