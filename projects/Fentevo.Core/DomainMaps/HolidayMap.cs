/*
 * Maps Holiday objects to and from one database table using SQL fragments that SetSQLs stores in
 * static fields, so SetSQLs must run before any other method or the statements are built from
 * empty text. Every operation creates a FentevoCommand from DBManager.dbHelper and builds its text
 * by joining the stored fragments around the table name, which is wrapped in DBManager.IQC. It
 * then binds parameters, runs the command and disposes it at the end of the using block. Reads
 * rebuild objects through MapFromReader, which reads columns by position, and writes bind the four
 * non-key columns through AddParameters.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.DomainMapper;
using Fentevo.FentevoLib;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// All state is static, so one set of fragments applies to the whole process and a later
	/// SetSQLs call replaces it for every caller.
	/// </summary>
	public class HolidayMap
	{

        /// <summary>
        /// Appended straight after the quoted table name, so it must carry its own leading space or
        /// parenthesis as well as the p1_ to p4_ placeholders that AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no separator by Update, Select and Delete, so it must begin with a space
        /// and the where keyword and compare the key with par_Id.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five fragments at once, and none of them is checked, so empty or null
        /// values flow straight into later statements.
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
        /// All fields prexied with <paramref name="alias" />
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            // The alias goes in front of the first name and after every ", " separator, so "Id,
            // Deleted, Name" with alias "h" becomes "h.Id, h.Deleted, h.Name"; names separated by
            // a bare comma are not prefixed, and an empty list gives just "h.".
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }

        public static int Insert(Holiday objHoliday)
		{
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
			{

                dbCommand.CommandText = sql;
                AddParameters(dbCommand, objHoliday);

				((FentevoObject)objHoliday).Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(Holiday));
            }

			// The Id returned by ExecuteInsert was written onto the object inside the using block,
			// so the caller's instance and the return value carry the same new key.
			return ((FentevoObject)objHoliday).Id;
		}

		public static int Update(Holiday objHoliday)
		{
            // UpdateProperties and PrimaryKeyWhereClause are joined with nothing between them, so
            // the SET list must end where the where fragment can follow directly.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
			{

                dbCommand.CommandText = sql;

                // The key is bound here because AddParameters never binds Id; the fragments refer
                // to it as par_Id and to the column values by their p-prefixed names.
                DbParameter dbparam = dbCommand.CreateParameter();
                dbparam.DbType = DbType.Int32;
                dbparam.ParameterName = "par_Id";
                dbparam.Value = ((FentevoObject)objHoliday).Id;
                dbCommand.Parameters.Add(dbparam);

                AddParameters(dbCommand, objHoliday);
				
                // The result is the number of rows changed, which is 0 when no row has this Id.
                int rowsAffected = dbCommand.ExecuteNonQuery ();
                return rowsAffected;
            }
        }

        public static Holiday Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                DbParameter dbparam = dbCommand.CreateParameter();
                dbparam.DbType = DbType.Int32;
                dbparam.ParameterName = "par_Id";
                dbparam.Value = id;
                dbCommand.Parameters.Add(dbparam);

                // This instance is either replaced by the mapped row or discarded by the null
                // return, so an empty Holiday is never handed back.
                Holiday objHoliday = new Holiday();

                // SingleRow asks for at most one row, and only the first row read is mapped; when
                // no row matches, the method returns null.
                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objHoliday = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objHoliday;
            }
        }

		/// <summary>
		/// Passes no clause and no parameters, so the result is every row, filtered only by the
		/// Deleted flag when includeDeleted is false.
		/// </summary>
		public static List<Holiday> SelectAll(bool includeDeleted) {
			return SelectAll (includeDeleted, null, null);
        }

        /// <summary>
        /// A call with only a bool binds to the one-argument overload above, so this one is reached
        /// directly only when a clause or parameter list is given.
        /// </summary>
        public static List<Holiday> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC  + TableName + DBManager.IQC;
			// The cache clause is raw SQL text and is placed before the deleted filter, so
			// with includeDeleted false the filter is joined to it with "and" instead of a
			// second "where".
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                if (!includeDeleted) {
					// Example: with cacheWhereClause "where Recurring=1" and includeDeleted false,
					// the text ends "where Recurring=1 and Deleted=" followed by DbParamChar and
					// "deleted"; a whitespace-only clause is still appended but counts as empty,
					// so " where" is used.
					sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					DbParameter dbparamDeleted = dbCommand.CreateParameter("deleted", DbType.Boolean, false);
					DBManager.dbHelper.PrepareParameter (ref dbparamDeleted);
					dbCommand.Parameters.Add (dbparamDeleted);
				}

				// Names in dbParams must match placeholders written into cacheWhereClause; a null
				// or empty list binds nothing.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter dbParam in dbParams)
					{
						DbParameter dbparam = dbCommand.CreateParameter(dbParam.Name, dbParam.ParamType, dbParam.Value);
						DBManager.dbHelper.PrepareParameter(ref dbparam);
						dbCommand.Parameters.Add(dbparam);
					}
				}

                dbCommand.CommandText = sql;

                List<Holiday>  objHolidayList = new List<Holiday>();

                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // An empty result set ends the loop at once, so the method returns an empty
                    // list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        objHolidayList.Add(MapFromReader(dbReader));
                }

                return objHolidayList;
            }
        }

        /// <summary>
        /// Unlike SelectAll with includeDeleted false, no Deleted filter is added, so rows flagged
        /// Deleted are returned unless sqlWhere excludes them.
        /// </summary>
        public static List<Holiday> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        public static List<Holiday> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The clause is rewritten by PrepareWhereClause before it is appended, and
            // AddOffsetLimitClauses then gets the finished statement; SelectAllWhere passes zero
            // for both limit and offset.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter dbparam = dbCommand.CreateParameter(dbParam.Name, dbParam.ParamType, dbParam.Value);
                        DBManager.dbHelper.PrepareParameter(ref dbparam);
                        dbCommand.Parameters.Add(dbparam);
                    }
                }

                List <Holiday> objHolidayList = new List<Holiday>();

                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objHolidayList.Add(MapFromReader(dbReader));
                }

                return objHolidayList;
            }
        }

        /// <summary>
        /// MapFromReader reads by position, so caller-written SQL must return Id, Deleted,
        /// HolidayDate, Name and Recurring as its first five columns, in the same order as
        /// SelectProperties.
        /// </summary>
        public static List<Holiday> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        public static List<Holiday> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // The whole statement, not only a where clause, goes through PrepareWhereClause before
            // paging is added.
            sql = DBManager.dbHelper.PrepareWhereClause(sql);
            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter dbparam = dbCommand.CreateParameter(dbParam.Name, dbParam.ParamType, dbParam.Value);
                        DBManager.dbHelper.PrepareParameter(ref dbparam);
                        dbCommand.Parameters.Add(dbparam);
                    }
                }

                List <Holiday> objHolidayList = new List<Holiday>();

                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objHolidayList.Add(MapFromReader(dbReader));
                }

                return objHolidayList;
            }
        }

        public static Holiday SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests a slice of one row at offset zero; the first element is returned, or null
            // when nothing matched.
            var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (result != null && result.Count > 0)
                return result[0];
            else
                return null;
        }

        /// <summary>
        /// count(*) includes rows flagged Deleted unless sqlWhere excludes them; Convert.ToInt32
        /// accepts the scalar as int or long and throws OverflowException above Int32.MaxValue.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter dbparam = dbCommand.CreateParameter(dbParam.Name, dbParam.ParamType, dbParam.Value);
                        DBManager.dbHelper.PrepareParameter(ref dbparam);
                        dbCommand.Parameters.Add(dbparam);
                    }
                }

                int countResult = Convert.ToInt32(dbCommand.ExecuteScalar());
                return countResult;
            }
        }

        /// <summary>
        /// Physically removes the row with the object's Id, whatever its Deleted flag; only Id is
        /// read from the object, and the count of removed rows is returned.
        /// </summary>
        public static int Delete(Holiday objHoliday)
		{
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                DbParameter dbparam = dbCommand.CreateParameter();
				dbparam.DbType = DbType.Int32;
                dbparam.ParameterName = "par_Id";
				dbparam.Value = ((FentevoObject)objHoliday).Id;
                dbCommand.Parameters.Add(dbparam);

                int rowsAffected = dbCommand.ExecuteNonQuery();
                return rowsAffected;
            }
        }

        /// <summary>
        /// Every row matching the prepared clause is removed in one statement.
        /// </summary>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter dbParam in dbParams)
                    {
                        DbParameter dbparam = dbCommand.CreateParameter(dbParam.Name, dbParam.ParamType, dbParam.Value);
                        DBManager.dbHelper.PrepareParameter(ref dbparam);
                        dbCommand.Parameters.Add(dbparam);
                    }
                }

                int rowsAffected = Convert.ToInt32(dbCommand.ExecuteNonQuery());
                return rowsAffected;
            }
        }

		/// <summary>
		/// Column ordinals are fixed: 0 Id, 1 Deleted, 2 HolidayDate, 3 Name, 4 Recurring. A NULL
		/// column leaves the property as a new Holiday has it. Deleted and Recurring go through
		/// Convert.ToBoolean on the raw value, so a numeric column also works, with 0 as false and
		/// any other number as true.
		/// </summary>
		public static Holiday MapFromReader (DbDataReader dbReader)
		{
			Holiday objHoliday = new Holiday ();

            if (!dbReader.IsDBNull(0)) ((FentevoObject)objHoliday).Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) ((FentevoObject)objHoliday).Deleted = Convert.ToBoolean(dbReader.GetValue(1));
            if (!dbReader.IsDBNull(2)) objHoliday.HolidayDate = dbReader.GetDateTime(2);
            if (!dbReader.IsDBNull(3)) objHoliday.Name = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) objHoliday.Recurring = Convert.ToBoolean(dbReader.GetValue(4));
			return objHoliday;
		}

		/// <summary>
		/// Each value passes through PrepareParameter before it is added. Id is never bound here,
		/// because Insert takes it from ExecuteInsert and Update binds it as par_Id.
		/// </summary>
		public static void AddParameters (FentevoCommand command, Holiday objHoliday)
		{
			DbParameter dbparam;
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p1_Deleted";
            dbparam.DbType = DBManager.DbBoolType;
            dbparam.Value = objHoliday.Deleted;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p2_HolidayDate";
            dbparam.DbType = DBManager.DbDateType;
            dbparam.Value = objHoliday.HolidayDate;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p3_Name";
            dbparam.DbType = DbType.String;
            // Only Name is checked for null, and a null Name is stored as SQL NULL through DBNull.
            if (objHoliday.Name != null)
                dbparam.Value = objHoliday.Name;
            else
                dbparam.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p4_Recurring";
            dbparam.DbType = DBManager.DbBoolType;
            dbparam.Value = objHoliday.Recurring;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
        }
	}
}
