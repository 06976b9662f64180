/*
 * DataContract body for a time-attendance correction: ids, start day, status, comment and detail
 * rows. StartDay and Status are ignored on the wire and travel as text under their own names
 * through StartDayJSON and StatusJSON.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain.TA;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections;

[DataContract]
public class AddonTaCorrectionsRequest
{
    [DataMember] public int Id { get; set; }
    [DataMember] public int UserId { get; set; }

    [DataMember] public int? ThirdAddresseeId { get; set; }

    [IgnoreDataMember]
    public DateTime StartDay { get; set; }

    [DataMember(Name = "StartDay")]
    public string StartDayJSON
    {
        // The "s" form is yyyy-MM-ddTHH:mm:ss with no offset, so DateTime.Kind is not carried.
        // Parse reads the text back to the same clock value.
        get => StartDay.ToString("s");
        set => StartDay = DateTime.Parse(value);
    }

    [IgnoreDataMember]
    public AnnounceStatus Status { get; set; }

    [DataMember(Name = "Status")]
    public string StatusJSON
    {
        get => Status.ToString();
        set => Status = (AnnounceStatus)Enum.Parse(typeof(AnnounceStatus), value);
    }

    [DataMember] public string Comment { get; set; }

    [DataMember] public List<TaCorrectionDetail> Details { get; set; }
}
