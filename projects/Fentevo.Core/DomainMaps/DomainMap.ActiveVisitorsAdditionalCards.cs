/*
 * Stores and loads ActiveVisitorsAdditionalCards records with static methods that join the SQL
 * fragments handed to SetSQLs onto the table name and run the result on commands created by
 * DBManager.dbHelper. Because the fragments sit in static fields that begin as empty strings,
 * SetSQLs must be called before anything else, and one call configures every caller. Insert and
 * Update share AddParameters for ActiveVisitorId, Card and CardType, while the key-based methods
 * bind par_Id themselves. Each query that returns rows hands them to MapFromReader, which reads
 * Id, ActiveVisitorId, Card and CardType by position, and the filtered, custom and single-row
 * reads all run through the two Sliced methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.FentevoLib.Definitions;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Everything is static and the fragment fields are process-wide, so two callers cannot use
    /// different tables or column lists through this class at the same time.
    /// </summary>
    public class ActiveVisitorsAdditionalCardsMap
    {
        /// <summary>
        /// InsertProperties and PrimaryKeyWhereClause are joined on with no space before them, so
        /// any separator they need must be inside the fragment text; UpdateProperties at least
        /// follows " SET ".
        /// </summary>
        protected static string InsertProperties = String.Empty;
        /// <summary>
        /// Has a public getter but a private setter, so outside code can read the select list while
        /// SetSQLs stays the only writer.
        /// </summary>
        public static string SelectProperties { get; private set; } = String.Empty;
        protected static string UpdateProperties = String.Empty;
        /// <summary>
        /// Referenced by Update, Select and Delete; each of those binds exactly one Int32
        /// parameter, par_Id, for the clause.
        /// </summary>
        protected static string PrimaryKeyWhereClause = String.Empty;
        protected static string TableName = String.Empty;

        /// <summary>
        /// SetSQLs
        /// </summary>
        /// <param name="insert"></param>
        /// <param name="select"></param>
        /// <param name="update"></param>
        /// <param name="primaryKeyWhereClause"></param>
        /// <param name="tableName"></param>
        public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            // Each assignment replaces the previous fragment outright; a null passed here is
            // treated as an empty string when the statements are concatenated later.
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// For SelectProperties "Id, Card" and alias "c" the result is "c.Id, c.Card"; an empty
        /// SelectProperties returns just "c.".
        /// </summary>
        public static string SelectPropertiesWithAlias(string alias)
        {
            string sql = $"{alias}." + SelectProperties.Replace(", ", ", " + alias + ".");
            return sql;
        }

        /// <summary>
        /// Insert
        /// </summary>
        /// <param name="objActiveVisitorsAdditionalCards"></param>
        /// <returns></returns>
        public static int Insert(ActiveVisitorsAdditionalCards objActiveVisitorsAdditionalCards)
        {
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                AddParameters(command, objActiveVisitorsAdditionalCards);

                // ExecuteInsert is given the entity type along with the command; its return value
                // overwrites the passed object's Id, so the caller's object changes as well as the
                // value returned.
                objActiveVisitorsAdditionalCards.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ActiveVisitorsAdditionalCards));

            }

            return objActiveVisitorsAdditionalCards.Id;
        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="objActiveVisitorsAdditionalCards"></param>
        /// <returns></returns>
        public static int Update(ActiveVisitorsAdditionalCards objActiveVisitorsAdditionalCards)
        {
            // For an object with Id 5, par_Id carries 5 into the key clause and the matching row
            // is rewritten with the card values bound by AddParameters.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objActiveVisitorsAdditionalCards.Id;
                command.Parameters.Add(par_Id);

                AddParameters(command, objActiveVisitorsAdditionalCards);
                // Returns the affected-row count, so 0 signals that no row with that Id existed.
                return command.ExecuteNonQuery();

            }
        }

        /// <summary>
        /// Select
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ActiveVisitorsAdditionalCards Select(int id)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = id;
                command.Parameters.Add(par_Id);

                ActiveVisitorsAdditionalCards objActiveVisitorsAdditionalCards = new ActiveVisitorsAdditionalCards();

                using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
                {

                    // When nothing matches, null is returned from inside both using blocks, which
                    // still dispose the reader and the command.
                    if (dbReader.HasRows && dbReader.Read())
                        objActiveVisitorsAdditionalCards = MapFromReader(dbReader);
                    else
                        return null;

                }

                return objActiveVisitorsAdditionalCards;
            }

        }


        public static List<ActiveVisitorsAdditionalCards> SelectAll()
        {
            // Passes two nulls, which binds to the overload taking a clause and a parameter list
            // and yields every row of the table.
            return SelectAll(null, null);
        }

        /// <summary>
        /// SelectAll
        /// </summary>
        /// <returns></returns>
        /// <param name="dbParams"></param>
        public static List<ActiveVisitorsAdditionalCards> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            // The optional clause is appended raw after one space; it skips PrepareWhereClause and
            // gets no limit or offset.
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

            if (cacheWhereClause != null)
                sql += " " + cacheWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        // Because PrepareParameter receives the parameter by ref, the variable may
                        // point to a replacement object by the time it is added.
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }
                // CommandText is set after the parameters here and before them elsewhere; the
                // command only runs at ExecuteReader, so the order has no effect.
                command.CommandText = sql;

                List<ActiveVisitorsAdditionalCards> lst = new List<ActiveVisitorsAdditionalCards>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {
                    
                    // Read advances one row at a time until it returns false; an empty result
                    // gives an empty list, never null.
                    while (dbReader.HasRows && dbReader.Read())
                        lst.Add(MapFromReader(dbReader));
                    
                }

                return lst;
            }
        }


        /// <summary>
        /// SelectAllWhere
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        public static List<ActiveVisitorsAdditionalCards> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams = null)
        {
            // Zero for both limit and offset is forwarded unchanged; AddOffsetLimitClauses decides
            // what zero means.
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// SlicedSelectAllWhere
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <param name="dbParams"></param>
        /// <param name="limit"></param>
        /// <param name="offset"></param>
        /// <returns></returns>
        public static List<ActiveVisitorsAdditionalCards> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
            // PrepareWhereClause rewrites the caller's clause before it is appended, and the
            // offset and limit text is added to the finished statement, after the where clause.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                List<ActiveVisitorsAdditionalCards> lst = new List<ActiveVisitorsAdditionalCards>();
                using (DbDataReader dbReader = command.ExecuteReader())
                {

                    while (dbReader.HasRows && dbReader.Read())
                        lst.Add(MapFromReader(dbReader));

                }

                return lst;
            }
        }

		/// <summary>
		/// SelectAllCustom
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static List<ActiveVisitorsAdditionalCards> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// SlicedSelectAllCustom
		/// </summary>
		/// <param name="sql"></param>
		/// <param name="dbParams"></param>
		/// <param name="limit"></param>
		/// <param name="offset"></param>
		/// <returns></returns>
		public static List<ActiveVisitorsAdditionalCards> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			
			// Here the whole statement comes from the caller, yet it goes through the same
			// PrepareWhereClause and AddOffsetLimitClauses steps; its select list must match the
			// column positions MapFromReader expects.
			sql = DBManager.dbHelper.PrepareWhereClause(sql);
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter par in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = par.Name;
						parameter.DbType = par.ParamType;
						parameter.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<ActiveVisitorsAdditionalCards> lst = new List<ActiveVisitorsAdditionalCards>();
				using (DbDataReader dbReader = command.ExecuteReader())
				{

					while (dbReader.HasRows && dbReader.Read())
						lst.Add(MapFromReader(dbReader));

				}

				return lst;
			}
		}

		/// <summary>
		/// SelectOneWhere. Returns the first object the result of the selection give back
		/// </summary>
		/// <param name="sqlWhere"></param>
		/// <param name="dbParams"></param>
		/// <returns></returns>
		public static ActiveVisitorsAdditionalCards SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // A slice of one row at offset 0 is requested; since the list is never null, the check
            // leaves either its first element or null.
            List<ActiveVisitorsAdditionalCards> lst = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
            if (lst != null && lst.Count > 0)
                return lst[0];
            else
                return null;
        }

        /// <summary>
        /// Count
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
        {

            // Same where-clause preparation as the select methods but with no limit or offset, so
            // the count covers every matching row.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {
                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // Convert.ToInt32 handles a count(*) result of any numeric type, such as a 64-bit
                // integer, and throws OverflowException past Int32.MaxValue.
                int count = Convert.ToInt32(command.ExecuteScalar());

                return count;
            }
        }
       
        /// <summary>
        /// Delete
        /// </summary>
        /// <param name="objActiveVisitorsAdditionalCards"></param>
        /// <returns></returns>
        public static int Delete(ActiveVisitorsAdditionalCards objActiveVisitorsAdditionalCards)
        {
            // Only the object's Id is used, bound as par_Id, so its other properties do not affect
            // which row is removed.
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                DbParameter par_Id = command.CreateParameter();
                par_Id.DbType = DbType.Int32;
                par_Id.ParameterName = "par_Id";
                par_Id.Value = objActiveVisitorsAdditionalCards.Id;
                command.Parameters.Add(par_Id);

                return command.ExecuteNonQuery();

            }
        }


        /// <summary>
        /// DeleteAllWhere
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <param name="dbParams"></param>
        /// <returns></returns>
        public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {

            // The clause goes through PrepareWhereClause as in Count, so the same clause and
            // parameters target the same rows in both methods.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

            using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
            {

                command.CommandText = sql;

                if (dbParams != null && dbParams.Count > 0)
                {
                    foreach (DbMapParameter par in dbParams)
                    {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = par.Name;
                        parameter.DbType = par.ParamType;
                        parameter.Value = par.Value;
                        DBManager.dbHelper.PrepareParameter(ref parameter);
                        command.Parameters.Add(parameter);
                    }
                }

                // ExecuteNonQuery's deleted-row count is what ends up in id and is returned.
                int id = Convert.ToInt32(command.ExecuteNonQuery());

                return id;

            }
        }


        /// <summary>
        /// MapFromReader
        /// </summary>
        /// <param name="dbReader"></param>
        /// <returns></returns>
        public static ActiveVisitorsAdditionalCards MapFromReader(DbDataReader dbReader)
        {

            // Values are taken by ordinal 0 to 3 rather than by name, so an extra or reordered
            // column shifts every property; NULL columns are skipped and keep the new object's
            // defaults.
            ActiveVisitorsAdditionalCards objActiveVisitorsAdditionalCards = new ActiveVisitorsAdditionalCards();
            if (!dbReader.IsDBNull(0))
                objActiveVisitorsAdditionalCards.Id = dbReader.GetInt32(0);

            if (!dbReader.IsDBNull(1))
                objActiveVisitorsAdditionalCards.ActiveVisitorId = dbReader.GetInt32(1);

            // GetString is used for the card text, so column 2 must hold character data; a NULL
            // leaves Card at its default, the counterpart of AddParameters writing a null Card as
            // DBNull.
            if (!dbReader.IsDBNull(2))
                objActiveVisitorsAdditionalCards.Card = dbReader.GetString(2);

            // The integer is cast to GuestCardTypes without checking that it names a defined
            // member, so unknown values pass through as numbers.
            if (!dbReader.IsDBNull(3))
                objActiveVisitorsAdditionalCards.CardType = (GuestCardTypes)dbReader.GetInt32(3);

            return objActiveVisitorsAdditionalCards;
        }

        /// <summary>
        /// AddParameters
        /// </summary>
        /// <param name="command"></param>
        /// <param name="objActiveVisitorsAdditionalCards"></param>
        public static void AddParameters(FentevoCommand command, ActiveVisitorsAdditionalCards objActiveVisitorsAdditionalCards)
        {

            // Id is never bound here: Insert receives it from ExecuteInsert and Update adds par_Id
            // itself.
            DbParameter p1_ActiveVisitorId = command.CreateParameter();
            p1_ActiveVisitorId.ParameterName = "p1_ActiveVisitorId";
            p1_ActiveVisitorId.DbType = DbType.Int32;
            p1_ActiveVisitorId.Value = objActiveVisitorsAdditionalCards.ActiveVisitorId;
            DBManager.dbHelper.PrepareParameter(ref p1_ActiveVisitorId);
            command.Parameters.Add(p1_ActiveVisitorId);
            
            DbParameter p2_Card = command.CreateParameter();
            p2_Card.ParameterName = "p2_Card";
            p2_Card.DbType = DbType.String;
            // ADO.NET represents SQL NULL as DBNull.Value, so a null Card is converted instead of
            // being assigned as a plain null.
            if (objActiveVisitorsAdditionalCards.Card != null)
                p2_Card.Value = objActiveVisitorsAdditionalCards.Card;
            else
                p2_Card.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref p2_Card);
            command.Parameters.Add(p2_Card);
            
            DbParameter p3_CardType = command.CreateParameter();
            p3_CardType.ParameterName = "p3_CardType";
            p3_CardType.DbType = DbType.Int32;
            // The enum itself is stored as the value, and DbType Int32 declares the type sent for
            // it.
            p3_CardType.Value = objActiveVisitorsAdditionalCards.CardType;
            DBManager.dbHelper.PrepareParameter(ref p3_CardType);
            command.Parameters.Add(p3_CardType);
            
        }

    }
}
