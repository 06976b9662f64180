/*
 * DataContract reply for presence announce calls. Only members marked DataMember go on the wire:
 * the user id, mail outcome, days in advance, and lists of users, addressees, announces and
 * statistics.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.PresenceAnnounces;

[DataContract]
public class AddonPresenceAnnounceResponse : ServiceResponseBase, IServiceResponse
{
    /// <summary>
    /// Positive codes 1 and 2 sit beside the negative ones, so a nonzero Status is not always
    /// negative. The numbering also differs from the permit and overtime responses: -7 here is
    /// not-a-manager, while there it is -2.
    /// </summary>
    public const int StatusConfirmation = 1;
    public const int StatusLunchesInPeriod = 2;
    public const int StatusInvalidModuleLicense = -4;
    public const int StatusInvalidPresenceAnnounceId = -5;
    public const int StatusUserNotExist = -6;
    public const int StatusUserNotManager = -7;
    public const int StatusNoAddresseeSelected = -8;
    public const int StatusUserNotThirdAddressee = -9;
    public const int StatusInvalidStatistic = -10;
    public const int StatusInvalidPresencePeriod = -11;
    public const int StatusDailyStatAlreadyPresent = -12;
    public const int StatusInvalidProcessingAction = -13;
    public const int StatusAlreadyProcessed = -14;

    /// <summary>
    /// All four lists start empty, so they serialize as empty arrays rather than null. Unlike the
    /// permit response, Status and Message are not set here.
    /// </summary>
    public AddonPresenceAnnounceResponse()
    {
        PresenceUsers = new List<MinimalUser>();
        PresenceAnnounceAddressees = new List<MinimalUser>();
        PresenceAnnounces = new List<PresenceAnnounce>();
        Statistics = new List<Statistic>();
    }

    [DataMember]
    public int UserId { get; set; }

    [DataMember]
    public bool SentEmail { get; set; }

    [DataMember]
    public string Recipient { get; set; }

    [DataMember]
    public int DaysInAdvance { get; set; }

    [DataMember]
    public List<MinimalUser> PresenceUsers { get; set; }

    [DataMember]
    public List<MinimalUser> PresenceAnnounceAddressees { get; set; }

    [DataMember]
    public List<PresenceAnnounce> PresenceAnnounces { get; set; }

    [DataMember]
    public List<Statistic> Statistics { get; set; }
}
