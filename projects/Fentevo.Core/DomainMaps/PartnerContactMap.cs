/*
 * Maps PartnerContact objects to and from rows of one database table, using SQL text assembled
 * from static fragments and parameterized commands. SetSQLs must run before any other method,
 * because the fragments start as empty strings and every statement is built by joining them. Each
 * read method creates a command from dbHelper, binds the caller's DbMapParameter list, and turns
 * each returned row into a PartnerContact through MapFromReader, which reads columns by position.
 * Insert and Update bind the entity's fields through AddParameters. Update, Select and Delete also
 * bind a par_Id parameter for the primary-key clause to use.
 */
using Fentevo.DAL;
using Fentevo.Domain.Crm;
using Fentevo.DomainMapper;
using System;
using System.Collections.Generic;
using System.Data.Common;
using static Fentevo.DAL.DBManager;

#pragma warning disable IDE1006, CA1822

namespace Fentevo.DomainMaps
{
	public class PartnerContactMap
	{
		/// <summary>
		/// These fragments are shared by every call in the process and are set only by SetSQLs.
		/// InsertProperties and PrimaryKeyWhereClause are appended directly after the table name,
		/// or after UpdateProperties, with no separator, so they must supply their own leading
		/// spaces and keywords.
		/// </summary>
		protected static string InsertProperties = string.Empty, UpdateProperties = string.Empty, PrimaryKeyWhereClause = string.Empty, TableName = string.Empty;
		/// <summary>
		/// Callers can read this to build custom queries. Its column order fixes the indexes 0 to
		/// 15 that MapFromReader reads, so the two must change together.
		/// </summary>
		public static string SelectProperties { get; private set; } = string.Empty;

		/// <summary>
		/// Overwrites all five fragments without validation, so a later call replaces the SQL used
		/// by every following statement.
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
		/// Prefixes the first column and each column after ", " with the alias. For example, alias
		/// "c" with "Id, Deleted, Notes" gives "c.Id, c.Deleted, c.Notes". A list separated by ","
		/// without a space would get the alias only on its first column.
		/// </summary>
		public static string SelectPropertiesWithAlias(string alias)
		{
			string str = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return str;
		}

		/// <summary>
		/// The key returned by ExecuteInsert is written back into the passed object before it is
		/// returned, so the caller's instance carries the new Id. Only AddParameters supplies
		/// parameters here, and no par_Id is bound.
		/// </summary>
		public static int Insert(PartnerContact objPartnerContact)
		{
			string str = "INSERT INTO " + IQC.ToString() + TableName + IQC.ToString() + InsertProperties;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				AddParameters(command, objPartnerContact);
				objPartnerContact.Id = dbHelper.ExecuteInsert(command, typeof(PartnerContact));
			}

			return objPartnerContact.Id;
		}

		/// <summary>
		/// par_Id is bound before the field parameters that PrimaryKeyWhereClause and
		/// UpdateProperties refer to. The result is the affected-row count, which is 0 when no row
		/// has this Id.
		/// </summary>
		public static int Update(PartnerContact objPartnerContact)
		{
			string str = "UPDATE " + IQC.ToString() + TableName + IQC.ToString() + " SET " + UpdateProperties + PrimaryKeyWhereClause;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				DbParameter parameter;
				parameter = command.CreateParameter();
				parameter.DbType = System.Data.DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objPartnerContact.Id;
				command.Parameters.Add(parameter);
				AddParameters(command, objPartnerContact);


				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Returns null when no row matches. CommandBehavior.SingleRow limits the read to one row,
		/// and the PartnerContact created first is replaced by the mapped row.
		/// </summary>
		public static PartnerContact Select(int id)
		{
			string str = "SELECT " + SelectProperties + " FROM " + IQC.ToString() + TableName + IQC.ToString() + PrimaryKeyWhereClause;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				DbParameter parameter;
				parameter = command.CreateParameter();
				parameter.DbType = System.Data.DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = id;
				command.Parameters.Add(parameter);

				PartnerContact obj = new PartnerContact();
				using (DbDataReader reader = command.ExecuteReader(System.Data.CommandBehavior.SingleRow))
				{
					// Any row after the first is ignored even if the key matched more than one.
					if (reader.HasRows && reader.Read())
						obj = MapFromReader(reader);
					else return null;
				}

				return obj;
			}
		}

		public static List<PartnerContact> SelectAll(bool includeDeleted)
		{
			// Passes null for both the extra clause and its parameters, so only the Deleted filter
			// can apply.
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// cacheWhereClause is appended after one space and must begin with its own WHERE, because
		/// the Deleted filter is added after it with " and ". A whitespace-only clause still counts
		/// as absent for that choice, since IsNullOrWhiteSpace selects " where ".
		/// </summary>
		public static List<PartnerContact> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string str = "SELECT " + SelectProperties + " FROM " + IQC.ToString() + TableName + IQC.ToString();
			if (cacheWhereClause != null)
				str += " " + cacheWhereClause;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// When cacheWhereClause is given, the Deleted check is joined to it with AND
					// instead of starting a second WHERE.
					str += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where " : " and ") + "Deleted=" + DbParamChar + "deleted";

					DbParameter parameter;
					parameter = command.CreateParameter();
					// The name has no prefix, while DbParamChar is put only in the SQL text. The
					// value false limits results to rows whose Deleted column is false.
					parameter.ParameterName = "deleted";
					parameter.DbType = System.Data.DbType.Boolean;
					parameter.Value = false;
					dbHelper.PrepareParameter(ref parameter);
					command.Parameters.Add(parameter);
				}

				// These are bound after the deleted parameter, and their names must match the
				// placeholders in cacheWhereClause.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter2;
						parameter2 = command.CreateParameter();
						parameter2.ParameterName = param.Name;
						parameter2.DbType = param.ParamType;
						parameter2.Value = param.Value;
						dbHelper.PrepareParameter(ref parameter2);
						command.Parameters.Add(parameter2);
					}
				}
				// CommandText is assigned only now because the Deleted condition is appended to
				// str inside the block above.
				command.CommandText = str;
				List<PartnerContact> result = new List<PartnerContact>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					// When the reader has no rows, the loop ends at once and an empty list is
					// returned, not null.
					while (reader.HasRows && reader.Read())
						result.Add(MapFromReader(reader));
				}

				return result;
			}
		}

		public static List<PartnerContact> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Passes 0 for both limit and offset, so what happens with no paging depends on how
			// AddOffsetLimitClauses treats zeros.
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller's clause first goes through PrepareWhereClause and is appended after one
		/// space. The whole statement then gets the limit and offset clauses from
		/// AddOffsetLimitClauses. Unlike SelectAll, no Deleted filter is added, so deleted rows are
		/// returned unless the clause excludes them.
		/// </summary>
		public static List<PartnerContact> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			sqlWhere = dbHelper.PrepareWhereClause(sqlWhere);
			string str = "SELECT " + SelectProperties + " FROM " + IQC.ToString() + TableName + IQC.ToString() + " " + sqlWhere;
			str = dbHelper.AddOffsetLimitClauses(str, limit, offset);
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter;
						parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<PartnerContact> result = new List<PartnerContact>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						result.Add(MapFromReader(reader));
				}

				return result;
			}
		}

		public static List<PartnerContact> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			// Same as the sliced form with limit 0 and offset 0.
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// The caller supplies the full statement, which is passed whole through PrepareWhereClause
		/// and then paged. Its select list must return the columns in MapFromReader's order, for
		/// example via SelectPropertiesWithAlias, or the positional reads go to the wrong fields.
		/// </summary>
		public static List<PartnerContact> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string str = sql;
			str = dbHelper.PrepareWhereClause(str);
			str = dbHelper.AddOffsetLimitClauses(str, limit, offset);
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter;
						parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				List<PartnerContact> result = new List<PartnerContact>();
				using (DbDataReader reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						result.Add(MapFromReader(reader));
				}

				return result;
			}
		}

		public static PartnerContact SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for limit 1 at offset 0, then returns the first element or null when nothing
			// matched.
			List<PartnerContact> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];
			return null;
		}

		/// <summary>
		/// Counts the rows matching the prepared clause, with no paging and no Deleted filter.
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = dbHelper.PrepareWhereClause(sqlWhere);
			string str = "SELECT count(*) FROM " + IQC.ToString() + TableName + IQC.ToString() + " " + sqlWhere;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter;
						parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;

						dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}

				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// but it throws OverflowException for a count above Int32.MaxValue.
				int result = Convert.ToInt32(command.ExecuteScalar());
				return result;
			}
		}

		/// <summary>
		/// Removes the row by Id rather than setting its Deleted flag, and returns the affected-row
		/// count.
		/// </summary>
		public static int Delete(PartnerContact objPartnerContact)
		{
			string str = "DELETE FROM " + IQC.ToString() + TableName + IQC.ToString() + PrimaryKeyWhereClause;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				DbParameter parameter;
				parameter = command.CreateParameter();
				parameter.DbType = System.Data.DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objPartnerContact.Id;
				command.Parameters.Add(parameter);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Removes every row matching the prepared clause, including rows already marked deleted,
		/// and returns how many were affected.
		/// </summary>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = dbHelper.PrepareWhereClause(sqlWhere);
			string str = "DELETE FROM " + IQC.ToString() + TableName + IQC.ToString() + " " + sqlWhere;
			using (FentevoCommand command = dbHelper.CreateCommand())
			{
				command.CommandText = str;
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (DbMapParameter param in dbParams)
					{
						DbParameter parameter;
						parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;
						dbHelper.PrepareParameter(ref parameter);
						command.Parameters.Add(parameter);
					}
				}
				int result = Convert.ToInt32(command.ExecuteNonQuery());
				return result;
			}
		}

		/// <summary>
		/// Reads columns by position 0 to 15 in SelectProperties order. A NULL column is skipped
		/// and leaves that property at the default of a new PartnerContact.
		/// </summary>
		public static PartnerContact MapFromReader(DbDataReader dbReader)
		{
			PartnerContact result = new PartnerContact();
			if (!dbReader.IsDBNull(0))
				result.Id = dbReader.GetInt32(0);


			// Deleted is read with GetValue and Convert.ToBoolean, so a numeric 1 or 0 converts as
			// well as a boolean value.
			if (!dbReader.IsDBNull(1))
				result.Deleted = Convert.ToBoolean(dbReader.GetValue(1));


			if (!dbReader.IsDBNull(2))
				result.ExternalId = dbReader.GetInt32(2);


			if (!dbReader.IsDBNull(3))
				result.PartnerId = dbReader.GetInt32(3);


			if (!dbReader.IsDBNull(4))
				result.ContactTypeId = dbReader.GetInt32(4);


			if (!dbReader.IsDBNull(5))
				result.FirstName = dbReader.GetString(5);


			if (!dbReader.IsDBNull(6))
				result.LastName = dbReader.GetString(6);


			if (!dbReader.IsDBNull(7))
				result.EMail = dbReader.GetString(7);


			if (!dbReader.IsDBNull(8))
				result.Phone = dbReader.GetString(8);


			if (!dbReader.IsDBNull(9))
				result.PhoneMobile = dbReader.GetString(9);


			if (!dbReader.IsDBNull(10))
				result.PhonePersonal = dbReader.GetString(10);


			if (!dbReader.IsDBNull(11))
				result.Fax = dbReader.GetString(11);


			if (!dbReader.IsDBNull(12))
				result.DateLastSync = dbReader.GetDateTime(12);


			if (!dbReader.IsDBNull(13))
				result.DateInitialEntry = dbReader.GetDateTime(13);


			if (!dbReader.IsDBNull(14))
				result.DateLastChanged = dbReader.GetDateTime(14);


			if (!dbReader.IsDBNull(15))
				result.Notes = dbReader.GetString(15);

			return result;
		}

		/// <summary>
		/// Binds 15 parameters, p1_Deleted to p15_Notes, and never the Id. Their names must match
		/// the placeholders in InsertProperties and UpdateProperties. Deleted uses DbBoolType and
		/// the dates use DbDateType, so the provider can pick column types.
		/// </summary>
		public static void AddParameters(FentevoCommand command, PartnerContact objPartnerContact)
		{
			DbParameter parameter;
			parameter = command.CreateParameter();
			parameter.ParameterName = "p1_Deleted";
			parameter.DbType = DbBoolType;
			parameter.Value = objPartnerContact.Deleted;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p2_ExternalId";
			parameter.DbType = System.Data.DbType.Int32;
			parameter.Value = objPartnerContact.ExternalId;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p3_PartnerId";
			parameter.DbType = System.Data.DbType.Int32;
			// A PartnerId of 0 or below is stored as NULL. On a later read, IsDBNull skips that
			// column and PartnerId keeps its default.
			if (objPartnerContact.PartnerId > 0)
				parameter.Value = objPartnerContact.PartnerId;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p4_ContactTypeId";
			parameter.DbType = System.Data.DbType.Int32;
			// ContactTypeId follows the same rule: a value of 0 or below becomes NULL.
			if (objPartnerContact.ContactTypeId > 0)
				parameter.Value = objPartnerContact.ContactTypeId;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p5_FirstName";
			parameter.DbType = System.Data.DbType.String;
			// Only null becomes DBNull. An empty string is stored as an empty string, and the same
			// holds for each string field below.
			if (objPartnerContact.FirstName != null)
				parameter.Value = objPartnerContact.FirstName;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p6_LastName";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.LastName != null)
				parameter.Value = objPartnerContact.LastName;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p7_EMail";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.EMail != null)
				parameter.Value = objPartnerContact.EMail;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p8_Phone";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.Phone != null)
				parameter.Value = objPartnerContact.Phone;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p9_PhoneMobile";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.PhoneMobile != null)
				parameter.Value = objPartnerContact.PhoneMobile;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p10_PhonePersonal";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.PhonePersonal != null)
				parameter.Value = objPartnerContact.PhonePersonal;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p11_Fax";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.Fax != null)
				parameter.Value = objPartnerContact.Fax;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p12_DateLastSync";
			parameter.DbType = DbDateType;
			// The date fields are always bound with their value and never replaced by DBNull,
			// unlike the ids and strings.
			parameter.Value = objPartnerContact.DateLastSync;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p13_DateInitialEntry";
			parameter.DbType = DbDateType;
			parameter.Value = objPartnerContact.DateInitialEntry;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p14_DateLastChanged";
			parameter.DbType = DbDateType;
			parameter.Value = objPartnerContact.DateLastChanged;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			// Notes is the last parameter bound and matches column 15, the last column read in
			// MapFromReader.
			parameter = command.CreateParameter();
			parameter.ParameterName = "p15_Notes";
			parameter.DbType = System.Data.DbType.String;
			if (objPartnerContact.Notes != null)
				parameter.Value = objPartnerContact.Notes;
			else
				parameter.Value = DBNull.Value;
			dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);
		}
	}
}
