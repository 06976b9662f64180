/*
 * Maps ActiveVisitor objects to and from one database table using hand-built SQL and
 * provider-neutral DbParameter objects. SetSQLs has to run first, because every statement joins
 * the static fragments it stores with the table name, which is wrapped in DBManager.IQC on both
 * sides. Reads go through MapFromReader, which reads columns by position. Writes go through
 * AddParameters, which binds 28 named values. The column order in SelectProperties and the
 * parameter names in InsertProperties and UpdateProperties must agree with both methods. Filtered
 * queries pass caller clauses through dbHelper.PrepareWhereClause and bind caller-built
 * DbMapParameter lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Fentevo.Domain;
using Fentevo.DAL;

namespace Fentevo.DomainMaps
{
    /// <summary>
    /// Holds no state besides the static SQL fragments, which every caller in the process shares.
    /// Each method creates its own command from DBManager.dbHelper and disposes it through a using
    /// block before returning.
    /// </summary>
    public class ActiveVisitorMap
    {
		/// <summary>
		/// Appended right after the quoted table name in INSERT with nothing in between. It
		/// therefore has to carry the column list and the VALUES part, with placeholders matching
		/// the p1_ to p28_ names from AddParameters.
		/// </summary>
		protected static string InsertProperties = String.Empty;
		/// <summary>
		/// Comma-separated column list used by every SELECT built here. Its order must match the
		/// positions 0 to 28 that MapFromReader reads, and items must be separated by exactly ", "
		/// for SelectPropertiesWithAlias to prefix them.
		/// </summary>
		public static string SelectProperties { get; private set; } = String.Empty;
		/// <summary>
		/// Placed after SET in Update, so it holds the column assignments, using the same
		/// p-prefixed parameter names that AddParameters binds.
		/// </summary>
		protected static string UpdateProperties = String.Empty;
		/// <summary>
		/// Appended directly after the table name in Update, Select and Delete with no space added,
		/// so it must supply its own leading space and WHERE keyword. It is expected to refer to
		/// par_Id, the only key parameter those methods bind.
		/// </summary>
		protected static string PrimaryKeyWhereClause = String.Empty;
		/// <summary>
		/// Bare table name; every statement wraps it in DBManager.IQC on both sides.
		/// </summary>
		protected static string TableName = String.Empty;

		/// <summary>
		/// Replaces all five fragments at once. Because the fields are static, a later call
		/// overwrites the values for every caller.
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
		/// Prefixes each column of SelectProperties with an alias for use in joins. Only the first
		/// item and items following ", " get the prefix. With columns "Id, VisitorId, Lastname" and
		/// alias "a", the result is "a.Id, a.VisitorId, a.Lastname". A list joined by "," alone
		/// would have only its first column prefixed.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string patched = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return patched;
		}

		/// <summary>
		/// Inserts a new row from every property except Id, which is never bound here.
		/// ExecuteInsert returns the new key, which is written into objActiveVisitor.Id and also
		/// returned, so the caller's instance is updated in place.
		/// </summary>
		public static int Insert(ActiveVisitor objActiveVisitor)
		{
			string sql = @"INSERT INTO " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + InsertProperties;
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objActiveVisitor);
				objActiveVisitor.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(ActiveVisitor));
			}
			return objActiveVisitor.Id;
        }

		/// <summary>
		/// Writes every non-key property to the row selected by PrimaryKeyWhereClause through
		/// par_Id, and returns the row count reported by ExecuteNonQuery.
		/// </summary>
		public static int Update(ActiveVisitor objActiveVisitor)
		{
			string sql = @"UPDATE " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + @" SET " + UpdateProperties + PrimaryKeyWhereClause;
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				// The key parameter is bound before AddParameters adds the 28 column values.
				// Unlike those values, it is not passed through PrepareParameter.
				DbParameter parameter1 = command.CreateParameter();
				parameter1.DbType = DbType.Int32;
				parameter1.ParameterName = "par_Id";
				parameter1.Value = objActiveVisitor.Id;
				command.Parameters.Add(parameter1);


				AddParameters(command, objActiveVisitor);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Loads one row by primary key and returns null when the reader yields no row. The par_Id
		/// parameter feeds PrimaryKeyWhereClause.
		/// </summary>
		public static ActiveVisitor? Select(int id)
        {
			string sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;
			
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				DbParameter parameter1 = command.CreateParameter();
				parameter1.DbType = DbType.Int32;
				parameter1.ParameterName = "par_Id";
				parameter1.Value = id;
				command.Parameters.Add(parameter1);


				ActiveVisitor objActiveVisitor = new ActiveVisitor();
				// CommandBehavior.SingleRow tells the provider that only the first row is wanted;
				// any further matching rows are never read.
				using(DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					if(dbReader.HasRows && dbReader.Read())
						objActiveVisitor = MapFromReader(dbReader);
					else
						return null;
				}
				return objActiveVisitor;
			}
		}

		/// <summary>
		/// Parameterless overload that asks for every row of the table with no clause and no
		/// parameters.
		/// </summary>
		public static List<ActiveVisitor> SelectAll()
		{
			return SelectAll(null, null);
		}

		/// <summary>
		/// cacheWhereClause is appended after a single space exactly as given. It gets no
		/// PrepareWhereClause pass and no offset or limit handling, so it must already be complete
		/// SQL in the provider's own syntax. Any parameters it names come from dbParams.
		/// </summary>
		public static List<ActiveVisitor> SelectAll(string? cacheWhereClause = null, List<DbMapParameter>? dbParams = null)
		{
			string sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString();
			if(cacheWhereClause != null)
				sql = sql + " " + cacheWhereClause;
			
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				//handle dbParams
				if(dbParams != null && dbParams.Count > 0)
				{
					// Each DbMapParameter becomes one DbParameter carrying its name, DbType and
					// value, adjusted by PrepareParameter before it is added. The same loop
					// appears in every filtered method below.
					foreach(DbMapParameter param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// CommandText is set after the parameters are attached. Nothing runs until
				// ExecuteReader, so this order has no effect on the result.
				command.CommandText = sql;

				List<ActiveVisitor> ret = new List<ActiveVisitor>();
				// Rows are mapped until Read returns false. An empty result gives an empty list,
				// never null.
				using(DbDataReader dbReader = command.ExecuteReader())
				{
					while(dbReader.HasRows && dbReader.Read())
						ret.Add(MapFromReader(dbReader));
				}
				return ret;
			}
        }

		/// <summary>
		/// Unsliced form of SlicedSelectAllWhere; limit and offset are both passed as 0, and
		/// AddOffsetLimitClauses receives those zeros unchanged.
		/// </summary>
		public static List<ActiveVisitor> SelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams = null)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
        }

		/// <summary>
		/// Builds the statement in three steps. The caller's clause goes through
		/// PrepareWhereClause, is appended after the quoted table name and a space, and then
		/// AddOffsetLimitClauses reworks the full SELECT for paging. For example, limit 10 with
		/// offset 20 asks for the third page of ten rows.
		/// </summary>
		public static List<ActiveVisitor> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter>? dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = @"SELECT " + SelectProperties + " FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				//handle dbParams
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<ActiveVisitor> ret = new List<ActiveVisitor>();
				using(DbDataReader dbReader = command.ExecuteReader())
				{
					while(dbReader.HasRows && dbReader.Read())
						ret.Add(MapFromReader(dbReader));
				}
				return ret;
			}
        }

		/// <summary>
		/// Runs a statement written by the caller and maps each row with MapFromReader. Its select
		/// list must therefore return the same 29 columns in the same order as SelectProperties.
		/// </summary>
		public static List<ActiveVisitor> SelectAllCustom(string sql, List<DbMapParameter>? dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
        }

		/// <summary>
		/// The whole statement, not just a WHERE clause, goes through PrepareWhereClause and then
		/// AddOffsetLimitClauses. TableName and SelectProperties are not used here.
		/// </summary>
		public static List<ActiveVisitor> SlicedSelectAllCustom(string sql, List<DbMapParameter>? dbParams, int limit, int offset)
		{
			string tmpSql = sql;
		  tmpSql = DBManager.dbHelper.PrepareWhereClause(tmpSql);
		  tmpSql = DBManager.dbHelper.AddOffsetLimitClauses(tmpSql, limit, offset);
		  using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = tmpSql;

				//handle dbParams
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<ActiveVisitor> ret = new List<ActiveVisitor>();
				using(DbDataReader dbReader = command.ExecuteReader())
				{
					while(dbReader.HasRows && dbReader.Read())
						ret.Add(MapFromReader(dbReader));
				}
				return ret;
			}
		}

		/// <summary>
		/// Asks SlicedSelectAllWhere for at most one row (limit 1, offset 0) and returns it, or
		/// null when nothing matches. If sqlWhere has no ORDER BY and several rows match, the
		/// database decides which one comes back.
		/// </summary>
		public static ActiveVisitor? SelectOneWhere(string sqlWhere, List<DbMapParameter>? dbParams = null)
		{
			List<ActiveVisitor> ret = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (ret != null && ret.Count > 0)
				return ret[0];
			return null;
		}

		/// <summary>
		/// Counts matching rows with count(*). Convert.ToInt32 accepts whatever numeric type the
		/// provider returns for the count, such as a 64-bit integer, and throws OverflowException
		/// if the value exceeds Int32.MaxValue.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter>? dbParams = null)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = @"SELECT count(*) FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				//handle dbParams
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				int ret = Convert.ToInt32(command.ExecuteScalar());
				return ret;
			}
		}

		/// <summary>
		/// Deletes by key only; every property other than Id is ignored. The result is the row
		/// count reported by ExecuteNonQuery.
		/// </summary>
		public static int Delete(ActiveVisitor objActiveVisitor)
		{
			string sql = @"DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + PrimaryKeyWhereClause;
			using(FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				DbParameter parameter1 = command.CreateParameter();
				parameter1.DbType = DbType.Int32;
				parameter1.ParameterName = "par_Id";
				parameter1.Value = objActiveVisitor.Id;
				command.Parameters.Add(parameter1);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes every row matching the prepared clause and returns the reported row count. The
		/// clause goes through PrepareWhereClause but gets no offset or limit.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter>? dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = @"DELETE FROM " + DBManager.IQC.ToString() + TableName + DBManager.IQC.ToString() + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				//handle dbParams
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						DBManager.dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				int ret = Convert.ToInt32(command.ExecuteNonQuery());
				return ret;
			}
        }

		/// <summary>
		/// Builds an ActiveVisitor from the reader's current row by column position, from 0 for Id
		/// to 28 for ReservationId, so the caller must already have advanced the reader with Read.
		/// A NULL column is skipped, which leaves that property at the value a new ActiveVisitor
		/// starts with.
		/// </summary>
		public static ActiveVisitor MapFromReader(DbDataReader dbReader)
		{
			ActiveVisitor objActiveVisitor = new ActiveVisitor();

			if(!dbReader.IsDBNull(0))
				objActiveVisitor.Id = dbReader.GetInt32(0);
			if(!dbReader.IsDBNull(1))
				objActiveVisitor.VisitorId = dbReader.GetInt32(1);
			if(!dbReader.IsDBNull(2))
				objActiveVisitor.Lastname = dbReader.GetString(2);
			if(!dbReader.IsDBNull(3))
				objActiveVisitor.Firstname = dbReader.GetString(3);
			if(!dbReader.IsDBNull(4))
				objActiveVisitor.Picture = dbReader.GetString(4);
			if(!dbReader.IsDBNull(5))
				objActiveVisitor.DocumentNumber = dbReader.GetString(5);
			// Enum properties are stored as integers and cast back without a range check. An
			// integer that matches no named member still becomes that numeric enum value.
			if(!dbReader.IsDBNull(6))
				objActiveVisitor.Document = (DocumentType)dbReader.GetInt32(6);
			if(!dbReader.IsDBNull(7))
				objActiveVisitor.Address = dbReader.GetString(7);
			if(!dbReader.IsDBNull(8))
				objActiveVisitor.City = dbReader.GetString(8);
			if(!dbReader.IsDBNull(9))
				objActiveVisitor.PostCode = dbReader.GetString(9);
			if(!dbReader.IsDBNull(10))
				objActiveVisitor.Country = dbReader.GetString(10);
			if(!dbReader.IsDBNull(11))
				objActiveVisitor.BirthDate = dbReader.GetDateTime(11);
			if(!dbReader.IsDBNull(12))
				objActiveVisitor.visitoid = dbReader.GetInt32(12);
			if(!dbReader.IsDBNull(13))
				objActiveVisitor.visitto = dbReader.GetString(13);
			if(!dbReader.IsDBNull(14))
				objActiveVisitor.Company = dbReader.GetString(14);
			if(!dbReader.IsDBNull(15))
				objActiveVisitor.Comments = dbReader.GetString(15);
			if(!dbReader.IsDBNull(16))
				objActiveVisitor.Card = dbReader.GetString(16);
			if(!dbReader.IsDBNull(17))
				objActiveVisitor.TimeIn = dbReader.GetDateTime(17);
			if(!dbReader.IsDBNull(18))
				objActiveVisitor.TimeOut = dbReader.GetDateTime(18);
			if(!dbReader.IsDBNull(19))
				objActiveVisitor.AccessGroup = dbReader.GetInt32(19);
			// Read through GetValue and Convert.ToBoolean rather than GetBoolean, so bit, boolean
			// or integer columns all work. For numbers, any nonzero value maps to true.
			if(!dbReader.IsDBNull(20))
				objActiveVisitor.PresentStatus = Convert.ToBoolean(dbReader.GetValue(20));
			if(!dbReader.IsDBNull(21))
				objActiveVisitor.VisitorType = (ActiveVisitorType)dbReader.GetInt32(21);
			if(!dbReader.IsDBNull(22))
				objActiveVisitor.Email = dbReader.GetString(22);
			if(!dbReader.IsDBNull(23))
				objActiveVisitor.Phone = dbReader.GetString(23);
			if(!dbReader.IsDBNull(24))
				objActiveVisitor.GuestRoomId = dbReader.GetInt32(24);
			if(!dbReader.IsDBNull(25))
				objActiveVisitor.CardType = (PelmeRia.UserIDType)dbReader.GetInt32(25);
			if(!dbReader.IsDBNull(26))
				objActiveVisitor.GuestGroupResevationId = dbReader.GetInt32(26);
			if(!dbReader.IsDBNull(27))
				objActiveVisitor.LastChange = dbReader.GetDateTime(27);
			if(!dbReader.IsDBNull(28))
				objActiveVisitor.ReservationId = dbReader.GetInt32(28);


			return objActiveVisitor;
		}
		/// <summary>
		/// Binds the 28 non-key columns as p1_VisitorId to p28_ReservationId, in the same order as
		/// MapFromReader's positions 1 to 28. The local variable names run one higher than the
		/// prefixes. Every parameter goes through PrepareParameter before it is added, and
		/// InsertProperties and UpdateProperties must refer to these exact names.
		/// </summary>
		public static void AddParameters(FentevoCommand command, ActiveVisitor objActiveVisitor)
		{
			DbParameter parameter2 = command.CreateParameter();
			parameter2.ParameterName = "p1_VisitorId";
			parameter2.DbType = DbType.Int32;
			parameter2.Value = objActiveVisitor.VisitorId;
			DBManager.dbHelper.PrepareParameter(ref parameter2);
			command.Parameters.Add(parameter2);

			DbParameter parameter3 = command.CreateParameter();
			parameter3.ParameterName = "p2_Lastname";
			parameter3.DbType = DbType.String;
			// A null string property is sent as DBNull.Value, which stores SQL NULL. Value-type
			// properties further down are assigned directly with no such check.
			if(objActiveVisitor.Lastname != null)
				parameter3.Value = objActiveVisitor.Lastname;
			else
				parameter3.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter3);
			command.Parameters.Add(parameter3);

			DbParameter parameter4 = command.CreateParameter();
			parameter4.ParameterName = "p3_Firstname";
			parameter4.DbType = DbType.String;
			if(objActiveVisitor.Firstname != null)
				parameter4.Value = objActiveVisitor.Firstname;
			else
				parameter4.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter4);
			command.Parameters.Add(parameter4);

			DbParameter parameter5 = command.CreateParameter();
			parameter5.ParameterName = "p4_Picture";
			parameter5.DbType = DbType.String;
			if(objActiveVisitor.Picture != null)
				parameter5.Value = objActiveVisitor.Picture;
			else
				parameter5.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter5);
			command.Parameters.Add(parameter5);

			DbParameter parameter6 = command.CreateParameter();
			parameter6.ParameterName = "p5_DocumentNumber";
			parameter6.DbType = DbType.String;
			if(objActiveVisitor.DocumentNumber != null)
				parameter6.Value = objActiveVisitor.DocumentNumber;
			else
				parameter6.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter6);
			command.Parameters.Add(parameter6);

			DbParameter parameter7 = command.CreateParameter();
			parameter7.ParameterName = "p6_Document";
			parameter7.DbType = DbType.Int32;
			// The enum value itself is assigned alongside DbType.Int32, so the provider is the one
			// that turns it into its integer value.
			parameter7.Value = objActiveVisitor.Document;
			DBManager.dbHelper.PrepareParameter(ref parameter7);
			command.Parameters.Add(parameter7);

			DbParameter parameter8 = command.CreateParameter();
			parameter8.ParameterName = "p7_Address";
			parameter8.DbType = DbType.String;
			if(objActiveVisitor.Address != null)
				parameter8.Value = objActiveVisitor.Address;
			else
				parameter8.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter8);
			command.Parameters.Add(parameter8);

			DbParameter parameter9 = command.CreateParameter();
			parameter9.ParameterName = "p8_City";
			parameter9.DbType = DbType.String;
			if(objActiveVisitor.City != null)
				parameter9.Value = objActiveVisitor.City;
			else
				parameter9.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter9);
			command.Parameters.Add(parameter9);

			DbParameter parameter10 = command.CreateParameter();
			parameter10.ParameterName = "p9_PostCode";
			parameter10.DbType = DbType.String;
			if(objActiveVisitor.PostCode != null)
				parameter10.Value = objActiveVisitor.PostCode;
			else
				parameter10.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter10);
			command.Parameters.Add(parameter10);

			DbParameter parameter11 = command.CreateParameter();
			parameter11.ParameterName = "p10_Country";
			parameter11.DbType = DbType.String;
			if(objActiveVisitor.Country != null)
				parameter11.Value = objActiveVisitor.Country;
			else
				parameter11.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter11);
			command.Parameters.Add(parameter11);

			DbParameter parameter12 = command.CreateParameter();
			parameter12.ParameterName = "p11_BirthDate";
			// The date DbType comes from DBManager.DbDateType instead of a fixed value. TimeIn,
			// TimeOut and LastChange use it as well.
			parameter12.DbType = DBManager.DbDateType;
			parameter12.Value = objActiveVisitor.BirthDate;
			DBManager.dbHelper.PrepareParameter(ref parameter12);
			command.Parameters.Add(parameter12);

			DbParameter parameter13 = command.CreateParameter();
			parameter13.ParameterName = "p12_visitoid";
			parameter13.DbType = DbType.Int32;
			parameter13.Value = objActiveVisitor.visitoid;
			DBManager.dbHelper.PrepareParameter(ref parameter13);
			command.Parameters.Add(parameter13);

			DbParameter parameter14 = command.CreateParameter();
			parameter14.ParameterName = "p13_visitto";
			parameter14.DbType = DbType.String;
			if(objActiveVisitor.visitto != null)
				parameter14.Value = objActiveVisitor.visitto;
			else
				parameter14.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter14);
			command.Parameters.Add(parameter14);

			DbParameter parameter15 = command.CreateParameter();
			parameter15.ParameterName = "p14_Company";
			parameter15.DbType = DbType.String;
			if(objActiveVisitor.Company != null)
				parameter15.Value = objActiveVisitor.Company;
			else
				parameter15.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter15);
			command.Parameters.Add(parameter15);

			DbParameter parameter16 = command.CreateParameter();
			parameter16.ParameterName = "p15_Comments";
			parameter16.DbType = DbType.String;
			if(objActiveVisitor.Comments != null)
				parameter16.Value = objActiveVisitor.Comments;
			else
				parameter16.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter16);
			command.Parameters.Add(parameter16);

			DbParameter parameter17 = command.CreateParameter();
			parameter17.ParameterName = "p16_Card";
			parameter17.DbType = DbType.String;
			if(objActiveVisitor.Card != null)
				parameter17.Value = objActiveVisitor.Card;
			else
				parameter17.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter17);
			command.Parameters.Add(parameter17);

			DbParameter parameter18 = command.CreateParameter();
			parameter18.ParameterName = "p17_TimeIn";
			parameter18.DbType = DBManager.DbDateType;
			parameter18.Value = objActiveVisitor.TimeIn;
			DBManager.dbHelper.PrepareParameter(ref parameter18);
			command.Parameters.Add(parameter18);

			DbParameter parameter19 = command.CreateParameter();
			parameter19.ParameterName = "p18_TimeOut";
			parameter19.DbType = DBManager.DbDateType;
			parameter19.Value = objActiveVisitor.TimeOut;
			DBManager.dbHelper.PrepareParameter(ref parameter19);
			command.Parameters.Add(parameter19);

			DbParameter parameter20 = command.CreateParameter();
			parameter20.ParameterName = "p19_AccessGroup";
			parameter20.DbType = DbType.Int32;
			parameter20.Value = objActiveVisitor.AccessGroup;
			DBManager.dbHelper.PrepareParameter(ref parameter20);
			command.Parameters.Add(parameter20);

			DbParameter parameter21 = command.CreateParameter();
			parameter21.ParameterName = "p20_PresentStatus";
			// Like the dates, the boolean DbType comes from DBManager instead of being fixed.
			// MapFromReader reads this column back with Convert.ToBoolean.
			parameter21.DbType = DBManager.DbBoolType;
			parameter21.Value = objActiveVisitor.PresentStatus;
			DBManager.dbHelper.PrepareParameter(ref parameter21);
			command.Parameters.Add(parameter21);

			DbParameter parameter22 = command.CreateParameter();
			parameter22.ParameterName = "p21_VisitorType";
			parameter22.DbType = DbType.Int32;
			parameter22.Value = objActiveVisitor.VisitorType;
			DBManager.dbHelper.PrepareParameter(ref parameter22);
			command.Parameters.Add(parameter22);

			DbParameter parameter23 = command.CreateParameter();
			parameter23.ParameterName = "p22_Email";
			parameter23.DbType = DbType.String;
			if(objActiveVisitor.Email != null)
				parameter23.Value = objActiveVisitor.Email;
			else
				parameter23.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter23);
			command.Parameters.Add(parameter23);

			DbParameter parameter24 = command.CreateParameter();
			parameter24.ParameterName = "p23_Phone";
			parameter24.DbType = DbType.String;
			if(objActiveVisitor.Phone != null)
				parameter24.Value = objActiveVisitor.Phone;
			else
				parameter24.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter24);
			command.Parameters.Add(parameter24);

			DbParameter parameter25 = command.CreateParameter();
			parameter25.ParameterName = "p24_GuestRoomId";
			parameter25.DbType = DbType.Int32;
			parameter25.Value = objActiveVisitor.GuestRoomId;
			DBManager.dbHelper.PrepareParameter(ref parameter25);
			command.Parameters.Add(parameter25);

			DbParameter parameter26 = command.CreateParameter();
			parameter26.ParameterName = "p25_CardType";
			parameter26.DbType = DbType.Int32;
			parameter26.Value = objActiveVisitor.CardType;
			DBManager.dbHelper.PrepareParameter(ref parameter26);
			command.Parameters.Add(parameter26);

			DbParameter parameter27 = command.CreateParameter();
			parameter27.ParameterName = "p26_GuestGroupResevationId";
			parameter27.DbType = DbType.Int32;
			parameter27.Value = objActiveVisitor.GuestGroupResevationId;
			DBManager.dbHelper.PrepareParameter(ref parameter27);
			command.Parameters.Add(parameter27);

			DbParameter parameter28 = command.CreateParameter();
			parameter28.ParameterName = "p27_LastChange";
			parameter28.DbType = DBManager.DbDateType;
			parameter28.Value = objActiveVisitor.LastChange;
			DBManager.dbHelper.PrepareParameter(ref parameter28);
			command.Parameters.Add(parameter28);

			DbParameter parameter29 = command.CreateParameter();
			// Last parameter, p28. Adding a column means extending this list, MapFromReader's
			// positions and the insert, select and update fragments together.
			parameter29.ParameterName = "p28_ReservationId";
			parameter29.DbType = DbType.Int32;
			parameter29.Value = objActiveVisitor.ReservationId;
			DBManager.dbHelper.PrepareParameter(ref parameter29);
			command.Parameters.Add(parameter29);
		}
    }
}
