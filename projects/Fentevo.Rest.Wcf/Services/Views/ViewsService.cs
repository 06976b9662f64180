/*
 * Reads and edits floor-plan views and the objects placed on them. Each public method takes a lock
 * from LockManager.Locker and builds a one-entry list with the ADD_MENU right it needs on the
 * Views menu (READ, EDIT or DELETE). It checks that list with checkAdminAnyRights, and on failure
 * fills the response through InsufficientViewRights and returns at once. Otherwise it calls
 * ViewsRepository or ViewObjectsRepository and records a trace message under its ServiceIds and
 * TraceAction. The two reads catch CodeksACLException and return an empty list, while the writes
 * catch nothing.
 */
using Fentevo.FentevoLib.Logger;
namespace Fentevo.Rest.Services.Views
{
    using Fentevo.Application.Managers;
    using Fentevo.Application.Repositories;
    using Fentevo.Domain;
    using Fentevo.FentevoLib.Definitions;

    /// <summary>
    /// Floor-plan views and the objects placed on them. Reads take the shared upgradable read lock
    /// and writes take the write lock, so a save or delete never runs while a read is in progress.
    /// </summary>
    /// <summary>
    /// The service behind IViewsService (monitoring views and their objects).
    /// </summary>
    public class ViewsService : ServiceBase, IViewsService
    {
        private readonly IMessageLog log;

        public ViewsService()
        {
            log = GetLogger(typeof(ViewsService));
        }

        public ViewsServiceResponse ReadObjects()
        {
            // The lock covers the rights check, the repository read and the trace. The using block
            // releases it on the early return and on any exception too.
            using (LockManager.Locker.UpgradableReadLock())
            {
                ViewsServiceResponse response = new ViewsServiceResponse();
                try
                {
                    List<AdminRight> rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.READ, Fentevo.Domain.AdminRight.MenuActions.Views.ToString())
                    };

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientViewRights(ref response, AdminRight.ObjectTypeEnum.ADD_MENU, Fentevo.Domain.AdminRight.ActionsEnum.READ, Fentevo.Domain.AdminRight.MenuActions.Views.ToString());
                        return response;
                    }

                    // ToList enumerates the repository result while the lock is still held, so the
                    // response carries a filled list rather than a deferred query.
                    response.ViewObjects = ViewObjectsRepository.ReadViewObjects().ToList();
                    SaveTraceMessage(ServiceIds.VIEWS_READ_OBJECTS, TraceAction.READ, typeof(Domain.View), 0, "Got all view objects");
                }
                catch (CodeksACLException)
                {
                    // A CodeksACLException from the check or the read gives an empty list rather
                    // than an error, and then no trace message is written.
                    response.ViewObjects = new List<ViewObject>();
                }
                return response;
            }
        }

        /// <summary>
        /// Works like ReadObjects, with the same READ right, but returns the views themselves.
        /// </summary>
        public ViewsServiceResponse ReadViews()
        {
            using (LockManager.Locker.UpgradableReadLock())
            {
                ViewsServiceResponse response = new ViewsServiceResponse();
                try
                {
                    List < AdminRight > rights = new List<AdminRight>
                    {
                        new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.READ, Fentevo.Domain.AdminRight.MenuActions.Views.ToString())
                    };

                    if (!checkAdminAnyRights(rights))
                    {
                        InsufficientViewRights(ref response, AdminRight.ObjectTypeEnum.ADD_MENU, Fentevo.Domain.AdminRight.ActionsEnum.READ, Fentevo.Domain.AdminRight.MenuActions.Views.ToString());
                        return response;
                    }

                    response.Views = ViewsRepository.ReadViews().ToList();
                    SaveTraceMessage(ServiceIds.VIEWS_READ_VIEWS, TraceAction.READ, typeof(Domain.View), 0, "Got all views");
                }
                catch (CodeksACLException)
                {
                    // As in ReadObjects, an access-control exception leaves an empty Views list
                    // and writes no trace.
                    response.Views = new List<Domain.View>();
                }
                return response;
            }
        }

        /// <summary>
        /// With no catch in this method, a failed parse or a repository exception leaves it and
        /// reaches the caller. The write lock is still released.
        /// </summary>
        public ViewsServiceResponse SaveObject(ViewsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ViewsServiceResponse response = new ViewsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.EDIT, Fentevo.Domain.AdminRight.MenuActions.Views.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientViewRights(ref response, AdminRight.ObjectTypeEnum.ADD_MENU, Fentevo.Domain.AdminRight.ActionsEnum.EDIT, Fentevo.Domain.AdminRight.MenuActions.Views.ToString());
                    return response;
                }

                ViewObject viewObject;
                // Parsing ignores case, so differing case in request.Type matches the same member.
                // A null or unknown Type throws here, before any repository call.
                var viewType = (ViewObject.ViewObjectType)Enum.Parse(typeof(ViewObject.ViewObjectType), request.Type, true);

                // An Id of 0 means a new object: for example, Id 0 goes to AddViewObject and the
                // response gets the new Id, while Id 12 updates object 12.
                if (request.Id == 0)
                {
                    viewObject = ViewObjectsRepository.AddViewObject(viewType, request.X, request.Y, request.ObjectId, request.ViewId);
                    response.Id = viewObject.Id;
                }
                else
                {
                    viewObject = ViewObjectsRepository.UpdateViewObject(request.Id, viewType, request.X, request.Y, request.ObjectId, request.ViewId);
                    response.Id = viewObject.Id;
                }

                // The trace records response.Id, which is the new Id after an add.
                SaveTraceMessage(ServiceIds.VIEWS_SAVE_OBJECT, TraceAction.UPDATE, typeof(ViewObject), response.Id);
                return response;
            }
        }

        public ViewsServiceResponse DeleteObject(ViewsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ViewsServiceResponse response = new ViewsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.DELETE, Fentevo.Domain.AdminRight.MenuActions.Views.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientViewRights(ref response, AdminRight.ObjectTypeEnum.ADD_MENU, Fentevo.Domain.AdminRight.ActionsEnum.DELETE, Fentevo.Domain.AdminRight.MenuActions.Views.ToString());
                    return response;
                }
                // The Id is passed straight to the repository, with no check here that the object
                // exists.
                ViewObjectsRepository.DeleteViewObject(request.Id);

                SaveTraceMessage(ServiceIds.VIEWS_DELETE_OBJECT, TraceAction.DELETE, typeof(ViewObject), request.Id);
                return response;
            }
        }

        /// <summary>
        /// A request can carry three optional parts: one View, a batch of Views and a batch of
        /// Objects. They are saved in that order, each on its own call. If a call throws partway
        /// through, the earlier saves are not undone here.
        /// </summary>
        public ViewsServiceResponse SaveView(ViewsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ViewsServiceResponse response = new ViewsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.EDIT, Fentevo.Domain.AdminRight.MenuActions.Views.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientViewRights(ref response, AdminRight.ObjectTypeEnum.ADD_MENU, Fentevo.Domain.AdminRight.ActionsEnum.EDIT, Fentevo.Domain.AdminRight.MenuActions.Views.ToString());
                    return response;
                }

                Domain.View view;

                if (request.View != null)
                {
                    // Only this single view sets response.Id.
                    view = ViewsRepository.SaveView(request.View);

                    response.Id = view.Id;
                }

                if (request.Views != null)
                {
                    // The results of the batch saves are discarded, so their Ids never reach the
                    // response.
                    foreach (var item in request.Views)
                        ViewsRepository.SaveView(item);
                }

                if (request.Objects != null)
                {
                    foreach (var item in request.Objects)
                    {
                        // Each object goes to UpdateViewObject whatever its Id. SaveObject, by
                        // contrast, adds an object when its Id is 0.
                        var viewType = (ViewObject.ViewObjectType)Enum.Parse(typeof(ViewObject.ViewObjectType), item.Type, true);
                        ViewObjectsRepository.UpdateViewObject(item.Id, viewType, item.X, item.Y, item.ObjectId, item.ViewId);
                    }
                }
                // When request.View is null, the traced Id is whatever the response starts with.
                SaveTraceMessage(ServiceIds.VIEWS_SAVE_VIEW, TraceAction.UPDATE, typeof(Domain.View), response.Id);
                return response;
            }
        }

        public ViewsServiceResponse DeleteView(ViewsServiceRequest request)
        {
            using (LockManager.Locker.WriteLock())
            {
                ViewsServiceResponse response = new ViewsServiceResponse();
                List<AdminRight> rights = new List<AdminRight>
                {
                    new AdminRight(AdminRight.ObjectTypeEnum.ADD_MENU, AdminRight.ActionsEnum.DELETE, Fentevo.Domain.AdminRight.MenuActions.Views.ToString())
                };

                if (!checkAdminAnyRights(rights))
                {
                    InsufficientViewRights(ref response, AdminRight.ObjectTypeEnum.ADD_MENU, Fentevo.Domain.AdminRight.ActionsEnum.DELETE, Fentevo.Domain.AdminRight.MenuActions.Views.ToString());
                    return response;
                }

                // The view is deleted by request.Id, with no check here for objects still placed
                // on it.
                ViewsRepository.DeleteView(request.Id);

                SaveTraceMessage(ServiceIds.VIEWS_DELETE_VIEW, TraceAction.DELETE, typeof(Domain.View), request.Id);
                return response;
            }
        }

        /// <summary>
        /// Sets Status to -1 and builds a message from the action, the object type and the id. For
        /// example, DELETE on ADD_MENU with id "Views" gives "User does not have required right
        /// DELETE on object ADD_MENU [Views]".
        /// </summary>
        private void InsufficientViewRights(ref ViewsServiceResponse r, AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            r.Status = -1;
            string m = "User does not have required right " + action.ToString() + " on object " + type.ToString() + " [" + id + "]";
            r.Message = m;
            r.Translated = true;
        }
    }
}
