/*
 * Reads and writes SmartControlIoPlace records in one database table by joining static SQL
 * fragments around the table name, which is quoted with DBManager.IQC. The fragments are empty
 * strings until SetSQLs fills them, so it must be called before any query is built. Commands come
 * from DBManager.dbHelper, and named parameters are bound to placeholders inside the fragments or
 * inside caller-supplied clauses. Every read passes each row to MapFromReader, which expects
 * columns in a fixed order. Insert and Update share AddParameters for the five non-key fields,
 * while Update, Select and Delete add a separate "par_Id" parameter for the key.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

using Fentevo.Domain.Shared;
using Fentevo.DAL;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
	public class SmartControlIoPlaceMap
	{
		/// <summary>
		/// These static fields are shared by every caller and are replaced as a set by SetSQLs;
		/// InsertProperties is appended straight after the quoted table name, so it must carry the
		/// column list and the VALUES part itself.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no separator after the table name, so it must start with its own space and
		/// WHERE keyword, and it must reference the "par_Id" parameter that Update, Select and
		/// Delete bind.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Until this runs, every statement is built from empty fragments; a later call replaces
		/// all five values for every method at once.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
		
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		public static string SelectPropertiesWithAlias(string alias)
		{

			// Prefixes the first column and every column after a ", " separator; with alias "t"
			// and select "Id, Deleted, PlaceId" the result is "t.Id, t.Deleted, t.PlaceId". A
			// comma that is not followed by exactly one space leaves the next column unqualified.
			string sql = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return sql;
		}

		// Database interface helper functions
		public static int Insert(SmartControlIoPlace objSmartControlIoPlace)
		{
			string cs = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = cs;
				AddParameters(cmd, objSmartControlIoPlace);
				// The Id that ExecuteInsert returns overwrites the object's Id, so the caller's
				// instance carries the new key, and that same value is returned.
				objSmartControlIoPlace.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(SmartControlIoPlace));
			}
			return objSmartControlIoPlace.Id;
		}

		public static int Update(SmartControlIoPlace objSmartControlIoPlace)
		{
			string cs = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = cs;
				// The key parameter is added ahead of the field parameters; the method returns the
				// affected row count from ExecuteNonQuery.
				DbParameter p = cmd.CreateParameter();
				p.DbType = DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = objSmartControlIoPlace.Id;
				cmd.Parameters.Add(p);
				AddParameters(cmd, objSmartControlIoPlace);
				return cmd.ExecuteNonQuery();
			}
		}

		public static SmartControlIoPlace Select(int id)
		{
		
			string sql = "SELECT " + SelectProperties;
			sql += " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = sql;
				DbParameter p = cmd.CreateParameter();
				p.DbType = DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = id;
				cmd.Parameters.Add(p);
				// This instance is only a placeholder: it is replaced by the mapped row, or the
				// method returns null when no row matches.
				SmartControlIoPlace objSmartControlIoPlace = new SmartControlIoPlace();
				// SingleRow tells the provider that only one row is needed; any further matches
				// are not read.
				using (DbDataReader dbReader = cmd.ExecuteReader(CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						objSmartControlIoPlace = MapFromReader(dbReader);
					else
						return null;
				}
				return objSmartControlIoPlace;
			}
		}

		public static List<SmartControlIoPlace> SelectAll(bool includeDeleted)
		{		
			// Passes nulls so that only the optional Deleted filter is applied.
			return SelectAll(includeDeleted, null, null);

		}

        public static List<SmartControlIoPlace> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended verbatim, so a non-empty one must include its own WHERE
            // keyword.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                // A clause that is non-null but only whitespace still counts as empty here and
                // gets " where"; with "where PlaceId=X" the tail becomes "where PlaceId=X and
                // Deleted=" followed by DbParamChar and "deleted".
                if (includeDeleted == false)
                {
                    // Appended after any cacheWhereClause, joined to it with "and".
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + (DBManager.DbParamChar + "deleted");
                    DbParameter deleted = cmd.CreateParameter();
                    deleted.ParameterName = "deleted";
                    deleted.DbType = DbType.Boolean;
                    deleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref deleted);
                    cmd.Parameters.Add(deleted);
                }

                // Each DbMapParameter becomes a provider parameter, and its name must match a
                // placeholder in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }


                // Assigned only now because the Deleted filter may have extended sql after the
                // command was created.
                cmd.CommandText = sql;

                List<SmartControlIoPlace> allItems = new List<SmartControlIoPlace>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    // Reads until the reader is exhausted; with no rows the empty list is
                    // returned, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        allItems.Add(MapFromReader(dbReader));
                }
                return allItems;
            }
        }
        public static List<SmartControlIoPlace> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// The where text passes through PrepareWhereClause before being appended after a space,
        /// and AddOffsetLimitClauses then applies limit and offset to the whole statement; unlike
        /// SelectAll, no Deleted filter is added.
        /// </summary>
        public static List<SmartControlIoPlace> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }

                List <SmartControlIoPlace> allItems = new List<SmartControlIoPlace>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        allItems.Add(MapFromReader(dbReader));
                }
                return allItems;
            }
        }
        public static List<SmartControlIoPlace> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller supplies the whole statement, so its selected columns must follow the order
        /// MapFromReader reads by position.
        /// </summary>
        public static List<SmartControlIoPlace> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {        
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }

                List<SmartControlIoPlace> allItems = new List<SmartControlIoPlace>();
                using (DbDataReader dbReader = cmd.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        allItems.Add(MapFromReader(dbReader));
                }
                return allItems;
            }
        }
        public static SmartControlIoPlace SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests a slice of one row at offset zero and returns its first item, or null when
            // nothing matches.
            List<SmartControlIoPlace> results = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (results != null && results.Count > 0)
                return results[0];
            else
                return null;
        }

        /// <summary>
        /// Builds the same FROM and where text as SlicedSelectAllWhere but returns only the row
        /// count.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = sql;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }

                // Convert.ToInt32 accepts whichever numeric type the provider returns for
                // count(*).
                int totalCount = Convert.ToInt32(cmd.ExecuteScalar());
                return totalCount;
            }
        }
       

        /// <summary>
        /// Deletes by Id alone, whatever the object's other fields hold, and returns the number of
        /// rows removed.
        /// </summary>
        public static int Delete(SmartControlIoPlace objSmartControlIoPlace)
		{
			string cs = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
			{
				cmd.CommandText = cs;
				DbParameter p = cmd.CreateParameter();
				p.DbType = DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = objSmartControlIoPlace.Id;
				cmd.Parameters.Add(p);
				return cmd.ExecuteNonQuery();	
			}
		}

        /// <summary>
        /// Removes rows physically rather than setting Deleted, with no added Deleted filter, and
        /// returns the affected row count.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string cs = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
            {
                cmd.CommandText = cs;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter par = cmd.CreateParameter();
                        par.ParameterName = mapParam.Name;
                        par.DbType = mapParam.ParamType;
                        par.Value = mapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref par);
                        cmd.Parameters.Add(par);
                    }
                }

                int result = Convert.ToInt32(cmd.ExecuteNonQuery());
                return result;
            }
        }

        // Mapper methods
        public static SmartControlIoPlace MapFromReader(DbDataReader dbReader)
		{
			SmartControlIoPlace objSmartControlIoPlace = new SmartControlIoPlace();
			if (!dbReader.IsDBNull(0)) objSmartControlIoPlace.Id = dbReader.GetInt32(0);
			// GetValue with Convert.ToBoolean lets a numeric flag column map too, for example 1
			// becomes true.
			if (!dbReader.IsDBNull(1)) objSmartControlIoPlace.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2)) objSmartControlIoPlace.SmartDeviceControlId = dbReader.GetInt32(2);
			// The integer is cast to GateTypes without a range check, so a value with no named
			// member is kept as-is.
			if (!dbReader.IsDBNull(3)) objSmartControlIoPlace.ConnectionType = (SmartControlIoPlace.GateTypes)dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4)) objSmartControlIoPlace.GateNumber = dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5)) objSmartControlIoPlace.PlaceId = dbReader.GetInt32(5);
			return objSmartControlIoPlace;
		}

		/// <summary>
		/// Binds the five non-key fields, named p1_Deleted through p5_PlaceId, which
		/// InsertProperties and UpdateProperties must reference; Id is left out because Insert
		/// receives it from the database and Update binds it separately.
		/// </summary>
		public static void AddParameters(FentevoCommand command, SmartControlIoPlace objSmartControlIoPlace)
		{
			DbParameter command_p1_Deleted = command.CreateParameter();
			command_p1_Deleted.ParameterName = "p1_Deleted";
			// The type comes from DBManager.DbBoolType rather than a fixed DbType.Boolean, unlike
			// the Deleted filter in SelectAll.
			command_p1_Deleted.DbType = DBManager.DbBoolType;
			command_p1_Deleted.Value = objSmartControlIoPlace.Deleted;
			DBManager.dbHelper.PrepareParameter(ref command_p1_Deleted);
			command.Parameters.Add(command_p1_Deleted);

			DbParameter command_p2_SmartDeviceControlId = command.CreateParameter();
			command_p2_SmartDeviceControlId.ParameterName = "p2_SmartDeviceControlId";
			command_p2_SmartDeviceControlId.DbType = System.Data.DbType.Int32;
			command_p2_SmartDeviceControlId.Value = objSmartControlIoPlace.SmartDeviceControlId;
			DBManager.dbHelper.PrepareParameter(ref command_p2_SmartDeviceControlId);
			command.Parameters.Add(command_p2_SmartDeviceControlId);

			DbParameter command_p3_ConnectionType = command.CreateParameter();
			command_p3_ConnectionType.ParameterName = "p3_ConnectionType";
			command_p3_ConnectionType.DbType = System.Data.DbType.Int32;
			// The enum value itself is assigned while the DbType is Int32, so the provider stores
			// its underlying integer.
			command_p3_ConnectionType.Value = objSmartControlIoPlace.ConnectionType;
			DBManager.dbHelper.PrepareParameter(ref command_p3_ConnectionType);
			command.Parameters.Add(command_p3_ConnectionType);

			DbParameter command_p4_GateNumber = command.CreateParameter();
			command_p4_GateNumber.ParameterName = "p4_GateNumber";
			command_p4_GateNumber.DbType = System.Data.DbType.Int32;
			command_p4_GateNumber.Value = objSmartControlIoPlace.GateNumber;
			DBManager.dbHelper.PrepareParameter(ref command_p4_GateNumber);
			command.Parameters.Add(command_p4_GateNumber);

			DbParameter command_p5_PlaceId = command.CreateParameter();
			command_p5_PlaceId.ParameterName = "p5_PlaceId";
			command_p5_PlaceId.DbType = System.Data.DbType.Int32;
			command_p5_PlaceId.Value = objSmartControlIoPlace.PlaceId;
			DBManager.dbHelper.PrepareParameter(ref command_p5_PlaceId);
			// Every parameter goes through PrepareParameter before it is added, as in all the
			// query methods above.
			command.Parameters.Add(command_p5_PlaceId);

		}
	}
}
