/*
 * Maps User objects to and from one database table, building every statement from the SQL
 * fragments held in five static fields. SetSQLs has to run before anything else, because those
 * fields start empty and every method reads them when it builds its text. Each operation puts the
 * quoted table name together with those fragments or with a caller's clause, creates a
 * FentevoCommand from DBManager.dbHelper, binds parameters by name and runs it. Writes bind the
 * object's values through AddParameters. Every read goes through MapFromReader, which reads
 * columns by position, so any column list used for reading must keep the order MapFromReader
 * expects.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.DomainMapper;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Supporting class for performing operations on the User ADO.NET DataBase.
    /// </summary>
    public class UserMap
    {
        /// <summary>
        /// Text placed after the quoted table name in every INSERT. It starts empty, so an Insert
        /// made before SetSQLs sends only "INSERT INTO" and the quoted name. It must name the p1_
        /// to p68_ parameters and never par_Id, because Insert does not bind par_Id.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list shared by SelectAll, Select and SlicedSelectAllWhere, and readable from
        /// outside so callers can build their own joins. Only SetSQLs can change it. Its columns
        /// must come in the order MapFromReader reads: Id at position 0, Deleted at 1, and so on up
        /// to ApproveOwnTA at 68.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed after " SET " and directly before PrimaryKeyWhereClause with nothing between
        /// them. One of the two fragments must therefore supply the space before the WHERE keyword,
        /// or the two run together into invalid SQL.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Shared by Update, Select and Delete, and appended right after the closing quote of the
        /// table name with no space added. It should therefore start with its own space and refer
        /// only to par_Id, the one parameter that Select and Delete bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Wrapped on both sides in DBManager.IQC in every statement this class builds, except
        /// those of SelectAllCustom and SlicedSelectAllCustom, which never use it.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Sets the SQL fragments for the whole process, because the fields are static.
        /// InsertProperties is appended straight after the quoted table name. UpdateProperties and
        /// PrimaryKeyWhereClause must refer to par_Id and the p1_ to p68_ names of AddParameters.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // The five assignments replace the fragments for every caller in the process, and
            // nothing checks them. A null argument is stored as it is, and string concatenation
            // then treats it as empty text in the next statement that is built.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Puts the alias before every column. For example, alias "u" with "Id, Name" gives
        /// "u.Id, u.Name". Only the exact ", " separator is rewritten.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // Puts the alias before the first column, then after each comma-space separator. If
            // SelectProperties is still empty, the result is only the alias and a dot, for example
            // "u.". A single column "Id" gives "u.Id", since there is no separator to replace.
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }

        /// <summary>
        /// This method inserts an instance of User in to the Database.
        /// </summary>
        /// <param name="objUser">An instance of User that we want to insert in to the Database.</param>
        /// <returns>The ID of the inserted row.</returns>
        public static int Insert(User objUser)
        {
            // With a quote character of " and a table named Users, the text begins INSERT INTO
            // "Users", and InsertProperties follows directly after the closing quote.
            string sqlCommand = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // Binds the values of all 68 properties. The INSERT fragment decides which of them
                // are used. Id is never bound here, because the database supplies it.
                AddParameters(command, objUser);
                // ExecuteInsert receives the entity type and returns the new key. Writing that key
                // into objUser.Id changes the caller's object in place, so it can go straight to
                // Update or Delete afterwards.
                objUser.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(User));
            }
            // The Id was copied into the object before the using block disposed of the command, so
            // reading it here does not depend on the command.
            return objUser.Id;
        }

        /// <summary>
        /// This method updates the specified instance of User in the DataBase.
        /// </summary>
        /// <param name="objUser">An instance of User that we want to update in the Database.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Update(User objUser)
        {
            // With the prefix @, an UpdateProperties of "Active=@p2_Active" and a key clause of "
            // WHERE Id=@par_Id" give UPDATE "Users" SET Active=@p2_Active WHERE Id=@par_Id.
            string sqlCommand = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // par_Id is added directly with DbType.Int32. Unlike the parameters from
                // AddParameters, it does not go through PrepareParameter.
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objUser.Id;
                command.Parameters.Add(objPar_Id);

                // Every column that UpdateProperties lists is set from the object's current
                // values. A User that was built fresh instead of loaded with Select therefore
                // writes its default property values into those columns.
                AddParameters(command, objUser);

                // Returns the number of rows changed: 1 when the Id exists, and 0 when no row has
                // that Id, which does not raise an error.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method selects an instance of User from the DataBase.
        /// </summary>
        /// <param name="id">The ID of the row we want to select.</param>
        /// <returns>An instance of User.</returns>
        public static User Select(int id)
        {
            // Only par_Id is bound for this statement, so PrimaryKeyWhereClause must not use any
            // other parameter name.
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = id;
                command.Parameters.Add(objPar_Id);
                // This placeholder instance is never returned as it stands. It is either replaced
                // by MapFromReader's result or dropped when the method returns null.
                User objUser = new User();

                // SingleRow asks the provider for at most one row. Even without it, only the first
                // row is read below.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, the method returns null instead of an empty User, so
                    // callers must check for null before using the result. The reader is still
                    // disposed, because the return is inside the using block.
                    if (dbReader.HasRows && dbReader.Read())
                        objUser = MapFromReader(dbReader);
                    else
                        return null;
                }

                return objUser;
            }
        }

        /// <summary>
        /// This method selects all instances of User from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <returns>An collection of instances of User.</returns>
        public static List<User> SelectAll(bool includeDeleted)
        {
            // Passes no where clause and no extra parameters. With includeDeleted false, the
            // deleted filter is therefore the only condition.
            return SelectAll(includeDeleted, null);
        }

        /// <summary>
        /// This method selects all instances of User from the DataBase.
        /// </summary>
        /// <param name="includeDeleted">If it's true then set Deleted=true will not be included in the WHERE clause of the select statement.</param>
        /// <param name="cacheWhereClause">Optional WHERE clause to filter the results.</param>
        /// <returns>An collection of instances of User.</returns>
        public static List<User> SelectAll(bool includeDeleted, string? cacheWhereClause = null, List<DbMapParameter> ?dbParams=null)
        {
            // The deleted filter may still be appended after this, so CommandText is set only once
            // the text is final.
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // Only null skips the clause. A non-null clause is appended after one space exactly as
            // given, so it must carry its own keyword, for example "WHERE Active=1".
            if (cacheWhereClause != null)
                sqlCommand = sqlCommand + " " + cacheWhereClause;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted)
                {
                    // With no caller clause the text ends "... FROM "Users" where Deleted="
                    // followed by the parameter prefix and "deleted". With "WHERE Active=1" it
                    // ends "WHERE Active=1 and Deleted=..." instead. An empty or whitespace-only
                    // clause counts as absent here, so it gets its own "where". For the "and"
                    // form, the caller's clause must end in a condition that "and" can extend.
                    sqlCommand = sqlCommand + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted="+ DBManager.DbParamChar + "deleted";
                    DbParameter par = command.CreateParameter();
                    par.ParameterName = "deleted";
                    par.DbType = DbType.Boolean;
                    // Binding false keeps only rows whose Deleted flag is false. Rows where
                    // Deleted is NULL do not equal false in SQL, so they drop out as well.
                    par.Value = false;

                    DBManager.dbHelper.PrepareParameter(ref par);

                    command.Parameters.Add(par);
                }
                // Extra parameters are bound by name after the deleted parameter. Their names must
                // match the placeholders in cacheWhereClause and should differ from "deleted" when
                // the filter is on.
                if (dbParams != null && dbParams.Count > 0 ){
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                    
                }
                // CommandText is set only after all the conditional appends above, so the command
                // receives the complete statement.
                command.CommandText = sqlCommand;
                List<User> UserCollection = new List<User>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows is checked on every pass and Read ends the loop once the rows are
                    // used up. A query with no matching rows gives an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        UserCollection.Add(MapFromReader(dbReader));
                }

                return UserCollection;
            }
        }


        /// <summary>
        /// This method selects a collection of User instances from the DataBase.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>An collection of User instances.</returns>
        public static List<User> SelectAllWhere(string sqlWhere,List<DbMapParameter> dbParams)
        {
            // Uses the same single query path as the sliced version. The limit and offset of 0 go
            // unchanged to AddOffsetLimitClauses, which decides what those values mean.
            return SlicedSelectAllWhere(sqlWhere,dbParams,0, 0);
        }
        
        /// <summary>
        /// This method selects a collection of User instances from the DataBase.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>An collection of User instances.</returns>
        public static List<User> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's text goes through DBManager.dbHelper.PrepareWhereClause before use. The
            // prepared result is placed after the quoted table name with one space between them.
            sqlWhere= DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is added to the complete statement, after the where text, so any ordering
            // written in sqlWhere comes before it. SelectOneWhere relies on this, passing a limit
            // of 1.
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                // Parameters are bound by name. Each DbMapParameter must match a placeholder in
                // the where text, and a null or empty list binds nothing.
                if (dbParams !=  null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                List<User> objUserCollection = new List<User>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // MapFromReader reads by position, so this query depends on SelectProperties
                    // keeping the column order MapFromReader expects.
                    while (dbReader.HasRows && dbReader.Read())
                        objUserCollection.Add(MapFromReader(dbReader));
                }

                return objUserCollection;
            }
        }

        /// <summary>
        /// This method selects a collection of User instances from the DataBase.
        /// </summary>
        /// <param name="sql">The SQL statement we want to execute.</param>
        /// <returns>An collection of User instances.</returns>
        public static List<User> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // The caller writes the whole statement here, not just a where clause. The limit and
            // offset of 0 are handed to AddOffsetLimitClauses unchanged.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }
        /// <summary>
        /// This method selects a collection of User instances from the DataBase.
        /// </summary>
        /// <param name="sql">The SQL statement we want to execute.</param>
        /// <returns>An collection of User instances.</returns>
        public static List<User> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string sqlCommand = sql;
            // The complete custom statement, not only a where part, is passed through
            // PrepareWhereClause before paging is added.
            sqlCommand= DBManager.dbHelper.PrepareWhereClause(sqlCommand);
            // Paging is added at the end of the custom text, so a custom statement that already
            // ends in its own paging clause gets a second one.
            sqlCommand = DBManager.dbHelper.AddOffsetLimitClauses(sqlCommand, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // TableName is not used here, so custom SQL can join other tables. It must still
                // return the User columns first, in MapFromReader's order, for example by starting
                // with SelectPropertiesWithAlias.
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                List<User> objUserCollection = new List<User>();

                // Each row is mapped by position, so a custom query that puts other columns first
                // would fill the User properties from the wrong columns or fail on a type
                // mismatch.
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objUserCollection.Add(MapFromReader(dbReader));
                }

                return objUserCollection;
            }
        }

        public static User SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests at most one row through a limit of 1 and an offset of 0. Which row comes
            // back when several match depends on any ordering written into sqlWhere.
            var lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            // Returns null when nothing matches, the same as Select does for an unknown Id.
            return (lst != null && lst.Count > 0) ? lst[0] : null;
        }



        /// <summary>
        /// This method retrieves count of all records that satisfy specified parameters.
        /// </summary>
        /// <param name="sqlWhere">Where parameters of sql statement that we want to execute.</param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // The where text is prepared the same way as in SlicedSelectAllWhere, so the same
            // clause text can be used for both counting and selecting.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            // No Deleted condition is added here, unlike in SelectAll. Rows marked as deleted are
            // counted unless sqlWhere excludes them itself.
            string sqlCommand = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                // ExecuteScalar returns the first column of the first row. Convert.ToInt32 accepts
                // the integer types a provider may return for count(*), but a count above
                // Int32.MaxValue would throw an OverflowException.
                int numberOfRows = Convert.ToInt32(command.ExecuteScalar());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method deletes an instance of User from the Database.
        /// </summary>
        /// <param name="objUser">An instance of User that we want to delete.</param>
        /// <returns>The number of affected rows.</returns>
        public static int Delete(User objUser)
        {
            // Removes the row itself instead of setting its Deleted flag. Of the object's values,
            // only Id is used.
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlCommand;
                DbParameter objPar_Id = command.CreateParameter();
                objPar_Id.DbType = DbType.Int32;
                objPar_Id.ParameterName = "par_Id";
                objPar_Id.Value = objUser.Id;
                command.Parameters.Add(objPar_Id);
                // Returns 0 when no row has that Id. The object passed in is left unchanged, so it
                // still holds its old Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// This method deletes all User instances that satisfy specified condition.
        /// </summary>
        /// <param name="sqlWhere">The WHERE parameter of the sql statement we want to execute.</param>
        /// <returns>The number of affected rows.</returns>
        public static int DeleteAllWhere(string sqlWhere,List<DbMapParameter> dbParams)
        {
            // Removes every matching row whatever its Deleted flag, because no Deleted condition
            // is added here.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sqlCommand = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Extra parameters are bound by name in the same way as in Count and
            // SlicedSelectAllWhere.
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand()){
                command.CommandText = sqlCommand;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (var param in dbParams)
                    {
                        DbParameter objPar_param = command.CreateParameter();
                        objPar_param.ParameterName = param.Name;
                        objPar_param.DbType = param.ParamType;
                        objPar_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref objPar_param);
                        command.Parameters.Add(objPar_param);
                    }
                }
                // ExecuteNonQuery already returns an int, so the conversion does not change the
                // value.
                int numberOfRows = Convert.ToInt32(command.ExecuteNonQuery());
                return numberOfRows;
            }
        }

        /// <summary>
        /// This method creates an instance of User mapped with the current row of the DbDataReader.
        /// </summary>
        /// <param name="dbReader">The DbDataReader that holds the results of an sql statement from the DataBase.</param>
        /// <returns>An instance of User created from the DbDataReader.</returns>
        public static User MapFromReader(DbDataReader dbReader)
        {
            // Reads by column position, in the order Mapper lists the columns: Id, then the
            // properties. A NULL column leaves the property at its default value.
            User objUser = new User();
            // Position 0 must be the Id column. The typed getters expect the provider to return
            // exactly that type for each position.
            if (!dbReader.IsDBNull(0)) objUser.Id = dbReader.GetInt32(0);
            // Boolean columns are read through GetValue and Convert.ToBoolean, so a boolean column
            // and a numeric one both work. For a number, 0 gives false and any other value gives
            // true.
            if (!dbReader.IsDBNull(1)) objUser.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objUser.Active = Convert.ToBoolean(dbReader.GetValue(2));
            // String columns are read with GetString, so each of these positions must hold text in
            // the result.
            if (!dbReader.IsDBNull(3)) objUser.Lastname = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objUser.Firstname = dbReader.GetString(4);
            if (!dbReader.IsDBNull(5)) objUser.Memo = dbReader.GetString(5);
            if (!dbReader.IsDBNull(6)) objUser.Picture = dbReader.GetString(6);
            if (!dbReader.IsDBNull(7)) objUser.CompanyId = dbReader.GetInt32(7);
            if (!dbReader.IsDBNull(8)) objUser.DepartmentId = dbReader.GetInt32(8);
            if (!dbReader.IsDBNull(9)) objUser.SubunitId = dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objUser.ExternalId = dbReader.GetString(10);
            if (!dbReader.IsDBNull(11)) objUser.ExportId = dbReader.GetString(11);
            if (!dbReader.IsDBNull(12)) objUser.Card = dbReader.GetString(12);
            if (!dbReader.IsDBNull(13)) objUser.CardProtected = dbReader.GetString(13);
            if (!dbReader.IsDBNull(14)) objUser.Pin = dbReader.GetString(14);
            if (!dbReader.IsDBNull(15)) objUser.PersonalId = dbReader.GetString(15);
            if (!dbReader.IsDBNull(16)) objUser.Code = dbReader.GetString(16);
            // A NULL ValidTill leaves the property at its default. Update later binds that default
            // as a value, because AddParameters does not map date properties back to NULL.
            if (!dbReader.IsDBNull(17)) objUser.ValidTill = dbReader.GetDateTime(17);
            if (!dbReader.IsDBNull(18)) objUser.UseKeypad = Convert.ToBoolean(dbReader.GetValue(18));
            if (!dbReader.IsDBNull(19)) objUser.Follow = Convert.ToBoolean(dbReader.GetValue(19));
            if (!dbReader.IsDBNull(20)) objUser.Hide = Convert.ToBoolean(dbReader.GetValue(20));
            if (!dbReader.IsDBNull(21)) objUser.Master = Convert.ToBoolean(dbReader.GetValue(21));
            // LinkCode is an integer column, so SelectProperties must keep it at position 22
            // between Master and Blocked.
            if (!dbReader.IsDBNull(22)) objUser.LinkCode = dbReader.GetInt32(22);
            if (!dbReader.IsDBNull(23)) objUser.Blocked = Convert.ToBoolean(dbReader.GetValue(23));
            if (!dbReader.IsDBNull(24)) objUser.DynamicAccess = dbReader.GetInt32(24);
            if (!dbReader.IsDBNull(25)) objUser.LastEventId = dbReader.GetInt32(25);
            if (!dbReader.IsDBNull(26)) objUser.LastEventType = dbReader.GetInt32(26);
            if (!dbReader.IsDBNull(27)) objUser.LastEventPlaceId = dbReader.GetInt32(27);
            if (!dbReader.IsDBNull(28)) objUser.LastEventTime = dbReader.GetDateTime(28);
            if (!dbReader.IsDBNull(29)) objUser.IsTimeAttendance = Convert.ToBoolean(dbReader.GetValue(29));
            if (!dbReader.IsDBNull(30)) objUser.IsLoginAllowed = Convert.ToBoolean(dbReader.GetValue(30));
            if (!dbReader.IsDBNull(31)) objUser.Username = dbReader.GetString(31);
            if (!dbReader.IsDBNull(32)) objUser.Password = dbReader.GetString(32);
            if (!dbReader.IsDBNull(33)) objUser.Language = dbReader.GetString(33);
            if (!dbReader.IsDBNull(34)) objUser.Email = dbReader.GetString(34);
            // A cast from int to an enum does not check the value, so a stored number that matches
            // no named UserCardType value still loads without error.
            if (!dbReader.IsDBNull(35)) objUser.CardType = (UserCardType)dbReader.GetInt32(35);
            if (!dbReader.IsDBNull(36)) objUser.TAStartDate = dbReader.GetDateTime(36);
            if (!dbReader.IsDBNull(37)) objUser.CalendarId = dbReader.GetInt32(37);
            if (!dbReader.IsDBNull(38)) objUser.ValidFrom = dbReader.GetDateTime(38);
            if (!dbReader.IsDBNull(39)) objUser.LostCard = Convert.ToBoolean(dbReader.GetValue(39));
            if (!dbReader.IsDBNull(40)) objUser.MobileCard = Convert.ToBoolean(dbReader.GetValue(40));
            if (!dbReader.IsDBNull(41)) objUser.EditOwnTA = Convert.ToBoolean(dbReader.GetValue(41));
            if (!dbReader.IsDBNull(42)) objUser.EditOwnYearData = Convert.ToBoolean(dbReader.GetValue(42));
            if (!dbReader.IsDBNull(43)) objUser.ProcessOwnAbsences = Convert.ToBoolean(dbReader.GetValue(43));
            if (!dbReader.IsDBNull(44)) objUser.ProcessOwnPermits = Convert.ToBoolean(dbReader.GetValue(44));
            if (!dbReader.IsDBNull(45)) objUser.CustomField1 = dbReader.GetString(45);
            if (!dbReader.IsDBNull(46)) objUser.CustomField2 = dbReader.GetString(46);
            if (!dbReader.IsDBNull(47)) objUser.CustomField3 = dbReader.GetString(47);
            if (!dbReader.IsDBNull(48)) objUser.ViewOwnTimeAndAttendance = Convert.ToBoolean(dbReader.GetValue(48));
            if (!dbReader.IsDBNull(49)) objUser.AllowPlaceReservations = Convert.ToBoolean(dbReader.GetValue(49));
            if (!dbReader.IsDBNull(50)) objUser.AllowGuests = Convert.ToBoolean(dbReader.GetValue(50));
            if (!dbReader.IsDBNull(51)) objUser.UserReferenceId = dbReader.GetInt32(51);
            if (!dbReader.IsDBNull(52)) objUser.IsAlternativeActionActive = Convert.ToBoolean(dbReader.GetValue(52));
            if (!dbReader.IsDBNull(53)) objUser.PaysForLunch = Convert.ToBoolean(dbReader.GetValue(53));
            // Card3ProKeyStatus is read as an int and cast in the same way as CardType, so unnamed
            // values pass through unchanged.
            if (!dbReader.IsDBNull(54)) objUser.Card3ProKeyStatus = (UserCardKeyStatus)dbReader.GetInt32(54);
            if (!dbReader.IsDBNull(55)) objUser.Card3ProKeyStatusChangedAt = dbReader.GetDateTime(55);
            if (!dbReader.IsDBNull(56)) objUser.FDAnnounceVisitors = Convert.ToBoolean(dbReader.GetValue(56));
            if (!dbReader.IsDBNull(57)) objUser.FDProccessOwnVisitorAnnounces = Convert.ToBoolean(dbReader.GetValue(57));
            if (!dbReader.IsDBNull(58)) objUser.EditOwnUserEditableStatistics = Convert.ToBoolean(dbReader.GetValue(58));
            if (!dbReader.IsDBNull(59)) objUser.AutomaticLunchOrdering = Convert.ToBoolean(dbReader.GetValue(59));
            if (!dbReader.IsDBNull(60)) objUser.VehicleRegistrationPlate = dbReader.GetString(60);
            if (!dbReader.IsDBNull(61)) objUser.ProcessOwnPresence = Convert.ToBoolean(dbReader.GetValue(61));
            if (!dbReader.IsDBNull(62)) objUser.CRMFullAccess = Convert.ToBoolean(dbReader.GetValue(62));
            // LastChange is read like the other dates. AddParameters writes it back as
            // p63_LastChange unchanged, so it keeps whatever value the caller sets.
            if (!dbReader.IsDBNull(63)) objUser.LastChange = dbReader.GetDateTime(63);
            if (!dbReader.IsDBNull(64)) objUser.ProcessOwnTaCorrections = Convert.ToBoolean(dbReader.GetValue(64));
            if (!dbReader.IsDBNull(65)) objUser.ProcessOwnOvertimes = Convert.ToBoolean(dbReader.GetValue(65));
            if (!dbReader.IsDBNull(66)) objUser.WorkplaceId = dbReader.GetInt32(66);
            if (!dbReader.IsDBNull(67)) objUser.IsWorkSchedulable = Convert.ToBoolean(dbReader.GetValue(67));
            // Position 68 is the last one read. Extra columns after it are ignored, but a result
            // with fewer columns makes the reader throw when it reaches a missing position.
            if (!dbReader.IsDBNull(68)) objUser.ApproveOwnTA = Convert.ToBoolean(dbReader.GetValue(68));
            return objUser;
        }

        /// <summary>
        /// Binds one parameter for each of the 68 properties other than Id, each passed through
        /// PrepareParameter before it is added. Insert and Update both call it, so any change to a
        /// name here must also be made in the SQL fragments given to SetSQLs.
        /// </summary>
        public static void AddParameters(FentevoCommand command, User objUser)
        {
            DbParameter objPar_Deleted = command.CreateParameter();
            objPar_Deleted.ParameterName = "p1_Deleted";
            // Boolean properties use DBManager.DbBoolType instead of a fixed DbType, which leaves
            // the choice of database type to DBManager.
            objPar_Deleted.DbType = DBManager.DbBoolType;
            objPar_Deleted.Value = objUser.Deleted;
            DBManager.dbHelper.PrepareParameter(ref objPar_Deleted);
            command.Parameters.Add(objPar_Deleted);

            DbParameter objPar_Active = command.CreateParameter();
            objPar_Active.ParameterName = "p2_Active";
            objPar_Active.DbType = DBManager.DbBoolType;
            objPar_Active.Value = objUser.Active;
            DBManager.dbHelper.PrepareParameter(ref objPar_Active);
            command.Parameters.Add(objPar_Active);

            DbParameter objPar_Lastname = command.CreateParameter();
            objPar_Lastname.ParameterName = "p3_Lastname";
            objPar_Lastname.DbType = DbType.String;
            // A null string is stored as SQL NULL through DBNull.Value, while an empty string is
            // written as an empty string. MapFromReader turns that NULL back into the property's
            // default when the row is read.
            if (objUser.Lastname != null)
                objPar_Lastname.Value = objUser.Lastname;
            else
                objPar_Lastname.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Lastname);
            command.Parameters.Add(objPar_Lastname);

            DbParameter objPar_Firstname = command.CreateParameter();
            objPar_Firstname.ParameterName = "p4_Firstname";
            objPar_Firstname.DbType = DbType.String;
            if (objUser.Firstname != null)
                objPar_Firstname.Value = objUser.Firstname;
            else
                objPar_Firstname.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Firstname);
            command.Parameters.Add(objPar_Firstname);

            DbParameter objPar_Memo = command.CreateParameter();
            objPar_Memo.ParameterName = "p5_Memo";
            objPar_Memo.DbType = DbType.String;
            if (objUser.Memo != null)
                objPar_Memo.Value = objUser.Memo;
            else
                objPar_Memo.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Memo);
            command.Parameters.Add(objPar_Memo);

            DbParameter objPar_Picture = command.CreateParameter();
            objPar_Picture.ParameterName = "p6_Picture";
            objPar_Picture.DbType = DbType.String;
            if (objUser.Picture != null)
                objPar_Picture.Value = objUser.Picture;
            else
                objPar_Picture.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Picture);
            command.Parameters.Add(objPar_Picture);

            // Integer properties are bound as DbType.Int32 with no null handling, so a value of 0
            // is written as 0, not as NULL.
            DbParameter objPar_CompanyId = command.CreateParameter();
            objPar_CompanyId.ParameterName = "p7_CompanyId";
            objPar_CompanyId.DbType = DbType.Int32;
            objPar_CompanyId.Value = objUser.CompanyId;
            DBManager.dbHelper.PrepareParameter(ref objPar_CompanyId);
            command.Parameters.Add(objPar_CompanyId);

            DbParameter objPar_DepartmentId = command.CreateParameter();
            objPar_DepartmentId.ParameterName = "p8_DepartmentId";
            objPar_DepartmentId.DbType = DbType.Int32;
            objPar_DepartmentId.Value = objUser.DepartmentId;
            DBManager.dbHelper.PrepareParameter(ref objPar_DepartmentId);
            command.Parameters.Add(objPar_DepartmentId);

            DbParameter objPar_SubunitId = command.CreateParameter();
            objPar_SubunitId.ParameterName = "p9_SubunitId";
            objPar_SubunitId.DbType = DbType.Int32;
            objPar_SubunitId.Value = objUser.SubunitId;
            DBManager.dbHelper.PrepareParameter(ref objPar_SubunitId);
            command.Parameters.Add(objPar_SubunitId);

            DbParameter objPar_ExternalId = command.CreateParameter();
            objPar_ExternalId.ParameterName = "p10_ExternalId";
            objPar_ExternalId.DbType = DbType.String;
            if (objUser.ExternalId != null)
                objPar_ExternalId.Value = objUser.ExternalId;
            else
                objPar_ExternalId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_ExternalId);
            command.Parameters.Add(objPar_ExternalId);

            DbParameter objPar_ExportId = command.CreateParameter();
            objPar_ExportId.ParameterName = "p11_ExportId";
            objPar_ExportId.DbType = DbType.String;
            if (objUser.ExportId != null)
                objPar_ExportId.Value = objUser.ExportId;
            else
                objPar_ExportId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_ExportId);
            command.Parameters.Add(objPar_ExportId);

            DbParameter objPar_Card = command.CreateParameter();
            objPar_Card.ParameterName = "p12_Card";
            objPar_Card.DbType = DbType.String;
            if (objUser.Card != null)
                objPar_Card.Value = objUser.Card;
            else
                objPar_Card.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Card);
            command.Parameters.Add(objPar_Card);

            DbParameter objPar_CardProtected = command.CreateParameter();
            objPar_CardProtected.ParameterName = "p13_CardProtected";
            objPar_CardProtected.DbType = DbType.String;
            if (objUser.CardProtected != null)
                objPar_CardProtected.Value = objUser.CardProtected;
            else
                objPar_CardProtected.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_CardProtected);
            command.Parameters.Add(objPar_CardProtected);

            DbParameter objPar_Pin = command.CreateParameter();
            objPar_Pin.ParameterName = "p14_Pin";
            objPar_Pin.DbType = DbType.String;
            if (objUser.Pin != null)
                objPar_Pin.Value = objUser.Pin;
            else
                objPar_Pin.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Pin);
            command.Parameters.Add(objPar_Pin);

            DbParameter objPar_PersonalId = command.CreateParameter();
            objPar_PersonalId.ParameterName = "p15_PersonalId";
            objPar_PersonalId.DbType = DbType.String;
            if (objUser.PersonalId != null)
                objPar_PersonalId.Value = objUser.PersonalId;
            else
                objPar_PersonalId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_PersonalId);
            command.Parameters.Add(objPar_PersonalId);

            DbParameter objPar_Code = command.CreateParameter();
            objPar_Code.ParameterName = "p16_Code";
            objPar_Code.DbType = DbType.String;
            if (objUser.Code != null)
                objPar_Code.Value = objUser.Code;
            else
                objPar_Code.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Code);
            command.Parameters.Add(objPar_Code);

            DbParameter objPar_ValidTill = command.CreateParameter();
            objPar_ValidTill.ParameterName = "p17_ValidTill";
            // Date properties use DBManager.DbDateType and are bound without a null check, so the
            // property's value is always written as it stands.
            objPar_ValidTill.DbType = DBManager.DbDateType;
            objPar_ValidTill.Value = objUser.ValidTill;
            DBManager.dbHelper.PrepareParameter(ref objPar_ValidTill);
            command.Parameters.Add(objPar_ValidTill);

            DbParameter objPar_UseKeypad = command.CreateParameter();
            objPar_UseKeypad.ParameterName = "p18_UseKeypad";
            objPar_UseKeypad.DbType = DBManager.DbBoolType;
            objPar_UseKeypad.Value = objUser.UseKeypad;
            DBManager.dbHelper.PrepareParameter(ref objPar_UseKeypad);
            command.Parameters.Add(objPar_UseKeypad);

            DbParameter objPar_Follow = command.CreateParameter();
            objPar_Follow.ParameterName = "p19_Follow";
            objPar_Follow.DbType = DBManager.DbBoolType;
            objPar_Follow.Value = objUser.Follow;
            DBManager.dbHelper.PrepareParameter(ref objPar_Follow);
            command.Parameters.Add(objPar_Follow);

            DbParameter objPar_Hide = command.CreateParameter();
            objPar_Hide.ParameterName = "p20_Hide";
            objPar_Hide.DbType = DBManager.DbBoolType;
            objPar_Hide.Value = objUser.Hide;
            DBManager.dbHelper.PrepareParameter(ref objPar_Hide);
            command.Parameters.Add(objPar_Hide);

            DbParameter objPar_Master = command.CreateParameter();
            objPar_Master.ParameterName = "p21_Master";
            objPar_Master.DbType = DBManager.DbBoolType;
            objPar_Master.Value = objUser.Master;
            DBManager.dbHelper.PrepareParameter(ref objPar_Master);
            command.Parameters.Add(objPar_Master);

            DbParameter objPar_LinkCode = command.CreateParameter();
            objPar_LinkCode.ParameterName = "p22_LinkCode";
            objPar_LinkCode.DbType = DbType.Int32;
            objPar_LinkCode.Value = objUser.LinkCode;
            DBManager.dbHelper.PrepareParameter(ref objPar_LinkCode);
            command.Parameters.Add(objPar_LinkCode);

            DbParameter objPar_Blocked = command.CreateParameter();
            objPar_Blocked.ParameterName = "p23_Blocked";
            objPar_Blocked.DbType = DBManager.DbBoolType;
            objPar_Blocked.Value = objUser.Blocked;
            DBManager.dbHelper.PrepareParameter(ref objPar_Blocked);
            command.Parameters.Add(objPar_Blocked);

            DbParameter objPar_DynamicAccess = command.CreateParameter();
            objPar_DynamicAccess.ParameterName = "p24_DynamicAccess";
            objPar_DynamicAccess.DbType = DbType.Int32;
            objPar_DynamicAccess.Value = objUser.DynamicAccess;
            DBManager.dbHelper.PrepareParameter(ref objPar_DynamicAccess);
            command.Parameters.Add(objPar_DynamicAccess);

            DbParameter objPar_LastEventId = command.CreateParameter();
            objPar_LastEventId.ParameterName = "p25_LastEventId";
            objPar_LastEventId.DbType = DbType.Int32;
            objPar_LastEventId.Value = objUser.LastEventId;
            DBManager.dbHelper.PrepareParameter(ref objPar_LastEventId);
            command.Parameters.Add(objPar_LastEventId);

            DbParameter objPar_LastEventType = command.CreateParameter();
            objPar_LastEventType.ParameterName = "p26_LastEventType";
            objPar_LastEventType.DbType = DbType.Int32;
            objPar_LastEventType.Value = objUser.LastEventType;
            DBManager.dbHelper.PrepareParameter(ref objPar_LastEventType);
            command.Parameters.Add(objPar_LastEventType);

            DbParameter objPar_LastEventPlaceId = command.CreateParameter();
            objPar_LastEventPlaceId.ParameterName = "p27_LastEventPlaceId";
            objPar_LastEventPlaceId.DbType = DbType.Int32;
            objPar_LastEventPlaceId.Value = objUser.LastEventPlaceId;
            DBManager.dbHelper.PrepareParameter(ref objPar_LastEventPlaceId);
            command.Parameters.Add(objPar_LastEventPlaceId);

            DbParameter objPar_LastEventTime = command.CreateParameter();
            objPar_LastEventTime.ParameterName = "p28_LastEventTime";
            objPar_LastEventTime.DbType = DBManager.DbDateType;
            objPar_LastEventTime.Value = objUser.LastEventTime;
            DBManager.dbHelper.PrepareParameter(ref objPar_LastEventTime);
            command.Parameters.Add(objPar_LastEventTime);

            DbParameter objPar_IsTimeAttendance = command.CreateParameter();
            objPar_IsTimeAttendance.ParameterName = "p29_IsTimeAttendance";
            objPar_IsTimeAttendance.DbType = DBManager.DbBoolType;
            objPar_IsTimeAttendance.Value = objUser.IsTimeAttendance;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsTimeAttendance);
            command.Parameters.Add(objPar_IsTimeAttendance);

            DbParameter objPar_IsLoginAllowed = command.CreateParameter();
            objPar_IsLoginAllowed.ParameterName = "p30_IsLoginAllowed";
            objPar_IsLoginAllowed.DbType = DBManager.DbBoolType;
            objPar_IsLoginAllowed.Value = objUser.IsLoginAllowed;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsLoginAllowed);
            command.Parameters.Add(objPar_IsLoginAllowed);

            DbParameter objPar_Username = command.CreateParameter();
            objPar_Username.ParameterName = "p31_Username";
            objPar_Username.DbType = DbType.String;
            if (objUser.Username != null)
                objPar_Username.Value = objUser.Username;
            else
                objPar_Username.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Username);
            command.Parameters.Add(objPar_Username);

            DbParameter objPar_Password = command.CreateParameter();
            // Bound from the object as it stands, like the other string properties, with null
            // becoming DBNull.Value.
            objPar_Password.ParameterName = "p32_Password";
            objPar_Password.DbType = DbType.String;
            if (objUser.Password != null)
                objPar_Password.Value = objUser.Password;
            else
                objPar_Password.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Password);
            command.Parameters.Add(objPar_Password);

            DbParameter objPar_Language = command.CreateParameter();
            objPar_Language.ParameterName = "p33_Language";
            objPar_Language.DbType = DbType.String;
            if (objUser.Language != null)
                objPar_Language.Value = objUser.Language;
            else
                objPar_Language.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Language);
            command.Parameters.Add(objPar_Language);

            DbParameter objPar_Email = command.CreateParameter();
            objPar_Email.ParameterName = "p34_Email";
            objPar_Email.DbType = DbType.String;
            if (objUser.Email != null)
                objPar_Email.Value = objUser.Email;
            else
                objPar_Email.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_Email);
            command.Parameters.Add(objPar_Email);

            DbParameter objPar_CardType = command.CreateParameter();
            objPar_CardType.ParameterName = "p35_CardType";
            objPar_CardType.DbType = DbType.Int32;
            // The enum is cast to int before binding. This matches the GetInt32 read and cast back
            // in MapFromReader.
            objPar_CardType.Value = (int)objUser.CardType;
            DBManager.dbHelper.PrepareParameter(ref objPar_CardType);
            command.Parameters.Add(objPar_CardType);

            DbParameter objPar_TAStartDate = command.CreateParameter();
            objPar_TAStartDate.ParameterName = "p36_TAStartDate";
            objPar_TAStartDate.DbType = DBManager.DbDateType;
            objPar_TAStartDate.Value = objUser.TAStartDate;
            DBManager.dbHelper.PrepareParameter(ref objPar_TAStartDate);
            command.Parameters.Add(objPar_TAStartDate);

            DbParameter objPar_CalendarId = command.CreateParameter();
            objPar_CalendarId.ParameterName = "p37_CalendarId";
            objPar_CalendarId.DbType = DbType.Int32;
            objPar_CalendarId.Value = objUser.CalendarId;
            DBManager.dbHelper.PrepareParameter(ref objPar_CalendarId);
            command.Parameters.Add(objPar_CalendarId);

            DbParameter objPar_ValidFrom = command.CreateParameter();
            objPar_ValidFrom.ParameterName = "p38_ValidFrom";
            objPar_ValidFrom.DbType = DBManager.DbDateType;
            objPar_ValidFrom.Value = objUser.ValidFrom;
            DBManager.dbHelper.PrepareParameter(ref objPar_ValidFrom);
            command.Parameters.Add(objPar_ValidFrom);

            DbParameter objPar_LostCard = command.CreateParameter();
            objPar_LostCard.ParameterName = "p39_LostCard";
            objPar_LostCard.DbType = DBManager.DbBoolType;
            objPar_LostCard.Value = objUser.LostCard;
            DBManager.dbHelper.PrepareParameter(ref objPar_LostCard);
            command.Parameters.Add(objPar_LostCard);

            DbParameter objPar_MobileCard = command.CreateParameter();
            objPar_MobileCard.ParameterName = "p40_MobileCard";
            objPar_MobileCard.DbType = DBManager.DbBoolType;
            objPar_MobileCard.Value = objUser.MobileCard;
            DBManager.dbHelper.PrepareParameter(ref objPar_MobileCard);
            command.Parameters.Add(objPar_MobileCard);

            DbParameter objPar_EditOwnTA = command.CreateParameter();
            objPar_EditOwnTA.ParameterName = "p41_EditOwnTA";
            objPar_EditOwnTA.DbType = DBManager.DbBoolType;
            objPar_EditOwnTA.Value = objUser.EditOwnTA;
            DBManager.dbHelper.PrepareParameter(ref objPar_EditOwnTA);
            command.Parameters.Add(objPar_EditOwnTA);

            DbParameter objPar_EditOwnYearData = command.CreateParameter();
            objPar_EditOwnYearData.ParameterName = "p42_EditOwnYearData";
            objPar_EditOwnYearData.DbType = DBManager.DbBoolType;
            objPar_EditOwnYearData.Value = objUser.EditOwnYearData;
            DBManager.dbHelper.PrepareParameter(ref objPar_EditOwnYearData);
            command.Parameters.Add(objPar_EditOwnYearData);

            DbParameter objPar_ProcessOwnAbsences = command.CreateParameter();
            objPar_ProcessOwnAbsences.ParameterName = "p43_ProcessOwnAbsences";
            objPar_ProcessOwnAbsences.DbType = DBManager.DbBoolType;
            objPar_ProcessOwnAbsences.Value = objUser.ProcessOwnAbsences;
            DBManager.dbHelper.PrepareParameter(ref objPar_ProcessOwnAbsences);
            command.Parameters.Add(objPar_ProcessOwnAbsences);

            DbParameter objPar_ProcessOwnPermits = command.CreateParameter();
            objPar_ProcessOwnPermits.ParameterName = "p44_ProcessOwnPermits";
            objPar_ProcessOwnPermits.DbType = DBManager.DbBoolType;
            objPar_ProcessOwnPermits.Value = objUser.ProcessOwnPermits;
            DBManager.dbHelper.PrepareParameter(ref objPar_ProcessOwnPermits);
            command.Parameters.Add(objPar_ProcessOwnPermits);

            DbParameter objPar_CustomField1 = command.CreateParameter();
            objPar_CustomField1.ParameterName = "p45_CustomField1";
            objPar_CustomField1.DbType = DbType.String;
            if (objUser.CustomField1 != null)
                objPar_CustomField1.Value = objUser.CustomField1;
            else
                objPar_CustomField1.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_CustomField1);
            command.Parameters.Add(objPar_CustomField1);

            DbParameter objPar_CustomField2 = command.CreateParameter();
            objPar_CustomField2.ParameterName = "p46_CustomField2";
            objPar_CustomField2.DbType = DbType.String;
            if (objUser.CustomField2 != null)
                objPar_CustomField2.Value = objUser.CustomField2;
            else
                objPar_CustomField2.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_CustomField2);
            command.Parameters.Add(objPar_CustomField2);

            DbParameter objPar_CustomField3 = command.CreateParameter();
            objPar_CustomField3.ParameterName = "p47_CustomField3";
            objPar_CustomField3.DbType = DbType.String;
            if (objUser.CustomField3 != null)
                objPar_CustomField3.Value = objUser.CustomField3;
            else
                objPar_CustomField3.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_CustomField3);
            command.Parameters.Add(objPar_CustomField3);

            DbParameter objPar_ViewOwnTimeAndAttendance = command.CreateParameter();
            objPar_ViewOwnTimeAndAttendance.ParameterName = "p48_ViewOwnTimeAndAttendance";
            objPar_ViewOwnTimeAndAttendance.DbType = DBManager.DbBoolType;
            objPar_ViewOwnTimeAndAttendance.Value = objUser.ViewOwnTimeAndAttendance;
            DBManager.dbHelper.PrepareParameter(ref objPar_ViewOwnTimeAndAttendance);
            command.Parameters.Add(objPar_ViewOwnTimeAndAttendance);

            DbParameter objPar_AllowPlaceReservations = command.CreateParameter();
            objPar_AllowPlaceReservations.ParameterName = "p49_AllowPlaceReservations";
            objPar_AllowPlaceReservations.DbType = DBManager.DbBoolType;
            objPar_AllowPlaceReservations.Value = objUser.AllowPlaceReservations;
            DBManager.dbHelper.PrepareParameter(ref objPar_AllowPlaceReservations);
            command.Parameters.Add(objPar_AllowPlaceReservations);

            DbParameter objPar_AllowGuests = command.CreateParameter();
            objPar_AllowGuests.ParameterName = "p50_AllowGuests";
            objPar_AllowGuests.DbType = DBManager.DbBoolType;
            objPar_AllowGuests.Value = objUser.AllowGuests;
            DBManager.dbHelper.PrepareParameter(ref objPar_AllowGuests);
            command.Parameters.Add(objPar_AllowGuests);

            // UserReferenceId is bound like the other integers, and MapFromReader reads it back
            // from position 51.
            DbParameter objPar_UserReferenceId = command.CreateParameter();
            objPar_UserReferenceId.ParameterName = "p51_UserReferenceId";
            objPar_UserReferenceId.DbType = DbType.Int32;
            objPar_UserReferenceId.Value = objUser.UserReferenceId;
            DBManager.dbHelper.PrepareParameter(ref objPar_UserReferenceId);
            command.Parameters.Add(objPar_UserReferenceId);

            DbParameter objPar_IsAlternativeActionActive = command.CreateParameter();
            objPar_IsAlternativeActionActive.ParameterName = "p52_IsAlternativeActionActive";
            objPar_IsAlternativeActionActive.DbType = DBManager.DbBoolType;
            objPar_IsAlternativeActionActive.Value = objUser.IsAlternativeActionActive;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsAlternativeActionActive);
            command.Parameters.Add(objPar_IsAlternativeActionActive);

            DbParameter objPar_PaysForLunch = command.CreateParameter();
            objPar_PaysForLunch.ParameterName = "p53_PaysForLunch";
            objPar_PaysForLunch.DbType = DBManager.DbBoolType;
            objPar_PaysForLunch.Value = objUser.PaysForLunch;
            DBManager.dbHelper.PrepareParameter(ref objPar_PaysForLunch);
            command.Parameters.Add(objPar_PaysForLunch);

            DbParameter objPar_Card3ProKeyStatus = command.CreateParameter();
            objPar_Card3ProKeyStatus.ParameterName = "p54_Card3ProKeyStatus";
            objPar_Card3ProKeyStatus.DbType = DbType.Int32;
            // Bound as the int value of the enum, for the same reason as p35_CardType.
            objPar_Card3ProKeyStatus.Value = (int)objUser.Card3ProKeyStatus;
            DBManager.dbHelper.PrepareParameter(ref objPar_Card3ProKeyStatus);
            command.Parameters.Add(objPar_Card3ProKeyStatus);

            DbParameter objPar_Card3ProKeyStatusChangedAt = command.CreateParameter();
            objPar_Card3ProKeyStatusChangedAt.ParameterName = "p55_Card3ProKeyStatusChangedAt";
            objPar_Card3ProKeyStatusChangedAt.DbType = DBManager.DbDateType;
            objPar_Card3ProKeyStatusChangedAt.Value = objUser.Card3ProKeyStatusChangedAt;
            DBManager.dbHelper.PrepareParameter(ref objPar_Card3ProKeyStatusChangedAt);
            command.Parameters.Add(objPar_Card3ProKeyStatusChangedAt);

            DbParameter objPar_FDAnnounceVisitors = command.CreateParameter();
            objPar_FDAnnounceVisitors.ParameterName = "p56_FDAnnounceVisitors";
            objPar_FDAnnounceVisitors.DbType = DBManager.DbBoolType;
            objPar_FDAnnounceVisitors.Value = objUser.FDAnnounceVisitors;
            DBManager.dbHelper.PrepareParameter(ref objPar_FDAnnounceVisitors);
            command.Parameters.Add(objPar_FDAnnounceVisitors);

            DbParameter objPar_FDProccessOwnVisitorAnnounces = command.CreateParameter();
            // This parameter name is shorter than the property name. The SQL fragments must use
            // exactly the text set here, because parameters are matched by name.
            objPar_FDProccessOwnVisitorAnnounces.ParameterName = "p57_FDProccessOwnVisitorAnnoun";
            objPar_FDProccessOwnVisitorAnnounces.DbType = DBManager.DbBoolType;
            objPar_FDProccessOwnVisitorAnnounces.Value = objUser.FDProccessOwnVisitorAnnounces;
            DBManager.dbHelper.PrepareParameter(ref objPar_FDProccessOwnVisitorAnnounces);
            command.Parameters.Add(objPar_FDProccessOwnVisitorAnnounces);

            DbParameter objPar_EditOwnUserEditableStatistics = command.CreateParameter();
            // Here too the parameter name is shorter than the property name, and the fragments
            // must spell it exactly as set here.
            objPar_EditOwnUserEditableStatistics.ParameterName = "p58_EditOwnUserEditableStatist";
            objPar_EditOwnUserEditableStatistics.DbType = DBManager.DbBoolType;
            objPar_EditOwnUserEditableStatistics.Value = objUser.EditOwnUserEditableStatistics;
            DBManager.dbHelper.PrepareParameter(ref objPar_EditOwnUserEditableStatistics);
            command.Parameters.Add(objPar_EditOwnUserEditableStatistics);

            DbParameter objPar_AutomaticLunchOrdering = command.CreateParameter();
            objPar_AutomaticLunchOrdering.ParameterName = "p59_AutomaticLunchOrdering";
            objPar_AutomaticLunchOrdering.DbType = DBManager.DbBoolType;
            objPar_AutomaticLunchOrdering.Value = objUser.AutomaticLunchOrdering;
            DBManager.dbHelper.PrepareParameter(ref objPar_AutomaticLunchOrdering);
            command.Parameters.Add(objPar_AutomaticLunchOrdering);

            DbParameter objPar_VehicleRegistrationPlate = command.CreateParameter();
            // VehicleRegistrationPlate follows the same null rule as the other strings: null
            // becomes SQL NULL.
            objPar_VehicleRegistrationPlate.ParameterName = "p60_VehicleRegistrationPlate";
            objPar_VehicleRegistrationPlate.DbType = DbType.String;
            if (objUser.VehicleRegistrationPlate != null)
                objPar_VehicleRegistrationPlate.Value = objUser.VehicleRegistrationPlate;
            else
                objPar_VehicleRegistrationPlate.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref objPar_VehicleRegistrationPlate);
            command.Parameters.Add(objPar_VehicleRegistrationPlate);

            DbParameter objPar_ProcessOwnPresence = command.CreateParameter();
            objPar_ProcessOwnPresence.ParameterName = "p61_ProcessOwnPresence";
            objPar_ProcessOwnPresence.DbType = DBManager.DbBoolType;
            objPar_ProcessOwnPresence.Value = objUser.ProcessOwnPresence;
            DBManager.dbHelper.PrepareParameter(ref objPar_ProcessOwnPresence);
            command.Parameters.Add(objPar_ProcessOwnPresence);

            DbParameter objPar_CRMFullAccess = command.CreateParameter();
            objPar_CRMFullAccess.ParameterName = "p62_CRMFullAccess";
            objPar_CRMFullAccess.DbType = DBManager.DbBoolType;
            objPar_CRMFullAccess.Value = objUser.CRMFullAccess;
            DBManager.dbHelper.PrepareParameter(ref objPar_CRMFullAccess);
            command.Parameters.Add(objPar_CRMFullAccess);

            // LastChange is written from whatever value the caller has set. The mapper does not
            // fill in the current time itself.
            DbParameter objPar_LastChange = command.CreateParameter();
            objPar_LastChange.ParameterName = "p63_LastChange";
            objPar_LastChange.DbType = DBManager.DbDateType;
            objPar_LastChange.Value = objUser.LastChange;
            DBManager.dbHelper.PrepareParameter(ref objPar_LastChange);
            command.Parameters.Add(objPar_LastChange);

            DbParameter objPar_ProcessOwnTaCorrections = command.CreateParameter();
            objPar_ProcessOwnTaCorrections.ParameterName = "p64_ProcessOwnTaCorrections";
            objPar_ProcessOwnTaCorrections.DbType = DBManager.DbBoolType;
            objPar_ProcessOwnTaCorrections.Value = objUser.ProcessOwnTaCorrections;
            DBManager.dbHelper.PrepareParameter(ref objPar_ProcessOwnTaCorrections);
            command.Parameters.Add(objPar_ProcessOwnTaCorrections);

            DbParameter objPar_ProcessOwnOvertimes = command.CreateParameter();
            objPar_ProcessOwnOvertimes.ParameterName = "p65_ProcessOwnOvertimes";
            objPar_ProcessOwnOvertimes.DbType = DBManager.DbBoolType;
            objPar_ProcessOwnOvertimes.Value = objUser.ProcessOwnOvertimes;
            DBManager.dbHelper.PrepareParameter(ref objPar_ProcessOwnOvertimes);
            command.Parameters.Add(objPar_ProcessOwnOvertimes);

            // WorkplaceId is bound at index 66, matching position 66 in MapFromReader.
            DbParameter objPar_WorkplaceId = command.CreateParameter();
            objPar_WorkplaceId.ParameterName = "p66_WorkplaceId";
            objPar_WorkplaceId.DbType = DbType.Int32;
            objPar_WorkplaceId.Value = objUser.WorkplaceId;
            DBManager.dbHelper.PrepareParameter(ref objPar_WorkplaceId);
            command.Parameters.Add(objPar_WorkplaceId);

            DbParameter objPar_IsWorkSchedulable = command.CreateParameter();
            objPar_IsWorkSchedulable.ParameterName = "p67_IsWorkSchedulable";
            objPar_IsWorkSchedulable.DbType = DBManager.DbBoolType;
            objPar_IsWorkSchedulable.Value = objUser.IsWorkSchedulable;
            DBManager.dbHelper.PrepareParameter(ref objPar_IsWorkSchedulable);
            command.Parameters.Add(objPar_IsWorkSchedulable);

            // p68_ApproveOwnTA is the last parameter bound. It matches position 68, the last
            // column MapFromReader reads.
            DbParameter objPar_ApproveOwnTA = command.CreateParameter();
            objPar_ApproveOwnTA.ParameterName = "p68_ApproveOwnTA";
            objPar_ApproveOwnTA.DbType = DBManager.DbBoolType;
            objPar_ApproveOwnTA.Value = objUser.ApproveOwnTA;
            DBManager.dbHelper.PrepareParameter(ref objPar_ApproveOwnTA);
            command.Parameters.Add(objPar_ApproveOwnTA);
        }
    }
}
