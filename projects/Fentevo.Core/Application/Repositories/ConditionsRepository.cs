using System.Collections.Generic;
using System.Linq;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.Application.Repositories
{
    /// <summary>
    /// Static access to stored conditions and their actions; every query loads the full collection
    /// and filters it in memory.
    /// </summary>
    public class ConditionsRepository
    {
        private static object Locker = new object();

        /// <summary>
        /// Create condition
        /// </summary>
        /// <param name="c">Condition</param>
        public static void Create(Condition c)
        {
            // The condition is saved before its actions because each action takes its ConditionId
            // from c.Id below.
            FentevoObjectCollection<Condition>.Save(c);

            // A null action list stores the condition on its own, with no actions.
            if (c.ConditionActions != null)
            {
                foreach (ConditionAction ca in c.ConditionActions)
                {
                    ca.ConditionId = c.Id;
                    Create(ca);
                }
            }
        }

        /// <summary>
        /// Update condition
        /// </summary>
        /// <param name="c">Condition</param>
        public static void Update(Condition c)
        {
            FentevoObjectCollection<Condition>.Save(c);
        }

        /// <summary>
        /// Gets single condition
        /// </summary>
        /// <param name="id">Condition Id</param>
        /// <returns>Condition object</returns>
        public static Condition Get(int id)
        {
            return FentevoObjectCollection<Condition>.Get(id);
        }

        /// <summary>
        /// Gets all counter conditions for Ids provided
        /// </summary>
        /// <param name="ids">Condition Ids</param>
        /// <returns>Condition List</returns>
        public static List<Condition> Get(List<int> ids)
        {
            // Ids with no matching condition are skipped, and a repeated id still yields one
            // entry. Results follow collection order, not the order of ids.
            List<Condition> conditions = FentevoObjectCollection<Condition>.GetAll().Where(c => ids.Contains(c.Id)).ToList();
            return conditions;
        }

        /// <summary>
        /// Gets all conditions for given counter ID
        /// </summary>
        /// <param name="placeCounterId">PlaceCounter Id</param>
        /// <returns>Condition list</returns>
        public static List<Condition> GetConditionsForPlaceCounter(int placeCounterId)
        {
            // The property is named by string, so renaming PlaceCounterId on Condition must also
            // change this text.
            return FentevoObjectCollection<Condition>.GetByPropertyIfSet("PlaceCounterId", placeCounterId);
        }

        /// <summary>
        /// Delete condition
        /// </summary>
        /// <param name="id">Condition Id</param>        
        public static void Delete(int id)
        {
            FentevoObjectCollection<Condition>.Delete(Get(id));
        }

        public static void Delete(List<Condition> conditions)
        {
            // Despite its name, this holds condition Ids, which are matched against each action's
            // ConditionId.
            IEnumerable<int> conditionActionIds = conditions.Select(c => c.Id);
            // Unlike Delete(int), this overload also removes every action of the given conditions,
            // including those marked Deleted.
            List<ConditionAction> conditionActions = FentevoObjectCollection<ConditionAction>.GetAll().Where(ca => conditionActionIds.Contains(ca.ConditionId)).ToList();
            FentevoObjectCollection<Condition>.Delete(conditions);
            FentevoObjectCollection<ConditionAction>.Delete(conditionActions);
        }

        /// <summary>
        /// Delete conditionactions
        /// </summary>
        /// <param name="actions">Condition actions list to delete</param>
        public static void DeleteConditionActions(List<ConditionAction> actions)
        {
            FentevoObjectCollection<ConditionAction>.Delete(actions);
        }

        /// <summary>
        /// Gets all conditions with actions
        /// </summary>
        /// <returns>List of conditions</returns>
        public static List<Condition> GetAll()
        {
            return FentevoObjectCollection<Condition>.GetAll();
        }

        /// <summary>
        /// Create condition action
        /// </summary>
        /// <param name="conditionAction">Condition action to create</param>
        public static void Create(ConditionAction conditionAction)
        {
            FentevoObjectCollection<ConditionAction>.Save(conditionAction);
        }

        /// <summary>
        /// Gets all conditionactions attached to given condition
        /// </summary>
        /// <param name="condition">Condition</param>
        /// <param name="conditionMet">Condition result to filter counter actions</param>
        /// <returns>List of conditionactions</returns>
        public static List<ConditionAction> GetConditionActions(Condition condition, bool conditionMet)
        {
            // Actions flagged Deleted are left out, and only those whose ConditionResult equals
            // conditionMet are returned.
            List<ConditionAction> actions = FentevoObjectCollection<ConditionAction>.GetAll().Where(ca => !ca.Deleted && ca.ConditionId == condition.Id && ca.ConditionResult == conditionMet).ToList();
            return actions;
        }

        //Za potrebe CRUD operacija
        /// <summary>
        /// Gets all condition actions attached to given condition
        /// </summary>
        /// <param name="condition">Condition</param>
        /// <returns>List of condition actions</returns>
        public static List<ConditionAction> GetAllConditionActions(Condition condition)
        {
            // Returns actions for both ConditionResult values; only the Deleted flag filters.
            List<ConditionAction> actions = FentevoObjectCollection<ConditionAction>.GetAll().Where(ca => !ca.Deleted && ca.ConditionId == condition.Id).ToList();
            return actions;
        }

        /// <summary>
        /// Update actions for given condition. Existing actions that are not in the new list are removed, new actions are created
        /// </summary>
        /// <param name="condition">Condition</param>
        /// <param name="conditionActions">Condition actions to update for given conditions</param>
        public static void UpdateConditionActions(Condition condition, List<ConditionAction> conditionActions)
        {
            // Actions for both ConditionResult values are compared, so actions for either result
            // may be removed here.
            List<ConditionAction> existingActions = GetAllConditionActions(condition);
            List<ConditionAction> actionsToRemove = new List<ConditionAction>();

            List<int> existingActionIds = existingActions.Select(ea => ea.Id).ToList();
            // For example, existing {4, 7} and new {7, 0}: 4 is removed, the Id 0 action is
            // created, and 7 is kept without taking any new field values.
            List<int> newActionIds = conditionActions.Select(ca => ca.Id).ToList();

            foreach (int existingActionId in existingActionIds)
            {
                if (!newActionIds.Contains(existingActionId))
                {
                    actionsToRemove.Add(existingActions.FirstOrDefault(ea => ea.Id == existingActionId));
                }
            }

            // Id 0 marks a new action. A nonzero Id not among the existing actions is neither
            // created nor updated.
            foreach (ConditionAction ca in conditionActions.Where(ca => ca.Id == 0))
            {
                ca.ConditionId = condition.Id;
                Create(ca);
            }

            if (actionsToRemove.Count > 0)
            {
                DeleteConditionActions(actionsToRemove);
            }
        }
    }
}
