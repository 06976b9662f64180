/*
 * Entry point for the worker-service executable. With a command-line argument on Windows it acts
 * as an installer and then exits: -install registers CodeksService through sc, -uninstall ends
 * companion processes and removes the service, and -configure reapplies the failure policy.
 * Without arguments, or on other systems, it builds a generic host whose only hosted service is
 * Worker. On Windows it attaches that host to the service control manager, and it blocks until the
 * host stops.
 */
using CliWrap;
using CodeksConsoleWorkerService;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using System.Diagnostics;
using System.Security.Principal;
using System.Text;

namespace CodeksConsoleWorkerService
{
    public class Program
    {
        /// <summary>
        /// Used both for the sc commands and for UseWindowsService, so the installed service and
        /// the running host share one name.
        /// </summary>
        private const string ServiceName = "CodeksService";
        private const string ServiceDisplayName = "Fentevo Codeks Service";

        public static void Main(string[] args)
        {
            // Only the first argument is acted on, because a return follows the switch; an unknown
            // argument just ends the program. On non-Windows systems the arguments are ignored and
            // the host runs.
            if (args.Length > 0)
            {
                foreach (string arg in args)
                {
                    if (OperatingSystem.IsWindows())
                    {
                        // Quoted so that a base directory containing spaces stays one path for sc.
                        string binPath = "\"" + Path.Combine(AppContext.BaseDirectory, "CodeksConsoleWorkerService.exe") + "\""; // service path

                        switch (arg)
                        {
                            // Creates the service with automatic start, then copies the display
                            // name into its description.
                            case "-install":
                                // The sc calls run one after another; each is waited on, so a
                                // validation failure surfaces here.
                                Cli.Wrap("sc")
                                .WithArguments(new[] { "create", ServiceName, "binPath=", binPath, "DisplayName=", ServiceDisplayName, "start=", "auto" })
                                .WithValidation(CommandResultValidation.ZeroExitCode)
                                .ExecuteAsync().Task.Wait();

                                Cli.Wrap("sc")
                                .WithArguments(new[] { "description", ServiceName, ServiceDisplayName })
                                .WithValidation(CommandResultValidation.ZeroExitCode)
                                .ExecuteAsync().Task.Wait();

                                // The failure count resets after 86400 seconds without failures,
                                // and the first failure restarts the service after 60000
                                // milliseconds.
                                Cli.Wrap("sc")
                                .WithArguments(new[] { "failure", ServiceName, "reset=", "86400", "actions=", "restart/60000////" })
                                .WithValidation(CommandResultValidation.ZeroExitCode)
                                .ExecuteAsync().Task.Wait();

                                break;

                            case "-uninstall":
                                // Running CodeksServiceManager instances are killed first; the
                                // short sleeps give them time to exit before the service is
                                // queried.
                                Process[] serviceManagerProcesses = Process.GetProcessesByName("CodeksServiceManager");
                                foreach (var process in serviceManagerProcesses)
                                {
                                    process.Kill();
                                    process.CloseMainWindow();
                                    process.Dispose();
                                    System.Threading.Thread.Sleep(20);
                                }

                                System.Threading.Thread.Sleep(200);

                                StringBuilder strbuilder = new StringBuilder();
                                // Validation is off, so a failing query, such as for a service
                                // that is not installed, yields an exit code instead of throwing;
                                // stop and delete are only tried when the query returns 0.
                                var scResult = Cli.Wrap("sc")
                                .WithArguments(new[] { "query", ServiceName })
                                .WithValidation(CommandResultValidation.None)
                                .WithStandardOutputPipe(PipeTarget.ToStringBuilder(strbuilder))
                                .ExecuteAsync()
                                .Task.Result;
                                if (scResult.ExitCode == 0){

                                    string scResultString = strbuilder.ToString();
                                    var scResultStringParts = scResultString.Split(Environment.NewLine);

                                    if (scResultStringParts.Length > 0){
                                        // The state is read from the fourth output line, one
                                        // character taken two places past the colon, e.g. "STATE :
                                        // 4 RUNNING" gives "4", the code for a running service.
                                        var stateStringLine = scResultStringParts[3];
                                        int stateStringSepIdx = stateStringLine.IndexOf(":");
                                        var stateString = stateStringLine.Substring(stateStringSepIdx+2, 1);

                                        if (stateString == "4"){
                                            // A stop is requested only for a running service; the
                                            // delete follows in either case.
                                            Cli.Wrap("sc")
                                            .WithArguments(new[] { "stop", ServiceName})
                                            .WithValidation(CommandResultValidation.ZeroExitCode)
                                            .ExecuteAsync();
                                        }
                                    }

                                    Cli.Wrap("sc")
                                    .WithArguments(new[] { "delete", ServiceName })
                                    .WithValidation(CommandResultValidation.ZeroExitCode)
                                    .ExecuteAsync();
                                }

                                break;

                            case "-configure":
                                // Applies the same failure policy as -install to an already
                                // installed service.
                                Cli.Wrap("sc")
                                .WithArguments(new[] { "failure", ServiceName, "reset=", "86400", "actions=", "restart/60000////" })
                                .WithValidation(CommandResultValidation.ZeroExitCode)
                                .ExecuteAsync();
                                break;
                        }
                        return;
                    }
                }
            }

            // Reached when no argument was handled.
            IHostBuilder hostBuilder = Host.CreateDefaultBuilder()
                .ConfigureServices(services =>
                {
                    services.AddHostedService<Worker>();
                });
            if (OperatingSystem.IsWindows())
            {
                // With UseWindowsService, the host's start and stop follow the service control
                // manager, which in turn drives Worker.StartAsync and StopAsync; elsewhere the
                // host runs as a console process.
                hostBuilder.UseWindowsService(options =>
                {
                    options.ServiceName = ServiceName;
                });
            }
            IHost host = hostBuilder.Build();
            // Blocks until the host shuts down.
            host.Run();
        }
    }
}
