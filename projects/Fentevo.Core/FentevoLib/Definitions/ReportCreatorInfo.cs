/*
 * Carries read-only facts about who creates a report, fixed at construction by three constructors
 * that chain into the full one.
 */
namespace Fentevo.FentevoLib.Definitions
{
    public class ReportCreatorInfo
    {
        public readonly string Language;
        public readonly string LastAndFirstName;
        public readonly string DirectoryName;
        public readonly bool ShowOnReports;
        public readonly bool ServerGenerated;

        /// <summary>
        /// Language only: no name or directory, not shown on reports, and marked as server
        /// generated.
        /// </summary>
        public ReportCreatorInfo(string language) : this(language, null, null, false, true)
        {
        }

        /// <summary>
        /// Language and directory: no name, not shown on reports, and not server generated.
        /// </summary>
        public ReportCreatorInfo(string language, string directoryName) : this(language, null, directoryName, false, false)
        {
        }

        public ReportCreatorInfo(string language, string lastAndFirstName, string directoryName, bool showOnReports, bool serverGenerated)
        {
            Language = language;
            LastAndFirstName = lastAndFirstName;
            DirectoryName = directoryName;
            ShowOnReports = showOnReports;
            ServerGenerated = serverGenerated;
        }
    }
}
