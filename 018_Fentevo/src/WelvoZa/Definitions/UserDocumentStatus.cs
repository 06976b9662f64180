namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Added is zero, so a newly created document starts as Added by default.
    /// </summary>
    public enum UserDocumentStatus
    {
        Added = 0,
        Completed = 1,
        Rejected = 2,
        Error = 3,
        Processing = 4,
        Accepted = 5,
        AcceptedWithCorrection = 6,
        Active = 7,
        Approved = 8,
        Canceled = 9,
        Cancelled = Canceled,
        Closed = 11,
        InExceptionHandling = 12,
        Initial = 13,
        InProcess = 14,
        NeedsProcessing = 15,
        NEW = 16,
        None = 17,
        OBDELAN = 18,
        PREKLICAN = 19,
        Processed = 20,
        Storn = 21,
        V_OBDELAVI = 22,
    }
}
