/*
 * For every user, finds the newest access revision and loads the user's access groups as of that
 * revision date. If any of those groups are of type TA, it rewrites the user's group list to only
 * the non-TA IDs, at that same revision date. Each user is handled in a separate transaction,
 * which is committed even when nothing changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib.Logger;
using Fentevo.Application.DataRetrieving;
using Fentevo.Application.Repositories;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
	class RemoveTaGroupsFromUsersService : IDbMaintenanceService
	{
		private IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(RemoveTaGroupsFromUsersService), "");

		public DbMaintenanceCommands GetProcessingCommandType()
		{
			return DbMaintenanceCommands.RemoveTaGroupsFromUsers;
		}

		public void Execute(string[] args)
		{
			log.LogMessage(Message.GENERAL_INFORMATION, "IN", "", "Execute");

			List<User> users = UsersRepository.GetAllUsers();

			foreach (User user in users)
			{
				log.LogMessage(Message.GENERAL_INFORMATION, "User: " + user.ToString(), "", "Execute");

				// First throws if the user has no access revisions, which ends the loop for all
				// remaining users.
				var revision = AccessRevisionsRepository.GetByUserId(user.Id)
					.OrderByDescending(r => r.RevisionDate)
					.First();

				DateTime revisionDateTime = revision.RevisionDate;

				using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
				{
					List<AccessesCollection> accessGroups
						= AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, revisionDateTime);

					List<int> acGroups = accessGroups
						.Where(ug => ug.Type != AccessGroupType.TA)
						.Select(ug => ug.Id).ToList();

					// These are the groups whose ID is absent from the non-TA list; for groups 1
					// (TA) and 2 (other), acGroups is [2] and taGroups holds group 1.
					List<AccessesCollection> taGroups = accessGroups.Where(ug => acGroups.Contains(ug.Id) == false).ToList();

					// The list is rewritten only when TA groups are present, and UpdateGroups then
					// receives just the retained IDs.
					if (taGroups.Count > 0)
					{
						log.LogMessage(Message.GENERAL_WARNING, "Removing groups: " + String.Join(", ", taGroups.Select(ug => ug.Name)), "", "Execute", null, -1);
						// Remove groups
						UsersRepository.UpdateGroups(user, acGroups, revisionDateTime);
					}

					transaction.Commit();
				}
			}
		}
	}
}
