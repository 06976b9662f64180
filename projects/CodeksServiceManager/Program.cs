using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using Fentevo.FentevoLib.Logger;

namespace CodeksServiceManager
{
    internal static class Program
    {
        private static ILog log;

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [STAThread]
        private static void Main(string[] args)
        {
            using Mutex mutex = new Mutex(true, "CodeksServiceManager", out bool createdNew);

            // The named mutex is held until Main returns. A false createdNew means another
            // instance owns it.
            if (createdNew)
            {
                log = LogManager.GetLogger(typeof(Program));

                string log4netOnfigFile = "CodeksServiceManager.logging.config";
                // The relative path resolves against the working directory, not the executable's
                // folder.
                XmlConfigurator.Configure(new FileInfo(log4netOnfigFile));
                MessageLogger.LoadConfig(log4netOnfigFile);
                log.Info("CodeksServiceManager started.");

                System.Windows.Forms.Application.EnableVisualStyles();
                // This must run before any window is created.
#if NET
                System.Windows.Forms.Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
                System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
                System.Windows.Forms.Application.Run(new fCodeksServiceManager(args));
            }
            else
            {
                Process current = Process.GetCurrentProcess();
                foreach (Process process in Process.GetProcessesByName(current.ProcessName))
                {
                    // The loop skips this process and brings forward only the first other match.
                    if (process.Id != current.Id)
                    {
                        SetForegroundWindow(process.MainWindowHandle);
                        break;
                    }
                }
            }
        }
    }
}
