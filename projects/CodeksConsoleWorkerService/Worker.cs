/*
 * Hosts the Codeks back end as a BackgroundService inside the generic host. StartAsync first
 * starts the base loop in ExecuteAsync, which only logs once a second until it is cancelled. On
 * Windows it then runs StartCodeksServices, which moves into the executable's folder, loads the
 * configuration, checks the core license and may connect to an MQTT broker with two subscriptions.
 * It also starts timers and the named-pipe listener, and builds and starts a web API without
 * blocking. StopAsync, and the ExecuteAsync loop once it is cancelled, both call
 * StopCodeksService, which stops the pipe listener, the hardware manager and the web host in that
 * order.
 */
using CodeksConsoleWorkerService;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Rest.Extensions;
using Fentevo.Utils;
using Fentevo.Listeners;
using Fentevo.Application.Services.MqttMsgHandlers;
using log4net;
using log4net.Config;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Fentevo.FentevoLib.Logger;
using Microsoft.OpenApi.Models;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace CodeksConsoleWorkerService;

public class Worker : BackgroundService
{
    private readonly ILogger<Worker> _logger;

    /// <summary>
    /// Created with the CodeksService type, so both classes write under the same log4net logger
    /// name.
    /// </summary>
    protected static readonly ILog log = LogManager.GetLogger(typeof(CodeksService));

    private string ServiceName = "CodeksService";
    /// <summary>
    /// Set only near the end of a successful start; StopCodeksService checks it for null.
    /// </summary>
    private HardwareManager hm;

    private WebApplication app;

    public Worker(ILogger<Worker> logger)
    {
        _logger = logger;
    }
    public override async Task StartAsync(CancellationToken cancellationToken)
    {
        // The base call starts ExecuteAsync first; StartCodeksServices below then runs inside
        // StartAsync and returns once the web host has started.
        await base.StartAsync(cancellationToken);
        _logger.LogInformation("Start Async started");
        // On other systems only the logging loop runs, and none of the Codeks services are
        // started.
        if (OperatingSystem.IsWindows())
        {
            await StartCodeksServices();
        }
    }
    /// <summary>
    /// The token is checked once per pass and Task.Delay does not observe it, so the loop ends up
    /// to about a second after cancellation and then stops the Codeks services.
    /// </summary>
    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        while (!stoppingToken.IsCancellationRequested)
        {
            _logger.LogInformation("Worker running at: {time}" +
                ", we are still going to do more stuff", DateTimeOffset.Now);

            await Task.Delay(1000);
        }
        if (OperatingSystem.IsWindows())
        {
            await StopCodeksService();
        }
    }

    public override async Task StopAsync(CancellationToken cancellationToken)
    {
        // base.StopAsync cancels the loop's token and waits for ExecuteAsync, so the loop's own
        // StopCodeksService call normally runs before the one below.
        await base.StopAsync(cancellationToken);

        _logger.LogInformation("Stopped running service");
        if (OperatingSystem.IsWindows())
        {
            await StopCodeksService();
        }
        
    }

    private async Task StartCodeksServices()
    {

        try
        {
            Process pc = Process.GetCurrentProcess();
            // Same folder rule as in CodeksService: the executable path up to its last backslash;
            // if none is found, nothing is started.
            string? installDir = pc.MainModule?.FileName?.Substring(0, pc.MainModule.FileName.LastIndexOf("\\"));
            if (String.IsNullOrEmpty(installDir))
            {
                log.Debug("InstallDir not found");
                return;
            }

            // The relative config names below resolve against the current directory, so this step
            // comes first.
            Directory.SetCurrentDirectory(installDir);

            const string logConfigFile = "logging.config";
            XmlConfigurator.Configure(new FileInfo(logConfigFile));
            MessageLogger.LoadConfig(logConfigFile);

            // No command-line arguments are passed, so configuration comes only from the default
            // sources such as appsettings files and environment variables.
            var builder = WebApplication.CreateBuilder();

            DomainInitializer dinit = new DomainInitializer("Database.config", CodeksConfigManager.GetCryptoKeyFileLocation(), null, false, TAUtils.RecalculateDailySums);

            CodeksConfigManager.Configure(true);

            // On a missing or invalid license the process exits with the message number as its
            // exit code; unlike CodeksService, no event-log entry is written.
            if (!CodeksConfigManager.hasValidCoreProductLicense)
            {
                log.Fatal($"MSG{((int)Message.MissingOrInvalidInitLicense).ToString()} Missing or invalid Codeks core product licence. Abort Codeks service start.");
                Environment.Exit((int)Message.MissingOrInvalidInitLicense);
            }
            // The MQTT settings come from values loaded by Configure, and the broker connection is
            // made before either subscription.
            if (CodeksConfigManager.isMqttListenerEnabled)
            {
                var listenerParameters = new MqttListenerConnectionParameters
                {
                    BrokerAddress = CodeksConfigManager.MqttBrokerAddress,
                    BrokerPort = CodeksConfigManager.MqttBrokerPort,
                    PartnerId = CodeksConfigManager.MqttPartnerId,
                    TennantId = CodeksConfigManager.MqttTennantId,
                    MqttSystemId = CodeksConfigManager.MqttSystemId,
                    MqttClientId = CodeksConfigManager.MqttClientId,
                    Username = CodeksConfigManager.MqttUsername,
                    Password = CodeksConfigManager.MqttPassword,
                    IsCodeksHost = true,
                    ManagedClientOptionsAutoReconnectDelay = 2500, //2.5s
                    ManagedClientOptionsConnectionCheckInterval = 1000, //1s
                    MqttClientOptionsKeepAlivePeriod = 1000, //1s
                    MqttClientOptionsTimeout = 500, //0.5s
                    MqttClientOptionsWillDelayInterval = 2,
                };
                await MqttListener.Instance.ConnectToBrokerAsync(listenerParameters);
                var mqttProcessor = new SmartHubMessageHandler();
                await MqttListener.Instance.SubscribeAsync("/sh/u/scmd", mqttProcessor);

                var systemEditCommandsMqttProcessor = new SmartHubSystemEditCommandsMessageHandler();
                await MqttListener.Instance.SubscribeAsync("/sh/a/sec", systemEditCommandsMqttProcessor);
            }

            TimerManager.SetupTimers();
            // Started after the timers and stopped first in StopCodeksService.
            NamedPipesListener.Start();
            var proxyOptions = builder.Configuration.GetSection("ReverseProxy").Get<ReverseProxyOptions>();

            // Null options, meaning no ReverseProxy section, count as disabled; the registration
            // and the UseForwardedHeaders call below must stay under the same check.
            if (proxyOptions?.Enabled ?? false)
            {
                builder.Services.Configure<ForwardedHeadersOptions>(options =>
                {
                    options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost | ForwardedHeaders.XForwardedProto;
                    if (proxyOptions.TrustAllProxies)
                    {
                        // Clearing both lists drops the default loopback entries, so forwarded
                        // headers are accepted from any sender.
                        options.KnownNetworks.Clear();
                        options.KnownProxies.Clear();
                    }
                    else
                    {
                        foreach (var proxy in proxyOptions.KnownProxies)
                        {
                            options.KnownProxies.Add(System.Net.IPAddress.Parse(proxy));
                        }
                        foreach (var network in proxyOptions.KnownNetworks)
                        {
                            var networkParts = network.Split('/');
                            options.KnownNetworks.Add(new Microsoft.AspNetCore.HttpOverrides.IPNetwork(System.Net.IPAddress.Parse(networkParts[0]), int.Parse(networkParts[1])));
                        }
                    }
                });
            }
            builder.Services.AddHttpContextAccessor();
            builder.Services.AddControllers()
                .AddJsonOptions(options =>
                {
                    // A null naming policy keeps member names as declared, and IncludeFields adds
                    // public fields.
                    options.JsonSerializerOptions.PropertyNamingPolicy = null;
                    options.JsonSerializerOptions.IncludeFields = true;
                    // Enums are written and read as their names rather than numbers, which
                    // CodeksService does not do; a value with aliases is written as its first name.
                    options.JsonSerializerOptions.Converters.Add(new DeclaredNameEnumConverter());
                });
            builder.Services.AddEndpointsApiExplorer();
            builder.Services.AddSwaggerGen();
            builder.Services.ConfigureXml();
            builder.Services.AddFentevoAuthenticationScheme();
            builder.Services.AddFentevoAuthorization();
            app = builder.Build();

            // Configure the HTTP request pipeline.
            if (app.Environment.IsDevelopment())
            {
                app.UseSwagger();
                app.UseSwaggerUI();
                app.UseRouting();
            }

            if (proxyOptions?.Enabled ?? false)
            {
                app.UseForwardedHeaders();
            }

            // Runs before authentication, so these headers also reach 401 and 403 responses.
            app.Use(async (context, next) =>
            {
                context.Response.Headers.XContentTypeOptions = "nosniff";
                context.Response.Headers.XFrameOptions = "DENY";
                await next.Invoke();
            });

            app.UseAuthentication();
            app.UseAuthorization();
            // Called after authorization and before the controllers are mapped, with the web root
            // directory loaded by Configure.
            app.AddCodeksClientFiles(CodeksConfigManager.WebRootDirectory);
            // Every controller endpoint requires the default authorization policy.
            app.MapControllers().RequireAuthorization();

            hm = HardwareManager.Instance;
            // Hardware initialization completes before the web host starts.
            await hm.Init();
            // StartAsync returns once the web host is listening; StopCodeksService stops it.
            await app.StartAsync();
        }
        catch (Exception e)
        {
            log.Debug("Service.OnStart - Exception", e);
            // The exception goes to both loggers and is rethrown, so it propagates out of
            // StartAsync to the host.
            _logger.LogDebug(e, "Error");
            throw;
        }
    }

    private async Task StopCodeksService()
    {
        try
        {
            // The pipe listener stops first, then the hardware, then the web host; the null checks
            // cover a start that returned early or failed before the fields were set.
            NamedPipesListener.Stop();
            if (hm != null) hm.Shutdown();
            if (app != null) await app.StopAsync();
        }
        catch (Exception)
        {
            throw;
        }
        await Task.CompletedTask;
    }
}
