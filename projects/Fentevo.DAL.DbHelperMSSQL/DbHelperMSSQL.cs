/*
 * SQL Server dialect for the data layer: it supplies the parameter prefix, identifier quoting,
 * date, bool and isolation settings, paging clauses and T-SQL expression builders, and it
 * reconciles the live database with the model metadata. CheckSchema enables snapshot isolation,
 * caches the table, column and index schema snapshots, then walks the ordered model tables through
 * CheckTableDefinition. That method logs type and length mismatches, adds missing columns and
 * indexes, and creates missing tables. CheckColumn and CheckIndex read the same cached snapshots,
 * so CheckSchema has to run before them.
 */
using Microsoft.Data.SqlClient;
using System.Data;
using Fentevo.DAL.DbHelper;
using Fentevo.FentevoLib.Logger;
using System.Data.Common;
using Fentevo.DomainMapper.ModelData;
using Fentevo.DomainMapper;

namespace Fentevo.DAL.DbHelper
{
	public class DbHelperMSSQL : DbHelperBase<SqlConnection>, IDbHelper
	{
		readonly IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(DbHelperMSSQL), "");
		public char GetDbParamChar()
		{
			return '@';
		}

		public char GetIdentifierQuoteCharacter()
		{
			return '"';
		}

		public DbType GetDbDateType()
		{
			return DbType.DateTime2;
		}

		public DbType GetDbBoolType()
		{
			return DbType.Boolean;
		}

		public override IsolationLevel GetDbIsolationLevel()
		{
			// Snapshot isolation is accepted by SQL Server only after ALLOW_SNAPSHOT_ISOLATION is
			// on, which CheckSchema sets.
			return IsolationLevel.Snapshot;
		}

		public override string GetLastInsertIdCommand()
		{
			// Returned as a bare expression, not a full SELECT statement.
			return "SCOPE_IDENTITY()";
		}

		/// <summary>
		/// Example: limit 10, offset 20 appends " OFFSET 20 ROWS FETCH NEXT 10 ROWS ONLY"; limit 0,
		/// offset 5 appends " OFFSET 5 ROWS"; both zero leaves sql unchanged. SQL Server accepts
		/// OFFSET only after an ORDER BY, so sql should already end with one.
		/// </summary>
		public string AddOffsetLimitClauses(string sql, int limit, int offset)
		{
			// OFFSET is also written when only limit is set, because T-SQL allows FETCH NEXT only
			// after an OFFSET clause.
			if (offset > 0 || limit > 0)
				sql += " OFFSET " + offset + " ROWS";
			if (limit > 0)
				sql += " FETCH NEXT " + limit + " ROWS ONLY";

			return sql;
		}

		public string PrepareWhereClause(string sql)
		{
			sql = sql.Replace("=:", "=@");
			sql = sql.Replace("= :", "= @");
			sql = sql.Replace("<=:", "<=@");
			sql = sql.Replace("<= :", "<= @");
			sql = sql.Replace(">=:", ">=@");
			sql = sql.Replace(">= :", ">= @");
			sql = sql.Replace(">:", ">@");
			sql = sql.Replace("> :", "> @");
            sql = sql.Replace("< :", "< @");
            return sql.Replace("<:", "<@");
		}

		/// <summary>
		/// A non-zero third argument makes ROUND truncate instead of round, so 2.7 gives 2 and -2.7
		/// gives -2.
		/// </summary>
		public string CreateTruncate(string number)
		{
			return "ROUND(" + number + ", 0, 1)";
		}

		public string CreateDate(string year, string month, string day)
		{
			return "DATEFROMPARTS(" + year + ", " + month + ", " + day + ")";
		}

		public string CreateYear(string date)
		{
			return "YEAR(" + date + ")";
		}

		public string CreateMonth(string date)
		{
			return "MONTH(" + date + ")";
		}

		public string CreateDay(string date)
		{
			return "DAY(" + date + ")";
		}

		/// <summary>
		/// No values yields an empty string and one value is returned unwrapped, because CONCAT
		/// needs at least two arguments.
		/// </summary>
		public string CreateConcat(params string[] values)
		{
			if (values.Length == 0)
				return String.Empty;
			else if (values.Length == 1)
				return values[0];
			else
				return "CONCAT(" + String.Join(", ", values) + ")";
		}

		/// <summary>
		/// FOR XML PATH('') joins the matching values as ", a, b, c", and STUFF(..., 1, 2, '')
		/// removes the first two characters, giving "a, b, c". externalIdentification is inserted
		/// verbatim so that it can refer to a column of the outer query.
		/// </summary>
		public string CreateStringAggregation(string aggregationTableName, string aggregationColumnName, string identificationColumnName, string externalIdentification)
		{
			return String.Join("\n",
			[
				" STUFF(",
				"  (",
				"    SELECT ', ' + CONVERT(NVARCHAR, wtp_agg_tmp." + aggregationColumnName + ", 22)",
				"    FROM " + aggregationTableName + " wtp_agg_tmp",
				"    WHERE wtp_agg_tmp." + identificationColumnName + " = " + externalIdentification,
				"    FOR XML PATH('')",
				"  ), 1, 2, ''",
				")"
			]);
		}

		/// <summary>
		/// Returns false when the property is null or not an integer. Otherwise "12" passes and
		/// "10" fails.
		/// </summary>
		public bool CheckVersion()
		{
			using (FentevoCommand command = this.CreateCommand())
			{
				command.CommandText = "SELECT SERVERPROPERTY('ProductMajorVersion')";
				var result = command.ExecuteScalar();
				if (!int.TryParse(result?.ToString(), out var majorVersion))
					return false;
				return majorVersion >= 11;
			}
		}

		public void CheckSchema()
		{
			// enable snapshot isolation
			using (FentevoConnection connection = this.GetConnection())
			{
				DbConnection dbConnection = connection.Connection;
				using (FentevoCommand command = this.CreateCommand())
				{
					// The database name is wrapped in double quotes, the same character
					// GetIdentifierQuoteCharacter returns.
					command.CommandText = "ALTER DATABASE \"" + dbConnection.Database + "\" SET ALLOW_SNAPSHOT_ISOLATION ON";
					command.ExecuteNonQuery();
				}

				// The snapshots are taken once. Columns, indexes or tables added later in this run
				// are not reflected in them. The invariant culture keeps DataTable.Select
				// comparisons independent of the machine locale.
				tablesShemaInfo = dbConnection.GetSchema("Tables");
				tablesShemaInfo.Locale = System.Globalization.CultureInfo.InvariantCulture;
				columnsShemaInfo = dbConnection.GetSchema("Columns");
				columnsShemaInfo.Locale = System.Globalization.CultureInfo.InvariantCulture;
				indexesShemaInfo = dbConnection.GetSchema("Indexes");
				indexesShemaInfo.Locale = System.Globalization.CultureInfo.InvariantCulture;
			}

			List<DbObjectData> tables = GetOrderedTables();

			foreach (var table in tables)
			{
				CheckTableDefinition(table);
			}
		}

		public bool CheckColumn(string table, string column)
		{
            // Table and column names are placed inside the filter quotes unescaped. The result
            // reflects the snapshot from CheckSchema, not the current database.
            DataRow[] colInfo = columnsShemaInfo.Select("TABLE_NAME = '" + table + "' AND COLUMN_NAME = '" + column + "'");

			return colInfo.Length > 0;
        }

		public bool CheckIndex(string table, string index)
		{
            DataRow[] colInfo = indexesShemaInfo.Select("TABLE_NAME = '" + table + "' AND INDEX_NAME = '" + index + "'");

			return colInfo.Length > 0;
        }

        /// <summary>
        /// When the table exists, existing columns are only compared and logged, never altered.
        /// Missing columns and indexes are added. When the table does not exist, it is created from
        /// MakeSQLCreateTable.
        /// </summary>
        private void CheckTableDefinition(DbObjectData table)
		{
            string filter = "TABLE_NAME = '" + table.GetTableName() + "'";
			DataRow[] info = tablesShemaInfo.Select(filter);
			if (info.Length > 0)
			{
				Console.WriteLine("Check table structure: " + table.GetTableName());
				if (table.hasPrimaryKey)
				{
					var ky = table.GetPrimaryKey();
					string filterCol = filter + " and COLUMN_NAME = '" + ky.Column + "'";
					DataRow[] colInfo = columnsShemaInfo.Select(filterCol);
					if (colInfo.Length > 0)
					{
						// Only IS_NULLABLE text equal to TRUE, in any case, counts as nullable.
						// Other text, such as YES, is not flagged.
						if (colInfo[0]["IS_NULLABLE"].ToString().ToUpper() == "TRUE")
						{
							log.LogMessage(Message.DbHelperMSSQL_Table_NoPkColumn, "Primary key is nullable, table: " + table.GetTableName());
						}
					}
					else
					{
						log.LogMessage(Message.DbHelperMSSQL_Table_NoPkColumn, "Missing primary key, table: " + table.GetTableName());
					}
				}

				foreach (PropertyData prop in table.GetProperties().Values)
				{
					string filterCol = filter + " and COLUMN_NAME = '" + prop.Column + "'";
					DataRow[] colInfo = columnsShemaInfo.Select(filterCol);
					if (colInfo.Length > 0)
					{
						string dbType = colInfo[0]["DATA_TYPE"].ToString().ToUpper().Trim();
						bool typeOk = false;
						// An exact match is tried first. The switch then accepts the listed
						// aliases, for example model INTEGER with db INT, or model BOOLEAN with db
						// INT. A model type that is not in the switch, such as DECIMAL, needs an
						// exact match.
						if (dbType == prop.SqlType.ToUpper())
							typeOk = true;
						else
						{
							switch (prop.SqlType.ToUpper())
							{
								case "INTEGER":
									if (dbType == "INT" || dbType == "INTEGER")
										typeOk = true;
									break;
								case "BIGINT":
									if (dbType == "BIGINT")
										typeOk = true;
									break;
								case "UNSIGNED BIG INT":
									if (dbType == "UNSIGNED BIG INT")
										typeOk = true;
									break;
								case "BOOLEAN":
									if (dbType == "BOOL" || dbType == "BOOLEAN" || dbType == "INT" || dbType == "INTEGER")
										typeOk = true;
									break;
								case "NVARCHAR":
									if (dbType == "NVARCHAR" || dbType == "NTEXT" || dbType == "VARCHAR" || dbType == "TEXT")
										typeOk = true;
									break;
								case "TEXT":
									if (dbType == "TEXT")
										typeOk = true;
									break;
								case "DATETIME":
									if (dbType == "DATETIME")
										typeOk = true;
									break;
								case "NUMERIC":
									if (dbType == "NUMERIC")
										typeOk = true;
									break;
								case "REAL":
									if (dbType == "REAL")
										typeOk = true;
									break;
							}
						}

						if (!typeOk)
							log.LogMessage(Message.DbHelperMSSQL_Table_Definition_Not_Match, table.GetTableName() + " Column type doesn't match: " + prop.Column + " db type: " + dbType + " model type: " + prop.SqlType.ToUpper());
						// Length and precision are checked only after the type matched. The
						// DECIMAL branch is therefore reached only when the database type is
						// exactly DECIMAL. An NVARCHAR model column stored as NTEXT is still
						// compared on CHARACTER_MAXIMUM_LENGTH.
						if (typeOk)
						{
							switch (prop.SqlType.ToUpper())
							{
								case "NVARCHAR":
									int colLen = Convert.ToInt32(colInfo[0]["CHARACTER_MAXIMUM_LENGTH"]);
									if (colLen != prop.Length)
										log.LogMessage(Message.DbHelperMSSQL_Column_Definition_Not_Match, table.GetTableName() + " Column length doesn't match: " + prop.Column + " db: " + colInfo[0]["CHARACTER_MAXIMUM_LENGTH"].ToString() + " model len: " + prop.Length.ToString());
									break;
								case "DECIMAL":
									int prec = Convert.ToInt32(colInfo[0]["NUMERIC_PRECISION"]);
									int scale = Convert.ToInt32(colInfo[0]["NUMERIC_SCALE"]);
									if (prec != prop.Precision || scale != prop.Scale)
                                        log.LogMessage(Message.DbHelperMSSQL_Column_Definition_Not_Match, table.GetTableName() + " Column precision/scale doesn't match: " + prop.Column + " db: (" + prec.ToString() + ", " + scale.ToString() + ") model: (" + prop.Precision.ToString() + ", " + prop.Scale.ToString() + ")");
									break;
							}
						}
					}
					else
					{
                        log.LogMessage(Message.DbHelperMSSQL_Table_Missing_Column, table.GetTableName() + " Column doesn't exist, adding: " + prop.Column);
						// The column is added from the model definition after the missing-column
						// message is logged. The extended timeout is applied to this DDL command.
						string sql = "ALTER TABLE " + Mapper.GetFullTableName(table, "") + " ADD ";
                        sql += Mapper.GetPropertyCreate(prop);
						using (FentevoCommand command = this.CreateCommand())
						{
							command.CommandText = sql;
							command.CommandTimeout = extendedDatabaseTimeout;
							command.ExecuteNonQuery();
						}
					}
				}

				// Indexes are matched by name only, so an existing index with different columns is
				// not detected.
				foreach (var index in table.Indexes)
				{
					string filterIdx = filter + " and INDEX_NAME = '" + index.Name + "'";
					DataRow[] idxInfo = indexesShemaInfo.Select(filterIdx);
					if (idxInfo.Length == 0)
					{
                        log.LogMessage(Message.DbHelperMSSQL_Table_Missing_Column, "Missing index " + index.Name + ", create...");
						using (FentevoCommand command = this.CreateCommand())
						{
							command.CommandText = Mapper.MakeSQLCreateIndex(table, "", index);
							command.CommandTimeout = extendedDatabaseTimeout;
							command.ExecuteNonQuery();
						}
					}
				}
			}
			else
			{
				log.LogMessage(Message.DbHelperMSSQL_Table_Missing_Column, "Create table: " + table.GetTableName());
				// Each returned statement runs as a separate command. An empty list executes
				// nothing, but the creation message has already been logged.
				List<string> sqlCh = Mapper.MakeSQLCreateTable(table, "");
				if (sqlCh.Count > 0)
				{
					foreach(string sql in sqlCh)
					{
						using (FentevoCommand command = this.CreateCommand())
						{
							command.CommandText = sql;
							command.CommandTimeout = extendedDatabaseTimeout;
							command.ExecuteNonQuery();
						}
					}
				}
			}
		}
	}
}
