/*
 * Waits out a period counted in whole minutes, with each minute ending on a UTC minute boundary
 * rather than a fixed interval from the call. WaitForNextTickAsync runs Sync once per minute of
 * Period. Sync sleeps until the next whole UTC minute and reports cancellation as false instead of
 * throwing.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Fentevo.Application.Managers
{
	public class MinuteTimer
	{
		/// <summary>
		/// Period of timer, counted in whole minutes
		/// </summary>
		public TimeSpan Period { get; set; }

		public MinuteTimer(TimeSpan period)
		{
			Period = period;
		}

		public async Task<bool> WaitForNextTickAsync(CancellationToken cancellationToken = default)
		{
			TimeSpan remaining = Period;

			while (remaining < TimeSpan.Zero)
			{
				if (!await Sync(cancellationToken))
				{
					return false;
				}

				remaining = Period;
			}

			// Fractional minutes round up: a 2.5 minute Period runs i = 0, 1, 2, so three boundary
			// waits. A zero Period returns true at once.
			for (int i = 0; i < remaining.TotalMinutes; i++)
			{
				if (!await Sync(cancellationToken))
				{
					return false;
				}
			}

			return true;
		}

		private async Task<bool> Sync(CancellationToken cancellationToken)
		{
			var utcTimeNow = DateTime.UtcNow;
			var utcTimeForSyncing = new DateTime(
				utcTimeNow.Year, utcTimeNow.Month, utcTimeNow.Day, utcTimeNow.Hour, utcTimeNow.Minute, 0, DateTimeKind.Utc)
				.AddMinutes(1);

			// The delay is always above zero and at most one minute: at 45.3 seconds past a
			// minute, it is 14.7 seconds.
			var delay = utcTimeForSyncing - utcTimeNow;

			try
			{
				await Task.Delay(delay, cancellationToken);
			}
			catch (TaskCanceledException)
			{
				// fall out of the method
				return false;
			}

			return true;
		}
	}
}
