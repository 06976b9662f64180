/*
 * Turns one column filter from realtime user data into a SQL WHERE fragment and appends any bind
 * parameter it needs to the caller's list. The fragments refer to the aliases a, b, userStatus,
 * intervalStat, taStatusStat and worktimeStat, so they only work inside a query that defines them.
 * Unknown column names and unparseable dates give a condition that matches every row, and add no
 * parameter.
 */
using System.Data;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;

namespace Fentevo.Application.Repositories;

public partial class UsersRepository
{
    /// <summary>
    /// The switch picks a case by column name. Each case uses a fixed parameter name, so one call
    /// per column per query keeps the parameter names distinct.
    /// </summary>
    private static string GetColumnFilterSql(List<DbMapParameter> sqlParameters, string columnFilterName, string columnFilter)
    {
        // 0<>1 is true for every row, so an unsupported filter leaves the results unfiltered
        // rather than empty.
        string sql = "0<>1";  // assume that filter is not supported

        switch (columnFilterName)
        {
            case nameof(ModelRealtimeData.LastIntervalTime):
                // If parsing fails, sql keeps its default and no parameter is added, so the date
                // filter is ignored.
                if (DateTime.TryParse(columnFilter, out DateTime dt))
                {
                    // Keeps users whose status InTime is at or before the given moment.
                    sql = $"userStatus.InTime <= {DBManager.DbParamChar}lastIntervalTime";
                    sqlParameters.Add(new DbMapParameter
                    {
                        Name = "lastIntervalTime",
                        ParamType = DBManager.DbDateType,
                        Value = dt,
                    });
                }
                break;

            case nameof(ModelRealtimeData.DayStatisticName):
                // The description is tested by precedence: the interval statistic if it exists,
                // otherwise the TA status statistic, otherwise the worktime statistic. For
                // example, a row with no intervalStat but with a taStatusStat is tested only on
                // taStatusStat.Description.
                sql =
                    "(" +
                    $"  (intervalStat.Id IS NOT NULL AND lower(intervalStat.Description) LIKE {DBManager.DbParamChar}dayStatisticName)" +
                    $" OR" +
                    $"  (intervalStat.Id IS NULL AND (" +
                    $"    (taStatusStat.Id IS NOT NULL AND lower(taStatusStat.Description) LIKE {DBManager.DbParamChar}dayStatisticName)" +
                    $" OR" +
                    $"    (taStatusStat.Id IS NULL AND lower(worktimeStat.Description) LIKE {DBManager.DbParamChar}dayStatisticName)" +
                    $"  )" +
                    $")" +
                    $")";
                // All three LIKE references share this single parameter. Lowercasing both sides
                // makes the match case-insensitive, so "Lunch" becomes "%lunch%".
                sqlParameters.Add(new DbMapParameter
                {
                    Name = "dayStatisticName",
                    ParamType = System.Data.DbType.String,
                    Value = "%" + columnFilter.ToLower() + "%",
                });
                break;

            case nameof(ModelRealtimeData.IsPresent):
                {
                    // Only the exact lowercase string "true" maps to true; "True", "1" or null all
                    // filter for false.
                    bool value = columnFilter == "true" ? true : false;
                    sql = $"userStatus.IsPresent = {DBManager.DbParamChar}isPresentFilter";
                    sqlParameters.Add(new DbMapParameter
                    {
                        Name = "isPresentFilter",
                        ParamType = DBManager.DbBoolType,
                        Value = value,
                    });
                    break;
                }

            case nameof(ModelRealtimeData.IsInHouse):
                {
                    // Uses the same exact "true" rule as the IsPresent case.
                    bool value = columnFilter == "true" ? true : false;
                    sql = $"userStatus.IsInHouse = {DBManager.DbParamChar}isInHouseFilter";
                    sqlParameters.Add(new DbMapParameter
                    {
                        Name = "isInHouseFilter",
                        ParamType = DBManager.DbBoolType,
                        Value = value,
                    });
                    break;
                }

            case nameof(ModelRealtimeData.Lastname):
                // This is a substring match, so "mit" finds "Smith" as well as "Mitchell".
                sql = $"lower(a.Lastname) LIKE {DBManager.DbParamChar}lastNameFilter";
                sqlParameters.Add(new DbMapParameter
                {
                    Name = "lastNameFilter",
                    ParamType = System.Data.DbType.String,
                    Value = "%" + columnFilter.ToLower() + "%",
                });
                break;

            case nameof(ModelRealtimeData.Firstname):
                sql = $"lower(a.Firstname) LIKE {DBManager.DbParamChar}firstNameFilter";
                sqlParameters.Add(new DbMapParameter
                {
                    Name = "firstNameFilter",
                    ParamType = System.Data.DbType.String,
                    Value = "%" + columnFilter.ToLower() + "%",
                });
                break;

            case nameof(ModelRealtimeData.DepartmentName):
                // The department is matched on b.FullName, not on a short name.
                sql = $"lower(b.FullName) LIKE {DBManager.DbParamChar}departmentNameFilter";
                sqlParameters.Add(new DbMapParameter
                {
                    Name = "departmentNameFilter",
                    ParamType = System.Data.DbType.String,
                    Value = "%" + columnFilter.ToLower() + "%",
                });
                break;

            case nameof(ModelRealtimeData.PersonalId):
                sql = $"lower(a.PersonalId) LIKE {DBManager.DbParamChar}personalIdFilter";
                sqlParameters.Add(new DbMapParameter
                {
                    Name = "personalIdFilter",
                    ParamType = System.Data.DbType.String,
                    Value = "%" + columnFilter.ToLower() + "%",
                });
                break;
        }
        // The caller receives either a real condition or the match-all default.
        return sql;
    }
}
