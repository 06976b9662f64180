/*
 * Manages one hardware line, its controllers and one queue of operations that a single worker task
 * drains. A periodic loop, started by the constructor, queues a get-events operation for each
 * controller with Id above 0 and a set-time operation for other screen controllers. It does this
 * only while processing is on, which is when OperationProcessingSemaphore has count 1. The last
 * operation of each kind is kept per controller id, and a new one is queued only after the
 * previous one is done. For events, every event must also be reported through
 * SetControllerEventSaveSuccess or SetControllerEventSaveError first.
 */
using System.Collections.Concurrent;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using PelmeRia.Base;

namespace PelmeRia.Manager;

// Represents one HW - everything that can be changed by using settings (changing boards x GUI restart)
public abstract class FentevoCommunicationLineBase
{
    private static IMessageLog Logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineBase), "");

    public event EventHandler<FentevoOperationBase> OnGetEvents = delegate { };
	public event EventHandler<FentevoOperationBase> OnOperationDone = delegate { };
	public int Id { get; set; }
	public CommType Type { get; set; }
	public string ComPort { get; set; }
    public string Hostname { get; set; }
    public int SocketPort { get; set; }
    public string USBSerialNumber { get; set; }
	public CommunicationProtocol Protocol { get; set; }
	protected readonly ConcurrentDictionary<int, IFentevoController> Controllers = [];
	Task OperationProcessingTask = Task.CompletedTask;
	/// <summary>
	/// Used as an on/off flag: count 1 means processing is running and 0 means it is stopped.
	/// </summary>
	readonly SemaphoreSlim OperationProcessingSemaphore = new SemaphoreSlim(0, 1);
	readonly BlockingCollection<FentevoOperationBase> Operations = [];
	/// <summary>
	/// While a controller has an entry here, CheckControllerEventsSaved blocks new fetches for it;
	/// the entry is removed once all its events are saved.
	/// </summary>
	readonly ConcurrentDictionary<int, FentevoOperationGetEvents> GetEventsOperations = [];
	readonly ConcurrentDictionary<int, FentevoOperationSetTime> SetTimeOperations = [];
	/// <summary>
	/// The period starts infinite and is set by Update before the loop starts.
	/// </summary>
	readonly PeriodicTimer GetEventsTimer = new PeriodicTimer(Timeout.InfiniteTimeSpan);

	public FentevoCommunicationLineBase(int id, FentevoData parameters)
	{
		Id = id;
		Update(parameters);
		// The loop runs until the timer is disposed, after which WaitForNextTickAsync returns
		// false.
		Task.Run(GetEvents);
	}

	// Updates HW communication information
	protected void Update(FentevoData parameters)
	{
		// Transport defaults to Serial; only the fields of the chosen transport are set, and the
		// others keep their earlier values.
		Type = parameters.Get("Transport", CommType.Serial);
        switch (Type)
		{
			case CommType.Serial:
				ComPort = parameters.Get("ComPort");
				break;
            case CommType.Socket:
				Hostname = parameters.Get("Host");
                SocketPort = parameters.Get("Port", 1001);
                break;
			case CommType.USB:
                USBSerialNumber = parameters.Get("USBSerialNumber");
                break;
        }
		// Fetch period is EventsFetchDelay, default 500 ms, with a floor of 100; a setting of 50
		// gives 100 ms.
		GetEventsTimer.Period = TimeSpan.FromMilliseconds(Math.Max(parameters.Get("EventsFetchDelay", 500), 100));
	}

	public List<IFentevoController> GetControllers()
	{
		return [.. Controllers.Values];
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public IFentevoController GetController(int id)
	{
		if (Controllers.TryGetValue(id, out IFentevoController? controller))
			return controller;
		return null;
    }

	public void RemoveController(int id)
	{
		if (Controllers.TryRemove(id, out IFentevoController? controller))
			controller.Dispose();
    }

	/// <summary>
	/// Returns a snapshot of the queued operations. A new worker starts only if the previous one
	/// has finished, and only after pending event saves are awaited and event flags are reset for
	/// controllers with Id above 0. A second call without Stop in between makes Release exceed the
	/// maximum count of 1, which throws SemaphoreFullException.
	/// </summary>
	public List<FentevoOperationBase> StartOperationProcessing()
	{
		var operations = Operations.ToList();
        if (OperationProcessingTask.IsCompleted)
		{
            ClearGetEvents();
            foreach (IFentevoController controller in Controllers.Values.Where(c => c.Id > 0))
                controller.ResetEventFlags();
            OperationProcessingTask = Task.Run(ProcessOperations);
        }

		OperationProcessingSemaphore.Release();
		return operations;
	}

	public List<FentevoOperationBase> StopOperationProcessing()
	{
		// Blocks until processing is on, then takes the count back to 0 so the loop stops queuing
		// and queued get-events operations are skipped. The null item ends the worker after the
		// items queued before it. The operations still queued are returned.
		OperationProcessingSemaphore.Wait();
		AddOperation(null);
		OperationProcessingTask.Wait();
		return [.. Operations];
    }

	void ProcessOperations()
	{
		while (!Operations.IsCompleted)
		{
            FentevoOperationBase? di = Operations.Take();
			if (di == null) // Null operation == stop request, exit processing thread
				return;
            // A get-events operation taken while processing is stopped is dropped.
            if (di is FentevoOperationGetEvents && OperationProcessingSemaphore.CurrentCount == 0)
                continue; // Operation is outdated
            IFentevoController? controller = GetController(di.ControllerId);
            if (controller == null) // invalid controller ID
                continue;

            di.ExecuteOn(controller);
		}
	}

	/// <summary>
	/// !!! This operation can stop executing at any time. Do not use it for file operations etc.!!!
	/// </summary>
	public void AddOperation(FentevoOperationBase operation)
	{
        Operations.Add(operation);
    }

	/// <summary>
	/// Adds operations every period.
	/// </summary>
	async Task GetEvents()
	{
		while (await GetEventsTimer.WaitForNextTickAsync())
		{
			if (OperationProcessingSemaphore.CurrentCount == 0)
				continue;

			foreach (IFentevoController controller in Controllers.Values)
			{
				if (controller.Id > 0)
				{
					if (CheckControllerEventsSaved(controller))
					{
						var operation = new FentevoOperationGetEvents { ControllerId = controller.Id, Controller = controller };
						// Subscription order makes OnGetEventsReceived run before the public
						// OnOperationDone handlers.
						operation.OnOperationDone += OnGetEventsReceived;
                        // Events from main scope do not count, they are unassigned controller with unassigned devices
                        operation.OnOperationDone += OnOperationDone;
                        Operations.Add(operation);
						// CheckControllerEventsSaved returned true only when no entry was present
						// or it was just removed, so TryAdd stores this operation.
						GetEventsOperations.TryAdd(controller.Id, operation);
					}
				}
				else
				{
					if (CheckControllerTimeSet(controller))
					{
						var operation = new FentevoOperationSetTime(DateTime.Now, true) { ControllerId = controller.Id };
						Operations.Add(operation);
						SetTimeOperations.TryAdd(controller.Id, operation);
					}
				}
			}
		}
    }

	void ClearGetEvents()
	{
        // Waits for each pending fetch until its events are saved or the timeout passes, then
        // clears both dictionaries so the next checks start fresh.
        Task.WaitAll([.. GetEventsOperations.Values.Select(o => o.WaitEventsSaved(Config.SaveControllerEventTimeout))]);
        GetEventsOperations.Clear();
        SetTimeOperations.Clear();
    }

    void OnGetEventsReceived(object? sender, FentevoOperationBase operationBase)
	{
        var operation = operationBase as FentevoOperationGetEvents;
        // OnGetEvents is raised only when the fetch returned at least one event.
        if (operation.Events.Count > 0)
        {
            OnGetEvents(sender, operation);
        }
    }

	/// <summary>
	/// Have all incoming Events from last communication by contoller been saved to database?
	/// </summary>
    bool CheckControllerEventsSaved(IFentevoController controller)
	{
		if (!GetEventsOperations.TryGetValue(controller.Id, out FentevoOperationGetEvents? getEvents))
			return true; // First time getting events, after that controller will have id > 0 and control will continue

		if (!getEvents.IsDone) // Operation is still executing
			return false;

        // Example: with a 5000 ms timeout and 2 events still unsaved at 6000 ms, one warning and
        // two event lines are logged once. The method keeps returning false, so the controller is
        // not polled until they are saved.
        var notSavedEvents = getEvents.Events.FindAll(e => !e.IsSaved);
        if (notSavedEvents.Count == 0) // All events are saved
        {
            return GetEventsOperations.TryRemove(controller.Id, out getEvents);
        }

        // Logs events saving problem only once
        if (getEvents.EventsUnsavedLogged)
        {
            return false;
        }

        if (getEvents.Stopwatch.ElapsedMilliseconds < Config.SaveControllerEventTimeout)
        {
            return false;
        }

        // Uknown saving problem
        getEvents.EventsUnsavedLogged = true;
        Logger.LogMessage(Message.FatalWarning, $"Events unsaved after {getEvents.Stopwatch.ElapsedMilliseconds}ms. Database problem?", getEvents.ControllerName, "CheckControllerEventsSaved");
        foreach(var notSavedEvent in notSavedEvents)
            Logger.LogMessage(Message.FatalWarning, $"FentevoEvent", notSavedEvent.ToString(), "CheckControllerEventsSaved");
        return false;
    }

	/// <summary>
	/// Throws if there is no operation, if it is not done or if the event is not in it. A save that
	/// comes after the timeout is logged but still counts as success.
	/// </summary>
	public bool SetControllerEventSaveSuccess(FentevoEvent fentevoEvent)
	{
		if (!GetEventsOperations.TryGetValue(fentevoEvent.ControllerId, out FentevoOperationGetEvents? getEvents))
		{
            // GetEvents operation should never end
			string exceptionMsg = "Operation not found.";
            Logger.LogMessage(Message.FatalWarning, exceptionMsg, fentevoEvent.ControllerId.ToString(), "SetControllerEventSaveSuccess");
            throw new FentevoExceptionCommunication(exceptionMsg);
        }

		if (!getEvents.IsDone)
		{
			string exceptionMsg = $"Event operation not done after {getEvents.Stopwatch.ElapsedMilliseconds}ms.";
            Logger.LogMessage(Message.FatalWarning, exceptionMsg, getEvents.ControllerName, "SetControllerEventSaveSuccess");
            throw new FentevoExceptionCommunication(exceptionMsg);
        }

		if (!getEvents.SetEventSaved(fentevoEvent))
		{
            // GetEvents operation should never end
			string exceptionMsg = $"Event not found after {getEvents.Stopwatch.ElapsedMilliseconds}ms.";
            Logger.LogMessage(Message.FatalWarning, exceptionMsg, getEvents.ControllerName, "SetControllerEventSaveSuccess");
            throw new FentevoExceptionCommunication(exceptionMsg);
        }

        if (getEvents.Stopwatch.ElapsedMilliseconds < Config.SaveControllerEventTimeout)
        {
            return true;
        }

        Logger.LogMessage(Message.FatalWarning, $"Event saved after {getEvents.Stopwatch.ElapsedMilliseconds}ms.", getEvents.ControllerName, "SetControllerEventSaveSuccess");
        Logger.LogMessage(Message.FatalWarning, $"FentevoEvent", fentevoEvent.ToString(), "SetControllerEventSaveSuccess");
        return true;
    }

	/// <summary>
	/// The checks match the success path, and the controller must also exist. The error is logged
	/// and set on the device status, the event flags are reset, and the event is then marked saved
	/// so the controller is polled again.
	/// </summary>
	public bool SetControllerEventSaveError(FentevoEvent fentevoEvent)
	{
		if (!GetEventsOperations.TryGetValue(fentevoEvent.ControllerId, out FentevoOperationGetEvents? getEvents))
		{
			// GetEvents operation should never end
            string exceptionMsg = "Operation not found.";
			Logger.LogMessage(Message.FatalWarning, exceptionMsg, fentevoEvent.ControllerId.ToString(), "SetControllerEventSaveError");
			throw new FentevoExceptionCommunication(exceptionMsg);
        }

		if (!getEvents.IsDone)
		{
		    string exceptionMsg = "Event operation not done after " + getEvents.Stopwatch.ElapsedMilliseconds + "ms.";
			Logger.LogMessage(Message.FatalWarning, exceptionMsg, getEvents.ControllerName, "SetControllerEventSaveError");
            throw new FentevoExceptionCommunication(exceptionMsg);
        }

		if (!getEvents.Events.Contains(fentevoEvent))
		{
            // GetEvents operation should never end
            string exceptionMsg = "Event not found after " + getEvents.Stopwatch.ElapsedMilliseconds + "ms.";
            Logger.LogMessage(Message.FatalWarning, exceptionMsg, getEvents.ControllerName, "SetControllerEventSaveError");
            throw new FentevoExceptionCommunication(exceptionMsg);
        }

		if (Controllers.TryGetValue(fentevoEvent.ControllerId, out IFentevoController controller) == false)
		{
			// GetEvents operation should never end
            string exceptionMsg = "Controller not found after " + getEvents.Stopwatch.ElapsedMilliseconds + "ms.";
            Logger.LogMessage(Message.FatalWarning, exceptionMsg, getEvents.ControllerName, "SetControllerEventSaveError");
            throw new FentevoExceptionCommunication(exceptionMsg);
        }

        string error = "Event not saved after " + getEvents.Stopwatch.ElapsedMilliseconds + "ms.";
        Logger.LogMessage(Message.FatalWarning, error, getEvents.ControllerName, "SetControllerEventSaveError");
		Logger.LogMessage(Message.FatalWarning, $"FentevoEvent", fentevoEvent.ToString(), "SetControllerEventSaveError");
		controller.DeviceStatus.Error(error);
		controller.ResetEventFlags();
        return getEvents.SetEventSaved(fentevoEvent);
    }

	/// <summary>
	/// Sends time to controller after getting new Id
	/// </summary>
	bool CheckControllerTimeSet(IFentevoController controller)
	{
		// Only controllers that convert to a discovery controller of a screen type get the time.
		// Gating follows the events check: no entry starts a send, and a finished entry is removed
		// so the next tick sends again.
		PelmeRiaDiscoveryController? dc = controller.ToDiscovery();
		if (dc == null)
			return false;
		if (!FentevoDevices.IsScreenController(dc.Type))
			return false;

        if (!SetTimeOperations.TryGetValue(controller.Id, out FentevoOperationSetTime? setTime))
			return true; // First time getting SetTime operation, after that controller will have id > 0 and control will continue

		if (!setTime.IsDone) // Operation is still executing
			return false;
		return SetTimeOperations.TryRemove(controller.Id, out setTime);
    }

	/// <summary>
	/// The timer is disposed first so the loop stops queuing. Running processing is stopped before
	/// adding is completed, and pending event saves are awaited before the controllers are
	/// disposed.
	/// </summary>
	public void Dispose()
	{
        GetEventsTimer.Dispose();
		if (OperationProcessingSemaphore.CurrentCount > 0)
			StopOperationProcessing();
        Operations.CompleteAdding();
		ClearGetEvents(); // If event operations aren't cleared, their semaphores are left open
        foreach (IFentevoController controller in Controllers.Values)
			controller.Dispose();
		Controllers.Clear();
    }
}
