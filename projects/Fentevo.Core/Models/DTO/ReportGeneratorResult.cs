/*
 * Outcome of a report generation run: output filename, report type, status code, error message and
 * a translated flag.
 */
using Fentevo.Application.TA.DataTypes;
using Fentevo.FentevoLib.Definitions;
using System;

namespace Fentevo.Models.DTO
{
    public class ReportGeneratorResult
    {
        public string Filename { get; set; }
        public Type ReportType { get; set; } = null;
        /// <summary>
        /// Computed from Status, so 0 means success and any other code, such as 3, means failure.
        /// </summary>
        public bool IsSuccess => Status == 0;
        public int Status { get; set; } = 0;
        public string ErrorMessage { get; set; } = string.Empty;
        public bool IsTranslated { get; set; } = true;
    }
}
