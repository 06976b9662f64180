#region Header: file = Services/AddonModules/TAUserStats/AddonLeaveAnnounceResponse.cs
namespace Fentevo.Rest.Services.AddonModules.TAUserStats
{ 
	using System.Xml.Serialization;
	using System.Collections.Generic;
	using Fentevo.Domain.TA;
	using Fentevo.Models;
	using Fentevo.Domain;
	using Fentevo.Rest.Shared.Responses;
	using OW = Fentevo.FentevoLib;
	
	/// <summary>
    /// Response containing requested leave announce.
    /// </summary>
    [XmlRoot("jam_leave_anonuce_response")]
    public class AddonLeaveAnnounceResponse : ServiceResponseBase, IServiceResponse
    {
        #region Status constants

        /// <summary>
        /// Status receieved when requesting stats and found more than N lunches in a month period using multiselection strategy.
        /// </summary>
        public const int StatusLunchesInPeriod = 2;//N lunches in same month are present!! (overtime settings)

        /// <summary>
        /// Status receieved when requesting stats which needs user confirmation to proceed.
        /// </summary>
        public const int StatusConfirmation = 1;//Overtime records for this month, do you want to replace?
        /// <summary>
        /// Status receieved when request processed successfully.
        /// </summary>
        public const int StatusSuccess = 0;
        /// <summary>
        /// Status receieved when invalid session ID provided.
        /// </summary>
        public const int StatusInvalidSession = -1;
        /// <summary>
        /// Status receieved when user attempting to process leave announce who is not its manager.
        /// </summary>
        public const int StatusUserNotManager = -2;
        /// <summary>
        /// Status receieved when user attempting to process leave with invalid action.
        /// </summary>
        public const int StatusInvalidProcessingAction = -3;
        /// <summary>
        /// Status receieved when invalid JAM Add-on license found.
        /// </summary>
        public const int StatusInvalidModuleLicense = -4;
        /// <summary>
        /// Status receieved when leaveannounce id supplied is invalid.
        /// </summary>
        public const int StatusInvalidAnnounceId = -5;
        /// <summary>
        /// Status receieved when leaveannounce has invalid period.
        /// </summary>
        public const int StatusInvalidLeavePeriod = -6;
        /// <summary>
        /// Status receieved when leaveannounce is already processed.
        /// </summary>
        public const int StatusAlreadyProcessed = -7;
        /// <summary>
        /// Status receieved when invalid statistic was receieved.
        /// </summary>
        public const int StatusInvalidStatistic = -8;
        /// <summary>
        /// Status receieved when userid is invalid.
        /// </summary>
        public const int StatusUserNotExist = -9;
        /// <summary>
        /// Status receieved when range of dates given is Invalid.
        /// </summary>
        public const int StatusInvalidPeriod = -10;
        /// <summary>
        /// Status receieved when third addressee is not user's manager.
        /// </summary>
        public const int StatusUserNotThirdAddressee = -11;
        /// <summary>
        /// Status receieved when no addressee was selected to be notified.
        /// </summary>
        public const int StatusNoAddresseeSelected = -12;
        /// <summary>
        /// Status receieved when absence is already present for selected days.
        /// </summary>
        public const int StatusAbsenceStatAlreadyPresent = -13;
        /// <summary>
        /// Status receieved when there's not enough leave.
        /// </summary>
        public const int StatusNotEnoughLeave = -14;
        /// <summary>
        /// Status receieved when there's not enough leave days in old period.
        /// </summary>
        public const int StatusNotEnoughOldLeave = -14;
        /// <summary>
        /// Status receieved when there's replacement input required.
        /// </summary>
        public const int StatusReplacementNotGiven = -15;
        /// <summary>
        /// Status receieved when user supplied is not any replacement in any time scope.
        /// </summary>
        public const int StatusUserNotReplacement = -16;
        #endregion
        /// <summary>
        /// Every response starts as success. A handler must set both Status and Message on failure.
        /// Positive codes ask the caller to confirm, zero means done, and negative codes are
        /// errors.
        /// </summary>
        public AddonLeaveAnnounceResponse() 
		{
			Status = StatusSuccess;
			Message = "Success";
		}

		/// <summary>
		/// None of the lists is created here, so they stay null unless the handler fills them, and
		/// XmlSerializer then omits that array element entirely.
		/// </summary>
		[XmlArray("leaveannounces")]
        public List<LeaveAnnounce> LeaveAnnounces { get; set; }
		[XmlArray("leaveusers")]
        public List<LeaveUser> LeaveUsers { get; set; }
		[XmlArray("leaveaddressees")]
        public List<LeaveAddressee> LeaveAddressees { get; set; }
        /// <summary>
        /// With no name given, the array element is "LeaveReplacement" and its items keep the
        /// LeaveAddressee element name.
        /// </summary>
        [XmlArray]
        public List<LeaveAddressee> LeaveReplacement { get; set; }
		[XmlArray("statistics")]
        public List<Statistic> Statistics { get; set; }
		/// <summary>
		/// UserId and DaysInAdvance are plain ints, so they are always written, as 0 when never
		/// set.
		/// </summary>
		[XmlElement("userid")]
        public int UserId { get; set; }
		[XmlElement("daysinadvance")]
        public int DaysInAdvance { get; set; }
		[XmlElement("sentemail")]
        public bool SentEmail { get; set; }
		[XmlElement("recipient")]
        public string Recipient { get; set; }
        /// <summary>
        /// Element name is "ReplacementRequired"; it defaults to false and is always written.
        /// </summary>
        [XmlElement]
        public bool ReplacementRequired { get; set; }
    }
} 
#endregion
