/*
 * Tracks progress as a tree in which each node reports 0 to 100, blending its own progress with
 * that of attached children by integer weight shares. Each report pushes a TaskState through
 * Progress<T> and then re-reports the parent, so totals rise to the root. Children are created
 * only by AttachChildProgress, which takes their share out of the parent's remaining weight.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Fentevo.FentevoLib.Utils
{
    public class TaskState
    {
        public TaskProgressStatus Status { get; set; }
        public int Progress { get; set; }
        public string Message { get; set; }

        public TaskState()
        {
            Status = TaskProgressStatus.Pending;
        }

        public TaskState(TaskProgressStatus status, int progress = 0, string message = null)
        {
            Status = status;
            Progress = progress;
            Message = message;
        }
    }

    public class TaskProgress : Progress<TaskState>, IProgress<TaskState>
    {
        const int Min = 0;
        const int Max = 100;
        /// <summary>
        /// Weights are integers on a 10,000,000 scale, so fractional percentage shares keep their
        /// precision.
        /// </summary>
        const int Factor = Max * 100000;

        TaskProgress ParentProgress;

        int Progress = Min;
        int Weight = Factor;
        /// <summary>
        /// This is the part of Weight left for the task's own progress after children have taken
        /// their shares.
        /// </summary>
        int WeightRemainder = Factor;

        ConcurrentBag<TaskProgress> ChildProgresses = new ConcurrentBag<TaskProgress>();

        public TaskState State = new TaskState();

        public TaskProgress() : base()
        {
        }

        public TaskProgress(Action<TaskState> handler) : base(handler)
        {
        }

        public void Report(int progress, string message = null)
        {
            Report(TaskProgressStatus.Active, progress, message);
        }

        public void Complete(string message = null)
        {
            Report(TaskProgressStatus.Completed, Max, message);
        }

        public void Cancel(string message = null)
        {
            Report(TaskProgressStatus.Canceled, Progress, message);
        }

        public void Fail(string message = null)
        {
            Report(TaskProgressStatus.Failed, Progress, message);
        }

        public void Report(TaskProgressStatus status, int progress, string message)
        {
            if (progress < Min || progress > Max) throw new ArgumentOutOfRangeException(nameof(progress), progress, "Task progress not between " + Min + " and " + Max + "!");
            Progress = progress;
            int totalProgress;
            // For example, with a root Weight of 10,000,000 and a 40 child, the remainder is
            // 6,000,000. Own progress 50 and child progress 100 give (300,000,000 + 400,000,000) /
            // 10,000,000 = 70. Math.Max keeps the reported total from going down. A zero-weight
            // child reports only 0 or 100.
            if (Weight == 0)
                totalProgress = status == TaskProgressStatus.Completed ? Max : Min;
            else
                totalProgress = Math.Max((Progress * WeightRemainder + ChildProgresses.Sum(p => p.State.Progress * p.Weight)) / Weight, State.Progress);
            Report(new TaskState(status, totalProgress, message));
            ParentProgress?.Report();
        }

        void Report()
        {
            Report(State.Status, Progress, State.Message);
        }

        protected void Report(TaskState state)
        {
            State = state;
            ((IProgress<TaskState>)this).Report(state);
        }

        public TaskProgress AttachChildProgress(double weight)
        {
            if (weight < 0.0 || weight > 100.0) throw new ArgumentOutOfRangeException(nameof(weight), weight, "Task progress weight not between " + Min + " and " + Max + "!");
            // The share is taken from this task's Weight, not from Factor, so a 50 child of a 40
            // child gets 2,000,000.
            int childWeight = (int) (weight * Weight / 100.0);
            TaskProgress childProgress = new TaskProgress()
            {
                ParentProgress = this,
                Weight = childWeight,
                WeightRemainder = childWeight
            };
            // The subtraction is atomic, so attaching children at the same time cannot claim the
            // same share. A total above 100 throws.
            int totalWeightRemainder = Interlocked.Add(ref WeightRemainder, -childWeight);
            if (totalWeightRemainder < 0) throw new ArgumentOutOfRangeException(nameof(weight), weight, "Task progress total over " + Max + "!");
            ChildProgresses.Add(childProgress);
            return childProgress;
        }
    }
}
