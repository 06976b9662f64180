/*
 * Maps TARuleParameter objects, each holding a Keyword, a Value and a link to a parent TARule, to
 * rows of one table and back. It follows the same pattern as TARuleMap: SetSQLs fills static SQL
 * fragments, each method concatenates them with the table name wrapped in DBManager.IQC,
 * AddParameters binds the writable properties and MapFromReader reads columns by ordinal. The
 * parent link is stored only as the TARule's Id, so a parent must already hold its Id, for example
 * from TARuleMap.Insert, before a parameter naming it is written, and reads return the parent as a
 * stub holding only that Id.
 */
using System;
using System.Collections.Generic;
using Fentevo.Domain;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    public class TARuleParameterMap
    {
        /// <summary>
        /// These static fragments are separate from TARuleMap's, so SetSQLs on this class must be
        /// called on its own before any other method here, or statements are built from empty
        /// strings.
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Column order must be Id, Keyword, Value, then the parent key, matching MapFromReader's
        /// ordinals 0 to 3.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// The insert and update fragments must use the parameter names p1_Keyword, p2_Value and
        /// p3_Parent, and the key condition must use par_Id; each fragment is appended with no
        /// added space.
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
        /// Uses the same ", " replacement as TARuleMap; "Id, Keyword" with alias "p" becomes "p.Id,
        /// p.Keyword".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string cols = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return cols;
        }

        /// <summary>
        /// Writes the key that ExecuteInsert returns for TARuleParameter back into the passed
        /// object before returning it; only Parent.Id is stored, and the parent rule itself is not
        /// inserted.
        /// </summary>
        public static Int32 Insert(TARuleParameter objTARuleParameter)
        {
            string cmdText = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                AddParameters(command, objTARuleParameter);
                objTARuleParameter.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(TARuleParameter));
            }
            return objTARuleParameter.Id;
        }

        /// <summary>
        /// Binds par_Id first, then the three property parameters; the parent link can be changed,
        /// or cleared by setting Parent to null, which writes NULL.
        /// </summary>
        public static Int32 Update(TARuleParameter objTARuleParameter)
        {
            string cmdText = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTARuleParameter.Id;
                command.Parameters.Add(parId);
                AddParameters(command, objTARuleParameter);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Null when no row has the key; otherwise the mapped row, whose Parent is a stub holding
        /// only the parent's Id.
        /// </summary>
        public static TARuleParameter Select(Int32 id)
        {
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = id;
                command.Parameters.Add(parId);
                TARuleParameter tARuleParameter = new TARuleParameter();

                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        tARuleParameter = MapFromReader(dbReader);
                    else
                        return null;
                }
                return tARuleParameter;
            }
        }

        public static List<TARuleParameter> SelectAll()
        {
            return SelectAll(null, null);
        } // SelectAll()

        /// <summary>
        /// cacheWhereClause is appended unprepared after a single space, unlike the clauses of the
        /// Where methods, which go through PrepareWhereClause; dbParams are bound exactly as in
        /// every filtered method here.
        /// </summary>
        public static List<TARuleParameter> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                cmdText = cmdText + " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }
                command.CommandText = cmdText;
                List<TARuleParameter> tARuleParameterCollection = new List<TARuleParameter>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        tARuleParameterCollection.Add(MapFromReader(dbReader));
                }
                return tARuleParameterCollection;
            }
        }

        /// <summary>
        /// Zero limit and zero offset, whose meaning is left to AddOffsetLimitClauses.
        /// </summary>
        public static List<TARuleParameter> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        } // SelectAllWhere()

        /// <summary>
        /// Prepares sqlWhere, appends it after the table name, then adds paging; an empty result
        /// gives an empty list, not null.
        /// </summary>
        public static List<TARuleParameter> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }

                List<TARuleParameter> tARuleParameterCollection = new List<TARuleParameter>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        tARuleParameterCollection.Add(MapFromReader(dbReader));
                }
                return tARuleParameterCollection;
            }
        } // SlicedSelectAllWhere()

        public static List<TARuleParameter> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        } // SelectAllCustom()

        /// <summary>
        /// Runs the caller's whole statement after PrepareWhereClause and paging; its columns must
        /// still arrive in MapFromReader's order of Id, Keyword, Value and parent key.
        /// </summary>
        public static List<TARuleParameter> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            string cmdText = sql;
            cmdText = DBManager.dbHelper.PrepareWhereClause(cmdText);
            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }

                List<TARuleParameter> tARuleParameterCollection = new List<TARuleParameter>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        tARuleParameterCollection.Add(MapFromReader(dbReader));
                }
                return tARuleParameterCollection;
            }
        } // SlicedSelectAllCustom()

        /// <summary>
        /// Returns the first row of a one-row slice, or null when nothing matches.
        /// </summary>
        public static TARuleParameter SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            List<TARuleParameter> result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (result != null && result.Count > 0)
                return result[0];
            return null;
        } // SelectOneWhere()

        /// <summary>
        /// The boxed count from ExecuteScalar is converted with Convert.ToInt32 whatever numeric
        /// type the provider returns.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string cmdText = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }

                return Convert.ToInt32(command.ExecuteScalar());
            }
        } // Count()

        /// <summary>
        /// Deletes by Id alone and leaves the parent TARule row untouched; likewise
        /// TARuleMap.Delete sends no statement to this table.
        /// </summary>
        public static Int32 Delete(TARuleParameter objTARuleParameter)
        {
            string cmdText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objTARuleParameter.Id;
                command.Parameters.Add(parId);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row matching the prepared clause, for instance all parameters of one rule
        /// when the clause filters on the parent key, and returns the ExecuteNonQuery count.
        /// </summary>
        public static Int32 DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string cmdText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter command_param = command.CreateParameter();
                        command_param.ParameterName = param.Name;
                        command_param.DbType = param.ParamType;
                        command_param.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter(ref command_param);
                        command.Parameters.Add(command_param);
                    }
                }
                return Convert.ToInt32(command.ExecuteNonQuery());
            }
        }

        /// <summary>
        /// When ordinal 3 is not NULL, a new TARule carrying only that Id is attached, with every
        /// other field at its default, so callers needing the rule's name or day flags load it with
        /// TARuleMap.Select(Parent.Id); a NULL key leaves Parent as a new TARuleParameter has it.
        /// </summary>
        public static TARuleParameter MapFromReader(DbDataReader dbReader)
        {
            TARuleParameter objTARuleParameter = new TARuleParameter();
            if (!dbReader.IsDBNull(0))
                objTARuleParameter.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objTARuleParameter.Keyword = dbReader.GetString(1);
            if (!dbReader.IsDBNull(2))
                objTARuleParameter.Value = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
            {
                objTARuleParameter.Parent = new TARule();
                objTARuleParameter.Parent.Id = dbReader.GetInt32(3);
            }
            return objTARuleParameter;
        }

        /// <summary>
        /// Null strings and a null Parent are sent as DBNull.Value, and a non-null Parent
        /// contributes only its Id, so a parent that was never inserted writes whatever Id it
        /// currently holds.
        /// </summary>
        public static void AddParameters(FentevoCommand command, TARuleParameter objTARuleParameter)
        {
            DbParameter prm_Keyword = command.CreateParameter();
            prm_Keyword.ParameterName = "p1_Keyword";
            prm_Keyword.DbType = DbType.String;
            if (objTARuleParameter.Keyword != null)
                prm_Keyword.Value = objTARuleParameter.Keyword;
            else
                prm_Keyword.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref (prm_Keyword));
            command.Parameters.Add(prm_Keyword);
            DbParameter prm_Value = command.CreateParameter();
            prm_Value.ParameterName = "p2_Value";
            prm_Value.DbType = DbType.String;
            if (objTARuleParameter.Value != null)
                prm_Value.Value = objTARuleParameter.Value;
            else
                prm_Value.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref (prm_Value));
            command.Parameters.Add(prm_Value);
            DbParameter prm_Parent = command.CreateParameter();
            prm_Parent.ParameterName = "p3_Parent";
            prm_Parent.DbType = DbType.Int32;
            if (objTARuleParameter.Parent != null)
                prm_Parent.Value = objTARuleParameter.Parent.Id;
            else
                prm_Parent.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref (prm_Parent));
            command.Parameters.Add(prm_Parent);
        }
    }
}
