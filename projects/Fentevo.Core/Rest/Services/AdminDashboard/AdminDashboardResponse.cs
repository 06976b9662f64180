/*
 * Data-contract reply for the admin dashboard, holding its items and license data; the serializer
 * writes only the DataMember members.
 */
using Fentevo.Application.Services.DataTypes;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Rest.Shared.Responses;


namespace Fentevo.Rest.Services.AdminDashboard
{
  [DataContract]
  public class AdminDashboardResponse : ServiceResponseBase
  {
    public const int StatusInsufficientRights = -2;
    public const int StatusInvalidConfiguration = -3;
    public const int StatusOperationFailed = -4;
    public const int StatusLicenseNotActivated = -5;

    /// <summary>
    /// The constructor is empty, so Status and Message stay as the base class sets them.
    /// </summary>
    public AdminDashboardResponse()
    {
    
    }

    [DataMember]
    public List<AdminDashboardItem> DashboardItems { get; set; }
   
    [DataMember]
    public AdminDashboardLicenseData LicenseData { get; set; }
  }
}
