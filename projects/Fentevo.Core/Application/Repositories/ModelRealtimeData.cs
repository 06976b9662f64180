using System;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// A row of the realtime users grid. Its property names are the column names the grid sends
    /// as filters (UsersRepository.GetColumnFilterSql).
    /// </summary>
    public class ModelRealtimeData
    {
        public string Lastname { get; set; }
        public string Firstname { get; set; }
        public string PersonalId { get; set; }
        public string DepartmentName { get; set; }
        public bool IsPresent { get; set; }
        public bool IsInHouse { get; set; }
        public DateTime LastIntervalTime { get; set; }
        public string DayStatisticName { get; set; }
    }
}
