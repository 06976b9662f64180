using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DAL;
using Fentevo.Domain;

namespace Fentevo.DomainMaps
{
   /// <summary>
   /// Mapped on table TraceMessageDetails
   /// </summary>
   public class TraceMessageDetailMap
   {
#region SQL Section

       /// <summary>
       /// These SQL fragments start empty and are only filled by SetSQLs, so SetSQLs must run
       /// before any insert, update, select, count or delete. Until then the statements are built
       /// from empty strings.
       /// </summary>
       protected static string InsertProperties = string.Empty;
       public static string SelectProperties { get; private set; } = string.Empty;
       protected static string UpdateProperties = string.Empty;
       protected static string PrimaryKeyWhereClause = string.Empty;
       protected static string TableName = string.Empty;

       /// <summary>
       /// Each fragment is pasted into the statement as given, with no spacing added. The insert
       /// and primary key fragments follow the quoted table name directly, so they must bring their
       /// own leading space or parenthesis.
       /// </summary>
       public static void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
       {
InsertProperties = insert;
SelectProperties = select;
UpdateProperties = update;
PrimaryKeyWhereClause = primaryKeyWhereClause;
TableName = tableName;
       }

       public static string SelectPropertiesWithAlias(string alias) {
// Only the separator ", " (comma plus one space) is rewritten. For example, SelectProperties "Id,
// OldValue" with alias "d" gives "d.Id, d.OldValue". A list joined by a bare comma would alias
// only its first column.
string sQLWithAlias = alias + "." + SelectProperties.Replace(", ", ", " + alias + ".");
return sQLWithAlias;
}
#endregion

#region CRUD

       /// <summary>
       /// Inserts an object into the database
       /// </summary>
       /// <param name="objTraceMessageDetail"></param>
       /// <returns></returns>
       public static int Insert(TraceMessageDetail objTraceMessageDetail)
       {

           // InsertProperties must carry both the column list and the VALUES part. Its
           // placeholders must match the names AddParameters creates: p1_TraceMessageMasterId
           // through p4_NewValue.
           string sql = "INSERT INTO " + DBManager.IQC + TableName + DBManager.IQC + InsertProperties;

               using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
               {
                   cmd.CommandText = sql;

                   AddParameters(cmd, objTraceMessageDetail);
                   // The key returned by ExecuteInsert is written back onto the passed object, so
                   // the caller's instance holds its new Id after the insert.
                   objTraceMessageDetail.Id = DBManager.dbHelper.ExecuteInsert(cmd, typeof(TraceMessageDetail));
               }

           return objTraceMessageDetail.Id;
       }

       /// <summary>
       /// Updates an object in the database
       /// </summary>
       /// <param name="objTraceMessageDetail"></param>
       /// <returns></returns>
       public static int Update(TraceMessageDetail objTraceMessageDetail)
       {
           // PrimaryKeyWhereClause must refer to par_Id, and UpdateProperties to the p1 to p4
           // names from AddParameters.
           string sql = "UPDATE " + DBManager.IQC + TableName + DBManager.IQC + " SET " + UpdateProperties + PrimaryKeyWhereClause;

           using (FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sql;

               // par_Id is added before the four column parameters. The command therefore holds
               // par_Id, p1, p2, p3, p4 in that order.
               DbParameter par_Id = cmd.CreateParameter();
               par_Id.DbType = DbType.Int32;
               par_Id.ParameterName = "par_Id";
               par_Id.Value = objTraceMessageDetail.Id;
               cmd.Parameters.Add(par_Id);

               AddParameters(cmd, objTraceMessageDetail);

               // The return value is the affected row count, so 0 means no row had this Id.
               return cmd.ExecuteNonQuery();
           }
       }

       /// <summary>
       /// Returns object for a specified primary key
       /// </summary>
       /// <param name="id"></param>
       /// <returns></returns>
       public static TraceMessageDetail Select(int id)
       {
           // The column order in SelectProperties must match the fixed ordinals read in
           // MapFromReader.
           string sql = "SELECT " + SelectProperties + " FROM "+ DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sql;
               DbParameter par_Id = cmd.CreateParameter();
               par_Id.DbType = DbType.Int32;
               par_Id.ParameterName = "par_Id";
               par_Id.Value = id;
               cmd.Parameters.Add(par_Id);

               TraceMessageDetail co = new TraceMessageDetail();

               // SingleRow asks for at most one row, which is enough because the key selects a
               // single record.
               using (DbDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
               {
                 // When no row matches, null is returned and the preallocated object is discarded.
                 if (reader.HasRows && reader.Read()) co = MapFromReader(reader); else return null;
               }

               return co;
           }
       }

       /// <summary>
       /// Returns List of objects of type TraceMessageDetail for SQL caching query in current state.
       /// </summary>
       /// <returns>List of TraceMessageDetail</returns>
       public static List<TraceMessageDetail> SelectAll()
       {
           // Passing nulls leaves out both the clause and the parameters, so every row in the
           // table is read.
           return SelectAll(null, null);
       }

       /// <summary>
       /// Returns List of objects of type TraceMessageDetail for SQL caching query in current state.
       /// </summary>
       /// <param name="cacheWhereClause">SQL parametrized query i.e. performance ET, or with parameter ? ej. where id = ? </param>
       /// <param name="dbParams">List of parameters to be used in SQL query. Null if params are inline in cacheWhereClause.</param>
       /// <returns>List of TraceMessageDetail</returns>
       public static List<TraceMessageDetail> SelectAll(string cacheWhereClause = null, List<DbMapParameter> dbParams = null)
       {
           string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC;

           // The clause is appended verbatim, without the PrepareWhereClause step used by the
           // other queries. It must already be in final SQL form, including the WHERE keyword.
           if (cacheWhereClause != null) sql += " " + cacheWhereClause;

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               if (dbParams != null && dbParams.Count > 0)
               {
                   foreach (DbMapParameter dbPar in dbParams)
                   {
                       DbParameter par = cmd.CreateParameter();
                       par.ParameterName = dbPar.Name;
                       par.DbType = dbPar.ParamType;
                       par.Value = dbPar.Value;
                       DBManager.dbHelper.PrepareParameter(ref par);
                       cmd.Parameters.Add(par);
                   }
               }

               cmd.CommandText = sql;

               List<TraceMessageDetail> list = new List<TraceMessageDetail>();

               using (DbDataReader reader = cmd.ExecuteReader())
               {
                   while (reader.HasRows && reader.Read()) list.Add(MapFromReader(reader));
               }

               return list;
           }
       }

       /// <summary>
       /// Returns List of objects of type TraceMessageDetail for SQL where parameter.
       /// </summary>
       /// <param name="sqlWhere">SQL parametrized query i.e. performance ET, or with parameter ? ej. where id = ? </param>
       /// <param name="dbParams">List of parameters to be used in SQL query. Null if params are inline in cacheWhereClause.</param>
       /// <returns>List of TraceMessageDetail</returns>
       public static List<TraceMessageDetail> SelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
       {
           // Passing 0 for limit and offset means no slicing is wanted, so all matching rows come
           // back.
           return SlicedSelectAllWhere(sqlWhere, dbParams, 0, 0);
       }

       /// <summary>
       /// Returns List of objects of type TraceMessageDetail for SQL limit and offset parameters included in where parameter. Offset and Limit are optional (use 0 if you do not want to use them)
       /// </summary>
       /// <param name="sqlWhere">SQL parametrized query i.e. performance ET, or with parameter ? ej. where id = ? </param>
       /// <param name="dbParams">List of parameters to be used in SQL query. Null if params are inline in cacheWhereClause.</param>
       /// <param name="limit">SQL LIMIT CLAUSE</param>
       /// <param name="offset">SQL OFFSET CLAUSE</param>
       /// <returns>List of TraceMessageDetail</returns>
       public static List<TraceMessageDetail> SlicedSelectAllWhere(string sqlWhere, List<DbMapParameter> dbParams, int limit, int offset)
       {
           // The clause is prepared before it is joined to the SELECT. The offset and limit are
           // added afterwards, so they land at the end of the whole statement.
           sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

           string sql = "SELECT " + SelectProperties + " FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

           // For example, a limit of 10 and an offset of 20 ask for the third page of ten rows.
           // Zero for both means no slicing.
           sql = DBManager.dbHelper.AddOffsetLimitClauses(sql, limit, offset);

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sql;

               if (dbParams != null && dbParams.Count > 0)
               {
                   foreach (DbMapParameter dbPar in dbParams)
                   {
                       DbParameter par = cmd.CreateParameter();
                       par.ParameterName = dbPar.Name;
                       par.DbType = dbPar.ParamType;
                       par.Value = dbPar.Value;
                       DBManager.dbHelper.PrepareParameter(ref par);
                       cmd.Parameters.Add(par);
                   }
               }

               List<TraceMessageDetail> list = new List<TraceMessageDetail>();

               using (DbDataReader reader = cmd.ExecuteReader())
               {
                   while (reader.HasRows && reader.Read()) list.Add(MapFromReader(reader));
               }

               return list;
           }

       }

       /// <summary>
       /// Returns List of objects of type TraceMessageDetail for SQL parametrized query. When column names differ from class properties, or inner join is used.
       /// </summary>
       /// <param name="sql">SQL parametrized query i.e. performance ET, or with parameter ? ej. where id = ? </param>
       /// <param name="dbParams">List of parameters to be used in SQL query. Null if params are inline in cacheWhereClause.</param>
       /// <returns>List of TraceMessageDetail</returns>
       public static List<TraceMessageDetail> SelectAllCustom(string sql, List<DbMapParameter> dbParams)
       {
           return SlicedSelectAllCustom(sql, dbParams, 0, 0);
       }

       /// <summary>
       /// Returns List of objects of type TraceMessageDetail for SQL parametrized query. When column names differ from class properties, or inner join is used.
       /// </summary>
       /// <param name="sql">SQL parametrized query i.e. performance ET, or with parameter ? ej. where id = ? </param>
       /// <param name="dbParams">List of parameters to be used in SQL query. Null if params are inline in cacheWhereClause.</param>
       /// <returns>List of TraceMessageDetail</returns>
       public static List<TraceMessageDetail> SlicedSelectAllCustom(string sql, List<DbMapParameter> dbParams, int limit, int offset)
       {
           // The caller's statement is used whole, not just a where clause. It must select the
           // same five columns in the same order that MapFromReader expects.
           string sqlWhere = sql;

           sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);
           // The offset and limit are appended after the custom statement, so it must not carry
           // its own paging clause.
           sqlWhere = DBManager.dbHelper.AddOffsetLimitClauses(sqlWhere, limit, offset);

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sqlWhere;

               if (dbParams != null && dbParams.Count > 0)
               {
                   foreach (DbMapParameter dbPar in dbParams)
                   {
                       DbParameter par = cmd.CreateParameter();
                       par.ParameterName = dbPar.Name;
                       par.DbType = dbPar.ParamType;
                       par.Value = dbPar.Value;
                       DBManager.dbHelper.PrepareParameter(ref par);
                       cmd.Parameters.Add(par);
                   }
               }

               List<TraceMessageDetail> list = new List<TraceMessageDetail>();

               using (DbDataReader reader = cmd.ExecuteReader())
               {
                   while (reader.HasRows && reader.Read()) list.Add(MapFromReader(reader));
               }

               return list;
           }

       }

       /// <summary>
       /// Returns Object for sqlWhere parameter including the SQL WHERE keyword, i.e. WHERE xx = @0
       /// </summary>
       /// <param name="sqlWhere"></param>
       /// <param name="dbParams"></param>
       /// <returns></returns>
       public static TraceMessageDetail SelectOneWhere(string sqlWhere, List<DbMapParameter> dbParams)
       {
           // A limit of 1 and an offset of 0 fetch only the first match. With no match, null is
           // returned rather than an empty object.
           List<TraceMessageDetail> list = SlicedSelectAllWhere(sqlWhere, dbParams, 1, 0);
           if (list != null && list.Count > 0) return list[0]; else return null;
       }

       /// <summary>
       /// Returns Count of objects for sqlWhere parameter including the SQL WHERE keyword, i.e. WHERE xx = @0
       /// </summary>
       /// <param name="sqlWhere"></param>
       /// <param name="dbParams"></param>
       /// <returns></returns>
       public static int Count(string sqlWhere, List<DbMapParameter> dbParams)
       {
           sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

           // count(*) counts every matching row, including rows whose value columns are NULL.
           string sql = "SELECT count(*) FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sql;

               if (dbParams != null && dbParams.Count > 0)
               {
                   foreach (DbMapParameter dbPar in dbParams)
                   {
                       DbParameter par = cmd.CreateParameter();
                       par.ParameterName = dbPar.Name;
                       par.DbType = dbPar.ParamType;
                       par.Value = dbPar.Value;
                       DBManager.dbHelper.PrepareParameter(ref par);
                       cmd.Parameters.Add(par);
                   }
               }

               // Convert.ToInt32 accepts whatever numeric type the provider returns for count(*),
               // such as a 64-bit integer.
               int i = Convert.ToInt32(cmd.ExecuteScalar());

               return i;
           }
       }

       /// <summary>
       /// Deletes an object from the database
       /// </summary>
       /// <param name="objTraceMessageDetail"></param>
       /// <returns></returns>
       public static int Delete(TraceMessageDetail objTraceMessageDetail)
       {
           // Only the object's Id is used. Its other properties play no part in which row is
           // deleted.
           string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + PrimaryKeyWhereClause;

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sql;

               DbParameter par_Id = cmd.CreateParameter();
               par_Id.DbType = DbType.Int32;
               par_Id.ParameterName = "par_Id";
               par_Id.Value = objTraceMessageDetail.Id;
               cmd.Parameters.Add(par_Id);

               return cmd.ExecuteNonQuery();
           }
       }

       /// <summary>
       /// Deletes objects from the database that meet SqlWhere clause. Include words "WHERE" in sqlWhere parameter.
       /// </summary>
       /// <param name="sqlWhere"></param>
       /// <param name="dbParams"></param>
       /// <returns></returns>
       public static int DeleteAllWhere(string sqlWhere, List<DbMapParameter> dbParams)
       {
           sqlWhere = DBManager.dbHelper.PrepareWhereClause(sqlWhere);

           // Every row matching the clause is removed, and the number of deleted rows is returned.
           string sql = "DELETE FROM " + DBManager.IQC + TableName + DBManager.IQC + " " + sqlWhere;

           using(FentevoCommand cmd = DBManager.dbHelper.CreateCommand())
           {
               cmd.CommandText = sql;

               if (dbParams != null && dbParams.Count > 0)
               {
                   foreach (DbMapParameter dbPar in dbParams)
                   {
                       DbParameter par = cmd.CreateParameter();
                       par.ParameterName = dbPar.Name;
                       par.DbType = dbPar.ParamType;
                       par.Value = dbPar.Value;
                       DBManager.dbHelper.PrepareParameter(ref par);
                       cmd.Parameters.Add(par);
                   }
               }

               int result = Convert.ToInt32(cmd.ExecuteNonQuery());
               return result;

           }
       }
#endregion

#region Support Methods

       /// <summary>
       /// Preenche um objeto do tipo Fentevo.Domain.TraceMessageDetail com os dados da linha atual
       /// de um DbDataReader.
       /// </summary>
       /// <param name="dbReader"></param>
       /// <returns></returns>
       public static TraceMessageDetail MapFromReader(DbDataReader dbReader) {
           TraceMessageDetail obj = new TraceMessageDetail();

           // Columns are read by position: 0 Id, 1 TraceMessageMasterId, 2 ChangedProperty, 3
           // OldValue, 4 NewValue. A NULL column leaves that property at its default value.
           if (!dbReader.IsDBNull(0)) obj.Id = dbReader.GetInt32(0);
            if (!dbReader.IsDBNull(1)) obj.TraceMessageMasterId = dbReader.GetInt32(1);
            if (!dbReader.IsDBNull(2)) obj.ChangedProperty = dbReader.GetString(2);
            if (!dbReader.IsDBNull(3)) obj.OldValue = dbReader.GetString(3);
            if (!dbReader.IsDBNull(4)) obj.NewValue = dbReader.GetString(4);

           return obj;
       }

       /// <summary>
       /// Adds parameters to DbCommand
       /// </summary>
       /// <param name="command"></param>
       /// <param name="objTraceMessageDetail"></param>
       public static void AddParameters(FentevoCommand command, TraceMessageDetail objTraceMessageDetail)
       {

			// TraceMessageMasterId is always sent as a value, never as NULL.
			DbParameter par_TraceMessageMasterId = command.CreateParameter();
			par_TraceMessageMasterId.ParameterName = "p1_TraceMessageMasterId";
			par_TraceMessageMasterId.DbType = DbType.Int32;
			par_TraceMessageMasterId.Value = objTraceMessageDetail.TraceMessageMasterId;
			DBManager.dbHelper.PrepareParameter(ref par_TraceMessageMasterId);
			command.Parameters.Add(par_TraceMessageMasterId);

			DbParameter par_ChangedProperty = command.CreateParameter();
			par_ChangedProperty.ParameterName = "p2_ChangedProperty";
			par_ChangedProperty.DbType = DbType.String;
			// A null reference becomes DBNull.Value, because ADO.NET does not send a null Value as
			// SQL NULL. The same rule applies to OldValue and NewValue below.
			if(objTraceMessageDetail.ChangedProperty != null) par_ChangedProperty.Value = objTraceMessageDetail.ChangedProperty; else par_ChangedProperty.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref par_ChangedProperty);
			command.Parameters.Add(par_ChangedProperty);

			DbParameter par_OldValue = command.CreateParameter();
			par_OldValue.ParameterName = "p3_OldValue";
			par_OldValue.DbType = DbType.String;
			if(objTraceMessageDetail.OldValue != null) par_OldValue.Value = objTraceMessageDetail.OldValue; else par_OldValue.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref par_OldValue);
			command.Parameters.Add(par_OldValue);

			DbParameter par_NewValue = command.CreateParameter();
			par_NewValue.ParameterName = "p4_NewValue";
			par_NewValue.DbType = DbType.String;
			if(objTraceMessageDetail.NewValue != null) par_NewValue.Value = objTraceMessageDetail.NewValue; else par_NewValue.Value = DBNull.Value;
			DBManager.dbHelper.PrepareParameter(ref par_NewValue);
			command.Parameters.Add(par_NewValue);
       }
#endregion

   }
}
