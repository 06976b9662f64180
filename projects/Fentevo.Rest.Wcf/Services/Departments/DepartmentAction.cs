/*
 * Enum distinguishing adding a department from updating one.
 */
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.Web;

namespace Fentevo.Rest.Services.Departments
{
    enum DepartmentAction
    {
        /// <summary>
        /// As the first member, this is the enum's default value (zero).
        /// </summary>
        AddDepartment,
        UpdateDepartment
    }
}
