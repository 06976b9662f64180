/*
 * Gives each kind of service trace record a number, with several member names sharing one value so
 * that different spellings map to the same kind.
 */
namespace Fentevo.FentevoLib.Definitions
{
    /// <summary>
    /// Vrsta evidence za servisno tabelo
    /// </summary>
    public enum ServiceTraceTypes
    {
        /// <summary>
        /// Glavna tabela
        /// </summary>
        Master = 0,

        /// <summary>
        /// Detajlna tabela
        /// </summary>
        Detail = 1,
        AccessTime = 2,
        AfterProcessing = 3,
        Change = 4,
        Content = 5,
        Debug = 6,
        /// <summary>
        /// Detail, DETAIL, SubTrace, TAChild and ThreadChildOrWorker all equal 1, so turning 1 back
        /// into a name may give any of them; compare values, not names.
        /// </summary>
        DETAIL = Detail,
        Diffs = 7,
        Duration = 8,
        Employees = 9,
        Error = 10,
        EVEM = 11,
        EventsEditorAddNewWorktime = 12,
        FAILED = 13,
        GENERAL = 14,
        General = GENERAL,
        HistoryLog = 15,
        Info = 16,
        Information = 17,
        LogUserId = 18,
        LongTerm = 19,
        MainServiceCall = Master,
        MASTER = Master,
        NDMWS = 21,
        None = 22,
        Normal = 23,
        NoTrace = 24,
        NotSet = 25,
        ObjectRelated = 26,
        Ok = 27,
        PASSED = 28,
        Planned = 29,
        ReadOnly = 30,
        Record = 31,
        Rest = 32,
        ServiceInternal = 33,
        ServiceTraceTypeObjectId = 34,
        SRTTTA = 35,
        /// <summary>
        /// sttNormal is 36 and Normal is 23, separate values, as are Info (16) and Information
        /// (17), so code testing one of each pair does not match the other.
        /// </summary>
        sttNormal = 36,
        SubTable = 37,
        SubTrace = Detail,
        Summary = Master,
        TA = 40,
        TA_TRACES = 41,
        TAChild = Detail,
        ThreadChildOrWorker = Detail,
        ToServer = 44,
        TraceAcc = 45,
        TraceTypeInformation = 46,
        USER_LOCATION = 47,
        VERBOSE = 48,
        WebTrace = 49,
        TA_MANUAL_MESSAGE = 50,
        TA_AUTOMATIC_MESSAGE = 51,
    }
}
