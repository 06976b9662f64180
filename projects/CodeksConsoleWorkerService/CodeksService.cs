/*
 * Runs the Codeks back end as a classic Windows service. OnStart moves into the executable's
 * folder, loads logging and database configuration, and checks the core license. It then starts
 * timers and builds an ASP.NET Core web API with optional forwarded-header handling, two security
 * headers and authorization on every controller, and runs it. The hardware manager and the web
 * application are kept in fields so that OnStop can shut down the hardware and stop the host.
 * OnCustomCommand lets a controlling program trigger reconfiguration or local-admin setup through
 * numeric service commands.
 */
using log4net;
using Fentevo.Domain;
using Fentevo.Application.Managers;
using Fentevo.Application.TA;
using Fentevo.Listeners;
using Fentevo.Rest.Extensions;
using Fentevo.Utils;
using Fentevo.Application.Services.MqttMsgHandlers;
using log4net.Config;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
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

namespace CodeksConsoleWorkerService
{
    internal class CodeksService : System.ServiceProcess.ServiceBase
    {
        /// <summary>
        /// Static logger shared by every instance of the service class.
        /// </summary>
        protected static readonly ILog log = LogManager.GetLogger(typeof(CodeksService));

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set only near the end of a successful OnStart; OnStop checks it for null.
        /// </summary>
        private HardwareManager hm;

        private WebApplication app;

        /// <summary>
        /// On Windows the name is first set to "CodeksConsoleWorkerService", but
        /// InitializeComponent runs afterwards and overwrites it with "CodeksService", which is the
        /// name that stays.
        /// </summary>
        public CodeksService()
        {
            if(OperatingSystem.IsWindows())
            {
                this.ServiceName = "CodeksConsoleWorkerService";
            }
            log.Debug("Log configured");

            this.InitializeComponent();
        }

        /// <summary>
        /// The method is async void, so the service control manager gets control back at the first
        /// await while startup goes on; app.Run at the end blocks until the web host shuts down.
        /// </summary>
        protected override async void OnStart(string[] args)
        {
            try
            {
                Process pc = Process.GetCurrentProcess();
                // The folder is the executable path cut before its last backslash, e.g.
                // C:\Svc\CodeksConsoleWorkerService.exe gives C:\Svc.
                string? installDir = pc.MainModule?.FileName?.Substring(0, pc.MainModule.FileName.LastIndexOf("\\"));
                // If no folder is found, nothing is started and the method returns without an
                // error.
                if (String.IsNullOrEmpty(installDir))
                {
                    log.Debug("InstallDir not found");
                    return;
                }

                // Relative names such as logging.config and Database.config below are resolved
                // against the current directory, so this must come before any of them is loaded.
                Directory.SetCurrentDirectory(installDir);

                const string logConfigFile = "logging.config";
                XmlConfigurator.Configure(new FileInfo(logConfigFile));
                MessageLogger.LoadConfig(logConfigFile);

                log.Debug("CodeksService started.");

                var builder = WebApplication.CreateBuilder(args);

                DomainInitializer dinit = new DomainInitializer("Database.config", CodeksConfigManager.GetCryptoKeyFileLocation(), null, false, TAUtils.RecalculateDailySums);

                CodeksConfigManager.Configure(true);

                // The license flag is read after Configure has run; without a valid license the
                // process exits with the message number as its exit code, and no web host is
                // built.
                if (!CodeksConfigManager.hasValidCoreProductLicense)
                {
                    log.Fatal($"MSG{((int)Message.MissingOrInvalidInitLicense).ToString()} Missing or invalid Codeks core product licence. Abort Codeks service start.");
                    if(OperatingSystem.IsWindows())
                    {
                        EventLog.WriteEntry("Missing or invalid Codeks core product licence. Abort Codeks service start.", EventLogEntryType.Error, 1);
                    }
                    Environment.Exit((int)Message.MissingOrInvalidInitLicense);
                }

                TimerManager.SetupTimers();

                var proxyOptions = builder.Configuration.GetSection("ReverseProxy").Get<ReverseProxyOptions>();

                // proxyOptions is null when the ReverseProxy section is absent, which counts as
                // disabled.
                if (proxyOptions?.Enabled ?? false)
                {
                    // The lambda runs when the options are first built, not here, so a malformed
                    // proxy or network entry throws at that point.
                    builder.Services.Configure<ForwardedHeadersOptions>(options =>
                    {
                        options.ForwardedHeaders = ForwardedHeaders.XForwardedFor | ForwardedHeaders.XForwardedHost | ForwardedHeaders.XForwardedProto;
                        if (proxyOptions.TrustAllProxies)
                        {
                            // Clearing both lists also drops the default loopback entries, so
                            // forwarded headers are accepted from any sender.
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
                // A null naming policy keeps C# member names as declared, and IncludeFields also
                // serializes public fields.
                builder.Services.AddControllers().AddJsonOptions(options => { options.JsonSerializerOptions.PropertyNamingPolicy = null; options.JsonSerializerOptions.IncludeFields = true; });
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

                // Uses the same check as the registration above, so the middleware only runs when
                // its options were configured.
                if (proxyOptions?.Enabled ?? false)
                {
                    app.UseForwardedHeaders();
                }

                // Placed after forwarded headers, so the redirect decision sees the
                // X-Forwarded-Proto scheme behind a proxy.
                app.UseHttpsRedirection();

                // Registered before authentication, so the two headers are also set on 401 and 403
                // responses.
                app.Use(async (context, next) =>
                {
                    context.Response.Headers.XContentTypeOptions = "nosniff";
                    context.Response.Headers.XFrameOptions = "DENY";
                    await next.Invoke();
                });

                app.UseAuthentication();
                app.UseAuthorization();
                // RequireAuthorization applies the default policy to every controller endpoint.
                app.MapControllers().RequireAuthorization();

                hm = HardwareManager.Instance;
                // Hardware initialization finishes before the web host starts accepting requests.
                await hm.Init();
                app.Run();
            }
            catch (Exception e)
            {
                // The exception is logged at debug level and rethrown.
                log.Debug("Service.OnStart - Exception", e);
                throw;
            }
        }

        protected override void OnStop()
        {
            try
            {
                // Hardware is shut down before the web host; the null checks cover an OnStart that
                // returned early or failed before assigning the fields.
                if (hm != null) hm.Shutdown();
                if (app != null) app.StopAsync();
            }
            catch (Exception)
            {
                throw;
            }
        }

        protected override void OnCustomCommand(int command)   //win service command from UI
        {
            if (OperatingSystem.IsWindows())
            {
                base.OnCustomCommand(command);
            }

            log.Info("Execute custom command: " + command);
            
            // Values from 192 upward carry a number: the offset above 192 goes to
            // EnableLocalAdmin, e.g. command 195 passes 3.
            if(command >= 192) // adding local admin with passwod
            {
                CodeksConfigManager.EnableLocalAdmin(command - 192);

                return;
            }

            // Only 128 has a case here; 129 to 191 are logged and otherwise ignored.
            switch (command)
            {
                case 128:    // initialize Codeks user interface according initial app configuration
                    CodeksConfigManager.Configure(true);
                    break;
            }
        }

        /// <summary>
        /// Releases the component container created in InitializeComponent when disposing
        /// explicitly, then lets the base class clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ServiceName = "CodeksService";
        }
    }
}
