/*
 * Settings passed to report generation: the required report creator, a key manager status time,
 * time-attendance rights keyed by int, a super-admin flag, allowed department ids and the report
 * language.
 */
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;

namespace Fentevo.Models.DTO
{
    public class ReportGeneratorContext
    {
        public required ReportCreatorInfo ReportCreator { get; set; }
        public DateTime KeyManagerStatusTime { get; set; } = DateTime.MinValue;
        public Dictionary<int, bool> HasTimeAttendanceRight { get; set; }
        public bool IsSuperAdmin { get; set; } = false;
        /// <summary>
        /// Starts as null, not as an empty list.
        /// </summary>
        public List<int> AllowedDepartmentIds { get; set; } = null;
        public string ReportLanguage { get; set; }
    }
}
