/*
 * Carries the id for the admin dashboard call as a data contract.
 */
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.AdminDashboard
{
  [DataContract]
  public class AdminDashboardRequest
  {
    [DataMember]
    public int Id { get; set; }
  }
}
