/*
 * For every user, adds the User-type access groups of a source revision date to the groups of a
 * target revision date, with each user in its own transaction. The source date must be given with
 * --SourceRevisionDate. The target date defaults to today unless --TargetRevisionDate is given.
 */
using Fentevo.Application.Repositories;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;

namespace Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices
{
    internal class CopyTaGroupsFromPreviousRevisionService : IDbMaintenanceService
    {
        IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(CopyTaGroupsFromPreviousRevisionService));

        public DbMaintenanceCommands GetProcessingCommandType()
        {
            return DbMaintenanceCommands.CopyTaGroupsFromRevision;
        }

        public void Execute(string[] args)
        {
            log.LogMessage(Message.Unspecified, "IN");

            List<User> allUsers = UsersRepository.GetAllUsers();
            foreach (User user in allUsers)
            {
                log.LogMessage(Message.Unspecified, "User: " + user.ToString());

                // Both dates start as today. The source default is never used, since a missing
                // source flag returns below.
                DateTime targetRevisionDate = DateTime.Today;
                DateTime sourceRevisionDate = DateTime.Today;

                int argumentIndex;

                // 1) If the parameter is not provided, skip parsing and keep default value.
                argumentIndex = Array.FindIndex(args,p => p.Equals("--" + DbMaintenanceParameters.TargetRevisionDate.ToString()));
                if (argumentIndex >= 0)
                {
                    // 2) Parameter is present, now it must be valid and parsable
                    if (!DateTime.TryParse(args[++argumentIndex], out targetRevisionDate))
                    {
                        log.LogMessage(Message.UnableToParse, "Unable to parse TargetRevisionDate");
                        return;
                    }
                }

                // 3) Source revision must always be provided
                argumentIndex = Array.FindIndex(args,p => p.Equals("--" + DbMaintenanceParameters.SourceRevisionDate.ToString()));
                if (argumentIndex == -1)
                {
                    log.LogMessage(Message.UnableToParse, "Missing SourceRevisionDate parameter");
                    return;
                }

                // 4) If parameter is present, parse it — failure is an error
                if (argumentIndex >= 0)
                {
                    if (!DateTime.TryParse(args[++argumentIndex], out sourceRevisionDate))
                    {
                        log.LogMessage(Message.UnableToParse, "Unable to parse SourceRevisionDate");
                        return;
                    }
                }

                var targetRevision = AccessRevisionsRepository.GetByUserId(user.Id, targetRevisionDate);
                var sourceRevision = AccessRevisionsRepository.GetByUserId(user.Id, sourceRevisionDate);
                using (FentevoTransaction transaction = DBManager.dbHelper.BeginTransaction())
                {
                    //get user groups from source revision and add them to groups of target revision
                    var userGroupsForSource = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, sourceRevisionDate).Where(ug => ug.Type == AccessCollectionType.User).ToList();
                    var targetGroups = AccessGroupsRepository.GetAccessCollectionsByUserId(user.Id, targetRevisionDate);
                    targetGroups.AddRange(userGroupsForSource);

                    // Merging and Distinct keep each id once, e.g. target {1, 2} plus source {2,
                    // 5} gives {1, 2, 5}.
                    List<int> groupIds = targetGroups.Select(g => g.Id).Distinct().ToList();
                    // With no User-type groups in the source, no update is made, but the
                    // transaction is still committed.
                    if (userGroupsForSource.Count > 0)
                    {
                        log.LogMessage(Message.TaException, "Adding groups: " + string.Join(", ", userGroupsForSource.Select(ug => ug.Name)));

                        // The full merged id list is passed, so the existing target groups are
                        // kept and the source groups are added to them.
                        UsersRepository.UpdateGroups(user, groupIds, targetRevisionDate);                        
                    }

                    transaction.Commit();
                }
            }
        }
    }
}
