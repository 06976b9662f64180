using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using CodeksCleaner;
using Fentevo.Application.Managers;
using Fentevo.DAL;
using Fentevo.Domain;
using Fentevo.Domain.TA;
using Fentevo.DomainMaps;
using Xunit;

namespace WinForms.Tests
{
    /// <summary>
    /// CodeksCleaner's clean-up as its -NO_GUI start runs it (new CodeksCleaner().Clean()), with the
    /// settings written as the window's Save writes them.
    /// </summary>
    [Collection("Database")]
    public class CodeksCleanerTests : IDisposable
    {
        private readonly string serviceFolder = Path.Combine(Path.GetTempPath(), "winforms-tests-services-" + Guid.NewGuid().ToString("N"));

        public CodeksCleanerTests()
        {
            // the Codeks service, as the service-control stand-in knows it
            Directory.CreateDirectory(serviceFolder);
            File.WriteAllText(Path.Combine(serviceFolder, "CodeksService.command"), "sleep 600");
            Environment.SetEnvironmentVariable("SERVICE_CONTROL_DIR", serviceFolder);
        }

        public void Dispose()
        {
            using (var service = new ServiceController("CodeksService"))
                if (service.Status == ServiceControllerStatus.Running)
                    service.Stop();
            Directory.Delete(serviceFolder, true);
        }

        [Fact]
        public void NoGuiCleanDeletesOldEventsAndReportsAndStartsTheServiceItStoppedAgain()
        {
            TestDatabase.Open();
            int oldEvent = AddEvent(DateTime.Today.AddDays(-3000));
            int correctedEvent = AddEvent(DateTime.Today.AddDays(-3000));
            int recentEvent = AddEvent(DateTime.Today.AddDays(-10));
            Protect(correctedEvent, DateTime.Today.AddDays(-3000));

            string reports = CodeksConfigManager.GeneratedReportsDirectory;
            string oldReport = WriteFile(Path.Combine(reports, "Monthly", "old.pdf"), DateTime.Now.AddDays(-40));
            string recentReport = WriteFile(Path.Combine(reports, "recent.pdf"), DateTime.Now.AddDays(-5));

            var service = new ServiceController("CodeksService");
            service.Start();
            string pidBefore = File.ReadAllText(Path.Combine(serviceFolder, "CodeksService.pid"));

            Util.SaveConfigSetting("codekscleaner_stop_service", "true");
            Util.SaveConfigSetting("codekscleaner_clean_oldevents", "true");
            Util.SaveConfigSetting("codekscleaner_clean_oldevents_after", "2920");
            Util.SaveConfigSetting("codekscleaner_clean_old_reports", "true");
            Util.SaveConfigSetting("codekscleaner_clean_old_reports_after", "30");
            Util.SaveConfig();

            new CodeksCleaner.CodeksCleaner().Clean();

            List<int> events = EventIds();
            Assert.DoesNotContain(oldEvent, events);
            // an event that a TA correction points to stays
            Assert.Contains(correctedEvent, events);
            Assert.Contains(recentEvent, events);
            Assert.False(File.Exists(oldReport));
            Assert.False(Directory.Exists(Path.GetDirectoryName(oldReport)));
            Assert.True(File.Exists(recentReport));
            // stopped for the clean-up and started again
            Assert.Equal(ServiceControllerStatus.Running, service.Status);
            Assert.NotEqual(pidBefore, File.ReadAllText(Path.Combine(serviceFolder, "CodeksService.pid")));
        }

        /// <summary>
        /// From 500 events that corrections point to on, the old events are deleted in date slices,
        /// each slice keeping its own batch of at least 250 of them.
        /// </summary>
        [Fact]
        public void WithManyCorrectedEventsTheSlicedDeleteKeepsEveryCorrectedEvent()
        {
            TestDatabase.Open();
            var corrected = new List<int>();
            var uncorrected = new List<int>();
            for (int day = 0; day < 600; day++)
            {
                DateTime time = DateTime.Today.AddDays(-4000 + day).AddHours(10);
                int id = AddEvent(time);
                Protect(id, time.Date);
                corrected.Add(id);
                if (day % 100 == 0)
                    uncorrected.Add(AddEvent(time.AddHours(2)));
            }
            uncorrected.Add(AddEvent(DateTime.Today.AddDays(-3100)));

            Util.SaveConfigSetting("codekscleaner_stop_service", "false");
            Util.SaveConfigSetting("codekscleaner_clean_oldevents", "true");
            Util.SaveConfigSetting("codekscleaner_clean_oldevents_after", "2920");
            Util.SaveConfigSetting("codekscleaner_clean_old_reports", "false");
            Util.SaveConfig();

            new CodeksCleaner.CodeksCleaner().Clean();

            List<int> events = EventIds();
            Assert.Empty(corrected.Except(events));
            Assert.Empty(uncorrected.Intersect(events));
        }

        private static int AddEvent(DateTime time)
        {
            return HardwareEventMap.Insert(new HardwareEvent { EventTime = time });
        }

        private static void Protect(int eventId, DateTime startDay)
        {
            int correction = TaCorrectionMap.Insert(new TaCorrection { StartDay = startDay });
            TaCorrectionDetailMap.Insert(new TaCorrectionDetail { TaCorrectionId = correction, OldHardwareEventId = eventId });
        }

        private static List<int> EventIds()
        {
            return HardwareEventMap.SelectAllWhere("", new List<DbMapParameter>()).Select(e => e.Id).ToList();
        }

        private static string WriteFile(string path, DateTime lastWrite)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, "report");
            File.SetLastWriteTime(path, lastWrite);
            return path;
        }
    }
}
