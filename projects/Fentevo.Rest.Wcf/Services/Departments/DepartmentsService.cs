/*
 * Handles department requests, plus subunit and company saves and listings, by checking admin
 * rights, taking a lock from LockManager and calling the repositories. Department writes run
 * inside a write lock, a connection and a transaction, and end with a trace message and a commit.
 * Add and Update run checkDepartmentData first, and when license check (7, 12) passes, Add, Update
 * and Delete also update the department's parking counters through CountersRepository. Failures
 * are reported in the response's Status, Message and ClientMessage, not thrown, and
 * InsufficientDepartmentRights fills in the rights-denied case.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;

namespace Fentevo.Rest.Services.Departments
{
    /// <summary>
    /// sessionData, checkAdminAnyRights, checkAdminAllRights and SaveTraceMessage are not declared
    /// here, so they come from ServiceBase or its bases.
    /// </summary>
    internal class DepartmentsService : ServiceBase, IDepartmentsService
    {
        /// <summary>
        /// Returns the whole department list together with the ids this session may use. Only
        /// administration-browser sessions are rights-checked; any other session type goes straight
        /// to the read.
        /// </summary>
        public DepartmentsServiceResponse GetGroups()
        {
            DepartmentsServiceResponse r = new DepartmentsServiceResponse();
            
            // The upgradable read lock is held for the whole read, including the trace write.
            using (LockManager.Locker.UpgradableReadLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    try
                    {                    
                        if (sessionData.SessionType == SessionTypes.codeksAdministrationBrowser)
                        {
                            List<AdminRight> adminRights = new List<AdminRight>();
                            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.Departments.ToString()));
                            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.Parking.ToString()));
                            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.Roles.ToString()));
                            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.Users.ToString()));
                            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.AccessLevels.ToString()));
                            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.AccessCards.ToString()));

                            // Any one of the six GET rights is enough; for example, a session
                            // holding only the AccessCards page right passes.
                            if (checkAdminAnyRights(adminRights) == false)
                            {
                                // The denial names only the Departments page, even though six
                                // pages were checked.
                                InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.GET, AdminRight.MenuActions.Departments.ToString());
                                return r;
                            }
                        }

                        // The list is not filtered by the session; the allowed ids are returned
                        // next to it.
                        r.Departments = DepartmentsRepository.GetAll();
                        r.AllowedDepartments = sessionData.GetAllowedDepartmentIds();

                        SaveTraceMessage(ServiceIds.GetAllDepartments, TraceAction.Retrieved, typeof(Department), 0, "Got all departments");
                    }
                    catch (CodeksACLException)
                    {
                        // A CodeksACLException anywhere in the try is absorbed, and the caller
                        // gets an empty department list instead of an error.
                        r.Departments = new List<Department>();
                    }
                }
            }

            return r;
        }

        /// <summary>
        /// Unlike Delete and Update, the rights check here runs before any lock, connection or
        /// transaction is taken, and only the page-level ADD right is needed.
        /// </summary>
        public DepartmentsServiceResponse Add(DepartmentsServiceRequest request)
        {
            DepartmentsServiceResponse r = new DepartmentsServiceResponse();

            List<AdminRight> adminRights = new List<AdminRight>();
            adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Departments.ToString()));
            if (checkAdminAnyRights(adminRights) == false)
            {
                InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.Departments.ToString());
                return r;
            }

            // Code is trimmed before validation, so the duplicate check compares the trimmed
            // value: " D1 " clashes with an existing "D1". Update does not trim.
            if (request.Code != null) request.Code = request.Code.Trim();

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction tr = DBManager.dbHelper.BeginTransaction())
                    {
                        // When validation fails, no department is written and r.Id is never
                        // assigned, but the trace below is still written and the transaction still
                        // commits.
                        if (checkDepartmentData(request, DepartmentAction.AddDepartment, ref r))
                        {
                            r.Id = DepartmentsRepository.Add(request.Name, request.Code, request.DefaultPassageId, request.DepartmentHeadId,
                                request.DepartmentHeadDeputyId, request.Type, request.ParentId, request.LAReplacementRequired, request.LAMiddleAddresseeRequired, 0);

                            // A null ParkingCounterData is turned into an empty list, the same
                            // value Delete passes for a removed department.
                            if (CodeksConfigManager.haveLicense(7, 12))
                            {
                                var parkingCounterData = request.ParkingCounterData ?? new List<Counter>();

                                CountersRepository.UpdateParkingCounters(
                                    ParkingCounterType.Department,
                                    r.Id,
                                    parkingCounterData,
                                    sessionData.Language);
                            }
                        }

                        SaveTraceMessage(ServiceIds.AdDepartment, TraceAction.Added, typeof(Department), r.Id, "Added department with id: " + r.Id);

                        tr.Commit();

                        return r;
                    }
                }
            }
        }

        /// <summary>
        /// The lock, connection and transaction are opened before the rights check, so a denied
        /// call returns from inside them without Commit.
        /// </summary>
        public DepartmentsServiceResponse Delete(DepartmentsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction tr = DBManager.dbHelper.BeginTransaction())
                    {
                        DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                        List<AdminRight> adminRights = new List<AdminRight>();
                        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Departments.ToString()));
                        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.DELETE, request.Id.ToString()));
                        // Both rights are required: DELETE on the Departments page and DELETE on
                        // this specific department id.
                        if (checkAdminAllRights(adminRights) == false)
                        {
                            InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.Departments.ToString());
                            return r;
                        }

                        // A false result from Delete is reported as the department having
                        // subdepartments, with Status -5 and a message naming the department.
                        if (DepartmentsRepository.Delete(request.Id))
                        {
                            r.Id = request.Id;

                            // After a successful delete, the department's parking counters are
                            // updated with an empty list.
                            if (CodeksConfigManager.haveLicense(7, 12))
                            {
                                CountersRepository.UpdateParkingCounters(
                                    ParkingCounterType.Department,
                                    request.Id,
                                    new List<Counter>(),
                                    sessionData.Language);
                            }

                            SaveTraceMessage(ServiceIds.DeleteDepartment, TraceAction.Deleted, typeof(Department), request.Id, "Deleted department with id: " + request.Id);
                        }
                        else
                        {
                            // The department is read back only to put its name into the message.
                            Department currentDepartment = DepartmentsRepository.Get(request.Id);
                            r.Status = -5;
                            r.Message = "error";
                            r.ClientMessage = new List<MessageToTranslate>();
                            r.ClientMessage.Add(new MessageToTranslate("mm_department", false));
                            r.ClientMessage.Add(new MessageToTranslate(currentDepartment.Name, false));
                            r.ClientMessage.Add(new MessageToTranslate("csm_have_subdepartments", false));
                        }

                        // Commit runs on both the success path and the subdepartments path.
                        tr.Commit();

                        return r;
                    }
                }
            }
        }

        /// <summary>
        /// Requires page UPDATE and UPDATE on the given department id. Only name, code, passage,
        /// head, deputy, LAReplacementRequired and Type are copied. ParentId and Position stay as
        /// stored; those change through ChangeDepartmentParent.
        /// </summary>
        public DepartmentsServiceResponse Update(DepartmentsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction tr = DBManager.dbHelper.BeginTransaction())
                    {
                        DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                        List<AdminRight> adminRights = new List<AdminRight>();
                        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString()));
                        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                        if (checkAdminAllRights(adminRights) == false)
                        {
                            InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString());
                            return r;
                        }

                        if (checkDepartmentData(request, DepartmentAction.UpdateDepartment, ref r))
                        {
                            Department currentDepartment = DepartmentsRepository.Get(request.Id);
                            // If the id does not exist, nothing is written and the response keeps
                            // its default status, but the trace and commit below still run.
                            if (currentDepartment != null)
                            {
                                currentDepartment.Name = request.Name;
                                currentDepartment.Code = request.Code;
                                currentDepartment.DefaultPassageId = request.DefaultPassageId;
                                currentDepartment.DepartmentHeadId = request.DepartmentHeadId;
                                currentDepartment.DepartmentHeadDeputyId = request.DepartmentHeadDeputyId;
                                currentDepartment.LAReplacementRequired = request.LAReplacementRequired;
                                currentDepartment.Type = request.Type;
                                // This passes true as the second argument; ChangeDepartmentParent
                                // passes false.
                                DepartmentsRepository.Update(currentDepartment, true);

                                if (CodeksConfigManager.haveLicense(7, 12))
                                {
                                    var parkingCounterData = request.ParkingCounterData ?? new List<Counter>();

                                    CountersRepository.UpdateParkingCounters(
                                        ParkingCounterType.Department,
                                        currentDepartment.Id,
                                        parkingCounterData,
                                        sessionData.Language);
                                }
                            }
                        }

                        SaveTraceMessage(ServiceIds.ModifDepartment, TraceAction.Modified, typeof(Department), request.Id, "Updated department with id: " + request.Id);
                        tr.Commit();
                        return r;
                    }
                }
            }
        }

        /// <summary>
        /// Runs under a write lock only, with no connection or transaction opened here. Rights are
        /// page UPDATE alone.
        /// </summary>
        public DepartmentsServiceResponse UpdateSubuint(DepartmentsServiceRequest request)
        {            
            using (LockManager.Locker.WriteLock())
            {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString()));
                if (checkAdminAnyRights(adminRights) == false)
                {
                    InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString());
                    return r;
                }

                if (request.Subunit != null)
                {
                    // A positive id from UpdateSave counts as success: the request's subunit gets
                    // that id and comes back as the only entry of Subunits. Zero or a negative id
                    // sets Status 1 with no message.
                    int subunitId = SubunitsRepository.UpdateSave(request.Subunit);

                    if (subunitId > 0)
                    {
                        r.Subunits = new List<Subunit>();
                        request.Subunit.Id = subunitId;
                        r.Subunits.Add(request.Subunit);
                    }
                    else
                        r.Status = 1;
                }
                else
                {
                    r.Status = 1;
                    r.Message = "Error, request.Subunit is null!";
                }

                return r;
            }
        }

        /// <summary>
        /// Follows the same pattern as UpdateSubuint, but for companies: write lock, page UPDATE
        /// right, and a positive id from UpdateSave echoes the company back.
        /// </summary>
        public DepartmentsServiceResponse UpdateCompany(DepartmentsServiceRequest request)
        {          
            using (LockManager.Locker.WriteLock())
            {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                List<AdminRight> adminRights = new List<AdminRight>();
                adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString()));
                if (checkAdminAnyRights(adminRights) == false)
                {
                    InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString());
                    return r;
                }

                if (request.Company != null)
                {
                    int CompanyId = CompanysRepository.UpdateSave(request.Company);

                    if (CompanyId > 0)
                    {
                        r.Companies = new List<Company>();
                        request.Company.Id = CompanyId;
                        r.Companies.Add(request.Company);
                    }
                    else
                        r.Status = 1;
                }
                else
                {
                    r.Status = 1;
                    r.Message = "Error, request.Company is null!";
                }

                return r;
            }
        }

        /// <summary>
        /// Uses a read lock and no rights check, and ignores the request. The empty list assigned
        /// first is replaced at once by the repository result.
        /// </summary>
        public DepartmentsServiceResponse GetSubunites(DepartmentsServiceRequest request)
        {
            using (LockManager.Locker.ReadLock())
            {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                
                r.Departments = null;
                r.Companies = null;
                r.Subunits = new List<Subunit>();

                r.Subunits = SubunitsRepository.GetAll();

                return r;
            }
        }

        /// <summary>
        /// Like GetSubunites, this has no rights check and ignores the request. The Departments and
        /// Subunits fields are set to null, and Companies holds the repository list.
        /// </summary>
        public DepartmentsServiceResponse GetCompanies(DepartmentsServiceRequest request)
        {
            using (LockManager.Locker.ReadLock())
            {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse();

                r.Departments = null;
                r.Subunits = null;                
                r.Companies = new List<Company>();

                r.Companies = CompanysRepository.GetAll();

                return r;
            }
        }

        public DepartmentsServiceResponse ChangeDepartmentParent(DepartmentsServiceRequest request)
        {

            using (LockManager.Locker.WriteLock())
            {
                using (DBManager.dbHelper.GetConnection())
                {
                    using (FentevoTransaction tr = DBManager.dbHelper.BeginTransaction())
                    {
                        DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                        List<AdminRight> adminRights = new List<AdminRight>();
                        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString()));
                        adminRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                        // Needs both page UPDATE and UPDATE on the department being moved; rights
                        // on the new parent are not checked.
                        if (checkAdminAllRights(adminRights) == false)
                        {
                            InsufficientDepartmentRights(ref r, AdminRight.ObjectTypeEnum.ManagementPage, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.Departments.ToString());
                            return r;
                        }

                        Department currentDepartment = DepartmentsRepository.Get(request.Id);

                        if (currentDepartment != null)
                        {
                            currentDepartment.ParentId = request.ParentId;
                            currentDepartment.Position = request.Position;

                            // A positive Position calls DecreasePositions under the new parent for
                            // that position, leaving out this department. This happens before the
                            // update. A Position of 0 or below skips the call.
                            if (currentDepartment.Position > 0)
                            {
                                DepartmentsRepository.DecreasePositions(request.ParentId, request.Position, currentDepartment.Id);
                            }

                            // ChangeParrent runs only after a successful Update. On success the
                            // response carries the session's allowed departments, not the full
                            // list that GetGroups returns.
                            bool result = DepartmentsRepository.Update(currentDepartment, false);
                            if( result )  DepartmentsRepository.ChangeParrent(currentDepartment);
                            if (result)
                            {
                                r.Departments = sessionData.GetAllowedDepartments();
                                r.AllowedDepartments = sessionData.GetAllowedDepartmentIds();
                            }
                            else
                            {
                                // A failed update returns Status -6 with a message key. The
                                // detailed explanation is added only when the new parent exists
                                // and its Type compares greater than the moved department's Type.
                                r.Status = -6;
                                r.Message = "csm_move_department_failed";

                                Department parentDepartment = DepartmentsRepository.Get(request.ParentId);

                                if (parentDepartment != null && parentDepartment.Type > currentDepartment.Type)
                                {
                                    r.ClientMessage = new List<MessageToTranslate>();
                                    r.ClientMessage.Add(new MessageToTranslate("mm_department", false));
                                    r.ClientMessage.Add(new MessageToTranslate(parentDepartment.Name, true));
                                    r.ClientMessage.Add(new MessageToTranslate("csm_cannot_be_new_parent_of", false));
                                    r.ClientMessage.Add(new MessageToTranslate(currentDepartment.Name, true));
                                    r.ClientMessage.Add(new MessageToTranslate("csm_because", false));
                                    r.ClientMessage.Add(new MessageToTranslate(parentDepartment.Name, true));
                                    r.ClientMessage.Add(new MessageToTranslate("csm_type_is", false));
                                    // DeclaredName turns each Type into text shown in the message,
                                    // flagged true like the department names.
                                    r.ClientMessage.Add(new MessageToTranslate(parentDepartment.Type.DeclaredName(), true));
                                    r.ClientMessage.Add(new MessageToTranslate("csm_and", false));
                                    r.ClientMessage.Add(new MessageToTranslate(currentDepartment.Name, true));
                                    r.ClientMessage.Add(new MessageToTranslate("csm_type_is", false));
                                    r.ClientMessage.Add(new MessageToTranslate(currentDepartment.Type.DeclaredName(), true));
                               }
                            }
                        }
                        else
                        {
                            // A missing department also returns Status -6, with the plain message
                            // "error" and the requested id.
                            r.Status = -6;
                            r.Message = "error";
                            r.ClientMessage = new List<MessageToTranslate>();
                            r.ClientMessage.Add(new MessageToTranslate("mm_department", false));
                            r.ClientMessage.Add(new MessageToTranslate(request.Id.ToString(), true));
                            r.ClientMessage.Add(new MessageToTranslate("csm_does_not_exist", false));
                        }

                        // Commit runs on every path that passed the rights check, including both
                        // failure branches above.
                        tr.Commit();

                        return r;
                    }
                }
            }
        }

        /// <summary>
        /// The head and deputy checks return at once with Status -3 or -4 and Translated false. The
        /// code and parking checks only set result to false and go on. So a later parking failure
        /// overwrites the Status and Message of a duplicate-code failure, while the ClientMessage
        /// built for the code stays.
        /// </summary>
        bool checkDepartmentData(DepartmentsServiceRequest request, DepartmentAction action, ref DepartmentsServiceResponse r)
        {
            bool result = true;

            // The full department list is loaded even when a head check returns early.
            List<Department> currentDepartments = DepartmentsRepository.GetAll();

            // A head id of 0 or below means no head is set, so no lookup is done. The same rule
            // applies to the deputy.
            if (request.DepartmentHeadId > 0)
            {
                User departmentHead = FentevoObjectCollection<User>.GetIfSet(request.DepartmentHeadId);

                if (departmentHead == null)
                {
                    result = false;
                    r.Status = -3;
                    r.Message = "mm_department_head_invalid";
                    r.Translated = false;
                    return false;
                }
            }

            if (request.DepartmentHeadDeputyId > 0)
            {
                User departmentHeadDeputyHead = FentevoObjectCollection<User>.GetIfSet(request.DepartmentHeadDeputyId);
                if (departmentHeadDeputyHead == null)
                {
                    result = false;
                    r.Status = -4;
                    r.Message = "mm_department_head_deputy_invalid";
                    r.Translated = false;
                    return false;
                }
            }

            foreach (Department department in currentDepartments)
            {
                // A null or empty code never clashes, so any number of departments may have no
                // code. On Add, any equal code clashes. On Update, only another department's code
                // clashes: a request with Id 5 and Code "A" passes if department 5 already has
                // "A".
                if (string.IsNullOrEmpty(request.Code) == false && request.Code == department.Code &&
                    (action == DepartmentAction.AddDepartment || (action == DepartmentAction.UpdateDepartment && request.Id != department.Id)))
                {
                    result = false;
                    r.Status = DepartmentsServiceResponse.InvalidDepartmentCode;
                    r.Message = "Invalid department code";
                    r.ClientMessage = new List<MessageToTranslate>();
                    r.AddMessagePart(new MessageToTranslate("mm_department_code", false));
                    r.AddMessagePart(new MessageToTranslate(request.Code, true));
                    r.AddMessagePart(new MessageToTranslate("csm_is_already_used_by_another_department", false));
                    r.AddMessagePart(new MessageToTranslate(department.Name, true));
                    // The first clash ends the scan, so the message names only one department.
                    break;
                }
            }

            if (CodeksConfigManager.haveLicense(7, 12))
            {
                if (request.ParkingCounterData != null)
                {
                    foreach (Counter counter in request.ParkingCounterData)
                    {
                        // Each counter's CounterLocationId is looked up as a place. The first
                        // place not configured for presence ends the loop with Status -8 and a
                        // message naming that place.
                        Place places = PlacesRepository.GetPlace(counter.CounterLocationId);

                        if (!PlacesRepository.CheckPresenceConfigured(places))
                        {
                            result = false;
                            r.Status = -8;
                            r.Message = places.Name + " is not configured for Parking";
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds the text from the enum names: ADD on ManagementPage for "Departments" gives "User
        /// does not have required right ADD on object ManagementPage [Departments]". Translated is
        /// set to true here, while the validation failures above set it to false.
        /// </summary>
        public void InsufficientDepartmentRights(ref DepartmentsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = DepartmentsServiceResponse.InsufficientRights;
            string msg = "User does not have required right " + action + " on object " + type + " [" + id + "]";
            r.Message = msg;
            r.Translated = true;
        }
    }
}
