/*
 * Carries the XML body for acting on one leave announce under the
 * jam_process_leave_announce_request root: the announce id, the status to apply, notes and an
 * optional absence confirmation, plus the same kinds of list filters as the statistics request.
 */
#region Header: file = Services/AddonModules/TAUserStats/AddonsProcessLeaveAnnounceRequest.cs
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
	
    [XmlRoot("jam_process_leave_announce_request")]
    public class AddonsProcessLeaveAnnounceRequest
    {
        public AddonsProcessLeaveAnnounceRequest() 
        {
            // FilterActions starts empty, so a request with no filteraction elements gives an
            // empty list instead of null.
            FilterActions = new System.Collections.Generic.List<Fentevo.Domain.TA.AnnounceStatus>();
        }

		/// <summary>
		/// Because the element has no name, it is written as Confirm; when it is absent the
		/// property stays null, so callers must check it before reading Action.
		/// </summary>
		[XmlElement]
        public AddonAbsenceConfirmation Confirm { get; set; }
        /// <summary>
        /// An omitted leaveannounceid reads as 0, and an omitted action leaves the enum at its zero
        /// value.
        /// </summary>
        [XmlElement("leaveannounceid")] public int LeaveAnnounceId { get; set; }
        [XmlElement("action")] public Fentevo.Domain.TA.AnnounceStatus action { get; set; }
        [XmlElement("notes")] public string Notes { get; set; }
		/// <summary>
		/// Nullable filters stay null when their element is absent, which keeps "no filter" apart
		/// from a real value.
		/// </summary>
		[XmlElement("filterid")] public int? FilterId { get; set; }
		[XmlElement("filteruser")] public string FilterUser { get; set; }
		[XmlElement("filterdaterequested")] public DateTime? FilterDateRequested { get; set; }
		[XmlElement("filterdatefrom")] public DateTime? FilterDateFrom { get; set; }
		[XmlElement("filterdateto")] public DateTime? FilterDateTo { get; set; }
		[XmlElement("filtertype")] public string FilterType { get; set; }
		[XmlElement("filtercomment")] public string FilterComment { get; set; }
		[XmlElement("filternotes")] public string FilterNotes { get; set; }
		[XmlElement("filteraction")] public System.Collections.Generic.List<Fentevo.Domain.TA.AnnounceStatus> FilterActions { get; set; }
		[XmlElement("filterpuser")] public string FilterPUser { get; set; }
		[XmlElement("filterrecipients")] public string FilterRecipients { get; set; }
        [XmlElement]public string FilterRplUser { get; set; }
    }
}
#endregion
