/*
 * Carries the outcome of shift-related service calls as a WCF data contract: a numeric status and
 * message, plus lists of shifts, shift schedules, schedule users and user counts. The constructor
 * starts every instance as a success with empty lists, so a handler only overwrites the status or
 * fills the lists it needs.
 */
using Fentevo.Application.TA.Services;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;

namespace Fentevo.Rest.Services.TA.Shifts
{
    [DataContract]
    public class ShiftsResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// Error statuses are negative and run from -1 to -13, while zero, set by the constructor,
        /// means success.
        /// </summary>
        public const int StatusInvalidLicense = -1;
        public const int StatusInvalidSession = -2;
        public const int StatusInvalidDateRange = -3;
        public const int StatusUnknownShift = -4;
        public const int StatusUnknownShiftSchedule = -5;
        public const int StatusUnknownShiftScheduleUser = -6;
        public const int StatusUnknownTimetable = -7;
        public const int StatusUnknownInterval = -8;
        public const int StatusUnknownUser = -9;
        public const int StatusUnknownUserList = -10;
        public const int InsufficientRights = -11;
        public const int StatusIncompatibleShiftTypeData = -12;
        public const int StatusExistingShiftSchedule = -13;

        public ShiftsResponse()
        {
            Status = 0;
            Message = "Success";
            // Starting with empty lists means clients receive empty collections rather than null
            // when a handler adds nothing.
            Shifts = new List<Shift>();
            ShiftSchedules = new List<ShiftSchedule>();
            ShiftScheduleUsers = new List<ShiftScheduleUser>();
            ShiftScheduleUserCounts = new List<object>();
        }

        /// <summary>
        /// The data contract serializer writes only members marked DataMember, so any new list
        /// needs this attribute to reach clients.
        /// </summary>
        [DataMember]
        public List<Shift> Shifts { get; set; }
        [DataMember]
        public List<ShiftSchedule> ShiftSchedules { get; set; }
        [DataMember]
        public List<ShiftScheduleUser> ShiftScheduleUsers { get; set; }
        [DataMember]
        public List<object> ShiftScheduleUserCounts { get; set; }
    }
}
