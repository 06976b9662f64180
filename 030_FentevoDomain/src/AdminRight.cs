using System;
using Fentevo.DomainMapper;
using System.Xml.Serialization;

namespace Fentevo.Domain
{
	/// <summary>
	/// One permission granted to an administrator: an action on an object type, optionally narrowed
	/// to a single object by ObjectId.
	/// </summary>
	[XmlRoot("right")]
	[DBTable]
	public class AdminRight: FentevoObject
	{
		public enum StateEnum { Added, Deleted };

		/// <summary>
		/// These enums are persisted through the ObjectType and Action properties, so new members
		/// should be appended at the end; inserting or reordering would shift existing stored
		/// values if they are saved by position.
		/// </summary>
		public enum ActionsEnum { Create, Write, Read, Delete, Execute, All, CreateTravelOrder,DisplayFrequentDestinations ,ConfirmOwn, Confirm, CreateForOthers,
							ReceiveAddNotifications,ReceiveChangeNotifications, GetCompleted};

		public enum ObjectTypeEnum { Place, Communication,Controller,Menu,User,AccessesCollection,Holiday, Macro, FuncGroup, 
						  Type, Department, Worktime, AbsenceThirdAddressee, PermitThirdAddressee,AbsenceReceive,PermitReceive,AbsenceProcess,PermitProcess,AbsenceRequest,PermitRequest,AbsenceRequestNotification,PermitRequestNotification,
					    AbsenceProcessNotification,PermitProcessNotification, YearData,SaldoTransferRequestProcess, ControllerFunction, StatisticEdit,
						AbsenceReplacement, ProcessFrontDeskVisitorAnnounce, FrontDeskVisitorProcessNotification, FrontDeskVisitorAccompanyingUsers, 
						ViewEBolDocuments, LunchViewUserSelectedMeals, LunchEditUserSelectedMeals, ManageReservations, TAPresenceMonitor, AbsenceOverview,
						IllegalEntryNotification, PrematureEntryNotification, StatisticLimitNotification , SaldoTransferRequestNotification, 
						SaldoTransferProcessNotification, ShiftUnscheduledArrivalNotification, ShiftUnscheduledAbsenceNotification, 
						FrontDeskVisitorAnnounceNotification,PresenceAnnounceRequest, PresenceAnnounceReceive, PresenceAnnounceThirdAddresee,
						PresenceAnnounceProcess ,PresenceAnnounceRequestNotification, PresenceAnnounceProcessNotification, TaCorrectionReceive, TaCorrectionProcess, TaCorrectionRequest, TaCorrectionThirdAddressee
						, TaCorrectionRequestNotification, TaCorrectionProcessNotification, OvertimeAnnounceAssign, OvertimeAnnounceView, OvertimeAnnounceRequestNotification
												, OvertimeAnnounceProcessNotification, AbsenceMiddleAddressee, SmartHouseAdmin, SmartHouseUser, WorktimeLimitNotification,
                        TravelOrder,FlexibleWorkingHoursLocation,SmartHouseGroup1,SmartHouseGroup2,SmartHouseGroup3,SmartHouseLayout,WorktimeApprove };


		

		public enum MenuActions { Hardware, SendTables,MonitorEvents, ManageAdmins, Settings , TimeAttendance, MonitorSubmenu, SettingsSubmenu,
					     Reports, Timetables, Users, Groups, Calendars, Statistics, Macros, Counters, FunctionGroups, Events,
					     Holidays, CompanyOrganization, Layouts, None, MonitorPresent, Sensors, Lunch, FrontDesk, EPurse, ScreenKeypadEditor, ZENDENIA
					     , AdminDashboard, UserPersonalDetails, eBol, ProtocolCards, DeviceStatuses, TravelOrders };


		/// <summary>
		/// Column name matched against AdminId when an administrator loads its rights.
		/// </summary>
		public const String FK_ADMIN = "AdminId";


		public AdminRight(){}

		/// <summary>
		/// ObjectId is kept as a string so it can refer to objects whose keys are not integers.
		/// </summary>
		public AdminRight(AdminRight.ObjectTypeEnum ObjectType, AdminRight.ActionsEnum Action, String ObjectId)
		{
			this.ObjectType = ObjectType;
			this.Action = Action;
			this.ObjectId = ObjectId;
		}



		[XmlAttribute("objecttype")]
		[Property]
        public ObjectTypeEnum ObjectType { get; set; }

		[XmlAttribute("action")]
		[Property]
		public ActionsEnum Action { get; set; }

		[XmlAttribute("objectid")]
		[Property]
         public String ObjectId { get; set; }

		[XmlAttribute("adminid")]
		[Property]
        public int AdminId { get; set; }
		
	}
}
