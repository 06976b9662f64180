/*
 * Reads, saves, links and deletes work task attachments. Lightweight lookups go through
 * SelectMinAttachmentsWhere, which fetches only Id and FileName for a WHERE clause and parameter
 * list built by its callers. Full rows go through WorkTaskAttachmentMap. Rows whose WorkTaskId is
 * still NULL are the ones GetMinDraftAttachments finds by message id and ConnectToWorkTask later
 * assigns to a task.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using System.Data.Common;

namespace Fentevo.Application.Repositories.Crm
{
    public class WorkTaskAttachmentsRepository
    {
        public static List<WorkTaskAttachment> GetMinDraftAttachments(int messageId)
        {
            string sqlWhere = DBManager.dbHelper.PrepareWhereClause($"WHERE WorkTaskId IS NULL AND WorkTaskMessageId = @workTaskMessageId");

            List<DbMapParameter> dbParameters = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "workTaskMessageId",
                    ParamType = DbType.Int32,
                    Value = messageId
                }
            };

            return SelectMinAttachmentsWhere(sqlWhere, dbParameters);
        }

        /// <summary>
        /// Returns Id and FileName of the attachments of one message on one task; both ids must
        /// match.
        /// </summary>
        public static List<WorkTaskAttachment> GetMinMessageAttachments(int workTaskId, int messageId)
        {
            string sqlWhere = DBManager.dbHelper.PrepareWhereClause($"WHERE WorkTaskId = @workTaskId AND WorkTaskMessageId = @workTaskMessageId");

            List<DbMapParameter> dbParameters = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "workTaskId",
                    ParamType = DbType.Int32,
                    Value = workTaskId
                },
                new DbMapParameter()
                {
                    Name = "workTaskMessageId",
                    ParamType = DbType.Int32,
                    Value = messageId
                }
            };

            return SelectMinAttachmentsWhere(sqlWhere, dbParameters);
        }

        /// <summary>
        /// A null input gives null, and an empty list gives an empty list without a query, which
        /// also keeps an empty IN () out of the SQL. Otherwise the ids are written into the clause,
        /// so [3, 8] becomes WHERE Id IN (3, 8), and full rows are loaded.
        /// </summary>
        public static List<WorkTaskAttachment> GetFullAttachments(List<int> attachmentIds)
        {
            if (attachmentIds == null) return null;
            else if (attachmentIds.Count==0) return new List<WorkTaskAttachment>();
            else return WorkTaskAttachmentMap.SelectAllWhere("WHERE Id IN (" + string.Join(", ", attachmentIds) + ")", null);
        }

        /// <summary>
        /// An Id above 0 means the row exists and is updated; an Id of 0 or less inserts it.
        /// </summary>
        public static void Save(WorkTaskAttachment attachment)
        {
            if (attachment.Id > 0) WorkTaskAttachmentMap.Update(attachment);
            else WorkTaskAttachmentMap.Insert(attachment);
        }

        /// <summary>
        /// Returns the number of rows changed, and an empty list returns 0 without touching the
        /// database. Only attachments whose WorkTaskId is still NULL are updated, so ids already on
        /// a task are skipped. For ids [5, 6, 7] where 6 already has a task, the result is 2.
        /// </summary>
        public static int ConnectToWorkTask(int workTaskId, List<int> attachmentIds)
        {
            if (attachmentIds.Count == 0) return 0;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = DBManager.dbHelper.PrepareWhereClause("UPDATE WorkTaskAttachments SET WorkTaskId = @workTaskId WHERE WorkTaskId IS NULL AND Id IN (" + string.Join(", ", attachmentIds) + ")");

                DbParameter workTaskIdParameter = command.CreateParameter();
                workTaskIdParameter.DbType = DbType.Int32;
                workTaskIdParameter.ParameterName = "workTaskId";
                workTaskIdParameter.Value = workTaskId;

                command.Parameters.Add(workTaskIdParameter);

                return command.ExecuteNonQuery();
            }
        }

        public static WorkTaskAttachment GetAttachment(int attachmentId)
        {
            return WorkTaskAttachmentMap.Select(attachmentId);
        }

        public static void Delete(WorkTaskAttachment attachment)
        {
            WorkTaskAttachmentMap.Delete(attachment);
        }

        /// <summary>
        /// Callers pass a clause beginning with WHERE, and the select text ends in a space so the
        /// two join cleanly. Each DbMapParameter becomes a command parameter and goes through
        /// PrepareParameter. Each row yields an attachment with only Id and FileName set.
        /// </summary>
        private static List<WorkTaskAttachment> SelectMinAttachmentsWhere(string sqlWhere, List<DbMapParameter> dbParameters)
        {
            List<WorkTaskAttachment> result = new List<WorkTaskAttachment>();

            string sqlSelectPart = "SELECT Id, FileName FROM WorkTaskAttachments ";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlSelectPart + sqlWhere;

                foreach (DbMapParameter param in dbParameters)
                {
                    DbParameter parameter = command.CreateParameter();

                    parameter.ParameterName = param.Name;
                    parameter.DbType = param.ParamType;
                    parameter.Value = param.Value;

                    DBManager.dbHelper.PrepareParameter(ref parameter);

                    command.Parameters.Add(parameter);
                }

                using (DbDataReader dbvalreader = command.ExecuteReader(CommandBehavior.Default))
                {
                    while (dbvalreader.HasRows && dbvalreader.Read())
                    {
                        result.Add(new WorkTaskAttachment()
                        {
                            Id = dbvalreader.GetInt32(0),
                            FileName = dbvalreader.GetString(1)
                        });
                    }
                }
            }

            return result;
        }
    }
}
