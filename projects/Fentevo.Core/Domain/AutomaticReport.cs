using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Xml.Serialization;
using VeloceRezije.DynamicEnumerations.Types;

namespace Fentevo.Domain
{
	/// <summary>
	/// Class represents scheduled entity with option to automate reporting to specified set of subscribers.
	/// </summary>
	[XmlRoot("automaticreport")]
	[DBTable]
	public class AutomaticReport : FentevoObject
	{
		/// <summary>
		/// Gets or sets title of report.
		/// </summary>
		[XmlAttribute]
		[Property]
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets recipients of specific user role.
		/// </summary>
		[XmlAttribute]
		[Property(Length = 1024)]
		public string AdminRecipients { get; set; }

		/// <summary>
		/// Gets or sets email recipients of specific role.
		/// </summary>
		[XmlAttribute]
		[Property(Length = 1024)]
		public string UserRecipients { get; set; }

		/// <summary>
		/// Gets or sets time interval of triggering automatic report.
		/// </summary>
		[XmlAttribute]
		[Property]
		public PeriodModes TriggerPeriod { get; set; }

		/// <summary>
		/// Gets or sets date part of schedule triggering event.
		/// </summary>
		[XmlAttribute]
		[Property]
		public DateTime ScheduleDate { get; set; }

		/// <summary>
		/// Gets or sets day part of schedule triggering event.
		/// </summary>
		[XmlAttribute]
		[Property]
		public int ScheduleDay { get; set; }

		/// <summary>
		/// Gets or sets type of report to be shown in content of email.
		/// </summary>
		[XmlAttribute]
		[Property]
        public ReportTypes ReportType { get; set; }

		/// <summary>
		/// Gets or sets specific report id.
		/// </summary>
		[XmlAttribute]
		[Property]
        public int ReportId { get; set; }

		/// <summary>
		/// Gets or sets start date mode of generating report.
		/// </summary>
		[XmlAttribute]
		[Property]
        public ReportStartDateMode ReportStartDate { get; set; }

		/// <summary>
		///Gets or sets starting should be made forward or below actual date.
		/// </summary>
		[XmlAttribute]
		[Property]
		public int StartDateCorrector { get; set; }

		/// <summary>
		/// Gets or sets specific report generatin period length or text duration.
		/// </summary>
		[XmlAttribute]
		[Property]
		public int ReportPeriodLength { get; set; }

		/// <summary>
		/// Gets or sets flag indicating that only recipients with rights are displayed in recipients list or all checkbox.
		/// </summary>
		[XmlAttribute]
		[Property]
		public bool CheckRecipientsPermissions { get; set; }		

		/// <summary>
		/// Gets or sets id of user list for specified report.
		/// </summary>
		[XmlAttribute]
		[Property]
		public int UserListId { get; set; }


		/// <summary>
		/// Gets or sets xml setting of user list for specified report.
		/// </summary>
		[XmlElement]
		[Property(ColumnType = DBTypes.StringClob, Length = 8192)]
		public String ReportDefinition { get; set; }

		/// <summary>
		/// Gets or sets date of last generation for specified report mail.
		/// </summary>
		[XmlAttribute]
		[Property]
		public DateTime LastGenerated { get; set; }

		/// <summary>
		/// Gets or sets complete schedule information about time when report should be sent.
		/// </summary>
		[XmlAttribute]
		[Property]
		public int ReportTimeSchedule { get; set; }

		/// <summary>
		/// Gets or sets starting month corrector from actual month.
		/// Also used for weeks (in yearly report selection).
		/// </summary>
		[XmlAttribute]
		[Property]
		public int StartMonthCorrector { get; set; }

		/// <summary>
		/// Gets or sets week corrector from actual month.
		/// Also used for weeks (in yearly report selection).
		/// </summary>
		[XmlAttribute]
		[Property]
        public int StartWeekCorrector { get; set; }

		/// <summary>
		/// Gets or sets flag indicating state of enabled report mails sending.
		/// </summary>
		[XmlAttribute]
		[Property(Default = "1")]
		public bool IsActive { get; set; } = true;

		/// <summary>
		/// Gets or sets values for selected report period. Values are Year, Month and Week in report.
		/// </summary>
		[XmlElement]
		[Property(ColumnType = DBTypes.StringClob, Length = 8192)]
		public String ReportValues { get; set; }
	}
}
