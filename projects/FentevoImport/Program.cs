using System;
using System.Windows.Forms;


namespace Fentevo.Import
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            fFentevoImport f = new fFentevoImport();
            // ShowDialog blocks until the window closes; Main then returns, ending the process.
            f.ShowDialog();
        }
    }
}
