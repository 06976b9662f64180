/*
 * Lists the two department operations; AddDepartment, being first, is the default.
 */
#region Using Directives


using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Models;

#endregion

namespace Fentevo.Rest.Services.Departments
{
    internal enum DepartmentAction
    {
        AddDepartment,
        UpdateDepartment
    }
}
