using System;
using System.Collections.Generic;
using Fentevo.Domain.TA;
using System.Runtime.Serialization;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    [DataContract()]
    public class WorkPlanRequest
    {
        [DataMember]
        public int Id { get; set; }
        [DataMember]
        public int ForUserId { get; set; }
        [DataMember]
        public List<int> UserIds { get; set; }
        [DataMember]
        public int TemplateId { get; set; }
        [DataMember]
        public int WorkPlanId { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string TemplateFile { get; set; }
        [DataMember]
        public PeriodModes PeriodMode { get; set; }
        [DataMember]
        public string Template { get; set; }
        [DataMember]
        public List<WorkPlanData> WorkPlanData { get; set; }
        /// <summary>
        /// The lowercase name is the wire name.
        /// </summary>
        [DataMember]
        public bool getRealisationData { get; set; }
        /// <summary>
        /// StartDate and EndDate lack DataMember; the data contract serializer reads and writes them
        /// as text through StartDateJSON and EndDateJSON.
        /// </summary>
        public DateTime StartDate { get; set; }

        /// <summary>
        /// StartDate on the WCF layer's (020) JSON wire: "StartDate" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "StartDate")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string StartDateJSON
        {
            get => StartDate.ToString("s");
            set => StartDate = DateTime.Parse(value);
        }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// EndDate on the WCF layer's (020) JSON wire: "EndDate" as text ("s" form) for DataContractJsonSerializer.
        /// </summary>
        [DataMember(Name = "EndDate")]
        [System.Text.Json.Serialization.JsonIgnore]
        [System.Xml.Serialization.XmlIgnore]
        public string EndDateJSON
        {
            get => EndDate.ToString("s");
            set => EndDate = DateTime.Parse(value);
        }
    }
}
