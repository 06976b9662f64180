using System.Collections.Generic;
using Fentevo.Domain.TA;
using Fentevo.Rest.Shared.Responses;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.TA.Shifts
{
    /// <summary>
    /// Codes run from -1 to -13 with no gaps; -1 and -2 mean invalid license and session here but
    /// differ in other responses.
    /// </summary>
    [DataContract]
    public class ShiftsResponse : ServiceResponseBase, IServiceResponse
    {
        /// <summary>
        /// The license on the server is not valid for this service call
        /// </summary>
        public const int StatusInvalidLicense = -1;
        /// <summary>
        /// The session passed to the server is not valid or no longer active
        /// </summary>
        public const int StatusInvalidSession = -2;
        /// <summary>
        /// The request parameter regarding the start and end date is not valid in the context of Shifts
        /// </summary>
        public const int StatusInvalidDateRange = -3;
        /// <summary>
        /// The request parameter regarding the shiftid do not correspond to an existing Shift
        /// </summary>
        public const int StatusUnknownShift = -4;
        /// <summary>
        /// The request parameter regarding the shiftScheduleid do not correspond to an existing shiftSchedule
        /// </summary>
        public const int StatusUnknownShiftSchedule = -5;
        /// <summary>
        /// The request parameter regarding the ShiftScheduleUserid do not correspond to an existing shiftScheduleUser
        /// </summary>
        public const int StatusUnknownShiftScheduleUser = -6;
        /// <summary>
        /// The request parameter regarding the timetableid do not correspond to an existing timetable
        /// </summary>
        public const int StatusUnknownTimetable = -7;
        /// <summary>
        /// The request parameter regarding the intervalId do not correspond to an existing interval
        /// </summary>
        public const int StatusUnknownInterval = -8;
        /// <summary>
        /// The request parameter regarding the userid do not correspond to an existing user
        /// </summary>
        public const int StatusUnknownUser = -9;
        /// <summary>
        /// The request parameter regarding the UserListId do not correspond to an existing userlist
        /// </summary>
        public const int StatusUnknownUserList = -10;
        /// <summary>
        /// The request user don't have the right to view shifts
        /// </summary>
        public const int InsufficientRights = -11;
        /// <summary>
        /// The request user operation on a shift and shiftScheduleUser do not match the type of the shift
        /// </summary>
        public const int StatusIncompatibleShiftTypeData = -12;
        /// <summary>
        /// The requested shift schedule already exists
        /// </summary>
        public const int StatusExistingShiftSchedule = -13;

        /// <summary>
        /// All four lists start empty, so a response that fills none of them still serialises empty
        /// arrays instead of null.
        /// </summary>
        public ShiftsResponse()
            : base()
        {
            Status = 0;
            Message = "Success";
            Shifts = new List<Shift>();
            ShiftSchedules = new List<ShiftSchedule>();
            ShiftScheduleUsers = new List<ShiftScheduleUser>();
            // Elements are typed object, so each element's runtime type must be a known type to
            // the data contract serializer, or serialisation throws. Primitive values and strings
            // are known by default.
            ShiftScheduleUserCounts = new List<object>();
        }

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
