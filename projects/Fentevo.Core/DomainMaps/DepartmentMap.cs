/*
 * Builds and runs parameterized SQL for a Department table and turns result rows into Department
 * objects. The SQL fragments (insert tail, select column list, update set list, key where clause
 * and table name) live in static fields that SetSQLs fills. SetSQLs must therefore run before any
 * other method here, or the statements are built from empty strings. Every query method gets a
 * command from DBManager.dbHelper, attaches parameters, runs it and maps each row with
 * MapFromReader. MapFromReader reads columns by position, so it depends on the column order in
 * SelectProperties. Insert and Update share AddParameters, whose parameter names must match the
 * placeholders inside the stored insert and update fragments.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Defines SQL statements and maping methods for a Department.
    /// </summary>
    public class DepartmentMap
    {
        /// <summary>
        /// Tail of the INSERT statement, appended right after the table name with no space in
        /// between. It has to supply the column list and a VALUES part that refers to the p1_ to
        /// p14_ parameters bound by AddParameters.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// Gets the select properties.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// The update properties
        /// </summary>
        protected static string UpdateProperties = string.Empty;

        /// <summary>
        /// The primary key where clause
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;

        /// <summary>
        /// The table name
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Sets the SQL.
        /// </summary>
        /// <param name="insert">The insert.</param>
        /// <param name="select">The select.</param>
        /// <param name="update">The update.</param>
        /// <param name="primaryKeyWhereClause">The primary key where clause.</param>
        /// <param name="tableName">Name of the table.</param>
        public static void SetSQLs(String insert, String select, String update, String primaryKeyWhereClause, String tableName)
        {
            // All five fields are shared static state, so one call sets the SQL for every caller
            // in the process, and a later call replaces it for all statements built afterwards.
            InsertProperties = insert;
            // MapFromReader reads this list by position, so it must hold 15 columns in this order:
            // Id, Deleted, Name, Code, DepartmentHeadId, DepartmentHeadDeputyId, ParentId, Type,
            // lft, rgt, Position, FullName, DefaultPassageId, LAReplacementRequired,
            // LAMiddleAddresseeRequired. Columns must be separated by exactly ", " for
            // SelectPropertiesWithAlias to prefix each one.
            SelectProperties = select;
            // Placed right after " SET " and directly followed by PrimaryKeyWhereClause, so it
            // assigns columns from the p1_ to p14_ parameters and needs no trailing separator of
            // its own.
            UpdateProperties = update;
            // Concatenated with no separator after the table name or the update list, so it has to
            // begin with its own space and "where". Update, Select and Delete bind only par_Id for
            // it.
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            // Every statement wraps this name in DBManager.IQC on both sides, so it is stored
            // bare.
            TableName = tableName;
        }

        /// <summary>
        /// Appends the given alias to every property name in the select clause.
        /// </summary>
        /// <param name="alias">The alias.</param>
        /// <returns></returns>
        public static String SelectPropertiesWithAlias(String alias)
        {
            // The alias is prefixed to the first column and to each column that follows ", ". For
            // SelectProperties "Id, Deleted, Name" and alias "d", the result is "d.Id, d.Deleted,
            // d.Name". A list joined by a bare comma would only get its first column prefixed.
            String returnValue = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return returnValue;
        }

        #region CRUD(CreateReadUpdateDelete) operations

        /// <summary>
        /// Inserts the specified Department.
        /// </summary>
        /// <param name="objDepartment">The Department.</param>
        public static Int32 Insert(Department objDepartment)
        {
            // No space is added between the closing IQC and InsertProperties, so that fragment has
            // to start with its own space or opening parenthesis.
            String sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                // Only the 14 p-prefixed values are bound; no Id value is sent, so the key comes
                // back from the database instead.
                AddParameters(command, objDepartment);

                // ExecuteInsert runs the command and returns the new key. It is written back to
                // the passed object, so the caller's Department carries its Id after the call as
                // well as in the return value.
                objDepartment.Id = DBManager.dbHelper.ExecuteInsert(command, typeof (Department));
            }
            return objDepartment.Id;
        }

        /// <summary>
        /// Updates the specified Department.
        /// </summary>
        /// <param name="objDepartment">The Department.</param>
        public static Int32 Update(Department objDepartment)
        {
            // Yields "UPDATE <table> SET <update list><key clause>". The row changed is the one
            // whose key matches the object's Id, bound below as par_Id.
            String sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Add parameter par_Id                
                DbParameter dbParam_Id = command.CreateParameter();
                // par_Id is added before the fourteen values from AddParameters, so the finished
                // command holds fifteen parameters in that order.
                dbParam_Id.DbType = DbType.Int32;
                dbParam_Id.ParameterName = "par_Id";
                dbParam_Id.Value = objDepartment.Id;
                command.Parameters.Add(dbParam_Id);

                AddParameters(command, objDepartment);

                // Returns the number of rows affected, so 0 means no row had this Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Selects the Department.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns></returns>
        public static Department Select(Int32 id)
        {
            // Same key clause as Update and Delete, filled here from the id argument rather than
            // from an object.
            String sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                //Add parameter par_Id                
                DbParameter dbParam_Id = command.CreateParameter();
                dbParam_Id.DbType = DbType.Int32;
                dbParam_Id.ParameterName = "par_Id";
                dbParam_Id.Value = id;
                command.Parameters.Add(dbParam_Id);

                Department objDepartment = new Department();

                // CommandBehavior.SingleRow tells the provider that only the first row is wanted;
                // further matches are not read.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // With no matching row the method returns null from inside the using blocks,
                    // which still dispose the reader and the command. The Department created above
                    // is then discarded.
                    if (dbReader.HasRows && dbReader.Read())
                        objDepartment = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objDepartment;
            }
        }

        /// <summary>
        /// Selects the Department.
        /// </summary>
        /// <param name="includeDeleted">Load also with deleted</param>
        /// <returns></returns>
        public static List<Department> SelectAll(Boolean includeDeleted)
        {
            // Passes null for the extra clause, so the only possible filter is the Deleted check
            // added when includeDeleted is false.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// Selects the Department.
        /// </summary>
        /// <param name="includeDeleted">Load also with deleted</param>
        /// <param name="cacheWhereClause">optional 'sql where clause' for data caching. Use the variable name "deleted" for "where Deleted=@deleted" condition.</param>
        /// <param name="dbParams">optional db parameters for sql where clause caching</param>
        /// <returns></returns>
        public static List<Department> SelectAll(Boolean includeDeleted, String cacheWhereClause=null, List<DbMapParameter> dbParams=null)
        {
            // cacheWhereClause is appended verbatim after a space, so when given it has to include
            // its own "where" keyword. The Deleted filter below then joins it with "and".
            String sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause + "";

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // This filter is appended after cacheWhereClause, joined to it with "and" when
                    // that clause is given. The caller's clause may refer to the "deleted" parameter
                    // added here, but only when includeDeleted is false; otherwise that parameter is
                    // never added.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";

                    // The value is fixed to false, so only rows whose Deleted column equals false
                    // come back. Rows with a NULL Deleted value fail an SQL equality test and are
                    // left out too.
                    DbParameter dbParamIncDel = command.CreateParameter();
                    dbParamIncDel.ParameterName = "deleted";
                    dbParamIncDel.DbType = DbType.Boolean;
                    dbParamIncDel.Value = false;
                    // PrepareParameter takes the parameter by ref, so the helper may adjust or
                    // replace it before it is added. Every parameter in this class except par_Id
                    // passes through it.
                    DBManager.dbHelper.PrepareParameter(ref dbParamIncDel);
                    command.Parameters.Add(dbParamIncDel);
                }

                // Caller parameters are added after "deleted". A caller parameter that is also
                // named "deleted" would become a second parameter with the same name on the
                // command.
                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }

                // CommandText is set only here, after the where text has been completed by both
                // branches above.
                command.CommandText = sql;

                List<Department> lstDepartments = new List<Department>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows is tested on each pass, but Read alone ends the loop by returning
                    // false after the last row, so no match leaves an empty list.
                    while (dbReader.HasRows && dbReader.Read())
                        lstDepartments.Add(MapFromReader(dbReader));
                }

                // The result is never null: an empty table or no match gives an empty list.
                return lstDepartments;
            }
        }

        /// <summary>
        /// Selects any records from the Department with customized WHERE clause.
        /// </summary>
        /// <param name="sqlWhere">The SQL where.</param>
        /// <param name="dbParams">The database parameters.</param>
        /// <returns></returns>
        public static List<Department> SelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes 0 for both limit and offset. What zero does to the statement is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects any records from the Department with customized WHERE clause.
        /// </summary>
        /// <param name="sqlWhere">The SQL where.</param>
        /// <param name="dbParams">The database parameters.</param>
        /// <param name="limit">Limit</param>
        /// <param name="offset">Offset</param>
        /// <returns></returns>
        public static List<Department> SlicedSelectAllWhere(String sqlWhere, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            // The caller's where text is rewritten by PrepareWhereClause before use, and the
            // result is appended after a space following the table name.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // The limit and offset clauses are applied to the whole statement after the where
            // text. SelectOneWhere relies on this with a limit of 1.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Each DbMapParameter becomes a provider parameter with its name, DbType and value
                // copied over. A null or empty list adds none, so the where text must then contain
                // no placeholders.
                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }

                List<Department> lstDepartments = new List<Department>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Each row is mapped by position, so the order of SelectProperties decides
                    // which property receives which column.
                    while (dbReader.HasRows && dbReader.Read())                    
                        lstDepartments.Add(MapFromReader(dbReader));                    
                }

                return lstDepartments;
            }
        }

        /// <summary>
        /// Selects any records from the Department with customized entire SQL statement, including WHERE clause.
        /// </summary>
        /// <param name="sql">The entire SQL.</param>
        /// <param name="dbParams">The database parameters.</param>
        /// <returns></returns>
        public static List<Department> SelectAllCustom(String sql, List<DbMapParameter> dbParams)
        {
            // Same as SelectAllWhere, except the caller supplies the entire statement instead of
            // only its where part.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects any records from the Department with customized entire SQL statement, including WHERE clause.
        /// </summary>
        /// <param name="sql">The entire SQL.</param>
        /// <param name="dbParams">The database parameters.</param>
        /// <param name="limit">Limit</param>
        /// <param name="offset">Offset</param>
        /// <returns></returns>
        public static List<Department> SlicedSelectAllCustom(String sql, List<DbMapParameter> dbParams, Int32 limit, Int32 offset)
        {
            // The table name and column list come from the caller here, yet rows are still mapped
            // by MapFromReader. The statement must therefore return the same 15 columns in the
            // same order as SelectProperties. The whole text goes through PrepareWhereClause and
            // then gets the limit and offset clauses.
            String fixedSql = sql;
            fixedSql = DBManager.dbHelper.PrepareWhereClause(fixedSql);
            fixedSql = DBManager.dbHelper.AddOffsetLimitClauses(fixedSql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = fixedSql;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }

                List<Department> lstDepartments = new List<Department>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        lstDepartments.Add(MapFromReader(dbReader));
                }

                return lstDepartments;
            }
        }

        /// <summary>
        /// Selects one record from the Department with customized WHERE clause. Returns null if no items found.
        /// </summary>
        /// <param name="sqlWhere">The SQL where.</param>
        /// <param name="dbParams">The database parameters.</param>
        /// <returns></returns>
        public static Department SelectOneWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row starting at offset 0. When several rows match, which one
            // comes back depends on any ordering inside sqlWhere.
            var lstCountries = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // No match yields null rather than an empty list or an exception.
            if (lstCountries != null && lstCountries.Count > 0)
                return lstCountries[0];
            return null;
        }

        /// <summary>
        /// Selects the count of records in Department table with customized WHERE clause.
        /// </summary>
        /// <param name="sqlWhere">The SQL where.</param>
        /// <param name="dbParams">The database parameters.</param>
        /// <returns></returns>
        public static Int32 Count(String sqlWhere, List<DbMapParameter> dbParams)
        {
            // Same where handling as SlicedSelectAllWhere, but no Deleted filter is added, so rows
            // with Deleted set are counted unless sqlWhere excludes them.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            String sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }

                // ExecuteScalar returns the single count value, whose numeric type depends on the
                // provider. Convert.ToInt32 accepts integer and wider results and throws
                // OverflowException above Int32.MaxValue.
                Int32 result = Convert.ToInt32(command.ExecuteScalar());
                return result;
            }
        }

        /// <summary>
        /// Deletes the specified Department.
        /// </summary>
        /// <param name="objDepartment">The Department.</param>
        public static Int32 Delete(Department objDepartment)
        {
            // Removes the row outright with a DELETE rather than setting Deleted. Only
            // objDepartment.Id is read; the other properties play no part.
            String sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                //Add parameter par_Id                
                DbParameter dbParam_Id = command.CreateParameter();
                dbParam_Id.DbType = DbType.Int32;
                dbParam_Id.ParameterName = "par_Id";
                dbParam_Id.Value = objDepartment.Id;
                command.Parameters.Add(dbParam_Id);

                // Returns the number of deleted rows: 0 when no row had that Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes  records with customized WHERE clause.
        /// </summary>
        /// <param name="sqlWhere">The SQL where.</param>
        /// <param name="dbParams">The database parameters.</param>
        public static Int32 DeleteAllWhere(String sqlWhere, List<DbMapParameter> dbParams)
        {
            // Same where preparation as the select methods. No Deleted filter is added, so flagged
            // and unflagged rows are both removed.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // When the prepared where text is empty, this is a plain DELETE over the whole table.
            String sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                    foreach (DbMapParameter dbMapParam in dbParams)
                    {
                        DbParameter dbParam = command.CreateParameter();
                        dbParam.ParameterName = dbMapParam.Name;
                        dbParam.DbType = dbMapParam.ParamType;
                        dbParam.Value = dbMapParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbParam);
                        command.Parameters.Add(dbParam);
                    }

                // ExecuteNonQuery already returns an Int32 row count, so the conversion leaves the
                // value unchanged.
                Int32 number = Convert.ToInt32(command.ExecuteNonQuery());
                return number;
            }
        }

        #endregion

        #region Extracting objects.
        /// <summary>
        /// Maps the Department from database record.
        /// </summary>
        /// <param name="dbReader">The database reader.</param>
        /// <returns></returns>
        public static Department MapFromReader(DbDataReader dbReader)
        {
            // Columns are read by ordinal 0 to 14, so the query's select list has to follow that
            // order. A different order puts values into the wrong properties, or makes GetInt32
            // and GetString throw on a type mismatch.
            Department objDepartment = new Department();
            // A NULL column leaves the property at whatever value the Department constructor gave
            // it.
            if (!dbReader.IsDBNull(0)) objDepartment.Id = dbReader.GetInt32(0);
            // Booleans are read with GetValue and Convert.ToBoolean, so a numeric column works
            // too: 0 maps to false and 1, or any other nonzero number, to true.
            if (!dbReader.IsDBNull(1)) objDepartment.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objDepartment.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) objDepartment.Code = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objDepartment.DepartmentHeadId = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objDepartment.DepartmentHeadDeputyId = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) objDepartment.ParentId = dbReader.GetInt32(6);
            // The stored integer is cast straight to DepartmentType. C# accepts an integer with no
            // matching member as an enum value without error.
            if (!dbReader.IsDBNull(7)) objDepartment.Type = (DepartmentType)dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) objDepartment.lft = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objDepartment.rgt = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objDepartment.Position = dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) objDepartment.FullName = dbReader.GetString(11);
            if (!dbReader.IsDBNull(12)) objDepartment.DefaultPassageId = dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13)) objDepartment.LAReplacementRequired = Convert.ToBoolean(dbReader.GetValue(13));
            if (!dbReader.IsDBNull(14)) objDepartment.LAMiddleAddresseeRequired = Convert.ToBoolean(dbReader.GetValue(14));
            return objDepartment;
        }
        #endregion

        /// <summary>
        /// Adds the database parameters to the command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <param name="objDepartment">The Department.</param>
        public static void AddParameters(FentevoCommand command, Department objDepartment)
        {
            // Add parameter p1_Deleted
            DbParameter dbParamDeleted = command.CreateParameter();
            // Names p1_ to p14_ have to match the placeholders in the insert and update fragments
            // set through SetSQLs. Id is not among them; Update binds it separately as par_Id.
            dbParamDeleted.ParameterName = "p1_Deleted";
            // The three boolean parameters take their DbType from DBManager.DbBoolType, while the
            // Deleted filter in SelectAll uses DbType.Boolean directly.
            dbParamDeleted.DbType = DBManager.DbBoolType;
            dbParamDeleted.Value = objDepartment.Deleted;
            DBManager.dbHelper.PrepareParameter(ref dbParamDeleted);
            command.Parameters.Add(dbParamDeleted);

            // Add parameter p2_Name
            DbParameter dbParamName = command.CreateParameter();
            dbParamName.ParameterName = "p2_Name";
            dbParamName.DbType = DbType.String;
            // A null string is sent as DBNull.Value so the column gets SQL NULL. Code and FullName
            // follow the same rule.
            if (objDepartment.Name != null)
                dbParamName.Value = objDepartment.Name;
            else
                dbParamName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParamName);
            command.Parameters.Add(dbParamName);

            // Add parameter p3_Code
            DbParameter dbParamCode = command.CreateParameter();
            dbParamCode.ParameterName = "p3_Code";
            dbParamCode.DbType = DbType.String;
            if (objDepartment.Code != null)
                dbParamCode.Value = objDepartment.Code;
            else
                dbParamCode.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParamCode);
            command.Parameters.Add(dbParamCode);

            // Add parameter p4_DepartmentHeadId
            DbParameter dbParamDepartmentHeadId = command.CreateParameter();
            dbParamDepartmentHeadId.ParameterName = "p4_DepartmentHeadId";
            dbParamDepartmentHeadId.DbType = DbType.Int32;
            // Integer values are assigned directly, with no DBNull substitution, unlike the string
            // properties.
            dbParamDepartmentHeadId.Value = objDepartment.DepartmentHeadId;
            DBManager.dbHelper.PrepareParameter(ref dbParamDepartmentHeadId);
            command.Parameters.Add(dbParamDepartmentHeadId);

            // Add parameter p5_DepartmentHeadDeputyId
            DbParameter dbParamDepartmentHeadDeputyId = command.CreateParameter();
            dbParamDepartmentHeadDeputyId.ParameterName = "p5_DepartmentHeadDeputyId";
            dbParamDepartmentHeadDeputyId.DbType = DbType.Int32;
            dbParamDepartmentHeadDeputyId.Value = objDepartment.DepartmentHeadDeputyId;
            DBManager.dbHelper.PrepareParameter(ref dbParamDepartmentHeadDeputyId);
            command.Parameters.Add(dbParamDepartmentHeadDeputyId);

            // Add parameter p6_ParentId
            DbParameter dbParamParentId = command.CreateParameter();
            dbParamParentId.ParameterName = "p6_ParentId";
            dbParamParentId.DbType = DbType.Int32;
            dbParamParentId.Value = objDepartment.ParentId;
            DBManager.dbHelper.PrepareParameter(ref dbParamParentId);
            command.Parameters.Add(dbParamParentId);

            // Add parameter p7_Type
            DbParameter dbParamType = command.CreateParameter();
            dbParamType.ParameterName = "p7_Type";
            dbParamType.DbType = DbType.Int32;
            // The DepartmentType value is assigned as it is, under DbType Int32. MapFromReader
            // reads the column back through a cast from Int32.
            dbParamType.Value = objDepartment.Type;
            DBManager.dbHelper.PrepareParameter(ref dbParamType);
            command.Parameters.Add(dbParamType);

            // Add parameter p8_lft
            DbParameter dbParamlft = command.CreateParameter();
            dbParamlft.ParameterName = "p8_lft";
            dbParamlft.DbType = DbType.Int32;
            // lft and rgt are sent unchanged, like the other integers, and come back from columns
            // 8 and 9 in MapFromReader.
            dbParamlft.Value = objDepartment.lft;
            DBManager.dbHelper.PrepareParameter(ref dbParamlft);
            command.Parameters.Add(dbParamlft);

            // Add parameter p9_rgt
            DbParameter dbParamrgt = command.CreateParameter();
            dbParamrgt.ParameterName = "p9_rgt";
            dbParamrgt.DbType = DbType.Int32;
            dbParamrgt.Value = objDepartment.rgt;
            DBManager.dbHelper.PrepareParameter(ref dbParamrgt);
            command.Parameters.Add(dbParamrgt);

            // Add parameter p10_Position
            DbParameter dbParamPosition = command.CreateParameter();
            dbParamPosition.ParameterName = "p10_Position";
            dbParamPosition.DbType = DbType.Int32;
            dbParamPosition.Value = objDepartment.Position;
            DBManager.dbHelper.PrepareParameter(ref dbParamPosition);
            command.Parameters.Add(dbParamPosition);

            // Add parameter p11_FullName
            DbParameter dbParamFullName = command.CreateParameter();
            dbParamFullName.ParameterName = "p11_FullName";
            dbParamFullName.DbType = DbType.String;
            if (objDepartment.FullName != null)
                dbParamFullName.Value = objDepartment.FullName;
            else
                dbParamFullName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbParamFullName);
            command.Parameters.Add(dbParamFullName);

            // Add parameter p12_DefaultPassageId
            DbParameter dbParamDefaultPassageId = command.CreateParameter();
            dbParamDefaultPassageId.ParameterName = "p12_DefaultPassageId";
            dbParamDefaultPassageId.DbType = DbType.Int32;
            dbParamDefaultPassageId.Value = objDepartment.DefaultPassageId;
            DBManager.dbHelper.PrepareParameter(ref dbParamDefaultPassageId);
            command.Parameters.Add(dbParamDefaultPassageId);

            // Add parameter p13_LAReplacementRequired
            DbParameter dbParamLAReplacementRequired = command.CreateParameter();
            dbParamLAReplacementRequired.ParameterName = "p13_LAReplacementRequired";
            dbParamLAReplacementRequired.DbType = DBManager.DbBoolType;
            dbParamLAReplacementRequired.Value = objDepartment.LAReplacementRequired;
            DBManager.dbHelper.PrepareParameter(ref dbParamLAReplacementRequired);
            command.Parameters.Add(dbParamLAReplacementRequired);

            // Add parameter p14_LAMiddleAddresseeRequired
            DbParameter dbParamLAMiddleAddresseeRequired = command.CreateParameter();
            dbParamLAMiddleAddresseeRequired.ParameterName = "p14_LAMiddleAddresseeRequired";
            dbParamLAMiddleAddresseeRequired.DbType = DBManager.DbBoolType;
            dbParamLAMiddleAddresseeRequired.Value = objDepartment.LAMiddleAddresseeRequired;
            DBManager.dbHelper.PrepareParameter(ref dbParamLAMiddleAddresseeRequired);
            command.Parameters.Add(dbParamLAMiddleAddresseeRequired);
        }
    }
}
