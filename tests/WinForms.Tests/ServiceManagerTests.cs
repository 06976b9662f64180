using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CodeksServiceManager;
using Fentevo.Application.Managers;
using Fentevo.Application.Repositories;
using Fentevo.Listeners;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>
    /// The service manager beside the running service, as a process of its own: the service is this
    /// process (its database, configuration and command pipe), registered as the running
    /// CodeksService.
    /// </summary>
    [Collection("Database")]
    public class ServiceManagerTests : IDisposable
    {
        private readonly string serviceFolder = Path.Combine(Path.GetTempPath(), "winforms-tests-services-" + Guid.NewGuid().ToString("N"));

        public ServiceManagerTests()
        {
            Directory.CreateDirectory(serviceFolder);
            File.WriteAllText(Path.Combine(serviceFolder, "CodeksService.command"), "dotnet CodeksConsoleWorkerService.dll");
            File.WriteAllText(Path.Combine(serviceFolder, "CodeksService.pid"), Process.GetCurrentProcess().Id.ToString());
            Environment.SetEnvironmentVariable("SERVICE_CONTROL_DIR", serviceFolder);
        }

        public void Dispose()
        {
            Directory.Delete(serviceFolder, true);
        }

        /// <summary>
        /// "Enable local login" pressed first after the manager starts shows the password the
        /// service sets from the code the manager sends it (the one localadmin logs in with).
        /// </summary>
        [Fact]
        public void TheFirstLocalLoginPressShowsThePasswordTheServiceSets()
        {
            TestDatabase.Open();
            CodeksConfigManager.Configure(true);
            NamedPipesListener.Start();
            try
            {
                string shown;
                using (Process manager = Process.Start(new ProcessStartInfo("mono", "ServiceManagerPress.exe") { UseShellExecute = false, RedirectStandardOutput = true }))
                {
                    // the last line it writes, after the database's own
                    shown = manager.StandardOutput.ReadToEnd().Trim().Split('\n').Last();
                    manager.WaitForExit();
                }
                for (int i = 0; i < 100 && CodeksConfigManager.LocalAdminPass == null; i++)
                    Thread.Sleep(100);

                Assert.Equal(CodeksConfigManager.LocalAdminPass, shown);
            }
            finally
            {
                NamedPipesListener.Stop();
            }
        }

        /// <summary>
        /// "Change statistic type" takes change dates from the first day after the locked month on,
        /// so work records inside it stay as they are; so too when the list loads again after a change.
        /// </summary>
        [Fact]
        public void TheStatisticTypeChangeDateStartsAfterTheLockedMonth()
        {
            TestDatabase.Open();
            SettingsRepository.SetValue("taLockEditingMonth", "2020-05");
            using (var form = new frmChangeStatisticType(null))
            {
                MethodInfo load = typeof(frmChangeStatisticType).GetMethod("frmChangeStatisticType_Load", BindingFlags.NonPublic | BindingFlags.Instance);
                load.Invoke(form, new object[] { null, EventArgs.Empty });
                load.Invoke(form, new object[] { null, EventArgs.Empty });

                var changeDate = (DateTimePicker)typeof(frmChangeStatisticType).GetField("dtpChangeDate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Assert.Equal(new DateTime(2020, 6, 1), changeDate.MinDate);
            }
        }
    }
}
