using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Managers
{
    /// <summary>
    /// Manages a set of BackgroundTasks
    /// </summary>
    public class BackgroundTaskManager
    {
        static ConcurrentDictionary<int, BackgroundTask> Tasks = new ConcurrentDictionary<int, BackgroundTask>();

        /// <summary>
        /// Starts the given background task
        /// </summary>
        public static void AddTask(BackgroundTask task)
        {
            // Duplicate ids are rejected before Start, so a refused task is never started.
            if (!Tasks.TryAdd(task.Id, task))
                throw new InvalidOperationException("Cannot add task multiple times!");

            task.Start();
        }

        /// <summary>
        /// Removes completed tasks
        /// </summary>
        public static void RemoveCompletedTasks()
        {
            // Values returns a snapshot, so removing entries inside this loop is allowed.
            foreach (var task in Tasks.Values.Where(t => t.IsCompleted))
            {
                Tasks.TryRemove(task.Id, out var t);
            }
        }

        /// <summary>
        /// Gets current tasks collection
        /// </summary>
        public static List<BackgroundTask> GetTasks()
        {
            // The caller gets its own list; changing it leaves the registry untouched.
            var list = Tasks.Values.ToList();
            return list;
        }

        /// <summary>
        /// The current tasks as reports (the form the desktop tools read): a pending task is
        /// Waiting, an active one or one waiting for its child tasks Working.
        /// </summary>
        public static List<BackgroundTaskReport> GetTaskReports()
        {
            return GetTasks().Select(t => new BackgroundTaskReport
            {
                Id = t.Id,
                User = t.OwnerName,
                Name = t.Name,
                Message = t.Message,
                TypeName = t.TypeName,
                TaskStatus = t.Status switch
                {
                    TaskProgressStatus.Pending => BackgroundTaskReport.Status.Waiting,
                    TaskProgressStatus.Active => BackgroundTaskReport.Status.Working,
                    TaskProgressStatus.WaitingForChildren => BackgroundTaskReport.Status.Working,
                    TaskProgressStatus.Completed => BackgroundTaskReport.Status.Completed,
                    TaskProgressStatus.Canceled => BackgroundTaskReport.Status.Canceled,
                    _ => BackgroundTaskReport.Status.Failed,
                },
            }).ToList();
        }

        /// <summary>
        /// Cancels the given task
        /// </summary>
        public static void CancelTask(int id)
        {
            // An unknown id is ignored.
            if (Tasks.TryGetValue(id, out var task))
                task.Cancel();
        }

        /// <summary>
        /// Shuts down the service
        /// </summary>
        public static void Shutdown()
        {
            foreach (var task in Tasks.Values.Where(t => !t.IsCompleted))
                task.Cancel();

            // Only tasks already reporting IsCompleted are dropped here.
            RemoveCompletedTasks();
        }

    }
}
