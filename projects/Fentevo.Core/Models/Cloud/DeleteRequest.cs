/*
 * Request body that identifies a device by a type string and an id, with a list of extension
 * device ids.
 */
namespace Fentevo.Models.Cloud;

using System.Collections.Generic;

public class DeleteRequest
{
	public string DeviceType { get; set; }
	public int DeviceId { get; set; }
	public List<int> ExtensionDevicesId { get; set; }
}
