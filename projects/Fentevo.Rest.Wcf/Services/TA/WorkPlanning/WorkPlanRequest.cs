/*
 * Carries a work-plan request through data-contract serialization: plan, template and user
 * identifiers, a name, template content, a period mode, plan data rows and a realisation flag. The
 * two dates are held as DateTime values that are kept out of the contract. String properties
 * published under the names StartDate and EndDate carry them on the wire, formatting with the
 * sortable "s" pattern on output and parsing with DateTime.Parse on input.
 */
using Fentevo.Application;
using Fentevo.Domain;
using Fentevo.Domain.Interfaces.NoHttpSessionMultipleDbContext;
using Fentevo.Domain.TA;
using Fentevo.FentevoLib.Definitions;
using Fentevo.Rest.Shared.Requests;
using Fentevo.Rest.Shared.Validation;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Fentevo.Rest.Services.TA.WorkPlanning
{
    [DataContract()]
    public class WorkPlanRequest 
    {
        [DataMember()]
        public Int32 Id { get; set; }
        [DataMember()]
        public Int32 ForUserId { get; set; }
        [DataMember()]
        public List<Int32> UserIds { get; set; }
        [DataMember()]
        public Int32 TemplateId { get; set; }
        [DataMember()]
        public Int32 WorkPlanId { get; set; }
        [DataMember()]
        public String Name { get; set; }
        [DataMember()]
        public String TemplateFile { get; set; }
        [DataMember()]
        public PeriodModes PeriodMode { get; set; }
        [DataMember()]
        public String Template { get; set; }
        [DataMember()]
        public List<WorkPlanData> WorkPlanData { get; set; }
        [DataMember()]
        public Boolean getRealisationData { get; set; }
        /// <summary>
        /// Excluded from the contract. If the request has no StartDate member, the setter below
        /// never runs and this stays default(DateTime).
        /// </summary>
        [IgnoreDataMember()]
        public DateTime StartDate { get; set; }
        [DataMember(Name = "StartDate")]
        public string StartDateJSON 
        {
            get
            {
                // The "s" pattern gives yyyy-MM-ddTHH:mm:ss with no fractional seconds and no
                // zone, so sub-second parts and the Kind are not sent.
                return StartDate.ToString("s");
            }
            set
            {
                // DateTime.Parse throws ArgumentNullException on null and FormatException on
                // unparsable text, so a malformed date makes deserialization of the whole request
                // fail.
                StartDate = DateTime.Parse(value);
            }
        }
        [IgnoreDataMember()]
        public DateTime EndDate { get; set; }
        [DataMember(Name = "EndDate")]
        public string EndDateJSON
        {
            get
            {
                return EndDate.ToString("s");
            }
            set
            {
                EndDate = DateTime.Parse(value);
            }
        }
    }
}
