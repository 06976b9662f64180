/*
 * Serializable reply carrying a list of DeviceStatusView entries plus its own negative status
 * codes; these values differ from the Regions responses, where -3 means regions are disabled.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Places
{
	[DataContract()]
	public class DeviceStatusViewResponse : ServiceResponseBase
	{
		#region Status

		public const int StatusNoLicense = -1;
		public const int StatusInvalidSession = -2;
		public const int StatusInsufficientRights = -3;

		#endregion

		#region Properties

		[DataMember()]
		public List<DeviceStatusView> DeviceStatusViews { get; set; }
		#endregion
	}
}
