// Presses the service manager's "Enable local login" first thing, as a user does after starting the
// manager: its window is made as its Program.Main makes it, the button's handler runs, and the
// password the message shows is written to the console as its last line (the message is closed as
// its OK would).
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CodeksServiceManager;
using Fentevo.Application.Managers;

static class Program
{
    [STAThread]
    private static void Main()
    {
        var manager = new fCodeksServiceManager(new string[0]);
        var timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (sender, e) =>
        {
            Form message = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "Temporary login password");
            if (message == null)
                return;
            Console.WriteLine(CodeksConfigManager.LocalAdminPass);
            message.Close();
        };
        timer.Start();
        typeof(fCodeksServiceManager).GetMethod("btnEnableLocalLogin_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(manager, new object[] { null, EventArgs.Empty });
    }
}
