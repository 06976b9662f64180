// Stand-in for the Windows service control manager (System.ServiceProcess.ServiceController), which
// Mono does not implement on Linux. A service is a program run as a process of its own: it is
// installed when the file <name>.command in the service folder holds its command line, and it runs
// while the process whose id is in <name>.pid is alive, so every program on the machine sees the
// same status. The folder is $SERVICE_CONTROL_DIR, else "service-control" in the temporary folder.
// Example: echo "dotnet /opt/codeks/CodeksConsoleWorkerService.dll" > /tmp/service-control/CodeksService.command
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
    }

    /// <summary>WaitForStatus gave up before the service reached the status.</summary>
    public class TimeoutException : SystemException
    {
        public TimeoutException(string message) : base(message) { }
    }

    public class ServiceController : IDisposable
    {
        private const string CommandExtension = ".command";
        // processes started here, so an ended child is seen as ended (and reaped) at once
        private static readonly Dictionary<int, Process> started = new Dictionary<int, Process>();

        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public static string ServicesDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("SERVICE_CONTROL_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Path.GetTempPath(), "service-control") : dir;
            }
        }

        private string CommandFile => Path.Combine(ServicesDirectory, ServiceName + CommandExtension);
        private string PidFile => Path.Combine(ServicesDirectory, ServiceName + ".pid");

        public static ServiceController[] GetServices()
        {
            if (!Directory.Exists(ServicesDirectory))
                return new ServiceController[0];
            return Directory.GetFiles(ServicesDirectory, "*" + CommandExtension)
                .Select(f => new ServiceController(Path.GetFileNameWithoutExtension(f))).ToArray();
        }

        /// <summary>Running while the service's process lives, else Stopped; a service that is not
        /// installed throws, as on Windows.</summary>
        public ServiceControllerStatus Status
        {
            get
            {
                CheckInstalled();
                return RunningProcess() != null ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Refresh()
        {
        }

        public void Start()
        {
            CheckInstalled();
            if (RunningProcess() != null)
                throw new InvalidOperationException("An instance of the service " + ServiceName + " is already running.");
            var info = new ProcessStartInfo("/bin/sh")
            {
                Arguments = "-c \"exec " + File.ReadAllText(CommandFile).Trim().Replace("\"", "\\\"") + "\"",
                UseShellExecute = false,
            };
            Process process = Process.Start(info);
            lock (started)
                started[process.Id] = process;
            File.WriteAllText(PidFile, process.Id.ToString());
        }

        public void Stop()
        {
            CheckInstalled();
            Process process = RunningProcess();
            if (process == null)
                throw new InvalidOperationException("Cannot stop " + ServiceName + " service: it is not running.");
            // SIGTERM lets the program shut down as on a service stop
            using (Process kill = Process.Start(new ProcessStartInfo("kill", "-TERM " + process.Id) { UseShellExecute = false }))
                kill.WaitForExit();
            if (!process.WaitForExit(30000))
                process.Kill();
            File.Delete(PidFile);
        }

        /// <summary>A service here is never paused.</summary>
        public void Continue()
        {
            throw new InvalidOperationException("Cannot resume " + ServiceName + " service: it is not paused.");
        }

        /// <summary>A custom command reaches a Windows service's OnCustomCommand; this stand-in has no
        /// channel to the program, so the command is not delivered.</summary>
        public void ExecuteCommand(int command)
        {
            CheckInstalled();
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus)
        {
            WaitForStatus(desiredStatus, TimeSpan.MaxValue);
        }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime start = DateTime.UtcNow;
            while (Status != desiredStatus)
            {
                if (timeout != TimeSpan.MaxValue && DateTime.UtcNow - start > timeout)
                    throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        public void Close()
        {
        }

        public void Dispose()
        {
        }

        private void CheckInstalled()
        {
            if (!File.Exists(CommandFile))
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
        }

        private Process RunningProcess()
        {
            if (!File.Exists(PidFile) || !int.TryParse(File.ReadAllText(PidFile).Trim(), out int pid))
                return null;
            Process process;
            lock (started)
                started.TryGetValue(pid, out process);
            try
            {
                process = process ?? Process.GetProcessById(pid);
                return process.HasExited ? null : process;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
