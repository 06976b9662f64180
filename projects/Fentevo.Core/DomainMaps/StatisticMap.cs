/*
 * Reads and writes Statistic domain objects against one database table using SQL strings built by
 * hand, with DBManager.dbHelper creating commands, rewriting where clauses, adding paging and
 * preparing parameters. Every method shares five static SQL fragments: the insert body, the select
 * column list, the update assignments, the primary-key where clause and the table name. SetSQLs
 * must install these fragments before any statement is built. Read methods assemble a statement,
 * attach parameters, run a reader and turn each row into an object with MapFromReader, which needs
 * the columns in a fixed positional order. Insert and Update send the object's values through
 * AddParameters, whose numbered parameter names must match the placeholders written inside the
 * installed fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;

using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
  /// <summary>
  /// Holds no state apart from the static SQL fragments, so all members are static and every caller
  /// in the process shares one table and column configuration. Calling SetSQLs again changes the
  /// SQL used by all later calls, including calls already waiting on other threads that have not
  /// yet built their statement.
  /// </summary>
  public class StatisticMap
  {
    //
    // Static SQL queries
    //
    protected static string InsertProperties = String.Empty;
    /// <summary>
    /// Comma-separated column list used by every SELECT built here. Its order fixes the reader
    /// ordinals that MapFromReader depends on: ordinal 0 must be the id, and ordinals 1 to 81 must
    /// follow the same order as parameters p1 to p81 in AddParameters. Anyone may read it, so other
    /// maps can embed it, but only SetSQLs can set it.
    /// </summary>
    public static string SelectProperties 
    { 
      get; 
      private set; 
    } = String.Empty;
    /// <summary>
    /// Assignment list placed right after SET in Update. It refers to the p1_ to p81_ parameter
    /// names that AddParameters attaches, so renaming a parameter there requires the same change
    /// here.
    /// </summary>
    protected static string UpdateProperties = String.Empty;
    /// <summary>
    /// Appended directly after the closing quote of the table name in Update, Select and Delete,
    /// with no space added. It must therefore start with its own space and where keyword, and it
    /// must refer to a parameter named par_Id, the only parameter those three methods add for it.
    /// </summary>
    protected static string PrimaryKeyWhereClause = string.Empty;
    /// <summary>
    /// Bare table name. Every statement wraps it in DBManager.IQC on both sides, so quote
    /// characters inside the value itself would appear twice.
    /// </summary>
    protected static string TableName = string.Empty;

    /// <summary>
    /// Installs all five fragments at once, and nothing checks them; null or empty arguments give
    /// statements that hold only the fixed keywords and quotes. Until this method runs, every
    /// fragment is String.Empty. The insert argument goes straight after the quoted table name in
    /// INSERT INTO, so it must supply everything that follows the table name, with its own leading
    /// space.
    /// </summary>
    public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
    {
      InsertProperties = insert;
      SelectProperties = select;
      UpdateProperties = update;
      PrimaryKeyWhereClause = primaryKeyWhereClause;
      TableName = tableName;
    }

    /// <summary>
    /// Qualifies every column in SelectProperties with a table alias for use in joins. The alias
    /// goes once at the start and again after each ", " separator. For example, SelectProperties
    /// "Id, Deleted, Name" with alias "s" gives "s.Id, s.Deleted, s.Name". A column after a comma
    /// with no following space gets no prefix.
    /// </summary>
    public static string SelectPropertiesWithAlias(string alias)
    {
      string selectProps = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
      return selectProps;
    }

    #region DataMap functions
    //
    // DataMap functions
    //

    #region Crud functions
    //
    // Crud functions
    //
    /// <summary>
    /// Inserts record into the database
    /// </summary>
    /// <param name="objStatistic"></param>
    /// <returns></returns>
    public static int Insert(Domain.Statistic objStatistic)
    {
      // The statement is INSERT INTO, then the table name between IQC quote characters, then
      // InsertProperties with nothing added between them.
      string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;
        // Attaches the 81 value parameters p1_Deleted through p81_ShowWorkScheduleTime. The
        // object's current Id is not sent as a parameter.
        AddParameters(dbCommand, objStatistic);
        // ExecuteInsert receives the domain type along with the command. Its return value
        // overwrites objStatistic.Id, so the caller's object is changed in place and the same id
        // is also returned.
        objStatistic.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(Domain.Statistic));
      }

      return objStatistic.Id;
    }

    /// <summary>
    /// Updates the record in the database
    /// </summary>
    /// <param name="objStatistic"></param>
    /// <returns></returns>
    public static int Update(Domain.Statistic objStatistic)
    {
      string sql;
      // Builds UPDATE, the quoted table, SET, the assignment list and then the primary-key clause.
      // UpdateProperties and PrimaryKeyWhereClause are joined with no space between them, so the
      // where fragment must bring its own leading space.
      sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;

        // Insert PrimaryKeyWhereClause parameter
        DbParameter dbParam_Id = dbCommand.CreateParameter();
        dbParam_Id.DbType = DbType.Int32;
        dbParam_Id.ParameterName = "par_Id";
        // The row to change is chosen by the object's current Id, so the object must already carry
        // an id, for example one set by Insert or read by MapFromReader.
        dbParam_Id.Value = objStatistic.Id;
        dbCommand.Parameters.Add(dbParam_Id);

        // Every mapped property goes out as a parameter on each update; UpdateProperties decides
        // which of them become column assignments.
        AddParameters(dbCommand, objStatistic);

        // Returns how many rows the statement changed. A result of 0 means no row had that id, and
        // no exception is raised in that case.
        int numOfRowsAffected = dbCommand.ExecuteNonQuery();
        return numOfRowsAffected;
      }
    }

    /// <summary>
    /// Returns only the record with the specified unique identifier
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public static Domain.Statistic Select(int id)
    {
      // Uses the same column list as the other reads, filtered by the primary-key clause with
      // par_Id, so at most one row is expected.
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;
        DbParameter dbParam_Id = dbCommand.CreateParameter();
        dbParam_Id.DbType = DbType.Int32;
        dbParam_Id.ParameterName = "par_Id";
        dbParam_Id.Value = id;
        dbCommand.Parameters.Add(dbParam_Id);

        Domain.Statistic objStatistic = new Domain.Statistic();
        // CommandBehavior.SingleRow lets the provider stop after the first row, so any further
        // matching rows are never read.
        using (DbDataReader dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
        {
          // Returns null when no row matches. The Statistic created above is only a placeholder
          // that MapFromReader's object replaces, so a caller never receives an object filled only
          // with defaults.
          if (dbReader.HasRows && dbReader.Read())
            objStatistic = MapFromReader(dbReader);
          else
            return null;
        }
        return objStatistic;
      }
    }

    /// <summary>
    /// Returns all the records in the database
    /// </summary>
    /// <returns></returns>
    public static List<Domain.Statistic> SelectAll(bool includeDeleted)
    {
      // Passes null for both the extra where clause and the parameter list. The query then reads
      // the whole table, with only the Deleted filter added when includeDeleted is false.
      return SelectAll(includeDeleted, null, null);
    }

    /// <summary>
    /// Returns all the records in the database
    /// </summary>
    /// <returns></returns>
    public static List<Domain.Statistic> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
    {
      // cacheWhereClause goes after a single space and must include its own where keyword, because
      // the Deleted filter below treats any non-blank clause as already holding one and joins with
      // and. For example, cacheWhereClause "where StatGroupId=<p>g" with includeDeleted false
      // gives "... FROM <table> where StatGroupId=<p>g and Deleted=<p>deleted", where <p> is
      // DBManager.DbParamChar.
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
      // A null clause adds nothing. A blank but non-null clause adds only whitespace, and the
      // Deleted filter then treats it the same as a missing clause and starts its own where.
      if (cacheWhereClause != null)
        sql += " " + cacheWhereClause;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        // When deleted rows are excluded, this filter is appended after cacheWhereClause, joined to
        // it with " and".
        if (!includeDeleted)
        {
          // The placeholder in the SQL is DbParamChar followed by deleted, while the parameter
          // object carries the plain name deleted. Its value is false, so only rows not marked as
          // deleted are returned.
          sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
          // Insert parameter
          DbParameter dbParam_Deleted = dbCommand.CreateParameter();
          dbParam_Deleted.ParameterName = "deleted";
          dbParam_Deleted.DbType = DbType.Boolean;
          dbParam_Deleted.Value = false;
          // PrepareParameter takes the parameter by ref, so the helper may alter or replace it
          // before it is added to the command.
          DBManager.dbHelper.PrepareParameter(ref dbParam_Deleted);
          dbCommand.Parameters.Add(dbParam_Deleted);
        }

        // Copies each caller parameter into a provider parameter, taking its name, DbType and
        // value. The names must match the placeholders used in cacheWhereClause, and a null or
        // empty list adds nothing.
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            DbParameter dbParam = dbCommand.CreateParameter();
            dbParam.ParameterName = param.Name;
            dbParam.DbType = param.ParamType;
            dbParam.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParam);
            dbCommand.Parameters.Add(dbParam);
          }
        }

        // CommandText is assigned only here, after the Deleted filter may have extended sql inside
        // this block. Setting it any earlier would send the statement without that filter.
        dbCommand.CommandText = sql;
        List<Domain.Statistic> arlStatistic = new List<Domain.Statistic>();
        using (DbDataReader dbReader = dbCommand.ExecuteReader())
        {
          // HasRows is checked on every pass, but Read is what ends the loop. An empty result
          // gives an empty list, never null.
          while (dbReader.HasRows && dbReader.Read())
            arlStatistic.Add(MapFromReader(dbReader));
        }
        return arlStatistic;
      }
    }

    /// <summary>
    /// Returns all the records in the database
    /// </summary>
    /// <returns></returns>
    public static List<Domain.Statistic> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // Passes 0 for both limit and offset. AddOffsetLimitClauses decides how those zeros appear
      // in the SQL.
      return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
    }

    /// <summary>
    /// Builds SELECT with the column list FROM the quoted table, then adds the caller's where text
    /// once PrepareWhereClause has rewritten it, then asks the helper to append paging. Rows pass
    /// through MapFromReader and come back in reader order, in a list that is empty when nothing
    /// matches. Unlike SelectAll, this method adds no Deleted filter.
    /// </summary>
    public static List<Domain.Statistic> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
    {
      // The helper rewrites the where text before it is used, so the string placed in the
      // statement can differ from the argument passed in.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
      // Paging is added to the finished statement, after the where clause, so the helper sees and
      // may change the whole SQL text rather than a fragment.
      sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;
        // A null or empty dbParams adds no parameters. Otherwise each one is prepared by the
        // helper and attached under its own name, which must match a placeholder in sqlWhere.
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            DbParameter dbParam = dbCommand.CreateParameter();
            dbParam.ParameterName = param.Name;
            dbParam.DbType = param.ParamType;
            dbParam.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParam);
            dbCommand.Parameters.Add(dbParam);
          }
        }

        List<Domain.Statistic> arlStatistic = new List<Domain.Statistic>();
        using (DbDataReader dbReader = dbCommand.ExecuteReader())
        {
          while (dbReader.HasRows && dbReader.Read())
            arlStatistic.Add(MapFromReader(dbReader));
        }
        return arlStatistic;
      }
    }

    /// <summary>
    /// Return all records that acomplish the given SQL statement
    /// </summary>
    /// <param name="sql"></param>
    /// <returns></returns>
    public static List<Domain.Statistic> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
    {
      // Runs a full statement written by the caller instead of one built from the stored
      // fragments, with limit and offset both 0.
      return SlicedSelectAllCustom(sql, dbParams, 0, 0);
    }

    /// <summary>
    /// The whole statement, not just a where clause, passes through PrepareWhereClause and then
    /// AddOffsetLimitClauses. Results still go through MapFromReader, so the statement must return
    /// at least 82 columns in the same order as SelectProperties. With fewer columns, the ordinal
    /// reads there throw.
    /// </summary>
    public static List<Domain.Statistic> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
    {
      string sqlCopy = sql;
      sqlCopy = DBManager.dbHelper.PrepareWhereClause(sqlCopy);
      sqlCopy = DBManager.dbHelper.AddOffsetLimitClauses(sqlCopy, limit, offset);

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sqlCopy;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            DbParameter dbParam = dbCommand.CreateParameter();
            dbParam.ParameterName = param.Name;
            dbParam.DbType = param.ParamType;
            dbParam.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParam);
            dbCommand.Parameters.Add(dbParam);
          }
        }

        List<Domain.Statistic> arlStatistic = new List<Domain.Statistic>();
        using (DbDataReader dbReader = dbCommand.ExecuteReader())
        {
          while (dbReader.HasRows && dbReader.Read())
            arlStatistic.Add(MapFromReader(dbReader));
        }
        return arlStatistic;
      }

    }


    /// <summary>
    /// Return one record that acomplish the given SQL statement
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <returns></returns>
    public static Domain.Statistic SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // Asks for at most one row, with limit 1 and offset 0. Unless sqlWhere sets an ORDER BY, the
      // database decides which of several matching rows comes back. Returns null when nothing
      // matches.
      List<Domain.Statistic> arlItems = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
      if (arlItems != null && arlItems.Count > 0)
        return arlItems[0];
      else
        return null;
    }

    /// <summary>
    /// Returns the number of records within a given result set descirbed by given SQL where clause
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <returns></returns>
    public static Int32 Count(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // Handles the where clause the same way as SlicedSelectAllWhere, but adds no paging and no
      // Deleted filter. Rows marked as deleted are therefore counted unless the clause itself
      // excludes them.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            DbParameter dbParam = dbCommand.CreateParameter();
            dbParam.ParameterName = param.Name;
            dbParam.DbType = param.ParamType;
            dbParam.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParam);
            dbCommand.Parameters.Add(dbParam);
          }
        }

        // Convert.ToInt32 turns ExecuteScalar's result into an int, which also covers providers
        // that return count(*) as a 64-bit or decimal value. A count above Int32.MaxValue would
        // throw OverflowException.
        Int32 numOfCount = Convert.ToInt32(dbCommand.ExecuteScalar());
        return numOfCount;
      }
    }

    /// <summary>
    /// Deletes only the record with the specified unique identifier
    /// </summary>
    /// <param name="objStatistic"></param>
    /// <returns></returns>
    public static int Delete(Domain.Statistic objStatistic)
    {
      // Removes the row from the table instead of setting its Deleted flag. Only objStatistic.Id
      // is used to find the row, and no other property matters.
      string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;
        DbParameter dbParam_Id = dbCommand.CreateParameter();
        dbParam_Id.DbType = DbType.Int32;
        dbParam_Id.ParameterName = "par_Id";
        dbParam_Id.Value = objStatistic.Id;
        dbCommand.Parameters.Add(dbParam_Id);
        // Returns the number of rows removed, which is 0 when no row had that id.
        return dbCommand.ExecuteNonQuery();
      }
    }

    /// <summary>
    /// Delete all records that fit given where clause
    /// </summary>
    /// <param name="sqlWhere"></param>
    /// <param name="dbParams"></param>
    /// <returns></returns>
    public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
    {
      // The prepared where text is the only filter on the DELETE. If it comes back empty, the
      // statement has no condition and removes every row in the table. The Deleted column plays no
      // part here.
      sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
      string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

      using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
      {
        dbCommand.CommandText = sql;
        if (dbParams != null && dbParams.Count > 0)
        {
          foreach (DbMapParameter param in dbParams)
          {
            DbParameter dbParam = dbCommand.CreateParameter();
            dbParam.ParameterName = param.Name;
            dbParam.DbType = param.ParamType;
            dbParam.Value = param.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParam);
            dbCommand.Parameters.Add(dbParam);
          }
        }

        int numOfRowsAffected = Convert.ToInt32(dbCommand.ExecuteNonQuery());
        return numOfRowsAffected;
      }
    }
    #endregion
    #endregion

    #region Helper functions
    //
    // Helper functions
    //
    /// <summary>
    /// Map from DataReader to object
    /// </summary>
    /// <param name="dbReader"></param>
    /// <returns></returns>
    public static Domain.Statistic MapFromReader(DbDataReader dbReader)
    {
      // Reads columns by ordinal, not by name: ordinal 0 is Id, and ordinals 1 to 81 are the same
      // properties, in the same order, as parameters p1 to p81 in AddParameters. A column is read
      // only when it is not DBNull, so a NULL leaves the property at the value a new Statistic
      // starts with.
      Domain.Statistic objStatistic = new Domain.Statistic();

      // Set the mapped properties
      if (!dbReader.IsDBNull(0))
        objStatistic.Id = dbReader.GetInt32(0);
      // Boolean columns go through Convert.ToBoolean on the raw value. This accepts a provider
      // bool as well as a number, where any nonzero value becomes true: 1 gives true and 0 gives
      // false.
      if (!dbReader.IsDBNull(1))
        objStatistic.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
      if (!dbReader.IsDBNull(2))
        objStatistic.Name = dbReader.GetString(2);
      if (!dbReader.IsDBNull(3))
        objStatistic.Description = dbReader.GetString(3);
      if (!dbReader.IsDBNull(4))
        objStatistic.StatCalcMode = (StatCalcType)dbReader.GetInt32(4);
      // Enum properties are cast straight from the stored Int32 with no range check, so a number
      // outside the enum's defined members is kept as that number.
      if (!dbReader.IsDBNull(5))
        objStatistic.HourCountMode = (StatHoursCountType)dbReader.GetInt32(5);
      // Integer columns use GetInt32, which expects the provider to deliver a 32-bit integer. A
      // column of another type makes this read throw InvalidCastException rather than convert.
      if (!dbReader.IsDBNull(6))
        objStatistic.FixedHours = dbReader.GetInt32(6);
      if (!dbReader.IsDBNull(7))
        objStatistic.Print = dbReader.GetInt32(7);
      if (!dbReader.IsDBNull(8))
        objStatistic.PrintPosition = dbReader.GetInt32(8);
      if (!dbReader.IsDBNull(9))
        objStatistic.AddToStat = Convert.ToBoolean(dbReader.GetValue(9));
      // Reference ids such as this one hold another row's id as a plain number. Nothing here loads
      // that row or checks that it exists.
      if (!dbReader.IsDBNull(10))
        objStatistic.AddToStatId = dbReader.GetInt32(10);
      if (!dbReader.IsDBNull(11))
        objStatistic.IconName = dbReader.GetString(11);
      if (!dbReader.IsDBNull(12))
        objStatistic.Export = Convert.ToBoolean(dbReader.GetValue(12));
      if (!dbReader.IsDBNull(13))
        objStatistic.Overwrite = Convert.ToBoolean(dbReader.GetValue(13));
      if (!dbReader.IsDBNull(14))
        objStatistic.CountWorkHours = dbReader.GetInt32(14);
      if (!dbReader.IsDBNull(15))
        objStatistic.NotCountInWorkObligation = Convert.ToBoolean(dbReader.GetValue(15));
      if (!dbReader.IsDBNull(16))
        objStatistic.CountLunch = Convert.ToBoolean(dbReader.GetValue(16));
      if (!dbReader.IsDBNull(17))
        objStatistic.CountDrive = Convert.ToBoolean(dbReader.GetValue(17));
      if (!dbReader.IsDBNull(18))
        objStatistic.CountLeave = Convert.ToBoolean(dbReader.GetValue(18));
      if (!dbReader.IsDBNull(19))
        objStatistic.CountOldLeave = Convert.ToBoolean(dbReader.GetValue(19));
      if (!dbReader.IsDBNull(20))
        objStatistic.CountStatistic = Convert.ToBoolean(dbReader.GetValue(20));
      if (!dbReader.IsDBNull(21))
        objStatistic.IsSumMinus = Convert.ToBoolean(dbReader.GetValue(21));
      // SaldoMode uses StatHoursCountType, the same enum as HourCountMode at ordinal 5.
      if (!dbReader.IsDBNull(22))
        objStatistic.SaldoMode = (StatHoursCountType)dbReader.GetInt32(22);
      if (!dbReader.IsDBNull(23))
        objStatistic.IsSaldoMinus = Convert.ToBoolean(dbReader.GetValue(23));
      if (!dbReader.IsDBNull(24))
        objStatistic.Color = dbReader.GetString(24);
      if (!dbReader.IsDBNull(25))
        objStatistic.Alias = (StatAliasType)dbReader.GetInt32(25);
      if (!dbReader.IsDBNull(26))
        objStatistic.ShowInOverview = Convert.ToBoolean(dbReader.GetValue(26));
      if (!dbReader.IsDBNull(27))
        objStatistic.isSystem = Convert.ToBoolean(dbReader.GetValue(27));
      if (!dbReader.IsDBNull(28))
        objStatistic.isAbsent = Convert.ToBoolean(dbReader.GetValue(28));
      // Ordinals 29 to 51 hold four groups of limit settings, for period, day, week and year. In
      // each group the mode uses StatPeriodMaxType, the overflow mode uses
      // StatPeriodMaxOverflowType, and the time and overflow statistic id are Int32. Ordinals 32
      // to 34 sit inside the period group, so only day, week and year follow a stride of five
      // columns.
      if (!dbReader.IsDBNull(29))
        objStatistic.PeriodMaxTimeMode = (StatPeriodMaxType)dbReader.GetInt32(29);
      if (!dbReader.IsDBNull(30))
        objStatistic.PeriodMaxTime = dbReader.GetInt32(30);
      if (!dbReader.IsDBNull(31))
        objStatistic.PeriodMaxOverflowMode = (StatPeriodMaxOverflowType)dbReader.GetInt32(31);
      if (!dbReader.IsDBNull(32))
        objStatistic.CountOnlyOnce = Convert.ToBoolean(dbReader.GetValue(32));
      if (!dbReader.IsDBNull(33))
        objStatistic.isZENDENIAAbsent = Convert.ToBoolean(dbReader.GetValue(33));
      if (!dbReader.IsDBNull(34))
        objStatistic.decreasePresenceBonus = Convert.ToBoolean(dbReader.GetValue(34));
      if (!dbReader.IsDBNull(35))
        objStatistic.PeriodMaxOverflowStatId = dbReader.GetInt32(35);
      if (!dbReader.IsDBNull(36))
        objStatistic.PeriodMaxNotify = Convert.ToBoolean(dbReader.GetValue(36));
      if (!dbReader.IsDBNull(37))
        objStatistic.DayMaxTimeMode = (StatPeriodMaxType)dbReader.GetInt32(37);
      if (!dbReader.IsDBNull(38))
        objStatistic.DayMaxTime = dbReader.GetInt32(38);
      if (!dbReader.IsDBNull(39))
        objStatistic.DayMaxOverflowMode = (StatPeriodMaxOverflowType)dbReader.GetInt32(39);
      if (!dbReader.IsDBNull(40))
        objStatistic.DayMaxOverflowStatId = dbReader.GetInt32(40);
      if (!dbReader.IsDBNull(41))
        objStatistic.DayMaxNotify = Convert.ToBoolean(dbReader.GetValue(41));
      if (!dbReader.IsDBNull(42))
        objStatistic.WeekMaxTimeMode = (StatPeriodMaxType)dbReader.GetInt32(42);
      if (!dbReader.IsDBNull(43))
        objStatistic.WeekMaxTime = dbReader.GetInt32(43);
      if (!dbReader.IsDBNull(44))
        objStatistic.WeekMaxOverflowMode = (StatPeriodMaxOverflowType)dbReader.GetInt32(44);
      if (!dbReader.IsDBNull(45))
        objStatistic.WeekMaxOverflowStatId = dbReader.GetInt32(45);
      if (!dbReader.IsDBNull(46))
        objStatistic.WeekMaxNotify = Convert.ToBoolean(dbReader.GetValue(46));
      if (!dbReader.IsDBNull(47))
        objStatistic.YearMaxTimeMode = (StatPeriodMaxType)dbReader.GetInt32(47);
      if (!dbReader.IsDBNull(48))
        objStatistic.YearMaxTime = dbReader.GetInt32(48);
      if (!dbReader.IsDBNull(49))
        objStatistic.YearMaxOverflowMode = (StatPeriodMaxOverflowType)dbReader.GetInt32(49);
      if (!dbReader.IsDBNull(50))
        objStatistic.YearMaxOverflowStatId = dbReader.GetInt32(50);
      if (!dbReader.IsDBNull(51))
        objStatistic.YearMaxNotify = Convert.ToBoolean(dbReader.GetValue(51));
      if (!dbReader.IsDBNull(52))
        objStatistic.InfoType = dbReader.GetString(52);
      if (!dbReader.IsDBNull(53))
        objStatistic.isZENDENIAContinue = Convert.ToBoolean(dbReader.GetValue(53));
      if (!dbReader.IsDBNull(54))
        objStatistic.ShowInMenus = Convert.ToBoolean(dbReader.GetValue(54));
      // Date columns are read with GetDateTime, which expects the provider to return a date and
      // time value for this ordinal.
      if (!dbReader.IsDBNull(55))
        objStatistic.StatisticStartDate = dbReader.GetDateTime(55);
      if (!dbReader.IsDBNull(56))
        objStatistic.StatisticEndDate = dbReader.GetDateTime(56);
      if (!dbReader.IsDBNull(57))
        objStatistic.isZENDENIAOvertime = Convert.ToBoolean(dbReader.GetValue(57));
      if (!dbReader.IsDBNull(58))
        objStatistic.isZENDENIAMinutes = Convert.ToBoolean(dbReader.GetValue(58));
      if (!dbReader.IsDBNull(59))
        objStatistic.isSickness = Convert.ToBoolean(dbReader.GetValue(59));
      if (!dbReader.IsDBNull(60))
        objStatistic.CountInTimeCut = Convert.ToBoolean(dbReader.GetValue(60));
      if (!dbReader.IsDBNull(61))
        objStatistic.CountInStandby = Convert.ToBoolean(dbReader.GetValue(61));
      if (!dbReader.IsDBNull(62))
        objStatistic.StatHoursCounter = (StatHoursType)dbReader.GetInt32(62);
      if (!dbReader.IsDBNull(63))
        objStatistic.isConfirmable = Convert.ToBoolean(dbReader.GetValue(63));
      if (!dbReader.IsDBNull(64))
        objStatistic.isFundExpirable = Convert.ToBoolean(dbReader.GetValue(64));
      if (!dbReader.IsDBNull(65))
        objStatistic.MonthsUntilExpiration = dbReader.GetInt32(65);
      if (!dbReader.IsDBNull(66))
        objStatistic.UseHoursFundId = dbReader.GetInt32(66);
      if (!dbReader.IsDBNull(67))
        objStatistic.UserEditableInWeeklyView = Convert.ToBoolean(dbReader.GetValue(67));
      if (!dbReader.IsDBNull(68))
        objStatistic.StatGroupId = dbReader.GetInt32(68);
      if (!dbReader.IsDBNull(69))
        objStatistic.NotCountStatGroupSum = Convert.ToBoolean(dbReader.GetValue(69));
      if (!dbReader.IsDBNull(70))
        objStatistic.isWorkPlanStat = Convert.ToBoolean(dbReader.GetValue(70));
      if (!dbReader.IsDBNull(71))
        objStatistic.isAskHoursDefaultWO = Convert.ToBoolean(dbReader.GetValue(71));
      if (!dbReader.IsDBNull(72))
        objStatistic.CountInDayStatistic = Convert.ToBoolean(dbReader.GetValue(72));
      if (!dbReader.IsDBNull(73))
        objStatistic.InterruptWorkdayStreak = Convert.ToBoolean(dbReader.GetValue(73));
      if (!dbReader.IsDBNull(74))
        objStatistic.IsNonDefaultLocation = Convert.ToBoolean(dbReader.GetValue(74));
      // PeriodRoundType is cast to StatPeriodRoundType, while PeriodRoundTime at ordinal 76 stays
      // a plain Int32.
      if (!dbReader.IsDBNull(75))
        objStatistic.PeriodRoundType = (StatPeriodRoundType)dbReader.GetInt32(75);
      if (!dbReader.IsDBNull(76))
        objStatistic.PeriodRoundTime = dbReader.GetInt32(76);
      if (!dbReader.IsDBNull(77))
        objStatistic.IsPresenceAnnounce = Convert.ToBoolean(dbReader.GetValue(77));
      if (!dbReader.IsDBNull(78))
        objStatistic.CountPreviousLeave = Convert.ToBoolean(dbReader.GetValue(78));
      if (!dbReader.IsDBNull(79))
        objStatistic.ShowInWorkSchedules = Convert.ToBoolean(dbReader.GetValue(79));
      if (!dbReader.IsDBNull(80))
        objStatistic.ShowWorkScheduleStat = Convert.ToBoolean(dbReader.GetValue(80));
      if (!dbReader.IsDBNull(81))
        objStatistic.ShowWorkScheduleTime = Convert.ToBoolean(dbReader.GetValue(81));

      // Builds a new object for each call and does not move the reader forward, so the caller must
      // call Read before each use, as the select methods here do.
      return objStatistic;
    }

    /// <summary>
    /// Add parameters to a given command
    /// </summary>
    /// <param name="command"></param>
    /// <param name="objStatistic"></param>
    public static void AddParameters(FentevoCommand command, Domain.Statistic objStatistic)
    {
      // Adds 81 parameters named pN_Property, with N running from 1 to 81 in step with the reader
      // ordinals of MapFromReader; for example, p7_Print carries objStatistic.Print, which is read
      // back from ordinal 7. Id is not among them, so Update adds par_Id itself. Every name must
      // match a placeholder in the insert and update fragments.
      DbParameter param_p1 = command.CreateParameter();
      param_p1.ParameterName = "p1_Deleted";
      // Boolean parameters take their DbType from DBManager.DbBoolType instead of a fixed DbType,
      // so the configured database decides how booleans are typed. The value itself stays the
      // bool.
      param_p1.DbType = DBManager.DbBoolType;
      param_p1.Value = objStatistic.Deleted;
      // Each value parameter goes to PrepareParameter by ref before it is added, so the helper may
      // change or replace it.
      DBManager.dbHelper.PrepareParameter(ref param_p1);
      command.Parameters.Add(param_p1);

      DbParameter param_p2 = command.CreateParameter();
      param_p2.ParameterName = "p2_Name";
      param_p2.DbType = System.Data.DbType.String;
      // A null string property is sent as DBNull.Value, which writes SQL NULL to the column. An
      // empty string is sent unchanged.
      if (objStatistic.Name != null)
        param_p2.Value = objStatistic.Name;
      else
        param_p2.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref param_p2);
      command.Parameters.Add(param_p2);

      DbParameter param_p3 = command.CreateParameter();
      param_p3.ParameterName = "p3_Description";
      param_p3.DbType = System.Data.DbType.String;
      if (objStatistic.Description != null)
        param_p3.Value = objStatistic.Description;
      else
        param_p3.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref param_p3);
      command.Parameters.Add(param_p3);

      DbParameter param_p4 = command.CreateParameter();
      // The name ends in Id although it carries StatCalcMode, and it must stay exactly as written
      // to match the stored fragments.
      param_p4.ParameterName = "p4_StatCalcModeId";
      param_p4.DbType = System.Data.DbType.Int32;
      // The value is the enum itself, not its number, with DbType Int32 declaring the type.
      // MapFromReader casts the stored integer back to the enum.
      param_p4.Value = objStatistic.StatCalcMode;
      DBManager.dbHelper.PrepareParameter(ref param_p4);
      command.Parameters.Add(param_p4);

      DbParameter param_p5 = command.CreateParameter();
      param_p5.ParameterName = "p5_HourCountMode";
      param_p5.DbType = System.Data.DbType.Int32;
      param_p5.Value = objStatistic.HourCountMode;
      DBManager.dbHelper.PrepareParameter(ref param_p5);
      command.Parameters.Add(param_p5);

      DbParameter param_p6 = command.CreateParameter();
      param_p6.ParameterName = "p6_FixedHours";
      param_p6.DbType = System.Data.DbType.Int32;
      // Integer properties are assigned directly, without the DBNull substitution used for
      // strings.
      param_p6.Value = objStatistic.FixedHours;
      DBManager.dbHelper.PrepareParameter(ref param_p6);
      command.Parameters.Add(param_p6);

      DbParameter param_p7 = command.CreateParameter();
      param_p7.ParameterName = "p7_Print";
      param_p7.DbType = System.Data.DbType.Int32;
      param_p7.Value = objStatistic.Print;
      DBManager.dbHelper.PrepareParameter(ref param_p7);
      command.Parameters.Add(param_p7);

      DbParameter param_p8 = command.CreateParameter();
      param_p8.ParameterName = "p8_PrintPosition";
      param_p8.DbType = System.Data.DbType.Int32;
      param_p8.Value = objStatistic.PrintPosition;
      DBManager.dbHelper.PrepareParameter(ref param_p8);
      command.Parameters.Add(param_p8);

      DbParameter param_p9 = command.CreateParameter();
      param_p9.ParameterName = "p9_AddToStat";
      param_p9.DbType = DBManager.DbBoolType;
      param_p9.Value = objStatistic.AddToStat;
      DBManager.dbHelper.PrepareParameter(ref param_p9);
      command.Parameters.Add(param_p9);

      DbParameter param_p10 = command.CreateParameter();
      param_p10.ParameterName = "p10_AddToStatId";
      param_p10.DbType = System.Data.DbType.Int32;
      // Reference ids are sent as their plain value. Nothing checks that a matching row exists.
      param_p10.Value = objStatistic.AddToStatId;
      DBManager.dbHelper.PrepareParameter(ref param_p10);
      command.Parameters.Add(param_p10);

      DbParameter param_p11 = command.CreateParameter();
      param_p11.ParameterName = "p11_IconName";
      param_p11.DbType = System.Data.DbType.String;
      if (objStatistic.IconName != null)
        param_p11.Value = objStatistic.IconName;
      else
        param_p11.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref param_p11);
      command.Parameters.Add(param_p11);

      DbParameter param_p12 = command.CreateParameter();
      param_p12.ParameterName = "p12_Export";
      param_p12.DbType = DBManager.DbBoolType;
      param_p12.Value = objStatistic.Export;
      DBManager.dbHelper.PrepareParameter(ref param_p12);
      command.Parameters.Add(param_p12);

      DbParameter param_p13 = command.CreateParameter();
      param_p13.ParameterName = "p13_Overwrite";
      param_p13.DbType = DBManager.DbBoolType;
      param_p13.Value = objStatistic.Overwrite;
      DBManager.dbHelper.PrepareParameter(ref param_p13);
      command.Parameters.Add(param_p13);

      DbParameter param_p14 = command.CreateParameter();
      param_p14.ParameterName = "p14_CountWorkHours";
      param_p14.DbType = System.Data.DbType.Int32;
      param_p14.Value = objStatistic.CountWorkHours;
      DBManager.dbHelper.PrepareParameter(ref param_p14);
      command.Parameters.Add(param_p14);

      DbParameter param_p15 = command.CreateParameter();
      param_p15.ParameterName = "p15_NotCountInWorkObligation";
      param_p15.DbType = DBManager.DbBoolType;
      param_p15.Value = objStatistic.NotCountInWorkObligation;
      DBManager.dbHelper.PrepareParameter(ref param_p15);
      command.Parameters.Add(param_p15);

      DbParameter param_p16 = command.CreateParameter();
      param_p16.ParameterName = "p16_CountLunch";
      param_p16.DbType = DBManager.DbBoolType;
      param_p16.Value = objStatistic.CountLunch;
      DBManager.dbHelper.PrepareParameter(ref param_p16);
      command.Parameters.Add(param_p16);

      DbParameter param_p17 = command.CreateParameter();
      param_p17.ParameterName = "p17_CountDrive";
      param_p17.DbType = DBManager.DbBoolType;
      param_p17.Value = objStatistic.CountDrive;
      DBManager.dbHelper.PrepareParameter(ref param_p17);
      command.Parameters.Add(param_p17);

      DbParameter param_p18 = command.CreateParameter();
      param_p18.ParameterName = "p18_CountLeave";
      param_p18.DbType = DBManager.DbBoolType;
      param_p18.Value = objStatistic.CountLeave;
      DBManager.dbHelper.PrepareParameter(ref param_p18);
      command.Parameters.Add(param_p18);

      DbParameter param_p19 = command.CreateParameter();
      param_p19.ParameterName = "p19_CountOldLeave";
      param_p19.DbType = DBManager.DbBoolType;
      param_p19.Value = objStatistic.CountOldLeave;
      DBManager.dbHelper.PrepareParameter(ref param_p19);
      command.Parameters.Add(param_p19);

      DbParameter param_p20 = command.CreateParameter();
      param_p20.ParameterName = "p20_CountStatistic";
      param_p20.DbType = DBManager.DbBoolType;
      param_p20.Value = objStatistic.CountStatistic;
      DBManager.dbHelper.PrepareParameter(ref param_p20);
      command.Parameters.Add(param_p20);

      DbParameter param_p21 = command.CreateParameter();
      param_p21.ParameterName = "p21_IsSumMinus";
      param_p21.DbType = DBManager.DbBoolType;
      param_p21.Value = objStatistic.IsSumMinus;
      DBManager.dbHelper.PrepareParameter(ref param_p21);
      command.Parameters.Add(param_p21);

      DbParameter param_p22 = command.CreateParameter();
      param_p22.ParameterName = "p22_SaldoMode";
      param_p22.DbType = System.Data.DbType.Int32;
      // SaldoMode is sent with DbType Int32, like HourCountMode, and is read back as
      // StatHoursCountType.
      param_p22.Value = objStatistic.SaldoMode;
      DBManager.dbHelper.PrepareParameter(ref param_p22);
      command.Parameters.Add(param_p22);

      DbParameter param_p23 = command.CreateParameter();
      param_p23.ParameterName = "p23_IsSaldoMinus";
      param_p23.DbType = DBManager.DbBoolType;
      param_p23.Value = objStatistic.IsSaldoMinus;
      DBManager.dbHelper.PrepareParameter(ref param_p23);
      command.Parameters.Add(param_p23);

      DbParameter param_p24 = command.CreateParameter();
      param_p24.ParameterName = "p24_Color";
      param_p24.DbType = System.Data.DbType.String;
      if (objStatistic.Color != null)
        param_p24.Value = objStatistic.Color;
      else
        param_p24.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref param_p24);
      command.Parameters.Add(param_p24);

      DbParameter param_p25 = command.CreateParameter();
      param_p25.ParameterName = "p25_Alias";
      param_p25.DbType = System.Data.DbType.Int32;
      param_p25.Value = objStatistic.Alias;
      DBManager.dbHelper.PrepareParameter(ref param_p25);
      command.Parameters.Add(param_p25);

      DbParameter param_p26 = command.CreateParameter();
      param_p26.ParameterName = "p26_ShowInOverview";
      param_p26.DbType = DBManager.DbBoolType;
      param_p26.Value = objStatistic.ShowInOverview;
      DBManager.dbHelper.PrepareParameter(ref param_p26);
      command.Parameters.Add(param_p26);

      DbParameter param_p27 = command.CreateParameter();
      param_p27.ParameterName = "p27_isSystem";
      param_p27.DbType = DBManager.DbBoolType;
      param_p27.Value = objStatistic.isSystem;
      DBManager.dbHelper.PrepareParameter(ref param_p27);
      command.Parameters.Add(param_p27);

      DbParameter param_p28 = command.CreateParameter();
      param_p28.ParameterName = "p28_isAbsent";
      param_p28.DbType = DBManager.DbBoolType;
      param_p28.Value = objStatistic.isAbsent;
      DBManager.dbHelper.PrepareParameter(ref param_p28);
      command.Parameters.Add(param_p28);

      DbParameter param_p29 = command.CreateParameter();
      param_p29.ParameterName = "p29_PeriodMaxTimeMode";
      param_p29.DbType = System.Data.DbType.Int32;
      // The four limit groups, for period, day, week and year, run from p29 to p51 in the same
      // order as ordinals 29 to 51 in MapFromReader.
      param_p29.Value = objStatistic.PeriodMaxTimeMode;
      DBManager.dbHelper.PrepareParameter(ref param_p29);
      command.Parameters.Add(param_p29);

      DbParameter param_p30 = command.CreateParameter();
      param_p30.ParameterName = "p30_PeriodMaxTime";
      param_p30.DbType = System.Data.DbType.Int32;
      param_p30.Value = objStatistic.PeriodMaxTime;
      DBManager.dbHelper.PrepareParameter(ref param_p30);
      command.Parameters.Add(param_p30);

      DbParameter param_p31 = command.CreateParameter();
      param_p31.ParameterName = "p31_PeriodMaxOverflowMode";
      param_p31.DbType = System.Data.DbType.Int32;
      param_p31.Value = objStatistic.PeriodMaxOverflowMode;
      DBManager.dbHelper.PrepareParameter(ref param_p31);
      command.Parameters.Add(param_p31);

      DbParameter param_p32 = command.CreateParameter();
      param_p32.ParameterName = "p32_CountOnlyOnce";
      param_p32.DbType = DBManager.DbBoolType;
      param_p32.Value = objStatistic.CountOnlyOnce;
      DBManager.dbHelper.PrepareParameter(ref param_p32);
      command.Parameters.Add(param_p32);

      DbParameter param_p33 = command.CreateParameter();
      param_p33.ParameterName = "p33_isZENDENIAAbsent";
      param_p33.DbType = DBManager.DbBoolType;
      param_p33.Value = objStatistic.isZENDENIAAbsent;
      DBManager.dbHelper.PrepareParameter(ref param_p33);
      command.Parameters.Add(param_p33);

      DbParameter param_p34 = command.CreateParameter();
      param_p34.ParameterName = "p34_decreasePresenceBonus";
      param_p34.DbType = DBManager.DbBoolType;
      param_p34.Value = objStatistic.decreasePresenceBonus;
      DBManager.dbHelper.PrepareParameter(ref param_p34);
      command.Parameters.Add(param_p34);

      DbParameter param_p35 = command.CreateParameter();
      param_p35.ParameterName = "p35_PeriodMaxOverflowStatId";
      param_p35.DbType = System.Data.DbType.Int32;
      param_p35.Value = objStatistic.PeriodMaxOverflowStatId;
      DBManager.dbHelper.PrepareParameter(ref param_p35);
      command.Parameters.Add(param_p35);

      DbParameter param_p36 = command.CreateParameter();
      param_p36.ParameterName = "p36_PeriodMaxNotify";
      param_p36.DbType = DBManager.DbBoolType;
      param_p36.Value = objStatistic.PeriodMaxNotify;
      DBManager.dbHelper.PrepareParameter(ref param_p36);
      command.Parameters.Add(param_p36);

      DbParameter param_p37 = command.CreateParameter();
      param_p37.ParameterName = "p37_DayMaxTimeMode";
      param_p37.DbType = System.Data.DbType.Int32;
      param_p37.Value = objStatistic.DayMaxTimeMode;
      DBManager.dbHelper.PrepareParameter(ref param_p37);
      command.Parameters.Add(param_p37);

      DbParameter param_p38 = command.CreateParameter();
      param_p38.ParameterName = "p38_DayMaxTime";
      param_p38.DbType = System.Data.DbType.Int32;
      param_p38.Value = objStatistic.DayMaxTime;
      DBManager.dbHelper.PrepareParameter(ref param_p38);
      command.Parameters.Add(param_p38);

      DbParameter param_p39 = command.CreateParameter();
      param_p39.ParameterName = "p39_DayMaxOverflowMode";
      param_p39.DbType = System.Data.DbType.Int32;
      param_p39.Value = objStatistic.DayMaxOverflowMode;
      DBManager.dbHelper.PrepareParameter(ref param_p39);
      command.Parameters.Add(param_p39);

      DbParameter param_p40 = command.CreateParameter();
      param_p40.ParameterName = "p40_DayMaxOverflowStatId";
      param_p40.DbType = System.Data.DbType.Int32;
      param_p40.Value = objStatistic.DayMaxOverflowStatId;
      DBManager.dbHelper.PrepareParameter(ref param_p40);
      command.Parameters.Add(param_p40);

      DbParameter param_p41 = command.CreateParameter();
      param_p41.ParameterName = "p41_DayMaxNotify";
      param_p41.DbType = DBManager.DbBoolType;
      param_p41.Value = objStatistic.DayMaxNotify;
      DBManager.dbHelper.PrepareParameter(ref param_p41);
      command.Parameters.Add(param_p41);

      DbParameter param_p42 = command.CreateParameter();
      param_p42.ParameterName = "p42_WeekMaxTimeMode";
      param_p42.DbType = System.Data.DbType.Int32;
      param_p42.Value = objStatistic.WeekMaxTimeMode;
      DBManager.dbHelper.PrepareParameter(ref param_p42);
      command.Parameters.Add(param_p42);

      DbParameter param_p43 = command.CreateParameter();
      param_p43.ParameterName = "p43_WeekMaxTime";
      param_p43.DbType = System.Data.DbType.Int32;
      param_p43.Value = objStatistic.WeekMaxTime;
      DBManager.dbHelper.PrepareParameter(ref param_p43);
      command.Parameters.Add(param_p43);

      DbParameter param_p44 = command.CreateParameter();
      param_p44.ParameterName = "p44_WeekMaxOverflowMode";
      param_p44.DbType = System.Data.DbType.Int32;
      param_p44.Value = objStatistic.WeekMaxOverflowMode;
      DBManager.dbHelper.PrepareParameter(ref param_p44);
      command.Parameters.Add(param_p44);

      DbParameter param_p45 = command.CreateParameter();
      param_p45.ParameterName = "p45_WeekMaxOverflowStatId";
      param_p45.DbType = System.Data.DbType.Int32;
      param_p45.Value = objStatistic.WeekMaxOverflowStatId;
      DBManager.dbHelper.PrepareParameter(ref param_p45);
      command.Parameters.Add(param_p45);

      DbParameter param_p46 = command.CreateParameter();
      param_p46.ParameterName = "p46_WeekMaxNotify";
      param_p46.DbType = DBManager.DbBoolType;
      param_p46.Value = objStatistic.WeekMaxNotify;
      DBManager.dbHelper.PrepareParameter(ref param_p46);
      command.Parameters.Add(param_p46);

      DbParameter param_p47 = command.CreateParameter();
      param_p47.ParameterName = "p47_YearMaxTimeMode";
      param_p47.DbType = System.Data.DbType.Int32;
      param_p47.Value = objStatistic.YearMaxTimeMode;
      DBManager.dbHelper.PrepareParameter(ref param_p47);
      command.Parameters.Add(param_p47);

      DbParameter param_p48 = command.CreateParameter();
      param_p48.ParameterName = "p48_YearMaxTime";
      param_p48.DbType = System.Data.DbType.Int32;
      param_p48.Value = objStatistic.YearMaxTime;
      DBManager.dbHelper.PrepareParameter(ref param_p48);
      command.Parameters.Add(param_p48);

      DbParameter param_p49 = command.CreateParameter();
      param_p49.ParameterName = "p49_YearMaxOverflowMode";
      param_p49.DbType = System.Data.DbType.Int32;
      param_p49.Value = objStatistic.YearMaxOverflowMode;
      DBManager.dbHelper.PrepareParameter(ref param_p49);
      command.Parameters.Add(param_p49);

      DbParameter param_p50 = command.CreateParameter();
      param_p50.ParameterName = "p50_YearMaxOverflowStatId";
      param_p50.DbType = System.Data.DbType.Int32;
      param_p50.Value = objStatistic.YearMaxOverflowStatId;
      DBManager.dbHelper.PrepareParameter(ref param_p50);
      command.Parameters.Add(param_p50);

      DbParameter param_p51 = command.CreateParameter();
      param_p51.ParameterName = "p51_YearMaxNotify";
      param_p51.DbType = DBManager.DbBoolType;
      param_p51.Value = objStatistic.YearMaxNotify;
      DBManager.dbHelper.PrepareParameter(ref param_p51);
      command.Parameters.Add(param_p51);

      DbParameter param_p52 = command.CreateParameter();
      param_p52.ParameterName = "p52_InfoType";
      param_p52.DbType = System.Data.DbType.String;
      if (objStatistic.InfoType != null)
        param_p52.Value = objStatistic.InfoType;
      else
        param_p52.Value = DBNull.Value;
      // InfoType is a string and gets the same DBNull substitution as Name, Description, IconName
      // and Color.
      DBManager.dbHelper.PrepareParameter(ref param_p52);
      command.Parameters.Add(param_p52);

      DbParameter param_p53 = command.CreateParameter();
      param_p53.ParameterName = "p53_isZENDENIAContinue";
      param_p53.DbType = DBManager.DbBoolType;
      param_p53.Value = objStatistic.isZENDENIAContinue;
      DBManager.dbHelper.PrepareParameter(ref param_p53);
      command.Parameters.Add(param_p53);

      DbParameter param_p54 = command.CreateParameter();
      param_p54.ParameterName = "p54_ShowInMenus";
      param_p54.DbType = DBManager.DbBoolType;
      param_p54.Value = objStatistic.ShowInMenus;
      DBManager.dbHelper.PrepareParameter(ref param_p54);
      command.Parameters.Add(param_p54);

      DbParameter param_p55 = command.CreateParameter();
      param_p55.ParameterName = "p55_StatisticStartDate";
      // Dates use DBManager.DbDateType, also taken from configuration, and are assigned directly
      // with no DBNull substitution.
      param_p55.DbType = DBManager.DbDateType;
      param_p55.Value = objStatistic.StatisticStartDate;
      DBManager.dbHelper.PrepareParameter(ref param_p55);
      command.Parameters.Add(param_p55);

      DbParameter param_p56 = command.CreateParameter();
      param_p56.ParameterName = "p56_StatisticEndDate";
      param_p56.DbType = DBManager.DbDateType;
      param_p56.Value = objStatistic.StatisticEndDate;
      DBManager.dbHelper.PrepareParameter(ref param_p56);
      command.Parameters.Add(param_p56);

      DbParameter param_p57 = command.CreateParameter();
      param_p57.ParameterName = "p57_isZENDENIAOvertime";
      param_p57.DbType = DBManager.DbBoolType;
      param_p57.Value = objStatistic.isZENDENIAOvertime;
      DBManager.dbHelper.PrepareParameter(ref param_p57);
      command.Parameters.Add(param_p57);

      DbParameter param_p58 = command.CreateParameter();
      param_p58.ParameterName = "p58_isZENDENIAMinutes";
      param_p58.DbType = DBManager.DbBoolType;
      param_p58.Value = objStatistic.isZENDENIAMinutes;
      DBManager.dbHelper.PrepareParameter(ref param_p58);
      command.Parameters.Add(param_p58);

      DbParameter param_p59 = command.CreateParameter();
      param_p59.ParameterName = "p59_isSickness";
      param_p59.DbType = DBManager.DbBoolType;
      param_p59.Value = objStatistic.isSickness;
      DBManager.dbHelper.PrepareParameter(ref param_p59);
      command.Parameters.Add(param_p59);

      DbParameter param_p60 = command.CreateParameter();
      param_p60.ParameterName = "p60_CountInTimeCut";
      param_p60.DbType = DBManager.DbBoolType;
      param_p60.Value = objStatistic.CountInTimeCut;
      DBManager.dbHelper.PrepareParameter(ref param_p60);
      command.Parameters.Add(param_p60);

      DbParameter param_p61 = command.CreateParameter();
      param_p61.ParameterName = "p61_CountInStandby";
      param_p61.DbType = DBManager.DbBoolType;
      param_p61.Value = objStatistic.CountInStandby;
      DBManager.dbHelper.PrepareParameter(ref param_p61);
      command.Parameters.Add(param_p61);

      DbParameter param_p62 = command.CreateParameter();
      param_p62.ParameterName = "p62_StatHoursCounter";
      param_p62.DbType = System.Data.DbType.Int32;
      // StatHoursCounter is sent as its StatHoursType enum value, declared as Int32.
      param_p62.Value = objStatistic.StatHoursCounter;
      DBManager.dbHelper.PrepareParameter(ref param_p62);
      command.Parameters.Add(param_p62);

      DbParameter param_p63 = command.CreateParameter();
      param_p63.ParameterName = "p63_isConfirmable";
      param_p63.DbType = DBManager.DbBoolType;
      param_p63.Value = objStatistic.isConfirmable;
      DBManager.dbHelper.PrepareParameter(ref param_p63);
      command.Parameters.Add(param_p63);

      DbParameter param_p64 = command.CreateParameter();
      param_p64.ParameterName = "p64_isFundExpirable";
      param_p64.DbType = DBManager.DbBoolType;
      param_p64.Value = objStatistic.isFundExpirable;
      DBManager.dbHelper.PrepareParameter(ref param_p64);
      command.Parameters.Add(param_p64);

      DbParameter param_p65 = command.CreateParameter();
      param_p65.ParameterName = "p65_MonthsUntilExpiration";
      param_p65.DbType = System.Data.DbType.Int32;
      // MonthsUntilExpiration is an integer at p65, right after the isFundExpirable flag at p64,
      // matching ordinals 64 and 65.
      param_p65.Value = objStatistic.MonthsUntilExpiration;
      DBManager.dbHelper.PrepareParameter(ref param_p65);
      command.Parameters.Add(param_p65);

      DbParameter param_p66 = command.CreateParameter();
      param_p66.ParameterName = "p66_UseHoursFundId";
      param_p66.DbType = System.Data.DbType.Int32;
      param_p66.Value = objStatistic.UseHoursFundId;
      DBManager.dbHelper.PrepareParameter(ref param_p66);
      command.Parameters.Add(param_p66);

      DbParameter param_p67 = command.CreateParameter();
      param_p67.ParameterName = "p67_UserEditableInWeeklyView";
      param_p67.DbType = DBManager.DbBoolType;
      param_p67.Value = objStatistic.UserEditableInWeeklyView;
      DBManager.dbHelper.PrepareParameter(ref param_p67);
      command.Parameters.Add(param_p67);

      DbParameter param_p68 = command.CreateParameter();
      param_p68.ParameterName = "p68_StatGroupId";
      param_p68.DbType = System.Data.DbType.Int32;
      param_p68.Value = objStatistic.StatGroupId;
      DBManager.dbHelper.PrepareParameter(ref param_p68);
      command.Parameters.Add(param_p68);

      DbParameter param_p69 = command.CreateParameter();
      param_p69.ParameterName = "p69_NotCountStatGroupSum";
      param_p69.DbType = DBManager.DbBoolType;
      param_p69.Value = objStatistic.NotCountStatGroupSum;
      DBManager.dbHelper.PrepareParameter(ref param_p69);
      command.Parameters.Add(param_p69);

      DbParameter param_p70 = command.CreateParameter();
      param_p70.ParameterName = "p70_isWorkPlanStat";
      param_p70.DbType = DBManager.DbBoolType;
      param_p70.Value = objStatistic.isWorkPlanStat;
      DBManager.dbHelper.PrepareParameter(ref param_p70);
      command.Parameters.Add(param_p70);

      DbParameter param_p71 = command.CreateParameter();
      param_p71.ParameterName = "p71_isAskHoursDefaultWO";
      param_p71.DbType = DBManager.DbBoolType;
      param_p71.Value = objStatistic.isAskHoursDefaultWO;
      DBManager.dbHelper.PrepareParameter(ref param_p71);
      command.Parameters.Add(param_p71);

      DbParameter param_p72 = command.CreateParameter();
      param_p72.ParameterName = "p72_CountInDayStatistic";
      param_p72.DbType = DBManager.DbBoolType;
      param_p72.Value = objStatistic.CountInDayStatistic;
      DBManager.dbHelper.PrepareParameter(ref param_p72);
      command.Parameters.Add(param_p72);

      DbParameter param_p73 = command.CreateParameter();
      // This name is spelled p73_InterrupWorkdayStreak while the property is
      // InterruptWorkdayStreak, and the fragments must use this exact spelling.
      param_p73.ParameterName = "p73_InterrupWorkdayStreak";
      param_p73.DbType = DBManager.DbBoolType;
      param_p73.Value = objStatistic.InterruptWorkdayStreak;
      DBManager.dbHelper.PrepareParameter(ref param_p73);
      command.Parameters.Add(param_p73);

      DbParameter param_p74 = command.CreateParameter();
      param_p74.ParameterName = "p74_IsNonDefaultLocation";
      param_p74.DbType = DBManager.DbBoolType;
      param_p74.Value = objStatistic.IsNonDefaultLocation;
      DBManager.dbHelper.PrepareParameter(ref param_p74);
      command.Parameters.Add(param_p74);

      DbParameter param_p75 = command.CreateParameter();
      param_p75.ParameterName = "p75_PeriodRoundType";
      param_p75.DbType = System.Data.DbType.Int32;
      param_p75.Value = objStatistic.PeriodRoundType;
      DBManager.dbHelper.PrepareParameter(ref param_p75);
      command.Parameters.Add(param_p75);

      DbParameter param_p76 = command.CreateParameter();
      param_p76.ParameterName = "p76_PeriodRoundTime";
      param_p76.DbType = System.Data.DbType.Int32;
      param_p76.Value = objStatistic.PeriodRoundTime;
      DBManager.dbHelper.PrepareParameter(ref param_p76);
      command.Parameters.Add(param_p76);

      DbParameter param_p77 = command.CreateParameter();
      param_p77.ParameterName = "p77_IsPresenceAnnounce";
      param_p77.DbType = DBManager.DbBoolType;
      param_p77.Value = objStatistic.IsPresenceAnnounce;
      DBManager.dbHelper.PrepareParameter(ref param_p77);
      command.Parameters.Add(param_p77);

      DbParameter param_p78 = command.CreateParameter();
      param_p78.ParameterName = "p78_CountPreviousLeave";
      param_p78.DbType = DBManager.DbBoolType;
      param_p78.Value = objStatistic.CountPreviousLeave;
      DBManager.dbHelper.PrepareParameter(ref param_p78);
      command.Parameters.Add(param_p78);

      DbParameter param_p79 = command.CreateParameter();
      param_p79.ParameterName = "p79_ShowInWorkSchedules";
      param_p79.DbType = DBManager.DbBoolType;
      param_p79.Value = objStatistic.ShowInWorkSchedules;
      DBManager.dbHelper.PrepareParameter(ref param_p79);
      command.Parameters.Add(param_p79);

      DbParameter param_p80 = command.CreateParameter();
      param_p80.ParameterName = "p80_ShowWorkScheduleStat";
      param_p80.DbType = DBManager.DbBoolType;
      param_p80.Value = objStatistic.ShowWorkScheduleStat;
      DBManager.dbHelper.PrepareParameter(ref param_p80);
      command.Parameters.Add(param_p80);

      DbParameter param_p81 = command.CreateParameter();
      param_p81.ParameterName = "p81_ShowWorkScheduleTime";
      // p81 is the last parameter. A new column must be added here, in MapFromReader and in the
      // SQL fragments at the same position, so that numbering and ordinals stay aligned.
      param_p81.DbType = DBManager.DbBoolType;
      param_p81.Value = objStatistic.ShowWorkScheduleTime;
      DBManager.dbHelper.PrepareParameter(ref param_p81);
      command.Parameters.Add(param_p81);

    }
    #endregion
  }
}
