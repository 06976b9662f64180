/*
 * Exposes the operations of the CodeksWebAPI contract and of the reservations addon contract by
 * handing each call to a domain service object. Every method creates a new service instance,
 * passes its arguments through, and returns that service's response object unchanged, so the class
 * holds no state and needs no order of calls. The only work done here is turning the date strings
 * of several shift operations into DateTime values. RestInitializer hosts this type in its own
 * ServiceHost with CustomBehavior attached, so every request and reply also passes through
 * Inspector for logging or documentation capture.
 */
using Fentevo.Application.Services;
using Fentevo.FentevoLib.Logger;
using Fentevo.FentevoLibEX;
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.Xml.Serialization;
using Fentevo.Domain.CodeRegisters;
using Fentevo.Rest.Services.Users;
using Fentevo.Rest.Services;
using Fentevo.Rest.Services.Monitor;
using Fentevo.Rest.Services.Hardware;
using Fentevo.Rest.Services.AddonModules.FrontDesk;
using Fentevo.Rest.Services.AddonModules.Reservations;

namespace Fentevo.Rest
{
    /// <summary>
    /// Implementing both contracts on one class lets the single host opened for this type serve the
    /// users, monitor, front desk, presence, hardware, shift and reservation operations together.
    /// </summary>
    public class CodeksWebAPI : ICodeksWebAPI, Services.AddonModules.Reservations.IAddonReservationsService
    {
        #region ICodeksWebAPI Members
        #region UsersService

        /// <summary>
        /// The paging, search and sorting arguments are forwarded as received; checks on their
        /// ranges, such as a negative start or a zero length, are left to UsersService.
        /// </summary>
        public UsersServiceJsonPagedResponse PagedUsersGet(int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            // A new UsersService per call means this class keeps no data between requests; every
            // method below follows the same pattern.
            var us = new Services.Users.UsersService();
            return us.PagedUsersGet(iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0, parameters);
        }

        /// <summary>
        /// Takes the same arguments as PagedUsersGet but calls the customizable variant, which
        /// returns the more general DatatablesJsonResponse type.
        /// </summary>
        public DatatablesJsonResponse PagedUsersGetCustomizable(int iDisplayStart, int iDisplayLength, int iColumns,
        string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            var us = new Services.Users.UsersService();
            return us.PagedUsersGetCustomizable(iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0, parameters);
        }

        #endregion
        #region MonitorService

        /// <summary>
        /// Adds five id lists to the usual paging arguments; they are handed to MonitorService as
        /// they arrive, and what an empty or null list means is decided there.
        /// </summary>
        public MonitorServiceJsonPagedResponse PagedGetEvents(int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters,
            List<int> PlaceIds, List<int> UserIds, List<int> EventTypes, List<int> ControllerIds, List<int> ReaderIds)
        {
            var sm = new MonitorService();
            return sm.PagedGetEvents(iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0,
                                     parameters, PlaceIds, UserIds, EventTypes, ControllerIds, ReaderIds);
        }

        #endregion

        #region AddonFrontDeskService
        public ActiveVisitorsJsonPagedResponse PagedGetActiveVisitors(int iDisplayStart, int iDisplayLength, int iColumns,
                                                                       string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            AddonFrontDeskService addonFrontDeskService = new AddonFrontDeskService();
            return addonFrontDeskService.PagedGetActiveVisitors(
                iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0, parameters);
        }

        public AddonFrontDeskUsersJsonPagedResponse PagedGetAccompanyingUsers(int iDisplayStart, int iDisplayLength, int iColumns,
                                                                               string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            AddonFrontDeskService addonFrontDeskService = new AddonFrontDeskService();
            // The service method called here is GetAccompanyingUsers, although the contract
            // operation is named PagedGetAccompanyingUsers.
            return addonFrontDeskService.GetAccompanyingUsers(
                iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0, parameters);
        }
        #endregion

        #region TAPresentMonitorService

        /// <summary>
        /// The return and service types carry full namespaces because
        /// Services.Apps.TAPresentMonitor is not imported at the top of the file.
        /// </summary>
        public Services.Apps.TAPresentMonitor.TAPresentMonitorJsonPagedResponse PagedGetTAPresentList(int iDisplayStart, int iDisplayLength, int iColumns,
            string sSearch, bool bRegex, int sEcho, int iSortingCols, bool bSearchable_0, string parameters)
        {
            var ts = new Services.Apps.TAPresentMonitor.TAPresentMonitorService();
            return ts.PagedGetTAPresentList(iDisplayStart, iDisplayLength, iColumns, sSearch, bRegex, sEcho, iSortingCols, bSearchable_0, parameters);
        }

        #endregion

        #region MonitorService

        /// <summary>
        /// An exception from the sensor read is rethrown by the await and so reaches the caller of
        /// this task; table and recOffset are passed through unchanged.
        /// </summary>
        public async System.Threading.Tasks.Task<PelmeRia.PelmeRiaSensorData> GetSensorData(int controllerId, PelmeRia.MeasuringQuantities table, int recOffset)
        {
            MonitorService srv = new MonitorService();
            return await srv.GetSensorData(controllerId, table, recOffset);
        }

        /// <summary>
        /// Same async forwarding as GetSensorData, for the current readings of one controller.
        /// </summary>
        public async System.Threading.Tasks.Task<PelmeRia.FentevoData> GetSensorCurrentData(int controllerId)
        {
            MonitorService srv = new MonitorService();
            return await srv.GetSensorCurrentData(controllerId);
        }


        #endregion

        #region HardwareService
        /// <summary>
        /// The finger template arrives as a string and is forwarded with the finger name and
        /// template type enums; no conversion happens here.
        /// </summary>
        public HardwareServiceResponse UploadFingerTemplate(int userId, string template, FentevoLib.Definitions.FingerNames fingerName, PelmeRia.FingerTemplateType templateType)
        {
            HardwareService srv = new HardwareService();
            return srv.UploadFingerTemplate(userId, template, fingerName, templateType);
        }
        #endregion

        #region TA

        /// <summary>
        /// Every shift operation returns a ShiftsResponse, so a client reads the outcome of reads
        /// and writes from one response type.
        /// </summary>
        public Services.TA.Shifts.ShiftsResponse GetShifts()
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.GetShifts();
        }

        public Services.TA.Shifts.ShiftsResponse SaveShift(Domain.TA.Shift shift)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.SaveShift(shift);
        }

        public Services.TA.Shifts.ShiftsResponse DeleteShift(int shiftId)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.DeleteShift(shiftId);
        }

        public Services.TA.Shifts.ShiftsResponse SaveShiftSchedule(Domain.TA.ShiftSchedule shiftSchedule)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.SaveShiftSchedule(shiftSchedule);
        }

        public Services.TA.Shifts.ShiftsResponse SaveShiftSchedules(List<Domain.TA.ShiftSchedule> shiftSchedules)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.SaveShiftSchedules(shiftSchedules);
        }

        /// <summary>
        /// Both date strings go through DateTime.Parse, which uses the current culture and throws
        /// FormatException on text it cannot read or ArgumentNullException on null, before
        /// ShiftsService is reached.
        /// </summary>
        public Services.TA.Shifts.ShiftsResponse CopyShiftSchedule(int shiftScheduleId, string dateFromJSON, string dateToJSON)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.CopyShiftSchedule(shiftScheduleId, DateTime.Parse(dateFromJSON), DateTime.Parse(dateToJSON));
        }

        public Services.TA.Shifts.ShiftsResponse ClearShiftSchedule(int shiftScheduleId)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.ClearShiftSchedule(shiftScheduleId);
        }

        /// <summary>
        /// Uses the same DateTime.Parse conversion as CopyShiftSchedule, so a malformed range fails
        /// here rather than inside ShiftsService.
        /// </summary>
        public Services.TA.Shifts.ShiftsResponse GetShiftSchedules(int shiftId, string dateFromJSON, string dateToJSON)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.GetShiftSchedules(shiftId, DateTime.Parse(dateFromJSON), DateTime.Parse(dateToJSON));
        }

        public Services.TA.Shifts.ShiftsResponse GetShiftScheduleUsers(int shiftScheduleId)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.GetShiftScheduleUsers(shiftScheduleId);
        }

        public Services.TA.Shifts.ShiftsResponse AddUserToShiftSchedule(Domain.TA.ShiftScheduleUser shiftScheduleUser)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.AddUserToShiftSchedule(shiftScheduleUser);
        }

        /// <summary>
        /// Adds users by user list id, where AddUserToShiftSchedule takes one ShiftScheduleUser
        /// object.
        /// </summary>
        public Services.TA.Shifts.ShiftsResponse AddUserListToShiftSchedule(int shiftScheduleId, int userListId)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.AddUserListToShiftSchedule(shiftScheduleId, userListId);
        }

        public Services.TA.Shifts.ShiftsResponse RemoveUserFromShiftSchedule(int shiftScheduleUserId)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.RemoveUserFromShiftSchedule(shiftScheduleUserId);
        }

        /// <summary>
        /// Both date strings are parsed before SendNotifications is called, so if either one is
        /// malformed nothing is sent.
        /// </summary>
        public Services.TA.Shifts.ShiftsResponse SendNotifications(string dateFromJSON, string dateToJSON)
        {
            Services.TA.Shifts.ShiftsService srv = new Services.TA.Shifts.ShiftsService();
            return srv.SendNotifications(DateTime.Parse(dateFromJSON), DateTime.Parse(dateToJSON));
        }

        #endregion

        #region addon Reservations

        /// <summary>
        /// Each reservation operation forwards to a new AddonReservationsService and returns its
        /// ReservationsResponse.
        /// </summary>
        public Shared.Responses.ReservationsResponse GetReservationLocations()
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.GetReservationLocations();
        }

        /// <summary>
        /// Unlike the shift methods, these take DateTime parameters directly, so the conversion
        /// from the wire format is done by WCF deserialization before the method runs.
        /// </summary>
        public Shared.Responses.ReservationsResponse GetAllowedIntervals(int locationId, DateTime dateFrom, DateTime dateTo)
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.GetAllowedIntervals(locationId, dateFrom, dateTo);
        }

        public Shared.Responses.ReservationsResponse GetReservations(int locationId, DateTime reservationStart, DateTime reservationEnd)
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.GetReservations(locationId, reservationStart, reservationEnd);
        }

        /// <summary>
        /// The PlaceReservation from the request is passed on as is; AddEditReservationForPeriod
        /// below receives the same type.
        /// </summary>
        public Shared.Responses.ReservationsResponse AddReservation(Domain.AddonReservations.PlaceReservation placeReservation)
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.AddReservation(placeReservation);
        }

        public Shared.Responses.ReservationsResponse CancelReservation(int id)
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.CancelReservation(id);
        }

        public Shared.Responses.ReservationsResponse GetAllReservations(DateTime reservationStart, DateTime reservationEnd)
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.GetAllReservations(reservationStart, reservationEnd);
        }

        public Shared.Responses.ReservationsResponse AddEditReservationForPeriod(Domain.AddonReservations.PlaceReservation placeReservation)
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.AddEditReservationForPeriod(placeReservation);
        }

        /// <summary>
        /// Returns UsersServiceMinimalGetResponse instead of ReservationsResponse, the one
        /// reservation operation with a different response type.
        /// </summary>
        public Shared.Responses.UsersServiceMinimalGetResponse GetAllowedReservationUsers()
        {
            AddonReservationsService srv = new AddonReservationsService();
            return srv.GetAllowedReservationUsers();
        }

        #endregion
        #endregion
    }
}
