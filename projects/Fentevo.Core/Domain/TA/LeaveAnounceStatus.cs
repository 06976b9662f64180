namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Negative values are closed outcomes, zero is the initial announced state; numbers are
    /// persisted, so keep them stable.
    /// </summary>
    public enum LeaveAnounceStatus
    {
        /// <summary>
        /// Annonce canceled
        /// </summary>
        Canceled = -2,
        /// <summary>
        /// Rejected leave 
        /// </summary>
        Rejected = -1,
        /// <summary>
        /// Announced leave
        /// </summary>
        Pending = 0,
        /// <summary>
        /// Approved leave
        /// </summary>
        Approved = 1,
        /// <summary>
        /// Pending replacement 
        /// </summary>
        Pending_Replacement = 2,
        /// <summary>
        /// Rejected replacement 
        /// </summary>
        Rejected_Replacement = 3
    }
}
