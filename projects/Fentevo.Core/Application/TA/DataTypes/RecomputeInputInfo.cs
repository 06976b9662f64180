/*
 * Carries the parameters and the outcome of one recompute over a StartDay..EndDay range. Caller,
 * session and control fields such as UserId, the manual-entry flags, WorktimesNavigator and Now
 * are kept out of XML and JSON output. The days go out as XML attributes, and Messages and Details
 * go out as arrays. Details nests further RecomputeInputInfo objects, so the result forms a tree.
 * ToRecomputeResult walks that tree to build the REST reply.
 */
using XmlIgnoreAttribute = System.Xml.Serialization.XmlIgnoreAttribute;
#pragma warning disable CA1062

using Fentevo.Application.Managers;
using Fentevo.Domain;
using Fentevo.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace Fentevo.Application.TA.DataTypes
{
    public class RecomputeInputInfo
    {
        [XmlIgnore]
        [JsonIgnore]
        public int UserId { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public int TraceMasterId { get; set; }
        [XmlAttribute]
        [DataMember]
        public DateTime StartDay { get; set; }
        [XmlAttribute]
        [DataMember]
        public DateTime EndDay { get; set; }
        [XmlArray]
        [DataMember]
        public List<string> Messages { get; set; } = new List<string>();
        [XmlArray]
        [DataMember]
        public List<RecomputeInputInfo> Details { get; set; } = new List<RecomputeInputInfo>();
        [XmlIgnore]
        [JsonIgnore]
        public int UsedEventId { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public bool SkipManual { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public bool OverwriteManual { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public bool DeleteManual { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public bool CheckMonthLocking { get; set; }
        /// <summary>
        /// This is the one collection with no initializer, so it stays null until a caller assigns
        /// a set.
        /// </summary>
        [XmlIgnore]
        [IgnoreDataMember]
        public HashSet<DateTime> DeletedDays { get; set; }
        [XmlIgnore]
        [JsonIgnore]
        public TAWorktimesNavigator WorktimesNavigator { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public DateTime? Now { get; set; }

        [XmlIgnore]
        [JsonIgnore]
        public Session CallerSessionData { get; set; }

        /// <summary>
        /// The property initializers have already created both lists, so this constructor only
        /// replaces them with fresh empty ones.
        /// </summary>
        public RecomputeInputInfo()
        {
            Details = new List<RecomputeInputInfo>();
            Messages = new List<string>();
        }

        /// <summary>
        /// Messages.Add works here only because of the property initializer, since this constructor
        /// does not chain to the parameterless one. Details also keeps its initializer's empty
        /// list.
        /// </summary>
        public RecomputeInputInfo(DateTime startDay, DateTime endDay, string message)
        {
            this.StartDay = startDay;
            this.EndDay = endDay;
            Messages.Add(message);
        }

        /// <summary>
        /// Pretvori RecomputeInputInfo v RecomputeResult za vračanje preko REST API-ja
        /// </summary>
        /// <returns></returns>
        public RecomputeResult ToRecomputeResult()
        {
            // Messages is passed by reference, so later changes to this object's list show up in
            // the result. Details is mapped recursively, one ToRecomputeResult call per nested
            // node at every depth.
            return new RecomputeResult()
            {
                StartDay = this.StartDay,
                EndDay = this.EndDay,
                Messages = this.Messages,
                Details = Details.Select(d => d.ToRecomputeResult()).ToList()
            };
        }
    }
}
