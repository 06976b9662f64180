/*
 * Serves the trace (audit) screens of the admin client: three lookup actions return
 * "value=name[=extra]" strings for trace actions, object types and services, GetTrace returns a
 * paged, filtered slice of history traces in Datatables form, and GetTraceObjectDiff returns the
 * property changes stored for one trace entry. Every action first runs HasRights, which fills the
 * response status and stops the action if the session is not an admin one with Get rights on the
 * trace menu. Data reads run under the shared LockManager read lock, while the self-tracing done
 * by GetTrace takes the write lock. Most actions record their own call through SaveTraceMessage
 * once the data is collected.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Controllers;
using Fentevo.Rest.Services;
using Fentevo.Rest.Shared.Responses;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Rest.Services.Trace
{
    /// <summary>
    /// Handle requests regarding Trace activity
    /// </summary>
    [ApiController]
    public class TraceMessageController : FentevoWebApiControllerBase
    {
        /// <summary>
        /// Init controller
        /// </summary>
        public TraceMessageController(IHttpContextAccessor httpContextAccessor) : base(typeof(TraceMessageController), httpContextAccessor)
        {
        }


        /// <summary>
        /// Returns the action types inside the trace
        /// </summary>
        [HttpPost]
        [Route("access/trace/gettraceactiontypes")]
        public TraceServiceResponse GetTraceActionTypes()
        {
            // Output and checks
            TraceServiceResponse response = new TraceServiceResponse();

            // On failure HasRights has already set Status, and for missing rights also Message, so
            // the response can be returned as it is.
            if (!HasRights(response))
            {
                return response;
            }

            // Collect requested data
            response.ObjectTypes = new List<string>();
            string returnString = "";

            // Add lookup array for trace action types
            foreach (TraceAction denum in Enum.GetValues(typeof(TraceAction)).Cast<TraceAction>().Distinct().ToList<TraceAction>())
            {

                string? isEnabled = "false";
                // The range compares numeric enum values, so any action whose value lies between
                // Update and Delete inclusive is marked enabled; every other action is listed with
                // "false".
                if (denum >= TraceAction.Update && denum <= TraceAction.Delete)
                {
                    isEnabled = "true";
                }

                // Each value is listed once, under the name declared first.
                returnString = ((int)denum).ToString() + "=" + denum.DeclaredName() + "=" + isEnabled;
                // An entry looks like "<number>=<name>=<true|false>", so the client can split each
                // string on "=" into value, label and enabled flag.
                response.ObjectTypes.Add(returnString);
            }

            // The read is traced against the TraceAction type itself, because no stored object is
            // involved.
            SaveTraceMessage(ServiceIds.Traces_GetTraceActionTypes, TraceAction.Get, typeof(TraceAction));

            return response;
        }


        /// <summary>
        /// Returns the object types inside the trace
        /// </summary>
        [HttpPost]
        [Route("access/trace/getobjecttypes")]
        public TraceServiceResponse GetObjectTypes()
        {
            // object type name and rest services list
            string[,] typesWithRestServices = new string[,]
            {
                {"AccessesCollection", "/access/access/readgroups" },
                {"Administrator", "" },
                {"Communication", "/access/hardware/all" },
                {"Controller", "/access/hardware/all" },
                {"Counter", "/access/counters/all" },
                {"Country", "" },
                {"Department", "/access/departments/all" },
                {"FuncGroup", "/access/funcgroups/all" },
                {"Holiday", "/access/holidays/all" },
                {"Interval", "/access/timetables/getallintervals" },
                {"Macro", "/access/macros/all" },
                {"Place", "/access/places/read" },
                {"Reader", "/access/hardware/all" },
                {"Region", "" },
                {"Setting", "" },
                {"ScrKeypad", "/apps/screenkeypads/getall" },
                {"Statistic", "/ta/statistics/getall" },
                {"Timetable", "/access/timetables/timetables" },
                {"TimeZone", "" },
                {"User", "" },
                {"View", "/access/views/readviews" },
                {"ViewObject", "/access/views/readobjects" },
                { "WorkObligationCalendar", "/ta/wocalendarseditor/getcalendars" }
            };

            // Output and checks
            TraceServiceResponse response = new TraceServiceResponse();

            if (!HasRights(response))
            {
                return response;
            }

            // Collect requested data
            response.ObjectTypes = new List<string>();
            // GetLength(0) is the row count of the two-column table, so each object type produces
            // one entry.
            for (int i = 0; i < typesWithRestServices.GetLength(0); i++)
            {
                // The name is written twice, as value and label, then the list service path; for
                // example the "Administrator" row becomes "Administrator=Administrator=", with an
                // empty third part when no list service exists.
                response.ObjectTypes.Add(typesWithRestServices[i, 0] + "=" + typesWithRestServices[i, 0] + "=" + typesWithRestServices[i, 1]);
            }

            // This read records the controller's own type as the traced object type.
            SaveTraceMessage(ServiceIds.TraceMessage_GetObjectTypes, TraceAction.Get, typeof(TraceMessageController));

            return response;
        }


        /// <summary>
        /// Returns the services inside the trace
        /// </summary>
        [HttpPost]
        [Route("access/trace/getservices")]
        public TraceServiceResponse GetServices()
        {
            // Output and checks
            TraceServiceResponse response = new TraceServiceResponse();

            if (!HasRights(response))
            {
                return response;
            }

            // Collect requested data
            response.ObjectTypes = new List<string>();
            string returnString = "";

            // Add lookup array for services
            foreach (ServiceIds denum in Enum.GetValues(typeof(ServiceIds)).Cast<ServiceIds>().Distinct().ToList<ServiceIds>())
            {
                // Service entries have only two parts, "<number>=<name>", with no enabled flag as
                // in the trace action list.
                returnString = ((int)denum).ToString() + "=" + denum.DeclaredName();
                response.ObjectTypes.Add(returnString);
            }

            SaveTraceMessage(ServiceIds.Traces_GetServices, TraceAction.Get, typeof(ServiceIds));

            return response;
        }


        /// <summary>
        /// Return trace history
        /// </summary>
        [HttpPost]
        [Route("Access/Trace/GetTrace")]
        public DatatablesJsonResponse GetTrace(TraceServiceRequest request)
        {
            DatatablesJsonResponse output = new DatatablesJsonResponse();

            if (!HasRights(output))
            {
                // Bad rights
                // Rights already filled
                return output;
            }


            // Try to find traces based on filtration received
            TraceRepository.SlicedTrace foundTraces = new TraceRepository.SlicedTrace();

            // Only history traces are handled; any other type throws NotSupportedException out of
            // the action instead of setting an error status on the response.
            if (request.Type == TraceType.History)
            {
                // Get history traces

                List<int>? Administrators = request.AdminChanging;
                List<int>? users = request.UserChanging;
                List<KeyValuePair<string, List<int>>>? objects = null;
                // Each changed object filter becomes a pair of object type name and its id list.
                if (request.ChangedObjects != null)
                {
                    objects = request.ChangedObjects.Select(o => new KeyValuePair<string, List<int>>(o.ObjectType, o.ObjectId)).ToList();
                    // An empty filter list is turned into null, so the repository receives the
                    // same value as when no object filter was sent.
                    if (objects.Count == 0)
                    {
                        objects = null;
                    }
                }

                List<ServiceIds>? services = request.Service;
                // The repository query runs under the shared read lock, which is released before
                // the write lock is taken further down.
                using (var Lock = LockManager.Locker.ReadLock())
                {
                    foundTraces = TraceRepository.GetTrace(Administrators, users, request.Action, request.DateFrom, request.DateTo, objects, services, request.Offset, request.Limit, request.DatatableFilters);
                }
            }
            else
            {
                // Incoming real time traces are not supported
                throw new NotSupportedException();
            }


            // Echo is returned unchanged so a Datatables client can match this reply to the
            // request that caused it.
            output.sEcho = request.Echo;
            output.iTotalDisplayRecords = foundTraces.Filtered;     // Number of relevant records
            output.iTotalRecords = foundTraces.All;                 // number of all records
            // Each row is ten strings in fixed column order: date, time, user name, service name,
            // action name, object type, object name, message, trace id and the detail flag; the
            // client reads them by position, so the order must not change.
            output.aaData = foundTraces.Traces.Select(t => new List<string>() { t.Time.ToString("yyyy-MM-dd"), t.Time.ToString("HH:mm"), t.Username, t.ServiceId.DeclaredName(), t.Action.DeclaredName(), t.ObjectType, t.ObjectName, t.Message, t.Id.ToString(), t.HasTraceMessageDetail.ToString() }).ToList();

            // Save trace of self
            IEnumerable<int> adminTrace = foundTraces.Traces.Where(t => t.AdminId != 0).Select(t => t.AdminId).Distinct();
            // Ids of 0 are skipped and duplicates removed, so each admin or user referenced on the
            // returned page is traced once; the queries are only run inside the loops below.
            IEnumerable<int> userTrace = foundTraces.Traces.Where(t => t.UserId != 0).Select(t => t.UserId).Distinct();

            // Saving trace messages writes shared data, so it takes the write lock rather than the
            // read lock used for the query.
            using (var Lock = LockManager.Locker.WriteLock())
            {
                // One general entry records the GetTrace call itself, then one read-only entry per
                // admin and per user whose traces were shown.
                SaveTraceMessage(ServiceIds.TraceMessage_GetTrace, TraceAction.Get, typeof(TraceRepository.SlicedTrace));

                foreach (int adminId in adminTrace)
                {
                    SaveTraceMessage(ServiceIds.TraceMessage_GetTrace, TraceAction.Get, typeof(Administrator), adminId, "", ServiceTraceTypes.ReadOnly);
                }

                foreach (int userId in userTrace)
                {
                    SaveTraceMessage(ServiceIds.TraceMessage_GetTrace, TraceAction.Get, typeof(User), userId, "", ServiceTraceTypes.ReadOnly);
                }
            }

            return output;
        }


        /// <summary>
        /// Return trace diff
        /// </summary>
        [HttpPost]
        [Route("Access/Trace/GetObjectDiff")]
        public TraceServiceResponse GetTraceObjectDiff(TraceServiceRequest request)
        {
            // Output and checks
            TraceServiceResponse response = new TraceServiceResponse();
            // The diff object and its list are created before the rights check, so even a rejected
            // response carries an empty diff list.
            response.ObjectDiff = new DomainMapper.ObjectDiff();
            response.ObjectDiff.DiffPropertyList = new List<DomainMapper.PropertyDiffData>();
            if (!HasRights(response))
            {
                return response;
            }

            // Collect requested data
            List<TraceMessageDetail> tmdDiffs = TraceRepository.getTraceMessageDetails(request.TraceMasterId);

            // Each stored detail is copied into a property diff entry holding the property name
            // with its old and new values, in the order the repository returns them.
            foreach (TraceMessageDetail tmd in tmdDiffs)
            {
                DomainMapper.PropertyDiffData p = new DomainMapper.PropertyDiffData();
                p.ChangedProperty = tmd.ChangedProperty;
                p.OldValue = tmd.OldValue;
                p.NewValue = tmd.NewValue;
                response.ObjectDiff.DiffPropertyList.Add(p);
            }

            return response;
        }


        #region Checks

        /// <summary>
        /// Checks the session and the Get right on the Access object for the trace menu item,
        /// writes any failure into the given response and returns true only when its Status equals
        /// the success status.
        /// </summary>
        private bool HasRights(ServiceResponseBase response)
        {
            // A session that is not an admin session is rejected with the invalid session status
            // before any right is looked up.
            if (sessionData.SessionType != SessionTypes.Admin)
            {
                response.Status = (int)TraceServiceResponse.StatusInvalidSession;
            }
            else if (!sessionData.ACL.HasRight(Domain.AdminRight.ObjectTypeEnum.Access, Domain.AdminRight.ActionsEnum.Get, Domain.AdminRight.MenuActions.accTrace.ToString()))
            {
                response.Status = (int)TraceServiceResponse.StatusInsufficientRights;
                // With the enum names written out the message reads "User does not have required
                // right Get on object Access [accTrace]".
                response.Message = "User does not have required right " + Domain.AdminRight.ActionsEnum.Get.ToString() + " on object " + Domain.AdminRight.ObjectTypeEnum.Access.ToString() + " [" + Domain.AdminRight.MenuActions.accTrace.ToString() + "]";
                response.Translated = true;
            }

            // The result is read back from Status, so a response whose status was not success on
            // entry also fails the check.
            return response.Status == (int)TraceServiceResponse.StatusSuccess;
        }

        #endregion
    }
}
