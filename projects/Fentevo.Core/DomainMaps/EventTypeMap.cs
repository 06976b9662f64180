/*
 * Maps EventType objects to rows of one database table and back, through static insert, update,
 * select, count and delete methods. Every statement is assembled from five static strings that
 * SetSQLs stores, so SetSQLs has to run before any other member; until then the fragments are
 * empty and the statements are malformed. Each method creates a FentevoCommand from
 * DBManager.dbHelper and binds named parameters. Rows are read through MapFromReader, which reads
 * columns by ETColumns ordinal. Writes go through AddParameters, which binds every non-key field
 * under fixed names that the stored insert and update fragments must use.
 */
using Fentevo.DAL;
using Fentevo.Domain;
using System.Data;
using System.Data.Common;
using Fentevo.DomainMapper;
namespace Fentevo.DomainMaps
{
public class EventTypeMap
{

	/// <summary>
	/// Column list used by every SELECT here. MapFromReader reads by ETColumns ordinal, so the
	/// columns must appear in that enum's order. Only SetSQLs can change it.
	/// </summary>
	public static string SelectProperties {get; private set;} = string.Empty;
	/// <summary>
	/// Appended directly after the quoted table name, so it has to carry its own leading space, the
	/// column list and the values part that uses the parameters p1_Deleted through
	/// p15_ShowInMonitor.
	/// </summary>
	protected static string InsertProperties = string.Empty;
	/// <summary>
	/// SET list for Update. It must refer to the same parameter names that AddParameters creates.
	/// </summary>
	protected static string UpdateProperties = string.Empty;
	/// <summary>
	/// Appended with no separator to the DELETE, SELECT and UPDATE statements, so it needs its own
	/// leading space and has to use the par_Id parameter those methods bind.
	/// </summary>
	protected static string PrimaryKeyWhereClause = string.Empty;
	/// <summary>
	/// Table name, wrapped on both sides in DBManager.IQC whenever a statement is built.
	/// </summary>
	protected static string TableName = string.Empty;

	/// <summary>
	/// Stores all five fragments at once. The fields are static and shared, so a later call
	/// replaces them for every caller.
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
	/// Prefixes every column with the alias by putting the alias at the start and after each ", "
	/// separator. For example, alias e and "Id, Deleted, Name" give "e.Id, e.Deleted, e.Name". A
	/// comma not followed by a space gets no prefix.
	/// </summary>
	public static string SelectPropertiesWithAlias(string alias)
	{
		string propertiesWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		return propertiesWithAlias;
	}

	/// <summary>
	/// Runs the insert, writes the key returned by ExecuteInsert back into the passed object and
	/// returns that same key, so the argument is changed as a side effect.
	/// </summary>
	public static int Insert(EventType objEventType)
	{
		string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			AddParameters(command, objEventType);
			objEventType.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(EventType));
		}
		return objEventType.Id;
	}

	/// <summary>
	/// Binds par_Id for the key, then the fifteen field parameters from AddParameters. It returns
	/// the affected row count, which is 0 when no row has that Id.
	/// </summary>
	public static int Update(EventType objEventType)
	{
		string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			DbParameter par = command.CreateParameter();
			par.DbType = DbType.Int32;
			par.ParameterName = "par_Id";
			par.Value = objEventType.Id;
			command.Parameters.Add(par);

			AddParameters(command, objEventType);
			return command.ExecuteNonQuery();
		}
	}

	/// <summary>
	/// Returns null when no row matches; otherwise the single row is mapped through MapFromReader.
	/// </summary>
	public static EventType? Select(int id)
	{
		string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			DbParameter par = command.CreateParameter();
			par.DbType = DbType.Int32;
			par.ParameterName = "par_Id";
			par.Value = id;
			command.Parameters.Add(par);
			EventType objEventType = new EventType();
			// SingleRow lets the provider stop after the first row, and the EventType created
			// above is discarded when a row is found. Returning null inside the using blocks still
			// disposes both the reader and the command.
			using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				if (dbReader.HasRows && dbReader.Read())
					objEventType = MapFromReader(dbReader);
				else
					return null;
			return objEventType;
		}
	}

	/// <summary>
	/// Metoda wykorzystywana przez cachowanie słowników.
	/// </summary>
	public static List<EventType> SelectAll(bool includeDeleted)
	{
		// Passes no extra clause and no parameters. The result is either every row or, when
		// includeDeleted is false, every row whose Deleted is false.
		return SelectAll(includeDeleted, null, null);
	}
	/// <summary>
	/// <para>Pobierz wszystkie rekordy z tablicy. W takim modelu nie ma sensu ograniczać rekordów więc system pobiera wszystkie dostępne</para>
	/// <para>Any cacheWhereClause must start with the string "where " and may end with " with UR" - table_id is Id</para>
	/// <para>Cache usage is dependent on full sets of records and those come from two flavours:</para>
	/// <para>1. tables inheriting from FentevoObjectTitle</para>
	/// <para>2. tables inheriting from FentevoObject</para>
	/// <para>First includes tables with partial direct sets of records. Second inludes tables with complete direct set of records.</para>
	/// <para>Possible filtering shall keep the whole set of records in first case for the FentevoObjectTitle descendants,</para>
	/// <para>and only optionally includes deleted in case of the tables with complete direct set of records in cache, inheriting from FentevoObject</para>
	/// </summary>
	public static List<EventType> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
	{
		// The cache clause is added verbatim after the table name, and any parameters it needs
		// come only from dbParams.
		string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
		if (cacheWhereClause != null) // dla tablic cachowanych pracuje z FentevoObjectTitle
			sql = sql + " " + cacheWhereClause;
		// Dodatkowo obsługuje where deleted filtr dla tablic cahcowanych i opartych o FentevoObject i FentevoObjectXML
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			// Binds deleted to false, so only rows not marked deleted are read. A cache clause
			// made only of whitespace is still appended but counts as absent here, so the filter
			// then opens with "where".
			if (!includeDeleted)
			{
				// This filter opens with "where", or with "and" after a cacheWhereClause, which
				// itself must start with "where ".
				sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
				DbParameter par = command.CreateParameter();
				par.ParameterName = "deleted";
				par.DbType = DbType.Boolean;
				par.Value = false;
				DBManager.dbHelper.PrepareParameter(ref par);
				command.Parameters.Add(par);
			}
			// Each DbMapParameter becomes a named parameter exactly as given, so its name must
			// match a placeholder in cacheWhereClause.
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter p in dbParams)
				{
					DbParameter par = command.CreateParameter();
					par.ParameterName = p.Name;
					par.DbType = p.ParamType;
					par.Value = p.Value;
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
			}
			// The text is set only after both optional filters have been appended to it.
			command.CommandText = sql;
			List<EventType> items = new List<EventType>();
			// An empty result gives an empty list rather than null.
			using (DbDataReader dbReader = command.ExecuteReader())
				while (dbReader.HasRows && dbReader.Read())
					items.Add(MapFromReader(dbReader));
			return items;
		}
	}
	/// <summary>
	/// Unsliced form of SlicedSelectAllWhere; the where text still passes through
	/// PrepareWhereClause.
	/// </summary>
	public static List<EventType> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
	}
	/// <summary>
	/// <para>Pobierz wszystkie rekordy z tablicy ale opcjonalnie je wytnij przez ustawienie parametrów offsetu oraz limitu zapytania</para>
	/// <para>Any sqlWhere must begin with "where x=y" clause  </para>
	/// <para>if LIMIT==0 it means maximum query results. If OFFSET==0 it means start from the beginning of the query data.</para>
	/// </summary>
	public static List<EventType> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
	{

		// The where text is prepared before the columns and the table are put in front of it. The
		// offset and limit clauses are then added to the complete statement.
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter p in dbParams)
				{
					DbParameter par = command.CreateParameter();
					par.ParameterName = p.Name;
					par.DbType = p.ParamType;
					par.Value = p.Value;
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
			}
			List<EventType> items = new List<EventType>();
			using (DbDataReader dbReader = command.ExecuteReader())
				while (dbReader.HasRows && dbReader.Read())
					items.Add(MapFromReader(dbReader));
			return items;
		}
	}
	/// <summary>
	/// Unsliced form of SlicedSelectAllCustom, using 0 for both limit and offset.
	/// </summary>
	public static List<EventType> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
	{
		return SlicedSelectAllCustom(sql, dbParams, 0, 0);
	}
	/// <summary>
	/// The caller supplies the whole statement, which still passes through PrepareWhereClause and
	/// AddOffsetLimitClauses. Its columns must come back in ETColumns order, because each row goes
	/// through MapFromReader.
	/// </summary>
	public static List<EventType> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
	{
		string s = sql;
		s = DBManager.dbHelper.PrepareWhereClause(s);
		s = DBManager.dbHelper.AddOffsetLimitClauses(s, limit, offset);
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = s;
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter p in dbParams)
				{
					DbParameter par = command.CreateParameter();
					par.ParameterName = p.Name;
					par.DbType = p.ParamType;
					par.Value = p.Value;
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
			}
			List<EventType> items = new List<EventType>();
			using (DbDataReader dbReader = command.ExecuteReader())
				while (dbReader.HasRows && dbReader.Read())
					items.Add(MapFromReader(dbReader));
			return items;
		}
	}
	/// <summary>
	/// Requests a one-row slice starting at offset 0 and returns that row, or null when nothing
	/// matches.
	/// </summary>
	public static EventType? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		List<EventType> items = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
		if (items != null && items.Count > 0)
		{
			return items[0];
		}
		return null;
	}

	/// <summary>
	/// Uses the same where preparation and parameter binding as the select methods but returns the
	/// scalar count converted to int, with no slicing.
	/// </summary>
	public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter p in dbParams)
				{
					DbParameter par = command.CreateParameter();
					par.ParameterName = p.Name;
					par.DbType = p.ParamType;
					par.Value = p.Value;
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
			}
			int count = Convert.ToInt32(command.ExecuteScalar());
			return count;
		}
	}
	/// <summary>
	/// Removes the row by primary key only; the other fields of the object are ignored. The row is
	/// physically deleted rather than having Deleted set, and the affected row count is returned.
	/// </summary>
	public static int Delete(EventType objEventType)
	{
		string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			DbParameter par = command.CreateParameter();
			par.DbType = DbType.Int32;
			par.ParameterName = "par_Id";
			par.Value = objEventType.Id;
			command.Parameters.Add(par);
			return command.ExecuteNonQuery();
		}
	}
	/// <summary>
	/// Deletes every row matching the prepared where text and returns how many rows were affected,
	/// which is 0 when nothing matches.
	/// </summary>
	public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
	{
		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
		string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +  " " + sqlWhere;
		using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
		{
			command.CommandText = sql;
			if (dbParams != null && dbParams.Count > 0)
			{
				foreach (DbMapParameter p in dbParams)
				{
					DbParameter par = command.CreateParameter();
					par.ParameterName = p.Name;
					par.DbType = p.ParamType;
					par.Value = p.Value;
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
			}
			int count = Convert.ToInt32(command.ExecuteNonQuery());
			return count;
		}
	}
	/// <summary>
	/// Builds a new EventType from the reader's current row. A NULL column leaves that property at
	/// the value a fresh EventType has. Flags are read through GetValue and Convert.ToBoolean, so a
	/// stored 0 or 1 maps to false or true, as a native boolean does.
	/// </summary>
	public static EventType MapFromReader(DbDataReader dbReader)
	{
		EventType objEventType = new EventType();
		if (!dbReader.IsDBNull((int)ETColumns.Id))
			objEventType.Id = dbReader.GetInt32((int)ETColumns.Id);
		if (!dbReader.IsDBNull((int)ETColumns.Deleted))
			objEventType.Deleted = Convert.ToBoolean(dbReader.GetValue((int)ETColumns.Deleted));
		if (!dbReader.IsDBNull((int)ETColumns.Name))
			objEventType.Name = dbReader.GetString((int)ETColumns.Name);
		if (!dbReader.IsDBNull((int)ETColumns.Code))
			objEventType.Code = dbReader.GetInt32((int)ETColumns.Code);
		if (!dbReader.IsDBNull((int)ETColumns.IsSelected))
			objEventType.IsSelected = Convert.ToBoolean(dbReader.GetValue((int)ETColumns.IsSelected));
		if (!dbReader.IsDBNull((int)ETColumns.ShowOnMap))
			objEventType.ShowOnMap = Convert.ToBoolean(dbReader.GetValue((int)ETColumns.ShowOnMap));
		if (!dbReader.IsDBNull((int)ETColumns.ShowNotification))
			objEventType.ShowNotification = Convert.ToBoolean(dbReader.GetValue((int)ETColumns.ShowNotification));
		if (!dbReader.IsDBNull((int)ETColumns.MacroId))
			objEventType.MacroId = dbReader.GetInt32((int)ETColumns.MacroId);
		if (!dbReader.IsDBNull((int)ETColumns.RecordLevel))
			objEventType.RecordLevel = dbReader.GetInt32((int)ETColumns.RecordLevel);
		if (!dbReader.IsDBNull((int)ETColumns.Sound))
			objEventType.Sound = dbReader.GetInt32((int)ETColumns.Sound);
		if (!dbReader.IsDBNull((int)ETColumns.TranslationKeyword))
			objEventType.TranslationKeyword = dbReader.GetString((int)ETColumns.TranslationKeyword);
		if (!dbReader.IsDBNull((int)ETColumns.Append))
			objEventType.Append = dbReader.GetString((int)ETColumns.Append);
		if (!dbReader.IsDBNull((int)ETColumns.FuncGroupId))
			objEventType.FuncGroupId = dbReader.GetInt32((int)ETColumns.FuncGroupId);
		if (!dbReader.IsDBNull((int)ETColumns.EmailRecipients))
			objEventType.EmailRecipients = dbReader.GetString((int)ETColumns.EmailRecipients);
		if (!dbReader.IsDBNull((int)ETColumns.IsTaEvent))
			objEventType.IsTaEvent = Convert.ToBoolean(dbReader.GetValue((int)ETColumns.IsTaEvent));
		if (!dbReader.IsDBNull((int)ETColumns.ShowInMonitor))
			objEventType.ShowInMonitor = Convert.ToBoolean(dbReader.GetValue((int)ETColumns.ShowInMonitor));
		return objEventType;
	}
	/// <summary>
	/// Adds the fifteen non-key fields in a fixed order, named p1_Deleted through
	/// p15_ShowInMonitor, and leaves the key to the caller. Flags use DBManager.DbBoolType, while
	/// the deleted filter in SelectAll uses DbType.Boolean. Each parameter passes through
	/// PrepareParameter before it is added to the command.
	/// </summary>
	public static void AddParameters(FentevoCommand command, EventType objEventType)
	{
		DbParameter par1 = command.CreateParameter();
		par1.ParameterName = "p1_Deleted";
		par1.DbType = DBManager.DbBoolType;
		par1.Value = objEventType.Deleted;
		DBManager.dbHelper.PrepareParameter(ref par1);
		command.Parameters.Add(par1);

		DbParameter par2 = command.CreateParameter();
		par2.ParameterName = "p2_Name";
		par2.DbType = DbType.String;
		// A null string is bound as DBNull.Value so the column is written as NULL.
		// TranslationKeyword, Append and EmailRecipients follow the same rule.
		if (objEventType.Name != null)
			par2.Value = objEventType.Name;
		else
			par2.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref par2);
		command.Parameters.Add(par2);

		DbParameter par3 = command.CreateParameter();
		par3.ParameterName = "p3_Code";
		par3.DbType = DbType.Int32;
		par3.Value = objEventType.Code;
		DBManager.dbHelper.PrepareParameter(ref par3);
		command.Parameters.Add(par3);

		DbParameter par4 = command.CreateParameter();
		par4.ParameterName = "p4_IsSelected";
		par4.DbType = DBManager.DbBoolType;
		par4.Value = objEventType.IsSelected;
		DBManager.dbHelper.PrepareParameter(ref par4);
		command.Parameters.Add(par4);

		DbParameter par5 = command.CreateParameter();
		par5.ParameterName = "p5_ShowOnMap";
		par5.DbType = DBManager.DbBoolType;
		par5.Value = objEventType.ShowOnMap;
		DBManager.dbHelper.PrepareParameter(ref par5);
		command.Parameters.Add(par5);

		DbParameter par6 = command.CreateParameter();
		par6.ParameterName = "p6_ShowNotification";
		par6.DbType = DBManager.DbBoolType;
		par6.Value = objEventType.ShowNotification;
		DBManager.dbHelper.PrepareParameter(ref par6);
		command.Parameters.Add(par6);

		DbParameter par7 = command.CreateParameter();
		par7.ParameterName = "p7_MacroId";
		par7.DbType = DbType.Int32;
		par7.Value = objEventType.MacroId;
		DBManager.dbHelper.PrepareParameter(ref par7);
		command.Parameters.Add(par7);

		DbParameter par8 = command.CreateParameter();
		par8.ParameterName = "p8_RecordLevel";
		par8.DbType = DbType.Int32;
		par8.Value = objEventType.RecordLevel;
		DBManager.dbHelper.PrepareParameter(ref par8);
		command.Parameters.Add(par8);

		DbParameter par9 = command.CreateParameter();
		par9.ParameterName = "p9_Sound";
		par9.DbType = DbType.Int32;
		par9.Value = objEventType.Sound;
		DBManager.dbHelper.PrepareParameter(ref par9);
		command.Parameters.Add(par9);

		DbParameter par10 = command.CreateParameter();
		par10.ParameterName = "p10_TranslationKeyword";
		par10.DbType = DbType.String;
		if (objEventType.TranslationKeyword != null)
			par10.Value = objEventType.TranslationKeyword;
		else
			par10.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref par10);
		command.Parameters.Add(par10);

		DbParameter par11 = command.CreateParameter();
		par11.ParameterName = "p11_Append";
		par11.DbType = DbType.String;
		if (objEventType.Append != null)
			par11.Value = objEventType.Append;
		else
			par11.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref par11);
		command.Parameters.Add(par11);

		DbParameter par12 = command.CreateParameter();
		par12.ParameterName = "p12_FuncGroupId";
		par12.DbType = DbType.Int32;
		par12.Value = objEventType.FuncGroupId;
		DBManager.dbHelper.PrepareParameter(ref par12);
		command.Parameters.Add(par12);

		DbParameter par13 = command.CreateParameter();
		par13.ParameterName = "p13_EmailRecipients";
		par13.DbType = DbType.String;
		if (objEventType.EmailRecipients != null)
			par13.Value = objEventType.EmailRecipients;
		else
			par13.Value = DBNull.Value;
		DBManager.dbHelper.PrepareParameter(ref par13);
		command.Parameters.Add(par13);

		DbParameter par14 = command.CreateParameter();
		par14.ParameterName = "p14_IsTaEvent";
		par14.DbType = DBManager.DbBoolType;
		par14.Value = objEventType.IsTaEvent;
		DBManager.dbHelper.PrepareParameter(ref par14);
		command.Parameters.Add(par14);

		DbParameter par15 = command.CreateParameter();
		par15.ParameterName = "p15_ShowInMonitor";
		par15.DbType = DBManager.DbBoolType;
		par15.Value = objEventType.ShowInMonitor;
		DBManager.dbHelper.PrepareParameter(ref par15);
		command.Parameters.Add(par15);
	}

}
}
