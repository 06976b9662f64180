/*
 * Reply listing employees; it starts as a success with an empty list, which a handler fills with
 * Employee items.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Shared.TravelOrders
{
    [DataContract]
    public class EmployeesResponse : ServiceResponseBase, IServiceResponse
    {
        public EmployeesResponse()
        {
            this.Status = ResponseStatuses.Success;
            this.Message = ResponseMessages.Success;
            this.Employees = new List<Employee>();
        }

        [DataMember]
        public List<Employee> Employees { set; get; }
    }

    /// <summary>
    /// Has no DataContract attribute, so DataContractSerializer serializes all of its public
    /// read-write properties; SuperiorId may be null.
    /// </summary>
    public class Employee
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Workplace { get; set; }
        public string Address { get; set; }
        public int? SuperiorId { get; set; }
    }
}
