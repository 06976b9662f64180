using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Departments
{
    /// <summary>
    /// With no name given, the XML root element takes the class name, so renaming this class
    /// changes the root element clients receive.
    /// </summary>
    [XmlRoot]
    public class DepartmentsServiceResponse : ServiceResponseBase
    {
        /// <summary>
        /// Generic success status
        /// </summary>
        public const int StatusSuccess = 0;

        /// <summary>
        /// Department code is invalid because it is already used by a department.
        /// </summary>
        public const int InvalidDepartmentCode = -1;

        /// <summary>
        /// Status code indicating invalid department name.
        /// </summary>
        public const int InvalidDepartmentName = -2;

        /// <summary>
        /// Status code indicating invalid department head.
        /// </summary>
        public const int InvalidDepartmentHead = -3;

        /// <summary>
        /// Status code indicating invalid department head deputy.
        /// </summary>
        public const int InvalidDepartmentHeadDeputy = -4;

        /// <summary>
        /// A department with child departments cannot be deleted.
        /// </summary>
        public const int CannotDeleteDepartmentWithSubdepartments = -5;

        /// <summary>
        /// Parent department change type mismatch.
        /// </summary>
        public const int ChangeParentFailed = -6;

        /// <summary>
        /// User does not have enough rights to perform an operation on the department/department chain
        /// </summary>
        public const int InsufficientRights = -7;

        /// <summary>
        /// Place is not configure for Parking at department configuration.
        /// </summary>
        public const int PlaceNotConfiguredForParking = -8;

        /// <summary>
        /// Status 0 means success and every error code is negative.
        /// </summary>
        public DepartmentsServiceResponse()
        {
            // Every new response starts as a success, so an error path has to overwrite both
            // Status and Message; setting only Status leaves the text "Success" next to a negative
            // error code.
            Status = StatusSuccess;
            Message = "Success";
        }

        /// <summary>
        /// Id of the department object.
        /// </summary>
        [XmlElement("id")]
        public int Id { get; set; }

        /// <summary>
        /// Status of the response.
        /// </summary>
        [XmlElement("status")]
        public int Status { get; set; }

        /// <summary>
        /// Message as a string for displaying it directly to the user as it is.
        /// </summary>
        [XmlElement("message")]
        public string Message { get; set; }

        /// <summary>
        /// List of departments.
        /// </summary>
        [XmlElement("item")]
        public List<Department> Departments { get; set; }

        /// <summary>
        /// List of IDs of closest departments (including current department) that, based on role settings, are accessible to currently logged user
        /// </summary>
        [XmlElement("alloweddepartments")]
        public List<int> AllowedDepartments { get; set; }

        /// <summary>
        /// XmlElement on a list writes each entry as a repeated &lt;subunit&gt; element with no
        /// wrapping element; Departments ("item") and Companies follow the same rule.
        /// </summary>
        [XmlElement("subunit")]
        public List<Subunit> Subunits { get; set; }

        [XmlElement("company")]
        public List<Company> Companies { get; set; }
    }
}
