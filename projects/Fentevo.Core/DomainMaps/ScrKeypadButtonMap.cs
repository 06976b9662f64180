/*
 * Reads and writes ScrKeypadButton rows with parameterized ADO.NET commands. Each statement is
 * built from SQL fragments and a table name kept in static fields, which SetSQLs fills in and
 * every method reads, so SetSQLs has to run before any query is built. Each method gets a
 * FentevoCommand from DBManager.dbHelper, joins its statement text, binds parameters, runs the
 * command and disposes it. Writes bind values through AddParameters, one parameter per property
 * except Id, and reads copy columns by position through MapFromReader. The Where and Custom
 * selects pass into their Sliced forms, and SelectOneWhere reuses SlicedSelectAllWhere with a
 * limit of one.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using log4net;
using System.Text;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// The class holds no instance state and all its members are static, so the SQL fragments are
    /// shared by every caller in the process. A later SetSQLs call changes the text that every call
    /// after it builds.
    /// </summary>
    public class ScrKeypadButtonMap
    {

        #region Static Definitions

        /// <summary>
        /// This text is appended directly after the quoted table name in Insert, with no separator.
        /// It has to start with whatever follows the table name, such as the column list and the
        /// VALUES part, and it has to refer to the p1_ to p48_ parameter names that AddParameters
        /// binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// This is the column list placed between SELECT and FROM. MapFromReader reads positions 0
        /// to 48, so the list has to name 49 columns in that order, starting with Id and Deleted.
        /// Its getter is public, so callers writing custom SQL for SelectAllCustom can reuse the
        /// list.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        /// <summary>
        /// This text follows SET in Update and is joined to PrimaryKeyWhereClause with nothing in
        /// between. The key condition therefore comes only from PrimaryKeyWhereClause, and this
        /// text has to assign columns from the p1_ to p48_ parameters.
        /// </summary>
        protected static string UpdateProperties = string.Empty;

        /// <summary>
        /// This clause is appended directly after the quoted table name in Select, Delete and
        /// Update, so it needs its own leading space. It has to compare the key with a parameter
        /// named par_Id, because that is the only key parameter those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;

        /// <summary>
        /// The table name is stored without quoting, and every statement puts DBManager.IQC on both
        /// sides of it.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// All five fragments are replaced together. Until this runs they are empty strings, so
        /// statements built earlier have no column lists, clauses or table name.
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
        /// Prefixes every column in SelectProperties with alias and a dot, for use in joins. It
        /// puts the prefix at the start of the string and then turns each comma-space into
        /// comma-space-alias-dot. For SelectProperties "Id, Deleted, Parent" and alias "b" it
        /// returns "b.Id, b.Deleted, b.Parent". A column that follows a comma with no space, or a
        /// line break, gets no prefix.
        /// </summary>
        public static string SelectPropertiesWithAlias(String alias)
        {
            String t = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return t;
        }
        #endregion

        #region CRUD

        /// <summary>
        /// Adds a row built from the object's properties and writes the new key back into
        /// objScrKeypadButton.Id, so the same instance can be passed to Update or Delete
        /// afterwards. Id itself is not bound; only the 48 values from AddParameters are sent.
        /// </summary>
        public static int Insert(ScrKeypadButton objScrKeypadButton)
        {
            string sql = $"INSERT INTO {DBManager.IQC}{TableName}{DBManager.IQC}" + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // All 48 field parameters must be on the command before ExecuteInsert runs it on
                // the next line.
                AddParameters(command, objScrKeypadButton);

                // ExecuteInsert receives the entity type along with the command, and the key it
                // returns replaces whatever Id held before the call.
                objScrKeypadButton.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ScrKeypadButton));
            }

            return objScrKeypadButton.Id;
        }

        /// <summary>
        /// Writes every non-key property of the object over the row whose key equals its Id. It
        /// returns the affected row count from ExecuteNonQuery, which is 0 when no row has that Id.
        /// </summary>
        public static int Update(ScrKeypadButton objScrKeypadButton)
        {

            // The text is the quoted table, SET, UpdateProperties and PrimaryKeyWhereClause,
            // joined in that order.
            string sql = $"UPDATE {DBManager.IQC}{TableName}{DBManager.IQC} SET " + UpdateProperties + PrimaryKeyWhereClause;


            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The key is bound as par_Id, the name PrimaryKeyWhereClause must use. It is added
                // before the field parameters that AddParameters appends.
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objScrKeypadButton.Id;
                command.Parameters.Add(par_Id);

                AddParameters(command, objScrKeypadButton);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Loads one row by key and maps it, or returns null when no row matches. Each call runs a
        /// fresh query and builds a new object.
        /// </summary>
        public static ScrKeypadButton Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                command.Parameters.Add(par_Id);

                // This placeholder is either replaced by the result of MapFromReader or dropped by
                // the null return, so it never reaches the caller.
                ScrKeypadButton objScrKeypadButton = new ScrKeypadButton();

                // CommandBehavior.SingleRow tells the provider only one row is wanted; if the key
                // clause matched several rows, only the first would be mapped.
                using (DbDataReader dr = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // HasRows handles the empty result, and Read moves the reader onto the row
                    // that MapFromReader copies from.
                    if (dr.HasRows && dr.Read())
                    {
                        objScrKeypadButton = MapFromReader(dr);
                    }
                    else
                    {
                        // Returning here leaves both using blocks, which dispose the reader and
                        // then the command.
                        return null;
                    }
                }

                return objScrKeypadButton;
            }
        }

        /// <summary>
        /// Selects all and maps them to the returned list
        /// </summary>
        /// <param name="includeDeleted">Should include deleted in the list</param>
        public static List<ScrKeypadButton> SelectAll(bool includeDeleted)
        {
            // Calls the three-argument overload with no extra clause and no parameters, so the
            // result covers the whole table and filters on Deleted only when includeDeleted is
            // false.
            return SelectAll(includeDeleted, null, null);
        }

        /// <summary>
        /// Selects all and maps them to the returned list
        /// </summary>
        /// <param name="includeDeleted">Should include deleted in the list</param>
        public static List<ScrKeypadButton> SelectAll(bool includeDeleted, String cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // cacheWhereClause is appended as given after one space. It has to carry its own WHERE
            // keyword, because the Deleted filter below only adds "and" after a non-blank clause.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // A null cacheWhereClause adds nothing here, while an empty or whitespace one adds
            // only spaces and later counts as absent for the where-or-and choice.
            if (cacheWhereClause != null)
            {
                sql += " " + cacheWhereClause;
            }

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // When cacheWhereClause is null or blank, the filter is joined with "where";
                    // otherwise it is joined with "and". For example, with cacheWhereClause "where
                    // Parent=@pParent" and a DbParamChar of @, the statement ends in "where
                    // Parent=@pParent and Deleted=@deleted".
                    sql = sql + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter dbp_deleted = command.CreateParameter();
                    dbp_deleted.ParameterName = "deleted";
                    // This filter binds DbType.Boolean, whereas AddParameters writes the Deleted
                    // column with DBManager.DbBoolType.
                    dbp_deleted.DbType = System.Data.DbType.Boolean;
                    dbp_deleted.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref dbp_deleted);
                    command.Parameters.Add(dbp_deleted);
                }

                // The extra parameters for cacheWhereClause are bound by their Name, ParamType and
                // Value, each passed through PrepareParameter. They come after the deleted
                // parameter when that one is present.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter dbp = command.CreateParameter();
                        dbp.ParameterName = p.Name;
                        dbp.DbType = p.ParamType;
                        dbp.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbp);
                        command.Parameters.Add(dbp);
                    }
                }

                // The text is assigned only after both the cacheWhereClause and the Deleted
                // branches have finished extending sql.
                command.CommandText = sql;

                List<ScrKeypadButton> list = new List<ScrKeypadButton>();

                using (DbDataReader dr = command.ExecuteReader())
                {
                    // HasRows is tested on every pass, but once it is true, Read returning false
                    // after the last row ends the loop. Each row becomes a new object, in reader
                    // order.
                    while (dr.HasRows && dr.Read())
                    {
                        list.Add(MapFromReader(dr));
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Selects all records where clause is fulfilled
        /// </summary>
        /// <param name="sqlWhere">SQL "where clause" with parameters named like "iiMyParam", where "ii" is the DbMapParameter.Prefix value for every parameter used in the sqlWhere clause</param>
        /// <param name="dbParams">List of DbMapParameter for all parameters in the sqlWhere.</param>
        public static List<ScrKeypadButton> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Delegates with limit and offset both set to 0; what zero means for the row window is
            // decided by AddOffsetLimitClauses.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects all records where clause is fulfilled
        /// </summary>
        /// <param name="sqlWhere">SQL "where clause" with parameters named like "iiMyParam", where "ii" is the DbMapParameter.Prefix value for every parameter used in the sqlWhere clause</param>
        /// <param name="dbParams">List of DbMapParameter for all parameters in the sqlWhere.</param>
        public static List<ScrKeypadButton> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's where text passes through PrepareWhereClause and is then joined after
            // the quoted table name with one space. Parameter names inside it follow the Prefix
            // convention described above.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // AddOffsetLimitClauses receives the complete statement, where text included, so the
            // window it adds applies to the filtered result.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Each DbMapParameter becomes one provider parameter named p.Name. A null or empty
                // dbParams binds nothing, which fits a where text without placeholders.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter dbp = command.CreateParameter();
                        dbp.ParameterName = p.Name;
                        dbp.DbType = p.ParamType;
                        dbp.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbp);
                        command.Parameters.Add(dbp);
                    }
                }

                // When nothing matches, an empty list comes back, not null.
                List<ScrKeypadButton> list = new List<ScrKeypadButton>();

                using (DbDataReader dr = command.ExecuteReader())
                {
                    while (dr.HasRows && dr.Read())
                    {
                        list.Add(MapFromReader(dr));
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Selects all records with custom SQL
        /// </summary>
        /// <param name="sql">SQL SELECT statement, that contains all properties returned by ScrKeypadButtonMap.MapFromReader() method</param>
        /// <param name="dbParams">List of DbMapParameter for all parameters in the sqlWhere.</param>
        public static List<ScrKeypadButton> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Same as SlicedSelectAllCustom with limit and offset both 0.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Selects all records with custom SQL
        /// </summary>
        /// <param name="sql">SQL SELECT statement, that contains all properties returned by ScrKeypadButtonMap.MapFromReader() method</param>
        /// <param name="dbParams">List of DbMapParameter for all parameters in the sqlWhere.</param>
        public static List<ScrKeypadButton> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // Here sql is a complete SELECT from the caller, not just a where clause, yet it still
            // goes through PrepareWhereClause and AddOffsetLimitClauses. Its column list has to
            // match the 49 positions in MapFromReader, and SelectProperties or
            // SelectPropertiesWithAlias can supply such a list.
            string localSql = sql;
            localSql = DBManager.dbHelper.PrepareWhereClause(localSql);
            localSql = DBManager.dbHelper.AddOffsetLimitClauses(localSql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = localSql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter dbp = command.CreateParameter();
                        dbp.ParameterName = p.Name;
                        dbp.DbType = p.ParamType;
                        dbp.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbp);
                        command.Parameters.Add(dbp);
                    }
                }

                List<ScrKeypadButton> list = new List<ScrKeypadButton>();

                using (DbDataReader dr = command.ExecuteReader())
                {
                    while (dr.HasRows && dr.Read())
                    {
                        // Rows are mapped by position, so a statement with fewer than 49 columns
                        // makes MapFromReader throw when it reaches an ordinal that is not there.
                        list.Add(MapFromReader(dr));
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Selects a single record from db with a 'Where Clause'
        /// </summary>
        ///<param name="sqlWhere">SQL "where clause" with parameters named like "iiMyParam", where "ii" is the DbMapParameter.Prefix value for every parameter used in the sqlWhere clause</param>
        /// <param name="dbParams">List of DbMapParameter for all parameters in the sqlWhere.</param>
        public static ScrKeypadButton SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for a window of one row at offset 0, so only the first match in the order the
            // database returns comes back.
            var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // An empty list, meaning no match, gives null.
            if (list != null && list.Count > 0)
            {
                return list[0];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Counts records matching the where clause
        /// </summary>
        /// <param name="sqlWhere">Where clause formatted for SQL parametrized query</param>
        /// <param name="dbParams">List of params used in the where clause, <code>DbMapParameter.Name</code> should contain the <code>Prefix + property name</code> combination</param>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The where text is handled as in SlicedSelectAllWhere, but the statement selects
            // count(*) and adds no limit or offset.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter dbp = command.CreateParameter();
                        dbp.ParameterName = p.Name;
                        dbp.DbType = p.ParamType;
                        dbp.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbp);
                        command.Parameters.Add(dbp);
                    }
                }

                // ExecuteScalar returns the count as an object whose numeric type depends on the
                // provider. Convert.ToInt32 converts any of those types, and it throws
                // OverflowException for a count above int.MaxValue.
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }

        /// <summary>
        /// Removes the row by the object's Id and returns the affected count, which is 0 when no
        /// row has that Id. It does not set the Deleted column that SelectAll filters on.
        /// </summary>
        public static int Delete(ScrKeypadButton objScrKeypadButton)
        {
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // Only Id is read from the object, so an instance with just Id set is enough to
                // delete a row.
                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = System.Data.DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objScrKeypadButton.Id;
                command.Parameters.Add(par_Id);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes all records that match the "WHERE" SQL statement
        /// </summary>
        /// <param name="sqlWhere">SQL where clause using formatted for parametrized query</param>
        /// <param name="dbParams">List of parameters used in the "where clause"</param>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Deletes every row matching the prepared where text. If PrepareWhereClause returns
            // empty text, the statement has no condition and removes every row in the table.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter p in dbParams)
                    {
                        DbParameter dbp = command.CreateParameter();
                        dbp.ParameterName = p.Name;
                        dbp.DbType = p.ParamType;
                        dbp.Value = p.Value;
                        DBManager.dbHelper.PrepareParameter(ref dbp);
                        command.Parameters.Add(dbp);
                    }
                }

                // ExecuteNonQuery already returns an int, the number of rows removed.
                int count = Convert.ToInt32(command.ExecuteNonQuery());

                return count;
            }
        }

        /// <summary>
        /// Copies the reader's current row into a new object by column position, from 0 for Id
        /// through 48 for ImageCName. It does not call Read, so the caller must position the reader
        /// first. A NULL column skips its assignment, leaving the property at the new object's
        /// default.
        /// </summary>
        public static ScrKeypadButton MapFromReader(DbDataReader dbReader)
        {
            ScrKeypadButton objScrKeypadButton = new ScrKeypadButton();

            if (!dbReader.IsDBNull(0)) objScrKeypadButton.Id = dbReader.GetInt32(0);
            // Flag columns are read through GetValue and Convert.ToBoolean rather than GetBoolean,
            // so a provider that returns a number also works: 1 converts to true and 0 to false.
            if (!dbReader.IsDBNull(1)) objScrKeypadButton.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objScrKeypadButton.Parent = dbReader.GetInt32(2);
            if (!dbReader.IsDBNull(3)) objScrKeypadButton.FGColor = dbReader.GetInt32(3);
            if (!dbReader.IsDBNull(4)) objScrKeypadButton.TXTColor = dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5)) objScrKeypadButton.BrdColor = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6)) objScrKeypadButton.ButtonType = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7)) objScrKeypadButton.Orientation = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) objScrKeypadButton.PosX = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objScrKeypadButton.PosY = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objScrKeypadButton.LenX = dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) objScrKeypadButton.LenY = dbReader.GetInt32(11);
            if (!dbReader.IsDBNull(12)) objScrKeypadButton.TextNum = dbReader.GetInt32(12);
            if (!dbReader.IsDBNull(13)) objScrKeypadButton.CharCode = dbReader.GetInt32(13);
            if (!dbReader.IsDBNull(14)) objScrKeypadButton.KeyCode = dbReader.GetInt32(14);
            if (!dbReader.IsDBNull(15)) objScrKeypadButton.TxtOffsetX = dbReader.GetInt32(15);
            if (!dbReader.IsDBNull(16)) objScrKeypadButton.TxtOffsetY = dbReader.GetInt32(16);
            if (!dbReader.IsDBNull(17)) objScrKeypadButton.BtnFunction = dbReader.GetInt32(17);
            if (!dbReader.IsDBNull(18)) objScrKeypadButton.FontPixelsX = dbReader.GetInt32(18);
            if (!dbReader.IsDBNull(19)) objScrKeypadButton.FontPixelsY = dbReader.GetInt32(19);
            if (!dbReader.IsDBNull(20)) objScrKeypadButton.FontThikness = dbReader.GetInt32(20);
            if (!dbReader.IsDBNull(21)) objScrKeypadButton.CharSpacing = dbReader.GetInt32(21);
            if (!dbReader.IsDBNull(22)) objScrKeypadButton.NewKeypadLevel = dbReader.GetInt32(22);
            if (!dbReader.IsDBNull(23)) objScrKeypadButton.KeypadLevel = dbReader.GetInt32(23);
            if (!dbReader.IsDBNull(24)) objScrKeypadButton.EventNumber = dbReader.GetInt32(24);
            if (!dbReader.IsDBNull(25)) objScrKeypadButton.CharSpacingX = dbReader.GetInt32(25);
            if (!dbReader.IsDBNull(26)) objScrKeypadButton.CharSpacingY = dbReader.GetInt32(26);
            if (!dbReader.IsDBNull(27)) objScrKeypadButton.ConnectionType = dbReader.GetInt32(27);
            if (!dbReader.IsDBNull(28)) objScrKeypadButton.ConnectionNumber = dbReader.GetInt32(28);
            if (!dbReader.IsDBNull(29)) objScrKeypadButton.PortNumber = dbReader.GetInt32(29);
            // Positions 30 to 34 and 47 to 48 hold text read with GetString; every other position
            // here is an integer or a flag.
            if (!dbReader.IsDBNull(30)) objScrKeypadButton.IPAddress = dbReader.GetString(30);
            if (!dbReader.IsDBNull(31)) objScrKeypadButton.ButtonText = dbReader.GetString(31);
            if (!dbReader.IsDBNull(32)) objScrKeypadButton.ImageName = dbReader.GetString(32);
            if (!dbReader.IsDBNull(33)) objScrKeypadButton.SoundName = dbReader.GetString(33);
            if (!dbReader.IsDBNull(34)) objScrKeypadButton.ImageAName = dbReader.GetString(34);
            if (!dbReader.IsDBNull(35)) objScrKeypadButton.Position = dbReader.GetInt32(35);
            // Border, Transparent and Hide, at positions 36, 43 and 45, are converted the same way
            // as Deleted at position 1.
            if (!dbReader.IsDBNull(36)) objScrKeypadButton.Border = Convert.ToBoolean(dbReader.GetValue(36));
            if (!dbReader.IsDBNull(37)) objScrKeypadButton.HighlightColor = dbReader.GetInt32(37);
            if (!dbReader.IsDBNull(38)) objScrKeypadButton.StatusColor = dbReader.GetInt32(38);
            if (!dbReader.IsDBNull(39)) objScrKeypadButton.PassiveColor = dbReader.GetInt32(39);
            if (!dbReader.IsDBNull(40)) objScrKeypadButton.FileNumber = dbReader.GetInt32(40);
            if (!dbReader.IsDBNull(41)) objScrKeypadButton.LowerLimit = dbReader.GetInt32(41);
            if (!dbReader.IsDBNull(42)) objScrKeypadButton.UpperLimit = dbReader.GetInt32(42);
            if (!dbReader.IsDBNull(43)) objScrKeypadButton.Transparent = Convert.ToBoolean(dbReader.GetValue(43));
            if (!dbReader.IsDBNull(44)) objScrKeypadButton.MacroId = dbReader.GetInt32(44);
            if (!dbReader.IsDBNull(45)) objScrKeypadButton.Hide = Convert.ToBoolean(dbReader.GetValue(45));
            if (!dbReader.IsDBNull(46)) objScrKeypadButton.OutputNumber = dbReader.GetInt32(46);
            // ImageBName and ImageCName come last, after OutputNumber, rather than next to
            // ImageAName at 34, and the column list has to place them the same way.
            if (!dbReader.IsDBNull(47)) objScrKeypadButton.ImageBName = dbReader.GetString(47);
            if (!dbReader.IsDBNull(48)) objScrKeypadButton.ImageCName = dbReader.GetString(48);

            return objScrKeypadButton;
        }

        #endregion


        #region Parameter methods

        /// <summary>
        /// Binds all 48 non-key properties, named p1_ to p48_, onto command for both Insert and
        /// Update. The insert and update text set through SetSQLs has to use these names. Id is not
        /// bound here, so Update adds par_Id itself. Every parameter passes through
        /// PrepareParameter before it is added.
        /// </summary>
        public static void AddParameters(FentevoCommand command, ScrKeypadButton objScrKeypadButton)
        {
            DbParameter p1_Deleted = command.CreateParameter();
            p1_Deleted.ParameterName = "p1_Deleted";
            // Flag properties use DBManager.DbBoolType instead of a fixed DbType, so the parameter
            // type follows DBManager's setting.
            p1_Deleted.DbType = DBManager.DbBoolType;
            p1_Deleted.Value = objScrKeypadButton.Deleted;
            DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
            command.Parameters.Add(p1_Deleted);


            DbParameter p2_Parent = command.CreateParameter();
            p2_Parent.ParameterName = "p2_Parent";
            // Integer properties are sent as their value even when it is 0. A row written here
            // therefore never has NULL in these columns, and the null checks in MapFromReader only
            // skip NULLs written some other way.
            p2_Parent.DbType = System.Data.DbType.Int32;
            p2_Parent.Value = objScrKeypadButton.Parent;
            DBManager.dbHelper.PrepareParameter(ref p2_Parent);
            command.Parameters.Add(p2_Parent);


            DbParameter p3_FGColor = command.CreateParameter();
            p3_FGColor.ParameterName = "p3_FGColor";
            p3_FGColor.DbType = System.Data.DbType.Int32;
            p3_FGColor.Value = objScrKeypadButton.FGColor;
            DBManager.dbHelper.PrepareParameter(ref p3_FGColor);
            command.Parameters.Add(p3_FGColor);


            DbParameter p4_TXTColor = command.CreateParameter();
            p4_TXTColor.ParameterName = "p4_TXTColor";
            p4_TXTColor.DbType = System.Data.DbType.Int32;
            p4_TXTColor.Value = objScrKeypadButton.TXTColor;
            DBManager.dbHelper.PrepareParameter(ref p4_TXTColor);
            command.Parameters.Add(p4_TXTColor);


            DbParameter p5_BrdColor = command.CreateParameter();
            p5_BrdColor.ParameterName = "p5_BrdColor";
            p5_BrdColor.DbType = System.Data.DbType.Int32;
            p5_BrdColor.Value = objScrKeypadButton.BrdColor;
            DBManager.dbHelper.PrepareParameter(ref p5_BrdColor);
            command.Parameters.Add(p5_BrdColor);


            DbParameter p6_ButtonType = command.CreateParameter();
            p6_ButtonType.ParameterName = "p6_ButtonType";
            p6_ButtonType.DbType = System.Data.DbType.Int32;
            p6_ButtonType.Value = objScrKeypadButton.ButtonType;
            DBManager.dbHelper.PrepareParameter(ref p6_ButtonType);
            command.Parameters.Add(p6_ButtonType);


            DbParameter p7_Orientation = command.CreateParameter();
            p7_Orientation.ParameterName = "p7_Orientation";
            p7_Orientation.DbType = System.Data.DbType.Int32;
            p7_Orientation.Value = objScrKeypadButton.Orientation;
            DBManager.dbHelper.PrepareParameter(ref p7_Orientation);
            command.Parameters.Add(p7_Orientation);


            DbParameter p8_PosX = command.CreateParameter();
            p8_PosX.ParameterName = "p8_PosX";
            p8_PosX.DbType = System.Data.DbType.Int32;
            p8_PosX.Value = objScrKeypadButton.PosX;
            DBManager.dbHelper.PrepareParameter(ref p8_PosX);
            command.Parameters.Add(p8_PosX);


            DbParameter p9_PosY = command.CreateParameter();
            p9_PosY.ParameterName = "p9_PosY";
            p9_PosY.DbType = System.Data.DbType.Int32;
            p9_PosY.Value = objScrKeypadButton.PosY;
            DBManager.dbHelper.PrepareParameter(ref p9_PosY);
            command.Parameters.Add(p9_PosY);


            DbParameter p10_LenX = command.CreateParameter();
            p10_LenX.ParameterName = "p10_LenX";
            p10_LenX.DbType = System.Data.DbType.Int32;
            p10_LenX.Value = objScrKeypadButton.LenX;
            DBManager.dbHelper.PrepareParameter(ref p10_LenX);
            command.Parameters.Add(p10_LenX);


            DbParameter p11_LenY = command.CreateParameter();
            p11_LenY.ParameterName = "p11_LenY";
            p11_LenY.DbType = System.Data.DbType.Int32;
            p11_LenY.Value = objScrKeypadButton.LenY;
            DBManager.dbHelper.PrepareParameter(ref p11_LenY);
            command.Parameters.Add(p11_LenY);


            DbParameter p12_TextNum = command.CreateParameter();
            p12_TextNum.ParameterName = "p12_TextNum";
            p12_TextNum.DbType = System.Data.DbType.Int32;
            p12_TextNum.Value = objScrKeypadButton.TextNum;
            DBManager.dbHelper.PrepareParameter(ref p12_TextNum);
            command.Parameters.Add(p12_TextNum);


            DbParameter p13_CharCode = command.CreateParameter();
            p13_CharCode.ParameterName = "p13_CharCode";
            p13_CharCode.DbType = System.Data.DbType.Int32;
            p13_CharCode.Value = objScrKeypadButton.CharCode;
            DBManager.dbHelper.PrepareParameter(ref p13_CharCode);
            command.Parameters.Add(p13_CharCode);


            DbParameter p14_KeyCode = command.CreateParameter();
            p14_KeyCode.ParameterName = "p14_KeyCode";
            p14_KeyCode.DbType = System.Data.DbType.Int32;
            p14_KeyCode.Value = objScrKeypadButton.KeyCode;
            DBManager.dbHelper.PrepareParameter(ref p14_KeyCode);
            command.Parameters.Add(p14_KeyCode);


            DbParameter p15_TxtOffsetX = command.CreateParameter();
            p15_TxtOffsetX.ParameterName = "p15_TxtOffsetX";
            p15_TxtOffsetX.DbType = System.Data.DbType.Int32;
            p15_TxtOffsetX.Value = objScrKeypadButton.TxtOffsetX;
            DBManager.dbHelper.PrepareParameter(ref p15_TxtOffsetX);
            command.Parameters.Add(p15_TxtOffsetX);


            DbParameter p16_TxtOffsetY = command.CreateParameter();
            p16_TxtOffsetY.ParameterName = "p16_TxtOffsetY";
            p16_TxtOffsetY.DbType = System.Data.DbType.Int32;
            p16_TxtOffsetY.Value = objScrKeypadButton.TxtOffsetY;
            DBManager.dbHelper.PrepareParameter(ref p16_TxtOffsetY);
            command.Parameters.Add(p16_TxtOffsetY);


            DbParameter p17_BtnFunction = command.CreateParameter();
            p17_BtnFunction.ParameterName = "p17_BtnFunction";
            p17_BtnFunction.DbType = System.Data.DbType.Int32;
            p17_BtnFunction.Value = objScrKeypadButton.BtnFunction;
            DBManager.dbHelper.PrepareParameter(ref p17_BtnFunction);
            command.Parameters.Add(p17_BtnFunction);


            DbParameter p18_FontPixelsX = command.CreateParameter();
            p18_FontPixelsX.ParameterName = "p18_FontPixelsX";
            p18_FontPixelsX.DbType = System.Data.DbType.Int32;
            p18_FontPixelsX.Value = objScrKeypadButton.FontPixelsX;
            DBManager.dbHelper.PrepareParameter(ref p18_FontPixelsX);
            command.Parameters.Add(p18_FontPixelsX);


            DbParameter p19_FontPixelsY = command.CreateParameter();
            p19_FontPixelsY.ParameterName = "p19_FontPixelsY";
            p19_FontPixelsY.DbType = System.Data.DbType.Int32;
            p19_FontPixelsY.Value = objScrKeypadButton.FontPixelsY;
            DBManager.dbHelper.PrepareParameter(ref p19_FontPixelsY);
            command.Parameters.Add(p19_FontPixelsY);


            DbParameter p20_FontThikness = command.CreateParameter();
            p20_FontThikness.ParameterName = "p20_FontThikness";
            p20_FontThikness.DbType = System.Data.DbType.Int32;
            p20_FontThikness.Value = objScrKeypadButton.FontThikness;
            DBManager.dbHelper.PrepareParameter(ref p20_FontThikness);
            command.Parameters.Add(p20_FontThikness);


            DbParameter p21_CharSpacing = command.CreateParameter();
            p21_CharSpacing.ParameterName = "p21_CharSpacing";
            p21_CharSpacing.DbType = System.Data.DbType.Int32;
            p21_CharSpacing.Value = objScrKeypadButton.CharSpacing;
            DBManager.dbHelper.PrepareParameter(ref p21_CharSpacing);
            command.Parameters.Add(p21_CharSpacing);


            DbParameter p22_NewKeypadLevel = command.CreateParameter();
            p22_NewKeypadLevel.ParameterName = "p22_NewKeypadLevel";
            p22_NewKeypadLevel.DbType = System.Data.DbType.Int32;
            p22_NewKeypadLevel.Value = objScrKeypadButton.NewKeypadLevel;
            DBManager.dbHelper.PrepareParameter(ref p22_NewKeypadLevel);
            command.Parameters.Add(p22_NewKeypadLevel);


            DbParameter p23_KeypadLevel = command.CreateParameter();
            p23_KeypadLevel.ParameterName = "p23_KeypadLevel";
            p23_KeypadLevel.DbType = System.Data.DbType.Int32;
            p23_KeypadLevel.Value = objScrKeypadButton.KeypadLevel;
            DBManager.dbHelper.PrepareParameter(ref p23_KeypadLevel);
            command.Parameters.Add(p23_KeypadLevel);


            DbParameter p24_EventNumber = command.CreateParameter();
            p24_EventNumber.ParameterName = "p24_EventNumber";
            p24_EventNumber.DbType = System.Data.DbType.Int32;
            p24_EventNumber.Value = objScrKeypadButton.EventNumber;
            DBManager.dbHelper.PrepareParameter(ref p24_EventNumber);
            command.Parameters.Add(p24_EventNumber);


            DbParameter p25_CharSpacingX = command.CreateParameter();
            p25_CharSpacingX.ParameterName = "p25_CharSpacingX";
            p25_CharSpacingX.DbType = System.Data.DbType.Int32;
            p25_CharSpacingX.Value = objScrKeypadButton.CharSpacingX;
            DBManager.dbHelper.PrepareParameter(ref p25_CharSpacingX);
            command.Parameters.Add(p25_CharSpacingX);


            DbParameter p26_CharSpacingY = command.CreateParameter();
            p26_CharSpacingY.ParameterName = "p26_CharSpacingY";
            p26_CharSpacingY.DbType = System.Data.DbType.Int32;
            p26_CharSpacingY.Value = objScrKeypadButton.CharSpacingY;
            DBManager.dbHelper.PrepareParameter(ref p26_CharSpacingY);
            command.Parameters.Add(p26_CharSpacingY);


            DbParameter p27_ConnectionType = command.CreateParameter();
            p27_ConnectionType.ParameterName = "p27_ConnectionType";
            p27_ConnectionType.DbType = System.Data.DbType.Int32;
            p27_ConnectionType.Value = objScrKeypadButton.ConnectionType;
            DBManager.dbHelper.PrepareParameter(ref p27_ConnectionType);
            command.Parameters.Add(p27_ConnectionType);


            DbParameter p28_ConnectionNumber = command.CreateParameter();
            p28_ConnectionNumber.ParameterName = "p28_ConnectionNumber";
            p28_ConnectionNumber.DbType = System.Data.DbType.Int32;
            p28_ConnectionNumber.Value = objScrKeypadButton.ConnectionNumber;
            DBManager.dbHelper.PrepareParameter(ref p28_ConnectionNumber);
            command.Parameters.Add(p28_ConnectionNumber);


            DbParameter p29_PortNumber = command.CreateParameter();
            p29_PortNumber.ParameterName = "p29_PortNumber";
            p29_PortNumber.DbType = System.Data.DbType.Int32;
            p29_PortNumber.Value = objScrKeypadButton.PortNumber;
            DBManager.dbHelper.PrepareParameter(ref p29_PortNumber);
            command.Parameters.Add(p29_PortNumber);


            DbParameter p30_IPAddress = command.CreateParameter();
            p30_IPAddress.ParameterName = "p30_IPAddress";
            p30_IPAddress.DbType = System.Data.DbType.String;
            // A null string is sent as DBNull.Value, because ADO.NET sends SQL NULL only for
            // DBNull. When the row is read back, MapFromReader skips that column and leaves the
            // property at its default.
            if (objScrKeypadButton.IPAddress != null)
                p30_IPAddress.Value = objScrKeypadButton.IPAddress;
            else
                p30_IPAddress.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p30_IPAddress);
            command.Parameters.Add(p30_IPAddress);


            DbParameter p31_ButtonText = command.CreateParameter();
            p31_ButtonText.ParameterName = "p31_ButtonText";
            p31_ButtonText.DbType = System.Data.DbType.String;
            if (objScrKeypadButton.ButtonText != null)
                p31_ButtonText.Value = objScrKeypadButton.ButtonText;
            else
                p31_ButtonText.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p31_ButtonText);
            command.Parameters.Add(p31_ButtonText);


            DbParameter p32_ImageName = command.CreateParameter();
            p32_ImageName.ParameterName = "p32_ImageName";
            p32_ImageName.DbType = System.Data.DbType.String;
            if (objScrKeypadButton.ImageName != null)
                p32_ImageName.Value = objScrKeypadButton.ImageName;
            else
                p32_ImageName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p32_ImageName);
            command.Parameters.Add(p32_ImageName);


            DbParameter p33_SoundName = command.CreateParameter();
            p33_SoundName.ParameterName = "p33_SoundName";
            p33_SoundName.DbType = System.Data.DbType.String;
            if (objScrKeypadButton.SoundName != null)
                p33_SoundName.Value = objScrKeypadButton.SoundName;
            else
                p33_SoundName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p33_SoundName);
            command.Parameters.Add(p33_SoundName);


            DbParameter p34_DImageName = command.CreateParameter();
            // p34_DImageName is the name the insert and update text has to use for the ImageAName
            // value, which MapFromReader reads from position 34.
            p34_DImageName.ParameterName = "p34_DImageName";
            p34_DImageName.DbType = System.Data.DbType.String;
            if (objScrKeypadButton.ImageAName != null)
                p34_DImageName.Value = objScrKeypadButton.ImageAName;
            else
                p34_DImageName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p34_DImageName);
            command.Parameters.Add(p34_DImageName);


            DbParameter p35_Position = command.CreateParameter();
            p35_Position.ParameterName = "p35_Position";
            p35_Position.DbType = System.Data.DbType.Int32;
            p35_Position.Value = objScrKeypadButton.Position;
            DBManager.dbHelper.PrepareParameter(ref p35_Position);
            command.Parameters.Add(p35_Position);


            DbParameter p36_Border = command.CreateParameter();
            p36_Border.ParameterName = "p36_Border";
            // Border, Transparent and Hide go through the same DbBoolType path as Deleted.
            p36_Border.DbType = DBManager.DbBoolType;
            p36_Border.Value = objScrKeypadButton.Border;
            DBManager.dbHelper.PrepareParameter(ref p36_Border);
            command.Parameters.Add(p36_Border);


            DbParameter p37_HighlightColor = command.CreateParameter();
            p37_HighlightColor.ParameterName = "p37_HighlightColor";
            p37_HighlightColor.DbType = System.Data.DbType.Int32;
            p37_HighlightColor.Value = objScrKeypadButton.HighlightColor;
            DBManager.dbHelper.PrepareParameter(ref p37_HighlightColor);
            command.Parameters.Add(p37_HighlightColor);


            DbParameter p38_StatusColor = command.CreateParameter();
            p38_StatusColor.ParameterName = "p38_StatusColor";
            p38_StatusColor.DbType = System.Data.DbType.Int32;
            p38_StatusColor.Value = objScrKeypadButton.StatusColor;
            DBManager.dbHelper.PrepareParameter(ref p38_StatusColor);
            command.Parameters.Add(p38_StatusColor);


            DbParameter p39_PassiveColor = command.CreateParameter();
            p39_PassiveColor.ParameterName = "p39_PassiveColor";
            p39_PassiveColor.DbType = System.Data.DbType.Int32;
            p39_PassiveColor.Value = objScrKeypadButton.PassiveColor;
            DBManager.dbHelper.PrepareParameter(ref p39_PassiveColor);
            command.Parameters.Add(p39_PassiveColor);


            DbParameter p40_FileNumber = command.CreateParameter();
            p40_FileNumber.ParameterName = "p40_FileNumber";
            p40_FileNumber.DbType = System.Data.DbType.Int32;
            p40_FileNumber.Value = objScrKeypadButton.FileNumber;
            DBManager.dbHelper.PrepareParameter(ref p40_FileNumber);
            command.Parameters.Add(p40_FileNumber);


            DbParameter p41_LowerLimit = command.CreateParameter();
            p41_LowerLimit.ParameterName = "p41_LowerLimit";
            p41_LowerLimit.DbType = System.Data.DbType.Int32;
            p41_LowerLimit.Value = objScrKeypadButton.LowerLimit;
            DBManager.dbHelper.PrepareParameter(ref p41_LowerLimit);
            command.Parameters.Add(p41_LowerLimit);


            DbParameter p42_UpperLimit = command.CreateParameter();
            p42_UpperLimit.ParameterName = "p42_UpperLimit";
            p42_UpperLimit.DbType = System.Data.DbType.Int32;
            p42_UpperLimit.Value = objScrKeypadButton.UpperLimit;
            DBManager.dbHelper.PrepareParameter(ref p42_UpperLimit);
            command.Parameters.Add(p42_UpperLimit);


            DbParameter p43_Transparent = command.CreateParameter();
            p43_Transparent.ParameterName = "p43_Transparent";
            p43_Transparent.DbType = DBManager.DbBoolType;
            p43_Transparent.Value = objScrKeypadButton.Transparent;
            DBManager.dbHelper.PrepareParameter(ref p43_Transparent);
            command.Parameters.Add(p43_Transparent);


            DbParameter p44_MacroId = command.CreateParameter();
            p44_MacroId.ParameterName = "p44_MacroId";
            p44_MacroId.DbType = System.Data.DbType.Int32;
            p44_MacroId.Value = objScrKeypadButton.MacroId;
            DBManager.dbHelper.PrepareParameter(ref p44_MacroId);
            command.Parameters.Add(p44_MacroId);


            DbParameter p45_Hide = command.CreateParameter();
            p45_Hide.ParameterName = "p45_Hide";
            p45_Hide.DbType = DBManager.DbBoolType;
            p45_Hide.Value = objScrKeypadButton.Hide;
            DBManager.dbHelper.PrepareParameter(ref p45_Hide);
            command.Parameters.Add(p45_Hide);


            DbParameter p46_OutputNumber = command.CreateParameter();
            p46_OutputNumber.ParameterName = "p46_OutputNumber";
            p46_OutputNumber.DbType = System.Data.DbType.Int32;
            p46_OutputNumber.Value = objScrKeypadButton.OutputNumber;
            DBManager.dbHelper.PrepareParameter(ref p46_OutputNumber);
            command.Parameters.Add(p46_OutputNumber);


            DbParameter p47_ImageBName = command.CreateParameter();
            p47_ImageBName.ParameterName = "p47_ImageBName";
            // ImageBName and ImageCName take the last two slots, p47 and p48, matching positions
            // 47 and 48 in MapFromReader.
            p47_ImageBName.DbType = System.Data.DbType.String;
            if (objScrKeypadButton.ImageBName != null)
                p47_ImageBName.Value = objScrKeypadButton.ImageBName;
            else
                p47_ImageBName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p47_ImageBName);
            command.Parameters.Add(p47_ImageBName);


            DbParameter p48_ImageCName = command.CreateParameter();
            p48_ImageCName.ParameterName = "p48_ImageCName";
            p48_ImageCName.DbType = System.Data.DbType.String;
            if (objScrKeypadButton.ImageCName != null)
                p48_ImageCName.Value = objScrKeypadButton.ImageCName;
            else
                p48_ImageCName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p48_ImageCName);
            command.Parameters.Add(p48_ImageCName);
        }
        #endregion
    }
}
