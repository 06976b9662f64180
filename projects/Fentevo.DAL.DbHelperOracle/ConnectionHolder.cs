/*
 * Wraps an OracleConnection so that disposing the holder, for example at the end of a using block,
 * closes the connection if it is open and then disposes it.
 */
using System;
using System.Data;
using Oracle.ManagedDataAccess.Client;

namespace Fentevo.DAL.DbHelper
{
    public class ConnectionHolder : IDisposable
    {
        private OracleConnection oracleConnection;

        public ConnectionHolder(OracleConnection connection)
        {
            oracleConnection = connection;
        }

        public void Dispose()
        {
            if (oracleConnection != null)
            {
                if (oracleConnection.State != ConnectionState.Closed)
                {
                    oracleConnection.Close();
                }
                oracleConnection.Dispose();
                // Clearing the field makes any later Dispose call skip the connection rather than
                // close or dispose it again.
                oracleConnection = null;
            }
        }
    }
}
