using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.Logger;
using System;

namespace Fentevo.Domain
{
    public partial class DomainInitializer
    {
        /// <summary>
        /// Level a database is on after CheckDatabase; a new database is stored on it at once.
        /// </summary>
        private const int CurrentDatabaseCheckerLevel = 32;

        /// <summary>
        /// Brings a database stored on an older DatabaseCheckerLevel up to the current one with the
        /// steps that stand in this class: boolean fields on SQLite (level 1), one access group per
        /// user instead of a shared one (10), recalculation of the daily sums from this year on
        /// (16) and the first access revisions (23). A failed step is logged and the level is
        /// raised all the same, so no step runs twice.
        /// </summary>
        static void CheckDatabase(DateTime now, Action<DateTime> recalculateDailySums)
        {
            Log(LogLevels.Info, "Checking database...");

            int currentDatabaseLevel = Convert.ToInt32(GetSetting("DatabaseCheckerLevel", CurrentDatabaseCheckerLevel.ToString()));
            if (currentDatabaseLevel >= CurrentDatabaseCheckerLevel)
            {
                Log(LogLevels.Info, "Database already on level " + currentDatabaseLevel);
                return;
            }

            if (currentDatabaseLevel <= 1 && DBManager.ConfiguredDbType == SupportedDatabases.SQLite)
                FixBooleanFields("HardwareEvents", "IgnoreInTA", false);

            if (currentDatabaseLevel <= 10)
                SplitSingleGroupToMultiple(DBManager.dbHelper.GetDbIsolationLevel());

            if (currentDatabaseLevel <= 16 && recalculateDailySums != null)
            {
                try
                {
                    int year = Math.Max(now.Year, 2017);
                    recalculateDailySums(new DateTime(year, 1, 1));
                }
                catch (Exception ex)
                {
                    Log(LogLevels.Error, "DomainInitializer.CheckDatabase: Error while recalculating daily sums.", ex);
                }
            }

            if (currentDatabaseLevel <= 23)
            {
                try
                {
                    CreateAccessRevisions(now);
                }
                catch (Exception ex)
                {
                    Log(LogLevels.Error, "DomainInitializer.CheckDatabase: Error updating access revisions.", ex);
                }
            }

            Log(LogLevels.Info, "Updated database to level " + CurrentDatabaseCheckerLevel);
            SetSetting("DatabaseCheckerLevel", CurrentDatabaseCheckerLevel.ToString());
        }
    }
}
