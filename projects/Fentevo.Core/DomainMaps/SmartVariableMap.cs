/*
 * Reads and writes SmartVariable rows through SQL assembled from five static strings set by
 * SetSQLs and run on commands from DBManager.dbHelper. The table name is always wrapped in
 * DBManager.IQC, and values travel as parameters: AddParameters supplies the entity's fields for
 * Insert and Update, the Id-based calls bind par_Id, and the filter-based calls copy the caller's
 * DbMapParameter list. Reads go through MapFromReader, which takes columns by ordinal, so
 * SelectProperties and any custom query must return Id, Deleted, Name, InternalId and IsActive in
 * that order. Because the strings are static and shared, SetSQLs must run before any other call.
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
    public class SmartVariableMap {
        /// <summary>
        /// Glued directly after the quoted table name, so it needs its own leading space plus the
        /// column list and the placeholders p1_Deleted, p2_Name, p3_InternalId and p4_IsActive that
        /// AddParameters binds.
        /// </summary>
        protected static string InsertProperties = string.Empty;
        /// <summary>
        /// Column list for every SELECT in this class; its order fixes what MapFromReader reads at
        /// ordinals 0 to 4, and SelectPropertiesWithAlias splits it only on ", ".
        /// </summary>
        public static string SelectProperties { get; private set; } = string.Empty;
        /// <summary>
        /// Sits between " SET " and PrimaryKeyWhereClause with no separator, and uses the same four
        /// placeholder names as AddParameters.
        /// </summary>
        protected static string UpdateProperties = string.Empty;
        /// <summary>
        /// Appended with no space before it by Update, Select and Delete, each of which binds
        /// par_Id for it to refer to.
        /// </summary>
        protected static string PrimaryKeyWhereClause = string.Empty;
        /// <summary>
        /// Holds the name without quote characters; DBManager.IQC is added on both sides wherever
        /// it is used.
        /// </summary>
        protected static string TableName = string.Empty;

        /// <summary>
        /// Replaces all five static strings together; they are shared by every caller until the
        /// next call, and each statement is built from empty text until the first call.
        /// </summary>
        public static void SetSQLs( string insert, string select, string update, string primaryKeyWhereClause, string tableName ) {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }

        /// <summary>
        /// Example: alias "v" with "Id, Name, IsActive" yields "v.Id, v.Name, v.IsActive". A list
        /// written as "Id,Name" would only get the first column prefixed, because only ", " is
        /// replaced.
        /// </summary>
        public static string SelectPropertiesWithAlias( string alias ) {
            string sql = alias+"."+SelectProperties.Replace( ", ", ", " + alias + "." );
            return sql;
        }

        /// <summary>
        /// The new key comes from dbHelper.ExecuteInsert and is stored on the passed object before
        /// being returned, so the caller's instance is updated in place.
        /// </summary>
        public static Int32 Insert( SmartVariable objSmartVariable ) {
            string sql = @"INSERT INTO " + DBManager.IQC
                                             + TableName
                                             + DBManager.IQC
                                             + InsertProperties;
            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;
                AddParameters( command, objSmartVariable );
                objSmartVariable.Id = DBManager.dbHelper.ExecuteInsert( command, typeof( SmartVariable ) );
            }

            return objSmartVariable.Id;
        }

        public static Int32 Update( SmartVariable objSmartVariable ) {
            string sql = @"UPDATE " + DBManager.IQC
                                      + TableName
                                      + DBManager.IQC
                                      + " SET "
                                      + UpdateProperties
                                      + PrimaryKeyWhereClause;

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;
                // par_Id is added ahead of the four field parameters; the object's Id must already
                // hold the row's key for PrimaryKeyWhereClause to find it.
                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objSmartVariable.Id;
                command.Parameters.Add( param );
                AddParameters( command, objSmartVariable );
                // The return value is the affected row count reported by ExecuteNonQuery.
                return command.ExecuteNonQuery();
            }
        }

        public static SmartVariable Select( int id ) {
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
                var obj = new SmartVariable();

                // At most one row is requested; with no match the method returns null, and the
                // object created above is discarded.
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

        public static List<SmartVariable> SelectAll( bool includeDeleted ) {
            // Calls the full overload without an extra clause or parameters, leaving the Deleted
            // check as the only possible condition.
            return SelectAll( includeDeleted, null, null );
        }

        /// <summary>
        /// cacheWhereClause is appended before the Deleted filter, which is then joined to it with
        /// "and" instead of "where".
        /// </summary>
        public static List<SmartVariable> SelectAll( bool includeDeleted, string cacheWhereClause = null, List<DbMapParameter> dbParams = null ) {
            string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;
            if ( cacheWhereClause!= null ) {
                sql += " " + cacheWhereClause;
            }

            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                if ( !includeDeleted ) {
                    // A blank or null cacheWhereClause makes this the first condition, so it
                    // starts with "where"; otherwise cacheWhereClause must already contain its own
                    // WHERE and this is joined with "and". Example: null and includeDeleted false
                    // give "SELECT ... FROM <table> where Deleted=" followed by DbParamChar and
                    // "deleted".
                    sql += ( string.IsNullOrWhiteSpace( cacheWhereClause ) ? " where" : " and" ) + " Deleted=" + DBManager.DbParamChar + "deleted";
                    DbParameter deletedParam = command.CreateParameter();
                    deletedParam.ParameterName = "deleted";
                    deletedParam.DbType = DbType.Boolean;
                    deletedParam.Value = false;
                    // PrepareParameter takes the variable by ref, and the parameter it leaves
                    // there is the one added.
                    DBManager.dbHelper.PrepareParameter( ref deletedParam );
                    command.Parameters.Add( deletedParam );
                }

                // Add custom WHERE parameters
                if( dbParams!=null && dbParams.Count>0 ) {
                    // Every DbMapParameter is copied into a new provider parameter with the same
                    // name, type and value; those names must appear as placeholders in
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

                // Assigned last because the Deleted condition may still have been appended to sql
                // above.
                command.CommandText = sql;

                var retCollection = new List<SmartVariable>();
                using ( DbDataReader reader = command.ExecuteReader() ) {
                    // Each row is mapped as it is read; an empty result produces an empty list
                    // rather than null.
                    while ( reader.HasRows && reader.Read() ) {
                        retCollection.Add( MapFromReader( reader ) );
                    }
                }

                return retCollection;
            }
        }

        public static List<SmartVariable> SelectAllWhere( string sqlWhere, List<DbMapParameter> dbParams ) {
            // Uses limit 0 and offset 0; their effect on the statement is up to
            // AddOffsetLimitClauses.
            return SlicedSelectAllWhere( sqlWhere, dbParams, 0, 0 );
        }

        public static List<SmartVariable> SlicedSelectAllWhere( string? sqlWhere, List<DbMapParameter> dbParams, int limit, int offset ) {
            // Order of assembly: the filter is prepared, placed after the table name with one
            // space, and the paging clauses are then added to the end of the complete statement.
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
                    // Names copied here must match the placeholders in the prepared filter.
                    foreach( DbMapParameter param in dbParams ) {
                        DbParameter parameter = command.CreateParameter();
                        parameter.ParameterName = param.Name;
                        parameter.DbType = param.ParamType;
                        parameter.Value = param.Value;
                        DBManager.dbHelper.PrepareParameter( ref parameter );
                        command.Parameters.Add( parameter );
                    }
                }

                var retCollection = new List<SmartVariable>();
                using ( DbDataReader reader = command.ExecuteReader() ) {
                    while ( reader.HasRows && reader.Read() ) {
                        retCollection.Add( MapFromReader( reader ) );
                    }
                }

                return retCollection;
            }
        }

        public static List<SmartVariable> SelectAllCustom( string sql, List<DbMapParameter> dbParams ) {
            return SlicedSelectAllCustom( sql, dbParams, 0, 0 );
        }

        /// <summary>
        /// The caller supplies the full statement, which is still run through PrepareWhereClause
        /// and AddOffsetLimitClauses. Since MapFromReader reads ordinals 0 to 4, its first five
        /// columns must be Id, Deleted, Name, InternalId and IsActive in that order.
        /// </summary>
        public static List<SmartVariable> SlicedSelectAllCustom( string? sql, List<DbMapParameter> dbParams, int limit, int offset ) {
            // The null-forgiving operator affects only compiler warnings; a null sql is handed on
            // as it is.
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

                var retCollection = new List<SmartVariable>();
                using ( DbDataReader reader = command.ExecuteReader() ) {
                    while ( reader.HasRows && reader.Read() ) {
                        retCollection.Add( MapFromReader( reader ) );
                    }
                }

                return retCollection;
            }
        }

        public static SmartVariable? SelectOneWhere( string sqlWhere, List<DbMapParameter> dbParams ) {
            // Asks for one row starting at offset 0; returns that row or null. Which matching row
            // comes first depends on any ordering written into sqlWhere.
            List<SmartVariable> coll = SlicedSelectAllWhere( sqlWhere, dbParams, 1, 0 );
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

                // count(*) may come back as different numeric types depending on the provider;
                // Convert.ToInt32 turns, say, a 64-bit 5 into 5.
                var count = Convert.ToInt32( command.ExecuteScalar() );
                return count;
            }
        }

        /// <summary>
        /// Deletes the row by par_Id instead of setting the Deleted flag, returning the affected
        /// row count.
        /// </summary>
        public static Int32 Delete( SmartVariable objSmartVariable ) {
            string sql = @"DELETE FROM " + DBManager.IQC
                                        + TableName
                                        + DBManager.IQC
                                        + PrimaryKeyWhereClause;
            using ( FentevoCommand command = DBManager.dbHelper.CreateCommand() ) {
                command.CommandText = sql;

                DbParameter param = command.CreateParameter();
                param.DbType = DbType.Int32;
                param.ParameterName = "par_Id";
                param.Value = objSmartVariable.Id;
                command.Parameters.Add( param );
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Every row matching the prepared filter is removed; parameters are bound as in the select
        /// methods, and the affected row count is returned.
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
        /// Columns are read by ordinal: 0 Id, 1 Deleted, 2 Name, 3 InternalId, 4 IsActive. A NULL
        /// column leaves its property at the value a new SmartVariable starts with.
        /// </summary>
        public static SmartVariable MapFromReader( DbDataReader dbReader ) {
            var objSmartVariable = new SmartVariable();

            if ( !dbReader.IsDBNull( 0 ) ) objSmartVariable.Id = dbReader.GetInt32( 0 );
            // Reading through GetValue and Convert.ToBoolean lets both boolean and numeric columns
            // map, with 0 as false and 1 as true; IsActive below is read the same way.
            if ( !dbReader.IsDBNull( 1 ) ) objSmartVariable.Deleted = Convert.ToBoolean( dbReader.GetValue( 1 ) );
            if ( !dbReader.IsDBNull( 2 ) ) objSmartVariable.Name = dbReader.GetString( 2 );
            if ( !dbReader.IsDBNull( 3 ) ) objSmartVariable.InternalId = dbReader.GetInt32( 3 );
            if ( !dbReader.IsDBNull( 4 ) ) objSmartVariable.IsActive = Convert.ToBoolean( dbReader.GetValue( 4 ) );

            return objSmartVariable;
        }

        /// <summary>
        /// Binds p1_Deleted, p2_Name, p3_InternalId and p4_IsActive, the names InsertProperties and
        /// UpdateProperties must use; Id is not among them, so Update binds par_Id separately.
        /// </summary>
        public static void AddParameters( FentevoCommand command, SmartVariable objSmartVariable ) {
            DbParameter param1 = command.CreateParameter();
            param1.ParameterName = "p1_Deleted";
            param1.DbType = DBManager.DbBoolType;
            param1.Value = objSmartVariable.Deleted;
            // Deleted and IsActive use DBManager.DbBoolType, so the declared boolean type comes
            // from DBManager rather than a fixed DbType.
            DBManager.dbHelper.PrepareParameter( ref param1 );
            command.Parameters.Add( param1 );

            DbParameter param2_a = command.CreateParameter();
            param2_a.ParameterName = "p2_Name";
            param2_a.DbType = DbType.String;
            // When Name is null, DBNull.Value is bound so the database stores SQL NULL.
            if ( objSmartVariable.Name!=null) {
                param2_a.Value = objSmartVariable.Name;
            }
            else {
                param2_a.Value = DBNull.Value;
            }

            DBManager.dbHelper.PrepareParameter( ref param2_a );
            command.Parameters.Add( param2_a );

            DbParameter param3 = command.CreateParameter();
            param3.ParameterName = "p3_InternalId";
            param3.DbType = DbType.Int32;
            param3.Value = objSmartVariable.InternalId;
            DBManager.dbHelper.PrepareParameter( ref param3 );
            command.Parameters.Add( param3 );

            DbParameter param4 = command.CreateParameter();
            param4.ParameterName = "p4_IsActive";
            // Same DBManager.DbBoolType as p1_Deleted, so both flags are declared with one type.
            param4.DbType = DBManager.DbBoolType;
            param4.Value = objSmartVariable.IsActive;
            DBManager.dbHelper.PrepareParameter( ref param4 );
            command.Parameters.Add( param4 );

        }
    }
}
