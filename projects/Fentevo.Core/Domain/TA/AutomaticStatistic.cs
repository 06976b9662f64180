using System;
using System.Xml.Serialization;
using Fentevo.DomainMapper;


namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Automatic statistic assigned to a user for a date range; records carry only the statistic id
    /// and the period, with no approval workflow.
    /// </summary>
    [XmlRoot()]
    [DBTable()]
    public class AutomaticStatistic
    {
        /// <summary>
        /// Id. 
        /// </summary>
        [XmlAttribute]
        [PrimaryKey()]
        public int Id { get; set; }
        /// <summary>
        /// User id (for whom the pre-announce is).
        /// </summary>
        [XmlAttribute]
        [Property(Index = "IX_AutoStat_UserId")]
        public int UserId { get; set; }
        /// <summary>
        /// User's stay beginning.
        /// </summary>
        [XmlAttribute]
        [Property(Index = "IX_AutoStat_fromDate")]
        public DateTime fromDate { get; set; }
        /// <summary>
        /// User's stay ending,
        /// </summary>
        [XmlAttribute]
        [Property(Index = "IX_AutoStat_toDate")]
        public DateTime toDate { get; set; }
        /// <summary>
        /// Id for Statistic when user stays.
        /// </summary>
        [XmlAttribute]
        [Property()]
        public int StatId { get; set; }
        /// <summary>
        /// true if the pre-announce should be not taken into account (over-trained, etc.). Otherwise false.
        /// </summary>
        [XmlAttribute()]
        [Property()]
        public bool IgnoreInTA { get; set; }

        /// <summary>
        /// Constructor. Needed for (de)serialization only.
        /// </summary>
        public AutomaticStatistic() { }
    }
}
