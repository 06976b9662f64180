/*
 * Reads and writes Macro rows through the shared DBManager.dbHelper, building the SQL text on each
 * call from five static fragments that SetSQLs supplies. Until SetSQLs runs, those fragments are
 * empty strings, so statements come out without a table name, column list or key filter. Reads
 * build a SELECT, run it on a FentevoCommand from CreateCommand, and turn each row into a Macro
 * with MapFromReader, which reads columns by position 0 to 79. Insert and Update both bind the
 * row's values through AddParameters as p1 to p79. Update, Select and Delete add par_Id for the
 * key. The fragments are static, so one setting serves every caller in the process.
 */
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
    /// Holds no instance state. Every member is static, and callers use the class itself rather
    /// than creating instances.
    /// </summary>
    public class MacroMap
    {
		/// <summary>
		/// Appended straight after the closing IQC of the table name in Insert, with no space
		/// between them. It therefore has to carry its own leading space or parenthesis, and it
		/// must name the p1 to p79 parameters that AddParameters binds.
		/// </summary>
		protected static string InsertProperties = string.Empty;

		/// <summary>
		/// Comma-space separated column list used by the SELECT statements. Its column order must
		/// match the ordinals MapFromReader reads, and SelectPropertiesWithAlias depends on the ",
		/// " separator. The setter is private, so only SetSQLs changes it.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;

		/// <summary>
		/// Placed after " SET " in Update and followed directly by PrimaryKeyWhereClause. It must
		/// assign columns from the p1 to p79 parameters and end where the key filter can begin.
		/// </summary>
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended with no separator after the table name or after the UPDATE list in Update,
		/// Select and Delete. It must begin with its own space and refer to the par_Id parameter
		/// those methods bind.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		/// <summary>
		/// Written between two DBManager.IQC characters in every statement that names the table, so
		/// it is given bare, without its own quoting.
		/// </summary>
		protected static string TableName = string.Empty;


		/// <summary>
		/// Replaces all five fragments in one call, with no checks on them. A null argument becomes
		/// empty text wherever the fragment is concatenated. A null select, however, makes
		/// SelectPropertiesWithAlias throw when it calls Replace.
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName) {
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		/// <summary>
		/// Prefixes the first column, and each column that follows a ", ", with the alias. Example:
		/// with SelectProperties "Id, Deleted, Name" and alias "m", Replace gives "Id, m.Deleted,
		/// m.Name", and the leading "m." makes "m.Id, m.Deleted, m.Name". A separator with no space
		/// after the comma gets no prefix, and an empty list returns just "m.".
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias) {
			string properties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return properties;
		}



		/// <summary>
		/// Binds the row's fields through AddParameters and runs the statement with ExecuteInsert.
		/// The Id that call returns is written to objMacro.Id before being returned, so the
		/// caller's object carries the new key afterwards. Id itself is not one of the bound
		/// parameters.
		/// </summary>
		public static int Insert(Macro objMacro)
		{
			// With TableName "Macro", the text is "INSERT INTO ", then IQC, Macro and IQC, then
			// InsertProperties with nothing in between.
			string insert = "INSERT INTO " + 
				DBManager.IQC + TableName + DBManager.IQC +
				InsertProperties;
            // The using block disposes the command once the insert returns or throws.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = insert;
				AddParameters(command, objMacro);
                // typeof(Macro) is handed to ExecuteInsert together with the command, and the int
                // it returns becomes the row's Id.
                objMacro.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Macro));
            }
            return objMacro.Id;
		}



		/// <summary>
		/// Rewrites every mapped column of the row whose key is objMacro.Id, with UpdateProperties
		/// as the SET list and PrimaryKeyWhereClause as the filter. Returns the affected-row count
		/// from ExecuteNonQuery, which is 0 when no row has that Id. The Id must already be set on
		/// the object.
		/// </summary>
		public static int Update(Macro objMacro)
		{
			// The statement text depends only on the static fragments. Only the parameter values
			// change from row to row.
			string update = 
				"UPDATE " + DBManager.IQC + TableName + DBManager.IQC +
				" SET " + 
				UpdateProperties + 
				PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = update;
				// Bound before the p1 to p79 values. The name par_Id has to match the placeholder
				// in PrimaryKeyWhereClause, and its Int32 type matches the Id column that
				// MapFromReader reads with GetInt32.
				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = objMacro.Id;
				command.Parameters.Add(par_Id);
				AddParameters(command, objMacro);
				int intAffected = command.ExecuteNonQuery();
				return intAffected;
			}
		}



		/// <summary>
		/// Looks up one row by key and maps it, or returns null when no row matches.
		/// CommandBehavior.SingleRow tells the provider that only one row is wanted. No Deleted
		/// filter is applied, so a row flagged as deleted is still returned.
		/// </summary>
		public static Macro Select(int id)
		{
			string select = "SELECT " + SelectProperties + 
				" FROM " + 
				DBManager.IQC + TableName + DBManager.IQC +
				PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = select;
				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = id;
				command.Parameters.Add(par_Id);
				Macro objMacro = new Macro();
				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// HasRows is checked before Read. If either is false, the method returns null
					// from inside both using blocks, which still dispose the reader and the
					// command.
					if (dbReader.HasRows && dbReader.Read())
						objMacro = MapFromReader(dbReader);
					else
						return null;
				}
				return objMacro;
			}
        }



        /// <summary>
        /// Selects with no extra where clause and no extra parameters. A call with a single bool
        /// resolves to this overload rather than the one with optional arguments, because C#
        /// prefers the candidate that needs no defaults filled in.
        /// </summary>
        public static List<Macro> SelectAll(bool includeDeleted) {
			return SelectAll(includeDeleted, null, null);
		}



        /// <summary>
        /// cacheWhereClause is appended after a space exactly as given, without PrepareWhereClause.
        /// It must therefore include its own "where" keyword, and its placeholders must match
        /// dbParams. When includeDeleted is false, a Deleted filter is added: it starts with "
        /// where" if the clause is null, empty or whitespace, and with " and" otherwise. Example,
        /// with table quoting left out: clause "where Show=1" gives "SELECT ... FROM T where Show=1
        /// and Deleted=", followed by DbParamChar and "deleted".
        /// </summary>
        public static List<Macro> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null) 
		{
			string select = "SELECT " + SelectProperties + 
				" FROM " + 
				DBManager.IQC + TableName + DBManager.IQC;
			// A null clause is skipped, while an empty string is still appended as a lone space.
			if (cacheWhereClause != null)
				select += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// The SQL placeholder is DbParamChar followed by "deleted", while
					// ParameterName below is plain "deleted", so the two must stay in step. The
					// value bound is false, so only rows whose Deleted column equals false are
					// kept.
					select += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter deleted = command.CreateParameter();
					deleted.ParameterName = "deleted";
					deleted.DbType = DbType.Boolean;
					deleted.Value = false;
					DBManager.dbHelper.PrepareParameter(ref deleted);
					command.Parameters.Add(deleted);
				}
				// Each DbMapParameter becomes one DbParameter carrying its Name, ParamType and
				// Value. Each passes through PrepareParameter before being added, and a null or
				// empty list adds nothing.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter item in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = item.Name;
						par.DbType = item.ParamType;
						par.Value = item.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}
                // CommandText is set only here because select is still being extended inside the
                // using block after the command is created.
                command.CommandText = select;
                List<Macro> lstMacro = new List<Macro>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                	// Reads until Read returns false, re-testing HasRows on each pass. An empty
                	// result gives an empty list, not null.
                	while (dbReader.HasRows && dbReader.Read())
                		lstMacro.Add(MapFromReader(dbReader));
                }
                return lstMacro;
            }
        }



        /// <summary>
        /// Same as SlicedSelectAllWhere with limit 0 and offset 0, both passed on unchanged.
        /// </summary>
        public static List<Macro> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams) 
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }



        /// <summary>
        /// Runs sqlWhere through PrepareWhereClause and appends it after a space.
        /// AddOffsetLimitClauses then adds paging to the whole text, so paging follows the filter.
        /// Unlike SelectAll, no Deleted filter is added, so deleted rows come back unless sqlWhere
        /// excludes them. The entries in dbParams must match the placeholders in sqlWhere.
        /// </summary>
        public static List<Macro> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset) 
		{
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string select = "SELECT " + SelectProperties + 
				" FROM " + 
				DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// limit and offset go to the helper as given, and how 0 values are rendered is decided
			// there.
			select = DBManager.dbHelper.AddOffsetLimitClauses(select, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
                command.CommandText = select;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter item in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = item.Name;
						par.DbType = item.ParamType;
						par.Value = item.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}
                List<Macro> lstMacro = new List<Macro>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                	while (dbReader.HasRows && dbReader.Read())
                		lstMacro.Add(MapFromReader(dbReader));
                }
                return lstMacro;
            }
        }



        /// <summary>
        /// Same as SlicedSelectAllCustom with limit 0 and offset 0.
        /// </summary>
        public static List<Macro> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }



        /// <summary>
        /// Takes a complete statement rather than a where clause, still passing it through
        /// PrepareWhereClause and AddOffsetLimitClauses. Each row is mapped by position, so the
        /// statement has to return the 80 columns in SelectProperties order, for example by
        /// selecting SelectProperties or SelectPropertiesWithAlias.
        /// </summary>
        public static List<Macro> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string select = sql;
            select = DBManager.dbHelper.PrepareWhereClause(select);
			select = DBManager.dbHelper.AddOffsetLimitClauses(select, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
                command.CommandText = select;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter item in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = item.Name;
						par.DbType = item.ParamType;
						par.Value = item.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}
                List<Macro> lstMacro = new List<Macro>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                	while (dbReader.HasRows && dbReader.Read())
                		lstMacro.Add(MapFromReader(dbReader));
                }
                return lstMacro;
            }
        }



        /// <summary>
        /// Fetches with limit 1 and offset 0 and returns the first Macro, or null when nothing
        /// matches. Rows flagged deleted are not filtered out, and which row comes first depends on
        /// any ordering inside sqlWhere.
        /// </summary>
        public static Macro SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			List<Macro> lstMacro = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if(lstMacro != null && lstMacro.Count > 0) {
				return lstMacro[0];
			} else {
				return null;
			}
		}



		/// <summary>
		/// Counts rows matching sqlWhere after PrepareWhereClause, binding dbParams the same way as
		/// the select methods. ExecuteScalar returns object, whose numeric type varies by provider,
		/// so Convert.ToInt32 normalises it. A count above Int32.MaxValue would throw
		/// OverflowException.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			// No Deleted filter is added, so the count includes rows flagged deleted unless
			// sqlWhere excludes them.
			string select = "SELECT count(*) FROM " + 
				DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
                command.CommandText = select;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter item in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = item.Name;
						par.DbType = item.ParamType;
						par.Value = item.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}
				int intCount = Convert.ToInt32(command.ExecuteScalar());
                return intCount;
            }
        }



		/// <summary>
		/// Removes the row with objMacro.Id outright using DELETE, rather than setting its Deleted
		/// column. Only Id is read from objMacro, and the result is the affected-row count, 0 when
		/// no row has that Id.
		/// </summary>
		public static int Delete(Macro objMacro)
		{
			string delete = "DELETE FROM " + 
				DBManager.IQC + TableName + DBManager.IQC +
				PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = delete;
				DbParameter par_Id = command.CreateParameter();
				par_Id.DbType = DbType.Int32;
				par_Id.ParameterName = "par_Id";
				par_Id.Value = objMacro.Id;
				command.Parameters.Add(par_Id);
				int intAffected = command.ExecuteNonQuery();
				return intAffected;
			}
        }



		/// <summary>
		/// Deletes every row matching sqlWhere after PrepareWhereClause and returns how many were
		/// removed. The where text alone decides the scope, so a clause that matches every row
		/// empties the table. Placeholders in sqlWhere must match dbParams.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string delete = "DELETE FROM " + 
				DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
                command.CommandText = delete;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter item in dbParams)
					{
						DbParameter par = command.CreateParameter();
						par.ParameterName = item.Name;
						par.DbType = item.ParamType;
						par.Value = item.Value;
						DBManager.dbHelper.PrepareParameter(ref par);
						command.Parameters.Add(par);
					}
				}
				int intAffected = Convert.ToInt32(command.ExecuteNonQuery());
                return intAffected;
            }
        }



        /// <summary>
        /// Turns the reader's current row into a new Macro by ordinal, 0 to 79, without consulting
        /// column names. The query's column order must therefore match SelectProperties exactly. A
        /// DBNull column leaves that property at the value a new Macro starts with. A row with
        /// fewer than 80 columns makes IsDBNull throw once the ordinal passes the last column.
        /// </summary>
        public static Macro MapFromReader(DbDataReader dbReader)
        {
            Macro objMacro = new Macro();
            if (!dbReader.IsDBNull(0))//Id
                objMacro.Id = dbReader.GetInt32(0);
            // Deleted and Show go through Convert.ToBoolean on the raw value, so numeric storage
            // also works: 1 becomes true and 0 becomes false.
            if (!dbReader.IsDBNull(1))//Deleted
                objMacro.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            // Name and Description are the only text columns, and both are read with GetString.
            if (!dbReader.IsDBNull(2))//Name
                objMacro.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))//Description
                objMacro.Description = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))//Show
                objMacro.Show = Convert.ToBoolean(dbReader.GetValue(4));
            if (!dbReader.IsDBNull(5))//EventId
                objMacro.EventId = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6))//EventReader
                objMacro.EventReader = dbReader.GetInt32(6);
            // Integer columns are read with GetInt32, matching the DbType.Int32 that AddParameters
            // uses when writing them.
            if (!dbReader.IsDBNull(7))//Output0
                objMacro.Output0 = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8))//Output1
                objMacro.Output1 = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9))//Output2
                objMacro.Output2 = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10))//Output3
                objMacro.Output3 = dbReader.GetInt32(10);
            // Input conditions and their macros alternate: each condition sits at an odd ordinal
            // and its macro at the next even one, starting at 11 and 12.
            if (!dbReader.IsDBNull(11))//Input0Condition
                objMacro.Input0Condition = dbReader.GetInt32(11);
            if (!dbReader.IsDBNull(12))//Input0Macro
                objMacro.Input0Macro = dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13))//Input1Condition
                objMacro.Input1Condition = dbReader.GetInt32(13);
            if (!dbReader.IsDBNull(14))//Input1Macro
                objMacro.Input1Macro = dbReader.GetInt32(14);
            if (!dbReader.IsDBNull(15))//Input2Condition
                objMacro.Input2Condition = dbReader.GetInt32(15);
            if (!dbReader.IsDBNull(16))//Input2Macro
                objMacro.Input2Macro = dbReader.GetInt32(16);
            if (!dbReader.IsDBNull(17))//Input3Condition
                objMacro.Input3Condition = dbReader.GetInt32(17);
            if (!dbReader.IsDBNull(18))//Input3Macro
                objMacro.Input3Macro = dbReader.GetInt32(18);
            if (!dbReader.IsDBNull(19))//Input4Condition
                objMacro.Input4Condition = dbReader.GetInt32(19);
            if (!dbReader.IsDBNull(20))//Input4Macro
                objMacro.Input4Macro = dbReader.GetInt32(20);
            if (!dbReader.IsDBNull(21))//Input5Condition
                objMacro.Input5Condition = dbReader.GetInt32(21);
            if (!dbReader.IsDBNull(22))//Input5Macro
                objMacro.Input5Macro = dbReader.GetInt32(22);
            if (!dbReader.IsDBNull(23))//Input6Condition
                objMacro.Input6Condition = dbReader.GetInt32(23);
            if (!dbReader.IsDBNull(24))//Input6Macro
                objMacro.Input6Macro = dbReader.GetInt32(24);
            if (!dbReader.IsDBNull(25))//Input7Condition
                objMacro.Input7Condition = dbReader.GetInt32(25);
            if (!dbReader.IsDBNull(26))//Input7Macro
                objMacro.Input7Macro = dbReader.GetInt32(26);
            // Time slots 0 to 3 occupy ordinals 27 to 34 as duration-then-macro pairs, between
            // Input7 and Reader1.
            if (!dbReader.IsDBNull(27))//Time0Duration
                objMacro.Time0Duration = dbReader.GetInt32(27);
            if (!dbReader.IsDBNull(28))//Time0Macro
                objMacro.Time0Macro = dbReader.GetInt32(28);
            if (!dbReader.IsDBNull(29))//Time1Duration
                objMacro.Time1Duration = dbReader.GetInt32(29);
            if (!dbReader.IsDBNull(30))//Time1Macro
                objMacro.Time1Macro = dbReader.GetInt32(30);
            if (!dbReader.IsDBNull(31))//Time2Duration
                objMacro.Time2Duration = dbReader.GetInt32(31);
            if (!dbReader.IsDBNull(32))//Time2Macro
                objMacro.Time2Macro = dbReader.GetInt32(32);
            if (!dbReader.IsDBNull(33))//Time3Duration
                objMacro.Time3Duration = dbReader.GetInt32(33);
            if (!dbReader.IsDBNull(34))//Time3Macro
                objMacro.Time3Macro = dbReader.GetInt32(34);
            // Column order is not grouped by name. Reader1 to Reader4 are 35 to 38, Output4 to
            // Output15 are 39 to 50, and the Input8 to Input15 pairs are 51 to 66. Type is 67, and
            // Reader5 to Reader16 are 68 to 79. A new column needs a new ordinal after 79 here and
            // a matching p80 parameter in AddParameters.
            if (!dbReader.IsDBNull(35))//Reader1
                objMacro.Reader1 = dbReader.GetInt32(35);
            if (!dbReader.IsDBNull(36))//Reader2
                objMacro.Reader2 = dbReader.GetInt32(36);
            if (!dbReader.IsDBNull(37))//Reader3
                objMacro.Reader3 = dbReader.GetInt32(37);
            if (!dbReader.IsDBNull(38))//Reader4
                objMacro.Reader4 = dbReader.GetInt32(38);
            // Output4 onward follows Reader4 rather than Output3, which sits back at ordinal 10.
            if (!dbReader.IsDBNull(39))//Output4
                objMacro.Output4 = dbReader.GetInt32(39);
            if (!dbReader.IsDBNull(40))//Output5
                objMacro.Output5 = dbReader.GetInt32(40);
            if (!dbReader.IsDBNull(41))//Output6
                objMacro.Output6 = dbReader.GetInt32(41);
            if (!dbReader.IsDBNull(42))//Output7
                objMacro.Output7 = dbReader.GetInt32(42);
            if (!dbReader.IsDBNull(43))//Output8
                objMacro.Output8 = dbReader.GetInt32(43);
            if (!dbReader.IsDBNull(44))//Output9
                objMacro.Output9 = dbReader.GetInt32(44);
            if (!dbReader.IsDBNull(45))//Output10
                objMacro.Output10 = dbReader.GetInt32(45);
            if (!dbReader.IsDBNull(46))//Output11
                objMacro.Output11 = dbReader.GetInt32(46);
            if (!dbReader.IsDBNull(47))//Output12
                objMacro.Output12 = dbReader.GetInt32(47);
            if (!dbReader.IsDBNull(48))//Output13
                objMacro.Output13 = dbReader.GetInt32(48);
            if (!dbReader.IsDBNull(49))//Output14
                objMacro.Output14 = dbReader.GetInt32(49);
            if (!dbReader.IsDBNull(50))//Output15
                objMacro.Output15 = dbReader.GetInt32(50);
            // Input8 to Input15 resume the condition-and-macro pairs that Input0 to Input7 began,
            // keeping conditions on odd ordinals.
            if (!dbReader.IsDBNull(51))//Input8Condition
                objMacro.Input8Condition = dbReader.GetInt32(51);
            if (!dbReader.IsDBNull(52))//Input8Macro
                objMacro.Input8Macro = dbReader.GetInt32(52);
            if (!dbReader.IsDBNull(53))//Input9Condition
                objMacro.Input9Condition = dbReader.GetInt32(53);
            if (!dbReader.IsDBNull(54))//Input9Macro
                objMacro.Input9Macro = dbReader.GetInt32(54);
            if (!dbReader.IsDBNull(55))//Input10Condition
                objMacro.Input10Condition = dbReader.GetInt32(55);
            if (!dbReader.IsDBNull(56))//Input10Macro
                objMacro.Input10Macro = dbReader.GetInt32(56);
            if (!dbReader.IsDBNull(57))//Input11Condition
                objMacro.Input11Condition = dbReader.GetInt32(57);
            if (!dbReader.IsDBNull(58))//Input11Macro
                objMacro.Input11Macro = dbReader.GetInt32(58);
            if (!dbReader.IsDBNull(59))//Input12Condition
                objMacro.Input12Condition = dbReader.GetInt32(59);
            if (!dbReader.IsDBNull(60))//Input12Macro
                objMacro.Input12Macro = dbReader.GetInt32(60);
            if (!dbReader.IsDBNull(61))//Input13Condition
                objMacro.Input13Condition = dbReader.GetInt32(61);
            if (!dbReader.IsDBNull(62))//Input13Macro
                objMacro.Input13Macro = dbReader.GetInt32(62);
            if (!dbReader.IsDBNull(63))//Input14Condition
                objMacro.Input14Condition = dbReader.GetInt32(63);
            if (!dbReader.IsDBNull(64))//Input14Macro
                objMacro.Input14Macro = dbReader.GetInt32(64);
            if (!dbReader.IsDBNull(65))//Input15Condition
                objMacro.Input15Condition = dbReader.GetInt32(65);
            if (!dbReader.IsDBNull(66))//Input15Macro
                objMacro.Input15Macro = dbReader.GetInt32(66);
            // The int is cast straight to PelmeRia.MacroType. An enum cast does not check the
            // value, so a number with no named member is kept as is.
            if (!dbReader.IsDBNull(67))//Type
                objMacro.Type = (PelmeRia.MacroType)dbReader.GetInt32(67);
            // Reader5 to Reader16 come after Type, at 68 to 79, rather than next to Reader1 to
            // Reader4.
            if (!dbReader.IsDBNull(68))//Reader5
                objMacro.Reader5 = dbReader.GetInt32(68);
            if (!dbReader.IsDBNull(69))//Reader6
                objMacro.Reader6 = dbReader.GetInt32(69);
            if (!dbReader.IsDBNull(70))//Reader7
                objMacro.Reader7 = dbReader.GetInt32(70);
            if (!dbReader.IsDBNull(71))//Reader8
                objMacro.Reader8 = dbReader.GetInt32(71);
            if (!dbReader.IsDBNull(72))//Reader9
                objMacro.Reader9 = dbReader.GetInt32(72);
            if (!dbReader.IsDBNull(73))//Reader10
                objMacro.Reader10 = dbReader.GetInt32(73);
            if (!dbReader.IsDBNull(74))//Reader11
                objMacro.Reader11 = dbReader.GetInt32(74);
            if (!dbReader.IsDBNull(75))//Reader12
                objMacro.Reader12 = dbReader.GetInt32(75);
            if (!dbReader.IsDBNull(76))//Reader13
                objMacro.Reader13 = dbReader.GetInt32(76);
            if (!dbReader.IsDBNull(77))//Reader14
                objMacro.Reader14 = dbReader.GetInt32(77);
            if (!dbReader.IsDBNull(78))//Reader15
                objMacro.Reader15 = dbReader.GetInt32(78);
            if (!dbReader.IsDBNull(79))//Reader16
                objMacro.Reader16 = dbReader.GetInt32(79);
            // Each call returns a new object. The reader stays on the same row, and advancing it
            // is up to the caller.
            return objMacro;
        }



	    /// <summary>
	    /// Adds the 79 non-key values of objMacro to the command as p1 to p79. The number in each
	    /// name equals the ordinal MapFromReader uses for that column, so p67_Type matches ordinal
	    /// 67. Id is not included: Insert gets it from ExecuteInsert, and Update binds it
	    /// separately as par_Id. Each parameter passes through PrepareParameter before being added.
	    /// The names must match the placeholders in InsertProperties and UpdateProperties.
	    /// </summary>
	    public static void AddParameters(FentevoCommand command, Macro objMacro)
		{
            // Booleans use DBManager.DbBoolType, so their database type follows the helper's
            // setting. SelectAll's deleted filter uses DbType.Boolean directly.
            DbParameter p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objMacro.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);
            DbParameter p2_Name = command.CreateParameter();
            p2_Name.ParameterName = "p2_Name";
            p2_Name.DbType = System.Data.DbType.String;
		    // A null Name is sent as DBNull.Value, since ADO.NET expects DBNull.Value rather than
		    // null for a SQL NULL.
		    if (objMacro.Name != null)
				p2_Name.Value = objMacro.Name;
			else
				p2_Name.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2_Name);
            command.Parameters.Add(p2_Name);
            DbParameter p3_Description = command.CreateParameter();
            p3_Description.ParameterName = "p3_Description";
            p3_Description.DbType = System.Data.DbType.String;
		    // Same null handling as Name. The int and bool properties below are assigned directly,
		    // with no null check.
		    if (objMacro.Description != null)
				p3_Description.Value = objMacro.Description;
			else
				p3_Description.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p3_Description);
            command.Parameters.Add(p3_Description);
            // Show is bound like Deleted, with DbBoolType, and is read back through
            // Convert.ToBoolean.
            DbParameter p4_Show = command.CreateParameter();
            p4_Show.ParameterName = "p4_Show";
            p4_Show.DbType = DBManager.DbBoolType;
            p4_Show.Value = objMacro.Show;
            DBManager.dbHelper.PrepareParameter(ref p4_Show);
            command.Parameters.Add(p4_Show);
            // EventId and EventReader take p5 and p6, matching ordinals 5 and 6 in MapFromReader.
            DbParameter p5_EventId = command.CreateParameter();
            p5_EventId.ParameterName = "p5_EventId";
            p5_EventId.DbType = System.Data.DbType.Int32;
            p5_EventId.Value = objMacro.EventId;
            DBManager.dbHelper.PrepareParameter(ref p5_EventId);
            command.Parameters.Add(p5_EventId);
            DbParameter p6_EventReader = command.CreateParameter();
            p6_EventReader.ParameterName = "p6_EventReader";
            p6_EventReader.DbType = System.Data.DbType.Int32;
            p6_EventReader.Value = objMacro.EventReader;
            DBManager.dbHelper.PrepareParameter(ref p6_EventReader);
            command.Parameters.Add(p6_EventReader);
            // Output0 to Output3 take p7 to p10. Output4 to Output15 come later, at p39 to p50,
            // following column order rather than name order.
            DbParameter p7_Output0 = command.CreateParameter();
            p7_Output0.ParameterName = "p7_Output0";
            p7_Output0.DbType = System.Data.DbType.Int32;
            p7_Output0.Value = objMacro.Output0;
            DBManager.dbHelper.PrepareParameter(ref p7_Output0);
            command.Parameters.Add(p7_Output0);
            DbParameter p8_Output1 = command.CreateParameter();
            p8_Output1.ParameterName = "p8_Output1";
            p8_Output1.DbType = System.Data.DbType.Int32;
            p8_Output1.Value = objMacro.Output1;
            DBManager.dbHelper.PrepareParameter(ref p8_Output1);
            command.Parameters.Add(p8_Output1);
            DbParameter p9_Output2 = command.CreateParameter();
            p9_Output2.ParameterName = "p9_Output2";
            p9_Output2.DbType = System.Data.DbType.Int32;
            p9_Output2.Value = objMacro.Output2;
            DBManager.dbHelper.PrepareParameter(ref p9_Output2);
            command.Parameters.Add(p9_Output2);
            DbParameter p10_Output3 = command.CreateParameter();
            p10_Output3.ParameterName = "p10_Output3";
            p10_Output3.DbType = System.Data.DbType.Int32;
            p10_Output3.Value = objMacro.Output3;
            DBManager.dbHelper.PrepareParameter(ref p10_Output3);
            command.Parameters.Add(p10_Output3);
            // Input0 to Input7 bind as condition-and-macro pairs at p11 to p26, with each
            // condition at the odd number.
            DbParameter p11_Input0Condition = command.CreateParameter();
            p11_Input0Condition.ParameterName = "p11_Input0Condition";
            p11_Input0Condition.DbType = System.Data.DbType.Int32;
            p11_Input0Condition.Value = objMacro.Input0Condition;
            DBManager.dbHelper.PrepareParameter(ref p11_Input0Condition);
            command.Parameters.Add(p11_Input0Condition);
            DbParameter p12_Input0Macro = command.CreateParameter();
            p12_Input0Macro.ParameterName = "p12_Input0Macro";
            p12_Input0Macro.DbType = System.Data.DbType.Int32;
            p12_Input0Macro.Value = objMacro.Input0Macro;
            DBManager.dbHelper.PrepareParameter(ref p12_Input0Macro);
            command.Parameters.Add(p12_Input0Macro);
            DbParameter p13_Input1Condition = command.CreateParameter();
            p13_Input1Condition.ParameterName = "p13_Input1Condition";
            p13_Input1Condition.DbType = System.Data.DbType.Int32;
            p13_Input1Condition.Value = objMacro.Input1Condition;
            DBManager.dbHelper.PrepareParameter(ref p13_Input1Condition);
            command.Parameters.Add(p13_Input1Condition);
            DbParameter p14_Input1Macro = command.CreateParameter();
            p14_Input1Macro.ParameterName = "p14_Input1Macro";
            p14_Input1Macro.DbType = System.Data.DbType.Int32;
            p14_Input1Macro.Value = objMacro.Input1Macro;
            DBManager.dbHelper.PrepareParameter(ref p14_Input1Macro);
            command.Parameters.Add(p14_Input1Macro);
            DbParameter p15_Input2Condition = command.CreateParameter();
            p15_Input2Condition.ParameterName = "p15_Input2Condition";
            p15_Input2Condition.DbType = System.Data.DbType.Int32;
            p15_Input2Condition.Value = objMacro.Input2Condition;
            DBManager.dbHelper.PrepareParameter(ref p15_Input2Condition);
            command.Parameters.Add(p15_Input2Condition);
            DbParameter p16_Input2Macro = command.CreateParameter();
            p16_Input2Macro.ParameterName = "p16_Input2Macro";
            p16_Input2Macro.DbType = System.Data.DbType.Int32;
            p16_Input2Macro.Value = objMacro.Input2Macro;
            DBManager.dbHelper.PrepareParameter(ref p16_Input2Macro);
            command.Parameters.Add(p16_Input2Macro);
            DbParameter p17_Input3Condition = command.CreateParameter();
            p17_Input3Condition.ParameterName = "p17_Input3Condition";
            p17_Input3Condition.DbType = System.Data.DbType.Int32;
            p17_Input3Condition.Value = objMacro.Input3Condition;
            DBManager.dbHelper.PrepareParameter(ref p17_Input3Condition);
            command.Parameters.Add(p17_Input3Condition);
            DbParameter p18_Input3Macro = command.CreateParameter();
            p18_Input3Macro.ParameterName = "p18_Input3Macro";
            p18_Input3Macro.DbType = System.Data.DbType.Int32;
            p18_Input3Macro.Value = objMacro.Input3Macro;
            DBManager.dbHelper.PrepareParameter(ref p18_Input3Macro);
            command.Parameters.Add(p18_Input3Macro);
            DbParameter p19_Input4Condition = command.CreateParameter();
            p19_Input4Condition.ParameterName = "p19_Input4Condition";
            p19_Input4Condition.DbType = System.Data.DbType.Int32;
            p19_Input4Condition.Value = objMacro.Input4Condition;
            DBManager.dbHelper.PrepareParameter(ref p19_Input4Condition);
            command.Parameters.Add(p19_Input4Condition);
            DbParameter p20_Input4Macro = command.CreateParameter();
            p20_Input4Macro.ParameterName = "p20_Input4Macro";
            p20_Input4Macro.DbType = System.Data.DbType.Int32;
            p20_Input4Macro.Value = objMacro.Input4Macro;
            DBManager.dbHelper.PrepareParameter(ref p20_Input4Macro);
            command.Parameters.Add(p20_Input4Macro);
            DbParameter p21_Input5Condition = command.CreateParameter();
            p21_Input5Condition.ParameterName = "p21_Input5Condition";
            p21_Input5Condition.DbType = System.Data.DbType.Int32;
            p21_Input5Condition.Value = objMacro.Input5Condition;
            DBManager.dbHelper.PrepareParameter(ref p21_Input5Condition);
            command.Parameters.Add(p21_Input5Condition);
            DbParameter p22_Input5Macro = command.CreateParameter();
            p22_Input5Macro.ParameterName = "p22_Input5Macro";
            p22_Input5Macro.DbType = System.Data.DbType.Int32;
            p22_Input5Macro.Value = objMacro.Input5Macro;
            DBManager.dbHelper.PrepareParameter(ref p22_Input5Macro);
            command.Parameters.Add(p22_Input5Macro);
            DbParameter p23_Input6Condition = command.CreateParameter();
            p23_Input6Condition.ParameterName = "p23_Input6Condition";
            p23_Input6Condition.DbType = System.Data.DbType.Int32;
            p23_Input6Condition.Value = objMacro.Input6Condition;
            DBManager.dbHelper.PrepareParameter(ref p23_Input6Condition);
            command.Parameters.Add(p23_Input6Condition);
            DbParameter p24_Input6Macro = command.CreateParameter();
            p24_Input6Macro.ParameterName = "p24_Input6Macro";
            p24_Input6Macro.DbType = System.Data.DbType.Int32;
            p24_Input6Macro.Value = objMacro.Input6Macro;
            DBManager.dbHelper.PrepareParameter(ref p24_Input6Macro);
            command.Parameters.Add(p24_Input6Macro);
            DbParameter p25_Input7Condition = command.CreateParameter();
            p25_Input7Condition.ParameterName = "p25_Input7Condition";
            p25_Input7Condition.DbType = System.Data.DbType.Int32;
            p25_Input7Condition.Value = objMacro.Input7Condition;
            DBManager.dbHelper.PrepareParameter(ref p25_Input7Condition);
            command.Parameters.Add(p25_Input7Condition);
            DbParameter p26_Input7Macro = command.CreateParameter();
            p26_Input7Macro.ParameterName = "p26_Input7Macro";
            p26_Input7Macro.DbType = System.Data.DbType.Int32;
            p26_Input7Macro.Value = objMacro.Input7Macro;
            DBManager.dbHelper.PrepareParameter(ref p26_Input7Macro);
            command.Parameters.Add(p26_Input7Macro);
            // Time slots bind as duration then macro, at p27 to p34.
            DbParameter p27_Time0Duration = command.CreateParameter();
            p27_Time0Duration.ParameterName = "p27_Time0Duration";
            p27_Time0Duration.DbType = System.Data.DbType.Int32;
            p27_Time0Duration.Value = objMacro.Time0Duration;
            DBManager.dbHelper.PrepareParameter(ref p27_Time0Duration);
            command.Parameters.Add(p27_Time0Duration);
            DbParameter p28_Time0Macro = command.CreateParameter();
            p28_Time0Macro.ParameterName = "p28_Time0Macro";
            p28_Time0Macro.DbType = System.Data.DbType.Int32;
            p28_Time0Macro.Value = objMacro.Time0Macro;
            DBManager.dbHelper.PrepareParameter(ref p28_Time0Macro);
            command.Parameters.Add(p28_Time0Macro);
            DbParameter p29_Time1Duration = command.CreateParameter();
            p29_Time1Duration.ParameterName = "p29_Time1Duration";
            p29_Time1Duration.DbType = System.Data.DbType.Int32;
            p29_Time1Duration.Value = objMacro.Time1Duration;
            DBManager.dbHelper.PrepareParameter(ref p29_Time1Duration);
            command.Parameters.Add(p29_Time1Duration);
            DbParameter p30_Time1Macro = command.CreateParameter();
            p30_Time1Macro.ParameterName = "p30_Time1Macro";
            p30_Time1Macro.DbType = System.Data.DbType.Int32;
            p30_Time1Macro.Value = objMacro.Time1Macro;
            DBManager.dbHelper.PrepareParameter(ref p30_Time1Macro);
            command.Parameters.Add(p30_Time1Macro);
            DbParameter p31_Time2Duration = command.CreateParameter();
            p31_Time2Duration.ParameterName = "p31_Time2Duration";
            p31_Time2Duration.DbType = System.Data.DbType.Int32;
            p31_Time2Duration.Value = objMacro.Time2Duration;
            DBManager.dbHelper.PrepareParameter(ref p31_Time2Duration);
            command.Parameters.Add(p31_Time2Duration);
            DbParameter p32_Time2Macro = command.CreateParameter();
            p32_Time2Macro.ParameterName = "p32_Time2Macro";
            p32_Time2Macro.DbType = System.Data.DbType.Int32;
            p32_Time2Macro.Value = objMacro.Time2Macro;
            DBManager.dbHelper.PrepareParameter(ref p32_Time2Macro);
            command.Parameters.Add(p32_Time2Macro);
            DbParameter p33_Time3Duration = command.CreateParameter();
            p33_Time3Duration.ParameterName = "p33_Time3Duration";
            p33_Time3Duration.DbType = System.Data.DbType.Int32;
            p33_Time3Duration.Value = objMacro.Time3Duration;
            DBManager.dbHelper.PrepareParameter(ref p33_Time3Duration);
            command.Parameters.Add(p33_Time3Duration);
            DbParameter p34_Time3Macro = command.CreateParameter();
            p34_Time3Macro.ParameterName = "p34_Time3Macro";
            p34_Time3Macro.DbType = System.Data.DbType.Int32;
            p34_Time3Macro.Value = objMacro.Time3Macro;
            DBManager.dbHelper.PrepareParameter(ref p34_Time3Macro);
            command.Parameters.Add(p34_Time3Macro);
            // Reader1 to Reader4 are p35 to p38. The readers resume at p68, after Type.
            DbParameter p35_Reader1 = command.CreateParameter();
            p35_Reader1.ParameterName = "p35_Reader1";
            p35_Reader1.DbType = System.Data.DbType.Int32;
            p35_Reader1.Value = objMacro.Reader1;
            DBManager.dbHelper.PrepareParameter(ref p35_Reader1);
            command.Parameters.Add(p35_Reader1);
            DbParameter p36_Reader2 = command.CreateParameter();
            p36_Reader2.ParameterName = "p36_Reader2";
            p36_Reader2.DbType = System.Data.DbType.Int32;
            p36_Reader2.Value = objMacro.Reader2;
            DBManager.dbHelper.PrepareParameter(ref p36_Reader2);
            command.Parameters.Add(p36_Reader2);
            DbParameter p37_Reader3 = command.CreateParameter();
            p37_Reader3.ParameterName = "p37_Reader3";
            p37_Reader3.DbType = System.Data.DbType.Int32;
            p37_Reader3.Value = objMacro.Reader3;
            DBManager.dbHelper.PrepareParameter(ref p37_Reader3);
            command.Parameters.Add(p37_Reader3);
            DbParameter p38_Reader4 = command.CreateParameter();
            p38_Reader4.ParameterName = "p38_Reader4";
            p38_Reader4.DbType = System.Data.DbType.Int32;
            p38_Reader4.Value = objMacro.Reader4;
            DBManager.dbHelper.PrepareParameter(ref p38_Reader4);
            command.Parameters.Add(p38_Reader4);
            // Output4 to Output15 fill p39 to p50, directly after Reader4.
            DbParameter p39_Output4 = command.CreateParameter();
            p39_Output4.ParameterName = "p39_Output4";
            p39_Output4.DbType = System.Data.DbType.Int32;
            p39_Output4.Value = objMacro.Output4;
            DBManager.dbHelper.PrepareParameter(ref p39_Output4);
            command.Parameters.Add(p39_Output4);
            DbParameter p40_Output5 = command.CreateParameter();
            p40_Output5.ParameterName = "p40_Output5";
            p40_Output5.DbType = System.Data.DbType.Int32;
            p40_Output5.Value = objMacro.Output5;
            DBManager.dbHelper.PrepareParameter(ref p40_Output5);
            command.Parameters.Add(p40_Output5);
            DbParameter p41_Output6 = command.CreateParameter();
            p41_Output6.ParameterName = "p41_Output6";
            p41_Output6.DbType = System.Data.DbType.Int32;
            p41_Output6.Value = objMacro.Output6;
            DBManager.dbHelper.PrepareParameter(ref p41_Output6);
            command.Parameters.Add(p41_Output6);
            DbParameter p42_Output7 = command.CreateParameter();
            p42_Output7.ParameterName = "p42_Output7";
            p42_Output7.DbType = System.Data.DbType.Int32;
            p42_Output7.Value = objMacro.Output7;
            DBManager.dbHelper.PrepareParameter(ref p42_Output7);
            command.Parameters.Add(p42_Output7);
            DbParameter p43_Output8 = command.CreateParameter();
            p43_Output8.ParameterName = "p43_Output8";
            p43_Output8.DbType = System.Data.DbType.Int32;
            p43_Output8.Value = objMacro.Output8;
            DBManager.dbHelper.PrepareParameter(ref p43_Output8);
            command.Parameters.Add(p43_Output8);
            DbParameter p44_Output9 = command.CreateParameter();
            p44_Output9.ParameterName = "p44_Output9";
            p44_Output9.DbType = System.Data.DbType.Int32;
            p44_Output9.Value = objMacro.Output9;
            DBManager.dbHelper.PrepareParameter(ref p44_Output9);
            command.Parameters.Add(p44_Output9);
            DbParameter p45_Output10 = command.CreateParameter();
            p45_Output10.ParameterName = "p45_Output10";
            p45_Output10.DbType = System.Data.DbType.Int32;
            p45_Output10.Value = objMacro.Output10;
            DBManager.dbHelper.PrepareParameter(ref p45_Output10);
            command.Parameters.Add(p45_Output10);
            DbParameter p46_Output11 = command.CreateParameter();
            p46_Output11.ParameterName = "p46_Output11";
            p46_Output11.DbType = System.Data.DbType.Int32;
            p46_Output11.Value = objMacro.Output11;
            DBManager.dbHelper.PrepareParameter(ref p46_Output11);
            command.Parameters.Add(p46_Output11);
            DbParameter p47_Output12 = command.CreateParameter();
            p47_Output12.ParameterName = "p47_Output12";
            p47_Output12.DbType = System.Data.DbType.Int32;
            p47_Output12.Value = objMacro.Output12;
            DBManager.dbHelper.PrepareParameter(ref p47_Output12);
            command.Parameters.Add(p47_Output12);
            DbParameter p48_Output13 = command.CreateParameter();
            p48_Output13.ParameterName = "p48_Output13";
            p48_Output13.DbType = System.Data.DbType.Int32;
            p48_Output13.Value = objMacro.Output13;
            DBManager.dbHelper.PrepareParameter(ref p48_Output13);
            command.Parameters.Add(p48_Output13);
            DbParameter p49_Output14 = command.CreateParameter();
            p49_Output14.ParameterName = "p49_Output14";
            p49_Output14.DbType = System.Data.DbType.Int32;
            p49_Output14.Value = objMacro.Output14;
            DBManager.dbHelper.PrepareParameter(ref p49_Output14);
            command.Parameters.Add(p49_Output14);
            DbParameter p50_Output15 = command.CreateParameter();
            p50_Output15.ParameterName = "p50_Output15";
            p50_Output15.DbType = System.Data.DbType.Int32;
            p50_Output15.Value = objMacro.Output15;
            DBManager.dbHelper.PrepareParameter(ref p50_Output15);
            command.Parameters.Add(p50_Output15);
            // Input8 to Input15 continue the pairs at p51 to p66.
            DbParameter p51_Input8Condition = command.CreateParameter();
            p51_Input8Condition.ParameterName = "p51_Input8Condition";
            p51_Input8Condition.DbType = System.Data.DbType.Int32;
            p51_Input8Condition.Value = objMacro.Input8Condition;
            DBManager.dbHelper.PrepareParameter(ref p51_Input8Condition);
            command.Parameters.Add(p51_Input8Condition);
            DbParameter p52_Input8Macro = command.CreateParameter();
            p52_Input8Macro.ParameterName = "p52_Input8Macro";
            p52_Input8Macro.DbType = System.Data.DbType.Int32;
            p52_Input8Macro.Value = objMacro.Input8Macro;
            DBManager.dbHelper.PrepareParameter(ref p52_Input8Macro);
            command.Parameters.Add(p52_Input8Macro);
            DbParameter p53_Input9Condition = command.CreateParameter();
            p53_Input9Condition.ParameterName = "p53_Input9Condition";
            p53_Input9Condition.DbType = System.Data.DbType.Int32;
            p53_Input9Condition.Value = objMacro.Input9Condition;
            DBManager.dbHelper.PrepareParameter(ref p53_Input9Condition);
            command.Parameters.Add(p53_Input9Condition);
            DbParameter p54_Input9Macro = command.CreateParameter();
            p54_Input9Macro.ParameterName = "p54_Input9Macro";
            p54_Input9Macro.DbType = System.Data.DbType.Int32;
            p54_Input9Macro.Value = objMacro.Input9Macro;
            DBManager.dbHelper.PrepareParameter(ref p54_Input9Macro);
            command.Parameters.Add(p54_Input9Macro);
            DbParameter p55_Input10Condition = command.CreateParameter();
            p55_Input10Condition.ParameterName = "p55_Input10Condition";
            p55_Input10Condition.DbType = System.Data.DbType.Int32;
            p55_Input10Condition.Value = objMacro.Input10Condition;
            DBManager.dbHelper.PrepareParameter(ref p55_Input10Condition);
            command.Parameters.Add(p55_Input10Condition);
            DbParameter p56_Input10Macro = command.CreateParameter();
            p56_Input10Macro.ParameterName = "p56_Input10Macro";
            p56_Input10Macro.DbType = System.Data.DbType.Int32;
            p56_Input10Macro.Value = objMacro.Input10Macro;
            DBManager.dbHelper.PrepareParameter(ref p56_Input10Macro);
            command.Parameters.Add(p56_Input10Macro);
            DbParameter p57_Input11Condition = command.CreateParameter();
            p57_Input11Condition.ParameterName = "p57_Input11Condition";
            p57_Input11Condition.DbType = System.Data.DbType.Int32;
            p57_Input11Condition.Value = objMacro.Input11Condition;
            DBManager.dbHelper.PrepareParameter(ref p57_Input11Condition);
            command.Parameters.Add(p57_Input11Condition);
            DbParameter p58_Input11Macro = command.CreateParameter();
            p58_Input11Macro.ParameterName = "p58_Input11Macro";
            p58_Input11Macro.DbType = System.Data.DbType.Int32;
            p58_Input11Macro.Value = objMacro.Input11Macro;
            DBManager.dbHelper.PrepareParameter(ref p58_Input11Macro);
            command.Parameters.Add(p58_Input11Macro);
            DbParameter p59_Input12Condition = command.CreateParameter();
            p59_Input12Condition.ParameterName = "p59_Input12Condition";
            p59_Input12Condition.DbType = System.Data.DbType.Int32;
            p59_Input12Condition.Value = objMacro.Input12Condition;
            DBManager.dbHelper.PrepareParameter(ref p59_Input12Condition);
            command.Parameters.Add(p59_Input12Condition);
            DbParameter p60_Input12Macro = command.CreateParameter();
            p60_Input12Macro.ParameterName = "p60_Input12Macro";
            p60_Input12Macro.DbType = System.Data.DbType.Int32;
            p60_Input12Macro.Value = objMacro.Input12Macro;
            DBManager.dbHelper.PrepareParameter(ref p60_Input12Macro);
            command.Parameters.Add(p60_Input12Macro);
            DbParameter p61_Input13Condition = command.CreateParameter();
            p61_Input13Condition.ParameterName = "p61_Input13Condition";
            p61_Input13Condition.DbType = System.Data.DbType.Int32;
            p61_Input13Condition.Value = objMacro.Input13Condition;
            DBManager.dbHelper.PrepareParameter(ref p61_Input13Condition);
            command.Parameters.Add(p61_Input13Condition);
            DbParameter p62_Input13Macro = command.CreateParameter();
            p62_Input13Macro.ParameterName = "p62_Input13Macro";
            p62_Input13Macro.DbType = System.Data.DbType.Int32;
            p62_Input13Macro.Value = objMacro.Input13Macro;
            DBManager.dbHelper.PrepareParameter(ref p62_Input13Macro);
            command.Parameters.Add(p62_Input13Macro);
            DbParameter p63_Input14Condition = command.CreateParameter();
            p63_Input14Condition.ParameterName = "p63_Input14Condition";
            p63_Input14Condition.DbType = System.Data.DbType.Int32;
            p63_Input14Condition.Value = objMacro.Input14Condition;
            DBManager.dbHelper.PrepareParameter(ref p63_Input14Condition);
            command.Parameters.Add(p63_Input14Condition);
            DbParameter p64_Input14Macro = command.CreateParameter();
            p64_Input14Macro.ParameterName = "p64_Input14Macro";
            p64_Input14Macro.DbType = System.Data.DbType.Int32;
            p64_Input14Macro.Value = objMacro.Input14Macro;
            DBManager.dbHelper.PrepareParameter(ref p64_Input14Macro);
            command.Parameters.Add(p64_Input14Macro);
            DbParameter p65_Input15Condition = command.CreateParameter();
            p65_Input15Condition.ParameterName = "p65_Input15Condition";
            p65_Input15Condition.DbType = System.Data.DbType.Int32;
            p65_Input15Condition.Value = objMacro.Input15Condition;
            DBManager.dbHelper.PrepareParameter(ref p65_Input15Condition);
            command.Parameters.Add(p65_Input15Condition);
            DbParameter p66_Input15Macro = command.CreateParameter();
            p66_Input15Macro.ParameterName = "p66_Input15Macro";
            p66_Input15Macro.DbType = System.Data.DbType.Int32;
            p66_Input15Macro.Value = objMacro.Input15Macro;
            DBManager.dbHelper.PrepareParameter(ref p66_Input15Macro);
            command.Parameters.Add(p66_Input15Macro);
            // The MacroType value is assigned directly with DbType Int32. MapFromReader reads
            // ordinal 67 back with GetInt32 and casts it to the enum.
            DbParameter p67_Type = command.CreateParameter();
            p67_Type.ParameterName = "p67_Type";
            p67_Type.DbType = System.Data.DbType.Int32;
            p67_Type.Value = objMacro.Type;
            DBManager.dbHelper.PrepareParameter(ref p67_Type);
            command.Parameters.Add(p67_Type);
            // Reader5 to Reader16 fill p68 to p79, the last columns of the row.
            DbParameter p68_Reader5 = command.CreateParameter();
            p68_Reader5.ParameterName = "p68_Reader5";
            p68_Reader5.DbType = System.Data.DbType.Int32;
            p68_Reader5.Value = objMacro.Reader5;
            DBManager.dbHelper.PrepareParameter(ref p68_Reader5);
            command.Parameters.Add(p68_Reader5);
            DbParameter p69_Reader6 = command.CreateParameter();
            p69_Reader6.ParameterName = "p69_Reader6";
            p69_Reader6.DbType = System.Data.DbType.Int32;
            p69_Reader6.Value = objMacro.Reader6;
            DBManager.dbHelper.PrepareParameter(ref p69_Reader6);
            command.Parameters.Add(p69_Reader6);
            DbParameter p70_Reader7 = command.CreateParameter();
            p70_Reader7.ParameterName = "p70_Reader7";
            p70_Reader7.DbType = System.Data.DbType.Int32;
            p70_Reader7.Value = objMacro.Reader7;
            DBManager.dbHelper.PrepareParameter(ref p70_Reader7);
            command.Parameters.Add(p70_Reader7);
            DbParameter p71_Reader8 = command.CreateParameter();
            p71_Reader8.ParameterName = "p71_Reader8";
            p71_Reader8.DbType = System.Data.DbType.Int32;
            p71_Reader8.Value = objMacro.Reader8;
            DBManager.dbHelper.PrepareParameter(ref p71_Reader8);
            command.Parameters.Add(p71_Reader8);
            DbParameter p72_Reader9 = command.CreateParameter();
            p72_Reader9.ParameterName = "p72_Reader9";
            p72_Reader9.DbType = System.Data.DbType.Int32;
            p72_Reader9.Value = objMacro.Reader9;
            DBManager.dbHelper.PrepareParameter(ref p72_Reader9);
            command.Parameters.Add(p72_Reader9);
            DbParameter p73_Reader10 = command.CreateParameter();
            p73_Reader10.ParameterName = "p73_Reader10";
            p73_Reader10.DbType = System.Data.DbType.Int32;
            p73_Reader10.Value = objMacro.Reader10;
            DBManager.dbHelper.PrepareParameter(ref p73_Reader10);
            command.Parameters.Add(p73_Reader10);
            DbParameter p74_Reader11 = command.CreateParameter();
            p74_Reader11.ParameterName = "p74_Reader11";
            p74_Reader11.DbType = System.Data.DbType.Int32;
            p74_Reader11.Value = objMacro.Reader11;
            DBManager.dbHelper.PrepareParameter(ref p74_Reader11);
            command.Parameters.Add(p74_Reader11);
            DbParameter p75_Reader12 = command.CreateParameter();
            p75_Reader12.ParameterName = "p75_Reader12";
            p75_Reader12.DbType = System.Data.DbType.Int32;
            p75_Reader12.Value = objMacro.Reader12;
            DBManager.dbHelper.PrepareParameter(ref p75_Reader12);
            command.Parameters.Add(p75_Reader12);
            DbParameter p76_Reader13 = command.CreateParameter();
            p76_Reader13.ParameterName = "p76_Reader13";
            p76_Reader13.DbType = System.Data.DbType.Int32;
            p76_Reader13.Value = objMacro.Reader13;
            DBManager.dbHelper.PrepareParameter(ref p76_Reader13);
            command.Parameters.Add(p76_Reader13);
            DbParameter p77_Reader14 = command.CreateParameter();
            p77_Reader14.ParameterName = "p77_Reader14";
            p77_Reader14.DbType = System.Data.DbType.Int32;
            p77_Reader14.Value = objMacro.Reader14;
            DBManager.dbHelper.PrepareParameter(ref p77_Reader14);
            command.Parameters.Add(p77_Reader14);
            DbParameter p78_Reader15 = command.CreateParameter();
            p78_Reader15.ParameterName = "p78_Reader15";
            p78_Reader15.DbType = System.Data.DbType.Int32;
            p78_Reader15.Value = objMacro.Reader15;
            DBManager.dbHelper.PrepareParameter(ref p78_Reader15);
            command.Parameters.Add(p78_Reader15);
            // p79 is the highest parameter number, so InsertProperties and UpdateProperties can
            // refer to no number above it.
            DbParameter p79_Reader16 = command.CreateParameter();
            p79_Reader16.ParameterName = "p79_Reader16";
            p79_Reader16.DbType = System.Data.DbType.Int32;
            p79_Reader16.Value = objMacro.Reader16;
            DBManager.dbHelper.PrepareParameter(ref p79_Reader16);
            command.Parameters.Add(p79_Reader16);
	    }



	}
}
