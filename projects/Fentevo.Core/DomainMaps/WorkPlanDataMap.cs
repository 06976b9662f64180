/*
 * Reads and writes WorkPlanData rows in one database table through static methods that build SQL
 * text from fragments stored by SetSQLs. SetSQLs must run before any other method, because every
 * statement is concatenated from those static fields and the quote character DBManager.IQC. Each
 * method then gets a FentevoCommand from DBManager.dbHelper, binds parameters and executes it.
 * Reads turn rows into objects through MapFromReader, which reads columns by position. Insert and
 * Update bind the entity's values through AddParameters. The fragments are shared process-wide, so
 * the last SetSQLs call decides the SQL every caller gets.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMapper;
using Fentevo.DAL;
		
namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Holds no instance state: all behaviour is static and driven by the SQL fragments below.
	/// </summary>
	public class WorkPlanDataMap
	{
		/// <summary>
		/// Fragments stay empty until SetSQLs runs and are pasted into statements exactly as given,
		/// with no spaces added around them, so each must carry its own leading whitespace and
		/// keywords.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		/// <summary>
		/// Readable from outside so callers can build their own queries, but only SetSQLs can
		/// change it; its column order must match the ordinals MapFromReader reads.
		/// </summary>
		public static string SelectProperties { get; private set; } = String.Empty;
		protected static string UpdateProperties = String.Empty;
		/// <summary>
		/// Appended straight after the quoted table name by Update, Select and Delete, all of which
		/// bind a parameter named par_Id, so the clause must refer to that name.
		/// </summary>
		protected static string PrimaryKeyWhereClause = String.Empty;
		protected static string TableName = String.Empty;

		#region "T-SQL"
		
		/// <summary>
		/// Replaces all five fragments at once with no locking; the values apply to every later
		/// call in the process.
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
		/// Prefixes every column after a ", " separator, plus the first one, with the alias. For
		/// example, alias "w" and "Id, Deleted, WorkPlanId" give "w.Id, w.Deleted, w.WorkPlanId". A
		/// list separated by "," with no space would have only its first column prefixed.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string strTemp = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return strTemp;
		}
		
		/// <summary>
		/// Insert command
		/// </summary>
		/// <param name="objWorkPlanData">WorkPlanData object</param>
		/// <returns>Inserted object Id</returns>
		public static int Insert(WorkPlanData objWorkPlanData)
		{
			// InsertProperties follows the quoted table name directly, so it must hold the column
			// list and a VALUES part that names the p1_ to p7_ parameters bound by AddParameters.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters( command, objWorkPlanData );
				((FentevoObject)objWorkPlanData).Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkPlanData));
			}
			// ExecuteInsert's result was written onto the caller's object, so after the call the
			// passed instance carries its new key, and the same value is returned.
			return ((FentevoObject)objWorkPlanData).Id;
		}
		
		/// <summary>
		/// Update command
		/// </summary>
		/// <param name="objWorkPlanData">WorkPlanData object</param>
		/// <returns>Affected rows</returns>
		public static int Update(WorkPlanData objWorkPlanData)
		{
			// Produces UPDATE <table> SET <UpdateProperties><PrimaryKeyWhereClause>; the two
			// fragments are joined with no separator.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// The key is bound as par_Id in addition to the p1_ to p7_ values, so the WHERE
				// fragment can pick out the row.
				DbParameter par0 = command.CreateParameter();
				par0.DbType = DbType.Int32;
				par0.ParameterName = "par_Id";
				par0.Value = ((FentevoObject)objWorkPlanData).Id;
				command.Parameters.Add(par0);
				AddParameters( command, objWorkPlanData );
				// Returns the number of affected rows, which is 0 when no row has this Id.
				return command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Select command
		/// </summary>
		/// <param name="id">Object Id</param>
		/// <returns>WorkPlanData object</returns>
		public static WorkPlanData Select(int id)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using( FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter par0 = command.CreateParameter();
				par0.DbType = DbType.Int32;
				par0.ParameterName = "par_Id";
				par0.Value = id;
				command.Parameters.Add(par0);
				// This placeholder is either replaced by the mapped row or discarded, so callers
				// get null, not an empty object, when the Id is not found.
				WorkPlanData objWorkPlanData = new WorkPlanData();
				// SingleRow asks the provider for at most one row, since the key lookup expects a
				// single match.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if(dbReader.HasRows && dbReader.Read()) {
						objWorkPlanData = MapFromReader(dbReader);
					} else {
						return null;
					}
				}
			return objWorkPlanData;
			}
		}
		#endregion
		
		#region "Parameterized methods"
		/// <summary>
		/// Get all objects
		/// </summary>
		/// <returns>Collection of WorkPlanData objects</returns>
		public static List<WorkPlanData> SelectAll(bool includeDeleted)
		{
			// Runs without an extra clause or extra parameters, so only the Deleted filter, if
			// any, narrows the result.
			return SelectAll(includeDeleted, null, null);
		}
	
		/// <summary>
		/// Get all objects
		/// </summary>
		/// <param name="dbParams">DbParams collection</param>
		/// <returns>Collection of WorkPlanData objects</returns>
		public static List<WorkPlanData> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// The extra clause is placed before the Deleted filter, which is then joined to it with
			// AND when includeDeleted is false.
			if (cacheWhereClause != null) sql += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// With no extra clause and includeDeleted false this yields "... FROM <table>
					// where Deleted=<DbParamChar>deleted". With cacheWhereClause "where StatId=5"
					// it yields "... where StatId=5 and Deleted=<DbParamChar>deleted", so the
					// supplied clause must start with its own WHERE.
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter par = command.CreateParameter();
					par.ParameterName = "deleted";
					par.DbType = DbType.Boolean;
					par.Value = false;
					// Passed by ref so the helper can adjust or replace the parameter before it is
					// added.
					DBManager.dbHelper.PrepareParameter(ref par);
					command.Parameters.Add(par);
				}
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbmp in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbmp.Name;
						par.DbType = dbmp.ParamType;
						par.Value = dbmp.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}
				// CommandText is set only now because the Deleted filter may still extend sql
				// after the command is created.
				command.CommandText = sql;
				List<WorkPlanData> objList = new List<WorkPlanData>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// An empty result ends the loop at once, so callers always get a list,
					// possibly empty, never null.
					while(dbReader.HasRows && dbReader.Read())					{
						WorkPlanData objWorkPlanData = MapFromReader(dbReader);
						objList.Add(objWorkPlanData);
					}
				}
				return objList;
			}
		}
		/// <summary>
		/// Get objects by where clause
		/// </summary>
		/// <param name="sqlWhere">SQL Where clause</param>
		/// <param name="dbParams">DbParams collection</param>
		/// <returns>Collection of WorkPlanData objects</returns>
		public static List<WorkPlanData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes 0 for limit and offset and leaves it to AddOffsetLimitClauses to decide what
			// zeros mean.
			return SlicedSelectAllWhere( sqlWhere,  dbParams, 0, 0);
		}

		/// <summary>
		/// Get limited number of objects by where clause
		/// </summary>
		/// <param name="sqlWhere">SQL Where clause</param>
		/// <param name="dbParams">DbParams collection</param>
		/// <param name="limit">Limit the number of row the statement should return</param>
		/// <param name="offset">Don't return 'offset' rows but start from the row after</param>
		/// <returns>Collection of WorkPlanData objects</returns>
		public static List<WorkPlanData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause is first reworked by the helper, then appended after a single
			// space.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is added to the finished statement, after the WHERE text.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
			using( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbmp in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbmp.Name;
						par.DbType = dbmp.ParamType;
						par.Value = dbmp.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add( par );
					}
				}
				List<WorkPlanData> objList = new List<WorkPlanData>();
				using( DbDataReader dbReader = command.ExecuteReader() )
				{
					while(dbReader.HasRows && dbReader.Read())
					{
						WorkPlanData objWorkPlanData = MapFromReader(dbReader);
						objList.Add(objWorkPlanData);
					}
				}
				return objList;
			}
		}
		
		/// <summary>
		/// Get all objects by custom sql query
		/// </summary>
		/// <param name="dbParams">DbParams collection</param>
		/// <returns>Collection of WorkPlanData objects</returns>
		public static List<WorkPlanData> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// Get all objects by custom sql query
		/// </summary>
		/// <param name="dbParams">DbParams collection</param>
		/// <param name="limit">Limit the number of row the statement should return</param>
		/// <param name="offset">Don't return 'offset' rows but start from the row after</param>
		/// <returns>Collection of WorkPlanData objects</returns>
		public static List<WorkPlanData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The whole caller-supplied statement goes through PrepareWhereClause, so it is
			// treated like a clause. Its select list must still match MapFromReader's column
			// positions.
			sql = DBManager.dbHelper.PrepareWhereClause(sql);
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
			using( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbmp in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbmp.Name;
						par.DbType = dbmp.ParamType;
						par.Value = dbmp.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add( par );
					}
				}
				List<WorkPlanData> objList = new List<WorkPlanData>();
				using( DbDataReader dbReader = command.ExecuteReader() )
				{
					while(dbReader.HasRows && dbReader.Read())
					{
						WorkPlanData objWorkPlanData = MapFromReader(dbReader);
						objList.Add(objWorkPlanData);
					}
				}
				return objList;
			}
		}
		
		/// <summary>
		/// Get only one object by where clause
		/// </summary>
		/// <param name="sqlWhere">SQL Where clause</param>
		/// <param name="dbParams">DbParams collection</param>
		/// <returns>WorkPlanData object</returns>
		public static WorkPlanData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for one row from offset 0 and returns that first match, or null when nothing
			// matches.
			List<WorkPlanData> list = SlicedSelectAllWhere( sqlWhere,  dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];
			return null;
		}
		
		/// <summary>
		/// Get number of objects by where clause
		/// </summary>
		/// <param name="sqlWhere">SQL Where clause</param>
		/// <param name="dbParams">DbParams collection</param>
		/// <returns>Number of WorkPlanData objects</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// Builds the WHERE part the same way as SlicedSelectAllWhere, so one clause and
			// parameter list can drive both a count and the matching page.
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbmp in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbmp.Name;
						par.DbType = dbmp.ParamType;
						par.Value = dbmp.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add( par );
					}
				}
				// ExecuteScalar returns the count as an object whose type depends on the provider,
				// so Convert.ToInt32 turns it into an int.
				int count = Convert.ToInt32(command.ExecuteScalar());
				return count;
			}
		}
		#endregion
	
		#region "Delete methods"
		
		/// <summary>
		/// Delete command
		/// </summary>
		/// <param name="objWorkPlanData">WorkPlanData object</param>
		/// <returns>Number of affected rows</returns>
		public static int Delete(WorkPlanData objWorkPlanData)
		{
			// Removes the row physically rather than setting its Deleted flag; SelectAll can
			// filter on that flag only for rows that still exist.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter par0 = command.CreateParameter();
				par0.DbType = DbType.Int32;
				par0.ParameterName = "par_Id";
				par0.Value = ((FentevoObject)objWorkPlanData).Id;
				command.Parameters.Add(par0);
				// Returns the number of affected rows, which is 0 when the Id no longer exists.
				return command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Delete all objects
		/// </summary>
		/// <returns>Number of affected rows</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Shapes the clause the same way as Count, so a clause tested with Count can be reused
			// here to delete the same rows.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using( FentevoCommand command = DBManager.dbHelper.CreateCommand() )
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbmp in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = dbmp.Name;
						par.DbType = dbmp.ParamType;
						par.Value = dbmp.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add( par );
					}
				}
				int count = Convert.ToInt32(command.ExecuteNonQuery());
				return count;
			}
		}

		#endregion

		#region Utilities

		/// <summary>
		/// Create an WorkPlanData object based on DbDataReader
		/// </summary>
		/// <returns>Initialized WorkPlanData object</returns>
		public static WorkPlanData MapFromReader(DbDataReader dbReader)
		{
			// Reads by position: 0 Id, 1 Deleted, 2 WorkPlanId, 3 StatId, 4 HoursPlan, 5
			// CountPlan, 6 CustomValueId, 7 CustomValue. A NULL column leaves the property at
			// whatever the WorkPlanData constructor set.
			WorkPlanData objWorkPlanData = new WorkPlanData();
			if (!dbReader.IsDBNull(0))
			{
				((FentevoObject)objWorkPlanData).Id = dbReader.GetInt32(0);
			}
			// Deleted is read with GetValue and Convert.ToBoolean, so a stored bool and a numeric
			// 1 or 0 both map correctly.
			if (!dbReader.IsDBNull(1))
			{
				((FentevoObject)objWorkPlanData).Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			}
			if (!dbReader.IsDBNull(2))
			{
				objWorkPlanData.WorkPlanId = dbReader.GetInt32(2);
			}
			if (!dbReader.IsDBNull(3))
			{
				objWorkPlanData.StatId = dbReader.GetInt32(3);
			}
			if (!dbReader.IsDBNull(4))
			{
				objWorkPlanData.HoursPlan = dbReader.GetInt32(4);
			}
			if (!dbReader.IsDBNull(5))
			{
				objWorkPlanData.CountPlan = dbReader.GetInt32(5);
			}
			if (!dbReader.IsDBNull(6))
			{
				// GetString requires a text column at this position; another type throws instead
				// of converting.
				objWorkPlanData.CustomValueId = dbReader.GetString(6);
			}
			if (!dbReader.IsDBNull(7))
			{
				objWorkPlanData.CustomValue = dbReader.GetString(7);
			}
			return objWorkPlanData;
		}

		/// <summary>
		/// Adds a Fentevo.DAL parameters collection the WorkPlanData properties
		/// </summary>
		public static void AddParameters(FentevoCommand command, WorkPlanData objWorkPlanData)
		{
			// Binds seven values, p1_Deleted to p7_CustomValue, but not Id, so Insert and Update
			// can share it; Update adds par_Id itself. Deleted uses DBManager.DbBoolType instead
			// of a fixed DbType, so the helper's boolean mapping decides its type.
			DbParameter par0 = command.CreateParameter();
			par0.ParameterName = "p1_Deleted";
			par0.DbType = DBManager.DbBoolType;
						par0.Value = ((FentevoObject)objWorkPlanData).Deleted;
			DBManager.dbHelper.PrepareParameter(ref par0);
			command.Parameters.Add(par0);
			DbParameter par1 = command.CreateParameter();
			par1.ParameterName = "p2_WorkPlanId";
			par1.DbType = DbType.Int32;
			par1.Value = objWorkPlanData.WorkPlanId;
			DBManager.dbHelper.PrepareParameter(ref par1);
			command.Parameters.Add(par1);
			DbParameter par2 = command.CreateParameter();
			par2.ParameterName = "p3_StatId";
			par2.DbType = DbType.Int32;
			par2.Value = objWorkPlanData.StatId;
			DBManager.dbHelper.PrepareParameter(ref par2);
			command.Parameters.Add(par2);
			DbParameter par3 = command.CreateParameter();
			par3.ParameterName = "p4_HoursPlan";
			par3.DbType = DbType.Int32;
			par3.Value = objWorkPlanData.HoursPlan;
			DBManager.dbHelper.PrepareParameter(ref par3);
			command.Parameters.Add(par3);
			DbParameter par4 = command.CreateParameter();
			par4.ParameterName = "p5_CountPlan";
			par4.DbType = DbType.Int32;
			par4.Value = objWorkPlanData.CountPlan;
			DBManager.dbHelper.PrepareParameter(ref par4);
			command.Parameters.Add(par4);
			DbParameter par5 = command.CreateParameter();
			par5.ParameterName = "p6_CustomValueId";
			par5.DbType = DbType.String;
			// ADO.NET sends SQL NULL only for DBNull.Value, so a null string is swapped for it
			// rather than left as a null reference.
			if(objWorkPlanData.CustomValueId == null)
				par5.Value = System.DBNull.Value;
			else
				par5.Value = objWorkPlanData.CustomValueId;
			DBManager.dbHelper.PrepareParameter(ref par5);
			command.Parameters.Add(par5);
			DbParameter par6 = command.CreateParameter();
			par6.ParameterName = "p7_CustomValue";
			par6.DbType = DbType.String;
			if(objWorkPlanData.CustomValue == null)
				par6.Value = System.DBNull.Value;
			else
				par6.Value = objWorkPlanData.CustomValue;
			DBManager.dbHelper.PrepareParameter(ref par6);
			command.Parameters.Add(par6);
		}
		#endregion
	}
}
