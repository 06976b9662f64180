/*
 * Holds the state of one login, either an administrator or a user, chosen by SessionType.
 * SessionType decides which identity (Admin or User) and which rights list (ACL or userACL) the
 * checks consult. Other session types get false, null, an empty string or Undefined. Three
 * observer queues pass hardware events, device statuses and background task reports to pollers. A
 * poller gets an id from an Assign method, producers push with the Add methods, and the poller
 * reads with the Get methods using that id. Dispose releases all three queues.
 */
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using System.Linq;

using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.Repositories;
using Fentevo.Application.Repositories.TA;
using Fentevo.Domain;
using PelmeRia.Manager;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Managers
{
	[XmlRoot("session")]
	public class Session : IDisposable
	{
		public object locker = new object();

		public bool IsMqttSession { get; set; } = false;

		private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(Session), "");
		/// <summary>
		/// There is one queue per message kind, so the observers and pending messages of each kind
		/// stay apart.
		/// </summary>
		private readonly SessionObserverQueue<HardwareEvent>		  HardwareEventObservers		 = new SessionObserverQueue<HardwareEvent>(100, 1000);
		private readonly SessionObserverQueue<FentevoDeviceStatus>	  FentevoDeviceStatusObservers	 = new SessionObserverQueue<FentevoDeviceStatus>(100, 1000);
		private readonly SessionObserverQueue<BackgroundTask>		  BackgroundTaskReportObservers	 = new SessionObserverQueue<BackgroundTask>(100, 1000);

		public Session()
		{
			// Admin and User are not set yet at this point, so Owner is null here whatever
			// SessionType is. The task is created without an owner.
			FingerEnrollTask	= new BackgroundTask(Owner);
			SessionGUID			= Guid.NewGuid();
		}

		[XmlIgnore]
		public Administrator Admin { get; set; }

		[XmlIgnore]
		public User User { get; set; }

		[XmlIgnore]
		public DateTime LoginTime { get; set; }

		[XmlIgnore]
		public DateTime LastRequestTime { get; set; }

		[XmlIgnore]
		public Guid SessionGUID { get; private set; }

		/// <summary>
		/// The string form of SessionGUID. It changes whenever RegenerateGUID runs.
		/// </summary>
		[XmlElement("session")]
		public string SessionId
		{
			get => SessionGUID.ToString();
		}

		[XmlIgnore]
		public SessionTypes SessionType { get; set; }

		[XmlIgnore]
		public ACL ACL { get; set; }

		[XmlIgnore]
		public UserACL userACL { get; set; }

		[XmlIgnore]
		public BackgroundTask FingerEnrollTask { get; set; }
		
		[XmlIgnore]
		public RSAHelper UsersRsa { get; set; }

		/// <summary>
		/// Gives the session a new identifier while keeping all its other state. The previous
		/// SessionId string no longer matches it afterwards.
		/// </summary>
		public void RegenerateGUID()
		{
			SessionGUID = Guid.NewGuid();
		}

		/// <summary>
		/// Returns the observer id that must later be passed to GetHardwareEvents. The two methods
		/// below work the same way for their own queues.
		/// </summary>
		public int AssignHardwareEventObserver(int timeout)
		{
			return HardwareEventObservers.AssignObserver(timeout);
		}

		public int AssignFentevoDeviceStatusObserver(int timeout)
		{
			return FentevoDeviceStatusObservers.AssignObserver(timeout);
		}

		public int AssignBackgroundTaskReportObserver(int timeout)
		{
			return BackgroundTaskReportObservers.AssignObserver(timeout);
		}

		/// <summary>
		/// Set by a desktop client that reads the events itself (DrameLio's Blocker): from then on
		/// every event the session gets is also kept in HardwareEventsBuffer, until the client
		/// clears it.
		/// </summary>
		[XmlIgnore, JsonIgnore]
		public bool LoadHardwareEvents { get; set; }

		[XmlIgnore, JsonIgnore]
		public List<HardwareEvent> HardwareEventsBuffer { get; } = new List<HardwareEvent>();

		/// <summary>
		/// Every event goes to the observer queue. It is copied into the buffer only while
		/// LoadHardwareEvents is set, and the buffer has no size limit here.
		/// </summary>
		public void AddHardwareEvent(HardwareEvent hardwareEvent)
		{
			HardwareEventObservers.AddMessage(hardwareEvent);
			if (LoadHardwareEvents)
				HardwareEventsBuffer.Add(hardwareEvent);
		}

		public void AddFentevoDeviceStatus(FentevoDeviceStatus fentevoDeviceStatus)
		{
			FentevoDeviceStatusObservers.AddMessage(fentevoDeviceStatus);
		}

		public void AddBackgroundTaskReport(BackgroundTask backgroundTask)
		{
			BackgroundTaskReportObservers.AddMessage(backgroundTask);
		}

		/// <summary>
		/// Returns at most count messages for this observer, with a default of 1000.
		/// </summary>
		public List<HardwareEvent> GetHardwareEvents(int observerId, int timeout, int count = 1000)
		{
			return HardwareEventObservers.GetMessages(observerId, timeout, count);
		}

		public List<FentevoDeviceStatus> GetFentevoDeviceStatuses(int observerId, int timeout, int count = 1000)
		{
			return FentevoDeviceStatusObservers.GetMessages(observerId, timeout, count);
		}

		public List<BackgroundTask> GetBackgroundTaskReports(int observerId, int timeout, int count = 1000)
		{
			return BackgroundTaskReportObservers.GetMessages(observerId, timeout, count);
		}

		/// <summary>
		/// Only administrator and user sessions are valid. Any other SessionType value, including
		/// an unset one, makes this false.
		/// </summary>
		[XmlIgnore]
		public bool IsValid
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
					case SessionTypes.User:
						return true;
				}

				return false;
			}
		}

		[XmlIgnore]
		public ServiceCallerTypes CallerType
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
						return ServiceCallerTypes.administrator;

					case SessionTypes.User:
						return ServiceCallerTypes.user;
				}

				return ServiceCallerTypes.Undefined;
			}
		}

		[XmlIgnore]
		public object Owner
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
						return Admin;

					case SessionTypes.User:
						return User;
				}

				return null;
			}
		}

		/// <summary>
		/// The null-conditional calls return null instead of throwing when the matching identity is
		/// missing.
		/// </summary>
		[XmlIgnore]
		public string Username
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
						return Admin?.Username;

					case SessionTypes.User:
						return User?.Username;
				}

				return null;
			}
		}

		[XmlIgnore]
		public string LastAndFirstName
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
						return Admin?.LastAndFirstname;

					case SessionTypes.User:
						return User?.LastAndFirstName;
				}

				return null;
			}
		}

		/// <summary>
		/// Falls back to the configured default language when the identity is missing, its language
		/// is empty, or the session is of another type.
		/// </summary>
		public string Language
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
						if (!String.IsNullOrEmpty(Admin?.Language))
							return Admin.Language;

						break;

					case SessionTypes.User:
						if (!String.IsNullOrEmpty(User?.Language))
							return User.Language;
						break;
				}

				return CodeksConfigManager.codeksDefaultLanguage;
			}
		}

		/// <summary>
		/// For example, an administrator session whose Admin.Id is 5 gives "Administrator/5/".
		/// Unlike Username, there is no null check, so Admin or User must be set for their session
		/// type.
		/// </summary>
		[XmlIgnore]
		public string DirectoryName
		{
			get
			{
				switch (SessionType)
				{
					case SessionTypes.Administrator:
						return SessionType.ToString() + "/" + Admin.Id.ToString() + "/";

					case SessionTypes.User:
						return SessionType.ToString() + "/" + User.Id.ToString() + "/";
				}

				return String.Empty;
			}
		}

		[XmlIgnore]
		public ReportCreatorInfo ReportCreator
		{
			// Builds a new object on every read from the current language, name and directory.
			get => new ReportCreatorInfo(Language, LastAndFirstName, DirectoryName, CodeksConfigManager.ShowCreatorOnReports, true);
		}

		public bool IsSuperAdmin
		{
			get
			{
				if (SessionType != SessionTypes.Administrator)
					return false;

				if (Admin == null)
					return false;

				return Admin.SuperHero;
			}
		}

		/// <summary>
		/// Locked months are skipped only when the setting allows super admins to edit locked
		/// time-attendance data and this session is a super admin. Every other combination returns
		/// true.
		/// </summary>
		public bool CheckMonthLocking
		{
			get { return (!TASettings.AllowSuperAdminLockedTAEdit || !IsSuperAdmin); }
		}

		public bool HasDepartmentRight(User user)
		{
			return HasDepartmentRight(user.DepartmentId);
		}

		/// <summary>
		/// Administrators first need View on the user's department. A non-Edit action then passes
		/// with the time-attendance menu right for that action, and otherwise falls back to the
		/// menu Edit right. So View is also granted by Edit alone. Administrators ignore the two
		/// check flags. For users, their own record is decided only by their personal flags. For
		/// other users, a non-View action checks year-data rights, then time-attendance Edit, then
		/// statistics Edit if asked. A View action needs department Edit. Anything else falls
		/// through to false.
		/// </summary>
		public bool HasTimeAttendanceRight(User user, AdminRight.ActionsEnum action, bool checkYearData, bool checkStatisticEdit)
		{
			switch (SessionType)
			{
				case SessionTypes.Administrator:
					if (!ACL.HasRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.View, user.DepartmentId.ToString()))
						return false;

					if (action != AdminRight.ActionsEnum.Edit && ACL.HasRight(AdminRight.ObjectTypeEnum.Menu, action, AdminRight.MenuActions.MenuTimeAttendance.ToString()))
						return true;

					return ACL.HasRight(AdminRight.ObjectTypeEnum.Menu, AdminRight.ActionsEnum.Edit, AdminRight.MenuActions.MenuTimeAttendance.ToString());

				case SessionTypes.User:
					if (action != AdminRight.ActionsEnum.View)
					{
						if (IsSessionUser(user.Id))
							return (checkYearData ? User.EditOwnYearData : User.EditOwnTA);

						if (checkYearData)
							return userACL.HasRight(AdminRight.ObjectTypeEnum.UserYearDataPart, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString());

						if (userACL.HasRight(AdminRight.ObjectTypeEnum.UserTimeAttendance, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString()))
							return true;

						if (checkStatisticEdit)
							return userACL.HasRight(AdminRight.ObjectTypeEnum.UserStatistics, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString());
					}
					else
					{
						if (IsSessionUser(user.Id))
							return User.ViewOwnTimeAndAttendance;

						return userACL.HasRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit, user.DepartmentId.ToString());
					}

					break;
			}

			return false;
		}
		
		/// <summary>
		/// A View right on the event's place is enough on its own. Otherwise the event's user must
		/// pass HasUserRight, which is false if the lookup returns null. Administrators then pass.
		/// User sessions also need the event to have no place (id 0) or to come from a place that
		/// exists and is marked as time attendance.
		/// </summary>
		public bool HasHardwareEventRight(HardwareEvent hardwareEvent)
		{
			if (hardwareEvent == null)
				return false;

			if (HasRight(AdminRight.ObjectTypeEnum.Place, AdminRight.ActionsEnum.View, hardwareEvent.PlaceId.ToString()))
				return true;

			User eventUser = UsersRepository.GetUser(hardwareEvent.UserId);

			if (!HasUserRight(eventUser))
				return false;

			if (SessionType == SessionTypes.Administrator)
				return true;

			if (hardwareEvent.PlaceId == 0)
				return true;

			Place place = PlacesRepository.GetPlace(hardwareEvent.PlaceId);

			if (place == null)
				return false;

			if (!place.isTimeAttendance)
				return false;

			return true;
		}

		/// <summary>
		/// A user's own record depends only on ViewOwnTimeAndAttendance, even if a department right
		/// exists. Administrators never match IsSessionUser, so they always go to the department
		/// check.
		/// </summary>
		public bool HasUserRight(User user)
		{
			if (user == null)
				return false;

			if (IsSessionUser(user.Id))
				return user.ViewOwnTimeAndAttendance;

			return HasDepartmentRight(user.DepartmentId);
		}

		public bool HasDepartmentRight(int id)
		{
			return HasDepartmentRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit, id.ToString());
		}

		/// <summary>
		/// Administrators ignore type and action and are always checked for Department View on the
		/// id. Users are checked for exactly the type and action given.
		/// </summary>
		public bool HasDepartmentRight(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			switch (SessionType)
			{
				case SessionTypes.Administrator:
					return ACL.HasRight(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.View, id);

				case SessionTypes.User:
					return userACL.HasRight(type, action, id);
			}

			return false;
		}

		public bool HasRight(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action, string id)
		{
			switch (SessionType)
			{
				case SessionTypes.Administrator:
					return ACL.HasRight(type, action, id);

				case SessionTypes.User:
					return userACL.HasRight(type, action, id);
			}

			return false;
		}

		public List<Int32> GetAllowedUserIds()
		{
			return GetAllowedUserIds(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit);
		}

		public List<Int32> GetAllowedUserIds(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action)
		{
			List<Int32> userIdList	 = GetAllowedUsers(type, action).Select((u) => u.Id).ToList();

			return userIdList;
		}

		public List<User> GetAllowedUsers()
		{
			return GetAllowedUsers(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit);
		}

		/// <summary>
		/// A right on department id "0" stands for every department and returns all users directly.
		/// Otherwise the users of each allowed department are gathered. A user session also adds
		/// itself if it may view its own data and is not already in the list.
		/// </summary>
		public List<User> GetAllowedUsers(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action)
		{
			if (HasDepartmentRight(type, action, "0"))
				return UsersRepository.GetAllUsers();

			List<User> users	= GetAllowedDepartments(type, action).SelectMany((d) => UsersRepository.GetUsersFromDepartment(d.Id)).ToList();

			if(SessionType == SessionTypes.User)
			{
				if (User.ViewOwnTimeAndAttendance && !users.Any(u => u.Id == User.Id))
					users.Add(User);
			}

			return users;
		}

		public List<Int32> GetAllowedDepartmentIds()
		{
			return GetAllowedDepartmentIds(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit);
		}

		/// <summary>
		/// With the all-departments right, the pseudo-id 0 is added after the real ids. For
		/// example, departments 3 and 7 give [3, 7, 0].
		/// </summary>
		public List<Int32> GetAllowedDepartmentIds(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action)
		{
			List<Int32> departmentIdList	= GetAllowedDepartments(type, action).Select((d) => d.Id).ToList();

			if (HasDepartmentRight(type, action, "0"))
				departmentIdList.Add(0);

			return departmentIdList;
		}

		public List<Department> GetAllowedDepartments()
		{
			return GetAllowedDepartments(AdminRight.ObjectTypeEnum.Department, AdminRight.ActionsEnum.Edit);
		}

		/// <summary>
		/// Without the all-departments right, each department is tested on its own, with one
		/// HasDepartmentRight call per department.
		/// </summary>
		public List<Department> GetAllowedDepartments(AdminRight.ObjectTypeEnum type, AdminRight.ActionsEnum action)
		{
			if (HasDepartmentRight(type, action, "0"))
				return DepartmentsRepository.GetAll();

			List<Department> departmentList	 = DepartmentsRepository.GetAll().FindAll((d) => HasDepartmentRight(type, action, d.Id.ToString()));
			
			return departmentList;
		}

		/// <summary>
		/// Only user sessions can match. A null User compares as not equal, so it gives false.
		/// </summary>
		public bool IsSessionUser(int userId)
		{
			switch (SessionType)
			{
				case SessionTypes.User:
					return User?.Id == userId;
			}

			return false;
		}
		
		/// <summary>
		/// Releases the three observer queues. HardwareEventsBuffer is left as it is.
		/// </summary>
		public void Dispose()
		{
			HardwareEventObservers.Dispose();
			FentevoDeviceStatusObservers.Dispose();
			BackgroundTaskReportObservers.Dispose();
		}
	}
}
