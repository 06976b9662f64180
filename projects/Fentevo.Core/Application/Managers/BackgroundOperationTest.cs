/*
 * Counts from 0 to 100 with a one-second pause per step, reporting percent progress through a
 * registered background task. At count 30 it creates a new instance, which registers its own task
 * and repeats the pattern.
 */
using System;

namespace Fentevo.Application.Managers
{
    public class BackgroundOperationTest
    {
        public BackgroundTask ParentTask;
        BackgroundOperationTest ChildTask;

        int Count = 0;
        int Amount = 100;

        public BackgroundOperationTest()
        {
            ParentTask = new BackgroundTask(BackgroundTaskFunction, null, "Test task", this);
            ParentTask.Progress.Report(0, "Waiting for start...");

            BackgroundTaskManager.AddTask(ParentTask);
        }

        public async System.Threading.Tasks.Task BackgroundTaskFunction(BackgroundTask task)
        {
            // Because of the inclusive bound, there are 101 reports, and the last one shows 100%.
            while(Count <= Amount)
            {
                // Integer arithmetic: Count 30 with Amount 100 reports 30.
                ParentTask.Progress.Report(100 * Count / Amount, "My count is " + Count + ". " + (Amount - Count) + " to go...");
                await System.Threading.Tasks.Task.Delay(1000).ConfigureAwait(false);

                ++Count;
                // This runs once per instance because Count only increases.
                if (Count == 30)
                {
                    ParentTask.Progress.Report(100 * Count / Amount, "Starting a new child task!");
                    ChildTask = new BackgroundOperationTest();
                }
            }
        }
    }
}
