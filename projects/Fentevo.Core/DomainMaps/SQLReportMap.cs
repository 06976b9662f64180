/*
 * Maps SQLReport objects to and from rows of one database table, using static methods that build
 * SQL text and run it through commands from DBManager.dbHelper. The SQL pieces (insert tail,
 * select column list, update set list, key where clause and table name) sit in static fields that
 * SetSQLs must fill before any query runs; until then they are empty strings. Every read goes
 * through MapFromReader, which reads columns by position, and Insert and Update go through
 * AddParameters, which binds the seven non-key fields by name. The key is bound separately as
 * par_Id in Update, Select and Delete.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
    public class SQLReportMap 
    {
        /// <summary>
        /// Insert appends this directly after the quoted table name with no space, so it must carry
        /// its own leading space, the column list and the VALUES part that uses the p1 to p7
        /// parameter names.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Comma-and-space separated column list. Its order must match the indexes MapFromReader
        /// reads (0 Id through 7 OutputFormat), or values land in the wrong properties.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended straight after the table name with no space added, so it must start with its
        /// own space and refer to the par_Id parameter that Update, Select and Delete bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// The fields are static, so this call replaces the SQL for every caller in the process;
        /// the class keeps no per-instance state.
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
            // Only ", " separators get the alias, for example alias "r" with "Id, Deleted, Name"
            // gives "r.Id, r.Deleted, r.Name". A list joined by "," alone gets only its first
            // column prefixed, and an empty list gives just "r.".
            string properties = (alias + "." + SelectProperties.Replace(", ", ", " + alias + "."));
            return properties;
        }


        public static int Insert(SQLReport objSQLReport)
        {
	        string selectSQL = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;
		        AddParameters(command, objSQLReport);
		        // ExecuteInsert's result is written back into the passed object, so the caller's
		        // SQLReport is changed as well as the Id being returned.
		        objSQLReport.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(SQLReport));
	        }
                        
           	return objSQLReport.Id;
        }

        public static int Update(SQLReport objSQLReport)
        {
	        // The SET list and key clause are joined with no separator, so both fragments must
	        // supply their own spacing.
	        string selectSQL = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;
		        // par_Id is added before the seven AddParameters values; the method returns the
		        // affected row count from ExecuteNonQuery.
		        DbParameter par_Id = command.CreateParameter();
		        par_Id.DbType = DbType.Int32;
		        par_Id.ParameterName = "par_Id";
		        par_Id.Value = objSQLReport.Id;
		        command.Parameters.Add(par_Id);
		        AddParameters(command, objSQLReport);
		        return command.ExecuteNonQuery();
	        }
        }

        public static SQLReport Select(int id)
        {
	        string selectSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;

		        DbParameter par_Id = command.CreateParameter();
		        par_Id.DbType = DbType.Int32;
		        par_Id.ParameterName = "par_Id";
		        par_Id.Value = id;
		        command.Parameters.Add(par_Id);

		        // This instance is replaced by MapFromReader when a row is found; when none is
		        // found the method returns null instead.
		        SQLReport objSQLReport = new SQLReport();
		        // SingleRow asks the provider for one row, and only the first row is read in any
		        // case.
		        using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
		        {
			        if (dbReader.HasRows && dbReader.Read())
				        objSQLReport = MapFromReader(dbReader);
			        else
				        return null;
		        }
		        return objSQLReport;
	        }
        }

        public static List<SQLReport> SelectAll(bool includeDeleted)
        {
            // A call with one argument binds to this overload, which forwards nulls, so no extra
            // clause or parameters are used.
            return SelectAll(includeDeleted, null, null);
        }              
        
        public static List<SQLReport> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string selectSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The clause is appended after a single space and must include its own "where"
            // keyword, because the Deleted filter below adds " and" whenever the clause is not
            // blank.
            if (cacheWhereClause != null)
                selectSQL = $"{selectSQL} {cacheWhereClause}";            
            
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        if (!includeDeleted)
		        {
			        // With no clause this gives "SELECT cols FROM table where Deleted=" plus
			        // DbParamChar and "deleted"; with "where X=1" it gives "... where X=1 and
			        // Deleted=...". A whitespace-only clause is appended above but still gets "
			        // where".
			        selectSQL = selectSQL + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
			        DbParameter paramSelect = command.CreateParameter();
			        paramSelect.ParameterName = "deleted";
			        paramSelect.DbType = DbType.Boolean;
			        paramSelect.Value = (object) false;
			        DBManager.dbHelper.PrepareParameter(ref paramSelect);
			        command.Parameters.Add(paramSelect);
		        }
                
                // Caller parameters are bound after the deleted flag; their names must match
                // placeholders in cacheWhereClause.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter cmdParam = command.CreateParameter();
                        cmdParam.ParameterName = param.Name;
                        cmdParam.DbType = param.ParamType;                        
                        cmdParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref cmdParam);
                        command.Parameters.Add(cmdParam);
                    }
                }

		        // CommandText is set only here, after the Deleted filter may have been appended,
		        // so the command runs the final text.
		        command.CommandText = selectSQL;
		        List<SQLReport> listSQLReport = new List<SQLReport>();
		        using (DbDataReader dbReader = command.ExecuteReader())
		        {
			        // An empty result gives an empty list, never null.
			        while (dbReader.HasRows && dbReader.Read())
				        listSQLReport.Add(MapFromReader(dbReader));
		        }
		        return listSQLReport;
	        }
        } 

        public static List<SQLReport> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams )
        {
            // Passes zero for both limit and offset; the SQL that yields is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0,0);
        }

        public static List<SQLReport> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
	        // Unlike SelectAll, no Deleted filter is added here, so deleted rows come back unless
	        // the caller's clause excludes them.
	        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
	        string selectSQL = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
	        // The limit and offset clauses are applied to the complete statement, after the where
	        // clause is in place.
	        selectSQL = DBManager.dbHelper.AddOffsetLimitClauses(selectSQL, limit, offset);

	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;
		        if (dbParams != null && dbParams.Count > 0)
		        {
			        foreach (DbMapParameter param in dbParams)
			        {
				        DbParameter cmdParam = command.CreateParameter();
				        cmdParam.ParameterName = param.Name;
				        cmdParam.DbType = param.ParamType;
				        cmdParam.Value = param.Value;
				        DBManager.dbHelper.PrepareParameter(ref cmdParam);
				        command.Parameters.Add(cmdParam);
			        }
		        }

		        // Rows go through MapFromReader, so the selected columns must keep
		        // SelectProperties order.
		        List<SQLReport> listSQLReport = new List<SQLReport>();
		        using (DbDataReader dbReader = command.ExecuteReader())
		        {
			        while (dbReader.HasRows && dbReader.Read())
				        listSQLReport.Add(MapFromReader(dbReader));
		        }
		        return listSQLReport;
	        }
        }

        public static List<SQLReport> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }       
        
        public static List<SQLReport> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement, so its columns must come back in
            // MapFromReader's positional order (Id, Deleted, name, description, statement,
            // parameters, widths, output format).
            string selectSQL = sql;
            // PrepareWhereClause is run on the full statement here, not on a where clause alone as
            // in the other methods.
            selectSQL = DBManager.dbHelper.PrepareWhereClause(selectSQL);
            selectSQL = DBManager.dbHelper.AddOffsetLimitClauses(selectSQL, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = selectSQL;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter cmdParam = command.CreateParameter();
                        cmdParam.ParameterName = param.Name;
                        cmdParam.DbType = param.ParamType;
                        cmdParam.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref cmdParam);
                        command.Parameters.Add(cmdParam);
                    }
                }

                List<SQLReport> listSQLReport = new List<SQLReport>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        listSQLReport.Add(MapFromReader(dbReader));
                }
                return listSQLReport;
            }
        }

        public static SQLReport SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams )
        {
            // Asks for a slice of one row at offset zero and returns its first element, or null
            // when nothing matched.
            List<SQLReport> listSQLReport = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (listSQLReport != null && listSQLReport.Count > 0)
                return listSQLReport[0];
            else
                return null;
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams )
        {
	        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
	        // count(*) ignores SelectProperties, and the same prepared clause as
	        // SlicedSelectAllWhere decides which rows are counted, with no Deleted filter.
	        string selectSQL = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
	        
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;
		        if (dbParams != null && dbParams.Count > 0)
		        {
			        foreach (DbMapParameter param in dbParams)
			        {
				        DbParameter cmdParam = command.CreateParameter();
				        cmdParam.ParameterName = param.Name;
				        cmdParam.DbType = param.ParamType;
				        cmdParam.Value = param.Value;
				        DBManager.dbHelper.PrepareParameter(ref cmdParam);
				        command.Parameters.Add(cmdParam);
			        }
		        }

		        // Convert.ToInt32 accepts whatever numeric type the provider returns for the
		        // count, such as a 64-bit integer; a count beyond the int range throws
		        // OverflowException.
		        int count = Convert.ToInt32(command.ExecuteScalar());

		        return count;
	        }
        }

        public static int Delete(SQLReport objSQLReport)
        {
	        // A physical delete by key, separate from the Deleted flag that SelectAll filters on;
	        // only the object's Id is read.
	        string selectSQL = "" + "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;

		        DbParameter par_Id = command.CreateParameter();
		        par_Id.DbType = DbType.Int32;
		        par_Id.ParameterName = "par_Id";
		        par_Id.Value = objSQLReport.Id;
		        command.Parameters.Add(par_Id);

		        return command.ExecuteNonQuery();
	        }
        }

        /// <summary>
        /// The prepared clause alone decides which rows are removed, and the method returns the
        /// number of rows the database reports as deleted.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams )
        {
	        sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
	        string selectSQL = "" + "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
	        using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
	        {
		        command.CommandText = selectSQL;
		        if (dbParams != null && dbParams.Count > 0)
		        {
			        foreach (DbMapParameter param in dbParams)
			        {
				        DbParameter cmdParam = command.CreateParameter();
				        cmdParam.ParameterName = param.Name;
				        cmdParam.DbType = param.ParamType;
				        cmdParam.Value = param.Value;
				        DBManager.dbHelper.PrepareParameter(ref cmdParam);
				        command.Parameters.Add(cmdParam);
			        }
		        }
		        
		        int deleted = Convert.ToInt32(command.ExecuteNonQuery());
		        return deleted;
	        }
        }

        /// <summary>
        /// Reads by column index, not by name. A NULL column leaves that property at the value a
        /// new SQLReport has by default.
        /// </summary>
        public static SQLReport MapFromReader(DbDataReader dbReader)
        {
	        SQLReport objSQLReport = new SQLReport();
	        if (!dbReader.IsDBNull(0))
		        objSQLReport.Id = dbReader.GetInt32(0);
	        if (!dbReader.IsDBNull(1))
		        objSQLReport.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
	        if (!dbReader.IsDBNull(2))
		        objSQLReport.SQLReportName = dbReader.GetString(2);
	        if (!dbReader.IsDBNull(3))
		        objSQLReport.Description = dbReader.GetString(3);
	        if (!dbReader.IsDBNull(4))
		        objSQLReport.SQLStatement = dbReader.GetString(4);
	        if (!dbReader.IsDBNull(5))
		        objSQLReport.SQLParameters = dbReader.GetString(5);
	        if (!dbReader.IsDBNull(6))
		        objSQLReport.ColumnsWidths = dbReader.GetString(6);
	        if (!dbReader.IsDBNull(7))
		        objSQLReport.OutputFormat = (FileFormat)dbReader.GetInt32(7);
	        return objSQLReport;
        }

        /// <summary>
        /// Binds the seven non-key fields as p1_Deleted to p7_OutputFormat; these names must match
        /// the placeholders in InsertProperties and UpdateProperties. Id is not bound here, so
        /// Update adds it itself. Each parameter goes through PrepareParameter before it is added.
        /// </summary>
        public static void AddParameters(FentevoCommand command, SQLReport objSQLReport)
        {
            DbParameter param_Deleted = command.CreateParameter();
            param_Deleted.ParameterName = "p1_Deleted"; // The parameter name should match the corresponding column name
            // The Deleted value uses DBManager.DbBoolType here, while the SelectAll filter sets
            // DbType.Boolean.
            param_Deleted.DbType = DBManager.DbBoolType; // Set the data type
            param_Deleted.Value = objSQLReport.Deleted; // Set the value
            DBManager.dbHelper.PrepareParameter(ref param_Deleted);
            command.Parameters.Add(param_Deleted);
            
            DbParameter param_SQLReportName = command.CreateParameter();
            param_SQLReportName.ParameterName = "p2_SQLReportName"; // The parameter name should match the corresponding column name
            param_SQLReportName.DbType = DbType.String; // Set the data type
            // A null string is sent as DBNull.Value, which is how ADO.NET passes SQL NULL in a
            // parameter; the same pattern repeats for the other string fields.
            if (objSQLReport.SQLReportName != null)
	            param_SQLReportName.Value = objSQLReport.SQLReportName; // Set the value
            else
	            param_SQLReportName.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_SQLReportName);
            command.Parameters.Add(param_SQLReportName);
            
            DbParameter param_Description = command.CreateParameter();
            param_Description.ParameterName = "p3_Description"; // The parameter name should match the corresponding column name
            param_Description.DbType = DbType.String; // Set the data type
            if (objSQLReport.Description != null)
	            param_Description.Value = objSQLReport.Description; // Set the value
            else
	            param_Description.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_Description);
            command.Parameters.Add(param_Description);
            
            DbParameter param_SQLStatement = command.CreateParameter();
            param_SQLStatement.ParameterName = "p4_SQLStatement"; // The parameter name should match the corresponding column name
            param_SQLStatement.DbType = DbType.String; // Set the data type
            if (objSQLReport.SQLStatement != null)
	            param_SQLStatement.Value = objSQLReport.SQLStatement; // Set the value
            else
	            param_SQLStatement.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_SQLStatement);
            command.Parameters.Add(param_SQLStatement);
            
            DbParameter param_SQLParameters = command.CreateParameter();
            param_SQLParameters.ParameterName = "p5_SQLParameters"; // The parameter name should match the corresponding column name
            param_SQLParameters.DbType = DbType.String; // Set the data type
            if (objSQLReport.SQLParameters != null)
	            param_SQLParameters.Value = objSQLReport.SQLParameters; // Set the value
            else
	            param_SQLParameters.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_SQLParameters);
            command.Parameters.Add(param_SQLParameters);
            
            DbParameter param_ColumnsWidths = command.CreateParameter();
            param_ColumnsWidths.ParameterName = "p6_ColumnsWidths"; // The parameter name should match the corresponding column name
            param_ColumnsWidths.DbType = DbType.String; // Set the data type
            if (objSQLReport.ColumnsWidths != null)
	            param_ColumnsWidths.Value = objSQLReport.ColumnsWidths; // Set the value
            else
	            param_ColumnsWidths.Value = System.DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref param_ColumnsWidths);
            command.Parameters.Add(param_ColumnsWidths);
            
            DbParameter param_OutputFormat = command.CreateParameter();
            param_OutputFormat.ParameterName = "p7_OutputFormat"; // The parameter name should match the corresponding column name
            param_OutputFormat.DbType = DbType.Int32; // Set the data type
            // OutputFormat is an enum value type, so it needs no null check and is sent with
            // DbType.Int32.
            param_OutputFormat.Value = objSQLReport.OutputFormat; // Set the value
            DBManager.dbHelper.PrepareParameter(ref param_OutputFormat);
            command.Parameters.Add(param_OutputFormat);
        }
    }
}
