/*
 * Maps ReceivedMailAttachment objects to and from one database table through static methods that
 * build SQL text from five static fragments and run it with commands from DBManager.dbHelper.
 * SetSQLs has to supply those fragments before the other methods are called, because they start
 * out empty and most statements are assembled from them. Insert and Update bind the object's
 * fields through AddParameters, and Update, Select and Delete bind a par_Id key that
 * PrimaryKeyWhereClause is expected to reference. Reads run a SELECT, bind the caller's parameters
 * and turn each row into an object with MapFromReader. MapFromReader reads columns by position, so
 * SelectProperties and any custom query must list the six columns in its order.
 */
using Fentevo.DAL;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Data.Common;
using Fentevo.Domain.Mail;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Holds no instance state, and all SQL fragments are static and shared by every caller, so a
    /// later SetSQLs call changes the SQL used by every method.
    /// </summary>
    public class ReceivedMailAttachmentMap
    {
        /// <summary>
        /// Placed directly after the quoted table name in Insert, so it must carry its own spacing,
        /// the column list and the VALUES part naming p1_ReceivedMailId through p5_Content.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list with columns separated by a comma and a space, used by every SELECT built
        /// here. Its order must match the ordinals read in MapFromReader.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Follows SET in Update and must use the same p1_ to p5_ parameter names that
        /// AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator after the table name in Update, Select and Delete, so it must
        /// begin with its own spacing and WHERE and must refer to par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Every use wraps this name on both sides with DBManager.IQC.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Inicializace SQL řetězců. Pokud je nutné voláno poprvé a v rámci jedné skupiny.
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
            // Prefixes the first column with the alias, and each following column by replacing
            // every ", " separator. For alias "a" and "Id, FileName, MimeType" the result is
            // "a.Id, a.FileName, a.MimeType". A list split by a bare comma would get the alias
            // only on its first column.
            string str = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return str;
        }

        /// <summary>
        /// Metoda pro insert záznamu.
        /// DSpContextMode=01:1
        /// </summary>
        public static int Insert(ReceivedMailAttachment objReceivedMailAttachment)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;
                AddParameters(command, objReceivedMailAttachment);
                // The value from ExecuteInsert becomes the object's Id, so the caller's object is
                // updated in place as well as the key being returned.
                objReceivedMailAttachment.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ReceivedMailAttachment));
            }
            return objReceivedMailAttachment.Id;
        }

        /// <summary>
        /// Metoda pro update záznamu.
        /// DSpContextMode=02:1
        /// </summary>
        public static int Update(ReceivedMailAttachment objReceivedMailAttachment)
        {
            // No space is added before PrimaryKeyWhereClause, which follows UpdateProperties
            // directly.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                // The key is bound as par_Id before the field parameters. Id is never part of
                // AddParameters, so the row to change is chosen only through this parameter.
                DbParameter prmKey = command.CreateParameter();
                prmKey.DbType = System.Data.DbType.Int32;
                prmKey.ParameterName = "par_Id";
                prmKey.Value = objReceivedMailAttachment.Id;
                command.Parameters.Add(prmKey);

                AddParameters(command, objReceivedMailAttachment);
                // Returns the affected-row count, which is 0 when no row has this Id.
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Metoda pro výběr konkrétního záznamu.
        /// DSpContextMode=04:1
        /// </summary>
        public static ReceivedMailAttachment Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter prmKey = command.CreateParameter();
                prmKey.DbType = System.Data.DbType.Int32;
                prmKey.ParameterName = "par_Id";
                prmKey.Value = id;
                command.Parameters.Add(prmKey);

                ReceivedMailAttachment objReceivedMailAttachment = new ReceivedMailAttachment();
                // SingleRow lets the provider stop after the first row, and only that row is
                // mapped even if the clause matched more.
                using (DbDataReader dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
                {
                    // When nothing matches, null is returned rather than an empty object.
                    if (dbReader.HasRows && dbReader.Read())
                        objReceivedMailAttachment = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objReceivedMailAttachment;
            }
        }

        /// <summary>
        /// Metoda pro výběr všech záznamů.
        /// DSpContextMode=05:1
        /// </summary>
        public static List<ReceivedMailAttachment> SelectAll()
        {
            // The null argument binds to the two-parameter overload with no clause and no
            // parameters, so every row of the table is read.
            return SelectAll(null);
        }

        public static List<ReceivedMailAttachment> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            // The clause is appended as given after one space, so it must include its own WHERE
            // keyword. Unlike the other filtered methods, it does not pass through
            // PrepareWhereClause.
            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                // A null or empty list adds no parameters. Each parameter goes through
                // PrepareParameter before it is attached, the same step AddParameters uses.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = param.Name;
                        prm.DbType = param.ParamType;
                        prm.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref prm);

                        command.Parameters.Add(prm);
                    }
                }

                command.CommandText = sql;

                List<ReceivedMailAttachment> selectedList = new List<ReceivedMailAttachment>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // When the result has no rows, the loop ends at once and an empty list is
                    // returned, not null.
                    while (dbReader.HasRows && dbReader.Read())
                        selectedList.Add(MapFromReader(dbReader));
                }
                return selectedList;
            }
        }

        /// <summary>
        /// Metoda pro výběr záznamů ze slice.
        /// DSpContextMode=06-SelectAllWhereMulti:1
        /// </summary>
        public static List<ReceivedMailAttachment> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Passes a limit and offset of 0. What AddOffsetLimitClauses does with those values
            // decides whether any row cap is applied.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// Metoda pro výběr záznamů ze slice.
        /// DSpContextMode=06-SelectAllWhereMulti:1
        /// </summary>
        public static List<ReceivedMailAttachment> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            //Ošetření sqlWhere pro znak apostrofu
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // The clause has already passed through PrepareWhereClause and is appended after one
            // space, so it must carry its own WHERE keyword.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // Paging is applied to the finished statement. SelectOneWhere relies on this, with
            // limit 1 and offset 0, to fetch a single row.
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = param.Name;
                        prm.DbType = param.ParamType;
                        prm.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref prm);

                        command.Parameters.Add(prm);
                    }
                }

                List<ReceivedMailAttachment> selectedList = new List<ReceivedMailAttachment>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        selectedList.Add(MapFromReader(dbReader));
                }
                return selectedList;
            }
        }

        public static List<ReceivedMailAttachment> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            // Uses the same 0, 0 paging pass-through as SelectAllWhere.
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<ReceivedMailAttachment> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's whole statement, not just a where clause, goes through
            // PrepareWhereClause and then paging. It must select the six columns in
            // MapFromReader's order, or the fields are read from the wrong columns.
            string sqlQry = sql;
            sqlQry = DBManager.dbHelper.PrepareWhereClause(sqlQry);
            sqlQry = DBManager.dbHelper.AddOffsetLimitClauses(sqlQry, limit, offset);
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sqlQry;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = param.Name;
                        prm.DbType = param.ParamType;
                        prm.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref prm);

                        command.Parameters.Add(prm);
                    }
                }

                List<ReceivedMailAttachment> selectedList = new List<ReceivedMailAttachment>();

                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        selectedList.Add(MapFromReader(dbReader));
                }
                return selectedList;
            }
        }

        /// <summary>
        /// Metoda pro výběr konkrétního záznamu podle filtru.
        /// DSpContextMode=08:1
        /// </summary>
        public static ReceivedMailAttachment SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for at most one row. When several rows match, which one comes back depends on
            // any ordering that sqlWhere supplies.
            List<ReceivedMailAttachment> selectedList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (selectedList != null && selectedList.Count > 0)
                return selectedList[0];
            return null;
        }

        /// <summary>
        /// Metoda pro získání count záznamů.
        /// DSpContextMode=07:1
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            //Ošetření sqlWhere pro znak apostrofu
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // The clause is handled exactly as in SlicedSelectAllWhere, so the count matches the
            // rows that method returns without paging.
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = param.Name;
                        prm.DbType = param.ParamType;
                        prm.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref prm);

                        command.Parameters.Add(prm);
                    }
                }

                // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
                // such as a 64-bit integer, and narrows it to int.
                int count = Convert.ToInt32(command.ExecuteScalar());
                return count;
            }
        }

        /// <summary>
        /// Metoda pro smazání záznamu podle primárního klíče.
        /// DSpContextMode=09:1
        /// </summary>
        public static int Delete(ReceivedMailAttachment objReceivedMailAttachment)
        {
            // Only the Id of the passed object is used; its other fields play no part in choosing
            // the row.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                DbParameter prmKey = command.CreateParameter();
                prmKey.DbType = System.Data.DbType.Int32;
                prmKey.ParameterName = "par_Id";
                prmKey.Value = objReceivedMailAttachment.Id;
                command.Parameters.Add(prmKey);

                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Metoda pro smazání záznamu podle filtru.
        /// DSpContextMode=11:1
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            //Ošetření sqlWhere pro znak apostrofu
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter param in dbParams)
                    {
                        DbParameter prm = command.CreateParameter();
                        prm.ParameterName = param.Name;
                        prm.DbType = param.ParamType;
                        prm.Value = param.Value;

                        DBManager.dbHelper.PrepareParameter(ref prm);

                        command.Parameters.Add(prm);
                    }
                }

                // Returns the affected-row count reported by ExecuteNonQuery, which is 0 when the
                // clause matched nothing.
                int cnt = Convert.ToInt32(command.ExecuteNonQuery());
                return cnt;
            }
        }

        /// <summary>
        /// Reads columns 0 to 5 by position as Id, ReceivedMailId, ContentId, FileName, MimeType
        /// and Content. A NULL column leaves that property as the new object's constructor set it.
        /// </summary>
        public static ReceivedMailAttachment MapFromReader(DbDataReader dbReader)
        {
            ReceivedMailAttachment objReceivedMailAttachment = new ReceivedMailAttachment();
            if (!dbReader.IsDBNull(0))
                objReceivedMailAttachment.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1))
                objReceivedMailAttachment.ReceivedMailId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2))
                objReceivedMailAttachment.ContentId = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
                objReceivedMailAttachment.FileName = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4))
                objReceivedMailAttachment.MimeType = dbReader.GetString(4);
            // Content is read through the indexer and cast, so the provider must return the binary
            // column as a byte array, or the cast throws InvalidCastException.
            if (!dbReader.IsDBNull(5))
                objReceivedMailAttachment.Content = (byte[])dbReader[5];
            return objReceivedMailAttachment;
        }

        /// <summary>
        /// Binds the five non-key fields as p1_ReceivedMailId to p5_Content, the names the Insert
        /// and Update fragments must use. Id is left to the callers.
        /// </summary>
        public static void AddParameters(FentevoCommand command, ReceivedMailAttachment objReceivedMailAttachment)
        {
            DbParameter prmReceivedMailId = command.CreateParameter();
            prmReceivedMailId.ParameterName = "p1_ReceivedMailId";
            prmReceivedMailId.DbType = System.Data.DbType.Int32;
            // A ReceivedMailId of 0 or below is written as NULL. For example, an attachment built
            // with ReceivedMailId 0 is stored with no mail link instead of a link to 0.
            if (objReceivedMailAttachment.ReceivedMailId > 0)
                prmReceivedMailId.Value = objReceivedMailAttachment.ReceivedMailId;
            else
                prmReceivedMailId.Value = DBNull.Value;
            // PrepareParameter takes the parameter by ref after its value is set and may replace
            // it, so the following Add uses whatever object it leaves in the variable.
            DBManager.dbHelper.PrepareParameter(ref prmReceivedMailId);

            command.Parameters.Add(prmReceivedMailId);

            DbParameter prmContentId = command.CreateParameter();
            prmContentId.ParameterName = "p2_ContentId";
            prmContentId.DbType = System.Data.DbType.String;
            // Only null becomes DBNull. An empty string is sent as an empty string, and FileName
            // and MimeType below follow the same rule.
            if (objReceivedMailAttachment.ContentId != null)
                prmContentId.Value = objReceivedMailAttachment.ContentId;
            else
                prmContentId.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prmContentId);

            command.Parameters.Add(prmContentId);

            DbParameter prmFileName = command.CreateParameter();
            prmFileName.ParameterName = "p3_FileName";
            prmFileName.DbType = System.Data.DbType.String;
            if (objReceivedMailAttachment.FileName != null)
                prmFileName.Value = objReceivedMailAttachment.FileName;
            else
                prmFileName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prmFileName);

            command.Parameters.Add(prmFileName);

            DbParameter prmMimeType = command.CreateParameter();
            prmMimeType.ParameterName = "p4_MimeType";
            prmMimeType.DbType = System.Data.DbType.String;
            if (objReceivedMailAttachment.MimeType != null)
                prmMimeType.Value = objReceivedMailAttachment.MimeType;
            else
                prmMimeType.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prmMimeType);

            command.Parameters.Add(prmMimeType);

            DbParameter prmContent = command.CreateParameter();
            prmContent.ParameterName = "p5_Content";
            prmContent.DbType = System.Data.DbType.Binary;
            // A null Content array becomes NULL, while a zero-length array is still sent as binary
            // data.
            if (objReceivedMailAttachment.Content != null)
                prmContent.Value = objReceivedMailAttachment.Content;
            else
                prmContent.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref prmContent);

            command.Parameters.Add(prmContent);
        }
    }
}
