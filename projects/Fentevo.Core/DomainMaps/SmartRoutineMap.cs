/*
 * Reads and writes SmartRoutine rows by building SQL text from five static strings that SetSQLs
 * fills in, then running it through commands created by DBManager.dbHelper. Every statement wraps
 * the table name in DBManager.IQC and sends values as parameters. Insert and Update bind the
 * entity's fields through AddParameters, the Id-based calls bind par_Id, and the filter-based
 * calls copy the caller's DbMapParameter list. Every read turns rows into objects with
 * MapFromReader, which reads columns by position, so SelectProperties and any custom query must
 * return Id, Deleted, Name and Position in that order. The strings are static and shared by all
 * callers, so SetSQLs has to run before any other method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;
using Fentevo.DAL;
using Fentevo.DomainMapper;
using Fentevo.Domain.Shared;
using Fentevo.FentevoLibEX;

namespace Fentevo.DomainMaps {
    public class SmartRoutineMap {
        /// <summary>
        /// Appended right after the closing quote of the table name, so it must bring its own
        /// leading space, column list and value placeholders named as AddParameters binds them
        /// (p1_Deleted, p2_Name, p3_Position).
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list used by every SELECT here; its order must match the ordinals MapFromReader
        /// reads, and SelectPropertiesWithAlias depends on the columns being separated by exactly a
        /// comma and a space.
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Placed between " SET " and PrimaryKeyWhereClause with nothing in between, so it holds
        /// the assignments and refers to the same placeholder names AddParameters binds.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Used by Update, Select and Delete and appended with no space before it; it must pick the
        /// row by the par_Id parameter those three methods bind.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Bare table name without quote characters, since every statement wraps it in
        /// DBManager.IQC on each side.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Overwrites all five shared strings; being static, they hold for every caller until the
        /// next call, and before the first call each statement would be built from empty text.
        /// </summary>
        public static void SetSQLs( string insert, string select, string update, string primaryKeyWhereClause, string tableName ) {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Prefixes each column with the alias, e.g. alias "r" and "Id, Deleted, Name, Position"
        /// give "r.Id, r.Deleted, r.Name, r.Position". Only ", " counts as a separator, so
        /// "Id,Name" would become "r.Id,Name".
        /// </summary>
        public static string SelectPropertiesWithAlias( string alias ) {
            string sql = alias+"."+SelectProperties.Replace( ", ", ", " + alias + "." );
            return sql;
        }

        /// <summary>
        /// Binds the fields through AddParameters, lets dbHelper.ExecuteInsert run the statement
        /// and return the new key, and writes that key onto the passed object as well as returning
        /// it.
        /// </summary>
        public static Int32 Insert( SmartRoutine objSmartRoutine ) {
            string sql = @"INSERT INTO " + DBManager.IQC
                                             + TableName
                                             + DBManager.IQC
                                             + InsertProperties;
            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;
                AddParameters( command, objSmartRoutine );
                objSmartRoutine.Id = DBManager.dbHelper.ExecuteInsert( command, typeof( SmartRoutine ) );
            }

            return objSmartRoutine.Id;
        }

        public static Int32 Update( SmartRoutine objSmartRoutine ) {
            string sql = @"UPDATE " + DBManager.IQC
                                      + TableName
                                      + DBManager.IQC
                                      + " SET "
                                      + UpdateProperties
                                      + PrimaryKeyWhereClause;

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;
                // par_Id goes in first, then the three field parameters; PrimaryKeyWhereClause
                // picks the row by par_Id, so the object's Id must already be set, for example by
                // an earlier Insert.
                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objSmartRoutine.Id;
                command.Parameters.Add( param );
                AddParameters( command, objSmartRoutine );
                // Returns the row count ExecuteNonQuery reports, which lets the caller see whether
                // any row was hit.
                return command.ExecuteNonQuery();
            }
        }

        public static SmartRoutine Select( int id ) {
            string sql = @"SELECT " + SelectProperties +
                                      " FROM " + DBManager.IQC
                                               + TableName
                                               + DBManager.IQC
                                               + PrimaryKeyWhereClause;

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = id;
                command.Parameters.Add( param );
                var obj = new SmartRoutine();

                // SingleRow asks the provider for at most one row; when nothing matches, null is
                // returned instead of the object created above.
                using ( DbDataReader reader = command.ExecuteReader( CommandBehavior.SingleRow ) ) {
                    if( reader.HasRows && reader.Read() ) {
                        obj = MapFromReader( reader );
                    }
                    else {
                        return null;
                    }
                }

                return obj;
            }
        }

        public static List<SmartRoutine> SelectAll( bool includeDeleted ) {
            // Passes no extra filter and no extra parameters, so the Deleted check is the only
            // condition that can apply.
            return SelectAll( includeDeleted, null, null );
        }

        /// <summary>
        /// Any cacheWhereClause goes in first, and the Deleted filter is joined to it with "and".
        /// Parameters may be added before CommandText is set, because the command only needs both at
        /// execution.
        /// </summary>
        public static List<SmartRoutine> SelectAll( bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null ) {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if ( cacheWhereClause!= null ) {
                sql += " " + cacheWhereClause;
            }

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                if ( !includeDeleted ) {
                    // The joining word depends on cacheWhereClause, which therefore has to start
                    // with its own WHERE. Example: "where Position > 2" with includeDeleted false
                    // gives "... where Position > 2 and Deleted=" followed by DbParamChar and
                    // "deleted"; a null clause gives "... where Deleted=..." instead.
                    sql += (string.IsNullOrWhiteSpace(cacheWhereClause) ? " where" : " and") + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter deletedParam = command.CreateParameter();
                    deletedParam.ParameterName = "deleted";
                    deletedParam.DbType = DbType.Boolean;
                    deletedParam.Value = false;
                    // PrepareParameter receives the parameter by ref, so the object added next is
                    // whatever it leaves in the variable.
                    DBManager.dbHelper.PrepareParameter( ref deletedParam );
                    command.Parameters.Add( deletedParam );
                }

                // Add custom WHERE parameters
                if( dbParams!=null && dbParams.Count>0 ) {
                    // Each DbMapParameter becomes a provider parameter with the same name, type
                    // and value; the names must match the placeholders the caller wrote into
                    // cacheWhereClause.
                    foreach( DbMapParameter param in dbParams ) {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter( ref parameter );
                        command.Parameters.Add( parameter );
                    }
                }

                // Set only now because sql kept growing while the Deleted condition was decided.
                command.CommandText = sql;

                var retCollection = new List<SmartRoutine>();
                using ( DbDataReader reader = command.ExecuteReader() ) {
                    // Rows are mapped one at a time until Read returns false; no matching rows
                    // gives an empty list, not null.
                    while ( reader.HasRows && reader.Read() ) {
                        retCollection.Add( MapFromReader( reader ) );
                    }
                }

                return retCollection;
            }
        }

        public static List<SmartRoutine> SelectAllWhere( string sqlWhere, List<DbMapParameter> dbParams ) {
            // Forwards limit 0 and offset 0; what those values do to the statement is decided by
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere( sqlWhere, dbParams, 0, 0 );
        }

        public static List<SmartRoutine> SlicedSelectAllWhere( string? sqlWhere, List<DbMapParameter> dbParams, int limit, int offset ) {
            // The filter goes through PrepareWhereClause first and is then joined to the table
            // name with one space; the paging clauses are added afterwards, to the end of the
            // whole statement.
            sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );
            string sql = @"SELECT " + SelectProperties +
                                      " FROM " + DBManager.IQC
                                               + TableName
                                               + DBManager.IQC
                                               +" "+ sqlWhere;
            sql = DBManager.dbHelper.AddOffsetLimitClauses( sql, limit, offset );
            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;

                // Add custom WHERE parameters
                if( dbParams!=null && dbParams.Count>0 ) {
                    // Parameter names must match the placeholders left in the prepared filter
                    // text.
                    foreach( DbMapParameter param in dbParams ) {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter( ref parameter );
                        command.Parameters.Add( parameter );
                    }
                }

                var retCollection = new List<SmartRoutine>();
                using ( DbDataReader reader = command.ExecuteReader() ) {
                    while ( reader.HasRows && reader.Read() ) {
                        retCollection.Add( MapFromReader( reader ) );
                    }
                }

                return retCollection;
            }
        }

        public static List<SmartRoutine> SelectAllCustom( string sql, List<DbMapParameter> dbParams ) {
            return SlicedSelectAllCustom( sql, dbParams, 0, 0 );
        }

        /// <summary>
        /// Unlike SlicedSelectAllWhere, the caller writes the whole statement, which still goes
        /// through PrepareWhereClause and AddOffsetLimitClauses. Rows are mapped by MapFromReader,
        /// so the statement must return Id, Deleted, Name and Position in that order as its first
        /// columns.
        /// </summary>
        public static List<SmartRoutine> SlicedSelectAllCustom( string? sql, List<DbMapParameter> dbParams, int limit, int offset ) {
            // The null-forgiving operator only silences the nullable warning; a null sql is passed
            // on unchanged.
            string sqlWhere = sql!;
            sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );
            sqlWhere = DBManager.dbHelper.AddOffsetLimitClauses( sqlWhere, limit, offset );
            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sqlWhere;

                // Add custom WHERE parameters
                if( dbParams!=null && dbParams.Count>0 ) {
                    foreach( DbMapParameter param in dbParams ) {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter( ref parameter );
                        command.Parameters.Add( parameter );
                    }
                }

                var retCollection = new List<SmartRoutine>();
                using ( DbDataReader reader = command.ExecuteReader() ) {
                    while ( reader.HasRows && reader.Read() ) {
                        retCollection.Add( MapFromReader( reader ) );
                    }
                }

                return retCollection;
            }
        }

        public static SmartRoutine? SelectOneWhere( string sqlWhere, List<DbMapParameter> dbParams ) {
            // Requests one row at offset 0 and returns it, or null when nothing matches; without
            // ordering in sqlWhere the database decides which matching row comes first.
            List<SmartRoutine> coll = SlicedSelectAllWhere( sqlWhere, dbParams, 1, 0 );
            if (coll!=null && coll.Count>0) {
                return coll[0];
            }
            return null;
        }

        public static Int32 Count( string sqlWhere, List<DbMapParameter> dbParams ) {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );
            string sql = @"SELECT count(*)" +
                        " FROM " + DBManager.IQC
                                 + TableName
                                 + DBManager.IQC
                                 +" "+ sqlWhere;

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;

                // Add custom WHERE parameters
                if( dbParams!=null && dbParams.Count>0 ) {
                    foreach( DbMapParameter param in dbParams ) {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter( ref parameter );
                        command.Parameters.Add( parameter );
                    }
                }

                // Convert.ToInt32 accepts whichever numeric type the provider returns for
                // count(*), so a 64-bit 12 becomes the Int32 12.
                var count = Convert.ToInt32( command.ExecuteScalar() );
                return count;
            }
        }

        /// <summary>
        /// Removes the row outright by par_Id rather than setting Deleted, and returns the affected
        /// row count.
        /// </summary>
        public static Int32 Delete( SmartRoutine objSmartRoutine ) {
            string sql = @"DELETE FROM " + DBManager.IQC
                                        + TableName
                                        + DBManager.IQC
                                        + PrimaryKeyWhereClause;
            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objSmartRoutine.Id;
                command.Parameters.Add( param );
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every row the prepared filter matches, binding parameters the same way the
        /// select methods do, and returns the number of affected rows.
        /// </summary>
        public static Int32 DeleteAllWhere( string sqlWhere, List<DbMapParameter> dbParams ) {
            sqlWhere = DBManager.dbHelper.PrepareWhereClause( sqlWhere );
            string sql = @"DELETE FROM " + DBManager.IQC
                                         + TableName
                                         + DBManager.IQC
                                         +" "+ sqlWhere;

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;

                // Add custom WHERE parameters
                if( dbParams!=null && dbParams.Count>0 ) {
                    foreach( DbMapParameter param in dbParams ) {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter( ref parameter );
                        command.Parameters.Add( parameter );
                    }
                }

                var count = Convert.ToInt32( command.ExecuteNonQuery() );
                return count;
            }
        }

        /// <summary>
        /// Reads by position: 0 Id, 1 Deleted, 2 Name, 3 Position. A NULL column leaves that
        /// property at the value a new SmartRoutine starts with.
        /// </summary>
        public static SmartRoutine MapFromReader( DbDataReader dbReader ) {
            var objSmartRoutine = new SmartRoutine();

            if ( !dbReader.IsDBNull( 0 ) ) objSmartRoutine.Id = dbReader.GetInt32( 0 );
            // GetValue plus Convert.ToBoolean accepts a boolean column or a numeric one, where 0
            // maps to false and 1 to true.
            if ( !dbReader.IsDBNull( 1 ) ) objSmartRoutine.Deleted = Convert.ToBoolean( dbReader.GetValue( 1 ) );
            if ( !dbReader.IsDBNull( 2 ) ) objSmartRoutine.Name = dbReader.GetString( 2 );
            if ( !dbReader.IsDBNull( 3 ) ) objSmartRoutine.Position = dbReader.GetInt32( 3 );

            return objSmartRoutine;
        }

        /// <summary>
        /// Binds p1_Deleted, p2_Name and p3_Position, the names InsertProperties and
        /// UpdateProperties must use. Id is not bound here, so Insert sends none and Update adds
        /// par_Id itself.
        /// </summary>
        public static void AddParameters( FentevoCommand command, SmartRoutine objSmartRoutine ) {
            DbParameter param1 = command.CreateParameter();
            param1.ParameterName = "p1_Deleted";
            param1.DbType = DBManager.DbBoolType;
            param1.Value = objSmartRoutine.Deleted;
            // Deleted takes DBManager.DbBoolType rather than a fixed DbType, so its declared type
            // follows DBManager's setting.
            DBManager.dbHelper.PrepareParameter( ref param1 );
            command.Parameters.Add( param1 );

            DbParameter param2_a = command.CreateParameter();
            param2_a.ParameterName = "p2_Name";
            param2_a.DbType = DbType.String;
            // A null Name is bound as DBNull.Value so the column receives SQL NULL.
            if ( objSmartRoutine.Name!=null) {
                param2_a.Value = objSmartRoutine.Name;
            }
            else {
                param2_a.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter( ref param2_a );
            command.Parameters.Add( param2_a );

            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p3_Position";
            param3.DbType = DbType.Int32;
            param3.Value = objSmartRoutine.Position;
            DBManager.dbHelper.PrepareParameter( ref param3 );
            command.Parameters.Add( param3 );

        }
    }
}
