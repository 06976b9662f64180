/*
 * Codes for logged system actions, with explicit values 0 to 12, 17 and 20, plus aliases that
 * reuse earlier codes.
 */
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.FentevoLib.Definitions
{
    public enum SystemTraceAction
    {
        InitialCheck = 0,
        AutoSendTables = 1,
        TACloseDay = 2,
        TACloseNightShift = 3,
        AutoReportGenerate = 4,
        CollectEBols = 5,
        LicenseCheck = 6,
        AutomaticLunchOrdering = 7,
        ReceivedMail = 8,
        SentMail = 9,
        ScaleTrapStateChanged = 10,
        ScaleTrapReset = 11,
        ScaleTrapStateTimeout = 12,
        /// <summary>
        /// Aliases share a value with a main member, so ToString on such a value may return either
        /// name.
        /// </summary>
        AUTOMATIC_LUNCH_ORDERING = AutomaticLunchOrdering,
        EMail = SentMail,
        EMailReceived = ReceivedMail,
        NewDayNWDNoWork = TACloseDay,
        NewDayNWDWork = TACloseNightShift,
        /// <summary>
        /// ScaleTrapError (17) and SystemFailure (20) leave gaps, so casting 13 to 16, 18 or 19
        /// gives a value with no name.
        /// </summary>
        ScaleTrapError = 17,
        ScaleTrapStateSetTo = ScaleTrapStateChanged,
        SendingTables = AutoSendTables,
        SystemFailure = 20,
    }
}
