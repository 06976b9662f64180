/*
 * Returns time and attendance change history for a list of users over a date range. GetUserChanges
 * passes three gates in order: a license for either of two modules, a valid session, and a view
 * right on every requested user. Each gate writes its failure into the shared response field, and
 * that same object is returned at once. On success the history comes from
 * TaTraceRerpository.GetByUsers, and a trace entry records the range.
 */
using System;
using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Rest.Shared.Responses;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using static Fentevo.Application.Managers.LockManager;

namespace Fentevo.Rest.Services.TA.TaTrace
{
    public class TaTraceService : ServiceBase, ITATraceService
    {
        /// <summary>
        /// Written by both check methods and by GetUserChanges; it is the object every return path
        /// hands back.
        /// </summary>
        private TATraceResponse response = new TATraceResponse();

        public TATraceResponse GetUserChanges(TATraceRequest request)
        {
            if (!checkLicenseAndSession())
                return response;

            if (!checkRights(AdminRight.ActionsEnum.View, request.DateFrom, request.UserIds)) 
                return response;
            
            string tempMess = "Get time & attendance editing history";
            if(request.UserIds.Count > 0) tempMess += " for multiple users";
            
            response.ChangeInfo = TaTraceRerpository.GetByUsers(request.UserIds, request.DateFrom, request.DateTo);
            this.SaveTraceMessage(FentevoLib.Definitions.ServiceIds.TA_Traces_GetUserChanges, FentevoLib.Definitions.TraceAction.View, typeof(Fentevo.Domain.TaTrace), 0, tempMess, FentevoLib.Definitions.ServiceTraceTypes.TA, request.DateFrom, request.DateTo);
            return response;
        }

        /// <summary>
        /// Checks the license and the session.
        /// </summary>
        /// <returns></returns>
        private bool checkLicenseAndSession()
        {
            // Either license is enough; only when both are missing is the invalid-license message
            // set, with -3 passed.
            if (!Fentevo.Application.Managers.CodeksConfigManager.haveLicense(5) && !Fentevo.Application.Managers.CodeksConfigManager.haveLicense(6) /* T&A or T&A kit */)
            {
                response.SetMessageInvalidLicense(-3);
                return false;
            }

            if (!ValidateSession(response))
            {
                return false;
            }

            return true;
        }

        private bool checkRights(AdminRight.ActionsEnum action, DateTime requestDate, List<int> userIds)
        {
            // Stops at the first failing id. An unknown id gives status -2 with the id in the
            // message. A user outside the session's rights gives -3, with message parts that mix
            // translation keys and raw names. An empty list passes.
            foreach (int id in userIds)
            {
                User userToCheck = UsersRepository.GetUser(id);
                if (userToCheck == null)
                {
                    response.Status = TATraceResponse.UnknownUser;
                    response.Message = "Unknown user. Id=" + id;
                    return false;
                }

                if (!sessionData.HasTimeAttendanceRight(userToCheck, action, false, false))
                {
                    response.Status = TATraceResponse.UserDoNotHaveRight;
                    response.AddMessagePart(new MessageToTranslate("mm_user", false));
                    response.AddMessagePart(new MessageToTranslate(sessionData.LastAndFirstName, true));
                    response.AddMessagePart(new MessageToTranslate("csm_do_not_have_right_to_edit_events", false));
                    response.AddMessagePart(new MessageToTranslate(userToCheck.LastAndFirstName, true));

                    return false;
                }
            }
            return true; // OK;
        }
    }
}
