/*
 * Edit data for a timetable: its id, a required name and validity dates.
 */
using System;

namespace Fentevo.Models.DTO
{
    public class EditTimetableRequest
    {
        public int Id { get; set; } = 0;
        public required string Name { get; set; }
        public DateTime DateValidFrom { get; set; } = DateTime.MinValue;
        /// <summary>
        /// Has no initializer, so it defaults to default(DateTime), which equals DateTime.MinValue.
        /// </summary>
        public DateTime DateValidTo { get; set; }
    }
}
