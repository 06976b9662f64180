/*
 * Reply for overtime announce calls, adding announces, keypad buttons, the mail outcome, a cancel
 * option and a recipient to ServiceResponseBase's Status and Message, with constants naming its
 * Status codes. It has no XML attributes, so an XmlSerializer would use the class and property
 * names as they stand.
 */
using System.Collections.Generic;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.AddonModules.Permits;

public class OvertimeAnnounceResponse : ServiceResponseBase, IServiceResponse
{
    public const int StatusUserNotManager = -2;
    public const int StatusInvalidProcessingAction = -3;
    public const int StatusInvalidModuleLicense = -4;
    public const int StatusInvalidOvertimeAnnounceId = -5;
    public const int StatusInvalidOvertimeAnnouncePeriod = -6;
    public const int StatusAlreadyProcessed = -7;
    public const int StatusInvalidKeyCode = -8;
    public const int StatusUserNotExist = -9;
    public const int StatusInvalidPeriod = -10;
    /// <summary>
    /// Both -11 and -13 name a locked period, one of them tied to the user. In
    /// AddonPermitsAnnounceResponse, -11 means something else.
    /// </summary>
    public const int StatusUserPeriodIsLocked = -11;
    public const int StatusNoAddresseeSelected = -12;
    public const int StatusPeriodIsLocked = -13;

    public OvertimeAnnounceResponse()
    {
        Status = 0;
        Message = "Success";
    }

    public List<OvertimeAnnounce> OvertimeAnnounces { get; set; }

    public List<KeypadButton> Buttons { get; set; }

    public int UserId { get; set; }
    public int DaysInAdvance { get; set; }
    public bool SentEmail { get; set; }
    public bool CanCancelApprovedRequests { get; set; }
    public string Recipient { get; set; }
}
