using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Fentevo.Domain;

using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Class manipulates data in Workplace table.
	/// </summary>
	public class WorkplaceMap
	{
		/// <summary>
		/// Initializes internal variables for SQL statements.
		/// </summary>
		/// <param name="insert">The value for InsertProperties field</param>
		/// <param name="select">The value for SelectProperties field</param>
		/// <param name="update">The value for UpdateProperties</param>
		/// <param name="primaryKeyWhereClause">Default WHERE clause based on table's primary key</param>
		/// <param name="tableName">The name of the table to perform SQL commands on</param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// Every statement in this class is built from these static strings, so this must be
			// called before any other method. Until then they are empty and the SQL comes out
			// malformed. The values are shared by all callers in the process.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		/// Inserts an object into the table
		/// </summary>
		/// <param name="objWorkplace">The object to insert into the table</param>
		/// <returns>records ID</returns>
		public static int Insert(Workplace objWorkplace)
		{
			string SQL = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;
				AddParameters(command, objWorkplace);

				// The new key is written back into the passed object, so the caller's instance
				// changes as well as the value being returned.
				objWorkplace.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Workplace));
			}
		
			return objWorkplace.Id;
		}

		/// <summary>
		/// Updates the corresponding fields of the table with the object values
		/// </summary>
		/// <param name="objWorkplace">The object to update</param>
		/// <returns>number of affected rows</returns>
		public static int Update(Workplace objWorkplace)
		{
			string SQL = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			DbParameter param;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				// The name par_Id must match the placeholder in PrimaryKeyWhereClause. It is added
				// before the SET parameters, so the key comes first in the collection.
				param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_" + "Id";
				param.Value = objWorkplace.Id;
				command.Parameters.Add(param);

				AddParameters(command, objWorkplace);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Retrieves object from the table by its primary key
		/// </summary>
		/// <param name="id">The ID</param>
		/// <returns>object from the database</returns>
		public static Workplace Select(int id)
		{
			string SQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			DbParameter param;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_" + "Id";
				param.Value = id;
				command.Parameters.Add(param);

				Workplace objWorkplace = new Workplace();

				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// A missing row returns null, so callers must check for it. The empty
					// Workplace created above is never returned.
					if (dbReader.HasRows && dbReader.Read()) 
						objWorkplace = MapFromReader(dbReader);
					else 
						return null;
				}

				
				return objWorkplace;
			}
		}
			
		/// <summary>
		/// Retrieves list of objects from the table
		/// </summary>
		/// <param name="includeDeleted">Include isDeleted entries</param>
		/// <returns>list of objects from the database</returns>
		public static List<Workplace> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}
			
		/// <summary>
		/// Retrieves list of objects from the table
		/// </summary>
		/// <param name="includeDeleted">Include isDeleted entries</param>
		/// <returns>list of objects from the custom SELECT SQL</returns>
		public static List<Workplace> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			// An optional caller clause is appended verbatim after the table name, before the
			// deleted filter is added.
			string SQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null) 
				SQL += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// The soft-delete filter only keeps rows whose Deleted flag is false. Its
					// parameter is named plain "deleted", so a dbParams entry with the same name
					// would clash with it.
					SQL += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter param = command.CreateParameter();

					param.ParameterName = "deleted";
					param.DbType = System.Data.DbType.Boolean;
					param.Value = false;

					DBManager.dbHelper.PrepareParameter(ref param);
					command.Parameters.Add(param);
				}

				// Each caller parameter is given its declared DbType and then passed to
				// PrepareParameter so its name matches the prepared clause. A null or empty list
				// adds nothing.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbP in dbParams) 
					{	
						DbParameter param = command.CreateParameter();

						param.ParameterName = dbP.Name;
						param.DbType = dbP.ParamType;
						param.Value = dbP.Value;

						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				command.CommandText = SQL;

				List<Workplace> list = new List<Workplace>();

				// When nothing matches, the result is an empty list, never null.
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
				}


				return list;
			}
		}

		/// <summary>
		/// Retrieves list of objects from the table based on custom WHERE clause which
		/// should NOT contain "WHERE" keyword and any parameter in the 'sqlWhere' should
		/// start with a double underscore: "__param_name". Parameters used in custom where
		/// clause are passed to the method as a strongly typed list of DbMapParameter objects."
		/// without using slicing - limits number of entries returned by SQL (like SQL 'LIMIT' keyword)"
		/// </summary>
		/// <param name="sqlWhere">Custom WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>list of objects from the database</returns>
		public static List<Workplace> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Zero limit and zero offset are passed to mean no slicing, as this method's summary
			// describes.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}
		
		/// <summary>
		/// Retrieves list of objects from the table based on custom WHERE clause which
		/// should NOT contain "WHERE" keyword and any parameter in the 'sqlWhere' should
		/// start with a double underscore: "__param_name". Parameters used in custom where
		/// clause are passed to the method as a strongly typed list of DbMapParameter objects."
		/// Limits number of entries returned by SQL (like SQL 'LIMIT' keyword)"
		/// </summary>
		/// <param name="sqlWhere">Custom WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>list of objects from the database</returns>
		public static List<Workplace> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause is prepared before it is concatenated, and the limit and offset
			// clauses are appended last, after the WHERE part.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string SQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			SQL = DBManager.dbHelper.AddOffsetLimitClauses(SQL, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbP in dbParams) 
					{	
						DbParameter param = command.CreateParameter();

						param.ParameterName = dbP.Name;
						param.DbType = dbP.ParamType;
						param.Value = dbP.Value;

						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				List<Workplace> list = new List<Workplace>();
				
				// When nothing matches, the result is an empty list, never null.
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
				}

				
				return list;
			}
		}			

		
		/// <summary>
		/// Retrieves list of objects from the custom SELECT SQL. 
		/// Makes it possible to create JOIN query and use objects from multiple tables.
		/// This method does not allow slicing and the return value is ALL entries fulfilling the 'where' clause @sql.
		/// This method is the preferred way to fill UI control data sources.
		/// </summary>
		/// <param name="sql">Custom SQL's WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>list of objects from the custom SELECT SQL</returns>
		public static List<Workplace> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			// Zero limit and zero offset are passed so that all matching rows are returned.
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// Retrieves list of objects from the custom SELECT SQL. 
		/// Makes it possible to create JOIN query and use objects from multiple tables.
		/// </summary>
		/// <param name="sql">Custom SQL's WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>list of objects from the custom SELECT SQL</returns>
		public static List<Workplace> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// Here sql is the whole statement, not just a WHERE clause. It still goes through
			// PrepareWhereClause so that its parameter names are rewritten the same way as in the
			// other queries.
			string SQL = sql;
			SQL = DBManager.dbHelper.PrepareWhereClause(SQL);
			SQL = DBManager.dbHelper.AddOffsetLimitClauses(SQL, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbP in dbParams) 
					{	
						DbParameter param = command.CreateParameter();

						param.ParameterName = dbP.Name;
						param.DbType = dbP.ParamType;
						param.Value = dbP.Value;

						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				List<Workplace> list = new List<Workplace>();
				
				// When nothing matches, the result is an empty list, never null.
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read()) list.Add(MapFromReader(dbReader));
				}

				
				return list;
			}
		}


		/// <summary>
		/// Retrieves a single object from the table based on custom WHERE clause which
		/// should NOT contain "WHERE" keyword and any parameter in the 'sqlWhere' should
		/// start with a double underscore: "__param_name". Parameters used in custom where
		/// clause are passed to the method as a strongly typed list of DbMapParameter objects."
		/// </summary>
		/// <param name="sqlWhere">Custom WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>single instance of the object type defined in the table map</returns>
		public static Workplace SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// A limit of 1 at offset 0 fetches only one row. Which row that is depends on any
			// ordering in sqlWhere. No match returns null rather than an empty object.
			List<Workplace> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

			if (list != null && list.Count > 0) 
				return list[0];
			else 
				return null;
		}

		/// <summary>
		/// Retrieves list of objects from the table based on custom WHERE clause which
		/// should NOT contain "WHERE" keyword and any parameter in the 'sqlWhere' should
		/// start with a double underscore: "__param_name". Parameters used in custom where
		/// clause are passed to the method as a strongly typed list of DbMapParameter objects.
		/// </summary>
		/// <param name="sqlWhere">Custom WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>a SINGLE ENTRY (type int) FROM THE DATABASE BASED ON COUNT() SQL command</returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string SQL = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbP in dbParams) 
					{	
						DbParameter param = command.CreateParameter();

						param.ParameterName = dbP.Name;
						param.DbType = dbP.ParamType;
						param.Value = dbP.Value;

						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				// The scalar returned by count(*) can be a wider integer type on some providers,
				// so it is converted rather than cast.
				int count = Convert.ToInt32(command.ExecuteScalar());
				return count;
			}
		}

		/// <summary>
		/// Deletes object from the table
		/// </summary>
		/// <param name="objWorkplace">The object to delete</param>
		/// <returns>Number of rows affected.</returns>
		public static int Delete(Workplace objWorkplace)
		{
			// This is a hard delete by primary key. Only the Id of the passed object is used, and
			// its Deleted flag is not touched.
			string SQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				DbParameter param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_" + "Id";
				param.Value = objWorkplace.Id;
				command.Parameters.Add(param);

				return command.ExecuteNonQuery();
			}
		}			

		/// <summary>
		/// Deletes all objects from the table matching the custom WHERE clause
		/// </summary>
		/// <param name="sqlWhere">Custom WHERE clause.</param>
		/// <param name="dbParams">Strongly typed list of DbMapParameter objects</param>
		/// <returns>Number of rows affected.</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Removes every row that matches the prepared clause. The return value is the number
			// of rows the provider reports as affected.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string SQL = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = SQL;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbP in dbParams) 
					{	
						DbParameter param = command.CreateParameter();

						param.ParameterName = dbP.Name;
						param.DbType = dbP.ParamType;
						param.Value = dbP.Value;

						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}

				int count = Convert.ToInt32(command.ExecuteNonQuery());
				return count;
			}
		}

		/// <summary>
		/// Helper that generates a <b>comma separated string of field names (based on data base fields)</b> with alias (database table alias).
		/// Sample usage would be SELECT statements where tables and their alias is part of the custom SELECT SQL code.
		/// </summary>
		/// <param name="alias">Database table alias.</param>
		/// <returns>string containing a comma separated list of fields with alias</returns>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Puts the alias in front of every column by replacing each ", " separator. For
			// example, SelectProperties "Id, Deleted, Title" with alias "w" gives "w.Id,
			// w.Deleted, w.Title". Columns separated any other way do not get the alias.
			string selWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return selWithAlias;
		}

		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Maps a data reader row to a FentevoObject.
		/// </summary>
		/// <param name="dbReader">Instance of DbDataReader</param>
		/// <returns>instance of Workplace or derived class</returns>
		public static Workplace MapFromReader(DbDataReader dbReader)
		{
			Workplace objWorkplace = new Workplace();

			// Columns are read by position, so SelectProperties must list them in exactly this
			// order: Id, Deleted, WorkplaceCode, EscoCode, Title, TariffClass, SalaryGradeMin,
			// SalaryGradeMax, ValidityFrom, ValidityTo. A NULL column leaves the default value
			// that Workplace gives that property.
			if (!dbReader.IsDBNull(0)) objWorkplace.Id = dbReader.GetInt32(0);
			// Convert.ToBoolean accepts both boolean and numeric columns, so providers that store
			// flags as integers map correctly.
			if (!dbReader.IsDBNull(1)) objWorkplace.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

			if (!dbReader.IsDBNull(2)) objWorkplace.WorkplaceCode = dbReader.GetString(2);
			if (!dbReader.IsDBNull(3)) objWorkplace.EscoCode = dbReader.GetString(3);
			if (!dbReader.IsDBNull(4)) objWorkplace.Title = dbReader.GetString(4);
			// The stored integer is cast straight to TariffClasses. A value with no matching
			// member still comes through as that number.
			if (!dbReader.IsDBNull(5)) objWorkplace.TariffClass = (TariffClasses)dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6)) objWorkplace.SalaryGradeMin = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7)) objWorkplace.SalaryGradeMax = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8)) objWorkplace.ValidityFrom = dbReader.GetDateTime(8);
			if (!dbReader.IsDBNull(9)) objWorkplace.ValidityTo = dbReader.GetDateTime(9);

			return objWorkplace;
		}

		/// <summary>
		/// Parameter names p1_ to p9_ must match the placeholders in InsertProperties and
		/// UpdateProperties. Id is not added here, so Update adds par_Id itself and Insert leaves
		/// it to the database.
		/// </summary>
		public static void AddParameters(FentevoCommand command, Workplace objWorkplace)
		{
			DbParameter param;

			param = command.CreateParameter();
			param.ParameterName = "p1_" + "Deleted";
			// The boolean type also comes from DBManager, so the flag is stored in whatever form
			// the provider uses for it.
			param.DbType = DBManager.DbBoolType;
			param.Value = objWorkplace.Deleted;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p2_" + "WorkplaceCode";
			param.DbType = System.Data.DbType.String;
			// Null strings are sent as DBNull.Value so that the column is stored as NULL.
			if (objWorkplace.WorkplaceCode != null)
				param.Value = objWorkplace.WorkplaceCode;
			else
				param.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p3_" + "EscoCode";
			param.DbType = System.Data.DbType.String;
			if (objWorkplace.EscoCode != null)
				param.Value = objWorkplace.EscoCode;
			else
				param.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p4_" + "Title";
			param.DbType = System.Data.DbType.String;
			if (objWorkplace.Title != null)
				param.Value = objWorkplace.Title;
			else
				param.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			// The enum value is passed as is, with an Int32 DbType, to match the integer read back
			// in MapFromReader.
			param.ParameterName = "p5_" + "TariffClass";
			param.DbType = System.Data.DbType.Int32;
			param.Value = objWorkplace.TariffClass;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p6_" + "SalaryGradeMin";
			param.DbType = System.Data.DbType.Int32;
			param.Value = objWorkplace.SalaryGradeMin;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p7_" + "SalaryGradeMax";
			param.DbType = System.Data.DbType.Int32;
			param.Value = objWorkplace.SalaryGradeMax;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p8_" + "ValidityFrom";
			// The date type comes from DBManager, so the provider decides which date type is used
			// for both validity bounds.
			param.DbType = DBManager.DbDateType;
			param.Value = objWorkplace.ValidityFrom;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);

			param = command.CreateParameter();
			param.ParameterName = "p9_" + "ValidityTo";
			param.DbType = DBManager.DbDateType;
			param.Value = objWorkplace.ValidityTo;
			DBManager.dbHelper.PrepareParameter(ref param);
			command.Parameters.Add(param);
		}
	}
}
