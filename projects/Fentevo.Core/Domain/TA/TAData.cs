/*
 * Time-and-attendance records that are mapped to tables and serializable to XML. They cover
 * per-month, day-by-day work obligation values and a history of which calendar or group applied to
 * a user from a given day. They also cover work plans, their per-statistic data and the templates
 * they are built from. WorkObligationHistory works out its display name at read time from the
 * calendar or access-group collections, using WOId and Type. The work plan types link by ids
 * (WorkPlanData.WorkPlanId, WorkPlan.WorkPlanTemplateId) rather than by object references.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Utils;
namespace Fentevo.Domain.TA
{
    /// <summary>
    /// Holds one month of values for a parent: WoYear and WoMonth pick the month, and Wo01 to Wo31
    /// hold one int per day number. They are written as attributes wo01 to wo31 under a
    /// WOCalendarData root.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("WOCalendarData")]
    [DBTable()]
    public class WorkObligationCalendarData : FentevoObject
    {
        [System.Xml.Serialization.XmlAttribute("parent")]
        [Property]
        public int Parent { get; set; }

        [System.Xml.Serialization.XmlAttribute("woyear")]
        [Property]
        public int WoYear { get; set; }

        [System.Xml.Serialization.XmlAttribute("womonth")]
        [Property]
        public int WoMonth { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo01")]
        [Property]
        public int Wo01 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo02")]
        [Property]
        public int Wo02 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo03")]
        [Property]
        public int Wo03 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo04")]
        [Property]
        public int Wo04 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo05")]
        [Property]
        public int Wo05 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo06")]
        [Property]
        public int Wo06 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo07")]
        [Property]
        public int Wo07 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo08")]
        [Property]
        public int Wo08 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo09")]
        [Property]
        public int Wo09 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo10")]
        [Property]
        public int Wo10 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo11")]
        [Property]
        public int Wo11 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo12")]
        [Property]
        public int Wo12 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo13")]
        [Property]
        public int Wo13 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo14")]
        [Property]
        public int Wo14 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo15")]
        [Property]
        public int Wo15 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo16")]
        [Property]
        public int Wo16 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo17")]
        [Property]
        public int Wo17 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo18")]
        [Property]
        public int Wo18 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo19")]
        [Property]
        public int Wo19 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo20")]
        [Property]
        public int Wo20 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo21")]
        [Property]
        public int Wo21 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo22")]
        [Property]
        public int Wo22 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo23")]
        [Property]
        public int Wo23 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo24")]
        [Property]
        public int Wo24 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo25")]
        [Property]
        public int Wo25 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo26")]
        [Property]
        public int Wo26 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo27")]
        [Property]
        public int Wo27 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo28")]
        [Property]
        public int Wo28 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo29")]
        [Property]
        public int Wo29 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo30")]
        [Property]
        public int Wo30 { get; set; }

        [System.Xml.Serialization.XmlAttribute("wo31")]
        [Property]
        public int Wo31 { get; set; }
    }

    /// <summary>
    /// Unlike the other types here, it does not derive from FentevoObject and declares its own
    /// primary key Id; UserId and startDay carry named indexes.
    /// </summary>
    [System.Xml.Serialization.XmlRoot("WOHistory")]
    [DBTable(Table = "WorkObligationHistories")]
    public class WorkObligationHistory
    {
        [System.Xml.Serialization.XmlAttribute("id")]
        [PrimaryKey]
        public int Id { get; set; }

        [System.Xml.Serialization.XmlAttribute("userid")]
        [Property(Index = "IX_WorkObligationHist_UserId")]
        public int UserId { get; set; }

        [System.Xml.Serialization.XmlAttribute("startday")]
        [Property(Index = "IX_WorkObligationHist_startDay")]
        public DateTime startDay { get; set; }

        /// <summary>
        /// Type decides what WOId points to: a WorkObligationCalendar for Calendar, an
        /// AccessesCollection for Group. Name depends on this pairing.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("type")]
        [Property]
        public WOHistoryType Type { get; set; }

        [System.Xml.Serialization.XmlAttribute("woid")]
        [Property]
        public int WOId { get; set; }

        /// <summary>
        /// Computed on each read and not marked as a mapped property. With no backing field, the
        /// value depends on what the collections hold at the moment of reading.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("name")]
        public string Name
        {
            get
            {
                if (this.Type == WOHistoryType.Calendar)
                {
                    // When GetIfSet gives null for this WOId, the name is an empty string, the
                    // same as for any other Type.
                    var item = FentevoObjectCollection<WorkObligationCalendar>.GetIfSet(this.WOId);
                    if (item != null)
                        return item.WoName;
                    else
                        return "";
                }
                else if (this.Type == WOHistoryType.Group)
                {
                    var item = FentevoObjectCollection<AccessesCollection>.GetIfSet(this.WOId);
                    if (item != null)
                        return item.Name;
                    else
                        return "";
                }
                else
                    return "";

            }
            // The empty setter makes Name a read/write property, which XmlSerializer needs in
            // order to write it as the name attribute. A value read from XML is dropped, and the
            // getter still computes the name.
            set
            {
            }
        }
    }

    #region Plan of work

    /// <summary>
    /// Under DataContract, DataContractSerializer takes only DataMember properties, so StartDate
    /// and EndDate are mapped properties but are left out of that serialization.
    /// </summary>
    [DBTable]
    [DataContract]
    public class WorkPlan : FentevoObject
    {
        [Property]
        [DataMember]
        public int WorkPlanTemplateId { get; set; }

        [Property]
        [DataMember]
        public int UserId { get; set; }

        [Property]
        [DataMember]
        public PeriodModes PeriodMode { get; set; }

        [Property(Index = "IX_WorkPlanss_StartDay")]
        public DateTime StartDate { get; set; }

        [Property(Index = "IX_WorkPlanss_EndDay")]
        public DateTime EndDate { get; set; }

        [Property]
        [DataMember]
        public string Name { get; set; }
    }

    [DBTable]
    public class WorkPlanData : FentevoObject
    {
        /// <summary>
        /// Ties each row to a WorkPlan by its id; the planned hours, count and custom value are
        /// held per StatId.
        /// </summary>
        [Property]
        public int WorkPlanId { get; set; }

        [Property]
        public int StatId { get; set; }

        [Property]
        public int HoursPlan { get; set; }

        [Property]
        public int CountPlan { get; set; }

        [Property]
        public string CustomValueId { get; set; }

        [Property]
        public string CustomValue { get; set; }
    }

    [DBTable]
    public class WorkPlanTemplate : FentevoObject
    {
        [Property]
        public string Name { get; set; } 
        
        [Property]
        public string FileName { get; set; } 
        
        [Property]
        public PeriodModes PeriodMode { get; set; }

        /// <summary>
        /// Mapped as a binary blob column and skipped by System.Text.Json, so JSON output of a
        /// template carries Name, FileName and PeriodMode but not the file bytes.
        /// </summary>
        [Property(ColumnType = "BinaryBlob")]
        [System.Text.Json.Serialization.JsonIgnore]
        public byte[] TemplateFile { get; set; }


        /// <summary>
        /// Copies Deleted from the base class and the four fields declared here; no other base
        /// fields are copied. TemplateFile is assigned by reference, so both templates then share
        /// one byte array, and a change to its bytes shows in both.
        /// </summary>
        public void CloneFrom(WorkPlanTemplate template)
        {
            Deleted = template.Deleted;
            Name = template.Name;
            FileName = template.FileName;
            PeriodMode = template.PeriodMode;
            TemplateFile = template.TemplateFile;
        }
    }
    #endregion
}
