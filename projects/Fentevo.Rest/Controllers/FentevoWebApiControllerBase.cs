/*
 * Serves as the base for REST controllers. The constructor reads a session object from
 * HttpContext.Items, turns a wildcard Accept header into the request's own media type, and creates
 * a logger tagged with the caller. Derived controllers then call its helpers to check session
 * status, admin rights, licences and access-group visibility; on failure these fill a response
 * object with a status and message. The trace helpers write an audit row with caller, address and
 * referer under a global write lock, and add per-property diff rows when old and new objects can
 * be compared. Most helpers use sessionData with the null-forgiving operator, so they assume a
 * session was found.
 */
using System;
using System.Collections.Generic;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace Fentevo.Rest.Controllers
{
    public class FentevoWebApiControllerBase : ControllerBase
    {
        protected readonly IMessageLog log;

        /// <summary>
        /// Stays null when the request carried no "FentevoSession" item. Members that use
        /// sessionData! or ACL then throw NullReferenceException, so callers need a session first.
        /// </summary>
        protected Session? sessionData { get; set; }

        /// <summary>
        /// Yields "" when there is no session or its id is null, so GetSessionId never hands out
        /// null.
        /// </summary>
        private string? sessionId => sessionData?.SessionId ?? "";

        public ACL? ACL => sessionData?.ACL;

        public UserACL? userACL => sessionData?.userACL;

        protected string RemoteIpAddress
        {
            get => HttpContext?.Connection?.RemoteIpAddress?.ToString() ?? string.Empty;
        }

        protected string Referer
        {
            get => HttpContext?.Request?.GetTypedHeaders().Referer?.GetComponents(
                UriComponents.Scheme | UriComponents.Host | UriComponents.Port | UriComponents.Path,
                System.UriFormat.UriEscaped)  ?? string.Empty;
        }


        protected SessionTypes CurrentSessionType => sessionData?.SessionType ?? SessionTypes.None;

        // Sets SessionType for REST API

        public FentevoWebApiControllerBase(
            Type type, IHttpContextAccessor httpContextAccessor)
        {
            // With no accessor or context, sessionData stays null and the logger gets an empty
            // session tag.
            if (httpContextAccessor?.HttpContext != null)
            {
                if (httpContextAccessor.HttpContext.Request?.Headers != null && !httpContextAccessor.HttpContext.Request.Headers.Accept.Any(a => a != "*/*") &&
                    httpContextAccessor.HttpContext.Request.Headers.ContentType.Count > 0)
                {
                    httpContextAccessor.HttpContext.Request.Headers.Accept = httpContextAccessor.HttpContext.Request.Headers.ContentType.First()?.Split(';').First();
                }
                // The session object is read from the request items under "FentevoSession". When
                // the entry is missing, sessionData stays null and CurrentSessionType is None.
                if (httpContextAccessor.HttpContext.Items.TryGetValue("FentevoSession", out object? sessionNo))
                {
                    // A value of another type stored under this key makes the cast throw
                    // InvalidCastException.
                    sessionData = (Session)sessionNo!;
                }
            }

            // The tag passed to the logger is "name [Admin]", "name [User]" or empty for other
            // session types.
            var session = "";
            if (CurrentSessionType == SessionTypes.Admin)
            {
                session = $"{sessionData!.Admin.Username} [Admin]";
            }
            else if (CurrentSessionType == SessionTypes.Applicant)
            {
                session = $"{sessionData!.User.Username} [User]";
            }

            log = MessageLogFactory.GetMessageLogger(type, session);
        }


        private bool IsValidSession()
        {
            // This looks only at the resolved session type, not at the server-side status that
            // ValidateSession asks SessionManager about.
            return CurrentSessionType != SessionTypes.None;
        }

        protected bool ValidateSession(IServiceResponse response)
        {
            // A missing session sends "" as the id. Any status other than Valid marks the response
            // INVALID_SESSION.
            if (SessionManager.CheckAnySessionStatus(GetSessionId()) != Application.Managers.SessionStatus.Valid)
            {
                response.Message = "InvalidSession";
                response.Status = Status.INVALID_SESSION;
                return false;
            }
            return true;
        }

        protected bool checkAdminAnyRights(List<AdminRight> validRights)
        {
            // Returns at the first granted right. An empty list gives false.
            foreach (var checkRight in validRights)
            {
                if (ACL.HasRight(checkRight.ObjectType, checkRight.Action, checkRight.ObjectId))
                {
                    return true;
                }
            }
            return false;
        }

        protected bool checkAdminAllRights(List<AdminRight> validRights)
        {
            // Stops at the first missing right. An empty list gives true.
            foreach (var checkRight in validRights)
            {
                if (!ACL.HasRight(checkRight.ObjectType, checkRight.Action, checkRight.ObjectId))
                {
                    return false;
                }
            }
            return true;
        }

        protected bool HasRight(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            return sessionData!.HasRight(type, action, id);
        }

        protected bool HasDepartmentRight(User user)
        {
            return sessionData!.HasDepartmentRight(user);
        }

        protected bool HasTimeAttendanceRight(User user, AdminRight.ActionsEnum action, bool checkYearData = false, bool checkStatisticEdit = false)
        {
            return sessionData!.HasTimeAttendanceRight(user, action, checkYearData, checkStatisticEdit);
        }

        protected bool IsSessionUser(int userId)
        {
            return sessionData!.IsSessionUser(userId);
        }

        protected bool IsAdminSession(IServiceResponse response)
        {
            // Besides returning false, this writes the failure status into the response for the
            // caller to send back.
            if (sessionData!.SessionType != SessionTypes.Admin)
            {
                response.Message = "Not administrator session";
                response.Status = Status.NOT_AN_ADMIN_SESSION;
                return false;
            }
            return true;
        }

        protected bool IsAdminSession()
        {
            return sessionData!.SessionType == SessionTypes.Admin;
        }

        protected bool IsUserSession()
        {
            return sessionData!.SessionType == SessionTypes.Applicant;
        }

        protected bool IsSuperAdmin()
        {
            return sessionData!.IsSuperAdmin;
        }

        protected string GetSessionId()
        {
            return sessionId!;
        }

        protected string GetUsersLanguage()
        {
            var session = sessionData!;
            // An admin's non-empty language wins. Otherwise a user's is used, and the configured
            // default remains when neither is set. An admin with an empty language falls through
            // to the user check.
            string lang = CodeksConfigManager.codeksDefaultLanguage;
            if (session.Admin != null && session.Admin.Language != null && session.Admin.Language != string.Empty)
            {
                lang = session.Admin.Language;
            }
            else
            {
                if (session.User != null && session.User.Language != null && session.User.Language != string.Empty)
                {
                    lang = session.User.Language;
                }
            }
            return lang;
        }

        protected ReportCreatorInfo ReportCreator => sessionData!.ReportCreator;

        protected void SaveTraceMessageWithDiff(ServiceIds serviceId, TraceAction traceAction, Type objectType, object oldObject, object newObject, int objectId = 0, string? message = null, ServiceTraceTypes? traceType = null, DateTime? dateParamFrom = null, DateTime? dateParamTo = null)
        {
            // Only reorders the arguments so both objects reach SaveTraceMessage and the diff step
            // can run.
            SaveTraceMessage(serviceId, traceAction, objectType, objectId, message, traceType, dateParamFrom, dateParamTo, oldObject, newObject);
        }

        protected void SaveTraceMessage(
            ServiceIds serviceId,
            TraceAction traceAction,
            Type objectType,
            int objectId = 0,
            string? message = null,
            ServiceTraceTypes? traceType = null,
            DateTime? dateParamFrom = null,
            DateTime? dateParamTo = null,
            object? oldObject = null,
            object? newObject = null)
        {
            // Logged before the lock is taken. objectId appears only when it is positive.
            log.LogMessage(global::Fentevo.FentevoLib.Logger.Message.TRACE_MSG, serviceId.ToString(), "objectType=" + objectType + (objectId > 0 ? " objectId=" + objectId : ""));

            // Building the row and inserting it and its detail rows all happen while the write
            // lock is held. This keeps them together with respect to other code using
            // LockManager.Locker.
            using (LockManager.Locker.WriteLock())
            {
                var traceMessage = new TraceMessage();

                if (CurrentSessionType == SessionTypes.Admin && sessionData!.Admin != null)
                {
                    traceMessage.AdminId = sessionData.Admin.Id;
                    traceMessage.CallerType = ServiceCallerTypes.Admin;
                    traceMessage.UserId = 0;
                }
                else if (CurrentSessionType == SessionTypes.Applicant && sessionData!.User != null)
                {
                    traceMessage.AdminId = 0;
                    traceMessage.UserId = sessionData.User.Id;
                    traceMessage.CallerType = ServiceCallerTypes.User;
                }
                else
                {
                    // Without an admin or applicant session, a LOGON trace stores objectId as
                    // AdminId, and UserId and CallerType keep their defaults.
                    if (traceAction == TraceAction.LOGON)
                    {
                        traceMessage.AdminId = objectId;
                    }
                    else
                    {
                        traceMessage.AdminId = 0;
                    }
                }

                traceMessage.Action = traceAction;
                traceMessage.ObjectType = objectType.Name;
                traceMessage.ObjectId = objectId;
                traceMessage.Time = DateTime.Now;
                // Truncates to 255 characters, so a 300-character message keeps its first 255. A
                // null message stays null.
                traceMessage.Message = message?[..Math.Min(message.Length, 255)];
                traceMessage.ServiceId = serviceId;
                traceMessage.RemoteAddress = RemoteIpAddress;
                // TraceType and the date parameters are set only when supplied; otherwise
                // TraceMessage's own defaults remain.
                if (traceType != null)
                {
                    traceMessage.TraceType = traceType.Value;
                }
                traceMessage.Referer = Referer;
                if (dateParamFrom != null) traceMessage.DateParamFrom = dateParamFrom.Value;
                if (dateParamTo != null) traceMessage.DateParamTo = dateParamTo.Value;

                // The returned id is the key each TraceMessageDetail row points back to.
                var savedMsgId = TraceMessageMap.Insert(traceMessage);

                // Details are written only when both objects are given and have the same runtime
                // type, and that type implements IDiffableFentevoObject. Otherwise only the main
                // trace row is saved.
                if (oldObject != null && newObject != null)
                {
                    var objType = newObject.GetType();
                    if (oldObject.GetType() == objType)
                    {
                        // new and old objects are of the same IDiffableFentevoObject type

                        if (typeof(IDiffableFentevoObject).IsAssignableFrom(objType))
                        {
                            var dif = newObject as IDiffableFentevoObject;
                            // A null diff result means no detail rows are written.
                            var objectDiff = dif!.DiffObject(oldObject);
                            if (objectDiff != null)
                            {
                                foreach (var d in objectDiff.DiffPropertyList)
                                {
                                    TraceMessageDetailMap.Insert(new TraceMessageDetail(savedMsgId, d));
                                }
                            }
                        }
                    }
                }
            }
        }

        protected bool CheckRights<T>(ServiceResponseBase response, int fentevoApplicationNumber, Int32 fentevoAppsNumber, AdminRight.ObjectTypeEnum objectType, AdminRight.ActionsEnum action, String objectId)
        {
            // The session type picks the check. Any type other than Admin or Applicant marks the
            // response INVALID_SESSION.
            switch (sessionData!.SessionType)
            {
                case SessionTypes.Admin:
                    // T is used only to name the object type in the insufficient-rights message.
                    if (!CheckAdminRights<T>(response, action, objectType, objectId))
                        return false;
                    break;
                case SessionTypes.Applicant:
                    if (!CheckUserRights<T>(response, action, fentevoApplicationNumber,fentevoAppsNumber, objectId))
                        return false;
                    break;
                default:
                    response.SetMessageInvalidSession(Status.INVALID_SESSION);
                    return false;
            }
            return true;
        }

        private bool CheckUserRights<T>(ServiceResponseBase response, AdminRight.ActionsEnum action, int fentevoApplicationNumber, Int32 fentevoAppsNumber, string objectId)
        {
            // The order is licence, then session status, then presence of a user. The first
            // failure sets the response and stops the rest.
            if (!CodeksConfigManager.haveLicense(fentevoApplicationNumber, fentevoAppsNumber))
            {
                response.SetMessageInvalidLicense(Status.INVALID_LICENSE);
                return false;
            }

            if (!ValidateSession(response))
                return false;

            if (sessionData!.User == null)
            {
                response.SetMessageInsufficientRights(-4, "T", action.ToString(), objectId);
                return false;
            }

            return true;
        }

        private bool CheckAdminRights<T>(ServiceResponseBase response, AdminRight.ActionsEnum action, AdminRight.ObjectTypeEnum objectType, String objectId)
        {
            // A single-entry list, so requiring any right here is the same as requiring all of
            // them.
            var validRights = new List<AdminRight>
            {
                new (objectType, action, objectId!)
            };

            if (!checkAdminAnyRights(validRights))
            {
                response.SetMessageInsufficientRights(-4, typeof(T).Name, action.ToString(), objectId!);
                return false;
            }
            return true;
        }

        protected bool CheckAccessGroupRights(int groupId, DateTime revisionDate)
        {
            // Discards the offending access when only the yes/no answer is needed.
            return CheckAccessGroupRights(groupId, revisionDate, out Access? _);
        }

        protected bool CheckAccessGroupRights(int groupId, DateTime revisionDate, [NotNullWhen(false)] out Access? access)
        {
            // Find returns the first access whose place lacks Read right for this ACL. The result
            // is true only when every place is readable, including an empty group.
            // NotNullWhen(false) tells callers that access is set whenever false is returned.
            access = AccessGroupsRepository.GetAccessesForGroup(groupId, revisionDate, null)
                                           .Find(a => !ACL.HasRight(AdminRight.ObjectTypeEnum.Access, AdminRight.ActionsEnum.Read, a.Place.ToString()));
            return access == null;
        }
    }
}
