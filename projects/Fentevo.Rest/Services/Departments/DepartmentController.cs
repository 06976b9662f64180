/*
 * Provides HTTP POST endpoints that manage departments, subunits and companies. Each changing
 * action first builds a list of AdminRight requirements and tests it with checkAdminAnyRights (one
 * right is enough) or checkAdminAllRights (every right is required). On failure,
 * InsufficientDepartmentRights fills the response and the action returns early. Department add,
 * delete, update and re-parenting run under the global write lock and a database transaction. Add
 * and update validate input through checkDepartmentData, and when the parking addon license is
 * present, add, update and delete also sync department-level parking counters. These actions write
 * a trace entry and commit. Subunit and company saves take the write lock without a transaction,
 * and the list endpoints take only a read lock.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;


using Microsoft.AspNetCore.Mvc;


namespace Fentevo.Rest.Services.Departments {
    [ApiController]
    [Route( "access/departments" )]
    public class DepartmentController : FentevoWebApiControllerBase {

        public DepartmentController( IHttpContextAccessor httpContextAccessor )
            : base( typeof( DepartmentController ), httpContextAccessor ) {
        }

        [HttpPost]
        [Route( "all" )]
        public DepartmentsServiceResponse GetGroups() {
            // The response is created before the lock so it can be returned after the lock scope
            // ends, including from the exception handler.
            DepartmentsServiceResponse r = new DepartmentsServiceResponse(  );
            using( LockManager.Locker.UpgradableReadLock() ) {
                // Try to check if user has permission for this object and action
                try {
                    // Only sessions whose type is Undefined are checked against admin rights. Any
                    // other session type goes straight to the listing.
                    if (sessionData.SessionType == Fentevo.FentevoLib.Definitions.SessionTypes.Undefined) {
                        List<AdminRight> reqRights = new List<AdminRight>();
                        reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
                        reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.PAGE_LAW_BOOK.ToString()));
                        reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.PAGE_PLACES.ToString()));
                        reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.PAGE_REQUIRED_PLACES.ToString()));
                        reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.PAGE_LAW_ARTICLES.ToString()));
                        reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.PAGE_VAR_CODES.ToString()));
                        // Holding any one of the six INSPECT rights is enough. The failure message
                        // always names MAN_DEPARTMENT, even though the page rights were also
                        // accepted.
                        if(!checkAdminAnyRights(reqRights)) {
                            InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.INSPECT, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                            return r;
                        }
                    }
                    r.Departments = DepartmentsRepository.GetAll();
                    // Every department is returned, together with the ids this session is allowed
                    // to work with.
                    r.AllowedDepartments = sessionData.GetAllowedDepartmentIds();
                    SaveTraceMessage( ServiceIds.DepartmentGetAll, TraceAction.READ, typeof( Department ), 0, "Got all departments" );
                } catch( Application.Repositories.CodeksACLException ) {
                    r.Departments = new List<Department>();
                }

            }
            return r;
        }

        [HttpPost]
        [Route( "add" )]
        public DepartmentsServiceResponse Add( DepartmentsServiceRequest request ) {
            DepartmentsServiceResponse r = new DepartmentsServiceResponse();
            List<AdminRight> reqRights = new List<AdminRight>();
            reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.CREATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
            // Only the CREATE right on MAN_DEPARTMENT is required, and it is checked before the
            // write lock is taken.
            if(!checkAdminAnyRights(reqRights)) {
                InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.CREATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                return r;
            }
            // The code is trimmed before validation, so the duplicate check compares the trimmed
            // value. For example, " A1 " becomes "A1" and is rejected if another department
            // already uses "A1".
            if(request.Code != null) {
                request.Code = request.Code.Trim();
            }
            using( LockManager.Locker.WriteLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    // Validation runs inside the write lock and transaction, so the duplicate-code
                    // scan and the insert see the same department set.
                    if( checkDepartmentData( request, DepartmentAction.AddDepartment, ref r ) ) {
                        r.Id = DepartmentsRepository.Add( request.Name, request.Code, request.DefaultPassageId, request.DepartmentHeadId, request.DepartmentHeadDeputyId, request.Type, request.ParentId, request.LAReplacementRequired, request.LAMiddleAddresseeRequired, 0 );

                        // With the parking addon licensed, the department-level (OrgLocation)
                        // counters for the new id are set from the request. A null counter list is
                        // treated as empty.
                        if (CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonParking)) {
                            // Shranjevanje single counters za lokacije za parkirisca
                            List<Counter> plvl = request.ParkingCounterData ?? new List<Counter>();

                            // Tip 1 - Located at department level
                            CountersRepository.UpdateParkingCounters(ParkingCounterType.OrgLocation, r.Id, plvl, sessionData.Language);
                        }
                    }
                    // The trace entry and commit follow whether or not validation passed.
                    SaveTraceMessage( ServiceIds.DepartmentAdd, TraceAction.INSERT, typeof( Department ), r.Id, "Added department with id: " + r.Id );
                    t.Commit();
                    return r;
                }
            }
        }    

        [HttpPost]
        [Route( "delete" )]
        public DepartmentsServiceResponse Delete( DepartmentsServiceRequest request ) {
            using( LockManager.Locker.WriteLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    DepartmentsServiceResponse r = new DepartmentsServiceResponse(  );

                    // Check for {delete, admindep} permission - only then can delete department 
                    List<AdminRight> reqRights = new List<AdminRight>();
                    reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
                    reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.DELETE, request.Id.ToString()));

                    // Both rights must be held: DELETE on the MAN_DEPARTMENT application menu and
                    // DELETE on this specific department id. The failure message names only the
                    // application right.
                    if(!checkAdminAllRights(reqRights)) {
                        InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                        return r;
                    }

                    // Department does not have subdepartments when delete is performed! 
                    if(DepartmentsRepository.Delete( request.Id )) {
                        r.Id = request.Id;


                        // Passing an empty counter list removes the deleted department's
                        // OrgLocation parking counters.
                        if (CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonParking)) {
                            // Delete single counters
                            CountersRepository.UpdateParkingCounters(ParkingCounterType.OrgLocation, request.Id, new List<Counter>(), sessionData.Language);
                        }

                        SaveTraceMessage( ServiceIds.DepartmentDelete, TraceAction.DELETE, typeof( Department ), request.Id, "Deleted department with id: " + request.Id );
                    } else {
                        // The department is reloaded so its name can appear between the two
                        // translation keys of the client message.
                        Department delDep = DepartmentsRepository.Get( request.Id );
                        r.Status = DepartmentsServiceResponse.CannotDeleteDepartmentWithSubdepartments;
                        r.Message = "error";
                        r.ClientMessage = new List<Rest.Shared.Responses.MessageToTranslate>();
                        r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "mm_department", false, 0 ) );
                        r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( delDep.Name, false, 0 ) );
                        r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_have_subdepartments", false, 0 ) );
                    }
                    // The commit runs on both the deleted and the refused branch.
                    t.Commit();
                    return r;
                }
            }
        }

        [HttpPost]
        [Route( "update" )]
        public DepartmentsServiceResponse Update( DepartmentsServiceRequest request ) {
            using( LockManager.Locker.WriteLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    DepartmentsServiceResponse r = new DepartmentsServiceResponse(  );

                    // Check for {update, applications} permission  && {update, admindep} permission - only then can update department
                    List<AdminRight> reqRights = new List<AdminRight>();
                    reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
                    reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));

                    // As with delete, UPDATE is needed both on the application menu and on the
                    // specific department id.
                    if(!checkAdminAllRights((reqRights))) {
                        InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                        return r;
                    }

                    // Unlike Add, the code is not trimmed here, so the duplicate check compares it
                    // exactly as sent.
                    if( checkDepartmentData( request, DepartmentAction.UpdateDepartment, ref r ) ) {
                        // Only the listed fields are copied onto the stored entity. ParentId and
                        // Position are left unchanged here and are changed through the
                        // changeparent endpoint instead.
                        Department department = DepartmentsRepository.Get( request.Id );
                        if( department != null ) {
                            department.Name = request.Name;
                            department.Code = request.Code;
                            department.DefaultPassageId = request.DefaultPassageId;
                            department.DepartmentHeadId = request.DepartmentHeadId;
                            department.DepartmentHeadDeputyId = request.DepartmentHeadDeputyId;
                            department.LAReplacementRequired = request.LAReplacementRequired;
                            department.LAMiddleAddresseeRequired = request.LAMiddleAddresseeRequired;
                            department.Type = request.Type;
                            DepartmentsRepository.Update( department, true );

                            // With the parking addon licensed, the department's OrgLocation
                            // counters are replaced with the request's list, or with an empty list
                            // when none is sent.
                            if (CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonParking))
                            {
                                // Shranjevanje single counters za lokacije za parkirisca
                                List<Counter> plvl = request.ParkingCounterData ?? new List<Counter>();

                                // Tip 1 - Located at department level
                                CountersRepository.UpdateParkingCounters(ParkingCounterType.OrgLocation, department.Id, plvl, sessionData.Language);
                            }
                        }
                    }
       
                    // The trace entry and commit run even when validation fails or the department
                    // id is not found.
                    SaveTraceMessage( ServiceIds.DepartmentUpdate, TraceAction.UPDATE, typeof( Department ), request.Id, "Updated department with id: " + request.Id );
                    t.Commit();
                    return r;
                }
            }
        }


        [HttpPost]
        [Route( "updatesubunit" )]
        public DepartmentsServiceResponse UpdateSubuint(DepartmentsServiceRequest request) {
            // This action uses the write lock but no transaction and writes no trace entry. Only
            // the application-level UPDATE right is required, with no department-specific right.
            using( LockManager.Locker.WriteLock() ) {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse(  );
                List<AdminRight> reqRights = new List<AdminRight>();
                reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
                if(!checkAdminAnyRights(reqRights)) {
                    InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                    return r;
                }
                if( request.Subunit != null ) {
                    int id;
                    // UpdateSave returns the stored id. A positive id is written back onto the
                    // posted subunit so the response carries it, while zero or less sets status 1
                    // with no message.
                    if( ( id = SubunitsRepository.UpdateSave( request.Subunit ) ) > 0 ) {
                        r.Subunits = new List<Subunit>();
                        request.Subunit.Id = id;
                        r.Subunits.Add(request.Subunit);
                    } else {
                        r.Status = 1;
                    }
                } else {
                    // A request without a subunit also yields status 1, but with an explanatory
                    // message.
                    r.Status = 1;
                    r.Message = "Error, request.Subunit is null!";
                }
                return r;
            }
        }

        [HttpPost]
        [Route( "updatecompany" )]
        public DepartmentsServiceResponse UpdateCompany(DepartmentsServiceRequest request) {
            using( LockManager.Locker.WriteLock() ) {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse(  );
                List<AdminRight> reqRights = new List<AdminRight>();
                reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
                if(!checkAdminAnyRights(reqRights)) {
                    InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                    return r;
                }
                if( request.Company != null ) {
                    int id;
                    // Same pattern as the subunit save: a positive id from UpdateSave is copied
                    // onto the posted company and returned, and anything else sets status 1.
                    if( ( id = CompanysRepository.UpdateSave( request.Company ) ) > 0 ) {
                        r.Companies = new List<Company>();
                        request.Company.Id = id;
                        r.Companies.Add(request.Company);
                    } else {
                        r.Status = 1;
                    }
                } else {
                    r.Status = 1;
                    r.Message = "Error, request.Company is null!";
                }
                return r;
            }
        }

        [HttpPost]
        [Route("getsubunits")]
        public DepartmentsServiceResponse GetSubunites(DepartmentsServiceRequest request) {
            // This endpoint makes no rights check and opens no transaction. Departments and
            // companies are nulled so that only subunits are sent.
            using( LockManager.Locker.ReadLock() ) {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                r.Departments = null;
                r.Companies = null;
                r.Subunits = new List<Subunit>();
                r.Subunits = SubunitsRepository.GetAll();
                return r;
            }
        }

        [HttpPost]
        [Route("getcompanies")]
        public DepartmentsServiceResponse GetCompanies(DepartmentsServiceRequest request) {
            // Mirrors getsubunits: only the company list is filled, under a read lock and with no
            // rights check.
            using( LockManager.Locker.ReadLock() ) {
                DepartmentsServiceResponse r = new DepartmentsServiceResponse();
                r.Departments = null;
                r.Subunits = null;
                r.Companies = new List<Company>();
                r.Companies = CompanysRepository.GetAll();
                return r;
            }
        }

        [HttpPost]
        [Route( "changeparent" )]
        public DepartmentsServiceResponse ChangeDepartmentParent( DepartmentsServiceRequest request ) {
            using( LockManager.Locker.WriteLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    DepartmentsServiceResponse r = new DepartmentsServiceResponse(  );
                    List<AdminRight> reqRights = new List<AdminRight>();
                    reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString()));
                    reqRights.Add(new AdminRight(AdminRight.ObjectTypeEnum.DEPARTMENT, AdminRight.ActionsEnum.UPDATE, request.Id.ToString()));
                    // Both the application-level and the department-specific UPDATE rights are
                    // required before re-parenting.
                    if(!checkAdminAllRights(reqRights)) {
                        InsufficientDepartmentRights( ref r, AdminRight.ObjectTypeEnum.APPLICATION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.MAN_DEPARTMENT.ToString() );
                        return r;
                    }
                    Department dep = DepartmentsRepository.Get( request.Id );
                    if( dep != null ) {
                        dep.ParentId = request.ParentId;
                        dep.Position = request.Position;
                        // A positive position triggers DecreasePositions for the new parent, the
                        // requested position and this department's id before the department is
                        // saved. A position of 0 or less skips that call.
                        if (dep.Position > 0) {
                            DepartmentsRepository.DecreasePositions(request.ParentId, request.Position, dep.Id);
                        }
                        // Update is called with false here, while the update endpoint passes true.
                        // ChangeParrent runs only after a successful Update, and on success the
                        // response carries the session's refreshed allowed departments and ids.
                        bool rez = DepartmentsRepository.Update( dep, false );
                        if( rez ) DepartmentsRepository.ChangeParrent( dep );
                        if( rez ) {
                            r.Departments = sessionData.GetAllowedDepartments();
                            r.AllowedDepartments = sessionData.GetAllowedDepartmentIds();
                        } else {
                            r.Status = DepartmentsServiceResponse.ChangeParentFailed;
                            r.Message = "csm_move_department_failed";

                            Department newParent = DepartmentsRepository.Get(request.ParentId);
                            // When the save fails and the new parent's Type is greater than the
                            // department's Type, a detailed message is assembled. For example, a
                            // parent of type 3 and a department of type 2 yield: mm_department,
                            // parent name, csm_cannot_be_new_parent_of, department name,
                            // csm_because, parent name, csm_type_is, 3, csm_and, department name,
                            // csm_type_is, 2. Other failures keep only the generic status and
                            // message.
                            if( newParent != null && newParent.Type > dep.Type ) {
                                r.ClientMessage = new List<Rest.Shared.Responses.MessageToTranslate>();
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "mm_department", false, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( newParent.Name, true, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_cannot_be_new_parent_of", false, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( dep.Name, true, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_because", false, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( newParent.Name, true, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_type_is", false, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( newParent.Type.ToString(), true, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_and", false, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( dep.Name, true, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_type_is", false, (int)ServiceIds.DepartmentService ) );
                                r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( dep.Type.ToString(), true, (int)ServiceIds.DepartmentService ) );
                            }

                        }
                    } else {
                        // An unknown department id yields ChangeParentFailed, with the requested
                        // id placed in the client message.
                        r.Status = DepartmentsServiceResponse.ChangeParentFailed;
                        r.Message = "error";
                        r.ClientMessage = new List<Rest.Shared.Responses.MessageToTranslate>();
                        r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "mm_department", false, (int)ServiceIds.DepartmentService ) );
                        r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( request.Id.ToString(), true, (int)ServiceIds.DepartmentService ) );
                        r.ClientMessage.Add( new Rest.Shared.Responses.MessageToTranslate( "csm_does_not_exist", false, (int)ServiceIds.DepartmentService ) );
                    }
                    // Commit runs on every branch past the rights check, including the failure
                    // branches.
                    t.Commit();
                    return r;
                }
            }
        }

        #region Checks
        /// <summary>
        /// Returns true when the request passes every check. Otherwise it returns false and leaves
        /// the failure's status and message in r. Head and deputy failures return immediately,
        /// while the code and parking checks only set retVal, so a later failing check overwrites
        /// an earlier one's status and message. All departments are loaded once, before any check
        /// runs.
        /// </summary>
        bool checkDepartmentData( DepartmentsServiceRequest request, DepartmentAction action, ref DepartmentsServiceResponse r ) {
            bool retVal = true;
            List<Department> deps = DepartmentsRepository.GetAll();
            // A head or deputy id of 0 or less means none is assigned and skips the lookup. A
            // positive id must resolve through FentevoObjectCollection<User>.GetIfSet.
            if( request.DepartmentHeadId > 0 ) {
                User dh = FentevoObjectCollection<User>.GetIfSet( request.DepartmentHeadId );
                if( dh == null ) {
                    retVal = false;
                    r.Status = DepartmentsServiceResponse.InvalidDepartmentHead;
                    r.Message = "mm_department_head_invalid";
                    r.Translated = false;
                    return false;
                }
            }
            if( request.DepartmentHeadDeputyId > 0 ) {
                User dhd = FentevoObjectCollection<User>.GetIfSet( request.DepartmentHeadDeputyId );
                if( dhd == null ) {
                    retVal = false;
                    r.Status = DepartmentsServiceResponse.InvalidDepartmentHeadDeputy;
                    r.Message = "mm_department_head_deputy_invalid";
                    r.Translated = false;
                    return false;
                }
            }
            foreach(Department d in deps) {
                // Null or empty codes never clash. On add, any department with the same code is a
                // clash. On update, the department's own row is ignored, so updating id 7 with the
                // code it already holds passes, while department 9 holding that code fails. The
                // loop stops at the first clash.
                if(!string.IsNullOrEmpty( request.Code ) && request.Code == d.Code && ( action == DepartmentAction.AddDepartment || ( action == DepartmentAction.UpdateDepartment && !( request.Id == d.Id  ) ) ) ) {
                    retVal = false;
                    r.Status = DepartmentsServiceResponse.InvalidDepartmentCode;
                    r.Message = "Invalid department code";

                    // ClientMessage is reset before AddMessagePart appends the four parts, so
                    // earlier parts are discarded.
                    r.ClientMessage = new List<Rest.Shared.Responses.MessageToTranslate>();
                    r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate("mm_department_code", false, 0));
                    r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate(request.Code, true, 0) );
                    r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate("csm_is_already_used_by_another_department", false, 0) );
                    r.AddMessagePart(new Rest.Shared.Responses.MessageToTranslate(d.Name, true, 0) );
                    
                    break;
                }
            }

            // With the parking addon licensed, each counter's location must pass
            // CheckPresenceConfigured. The first location that fails sets
            // PlaceNotConfiguredForParking with that place's name in the message and stops the
            // scan.
            if (CodeksConfigManager.haveLicense(FentevoApplicationNumber.CodeksAddons, FentevoAddonsNumber.CodeksAddonParking)) {
                if (request.ParkingCounterData != null) {
                    foreach (Domain.Counter counter in request.ParkingCounterData) {

                        Domain.Place counterLocation = PlacesRepository.GetPlace(counter.CounterLocationId);

                        if (!PlacesRepository.CheckPresenceConfigured(counterLocation)) {
                            retVal = false;
                            r.Status = DepartmentsServiceResponse.PlaceNotConfiguredForParking;
                            r.Message = counterLocation.Name + " is not configured for Parking";
                            break;
                        }
                    }
                }
            }

            return retVal;
        }
        #endregion

        /// <summary>
        /// Sets the InsufficientRights status and an English message built from the enum names. For
        /// example, CREATE, APPLICATION and MAN_DEPARTMENT give "User does not have required right
        /// CREATE on object APPLICATION [MAN_DEPARTMENT]", and the response is marked as already
        /// translated.
        /// </summary>
        void InsufficientDepartmentRights( ref DepartmentsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id ) {
            r.Status = DepartmentsServiceResponse.InsufficientRights;
            string errLog = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = errLog;
            r.Translated = true;
        }
    }
}
