/*
 * Resolves the caller's session for each WCF REST request and gives derived service classes shared
 * helpers for authorization, HTTP error responses, audit tracing, logging and language selection.
 * The constructor looks for a session id in a fixed order of cookies and headers and loads the
 * Session through SessionManager. It can then reject the request with 401, and it captures the
 * referer and remote address that SaveTraceMessage later writes. The ACL, session-type and right
 * helpers all read the sessionData field loaded there, so they assume the constructor found a
 * session. The SaveTraceMessage overloads fill in defaults and pass everything to one method,
 * which writes a TraceMessage under a global write lock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Application.Repositories;
using Fentevo.Application.Managers;
using Fentevo.DomainMapper;
using Fentevo.DomainMaps;
using System.ServiceModel.Web;
using Fentevo.FentevoLib.Logger;
using System.Net;
using System.Web;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using System.ServiceModel;

namespace Fentevo.Rest.Services
{
    public class ServiceBase
    {
        /// <summary>
        /// Session loaded by the constructor. It stays null when no lookup matches; ACL and userACL
        /// then return null and CurrentSessionType reports None.
        /// </summary>
        public Session sessionData = null;
        public ACL ACL {
            get
            {
                return sessionData?.ACL;
            }
        }

        public UserACL userACL
        {
            get
            {
                return sessionData?.userACL;
            }
        }

        /// <summary>
        /// Holds the id tried last during the constructor's lookup. GetSessionId returns it, and
        /// the response-based ValidateSession checks it.
        /// </summary>
        private string sessionId = "";

        private string _remoteIP;
        public string RemoteIP
        {
            get
            {
                return _remoteIP;
            }
        }
        private string Referer;
        protected SessionTypes CurrentSessionType {
            get {
                // SessionTypes.None stands for "no session". ValidateSession compares against it,
                // and the trace code falls through to its last branch on it.
                return sessionData?.SessionType ?? SessionTypes.None;
            }
        }
        public ServiceBase(bool validate)
        {
            {
                // Session id sources are tried in order: the CodeksSessionId cookie, then the
                // sessionid header or URL variable, then the admin-session cookie, then the
                // user-session cookie. A later source is consulted only when the earlier ones gave
                // no session. When CodeksSessionId is present but unknown, nothing else is tried;
                // that cookie is cleared instead.
                sessionId = GetSessionIdFromCookie();
                if (string.IsNullOrWhiteSpace(sessionId))
                {
                    sessionId = GetSessionIdFromHeader();
                    sessionData = SessionManager.GetSessionObject(sessionId);
                    if (sessionData == null)
                    {
                        sessionId = GetValueFromCookie("codeks_sessionId_AdminSession");
                        sessionData = SessionManager.GetSessionObject(sessionId);
                    }

                    if (sessionData == null)
                    {
                        sessionId = GetValueFromCookie("codeks_sessionId_UserSession");
                        sessionData = SessionManager.GetSessionObject(sessionId);
                    }
                }
                else
                {
                    sessionData = SessionManager.GetSessionObject(sessionId);
                    if (sessionData == null)
                    {
                        //no session for the cookie, clear the cookie
                        string rsp = "Set-Cookie: CodeksSessionId=" + "" + "; HttpOnly; SameSite=Strict; Path=/";
                        // WebHeaderCollection.Add parses the "name: value" string, so this adds a
                        // Set-Cookie header that overwrites CodeksSessionId with an empty value on
                        // path "/".
                        WebOperationContext.Current.OutgoingResponse.Headers.Add(rsp);
                    }
                }
            }

            // With validate set, a request without a session is rejected with 401 before the
            // referer and remote address are read, since ValidateSession throws.
            if (validate)
            {
                ValidateSession();
            }
            // Both values are captured once here and copied into every trace message written by
            // this instance.
            Referer = GetReferer();
            _remoteIP = GetRemoteIP();

        }
        /// <summary>
        /// CurrentSessionType is None whenever sessionData is null. A passing call therefore also
        /// guarantees a non-null sessionData for the helpers that dereference it. The status code
        /// is set before throwing, so the WCF response carries 401 alongside the exception.
        /// </summary>
        public void ValidateSession()
        {
            if (CurrentSessionType == SessionTypes.None)
            {
                //  not a valid session:
                //https://stackoverflow.com/questions/26024544/returning-unauthorised-http-status-code-401-in-wcf-method
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Unauthorized;
                throw new CodeksACLException("Invalid session");
            }
        }


        /// <summary>
        /// Parameterless construction always validates, so services created this way reject calls
        /// that have no session.
        /// </summary>
        public ServiceBase() : this(true)
        {

        }


        /// <summary>
        /// Unlike the throwing overload, this asks SessionManager for the status of the stored
        /// session id instead of checking the loaded object. It reports failure through the
        /// response object rather than an exception.
        /// </summary>
        public bool ValidateSession(IServiceResponse response)
        {

            if (SessionManager.CheckAnySessionStatus(GetSessionId()) != Application.Managers.SessionStatus.OK)
            {
                response.Message = "InvalidSession";
                response.Status = (Int32)ServiceResponseStatus.InvalidSession;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sets the status and description on the current WCF response and returns an empty body
        /// stream for the operation to return.
        /// </summary>
        public MemoryStream Forbidden(string description)
        {
            WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.Forbidden;
            WebOperationContext.Current.OutgoingResponse.StatusDescription = description;
            return new MemoryStream();
        }

        public MemoryStream InternalServerError(string description)
        {
            WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.InternalServerError;
            WebOperationContext.Current.OutgoingResponse.StatusDescription = description;
            return new MemoryStream();
        }

        /// <summary>
        /// Saves a trace message if enabled. Use default values for some return parameters.
        /// </summary>
        public void SaveTraceMessage(TraceAction action, Type type)
        {
            // Each overload adds one default and delegates onward: ServiceIds.Unknown, object id
            // 0, empty message, ServiceTraceTypes.NotSet, then null dates. The chain ends in the
            // eight-parameter version.
            SaveTraceMessage(ServiceIds.Unknown, action, type);
        }
        public void SaveTraceMessage(TraceAction action, Type type, int objectId)
        {
            SaveTraceMessage(ServiceIds.Unknown, action, type, objectId);
        }
        public void SaveTraceMessage(TraceAction action, Type type, int objectId, string Message)
        {
            SaveTraceMessage(ServiceIds.Unknown, action, type, objectId, Message);
        }

        public void SaveTraceMessage(ServiceIds serviceId, TraceAction action, Type type)
        {
            SaveTraceMessage(serviceId, action, type, 0);
        }
        public void SaveTraceMessage(ServiceIds serviceId, TraceAction action, Type type, int objectId)
        {
            SaveTraceMessage(serviceId, action, type, objectId, "");
        }
        public void SaveTraceMessage(ServiceIds serviceId, TraceAction action, Type type, int objectId, string Message)
        {
            SaveTraceMessage(serviceId, action, type, objectId, Message, ServiceTraceTypes.NotSet);
        }
        public void SaveTraceMessage(ServiceIds serviceId, TraceAction action, Type type, int objectId, string Message, ServiceTraceTypes traceType)
        {
            SaveTraceMessage(serviceId, action, type, objectId, Message, traceType, null);
        }
        public void SaveTraceMessage(ServiceIds serviceId, TraceAction action, Type type, int objectId, string Message, ServiceTraceTypes traceType, DateTime? dateParam)
        {
            SaveTraceMessage(serviceId, action, type, objectId, Message, traceType, dateParam, null);
        }
        /// <summary>
        /// Builds one audit record from the session, the request data captured by the constructor
        /// and the arguments. It inserts the record while holding LockManager's write lock, so
        /// trace writes going through that lock are serialized.
        /// </summary>
        public void SaveTraceMessage(ServiceIds serviceId, TraceAction action, Type type, int objectId, string Message, ServiceTraceTypes traceType, DateTime? dateParamFrom, DateTime? dateParamTo)
        {
            // start multithreading
            using (LockManager.Locker.WriteLock())
            {
                Domain.TraceMessage traceMessage = new Domain.TraceMessage();
                // Caller identity comes from the session type. The Admin or User object must also
                // be present, otherwise the record falls to the no-session branch.
                if (CurrentSessionType == SessionTypes.ADMIN && sessionData.Admin != null)
                {
                    traceMessage.AdminId = sessionData.Admin.Id;
                    traceMessage.CallerType = ServiceCallerTypes.ADMIN;
                    traceMessage.UserId = 0;
                }
                else
                {
                    if (CurrentSessionType == SessionTypes.USER && sessionData.User != null)
                    {
                        traceMessage.AdminId = 0;
                        traceMessage.UserId = sessionData.User.Id;
                        traceMessage.CallerType = ServiceCallerTypes.USER;
                    }
                    else
                    {
                        // Without a session, CallerType and UserId are not assigned here. Only for
                        // SigningService is the object id reused as the admin id.
                        if (action == TraceAction.SigningService)
                        {   /* on sign in we don't have a session, but we do have an admin object id */
                            traceMessage.AdminId = objectId;
                        }
                        else
                        {
                            traceMessage.AdminId = 0;
                        }
                    }
                }
                traceMessage.Action = action;
                traceMessage.ObjectType = type.Name;
                traceMessage.ObjectId = objectId;
                traceMessage.Time = DateTime.Now; // server time
                // Truncates to at most 255 characters: a 300-character message keeps its first
                // 255, a 40-character one is kept whole, and null stays null.
                traceMessage.Message = Message?.Substring(0, Math.Min(Message.Length, 255));
                traceMessage.ServiceId = serviceId;
                traceMessage.RemoteAddress = _remoteIP;
                traceMessage.TraceType = traceType;
                traceMessage.Referer = Referer;
                // Date fields are assigned only when supplied, so absent dates keep whatever value
                // TraceMessage starts with.
                if (dateParamFrom != null) traceMessage.DateParamFrom = dateParamFrom.Value;
                if (dateParamTo != null) traceMessage.DateParamTo = dateParamTo.Value;
                TraceMessageMap.Insert(traceMessage);
                // end multithreading
            }
        }

        /// <summary>
        /// Checks if admin has selected right. There's no need for checking ID set to enable phonebook or
        /// something similar. ID is important if we must determine if admin's allowed to modify certain
        /// rundowns from database.
        /// </summary>
        /// <param name="validRights">List of authorized admin rights.</param>
        /// <returns>Returns true if admin has any of the rights.</returns>
        public bool checkAdminAnyRights(List<AdminRight> validRights)
        {
            //One matching right is enough.
            foreach (AdminRight r in validRights)
            {
                // Stops at the first granted right, and an empty list returns false. ACL is null
                // without a session, so a session must exist before calling.
                if (ACL.HasRight(r.ObjectType, r.Action, r.ObjectId))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if admin has selected right. There's no need for checking ID set to enable phonebook or
        /// something similar. ID is important if we must determine if admin's allowed to modify certain
        /// rundowns from database.
        /// </summary>
        /// <param name="validRights">List of authorized admin rights.</param>
        /// <returns>Returns true if admin has every one of the rights.</returns>
        public bool checkAdminAllRights(List<AdminRight> validRights)
        {
            //If there's multiple right and admin has every one of required rights.
            foreach (AdminRight r in validRights)
            {
                // Stops at the first missing right, and an empty list returns true.
                if (!ACL.HasRight(r.ObjectType, r.Action, r.ObjectId))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// These helpers dereference sessionData directly, so they require a loaded session, which
        /// a validating constructor guarantees.
        /// </summary>
        public bool HasRight(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
        {
            return sessionData.HasRight(type, action, id);
        }

        public bool IsSessionUser(int userId)
        {
            return sessionData.IsSessionUser(userId);
        }



        public IMessageLog GetLogger()
        {
            return MessageLogFactory.GetMessageLogger();
        }

        public IMessageLog GetLogger(Type loggerType)
        {
            // Tags the logger with the session's user name, or an empty string when no session
            // exists.
            return MessageLogFactory.GetMessageLogger(loggerType, sessionData?.Username ?? "");
        }

        /// <summary>
        /// Writes the NotAdmin status and message into the response when the session is not an
        /// admin one, so the caller can return early.
        /// </summary>
        public bool IsAdminSession(IServiceResponse response)
        {
            if (sessionData.SessionType != SessionTypes.ADMIN)
            {
                response.Message = "Not administrator session";
                response.Status = (Int32)ServiceResponseStatus.NotAdmin;
                return false;
            }

            return true;
        }

        public bool IsAdminSession()
        {
            return (sessionData.SessionType == SessionTypes.ADMIN);
        }

        public bool IsUserSession()
        {
            return (sessionData.SessionType == SessionTypes.USER);
        }

        public bool IsSuperAdmin()
        {
            return sessionData.IsSuperAdmin;
        }

        public string GetSessionId()
        {
            return sessionId;
        }

        private string GetSessionIdFromHeader()
        {
            string sessionId = WebOperationContext.Current.IncomingRequest.Headers.Get("sessionid");

            // The matched template's data is compared with "QuickSendUsers". Only for that
            // operation can the id come from the URL's bound sessionid variable, and only when the
            // header is empty or missing.
            string uriTemplate = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.Data.ToString();
            if (sessionId != null && sessionId != string.Empty)
            {
                return sessionId;
            }
            else
            {
                if (uriTemplate == "QuickSendUsers")
                {
                    sessionId = WebOperationContext.Current.IncomingRequest.UriTemplateMatch.BoundVariables["sessionid"];
                    return sessionId;
                }
                else
                {
                    return string.Empty;
                }
            }

        }
        //https://stackoverflow.com/questions/3241929/best-way-to-set-and-get-cookies-with-asp-net-mvc
        private String GetValueFromCookie(string cookieName)
        {
            // Parses the raw Cookie header by hand: pairs are split on ';' and then on '=', keys
            // and values are trimmed, and key comparison is case-sensitive. A value that itself
            // contains '=' splits into more than two parts and is skipped. A missing header or no
            // match gives an empty string. For example, "a=1; CodeksSessionId=xyz" with name
            // CodeksSessionId returns "xyz".
            String cookieString = WebOperationContext.Current.IncomingRequest.Headers[HttpRequestHeader.Cookie];
            if (cookieString == null)
                return string.Empty;
            String[] cookies = cookieString.Split(';');

            {
                foreach (var c in cookies)
                {
                    var splitter = c.Split('=');

                    if (splitter.Length == 2)
                    {
                        string sKey = splitter[0].Trim();
                        string sValue = splitter[1].Trim();
                        if (sKey.Equals(cookieName))
                        {
                            return sValue;
                        }
                    }
                }
            }
            return string.Empty;
        }

        private String GetSessionIdFromCookie()
        {
            return GetValueFromCookie("CodeksSessionId");
        }


        protected string GetRemoteIP()
        {
            OperationContext context = OperationContext.Current;
            System.ServiceModel.Channels.MessageProperties prop = context.IncomingMessageProperties;
            // The remote endpoint property of the incoming message supplies the client address as
            // a string.
            System.ServiceModel.Channels.RemoteEndpointMessageProperty endpoint =
            prop[System.ServiceModel.Channels.RemoteEndpointMessageProperty.Name] as System.ServiceModel.Channels.RemoteEndpointMessageProperty;
            return endpoint.Address;
        }

        private string GetReferer()
        {
            string Referer = WebOperationContext.Current.IncomingRequest.Headers[HttpRequestHeader.Referer];
            if (Referer == null)
                return string.Empty;
            {
                int queryStart = Referer.IndexOf('?');
                if (queryStart > 0)
                    return Referer.Substring(0, queryStart);
                else
                    return Referer;
            }

        }

        protected string GetUsersLanguage()
        {
            Session sessionData = this.sessionData;
            string codeksDefaultLanguage = CodeksConfigManager.codeksDefaultLanguage;
            // Language preference is the admin's non-empty language first, then the user's,
            // otherwise the configured default.
            if (sessionData != null && sessionData.Admin != null && sessionData.Admin.Language != null && sessionData.Admin.Language != string.Empty)
            {
                codeksDefaultLanguage = sessionData.Admin.Language;
            }
            else
            {
                if (sessionData != null && sessionData.User != null && sessionData.User.Language != null && sessionData.User.Language != string.Empty)
                {
                    codeksDefaultLanguage = sessionData.User.Language;
                }
            }
            return codeksDefaultLanguage;
        }

        protected ReportCreatorInfo ReportCreator
        {
            get
            {
                // Admin and user sessions both use the creator stored in the session. Any other
                // case gets a new ReportCreatorInfo in the language from GetUsersLanguage, which
                // without a session is the configured default.
                if (CurrentSessionType == SessionTypes.ADMIN)
                    return sessionData.ReportCreator;
                else
                    if (CurrentSessionType == SessionTypes.USER)
                    return sessionData.ReportCreator;
                else
                    return new ReportCreatorInfo(GetUsersLanguage()); // error in this session - default language
            }
        }
    }
}
