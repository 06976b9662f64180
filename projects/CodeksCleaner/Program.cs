using System.Security.Permissions;
using CodeksCleaner;
using Fentevo.CodeksServiceManager.Utils;
using Fentevo.FentevoLib.Logger;
using log4net.Config;
using Application = System.Windows.Forms.Application;
namespace CodeksCleaner;
static class Program
{
    private static IMessageLog log = MessageLogFactory.GetMessageLogger(typeof(Program));

    [STAThread]
    static void Main(string[] args)
    {
        XmlConfigurator.Configure();
        bool withGui = true;
        if (args != null)
        {
            foreach (var arg in args)
            {
                if (arg.ToUpper() == "-NO_GUI")
                {
                    withGui = false;
                }
            }
        }
        if (withGui)
        {
            Application.EnableVisualStyles();
#if NET
            Application.SetHighDpiMode(System.Windows.Forms.HighDpiMode.SystemAware);
#endif
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new CodeksCleanerMainForm());
        }
        else
        {
            log.LogMessage(Message.CodeksCleanerCommandLine, "Starting without GUI");
            var cleaner = new CodeksCleaner();

            cleaner.Clean();
        }
    }

}
