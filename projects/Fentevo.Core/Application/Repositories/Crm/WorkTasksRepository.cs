using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.Application.Repositories.Crm
{
    /// <summary>
    /// CRM work tasks. A task is read bare; its links (tags, participants, partners, messages,
    /// attachments) are loaded by the callers, its recorded times here. A deleted task keeps its row
    /// with DeletedOn set and is left out of the paged list.
    /// </summary>
    public class WorkTasksRepository
    {
        private static DbMapParameter Param(string name, DbType type, object value)
        {
            return new DbMapParameter { Name = name, ParamType = type, Value = value };
        }

        private static string P(string name) => DBManager.DbParamChar + name;

        /// <summary>The task, or null.</summary>
        public static WorkTask Get(int id)
        {
            return id <= 0 ? null : WorkTaskMap.Select(id);
        }

        /// <summary>Inserts a new task (Id 0) or updates it; returns its id.</summary>
        public static int Save(WorkTask task)
        {
            if (task.Id == 0)
                return WorkTaskMap.Insert(task);
            WorkTaskMap.Update(task);
            return task.Id;
        }

        public static void LoadRecordedTimesForWorkTask(WorkTask task)
        {
            task.RecordedTimes = RecordedTimesRepository.GetForWorkTask(task.Id).OrderBy(rt => rt.RecordedStart).ToList();
        }

        public static List<WorkTask> GetWorkTasksByTypeId(int workTaskTypeId)
        {
            return WorkTaskMap.SelectAllWhere("WHERE TaskTypeId = " + P("typeId"), new List<DbMapParameter> { Param("typeId", DbType.Int32, workTaskTypeId) });
        }

        public static List<WorkTaskTag> GetWorkTaskTagsByDefinitionId(int tagDefinitionId)
        {
            return WorkTaskTagMap.SelectAllWhere("WHERE TagDefinitionId = " + P("tagDefinitionId"), new List<DbMapParameter> { Param("tagDefinitionId", DbType.Int32, tagDefinitionId) });
        }

        public static void RemoveWorkTaskTagById(int workTaskTagId)
        {
            WorkTaskTag tag = WorkTaskTagMap.Select(workTaskTagId);
            if (tag != null)
                WorkTaskTagMap.Delete(tag);
        }

        public static List<WorkTask> GetPaged(int start, int length, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search, string[] searchTables)
        {
            return GetPaged(start, length, columns, order, search, searchTables, out _, out _);
        }

        /// <summary>
        /// One page of the tasks that are not deleted. The general search looks in the task's name,
        /// description and creator, and also in its messages ("WorkTaskMessages") or its partners'
        /// names ("Partners") when <paramref name="searchTables"/> names them. The order is the
        /// requested one, newest first when none is given.
        /// </summary>
        public static List<WorkTask> GetPaged(int start, int length, DataTablesColumn[] columns, DataTablesOrder[] order, DataTablesSearch search, string[] searchTables,
            out int totalCount, out int filteredCount)
        {
            string notDeleted = "WHERE DeletedOn = " + P("deletedOn");
            var columnDictionary = WorkTaskMap.SelectProperties.Split(',').Select(c => c.Trim()).Distinct().ToDictionary(c => c, c => c);
            var searchableColumns = new List<string> { "Name", "Description", "CreatedByEmailSender", "CreatedByEmailAddress" };

            var parameters = new List<DbMapParameter> { Param("deletedOn", DBManager.DbDateType, DateTime.MinValue) };
            string conditions = notDeleted + DBManager.GetWhereStringFromDatatablesRequest(columns, null, searchableColumns, columnDictionary, parameters);

            if (search != null && !string.IsNullOrWhiteSpace(search.Value))
            {
                var tables = searchTables ?? Array.Empty<string>();
                var words = search.Exact ? new[] { search.Value } : search.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < words.Length; i++)
                {
                    string name = "taskSearch_" + i;
                    parameters.Add(Param(name, DbType.String, search.Exact ? words[i].ToLower() : "%" + words[i].ToLower() + "%"));
                    var alternatives = new List<string> { "lower(" + DBManager.dbHelper.CreateConcat(searchableColumns.Select(Text).ToArray()) + ") LIKE " + P(name) };
                    if (tables.Contains("WorkTaskMessages", StringComparer.OrdinalIgnoreCase))
                        alternatives.Add("EXISTS (SELECT 1 FROM " + Table(typeof(WorkTaskMessage)) + " m WHERE m.WorkTaskId = " + Table(typeof(WorkTask)) + ".Id AND lower("
                            + DBManager.dbHelper.CreateConcat(Text("m.EmailSubject"), Text("m.Content")) + ") LIKE " + P(name) + ")");
                    if (tables.Contains("Partners", StringComparer.OrdinalIgnoreCase))
                        alternatives.Add("EXISTS (SELECT 1 FROM " + Table(typeof(WorkTaskPartner)) + " wp JOIN " + Table(typeof(Partner)) + " p ON p.Id = wp.PartnerId WHERE wp.WorkTaskId = "
                            + Table(typeof(WorkTask)) + ".Id AND lower(" + DBManager.dbHelper.CreateConcat(Text("p.FullName"), Text("p.ShortName")) + ") LIKE " + P(name) + ")");
                    conditions += "\nAND (" + string.Join(" OR ", alternatives) + ")";
                }
            }

            string select = WorkTaskMap.SelectProperties;
            string orderBy = order == null || order.Length == 0
                ? "\nORDER BY CreatedOn DESC, Id DESC"
                : "\n" + DBManager.GetOrderStringFromDatatablesRequest(columns, order, columnDictionary, ref select);

            totalCount = WorkTaskMap.Count(notDeleted, new List<DbMapParameter> { Param("deletedOn", DBManager.DbDateType, DateTime.MinValue) });
            filteredCount = WorkTaskMap.Count(conditions, parameters);
            return WorkTaskMap.SlicedSelectAllWhere(conditions + orderBy, parameters, length, start);
        }

        /// <summary>A text column that joins others as empty when it is NULL (a NULL would empty the whole joined text).</summary>
        private static string Text(string column) => "COALESCE(" + column + ", '')";

        private static string Table(Type type)
        {
            return DBManager.IQC + DBManager.Tables[type].GetTableName() + DBManager.IQC;
        }
    }
}
