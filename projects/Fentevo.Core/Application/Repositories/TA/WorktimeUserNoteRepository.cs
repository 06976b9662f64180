/*
 * Reads and writes worktime user notes through WorktimeUserNoteMap. Save picks insert or update
 * from the Id, and Get looks a note up by key. The two list queries build a WHERE fragment plus
 * named DbMapParameter values that SelectAllWhere binds, with placeholders written through
 * DBManager.DbParamChar.
 */
using Fentevo.DAL;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using System;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.TA
{
    public class WorktimeUserNoteRepository
    {
        /// <summary>
        /// An Id of 0 marks a note that has never been stored, so it is inserted; any other Id
        /// updates the existing row.
        /// </summary>
        public static void Save(WorktimeUserNote note)
        {
            if (note.Id == 0)
                WorktimeUserNoteMap.Insert(note);
            else
                WorktimeUserNoteMap.Update(note);
        }
        public static WorktimeUserNote Get(int id)
        {
            // Id 0 cannot name a stored note, so the method returns null without querying.
            if (id == 0)
                return null;
            var note = WorktimeUserNoteMap.Select(id);
            return note;
        }

        public static List<WorktimeUserNote> GetUserNotes(int userId, DateTime fromDate, DateTime toDate)
        {
            // BETWEEN includes both ends, so notes starting on fromDate or on toDate are both
            // returned.
            string sql = $"WHERE UserId = {userId} AND startDay BETWEEN {DBManager.DbParamChar}fromDate AND {DBManager.DbParamChar}toDate";

            List<DbMapParameter> sqlPars = new List<DbMapParameter>();
            
            sqlPars.Add(new DbMapParameter { Name = "fromDate", ParamType = DBManager.DbDateType, Value = fromDate });
            sqlPars.Add(new DbMapParameter { Name = "toDate", ParamType = DBManager.DbDateType, Value = toDate });

            List<WorktimeUserNote> list = WorktimeUserNoteMap.SelectAllWhere(sql, sqlPars);
            return list;
        }

        public static List<WorktimeUserNote> GetUserNotesForType(int userId, DateTime fromDate, DateTime toDate, UserDocumentTitle userDocumentType)
        {
            string sql = $"Where UserId = {userId}";

            List<DbMapParameter> sqlPars = new List<DbMapParameter>();

            // Which date filter is used depends on the bounds that are set. fromDate alone matches
            // that single day, and both bounds match the inclusive range. If fromDate is left at
            // DateTime.MinValue, no date condition is added and every note of that user with that
            // type is returned.
            if (fromDate > DateTime.MinValue && toDate == DateTime.MinValue) // vrací jednotlivé dny
            {
                sql += $" AND startDay = {DBManager.DbParamChar}fromDate";
                sqlPars.Add(new DbMapParameter { Name = "fromDate", ParamType = DBManager.DbDateType, Value = fromDate });
            }
            else if (fromDate > DateTime.MinValue && toDate > DateTime.MinValue) // vrací všechny dny i v rozmezí od/do
            {
                sql += $" AND startDay BETWEEN {DBManager.DbParamChar}fromDate AND {DBManager.DbParamChar}toDate";
                sqlPars.Add(new DbMapParameter { Name = "fromDate", ParamType = DBManager.DbDateType, Value = fromDate });
                sqlPars.Add(new DbMapParameter { Name = "toDate", ParamType = DBManager.DbDateType, Value = toDate });
            }

            sql += $" AND UserNoteType  = {DBManager.DbParamChar}userNoteType";

            // The enum is passed as its integer value to match the Int32 parameter type.
            sqlPars.Add(new DbMapParameter { Name = "userNoteType", ParamType = System.Data.DbType.Int32, Value = (int)userDocumentType });
            List<WorktimeUserNote> list = WorktimeUserNoteMap.SelectAllWhere(sql, sqlPars);
            return list;
        }

        public static void Delete(WorktimeUserNote note)
        {
            WorktimeUserNoteMap.Delete(note);
        }
    }
}
