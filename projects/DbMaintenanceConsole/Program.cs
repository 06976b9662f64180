/*
 * Entry point of the maintenance console. It configures logging, connects to the database unless
 * --NoDatabase is given, and turns each --<name> flag that matches a DbMaintenanceCommands member
 * into a requested command. It then runs every service in this assembly whose command was
 * requested. Services are found by reflection, so a new IDbMaintenanceService class with a public
 * parameterless constructor is picked up without being registered here.
 */
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Domain;
using Fentevo.FentevoLib.Logger;
using Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices;
using log4net.Config;
using System.Reflection;
using IDbMaintenanceService = Fentevo.Tools.DbMaintenanceConsole.MaintanenceServices.IDbMaintenanceService;

namespace Fentevo.Tools.DbMaintenanceConsole
{
    internal class Program
    {
        private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(Program));

        private static string[] _args;


        static void Main(string[] args)
        {
            _args = args;

            List<DbMaintenanceCommands> commandsToProcess = new List<DbMaintenanceCommands>();

            string loggingConfig = "DbMaintenanceLogging.config";
            // Flags with values are positional, and the value is the token right after the flag,
            // e.g. --loggingConfig custom.config.
            int argumentIndex = Array.FindIndex(args, p => p.Equals("--loggingConfig"));
            if (argumentIndex >= 0)
            {
                loggingConfig = args[++argumentIndex];
            }

            // Logging is set up before anything else logs, and log4net and MessageLogger both read
            // the same file.
            XmlConfigurator.Configure(new FileInfo(loggingConfig));
            Fentevo.FentevoLib.Logger.MessageLogger.LoadConfig(loggingConfig);

            log.LogMessage(Message.Unspecified, "log configured");

            argumentIndex = Array.FindIndex(_args, p => p.Equals("--NoDatabase"));
            if (argumentIndex < 0)
            {
                InitializeDatabase();
            }

            // The loop runs over enum members rather than arguments, so unknown flags are ignored
            // and a repeated flag still adds its command once.
            foreach (DbMaintenanceCommands cmd in Enum.GetValues(typeof(DbMaintenanceCommands)))
            {
                if (Array.Exists(args, p => p.Equals("--" + cmd.ToString())))
                {
                    commandsToProcess.Add(cmd);
                    log.LogMessage(Message.Unspecified, "Recognised command: " + cmd.ToString());
                }
            }

            var asm = Assembly.GetExecutingAssembly();
            // Every implementing type is instantiated, even those not requested. They run in the
            // order GetTypes returns them, not the order of the flags, and each receives the full
            // argument array.
            var types = asm.GetTypes().ToList().Where(a => a.GetInterfaces().Contains(typeof(IDbMaintenanceService)));
            foreach (var type in types)
            {
                IDbMaintenanceService service = Activator.CreateInstance(type) as IDbMaintenanceService;
                if (commandsToProcess.Contains(service.GetProcessingCommandType()))
                {
                    service.Execute(args);
                }
            }

            if (Array.FindIndex(args, p => p.Equals("--" + DbMaintenanceParameters.WaitKeyBeforeExit.ToString())) >= 0)
            {
                Console.WriteLine("Press any key...");
                Console.ReadKey();
            }
        }

        /// <summary>
        /// The database config and the crypto key file can each be overridden by the token after
        /// their flag. The database file name is passed to DomainConfig only when it is overridden,
        /// and both values are handed to DomainInitializer.
        /// </summary>
        private static void InitializeDatabase()
        {
            var databaseConfig = "Database.config";

            int argIdx = Array.FindIndex(_args, p => p.Equals("--databaseConfig"));
            if (argIdx > -1)
            {
                databaseConfig = _args[++argIdx];
                DomainConfig.SetDatabaseConfigFileName(databaseConfig);
            }

            string cryptoKeysFile = CodeksConfigManager.GetCryptoKeyFileLocation();
            argIdx = Array.FindIndex(_args, p => p.Equals("--cryptoKeysFile"));
            if (argIdx > -1)
            {
                cryptoKeysFile = _args[++argIdx];
            }

            log.LogMessage(Message.TaException, "Current directory: " + Directory.GetCurrentDirectory());
            log.LogMessage(Message.Unspecified, "Connecting database with dbConfig = " + databaseConfig + ", cryptoKeysFile = " + cryptoKeysFile);

            DomainInitializer initializer = new DomainInitializer(databaseConfig, encryptionFilename: cryptoKeysFile, initLanguage: null, isMobile: false, recalculateDailySums: TAUtils.RecalculateDailySums);

            CodeksConfigManager.Configure(false);
            if (!CodeksConfigManager.hasValidCoreProductLicense)
            {
                Spectre.Console.AnsiConsole.MarkupLine("[red]Missing or invalid Codeks core license, aborting.[/]");
            }
        }

    }
}
