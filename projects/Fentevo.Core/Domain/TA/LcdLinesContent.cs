using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System.Collections.Generic;

namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Represents LCD lines content binded to device and intervals (DomainMapper object).
    /// </summary>
    [DBTable()]
    public class LcdLinesContent : FentevoObject
    {
        /// <summary>
        /// Display name of the LCD content set.
        /// </summary>
        [Property()]
        public string Name { get; set; }

        /// <summary>
        /// LcdLinesContentData - items of LCD lines content for each interval (defined in the content).
        /// </summary>
        public List<LcdLinesContentData> LinesData { get; set; }
    }


    /// <summary>
    /// Represents a LCD lines content for a defined interval (DomainMapper object).
    /// </summary>
    [DBTable()]
    public class LcdLinesContentData : FentevoObject
    {
        /// <summary>
        ///  Id of parent LcdLinesContent
        /// </summary>
        [Property()]
        public int LcdLinesContentId { get; set; }

        /// <summary>
        ///  LCD content interval (intervals are defined in a user hardware preset that uses this LCD line content)
        /// </summary>
        [Property()]
        public LcdLineContentInterval ForInterval { get; set; }

        /// <summary>
        /// LCD's line number. 
        /// </summary>
        [Property()]
        public int LineNumber { get; set; }

        /// <summary>
        /// LcdLineContent - type of LCD text.
        /// <remarks>LcdLineContent.TextInLine - text defined in the ListData paramter.</remarks>
        /// </summary>
        [Property()]
        public LcdLineContent Content { get; set; }
    }
}
