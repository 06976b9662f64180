/*
 * Maps Communication objects to rows of one table and back, building SQL as text from five static
 * fragments and running it through DBManager.dbHelper. SetSQLs fills those fragments and must run
 * before any statement is built, because until then each one is an empty string. Every read path
 * ends in MapFromReader, which reads columns by position, while writes bind values through
 * AddParameters. Update, Select and Delete bind the key separately as par_Id. Commands are created
 * and disposed inside the method that runs them, and the list queries return an empty list rather
 * than null when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using PelmeRia;

namespace Fentevo.DomainMaps
{
	/// <summary>
	///	Mapovani tridy Communication se slozenim:
	/// [Id], [Deleted], [Name], [Type], [LastHardwareChange]
	///	na aktualni schema v databazi.
	/// </summary>	
	public class CommunicationMap
	{
		
		/// <summary>
		/// Appended directly after the quoted table name in Insert with no space between them, so
		/// it has to carry its own leading text plus the p1_ to p4_ placeholders that AddParameters
		/// binds.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		/// <summary>
		/// Column list used by every SELECT here; MapFromReader reads positions 0 to 4, so the list
		/// must name Id, Deleted, Name, Type and LastHardwareChange in that order. Other classes
		/// can read it, but only SetSQLs can set it.
		/// </summary>
		static public string SelectProperties { get; private set; } = String.Empty;
		/// <summary>
		/// Placed after SET in Update; the assignments must use the same placeholder names that
		/// AddParameters binds.
		/// </summary>
		protected static string UpdateProperties = String.Empty;
		/// <summary>
		/// Appended with no space in Update, Select and Delete, each of which binds par_Id alone,
		/// so that is the only parameter this fragment can refer to.
		/// </summary>
		protected static string PrimaryKeyWhereClause = String.Empty;
		/// <summary>
		/// Written between two copies of DBManager.IQC wherever a statement names the table.
		/// </summary>
		protected static string TableName = String.Empty;

		/// <summary>
		/// Uložení SQL textů do statických proměnných.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// Replaces all five fragments together; since they are static, the new text applies to
			// every later call of every method in the class.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		public static string SelectPropertiesWithAlias(string alias)
		{
			// Prefixes the first column and every column that follows a comma plus space;
			// SelectProperties "Id, Deleted, Name" with alias "c" gives "c.Id, c.Deleted, c.Name".
			// A separator written without the space keeps its column unprefixed.
			string withAliasSelectProperties =  alias+"."+SelectProperties.Replace(", ", ", "+alias+".");
			return withAliasSelectProperties;
		}

		/// <summary>
		/// CRUD METHODS
		/// </summary>
		
		public static int Insert(Communication objCommunication)
		{
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objCommunication);
				// The value ExecuteInsert returns is written into objCommunication.Id, so the
				// caller's object carries the new key as well as the return value.
				objCommunication.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Communication));
			}
			return objCommunication.Id;
		}
		
		public static int Update(Communication objCommunication)
		{
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// AddParameters never binds Id, so this parameter is the only source of the key
				// for the WHERE fragment.
				DbParameter idParameter = command.CreateParameter();
				idParameter.DbType = DbType.Int32;
				idParameter.ParameterName = "par_Id";
				idParameter.Value = objCommunication.Id;
				command.Parameters.Add(idParameter);
				AddParameters(command, objCommunication);
				// Returns the number of rows affected, so 0 means no row had this Id.
				return command.ExecuteNonQuery();
			}
		}
		
		public static Communication Select(int id)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				DbParameter idParameter = command.CreateParameter();
				idParameter.DbType = DbType.Int32;
				idParameter.ParameterName = "par_Id";
				idParameter.Value = id;
				command.Parameters.Add(idParameter);
				var objCommunication = new Communication();
				// SingleRow lets the provider stop after the first row, which fits a lookup by
				// primary key.
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// If no row matches, the method returns null instead of the empty object
					// created above.
					if (dbReader.HasRows && dbReader.Read())
					{
						objCommunication = MapFromReader(dbReader);
					}
					else
						return null;
				}
				return objCommunication;
			}
		}

		public static List<Communication> SelectAll(bool includeDeleted)
		{
			// Shorthand for the overload below, with no extra clause and no caller parameters.
			return SelectAll(includeDeleted, null, null);
		}
		/// <summary>
		/// The cache clause goes in before the soft-delete filter. If it already contains a WHERE
		/// and includeDeleted is false, the filter is joined to it with AND.
		/// </summary>
		public static List<Communication> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql ="SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				if (!includeDeleted)
				{
					// The WHERE test is a case-insensitive substring search over the whole clause.
					// Example: cacheWhereClause "WHERE Type=" plus a placeholder, with
					// includeDeleted false, becomes "... WHERE Type=... and Deleted=" followed by
					// DbParamChar and "deleted"; with no clause it becomes "... where Deleted="
					// and the same parameter.
					bool hasWhere = cacheWhereClause != null && cacheWhereClause.IndexOf("where", StringComparison.OrdinalIgnoreCase) >= 0;
					sql += (hasWhere ? " and" : " where") + " Deleted="+$"{DBManager.DbParamChar}" + "deleted";
					DbParameter isDeletedParam = command.CreateParameter();
					// The parameter name has no DbParamChar prefix, while the SQL text does; the
					// value false keeps only rows not flagged as deleted.
					isDeletedParam.ParameterName = "deleted";
					isDeletedParam.DbType = DbType.Boolean;
					isDeletedParam.Value=false;
					DBManager.dbHelper.PrepareParameter(ref isDeletedParam);
					command.Parameters.Add(isDeletedParam);
				}
				// Caller parameters are added after the deleted parameter and must match
				// placeholders in cacheWhereClause; a null or empty list adds nothing.
				if (dbParams != null && dbParams.Count>0)
				{
					foreach(DbMapParameter par in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = par.Name;
						dbParam.DbType=par.ParamType;
						dbParam.Value= par.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}


				// Assigned only here because the filter branch above may still have extended sql.
				command.CommandText = sql;
				var communicationsList= new List<Communication>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// Rows are read in order; an empty result leaves the list empty, never null.
					while (dbReader.HasRows && dbReader.Read())
					{
						communicationsList.Add(MapFromReader(dbReader));
					}
				}
				return communicationsList;
			}
		}

		public static List<Communication> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes 0 for both limit and offset; what those values produce is decided by
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<Communication> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
      		// The raw clause passes through the helper and is then joined after the table name
      		// with one space.
      		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// The helper adds paging text to the finished statement, after the WHERE clause.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count>0)
				{
					foreach(DbMapParameter par in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = par.Name;
						dbParam.DbType=par.ParamType;
						dbParam.Value= par.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				var communicationsList= new List<Communication>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						communicationsList.Add(MapFromReader(dbReader));
					}
				}
				return communicationsList;
			}
		}

		public static List<Communication> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		public static List<Communication> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// Here sql is a whole statement chosen by the caller, yet it still passes through
			// PrepareWhereClause and the paging helper; its columns must come in the order
			// MapFromReader reads.
			string adjustedSql = sql;
			adjustedSql = DBManager.dbHelper.PrepareWhereClause(adjustedSql);
			adjustedSql = DBManager.dbHelper.AddOffsetLimitClauses(adjustedSql, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = adjustedSql;
				if (dbParams != null && dbParams.Count>0)
				{
					foreach(DbMapParameter par in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = par.Name;
						dbParam.DbType=par.ParamType;
						dbParam.Value= par.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				var objList = new List<Communication>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						objList.Add(MapFromReader(dbReader));
					}
				}
				return objList;
			}
		}

		public static Communication SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Limit 1 and offset 0 fetch at most one row; an empty list results in null.
			var objCommunications = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (objCommunications != null && objCommunications.Count >0)
				return objCommunications[0];
			else
				return null;
		}

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
      		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			// Counts rows straight from the table; rows flagged Deleted are counted unless
			// sqlWhere excludes them.
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count>0)
				{
					foreach(DbMapParameter par in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = par.Name;
						dbParam.DbType=par.ParamType;
						dbParam.Value= par.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				// Convert.ToInt32 turns whatever numeric object the provider returns for count(*)
				// into an int.
				var result= Convert.ToInt32(command.ExecuteScalar());
				return result;
			}
		}		
		
		public static int Delete(Communication objCommunication)
		{
			// Removes the row itself, which is separate from the Deleted flag that SelectAll
			// filters on.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				DbParameter idParameter = command.CreateParameter();
				idParameter.DbType = DbType.Int32;
				idParameter.ParameterName = "par_Id";
				idParameter.Value = objCommunication.Id;
				command.Parameters.Add(idParameter);
				return command.ExecuteNonQuery();
			}
		}
		
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// The helper-prepared clause decides which rows are removed; the method returns how
			// many were.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				if (dbParams != null && dbParams.Count>0)
				{
					foreach(DbMapParameter par in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = par.Name;
						dbParam.DbType=par.ParamType;
						dbParam.Value= par.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);
						command.Parameters.Add(dbParam);
					}
				}
				var result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}


		/// <summary>
		/// MAPPING METODA PRO LOAD
		/// </summary>
		
		public static Communication MapFromReader(DbDataReader dbReader)
		{
			// Starts from a new object, so a NULL column leaves that property at its default.
			var objCommunication = new Communication();
			if (!dbReader.IsDBNull(0)) objCommunication.Id = dbReader.GetInt32(0);
			// Read through GetValue and Convert.ToBoolean so both a boolean column and a numeric
			// one work; with a number, any nonzero value gives true.
			if (!dbReader.IsDBNull(1)) objCommunication.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) objCommunication.Name = dbReader.GetString(2);
			// The stored integer is cast to CommType with no range check, so a number with no
			// named member still becomes a CommType value.
			if (!dbReader.IsDBNull(3)) objCommunication.Type = (CommType) dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4)) objCommunication.LastHardwareChange = dbReader.GetDateTime(4);

			return objCommunication;
		}

		
		/// <summary>
		/// MAPPING METODA PRO SAVE
		/// </summary>
		
		public static void AddParameters(FentevoCommand command, Communication objCommunication)
		{
			// Binds the four non-key fields in order p1 to p4; each one passes through
			// PrepareParameter before being added to the command.
			DbParameter p1_Deleted = command.CreateParameter();
			p1_Deleted.ParameterName = "p1_Deleted";
			p1_Deleted.DbType = DBManager.DbBoolType;
			p1_Deleted.Value = objCommunication.Deleted;
			DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
			command.Parameters.Add(p1_Deleted);
			
			DbParameter p2_Name = command.CreateParameter();
			p2_Name.ParameterName = "p2_Name";
			p2_Name.DbType = System.Data.DbType.String;
			// A null Name is sent as DBNull.Value so the column is written as SQL NULL.
			if( objCommunication.Name != null)
				p2_Name.Value = objCommunication.Name;
			else
				p2_Name.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p2_Name);
			command.Parameters.Add(p2_Name);
			
			DbParameter p3_Type = command.CreateParameter();
			p3_Type.ParameterName = "p3_Type";
			p3_Type.DbType = System.Data.DbType.Int32;
			// The CommType value itself is assigned under DbType.Int32.
			p3_Type.Value = objCommunication.Type;
			DBManager.dbHelper.PrepareParameter(ref p3_Type);
			command.Parameters.Add(p3_Type);
			
			DbParameter p4_LastHardwareChange = command.CreateParameter();
			p4_LastHardwareChange.ParameterName = "p4_LastHardwareChange";
			p4_LastHardwareChange.DbType = DBManager.DbDateType;
			// Bound as-is with DBManager.DbDateType, with no DBNull substitution.
			p4_LastHardwareChange.Value = objCommunication.LastHardwareChange;
			DBManager.dbHelper.PrepareParameter(ref p4_LastHardwareChange);
			command.Parameters.Add(p4_LastHardwareChange);
		}
	}
}
