/*
 * Declares one WCF web contract that inherits IAddonReservationsService, so it exposes those
 * reservation operations together with its own paged grid, sensor, fingerprint and
 * shift-scheduling operations. Every operation declared here carries WebInvoke with a JSON
 * response and no UriTemplate, so WCF maps each one to its operation name under the endpoint
 * address. The paged methods share one block of paging parameters, and all shift operations return
 * ShiftsResponse.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading.Tasks;

using Fentevo.Rest.Services;
using Fentevo.Rest.Services.AddonModules.Reservations;
using Fentevo.Rest.Services.AddonModules.Permits;
using Fentevo.Rest.Services.AddonModules.FrontDesk;
using Fentevo.Rest.Services.AddonModules.PresenceAnnounces;
using Fentevo.Rest.Services.Apps;
using Fentevo.Rest.Services.Apps.TAPresentMonitor;
using Fentevo.Rest.Services.Access;
using Fentevo.Rest.Services.Access.Revisions;
using Fentevo.Rest.Services.Hardware;
using Fentevo.Rest.Services.Login;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Places;
using Fentevo.Rest.Services.Regions;
using Fentevo.Rest.Services.TA;
using Fentevo.Rest.Services.TA.Shifts;
using Fentevo.Rest.Services.Timetables;
using Fentevo.Rest.Services.Users;

using Fentevo.FentevoLib.Definitions;

using Fentevo.Domain.TA;
using Fentevo.Utils;
using PelmeRia;
using PelmeRia.Definitions;


namespace Fentevo.Rest
{
    
    /// <summary>
    /// Operations of IAddonReservationsService become part of this contract, so an endpoint bound
    /// to ICodeksWebAPI serves them alongside the ones declared here.
    /// </summary>
    [ServiceContract]
    interface ICodeksWebAPI
        : IAddonReservationsService
	{
        /// <summary>
        /// Action = "POST" sets the SOAP action string, while the HTTP verb comes from WebInvoke,
        /// whose Method defaults to POST. With iDisplayStart 20 and iDisplayLength 10, the request
        /// asks for the third page of ten records.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        UsersServiceJsonPagedResponse PagedUsersGet(
            int iDisplayStart, int iDisplayLength, int iColumns, 
            string sSearch, bool bRegex, int sEcho, 
            int iSortingCols, bool bSearchable_0, string parameters);

        /// <summary>
        /// Takes the same inputs as PagedUsersGet, but returns DatatablesJsonResponse instead of
        /// UsersServiceJsonPagedResponse.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        DatatablesJsonResponse PagedUsersGetCustomizable(
            int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho,
            int iSortingCols, bool bSearchable_0, string parameters);

        /// <summary>
        /// Loads event data for Monitor module
        /// </summary>
        /// <param name="iDisplayStart">
        /// Defines which page to choose.
        /// It shows the first index of the record set
        /// </param>
        /// <param name="iDisplayLength">
        /// Defines how many records to return
        /// </param>
        /// <param name="iColumns"></param>
        /// <param name="sSearch">Search word</param>
        /// <param name="bRegex"></param>
        /// <param name="sEcho"></param>
        /// <param name="iSortingCols">Number of sorted columns</param>
        /// <param name="bSearchable_0"></param>
        /// <param name="parameters">Simple list of filter values, separated by '|'</param>
        /// <param name="PlaceIds">Place IDs filter</param>
        /// <param name="UserIds">User IDs filter</param>
        /// <param name="EventTypes">Event Types filter</param>
        /// <param name="ControllerIds">Controller IDs filter</param>
        /// <param name="ReaderIds">Reader IDs filter</param>
        /// <returns>Monitor event data to load in the frontend grid</returns>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        MonitorServiceJsonPagedResponse PagedGetEvents(
            int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho,
            int iSortingCols, bool bSearchable_0, string parameters,
            List<int> PlaceIds,
            List<int> UserIds,
            List<int> EventTypes,
            List<int> ControllerIds,
            List<int> ReaderIds
        );

        /// <summary>
        /// Has only the shared paging block and none of the List&lt;int&gt; filters of
        /// PagedGetEvents, so any filtering must travel in sSearch or parameters.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ActiveVisitorsJsonPagedResponse PagedGetActiveVisitors(
            int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho,
            int iSortingCols, bool bSearchable_0, string parameters);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        AddonFrontDeskUsersJsonPagedResponse PagedGetAccompanyingUsers(
            int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho,
            int iSortingCols, bool bSearchable_0, string parameters);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        TAPresentMonitorJsonPagedResponse PagedGetTAPresentList(
            int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho,
            int iSortingCols, bool bSearchable_0, string parameters);

        /// <summary>
        /// Task-based operation: WCF sends the reply when the returned task completes.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        Task<PelmeRiaSensorData> GetSensorData(int controllerId, MeasuringQuantities table, int recOffset);
			
        /// <summary>
        /// Also task-based, but unlike GetSensorData it takes only the controller ID, with no table
        /// or offset.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
		Task<PelmeRia.FentevoData> GetSensorCurrentData(int controllerId);

        /// <summary>
        /// The finger template is typed as a string, so a binary template has to be encoded as text
        /// by the client.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        HardwareServiceResponse UploadFingerTemplate(int userId, string template, FingerNames fingerName, PelmeRia.FingerTemplateType templateType);

        /// <summary>
        /// Every shift operation below returns ShiftsResponse, so callers check the same response
        /// type whether they read, save, copy, clear or delete.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse GetShifts();
        
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse SaveShift(Shift shift);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse DeleteShift(int shiftId);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse SaveShiftSchedule(ShiftSchedule shiftSchedule);

        /// <summary>
        /// Dates arrive as strings rather than DateTime, so their parsing happens behind this
        /// contract; GetShiftSchedules and SendNotifications take dates the same way.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse CopyShiftSchedule(int shiftScheduleId, string dateFrom, string dateTo);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse ClearShiftSchedule(int shiftScheduleId);

        /// <summary>
        /// Batch form of SaveShiftSchedule: one call carries a list, and a single ShiftsResponse
        /// covers the whole batch.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse SaveShiftSchedules(List<ShiftSchedule> shiftSchedules);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse GetShiftSchedules(int shiftId, string dateFrom, string dateTo);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse GetShiftScheduleUsers(int shiftScheduleId);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse AddUserToShiftSchedule(ShiftScheduleUser shiftScheduleUser);

        /// <summary>
        /// Bulk counterpart of AddUserToShiftSchedule, taking a user list ID instead of a
        /// ShiftScheduleUser object.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse AddUserListToShiftSchedule(int shiftScheduleId, int userListId);

        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse RemoveUserFromShiftSchedule(int shiftScheduleUserId);

        /// <summary>
        /// Its scope is set by the date range alone, since no shift or schedule ID is among its
        /// inputs.
        /// </summary>
        [OperationContract(Action = "POST"), WebInvoke(ResponseFormat = WebMessageFormat.Json)]
        ShiftsResponse SendNotifications(string dateFrom, string dateTo);
    }

}
