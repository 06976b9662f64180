using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.Common;
using Fentevo.FentevoLib;
using Fentevo.FentevoLib.Definitions;
using Fentevo.FentevoLibEX;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain.TA;
using Fentevo.Models;

namespace Fentevo.DomainMaps
{
	
	/// <summary>
	///		Implements WorkPlan related DB transactions
	/// </summary>
	public class WorkPlanMap
	{

		#region Constructor
		/// <summary>
		///		Initializes a new instance of the WorkPlanMap object
		/// </summary>
		public WorkPlanMap()
		{
		}

		#endregion

		#region Properties
		public static string SelectProperties { get; private set; } = string.Empty;

		protected static string InsertProperties = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
		#endregion

		#region SQL Initializing

		/// <summary>
		///		Sets the SQLs to fit the given connection type
		///	</summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// SetSQLs must run before any other method. Until then every SQL fragment is an empty
			// string, and the statements built here are incomplete.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		///		Adds the table alias to the selected table properties
		///	</summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Works by inserting the alias after every ", " separator and once at the front. For
			// example, alias "w" and "Id, Name" give "w.Id, w.Name". The rewrite depends on the
			// list using exactly ", " between columns.
			return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
		}
		#endregion

		#region DB TRANSACTIONS

		#region public static int Insert(WorkPlan objWorkPlan)

		/// <summary>
		///		Inserts WorkPlan into the DB
		///	</summary>
        ///	<param name="objWorkPlan">Class to insert in DB</param>
		///	<returns>The default primary key value, if any</returns>
		public static int Insert(WorkPlan objWorkPlan)
		{
			// InsertProperties is appended directly after the quoted table name, so it has to
			// carry its own column list and VALUES part, including any leading space.
			string strSql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;
				AddParameters(command, objWorkPlan);

				// The key produced by the insert is written back into the object as well as
				// returned, so the caller's instance carries its new Id afterwards.
				objWorkPlan.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkPlan));
			}

			return objWorkPlan.Id;
		}
		#endregion

		#region public static int Update(WorkPlan objWorkPlan)

		/// <summary>
		///		Updates WorkPlan in the DB
		///	</summary>
        ///	<param name="objWorkPlan">Class to update in DB</param>
		///	<returns>Rows affected</returns>
		public static int Update(WorkPlan objWorkPlan)
		{
			// PrimaryKeyWhereClause is appended with no separator and must refer to the parameter
			// named "par_Id" that is added below.
			string strSql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC +
					" SET " + UpdateProperties +
					PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				// need to manually add the primary key parameter
				DbParameter parameter = command.CreateParameter();

				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objWorkPlan.Id;

				command.Parameters.Add(parameter);

				// The key parameter is added before the column parameters, so providers that bind
				// by position need the placeholder for par_Id to come first in the statement text.
				AddParameters(command, objWorkPlan);

				return command.ExecuteNonQuery();
			}
		}
		#endregion

		#region public static WorkPlan Select(int id)

		/// <summary>
		///		Selects one WorkPlan from the DB
		///	</summary>
		///	<param name="id">Primary key</param>
		///	<returns>if found the WorkPlan otherwise null</returns>
		public static WorkPlan Select(int id)
		{
			// Uses the same par_Id parameter name that PrimaryKeyWhereClause expects in Update and
			// Delete.
			string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            WorkPlan workplan;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				DbParameter parameter = command.CreateParameter();

				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = id;

				command.Parameters.Add(parameter);

				workplan = new WorkPlan();
                // SingleRow lets the provider stop after the first row. If several rows match the
                // key, only the first is mapped.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // Returns null when no row matches, so callers get null rather than an empty
                    // WorkPlan.
                    if (dbReader.HasRows && dbReader.Read())
                        workplan = MapFromReader(dbReader);
					else
						return null;
                }
					
			}

			return workplan;
		}
		#endregion

		#region public static List<WorkPlan> SelectAll()

		/// <summary>
		///		Selects a list with all the WorkPlans
		///	</summary>
		///	<param name="includeDeleted">Indicator weather to include or not deleted rows</param>
		///	<returns>Array list with the objects</returns>
		public static List<WorkPlan> SelectAll(bool includeDeleted)
		{
            // The cast picks the overload with the optional parameters, which passes no extra
            // where clause and no parameters.
            return SelectAll(includeDeleted, (string)null);
        }
		public static List<WorkPlan>? SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
		{
			string strSql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                strSql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
                if (!includeDeleted)
				{
					// This appends a "where", or "and" after a given cacheWhereClause.
					strSql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

					DbParameter parameter = command.CreateParameter();
					parameter.ParameterName = "deleted";
					parameter.DbType = DbType.Boolean;
					parameter.Value = false;
					// PrepareParameter is called after the type and value are set, so that it can
					// adjust either of them for the current provider.
					DBManager.dbHelper.PrepareParameter(ref parameter);

					command.Parameters.Add(parameter); 
				}

                // A null or empty dbParams adds nothing. Each entry becomes a typed parameter, and
                // its name must match the placeholder used in the where clause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);

                        command.Parameters.Add(parameter);
                    }
                }

				command.CommandText = strSql;
				List<WorkPlan> workplanList = new List<WorkPlan>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{
                    // HasRows is checked on every pass, so an empty result ends the loop at once
                    // and an empty list is returned, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        workplanList.Add(MapFromReader(dbReader));
				}

				return workplanList;
			}
		}
		#endregion

        #region public static List<WorkPlan> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)

        /// <summary>
        ///		Selects a list with all the WorkPlans
        ///	</summary>
        ///	<param name="sqlWhere">Sql where clause, if any</param>
        ///	<param name="dbParams">sql and their typed values, if any</param>
        ///	<returns>Array list with the objects</returns>
        public static List<WorkPlan>? SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // A limit and offset of 0 ask AddOffsetLimitClauses for every row, starting from the
            // first.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }
        #endregion

        #region public static List<WorkPlan> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)

        /// <summary>
        ///		Selects a list with the WorkPlans, subject to the indicated sql where clause
        ///	</summary>
        ///	<param name="sqlWhere">Sql where clause</param>
        ///	<param name="dbParams">List with the DbParameter, if any</param>
        ///	<param name="limit">How many records to query. 0 for all elements</param>
        ///	<param name="offset">Specifies the offset of the first row to return</param>
        ///	<returns>Array list with the objects</returns>
        public static List<WorkPlan>? SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            // makes the required checks for the given sql where and returns it ready for the sql
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string strSql = "SELECT " + SelectProperties + " FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            // Paging is added last because its syntax depends on the provider and has to follow
            // the whole filtered statement.
            strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;
                if (dbParams != null && dbParams.Count > 0)

                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);

                        command.Parameters.Add(parameter);
                    }
                }

                List<WorkPlan> workplanList = new List<WorkPlan>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        workplanList.Add(MapFromReader(dbReader));
                }

                return workplanList;
            }
        }
        #endregion

        #region public static List<WorkPlan> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        /// <summary>
		///		Selects a list with the WorkPlans, subject to the indicated command sql
		///	</summary>
		///	<param name="sql">Sql with the full select command</param>
		///	<param name="dbParams">List with the DbParameter, if any</param>
		///	<returns>Array list with the objects</returns>
        public static List<WorkPlan>? SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        #endregion

        #region public static List<WorkPlan> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)

        /// <summary>
        ///		Selects a list with the WorkPlans, subject to the indicated sql
        ///	</summary>
        ///	<param name="sql">Sql with the full select command</param>
        ///	<param name="dbParams">List with the DbParameter, if any</param>
        ///	<param name="limit">How many records to query. 0 for all elements</param>
        ///	<param name="offset">Specifies the offset of the first row to return</param>
        ///	<returns>Array list with the objects</returns>
        public static List<WorkPlan>? SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
        {
            string strSql = sql;

            // The full statement goes through the same PrepareWhereClause step as the where-only
            // methods.
            strSql = DBManager.dbHelper.PrepareWhereClause(strSql);

            strSql = DBManager.dbHelper.AddOffsetLimitClauses(strSql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = strSql;
                if (dbParams != null && dbParams.Count > 0)

                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);

                        command.Parameters.Add(parameter);
                    }
                }




                List<WorkPlan> workplanList = new List<WorkPlan>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        workplanList.Add(MapFromReader(dbReader));
                }

                return workplanList;

            }
        }
        #endregion

        #region public static WorkPlan SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        /// <summary>
        ///		Selects one WorkPlan, subject to the indicated sql where clause
        ///	</summary>
        ///	<param name="sqlWhere">Sql where clause</param>
		///	<param name="dbParams">List with the DbParameter, if any</param>
        ///	<returns>The WorkPlan if it exists, else null</returns>
        public static WorkPlan? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // This asks for at most one row, at offset 0. With no ORDER BY in the where clause,
            // which matching row comes back is up to the database.
            var records = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (records != null && records.Count > 0)
                return records[0];

            return null;
        }
        #endregion

        #region public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        /// <summary>
		///		Selects the number of records exists, subject to the given sql where
		///	</summary>
		///	<param name="sqlWhere">Sql where clause</param>
		///	<param name="dbParams">List with the DbParameter, if any</param>
		///	<returns>Sql scalar query result for count</returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // makes the required checks for the given sql where and returns it ready for the sql
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Counts every matching row, deleted ones included, unless sqlWhere filters on Deleted
            // itself.
            string strSql = "SELECT count(*) FROM " +
                DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);

                        command.Parameters.Add(parameter);
                    }
                }

                // ExecuteScalar returns the count as a provider-specific numeric type, for example
                // a 64-bit integer, and Convert.ToInt32 narrows it. Counts above Int32.MaxValue
                // would throw an OverflowException.
                int ret = Convert.ToInt32(command.ExecuteScalar());
                return ret;
            }
        }
        #endregion

        #region public static int Delete(WorkPlan objWorkPlan)

        /// <summary>
		///		Deletes WorkPlan from the DB
		///	</summary>
        ///	<param name="objWorkPlan">Class to delete from DB</param>
		///	<returns>Rows affected</returns>
        public static int Delete(WorkPlan objWorkPlan)
		{
            // This removes the row physically. Soft deletion is done instead by setting Deleted
            // and calling Update.
            string strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
					PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = strSql;

				// need to manually add the primary key parameter
				DbParameter parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				// Only the Id is bound, so the other properties of the object play no part in
				// which row is removed.
				parameter.Value = objWorkPlan.Id;

				command.Parameters.Add(parameter);

				return command.ExecuteNonQuery();
			}
		}
		#endregion

        #region public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)

        /// <summary>
        ///		Deletes all WorkPlans, subject to the indicated sql where clause
        ///	</summary>
        ///	<param name="sqlWhere">Sql where clause</param>
        ///	<param name="dbParams">List with the DbParameter, if any</param>
        ///	<returns>Rows affected</returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
        {
            // makes the required checks for the given sql where and returns it ready for the sql
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // If sqlWhere reduces to nothing, the statement has no filter and removes every row in
            // the table.
            string strSql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = strSql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);

                        command.Parameters.Add(parameter);
                    }
                }

                int ret = Convert.ToInt32(command.ExecuteNonQuery());
                return ret;
            }
        }
        #endregion

		#endregion

		#region Help Functions
		/// <summary>
		///		Maps a Data row into the WorkPlan object
		///	</summary>
		///	<param name="dbReader">DataReader</param>
		///	<returns>WorkPlan that was built</returns>
		public static WorkPlan MapFromReader(DbDataReader dbReader)
		{
			// Columns are read by position, not by name, so SelectProperties, and any custom SQL
			// passed to SelectAllCustom, must list Id, Deleted, WorkPlanTemplateId, UserId,
			// PeriodMode, StartDate, EndDate and Name in exactly that order.
			WorkPlan objWorkPlan = new WorkPlan();

            // setting property values according to column number, not column name. 
            if (!dbReader.IsDBNull(0)) objWorkPlan.Id = dbReader.GetInt32(0);
            // Deleted goes through Convert.ToBoolean instead of GetBoolean so that providers that
            // store the flag as a number, with 0 or 1, map the same way as those with a native
            // boolean type.
            if (!dbReader.IsDBNull(1)) objWorkPlan.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objWorkPlan.WorkPlanTemplateId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objWorkPlan.UserId = dbReader.GetInt32(3);
            // The stored integer is cast straight to PeriodModes, so a value outside the enum's
            // defined members still produces an enum value rather than failing here.
            if (!dbReader.IsDBNull(4)) objWorkPlan.PeriodMode = (PeriodModes)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objWorkPlan.StartDate = dbReader.GetDateTime(5);
            if (!dbReader.IsDBNull(6)) objWorkPlan.EndDate = dbReader.GetDateTime(6);
            if (!dbReader.IsDBNull(7)) objWorkPlan.Name = dbReader.GetString(7);

			return objWorkPlan;
		}
		#endregion

		#region AddParameters

		/// <summary>
		///		Adds the properties of workplan to the command object
		///	</summary>
		///	<param name="command">Command object</param>
		///	<param name="objWorkPlan">Business object</param>
		public static void AddParameters(FentevoCommand command, WorkPlan objWorkPlan)
		{
			DbParameter parameter_Deleted = command.CreateParameter();
			// The numeric prefixes p1 to p7 follow the column order that InsertProperties and
			// UpdateProperties must use when they refer to these parameters.
			parameter_Deleted.ParameterName = "p1_Deleted";
			// DbBoolType and DbDateType come from DBManager, so the boolean and date types follow
			// the current provider instead of fixed DbType values.
			parameter_Deleted.DbType = DBManager.DbBoolType;
			parameter_Deleted.Value = objWorkPlan.Deleted;
			DBManager.dbHelper.PrepareParameter(ref parameter_Deleted);
			command.Parameters.Add(parameter_Deleted);

			DbParameter parameter_WorkPlanTemplateId = command.CreateParameter();
			parameter_WorkPlanTemplateId.ParameterName = "p2_WorkPlanTemplateId";
			parameter_WorkPlanTemplateId.DbType = DbType.Int32;
			parameter_WorkPlanTemplateId.Value = objWorkPlan.WorkPlanTemplateId;
			DBManager.dbHelper.PrepareParameter(ref parameter_WorkPlanTemplateId);
			command.Parameters.Add(parameter_WorkPlanTemplateId);

			DbParameter parameter_UserId = command.CreateParameter();
			parameter_UserId.ParameterName = "p3_UserId";
			parameter_UserId.DbType = DbType.Int32;
			parameter_UserId.Value = objWorkPlan.UserId;
			DBManager.dbHelper.PrepareParameter(ref parameter_UserId);
			command.Parameters.Add(parameter_UserId);

			DbParameter parameter_PeriodMode = command.CreateParameter();
			parameter_PeriodMode.ParameterName = "p4_PeriodMode";
			parameter_PeriodMode.DbType = DbType.Int32;
			// The enum is passed as it is, with the type set to Int32, so the provider stores its
			// underlying integer.
			parameter_PeriodMode.Value = objWorkPlan.PeriodMode;
			DBManager.dbHelper.PrepareParameter(ref parameter_PeriodMode);
			command.Parameters.Add(parameter_PeriodMode);

			DbParameter parameter_StartDate = command.CreateParameter();
			parameter_StartDate.ParameterName = "p5_StartDate";
			parameter_StartDate.DbType = DBManager.DbDateType;
			parameter_StartDate.Value = objWorkPlan.StartDate;
			DBManager.dbHelper.PrepareParameter(ref parameter_StartDate);
			command.Parameters.Add(parameter_StartDate);

			DbParameter parameter_EndDate = command.CreateParameter();
			parameter_EndDate.ParameterName = "p6_EndDate";
			parameter_EndDate.DbType = DBManager.DbDateType;
			parameter_EndDate.Value = objWorkPlan.EndDate;
			DBManager.dbHelper.PrepareParameter(ref parameter_EndDate);
			command.Parameters.Add(parameter_EndDate);

			DbParameter parameter_Name = command.CreateParameter();
			parameter_Name.ParameterName = "p7_Name";
			parameter_Name.DbType = DbType.String;
            // A null Name is sent as DBNull, because a null Value on a DbParameter is not written
            // as SQL NULL by ADO.NET providers.
            if (objWorkPlan.Name is not null)
				parameter_Name.Value = objWorkPlan.Name;
            else
                parameter_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parameter_Name);
			command.Parameters.Add(parameter_Name);

		}

		#endregion
	}
}
