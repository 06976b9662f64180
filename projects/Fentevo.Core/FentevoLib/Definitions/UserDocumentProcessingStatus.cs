/*
 * Numbers the processing outcomes of a user document from 0 to 26; 12, 13 and 24 have no member,
 * and three names are aliases.
 */
namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Pending is zero, so a record with no processing yet reads as pending.
    /// </summary>
    public enum UserDocumentProcessingStatus
    {
        Pending = 0,
        System = 1,
        UserIgnored=2,
        Error=3,
        Warning=4,
        UserConfirmed=5,
        Accepted = 6,
        DONE = 7,
        ErrorHelped = 8,
        Finished = 9,
        FOR_US_RECHECK = 10,
        ForUserNotLoaded = 11,
        ManuallyCanceled = UserIgnored,
        ManuallyProcessed = UserConfirmed,
        NightShift = 14,
        NOT_CORRECT = 15,
        NOT_FOR_US = 16,
        NOT_FOR_US_AUTHOR = 17,
        NotAssigned = 18,
        NotSet = 19,
        Processed = 20,
        ProcessedWithException = 21,
        Sent = 22,
        SentSuccessful = 23,
        /// <summary>
        /// SystemProcessed is 1, the same as System, while Processed is the separate value 20, so
        /// the two do not match.
        /// </summary>
        SystemProcessed = System,
        UNKNOWN = 25,
        UserNotLoaded = 26,
    }
}
