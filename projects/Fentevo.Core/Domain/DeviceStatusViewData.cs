/*
 * One entry of a device status view, tied back to it by DeviceStatusViewId, with a name, a data
 * type and a data number.
 */
using Fentevo.DomainMapper;

namespace Fentevo.Domain
{
    [DBTable]
    public class DeviceStatusViewData : FentevoObject
    {
        [Property]
        public int DeviceStatusViewId { get; set; }
        [Property]
        public string Name { get; set; }
        [Property]
        public DeviceStatusDataType DataType { get; set; }
        [Property]
        public int DataNumber { get; set; }
    }
}
