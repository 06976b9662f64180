/*
 * Carries the XML body of a statistics request under the jam_tauser_stats_request root: a target
 * user, replacement, third addressee, statistic, period and comment, plus optional list filters
 * and a sort field, all bound by XmlSerializer.
 */
#region Header: file = Services/AddonModules/TAUserStats/AddonTAUserStatsRequest.cs
namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{ 
	using System;
	using System.Xml.Serialization;
	using System.Web;
	using Fentevo.Controllers;
	using Fentevo.Domain;
	using Fentevo.Domain.TA;
	using Fentevo.Rest;
	using Fentevo.Rest.Shared.Requests;
	using OW = Fentevo.FentevoLib;
	using Fentevo.Domain.Base.Extenstions; 
	using Fentevo.FentevoLib.Definitions;  
	
    [XmlRoot("jam_tauser_stats_request")]
    public class AddonTAUserStatsRequest
    {
        public AddonTAUserStatsRequest() 
        {
            // FilterActions starts as an empty list, so a request with no filteraction elements
            // yields an empty list rather than null and callers can enumerate it without a check.
            FilterActions = new System.Collections.Generic.List<Fentevo.Domain.TA.AnnounceStatus>();
        }

		[XmlElement("foruserid")] public int ForUserId { get; set; }
        /// <summary>
        /// An XmlElement with no name uses the property name, so ReplacementUserId,
        /// FilterDepartment, FilterRplUser and OrderBy keep that exact casing, unlike their
        /// lowercase siblings.
        /// </summary>
        [XmlElement]public int ReplacementUserId { get; set; }
		[XmlElement("thirdaddresseeid")] public int ThirdAddresseeId { get; set; }
		[XmlElement("statisticid")] public int StatisticId { get; set; }
		/// <summary>
		/// Omitted non-nullable fields keep their defaults: 0 for ids and DateTime.MinValue for
		/// DateFrom and DateTo.
		/// </summary>
		[XmlElement("datefrom")] public DateTime DateFrom { get; set; }
		[XmlElement("dateto")] public DateTime DateTo { get; set; }
		[XmlElement("comment")] public string Comment { get; set; }
        /// <summary>
        /// Nullable filters stay null when their element is absent, which keeps "no filter" apart
        /// from 0 or MinValue.
        /// </summary>
        [XmlElement("filterid")] public int? FilterId { get; set; }
		[XmlElement("filteruser")] public string FilterUser { get; set; }
		[XmlElement("filterleavedays")] public int FilterLeaveDays { get; set; }
        [XmlElement] public string FilterDepartment { get; set; }
        [XmlElement("filterdaterequested")] public DateTime? FilterDateRequested { get; set; }
		[XmlElement("filterdatefrom")] public DateTime? FilterDateFrom { get; set; }
		[XmlElement("filterdateto")] public DateTime? FilterDateTo { get; set; }
		[XmlElement("filtertype")] public string FilterType { get; set; }
		[XmlElement("filtercomment")] public string FilterComment { get; set; }
		[XmlElement("filternotes")] public string FilterNotes { get; set; }
		/// <summary>
		/// XmlElement on a list binds each repeated filteraction element directly into it, with no
		/// wrapping element.
		/// </summary>
		[XmlElement("filteraction")] public System.Collections.Generic.List<Fentevo.Domain.TA.AnnounceStatus> FilterActions { get; set; }
		[XmlElement("filterpuser")] public string FilterPUser { get; set; }
		[XmlElement("filterrecipients")] public string FilterRecipients { get; set; }
        [XmlElement] public string FilterRplUser { get; set; }
        [XmlElement] public string OrderBy { get; set; }
    }
}
#endregion
