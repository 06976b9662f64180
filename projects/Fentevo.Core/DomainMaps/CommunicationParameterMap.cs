/*
 * Maps CommunicationParameter objects with Id, Deleted, Keyword, Value and Parent to and from one
 * table, building SQL from five static fragments that SetSQLs must fill before any statement is
 * built. Reads end in MapFromReader, which reads columns by position 0 to 4. Writes bind values
 * through AddParameters, and Update, Select and Delete bind the key separately as par_Id.
 * DBManager.dbHelper creates the commands, prepares WHERE clauses and parameters, adds paging text
 * and runs inserts. Its soft-delete listing filters in a subquery so that a caller's clause can
 * follow.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
	/// <summary>
	///	Mapovani tridy CommunicationParameter se slozenim:
	/// [Id], [Deleted], [Keyword], [Value], [Parent]
	///	na aktualni schema v databazi.
	/// </summary>	
	public class CommunicationParameterMap
	{
		
		/// <summary>
		/// Follows the closing IQC in Insert with no space added, and must contain the p1_ to p4_
		/// placeholders bound by AddParameters.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		/// <summary>
		/// MapFromReader reads by position, so this list must give Id, Deleted, Keyword, Value and
		/// Parent in that order. It is readable outside the class but set only through SetSQLs.
		/// </summary>
		static public string SelectProperties { get; private set; } = String.Empty;
		/// <summary>
		/// Text placed after SET in Update, using the placeholder names AddParameters binds.
		/// </summary>
		protected static string UpdateProperties = String.Empty;
		/// <summary>
		/// Joined without a space to Update, Select and Delete, which bind only par_Id for it.
		/// </summary>
		protected static string PrimaryKeyWhereClause = String.Empty;
		/// <summary>
		/// Quoted with DBManager.IQC on both sides in every statement.
		/// </summary>
		protected static string TableName = String.Empty;

		/// <summary>
		/// Uložení SQL textů do statických proměnných.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// All five fragments are static, so one call changes the SQL of every later call in
			// the class.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		public static string SelectPropertiesWithAlias(string alias)
		{
			// Example: "Id, Keyword, Value" with alias "cp" gives "cp.Id, cp.Keyword, cp.Value";
			// only comma plus space separators get the prefix.
			string withAliasSelectProperties =  alias+"."+SelectProperties.Replace(", ", ", "+alias+".");
			return withAliasSelectProperties;
		}

		/// <summary>
		/// CRUD METHODS
		/// </summary>
		
		public static int Insert(CommunicationParameter objCommunicationParameter)
		{
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objCommunicationParameter);
				// The value ExecuteInsert returns becomes the object's Id, so the caller's
				// instance is updated and the same number is returned.
				objCommunicationParameter.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(CommunicationParameter));
			}
			return objCommunicationParameter.Id;
		}
		
		public static int Update(CommunicationParameter objCommunicationParameter)
		{
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				// Bound separately because AddParameters leaves Id out.
				DbParameter idParameter = command.CreateParameter();
				idParameter.DbType = DbType.Int32;
				idParameter.ParameterName = "par_Id";
				idParameter.Value = objCommunicationParameter.Id;
				command.Parameters.Add(idParameter);
				AddParameters(command, objCommunicationParameter);
				// An affected count of 0 means no row carried this Id.
				return command.ExecuteNonQuery();
			}
		}
		
		public static CommunicationParameter Select(int id)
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
				var objCommunicationParameter = new CommunicationParameter();
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// No matching row gives null, not the empty object created above.
					if (dbReader.HasRows && dbReader.Read())
					{
						objCommunicationParameter = MapFromReader(dbReader);
					}
					else
						return null;
				}
				return objCommunicationParameter;
			}
		}

		public static List<CommunicationParameter> SelectAll(bool includeDeleted)
		{
			// Calls the full overload with no clause and no caller parameters.
			return SelectAll(includeDeleted, null, null);
		}
		/// <summary>
		/// The soft-delete filter is applied in a derived table named like the table, so the cache
		/// clause may hold its own WHERE or ORDER BY.
		/// </summary>
		public static List<CommunicationParameter> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string fromSource = DBManager.IQC + TableName + DBManager.IQC;
			if (!includeDeleted)
				fromSource = "(SELECT * FROM " + fromSource + " where Deleted=" + $"{DBManager.DbParamChar}" + "deleted) " + fromSource;
			string sql ="SELECT " + SelectProperties + " FROM " + fromSource;
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				// Bound only when the subquery above was added, since only that text contains the
				// deleted placeholder; the name has no DbParamChar prefix, and false selects rows
				// not flagged deleted.
				if (!includeDeleted)
				{
					DbParameter isDeletedParam = command.CreateParameter();
					isDeletedParam.ParameterName = "deleted";
					isDeletedParam.DbType = DbType.Boolean;
					isDeletedParam.Value=false;
					DBManager.dbHelper.PrepareParameter(ref isDeletedParam);
					command.Parameters.Add(isDeletedParam);
				}
				// Caller parameters follow the deleted parameter and must match placeholders in
				// cacheWhereClause; a null or empty list adds none.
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


				// Assigned after all parameters are in place; sql was already final once the
				// optional clause was appended.
				command.CommandText = sql;
				var communicationParametersList= new List<CommunicationParameter>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// Each row is mapped in order; an empty result gives an empty list.
					while (dbReader.HasRows && dbReader.Read())
					{
						communicationParametersList.Add(MapFromReader(dbReader));
					}
				}
				return communicationParametersList;
			}
		}

		public static List<CommunicationParameter> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Uses 0 for both limit and offset, leaving their meaning to AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static List<CommunicationParameter> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
      		// The caller's clause is prepared by the helper and then added after the table name
      		// with a single space.
      		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is appended to the complete statement by the helper.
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
				var communicationParametersList= new List<CommunicationParameter>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						communicationParametersList.Add(MapFromReader(dbReader));
					}
				}
				return communicationParametersList;
			}
		}

		public static List<CommunicationParameter> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		public static List<CommunicationParameter> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string adjustedSql = sql;
			// The caller supplies the whole statement, which still goes through PrepareWhereClause
			// and paging; its column order has to match MapFromReader.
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
				var objList = new List<CommunicationParameter>();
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

		public static CommunicationParameter SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Requests at most one row with limit 1 and offset 0, and returns null when the list
			// is empty.
			var objCommunicationParameters = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (objCommunicationParameters != null && objCommunicationParameters.Count >0)
				return objCommunicationParameters[0];
			else
				return null;
		}

		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
      		sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			
			// Counts straight from the table, so rows flagged Deleted count unless sqlWhere
			// excludes them.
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
				// ExecuteScalar's object result is converted with Convert.ToInt32.
				var result= Convert.ToInt32(command.ExecuteScalar());
				return result;
			}
		}		
		
		public static int Delete(CommunicationParameter objCommunicationParameter)
		{
			// Removes the row outright rather than setting Deleted.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand()) 
			{
				command.CommandText = sql;
				DbParameter idParameter = command.CreateParameter();
				idParameter.DbType = DbType.Int32;
				idParameter.ParameterName = "par_Id";
				idParameter.Value = objCommunicationParameter.Id;
				command.Parameters.Add(idParameter);
				return command.ExecuteNonQuery();
			}
		}
		
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Rows matching the prepared clause are removed and their count is returned.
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
		
		public static CommunicationParameter MapFromReader(DbDataReader dbReader)
		{
			// A NULL column leaves the matching property at the default of the new object.
			var objCommunicationParameter = new CommunicationParameter();
			if (!dbReader.IsDBNull(0)) objCommunicationParameter.Id = dbReader.GetInt32(0);
			// Convert.ToBoolean on GetValue accepts a boolean or a numeric column, where any
			// nonzero number means true.
			if (!dbReader.IsDBNull(1)) objCommunicationParameter.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) objCommunicationParameter.Keyword = dbReader.GetString(2);
			// Both Keyword and Value are read as strings by position, 2 and 3.
			if (!dbReader.IsDBNull(3)) objCommunicationParameter.Value = dbReader.GetString(3);
			// Parent is read with GetInt32 from position 4 when not NULL.
			if (!dbReader.IsDBNull(4)) objCommunicationParameter.Parent = dbReader.GetInt32(4);

			return objCommunicationParameter;
		}

		
		/// <summary>
		/// MAPPING METODA PRO SAVE
		/// </summary>
		
		public static void AddParameters(FentevoCommand command, CommunicationParameter objCommunicationParameter)
		{
			// Binds Deleted, Keyword, Value and Parent as p1 to p4, each passed through
			// PrepareParameter.
			DbParameter p1_Deleted = command.CreateParameter();
			p1_Deleted.ParameterName = "p1_Deleted";
			p1_Deleted.DbType = DBManager.DbBoolType;
			p1_Deleted.Value = objCommunicationParameter.Deleted;
			DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
			command.Parameters.Add(p1_Deleted);
			
			DbParameter p2_Keyword = command.CreateParameter();
			p2_Keyword.ParameterName = "p2_Keyword";
			p2_Keyword.DbType = System.Data.DbType.String;
			// A null Keyword is sent as DBNull.Value, so the column receives SQL NULL.
			if( objCommunicationParameter.Keyword != null)
				p2_Keyword.Value = objCommunicationParameter.Keyword;
			else
				p2_Keyword.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p2_Keyword);
			command.Parameters.Add(p2_Keyword);
			
			DbParameter p3_Value = command.CreateParameter();
			p3_Value.ParameterName = "p3_Value";
			p3_Value.DbType = System.Data.DbType.String;
			// Value gets the same null handling as Keyword.
			if( objCommunicationParameter.Value != null)
				p3_Value.Value = objCommunicationParameter.Value;
			else
				p3_Value.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref p3_Value);
			command.Parameters.Add(p3_Value);
			
			DbParameter p4_Parent = command.CreateParameter();
			p4_Parent.ParameterName = "p4_Parent";
			p4_Parent.DbType = System.Data.DbType.Int32;
			// Parent is assigned with no DBNull branch, unlike the two string fields above.
			p4_Parent.Value = objCommunicationParameter.Parent;
			DBManager.dbHelper.PrepareParameter(ref p4_Parent);
			command.Parameters.Add(p4_Parent);
		}
	}
}
