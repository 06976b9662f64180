using System.Collections.Generic;
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;

namespace Fentevo.Application.Repositories.Crm
{
	/// <summary>
	/// Manages the collection of Fentevo Recorded times 
	/// </summary>
	public class RecordedTimesRepository
	{
		public static RecordedTime Get(int id)
		{
			return RecordedTimeMap.Select(id);
		}

		public static void Save(RecordedTime recordedTime)
		{
			// An Id above zero means the record is stored and is updated. Zero or negative inserts
			// a new row.
			if (recordedTime.Id > 0)
				RecordedTimeMap.Update(recordedTime);
			else
				RecordedTimeMap.Insert(recordedTime);
		}

		public static List<RecordedTime> GetForWorkTask(int taskId)
		{
			string strSelect = "WHERE WorkTaskId = " + taskId;
			return RecordedTimeMap.SelectAllWhere(strSelect, null);
		}
	
		public static void DeleteForWorkTaskMessageDraft(int draftId)
		{ 
			// Izbriše predlog zapisa neke delovne naloge, 
			WorkTaskMessage wtm = WorkTaskMessagesRepository.Get(draftId);
			// The draft must exist, since its Type is read directly. Only progress messages have
			// time records removed; other types delete nothing. Only rows of both this task and
			// this message are deleted, so time recorded on the task through other messages stays.
			if (wtm.Type == WorkTaskMessageType.NapredekDelovneNaloge) {
				// če je zapis delovne ure in ni bil nikoli poslan v bazo, ga izbrišemo.
				List<DbMapParameter> listParams = new List<DbMapParameter>();
                listParams.Add(new DbMapParameter() { Name = "workTaskId", ParamType = System.Data.DbType.Int32, Value = wtm.WorkTaskId });
                listParams.Add(new DbMapParameter() { Name = "workTaskMessageId", ParamType = System.Data.DbType.Int32, Value = wtm.Id });

                RecordedTimeMap.DeleteAllWhere("WHERE WorkTaskId = @workTaskId AND WorkTaskMessageId = @workTaskMessageId", listParams);
            }
        }
	}
}
