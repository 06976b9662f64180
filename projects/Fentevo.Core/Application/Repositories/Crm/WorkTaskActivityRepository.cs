/*
 * Builds one paged, newest-first timeline of what happened on a work task by merging five sources
 * in a single SQL UNION: task messages, recorded times, phone calls, received mails and sent
 * mails. Each branch maps its rows onto the same ten columns and tags them with an ActivityType
 * string, and the reader turns each row into a WorkTaskActivity. After the reader is closed, two
 * follow-up passes run. Flagged rows get their attachment lists from WorkTaskAttachmentsRepository
 * or MailRepository. Sent mails get their HTML body from MailRepository, because the query returns
 * NULL content for them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.Domain.Shared.Crm;
using Fentevo.DomainMaps;
using Fentevo.Domain;
using Fentevo.Domain.Mail;
using System.Data.Common;

namespace Fentevo.Application.Repositories.Crm;

public class WorkTaskActivityRepository
{
    /// <summary>
    /// Returns one page of the merged activity list, which may be empty. Message rows are limited
    /// to Type 1 or 2 with no linked recorded time (RecordedTimeId NULL or 0). The recorded-time
    /// branch takes Content and the attachment flag from the message its WorkTaskMessageId points
    /// to. Messages, received mails and sent mails are kept only while DeletedOn equals
    /// DateTime.MinValue, the value this code reads as not deleted. Recorded times and phone calls
    /// are filtered on the work task alone.
    /// </summary>
    public static List<WorkTaskActivity> GetPagedForWorkTask(int workTaskId, int start, int length)
    {
        List<WorkTaskActivity> result = new List<WorkTaskActivity>();

        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
        {
            // Every branch must yield the same columns in the same order as the outer SELECT,
            // because the reader reads them by position 0 to 9. For messages and recorded times,
            // Creator is the user's name. When both Lastname and Firstname are non-empty they are
            // joined with a space, as in Novak Ana; otherwise they are concatenated directly, so
            // Lastname Novak with an empty Firstname gives Novak. For phone calls, Creator is the
            // linked contact's name, else a non-empty TemporaryPartnerContact, else
            // PartnerContactNumber.
            command.CommandText = string.Join("\n",
                "SELECT",
                "  ActivityType,",
                "  Id,",
                "  Created,",
                "  Content,",
                "  Creator,",
                "  MailTo,",
                "  ActivityStart,",
                "  ActivityEnd,",
                "  HasAttachment,",
                "  UserId",
                "FROM",
                "  (",
                "    SELECT",
                "      'WorkTaskMessage' AS 'ActivityType',",
                "      task_message.Id,",
                "      task_message.Created,",
                "      task_message.Content,",
                "      CASE WHEN (messageCodeksUser.Lastname IS NOT NULL AND messageCodeksUser.Lastname <> '' AND messageCodeksUser.Firstname IS NOT NULL AND messageCodeksUser.Firstname <> '') THEN",
                "        CONCAT(messageCodeksUser.Lastname, ' ', messageCodeksUser.Firstname)",
                "      ELSE",
                "        CONCAT(messageCodeksUser.Lastname, messageCodeksUser.Firstname)",
                "      END AS 'Creator',",
                "      NULL AS 'MailTo',",
                "      task_message.Created AS 'ActivityStart',",
                "      NULL AS 'ActivityEnd',",
                "      CASE WHEN task_message.AttachmentCount > 0 THEN 1 ELSE 0 END AS 'HasAttachment',",
                "      task_message.UserId AS 'UserId'",
                "    FROM",
                "      WorkTaskMessages task_message",
                "      LEFT JOIN Users messageCodeksUser ON messageCodeksUser.Id = task_message.UserId",
                "    WHERE",
                "      task_message.WorkTaskId = " + DBManager.DbParamChar + "par_workTaskId",
                "      AND task_message.Type IN (1, 2)",
                "      AND ( task_message.RecordedTimeId IS NULL OR task_message.RecordedTimeId = 0 )",
                "      AND task_message.DeletedOn = " + DBManager.DbParamChar + "minDateTime",
                "    UNION",
                "    SELECT",
                "      'RecordedTime' AS 'ActivityType',",
                "      rt.Id,",
                "      rt.RecordedStart,",
                "      time_message.Content AS Content,",
                "      CASE WHEN (recordedTimeCodeksUser.Lastname IS NOT NULL AND recordedTimeCodeksUser.Lastname <> '' AND recordedTimeCodeksUser.Firstname IS NOT NULL AND recordedTimeCodeksUser.Firstname <> '') THEN",
                "        CONCAT(recordedTimeCodeksUser.Lastname, ' ', recordedTimeCodeksUser.Firstname)",
                "      ELSE",
                "        CONCAT(recordedTimeCodeksUser.Lastname, recordedTimeCodeksUser.Firstname)",
                "      END AS 'Creator',",
                "      NULL AS 'MailTo',",
                "      rt.RecordedStart AS 'ActivityStart',",
                "      rt.RecordedEnd AS 'ActivityEnd',",
                "      CASE WHEN time_message.AttachmentCount > 0 THEN 1 ELSE 0 END AS 'HasAttachment',",
                "      rt.UserId AS 'UserId'",
                "    FROM",
                "      RecordedTimes rt",
                "      LEFT JOIN WorkTaskMessages time_message ON rt.WorkTaskMessageId = time_message.Id",
                "      LEFT JOIN Users recordedTimeCodeksUser ON recordedTimeCodeksUser.Id = rt.UserId",
                "    WHERE",
                "      rt.WorkTaskId = " + DBManager.DbParamChar + "par_workTaskId",
                "    UNION",
                "    SELECT",
                "      'PhoneCall' AS 'ActivityType',",
                "      phonecall.Id,",
                "      phonecall.CallStart AS 'Created',",
                "      phonecall.Notes AS 'Content',",
                "      CASE WHEN callcontact.Id IS NOT NULL THEN",
                "        CONCAT(callcontact.LastName, ' ', callcontact.FirstName)",
                "      ELSE",
                "        CASE WHEN (phonecall.TemporaryPartnerContact IS NOT NULL AND phonecall.TemporaryPartnerContact <> '') THEN",
                "          phonecall.TemporaryPartnerContact",
                "        ELSE",
                "          phonecall.PartnerContactNumber",
                "        END",
                "      END AS 'Creator',",
                "      NULL AS 'MailTo',",
                "      phonecall.CallStart AS 'ActivityStart',",
                "      phonecall.CallEnd AS 'ActivityEnd',",
                "      0 AS 'HasAttachment',",
                "      phonecall.UserId AS 'UserId'",
                "    FROM",
                "      PhoneCalls phonecall",
                "      LEFT JOIN PartnerContacts callcontact ON callcontact.Id = phonecall.PartnerContactId",
                "    WHERE",
                "      phonecall.WorkTaskId = " + DBManager.DbParamChar + "par_workTaskId",
                "    UNION",
                "    SELECT",
                "      'ReceivedMail' AS 'ActivityType',",
                "      receivedemail.Id,",
                "      receivedemail.TransferredOn AS 'Created',",
                "      receivedemail.TextContent AS 'Content',",
                "      receivedemail.Sender AS 'Creator',",
                "      receivedemail.MailTo,",
                "      receivedemail.TransferredOn AS 'ActivityStart',",
                "      receivedemail.TransferredOn AS 'ActivityEnd',",
                "      CASE WHEN receivedemail.AttachmentCount > 0 THEN 1 ELSE 0 END AS 'HasAttachment',",
                "      receivedemail.CodeksUserId AS 'UserId'",
                "    FROM",
                "      ReceivedMails receivedemail",
                "    WHERE",
                "      receivedemail.WorkTaskId = " + DBManager.DbParamChar + "par_workTaskId",
                "      AND receivedemail.DeletedOn = " + DBManager.DbParamChar + "minDateTime",
                "    UNION",
                "    SELECT",
                "      'SentMail' AS 'ActivityType',",
                "      sentemail.Id,",
                "      sentemail.TransferredOn AS 'Created',",
                "      NULL AS 'Content',",
                "      sentemail.Sender AS 'Creator',",
                "      sentemail.MailTo,",
                "      sentemail.TransferredOn AS 'ActivityStart',",
                "      sentemail.TransferredOn AS 'ActivityEnd',",
                "      CASE WHEN sentemail.AttachmentCount > 0 THEN 1 ELSE 0 END AS 'HasAttachment',",
                "      sentemail.CodeksUserId AS 'UserId'",
                "    FROM",
                "      SentMails sentemail",
                "    WHERE",
                "      sentemail.WorkTaskId = " + DBManager.DbParamChar + "par_workTaskId",
                "      AND sentemail.DeletedOn = " + DBManager.DbParamChar + "minDateTime",
                "  ) AS tmpSubQuery",
                "ORDER BY",
                "  Created DESC, ActivityStart DESC, ActivityEnd DESC, Id DESC");

            int activityWorkTaskId = workTaskId;
            // The offset and limit are appended to the finished text, after ORDER BY Created,
            // ActivityStart, ActivityEnd and Id, all descending. This means start and length slice
            // the sorted union rather than any single source. Id as the last key orders rows that
            // tie on all three times, unless they also share an Id.
            command.CommandText = DBManager.dbHelper.AddOffsetLimitClauses(command.CommandText, length, start);

            // One named parameter serves all five par_workTaskId markers in the SQL, and
            // minDateTime below serves the three DeletedOn checks. Both go through
            // PrepareParameter before being added.
            DbParameter taskIdParameter = command.CreateParameter();
            taskIdParameter.ParameterName = "par_workTaskId";
            taskIdParameter.DbType = DbType.Int32;
            taskIdParameter.Value = activityWorkTaskId;
            DBManager.dbHelper.PrepareParameter(ref taskIdParameter);
            command.Parameters.Add(taskIdParameter);

            DbParameter minDateTime = command.CreateParameter();
            minDateTime.ParameterName = "minDateTime";
            minDateTime.DbType = DbType.DateTime;
            minDateTime.Value = DateTime.MinValue;
            DBManager.dbHelper.PrepareParameter(ref minDateTime);
            command.Parameters.Add(minDateTime);

            using (DbDataReader reader = command.ExecuteReader(CommandBehavior.Default))
            {
                while (reader.HasRows && reader.Read())
                {
                    WorkTaskActivity activity = new WorkTaskActivity();
                    // Columns are read by ordinal, and a NULL column leaves the property at its
                    // default. This is how MailTo stays unset for messages, recorded times and
                    // phone calls, and ActivityEnd for messages.
                    if (!reader.IsDBNull(0)) activity.ActivityType = reader.GetString(0);
                    if (!reader.IsDBNull(1)) activity.Id = reader.GetInt32(1);
                    if (!reader.IsDBNull(2)) activity.Created = reader.GetDateTime(2);
                    if (!reader.IsDBNull(3)) activity.Content = reader.GetString(3);
                    if (!reader.IsDBNull(4)) activity.Creator = reader.GetString(4);
                    if (!reader.IsDBNull(5)) activity.MailTo = reader.GetString(5);
                    if (!reader.IsDBNull(6)) activity.ActivityStart = reader.GetDateTime(6);
                    if (!reader.IsDBNull(7)) activity.ActivityEnd = reader.GetDateTime(7);
                    // HasAttachment comes from the CASE expressions as 1 or 0 and is a constant 0
                    // for phone calls, so only message, recorded-time and mail rows can be
                    // flagged.
                    if (!reader.IsDBNull(8)) activity.HasAttachments = reader.GetBoolean(8);
                    if (!reader.IsDBNull(9)) activity.UserId = reader.GetInt32(9);

                    result.Add(activity);
                }
            }
        }

        // Runs after the reader has been closed and visits only flagged rows. A RecordedTime row
        // can be flagged through its linked message but matches no case below, so its Attachments
        // is not assigned here.
        foreach (WorkTaskActivity a in result.Where(a => a.HasAttachments))
        {
            switch (a.ActivityType)
            {
                case "WorkTaskMessage":
                    // Message attachments are looked up by both the work task id and the message
                    // id.
                    a.Attachments = WorkTaskAttachmentsRepository.GetMinMessageAttachments(workTaskId, a.Id);
                    break;
                case "ReceivedMail":
                    // Mail attachments are copied into WorkTaskAttachment objects holding only Id
                    // and FileName, so every activity exposes the same attachment type.
                    a.Attachments = MailRepository.GetReceivedMailAttachments(a.Id).Select(mailAttachment => new WorkTaskAttachment { Id = mailAttachment.Id, FileName = mailAttachment.FileName }).ToList();
                    break;
                case "SentMail":
                    a.Attachments = MailRepository.GetSentMailAttachments(a.Id).Select(mailAttachment => new WorkTaskAttachment { Id = mailAttachment.Id, FileName = mailAttachment.FileName }).ToList();
                    break;
            }
        }

        // The query returns NULL Content for sent mails, so each one is loaded again to take its
        // HtmlContent. This costs one extra lookup per sent mail on the page.
        foreach (var a in result.Where(a => a.ActivityType == "SentMail"))
        {
            var sentMail = MailRepository.GetSent(a.Id);
            a.Content = sentMail.HtmlContent;
        }

        return result;
    }
}
