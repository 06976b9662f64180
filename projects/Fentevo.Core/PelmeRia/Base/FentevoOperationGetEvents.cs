/*
 * Fetches a controller's new events and lets other code wait until every fetched event has been
 * reported saved. Do records the controller name, takes the events, starts the stopwatch and
 * releases the semaphore at once if nothing is left unsaved, which is also the case for an empty
 * list. SetEventSaved marks events one by one and releases the semaphore when the last one is
 * saved. WaitEventsSaved awaits that release or the timeout.
 */
using System.Diagnostics;
using Fentevo.FentevoLib.Definitions;
using PelmeRia.Manager;

namespace PelmeRia.Base;

public class FentevoOperationGetEvents : FentevoOperationBase
{
	public	string	ControllerName	=	string.Empty;
	public List<FentevoEvent> Events = [];
	public Stopwatch Stopwatch = new Stopwatch();
	public bool EventsUnsavedLogged = false;
	readonly SemaphoreSlim EventsSavedSemaphore = new SemaphoreSlim(0, 1);

	public FentevoOperationGetEvents() { }

	public override object Do(IFentevoController controller)
	{
		ControllerName	=	controller.Name;
		Events = controller.GetNewEvents();
		Stopwatch.Start();

		if (Events.All(e => e.IsSaved))
			EventsSavedSemaphore.Release();
		return "Got events!";
	}

	public bool SetEventSaved(FentevoEvent fentevoEvent)
	{
		// Events are matched with Contains, so equality of FentevoEvent decides which event is
		// marked.
		if (!Events.Contains(fentevoEvent))
			return false;

		fentevoEvent.IsSaved = true;
		lock (EventsSavedSemaphore)
		{
			// The CurrentCount check keeps Release from going past the maximum count of 1, which
			// SemaphoreSlim rejects with SemaphoreFullException.
			if (Events.All(e => e.IsSaved) && EventsSavedSemaphore.CurrentCount == 0)
				EventsSavedSemaphore.Release();
		}
		return true;
	}

	public async Task WaitEventsSaved(int millisecondsTimeout)
	{
		// WaitAsync returns false on timeout, and that result is not used, so callers continue
		// either way.
		await EventsSavedSemaphore.WaitAsync(millisecondsTimeout);
	}
}
