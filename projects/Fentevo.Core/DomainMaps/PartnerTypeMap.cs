/*
 * Reads and writes PartnerType rows through SQL text assembled at run time from fragments held in
 * static fields. Those fragments stay empty until SetSQLs is called, so SetSQLs must run before
 * any other method here. Each method concatenates the quoted table name with the fragments,
 * creates a command through DBManager.dbHelper, binds its parameters and executes the command.
 * Every query funnels its rows through MapFromReader, which reads columns by position. Insert and
 * Update share AddParameters for the column values, while Select, Update and Delete also bind
 * par_Id for the primary key clause.
 */
#nullable disable
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain.CodeRegisters;


namespace Fentevo.DomainMaps
{
    public class PartnerTypeMap
    {
		/// <summary>
		/// These fragments are static, so they are shared by every caller. A second SetSQLs call
		/// replaces them for all later queries.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;
		/// <summary>
		/// Each fragment is pasted into SQL with no separator added: InsertProperties directly
		/// after the table name, and PrimaryKeyWhereClause directly after the table name or after
		/// UpdateProperties. Each fragment therefore has to carry its own leading space or keyword.
		/// The clause should use the par_Id parameter that the key-based methods bind.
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
        /// Prefixes the first column and every column that follows ", ". For example, alias "p"
        /// with SelectProperties "Id, Deleted, Description" gives "p.Id, p.Deleted, p.Description".
        /// A list that uses any other separator leaves later columns unprefixed.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
			string aliasedSelectProps = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return aliasedSelectProps;
        }

        /// <summary>
        /// The key returned by ExecuteInsert is written back into the passed object before it is
        /// returned, so the caller's instance changes.
        /// </summary>
        public static int Insert(PartnerType objPartnerType)
        {
			string sql = @"INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                AddParameters(c, objPartnerType);
                objPartnerType.Id = DBManager.dbHelper.ExecuteInsert(c, typeof(PartnerType));
            }
            return objPartnerType.Id;
        }

        /// <summary>
        /// Returns the number of affected rows, which is 0 when no row has the object's Id. par_Id
        /// is added ahead of the column parameters from AddParameters.
        /// </summary>
        public static int Update(PartnerType objPartnerType)
        {
            string sql = @"UPDATE " + DBManager.IQC + TableName + DBManager.IQC + @" SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                var param_id = c.CreateParameter();
                param_id.DbType = System.Data.DbType.Int32;
                param_id.ParameterName = "par_Id";
                param_id.Value = objPartnerType.Id;
                c.Parameters.Add(param_id);
                AddParameters(c, objPartnerType);
                return c.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns null when no row matches. A match is mapped into a fresh PartnerType.
        /// </summary>
        public static PartnerType? Select(int id)
        {
            string sql = @"SELECT " + SelectProperties + @" FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                var param_id = c.CreateParameter();
                param_id.DbType = System.Data.DbType.Int32;
                param_id.ParameterName = "par_Id";
                param_id.Value = id;
                c.Parameters.Add(param_id);
                var obj = new PartnerType();
                // SingleRow lets the provider stop after the first row, because a key lookup needs
                // only one.
                using (DbDataReader dbReader = c.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        obj = MapFromReader(dbReader);
                    else
                        return null;
                }
                return obj;
            }
        }

        /// <summary>
        /// Passes no extra clause and no parameters, so only the Deleted filter can narrow the
        /// result.
        /// </summary>
        public static List<PartnerType?> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

		/// <summary>
		/// cacheWhereClause is appended verbatim after the table name. Its placeholders must be
		/// covered by dbParams, which are bound exactly as given.
		/// </summary>
		public static List<PartnerType?> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
		{
			string sql = @"SELECT " + SelectProperties + @" FROM " + DBManager.IQC + TableName + DBManager.IQC;
			if (cacheWhereClause != null)
				sql = sql + " " + cacheWhereClause;

			using (var c = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
                    // The search is a case-insensitive substring test. For example, "WHERE
                    // ExternalId = @x" yields "... WHERE ExternalId = @x and Deleted=@deleted",
                    // while a null clause yields "... where Deleted=@deleted".
                    bool hasWhere = cacheWhereClause != null && cacheWhereClause.IndexOf("where", StringComparison.OrdinalIgnoreCase) >= 0;
                    // The placeholder in the SQL gets the DbParamChar prefix, but the parameter
                    // itself is named "deleted" without it.
                    sql = sql + (hasWhere ? " and " : " where ") + "Deleted=" + DBManager.DbParamChar + "deleted";
					var param_deleted = c.CreateParameter();
					param_deleted.ParameterName = "deleted";
                    param_deleted.DbType = DbType.Boolean;
                    param_deleted.Value = false;
					// Each parameter passes through PrepareParameter before it is added, as is
					// done for every parameter in this class except par_Id.
					DBManager.dbHelper.PrepareParameter(ref param_deleted);
					c.Parameters.Add(param_deleted);
				}
				if(dbParams != null && dbParams.Count > 0)
				{
					foreach(var dbParam in dbParams)
					{
						var param = c.CreateParameter();
						param.ParameterName = dbParam.Name;
						param.DbType = dbParam.ParamType;
						param.Value = dbParam.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						c.Parameters.Add(param);
                    }

				}
                // CommandText is set only here because the Deleted branch above may still extend
                // sql.
                c.CommandText = sql;
                var list = new List<PartnerType?>();
                using (DbDataReader dbReader = c.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<PartnerType?> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Unlike SelectAll, no Deleted filter is added, so soft-deleted rows come back unless
        /// sqlWhere excludes them. The unsliced variants pass 0 for both limit and offset.
        /// </summary>
        public static List<PartnerType?> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// The prepared where clause follows the table name after a single space.
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = c.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        c.Parameters.Add(param);
                    }
                }
                var list = new List<PartnerType?>();
                using (DbDataReader dbReader = c.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        public static List<PartnerType?> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement. Its columns must come in the order
        /// MapFromReader reads: Id, Deleted, ExternalId, Description.
        /// </summary>
        public static List<PartnerType?> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlToExecute = sql;
			// The full statement, not just a where clause, is passed to PrepareWhereClause.
			sqlToExecute = DBManager.dbHelper.PrepareWhereClause(sqlToExecute);
			sqlToExecute = DBManager.dbHelper.AddOffsetLimitClauses(sqlToExecute, limit, offset);
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sqlToExecute;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = c.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        c.Parameters.Add(param);
                    }
                }
                var list = new List<PartnerType?>();
                using (DbDataReader dbReader = c.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        list.Add(MapFromReader(dbReader));
                }
                return list;
            }
        }

        /// <summary>
        /// Requests one row with limit 1 and offset 0. It returns that row, or null when nothing
        /// matches.
        /// </summary>
        public static PartnerType? SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (list != null && list.Count > 0)
                return list[0];
            else
                return null;
        }

        /// <summary>
        /// Counts all matching rows, soft-deleted ones included. ExecuteScalar's result is
        /// converted because its type depends on the provider.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = c.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        c.Parameters.Add(param);
                    }
                }
				int count = Convert.ToInt32(c.ExecuteScalar());
                return count;
            }
        }

        /// <summary>
        /// Issues a real DELETE rather than setting Deleted. It returns the number of rows removed,
        /// which is 0 if the Id is not found.
        /// </summary>
        public static int Delete(PartnerType objPartnerType)
        {
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                var param_id = c.CreateParameter();
                param_id.DbType = System.Data.DbType.Int32;
                param_id.ParameterName = "par_Id";
                param_id.Value = objPartnerType.Id;
                c.Parameters.Add(param_id);
                return c.ExecuteNonQuery();
            }
        }


        /// <summary>
        /// Removes every row matching sqlWhere in one statement and returns the number of rows
        /// affected.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (var c = DBManager.dbHelper.CreateCommand())
            {
                c.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var dbParam in dbParams)
                    {
                        var param = c.CreateParameter();
                        param.ParameterName = dbParam.Name;
                        param.DbType = dbParam.ParamType;
                        param.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref param);
                        c.Parameters.Add(param);
                    }
                }
				int count = Convert.ToInt32(c.ExecuteNonQuery());
                return count;
            }
        }

        /// <summary>
        /// Reads columns by ordinal: 0 Id, 1 Deleted, 2 ExternalId, 3 Description. SelectProperties
        /// and any custom SQL must list them in that order. A NULL column leaves the property at
        /// the value a new PartnerType has.
        /// </summary>
        public static PartnerType MapFromReader(DbDataReader dbReader)
        {
			PartnerType objPartnerType = new();
            if (!dbReader.IsDBNull(0))
                objPartnerType.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				objPartnerType.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objPartnerType.ExternalId = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3))
                objPartnerType.Description = dbReader.GetString(3);
			return objPartnerType;
        }

		/// <summary>
		/// Adds three parameters named p1_Deleted, p2_ExternalId and p3_Description. The insert and
		/// update fragments must refer to these names. The Id is not among them and is bound
		/// separately where needed.
		/// </summary>
		public static void AddParameters(FentevoCommand command, PartnerType objPartnerType)
		{
			var param_1 = command.CreateParameter();
			param_1.ParameterName = "p1_Deleted";
			// Deleted is bound with DBManager.DbBoolType here, whereas the filter in SelectAll
			// uses DbType.Boolean.
			param_1.DbType = DBManager.DbBoolType;
			param_1.Value = objPartnerType.Deleted;
			DBManager.dbHelper.PrepareParameter(ref param_1);
			command.Parameters.Add(param_1);
			var param_2 = command.CreateParameter();
			param_2.ParameterName = "p2_ExternalId";
			param_2.DbType = System.Data.DbType.Int32;
			param_2.Value = objPartnerType.ExternalId;
			DBManager.dbHelper.PrepareParameter(ref param_2);
			command.Parameters.Add(param_2);
			var param_3 = command.CreateParameter();
			param_3.ParameterName = "p3_Description";
			param_3.DbType = System.Data.DbType.String;
			// A null Description is sent as DBNull.Value because ADO.NET providers treat a null
			// parameter Value as not supplied rather than as SQL NULL.
			if (objPartnerType.Description != null)
				param_3.Value = objPartnerType.Description;
			else
				param_3.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref param_3);
			command.Parameters.Add(param_3);
		}
	}
}
