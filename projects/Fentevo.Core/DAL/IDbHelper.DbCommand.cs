using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Fentevo.DomainMapper;
using Fentevo.DomainMapper.ModelData;


namespace Fentevo.DAL
{
    /// <summary>
    /// Jeden z wielu database helperów, abstrakcja dla SQL databases
    /// </summary>
    public interface IDbHelper
    {
        /// <summary>
        /// Ustawia connection string i listę tabel dla bazy danych
        /// </summary>
        void Initialize(string connectionString, Dictionary<Type, DbObjectData> tables);

        /// <returns>Zwraca Db Connection Object.</returns>
        DbConnection GetConnectionObject();

        /// <summary>Na potrzeby using()</summary>
        IDisposable GetConnection();

        /// <summary>
        /// Tworzy pusty Command Object dla bazy danych
        /// </summary>
        DbCommand CreateCommand();

        // Zwraca nową transakcję
        FentevoTransaction BeginTransaction();

        /// <summary>
        /// Starts a transaction with the given isolation level.
        /// </summary>
        FentevoTransaction BeginTransaction(IsolationLevel isolationLevel);

        // Sprawdza strukturę bazy dla wszystkich tabel i innych elementów (np. sekwencje Oracle)
        void CheckSchema();

        // sprawdza poszczególne elementy struktury bazy (można użyć do dodawania struktur ręcznie)
        bool CheckColumn(string table, string column);

        /// <summary>
        /// Returns true if the index exists in the cached schema info loaded by CheckSchema.
        /// </summary>
        bool CheckIndex(string table, string index);

        /// <summary>
        /// Prefix for parameter names in SQL text.
        /// </summary>
        char GetDbParamChar();

        // zwraca znak otoczenia identyfikatorów
        char GetIdentifierQuoteCharacter();

        DbType GetDbDateType();
        /// <summary>
        /// Database type used to store boolean values.
        /// </summary>
        DbType GetDbBoolType();
        IsolationLevel GetDbIsolationLevel();
        // jak jest id autoincrement
        string GetLastInsertIdCommand();

        /// <summary>
        /// Wraps sql for paging. Returns sql unchanged when both limit and offset are 0.
        /// </summary>
        string AddOffsetLimitClauses(string sql, int limit, int offset);

        // tylko dla Oracle
        string PrepareWhereClause(string sql);

        /// <summary>
        /// Converts a parameter to a type the database supports before it is added to a command.
        /// </summary>
        void PrepareParameter(ref DbParameter parameter);

        /// <summary>
        /// Runs an insert and returns the new record id.
        /// </summary>
        int ExecuteInsert(DbCommand command);
    }
}
