/*
 * Maps many spellings of task state onto five core values, 0 to 4, plus WaitingForChildren as a
 * sixth distinct value.
 */
namespace Fentevo.FentevoLib.Utils
{
    /// <summary>
    /// Pending is zero. Completed, Failed and Canceled follow Active.
    /// </summary>
    public enum TaskProgressStatus
    {
        Pending = 0,
        Active = 1,
        Completed = 2,
        Failed = 3,
        Canceled = 4,
        ABORTED = Canceled,
        ACTIVE = Active,
        COMPLETE = Completed,
        COMPLETED = Completed,
        /// <summary>
        /// COMPLETED and completed differ only in case, yet both are 2, so parsing either, with or
        /// without ignoreCase, gives the value 2.
        /// </summary>
        completed = Completed,
        ERROR = Failed,
        Error = Failed,
        Executing = Active,
        FAILED = Failed,
        Faulted = Failed,
        IN_PROGRESS = Active,
        InProgress = Active,
        inProgress = Active,
        OK = Completed,
        Ongoing = Active,
        PENDING = Pending,
        Processing = Active,
        PROGRESS = Active,
        Queued = Pending,
        Running = Active,
        Started = Active,
        STARTED = Active,
        started = Active,
        Starting = Active,
        stoppedFatalError = Failed,
        Success = Completed,
        /// <summary>
        /// WaitingForChildren is 5, not an alias of Active.
        /// </summary>
        WaitingForChildren = 5,
    }
}
