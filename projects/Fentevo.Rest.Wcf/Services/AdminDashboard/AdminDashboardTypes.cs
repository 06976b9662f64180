/*
 * Defines the WCF data contracts for the admin dashboard call: a request carrying one integer Id,
 * and a response built on ServiceResponseBase that adds dashboard items, licence data and its own
 * negative status codes.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services.DataTypes;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLib.Translations;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Domain;
using System.Threading.Tasks;
using System.IO;

namespace Fentevo.Rest.Services.AdminDashboard
{
    /// <summary>
    /// Id is the only member serialized for this request.
    /// </summary>
    [DataContract]
    public class AdminDashboardRequest
    {
        [DataMember]
        public int Id { get; set; }
    }

    /// <summary>
    /// Status codes here are specific to the dashboard and do not match the numbering used by the
    /// CRM services.
    /// </summary>
    [DataContract]
    public class AdminDashboardResponse : ServiceResponseBase
    {
        // Status codes
        public const int StatusInvalidSession = -1;
        /// <summary>
        /// These const fields are not part of the data contract, so clients must already know their
        /// values.
        /// </summary>
        public const int StatusInsufficientRights = -2;
        public const int StatusInvalidConfiguration = -3;
        public const int StatusOperationFailed = -4;
        public const int StatusLicenseNotActivated = -5;

        // Dashboard items
        [DataMember]
        public List<AdminDashboardItem> DashboardItems { get; set; }

        /// <summary>
        /// Serialized next to DashboardItems; either can be null when nothing assigns it.
        /// </summary>
        [DataMember]
        public AdminDashboardLicenseData LicenseData { get; set; }

    }
}
