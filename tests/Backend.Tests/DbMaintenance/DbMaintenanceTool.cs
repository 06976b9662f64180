using System.Data.SQLite;
using System.Diagnostics;
using System.Text;

namespace Backend.Tests.DbMaintenance;

/// <summary>
/// Runs DbMaintenanceConsole as its own process on a SQLite database of its own: a work folder holds the
/// Database.config and the SQLite helper that DBManager loads from the working directory. CreateDatabase
/// has DomainInitializer create the schema and its rows; the tests then add their rows with SQL.
/// </summary>
public sealed class DbMaintenanceTool : IDisposable
{
    public string WorkDir { get; } = Directory.CreateTempSubdirectory("dbmaint").FullName;
    public string DatabaseFile => Path.Combine(WorkDir, "codeks.db");
    string ConnectionString => "Data Source=" + DatabaseFile;

    public DbMaintenanceTool()
    {
        File.WriteAllText(Path.Combine(WorkDir, "Database.config"), $"""
            <?xml version="1.0" encoding="utf-8"?>
            <activerecord>
              <config>
                <add key="dialect" value="NHibernate.Dialect.SQLiteDialect" />
                <add key="connection.connection_string" value="{ConnectionString}" />
              </config>
            </activerecord>
            """);
        File.Copy(Path.Combine(AppContext.BaseDirectory, "Fentevo.DAL.DbHelperSQLite.dll"), Path.Combine(WorkDir, "Fentevo.DAL.DbHelperSQLite.dll"));
    }

    /// <summary>Runs the tool with no command: DomainInitializer creates the schema and its rows.</summary>
    public void CreateDatabase()
    {
        var (exitCode, output) = Run();
        if (exitCode != 0) throw new InvalidOperationException("Creating the database failed:\n" + output);
    }

    // the tool's own output folder (beside tests/, same configuration and framework): there its
    // packages are as the tool resolves them, which the web framework of this project changes
    internal static string ToolDir => Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../projects/DbMaintenanceConsole/bin",
        new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net10.0"));

    string[] StartArguments(string[] args) =>
    [
        Path.Combine(ToolDir, "DbMaintenanceConsole.dll"),
        "--loggingConfig", Path.Combine(ToolDir, "DbMaintenanceLogging.config"),
        "--databaseConfig", Path.Combine(WorkDir, "Database.config"),
        "--cryptoKeysFile", Path.Combine(WorkDir, "CryptoKeys.key"),
        .. args
    ];

    static string Dotnet => Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet";

    /// <summary>Runs the tool with the given switches and returns its exit code and output.</summary>
    public (int ExitCode, string Output) Run(params string[] args)
    {
        var psi = new ProcessStartInfo(Dotnet) { WorkingDirectory = WorkDir, RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true };
        foreach (var a in StartArguments(args)) psi.ArgumentList.Add(a);
        using var process = Process.Start(psi)!;
        process.StandardInput.Close();
        var stderr = process.StandardError.ReadToEndAsync();
        string stdout = process.StandardOutput.ReadToEnd();
        if (!process.WaitForExit(120_000)) { process.Kill(true); throw new TimeoutException(stdout); }
        return (process.ExitCode, stdout + stderr.Result);
    }

    /// <summary>
    /// Runs the tool on a terminal (util-linux script gives it a pseudo-terminal, as the Spectre.Console
    /// prompts need one) and types each answer once the output shows its prompt.
    /// </summary>
    public (int ExitCode, string Output) RunOnTerminal(IReadOnlyList<(string Prompt, string Answer)> answers, params string[] args)
    {
        string command = string.Join(" ", new[] { Dotnet }.Concat(StartArguments(args)).Select(a => "'" + a.Replace("'", "'\\''") + "'"));
        var psi = new ProcessStartInfo("script") { WorkingDirectory = WorkDir, RedirectStandardOutput = true, RedirectStandardInput = true };
        foreach (var a in new[] { "-qefc", command, "/dev/null" }) psi.ArgumentList.Add(a);
        psi.Environment["TERM"] = "xterm";
        using var process = Process.Start(psi)!;
        var output = new StringBuilder();
        var reading = Task.Run(() =>
        {
            var buffer = new char[1024];
            int n;
            while ((n = process.StandardOutput.Read(buffer, 0, buffer.Length)) > 0)
                lock (output) output.Append(buffer, 0, n);
        });
        var deadline = DateTime.Now.AddMinutes(2);
        foreach (var (prompt, answer) in answers)
        {
            while (!Output().Contains(prompt) && !process.HasExited && DateTime.Now < deadline) Thread.Sleep(100);
            if (process.HasExited) break;
            process.StandardInput.Write(answer + "\r");
            process.StandardInput.Flush();
        }
        if (!process.WaitForExit(120_000)) { process.Kill(true); throw new TimeoutException(Output()); }
        reading.Wait(10_000);
        return (process.ExitCode, Output());

        string Output() { lock (output) return output.ToString(); }
    }

    /// <summary>
    /// Inserts a row and returns its id. Columns the row leaves out that must not be null get a plain
    /// value of their type (0, an empty text, 2012-01-01).
    /// </summary>
    public int Insert(string table, object values)
    {
        var given = values.GetType().GetProperties().ToDictionary(p => p.Name, p => p.GetValue(values), StringComparer.OrdinalIgnoreCase);
        using var connection = Open();
        using (var info = new SQLiteCommand($"PRAGMA table_info(\"{table}\")", connection))
        using (var reader = info.ExecuteReader())
            while (reader.Read())
            {
                string column = reader.GetString(1), type = reader.GetString(2).ToUpperInvariant();
                bool required = reader.GetInt32(3) == 1 && reader.IsDBNull(4) && reader.GetInt32(5) == 0;
                if (!required || given.ContainsKey(column)) continue;
                given[column] = type.Contains("DATE") || type.Contains("TIME") ? new DateTime(2012, 1, 1)
                    : type.Contains("CHAR") || type.Contains("TEXT") || type.Contains("CLOB") ? ""
                    : type.Contains("BLOB") ? Array.Empty<byte>() : 0;
            }
        using var insert = new SQLiteCommand(
            $"INSERT INTO \"{table}\" ({string.Join(", ", given.Keys.Select(k => "\"" + k + "\""))}) VALUES ({string.Join(", ", given.Keys.Select(k => "@" + k))}); SELECT last_insert_rowid();",
            connection);
        foreach (var (name, value) in given) insert.Parameters.AddWithValue("@" + name, value ?? DBNull.Value);
        return Convert.ToInt32(insert.ExecuteScalar());
    }

    /// <summary>Returns the first column of each row the query selects.</summary>
    public List<object> Query(string sql, object parameters = null)
    {
        using var connection = Open();
        using var command = new SQLiteCommand(sql, connection);
        foreach (var p in parameters?.GetType().GetProperties() ?? [])
            command.Parameters.AddWithValue("@" + p.Name, p.GetValue(parameters));
        using var reader = command.ExecuteReader();
        var result = new List<object>();
        while (reader.Read()) result.Add(reader.IsDBNull(0) ? null : reader.GetValue(0));
        return result;
    }

    public object Scalar(string sql, object parameters = null) => Query(sql, parameters).Single();

    SQLiteConnection Open()
    {
        var connection = new SQLiteConnection(ConnectionString);
        connection.Open();
        return connection;
    }

    public void Dispose()
    {
        SQLiteConnection.ClearAllPools();
        try { Directory.Delete(WorkDir, true); } catch (IOException) { }
    }
}
