/*
 * Maps WorkObligationCalendarData objects to and from one database table through SQL strings built
 * by hand and run on commands from DBManager.dbHelper. SetSQLs stores the table name and the
 * column, update and key fragments in static fields, and every statement is assembled from them,
 * so SetSQLs must run before any other method. Writes bind the object's fields through
 * AddParameters. Reads turn each row into an object through MapFromReader, by fixed column
 * position. The Where, Custom, Count and DeleteAllWhere methods bind lists of DbMapParameter
 * passed in by the caller, each through the same loop.
 */
using System;
using System.Collections.Generic;


using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain.TA;

namespace Fentevo.DomainMaps
{
	/// <summary>
	/// All members are static, so the SQL fragments set through SetSQLs are shared by every caller
	/// in the process, and an instance carries no state of its own.
	/// </summary>
	public class WorkObligationCalendarDataMap
	{
		/// <summary>
		/// The fields start empty. Until SetSQLs assigns them, every statement below is built
		/// without a table name or column list.
		/// </summary>
		protected static string InsertProperties = string.Empty;
		/// <summary>
		/// Public for reading, so callers can compose their own SELECTs with the same column order
		/// that MapFromReader expects. Only SetSQLs can change it.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		/// <summary>
		/// Appended directly after the quoted table name in Select, Update and Delete, so it has to
		/// begin with its own leading space and WHERE, and it has to refer to the parameter named
		/// par_Id.
		/// </summary>
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Has no body, because nothing here needs an instance.
		/// </summary>
		public WorkObligationCalendarDataMap()
		{
		}

		/// <summary>
		/// Replaces all five fragments in one call. Any command built after it uses the new values,
		/// and a command already built keeps the old text.
		/// </summary>
		public static void SetSQLs(string insert, string select,
			string update, string primaryKeyWhereClause, string tableName)
		{
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		// combat ambiguous column name sqls
		public static string SelectPropertiesWithAlias(string alias)
		{
			// Puts the alias before the first column and after every ", " separator. For example,
			// SelectProperties "Id, Deleted, Parent" with alias "w" yields "w.Id, w.Deleted,
			// w.Parent". A separator written without the space gets no prefix.
			string res = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return res;
		}

		/// <summary>
		/// Returns the new key and also writes it into the object's Id, so the caller's instance
		/// can be passed to Update or Delete afterwards.
		/// </summary>
		public static int Insert(WorkObligationCalendarData objWorkObligationCalendarData)
		{
			// InsertProperties follows the table name with no space added, so that fragment must
			// supply the column list and the VALUES part itself, naming the pN_ parameters from
			// AddParameters. Id is not bound here.
			string sqlInsert = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlInsert;

				AddParameters(command, objWorkObligationCalendarData);

				// ExecuteInsert receives the entity type along with the command, and its return
				// value becomes the object's Id.
				objWorkObligationCalendarData.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(WorkObligationCalendarData));
			}
			return objWorkObligationCalendarData.Id;
		}

		/// <summary>
		/// Writes every mapped field of the row whose key equals the object's Id. The return value
		/// is the affected-row count from ExecuteNonQuery, so 0 means no row had that Id.
		/// </summary>
		public static int Update(WorkObligationCalendarData objWorkObligationCalendarData)
		{
			string sqlUpdate = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlUpdate;
				// par_Id is added before the 35 field parameters from AddParameters. Both
				// UpdateProperties and PrimaryKeyWhereClause resolve against this one combined
				// parameter set.
				var p = command.CreateParameter();
				p.DbType = System.Data.DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = objWorkObligationCalendarData.Id;
				command.Parameters.Add(p);

				AddParameters(command, objWorkObligationCalendarData);

				return command.ExecuteNonQuery();
			}
		}
		
		/// <summary>
		/// Returns null when no row matches the id. Otherwise it returns one object built by
		/// MapFromReader.
		/// </summary>
		public static WorkObligationCalendarData Select(int id)
		{
			string sqlSelect = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;
				var p = command.CreateParameter();
				p.DbType = System.Data.DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = id;
				command.Parameters.Add(p);
				
				// This placeholder object is replaced when a row is read. When no row is read, the
				// method returns null before reaching the return of obj.
				var obj = new WorkObligationCalendarData();
				// SingleRow tells the provider that only the first row is wanted. Any further
				// matches are ignored anyway, because Read is called once.
				using (var dbReader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					if (dbReader.HasRows && dbReader.Read())
						obj = MapFromReader(dbReader);
					else
						return null;
				}

				return obj;
			}
		}

		/// <summary>
		/// A shortcut that calls the three-argument overload with no extra clause and no
		/// parameters, so only the Deleted filter can apply.
		/// </summary>
		public static List<WorkObligationCalendarData> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// Rows are filtered on Deleted = false unless includeDeleted is true. cacheWhereClause is
		/// placed before that filter, which is then joined to it with " and".
		/// </summary>
		public static List<WorkObligationCalendarData> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			// Here the caller's text is appended raw, without PrepareWhereClause, which the Where
			// methods below do apply.
			string sqlSelect = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
			// The check is only for null, so whitespace is still appended. The join below then
			// treats whitespace as absent and starts a new " where".
			if (cacheWhereClause != null)
				sqlSelect += " " + cacheWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// The connector depends on the caller's clause. For example, cacheWhereClause
					// "where Parent=1" with includeDeleted false gives "... where Parent=1 and
					// Deleted=" plus the parameter, and a null clause gives " where Deleted=" plus
					// the parameter.
					sqlSelect += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
					
					var p = command.CreateParameter();
					p.ParameterName = "deleted";
					p.DbType = System.Data.DbType.Boolean;
					// The filter always compares against false. Rows whose Deleted value is true
					// are left out unless includeDeleted is true.
					p.Value = false;
					DBManager.dbHelper.PrepareParameter(ref p);
					command.Parameters.Add(p);
				}
			
				// The caller's parameters are bound whether or not a cacheWhereClause was given.
				// Their names must match placeholders in that clause.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var par in dbParams)
					{
						var p = command.CreateParameter();
						p.ParameterName = par.Name;
						p.DbType = par.ParamType;
						p.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref p);
						command.Parameters.Add(p);
					}
				}
				
				// The command text is set only after the Deleted filter may have been appended,
				// because sqlSelect is still being extended after the command is created.
				command.CommandText = sqlSelect;
				
				var list = new List<WorkObligationCalendarData>();
				using (var dbReader = command.ExecuteReader())
				{
					// HasRows is checked on each pass. Read returning false ends the loop after
					// the last row, and an empty result gives an empty list, never null.
					while (dbReader.HasRows && dbReader.Read())
						list.Add(MapFromReader(dbReader));
				}

				return list;
			}
		}

		/// <summary>
		/// Passes 0 for both limit and offset. How those zeros are rendered is left to
		/// AddOffsetLimitClauses.
		/// </summary>
		public static List<WorkObligationCalendarData> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Unlike SelectAll, this applies no Deleted filter. The caller's where text, after
		/// PrepareWhereClause, is the only condition.
		/// </summary>
		public static List<WorkObligationCalendarData> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlSelect = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			// Paging is added to the finished statement, after the WHERE text, so it works on the
			// filtered result.
			sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var par in dbParams)
					{
						var p = command.CreateParameter();
						p.ParameterName = par.Name;
						p.DbType = par.ParamType;
						p.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref p);
						command.Parameters.Add(p);
					}
				}

				var list = new List<WorkObligationCalendarData>();
				using (var dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						list.Add(MapFromReader(dbReader));
				}

				return list;
			}
		}

		/// <summary>
		/// Runs SQL written by the caller with the same zero limit and offset passed on to the
		/// sliced form.
		/// </summary>
		public static List<WorkObligationCalendarData> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The whole statement, not just a where clause, goes through PrepareWhereClause. TableName
		/// and SelectProperties are not used, so the caller's column order must match the ordinals
		/// read in MapFromReader.
		/// </summary>
		public static List<WorkObligationCalendarData> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string sqlSelect = sql;
			sqlSelect = DBManager.dbHelper.PrepareWhereClause(sqlSelect);
			sqlSelect = DBManager.dbHelper.AddOffsetLimitClauses(sqlSelect, limit, offset);
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var par in dbParams)
					{
						var p = command.CreateParameter();
						p.ParameterName = par.Name;
						p.DbType = par.ParamType;
						p.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref p);
						command.Parameters.Add(p);
					}
				}
				
				var list = new List<WorkObligationCalendarData>();
				using (var dbReader = command.ExecuteReader())
				{
					while (dbReader.HasRows && dbReader.Read())
						list.Add(MapFromReader(dbReader));
				}

				return list;
			}
		}

		/// <summary>
		/// Asks for a slice with limit 1 and offset 0 and returns its first element. An empty
		/// result gives null instead of an exception.
		/// </summary>
		public static WorkObligationCalendarData SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];
			return null;
		}

		/// <summary>
		/// Shares the where handling of SlicedSelectAllWhere but selects count(*). No Deleted
		/// filter is added, so rows flagged as deleted are counted unless the where text excludes
		/// them.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlSelect = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlSelect;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var par in dbParams)
					{
						var p = command.CreateParameter();
						p.ParameterName = par.Name;
						p.DbType = par.ParamType;
						p.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref p);
						command.Parameters.Add(p);
					}
				}
				
				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// where a direct cast to int would fail on a 64-bit result.
				var count = Convert.ToInt32(command.ExecuteScalar());
				return count;
			}
		}

		/// <summary>
		/// Removes the row by Id alone, and the other fields of the object are not consulted. The
		/// return value is the affected-row count, so 0 means the Id was not found.
		/// </summary>
		public static int Delete(WorkObligationCalendarData objWorkObligationCalendarData)
		{
			string sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;
				var p = command.CreateParameter();
				p.DbType = System.Data.DbType.Int32;
				p.ParameterName = "par_Id";
				p.Value = objWorkObligationCalendarData.Id;
				command.Parameters.Add(p);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// A physical DELETE with no Deleted filter, removing every row that matches the prepared
		/// where text. The return value is the number of rows removed.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
			string sqlDelete = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;
			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlDelete;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var par in dbParams)
					{
						var p = command.CreateParameter();
						p.ParameterName = par.Name;
						p.DbType = par.ParamType;
						p.Value = par.Value;
						DBManager.dbHelper.PrepareParameter(ref p);
						command.Parameters.Add(p);
					}
				}
				
				var count = Convert.ToInt32(command.ExecuteNonQuery());
				return count;
			}
		}
		/// <summary>
		/// Reads by position, not by name: 0 is Id, 1 Deleted, 2 Parent, 3 WoYear, 4 WoMonth, and 5
		/// to 35 are Wo01 to Wo31. Every select that feeds this method must list those 36 columns
		/// in that order.
		/// </summary>
		public static WorkObligationCalendarData MapFromReader(System.Data.Common.DbDataReader dbReader)
		{
			var obj = new WorkObligationCalendarData();
			// Each column is tested for NULL first. A NULL leaves that property as the newly
			// constructed object has it, instead of throwing from the typed getter.
			if (!dbReader.IsDBNull(0))
				obj.Id = dbReader.GetInt32(0);
			if (!dbReader.IsDBNull(1))
				obj.Deleted = Convert.ToBoolean(dbReader.GetValue(1));
			if (!dbReader.IsDBNull(2))
				obj.Parent = dbReader.GetInt32(2);
			// GetInt32 requires the provider to deliver these columns as 32-bit integers. The same
			// holds for every Wo column that follows.
			if (!dbReader.IsDBNull(3))
				obj.WoYear = dbReader.GetInt32(3);
			if (!dbReader.IsDBNull(4))
				obj.WoMonth = dbReader.GetInt32(4);
			if (!dbReader.IsDBNull(5))
				obj.Wo01 = dbReader.GetInt32(5);
			if (!dbReader.IsDBNull(6))
				obj.Wo02 = dbReader.GetInt32(6);
			if (!dbReader.IsDBNull(7))
				obj.Wo03 = dbReader.GetInt32(7);
			if (!dbReader.IsDBNull(8))
				obj.Wo04 = dbReader.GetInt32(8);
			if (!dbReader.IsDBNull(9))
				obj.Wo05 = dbReader.GetInt32(9);
			if (!dbReader.IsDBNull(10))
				obj.Wo06 = dbReader.GetInt32(10);
			if (!dbReader.IsDBNull(11))
				obj.Wo07 = dbReader.GetInt32(11);
			if (!dbReader.IsDBNull(12))
				obj.Wo08 = dbReader.GetInt32(12);
			if (!dbReader.IsDBNull(13))
				obj.Wo09 = dbReader.GetInt32(13);
			if (!dbReader.IsDBNull(14))
				obj.Wo10 = dbReader.GetInt32(14);
			if (!dbReader.IsDBNull(15))
				obj.Wo11 = dbReader.GetInt32(15);
			if (!dbReader.IsDBNull(16))
				obj.Wo12 = dbReader.GetInt32(16);
			if (!dbReader.IsDBNull(17))
				obj.Wo13 = dbReader.GetInt32(17);
			if (!dbReader.IsDBNull(18))
				obj.Wo14 = dbReader.GetInt32(18);
			if (!dbReader.IsDBNull(19))
				obj.Wo15 = dbReader.GetInt32(19);
			if (!dbReader.IsDBNull(20))
				obj.Wo16 = dbReader.GetInt32(20);
			if (!dbReader.IsDBNull(21))
				obj.Wo17 = dbReader.GetInt32(21);
			if (!dbReader.IsDBNull(22))
				obj.Wo18 = dbReader.GetInt32(22);
			if (!dbReader.IsDBNull(23))
				obj.Wo19 = dbReader.GetInt32(23);
			if (!dbReader.IsDBNull(24))
				obj.Wo20 = dbReader.GetInt32(24);
			if (!dbReader.IsDBNull(25))
				obj.Wo21 = dbReader.GetInt32(25);
			if (!dbReader.IsDBNull(26))
				obj.Wo22 = dbReader.GetInt32(26);
			if (!dbReader.IsDBNull(27))
				obj.Wo23 = dbReader.GetInt32(27);
			if (!dbReader.IsDBNull(28))
				obj.Wo24 = dbReader.GetInt32(28);
			if (!dbReader.IsDBNull(29))
				obj.Wo25 = dbReader.GetInt32(29);
			if (!dbReader.IsDBNull(30))
				obj.Wo26 = dbReader.GetInt32(30);
			if (!dbReader.IsDBNull(31))
				obj.Wo27 = dbReader.GetInt32(31);
			if (!dbReader.IsDBNull(32))
				obj.Wo28 = dbReader.GetInt32(32);
			if (!dbReader.IsDBNull(33))
				obj.Wo29 = dbReader.GetInt32(33);
			if (!dbReader.IsDBNull(34))
				obj.Wo30 = dbReader.GetInt32(34);
			if (!dbReader.IsDBNull(35))
				obj.Wo31 = dbReader.GetInt32(35);
			return obj;
		}

		/// <summary>
		/// Binds 35 parameters named pN_Field, with N running from 1 to 35 in column order:
		/// Deleted, Parent, WoYear, WoMonth, then Wo01 to Wo31. Id is deliberately not bound here,
		/// so Insert omits it and Update adds it as par_Id.
		/// </summary>
		public static void AddParameters(FentevoCommand command, WorkObligationCalendarData objWorkObligationCalendarData)
		{
			var p1_Deleted = command.CreateParameter();
			p1_Deleted.ParameterName = "p1_Deleted";
			// Deleted takes its DbType from DBManager.DbBoolType. The filter parameter in
			// SelectAll uses DbType.Boolean instead.
			p1_Deleted.DbType = DBManager.DbBoolType;
			p1_Deleted.Value = objWorkObligationCalendarData.Deleted;
			// Every parameter goes through PrepareParameter before it is added, matching the
			// handling in the query methods above.
			DBManager.dbHelper.PrepareParameter(ref p1_Deleted);
			command.Parameters.Add(p1_Deleted);
			var p2_Parent = command.CreateParameter();
			p2_Parent.ParameterName = "p2_Parent";
			p2_Parent.DbType = System.Data.DbType.Int32;
			p2_Parent.Value = objWorkObligationCalendarData.Parent;
			DBManager.dbHelper.PrepareParameter(ref p2_Parent);
			command.Parameters.Add(p2_Parent);
			var p3_WoYear = command.CreateParameter();
			p3_WoYear.ParameterName = "p3_WoYear";
			p3_WoYear.DbType = System.Data.DbType.Int32;
			p3_WoYear.Value = objWorkObligationCalendarData.WoYear;
			DBManager.dbHelper.PrepareParameter(ref p3_WoYear);
			command.Parameters.Add(p3_WoYear);
			var p4_WoMonth = command.CreateParameter();
			p4_WoMonth.ParameterName = "p4_WoMonth";
			p4_WoMonth.DbType = System.Data.DbType.Int32;
			p4_WoMonth.Value = objWorkObligationCalendarData.WoMonth;
			DBManager.dbHelper.PrepareParameter(ref p4_WoMonth);
			command.Parameters.Add(p4_WoMonth);
			var p5_Wo01 = command.CreateParameter();
			p5_Wo01.ParameterName = "p5_Wo01";
			p5_Wo01.DbType = System.Data.DbType.Int32;
			p5_Wo01.Value = objWorkObligationCalendarData.Wo01;
			DBManager.dbHelper.PrepareParameter(ref p5_Wo01);
			command.Parameters.Add(p5_Wo01);
			var p6_Wo02 = command.CreateParameter();
			p6_Wo02.ParameterName = "p6_Wo02";
			p6_Wo02.DbType = System.Data.DbType.Int32;
			p6_Wo02.Value = objWorkObligationCalendarData.Wo02;
			DBManager.dbHelper.PrepareParameter(ref p6_Wo02);
			command.Parameters.Add(p6_Wo02);
			var p7_Wo03 = command.CreateParameter();
			p7_Wo03.ParameterName = "p7_Wo03";
			p7_Wo03.DbType = System.Data.DbType.Int32;
			p7_Wo03.Value = objWorkObligationCalendarData.Wo03;
			DBManager.dbHelper.PrepareParameter(ref p7_Wo03);
			command.Parameters.Add(p7_Wo03);
			var p8_Wo04 = command.CreateParameter();
			p8_Wo04.ParameterName = "p8_Wo04";
			p8_Wo04.DbType = System.Data.DbType.Int32;
			p8_Wo04.Value = objWorkObligationCalendarData.Wo04;
			DBManager.dbHelper.PrepareParameter(ref p8_Wo04);
			command.Parameters.Add(p8_Wo04);
			var p9_Wo05 = command.CreateParameter();
			p9_Wo05.ParameterName = "p9_Wo05";
			p9_Wo05.DbType = System.Data.DbType.Int32;
			p9_Wo05.Value = objWorkObligationCalendarData.Wo05;
			DBManager.dbHelper.PrepareParameter(ref p9_Wo05);
			command.Parameters.Add(p9_Wo05);
			var p10_Wo06 = command.CreateParameter();
			p10_Wo06.ParameterName = "p10_Wo06";
			p10_Wo06.DbType = System.Data.DbType.Int32;
			p10_Wo06.Value = objWorkObligationCalendarData.Wo06;
			DBManager.dbHelper.PrepareParameter(ref p10_Wo06);
			command.Parameters.Add(p10_Wo06);
			var p11_Wo07 = command.CreateParameter();
			p11_Wo07.ParameterName = "p11_Wo07";
			p11_Wo07.DbType = System.Data.DbType.Int32;
			p11_Wo07.Value = objWorkObligationCalendarData.Wo07;
			DBManager.dbHelper.PrepareParameter(ref p11_Wo07);
			command.Parameters.Add(p11_Wo07);
			var p12_Wo08 = command.CreateParameter();
			p12_Wo08.ParameterName = "p12_Wo08";
			p12_Wo08.DbType = System.Data.DbType.Int32;
			p12_Wo08.Value = objWorkObligationCalendarData.Wo08;
			DBManager.dbHelper.PrepareParameter(ref p12_Wo08);
			command.Parameters.Add(p12_Wo08);
			var p13_Wo09 = command.CreateParameter();
			p13_Wo09.ParameterName = "p13_Wo09";
			p13_Wo09.DbType = System.Data.DbType.Int32;
			p13_Wo09.Value = objWorkObligationCalendarData.Wo09;
			DBManager.dbHelper.PrepareParameter(ref p13_Wo09);
			command.Parameters.Add(p13_Wo09);
			var p14_Wo10 = command.CreateParameter();
			p14_Wo10.ParameterName = "p14_Wo10";
			p14_Wo10.DbType = System.Data.DbType.Int32;
			p14_Wo10.Value = objWorkObligationCalendarData.Wo10;
			DBManager.dbHelper.PrepareParameter(ref p14_Wo10);
			command.Parameters.Add(p14_Wo10);
			var p15_Wo11 = command.CreateParameter();
			p15_Wo11.ParameterName = "p15_Wo11";
			p15_Wo11.DbType = System.Data.DbType.Int32;
			p15_Wo11.Value = objWorkObligationCalendarData.Wo11;
			DBManager.dbHelper.PrepareParameter(ref p15_Wo11);
			command.Parameters.Add(p15_Wo11);
			var p16_Wo12 = command.CreateParameter();
			p16_Wo12.ParameterName = "p16_Wo12";
			p16_Wo12.DbType = System.Data.DbType.Int32;
			p16_Wo12.Value = objWorkObligationCalendarData.Wo12;
			DBManager.dbHelper.PrepareParameter(ref p16_Wo12);
			command.Parameters.Add(p16_Wo12);
			var p17_Wo13 = command.CreateParameter();
			p17_Wo13.ParameterName = "p17_Wo13";
			p17_Wo13.DbType = System.Data.DbType.Int32;
			p17_Wo13.Value = objWorkObligationCalendarData.Wo13;
			DBManager.dbHelper.PrepareParameter(ref p17_Wo13);
			command.Parameters.Add(p17_Wo13);
			var p18_Wo14 = command.CreateParameter();
			p18_Wo14.ParameterName = "p18_Wo14";
			p18_Wo14.DbType = System.Data.DbType.Int32;
			p18_Wo14.Value = objWorkObligationCalendarData.Wo14;
			DBManager.dbHelper.PrepareParameter(ref p18_Wo14);
			command.Parameters.Add(p18_Wo14);
			var p19_Wo15 = command.CreateParameter();
			p19_Wo15.ParameterName = "p19_Wo15";
			p19_Wo15.DbType = System.Data.DbType.Int32;
			p19_Wo15.Value = objWorkObligationCalendarData.Wo15;
			DBManager.dbHelper.PrepareParameter(ref p19_Wo15);
			command.Parameters.Add(p19_Wo15);
			var p20_Wo16 = command.CreateParameter();
			p20_Wo16.ParameterName = "p20_Wo16";
			p20_Wo16.DbType = System.Data.DbType.Int32;
			p20_Wo16.Value = objWorkObligationCalendarData.Wo16;
			DBManager.dbHelper.PrepareParameter(ref p20_Wo16);
			command.Parameters.Add(p20_Wo16);
			var p21_Wo17 = command.CreateParameter();
			p21_Wo17.ParameterName = "p21_Wo17";
			p21_Wo17.DbType = System.Data.DbType.Int32;
			p21_Wo17.Value = objWorkObligationCalendarData.Wo17;
			DBManager.dbHelper.PrepareParameter(ref p21_Wo17);
			command.Parameters.Add(p21_Wo17);
			var p22_Wo18 = command.CreateParameter();
			p22_Wo18.ParameterName = "p22_Wo18";
			p22_Wo18.DbType = System.Data.DbType.Int32;
			p22_Wo18.Value = objWorkObligationCalendarData.Wo18;
			DBManager.dbHelper.PrepareParameter(ref p22_Wo18);
			command.Parameters.Add(p22_Wo18);
			var p23_Wo19 = command.CreateParameter();
			p23_Wo19.ParameterName = "p23_Wo19";
			p23_Wo19.DbType = System.Data.DbType.Int32;
			p23_Wo19.Value = objWorkObligationCalendarData.Wo19;
			DBManager.dbHelper.PrepareParameter(ref p23_Wo19);
			command.Parameters.Add(p23_Wo19);
			var p24_Wo20 = command.CreateParameter();
			p24_Wo20.ParameterName = "p24_Wo20";
			p24_Wo20.DbType = System.Data.DbType.Int32;
			p24_Wo20.Value = objWorkObligationCalendarData.Wo20;
			DBManager.dbHelper.PrepareParameter(ref p24_Wo20);
			command.Parameters.Add(p24_Wo20);
			var p25_Wo21 = command.CreateParameter();
			p25_Wo21.ParameterName = "p25_Wo21";
			p25_Wo21.DbType = System.Data.DbType.Int32;
			p25_Wo21.Value = objWorkObligationCalendarData.Wo21;
			DBManager.dbHelper.PrepareParameter(ref p25_Wo21);
			command.Parameters.Add(p25_Wo21);
			var p26_Wo22 = command.CreateParameter();
			p26_Wo22.ParameterName = "p26_Wo22";
			p26_Wo22.DbType = System.Data.DbType.Int32;
			p26_Wo22.Value = objWorkObligationCalendarData.Wo22;
			DBManager.dbHelper.PrepareParameter(ref p26_Wo22);
			command.Parameters.Add(p26_Wo22);
			var p27_Wo23 = command.CreateParameter();
			p27_Wo23.ParameterName = "p27_Wo23";
			p27_Wo23.DbType = System.Data.DbType.Int32;
			p27_Wo23.Value = objWorkObligationCalendarData.Wo23;
			DBManager.dbHelper.PrepareParameter(ref p27_Wo23);
			command.Parameters.Add(p27_Wo23);
			var p28_Wo24 = command.CreateParameter();
			p28_Wo24.ParameterName = "p28_Wo24";
			p28_Wo24.DbType = System.Data.DbType.Int32;
			p28_Wo24.Value = objWorkObligationCalendarData.Wo24;
			DBManager.dbHelper.PrepareParameter(ref p28_Wo24);
			command.Parameters.Add(p28_Wo24);
			var p29_Wo25 = command.CreateParameter();
			p29_Wo25.ParameterName = "p29_Wo25";
			p29_Wo25.DbType = System.Data.DbType.Int32;
			p29_Wo25.Value = objWorkObligationCalendarData.Wo25;
			DBManager.dbHelper.PrepareParameter(ref p29_Wo25);
			command.Parameters.Add(p29_Wo25);
			var p30_Wo26 = command.CreateParameter();
			p30_Wo26.ParameterName = "p30_Wo26";
			p30_Wo26.DbType = System.Data.DbType.Int32;
			p30_Wo26.Value = objWorkObligationCalendarData.Wo26;
			DBManager.dbHelper.PrepareParameter(ref p30_Wo26);
			command.Parameters.Add(p30_Wo26);
			var p31_Wo27 = command.CreateParameter();
			p31_Wo27.ParameterName = "p31_Wo27";
			p31_Wo27.DbType = System.Data.DbType.Int32;
			p31_Wo27.Value = objWorkObligationCalendarData.Wo27;
			DBManager.dbHelper.PrepareParameter(ref p31_Wo27);
			command.Parameters.Add(p31_Wo27);
			var p32_Wo28 = command.CreateParameter();
			p32_Wo28.ParameterName = "p32_Wo28";
			p32_Wo28.DbType = System.Data.DbType.Int32;
			p32_Wo28.Value = objWorkObligationCalendarData.Wo28;
			DBManager.dbHelper.PrepareParameter(ref p32_Wo28);
			command.Parameters.Add(p32_Wo28);
			var p33_Wo29 = command.CreateParameter();
			p33_Wo29.ParameterName = "p33_Wo29";
			p33_Wo29.DbType = System.Data.DbType.Int32;
			p33_Wo29.Value = objWorkObligationCalendarData.Wo29;
			DBManager.dbHelper.PrepareParameter(ref p33_Wo29);
			command.Parameters.Add(p33_Wo29);
			var p34_Wo30 = command.CreateParameter();
			p34_Wo30.ParameterName = "p34_Wo30";
			p34_Wo30.DbType = System.Data.DbType.Int32;
			p34_Wo30.Value = objWorkObligationCalendarData.Wo30;
			DBManager.dbHelper.PrepareParameter(ref p34_Wo30);
			command.Parameters.Add(p34_Wo30);
			var p35_Wo31 = command.CreateParameter();
			p35_Wo31.ParameterName = "p35_Wo31";
			p35_Wo31.DbType = System.Data.DbType.Int32;
			p35_Wo31.Value = objWorkObligationCalendarData.Wo31;
			DBManager.dbHelper.PrepareParameter(ref p35_Wo31);
			// Wo31 is the last parameter, pairing with ordinal 35 in MapFromReader. Adding a
			// column means extending both methods, and the SQL fragments given to SetSQLs, in the
			// same order.
			command.Parameters.Add(p35_Wo31);

		}

	}
}
