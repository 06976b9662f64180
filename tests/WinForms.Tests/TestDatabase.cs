using System;
using System.IO;
using Fentevo.Application.Managers;
using Fentevo.Domain;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>
    /// The programs open the SQLite database that Database.config names (Codeks.db in the working
    /// directory, where DBManager also finds its helper assembly); each test starts from a new one.
    /// DBManager and the collections keep their state in statics, so these tests run one after the other.
    /// </summary>
    [CollectionDefinition("Database", DisableParallelization = true)]
    public class DatabaseCollection
    {
    }

    internal static class TestDatabase
    {
        public static void Open()
        {
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            if (File.Exists("Codeks.db"))
                File.Delete("Codeks.db");
            new DomainInitializer("Database.config", CodeksConfigManager.GetCryptoKeyFileLocation(), "en", false, null);
        }
    }
}
