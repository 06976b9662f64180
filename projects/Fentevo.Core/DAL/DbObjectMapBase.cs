using Fentevo.FentevoLib.Logger;
using System.Data.Common;

namespace Fentevo.DAL
{
    public class DbObjectMapBase
    {
        protected string InsertProperties = "";
        protected string SelectProperties = "";
        protected string UpdateProperties = "";
        protected string PrimaryKeyWhereClause = "";
        protected string TableName = "";

        /// <summary>
        /// Sets the SQL fragments and table name of this map only; each derived map keeps its own.
        /// </summary>
        public void SetSQLs(string insert, string select, string update, string primaryKeyWhereClause, string tableName)
        {
            InsertProperties = insert;
            SelectProperties = select;
            UpdateProperties = update;
            PrimaryKeyWhereClause = primaryKeyWhereClause;
            TableName = tableName;
        }
    }
}
