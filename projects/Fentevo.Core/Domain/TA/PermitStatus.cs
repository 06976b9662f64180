namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Same numbering as the leave statuses without the replacement states; keep values stable.
    /// </summary>
    public enum PermitStatus
    {
        /// <summary>
        /// Permit canceled
        /// </summary>
        Canceled = -2,
        /// <summary>
        /// Rejected permit 
        /// </summary>
        Rejected = -1,
        /// <summary>
        /// Announced permit
        /// </summary>
        Pending = 0,
        /// <summary>
        /// Approved permit
        /// </summary>
        Approved = 1
    }
}
