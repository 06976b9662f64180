/*
 * Maps HotelReservationGuestCards objects to one table. SetSQLs stores the insert, select, update
 * and key fragments and the table name in static fields, and every later call joins them around
 * the table name wrapped in DBManager.IQC. Writes bind values through AddParameters, and reads
 * rebuild objects by column position through MapFromReader, so the stored select text and any
 * custom query must return columns in that order. No method adds a Deleted filter: SelectAll
 * returns every row unless a clause is supplied, and Delete removes rows outright.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.Domain;
using Fentevo.FentevoLib;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// The static configuration is shared by the whole process, and any statement method called
	/// before SetSQLs builds its text from empty strings.
	/// </summary>
	public class HotelReservationGuestCardsMap
	{

        /// <summary>
        /// Must supply everything after the quoted table name, including the
        /// p1_HotelReservationGuestId, p2_Card and p3_CardType placeholders that AddParameters
        /// binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        public static string SelectProperties { get; private set; } = string.Empty;
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space by Update, Select and Delete, and expected to compare the key
        /// with the par_Id parameter.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        protected static string TableName = string.Empty;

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
            // Example: with SelectProperties "Id, Card" and alias "g", the result is "g.Id,
            // g.Card"; only ", " separators get the alias.
            return alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
        }

        public static int Insert(HotelReservationGuestCards objHotelReservationGuestCards)
		{
            string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
			{

                dbCommand.CommandText = sql;
                AddParameters(dbCommand, objHotelReservationGuestCards);

				objHotelReservationGuestCards.Id = DBManager.dbHelper.ExecuteInsert(dbCommand, typeof(HotelReservationGuestCards));
            }

			// Id was set on the passed object from ExecuteInsert's result, so the caller's
			// instance and the return value carry the same key.
			return objHotelReservationGuestCards.Id;
		}

		public static int Update(HotelReservationGuestCards objHotelReservationGuestCards)
		{
            // The SET list and the where fragment are joined directly, so UpdateProperties must
            // end where PrimaryKeyWhereClause can start.
            string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
			{

                dbCommand.CommandText = sql;

                // AddParameters never binds Id, so the key is added here under the par_Id name
                // that PrimaryKeyWhereClause refers to.
                DbParameter dbparam = dbCommand.CreateParameter();
                dbparam.DbType = DbType.Int32;
                dbparam.ParameterName = "par_Id";
                dbparam.Value = objHotelReservationGuestCards.Id;
                dbCommand.Parameters.Add(dbparam);

                AddParameters(dbCommand, objHotelReservationGuestCards);
				
                // Returns 0 when the Id matches no row, so callers must check the count to detect
                // a missing record.
                int rowsAffected = dbCommand.ExecuteNonQuery ();
                return rowsAffected;
            }
        }

        public static HotelReservationGuestCards Select(int id)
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

                // Replaced by the mapped row or discarded by the null return, so an empty object
                // is never returned.
                HotelReservationGuestCards objHotelReservationGuestCards = new HotelReservationGuestCards();

                // Only the first row is mapped, and null is returned when the key matches nothing.
                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader(CommandBehavior.SingleRow))
                {
                    if (dbReader.HasRows && dbReader.Read())
                        objHotelReservationGuestCards = MapFromReader(dbReader);
                    else
                        return null;
                }
                return objHotelReservationGuestCards;
            }
        }

		/// <summary>
		/// An empty argument list binds to this overload rather than the one with optional
		/// arguments; it then calls that one with both set to null, so every row is returned.
		/// </summary>
		public static List<HotelReservationGuestCards> SelectAll() {
			return SelectAll (null, null);
        }

        public static List<HotelReservationGuestCards> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
        {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC  + TableName + DBManager.IQC;
			// The clause is appended raw after one space, so it must include its own where
			// keyword; for example "where Card=" plus a placeholder yields "SELECT ... FROM
			// <table> where Card=..." with no other filter added.
			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
				// Names in dbParams must match placeholders in cacheWhereClause; a null or empty
				// list binds nothing.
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

                List<HotelReservationGuestCards>  objHotelReservationGuestCardsList = new List<HotelReservationGuestCards>();

                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    // With no rows the loop ends at once and the empty list is returned, never
                    // null.
                    while (dbReader.HasRows && dbReader.Read())
                        objHotelReservationGuestCardsList.Add(MapFromReader(dbReader));
                }

                return objHotelReservationGuestCardsList;
            }
        }

        public static List<HotelReservationGuestCards> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

        /// <summary>
        /// sqlWhere is rewritten by PrepareWhereClause and placed after the table name, and the
        /// finished statement goes to AddOffsetLimitClauses; SelectAllWhere passes zero for both
        /// values and SelectOneWhere passes 1 and 0.
        /// </summary>
        public static List<HotelReservationGuestCards> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
        {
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

                List <HotelReservationGuestCards> objHotelReservationGuestCardsList = new List<HotelReservationGuestCards>();

                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objHotelReservationGuestCardsList.Add(MapFromReader(dbReader));
                }

                return objHotelReservationGuestCardsList;
            }
        }

        public static List<HotelReservationGuestCards> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
        {
            return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

        /// <summary>
        /// The caller writes the whole statement, which still goes through PrepareWhereClause and
        /// the paging step; its first four columns must be Id, HotelReservationGuestId, Card and
        /// CardType, in that order, for MapFromReader.
        /// </summary>
        public static List<HotelReservationGuestCards> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
        {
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

                List <HotelReservationGuestCards> objHotelReservationGuestCardsList = new List<HotelReservationGuestCards>();

                using (System.Data.Common.DbDataReader dbReader = dbCommand.ExecuteReader())
                {
                    while (dbReader.HasRows && dbReader.Read())
                        objHotelReservationGuestCardsList.Add(MapFromReader(dbReader));
                }

                return objHotelReservationGuestCardsList;
            }
        }

        public static HotelReservationGuestCards SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
        {
            // Requests one row from offset zero and returns it, or null when nothing matched.
            var result = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);

            if (result != null && result.Count > 0)
                return result[0];
            else
                return null;
        }

        /// <summary>
        /// dbParams has no default here, so every caller must pass it, even as null.
        /// Convert.ToInt32 accepts the scalar as int or long and throws OverflowException above
        /// Int32.MaxValue.
        /// </summary>
        public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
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
        /// Only Id is read from the object; the row is removed outright, and 0 comes back when no
        /// row has that key.
        /// </summary>
        public static int Delete(HotelReservationGuestCards objHotelReservationGuestCards)
		{
            string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

            using (FentevoCommand dbCommand = DBManager.dbHelper.CreateCommand())
            {
                dbCommand.CommandText = sql;
                DbParameter dbparam = dbCommand.CreateParameter();
				dbparam.DbType = DbType.Int32;
                dbparam.ParameterName = "par_Id";
				dbparam.Value = objHotelReservationGuestCards.Id;
                dbCommand.Parameters.Add(dbparam);

                int rowsAffected = dbCommand.ExecuteNonQuery();
                return rowsAffected;
            }
        }

        /// <summary>
        /// Every row matching the prepared clause is removed in one statement, and the count of
        /// removed rows is returned.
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
		/// Column ordinals are fixed: 0 Id, 1 HotelReservationGuestId, 2 Card, 3 CardType. A NULL
		/// column leaves the property as a newly constructed object has it.
		/// </summary>
		public static HotelReservationGuestCards MapFromReader (DbDataReader dbReader)
		{
			HotelReservationGuestCards objHotelReservationGuestCards = new HotelReservationGuestCards ();

            if (!dbReader.IsDBNull(0)) objHotelReservationGuestCards.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) objHotelReservationGuestCards.HotelReservationGuestId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) objHotelReservationGuestCards.Card = dbReader.GetString(2);
            // Casting an int to GuestCardTypes does not check that the number is a defined member,
            // so an unknown stored value becomes an unnamed enum value rather than an error.
            if (!dbReader.IsDBNull(3)) objHotelReservationGuestCards.CardType = ((GuestCardTypes)dbReader.GetInt32(3));
			return objHotelReservationGuestCards;
		}

		/// <summary>
		/// Binds only the three non-key columns; Id comes from ExecuteInsert on insert and from the
		/// separate par_Id parameter on update.
		/// </summary>
		public static void AddParameters (FentevoCommand command, HotelReservationGuestCards objHotelReservationGuestCards)
		{
			DbParameter dbparam;
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p1_HotelReservationGuestId";
            dbparam.DbType = DbType.Int32;
            dbparam.Value = objHotelReservationGuestCards.HotelReservationGuestId;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p2_Card";
            dbparam.DbType = DbType.String;
            // A null Card is stored as SQL NULL through DBNull; it is the only value checked for
            // null.
            if (objHotelReservationGuestCards.Card != null)
                dbparam.Value = objHotelReservationGuestCards.Card;
            else
                dbparam.Value = DBNull.Value;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
            dbparam = command.CreateParameter();
            dbparam.ParameterName = "p3_CardType";
            dbparam.DbType = DbType.Int32;
            // Declared Int32 to match the GetInt32 read of the same column in MapFromReader.
            dbparam.Value = objHotelReservationGuestCards.CardType;
            DBManager.dbHelper.PrepareParameter(ref dbparam);
			command.Parameters.Add (dbparam);
        }
	}
}
