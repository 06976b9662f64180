/*
 * Serves delivery-type records over HTTP POST: list all, fetch one by id, and save. Each action
 * takes the shared upgradable read lock from LockManager, opens a database transaction inside it,
 * calls DeliveryTypesRepository, records a trace entry and commits before returning a
 * DeliveryTypeServiceResponse. Because the transaction is nested in the lock's using block, it is
 * disposed before the lock is released.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories.CodeRegisters;
using Fentevo.DAL;
using Fentevo.Domain.CodeRegisters;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Shared.Responses;

using Microsoft.AspNetCore.Mvc;

namespace Fentevo.Rest.Services.CodeRegisters {
    [ApiController]
    [Route( "CodeRegisters/DeliveryTypeService" )]
    public class DeliveryTypeController : FentevoWebApiControllerBase {

        public DeliveryTypeController( IHttpContextAccessor httpContextAccessor )
            : base( typeof( DeliveryTypeController ), httpContextAccessor ) {
        }

        [HttpPost]
        [Route( "GetAll" )]
        public DeliveryTypeServiceResponse GetAllDeliveryTypes() {
            using( Application.Managers.LockManager.Locker.UpgradableReadLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    DeliveryTypeServiceResponse r = new DeliveryTypeServiceResponse();
                    r.DeliveryTypes = DeliveryTypesRepository.GetAll();
                    // Entity id 0 is logged because this read covers the whole register rather
                    // than one record.
                    SaveTraceMessage( ServiceIds.DeliveryTypeGetAll, TraceAction.READ, typeof( DeliveryType ), 0, "Get all delivery types" );
                    t.Commit();
                    return r;
                }
            }
        }

        [HttpPost]
        [Route( "Get" )]
        public DeliveryTypeServiceResponse GetDeliveryType( int id ) {
            using( Application.Managers.LockManager.Locker.UpgradableReadLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    DeliveryTypeServiceResponse r = new DeliveryTypeServiceResponse();
                    r.DeliveryTypes = new List<DeliveryType>();
                    DeliveryType dt = DeliveryTypesRepository.Get( id );
                    // When the repository returns null, the response keeps an empty list and gets
                    // the DoesNotExist status. No trace entry is written and Commit is not called,
                    // so the transaction is only disposed.
                    if( dt != null ) {
                        r.DeliveryTypes.Add( dt );
                        SaveTraceMessage( ServiceIds.DeliveryTypeGet, TraceAction.READ, typeof( DeliveryType ), dt.Id, "Read delivery type" );
                        t.Commit();
                    } else {
                        r.Status = DeliveryTypeServiceResponse.DoesNotExist;
                        r.Message = "DeliveryType z zahtevanim id ne obstaja";
                    }
                    return r;
                }
            }
        }

        [HttpPost]
        [Route( "Save" )]
        public DeliveryTypeServiceResponse SaveDeliveryType( DeliveryType DeliveryType ) {
            using( Application.Managers.LockManager.Locker.UpgradableReadLock() ) {
                using( FentevoTransaction t = DBManager.dbHelper.BeginTransaction() ) {
                    DeliveryTypeServiceResponse r = new DeliveryTypeServiceResponse();
                    // Save returns the record's id, which is used only when the posted object is
                    // new.
                    int id = DeliveryTypesRepository.Save( DeliveryType );
                    TraceAction ta = TraceAction.UPDATE;
                    string msg = "Save delivery type";
                    // Id 0 marks a new record. For example, posting Id 0 when Save returns 12
                    // gives a response object with Id 12 and an INSERT trace on 12. Posting Id 5
                    // keeps 5 and logs UPDATE.
                    if( DeliveryType.Id == 0 ) {
                        DeliveryType.Id = id;
                        ta = TraceAction.INSERT;
                        msg = "Save new delivery type";
                    }
                    r.DeliveryTypes = new List<DeliveryType>();
                    r.DeliveryTypes.Add( DeliveryType );
                    SaveTraceMessage( ServiceIds.DeliveryTypeSave, ta, typeof( DeliveryType ), DeliveryType.Id, msg );
                    t.Commit();
                    return r;
                }
            }
        }
    }
}
