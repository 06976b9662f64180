/*
 * Maps AutomaticReport objects to and from one database table through plain ADO.NET commands built
 * by DBManager.dbHelper. SetSQLs must run first: every database method builds its SQL text by
 * joining the static column lists, key clause and table name it stores. Writes go through
 * AddParameters, which binds the twenty-one non-key fields as p1_…p21_ parameters. Reads go
 * through MapFromReader, which reads result columns by position. So the column order in
 * SelectProperties, the placeholders in InsertProperties and UpdateProperties, and the ordinals in
 * MapFromReader all have to agree.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;
namespace Fentevo.DomainMaps
{
/// <summary>
/// Provides functions to map Fentevo.Domain.AutomaticReport persistent fields with DataBase.
/// </summary>
public class AutomaticReportMap
{
	#region Variables
	/// <summary>
	/// The SQL fragments below are shared by every caller in the process and start empty. Until
	/// SetSQLs fills them, the generated statements lack their column lists and table name.
	/// </summary>
	protected static string InsertProperties = string.Empty;
	public static string SelectProperties { get; private set; } = string.Empty;
	protected static string UpdateProperties	= string.Empty;
	/// <summary>
	/// Expected to reference the par_Id parameter. Update, Select and Delete bind only that
	/// parameter for the key, so it is the only name this clause can use.
	/// </summary>
	protected static string PrimaryKeyWhereClause = string.Empty;
	protected static string TableName = string.Empty;
	#endregion
	#region Constructors
	#endregion
	#region Methods
	/// <summary>
	/// Replaces all five fragments at once. A later call changes the SQL for every subsequent
	/// operation, because nothing is cached per command.
	/// </summary>
	public static void SetSQLs( string insert, string select, string update, string primaryKeyWhereClause, string tableName )
	{
		InsertProperties = insert;
		SelectProperties = select;
		UpdateProperties = update;
		PrimaryKeyWhereClause = primaryKeyWhereClause;
		TableName = tableName;
	}
	/// <summary>
	/// Prefixes every column with the alias by rewriting each ", " separator. For example,
	/// SelectProperties "Id, Deleted, Title" with alias "a" gives "a.Id, a.Deleted, a.Title".
	/// Columns separated any other way keep no prefix, except the first.
	/// </summary>
	public static string SelectPropertiesWithAlias( string alias )
	{
		string sql = alias + "." + SelectProperties.Replace( ", ", ", " + alias + "." );
		return sql;
	}
	#endregion
	#region Database Methods
	/// <summary>
	/// InsertProperties must supply the column list and VALUES part with placeholders p1_ to p21_.
	/// Id is not bound, so the database provides it, and ExecuteInsert returns it as an int.
	/// </summary>
	public static int Insert( AutomaticReport objAutomaticReport )
	{
		string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;
			AutomaticReportMap.AddParameters( command, objAutomaticReport );
			// The new key is written back onto the passed object, so the caller's instance is
			// updated as well as receiving the return value.
			objAutomaticReport.Id = DBManager.dbHelper.ExecuteInsert( command, typeof( AutomaticReport ) );
		}
		return objAutomaticReport.Id;
	}
	/// <summary>
	/// Overwrites all twenty-one mapped fields of the row whose key equals the object's Id. It
	/// returns the affected row count, so 0 means no row had that Id.
	/// </summary>
	public static int Update( AutomaticReport objAutomaticReport )
	{
		string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties +
				 PrimaryKeyWhereClause;

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;
			
			// par_Id is added before the field parameters. The SET list then uses the p-prefixed
			// names and the key clause uses par_Id.
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = objAutomaticReport.Id;
			command.Parameters.Add( parameter );
			AutomaticReportMap.AddParameters( command, objAutomaticReport );
			
			return command.ExecuteNonQuery();
		}
	}
	/// <summary>
	/// Fetches one row by key and returns null when no row matches, rather than an empty object.
	/// </summary>
	public static AutomaticReport Select( int id )
	{
		string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
				 PrimaryKeyWhereClause;

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;
			
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = id;
			command.Parameters.Add( parameter );
			
			// This default instance is replaced by MapFromReader on a hit and discarded on a miss.
			// It never reaches the caller.
			AutomaticReport objAutomaticReport = new AutomaticReport();
			// SingleRow tells the provider that at most one row is needed, which suits a lookup by
			// primary key.
			using ( DbDataReader dbReader = command.ExecuteReader( CommandBehavior.SingleRow ) )
			{
				if ( dbReader.HasRows && dbReader.Read() )
				{
					objAutomaticReport = MapFromReader( dbReader );
				}
				else
				{
					return null;
				}
			}
			return objAutomaticReport;
		}
	}
	/// <summary>
	/// A call with only the flag binds to this overload, because C# prefers the candidate with no
	/// omitted optional arguments. It forwards explicit nulls, so no extra filter or parameters are
	/// applied.
	/// </summary>
	public static List<AutomaticReport> SelectAll( bool includeDeleted )
	{
		return SelectAll( includeDeleted, null, null );
	}
	/// <summary>
	/// cacheWhereClause, when given, is appended verbatim and must carry its own WHERE keyword. Its
	/// placeholders are bound from dbParams.
	/// </summary>
	public static List<AutomaticReport> SelectAll( bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null )
	{
		string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

		if ( cacheWhereClause != null )
		{
			// A whitespace-only clause is still appended here. Later it is treated as empty, so "
			// where" is added after it.
			sql += " " + cacheWhereClause;
		}

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			// Example with includeDeleted false and no clause: the text becomes "SELECT <columns>
			// FROM <table> where Deleted=" followed by DbParamChar and "deleted". The bound value
			// is false.
			if(!includeDeleted)
			{
				// Joined with "and" to a given cacheWhereClause, which holds the WHERE.
				// Deleted rows are filtered out only when includeDeleted is false.
				string and = (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
				sql += and;
				DbParameter parameter = command.CreateParameter();
				parameter.ParameterName = "deleted";
				parameter.DbType = DbType.Boolean;
				parameter.Value = false;
				DBManager.dbHelper.PrepareParameter( ref parameter );
				command.Parameters.Add( parameter );
			}
			// The caller's parameters are added after the deleted parameter. A caller parameter
			// also named "deleted" would give the command two parameters with that name.
			if ( dbParams != null && dbParams.Count > 0 )
			{
				foreach ( DbMapParameter dbParam in dbParams )
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = dbParam.Name;
					parameter.DbType = dbParam.ParamType;
					parameter.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter( ref parameter );
					command.Parameters.Add( parameter );
				}
			}
			
			// The text is assigned only after the deleted filter may have been appended, so the
			// command runs the complete statement.
			command.CommandText = sql;
		
			List<AutomaticReport> list = new List<AutomaticReport>();
			using ( DbDataReader dbReader = command.ExecuteReader() )
			{
				// Loops until Read returns false. Every row is mapped by position, so
				// SelectProperties must list columns in the order MapFromReader expects.
				while ( dbReader.HasRows && dbReader.Read() )
				{
					list.Add( MapFromReader( dbReader ) );
				}
			}
			return list;
		}
	}
	/// <summary>
	/// Passes limit 0 and offset 0. What those values mean is decided by AddOffsetLimitClauses.
	/// </summary>
	public static List<AutomaticReport> SelectAllWhere( string sqlWhere, List<DbMapParameter> dbParams )
	{
		return SlicedSelectAllWhere( sqlWhere, dbParams, 0, 0 );
	}
	/// <summary>
	/// sqlWhere goes through PrepareWhereClause and is appended after the table name. The paging
	/// clause is then added to the whole statement, so it comes after any WHERE or ORDER BY the
	/// caller wrote.
	/// </summary>
	public static List<AutomaticReport> SlicedSelectAllWhere( string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset )
	{		
		sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );		

		string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		sql = DBManager.dbHelper.AddOffsetLimitClauses( sql, limit, offset );

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;

			// Each DbMapParameter becomes a provider parameter with its name, type and value, and
			// PrepareParameter runs on it before it is added.
			if ( dbParams != null && dbParams.Count > 0 )
			{
				foreach ( DbMapParameter dbParam in dbParams )
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = dbParam.Name;
					parameter.DbType = dbParam.ParamType;
					parameter.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter( ref parameter );
					command.Parameters.Add( parameter );
				}
			}

			List<AutomaticReport> list = new List<AutomaticReport>();
			using ( DbDataReader dbReader = command.ExecuteReader() )
			{
				while ( dbReader.HasRows && dbReader.Read() )
				{
					list.Add( MapFromReader( dbReader ) );
				}
			}
			return list;
		}
	}
	/// <summary>
	/// Runs a caller-written statement instead of one built from the stored fragments. Its result
	/// columns must still come in the ordinal order read by MapFromReader.
	/// </summary>
	public static List<AutomaticReport> SelectAllCustom( string sql, List<DbMapParameter> dbParams )
	{
		return SlicedSelectAllCustom( sql, dbParams, 0, 0 );
	}
	public static List<AutomaticReport> SlicedSelectAllCustom( string sql, List<DbMapParameter> dbParams, int limit, int offset )
	{
		// The whole statement, not just a WHERE part, is passed through PrepareWhereClause before
		// the paging clause is added.
		sql = DBManager.dbHelper.PrepareWhereClause( sql );		
		sql = DBManager.dbHelper.AddOffsetLimitClauses( sql, limit, offset );
		
		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;

			if ( dbParams != null && dbParams.Count > 0 )
			{
				foreach ( DbMapParameter dbParam in dbParams ) 
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = dbParam.Name;
					parameter.DbType = dbParam.ParamType;
					parameter.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter( ref parameter );
					command.Parameters.Add( parameter );
				}
			}			

			List<AutomaticReport> list = new List<AutomaticReport>();
			using ( DbDataReader dbReader = command.ExecuteReader() )
			{
				while ( dbReader.HasRows && dbReader.Read() )
				{
					list.Add( MapFromReader( dbReader ) );
				}
			}
			return list;
		}
	}
	/// <summary>
	/// Requests limit 1 and offset 0 and returns the first mapped row, or null when nothing
	/// matches. If sqlWhere has no ORDER BY, which row comes first is up to the database.
	/// </summary>
	public static AutomaticReport? SelectOneWhere( string sqlWhere, List<DbMapParameter> dbParams )
	{
		List<AutomaticReport> list = SlicedSelectAllWhere( sqlWhere, dbParams, 1, 0 );

		if ( list != null && list.Count > 0 )
		{
			return list[ 0 ];
		}

		return null;
	}
	/// <summary>
	/// Uses the same WHERE handling as SlicedSelectAllWhere but no paging, so the count covers
	/// every matching row.
	/// </summary>
	public static int Count( string sqlWhere, List<DbMapParameter> dbParams )
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );

		// Unlike SelectAll, nothing here filters on Deleted. Soft-deleted rows are counted unless
		// sqlWhere excludes them.
		string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;

			if ( dbParams != null && dbParams.Count > 0 )
			{
				foreach ( DbMapParameter dbParam in dbParams )
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = dbParam.Name;
					parameter.DbType = dbParam.ParamType;
					parameter.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter( ref parameter );
					command.Parameters.Add( parameter );
				}
			}

			// Convert.ToInt32 accepts the scalar whether the provider returns count(*) as int,
			// long or decimal. It throws if the value exceeds the int range.
			int count = Convert.ToInt32( command.ExecuteScalar() );

			return count;
		}
	}
	/// <summary>
	/// Physically removes the row with the object's Id, as opposed to setting the Deleted flag. It
	/// returns the number of rows removed.
	/// </summary>
	public static int Delete( AutomaticReport objAutomaticReport )
	{
		string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;
			
			DbParameter parameter = command.CreateParameter();
			parameter.DbType = DbType.Int32;
			parameter.ParameterName = "par_Id";
			parameter.Value = objAutomaticReport.Id;
			command.Parameters.Add( parameter );
			
			return command.ExecuteNonQuery();
		}
	}
	/// <summary>
	/// Removes every row matched by sqlWhere. A where clause that PrepareWhereClause leaves empty
	/// would give an unfiltered DELETE on the whole table.
	/// </summary>
	public static int DeleteAllWhere( string sqlWhere, List<DbMapParameter> dbParams )
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );

		string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

		using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
		{
			command.CommandText = sql;

			if ( dbParams != null && dbParams.Count > 0 )
			{
				foreach ( DbMapParameter dbParam in dbParams )
				{
					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = dbParam.Name;
					parameter.DbType = dbParam.ParamType;
					parameter.Value = dbParam.Value;
					DBManager.dbHelper.PrepareParameter( ref parameter );
					command.Parameters.Add( parameter );
				}
			}

			int result = Convert.ToInt32( command.ExecuteNonQuery() );

			return result;
		}
	}
	/// <summary>
	/// Reads the reader's current row by column position 0 to 21. Each NULL column is skipped, so
	/// that property keeps whatever value a new AutomaticReport starts with.
	/// </summary>
	public static AutomaticReport MapFromReader( DbDataReader dbReader )
	{
		AutomaticReport objAutomaticReport = new AutomaticReport();

		if(!dbReader.IsDBNull(0))
			objAutomaticReport.Id = dbReader.GetInt32(0);
		// Boolean columns are read with GetValue plus Convert.ToBoolean. This accepts a native
		// boolean as well as a numeric 0 or 1 column.
		if(!dbReader.IsDBNull(1))
			objAutomaticReport.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
		if(!dbReader.IsDBNull(2))
			objAutomaticReport.Title = dbReader.GetString(2);
		if(!dbReader.IsDBNull(3))
			objAutomaticReport.AdminRecipients = dbReader.GetString(3);
		if(!dbReader.IsDBNull(4))
			objAutomaticReport.UserRecipients = dbReader.GetString(4);
		// Enum fields are stored as integers and cast back without range checks, so an unknown
		// number becomes an unnamed enum value.
		if(!dbReader.IsDBNull(5))
			objAutomaticReport.TriggerPeriod = (PeriodModes)dbReader.GetInt32(5);
		if(!dbReader.IsDBNull(6))
			objAutomaticReport.ScheduleDate = dbReader.GetDateTime(6);
		if(!dbReader.IsDBNull(7))
			objAutomaticReport.ScheduleDay = dbReader.GetInt32(7);
		if(!dbReader.IsDBNull(8))
			objAutomaticReport.ReportType = (ReportTypes)dbReader.GetInt32(8);
		if(!dbReader.IsDBNull(9))
			objAutomaticReport.ReportId = dbReader.GetInt32(9);
		if(!dbReader.IsDBNull(10))
			objAutomaticReport.ReportStartDate = (ReportStartDateMode)dbReader.GetInt32(10);
		if(!dbReader.IsDBNull(11))
			objAutomaticReport.StartDateCorrector = dbReader.GetInt32(11);
		if(!dbReader.IsDBNull(12))
			objAutomaticReport.ReportPeriodLength = dbReader.GetInt32(12);
		if(!dbReader.IsDBNull(13))
			objAutomaticReport.CheckRecipientsPermissions = Convert.ToBoolean(dbReader.GetValue(13));
		if(!dbReader.IsDBNull(14))
			objAutomaticReport.UserListId = dbReader.GetInt32(14);
		if(!dbReader.IsDBNull(15))
			objAutomaticReport.ReportDefinition = dbReader.GetString(15);
		if(!dbReader.IsDBNull(16))
			objAutomaticReport.LastGenerated = dbReader.GetDateTime(16);
		if(!dbReader.IsDBNull(17))
			objAutomaticReport.ReportTimeSchedule = dbReader.GetInt32(17);
		if(!dbReader.IsDBNull(18))
			objAutomaticReport.StartMonthCorrector = dbReader.GetInt32(18);
		if(!dbReader.IsDBNull(19))
			objAutomaticReport.StartWeekCorrector = dbReader.GetInt32(19);
		if(!dbReader.IsDBNull(20))
			objAutomaticReport.IsActive = Convert.ToBoolean(dbReader.GetValue(20));
		if(!dbReader.IsDBNull(21))
			objAutomaticReport.ReportValues = dbReader.GetString(21);
		
		return objAutomaticReport;
	}
	/// <summary>
	/// Binds the twenty-one non-key fields in a fixed order under the names p1_Deleted to
	/// p21_ReportValues. Insert and Update rely on these exact names in their stored fragments.
	/// </summary>
	public static void AddParameters( FentevoCommand command, AutomaticReport objAutomaticReport )
	{
		DbParameter parameter = command.CreateParameter();
		parameter.ParameterName = "p1_Deleted";
		// DbBoolType and DbDateType come from DBManager rather than fixed DbType values, so the
		// boolean and date types depend on its configuration.
		parameter.DbType = DBManager.DbBoolType;
		parameter.Value = objAutomaticReport.Deleted;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p2_Title";
		parameter.DbType = DbType.String;
		// String properties that are null are sent as DBNull.Value. Passing a raw null would leave
		// the parameter without a database NULL value.
		if ( objAutomaticReport.Title != null )
		{
			parameter.Value = objAutomaticReport.Title;
		}
		else
		{
			parameter.Value = DBNull.Value;
		}
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p3_AdminRecipients";
		parameter.DbType = DbType.String;
		if ( objAutomaticReport.AdminRecipients != null )
		{
			parameter.Value = objAutomaticReport.AdminRecipients;
		}
		else
		{
			parameter.Value = DBNull.Value;
		}
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p4_UserRecipients";
		parameter.DbType = DbType.String;
		if ( objAutomaticReport.UserRecipients != null )
		{
			parameter.Value = objAutomaticReport.UserRecipients;
		}
		else
		{
			parameter.Value = DBNull.Value;
		}
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p5_TriggerPeriod";
		parameter.DbType = DbType.Int32;
		// The enum is assigned as its boxed value under DbType.Int32. The provider converts it to
		// the stored integer that MapFromReader casts back.
		parameter.Value = objAutomaticReport.TriggerPeriod;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p6_ScheduleDate";
		parameter.DbType = DBManager.DbDateType;
		// Dates are sent as they are, with no null check, unlike the string fields above.
		parameter.Value = objAutomaticReport.ScheduleDate;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p7_ScheduleDay";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.ScheduleDay;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p8_ReportType";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.ReportType;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p9_ReportId";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.ReportId;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p10_ReportStartDate";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.ReportStartDate;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p11_StartDateCorrector";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.StartDateCorrector;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p12_ReportPeriodLength";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.ReportPeriodLength;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p13_CheckRecipientsPermissions";
		parameter.DbType = DBManager.DbBoolType;
		parameter.Value = objAutomaticReport.CheckRecipientsPermissions;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p14_UserListId";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.UserListId;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p15_ReportDefinition";
		parameter.DbType = DbType.String;
		if ( objAutomaticReport.ReportDefinition != null )
		{
			parameter.Value = objAutomaticReport.ReportDefinition;
		}
		else
		{
			parameter.Value = DBNull.Value;
		}
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p16_LastGenerated";
		parameter.DbType = DBManager.DbDateType;
		parameter.Value = objAutomaticReport.LastGenerated;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p17_ReportTimeSchedule";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.ReportTimeSchedule;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p18_StartMonthCorrector";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.StartMonthCorrector;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p19_StartWeekCorrector";
		parameter.DbType = DbType.Int32;
		parameter.Value = objAutomaticReport.StartWeekCorrector;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p20_IsActive";
		parameter.DbType = DBManager.DbBoolType;
		parameter.Value = objAutomaticReport.IsActive;
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );

		parameter = command.CreateParameter();
		parameter.ParameterName = "p21_ReportValues";
		parameter.DbType = DbType.String;
		// The last parameter is p21. Adding a column means extending this list, the stored SQL
		// fragments and the ordinals in MapFromReader together.
		if ( objAutomaticReport.ReportValues != null )
		{
			parameter.Value = objAutomaticReport.ReportValues;
		}
		else
		{
			parameter.Value = DBNull.Value;
		}
		DBManager.dbHelper.PrepareParameter( ref parameter );
		command.Parameters.Add( parameter );
	}
	#endregion
}
}
