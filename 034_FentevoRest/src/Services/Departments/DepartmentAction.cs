#region Using Directives


using Fentevo.DAL;
using Fentevo.DAL.Drivers;
using Fentevo.Domain;
using Fentevo.Domain.Departments;
using Fentevo.Models;
using Fentevo.Rest.Attributes;

#endregion

namespace Fentevo.Rest.Services.Departments
{
    internal enum DepartmentAction
    {
        AddDepartment,
        UpdateDepartment
    }
}
