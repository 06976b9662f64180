/*
 * Fetches new events from a controller and lets other code wait until each fetched event is marked
 * saved. Do records the controller name, stores the list and starts the stopwatch. It releases the
 * semaphore at once if all events are already saved, which includes an empty list. SetEventSaved
 * releases when the last unsaved event is marked. WaitEventsSaved awaits that release.
 */
using Fentevo;
using PelmeRia.Manager;
using System.Diagnostics;

namespace PelmeRia.Manager
{
    public class FentevoOperationGetEvents : FentevoOperationBase
    {
        public string ControllerName = string.Empty;
        public List<FentevoEvent> Events = new List<FentevoEvent>(); //all new events
        public Stopwatch Stopwatch = new Stopwatch();
        public bool EventsUnsavedLogged = false;

        /// <summary>
        /// Starts at 0 with maximum 1, so waiters block until a release; releasing while the count
        /// is already 1 throws SemaphoreFullException.
        /// </summary>
        private readonly SemaphoreSlim EventsSavedSemaphore = new SemaphoreSlim(0, 1);

        public FentevoOperationGetEvents():base()
        {
        }

        public override object Do(IFentevoController controller)
        {
            ControllerName = controller.Name;
            Events = controller.GetNewEvents();
            Stopwatch.Start();

            
            if (Events.All(e => e.IsSaved))
                EventsSavedSemaphore.Release();

            return "Got events!";
        }

        public bool SetEventSaved(FentevoEvent fentevoEvent)
        {
            if (!Events.Contains(fentevoEvent)) return false;

            bool wasSaved = fentevoEvent.IsSaved;
            fentevoEvent.IsSaved = true;

            // Checked only when this call saves a previously unsaved event, so an already-saved
            // event does not release again.
            if (!wasSaved && Events.All(e => e.IsSaved))
                EventsSavedSemaphore.Release();

            return true;
        }

        public async Task WaitEventsSaved(int millisecondsTimeout)
        {
            // WaitAsync's bool result is discarded, so a timeout and a release both just complete
            // the task.
            await EventsSavedSemaphore.WaitAsync(millisecondsTimeout);
        }
    }
}
