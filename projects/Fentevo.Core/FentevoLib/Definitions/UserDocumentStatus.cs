/*
 * Document states with values 0 to 8, 11, 12 and 15, and many aliases that share those values,
 * some of them chained.
 */
namespace Fentevo.FentevoLib.Definitions
{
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
        Canceled = Rejected,
        /// <summary>
        /// Cancelled aliases Canceled, which in turn aliases Rejected, so all three equal 2.
        /// </summary>
        Cancelled = Canceled,
        Closed = 11,
        InExceptionHandling = 12,
        Initial = Added,
        InProcess = Processing,
        NeedsProcessing = 15,
        NEW = Added,
        None = Added,
        OBDELAN = Completed,
        PREKLICAN = Canceled,
        Processed = Completed,
        Storn = Canceled,
        V_OBDELAVI = Processing,
    }
}
