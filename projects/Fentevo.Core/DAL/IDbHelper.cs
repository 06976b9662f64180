/*
 * Declares what a database helper offers: setup, transactions, connections, commands, schema
 * checks, and SQL fragments written in a database's own syntax. The Create methods return SQL
 * text; in DbHelperBase, for example, CreateMod("a", "b") gives "(a) % (b)".
 */
using System.Data;
using System.Data.Common;
using Fentevo.DomainMapper.ModelData;

namespace Fentevo.DAL
{
  public interface IDbHelper
  {
    /// <summary>
    /// In DbHelperBase, Initialize sets the connection string that all later connections and
    /// transactions use, so it must run before them.
    /// </summary>
    void Initialize(string connectionString, int databaseTimeout, int extendedDatabaseTimeout, Dictionary<Type, DbObjectData> tables);
    /// <summary>
    /// The extended value stays in force for every command created until RevertCommandTimeout runs,
    /// so calls should come in pairs.
    /// </summary>
    void ExtendCommandTimeout();
    void RevertCommandTimeout();

    FentevoTransaction BeginTransaction();
    FentevoTransaction BeginTransaction(System.Data.IsolationLevel isolationLevel);

    FentevoConnection GetConnection();

    FentevoCommand CreateCommand();

    bool CheckVersion();
    void CheckSchema();
    bool CheckColumn(string table, string column);
    bool CheckIndex(string table, string index);

    char GetDbParamChar();
    char GetIdentifierQuoteCharacter();
    DbType GetDbDateType();
    DbType GetDbBoolType();
    System.Data.IsolationLevel GetDbIsolationLevel();
    string GetLastInsertIdCommand();
    string GetNextSequenceValueExpression();
    string AddOffsetLimitClauses(string sql, int limit, int offset);
    string PrepareWhereClause(string sql);
    void PrepareParameter(ref DbParameter parameter);
    string CreateTruncate(string number);
    string CreateMod(string a, string b);
    string CreateDate(string year, string month, string day);
    string CreateYear(string date);
    string CreateMonth(string date);
    string CreateDay(string date);
    string CreateConcat(params string[] str);
    string CreateStringAggregation(string aggregationTableName, string aggregationColumnName, string identificationColumnName, string externalIdentification);
    int ExecuteInsert(FentevoCommand command, Type domainType);
  }
}
