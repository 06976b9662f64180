/*
 * Lists, creates, updates, deletes and executes function groups, each of which owns a set of
 * function items. Every public method takes the shared lock, a write lock for changes and an
 * upgradable read lock for listing and execution. It then builds a list of admin rights and
 * continues if checkAdminAnyRights accepts any one of them; otherwise InsufficientFuncGroupRights
 * fills in the response and the method returns early. Groups and items are stored through
 * FentevoObjectCollection, and items are linked to their group only by FuncGroupId, which the
 * service sets before each save. Each successful operation ends with a trace record of its action
 * and group id.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Xml;

using Fentevo.Application;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.Rest.Shared.Responses;
using Fentevo.FentevoLib.Definitions;




namespace Fentevo.Rest.Services.FuncGroups
{
    /// <summary>
    /// Service for working with user defined function groups
    /// </summary>
    public class FuncGroupsService : ServiceBase, IFuncGroupsService
    {
        /// <summary>
        /// Gets user defined function groups and their functions
        /// </summary>
        /// <returns></returns>

        public FuncGroupsServiceResponse GetFuncGroups()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                FuncGroupsServiceResponse r = new FuncGroupsServiceResponse();
                try
                {
                    // Any one of these six menu rights allows reading, so screens other than
                    // function-group management can load the list.
                    List<AdminRight> ar_toCheck = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.ManageUser_def_funcs.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.MainMenu_home.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.MngOrgChartOnPlace_org_chart.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.MainMenu_adminUsr.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.MainMenu_cmt_groups.ToString()),
                        new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.MainMenu_mngStatuses.ToString())
                    };

                    if (!checkAdminAnyRights(ar_toCheck))
                    {
                        // The failure message names only the ManageUser_def_funcs right, even
                        // though any of the six would have been enough.
                        InsufficientFuncGroupRights(ref r, AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.ManageUser_def_funcs.ToString());
                        return r;
                    }
                    // Only groups that the ACL allows for the CREATE action are returned, not
                    // every stored group.
                    r.FuncGroups = this.ACL.GetAllowedFuncGroups(AdminRight.ActionsEnum.CREATE);

                    foreach (FuncGroup fg in r.FuncGroups)
                    {
                        // Items are loaded separately for each group by FuncGroupId and replace
                        // whatever Items held, so n groups cost n lookups.
                        fg.Items = FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("FuncGroupId", fg.Id);
                    }
                    SaveTraceMessage(TraceAction.READ, typeof(FuncGroup));
                }
                catch (CodeksACLException)
                {
                    // An ACL exception anywhere in the try block produces an empty list instead of
                    // an error, and no trace is written.
                    r.FuncGroups = new List<FuncGroup>();
                }
                return r;
            }

        }

        /// <summary>
        /// Inserts user defined function group and function relations
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public FuncGroupsServiceResponse AddFuncGroup(FuncGroupsServiceRequest request)
        {
            // The write lock keeps the group and its items from being read while they are partly
            // saved.
            using (LockManager.Locker.WriteLock())
            {
                FuncGroupsServiceResponse r = new FuncGroupsServiceResponse();

                
                List<AdminRight> ar_toCheck = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.WRITE, AdminRight.MenuActions.ManageUser_def_funcs.ToString())                  
                };

                if (!checkAdminAnyRights(ar_toCheck))
                {
                    InsufficientFuncGroupRights(ref r, AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.WRITE, AdminRight.MenuActions.ManageUser_def_funcs.ToString());
                    return r;
                }

                // The group is saved first because r.Id is read right after Save and the items
                // below are linked to that id.
                FentevoObjectCollection<FuncGroup>.Save(request.FuncGroup);
                r.Id = request.FuncGroup.Id;

                // A group with null Items is saved on its own, with no items.
                if (request.FuncGroup.Items != null)
                {
                    foreach (FuncGroupItem funcGroupItem in request.FuncGroup.Items)
                    {
                        // Any FuncGroupId the client put on an item is overwritten with the new
                        // group's id.
                        funcGroupItem.FuncGroupId = r.Id;
                        FentevoObjectCollection<FuncGroupItem>.Save(funcGroupItem);
                    }
                }               

                SaveTraceMessage(TraceAction.CREATION, typeof(FuncGroup), r.Id);
                return r;
            }
        }

        /// <summary>
        /// Deletes user defined function group and function relations
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public FuncGroupsServiceResponse DeleteFuncGroup(FuncGroupsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                FuncGroupsServiceResponse r = new FuncGroupsServiceResponse();

                
                List<AdminRight> ar_toCheck = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.ManageUser_def_funcs.ToString())                   
                };

                if (!checkAdminAnyRights(ar_toCheck))
                {
                    InsufficientFuncGroupRights(ref r, AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.DELETE, AdminRight.MenuActions.ManageUser_def_funcs.ToString());
                    return r;
                }

                // The group is loaded to reach its Items. Items are deleted before the group, so
                // no item is left pointing to a removed group.
                FuncGroup func = FentevoObjectCollection<FuncGroup>.Get(request.FuncGroupId);
                FentevoObjectCollection<FuncGroupItem>.Delete(func.Items);
                // The group is fetched a second time here rather than reusing func.
                FentevoObjectCollection<FuncGroup>.Delete(FentevoObjectCollection<FuncGroup>.Get(request.FuncGroupId));
                SaveTraceMessage(TraceAction.DELETION, typeof(FuncGroup), request.FuncGroupId);
                return r;
            }
        }

        /// <summary>
        /// Update user defined function group and function relations
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public FuncGroupsServiceResponse UpdateFuncGroup(FuncGroupsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                FuncGroupsServiceResponse r = new FuncGroupsServiceResponse();

              
                List<AdminRight> ar_toCheck = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.ManageUser_def_funcs.ToString())
                };

                if (!checkAdminAnyRights(ar_toCheck))
                {
                    InsufficientFuncGroupRights(ref r, AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.UPDATE, AdminRight.MenuActions.ManageUser_def_funcs.ToString());
                    return r;
                }

                // Update replaces the whole item set. If the stored items are A and B and the
                // request holds B and C, then A and B are deleted and B and C are saved.
                FentevoObjectCollection<FuncGroup>.Save(request.FuncGroup);

                List<FuncGroupItem> gfis = FentevoObjectCollection<FuncGroupItem>.GetByPropertyIfSet("FuncGroupId", request.FuncGroup.Id);
                // The rows to delete come from storage by FuncGroupId, not from the request, so
                // items the client dropped are removed too.
                FentevoObjectCollection<FuncGroupItem>.Delete(gfis);

                if (request.FuncGroup.Items != null)
                {
                    foreach (FuncGroupItem funcGroupItem in request.FuncGroup.Items)
                    {
                        // Items are relinked to the request's group id before saving, as in
                        // AddFuncGroup.
                        funcGroupItem.FuncGroupId = request.FuncGroup.Id;
                        FentevoObjectCollection<FuncGroupItem>.Save(funcGroupItem);
                    }
                }

                SaveTraceMessage(TraceAction.UPDATE, typeof(FuncGroup), request.FuncGroup.Id);
                return r;
            }
        }

        /// <summary>
        /// Executes a user defined function group: generates the group's event and executes all of its functions.
        /// Requires the right to execute user defined functions or the right on the function group itself.
        /// Note that this function inserts the event regardless of rights on Event object.
        /// </summary>
        /// <param name="request"></param>
        /// <returns>Returns service response with adequate status</returns>
        public FuncGroupsServiceResponse ExecuteFuncGroup(FuncGroupsServiceRequest request)
        {
            // Execution takes only an upgradable read lock, even though it generates an event and
            // runs functions.
            using (LockManager.Locker.UpgradableReadLock())
            {
                FuncGroupsServiceResponse r = new FuncGroupsServiceResponse();

               
                // Either the general right to execute user-defined functions or the CREATE right
                // on this group's id, given as a string, is enough.
                List<AdminRight> ar_toCheck = new List<AdminRight>
                {                   
                    new AdminRight(AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.ManageUser_def_funcs.ToString()),
                    new AdminRight(AdminRight.ObjectTypeEnum.FUNC_GROUP, AdminRight.ActionsEnum.CREATE, request.FuncGroupId.ToString())
                };

                if (!checkAdminAnyRights(ar_toCheck))
                {
                    // As in GetFuncGroups, the message names only the first right.
                    InsufficientFuncGroupRights(ref r, AdminRight.ObjectTypeEnum.FUNCTION, AdminRight.ActionsEnum.EXECUTE, AdminRight.MenuActions.ManageUser_def_funcs.ToString());
                    return r;
                }

                FuncGroup func = FentevoObjectCollection<FuncGroup>.Get(request.FuncGroupId);

                // The group's event is generated before any function runs, using the session
                // admin's id.
                HardwareManager.Instance.GenerateEvent(func.GenerateEventId, request.Description, sessionData.Admin.Id);
                if (func.Items != null)
                {
                    foreach (FuncGroupItem function in func.Items)
                    {
                        // Functions run one by one in the order of Items, each with its own place
                        // and macro, and the last argument is always 0.
                        HardwareManager.Instance.ExecuteFunction(function.Function, function.PlaceId, function.MacroId, 0);
                    }
                }


                // The trace is written only after every function call has returned.
                SaveTraceMessage(TraceAction.EXECUTE, typeof(FuncGroup), request.FuncGroupId);
                return r;
            }
        }
        /// <summary>
        /// Helper function to create a valid rights problem response
        /// </summary>
        /// <param name="r"></param>
        /// <param name="type"></param>
        /// <param name="action"></param>
        /// <param name="id"></param>
        public void InsufficientFuncGroupRights(ref FuncGroupsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, String id)
        {
            // The message is built as literal English text, which is why Translated is true. For
            // action WRITE, type FUNCTION and id "ManageUser_def_funcs" it reads "User does not
            // have required right WRITE on object FUNCTION [ManageUser_def_funcs]".
            r.Status = FuncGroupsServiceResponse.InsufficientRights;
            String msg = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = msg;
            r.Translated = true;
        }
    }


}
