/*
 * Maps Reader objects to rows of one database table and back, building each SQL statement by
 * concatenating static fragments stored by SetSQLs with the table name. Each database operation
 * creates a FentevoCommand from DBManager.dbHelper, fills its parameters and disposes it when
 * done. Insert and Update take their values from AddParameters, and every row-returning query
 * turns rows into Reader objects through MapFromReader, which reads columns by position. Because
 * the fragments are static and shared by all callers, SetSQLs must run before any query, and the
 * column order in SelectProperties must match the ordinals MapFromReader reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.Domain;
using Fentevo.DAL;
using PelmeRia;


namespace Fentevo.DomainMaps
{
    public class ReaderMap
    {
         /// <summary>
         /// These fragments start as empty strings and are shared by every caller of the class;
         /// until SetSQLs fills them, each built statement lacks its column lists, table name and
         /// key filter.
         /// </summary>
         protected static string InsertProperties = string.Empty;
         public static string SelectProperties { get; private set; } = string.Empty;
         protected static string UpdateProperties = string.Empty;
         /// <summary>
         /// Appended with no separator after the table name in Update, Select and Delete, so it
         /// must carry its own leading space and refer to the parameter named par_Id.
         /// </summary>
         protected static string PrimaryKeyWhereClause = string.Empty;
         protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five fragments at once; a later call changes the SQL of every subsequent
        /// operation in the process.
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
        /// Prefixes the first column and each column after a ", " separator with the alias; for
        /// SelectProperties "Id, Deleted, Name" and alias "r" the result is "r.Id, r.Deleted,
        /// r.Name". Columns separated any other way keep no prefix after the first.
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string aliasedSelect = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
            return aliasedSelect;
        }

        public static int Insert(Reader objReader)
        {
            // InsertProperties follows the quoted table name directly, so it must supply the
            // leading space, the column list and values that use the p1_ to p9_ names added by
            // AddParameters.
            string cmdText = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                AddParameters(command, objReader);
                // The key comes back from ExecuteInsert and is written into the passed object, so
                // the caller's instance carries its new Id as well as the return value.
                objReader.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(Reader));
            }
            return objReader.Id;
        }

        public static int Update(Reader objReader)
        {
            // UpdateProperties supplies the assignments after SET and PrimaryKeyWhereClause limits
            // the statement to the row matched by par_Id.
            string cmdText = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                // par_Id is added before the p1_ to p9_ parameters and without PrepareParameter;
                // the result is the affected row count from ExecuteNonQuery.
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objReader.Id;
                command.Parameters.Add(parId);
                AddParameters(command, objReader);
                return command.ExecuteNonQuery();
            }
        }

        public static Reader Select(int id)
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
                Reader reader = new Reader();
                // SingleRow asks the provider for at most one row, since the key filter should
                // match one record.
                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {
                    // When no row matches, null is returned from inside the using block; the
                    // Reader created above is used only when a row is read.
                    if(dbReader.HasRows && dbReader.Read())
                        reader = MapFromReader(dbReader);
                    else
                        return null;
                }
                return reader;
            }
        }

        /// <summary>
        /// A call with just the flag binds here rather than to the overload with defaults, and this
        /// forwards nulls for both optional arguments.
        /// </summary>
        public static List<Reader> SelectAll(bool includeDeleted)
        {
            return SelectAll(includeDeleted, null, null);
        }

        public static List<Reader> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string cmdText = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            // The extra clause is appended after a single space exactly as given, so it must begin
            // with its own "where" keyword when present.
            if(cacheWhereClause != null)
            {
                cmdText = cmdText + " " + cacheWhereClause;
            }
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (includeDeleted == false)
                {
                    // The Deleted filter joins with " where" when no clause text was given or it
                    // is whitespace, otherwise with " and"; for clause "where Parent=x" the
                    // statement ends "where Parent=x and Deleted=" followed by
                    // DBManager.DbParamChar and "deleted".
                    cmdText = cmdText + (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter parAll = command.CreateParameter();
                    parAll.ParameterName = "deleted";
                    parAll.DbType = DbType.Boolean;
                    parAll.Value = false;
                    DBManager.dbHelper.PrepareParameter(ref parAll);
                    command.Parameters.Add(parAll);
                }
                // Each DbMapParameter is copied by name, type and value into a provider parameter
                // and passed through PrepareParameter; names must match placeholders in the clause
                // text.
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parAL = command.CreateParameter();
                        parAL.ParameterName = dbParam.Name;
                        parAL.DbType = dbParam.ParamType;
                        parAL.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parAL);
                        command.Parameters.Add(parAL);
                    }
                }
                command.CommandText = cmdText;
                List<Reader> objReaderList = new List<Reader>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    // Rows are mapped in the order the database returns them; no matching rows
                    // give an empty list, not null.
                    while (dbReader.HasRows && dbReader.Read())
                        objReaderList.Add(MapFromReader(dbReader));
                }
                return objReaderList;
            }
        }

        public static List<Reader> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Reader> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller's clause goes through PrepareWhereClause and is then placed after one
            // space, so it must carry its own WHERE keyword along with any ordering.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string cmdText = "SELECT " + SelectProperties + " FROM "
                                + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            // SelectAllWhere passes limit 0 and offset 0, SelectOneWhere passes limit 1 and offset
            // 0; whatever AddOffsetLimitClauses returns becomes the final statement text.
            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parSab = command.CreateParameter();
                        parSab.ParameterName = dbParam.Name;
                        parSab.DbType = dbParam.ParamType;
                        parSab.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parSab);
                        command.Parameters.Add(parSab);
                    }
                }
                List<Reader> objReaderList = new List<Reader>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objReaderList.Add(MapFromReader(dbReader));
                }
                return objReaderList;
            }
        }

        public static List<Reader> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<Reader> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The caller supplies the whole statement, so its select list must produce columns in
            // the order MapFromReader reads, Id first and LastTableSend tenth.
            string cmdText = sql;

            cmdText = DBManager.dbHelper.PrepareWhereClause(cmdText);

            cmdText = DBManager.dbHelper.AddOffsetLimitClauses(cmdText, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parSac = command.CreateParameter();
                        parSac.ParameterName = dbParam.Name;
                        parSac.DbType = dbParam.ParamType;
                        parSac.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parSac);
                        command.Parameters.Add(parSac);
                    }
                }
                List<Reader> objReaderList = new List<Reader>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objReaderList.Add(MapFromReader(dbReader));
                }
                return objReaderList;
            }
        }

        public static Reader SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Asks for one row at offset 0 and returns it, or null when the list comes back null
            // or empty.
            List<Reader> objReaderList = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (objReaderList != null && objReaderList.Count > 0)
                return objReaderList[0];
            else
                return null;
        }


        /// <summary>
        /// Counts rows of the same table under the caller's clause, using the same parameter
        /// copying as the select methods.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string cmdText = "SELECT count(*) FROM "
                                    + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parSad = command.CreateParameter();
                        parSad.ParameterName = dbParam.Name;
                        parSad.DbType = dbParam.ParamType;
                        parSad.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parSad);
                        command.Parameters.Add(parSad);
                    }
                }
                // Convert.ToInt32 accepts the scalar whether the provider returns a 32-bit or
                // 64-bit count, and throws OverflowException if the value exceeds the Int32 range.
                int iCount = Convert.ToInt32(command.ExecuteScalar());
                return iCount;
              }
        }
        /// <summary>
        /// Removes the row matched by PrimaryKeyWhereClause and par_Id rather than setting its
        /// Deleted column; only objReader.Id is read, and the affected row count is returned.
        /// </summary>
        public static int Delete(Reader objReader)
        {
            string cmdText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                DbParameter parId = command.CreateParameter();
                parId.DbType = DbType.Int32;
                parId.ParameterName = "par_Id";
                parId.Value = objReader.Id;
                command.Parameters.Add(parId);
                return command.ExecuteNonQuery();
            }
        }

        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            // Whatever text PrepareWhereClause returns is the whole filter of this DELETE, and the
            // return value is the number of rows removed.
            string cmdText = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = cmdText;
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter parAsre = command.CreateParameter();
                        parAsre.ParameterName = dbParam.Name;
                        parAsre.DbType = dbParam.ParamType;
                        parAsre.Value = dbParam.Value;
                        DBManager.dbHelper.PrepareParameter(ref parAsre);
                        command.Parameters.Add(parAsre);
                    }
                }
                int iDeleted = Convert.ToInt32(command.ExecuteNonQuery());
                return iDeleted;
            }
        }

        /// <summary>
        /// Reads by ordinal in a fixed order: Id, Deleted, Name, ConnectedPlace, Type, Parent,
        /// ReaderNumber, isTimeAttendance, LastHardwareChange, LastTableSend. A NULL column leaves
        /// the value the new Reader already holds.
        /// </summary>
        public static Reader MapFromReader(DbDataReader dbReader)
        {
            Reader objReader = new Reader();
            if (!dbReader.IsDBNull(0))
                objReader.Id = dbReader.GetInt32(0);
            // Convert.ToBoolean on the raw value accepts both boolean columns and numeric ones,
            // where 0 gives false and any other number true.
            if (!dbReader.IsDBNull(1))
                objReader.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2))
                objReader.Name = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3))
                objReader.ConnectedPlace = dbReader.GetInt32(3);
            // The stored integer is cast directly to ReaderType, so a number with no named member
            // still yields an enum value.
            if (!dbReader.IsDBNull(4))
                objReader.Type = (ReaderType)dbReader.GetInt32(4);
            if (!dbReader.IsDBNull(5))
                objReader.Parent = dbReader.GetInt32(5);
            if (!dbReader.IsDBNull(6))
                objReader.ReaderNumber = dbReader.GetInt32(6);
            if (!dbReader.IsDBNull(7))
                objReader.isTimeAttendance = Convert.ToBoolean(dbReader.GetValue(7));
            if (!dbReader.IsDBNull(8))
                objReader.LastHardwareChange = dbReader.GetDateTime(8);
            if (!dbReader.IsDBNull(9))
                objReader.LastTableSend = dbReader.GetDateTime(9);

            return objReader;
        }

        /// <summary>
        /// Adds the nine column parameters p1_Deleted to p9_LastTableSend in column order, leaving
        /// out Id, which Insert receives back from the database and Update binds as par_Id.
        /// </summary>
        public static void AddParameters(FentevoCommand command, Reader objReader)
        {
            // Boolean and date parameters take their DbType from DBManager.DbBoolType and
            // DBManager.DbDateType instead of a fixed value, and every parameter here goes through
            // PrepareParameter.
            DbParameter parDeleted = command.CreateParameter();
            parDeleted.ParameterName = "p1_Deleted";
            parDeleted.DbType = DBManager.DbBoolType;
            parDeleted.Value = objReader.Deleted;
            DBManager.dbHelper.PrepareParameter(ref parDeleted);
            command.Parameters.Add(parDeleted);
            DbParameter parName = command.CreateParameter();
            parName.ParameterName = "p2_Name";
            parName.DbType = DbType.String;
            // Name is the one field mapped from null to DBNull.Value; the other fields are passed
            // as their current values.
            if(objReader.Name != null)
                parName.Value = objReader.Name;
            else
                parName.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref parName);
            command.Parameters.Add(parName);
            DbParameter parConnectedPlace = command.CreateParameter();
            parConnectedPlace.ParameterName = "p3_ConnectedPlace";
            parConnectedPlace.DbType = DbType.Int32;
            parConnectedPlace.Value = objReader.ConnectedPlace;
            DBManager.dbHelper.PrepareParameter(ref parConnectedPlace);
            command.Parameters.Add(parConnectedPlace);
            DbParameter parType = command.CreateParameter();
            parType.ParameterName = "p4_Type";
            parType.DbType = DbType.Int32;
            // The enum value is assigned with DbType Int32, matching the integer read back and
            // cast in MapFromReader.
            parType.Value = objReader.Type;
            DBManager.dbHelper.PrepareParameter(ref parType);
            command.Parameters.Add(parType);
            DbParameter parParent = command.CreateParameter();
            parParent.ParameterName = "p5_Parent";
            parParent.DbType = DbType.Int32;
            parParent.Value = objReader.Parent;
            DBManager.dbHelper.PrepareParameter(ref parParent);
            command.Parameters.Add(parParent);
            DbParameter parReaderNumber = command.CreateParameter();
            parReaderNumber.ParameterName = "p6_ReaderNumber";
            parReaderNumber.DbType = DbType.Int32;
            parReaderNumber.Value = objReader.ReaderNumber;
            DBManager.dbHelper.PrepareParameter(ref parReaderNumber);
            command.Parameters.Add(parReaderNumber);
            DbParameter parIsTimeAttendance = command.CreateParameter();
            parIsTimeAttendance.ParameterName = "p7_isTimeAttendance";
            parIsTimeAttendance.DbType = DBManager.DbBoolType;
            parIsTimeAttendance.Value = objReader.isTimeAttendance;
            DBManager.dbHelper.PrepareParameter(ref parIsTimeAttendance);
            command.Parameters.Add(parIsTimeAttendance);
            DbParameter parLastHardwareChange = command.CreateParameter();
            parLastHardwareChange.ParameterName = "p8_LastHardwareChange";
            parLastHardwareChange.DbType = DBManager.DbDateType;
            parLastHardwareChange.Value = objReader.LastHardwareChange;
            DBManager.dbHelper.PrepareParameter(ref parLastHardwareChange);
            command.Parameters.Add(parLastHardwareChange);
            DbParameter parLastTableSend = command.CreateParameter();
            parLastTableSend.ParameterName = "p9_LastTableSend";
            parLastTableSend.DbType = DBManager.DbDateType;
            parLastTableSend.Value = objReader.LastTableSend;
            DBManager.dbHelper.PrepareParameter(ref parLastTableSend);
            command.Parameters.Add(parLastTableSend);
        }
    }
}
