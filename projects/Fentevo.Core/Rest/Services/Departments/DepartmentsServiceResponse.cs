/*
 * Department response carrying an id, departments as item elements, allowed department ids,
 * subunits and companies, plus named codes -1 to -8.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;

namespace Fentevo.Rest.Services.Departments
{
    [XmlRoot]
	public class DepartmentsServiceResponse : ServiceResponseBase
	{
		public const int InvalidDepartmentCode = -1;
		public const int InvalidDepartmentName = -2;
		public const int InvalidDepartmentHead = -3;
		public const int InvalidDepartmentHeadDeputy = -4;
		public const int CannotDeleteDepartmentWithSubdepartments = -5;
		public const int ChangeParentFailed = -6;
		public const int InsufficientRights = -7;
        public const int PlaceNotConfiguredForParking = -8;

		/// <summary>
		/// Status and Message here are the properties declared in this class, written as status and
		/// message elements. None of the lists is created, so each stays null until assigned.
		/// </summary>
		public DepartmentsServiceResponse()
		{
			Status = 0;
			Message = "Success";
		}

		[XmlElement("id")]	
		public int Id { get; set; }
		[XmlElement("status")]
		public int Status { get; set; }
		[XmlElement("message")]
		public string Message { get; set; }
		[XmlElement("item")]
		public List<Department> Departments { get; set; }
        [XmlElement("alloweddepartments")]
        public List<int> AllowedDepartments { get; set; }
		[XmlElement("subunit")]
		public List<Subunit> Subunits { get; set; }
		[XmlElement("company")]
		public List<Company> Companies { get; set; }

	}
}
