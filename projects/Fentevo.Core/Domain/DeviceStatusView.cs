/*
 * Named device status view; its list of data entries has no Property attribute, unlike Name.
 */
using Fentevo.DomainMapper;
using System.Collections.Generic;

namespace Fentevo.Domain
{
    [DBTable]
    public class DeviceStatusView : FentevoObject
    {
        [Property]
        public string Name { get; set; }
        public List<DeviceStatusViewData> DeviceStatusViewDatas { get; set; }
    }
}
