/*
 * Reads and writes ActiveVisitorService rows through static methods that build SQL text from five
 * fragments stored by SetSQLs and run it on commands from DBManager.dbHelper. SetSQLs has to run
 * first, because every builder concatenates those fragments and they start out empty. Writes go
 * through AddParameters, which binds ActiveVisitorId, Type and ObjectId, while Update, Select and
 * Delete add their own par_Id for the key clause. Every query that returns rows passes them
 * through MapFromReader, so it must return Id, ActiveVisitorId, Type and ObjectId in that column
 * order. SelectAllWhere, SelectAllCustom and SelectOneWhere delegate to the two Sliced methods
 * with fixed limit and offset values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// Holds no instance state: all members are static, so the fragments set here are shared by
	/// every thread and caller in the process.
	/// </summary>
	public class ActiveVisitorServiceMap
	{
		/// <summary>
		/// InsertProperties and PrimaryKeyWhereClause are appended with no space before them, so
		/// each must begin with its own separator.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		/// <summary>
		/// Readable from outside the class but assignable only here, through SetSQLs;
		/// SelectPropertiesWithAlias derives a prefixed copy from it.
		/// </summary>
		public static string SelectProperties { get; private set; } = String.Empty;
		protected static string UpdateProperties = String.Empty;
		/// <summary>
		/// Used by Update, Select and Delete, each of which binds a single Int32 parameter named
		/// par_Id for it to reference.
		/// </summary>
		protected static string PrimaryKeyWhereClause = String.Empty;
		protected static string TableName = String.Empty;

		/// <summary>
		/// SetSQLs
		/// </summary>
		/// <param name="insert"></param>
		/// <param name="select"></param>
		/// <param name="update"></param>
		/// <param name="primaryKeyWhereClause"></param>
		/// <param name="tableName"></param>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// A null argument acts like an empty fragment later, since string concatenation in C#
			// treats null as an empty string.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		/// Prefixes each column with the alias, once at the start and again after every comma-space
		/// pair; for example "Id, Type" with alias "s" gives "s.Id, s.Type". Columns separated by a
		/// comma with no following space get no prefix.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string sql = $"{alias}." + SelectProperties.Replace(", ", ", " + alias + ".");
			return sql;
		}

		/// <summary>
		/// Insert
		/// </summary>
		/// <param name="objActiveVisitorService"></param>
		/// <returns></returns>
		public static int Insert(ActiveVisitorService objActiveVisitorService)
		{
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				command.CommandText = sql;

				AddParameters(command, objActiveVisitorService);

				// Binds the three values from AddParameters, then stores the key returned by
				// ExecuteInsert on the passed object, so the caller's instance is changed as well
				// as the value returned.
				objActiveVisitorService.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ActiveVisitorService));

			}

			return objActiveVisitorService.Id;
		}

		/// <summary>
		/// Update
		/// </summary>
		/// <param name="objActiveVisitorService"></param>
		/// <returns></returns>
		public static int Update(ActiveVisitorService objActiveVisitorService)
		{
			// The statement is UPDATE, the table, SET, the update fragment and the key clause; it
			// carries par_Id plus the three parameters from AddParameters.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				command.CommandText = sql;

				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = objActiveVisitorService.Id;
				command.Parameters.Add(par_Id);

				AddParameters(command, objActiveVisitorService);
				// ExecuteNonQuery gives the number of affected rows, so 0 means no row had this
				// Id.
				return command.ExecuteNonQuery();

			}
		}

		/// <summary>
		/// Select
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		public static ActiveVisitorService Select(int id)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				command.CommandText = sql;

				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = id;
				command.Parameters.Add(par_Id);

				ActiveVisitorService objActiveVisitorService = new ActiveVisitorService();

				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{

					// A missing row yields null rather than an empty object, so callers must
					// check; only the first row is read, and SingleRow tells the provider one row
					// is expected.
					if (dbReader.HasRows && dbReader.Read())
						objActiveVisitorService = MapFromReader(dbReader);
					else
						return null;

				}

				return objActiveVisitorService;
			}

		}


		public static List<ActiveVisitorService> SelectAll()
		{
			// Both nulls select the overload that takes a clause and a parameter list, producing
			// an unfiltered query over the whole table.
			return SelectAll(null, null);
		}

		/// <summary>
		/// SelectAll
		/// </summary>
		/// <returns></returns>
		/// <param name="dbParams"></param>
		public static List<ActiveVisitorService> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			// Unlike SlicedSelectAllWhere, the optional clause is added verbatim after a space,
			// without PrepareWhereClause or AddOffsetLimitClauses, so all matching rows come back.
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter par in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = par.Name;
						parameter.DbType = par.ParamType;
						parameter.Value = par.Value;
						// PrepareParameter takes the parameter by ref, so it may hand back a
						// different object; the reference is added to the command only afterwards.
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}
				command.CommandText = sql;

				List<ActiveVisitorService> lst = new List<ActiveVisitorService>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
					
					// HasRows is false for an empty result, so the loop ends at once and an empty
					// list, never null, is returned.
					while (dbReader.HasRows && dbReader.Read())
						lst.Add(MapFromReader(dbReader));
					
				}

				return lst;
			}
		}


		/// <summary>
		/// SelectAllWhere
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static List<ActiveVisitorService> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
		{
			// Limit 0 and offset 0 are passed on to AddOffsetLimitClauses; how zero is treated is
			// decided there.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// SlicedSelectAllWhere
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <param name="limit"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static List<ActiveVisitorService> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause goes through PrepareWhereClause first, and the limit and offset
			// text is added only after the full statement is built, so it lands at the end.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter par in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = par.Name;
						parameter.DbType = par.ParamType;
						parameter.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<ActiveVisitorService> lst = new List<ActiveVisitorService>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{

					while (dbReader.HasRows && dbReader.Read())
						lst.Add(MapFromReader(dbReader));

				}

				return lst;
			}
		}

		/// <summary>
		/// SelectAllCustom
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static List<ActiveVisitorService> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// SlicedSelectAllCustom
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <param name="limit"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static List<ActiveVisitorService> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			
			// The caller supplies the entire statement, which still passes through
			// PrepareWhereClause and then gets limit and offset added.
			sql = DBManager.dbHelper.PrepareWhereClause(sql);
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter par in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = par.Name;
						parameter.DbType = par.ParamType;
						parameter.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<ActiveVisitorService> lst = new List<ActiveVisitorService>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{

					while (dbReader.HasRows && dbReader.Read())
						lst.Add(MapFromReader(dbReader));

				}

				return lst;
			}
		}

		/// <summary>
		/// SelectOneWhere. Returns the first object the result of the selection give back
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static ActiveVisitorService SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Requests a slice of one row starting at offset 0; the returned list is never null,
			// so either its first element or null comes back.
			List<ActiveVisitorService> lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (lst != null && lst.Count > 0)
				return lst[0];
			else
				return null;
		}

		/// <summary>
		/// Count
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{

			// Uses the same PrepareWhereClause step as the select methods but adds no limit or
			// offset, so every matching row is counted.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter par in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = par.Name;
						parameter.DbType = par.ParamType;
						parameter.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// Convert.ToInt32 accepts any numeric type the provider returns for count(*), such
				// as a 64-bit value, and throws OverflowException above Int32.MaxValue.
				int count = Convert.ToInt32(command.ExecuteScalar());

				return count;
			}
		}
	   
		/// <summary>
		/// Delete
		/// </summary>
		/// <param name="objActiveVisitorService"></param>
		/// <returns></returns>
		public static int Delete(ActiveVisitorService objActiveVisitorService)
		{
			// Only Id is read from the object, so an instance carrying just the key is enough.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				command.CommandText = sql;

				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = objActiveVisitorService.Id;
				command.Parameters.Add(par_Id);

				return command.ExecuteNonQuery();

			}
		}


		/// <summary>
		/// DeleteAllWhere
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{

			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{

				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter par in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = par.Name;
						parameter.DbType = par.ParamType;
						parameter.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// The value stored in id is ExecuteNonQuery's count of deleted rows.
				int id = Convert.ToInt32(command.ExecuteNonQuery());

				return id;

			}
		}


		/// <summary>
		/// MapFromReader
		/// </summary>
		/// <param name="dbReader"></param>
		/// <returns></returns>
		public static ActiveVisitorService MapFromReader(DbDataReader dbReader)
		{

			// Columns are read by position, 0 to 3, not by name, so an extra leading column shifts
			// every value; a NULL column leaves the property at whatever the new object starts
			// with.
			ActiveVisitorService objActiveVisitorService = new ActiveVisitorService();
			if (!dbReader.IsDBNull(0))
				objActiveVisitorService.Id = dbReader.GetInt32(0);

			if (!dbReader.IsDBNull(1))
				objActiveVisitorService.ActiveVisitorId = dbReader.GetInt32(1);

			// The cast does not check that the integer is a defined HotelAdditionalServiceType
			// member, so an unknown value is kept as that number.
			if (!dbReader.IsDBNull(2))
				objActiveVisitorService.Type = (HotelAdditionalServiceType)dbReader.GetInt32(2);

			if (!dbReader.IsDBNull(3))
				objActiveVisitorService.ObjectId = dbReader.GetInt32(3);

			return objActiveVisitorService;
		}

		/// <summary>
		/// AddParameters
		/// </summary>
		/// <param name="command"></param>
		/// <param name="objActiveVisitorService"></param>
		public static void AddParameters(FentevoCommand command, ActiveVisitorService objActiveVisitorService)
		{

			// Id is not bound here: Insert gets it from ExecuteInsert and Update binds it
			// separately as par_Id.
			DbParameter p1_ActiveVisitorId = command.CreateParameter();
			p1_ActiveVisitorId.ParameterName = "p1_ActiveVisitorId";
			p1_ActiveVisitorId.DbType = DbType.Int32;
			p1_ActiveVisitorId.Value = objActiveVisitorService.ActiveVisitorId;
			DBManager.dbHelper.PrepareParameter(ref p1_ActiveVisitorId);
			command.Parameters.Add(p1_ActiveVisitorId);
			
			DbParameter p2_Type = command.CreateParameter();
			p2_Type.ParameterName = "p2_Type";
			p2_Type.DbType = DbType.Int32;
			// The enum value itself is assigned, with DbType Int32 declaring the type the provider
			// sends for it.
			p2_Type.Value = objActiveVisitorService.Type;
			DBManager.dbHelper.PrepareParameter(ref p2_Type);
			command.Parameters.Add(p2_Type);
			
			DbParameter p3_ObjectId = command.CreateParameter();
			p3_ObjectId.ParameterName = "p3_ObjectId";
			p3_ObjectId.DbType = DbType.Int32;
			p3_ObjectId.Value = objActiveVisitorService.ObjectId;
			DBManager.dbHelper.PrepareParameter(ref p3_ObjectId);
			command.Parameters.Add(p3_ObjectId);
			
		}

	}
}
