using System;
using System.Windows.Forms;

namespace avmrc
{
    static class Program
    {
        /// <summary>
        /// Keeps the launch mutex referenced for the process lifetime, so other launches see it.
        /// </summary>
        internal static System.Threading.Mutex launchMutex;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
