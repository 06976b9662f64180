/*
 * Plain data shapes for vehicle groups: a date range, a request with an id and name, and a
 * serializable response carrying an id and a list of groups.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;

namespace Fentevo.Rest.Shared.TravelOrders
{
    public class DatePeriod
    {
        public DateTime Start { get; set; }
        public DateTime End { get; set; }
    }
    public class VehicleGroupsServiceRequest
    {
        public VehicleGroupsServiceRequest() { }
        public int Id { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// Under data contract serialization, only members of this class marked DataMember are written
    /// out.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public class VehicleGroupsServiceResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase, Fentevo.Rest.Shared.Responses.IServiceResponse
    {
        /// <summary>
        /// New responses start as status 0 with message "Success" until other code changes them.
        /// </summary>
        public VehicleGroupsServiceResponse()
        {
            Status = 0;
            Message = "Success";
        }
        [System.Runtime.Serialization.DataMember]
        public int Id { get; set; }
        [System.Runtime.Serialization.DataMember]
        public List<VehicleGroup> VehicleGroups { get; set; }
    }
}
