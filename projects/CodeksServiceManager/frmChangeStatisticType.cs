/*
 * Lets the user fold several statistics into a single new one from a chosen day onward. The load
 * handler lists the qualifying statistics and sets the earliest allowed change date from the
 * stored lock month. Check events keep the Change button enabled only while an item is selected
 * and at least one is checked. The click handler clones the selected statistic as a new one and
 * renames the original. It then points every checked statistic at the new one and rewrites the
 * matching Worktimes rows in one transaction. Afterwards it reloads the form whether or not that
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMaps;
using Fentevo.FentevoLib.Utils;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLib.ExtentionMethods;
using log4net;

namespace CodeksServiceManager
{
    public partial class frmChangeStatisticType : Form
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(frmChangeStatisticType));
        /// <summary>
        /// Only statistics in one of these two hour-count modes are offered in the list; the
        /// Worktimes update below relies on these modes to pick the new HandTime.
        /// </summary>
        private static readonly HashSet<StatHoursCountType> StatHoursCountTypes = new HashSet<StatHoursCountType>
        {
            StatHoursCountType.Optimum,
            StatHoursCountType.FixTime
        };

        public frmChangeStatisticType(Administrator administrator)
        {
            InitializeComponent();

            this.Administrator = administrator;
        }

        private Administrator Administrator;

        #region Form Events

        /// <summary>
        /// Also rerun after every change attempt, so it must fully rebuild the list and the date
        /// bounds each time.
        /// </summary>
        private void frmChangeStatisticType_Load(object sender, EventArgs e)
        {
            clbStatistics.Items.Clear();
            DateTime firstDayOfCurrentMonth;

            using (LockManager.Locker.WriteLock())
            {
                // Statistics are shown only if they use one of the modes above, have no alias, are
                // not system statistics and appear in menus, ordered by print position.
                List<Statistic> statistics = StatisticMap.SelectAll(false);

                foreach (var statistic in statistics.Where(s => StatHoursCountTypes.Contains(s.HourCountMode)
                                                                && s.Alias == StatAliasType.NONE
                                                                && s.isSystem == false
                                                                && s.ShowInMenus == true)
                                                    .OrderBy(s => s.PrintPosition))
                {
                    clbStatistics.Items.Add(statistic);
                }

                // The stored lock month comes as a "yyyy-MM" string. The fallback is the month
                // before the initial revision date, in the same format from Truncate(7) on the
                // sortable "s" form. The date and MinDate are the first day after that month, so no
                // date inside a locked month can be picked.
                dtpChangeDate.Value = DateTime.Parse(SettingsRepository.GetValue("taLockEditingMonth", AccessRevision.InitialRevisionDate.AddMonths(-1).ToString("s").Truncate(7))).AddMonths(1);
                dtpChangeDate.MinDate = dtpChangeDate.Value;
            }

            // Example: if the stored lock month is several months back, the picker is raised to
            // this month's first day; if the lock month is the previous month, the picker already
            // starts on this month's first day and is left alone.
            firstDayOfCurrentMonth = DateTimeUtils.GetFirstDayOfMonth(DateTime.Now);

            // The start date is then raised to the first day of the current month at the earliest.
            // MinDate stays at the first day after the lock month, so the user may still move it back
            // to that.
            if (dtpChangeDate.Value < firstDayOfCurrentMonth)
            {
                dtpChangeDate.Value = firstDayOfCurrentMonth;
            }

            // The list was just cleared and refilled with nothing checked, so with a count of zero
            // this leaves the Change button disabled after every load.
            btnChange_ItemCheck();
        }

        private void clbStatistics_ItemCheck(object sender, ItemCheckEventArgs e)
        {
            // ItemCheck fires before CheckedItems reflects the new state, so the pending change is
            // passed as a correction: checking the first item gives 0 + 1 = 1 and enables the
            // button; unchecking the last gives 1 - 1 = 0 and disables it.
            int count = e.NewValue == CheckState.Checked
                ? +1
                : -1;
            btnChange_ItemCheck(count);
        }

        private void btnChange_ItemCheck(int count = 0)
        {
            // Both a selected item, used as the template, and at least one checked item are
            // required; count is the not-yet-applied check change from the ItemCheck handler.
            btnChange.Enabled = clbStatistics.SelectedItem != null && (clbStatistics.CheckedItems.Count + count) > 0;
        }

        /// <summary>
        /// All database steps run under the write lock and one transaction; on success or failure
        /// the progress bar is reset and the form reloaded.
        /// </summary>
        private void btnChange_Click(object sender, EventArgs e)
        {
            // The selected, highlighted item is the template for the new statistic and is distinct
            // from the checked items, which are the ones merged; it may or may not also be
            // checked.
            Statistic selectedStat = (Statistic)clbStatistics.SelectedItem;
            Log.Info($"Selected statistic type of {selectedStat}.");
            List<Statistic> checkedItems = new List<Statistic>();

            foreach (Statistic checkedStat in clbStatistics.CheckedItems)
            {
                checkedItems.Add(checkedStat);
                Log.Info($"Changing statistic type of {checkedStat}.");
            }

            // The transaction is disposed before the write lock is released, because the using
            // blocks unwind in reverse order.
            using (LockManager.Locker.WriteLock())
            using (FentevoTransaction fentevoTransaction = DBManager.dbHelper.BeginTransaction())
            {
                try
                {
                    using (FentevoCommand jCommand = DBManager.dbHelper.CreateCommand())
                    {
                        // The clone with Id 0 is inserted as a new record in the individual
                        // hour-count mode with no fixed hours; later steps read newStat.Id, so
                        // they depend on Insert having filled it in.
                        Statistic newStat = selectedStat.Clone();
                        newStat.Id = 0;
                        newStat.HourCountMode = StatHoursCountType.Indijv;
                        newStat.FixedHours = 0;
                        newStat.isAskHoursDefaultWO = true;

                        StatisticMap.Insert(newStat);

                        // The template keeps its id but gets a suffixed name and description, so
                        // it can be told apart from the new copy in lists.
                        selectedStat.Name += "_old";
                        selectedStat.Description += " (old)";
                        StatisticMap.Update(selectedStat);

                        // Each checked statistic is hidden from printing, export, overview and
                        // menus and set to add into the new statistic, so after the reload none of
                        // them is listed again.
                        foreach (Statistic checkedStat in checkedItems)
                        {
                            checkedStat.Print = 0;
                            checkedStat.AddToStat = true;
                            checkedStat.AddToStatId = newStat.Id;
                            checkedStat.Export = false;
                            checkedStat.ShowInOverview = false;
                            checkedStat.ShowInMenus = false;

                            StatisticMap.Update(checkedStat);
                        }

                        // The progress bar only moves in two steps: 10 once the statistic records
                        // are written and 100 after the Worktimes update.
                        pbProgress.Value = 10;
                        // Ids are integers, so they are written straight into the IN list, for
                        // example "3, 7, 12"; only the new id and the date go in as parameters.
                        string checkedStatIds = string.Join(", ", checkedItems.Select(s => s.Id));

                        // The same update is written once per supported database, since each needs
                        // different UPDATE syntax to read other rows.
                        switch (DBManager.ConfiguredDbType)
                        {
                            case SupportedDatabases.SQLite:
                            case SupportedDatabases.PostgreSQL:
                                // SET expressions read the row's old StatId, so HandTime is
                                // computed from the checked statistic it is moving away from: in
                                // the Fixauto_none or Optimum modes it takes the WorkObligation of
                                // the master row for the same user and day, in the Fix_none or
                                // FixTime modes it takes the statistic's FixedHours, and otherwise
                                // it keeps its value.
                                jCommand.CommandText = string.Join('\n',
                                                                   "UPDATE Worktimes",
                                                                   $"SET StatId = {DBManager.DbParamChar}statId,",
                                                                    "    HandTime = (",
                                                                    "    SELECT",
                                                                    "        CASE",
                                                                   $"            WHEN s.HourCountMode IN ({((int)StatHoursCountType.Fixauto_none).ToString()}, {((int)StatHoursCountType.Optimum).ToString()}) THEN (",
                                                                    "                SELECT m.wo",
                                                                    "                FROM (",
                                                                    "                    SELECT UserId AS u,",
                                                                    "                           startDay AS d,",
                                                                    "                           WorkObligation AS wo",
                                                                    "                    FROM Worktimes",
                                                                    "                    WHERE master = 1",
                                                                    "                ) m",
                                                                    "                WHERE m.u = UserId",
                                                                    "                AND m.d = startDay",
                                                                    "            )",
                                                                   $"            WHEN s.HourCountMode IN ({((int)StatHoursCountType.Fix_none).ToString()}, {((int)StatHoursCountType.FixTime).ToString()}) THEN s.FixedHours",
                                                                    "            ELSE HandTime",
                                                                    "        END AS HandTime",
                                                                   $"    FROM {DBManager.IQC}Statistics{DBManager.IQC} s",
                                                                    "    WHERE s.Id = StatId",
                                                                    ")",
                                                                   $"WHERE StatId IN ({checkedStatIds})",
                                                                   $"AND startDay >= {DBManager.DbParamChar}startDay");
                                break;
                            case SupportedDatabases.MSSQLSERVER:
                                // Same rules as the subquery form, written as UPDATE ... FROM with
                                // joins; the inner join to the master row means a row with no
                                // master row for its user and day is not updated.
                                jCommand.CommandText = string.Join('\n',
                                                                   "UPDATE w",
                                                                   $"SET w.StatId = {DBManager.DbParamChar}statId,",
                                                                    "    w.HandTime = CASE",
                                                                   $"        WHEN s.HourCountMode IN ({((int)StatHoursCountType.Fixauto_none).ToString()}, {((int)StatHoursCountType.Optimum).ToString()}) THEN m.WorkObligation",
                                                                   $"        WHEN s.HourCountMode IN ({((int)StatHoursCountType.Fix_none).ToString()}, {((int)StatHoursCountType.FixTime).ToString()}) THEN s.FixedHours",
                                                                    "        ELSE w.HandTime",
                                                                    "    END",
                                                                    "FROM Worktimes w",
                                                                    "JOIN Worktimes m",
                                                                    "    ON m.UserId = w.UserId",
                                                                    "    AND m.startDay = w.startDay",
                                                                    "    AND m.master = 1",
                                                                   $"JOIN {DBManager.IQC}Statistics{DBManager.IQC} s",
                                                                    "    ON s.Id = w.StatId",
                                                                   $"WHERE w.StatId IN ({checkedStatIds})",
                                                                   $"AND w.startDay >= {DBManager.DbParamChar}startDay");
                                break;
                            case SupportedDatabases.MySQL:
                                // MySQL puts the joins before SET; the joined statistic s is
                                // matched on the row's StatId before the update, so the CASE still
                                // sees the old statistic's mode.
                                jCommand.CommandText = string.Join('\n',
                                                                    "UPDATE Worktimes w",
                                                                    "JOIN Worktimes m",
                                                                    "    ON m.UserId = w.UserId",
                                                                    "    AND m.startDay = w.startDay",
                                                                    "    AND m.master = 1",
                                                                   $"JOIN {DBManager.IQC}Statistics{DBManager.IQC} s",
                                                                    "    ON s.Id = w.StatId",
                                                                   $"SET w.StatId = {DBManager.DbParamChar}statId,",
                                                                    "    w.HandTime = CASE",
                                                                   $"        WHEN s.HourCountMode IN ({((int)StatHoursCountType.Fixauto_none).ToString()}, {((int)StatHoursCountType.Optimum).ToString()}) THEN m.WorkObligation",
                                                                   $"        WHEN s.HourCountMode IN ({((int)StatHoursCountType.Fix_none).ToString()}, {((int)StatHoursCountType.FixTime).ToString()}) THEN s.FixedHours",
                                                                    "        ELSE w.HandTime",
                                                                    "    END",
                                                                   $"WHERE w.StatId IN ({checkedStatIds})",
                                                                   $"AND w.startDay >= {DBManager.DbParamChar}startDay");
                                break;
                            default:
                                throw new Exception("Unsupported database type");
                        }

                        // The parameter names carry no prefix character, while the command text
                        // refers to them with DBManager.DbParamChar in front.
                        DbParameter dbParameter = jCommand.CreateParameter();
                        dbParameter.ParameterName = "statId";
                        dbParameter.DbType = DbType.Int32;
                        dbParameter.Value = newStat.Id;
                        jCommand.Parameters.Add(dbParameter);

                        // Only Worktimes rows starting on or after the picked date are moved;
                        // earlier rows stay on the old statistics, which are still marked to add
                        // into the new one.
                        dbParameter = jCommand.CreateParameter();
                        dbParameter.ParameterName = "startDay";
                        dbParameter.DbType = DBManager.DbDateType;
                        dbParameter.Value = dtpChangeDate.Value;
                        jCommand.Parameters.Add(dbParameter);

                        jCommand.ExecuteNonQuery();
                        pbProgress.Value = 100;
                    }

                    // Commit happens only after all inserts, updates and the bulk statement have
                    // completed; any exception before this point goes to the rollback below.
                    fentevoTransaction.Commit();

                    Log.Info("Successfully changed statistic types.");

                    string message = "Successfully changed statistic types.\n" + string.Join("\n", checkedItems);

                    MessageBox.Show(
                        message,
                        "Successfully changed statistic types.",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information
                    );
                }
                catch (Exception ex)
                {
                    // By this point the Statistic objects in memory may already hold the changed
                    // names and flags; the reload at the end discards them by reading the
                    // statistics again.
                    fentevoTransaction.Rollback();

                    Log.Error("Failed to change statistic types.", ex);

                    MessageBox.Show(
                        ex.Message,
                        "Failed to change statistic types.",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                }
                finally
                {
                    // Runs on success and on failure, so the bar is empty again by the time the
                    // reload starts.
                    pbProgress.Value = 0;
                }
            }

            // Reloading rebuilds the list from stored data: merged statistics no longer show in
            // menus and the new statistic uses the individual mode, so neither reappears, and the
            // Change button goes back to disabled.
            frmChangeStatisticType_Load(sender, e);
        }

        #endregion
    }
}
