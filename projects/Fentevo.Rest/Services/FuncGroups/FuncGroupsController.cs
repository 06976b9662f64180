/*
 * Serves REST endpoints that list, add, delete, update and execute function groups, each a group
 * record plus FuncGroupItem children linked by FuncGroupId. Every action builds a list of
 * AdminRight entries and passes it to checkAdminAnyRights. If that check fails,
 * InsufficientFuncGroupRights fills the response and the action returns early. Listing and
 * executing take an upgradable read lock, while add, delete and update hold a write lock around
 * their whole save-and-relink sequence. Successful actions finish with a trace message.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Fentevo.Rest.Controllers;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.DomainMapper;

namespace Fentevo.Rest.Services.FuncGroups
{
    [ApiController]
    [Route("access/funcgroups")]
    public class FuncGroupsController : FentevoWebApiControllerBase
    {
        public FuncGroupsController(IHttpContextAccessor httpContextAccessor) : base(typeof(FuncGroupsController), httpContextAccessor) {}


        [HttpPost]
        [Route("all")]
        public FuncGroupsServiceResponse GetFuncGroups()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                FuncGroupsServiceResponse res = new FuncGroupsServiceResponse();
                try
                {
                    // All six LIST menu rights go to checkAdminAnyRights in one list, but the
                    // failure message names only tamix_admin.
                    List<AdminRight> requiredRights = new List<AdminRight>();
                    requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.tamix_admin.ToString()) );				
                    requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.codeks5_menu_funkcie.ToString()) );				
                    requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.ta_funcgroup_list.ToString()) );				
                    requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.ta_funcgroup_add.ToString()) );				
                    requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.ta_funcgroup_edit.ToString()) );				
                    requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.ta_funcgroup_execute.ToString()) );				

                    if (!checkAdminAnyRights(requiredRights) )
                    {
                        InsufficientFuncGroupRights(ref res, AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.LIST, AdminRight.MenuActions.tamix_admin.ToString());
                        return res;
                    }

                    // The returned groups come from ACL filtered by the EXECUTE action, not by the
                    // LIST menu rights checked above.
                    res.FuncGroups = ACL.GetAllowedFuncGroups(AdminRight.ActionsEnum.EXECUTE);

                    // Each group's Items is overwritten with a fresh lookup of FuncGroupItem
                    // records whose FuncGroupId equals the group's Id.
                    foreach (FuncGroup item in res.FuncGroups)
                    {
                        item.Items = FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("FuncGroupId", item.Id);
                    }
                    
                    SaveTraceMessage(ServiceIds.ProcessFuncGroups, TraceAction.Read, typeof(FuncGroup), 0);
                }
                catch (CodeksACLException)
                {
                    // A CodeksACLException anywhere in the try block leaves Status untouched and
                    // returns an empty list instead of a rights error.
                    res.FuncGroups = new List<FuncGroup>();
                }

                return res;
            }
        }

        [HttpPost]
        [Route("add")]
        public FuncGroupsServiceResponse AddFuncGroup(FuncGroupsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                FuncGroupsServiceResponse res = new FuncGroupsServiceResponse();

                List<AdminRight> requiredRights = new List<AdminRight>();
                requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.tamix_admin.ToString()) );				

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientFuncGroupRights(ref res, AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.ADD, AdminRight.MenuActions.tamix_admin.ToString());
                    return res;
                }

                // res.Id is read from the request object after Save, and that same value is
                // stamped on every item as its FuncGroupId.
                FentevoObjectCollection<FuncGroup>.Save(request.FuncGroup);
                res.Id = request.FuncGroup.Id;

                // A null Items list saves the group with no items.
                if (request.FuncGroup.Items != null)
                {
                    foreach (var item in request.FuncGroup.Items)
                    {
                        item.FuncGroupId = res.Id;
                        FentevoObjectCollection<FuncGroupItem>.Save(item);
                    }
                }
                    

                SaveTraceMessage(ServiceIds.AddFuncGroups, TraceAction.Create, typeof(FuncGroup), res.Id);

                return res;
            }
        }

        [HttpPost]
        [Route("delete")]
        public FuncGroupsServiceResponse DeleteFuncGroup(FuncGroupsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                FuncGroupsServiceResponse res = new FuncGroupsServiceResponse();

                List<AdminRight> requiredRights = new List<AdminRight>();
                requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.tamix_admin.ToString()) );				

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientFuncGroupRights(ref res, AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.tamix_admin.ToString());
                    return res;
                }

                // The group is fetched once here to reach its Items and again for its own delete,
                // so child items are removed before the parent record.
                FuncGroup funcgr = FentevoObjectCollection<FuncGroup>.Get(request.FuncGroupId);

                FentevoObjectCollection<FuncGroupItem>.Delete(funcgr.Items);
                FentevoObjectCollection<FuncGroup>.Delete(FentevoObjectCollection<FuncGroup>.Get(request.FuncGroupId));
                
                SaveTraceMessage(ServiceIds.DeleteFuncGroups, TraceAction.Delete, typeof(FuncGroup), request.FuncGroupId);

                return res;

            }
        }

        [HttpPost]
        [Route("update")]
        public FuncGroupsServiceResponse UpdateFuncGroup(FuncGroupsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                FuncGroupsServiceResponse res = new FuncGroupsServiceResponse();

                List<AdminRight> requiredRights = new List<AdminRight>();
                requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.tamix_admin.ToString()) );				

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientFuncGroupRights(ref res, AdminRight.ObjectTypeEnum.GUI_MENU, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.tamix_admin.ToString());
                    return res;
                }

                // The group is saved first, then every stored item linked to its Id is deleted and
                // the request's items are saved again. The item set is therefore replaced
                // wholesale, and a null Items list leaves the group with none.
                FentevoObjectCollection<FuncGroup>.Save(request.FuncGroup);

                List<FuncGroupItem> oldItems = FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("FuncGroupId", request.FuncGroup.Id);
                FentevoObjectCollection<FuncGroupItem>.Delete(oldItems);
                
                if (request.FuncGroup.Items != null)
                {
                    foreach (var item in request.FuncGroup.Items)
                    {
                        // Each incoming item is relinked to the group Id, whatever FuncGroupId it
                        // arrived with.
                        item.FuncGroupId = request.FuncGroup.Id;
                        FentevoObjectCollection<FuncGroupItem>.Save(item);
                    }
                }

                SaveTraceMessage(ServiceIds.UpdateFuncGroups, TraceAction.Update, typeof(FuncGroup), request.FuncGroup.Id);

                return res;
            }
        }

        [HttpPost]
        [Route("execute")]
        public FuncGroupsServiceResponse ExecuteFuncGroup(FuncGroupsServiceRequest request)
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                FuncGroupsServiceResponse res = new FuncGroupsServiceResponse();

                List<AdminRight> requiredRights = new List<AdminRight>();
                // Execution is gated by a per-group FUNCTION_GROUP EXECUTE right keyed by the
                // group Id as a string, not by a menu right. For example, group 7 requires the
                // right on object "7".
                requiredRights.Add( new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION_GROUP, AdminRight.ActionsEnum.EXECUTE, request.FuncGroupId.ToString()) );

                if (!checkAdminAnyRights(requiredRights))
                {
                    InsufficientFuncGroupRights(ref res, AdminRight.ObjectTypeEnum.FUNCTION_GROUP, AdminRight.ActionsEnum.EXECUTE, request.FuncGroupId.ToString());
                    return res;
                }

                FuncGroup funcGroup = FentevoObjectCollection<FuncGroup>.Get(request.FuncGroupId);

                // The group's configured event is generated before any item runs, tagged with the
                // request description and the admin's Id.
                HardwareManager.Instance.GenerateEvent(funcGroup.GenerateEventId, request.Description, sessionData.Admin.Id);

                if (funcGroup.Items != null)
                {
                    foreach (var funcGroupItem in funcGroup.Items)
                    {
                        // Items run in list order, each with its own function, place and macro.
                        // The last two arguments are always 0.
                        HardwareManager.Instance.ExecuteFunction(funcGroupItem.Function, funcGroupItem.PlaceId, funcGroupItem.MacroId, 0, 0);
                    }
                }

                SaveTraceMessage(ServiceIds.ExecuteFuncGroups, TraceAction.Execute, typeof(FuncGroup), request.FuncGroupId);

                return res;
            }
        }

        /// <summary>
        /// This is the shared rights-failure path. It sets Status to -1 and builds an English
        /// message from the action, object type and id, for example "User does not have required
        /// right DELETE on object GUI_MENU [tamix_admin]". It also sets Translated to true, unlike
        /// the key-style message in the export controller.
        /// </summary>
        private void InsufficientFuncGroupRights(ref FuncGroupsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string message = $"User does not have required right {action} on object {type} [{id}]";
            r.Message = message;
            r.Translated = true;
        }
    }
}
