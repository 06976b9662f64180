/*
 * Answers trace queries for administrator sessions. GetTraceActionTypes, GetObjectTypes,
 * GetServices and GetTrace each first call HasRights on a fresh response, and return that response
 * at once when the check fails. The lookups build '='-separated strings from enums or a fixed
 * table. GetTrace reads TraceRepository under the read lock and shapes one page into DataTables
 * rows. Each successful call records its own read through SaveTraceMessage, so reading the trace
 * adds trace entries.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Application.Services;
using Fentevo.Application.Services.DataTypes;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
using Fentevo.Rest.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fentevo.Rest.Services.Trace
{
    class TraceService : ServiceBase, ITraceService
    {
        /// <summary>
        /// Lists each distinct TraceAction as "number=name=flag". The flag is "true" only for
        /// Login, Delete, Update and Insert.
        /// </summary>
        public TraceServiceResponse GetTraceActionTypes()
        {
            TraceServiceResponse response = new TraceServiceResponse();
            if (!HasRights(response))
            {
                return response;
            }

            response.ObjectTypes = new List<string>();
            String objectTypeString = "";

            // Enum.GetValues returns aliased members separately, so Distinct collapses members
            // that share one numeric value into a single entry.
            var traceActions = Enum.GetValues(typeof(TraceAction)).Cast<TraceAction>().Distinct().ToList();

            foreach (TraceAction traceAction in traceActions)
            {
                // Reset on each pass so that a "true" from an earlier action cannot carry over.
                String translate = "false";
                switch (traceAction)
                {
                    case TraceAction.Login:
                    case TraceAction.Delete:
                    case TraceAction.Update:
                    case TraceAction.Insert:
                        {
                            translate = "true";
                            break;
                        }
                }
                objectTypeString = ((int)traceAction).ToString() + "=" + traceAction.DeclaredName() + "=" + translate;

                response.ObjectTypes.Add(objectTypeString);
            }

            SaveTraceMessage(ServiceIds.TraceServiceGetTraceActionTypes, TraceAction.Read, typeof(TraceAction));

            return response;
        }
        /// <summary>
        /// Returns one "name=name=path" string per table row, in table order. For example, the
        /// Counter row gives "Counter=Counter=/access/counters/all", and Country, whose path is
        /// empty, gives "Country=Country=" with a trailing separator.
        /// </summary>
        public TraceServiceResponse GetObjectTypes()
        {
            // Column 0 is the object type name and column 1 is a path. The table is built on every
            // call, including calls that then fail the rights check.
            String[,] traceTypes = {{ "AccessesCollection", "/access/access/readgroups" },
            { "Administrator", ""},
            { "Communication", "/access/hardware/all" },
            { "Controller", "/access/hardware/all" },
            { "Counter", "/access/counters/all" },
            { "Country", "" },
            { "Department", "/access/departments/all" },
            { "FuncGroup", "/access/funcgroups/all" },
            { "Holiday", "/access/holidays/all" },
            { "Interval", "/access/timetables/getallintervals" },
            { "Macro", "/access/macros/all" },
            { "Place", "/access/places/read" },
            { "Reader", "/access/hardware/all" },
            { "Region","" },
            { "Setting", "" },
            { "ScrKeypad", "/apps/screenkeypads/getall" },
            { "Statistic", "/ta/statistics/getall" },
            { "Timetable", "/access/timetables/timetables" },
            { "TimeZone", "" },
            { "User", "" },
            { "View", "/access/views/readviews" },
            { "ViewObject", "/access/views/readobjects" },
            { "WorkObligationCalendar", "/ta/wocalendarseditor/getcalendars" }};

            TraceServiceResponse response = new TraceServiceResponse();

            if (!HasRights(response))
            {
                return response;
            }

            response.ObjectTypes = new List<string>();

            // GetLength(0) is the row count, 23 here.
            for (int i = 0; i < traceTypes.GetLength(0); i++)
            {
                response.ObjectTypes.Add(traceTypes[i, 0] + "=" + traceTypes[i, 0] + "=" + traceTypes[i, 1]);
            }

            SaveTraceMessage(ServiceIds.TraceServiceGetObjectTypes, TraceAction.Read, typeof(ServiceBase));

            return response;
        }

        public TraceServiceResponse GetObjects(TraceServiceRequest request)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Lists each distinct ServiceIds value as "number=name", without the third field that the
        /// other lookups add.
        /// </summary>
        public TraceServiceResponse GetServices()
        {
            TraceServiceResponse response = new TraceServiceResponse();

            if (!HasRights(response))
            {
                return response;
            }

            response.ObjectTypes = new List<string>();
            String objectTypeString = "";
            var traceObjectTypes = Enum.GetValues(typeof(ServiceIds)).Cast<ServiceIds>().Distinct().ToList();
            foreach (ServiceIds serviceId in traceObjectTypes)
            {
                objectTypeString = ((int)serviceId).ToString() + "=" + serviceId.DeclaredName();
                response.ObjectTypes.Add(objectTypeString);
            }
            SaveTraceMessage(ServiceIds.TraceServiceGetServices, TraceAction.Read, typeof(ServiceIds));

            return response;
        }
        /// <summary>
        /// Returns one page of user trace entries in DataTables server-side form. The query runs
        /// under the read lock, and the records of this read are written afterwards under a
        /// separate write lock, not nested inside it.
        /// </summary>
        public DatatablesJsonResponse GetTrace(TraceServiceRequest request)
        {
            DatatablesJsonResponse dtJsonResponse = new DatatablesJsonResponse();

            if (!HasRights(dtJsonResponse))
            {
                return dtJsonResponse;
            }

            TraceRepository.SlicedTrace slicedTraceResult = new TraceRepository.SlicedTrace();

            if (request.Type == TraceType.UserTrace)
            {
                var adminChanging = request.AdminChanging;
                var userChanging = request.UserChanging;
                List<KeyValuePair<string, List<int>>> changedObjects = null;

                if (request.ChangedObjects != null)
                {
                    // Each TraceObjects entry becomes an (object type, id list) pair. An empty
                    // result is turned into null, so an empty list and an absent one reach the
                    // repository the same way.
                    changedObjects = request.ChangedObjects
                        .Select(o => new KeyValuePair<string, List<int>>(o.ObjectType, o.ObjectId))
                        .ToList();

                    if (changedObjects.Count == 0)
                    {
                        changedObjects = null;
                    }
                }

                List<ServiceIds> serviceList = request.Service;

                using (LockManager.Locker.ReadLock())
                {
                    slicedTraceResult = TraceRepository.GetTrace(adminChanging, userChanging, request.Action,
                request.DateFrom, request.DateTo, changedObjects, serviceList, request.Offset,
                request.Limit, request.DatatableFilters);
                }
            }
            else
            {
                throw new System.NotImplementedException();
            }

            // Echo is returned unchanged so the caller can match this reply to its request;
            // Filtered and All give the shown and total counts.
            dtJsonResponse.sEcho = request.Echo;
            dtJsonResponse.iTotalDisplayRecords = slicedTraceResult.Filtered;
            dtJsonResponse.iTotalRecords = slicedTraceResult.All;

            // Each trace becomes eight string columns in fixed positions: date, 24-hour time to
            // the minute (seconds dropped), username, service, action, object type, object name
            // and message. The columns are positional, so moving one shifts every later column.
            dtJsonResponse.aaData = slicedTraceResult.Traces.Select(t =>
                new[] {
                     t.Time.ToString("yyyy-MM-dd")
                    ,t.Time.ToString("HH:mm")
                    ,t.Username
                    ,t.ServiceId.DeclaredName()
                    ,t.Action.DeclaredName()
                    ,t.ObjectType
                    ,t.ObjectName
                    ,t.Message
                }.ToList()
             ).ToList();

            // Ids of 0 are skipped and duplicates are removed. For example, admin ids 5, 5, 0 and
            // 7 give records for 5 and 7 only. Both queries are lazy and run inside the write lock
            // below.
            var adminIds = slicedTraceResult.Traces.Where(t => t.AdminId != 0).Select(t => t.AdminId).Distinct();
            var userIds = slicedTraceResult.Traces.Where(t => t.UserId != 0).Select(t => t.UserId).Distinct();
            using (LockManager.Locker.WriteLock())
            {
                SaveTraceMessage(ServiceIds.TraceServiceGetTrace, TraceAction.Read, typeof(TraceRepository.SlicedTrace));

                foreach (var id in adminIds)
                {
                    SaveTraceMessage(ServiceIds.TraceServiceGetTrace, TraceAction.Read, typeof(Administrator), id, "");
                }

                foreach (var id in userIds)
                {
                    SaveTraceMessage(ServiceIds.TraceServiceGetTrace, TraceAction.Read, typeof(User), id, "");
                }
            }

            return dtJsonResponse;
        }
        /// <summary>
        /// Returns true only when Status is still 0 after the checks, so the caller must pass a
        /// fresh response whose Status is 0. A non-administrator session gets StatusInvalidSession
        /// and no message. An administrator without the Read right on TraceService gets
        /// StatusInsufficientRights and a message naming that right, marked Translated. The
        /// TraceServiceResponse codes are used even for a DatatablesJsonResponse.
        /// </summary>
        private Boolean HasRights(ServiceResponseBase response)
        {
            if (this.sessionData.SessionType != SessionTypes.Administrator)
            {
                response.Status = TraceServiceResponse.StatusInvalidSession;
            }
            else
            {
                if (!this.sessionData.ACL.HasRight(AdminRight.ObjectTypeEnum.TraceService,
                    AdminRight.ActionsEnum.Read,
                    AdminRight.MenuActions.TraceService.ToString()))
                {
                    response.Status = TraceServiceResponse.StatusInsufficientRights;
                    response.Message = "User does not have required right " + AdminRight.ActionsEnum.Read + " on object " + AdminRight.ObjectTypeEnum.TraceService + " [" + AdminRight.MenuActions.TraceService + "]";
                    response.Translated = true;
                }
            }

            return (response.Status == 0);
        }

    }
}
