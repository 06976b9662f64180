using System;
using System.Windows.Forms;

namespace DrameLio
{
    /// <summary>
    /// Starts the Blocker form with the command-line arguments (-firstrun, -language=xx).
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new Blocker(args));
        }
    }
}
