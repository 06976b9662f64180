/*
 * Stores Notification rows in one database table and reads them back as Notification objects,
 * using SQL fragments that SetSQLs places in static fields. Every method builds its statement from
 * those fragments plus the quote string DBManager.IQC around the table name, gets a command from
 * DBManager.dbHelper, binds parameters, then runs it. Reads all go through MapFromReader, which
 * reads columns by position, and writes go through AddParameters, which binds the eleven field
 * parameters by fixed names. SetSQLs must therefore run before any other call, and the fragments
 * it receives must agree with the column order and parameter names used here.
 */
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
    using System.Collections.Generic;

    using Fentevo.FentevoLib.Definitions;

    /// <summary>
    /// Holds no instance state: all configuration sits in static fields shared by every caller in
    /// the process, so a second SetSQLs call changes the SQL for all later calls.
    /// </summary>
    public class NotificationMap
    {
        /// <summary>
        /// Appended directly after the quoted table name in Insert, so it must carry its own
        /// leading space, column list and VALUES part using the p1_ to p11_ parameter names.
        /// </summary>
        protected static string InsertProperties = string.Empty;

        /// <summary>
        /// Column list for every SELECT here; MapFromReader reads it by position, so it must list
        /// Id, RecipientId, TimeGenerated, TimeShown, TimeConfirmed, ConfirmedById, Shown,
        /// Confirmed, Message, RecipientType, MessageCode and ConfirmerType in that order.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;

        protected static string UpdateProperties = string.Empty;

        /// <summary>
        /// Appended with no separator in Select, Update and Delete, so it needs its own leading
        /// space and must refer to the par_Id parameter those methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;

        protected static string TableName = string.Empty;

        /// <summary>
        /// Until this runs, all five fragments are empty strings and every statement built from
        /// them is incomplete.
        /// </summary>
        public static void SetSQLs(string insert, string select, string update, 
            string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        public static string SelectPropertiesWithAlias(string alias)
        {
            // Prefixes the first column and every column after a ", " separator; with alias "n"
            // and "Id, RecipientId", the result is "n.Id, n.RecipientId". Columns split by a bare
            // comma or by a newline get no prefix.
            string selectProperties = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");

            return selectProperties;
        }

        public static int Insert(Notification objNotification)
        {
            // Unlike Update, no space is added after the table name, so InsertProperties supplies
            // it.
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objNotification);

                // The key returned by ExecuteInsert is written back onto the passed object, so the
                // caller's instance carries its new Id after the call, and that same value is
                // returned.
                objNotification.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Notification));
            }

            return objNotification.Id;
        }

        public static int Update(Notification objNotification)
        {
            // The SET list comes from UpdateProperties and the row is picked by
            // PrimaryKeyWhereClause, which binds par_Id from objNotification.Id.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter param;

                param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objNotification.Id;
                command.Parameters.Add(param);

                // Field parameters come after par_Id; all eleven are sent on every update, so each
                // column in UpdateProperties is overwritten from the object.
                AddParameters(command, objNotification);

                // Returns the affected row count, so 0 means no row had that Id.
                return command.ExecuteNonQuery();
            }
        }

        public static Notification Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter param;

                param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add(param);

                // This fresh instance is either replaced by the mapped row or dropped, because the
                // method returns null when nothing matches.
                Notification objNotification = new Notification();

                // SingleRow tells the provider only one row is expected; if the key clause matched
                // several, only the first is read.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                    {
                        objNotification = MapFromReader(dbReader);
                    }
                    else
                    {
                        return null;
                    }
                }

                return objNotification;
            }
        }

        public static List<Notification> SelectAll()
        {
            // The casts pick the two-argument overload; without them the call would resolve back
            // to this parameterless method.
            return SelectAll((string)null, (List<DbMapParameter>)null);
        }

        public static List<Notification> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // The clause is added as given after one space, without the PrepareWhereClause step
            // that the other filtered methods apply, so it must be complete SQL, including its
            // WHERE keyword if one is needed.
            if (cacheWhereClause != null)
            {
                sql += ' ' + cacheWhereClause;
            }

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // Each DbMapParameter becomes a provider parameter with its name, DbType and
                // value, then goes through PrepareParameter before being added; a null or empty
                // list binds nothing.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                command.CommandText = sql;
                List<Notification> collNotification = new List<Notification>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // HasRows stops the loop at once for an empty result, so an empty table gives
                    // an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        collNotification.Add(MapFromReader(dbReader));
                    }
                }

                return collNotification;
            }
        }

        public static List<Notification> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// sqlWhere goes through PrepareWhereClause before being joined after a space, and the full
        /// statement then gets its limit and offset from AddOffsetLimitClauses.
        /// </summary>
        public static List<Notification> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Uses SelectProperties, so mapping stays aligned with MapFromReader however the where
            // text is shaped.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                List<Notification> collNotification = new List<Notification>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        collNotification.Add(MapFromReader(dbReader));
                    }
                }

                return collNotification;
            }
        }

        public static List<Notification> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// Here the caller writes the whole statement, and it must return columns in the order
        /// MapFromReader expects, or values land in the wrong properties or fail to convert.
        /// </summary>
        public static List<Notification> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The entire statement, not just a where clause, is passed through PrepareWhereClause.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                List<Notification> collNotification = new List<Notification>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                    {
                        collNotification.Add(MapFromReader(dbReader));
                    }
                }

                return collNotification;
            }
        }

        public static Notification SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for limit 1 and offset 0, then takes the first element; an empty list gives
            // null.
            List<Notification> collNotification = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            // SlicedSelectAllWhere always returns a list, so the null test never decides the
            // result; only Count does.
            if (collNotification != null && collNotification.Count > 0)
            {
                return collNotification[0];
            }
            else
            {
                return null;
            }
        }

        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Builds the same filter as SlicedSelectAllWhere but with no limit or offset, so it
            // counts every matching row.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                // Convert.ToInt32 accepts whichever integer type the provider returns for
                // count(*), such as a 64-bit value, and throws if the total exceeds the Int32
                // range.
                int count = System.Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }

        public static int Delete(Notification objNotification)
        {
            // Only the Id of the passed object is used; its other fields are ignored.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                DbParameter param;

                param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objNotification.Id;
                command.Parameters.Add(param);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Deletes every row the prepared clause matches, and returns how many were removed.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter mapParam in dbParams)
                    {
                        DbParameter param = command.CreateParameter();
                        param.ParameterName = mapParam.Name;
                        param.DbType = mapParam.ParamType;
                        param.Value = mapParam.Value;

                        DBManager.dbHelper.PrepareParameter(ref param);

                        command.Parameters.Add(param);
                    }
                }

                int rowsDeleted = System.Convert.ToInt32(command.ExecuteNonQuery());

                return rowsDeleted;
            }
        }

        public static Notification MapFromReader(DbDataReader dbReader)
        {
            // Properties whose column is NULL are skipped and keep the default a new Notification
            // has.
            Notification objNotification = new Notification();

            // Ordinals 0 to 11 are fixed here, which is why SelectProperties and custom SQL must
            // keep this column order.
            if (!dbReader.IsDBNull(0)) objNotification.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objNotification.RecipientId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objNotification.TimeGenerated = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) objNotification.TimeShown = dbReader.GetDateTime(3);
            if (!dbReader.IsDBNull(4)) objNotification.TimeConfirmed = dbReader.GetDateTime(4);
            if (!dbReader.IsDBNull(5)) objNotification.ConfirmedById = dbReader.GetInt32(5);
            // Convert.ToBoolean on the raw value accepts either a boolean column or a numeric one,
            // where 1 gives true and 0 gives false.
            if (!dbReader.IsDBNull(6)) objNotification.Shown = System.Convert.ToBoolean(dbReader.GetValue(6));
            if (!dbReader.IsDBNull(7)) objNotification.Confirmed = System.Convert.ToBoolean(dbReader.GetValue(7));
            if (!dbReader.IsDBNull(8)) objNotification.Message = dbReader.GetString(8);
            // Enum properties are stored as integers and cast back here; a stored number with no
            // matching enum member is still accepted as that number.
            if (!dbReader.IsDBNull(9)) objNotification.RecipientType = (ServiceCallerTypes)dbReader.GetInt32(9);
            if (!dbReader.IsDBNull(10)) objNotification.MessageCode = (NotificationMessages)dbReader.GetInt32(10);
            if (!dbReader.IsDBNull(11)) objNotification.ConfirmerType = (ServiceCallerTypes)dbReader.GetInt32(11);

            return objNotification;
        }

        /// <summary>
        /// Adds parameters p1 to p11 in a fixed order; par_Id is never added here, so Insert relies
        /// on the database to produce the key and Update binds the Id separately.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Notification objNotification)
        {
            DbParameter param;

            param = command.CreateParameter();
            param.ParameterName = "p1_RecipientId";
            param.DbType = DbType.Int32;
            param.Value = objNotification.RecipientId;
            // Each parameter goes through PrepareParameter only after its type and value are set,
            // and is then added to the command.
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p2_TimeGenerated";
            // Date and boolean columns take their DbType from DBManager rather than a fixed
            // DbType, so the same code serves each configured database.
            param.DbType = DBManager.DbDateType;
            param.Value = objNotification.TimeGenerated;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p3_TimeShown";
            param.DbType = DBManager.DbDateType;
            param.Value = objNotification.TimeShown;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p4_TimeConfirmed";
            param.DbType = DBManager.DbDateType;
            param.Value = objNotification.TimeConfirmed;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p5_ConfirmedById";
            param.DbType = DbType.Int32;
            param.Value = objNotification.ConfirmedById;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p6_Shown";
            param.DbType = DBManager.DbBoolType;
            param.Value = objNotification.Shown;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p7_Confirmed";
            param.DbType = DBManager.DbBoolType;
            param.Value = objNotification.Confirmed;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p8_Message";
            param.DbType = DbType.String;

            // A null Value would leave the parameter without any value in ADO.NET, so DBNull.Value
            // is used to store SQL NULL.
            if (objNotification.Message != null)
            {
                param.Value = objNotification.Message;
            }
            else
            {
                param.Value = System.DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p9_RecipientType";
            param.DbType = DbType.Int32;
            // The enum value itself is assigned with DbType Int32, so its underlying integer is
            // what is stored, and MapFromReader casts it back.
            param.Value = objNotification.RecipientType;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p10_MessageCode";
            param.DbType = DbType.Int32;
            param.Value = objNotification.MessageCode;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);

            param = command.CreateParameter();
            param.ParameterName = "p11_ConfirmerType";
            param.DbType = DbType.Int32;
            param.Value = objNotification.ConfirmerType;
            DBManager.dbHelper.PrepareParameter(ref param);
            command.Parameters.Add(param);
        }
    }
}
