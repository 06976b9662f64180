using System.Security.Permissions;
using CodeksCleaner;
using CodeksServiceManager.Utils;
using Fentevo.FentevoLib.Logger;
using log4net.Config;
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
            Application.SetHighDpiMode(HighDpiMode.SystemAware);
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
