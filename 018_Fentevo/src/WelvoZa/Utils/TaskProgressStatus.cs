namespace Fentevo.WelvoZa.Utils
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
    }
}
