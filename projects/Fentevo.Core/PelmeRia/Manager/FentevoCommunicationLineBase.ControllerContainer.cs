/*
 * Shared base of the communication lines: it holds the transport settings, the controller
 * containers keyed by id, and a queue of operations run on a timer thread. Once
 * StartOperationProcessing is called, ProcessOperations fires every millisecond; it stops the
 * timer while it works, queues a get-events operation for each controller that needs one when
 * GetEventsOn is set, drains the queue through ExecuteAll and restarts the timer. ExecuteAll runs
 * each operation on its controller and decides retries from the exception and the device status.
 * Dispose only sets a flag, and the next tick disposes the timer instead of restarting it.
 */
using Fentevo.FentevoLib.Logger;
using PelmeRia.Definitions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace PelmeRia.Manager
{
	public abstract class FentevoCommunicationLineBase
	{
		/// <summary>
		/// Replaced in the constructor by the default logger.
		/// </summary>
		IMessageLog logger = MessageLogFactory.GetMessageLogger(typeof(FentevoCommunicationLineBase), "");
		protected CommType Type { get; set; }
		protected String IPAddress { get; set; }
		protected string ComPort { get; set; }
		protected int SocketPort { get; set; }
		protected int CommLineId { get; set; }
		protected string USBSerialNumber { get; set; }
		protected CommunicationProtocol Protocol { get; set; }
		public FentevoOperationQueue Operations { get; set; }
		private bool isPingProcessing = false;

		/// <summary>
		/// Receives the event list of each get-events operation that ProcessOperations queues.
		/// </summary>
		public PelmeRiaManager.CallbackGetEvents OnGetEvents { get; set; } = null;
		public bool GetEventsOn { get; set; } = false;
		protected ConcurrentDictionary<int, ControllerContainer> Controllers = new ConcurrentDictionary<int, ControllerContainer>();


		/// <summary>
		/// Period in milliseconds of the processing timer.
		/// </summary>
		const int PROCESSING_INTERVAL = 1;
		System.Threading.Timer ProcessingTimer;

		protected object lineLocker;
		/// <summary>
		/// Type of the operation ExecuteAll is running, or null between operations;
		/// HasOperationOnController counts it so a running get-events operation is not queued
		/// again.
		/// </summary>
		private Type CurrentExecutingOperationType = null;
		private bool Disposed = false;

		public FentevoCommunicationLineBase(FentevoData parameters)
		{
			logger = MessageLogFactory.GetMessageLogger();
			lineLocker = new object();
			CommLineId = Convert.ToInt32(parameters.Get("CommunicationLineId"));
			// Type keeps its default when the parameters carry no Transport.
			Type = parameters.Get("Transport", Type);
			this.Operations = new FentevoOperationQueue();
			// The timer is created stopped; nothing runs until StartOperationProcessing.
			ProcessingTimer = new System.Threading.Timer(ProcessOperations, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		public CommunicationProtocol GetProtocol()
		{
			return Protocol;
		}

		public int GetCommLineId()
		{
			return CommLineId;
		}

		public List<ControllerContainer> GetControllers()
		{
			return Controllers.Values.ToList();
		}

		public bool BelongsTo(FentevoData parameters)
		{
			// A line matches only the same transport and endpoint: COM port for serial, host and
			// port for socket, serial number for USB. For example, the same host on ports 4001 and
			// 4002 gives two different lines.
			if (Type != parameters.Get("Transport", Type)) return false;
			switch (Type)
			{
				case CommType.SERIAL:
					if (ComPort == parameters.Get("ComPort"))
						return true;
					break;
				case CommType.SOCKET:
					if ((IPAddress == parameters.Get("Host")) && (SocketPort == parameters.Get("Port", SocketPort)))
						return true;
					break;
				case CommType.USB:
					if (USBSerialNumber == parameters.Get("USBSerialNumber"))
						return true;
					break;
			}
			return false;
		}

		public void RemoveAndDisposeController(int cId)
		{
			logger.LogMessage(MessageFGA.DEBUG, "IN", "", "RemoveAndDisposeController", null, 10);
			ControllerContainer c;
			// For an unknown id TryRemove leaves c null, and nothing is disposed.
			Controllers.TryRemove(cId, out c);
			if (c != null)
			{
				logger.LogMessage(MessageFGA.DEBUG, "IN", "Disposing controller " + cId.ToString(), "", null, 10);
				c.Dispose();
			}
		}

		public bool HasAnyControllers()
		{
			return Controllers.Any();
		}

		public bool HasController(int cId)
		{
			// Matches by the controller's own id rather than by the dictionary key.
			return Controllers.Any(c => c.Value.Controller.GetId() == cId);
		}

		public bool GetController(int cId, out ControllerContainer controllerContainer)
		{
			return Controllers.TryGetValue(cId, out controllerContainer);
		}

		public void ClearControllersStatusData()
		{
			foreach (ControllerContainer c in Controllers.Values)
			{
				c.Controller.ClearStatus();
			}
		}

		public int HasOperationOnController(int cId, Type type)
		{
			// Counts queued operations of that type for the controller, plus one if an operation
			// of the same type is running on any controller.
			int obNum = Operations.ContainsOperationForController(cId, type);
			if (CurrentExecutingOperationType == type)
			{
				obNum++;
			}
			return obNum;
		}

		public void SetControllerEventsSaved(int cId)
		{
			if (GetController(cId, out ControllerContainer c))
			{
				c.ControlerEventsSaved();
			}
		}

		public void StartOperationProcessing()
		{
			// Due time and period are both PROCESSING_INTERVAL, so ProcessOperations first runs
			// after 1 ms and then every 1 ms.
			ProcessingTimer.Change(PROCESSING_INTERVAL, PROCESSING_INTERVAL);
		}

		public void StopOperationProcessing()
		{
			ProcessingTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
		}

		public void AddOperation(FentevoOperationBase operation)
		{
			this.Operations.Add(operation);
		}

		void ProcessOperations(Object stateInfo)
		{
			// A tick that arrives while another run holds the lock on this returns at once.
			if (Monitor.TryEnter(this))
			{
				try
				{
					if (Disposed)
						return;

					// Stopping the timer while the queue drains, and restarting it in finally,
					// lets a slow operation delay the next run instead of piling up ticks.
					StopOperationProcessing();
					if (GetEventsOn)
					{
						Controllers.Values.ToList().ForEach(co =>
						{
							// A controller gets a new get-events operation only when none is
							// queued or running and its container reports ShouldGetEvents.
							if (!(HasOperationOnController(co.Controller.GetId(), typeof(FentevoOperationGetEvents)) > 0))
							{
								if (co.ShouldGetEvents())
								{
									FentevoOperationGetEvents op = new FentevoOperationGetEvents();
									op.OnOperationDone += (FentevoOperationBase o) =>
									{
										// The events go to OnGetEvents when the operation
										// completes, and the operation is disposed after.
										OnGetEvents?.Invoke((o as FentevoOperationGetEvents).Events);
										o.Dispose();
									};
									// With Retry false a failed poll is not repeated; a later tick
									// queues a fresh one.
									op.Retry = false;
									op.BatchExecute = false;
									op.ControllerId = co.Controller.GetId();
									op.ControllerC = co;
									this.Operations.Add(op);
								}
							}
						});
					}

					ExecuteAll();
				}
				finally
				{

				// On a disposed line the timer is disposed here instead of restarted, so no
				// further ticks arrive.
				if(!Disposed)
					{
						StartOperationProcessing();
					}
					else
					{
						ProcessingTimer.Dispose();
					}
					Monitor.Exit(this);
				}
			}
		}

		void ExecuteAll()
		{
			FentevoOperationBase op;
			while (Operations.TryDequeue(out op))
			{
				if (op == null)
				{
					logger.LogMessage(MessageFGA.ERROR, "General error", "Unexecutable operation, operation == null", "ExecuteAll");
					continue;
				}

				CurrentExecutingOperationType = op.GetType();

				IFentevoController controller = op.ControllerC.Controller;

				if (controller == null)
				{
					logger.LogMessage(MessageFGA.ERROR, "Unexecutable operation, controller == null", "ControllerContainer=" + op.ControllerC.ToString(), "ExecuteAll");
					continue;
				}

				// Each pass either continues to retry the same operation or breaks to the next one
				// in the queue.
				do
				{
					Object r = null;
					bool doRetry = false;
					try
					{
						r = op.ExecuteOn(controller);
						// Success is recorded on the container's status only when ExecuteOn
						// returns without throwing.
						op.ControllerC.DeviceStatus.Success();
					}
					catch (FentevoExceptionCommunication e)
					{
						r = "JC Exception " + e.Message;
						logger.LogMessage(MessageFGA.EXCEPTION, "Communication error on Controller Id = " + controller.GetId().ToString(), "", "ExecuteAll", e);
						doRetry = true; // we should retry on this one, stream integrity might be compromised
					}
					catch (FentevoExceptionBadData e)
					{
						r = "JBD Exception " + e.Message;
						logger.LogMessage(MessageFGA.EXCEPTION, "Protocol error on Controller Id= " + controller.GetId().ToString() + " " + e.Message, "", "ExecuteAll", null, -1);
						doRetry = true;
					}
					catch (System.TimeoutException  e)
					{
						r = "TimeoutException " + e.Message;
						logger.LogMessage(MessageFGA.DEBUG, "Timeout error on Controller Id= " + controller.GetId().ToString() + " " + e.Message, "", "ExecuteAll", null, 8);
						doRetry = true; // we should retry on this one, stream integrity might be compromised
	
					}

					catch (Exception e)
					{
						r = "General error " + e.Message;
						logger.LogMessage(MessageFGA.ERROR, "General error on Controller Id= " + controller.GetId().ToString(), "", "ExecuteAll", e);
						doRetry = true;
					}
					

					// Every caught exception records a failure with its message, then retries only
					// when the operation allows retry and either always retries or the status
					// still permits it. Example: with Retry true and AllwaysRetry false, attempts
					// repeat until ShouldRetry returns false.
					if(doRetry == true)
					{
						op.ControllerC.DeviceStatus.Failure(r as string);
						logger.LogMessage(MessageFGA.DEBUG, "Communication error. Will retry operation: " + op.ToString() + " on " + op.ControllerId.ToString() , "", "ExecuteAll", null, 6);

						doRetry = op.Retry && (op.AllwaysRetry || op.ControllerC.DeviceStatus.ShouldRetry()); // Should we retry?
						if (doRetry) continue;
					}
					

					// An operation that has not marked itself done gets its progress failed with
					// the error text, or with the returned value's text after a success.
					if (!op.IsDone) op.Progress.Fail(r.ToString());
					
					// Cleared only when the loop exits, so during retries it still names the
					// operation's type.
					CurrentExecutingOperationType = null;

					break;
				} while (true);
			}
		}
		public void Dispose()
		{
			// Only sets the flag; the timer is disposed by the next tick of ProcessOperations,
			// which comes only if processing was started.
			Disposed = true;
		}

		public bool IsPingProcessing()
		{
			return isPingProcessing;
		}

		public void PingProcessingStarted()
		{
			isPingProcessing = true;
		}

		public void PingProcessingFinished()
		{
			isPingProcessing = false;
		}
	}
}
