/*
 * Loads the partners linked to one work task by passing a WHERE clause built from the task id to
 * the map's select.
 */
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMaps;
using System.Collections.Generic;

namespace Fentevo.Application.Repositories.Crm
{
	public class WorkTaskPartnersRepository
	{
		public static List<WorkTaskPartner> GetPartnersByWorkTaskId(int workTaskId)
		{
			return WorkTaskPartnerMap.SelectAllWhere($"WHERE WorkTaskId = {workTaskId}");
		}
	}
}
