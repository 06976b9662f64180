using Fentevo.FentevoLib.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Represents an asynchronous background task with progress tracking and lifecycle control.
    /// </summary>
    public class BackgroundTask
    {
        /// <summary>
        /// Unique identifier assigned to the task.
        /// </summary>
        public int Id;

        /// <summary>
        /// Optional state object associated with the task.
        /// </summary>
        public readonly object State;

        /// <summary>
        /// Name describing the task.
        /// </summary>
        public string Name;

        /// <summary>
        /// Owner object that initiated the task.
        /// </summary>
        public readonly object Owner;

        /// <summary>
        /// Progress reporting mechanism for task state updates.
        /// </summary>
        public readonly TaskProgress Progress;

        /// <summary>
        /// Gets the current progress message.
        /// </summary>
        public string Message
        {
            get { return Progress.State.Message; }
            set { }
        }

        /// <summary>
        /// Gets the current status based on the underlying task state.
        /// </summary>
        public TaskProgressStatus Status
        {
            get
            {
                TaskProgressStatus status;
                // A canceled or faulted run always overrides whatever the progress state reports.
                switch (InternalTask?.Status)
                {
                    case TaskStatus.Canceled:
                        status = TaskProgressStatus.Canceled;
                        break;
                    case TaskStatus.Faulted:
                        status = TaskProgressStatus.Faulted;
                        break;
                    default:
                        if (Progress.State.Status != TaskProgressStatus.WaitingForChildren)
                        {
                            status = Progress.State.Status;
                        }
                        else
                        {
                            // Returns the first non-waiting child by enum order, so the
                            // lowest-valued child status stands for the parent; if there are no
                            // children or all wait, the parent stays WaitingForChildren.
                            foreach (BackgroundTask task in ChildTasks.Where(t => t.Status != TaskProgressStatus.WaitingForChildren).OrderBy(t => t.Status))
                            {
                                status = task.Status;
                                return status;
                            }
                            status = TaskProgressStatus.WaitingForChildren;
                        }
                        break;
                }
                return status;
            }
            set { }
        }

        /// <summary>
        /// Gets the type name of the state object.
        /// </summary>
        public string TypeName
        {
            get { return State?.GetType()?.Name; }
            set { }
        }

        /// <summary>
        /// Gets the current progress percentage.
        /// </summary>
        public int ProgressValue
        {
            get { return Progress.State.Progress; }
            set { }
        }

        /// <summary>
        /// Gets the type name of the owner object.
        /// </summary>
        public string OwnerType
        {
            get { return Owner?.GetType()?.Name; }
            set { }
        }

        /// <summary>
        /// Gets the string representation of the owner object.
        /// </summary>
        public string OwnerName
        {
            get { return Owner?.ToString(); }
            set { }
        }

        /// <summary>
        /// Gets a value indicating whether the task has completed.
        /// </summary>
        public bool IsCompleted
        {
            get { return InternalTask?.IsCompleted ?? false; }
        }

        /// <summary>
        /// Gets a value indicating whether the task was canceled.
        /// </summary>
        public bool IsCanceled
        {
            get { return InternalTask?.IsCanceled ?? false; }
        }

        /// <summary>
        /// Gets a value indicating whether the task faulted.
        /// </summary>
        public bool IsFaulted
        {
            get { return InternalTask?.IsFaulted ?? false; }
        }

        /// <summary>
        /// Gets a value indicating whether the task has finished, either through completion, cancellation, or failure.
        /// </summary>
        public bool IsDone
        {
            get { return IsCompleted || IsCanceled || IsFaulted; }
        }

        /// <summary>
        /// Converts the task to a lightweight info model.
        /// </summary>
        /// <returns>A task information representation.</returns>
        public Models.BackgroundTaskInfo ToBackgroundTaskInfo()
        {
            // Child infos are built recursively, so the whole subtree is copied.
            return new Models.BackgroundTaskInfo
            {
                Id = Id,
                Name = Name,
                Message = Message,
                Status = Status,
                TypeName = TypeName,
                ProgressValue = ProgressValue,
                OwnerType = OwnerType,
                OwnerName = OwnerName,
                ChildTasks = ChildTasks.Select(bt => bt.ToBackgroundTaskInfo()).ToList()
            };
        }

        /// <summary>
        /// List of child tasks executed as part of this task.
        /// </summary>
        public readonly List<BackgroundTask> ChildTasks = [];

        /// <summary>
        /// Creates a background task wrapper without an action.
        /// </summary>
        public BackgroundTask()
        {
            // A task with no action counts as completed, and Wait returns immediately.
            InternalTask = Task.CompletedTask;
        }

        /// <summary>
        /// Creates a background task wrapper with an owner.
        /// </summary>
        /// <param name="owner">Owner of the task.</param>
        public BackgroundTask(object owner) : this()
        {
            Owner = owner;
        }

        /// <summary>
        /// Creates a task that is not yet started.
        /// </summary>
        /// <param name="action">Task action delegate.</param>
        /// <param name="state">Task state object.</param>
        /// <param name="name">Task name.</param>
        /// <param name="owner">Task owner.</param>
        public BackgroundTask(Func<BackgroundTask, Task> action, object state, string name, object owner) : this(action, state, name, owner, new CancellationTokenSource(), new TaskProgress())
        {

        }

        private BackgroundTask(Func<BackgroundTask, Task> action, object state, string name, object owner, CancellationTokenSource cancellationTokenSource, TaskProgress progress) : this(owner)
        {
            // Interlocked gives unique ids under concurrent construction; the first id is 1.
            Id = Interlocked.Increment(ref IncrementTaskId);
            Action = action;
            State = state;
            Name = name;
            CancellationTokenSource = cancellationTokenSource;
            Progress = progress;

            // Every progress change, including child progress, pushes a full report of this task
            // to the session.
            Progress.ProgressChanged += ProgressChanged;
        }

        private void ProgressChanged(object sender, TaskState state)
        {
            SessionManager.SetBackgroundTaskReport(this);
        }

        /// <summary>
        /// Internal task wrapper representing the running action.
        /// </summary>
        private Task InternalTask;

        /// <summary>
        /// Executes the task action and waits for child tasks.
        /// </summary>
        private async Task Run()
        {
            await Action(this);
            // Children are awaited only after the action returns, so children attached while the
            // action runs are included. A child attached after this point is not awaited.
            await Task.WhenAll(ChildTasks.Select(t => t.Wait()));
        }

        static int IncrementTaskId;
        readonly Func<BackgroundTask, Task> Action;
        readonly CancellationTokenSource CancellationTokenSource;

        /// <summary>
        /// Attaches a child task that shares the parent's cancellation and contributes to its progress.
        /// </summary>
        /// <param name="action">The action delegate for the child task.</param>
        /// <param name="state">State object for the child task.</param>
        /// <param name="name">Name of the child task.</param>
        /// <param name="weight">Progress weight of the child task (none by default: a child that only reports a failure).</param>
        /// <returns>The newly attached child.</returns>
        public BackgroundTask AttachChildTask(Func<BackgroundTask, Task> action, object state, string name, double weight = 0)
        {
            // The child shares the parent's CancellationTokenSource, so cancelling any child also
            // cancels the parent and every sibling. Its progress feeds the parent's with the given
            // weight.
            BackgroundTask task = new BackgroundTask(action, state, name, Owner, CancellationTokenSource, Progress.AttachChildProgress(weight));
            // The child is not started here; until Start is called its Wait returns at once
            // because its InternalTask is already completed.
            ChildTasks.Add(task);
            return task;
        }

        /// <summary>
        /// Starts the background task execution.
        /// </summary>
        /// <returns>The current instance for chaining.</returns>
        public BackgroundTask Start()
        {
            // Start returns before the action finishes. An OperationCanceledException from the
            // action leaves the task Canceled rather than Faulted.
            InternalTask = Task.Run(Run);
            // Runs after completion, cancellation or fault alike, so the progress state always
            // reaches a final value.
            InternalTask.ContinueWith(ReportStatus);

            return this;
        }

        /// <summary>
        /// Reports task status changes to progress listeners.
        /// </summary>
        private void ReportStatus(Task task)
        {
            switch (Status)
            {
                case TaskProgressStatus.Faulted:
                    // The check keeps a failure the action already reported from being overwritten
                    // or reported twice.
                    if (Progress.State.Status != TaskProgressStatus.Faulted)
                    {
                        // GetBaseException gives the innermost error's message instead of the
                        // AggregateException wrapper's.
                        Progress.Fail(task.Exception?.GetBaseException().Message);
                    }
                    break;
                case TaskProgressStatus.Canceled:
                    if (Progress.State.Status != TaskProgressStatus.Canceled)
                    {
                        Progress.Cancel();
                    }
                    break;
                default:
                    // Progress left WaitingForChildren is not marked complete here.
                    if (Progress.State.Status != TaskProgressStatus.WaitingForChildren)
                    {
                        Progress.Complete();
                    }
                    break;
            }
        }

        /// <summary>
        /// Cancels the task execution.
        /// </summary>
        public void Cancel()
        {
            // This only signals the shared token; the running action stops only where it observes
            // that token.
            CancellationTokenSource.Cancel();
        }

        /// <summary>
        /// Waits until the task completes.
        /// </summary>
        /// <returns>Task wait operation.</returns>
        public async Task Wait()
        {
            await InternalTask;
        }

        /// <summary>
        /// Returns a textual description of the current task.
        /// </summary>
        /// <returns>String representation.</returns>
        public override string ToString()
        {
            return $"{Name} [{Id}] {Status} ({ProgressValue}) : {Message}";
        }

        /// <summary>
        /// Executes a PelmeRia operation asynchronously and registers it for processing.
        /// </summary>
        /// <param name="task">Background task wrapper.</param>
        /// <returns>Task completion.</returns>
        public static async Task PelmeRiaOperationAction(BackgroundTask task)
        {
            // State must be a FentevoOperationBase, or the cast throws and the task faults.
            PelmeRia.Manager.FentevoOperationBase operation = (PelmeRia.Manager.FentevoOperationBase)task.State;
            // Set before the operation is queued so its reports go into this task's progress.
            operation.Progress = task.Progress;

            // If the operation is not accepted, the action returns at once and the task completes
            // without waiting.
            if (HardwareManager.Instance.FENVIRO.AddOperation(operation.ControllerId, operation))
            {
                // Passing the token lets Cancel end the wait.
                await operation.Wait(task.CancellationTokenSource.Token);
            }
        }
    }
}
