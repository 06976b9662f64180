using Fentevo.DAL;
using Fentevo.Domain.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Fentevo.DomainMaps
{
    using Utils = Fentevo.FentevoLib.Utils;
	/// <summary>
	/// All SQL fragments and the table name are static fields, so every caller shares them. They
	/// stay empty until SetSQLs runs, and any query built before then has no columns and no table.
	/// </summary>
	public class UserDetailMap
	{
		protected static string InsertProperties = string.Empty;
		public static string SelectProperties { get; private set; } = string.Empty;
		protected static string UpdateProperties = string.Empty;
		protected static string PrimaryKeyWhereClause = string.Empty;
		protected static string TableName = string.Empty;

		/// <summary>
		/// Call in static ctor of the derived class=>
		/// </summary>
		public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
		{
			// The fragments are used exactly as given. The insert text must hold the column list
			// and the VALUES clause with the p1_…p8_ placeholders, and the where clause must
			// reference par_Id.
			InsertProperties = insert;
			SelectProperties = select;
			UpdateProperties = update;
			PrimaryKeyWhereClause = primaryKeyWhereClause;
			TableName = tableName;
		}

		public static string SelectPropertiesWithAlias(string alias)
		{
			// Prefixes each column with the alias by rewriting every ", " separator. This only
			// works if SelectProperties separates columns with exactly a comma and one space. For
			// example, "Id, Deleted, UserId" with alias "u" becomes "u.Id, u.Deleted, u.UserId".
			string ret = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
			return ret;
		}

		/// <summary>
		/// Inserts the specified object.
		/// </summary>
		/// <param name="objUserDetail">The object.</param>
		/// <returns>the id of the record</returns>
		public static int Insert(UserDetail objUserDetail)
		{
			// The statement is the quoted table name followed directly by InsertProperties, so
			// that fragment must begin with its own leading space or parenthesis.
			string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;
				AddParameters(command, objUserDetail);

				//get last autoincrement value
				objUserDetail.Id = DBManager.dbHelper.ExecuteInsert(command, typeof(UserDetail));
			}

			return objUserDetail.Id;
		}

		/// <summary>
		/// Updates the specified object.
		/// </summary>
		/// <param name="objUserDetail">The object.</param>
		/// <returns>Rows affected</returns>
		public static int Update(UserDetail objUserDetail)
		{
			// Updates only the row matching par_Id. The SET list takes its values from the same
			// p1_…p8_ parameters the insert uses.
			string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				var parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objUserDetail.Id;
				command.Parameters.Add(parameter);

				AddParameters(command, objUserDetail);

				return command.ExecuteNonQuery();
			}

		}

		/// <summary>
		/// Returns the UserDetail filled with the specified id.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <returns>UserDetail or null</returns>
		public static UserDetail Select(int id)
		{
			string sql = "SELECT " + SelectProperties +
						" FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				var param = command.CreateParameter();
				param.DbType = DbType.Int32;
				param.ParameterName = "par_Id";
				param.Value = id;

				command.Parameters.Add(param);

				UserDetail objUserDetail = new UserDetail();

				using (DbDataReader dbReader = command.ExecuteReader(CommandBehavior.SingleRow))
				{
					// No matching row yields null rather than an empty UserDetail.
					if (dbReader.HasRows && dbReader.Read())
						objUserDetail = MapFromReader(dbReader);
					else
						return null;
				}
				return objUserDetail;
			}
		}

		/// <summary>
		/// Returns all the records
		/// </summary>
		/// <param name="includeDeleted">True to include deleted</param>
		/// <returns>List of UserDetail</returns>
		public static List<UserDetail> SelectAll(bool includeDeleted)
		{
			return SelectAll(includeDeleted, null, null);
		}

		/// <summary>
		/// Returns all the records
		/// </summary>
		/// <param name="includeDeleted">True to include deleted</param>
		/// <param name="cacheWhereClause">Complete sql to add to the select</param>
		/// <param name="dbParams">List of parameter for the where clause</param>
		/// <returns>List of UserDetail</returns>
		public static List<UserDetail> SelectAll(bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
		{
			string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

			if (cacheWhereClause != null)
				sql += " " + cacheWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				if (!includeDeleted)
				{
					// modify where clause to exclude deleted records
					if (cacheWhereClause == null)
						sql += " where Deleted=" + DBManager.DbParamChar + "deleted";
					else
						sql = "SELECT * FROM (SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC +
							" where Deleted=" + DBManager.DbParamChar + "deleted) " + DBManager.IQC + TableName + DBManager.IQC + " " + cacheWhereClause;
					var parameter = command.CreateParameter();
					parameter.ParameterName = "deleted";
					parameter.DbType = DbType.Boolean;
					parameter.Value = false;

					// Lets the active helper adjust the parameter to its provider before it is
					// added.
					DBManager.dbHelper.PrepareParameter(ref parameter);

					command.Parameters.Add(parameter);
				}

				// A null or empty parameter list adds nothing. The SQL must then contain no
				// placeholders.
				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);

						command.Parameters.Add(parameter);
					}
				}

				command.CommandText = sql;
				List<UserDetail> resultList = new List<UserDetail>();
				using (var reader = command.ExecuteReader())
				{
					// HasRows is rechecked on every pass, but Read alone ends the loop. An empty
					// result gives an empty list, never null.
					while (reader.HasRows && reader.Read())
						resultList.Add(MapFromReader(reader));
				}

				return resultList;
			}
		}

		/// <summary>
		/// Select all UserDetail based on the sql where clause and the DbParameters provided
		/// </summary>
		/// <param name="sqlWhere">Complete where clause</param>
		/// <param name="dbParams">DbParameters for the where clause</param>
		/// <returns>List of UserDetail</returns>
		public static List<UserDetail> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
		}

		/// <summary>
		/// Select all UserDetail based on the sql where clause and the DbParameters provided
		/// </summary>
		/// <param name="sqlWhere">Complete where clause
		///	Note: Depending on the dbhelper the where and the order by clauses must be in the right order
		///		SqlHelper needs the order by to be last, while the rest prefer the limit/offset to be the last ones
		///</param>
		/// <param name="dbParams">DbParameters for the where clause</param>
		/// <param name="limit">Limit the number of records selected, 0 to not limit</param>
		/// <param name="offset">Remove the number of records selected, 0 to not offset</param>
		/// <returns>List of UserDetail</returns>
		public static List<UserDetail> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
		{
			// The caller's clause is normalised by the helper before it is appended, so the caller
			// may pass it in a provider-neutral form.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT " + SelectProperties +
				" FROM " + DBManager.IQC + TableName + DBManager.IQC +
				" " + sqlWhere;

			// A limit and offset of 0 mean no slicing. The helper decides where the clause goes,
			// which is why the order of where and order by inside sqlWhere matters.
			sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);

						command.Parameters.Add(parameter);
					}
				}

				List<UserDetail> resultList = new List<UserDetail>();
				using (var reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						resultList.Add(MapFromReader(reader));
				}

				return resultList;
			}
		}

		/// <summary>
		/// Selects any sql and uses it as where clause
		/// </summary>
		/// <param name="sql">Complete sql</param>
		/// <param name="dbParams">Parameters included in the provided sql</param>
		/// <returns>List of UserDetail</returns>
		public static List<UserDetail> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
		{
			return SlicedSelectAllCustom(sql, dbParams, 0, 0);
		}

		/// <summary>
		/// Selects any sql and uses it as where clause
		/// </summary>
		/// <param name="sql">Complete sql
		///	Note: Depending on the dbhelper the where and the order by clauses must be in the right order
		///		SqlHelper needs the order by to be last, while the rest prefer the limit/offset to be the last ones
		///</param>
		/// <param name="dbParams">Parameters included in the provided sql</param>
		/// <param name="limit">Limit the number of records selected, 0 to not limit</param>
		/// <param name="offset">Remove the number of records selected, 0 to not offset</param>
		/// <returns>List of UserDetail</returns>
		public static List<UserDetail> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
		{
			string sqlClause = sql;
			// The whole statement supplied by the caller is passed through the same where-clause
			// preparation and paging. Its select list must therefore produce columns in the order
			// MapFromReader expects.
			sqlClause = DBManager.dbHelper.PrepareWhereClause(sqlClause);

			sqlClause = DBManager.dbHelper.AddOffsetLimitClauses(sqlClause, limit, offset);

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sqlClause;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);

						command.Parameters.Add(parameter);
					}
				}

				List<UserDetail> resultList = new List<UserDetail>();
				using (var reader = command.ExecuteReader())
				{
					while (reader.HasRows && reader.Read())
						resultList.Add(MapFromReader(reader));
				}

				return resultList;
			}
		}

		/// <summary>
		/// Returns the first or default UserDetail based on the provided parameters
		/// </summary>
		public static UserDetail SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// Asks for one row at offset 0. Without an order by in sqlWhere, which row counts as
			// first is up to the database.
			var list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
			if (list != null && list.Count > 0)
				return list[0];

			return null;
		}

		/// <summary>
		/// Returns the count of all UserDetail based on the provided parameters
		/// </summary>
		public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
		{
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC +
				" " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);

						command.Parameters.Add(parameter);

					}
				}

				// Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
				// such as Int64. A count above Int32.MaxValue would throw.
				int count = Convert.ToInt32(command.ExecuteScalar());

				return count;
			}
		}

		/// <summary>
		/// Deletes the specified object.
		/// </summary>
		/// <param name="objUserDetail">The object.</param>
		/// <returns>Rows affected</returns>
		public static int Delete(UserDetail objUserDetail)
		{
			// Deletes the row physically by Id. It does not set the Deleted flag.
			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				var parameter = command.CreateParameter();
				parameter.DbType = DbType.Int32;
				parameter.ParameterName = "par_Id";
				parameter.Value = objUserDetail.Id;
				command.Parameters.Add(parameter);

				return command.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Deletes any record using the custom where clause and DbParameters provided
		/// </summary>
		/// <returns>Rows affected</returns>
		public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
		{
			// With an empty where clause, every row in the table is deleted.
			sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

			string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC +
				" " + sqlWhere;

			using (FentevoCommand command = DBManager.dbHelper.CreateCommand())
			{
				command.CommandText = sql;

				if (dbParams != null && dbParams.Count > 0)
				{
					foreach (var param in dbParams)
					{
						DbParameter parameter = command.CreateParameter();
						parameter.ParameterName = param.Name;
						parameter.DbType = param.ParamType;
						parameter.Value = param.Value;

						DBManager.dbHelper.PrepareParameter(ref parameter);

						command.Parameters.Add(parameter);
					}
				}

				// ExecuteNonQuery already returns an int, so the conversion leaves the value
				// unchanged.
				int rows = Convert.ToInt32(command.ExecuteNonQuery());

				return rows;
			}
		}

		/// <summary>
		/// Fills the UserDetail from provided reader
		/// </summary>
		public static UserDetail MapFromReader(DbDataReader dbReader)
		{
			UserDetail objUserDetail = new UserDetail();

			// Columns are read by position. SelectProperties must list Id, Deleted, UserId,
			// VATNumber, EMSONumber, SocialSecurityNumber, PermanentResidence, TemporaryResidence
			// and Weight in exactly this order.
			if (!dbReader.IsDBNull(0))
				objUserDetail.Id = dbReader.GetInt32(0);

			if (!dbReader.IsDBNull(1))
				objUserDetail.Deleted = Convert.ToBoolean(dbReader.GetValue(1));

			if (!dbReader.IsDBNull(2))
				objUserDetail.UserId = dbReader.GetInt32(2);

			if (!dbReader.IsDBNull(3))
			{
				// When encrypted reads are off, a stored value comes back as null, not as
				// ciphertext. If such an object is later passed to Update, AddParameters writes
				// DBNull for this column.
				if (!DBManager.ReadEncryptedProperties)
				{
					objUserDetail.VATNumber = null;
				}
				else
				{
					// The column holds AES ciphertext of the UTF-8 bytes. It is decrypted with the
					// same DatabaseEncryptionKey used in AddParameters, so a different key fails
					// here or returns wrong text.
					var jDA = Utils.Crypto.JDecryptAES((Byte[])dbReader[3], DBManager.DatabaseEncryptionKey);
				var values = System.Text.Encoding.UTF8.GetString(jDA);
					objUserDetail.VATNumber = Convert.ToString(values);
				}
			}

			if (!dbReader.IsDBNull(4))
			{
				if (!DBManager.ReadEncryptedProperties)
				{
					objUserDetail.EMSONumber = null;
				}
				else
				{
					var jDA = Utils.Crypto.JDecryptAES((Byte[])dbReader[4], DBManager.DatabaseEncryptionKey);
				var values = System.Text.Encoding.UTF8.GetString(jDA);
					objUserDetail.EMSONumber = Convert.ToString(values);
				}
			}

			if (!dbReader.IsDBNull(5))
			{
				if (!DBManager.ReadEncryptedProperties)
				{
					objUserDetail.SocialSecurityNumber = null;
				}
				else
				{
					var jDA = Utils.Crypto.JDecryptAES((Byte[])dbReader[5], DBManager.DatabaseEncryptionKey);
				var values = System.Text.Encoding.UTF8.GetString(jDA);
					objUserDetail.SocialSecurityNumber = Convert.ToString(values);
				}
			}

			if (!dbReader.IsDBNull(6))
			{
				if (!DBManager.ReadEncryptedProperties)
				{
					objUserDetail.PermanentResidence = null;
				}
				else
				{
					var jDA = Utils.Crypto.JDecryptAES((Byte[])dbReader[6], DBManager.DatabaseEncryptionKey);
				var values = System.Text.Encoding.UTF8.GetString(jDA);
					objUserDetail.PermanentResidence = Convert.ToString(values);
				}
			}

			if (!dbReader.IsDBNull(7))
			{
				if (!DBManager.ReadEncryptedProperties)
				{
					objUserDetail.TemporaryResidence = null;
				}
				else
				{
					var jDA = Utils.Crypto.JDecryptAES((Byte[])dbReader[7], DBManager.DatabaseEncryptionKey);
				var values = System.Text.Encoding.UTF8.GetString(jDA);
					objUserDetail.TemporaryResidence = Convert.ToString(values);
				}
			}

			if (!dbReader.IsDBNull(8))
			{
				if (!DBManager.ReadEncryptedProperties)
				{
					// When encrypted reads are off, Weight is reported as 0. That value is
					// indistinguishable from a real weight of 0, and saving the object stores an
					// encrypted 0.
					objUserDetail.Weight = 0;
				}
				else
				{
					// Weight is stored as encrypted bytes of a decimal, the inverse of
					// DecimalToByteArray followed by JEncryptAES.
					objUserDetail.Weight = Utils.Crypto.JDecryptAESDecimal((Byte[])dbReader[8], DBManager.DatabaseEncryptionKey);
				}
			}

			return objUserDetail;
		}

		/// <summary>
		/// Adds the parameters for the insert and update sql statements
		/// </summary>
		public static void AddParameters(FentevoCommand command, UserDetail objUserDetail)
		{
			// Parameter names must match the placeholders in InsertProperties and
			// UpdateProperties. Insert and Update both rely on this single method.
			var parameter = command.CreateParameter();
			parameter.ParameterName = "p1_Deleted";
			// DbBoolType comes from DBManager, so the boolean mapping follows the configured
			// provider.
			parameter.DbType = DBManager.DbBoolType;
			parameter.Value = objUserDetail.Deleted;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p2_UserId";
			parameter.DbType = DbType.Int32;
			parameter.Value = objUserDetail.UserId;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p3_VATNumber";
			parameter.DbType = DbType.Binary;
			// A null string and an empty string are both stored as NULL, so an empty value reads
			// back as null. Any other value is UTF-8 encoded and then encrypted.
			if (!System.String.IsNullOrEmpty(objUserDetail.VATNumber))
			{
				var bytearray = Utils.Crypto.JEncryptAES(System.Text.Encoding.UTF8.GetBytes(objUserDetail.VATNumber), DBManager.DatabaseEncryptionKey);
				parameter.Value = bytearray;
			}
			else
				parameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p4_EMSONumber";
			parameter.DbType = DbType.Binary;
			if (!System.String.IsNullOrEmpty(objUserDetail.EMSONumber))
			{
				var bytearray = Utils.Crypto.JEncryptAES(System.Text.Encoding.UTF8.GetBytes(objUserDetail.EMSONumber), DBManager.DatabaseEncryptionKey);
				parameter.Value = bytearray;
			}
			else
				parameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p5_SocialSecurityNumber";
			parameter.DbType = DbType.Binary;
			if (!System.String.IsNullOrEmpty(objUserDetail.SocialSecurityNumber))
			{
				var bytearray = Utils.Crypto.JEncryptAES(System.Text.Encoding.UTF8.GetBytes(objUserDetail.SocialSecurityNumber), DBManager.DatabaseEncryptionKey);
				parameter.Value = bytearray;
			}
			else
				parameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p6_PermanentResidence";
			parameter.DbType = DbType.Binary;
			if (!System.String.IsNullOrEmpty(objUserDetail.PermanentResidence))
			{
				var bytearray = Utils.Crypto.JEncryptAES(System.Text.Encoding.UTF8.GetBytes(objUserDetail.PermanentResidence), DBManager.DatabaseEncryptionKey);
				parameter.Value = bytearray;
			}
			else
				parameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p7_TemporaryResidence";
			parameter.DbType = DbType.Binary;
			if (!System.String.IsNullOrEmpty(objUserDetail.TemporaryResidence))
			{
				var bytearray = Utils.Crypto.JEncryptAES(System.Text.Encoding.UTF8.GetBytes(objUserDetail.TemporaryResidence), DBManager.DatabaseEncryptionKey);
				parameter.Value = bytearray;
			}
			else
				parameter.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);

			parameter = command.CreateParameter();
			parameter.ParameterName = "p8_Weight";
			parameter.DbType = DbType.Binary;
			// Unlike the string fields, Weight is always encrypted and never stored as NULL. A
			// weight of 0 is still written as ciphertext.
			var bytearray1 = Utils.JUtils.DecimalToByteArray(objUserDetail.Weight);
			var bytearray2 = Utils.Crypto.JEncryptAES(bytearray1, DBManager.DatabaseEncryptionKey);
			parameter.Value = bytearray2;
			DBManager.dbHelper.PrepareParameter(ref parameter);
			command.Parameters.Add(parameter);
		}

	}
}
