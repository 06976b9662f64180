/*
 * Stores and loads Counter objects in a single database table, building SQL text from fragments
 * set through SetSQLs and running it through commands from DBManager.dbHelper. SetSQLs has to run
 * before any query that uses those fragments, since they all start as empty strings. Every read
 * turns rows into objects through MapFromReader, which reads columns by position. Every write
 * binds the object's fields through AddParameters. The filtered, sliced, custom, count and
 * bulk-delete methods take caller SQL text plus a DbMapParameter list, and each one copies that
 * list into command parameters in the same way.
 */
namespace Fentevo.DomainMaps
{
	using System;
	using System.Data;
	using Fentevo.DAL;
	using Fentevo.Domain;
	using Fentevo.DomainMapper;

	using System.Data.Common;

    /// <summary>
    /// Holds only static state, so one SetSQLs configuration is shared by every caller in the
    /// process, and a second SetSQLs call replaces it for all of them.
    /// </summary>
    public class CounterMap
    {
        /// <summary>
        /// Insert appends this right after the closing quote of the table name with no separator,
        /// so it must begin with its own whitespace and hold the column and values part of the
        /// statement.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Comma-and-space separated column list whose order must match MapFromReader's indexes 0
        /// to 14. It has a public getter so other code can read it, directly or through
        /// SelectPropertiesWithAlias.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space by Update, Select and Delete, each of which binds a parameter
        /// named par_Id, so the fragment must start with its own whitespace and refer to that
        /// parameter.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments together with no checks. A null select argument makes
        /// SelectPropertiesWithAlias throw, because it calls Replace on SelectProperties.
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
            // Prefixes the first column and every column that follows a ", " separator; for
            // example alias "c" with "Id, Deleted, Name" gives "c.Id, c.Deleted, c.Name". A list
            // joined by "," without a space gets only its first column prefixed.
            string ret = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return ret;
		}

        public static int Insert(Counter objCounter)
        {
            // The table name is wrapped in DBManager.IQC on both sides, and InsertProperties
            // follows it directly.
            string insertClause = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //init insert query
                command.CommandText = insertClause;
                //add parameters to insert command
                AddParameters(command, objCounter);
                //execute insert and get id of the record
                objCounter.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Counter));
            }
            // Returns the key that was also written back into objCounter.Id, so the caller's
            // instance and the return value agree.
            return objCounter.Id;
        }

        public static int Update(Counter objCounter)
        {
            // UpdateProperties is followed directly by PrimaryKeyWhereClause, so the update
            // fragment must end where the key clause can begin.
            string updateClause = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //init update query
                command.CommandText = updateClause;
                //add parameters to update command
                DbParameter _param = command.CreateParameter();
                // par_Id is added before AddParameters runs, so it comes first in the collection,
                // ahead of the fourteen field parameters. Unlike those, it is not passed through
                // PrepareParameter.
                _param.DbType = System.Data.DbType.Int32;
                _param.ParameterName = "par_Id";
                _param.Value = objCounter.Id;
                command.Parameters.Add(_param);
                AddParameters(command, objCounter);
                //execute
                return command.ExecuteNonQuery();
            }
        }

        public static Counter Select(int id)
        {
            // Looks up one row by key using the same par_Id binding that Update and Delete use.
            string selectClause = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //init query
                command.CommandText = selectClause;
                //add parameters
                DbParameter _parameterId = command.CreateParameter();
                _parameterId.DbType = System.Data.DbType.Int32;
                _parameterId.ParameterName = "par_Id";
                _parameterId.Value = id;
                command.Parameters.Add(_parameterId);

				Counter objCounter = new Counter();
				// SingleRow asks the provider for at most one row, and only the first row is read
				// in any case.
				using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// With no matching row the method returns null, and the Counter created above
					// is thrown away.
					if (reader.HasRows && reader.Read())
						objCounter = MapFromReader(reader);
					else
						return null;
				}
				return objCounter;
            }
        }

		/// <summary>
		/// Same as calling the three-argument overload with no extra clause and no extra
		/// parameters.
		/// </summary>
		public static System.Collections.Generic.List<Counter> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}
        public static System.Collections.Generic.List<Counter> SelectAll(bool includeDeleted, string cacheWhereClause = null, System.Collections.Generic.List<DbMapParameter> dbParams = null)
        {
            string selectClause = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended word for word after a space, so when it is given it must
            // contain its own WHERE keyword. The Deleted filter below relies on that.
            if (cacheWhereClause != null)
                selectClause += " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Example: a null clause with includeDeleted false gives "... FROM <table> where
                // Deleted=<DbParamChar>deleted", while a clause "where Name=x" gives "... where
                // Name=x and Deleted=...". A clause made only of whitespace is appended as is and
                // then gets " where".
                if (!includeDeleted)
                {
					// Joined with "and" to a given cacheWhereClause, which holds the WHERE.
					selectClause += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					//add parameters
					DbParameter _parameter = command.CreateParameter();
                    // The name "deleted" has no prefix, so a dbParams entry with the same name
                    // would add a second parameter of that name to the command.
                    _parameter.ParameterName = "deleted";
                    _parameter.DbType = System.Data.DbType.Boolean;
                    _parameter.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref _parameter);
                    command.Parameters.Add(_parameter);
                }
				// Caller parameters are added after the deleted flag, each one copied by name,
				// type and value and then passed through PrepareParameter.
				if (dbParams != null && dbParams.Count > 0)
					foreach (DbMapParameter mp in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = mp.Name;
						param.DbType = mp.ParamType;
						param.Value = mp.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}

				//init query
				command.CommandText = selectClause;
                System.Collections.Generic.List<Counter> listCounter = new System.Collections.Generic.List<Counter>();
                using (DbDataReader reader = command.ExecuteReader())
                {
                    // HasRows is checked on every pass, and the loop stops at the first Read that
                    // returns false, giving an empty list when nothing matches.
                    while (reader.HasRows && reader.Read())
                        listCounter.Add(MapFromReader(reader));
                }
                return listCounter;
            }
        }

        public static System.Collections.Generic.List<Counter> SelectAllWhere(string sqlWhere, System.Collections.Generic.List<DbMapParameter> dbParams)
        {
			// Delegates with limit and offset both zero; what zero means is decided by
			// AddOffsetLimitClauses.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		public static System.Collections.Generic.List<Counter> SlicedSelectAllWhere(string sqlWhere, System.Collections.Generic.List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
		{
			// The caller's filter goes through PrepareWhereClause and is then placed word for word
			// after the table name and one space.
			sqlWhere=DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string selectClause = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is applied to the whole finished statement, after the filter is in place.
			selectClause = DBManager.dbHelper.AddOffsetLimitClauses(selectClause, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				//init query
				command.CommandText = selectClause;
				// A null or empty list adds no parameters. Otherwise each entry becomes a
				// DbParameter with its name, type and value copied, prepared by the helper, and
				// added in list order.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter parameter in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = parameter.Name;
						param.DbType = parameter.ParamType;
						param.Value = parameter.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				System.Collections.Generic.List<Counter> list = new System.Collections.Generic.List<Counter>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						list.Add(MapFromReader(reader));
				}
				return list;
			}
		}

		public static System.Collections.Generic.List<Counter> SelectAllCustom(string sql, System.Collections.Generic.List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		public static System.Collections.Generic.List<Counter> SlicedSelectAllCustom(string sql, System.Collections.Generic.List<DbMapParameter> dbParams, 
																					int limit, int offset)
		{
			// The caller supplies the entire statement, and it is not checked against
			// SelectProperties. Rows are still mapped by MapFromReader, so its column list must
			// follow the same positional order, 0 to 14.
			string selectClause = sql;
			// The whole statement, not only a filter, goes through PrepareWhereClause before
			// paging is added.
			selectClause = DBManager.dbHelper.PrepareWhereClause(selectClause);
			selectClause = DBManager.dbHelper.AddOffsetLimitClauses(selectClause, limit, offset);
            
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				//init query
				command.CommandText = selectClause;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter parameter in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = parameter.Name;
						param.DbType = parameter.ParamType;
						param.Value = parameter.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				System.Collections.Generic.List<Counter> list = new System.Collections.Generic.List<Counter>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						list.Add(MapFromReader(reader));
				}
				return list;
			}
		}

        public static Counter SelectOneWhere(string sqlWhere, System.Collections.Generic.List<DbMapParameter> dbParams)
        {
			// Asks for one row at offset zero and returns the first result, or null when the list
			// is empty.
			System.Collections.Generic.List<Counter> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];
			return null;
        }
        
		/// <summary>
		/// Builds "SELECT count(*) FROM &lt;table&gt; &lt;filter&gt;" with the filter prepared and
		/// parameters bound in the same way as SlicedSelectAllWhere.
		/// </summary>
		public static int Count(string sqlWhere, System.Collections.Generic.List<DbMapParameter> dbParams)
		{
			sqlWhere=DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string selectClause = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				//init query
				command.CommandText = selectClause;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter parameter in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = parameter.Name;
						param.DbType = parameter.ParamType;
						param.Value = parameter.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				// count(*) produces a single value, and Convert.ToInt32 turns the provider's
				// scalar type into an int.
				int count = Convert.ToInt32(command.ExecuteScalar());
				return count;
			}
		}

        /// <summary>
        /// Removes the row for good by key, unlike the Deleted flag that SelectAll filters on, and
        /// returns the count that ExecuteNonQuery reports.
        /// </summary>
        public static int Delete(Counter objCounter)
        {
            string deleteClause = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //init query
                command.CommandText = deleteClause;
                //add parameter
                DbParameter _parameterId = command.CreateParameter();
                _parameterId.DbType = System.Data.DbType.Int32;
                _parameterId.ParameterName = "par_Id";
                _parameterId.Value = objCounter.Id;
                command.Parameters.Add(_parameterId);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row matching the caller's filter and returns the affected count. If the
        /// prepared filter is empty, the statement has no condition and removes every row of the
        /// table.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, System.Collections.Generic.List<DbMapParameter> dbParams)
		{
			sqlWhere=DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string deleteClause = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                //init query
                command.CommandText = deleteClause;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter parameter in dbParams)
					{
						DbParameter param = command.CreateParameter();
						param.ParameterName = parameter.Name;
						param.DbType = parameter.ParamType;
						param.Value = parameter.Value;
						DBManager.dbHelper.PrepareParameter(ref param);
						command.Parameters.Add(param);
					}
				}
				int count = Convert.ToInt32(command.ExecuteNonQuery());
                return count;
            }
        }

        /// <summary>
        /// Reads columns by position, not by name, from index 0 (Id) to 14 (UnlimitedParking). A
        /// NULL column leaves that property at whatever value a new Counter gives it.
        /// </summary>
        public static Counter MapFromReader(DbDataReader dbReader)
        {
            Counter objCounter = new Counter();

            if (!dbReader.IsDBNull(0)) objCounter.Id = dbReader.GetInt32(0);
            // Boolean columns are read with GetValue and Convert.ToBoolean, so both bool and
            // numeric storage work; for example 1 becomes true and 0 becomes false.
            if (!dbReader.IsDBNull(1)) objCounter.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objCounter.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objCounter.Description = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objCounter.Value = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objCounter.MaxValue = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) objCounter.MinValue = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objCounter.Wrap = Convert.ToBoolean(dbReader.GetValue(7));
            // The integer is cast to the enum with no range check, so a stored number outside the
            // defined members still becomes an enum value.
            if (!dbReader.IsDBNull(8)) objCounter.Type = (Fentevo.Domain.CounterType)dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objCounter.CounterSubtype = (Fentevo.FentevoLib.Definitions.ParkingCounterType)dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objCounter.CounterLocationId = dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) objCounter.IsMaster = Convert.ToBoolean(dbReader.GetValue(11));
            if (!dbReader.IsDBNull(12)) objCounter.ParentId = dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13)) objCounter.ObjectId = dbReader.GetInt32(13);
            if (!dbReader.IsDBNull(14)) objCounter.UnlimitedParking = Convert.ToBoolean(dbReader.GetValue(14));
            return objCounter;
        }

        /// <summary>
        /// Binds fourteen parameters named p1_Deleted to p14_UnlimitedParking for the insert and
        /// update fragments to use. Id is not among them, and Update adds par_Id itself before
        /// calling this.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Counter objCounter)
        {
            DbParameter _param = command.CreateParameter();
            _param.ParameterName = "p1_Deleted";
            // Boolean fields use DBManager.DbBoolType, whereas SelectAll's deleted filter uses
            // DbType.Boolean.
            _param.DbType = DBManager.DbBoolType;
            _param.Value = objCounter.Deleted;
            DBManager.dbHelper.PrepareParameter(ref _param);
            command.Parameters.Add(_param);

            DbParameter _param1 = command.CreateParameter();
            _param1.ParameterName = "p2_Name";
            _param1.DbType = System.Data.DbType.String;
            // A null string is sent as DBNull.Value so the column gets SQL NULL. Description below
            // is handled the same way.
            if (objCounter.Name != null)
				_param1.Value = objCounter.Name;
			else
				_param1.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref _param1);
            command.Parameters.Add(_param1);

            DbParameter _param2 = command.CreateParameter();
            _param2.ParameterName = "p3_Description";
            _param2.DbType = System.Data.DbType.String;
            if (objCounter.Description != null)
				_param2.Value = objCounter.Description;
			else
				_param2.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref _param2);
            command.Parameters.Add(_param2);

            DbParameter _param3 = command.CreateParameter();
            _param3.ParameterName = "p4_Value";
            _param3.DbType = System.Data.DbType.Int32;
            _param3.Value = objCounter.Value;
            DBManager.dbHelper.PrepareParameter(ref _param3);
            command.Parameters.Add(_param3);
            DbParameter _param4 = command.CreateParameter();
            _param4.ParameterName = "p5_MaxValue";
            _param4.DbType = System.Data.DbType.Int32;
            _param4.Value = objCounter.MaxValue;
            DBManager.dbHelper.PrepareParameter(ref _param4);
            command.Parameters.Add(_param4);
            DbParameter _param5 = command.CreateParameter();
            _param5.ParameterName = "p6_MinValue";
            _param5.DbType = System.Data.DbType.Int32;
            _param5.Value = objCounter.MinValue;
            DBManager.dbHelper.PrepareParameter(ref _param5);
            command.Parameters.Add(_param5);
            DbParameter _param6 = command.CreateParameter();
            _param6.ParameterName = "p7_Wrap";
            _param6.DbType = DBManager.DbBoolType;
            _param6.Value = objCounter.Wrap;
            DBManager.dbHelper.PrepareParameter(ref _param6);
            command.Parameters.Add(_param6);
            DbParameter _param7 = command.CreateParameter();
            _param7.ParameterName = "p8_Type";
            _param7.DbType = System.Data.DbType.Int32;
            // Enum values are given as they are, under DbType.Int32, matching the integer casts in
            // MapFromReader.
            _param7.Value = objCounter.Type;
            DBManager.dbHelper.PrepareParameter(ref _param7);
            command.Parameters.Add(_param7);
            DbParameter p9_CounterSubtype = command.CreateParameter();
            p9_CounterSubtype.ParameterName = "p9_CounterSubtype";
            p9_CounterSubtype.DbType = System.Data.DbType.Int32;
            p9_CounterSubtype.Value = objCounter.CounterSubtype;
            DBManager.dbHelper.PrepareParameter(ref p9_CounterSubtype);
            command.Parameters.Add(p9_CounterSubtype);
            DbParameter _param8 = command.CreateParameter();
            _param8.ParameterName = "p10_CounterLocationId";
            _param8.DbType = System.Data.DbType.Int32;
            _param8.Value = objCounter.CounterLocationId;
            DBManager.dbHelper.PrepareParameter(ref _param8);
            command.Parameters.Add(_param8);
            DbParameter p11_IsMaster = command.CreateParameter();
            p11_IsMaster.ParameterName = "p11_IsMaster";
            p11_IsMaster.DbType = DBManager.DbBoolType;
            p11_IsMaster.Value = objCounter.IsMaster;
            DBManager.dbHelper.PrepareParameter(ref p11_IsMaster);
            command.Parameters.Add(p11_IsMaster);
            DbParameter p12_ParentId = command.CreateParameter();
            p12_ParentId.ParameterName = "p12_ParentId";
            p12_ParentId.DbType = System.Data.DbType.Int32;
            // ParentId and ObjectId are always sent as their current values. Unlike the string
            // fields, there is no DBNull branch here.
            p12_ParentId.Value = objCounter.ParentId;
            DBManager.dbHelper.PrepareParameter(ref p12_ParentId);
            command.Parameters.Add(p12_ParentId);
            DbParameter p13_ObjectId = command.CreateParameter();
            p13_ObjectId.ParameterName = "p13_ObjectId";
            p13_ObjectId.DbType = System.Data.DbType.Int32;
            p13_ObjectId.Value = objCounter.ObjectId;
            DBManager.dbHelper.PrepareParameter(ref p13_ObjectId);
            command.Parameters.Add(p13_ObjectId);
            DbParameter p14_UnlimitedParking = command.CreateParameter();
            p14_UnlimitedParking.ParameterName = "p14_UnlimitedParking";
            p14_UnlimitedParking.DbType = DBManager.DbBoolType;
            p14_UnlimitedParking.Value = objCounter.UnlimitedParking;
            DBManager.dbHelper.PrepareParameter(ref p14_UnlimitedParking);
            command.Parameters.Add(p14_UnlimitedParking);

        }
	}
}
