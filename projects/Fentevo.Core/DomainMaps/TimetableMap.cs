/*
 * Maps Timetable domain objects to and from rows of one database table, using commands created by
 * DBManager.dbHelper. SetSQLs must run before any other method, because every statement is built
 * by joining the shared static SQL fragments it sets, and those fragments start as empty strings.
 * Insert and Update write through AddParameters, which binds the 36 non-key fields by name.
 * Update, Select and Delete also bind the key as par_Id. Every read runs a SELECT and passes each
 * row to MapFromReader, which reads columns by position, so any select list has to keep the column
 * order that method expects.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
#nullable enable

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Data Mapper for Timetable objects
	/// </summary>
	public  class TimetableMap
	{
		/// <summary>
		/// Shared by every call in the process. Insert places this text directly after the quoted
		/// table name with no separator, so it must supply its own leading space, column list and
		/// values part, with placeholders named as in AddParameters.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// Column list used by every built-in SELECT, and readable by callers who compose their own
		/// queries. Its order must match the ordinals MapFromReader reads: 0 for Id through 36 for
		/// IgnoreWeekends, 37 columns in all.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		/// <summary>
		/// Inserted after " SET " in Update and followed directly by PrimaryKeyWhereClause. Its
		/// placeholders must use the p1_ to p36_ names that AddParameters creates.
		/// </summary>
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no separator after the quoted table name in Update, Select and Delete, so
		/// it needs its own leading space. It is expected to refer to the par_Id parameter that
		/// those three methods bind.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		/// <summary>
		/// Every statement here wraps this name in DBManager.IQC on both sides.
		/// </summary>
		protected static string TableName = string.Empty;

		/// <summary>
		/// Initializes static SQL query components for database operations on Timetable entities.
		/// </summary>
		/// <param name="insert">SQL clause for inserting Timetable records (columns and values).</param>
		/// <param name="select">SQL column list for SELECT operations on Timetable table.</param>
		/// <param name="update">SQL SET clause for updating Timetable records.</param>
		/// <param name="primaryKeyWhereClause">SQL WHERE clause for primary key identification (e.g., "WHERE Id = @pk").</param>
		/// <param name="tableName">The name of the Timetable database table.</param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// Each call replaces all five fragments for every later query in the process. Nothing
			// here checks the arguments, so an empty argument makes the matching part of each
			// statement disappear.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		/// Returns formated select string for use with table's alias in sql
		/// </summary>
		public static string SelectPropertiesWithAlias( string alias)
		{
			// Prefixes the first column and every column that follows a ", " separator. For
			// example, "Id, Name, Memo" with alias "t" gives "t.Id, t.Name, t.Memo". A list joined
			// by "," with no space would get only its first column prefixed.
			string SelectPropertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", "+alias+"." );

			return SelectPropertiesWithAlias;
		}

		/// <summary>
		/// Inserts a new Timetable object to the database.
		/// </summary>
		/// <returns>created object ID</returns>
		public static int Insert(Timetable objTimetable)
		{
			// The result is INSERT INTO, the quoted table name, and then InsertProperties exactly
			// as given by SetSQLs.
			string sql = "INSERT INTO "+ DBManager.IQC+TableName + DBManager.IQC+InsertProperties;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				// Parameters are bound before execution. The Id is not among them, because
				// ExecuteInsert supplies the new key.
				AddParameters(cmd, objTimetable);
				// The key returned by ExecuteInsert is written back into the passed object, so the
				// caller's instance carries its new Id as well as the return value.
				objTimetable.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(Timetable));
			}
			return objTimetable.Id;
		}

		/// <summary>
		/// Updates the Timetable object to the database.
		/// </summary>
		/// <returns>number of rows affected</returns>
		public static int Update(Timetable objTimetable)
		{
			// Builds UPDATE, the quoted table, " SET ", UpdateProperties and then the key clause.
			// All of the row's columns are taken from the object, and none are taken from the
			// existing row.
			string sql = "UPDATE "+ DBManager.IQC+TableName + DBManager.IQC+" SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				// The key parameter goes in ahead of the 36 field parameters. Unlike those, it
				// does not pass through PrepareParameter.
				DbParameter dbPar = cmd.CreateParameter();
				dbPar.DbType = System.Data.DbType.Int32;
				dbPar.ParameterName = "par_Id";
				// Id only locates the row. AddParameters never binds Id, so this method cannot
				// change a row's key.
				dbPar.Value = objTimetable.Id;
				cmd.Parameters.Add(dbPar);

				AddParameters(cmd, objTimetable);
				// Returns the provider's affected-row count. This is 0 when no row has the given
				// Id, and the method throws nothing in that case.
				return cmd.ExecuteNonQuery();
			}
		}

      /// <summary>
      /// Selects Timetable object from the database with specified Id.
      /// </summary>
      /// <returns>Timetable object or null if not found.	</returns>
		public static Timetable? Select(int id)
		{
			// Uses the same column list as the other reads, so MapFromReader receives columns in
			// the order it expects.
			string sql = "SELECT " + SelectProperties + " FROM "+ DBManager.IQC+TableName + DBManager.IQC+ PrimaryKeyWhereClause;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				DbParameter dbPar = cmd.CreateParameter();
				dbPar.DbType = System.Data.DbType.Int32;
				dbPar.ParameterName = "par_Id";
				dbPar.Value = id;
				cmd.Parameters.Add(dbPar);

				Timetable objTimetable = new Timetable();
				// SingleRow tells the provider that only the first row is needed. Any further
				// matches are ignored.
				using (DbDataReader dbReader = cmd.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					// When no row matches, the method returns null instead of an empty Timetable.
					// Callers must test for null.
					if (dbReader.HasRows && dbReader.Read())
						objTimetable = MapFromReader(dbReader);
					else
						return null;
				}
				return objTimetable;
			}
		}
		/// <summary>
		/// Selects all Timetable objects from the database. Warning: 
		/// all matching records are loaded at once - which may cause memory problems)
		/// </summary>
		/// <param name="includeDeleted">should return deleted objects</param>
		/// <returns>List of records</returns>
		public static List<Timetable> SelectAll( bool includeDeleted)
		{
			// Passing null for both the clause and the parameters gives SELECT columns FROM table.
			// The Deleted filter is added to that unless includeDeleted is true.
			return SelectAll(includeDeleted,null,null);
		}
		/// <summary>
		/// Selects all Timetable objects from the database. Warning: 
		/// if no additional clause is given all records will be selected - which may cause memory problems)
		/// </summary>
		/// <param name="includeDeleted">should return deleted objects</param>
		/// <param name="cacheWhereClause">additional sql or clause specifings additional conditions for data cache</param>
		/// <param name="dbParams">optional filter and sort criteria</param>
		/// <returns>List of records</returns>
		public static List<Timetable> SelectAll( bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams  = null)
		{
			// The base statement has no WHERE. Any filtering comes from cacheWhereClause and the
			// Deleted condition below.
			string sql = "SELECT " + SelectProperties + " FROM "+ DBManager.IQC+TableName + DBManager.IQC;

			// The clause is appended as given, after one space. A non-blank clause is expected to
			// start its own WHERE, because the Deleted filter below is then joined with " and".
			if(cacheWhereClause != null)
				sql += " "+cacheWhereClause;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				
				if(!includeDeleted)
				{
					// Chooses the joining word by whether the caller's clause is blank. With no
					// clause, the statement ends in " where Deleted=" followed by DbParamChar and
					// "deleted". With "where CalendarId=5", it ends "where CalendarId=5 and
					// Deleted=..." instead. A clause that is only whitespace counts as blank and
					// gets " where".
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="+DBManager.DbParamChar+"deleted";
					// Bound to false, so only rows whose Deleted column is false are returned.
					// This parameter and the caller's parameters pass through PrepareParameter,
					// unlike par_Id in the single-row methods.
					DbParameter deletedPar = cmd.CreateParameter();
					deletedPar.ParameterName = "deleted";
					deletedPar.DbType = System.Data.DbType.Boolean;
					deletedPar.Value = false;
					DBManager.dbHelper.PrepareParameter(ref deletedPar);  
					cmd.Parameters.Add(deletedPar);
				}

				// Each DbMapParameter becomes one provider parameter with the same name, type and
				// value. Their names must match the placeholders in cacheWhereClause. A null or
				// empty list adds nothing.
				if(dbParams!=null && dbParams.Count > 0)
				{
					foreach(var pr in dbParams)
					{
						DbParameter prp = cmd.CreateParameter();
						prp.ParameterName = pr.Name;
						prp.DbType = pr.ParamType;
						prp.Value = pr.Value;
						DBManager.dbHelper.PrepareParameter(ref prp);  
						cmd.Parameters.Add(prp);
					}
				}

				// CommandText is assigned only here, after the Deleted filter has had its chance
				// to extend sql. Assigning it earlier would drop that filter.
				cmd.CommandText = sql;

				List<Timetable> TimetableCollection = new List<Timetable>();
				using (DbDataReader dbReader = cmd.ExecuteReader())
				{
					// The loop stops when Read returns false after the last row. An empty result
					// gives an empty list, never null.
					while (dbReader.HasRows && dbReader.Read())
						TimetableCollection.Add(MapFromReader(dbReader));
				}
				return TimetableCollection;
			}
		}

		/// <summary>
		/// Selects all Timetable objects from the database with specified SQL WHERE clause part
		/// </summary>
		/// <returns>List of records</returns>
		public static List<Timetable> SelectAllWhere(string sqlWhere,List<DbMapParameter>? dbParams)
		{
			// Passes zero for both limit and offset. How zero is treated is up to
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Selects a portion of Timetable objects from the database with the specified SQL WHERE clause
		/// </summary>
		/// <returns>List of records</returns>
		public static List<Timetable> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams,int limit,int offset)
		{
			// The caller's text goes through the helper before use. The result is joined after the
			// table name with one space, so it should hold the WHERE keyword and any ORDER BY.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT " + SelectProperties + " FROM "+ DBManager.IQC+TableName + DBManager.IQC+" "+sqlWhere;

			// The row limit and offset are added by the helper after the where text. The helper
			// decides the exact SQL syntax for the active database.
			sql = DBManager.dbHelper.AddOffsetLimitClauses( sql,limit, offset);

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				// The parameter names in dbParams must match the placeholders used in sqlWhere. A
				// null or empty list binds nothing, which suits a where clause with no
				// placeholders.
				if(dbParams!=null && dbParams.Count > 0)
				{
					foreach(var pr in dbParams)
					{
						DbParameter prp = cmd.CreateParameter();
						prp.ParameterName = pr.Name;
						prp.DbType = pr.ParamType;
						prp.Value = pr.Value;
						DBManager.dbHelper.PrepareParameter(ref prp);  
						cmd.Parameters.Add(prp);
					}
				}

				List<Timetable> TimetableCollection = new List<Timetable>();
				using (DbDataReader dbReader = cmd.ExecuteReader())
				{
					// Each row is mapped by position, so the SelectProperties order decides which
					// column fills which property.
					while (dbReader.HasRows && dbReader.Read())
						TimetableCollection.Add(MapFromReader(dbReader));
				}
				return TimetableCollection;
			}
		}

		/// <summary>
		/// Selects all Timetable objects from the database with specified custom sql query
		/// </summary>
		/// <returns>List of records</returns>
		public static List<Timetable> SelectAllCustom( string sql,List<DbMapParameter>? dbParams)
		{
			// Passes zero for both limit and offset, as SelectAllWhere does. The caller's
			// statement is used whole.
			return SlicedSelectAllCustom( sql,dbParams,0,0);
		}

		/// <summary>
		/// Selects a portion of the Timetable objects from the database with specified custom sql query
		/// </summary>
		/// <param name="sql">custom sql query</param>
		/// <param name="dbParams">filter and sort params</param>
		/// <param name="limit">row limit for this select</param>
		/// <param name="offset">row offser for this select</param>
		/// <returns>List of records</returns>
		public static List<Timetable> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams,int limit,int offset)
		{

			// The whole custom statement goes through PrepareWhereClause as well, so any rewriting
			// that helper does to where clauses applies to it too. The statement should select
			// columns in MapFromReader's order, because rows are read by ordinal.
			sql = DBManager.dbHelper.PrepareWhereClause(sql);

			// The limit and offset clauses are added to the end of the caller's statement. The
			// statement therefore should not already contain its own limiting clause.
			sql = DBManager.dbHelper.AddOffsetLimitClauses( sql,limit, offset);

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				if(dbParams!=null && dbParams.Count > 0)
				{
					foreach(var pr in dbParams)
					{
						DbParameter prp = cmd.CreateParameter();
						prp.ParameterName = pr.Name;
						prp.DbType = pr.ParamType;
						prp.Value = pr.Value;
						DBManager.dbHelper.PrepareParameter(ref prp);  
						cmd.Parameters.Add(prp);
					}
				}
				List<Timetable> TimetableCollection = new List<Timetable>();
				using (DbDataReader dbReader = cmd.ExecuteReader())
				{
					// Mapping expects at least 37 columns in the fixed order. Rows with fewer
					// columns make MapFromReader fail at the first missing ordinal.
					while (dbReader.HasRows && dbReader.Read())
						TimetableCollection.Add(MapFromReader(dbReader));
				}
				return TimetableCollection;
			}
		}

		/// <summary>
		/// Selects one item from Timetable table specified by sqlWhere clause
		/// </summary>
		/// <param name="sqlWhere">SQL Where statement for query selecting one Timetable object</param>
		/// <returns> Timetable object or null</returns>
		public static Timetable? SelectOneWhere(string sqlWhere,List<DbMapParameter>? dbParams)
		{

			// Asks for a slice of size 1 starting at offset 0, then takes element 0. When several
			// rows match, the one returned depends on any ORDER BY in sqlWhere.
			List<Timetable> objTimetableList = SlicedSelectAllWhere(sqlWhere,dbParams,1,0);

			// An empty list means no row matched, and the method returns null. The null test only
			// guards, since the slice method always builds a new list.
			if(objTimetableList != null && objTimetableList.Count > 0)
				return objTimetableList[0];
			else
				return null;
		}

		/// <summary>
		/// Returns recrods count specified by sqlWhere
		/// </summary>
		/// <returns>number of Timetable records matching search criteria</returns>
		public static int Count(string sqlWhere,List<DbMapParameter>? dbParams = null)
		{
			// Same preparation as the select variants, so the same where text and parameters can
			// be reused to count the rows they would return.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			// Unlike the select variants, this query gets no limit or offset. The count covers
			// every matching row.
			string sql = "SELECT count(*) FROM "+ DBManager.IQC+TableName + DBManager.IQC+" "+sqlWhere;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				if(dbParams!=null && dbParams.Count > 0)
				{
					foreach(var pr in dbParams)
					{
						DbParameter prp = cmd.CreateParameter();
						prp.ParameterName = pr.Name;
						prp.DbType = pr.ParamType;
						prp.Value = pr.Value;
						DBManager.dbHelper.PrepareParameter(ref prp);  
						cmd.Parameters.Add(prp);
					}
				}

				// ExecuteScalar returns an object whose integral type depends on the provider, for
				// example Int32 or Int64. Convert.ToInt32 accepts either.
				int count=Convert.ToInt32(cmd.ExecuteScalar());

				return count;
			}
		}

		/// <summary>
		/// Deletes the Timetable specified by the unique id from the database.
		/// </summary>
		/// <returns>number of rows affected</returns>
		public static int Delete(Timetable objTimetable)
		{
			// Deletes by key only. Nothing here looks at the Deleted flag, so the row is removed
			// from the table and not just marked.
			String sql = "DELETE FROM "+ DBManager.IQC+TableName + DBManager.IQC+PrimaryKeyWhereClause;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;
				// Only the key is bound, because PrimaryKeyWhereClause is the only text holding a
				// placeholder.
				DbParameter dbPar = cmd.CreateParameter();
				dbPar.DbType = System.Data.DbType.Int32;
				dbPar.ParameterName = "par_Id";
				dbPar.Value = objTimetable.Id;
				cmd.Parameters.Add(dbPar);
				// Returns 0 when no row has the object's Id, and 1 when the row existed and was
				// removed.
				return cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Delete all Timetable item in the Timetable table filtered by sqlWhere exression
		/// </summary>
		/// <returns>number of rows affected</returns>
		public static int DeleteAllWhere(string sqlWhere,List<DbMapParameter>? dbParams)
		{
			// Both the where text and its parameters follow the same rules as in
			// SlicedSelectAllWhere. A where text that prepares to an empty string leaves DELETE
			// FROM with no condition.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			String sql = "DELETE FROM "+ DBManager.IQC+TableName + DBManager.IQC+" " + sqlWhere;

			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;

				if(dbParams!=null && dbParams.Count > 0)
				{
					foreach(var pr in dbParams)
					{
						DbParameter prp = cmd.CreateParameter();
						prp.ParameterName = pr.Name;
						prp.DbType = pr.ParamType;
						prp.Value = pr.Value;
						DBManager.dbHelper.PrepareParameter(ref prp);  
						cmd.Parameters.Add(prp);
					}
				}

				// ExecuteNonQuery already returns an int, so the conversion leaves the count
				// unchanged.
				int returnResult = Convert.ToInt32(cmd.ExecuteNonQuery());

				return returnResult;
			}
		}

		/// <summary>
		/// Fills (maps) the Timetable object fields according to specified SQL query.
		/// Next fields are filled:
		///          prop:Id, type:int
		///          prop:Deleted, type:bool
		///          prop:Name, type:String
		///          prop:Memo, type:string
		///          prop:WorkMonday, type:int
		///          prop:WorkTuesday, type:int
		///          prop:WorkWensday, type:int
		///          prop:WorkThursday, type:int
		///          prop:WorkFriday, type:int
		///          prop:WorkSaturday, type:int
		///          prop:WorkSunday, type:int
		///          prop:WorkHoliday, type:int
		///          prop:CalendarId, type:int
		///          prop:ShowSaldoText, type:bool
		///          prop:ShowSumText, type:bool
		///          prop:ShowEventText, type:bool
		///          prop:isMultiDay, type:bool
		///          prop:NoWOStatId, type:int
		///          prop:Wo0IgnoreHd, type:bool
		///          prop:AverageWorkObligation, type:int
		///          prop:CoutLeaveByHours, type:bool
		///          prop:LunchCountMode, type:LunchCountModeType
		///          prop:DriveCountMode, type:DriveCountModeType
		///          prop:ShiftPlanning, type:bool
		///          prop:isLunchTimetable, type:bool
		///          prop:isReservationTimetable, type:bool
		///          prop:Type, type:TimetableType
		///          prop:ShowHourFundText, type:bool
		///          prop:LcdLinesContentId, type:int
		///          prop:Code, type:string
		///          prop:Color, type:int
		///          prop:ComparativeTimetableId, type:int
		///          prop:AccessWhenNotReserved, type:bool
		///          prop:DateValidFrom, type:DateTime
		///          prop:DateValidTo, type:DateTime
		///          prop:RestBetweenConsecutiveWorkDays, type:int
		///          prop:IgnoreWeekends, type:bool
		/// 
		/// </summary>
		/// <param name="dbReader">db datareader object already poin to record containing Timetable data</param>
		/// <returns>Timetable</returns>
		public static Timetable MapFromReader(DbDataReader dbReader)
		{
			// Starts from a new Timetable, so any column that holds NULL keeps the default the
			// Timetable constructor gives that property.
			var objTimetable = new Timetable();

			// CheckSQLOrder: Id,Deleted,Name,Memo,WorkMonday,WorkTuesday,WorkWensday,WorkThursday,WorkFriday,WorkSaturday,WorkSunday,WorkHoliday,CalendarId,ShowSaldoText,ShowSumText,ShowEventText,isMultiDay,NoWOStatId,Wo0IgnoreHd,AverageWorkObligation,CoutLeaveByHours,LunchCountMode,DriveCountMode,ShiftPlanning,isLunchTimetable,isReservationTimetable,Type,ShowHourFundText,LcdLinesContentId,Code,Color,ComparativeTimetableId,AccessWhenNotReserved,DateValidFrom,DateValidTo,RestBetweenConsecutiveWorkDays,IgnoreWeekends 

			if (!dbReader.IsDBNull(0)) objTimetable.Id =  dbReader.GetInt32(0);
			// Booleans are read through GetValue and Convert.ToBoolean instead of GetBoolean. This
			// way a column stored as a bit, or as a number such as 0 or 1, maps to false or true
			// without a type error.
			if (!dbReader.IsDBNull(1)) objTimetable.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			// GetString is used for text columns, so columns 2, 3 and 29 must hold character data.
			// Other types raise an exception here instead of being converted.
			if (!dbReader.IsDBNull(2)) objTimetable.Name =  dbReader.GetString(2);
			if (!dbReader.IsDBNull(3)) objTimetable.Memo =  dbReader.GetString(3);
			if (!dbReader.IsDBNull(4)) objTimetable.WorkMonday =  dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5)) objTimetable.WorkTuesday =  dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6)) objTimetable.WorkWensday =  dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7)) objTimetable.WorkThursday =  dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8)) objTimetable.WorkFriday =  dbReader.GetInt32(8);
			if (!dbReader.IsDBNull(9)) objTimetable.WorkSaturday =  dbReader.GetInt32(9);
			if (!dbReader.IsDBNull(10)) objTimetable.WorkSunday =  dbReader.GetInt32(10);
			if (!dbReader.IsDBNull(11)) objTimetable.WorkHoliday =  dbReader.GetInt32(11);
			if (!dbReader.IsDBNull(12)) objTimetable.CalendarId =  dbReader.GetInt32(12);
			if (!dbReader.IsDBNull(13)) objTimetable.ShowSaldoText = Convert.ToBoolean(dbReader.GetValue(13));
			if (!dbReader.IsDBNull(14)) objTimetable.ShowSumText = Convert.ToBoolean(dbReader.GetValue(14));
			if (!dbReader.IsDBNull(15)) objTimetable.ShowEventText = Convert.ToBoolean(dbReader.GetValue(15));
			if (!dbReader.IsDBNull(16)) objTimetable.isMultiDay = Convert.ToBoolean(dbReader.GetValue(16));
			if (!dbReader.IsDBNull(17)) objTimetable.NoWOStatId =  dbReader.GetInt32(17);
			if (!dbReader.IsDBNull(18)) objTimetable.Wo0IgnoreHd = Convert.ToBoolean(dbReader.GetValue(18));
			if (!dbReader.IsDBNull(19)) objTimetable.AverageWorkObligation =  dbReader.GetInt32(19);
			if (!dbReader.IsDBNull(20)) objTimetable.CoutLeaveByHours = Convert.ToBoolean(dbReader.GetValue(20));
			// The stored integer is cast to the enum without a range check. A value such as 9 with
			// no matching member still becomes a LunchCountModeType holding 9.
			if (!dbReader.IsDBNull(21)) objTimetable.LunchCountMode =  (Timetable.LunchCountModeType)dbReader.GetInt32(21);
			if (!dbReader.IsDBNull(22)) objTimetable.DriveCountMode =  (Timetable.DriveCountModeType)dbReader.GetInt32(22);
			if (!dbReader.IsDBNull(23)) objTimetable.ShiftPlanning = Convert.ToBoolean(dbReader.GetValue(23));
			if (!dbReader.IsDBNull(24)) objTimetable.isLunchTimetable = Convert.ToBoolean(dbReader.GetValue(24));
			if (!dbReader.IsDBNull(25)) objTimetable.isReservationTimetable = Convert.ToBoolean(dbReader.GetValue(25));
			// Type uses the same unchecked integer-to-enum cast as the two count modes.
			if (!dbReader.IsDBNull(26)) objTimetable.Type =  (Timetable.TimetableType)dbReader.GetInt32(26);
			if (!dbReader.IsDBNull(27)) objTimetable.ShowHourFundText = Convert.ToBoolean(dbReader.GetValue(27));
			if (!dbReader.IsDBNull(28)) objTimetable.LcdLinesContentId =  dbReader.GetInt32(28);
			if (!dbReader.IsDBNull(29)) objTimetable.Code =  dbReader.GetString(29);
			if (!dbReader.IsDBNull(30)) objTimetable.Color =  dbReader.GetInt32(30);
			if (!dbReader.IsDBNull(31)) objTimetable.ComparativeTimetableId =  dbReader.GetInt32(31);
			if (!dbReader.IsDBNull(32)) objTimetable.AccessWhenNotReserved = Convert.ToBoolean(dbReader.GetValue(32));
			// The date columns use GetDateTime, so the provider must return a DateTime for
			// ordinals 33 and 34. NULL leaves the constructor's default.
			if (!dbReader.IsDBNull(33)) objTimetable.DateValidFrom =  dbReader.GetDateTime(33);
			if (!dbReader.IsDBNull(34)) objTimetable.DateValidTo =  dbReader.GetDateTime(34);
			if (!dbReader.IsDBNull(35)) objTimetable.RestBetweenConsecutiveWorkDays =  dbReader.GetInt32(35);
			if (!dbReader.IsDBNull(36)) objTimetable.IgnoreWeekends = Convert.ToBoolean(dbReader.GetValue(36));

			// The object is returned with every non-NULL column copied. Nothing here changes the
			// reader's position, so the caller controls Read.
			return objTimetable;
		}

		/// <summary>
		/// Adds parameters to db command.
		/// </summary>
		public static void AddParameters(FentevoCommand command, Timetable objTimetable)
		{
			// Binds the 36 fields from Deleted to IgnoreWeekends, named p1_ to p36_ plus a suffix.
			// The Id is not bound. Insert and Update both rely on this exact set and these exact
			// names.
			DbParameter deletedPar = command.CreateParameter();
      deletedPar.ParameterName = "p1_Deleted";
      // Boolean and date parameters take their DbType from DBManager instead of a fixed
      // System.Data.DbType. This lets the active database decide how those values are sent.
      deletedPar.DbType = DBManager.DbBoolType;
      deletedPar.Value = objTimetable.Deleted;
      DBManager.dbHelper.PrepareParameter(ref deletedPar);  
			command.Parameters.Add(deletedPar);

			DbParameter namePar = command.CreateParameter();
      namePar.ParameterName = "p2_Name";
      namePar.DbType = System.Data.DbType.String;
      // A null Name is sent as DBNull.Value, so the column gets SQL NULL. Memo and Code are
      // handled the same way below.
      if(objTimetable.Name != null)
       namePar.Value = objTimetable.Name;
			else
       namePar.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref namePar);  
			command.Parameters.Add(namePar);

			DbParameter memoPar = command.CreateParameter();
      memoPar.ParameterName = "p3_Memo";
      memoPar.DbType = System.Data.DbType.String;
      if(objTimetable.Memo != null)
       memoPar.Value = objTimetable.Memo;
			else
       memoPar.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref memoPar);  
			command.Parameters.Add(memoPar);

			DbParameter workMondayPar = command.CreateParameter();
      workMondayPar.ParameterName = "p4_WorkMonday";
      workMondayPar.DbType = System.Data.DbType.Int32;
      workMondayPar.Value = objTimetable.WorkMonday;
      DBManager.dbHelper.PrepareParameter(ref workMondayPar);  
			command.Parameters.Add(workMondayPar);

			DbParameter workTuesdayPar = command.CreateParameter();
      workTuesdayPar.ParameterName = "p5_WorkTuesday";
      workTuesdayPar.DbType = System.Data.DbType.Int32;
      workTuesdayPar.Value = objTimetable.WorkTuesday;
      DBManager.dbHelper.PrepareParameter(ref workTuesdayPar);  
			command.Parameters.Add(workTuesdayPar);

			DbParameter workWensdayPar = command.CreateParameter();
      workWensdayPar.ParameterName = "p6_WorkWensday";
      workWensdayPar.DbType = System.Data.DbType.Int32;
      workWensdayPar.Value = objTimetable.WorkWensday;
      DBManager.dbHelper.PrepareParameter(ref workWensdayPar);  
			command.Parameters.Add(workWensdayPar);

			DbParameter workThursdayPar = command.CreateParameter();
      workThursdayPar.ParameterName = "p7_WorkThursday";
      workThursdayPar.DbType = System.Data.DbType.Int32;
      workThursdayPar.Value = objTimetable.WorkThursday;
      DBManager.dbHelper.PrepareParameter(ref workThursdayPar);  
			command.Parameters.Add(workThursdayPar);

			DbParameter workFridayPar = command.CreateParameter();
      workFridayPar.ParameterName = "p8_WorkFriday";
      workFridayPar.DbType = System.Data.DbType.Int32;
      workFridayPar.Value = objTimetable.WorkFriday;
      DBManager.dbHelper.PrepareParameter(ref workFridayPar);  
			command.Parameters.Add(workFridayPar);

			DbParameter workSaturdayPar = command.CreateParameter();
      workSaturdayPar.ParameterName = "p9_WorkSaturday";
      workSaturdayPar.DbType = System.Data.DbType.Int32;
      workSaturdayPar.Value = objTimetable.WorkSaturday;
      DBManager.dbHelper.PrepareParameter(ref workSaturdayPar);  
			command.Parameters.Add(workSaturdayPar);

			DbParameter workSundayPar = command.CreateParameter();
      workSundayPar.ParameterName = "p10_WorkSunday";
      workSundayPar.DbType = System.Data.DbType.Int32;
      workSundayPar.Value = objTimetable.WorkSunday;
      DBManager.dbHelper.PrepareParameter(ref workSundayPar);  
			command.Parameters.Add(workSundayPar);

			DbParameter workHolidayPar = command.CreateParameter();
      workHolidayPar.ParameterName = "p11_WorkHoliday";
      workHolidayPar.DbType = System.Data.DbType.Int32;
      workHolidayPar.Value = objTimetable.WorkHoliday;
      DBManager.dbHelper.PrepareParameter(ref workHolidayPar);  
			command.Parameters.Add(workHolidayPar);

			DbParameter calendarIdPar = command.CreateParameter();
      calendarIdPar.ParameterName = "p12_CalendarId";
      calendarIdPar.DbType = System.Data.DbType.Int32;
      calendarIdPar.Value = objTimetable.CalendarId;
      DBManager.dbHelper.PrepareParameter(ref calendarIdPar);  
			command.Parameters.Add(calendarIdPar);

			DbParameter showSaldoTextPar = command.CreateParameter();
      showSaldoTextPar.ParameterName = "p13_ShowSaldoText";
      showSaldoTextPar.DbType = DBManager.DbBoolType;
      showSaldoTextPar.Value = objTimetable.ShowSaldoText;
      DBManager.dbHelper.PrepareParameter(ref showSaldoTextPar);  
			command.Parameters.Add(showSaldoTextPar);

			DbParameter showSumTextPar = command.CreateParameter();
      showSumTextPar.ParameterName = "p14_ShowSumText";
      showSumTextPar.DbType = DBManager.DbBoolType;
      showSumTextPar.Value = objTimetable.ShowSumText;
      DBManager.dbHelper.PrepareParameter(ref showSumTextPar);  
			command.Parameters.Add(showSumTextPar);

			DbParameter showEventTextPar = command.CreateParameter();
      showEventTextPar.ParameterName = "p15_ShowEventText";
      showEventTextPar.DbType = DBManager.DbBoolType;
      showEventTextPar.Value = objTimetable.ShowEventText;
      DBManager.dbHelper.PrepareParameter(ref showEventTextPar);  
			command.Parameters.Add(showEventTextPar);

			DbParameter isMultiDayPar = command.CreateParameter();
      isMultiDayPar.ParameterName = "p16_isMultiDay";
      isMultiDayPar.DbType = DBManager.DbBoolType;
      isMultiDayPar.Value = objTimetable.isMultiDay;
      DBManager.dbHelper.PrepareParameter(ref isMultiDayPar);  
			command.Parameters.Add(isMultiDayPar);

			DbParameter noWOStatIdPar = command.CreateParameter();
      noWOStatIdPar.ParameterName = "p17_NoWOStatId";
      noWOStatIdPar.DbType = System.Data.DbType.Int32;
      noWOStatIdPar.Value = objTimetable.NoWOStatId;
      DBManager.dbHelper.PrepareParameter(ref noWOStatIdPar);  
			command.Parameters.Add(noWOStatIdPar);

			DbParameter wo0IgnoreHdPar = command.CreateParameter();
      wo0IgnoreHdPar.ParameterName = "p18_Wo0IgnoreHd";
      wo0IgnoreHdPar.DbType = DBManager.DbBoolType;
      wo0IgnoreHdPar.Value = objTimetable.Wo0IgnoreHd;
      DBManager.dbHelper.PrepareParameter(ref wo0IgnoreHdPar);  
			command.Parameters.Add(wo0IgnoreHdPar);

			DbParameter averageWorkObligationPar = command.CreateParameter();
      averageWorkObligationPar.ParameterName = "p19_AverageWorkObligation";
      averageWorkObligationPar.DbType = System.Data.DbType.Int32;
      averageWorkObligationPar.Value = objTimetable.AverageWorkObligation;
      DBManager.dbHelper.PrepareParameter(ref averageWorkObligationPar);  
			command.Parameters.Add(averageWorkObligationPar);

			DbParameter coutLeaveByHoursPar = command.CreateParameter();
      coutLeaveByHoursPar.ParameterName = "p20_CoutLeaveByHours";
      coutLeaveByHoursPar.DbType = DBManager.DbBoolType;
      coutLeaveByHoursPar.Value = objTimetable.CoutLeaveByHours;
      DBManager.dbHelper.PrepareParameter(ref coutLeaveByHoursPar);  
			command.Parameters.Add(coutLeaveByHoursPar);

			DbParameter lunchCountModePar = command.CreateParameter();
      lunchCountModePar.ParameterName = "p21_LunchCountMode";
      lunchCountModePar.DbType = System.Data.DbType.Int32;
      // The enum value itself is assigned with DbType Int32. The provider converts it to its
      // underlying number, which MapFromReader casts back when reading.
      lunchCountModePar.Value = objTimetable.LunchCountMode;
      DBManager.dbHelper.PrepareParameter(ref lunchCountModePar);  
			command.Parameters.Add(lunchCountModePar);

			DbParameter driveCountModePar = command.CreateParameter();
      driveCountModePar.ParameterName = "p22_DriveCountMode";
      driveCountModePar.DbType = System.Data.DbType.Int32;
      driveCountModePar.Value = objTimetable.DriveCountMode;
      DBManager.dbHelper.PrepareParameter(ref driveCountModePar);  
			command.Parameters.Add(driveCountModePar);

			DbParameter shiftPlanningPar = command.CreateParameter();
      shiftPlanningPar.ParameterName = "p23_ShiftPlanning";
      shiftPlanningPar.DbType = DBManager.DbBoolType;
      shiftPlanningPar.Value = objTimetable.ShiftPlanning;
      DBManager.dbHelper.PrepareParameter(ref shiftPlanningPar);  
			command.Parameters.Add(shiftPlanningPar);

			DbParameter isLunchTimetablePar = command.CreateParameter();
      isLunchTimetablePar.ParameterName = "p24_isLunchTimetable";
      isLunchTimetablePar.DbType = DBManager.DbBoolType;
      isLunchTimetablePar.Value = objTimetable.isLunchTimetable;
      DBManager.dbHelper.PrepareParameter(ref isLunchTimetablePar);  
			command.Parameters.Add(isLunchTimetablePar);

			DbParameter isReservationTimetablePar = command.CreateParameter();
      isReservationTimetablePar.ParameterName = "p25_isReservationTimetable";
      isReservationTimetablePar.DbType = DBManager.DbBoolType;
      isReservationTimetablePar.Value = objTimetable.isReservationTimetable;
      DBManager.dbHelper.PrepareParameter(ref isReservationTimetablePar);  
			command.Parameters.Add(isReservationTimetablePar);

			DbParameter timetableTypePar = command.CreateParameter();
      timetableTypePar.ParameterName = "p26_Type";
      timetableTypePar.DbType = System.Data.DbType.Int32;
      timetableTypePar.Value = objTimetable.Type;
      DBManager.dbHelper.PrepareParameter(ref timetableTypePar);  
			command.Parameters.Add(timetableTypePar);

			DbParameter showHourFundTextPar = command.CreateParameter();
      showHourFundTextPar.ParameterName = "p27_ShowHourFundText";
      showHourFundTextPar.DbType = DBManager.DbBoolType;
      showHourFundTextPar.Value = objTimetable.ShowHourFundText;
      DBManager.dbHelper.PrepareParameter(ref showHourFundTextPar);  
			command.Parameters.Add(showHourFundTextPar);

			DbParameter lcdLinesContentIdPar = command.CreateParameter();
      lcdLinesContentIdPar.ParameterName = "p28_LcdLinesContentId";
      lcdLinesContentIdPar.DbType = System.Data.DbType.Int32;
      // A key of zero or below is stored as NULL instead of as the number. For example, 0 writes
      // NULL and 7 writes 7. Reading NULL back leaves the property at its default.
      if(objTimetable.LcdLinesContentId > 0)
       lcdLinesContentIdPar.Value = objTimetable.LcdLinesContentId;
			else
       lcdLinesContentIdPar.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref lcdLinesContentIdPar);  
			command.Parameters.Add(lcdLinesContentIdPar);

			DbParameter codePar = command.CreateParameter();
      codePar.ParameterName = "p29_Code";
      codePar.DbType = System.Data.DbType.String;
      if(objTimetable.Code != null)
       codePar.Value = objTimetable.Code;
			else
       codePar.Value = DBNull.Value;
      DBManager.dbHelper.PrepareParameter(ref codePar);  
			command.Parameters.Add(codePar);

			DbParameter colorPar = command.CreateParameter();
      colorPar.ParameterName = "p30_Color";
      colorPar.DbType = System.Data.DbType.Int32;
      colorPar.Value = objTimetable.Color;
      DBManager.dbHelper.PrepareParameter(ref colorPar);  
			command.Parameters.Add(colorPar);

			DbParameter comparativeTimetableIdPar = command.CreateParameter();
      comparativeTimetableIdPar.ParameterName = "p31_ComparativeTimetableId";
      comparativeTimetableIdPar.DbType = System.Data.DbType.Int32;
      // Bound as given, including 0 or negative values, with none of the NULL substitution used
      // for LcdLinesContentId.
      comparativeTimetableIdPar.Value = objTimetable.ComparativeTimetableId;
      DBManager.dbHelper.PrepareParameter(ref comparativeTimetableIdPar);  
			command.Parameters.Add(comparativeTimetableIdPar);

			DbParameter accessWhenNotReservedPar = command.CreateParameter();
      accessWhenNotReservedPar.ParameterName = "p32_AccessWhenNotReserved";
      accessWhenNotReservedPar.DbType = DBManager.DbBoolType;
      accessWhenNotReservedPar.Value = objTimetable.AccessWhenNotReserved;
      DBManager.dbHelper.PrepareParameter(ref accessWhenNotReservedPar);  
			command.Parameters.Add(accessWhenNotReservedPar);

			DbParameter dateValidFromPar = command.CreateParameter();
      dateValidFromPar.ParameterName = "p33_DateValidFrom";
      // The date is sent as is, with no NULL substitution. An unset DateTime is written as its
      // default value.
      dateValidFromPar.DbType = DBManager.DbDateType;
      dateValidFromPar.Value = objTimetable.DateValidFrom; 
      DBManager.dbHelper.PrepareParameter(ref dateValidFromPar);  
			command.Parameters.Add(dateValidFromPar);

			DbParameter dateValidToPar = command.CreateParameter();
      dateValidToPar.ParameterName = "p34_DateValidTo";
      dateValidToPar.DbType = DBManager.DbDateType;
      dateValidToPar.Value = objTimetable.DateValidTo; 
      DBManager.dbHelper.PrepareParameter(ref dateValidToPar);  
			command.Parameters.Add(dateValidToPar);

			DbParameter restBetweenConsecutiveWorkPar = command.CreateParameter();
      // The placeholder name is p35_RestBetweenConsecutiveWork, which is shorter than the property
      // name. The insert and update fragments must use this exact spelling to bind it.
      restBetweenConsecutiveWorkPar.ParameterName = "p35_RestBetweenConsecutiveWork";
      restBetweenConsecutiveWorkPar.DbType = System.Data.DbType.Int32;
      restBetweenConsecutiveWorkPar.Value = objTimetable.RestBetweenConsecutiveWorkDays;
      DBManager.dbHelper.PrepareParameter(ref restBetweenConsecutiveWorkPar);  
			command.Parameters.Add(restBetweenConsecutiveWorkPar);

			// Last of the 36 parameters. A new Timetable field would need a parameter here, a
			// column in SelectProperties and an ordinal in MapFromReader, all kept in the same
			// order.
			DbParameter ignoreWeekendsPar = command.CreateParameter();
      ignoreWeekendsPar.ParameterName = "p36_IgnoreWeekends";
      ignoreWeekendsPar.DbType = DBManager.DbBoolType;
      ignoreWeekendsPar.Value = objTimetable.IgnoreWeekends;
      DBManager.dbHelper.PrepareParameter(ref ignoreWeekendsPar);  
			command.Parameters.Add(ignoreWeekendsPar);


		}
	}
}
