/*
 * Stores import Command records through CommandMap and looks up a user's commands whose parsed
 * date range overlaps a requested period. Results can optionally be limited to given
 * ImportCommandResult statuses, which are matched by their declared names.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Logger;
using System.Data;
using Fentevo.FentevoLib.Utils;

namespace Fentevo.Application.Repositories.TA
{
    public class ImportCommandsRepository
    {
        protected static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(ImportCommandsRepository));

        /// <summary>
        /// Rec 0 marks a new command to insert. Any other value updates the existing row. The
        /// returned value is cmd.Rec as it stands after the call.
        /// </summary>
        public static int Save(Command cmd)
        {
            if (cmd.Rec == 0) CommandMap.Insert(cmd);
            else CommandMap.Update(cmd);

            return cmd.Rec;
        }

        public static Command? Get(int rec)
        {
            return CommandMap.Select(rec);
        }

        /// <summary>
        /// Finds the user's commands whose parsed period overlaps the requested one. dateTo is
        /// moved one day later and compared with a strict "&lt;", so the whole of dateTo's day
        /// counts. Example: 1 March to 31 March becomes ParsedDateFrom &lt; 1 April and
        /// ParsedDateTo &gt;= 1 March.
        /// </summary>
        public static List<Command> GetUserImportCommands(int userId, DateTime dateFrom, DateTime dateTo, List<ImportCommandResult>? allowedResults)
        {
            var param = new List<DbMapParameter>()
            {
                new DbMapParameter{ Name="userId", ParamType=DbType.Int32, Value=userId },
                new DbMapParameter{ Name="dateFrom", ParamType=DbType.DateTime, Value=dateFrom },
                new DbMapParameter{ Name="dateTo", ParamType=DbType.DateTime, Value=dateTo.AddDays(1.0)}
            };

            var whereClause =
            $@"WHERE ParsedUserId ={DBManager.DbParamChar}userId and ParsedDateFrom <{DBManager.DbParamChar}dateTo and ParsedDateTo >={DBManager.DbParamChar}dateFrom";

            // A null or empty list adds no status filter. Otherwise each result gets its own
            // parameter statusParameter0, statusParameter1 and so on, holding its DeclaredName()
            // text. These parameters form an IN list, so two results give "Status IN (p0,p1)" with
            // the DbParamChar prefix.
            if (allowedResults != null && allowedResults.Count > 0)
            {
                var allowedResultsStrings = allowedResults.Select(ar => ar.DeclaredName()).ToList();
                var prameterStrings = new List<string>();

                for (int i = 0; i < allowedResultsStrings.Count; i++)
                {
                    var paramName = $"statusParameter{i}";
                    prameterStrings.Add($"{DBManager.DbParamChar}{paramName}");
                    param.Add(new DbMapParameter
                    {
                        Name = paramName,
                        ParamType = DbType.String,
                        Value = allowedResultsStrings[i]
                    });
                }

                whereClause += " and Status IN (" + string.Join(",", prameterStrings) + ")";
            }

            var commands = CommandMap.SelectAllWhere(whereClause, param);

            return commands;
        }
    }
}
