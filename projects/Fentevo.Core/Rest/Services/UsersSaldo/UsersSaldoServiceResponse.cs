/*
 * Defines the XML saldo response, which carries only a status and message.
 */
using System.Xml.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.UsersSaldo
{
	[XmlRoot("userssaldo_response")]
	public class UsersSaldoServiceResponse : ServiceResponseBase, IServiceResponse
	{
		#region Statuses

		/// <summary>
		/// Failure codes -2 to -5. The constructor's default of 0/"Success" stays in place unless a
		/// handler sets one of these.
		/// </summary>
		public const int UnknownUser = -2;		
		public const int InvalidLicense = -3;
		public const int UserDoNotHaveRight = -4;
		public const int MonthAlreadyLocked = -5;

		public UsersSaldoServiceResponse()
		{
			Status = 0;
			Message = "Success";
		}

		#endregion
	}
}
