/*
 * Serializable request body that carries a single DeviceStatusView to a Places service.
 */
using System.Runtime.Serialization;
using Fentevo.Domain;

namespace Fentevo.Rest.Services.Places
{
	[DataContract()]
	public class DeviceStatusViewRequest
	{
		#region Properties

		[DataMember()]
		public DeviceStatusView DeviceStatusView { get; set; }
		#endregion
	}
}
