/*
 * Defines the XML shapes exchanged by the report service: the report request with its filters and
 * display switches, a general report response with status codes, a key manager response, and the
 * request and response for SQL reports. Properties map to XML attributes or elements through
 * XmlSerializer attributes, and where no name is given the property name itself is used. The
 * request can be deep-copied through Clone, which gives the copy its own id lists so it can be
 * changed without touching the original.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Fentevo.Domain;
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.Reports
{
    /// <summary>
    /// List properties marked XmlElement serialize as repeated sibling elements with no wrapper, so
    /// UserIds gives one userid element per id.
    /// </summary>
    [XmlRoot("reports_request")]
    public class ReportServiceRequest : ICloneable
    {
        [XmlAttribute("type")]
        public int ReportType
        {
            get;
            set;
        }
        

        [XmlAttribute("name")]
        public string DocumentName { get; set; }

        [XmlElement("fromtime")]
        public DateTime FromTime { get; set; }

        [XmlElement("totime")]
        public DateTime ToTime { get; set; }

        [XmlElement("userid")]
        public List<int> UserIds { get; set; }

        /// <summary>
        /// No name is given, so the element is written as DepartmentIds, unlike the lower-case
        /// names of its neighbours.
        /// </summary>
        [XmlElement]
        public List<int> DepartmentIds { get; set; }

        [XmlElement("placeid")]
        public List<int> PlaceIds { get; set; }

        [XmlElement("eventtypeiditem")]
        public List<int> EventTypes { get; set; }

        [XmlElement("visitorid")]
        public List<int> VisitorIds { get; set; }

        [XmlElement("timetableid")]
        public int TimetableId { get; set; }

        [XmlElement]
        public int CalendarId { get; set; }

        /// <summary>
        /// Clone drops this object instead of copying it.
        /// </summary>
        [XmlElement("errorfilters")]
        public ReportErrorFilters ErrorFilters { get; set; }

        [XmlAttribute("reportsubintervals")]
        public bool ReportSubintervals { get; set; }

        [XmlAttribute("customreportid")]
        public int CustomReportId { get; set; }
        
        [XmlAttribute("showeventtimes")]
        public bool ShowEventTimes { get; set; }

        [XmlAttribute("showdailysums")]
        public bool ShowDailySums { get; set; }

        [XmlAttribute("showstatisticsums")]
        public bool ShowStatisticSums { get; set; }

        [XmlAttribute("showtimecutsums")]
        public bool ShowTimecutSums { get; set; }

        [XmlAttribute("predictworktime")]
        public bool PredictWorktime { get; set; }

        [XmlAttribute("departmentcode")]
        public string DepartmentCode { get; set; }

        /// <summary>
        /// The property is BetweenEndTime but its element is betweentimeto, so XML and code names
        /// differ here.
        /// </summary>
        [XmlElement("betweentimefrom")]
        public int BetweenFromTime { get; set; }
        
        [XmlElement("betweentimeto")]
        public int BetweenEndTime { get; set; }

        [XmlElement("filterbylistid")]
        public int FilterByListId
        {
            get;
            set;
        }

        [XmlElement("parameters")]
        public string Parameters
        {
            get;
            set;
        }

        /// <summary>
        /// XmlSerializer writes enum values by member name, so OutputFormat appears as the
        /// FileFormat member name.
        /// </summary>
        [XmlElement]
        public FileFormat OutputFormat
        {
            get;
            set;
        }

        [XmlElement]
        public int MaxPasses
        {
            get;
            set;
        }

        [XmlElement]
        public bool UseTimeDifference
        {
            get;
            set;
        }

        [XmlElement]
        public int TimeDifferenceLimit
        {
            get;
            set;
        }

        [XmlElement]
        public bool ShowEntryExitErrors
        {
            get;
            set;
        }
        
        /// <summary>
        /// Unnamed attributes take the property name, so this is written as ShowLegend.
        /// </summary>
        [XmlAttribute]
        public bool ShowLegend { get; set; }

        [XmlAttribute]
        public bool ShowHourFundSums { get; set; }
        [XmlAttribute]
        public bool BreakPageAfterUser { get; set; }
        [XmlAttribute]
        public bool ShowActualWork { get; set; }
        [XmlAttribute]
        public bool ShowCustomField1 { get; set; }

        [XmlAttribute]
        public int UserId
        {
            get;
            set;
        }     
        
        [XmlAttribute]
        public bool ShowDays
        {
            get;
            set;
        }
        
        [XmlAttribute]
        public bool ShowUserData
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowPeriodSum
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowTimetables
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowAbsence
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowSickness
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowWorkObligation
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowNotes
        {
            get;
            set;
        }

        [XmlAttribute]
        public bool ShowTimeCuts
        {
            get;
            set;
        }

        /// <summary>
        /// MemberwiseClone copies every value and string property; the five lists are then replaced
        /// by new lists holding the same ids, so edits to a clone's lists leave the source alone.
        /// All five must be non-null, since the List&lt;int&gt; copy constructor throws
        /// ArgumentNullException on null.
        /// </summary>
        public ReportServiceRequest Clone()
        {
            var result = (ReportServiceRequest)MemberwiseClone();
            result.UserIds = new List<int>(UserIds);
            result.DepartmentIds = new List<int>(DepartmentIds);
            result.PlaceIds = new List<int>(PlaceIds);
            result.EventTypes = new List<int>(EventTypes);
            result.VisitorIds = new List<int>(VisitorIds);
            // The clone carries no error filters even when the source has some; a caller that
            // needs them must set them on the copy.
            result.ErrorFilters = null;

            return result;
        }

        /// <summary>
        /// Explicit ICloneable implementation, so untyped callers get the same deep copy as the
        /// typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
    }

    [XmlRoot("reports_response")]
    public class ReportServiceResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        /// <summary>
        /// Status codes for this response type: zero marks success and each failure code is
        /// negative.
        /// </summary>
        public const int StatusOK = 0;
        public const int ExceptionDuringExecute = -1;
        public const int NotAllowed = -2;
        public const int ErrorInSQL = -3;
        public const int MissingReportDefinition = -4;
        public const int InsufficientRights = -5;
        public const int MissingParameters = -6;

        public ReportServiceResponse()
        {
        }

        [XmlElement("filename")]
        public string Filename
        {
            get;
            set;
        }

        [XmlElement("url")]
        public string url
        {
            get;
            set;
        }
        
        [XmlElement]
        public List<AutomaticReport> AutomaticReports
        {
            get;
            set;
        }
        
        [XmlElement]
        public List<Application.Reports.TA.TAErrorReportLine> ErrorReportValues
        {
            get;
            set;
        }

        
    }

    /// <summary>
    /// Holds key manager controllers, one keymanagercontroller element each.
    /// </summary>
    [XmlRoot("reports_keymanager_response")]
    public class ReportServiceKeyManagerResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        [XmlElement("keymanagercontroller")]
        public List<Fentevo.Models.KeyManagerController> KeyManagerControllers { get; set; }
    }

    /// <summary>
    /// Request with an id element and a single sqlreport element.
    /// </summary>
    [XmlRoot("sqlreport_request")]
    public class SQLReportRequest
    {
        [XmlElement("id")]
        public int id
        {
            get;
            set;
        }

        [XmlElement("sqlreport")]
        public SQLReport SQLReport
        {
            get;
            set;
        }
    }

    [XmlRoot("sqlreport_response")]
    public class SQLReportResponse : Fentevo.Rest.Shared.Responses.ServiceResponseBase
    {
        /// <summary>
        /// In this class -2 means insufficient rights, while in ReportServiceResponse -2 is
        /// NotAllowed and InsufficientRights is -5, so a code must be read against its response
        /// type.
        /// </summary>
        public const int InsufficientRights = -2;

        /// <summary>
        /// Starts in the success state with empty Filename and url, so a response returned
        /// unchanged serializes as success with empty filename and url elements rather than
        /// omitting them.
        /// </summary>
        public SQLReportResponse()
        {
            Status = 0;
            Message = "Success";
            Filename = url = "";
        }
               
        /// <summary>
        /// One sqlreport element per report, with no wrapper element.
        /// </summary>
        [XmlElement("sqlreport")]
        public List<SQLReport> SQLReport
        {
            get;
            set;
        }

        [XmlElement("filename")]
        public string Filename
        {
            get;
            set;
        }

        [XmlElement("url")]
        public string url
        {
            get;
            set;
        }
    }
}
