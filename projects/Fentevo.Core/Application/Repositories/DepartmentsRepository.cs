using Fentevo.Domain;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using static Fentevo.Domain.AdminRight;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Departments form a tree through ParentId; a department whose ParentId is 0 is a top one.
    /// FullName is the path of names from the top, joined with '\' (as the importer looks it up).
    /// Position orders the departments under one parent.
    /// </summary>
    public class DepartmentsRepository
    {
        public static List<Department> GetAll()
        {
            return FentevoObjectCollection<Department>.GetAll();
        }

        /// <summary>The department with this id, or null (with <paramref name="includeDeleted"/> also a deleted one).</summary>
        public static Department Get(int id, bool includeDeleted = false)
        {
            var department = FentevoObjectCollection<Department>.GetIfSet(id);
            if (department == null && includeDeleted)
                FentevoObjectCollection<Department>.DeletedDict.TryGetValue(id, out department);
            return department;
        }

        public static Department GetIfSet(int id)
        {
            return FentevoObjectCollection<Department>.GetIfSet(id);
        }

        /// <summary>The department's name, or an empty string.</summary>
        public static string GetName(int id)
        {
            return Get(id)?.Name ?? string.Empty;
        }

        public static int Add(string name, string code, int defaultPassageId, int departmentHeadId, int departmentHeadDeputyId,
            DepartmentType type, int parentId, bool laReplacementRequired, bool laMiddleAddresseeRequired, int position)
        {
            var department = new Department
            {
                Name = name,
                Code = code,
                DefaultPassageId = defaultPassageId,
                DepartmentHeadId = departmentHeadId,
                DepartmentHeadDeputyId = departmentHeadDeputyId,
                Type = type,
                ParentId = parentId,
                LAReplacementRequired = laReplacementRequired,
                LAMiddleAddresseeRequired = laMiddleAddresseeRequired,
                Position = position,
            };
            department.FullName = MakeFullName(department);
            return FentevoObjectCollection<Department>.Save(department);
        }

        /// <summary>Saves the department; with <paramref name="updateFullNames"/> the full names of it and
        /// of all its sub-departments are worked out again first.</summary>
        public static bool Update(Department department, bool updateFullNames = false)
        {
            if (department == null) return false;
            if (updateFullNames)
            {
                ChangeParrent(department);
                return true;
            }
            FentevoObjectCollection<Department>.Save(department);
            return true;
        }

        /// <summary>After a move to another parent: new full names for the department and its sub-departments.</summary>
        public static void ChangeParrent(Department department)
        {
            foreach (var d in GetAllSubDepartments(department))
            {
                d.FullName = MakeFullName(d);
                FentevoObjectCollection<Department>.Save(d);
            }
        }

        /// <summary>Moves the departments under <paramref name="parentId"/> from <paramref name="position"/> on one
        /// place down, to make room for <paramref name="exceptId"/>.</summary>
        public static void DecreasePositions(int parentId, int position, int exceptId)
        {
            foreach (var d in GetAll().Where(d => d.ParentId == parentId && d.Id != exceptId && d.Position >= position).ToList())
            {
                d.Position++;
                FentevoObjectCollection<Department>.Save(d);
            }
        }

        /// <summary>Deletes a department that has no sub-departments and no users; false otherwise.</summary>
        public static bool Delete(int id)
        {
            var department = Get(id);
            if (department == null) return false;
            if (GetAll().Any(d => d.ParentId == id)) return false;
            if (FentevoObjectCollection<User>.GetAll().Any(u => u.DepartmentId == id)) return false;
            FentevoObjectCollection<Department>.Delete(department);
            return true;
        }

        /// <summary>The department and all departments below it.</summary>
        public static List<Department> GetAllSubDepartments(int departmentId)
        {
            return GetAllSubDepartments(Get(departmentId));
        }

        public static List<Department> GetAllSubDepartments(Department department)
        {
            var result = new List<Department>();
            if (department == null) return result;
            var all = GetAll();
            var pending = new Queue<Department>();
            pending.Enqueue(department);
            while (pending.Count > 0)
            {
                var d = pending.Dequeue();
                if (result.Any(r => r.Id == d.Id)) continue;
                result.Add(d);
                foreach (var child in all.Where(c => c.ParentId == d.Id)) pending.Enqueue(child);
            }
            return result;
        }

        /// <summary>The top department (ParentId 0) above this one, or the department itself when it is a top one.</summary>
        public static Department GetDepartmentRootNode(int departmentId)
        {
            var department = Get(departmentId);
            var seen = new HashSet<int>();
            while (department != null && department.ParentId != 0 && seen.Add(department.Id))
            {
                var parent = Get(department.ParentId);
                if (parent == null) break;
                department = parent;
            }
            return department;
        }

        public static Department GetDepartmentByCode(string code)
        {
            return GetDepartmentsByCode(code).FirstOrDefault();
        }

        public static List<Department> GetDepartmentsByCode(string code)
        {
            if (string.IsNullOrWhiteSpace(code)) return new List<Department>();
            return GetAll().Where(d => string.Equals(d.Code, code.Trim(), StringComparison.OrdinalIgnoreCase)).ToList();
        }

        public static Department GetDepartmentByFullName(string fullName)
        {
            if (string.IsNullOrWhiteSpace(fullName)) return null;
            return GetAll().FirstOrDefault(d => string.Equals(d.FullName, fullName.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The department with this name; with <paramref name="addIfMissing"/> a missing one is added as a top department.</summary>
        public static Department GetDepartmentByName(string name, bool addIfMissing = false)
        {
            if (string.IsNullOrWhiteSpace(name)) return null;
            var department = GetAll().FirstOrDefault(d => string.Equals(d.Name, name.Trim(), StringComparison.OrdinalIgnoreCase));
            if (department == null && addIfMissing)
                department = Get(Add(name.Trim(), string.Empty, 0, 0, 0, DepartmentType.ORGANIZATION_UNIT, 0, false, false, GetAll().Count));
            return department;
        }

        /// <summary>Ids of the departments on which the administrator has a right of this type (all for a super hero or a right on "0").</summary>
        public static List<int> GetForAdministrator(Administrator admin, ObjectTypeEnum type)
        {
            if (admin == null) return new List<int>();
            if (admin.SuperHero) return GetAll().Select(d => d.Id).ToList();
            var ids = FentevoObjectCollection<AdminRight>.GetAll().Where(r => r.AdminId == admin.Id && r.ObjectType == type).Select(r => r.ObjectId).ToList();
            return Allowed(ids);
        }

        /// <summary>Ids of the departments on which the user has a right of this type.</summary>
        public static List<int> GetForUser(User user, ObjectTypeEnum type)
        {
            if (user == null) return new List<int>();
            var ids = FentevoObjectCollection<UserRight>.GetAll().Where(r => r.UserId == user.Id && r.ObjectType == type).Select(r => r.ObjectId).ToList();
            return Allowed(ids);
        }

        private static List<int> Allowed(List<string> objectIds)
        {
            if (objectIds.Contains("0")) return GetAll().Select(d => d.Id).ToList();
            return objectIds.Select(s => int.TryParse(s, out int id) ? id : 0).Where(id => id > 0 && Get(id) != null).Distinct().ToList();
        }

        private static string MakeFullName(Department department)
        {
            var parent = department.ParentId > 0 && department.ParentId != department.Id ? Get(department.ParentId) : null;
            return parent == null ? department.Name : (string.IsNullOrEmpty(parent.FullName) ? parent.Name : parent.FullName) + "\\" + department.Name;
        }
    }
}
