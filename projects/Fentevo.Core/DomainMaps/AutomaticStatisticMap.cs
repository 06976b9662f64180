/*
 * Maps AutomaticStatistic objects to and from rows of one database table, using hand-built SQL
 * text. The table name and the column and clause fragments live in static fields that SetSQLs
 * fills. Until it runs they are empty strings, and every statement built here lacks its table and
 * columns. Most methods put the table name between DBManager.IQC quote characters, create a
 * command and bind parameters through DBManager.dbHelper, then turn each result row into an object
 * through MapFromReader, which reads columns by position. Insert and Update share AddParameters
 * for the five non-key values, while Update, Select and Delete bind the key as par_Id.
 */
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DAL;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
	public class AutomaticStatisticMap
	{
		/// <summary>
		/// These SQL fragments are static, so every caller shares them, and SetSQLs is the only
		/// code here that writes them.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// This is joined straight after the closing quote of the table name with no space, so it
		/// has to start with its own separator and refer to the par_Id parameter.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Replaces all five fragments at once, so a second call changes the SQL of every later
		/// call.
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
		/// Prefixes each column by rewriting every ", " separator. For example, select "Id, UserId"
		/// with alias "a" gives "a.Id, a.UserId". Columns separated any other way keep no prefix
		/// after the first one.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
            string retval = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return retval;
		}

		/// <summary>
		/// InsertProperties follows the quoted table name directly and is expected to name
		/// p1_UserId to p5_IgnoreInTA as bound by AddParameters. No Id parameter is added, because
		/// ExecuteInsert supplies the key.
		/// </summary>
		public static int Insert(AutomaticStatistic objAutomaticStatistic)
		{
			string sql = string.Concat("INSERT INTO ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), InsertProperties);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				
				AddParameters(command, objAutomaticStatistic);

				// The returned key is written onto the passed object, so after the call the
				// caller's instance carries its new Id as well as the return value.
				objAutomaticStatistic.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(AutomaticStatistic));
			}

			return objAutomaticStatistic.Id;
		}

		/// <summary>
		/// Returns the number of rows that ExecuteNonQuery reports, which is 0 when no row has this
		/// Id.
		/// </summary>
		public static int Update(AutomaticStatistic objAutomaticStatistic)
		{
			string sql = string.Concat("UPDATE ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), " SET ", UpdateProperties, PrimaryKeyWhereClause);
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				
				// par_Id is bound before the five value parameters from AddParameters.
				// UpdateProperties and PrimaryKeyWhereClause refer to them by name.
				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = objAutomaticStatistic.Id;
				command.Parameters.Add(paramId);

				AddParameters(command, objAutomaticStatistic);

				return command.ExecuteNonQuery();
			}            
		}
		
		/// <summary>
		/// Returns null when no row matches. CommandBehavior.SingleRow tells the provider that at
		/// most one row is needed.
		/// </summary>
		public static AutomaticStatistic Select(int id)
		{
			string sql = string.Concat("SELECT ", SelectProperties, " FROM ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), PrimaryKeyWhereClause);
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = id;
				command.Parameters.Add(paramId);
				
				// This empty instance is replaced by MapFromReader's result or abandoned by the
				// null return, so it is never returned unfilled.
				AutomaticStatistic objAutomaticStatistic = new AutomaticStatistic();

				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
					{
						objAutomaticStatistic = MapFromReader(dbReader);
					}
					else
					{
						return null;
					}
				}

				return objAutomaticStatistic;
			}
		}

		/// <summary>
		/// With both overloads present, a call with no arguments binds to this one rather than to
		/// the overload with optional parameters.
		/// </summary>
		public static List<AutomaticStatistic> SelectAll()
		{
			return SelectAll(null, null);
		}

		/// <summary>
		/// cacheWhereClause is appended verbatim after a space and, unlike the Where methods, does
		/// not go through PrepareWhereClause.
		/// </summary>
		public static List<AutomaticStatistic> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql = string.Concat("SELECT ", SelectProperties, " FROM ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString());

			if (cacheWhereClause != null)
			{
                sql = string.Concat(sql, " ",  cacheWhereClause);
			}

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						// Each DbMapParameter is copied into a provider parameter and passed to
						// PrepareParameter before it is added to the command.
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);

						command.Parameters.Add(dbParam);
					}
				}

				command.CommandText = sql;
	
				List<AutomaticStatistic> list = new List<AutomaticStatistic>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					// HasRows is checked on every pass, so an empty result ends the loop at once
					// and returns an empty list, not null.
					while (dbReader.HasRows && dbReader.Read())
					{
						list.Add(MapFromReader(dbReader));
					}
				}

				return list;
			}
		}

		public static List<AutomaticStatistic> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// The where text is run through PrepareWhereClause, then AddOffsetLimitClauses appends
		/// paging. SelectAllWhere passes 0 for both limit and offset, and SelectOneWhere passes
		/// limit 1.
		/// </summary>
		public static List<AutomaticStatistic> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = string.Concat("SELECT ", SelectProperties, " FROM ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), " ", sqlWhere);

			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;


				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);

						command.Parameters.Add(dbParam);
					}
				}

				List<AutomaticStatistic> list = new List<AutomaticStatistic>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						list.Add(MapFromReader(dbReader));
					}
				}

				return list;
			}
		}

		public static List<AutomaticStatistic> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller writes the whole statement, so its columns must come in the order
		/// MapFromReader expects. The full text still goes through PrepareWhereClause and the
		/// paging step.
		/// </summary>
		public static List<AutomaticStatistic> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string preparedSql = sql;

			preparedSql = DBManager.dbHelper.PrepareWhereClause(preparedSql);

			preparedSql = DBManager.dbHelper.AddOffsetLimitClauses(preparedSql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = preparedSql;


				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);

						command.Parameters.Add(dbParam);
					}
				}

				List<AutomaticStatistic> list = new List<AutomaticStatistic>();

				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
					{
						list.Add(MapFromReader(dbReader));
					}
				}

				return list;
			}
		}

		/// <summary>
		/// Asks for a single row at offset 0 and returns it, or null when nothing matches.
		/// </summary>
		public static AutomaticStatistic SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			List<AutomaticStatistic> rList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

			if ((rList != null) && (rList.Count > 0))
			{
				return rList[0];
			}

			return null;
		}

		/// <summary>
		/// Builds SELECT count(*) over the same prepared where text and binds the same parameters
		/// as the select methods.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = string.Concat("SELECT count(*) FROM ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), " ", sqlWhere);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;


				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);

						command.Parameters.Add(dbParam);
					}
				}

				// Convert.ToInt32 accepts a 64-bit count from the scalar but throws
				// OverflowException above int.MaxValue.
				int retval = Convert.ToInt32(command.ExecuteScalar());

				return retval;
			}
		}

		/// <summary>
		/// Only the object's Id is used. The result is the affected row count, so 0 means no row
		/// had that Id.
		/// </summary>
		public static int Delete(AutomaticStatistic objAutomaticStatistic)
		{
			string sql = string.Concat("DELETE FROM ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), PrimaryKeyWhereClause);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				
				DbParameter paramId = command.CreateParameter();
				paramId.DbType = DbType.Int32;
				paramId.ParameterName = "par_Id";
				paramId.Value = objAutomaticStatistic.Id;
				command.Parameters.Add(paramId);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes every row that matches the prepared where text and returns how many were
		/// removed.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = string.Concat("DELETE FROM ", DBManager.IQC.ToString(), TableName, DBManager.IQC.ToString(), " ", sqlWhere);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter dbParam = command.CreateParameter();
						dbParam.ParameterName = param.Name;
						dbParam.DbType = param.ParamType;
						dbParam.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref dbParam);

						command.Parameters.Add(dbParam);
					}
				}

				int retval = Convert.ToInt32(command.ExecuteNonQuery());

				return retval;
			}
		}

		/// <summary>
		/// Reads columns by position: 0 Id, 1 UserId, 2 fromDate, 3 toDate, 4 StatId, 5 IgnoreInTA.
		/// A column that is NULL leaves its property at whatever the constructor set.
		/// </summary>
		public static AutomaticStatistic MapFromReader(DbDataReader dbReader)
		{
			
			AutomaticStatistic objAutomaticStatistic = new AutomaticStatistic();

			
			if (!dbReader.IsDBNull(0))
			{
				objAutomaticStatistic.Id = dbReader.GetInt32(0);
			}

			if (!dbReader.IsDBNull(1))
			{
				objAutomaticStatistic.UserId = dbReader.GetInt32(1);
			}

			if (!dbReader.IsDBNull(2))
			{
				objAutomaticStatistic.fromDate = dbReader.GetDateTime(2);
			}

			if (!dbReader.IsDBNull(3))
			{
				objAutomaticStatistic.toDate = dbReader.GetDateTime(3);
			}

			if (!dbReader.IsDBNull(4))
			{
				objAutomaticStatistic.StatId = dbReader.GetInt32(4);
			}

			// Reads the value through GetValue and Convert.ToBoolean, so a numeric column maps as
			// well as a boolean one, for example 1 becomes true.
			if(!dbReader.IsDBNull(5))
				objAutomaticStatistic.IgnoreInTA = Convert.ToBoolean(dbReader.GetValue(5));

			return objAutomaticStatistic;
		}

		/// <summary>
		/// Binds the five non-key values as p1_ to p5_. The date and flag types come from
		/// DBManager.DbDateType and DbBoolType, and each parameter goes through PrepareParameter
		/// after its value is set and before it is added.
		/// </summary>
		public static void AddParameters(FentevoCommand command, AutomaticStatistic objAutomaticStatistic)
		{
			DbParameter paramp1_UserId = command.CreateParameter();
			paramp1_UserId.ParameterName = "p1_UserId";
			paramp1_UserId.DbType = System.Data.DbType.Int32;
			paramp1_UserId.Value = objAutomaticStatistic.UserId;
			DBManager.dbHelper.PrepareParameter( ref paramp1_UserId);
			command.Parameters.Add(paramp1_UserId);

			DbParameter paramp2_fromDate = command.CreateParameter();
			paramp2_fromDate.ParameterName = "p2_fromDate";
			paramp2_fromDate.DbType = Fentevo.DAL.DBManager.DbDateType;
			paramp2_fromDate.Value = objAutomaticStatistic.fromDate;
			DBManager.dbHelper.PrepareParameter( ref paramp2_fromDate);
			command.Parameters.Add(paramp2_fromDate);

			DbParameter paramp3_toDate = command.CreateParameter();
			paramp3_toDate.ParameterName = "p3_toDate";
			paramp3_toDate.DbType = Fentevo.DAL.DBManager.DbDateType;
			paramp3_toDate.Value = objAutomaticStatistic.toDate;
			DBManager.dbHelper.PrepareParameter( ref paramp3_toDate);
			command.Parameters.Add(paramp3_toDate);

			DbParameter paramp4_StatId = command.CreateParameter();
			paramp4_StatId.ParameterName = "p4_StatId";
			paramp4_StatId.DbType = System.Data.DbType.Int32;
			paramp4_StatId.Value = objAutomaticStatistic.StatId;
			DBManager.dbHelper.PrepareParameter( ref paramp4_StatId);
			command.Parameters.Add(paramp4_StatId);

			DbParameter paramp5_IgnoreInTA = command.CreateParameter();
			paramp5_IgnoreInTA.ParameterName = "p5_IgnoreInTA";
			paramp5_IgnoreInTA.DbType = Fentevo.DAL.DBManager.DbBoolType;
			paramp5_IgnoreInTA.Value = objAutomaticStatistic.IgnoreInTA;
			DBManager.dbHelper.PrepareParameter( ref paramp5_IgnoreInTA);
			command.Parameters.Add(paramp5_IgnoreInTA);
		}
	}
}
