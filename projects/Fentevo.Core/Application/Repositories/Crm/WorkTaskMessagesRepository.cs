/*
 * Loads, pages, saves and removes work task messages through WorkTaskMessageMap. Delete is soft:
 * it stamps DeletedOn and saves. Get, GetPagedForWorkTask and LoadWorkTaskMessagesForWorkTask
 * treat DeletedOn equal to DateTime.MinValue as live. The Type 4 rows handled by GetDraft and
 * ClearDraft are removed outright. LoadWorkTaskMessagesForWorkTask also calls
 * WorkTaskAttachmentsRepository to fill in file lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using Fentevo.Domain.Shared.Crm;
using System.Data.Common;

namespace Fentevo.Application.Repositories.Crm
{
    public class WorkTaskMessagesRepository
    {
        /// <summary>
        /// Returns null without querying for an id of 0 or less. It also returns null for a missing
        /// row and for a message whose DeletedOn is later than DateTime.MinValue, so soft-deleted
        /// messages look absent.
        /// </summary>
        public static WorkTaskMessage Get(int id)
        {
            if (id <= 0)
            {
                return null;
            } else
            {
                WorkTaskMessage workTaskMessage = WorkTaskMessageMap.Select(id);
                if (workTaskMessage == null)
                {
                    return null;
                } else if (workTaskMessage.DeletedOn > DateTime.MinValue)
                {
                    return null;
                } else return workTaskMessage;
            }
        }

        /// <summary>
        /// Returns one slice of the task's undeleted messages of every Type, newest Created first
        /// with ascending Id among equal timestamps. displayLength and displayStart are handed to
        /// SlicedSelectAllWhere.
        /// </summary>
        public static List<WorkTaskMessage> GetPagedForWorkTask(int taskId, int displayStart, int displayLength)
        {
            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "deletedMinDate",
                    ParamType = DBManager.DbDateType,
                    Value = DateTime.MinValue
                }
            };

            return WorkTaskMessageMap.SlicedSelectAllWhere("WHERE WorkTaskId = " + taskId + " AND DeletedOn = :deletedMinDate ORDER BY Created DESC, Id", parameters, displayLength, displayStart);
        }

        public static void Save(WorkTaskMessage workTaskMessage)
        {
            if (workTaskMessage.Id > 0)
            {
                WorkTaskMessageMap.Update(workTaskMessage);
            }
            else
            {
                WorkTaskMessageMap.Insert(workTaskMessage);
            }
        }

        /// <summary>
        /// Returns the task's Type 4 message for this user, taking the lowest Id when several
        /// exist; the query does not check DeletedOn.
        /// </summary>
        public static WorkTaskMessage GetDraft(int taskId, int userId)
        {
            List<DbMapParameter> dbParameters = new List<DbMapParameter>()
            {
                new DbMapParameter
                {
                    Name = "taskId",
                    ParamType = DbType.Int32,
                    Value = taskId
                },
                new DbMapParameter
                {
                    Name = "type",
                    ParamType = DbType.Int32,
                    Value = 4
                },
                new DbMapParameter
                {
                    Name = "userId",
                    ParamType = DbType.Int32,
                    Value = userId
                }
            };
            WorkTaskMessage result = WorkTaskMessageMap.SelectOneWhere("WHERE WorkTaskId = @taskId AND Type = @type AND UserId = @userId ORDER BY Id", dbParameters);
            return result;
        }

        /// <summary>
        /// Removes every Type 4 row for the task and user from the table rather than marking it,
        /// and returns what DeleteAllWhere reports.
        /// </summary>
        public static int ClearDraft(int taskId, int userId)
        {
            List<DbMapParameter> dbParameters = new List<DbMapParameter>()
            {
                new DbMapParameter
                {
                    Name = "taskId",
                    ParamType = DbType.Int32,
                    Value = taskId
                },
                new DbMapParameter
                {
                    Name = "type",
                    ParamType = DbType.Int32,
                    Value = 4
                },
                new DbMapParameter
                {
                    Name = "userId",
                    ParamType = DbType.Int32,
                    Value = userId
                }
            };
            return WorkTaskMessageMap.DeleteAllWhere("WHERE WorkTaskId = @taskId AND Type = @type AND UserId = @userId", dbParameters);
        }

        /// <summary>
        /// For a stored message (Id above 0), Save takes the update path, so the row and Id are
        /// kept and Get returns null for it afterwards.
        /// </summary>
        public static void Delete(WorkTaskMessage workTaskMessage)
        {
            workTaskMessage.DeletedOn = DateTime.Now;
            Save(workTaskMessage);
        }

        /// <summary>
        /// Fills task.Messages with at most the first 50 undeleted messages of Type 1 or 2, newest
        /// first. It then loads Id and FileName attachments for each message with an
        /// AttachmentCount above 0, one query per such message.
        /// </summary>
        public static void LoadWorkTaskMessagesForWorkTask(WorkTask task)
        {
            int displayLength = 50;
            int displayStart = 0;

            string sqlWhere = string.Join("\n",
                "WHERE WorkTaskId = " + task.Id,
                "AND Type IN ( 1, 2 )",
                "AND DeletedOn = :deletedMinDate",
                "ORDER BY Created DESC, Id");

            List<DbMapParameter> parameters = new List<DbMapParameter>()
            {
                new DbMapParameter()
                {
                    Name = "deletedMinDate",
                    ParamType = DBManager.DbDateType,
                    Value = DateTime.MinValue
                }
            };

            task.Messages = WorkTaskMessageMap.SlicedSelectAllWhere(sqlWhere, parameters, displayLength, displayStart);
            foreach (WorkTaskMessage message in task.Messages.Where(m => m.AttachmentCount > 0))
            {
                message.Attachments = WorkTaskAttachmentsRepository.GetMinMessageAttachments(task.Id, message.Id);
            }
        }

    }
}
