/*
 * DataContract reply for time-attendance correction calls. It carries the user id, the mail
 * outcome with recipients as one string, days in advance, and lists of users, addressees and
 * corrections.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.TaCorrections;

[DataContract]
public class AddonTaCorrectionsResponse : ServiceResponseBase, IServiceResponse
{
    /// <summary>
    /// Only three codes are defined here, and -7 to -9 mean other things in the permit and presence
    /// responses.
    /// </summary>
    public const int StatusNoAddresseeSelected = -7;
    public const int StatusTaCorrectionAlreadyExists = -8;
    public const int StatusTaCorrectionEventsInUse = -9;

    public AddonTaCorrectionsResponse()
    {
        // The lists start empty, so they serialize as empty arrays. Status and Message are not set
        // here.
        Users = new List<MinimalUser>();
        Addressees = new List<MinimalUser>();
        TaCorrections = new List<TaCorrection>();
    }

    [DataMember]
    public int UserId { get; set; }

    [DataMember]
    public bool SentEmail { get; set; }

    [DataMember]
    public string Recipients { get; set; }

    [DataMember]
    public int DaysInAdvance { get; set; }

    [DataMember]
    public List<MinimalUser> Users { get; set; }

    [DataMember]
    public List<MinimalUser> Addressees { get; set; }

    [DataMember]
    public List<TaCorrection> TaCorrections { get; set; }
}
